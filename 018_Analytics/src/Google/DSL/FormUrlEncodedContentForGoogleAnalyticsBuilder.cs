/*
 * Fluent builder that collects Google Analytics Measurement Protocol event fields and becomes a
 * FormUrlEncodedContent through an implicit conversion. Each With method stores one value and
 * returns the same builder for chaining, and text values are first trimmed to a fixed ASCII byte
 * length. The conversion reads the fields at the moment it runs, so every With call must come
 * before the builder is assigned or passed as FormUrlEncodedContent. Converting twice yields two
 * independent contents.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;


namespace Analytics.Google.DSL
{
    #region internal class FormUrlEncodedContentForGoogleAnalyticsBuilder

    internal class FormUrlEncodedContentForGoogleAnalyticsBuilder
    {
        #region Private fields

        private string _trackingId;
        private string _clientId;
        private string _category;
        private string _action;
        private string _label;
        private IList<string> _customDimensions;
        private string _sessionControl;

        #endregion

        #region Public methods

        public FormUrlEncodedContentForGoogleAnalyticsBuilder WithTrackingId(string trackingId)
        {
            _trackingId = trackingId;

            return this;
        }

        public FormUrlEncodedContentForGoogleAnalyticsBuilder WithClientId(string clientId)
        {
            _clientId = clientId;

            return this;
        }

        public FormUrlEncodedContentForGoogleAnalyticsBuilder WithCategory(string category)
        {
            _category = TrimStringToFitASCIIBytesLength(category, 150);

            return this;
        }

        public FormUrlEncodedContentForGoogleAnalyticsBuilder WithAction(string action)
        {
            _action = TrimStringToFitASCIIBytesLength(action, 500);

            return this;
        }

        public FormUrlEncodedContentForGoogleAnalyticsBuilder WithLabel(string label)
        {
            _label = TrimStringToFitASCIIBytesLength(label, 500);

            return this;
        }

        public FormUrlEncodedContentForGoogleAnalyticsBuilder WithCustomDimensions(IList<string> customDimensions)
        {
            // ToList copies the trimmed values, so later edits to the caller's list do not show up
            // here. A null list leaves no custom dimensions.
            _customDimensions = customDimensions?.Select(cd => TrimStringToFitASCIIBytesLength(cd, 500))
                .ToList();

            return this;
        }

        public FormUrlEncodedContentForGoogleAnalyticsBuilder WithSessionControl(string sessionControl)
        {
            _sessionControl = sessionControl;

            return this;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Drops characters from the end until the ASCII byte count is at most length, and returns
        /// null or empty input unchanged. For example, "abcdef" with length 4 yields "abcd".
        /// </summary>
        private string TrimStringToFitASCIIBytesLength(string source, int length)
        {
            if(string.IsNullOrEmpty(source)) {
                return source;
            }

            var chars = source.ToCharArray();
            var charCount = chars.Length;

            // Strings that already fit are returned as the same instance, without building a new
            // string.
            if(Encoding.ASCII.GetByteCount(chars, 0, charCount) <= length) {
                return source;
            }

            while(Encoding.ASCII.GetByteCount(chars, 0, charCount) > length) {
                charCount--;
            }

            return new string(chars, 0, charCount);
        }

        #endregion

        #region Implicit operators

        public static implicit operator FormUrlEncodedContent(FormUrlEncodedContentForGoogleAnalyticsBuilder builder)
        {
            // Version, hit type, tracking id, client id, category and action are always sent, even
            // when a value is null.
            var content = new List<KeyValuePair<string, string>> {
                new KeyValuePair<string, string>("v", "1"),
                new KeyValuePair<string, string>("t", "event"),
                new KeyValuePair<string, string>("tid", builder._trackingId),
                new KeyValuePair<string, string>("cid", builder._clientId),
                new KeyValuePair<string, string>("ec", builder._category),
                new KeyValuePair<string, string>("ea", builder._action),
            };

            // An empty label still produces an el pair; only a null label omits it.
            if(builder._label != null) {
                content.Add(new KeyValuePair<string, string>("el", builder._label));
            }

            if(builder._customDimensions != null) {
                // Select is lazy and runs once inside AddRange, so the captured counter numbers
                // the dimensions in list order: three values become cd1, cd2 and cd3.
                var customDimensionIndex = 1;
                var customDimensionsContents = builder._customDimensions.Select(customDimension =>
                    new KeyValuePair<string, string>(
                        string.Format("cd{0}", customDimensionIndex++),
                        customDimension));

                content.AddRange(customDimensionsContents);
            }

            if(builder._sessionControl != null) {
                content.Add(new KeyValuePair<string, string>("sc", builder._sessionControl));
            }

            return new FormUrlEncodedContent(content);
        }

        #endregion
    }

    #endregion
}
