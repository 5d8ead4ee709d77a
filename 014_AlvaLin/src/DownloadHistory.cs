/*
 * Keeps a list of finished downloads and stores it in the one XML file named at construction.
 * Callers add items through Downloads, call Save to write the whole list, and call Load to replace
 * it from disk. Both methods swallow every exception, so a missing or unreadable file leaves the
 * in-memory list unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace AlvaLin
{
    [Serializable]
    public sealed class DownloadHistory
    {
        private readonly string filename;

        /// <summary>
        /// Rejects null, empty or whitespace-only paths up front, so Load and Save always have a
        /// file name.
        /// </summary>
        public DownloadHistory(string filename)
        {
            if (string.IsNullOrWhiteSpace(filename))
                throw new ArgumentNullException("Filename is null or empty!");

            this.filename = filename;
        }

        public IList<DownloadHistoryItem> Downloads { get { return m_downloads; } }

        private IList<DownloadHistoryItem> m_downloads = new List<DownloadHistoryItem>();
            
        /// <summary>
        /// Load assigns a new list instance, so a reference taken from Downloads before loading
        /// still points at the old list. DTD processing is prohibited and no resolver is set, so a
        /// document with a DOCTYPE fails to load and the previous list stays.
        /// </summary>
        public void Load()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<DownloadHistoryItem>));
                using (FileStream file = new FileStream(this.filename, FileMode.Open, FileAccess.Read))
                using (XmlReader reader = XmlReader.Create(file, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    this.m_downloads = (List<DownloadHistoryItem>) serializer.Deserialize(reader);
                }
            }
            catch (Exception)
            {}
        }

        public void Save()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<DownloadHistoryItem>));
                // FileMode.Create overwrites any existing file with the current list.
                using (FileStream file = new FileStream(this.filename, FileMode.Create, FileAccess.Write))
                {
                    serializer.Serialize(file, this.m_downloads);
                }
            }
            catch (Exception)
            {
            }
        }


        [Serializable]
        public struct DownloadHistoryItem
        {
            public string PageUrl { get; set; }
            public string Title { get; set; }
            public FormatType Format { get; set; }
            public long Size { get; set; }
            public long Duration { get; set; }
            public DateTime DownloadCompletedTime { get; set; }

            /// <summary>
            /// Chains to the default constructor so the struct's auto-property backing fields count
            /// as assigned before the setters run. The completion time is stamped in UTC at
            /// construction.
            /// </summary>
            public DownloadHistoryItem( QualityInfo qInfo, SingleVideoInfo vInfo)
                : this()
            {
                this.PageUrl = vInfo.m_url;
                this.Title = vInfo.m_title;
                this.Format = qInfo.m_formatType;
                this.Size = qInfo.m_size;
                this.Duration = vInfo.m_duration;
                this.DownloadCompletedTime = DateTime.UtcNow;
            }
        }
    }
}
