namespace VideoConverter.Features
{
  using System;
  using System.Globalization;
  using Common;
  using Common.Features;
  using Common.Tools;

  /// <summary>
  /// Determinate is feature for removing branding activate or not.
  /// If user has old version installed it is not activated.
  /// </summary>
  public class VideoBrandingFeature : IBusinessFeature
  {
    /// <summary>
    /// Decided once in the constructor and never re-read, so later registry changes take effect
    /// only on a new instance.
    /// </summary>
    private readonly bool _isApplicable;

    public VideoBrandingFeature(IRegedit regedit,
                                IBusinessFeatureActivationDateProvider featureActivationDateProvider)
    {
      try
      {
        // Any exception here, such as a missing or unparsable timestamp or a failing provider,
        // leaves the feature inapplicable.
        var installationTimeStamp = DateTime.Parse(
          regedit.GetValue("InstallationTimeStamp", null), CultureInfo.InvariantCulture);
        // Equal timestamps count as applicable.
        _isApplicable = installationTimeStamp >= featureActivationDateProvider.DateWhenFeatureWasActivated;
      }
      catch (Exception)
      {
        _isApplicable = false;
      }
    }

    public bool IsApplicable()
    {
      return _isApplicable;
    }
  }
}
