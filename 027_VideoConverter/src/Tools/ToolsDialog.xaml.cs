/*
 * Tracks which social actions a named button group triggered, opening each action's page in the
 * default browser and swallowing any launch error. LogSocialButtons later reports the recorded
 * actions to StatisticLog under the key "SocialButtonGroup#" plus Name, so it should run after the
 * user is done with the group.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Common;
using ConverterCommon.Models;


namespace VideoConverter.Tools
{
    public class SocialButtonGroup
    {
        public string Name { get; private set; }
        private const string SocialButtonGroupString = "SocialButtonGroup";

        private bool _isTweeted;
        private bool _isGooglePlusOne;
        private bool _isLiked;

        public SocialButtonGroup(string name)
        {
            Name = name;
        }

        public void Tweet()
        {
            // The flag is set before launching, so a click counts even if the browser fails to
            // open.
            _isTweeted = true;
            try
            {
                Random random = new Random();
                // Picks one list entry uniformly, since Next's upper bound is exclusive.
                int tweetIndex = random.Next(0, Common.SocialButtons.VideoConverterTwits.Count);
                System.Diagnostics.Process.Start(Common.SocialButtons.VideoConverterTwits[tweetIndex]);
            }
            catch (Exception) {}
        }

        public void GooglePlusOne()
        {
            _isGooglePlusOne = true;
            string url = "http://www.dravoto.example/free_video_converter/?from=app";
            string locale = Options.Instance.CultureInfo.Name;
            if (locale.Length >= 2)
            {
                // Takes the last two characters of the culture name, so "pt-BR" gives "br" and
                // "fr" stays "fr"; names shorter than two characters keep the default page.
                locale = locale.Substring(locale.Length - 2, 2).ToLower();
                // Any culture whose language is English keeps the default page, whatever its
                // region.
                if (Options.Instance.CultureInfo.TwoLetterISOLanguageName.ToLower() != "en")
                {
                    url = "http://www.dravoto.example/" + locale + "/free_video_converter/?from=app";
                }
            }
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception) { }
        }

        public void Like()
        {
            _isLiked = true;
            try
            {
                System.Diagnostics.Process.Start("http://www.facebook.com/Dravoto");
            }
            catch (Exception) { }
        }

        public void LogSocialButtons()
        {
            if (_isTweeted)
            {
                StatisticLog.LogValues(SocialButtonGroupString + "#" + Name, "Tweet");
            }
            if (_isGooglePlusOne)
            {
                StatisticLog.LogValues(SocialButtonGroupString + "#" + Name, "GooglePlusOne");
            }
            if (_isLiked)
            {
                StatisticLog.LogValues(SocialButtonGroupString + "#" + Name, "Like");
            }
            // Logs "No" only when none of the three actions was taken, so every group writes at
            // least one entry.
            if (!_isTweeted && !_isGooglePlusOne && !_isLiked)
            {
                StatisticLog.LogValues(SocialButtonGroupString + "#" + Name, "No");
            }
        }
    }
}
