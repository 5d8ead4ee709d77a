/*
 * Keeps a list of key and link pairs downloaded as XML and hands out one at random. Load starts a
 * single background worker, which fetches one of two XML feeds chosen by the notEmpty flag and
 * deserializes it into a shared static instance. Until that instance exists, GetRandomTag returns
 * a built-in default tag. Starting a new load clears the instance, so the default is returned
 * while the download runs and again if the download fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using VideoConverter.Models;
using Common.GlobalStrings;

namespace VideoConverter.Tools
{
    /// <summary>
    /// One entry read from the Key and Ref attributes of a Tag element.
    /// </summary>
    public class HTMLTag
    {
        [XmlAttribute]
        public string Key;
        [XmlAttribute]
        public string Ref;

    }

    [XmlRoot("HTMLTags", IsNullable = false)]
    public class HTMLTags
    {
        /// <summary>
        /// Shared instance that GetRandomTag reads. It stays null until a download has been parsed
        /// successfully.
        /// </summary>
        private static HTMLTags _this;
        /// <summary>
        /// The feed choice of the most recent load. It decides which address is fetched and whether
        /// a later Load call reloads.
        /// </summary>
        private static bool _notEmpty;
        private Random _random;
        [XmlArrayItem("Tag")]
        [XmlArray("Tags")]
        public List<HTMLTag> Tags;

        private static BackgroundWorker _loadXMLWorker;

        #region Static methods
        private HTMLTags()
        {
        }

        /// <summary>
        /// On first use the Random is seeded from the current millisecond. Next(0, Count) picks an
        /// index from 0 to Count - 1.
        /// </summary>
        public static HTMLTag GetRandomTag()
        {
            if (_this == null)
            {
                return new HTMLTag { Ref = "http://www.videotools.example/free_video_converter/", Key = "video converter" };
            }
            if (_this._random == null)
            {
                _this._random = new Random(DateTime.Now.Millisecond);
            }
               return _this.Tags[_this._random.Next(0, _this.Tags.Count)];
        }

        /// <summary>
        /// Unknown nodes and attributes in the feed are ignored and do not stop deserialization.
        /// </summary>
        private static void serializer_UnknownNode(object sender, XmlNodeEventArgs e)
        {
            
        }

        private static void serializer_UnknownAttribute(object sender, XmlAttributeEventArgs e)
        {

        }

        #endregion

        #region Public methods
        public static void Load(bool notEmpty)
        {
            // The worker is created and subscribed to DoWork only once, so repeated Load calls do
            // not add handlers.
            if (_loadXMLWorker == null)
            {
                _loadXMLWorker = new BackgroundWorker();
                _loadXMLWorker.DoWork += LoadXMLWorkerDoWork;
            }

            // No new load is started while one is still running.
            if (!_loadXMLWorker.IsBusy && (_this == null || _notEmpty != notEmpty))
            {
                _notEmpty = notEmpty;
                _loadXMLWorker.RunWorkerAsync();
            }
        }
        #endregion

        #region Static methods

        private static void LoadXMLWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            // Clearing the instance first makes GetRandomTag return the default while the download
            // runs and whenever it fails.
            _this = null;
            string httpAddress = string.Empty;
            if (_notEmpty)
            {
                httpAddress = @"http://download.videotools.example/ForApplicationEmbedHTMLExample/EmbedHTMLKeys.xml";
            }
            else
            {
                httpAddress = @"http://download.videotools.example/ForApplicationEmbedHTMLExample/EmbedEmptyHTMLKeys.xml";
            }

            if (string.IsNullOrEmpty(httpAddress))
            {
                return;
            }

            HttpWebResponse res = null;
            try
            {

                var req = (HttpWebRequest)WebRequest.Create(httpAddress);
                // When the options enable a proxy, the request goes through that proxy's address
                // and port.
                if (Options.CreateOptions().ProxyEnabled)
                {
                    req.Proxy = new WebProxy(
                          Options.CreateOptions().Proxy.Address, Options.CreateOptions().Proxy.Port);
                }
                res = (HttpWebResponse)req.GetResponse();
                XmlSerializer serializer = new XmlSerializer(typeof(HTMLTags));
                serializer.UnknownNode += serializer_UnknownNode;
                serializer.UnknownAttribute += serializer_UnknownAttribute;
                using (Stream stream = res.GetResponseStream())
                {
                    try
                    {
                        // DTD processing is prohibited and no resolver is set, so the parser does
                        // not load external entities while reading the response.
                        XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                        using (XmlReader reader = XmlReader.Create(stream, settings))
                        {
                            _this = (HTMLTags)serializer.Deserialize(reader);
                        }
                    }
                    catch(Exception exc)
                    {
                        Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, exc.ToString());
                    }

                }
            }
            catch (Exception)
            {
                
                return;
            }
            finally
            {
                if (res != null)
                {
                    res.Close();
                }

            }
        }
        

        #endregion
    }
}
