/*
 * Base for input and output infos, carrying the file path to write.
 */
namespace SubtitleDownloaderLib
{
    public class InfoBase
    {
        string m_filePath;
        public string FilePath
        {
            get { return m_filePath; }
            set { m_filePath = value; }
        }
    }
}
