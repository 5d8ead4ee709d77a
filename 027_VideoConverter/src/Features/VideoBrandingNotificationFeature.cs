/*
 * Decides once, in the constructor, whether the feature applies: the install time stored in the
 * registry must not be earlier than the provider's activation date. IsApplicable then returns that
 * cached answer.
 */
using System;
using System.Globalization;

using Common;
using Common.Features;
using Common.Tools;

namespace VideoConverter.Features
{
    class VideoBrandingNotificationFeature : IBusinessFeature
    {
        private readonly bool _isApplicable;
        
        public VideoBrandingNotificationFeature(IRegedit regedit, IBusinessFeatureActivationDateProvider featureActivationDateProvider)
        {
            try
            {
                var installationTimeStamp = DateTime.Parse(
                    regedit.GetValue("InstallationTimeStamp", null),
                    CultureInfo.InvariantCulture);
                _isApplicable = installationTimeStamp >= featureActivationDateProvider.DateWhenFeatureWasActivated;
            }
            catch (Exception)
            {
                // If the value can't be read or parsed, the feature is off instead of the
                // constructor throwing.
                _isApplicable = false;
            }
        }

        public bool IsApplicable()
        {
            return _isApplicable;
        }
    }
}
