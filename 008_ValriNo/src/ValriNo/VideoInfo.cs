/*
 * Holds metadata for one video, either from explicit values or by running caller-supplied regexes
 * over page source. Each *FromStr method reads capture group 1 of its regex's first match and
 * normalises it into the matching property. The regex constructor runs only the extractors whose
 * regex is non-null. A regex that finds no match leaves its property at the default, except the
 * description, which becomes "". Bad duration or view-count text throws, while bad date text is
 * ignored.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using ValriNo;

namespace ValriNo
{
    public class VideoInfo
    {
        private string _url;
        private string _title;
        private string _thumbnailUrl;
        private long _duration;
        private DateTime _date;
        private string _description;
        private int _views;

        /// <summary>
        /// Arguments equal to their defaults (null, 0, a default DateTime) leave the field at its
        /// own default, so passing them is the same as omitting them. popularity is stored in
        /// Views.
        /// </summary>
        public VideoInfo(String url = null, String title = null, String thumbnailUrl = null, long duration = 0, DateTime date = new DateTime(), String description = null, int popularity = 0)
        {
            if (url != null)
                _url = url;

            if (title != null)
                _title = title;

            if (thumbnailUrl != null)
                _thumbnailUrl = thumbnailUrl;

            if (duration != 0)
                _duration = duration;

            // A default DateTime equals DateTime.MinValue, so only a later date is stored.
            if (date > DateTime.MinValue)
                _date = date;

            if (description != null){
                _description = description;
            }
            if (popularity != 0)
                _views = popularity;
        }

        public VideoInfo(String source, Regex urlMatch = null, Regex titleMatch = null, Regex thumbnailMatch = null,
            Regex durationMatch = null, Regex dateMatch = null, Regex descriptionMatch = null, Regex popularityMatch = null)
        {
            if (urlMatch != null)
                UrlFromStr(source, urlMatch);

            if (titleMatch != null)
                TitleFromStr(source, titleMatch);

            if (thumbnailMatch != null)
                ThumbnailFromStr(source, thumbnailMatch);

            if (durationMatch != null)
                DurationFromStr(source, durationMatch);

            if (dateMatch != null)
                DateFromStr(source, dateMatch);

            if (descriptionMatch != null)
                DescriptionFromStr(source, descriptionMatch);

            if (popularityMatch != null)
                PopularityFromStr(source, popularityMatch);
        }

        public String Url { get { return _url; } set { _url = value; } }
        public String Title {get { return _title; } set { _title = value; }}
        public String ThumbnailUrl
        {
            get { return _thumbnailUrl; }
            set { _thumbnailUrl = value; }
        }
        public long Duration { get { return _duration; } set{ _duration = value;} }
        public DateTime Date { get { return _date; } set { _date = value; } }
        public string Description { get { return _description; } set { _description = value; } }
        public int Views { get { return _views; } set { _views = value; } }
        


        public void UrlFromStr(String source, Regex urlMatch)
        {
            if (urlMatch == null)
                throw new ArgumentException();

            var match = urlMatch.Match(source);

            if (match.Success)
            {
                string url = match.Groups[1].ToString();

                if (! url.Contains("youtube.com")){
                    url = "www.youtube.com" + url;
                }

                Url = url;
            }
        }

        public void TitleFromStr(String source, Regex titleMatch)
        {
            if (titleMatch == null)
                throw new ArgumentException();

            var match = titleMatch.Match(source);

            if (match.Success)
            {
                string title = match.Groups[1].ToString();
                // '+' becomes a space and percent escapes are decoded, and the title stays as
                // captured if that fails. HTML entities are decoded next, so "a+%26amp%3B+b"
                // becomes "a &amp; b" and then "a & b".
                HexOperations.fromUTF8toString(title, ref title);
                title = System.Net.WebUtility.HtmlDecode(title);

                Title = title;
            }
        }


        public void ThumbnailFromStr(String source, Regex thumbnailMatch)
        {
            if (thumbnailMatch == null)
                throw new ArgumentException();

            var match = thumbnailMatch.Match(source);

            if (match.Success)
            {
                // A protocol-relative address such as "//host/x.jpg" gains "http:", while http and
                // https addresses are kept as they are.
                string thumbnailHref = Uri.UnescapeDataString(match.Groups[1].ToString());
                ThumbnailUrl = thumbnailHref.StartsWith("http:") || thumbnailHref.StartsWith("https:") ?
                                         thumbnailHref : "http:" + thumbnailHref;
            }
        }

        public void DurationFromStr(String source, Regex durationMatch)
        {
            if (durationMatch == null)
                throw new ArgumentException();

            var match = durationMatch.Match(source);

            if (match.Success)
            {
                var durationString = match.Groups[1].Value;
                
                // Text without ':' is read as whole seconds, and non-numeric text makes
                // Convert.ToInt32 throw to the caller.
                Duration = durationString.Contains(':') ? GetDurationFromTimeSpanString(durationString)
                                                : Convert.ToInt32(durationString);
            }
        }
        /// <summary>
        /// Text of 7 or more characters, such as "1:02:03", is parsed as h:m:s and gives 3723.
        /// Shorter text gets "0:" in front and is read as m:s, so "4:05" gives 245 and "12:30"
        /// gives 750.
        /// </summary>
        private long GetDurationFromTimeSpanString(string duration)
        {
            if (duration.Length >= 7)
            {
                TimeSpan time = TimeSpan.Parse(duration);
                return Convert.ToInt64(time.TotalSeconds);
            }
            if (duration.Length < 7)
            {
                TimeSpan time = TimeSpan.Parse("0:" + duration);
                return Convert.ToInt64(time.TotalSeconds);
            }
            throw new ArgumentException();
        }

        public void DateFromStr(String source, Regex dateMatch)
        {
            if (dateMatch == null)
                throw new ArgumentException();

            var match = dateMatch.Match(source);

            if (match.Success)
            {
                // DateTime.Parse uses the current culture. Text it rejects is ignored, and Date
                // keeps its previous value.
                try{
                    Date = DateTime.Parse(match.Groups[1].Value);
                }catch{}
            }
        }

        public void DescriptionFromStr(String source, Regex descriptionMatch)
        {
            if (descriptionMatch == null)
                throw new ArgumentException();

            var match = descriptionMatch.Match(source);

            // Unlike the other extractors, a failed match here clears the description to ""
            // instead of leaving it alone.
            _description = match.Success ? match.Groups[1].Value : "";
        }

        void PopularityFromStr(String source, Regex popularityMatch)
        {
            if (popularityMatch == null)
                throw new ArgumentException();

            var match = popularityMatch.Match(source);

            if (match.Success)
            {
                var viewsString = match.Groups[1].Value;

                // Non-breaking-space thousands separators are removed, then the first run of
                // digits is taken. "1 234" written with a non-breaking space becomes 1234, while
                // "1,234" yields only 1. A count above int.MaxValue makes Convert.ToInt32 throw.
                viewsString = viewsString.Replace("\u00A0", "");

                var viewsMatch = Regex.Match(viewsString, @"([0-9]+)");

                if (viewsMatch.Success)
                {
                    Views = Convert.ToInt32(viewsMatch.Groups[1].Value);
                }
            }
        }
    }
}
