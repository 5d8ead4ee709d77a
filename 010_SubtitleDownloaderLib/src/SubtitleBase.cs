/*
 * Shared base for subtitle processors and the first stage of detection. detectSubtitles extracts a
 * video key from the media URL with parseVideoKey and backParse, then fetches each detect URL with
 * the key appended and keeps every non-empty response by type. Subclasses implement parseSubtitles
 * to fill a SubtitleInfo with timed atoms.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SubtitleDownloaderLib
{
    abstract class SubtitleBase
    {
        private SubtitleType m_type = SubtitleType.UNKNOWN;

        public SubtitleType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        /// <summary>
        /// Returns OK even when every fetch fails, leaving an empty dictionary; only a missing URL
        /// or key gives WRONG_INPUT_PARAMETERS. Both ref arguments are replaced, not merged.
        /// </summary>
        public static Errors detectSubtitles(string mediaUrl, string proxy, string login, string password,
            ref Dictionary<SubtitleType, string> contentDictionary, ref string videoKey)
        {
            if (string.IsNullOrEmpty(mediaUrl))
            {
                return Errors.WRONG_INPUT_PARAMETERS;
            }

            try
            {
                contentDictionary = new Dictionary<SubtitleType, string>();
                string content = null;
                videoKey = null;

                if (string.IsNullOrEmpty(videoKey = parseVideoKey(mediaUrl)))
                {
                    return Errors.WRONG_INPUT_PARAMETERS;
                }

                foreach (SubtitleType type in Constants.DetectUrls.Keys)
                {
                    if (!string.IsNullOrEmpty(content = Facilities.request(Constants.DetectUrls[type] + videoKey, proxy, login, password)))
                    {
                        contentDictionary.Add(type, content);
                    }

                }

                return Errors.OK;
            }
            catch
            {
                return Errors.UNKNOWN_ERROR;
            }
        }

        

        /// <summary>
        /// Scans backwards so the last occurrence of prefix wins, then takes the KeyLength
        /// characters after it: for a/b/abcdefghijk and prefix /, the key is abcdefghijk. Fewer
        /// than 11 characters after the match make Substring throw and the result false.
        /// </summary>
        private static bool backParse(string link, string prefix, ref string key)
        {
            if (link == null || prefix == null)
            {
                return false;
            }

            try
            {
                // Clearing key first means any later false result leaves it null.
                key = null;

                for (int i = link.Length - prefix.Length; i >= 0; i--)
                {
                    if (link.Substring(i, prefix.Length).Equals(prefix))
                    {
                        key = link.Substring(i + prefix.Length, Constants.KeyLength);
                        break;
                    }
                }

                if (key == null)
                {
                    return false;
                }

                return true;
            }
            catch
            {
                return false;
            }
            
        }

        /// <summary>
        /// Tries the watch?v= and watch#v= markers on the URL first. Failing that, it asks
        /// ValriNo.HTTPOperations.Redirect for a target, and on a real redirect tries watch?v=
        /// there. Either way it then falls back to the 11 characters after the last slash, refused
        /// if they contain =, and then to those after the last =, returning null when all fail.
        /// </summary>
        private static string parseVideoKey(string url)
        {
            try
            {
                string key = null;
                string redirected = null;

                if (!ValriNo.Misc.ParseVideoKey(url, "watch?v=", Constants.KeyLength, ref key) ||
                    string.IsNullOrEmpty(key))
                {
                    if (!ValriNo.Misc.ParseVideoKey(url, "watch#v=", Constants.KeyLength, ref key) ||
                        string.IsNullOrEmpty(key))
                    {
                        ValriNo.HTTPOperations.Redirect(url, ref redirected);

                        // A null result and the literal "not redirected" both mean no redirect was
                        // followed.
                        if (redirected != null && !redirected.Equals("not redirected"))
                        {
                            url = redirected;

                            if (((!ValriNo.Misc.ParseVideoKey(url, "watch?v=", Constants.KeyLength, ref key) ||
                                    string.IsNullOrEmpty(key))) && ((!backParse(url, "/", ref key) || 
                                    string.IsNullOrEmpty(key) || key.Contains("="))))
                            {
                                if (!backParse(url, "=", ref key))
                                {
                                    return null;
                                }
                            }
                        }
                        else if ((!backParse(url, "/", ref key) || string.IsNullOrEmpty(key) || key.Contains("=")))
                        {
                            if (!backParse(url, "=", ref key))
                            {
                                return null;
                            }
                        }
                    }
                }

                return key;
            }
            catch
            {
                return null;
            }
        }

        public abstract SubtitleInfo parseSubtitles(SubtitleInfo subInfo);
    }
}
