/*
 * Decides from a server reply whether a pack advert should be shown. CheckShow sends the country
 * and reads key=value pieces for version and show_count. It updates the stored version, and once
 * enough shows have happened it resets the counter and saves the version through Close.
 */
namespace VideoConverter.ViewModels.Packs.Advertising
{
  using System.Linq;
  using Common;
  using Common.Advertising;

  public class SomePackAdvertisingProvider : IAdvertisingProvider
  {
    private readonly IRequester<AdvertisingPostRequester> _requester;
    private readonly IAdvertisingVersionProvider _versionProvider;
    private readonly IAdvertisingShowCounter _showCounter;
    private readonly string _country;

    public SomePackAdvertisingProvider(IAdvertisingVersionProvider versionProvider, IRequester<AdvertisingPostRequester> requester,
                                       IAdvertisingShowCounter showCounter, string country)
    {
      _versionProvider = versionProvider;
      _requester = requester;
      _showCounter = showCounter;
      _country = country;
    }

    public bool CheckShow()
    {
      var splittedStrings = _requester
        .AddParameter("lng", _country)
        .GetSplittedResult();
      var version = GetVersionFromParameters(splittedStrings);
      var isNewVersionTime = _versionProvider.IsLess(version);
      _versionProvider.Update(version);

      // With show_count=3 and 3 shows counted, isNotEnough is false, Close runs, and CheckShow
      // returns false whatever the version says.
      var isNotEnough = _showCounter.IsShowsLessThan(GetShowCountFromParameters(splittedStrings));
      if (!isNotEnough)
      {
        Close();
      }

      // The advert is shown only when the version check passed and the show limit has not been
      // reached.
      if (isNewVersionTime)
      {
        return isNotEnough;
      }

      return false;
    }

    private int GetShowCountFromParameters(System.Collections.Generic.IEnumerable<string> splittedStrings)
    {
      return GetValueFromParametersByKey(splittedStrings, "show_count", int.Parse);
    }

    private int GetVersionFromParameters(System.Collections.Generic.IEnumerable<string> splittedStrings)
    {
      return GetValueFromParametersByKey(splittedStrings, "version", int.Parse);
    }

    /// <summary>
    /// Splits each piece at '=' and takes the first piece whose name matches. It parses the text
    /// between the first '=' and any second one. A missing key gives default(T1), which is 0 for
    /// int. A matching piece with no '=', or with a non-numeric value, throws.
    /// </summary>
    private static T1 GetValueFromParametersByKey<T1>(System.Collections.Generic.IEnumerable<string> splittedStrings, string key, System.Func<string, T1> postProcessFunc)
    {
      return (from parts in
                (from splittedString in splittedStrings select splittedString.Split('=')) where parts[0] == key
              select postProcessFunc(parts[1]))
        .FirstOrDefault();
    }

    public void Close()
    {
      _showCounter.Delete();
      _versionProvider.Save();
    }
  }
}
