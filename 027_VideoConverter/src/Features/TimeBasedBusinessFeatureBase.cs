using System;
using System.Globalization;
using Common;
using Common.Features;
using Common.Tools;

namespace VideoConverter.Features
{
    /// <summary>
    /// Feature for which the installation date is an applicable condition.  
    /// </summary>
    public class TimeBasedBusinessFeatureBase
    {
        #region Fields
        /// <summary>
        /// The is applicable.
        /// </summary>
        private readonly bool _isApplicable;
        #endregion

        #region  Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="TimeBasedBusinessFeatureBase"/> class.
        /// </summary>
        /// <param name="regedit">The regedit.</param>
        /// <param name="featureActivationDateProvider">The feature activation date provider.</param>
        public TimeBasedBusinessFeatureBase(IRegedit regedit, IBusinessFeatureActivationDateProvider featureActivationDateProvider) : this(regedit, featureActivationDateProvider.DateWhenFeatureWasActivated)
        {
        }

        /// <summary>
        /// Decided once here; later registry changes don't affect this instance.
        /// </summary>
        public TimeBasedBusinessFeatureBase(IRegedit regedit, DateTime featureActivationDate)
        {
            try
            {
                // Parsed with the invariant culture so regional settings don't matter; a null or
                // malformed value throws.
                var date = DateTime.Parse(regedit.GetValue("InstallationTimeStamp", null), CultureInfo.InvariantCulture);
                // Inclusive: an install at exactly the activation instant qualifies.
                _isApplicable = date >= featureActivationDate;
            }
            catch (Exception)
            {
                // Any read or parse failure leaves the feature off.
                _isApplicable = false;
            }
        }
        #endregion

        #region Public functions
        /// <summary>
        /// The is applicable.
        /// </summary>
        /// <returns>
        /// The is applicable.
        /// </returns>
        public bool IsApplicable()
        {
            return _isApplicable;
        }
        #endregion
    }
}
