namespace SubtitleDownloaderLib
{
    /// <summary>
    /// Common holder for the destination file path of a subtitle or output file.
    /// </summary>
    public class InfoBase
    {
        string m_fileName;
        public string FilePath
        {
            get { return m_fileName; }
            set { m_fileName = value; }
        }
    }
}
