/*
 * Gives the conversion-time advertising view model a Gold Pack name without adding behaviour.
 */
namespace VideoConverter.ViewModels.Packs.Advertising
{
  public class GoldPackAdvertisingOnConversionViewModel : SomePackAdvertisingOnConversionViewModel
  {
  }
}
