/*
 * Reads and writes typed values under one HKEY_CURRENT_USER key, and looks up several special
 * folders. An instance creates its key in the constructor. It then either works through a handle
 * kept open between Open and Close, or, when no handle is open, opens and closes the key around
 * each single read or write. State records the mode: Null means no handle is held, while Editing
 * and Reading mean Open ran with writable true or false. The static helpers read the per-user
 * Shell Folders key or build Sample paths under the common media folders.
 */
using System;
using Microsoft.Win32;

namespace Common
{
    public class Regedit
    {
        #region StaticMethod
        private static string m_SpecialFolder_MyVideos;
        /// <summary>
        /// Returns the My Video entry of the per-user Shell Folders key, or defaultVideoPath when
        /// that entry is absent. A non-string entry yields null because of the as cast.
        /// </summary>
        public static string SpecialFolder_MyVideos(string defaultVideoPath)
        {
            if (m_SpecialFolder_MyVideos != null)
            {
                return m_SpecialFolder_MyVideos;
            }

            RegistryKey key = Registry.CurrentUser;
            // CreateSubKey opens the key writable and creates it if it is missing, so the read
            // works even on a profile without the key.
            key = key.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders");
            var path = key.GetValue("My Video", defaultVideoPath) as string;
            key.Close();
            return path;
        }
        /// <summary>
        /// Same lookup for the Personal entry, with defaultDocumentsPath as the fallback.
        /// </summary>
        public static string SpecialFolder_MyDocuments(string defaultDocumentsPath)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders");
            var path = key.GetValue("Personal", defaultDocumentsPath) as string;
            key.Close();
            return path;
        }
        /// <summary>
        /// Each Sample path is a common folder plus a fixed subfolder name; for example,
        /// CommonVideos gives CommonVideos\Sample Videos. The folder is not checked for existence.
        /// </summary>
        public static string SpecialFolder_SampleVideo => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonVideos), "Sample Videos");
        public static string SpecialFolder_SampleMusic => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonMusic), "Sample Music");
        public static string SpecialFolder_SamplePictures => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPictures), "Sample Pictures");
        #endregion

        #region Fields

        private enum State { Null, Editing, Reading }

        private string m_RegPath;
        private RegistryKey m_RegistryKey;
        private State m_State;
        #endregion

        #region Constructor
        /// <summary>
        /// Creating the key here and closing it at once makes sure the key exists for the later
        /// OpenSubKey calls. No handle is held afterwards.
        /// </summary>
        public Regedit(string regPath)
        {
            m_RegPath = regPath;
            m_RegistryKey = Registry.CurrentUser.CreateSubKey(m_RegPath);
            m_RegistryKey.Close();
            m_State = State.Null;
        }
        #endregion

        #region Methods
        public void Open(bool writable)
        {
            // The key is always opened with write access. The writable flag only decides the
            // State, which the SetValue overloads use to write through this handle.
            m_RegistryKey = Registry.CurrentUser.OpenSubKey(m_RegPath, true);
            if (writable) m_State = State.Editing;
            else m_State = State.Reading;
        }
        /// <summary>
        /// Ends the Open mode. Later calls go back to opening the key for each read or write.
        /// </summary>
        public void Close()
        {
            m_RegistryKey.Close();
            m_State = State.Null;
        }
        /// <summary>
        /// When Editing, writes through the open handle. Otherwise it opens a writable handle,
        /// writes and closes it. If Reading, it then reopens a read-only handle so later GetValue
        /// calls still find an open key.
        /// </summary>
        public void SetValue(string name, int value)
        {
            if (name == null) return;
            if (m_State == State.Editing)
            {
                m_RegistryKey.SetValue(name, value, RegistryValueKind.DWord);
            }
            else
            {
                m_RegistryKey = Registry.CurrentUser.OpenSubKey(m_RegPath, true);
                m_RegistryKey.SetValue(name, value, RegistryValueKind.DWord);
                m_RegistryKey.Close();
                if (m_State == State.Reading)
                    m_RegistryKey = Registry.CurrentUser.OpenSubKey(m_RegPath, false);
            }
        }
        /// <summary>
        /// Same pattern as the int overload, stored as a QWord.
        /// </summary>
        public void SetValue(string name, long value)
        {
            if (name == null) return;
            if (m_State == State.Editing)
            {
                m_RegistryKey.SetValue(name, value, RegistryValueKind.QWord);
            }
            else
            {
                m_RegistryKey = Registry.CurrentUser.OpenSubKey(m_RegPath, true);
                m_RegistryKey.SetValue(name, value, RegistryValueKind.QWord);
                m_RegistryKey.Close();
                if (m_State == State.Reading)
                    m_RegistryKey = Registry.CurrentUser.OpenSubKey(m_RegPath, false);
            }
        }
        /// <summary>
        /// Returns without writing when either the name or the value is null.
        /// </summary>
        public void SetValue(string name, string value)
        {
            if (value == null || name == null) return;
            if (m_State == State.Editing)
            {
                m_RegistryKey.SetValue(name, value, RegistryValueKind.String);
            }
            else
            {
                m_RegistryKey = Registry.CurrentUser.OpenSubKey(m_RegPath, true);
                m_RegistryKey.SetValue(name, value, RegistryValueKind.String);
                m_RegistryKey.Close();
                if (m_State == State.Reading)
                    m_RegistryKey = Registry.CurrentUser.OpenSubKey(m_RegPath, false);
            }
        }
        public void SetValue(string name, bool value)
        {
            if (name == null) return;
            if (m_State == State.Editing)
            {
                // Booleans are stored as DWord 1 or 0, which is what the bool GetValue reads back.
                m_RegistryKey.SetValue(name, value ? 1 : 0, RegistryValueKind.DWord);
            }
            else
            {
                m_RegistryKey = Registry.CurrentUser.OpenSubKey(m_RegPath, true);
                m_RegistryKey.SetValue(name, value ? 1 : 0, RegistryValueKind.DWord);
                m_RegistryKey.Close();
                if (m_State == State.Reading)
                    m_RegistryKey = Registry.CurrentUser.OpenSubKey(m_RegPath, false);
            }
        }
        /// <summary>
        /// With a handle open, reads through it. Otherwise it opens the key read-only for this one
        /// read. The cast expects a DWord, so a value stored as another kind, such as a string,
        /// throws InvalidCastException.
        /// </summary>
        public int GetValue(string name, int defaultValue)
        {
            if (name == null) return defaultValue;
            if (m_State != State.Null)
                return (int)m_RegistryKey.GetValue(name, defaultValue);
            m_RegistryKey = Registry.CurrentUser.OpenSubKey(m_RegPath, false);
            int value = (int)m_RegistryKey.GetValue(name, defaultValue);
            m_RegistryKey.Close();
            return value;
        }
        /// <summary>
        /// Reads a QWord back as long. A DWord stored under the same name comes back boxed as int
        /// and fails the unboxing cast.
        /// </summary>
        public long GetValue(string name, long defaultValue)
        {
            if (name == null) return defaultValue;
            if (m_State != State.Null)
                return (long)m_RegistryKey.GetValue(name, defaultValue);
            m_RegistryKey = Registry.CurrentUser.OpenSubKey(m_RegPath, false);
            long value = (long)m_RegistryKey.GetValue(name, defaultValue);
            m_RegistryKey.Close();
            return value;
        }
        public string GetValue(string name, string defaultValue)
        {
            if (name == null) return defaultValue;
            if (m_State != State.Null)
                return (string)m_RegistryKey.GetValue(name, defaultValue);
            m_RegistryKey = Registry.CurrentUser.OpenSubKey(m_RegPath, false);
            string value = (string)m_RegistryKey.GetValue(name, defaultValue);
            m_RegistryKey.Close();
            return value;
        }
        /// <summary>
        /// Any nonzero DWord reads as true; for example, 2 gives true and 0 gives false. The
        /// default is passed in as 1 or 0, so a missing value goes through the same comparison.
        /// </summary>
        public bool GetValue(string name, bool defaultValue)
        {
            if (name == null) return defaultValue;
            if (m_State != State.Null)
                return ((int)m_RegistryKey.GetValue(name, defaultValue ? 1 : 0) != 0);
            m_RegistryKey = Registry.CurrentUser.OpenSubKey(m_RegPath, false);
            bool value = ((int)m_RegistryKey.GetValue(name, defaultValue ? 1 : 0) != 0);
            m_RegistryKey.Close();
            return value;
        }
        #endregion
    }
}
