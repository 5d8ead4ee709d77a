/*
 * Process-wide registry of Downloader objects that finds one by the URL stored in its resource
 * location's quality info. Initialize copies the supplied downloaders and records their URLs.
 * GetDownloader checks that URL list first and only then searches the downloaders. The single
 * instance is created through a nested holder class.
 */
using System;
using System.Collections.Generic;
using MyDownloader.Core;
using System.Linq;

namespace DownloaderCommon
{
    public class PersistentDownloaders : IPersistentDownloaders
    {
        public static PersistentDownloaders Instance
        {
            get
            {
                return SingletonNested.Instance;
            }
        }

        /// <summary>
        /// Null until Initialize has run.
        /// </summary>
        public List<Downloader> Downloaders
        {
            get
            {
                return _downloaders;
            }
        }

        public void Initialize(IEnumerable<Downloader> downloaders)
        {
            _downloaders = new List<Downloader>(downloaders);
            _videoUrls.AddRange(_downloaders.Select(downloader => downloader.ResourceLocation.QualityInfo.m_url));
        }

        public IDownloader GetDownloader(string videoUrl)
        {
            if (_videoUrls.Contains(videoUrl))
            {
                // Find returns the first downloader whose URL matches, so when URLs are duplicated
                // the earliest one wins.
                return _downloaders.Find(downloader => downloader.ResourceLocation.QualityInfo.m_url == videoUrl);
            }
            // Any URL not recorded returns null, including every lookup made before Initialize has
            // run.
            return null;
        }

        #region Singleton

        private class SingletonNested
        {
            public static PersistentDownloaders Instance = new PersistentDownloaders();
        }

        private PersistentDownloaders()
        {}

        #endregion

        List<String> _videoUrls = new List<String>();
        List<Downloader> _downloaders;
    }
}
