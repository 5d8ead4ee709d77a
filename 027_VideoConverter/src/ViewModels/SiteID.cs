/*
 * Identifies a target site, with explicit numeric values; NotSpecified is 2.
 */
namespace VideoConverter.ViewModels
{
  public enum SiteID {Youtube=0, Facebook=1, NotSpecified=2};
}
