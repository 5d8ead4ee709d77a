// Stand-in for the FoxSDK disc burning library: keeps the project and the disc (Medium) it is given; burning to the image device writes the
// project's folders as an ISO image (DiscUtils); with no drive attached every other job ends with an error.
using System;
using System.Collections.Generic;
using System.IO;
using DiscUtils.Iso9660;

namespace FoxSDK
{
    public class Burner
    {
        const string ImageDevice = "#Image";

        public BurnerOptions Options { get; } = new BurnerOptions();
        public string Language { get; set; }
        public string BurnDevice { get; set; }
        public ProjectType Project { get; private set; }
        public List<(string Source, string Target, string Mask, bool Recursive)> Dirs { get; } = new List<(string, string, string, bool)>();

        public event EventHandler<ProcessEventArgs> ProcessEvent;
        public event EventHandler FinalizeEvent;
        public event EventHandler JobDoneEvent;
        public event EventHandler<BurnDoneEventArgs> BurnDoneEvent;
        public event EventHandler<EraseDoneEventArgs> EraseDoneEvent;

        public bool Initialize(string licenseKey, ASPIInterface aspi, bool scanDevices) { return false; }
        public void CreateProject(ProjectType project) { Project = project; }
        public void ClearAll() { Dirs.Clear(); }

        public bool AddDir(string sourceDir, string targetDir, string mask, FileAttributes attributes, bool recursive, SavePathOption option)
        {
            if (!System.IO.Directory.Exists(sourceDir))
                return false;
            Dirs.Add((sourceDir, targetDir, mask, recursive));
            return true;
        }

        public string GetLastError() { return "No burning device"; }
        public MediumInfo Medium { get; set; }
        public MediumInfo GetMediumInfo() { return Medium; }
        public bool LockMedium(bool lockValue) { return false; }
        public void EjectDevice() { }
        public bool Prepare() { return true; }

        /// <summary>
        /// The image device is "#Image" followed by the image's path.
        /// </summary>
        public bool Burn()
        {
            string error = BurnDevice != null && BurnDevice.StartsWith(ImageDevice) ? WriteImage(BurnDevice.Substring(ImageDevice.Length)) : GetLastError();
            ProcessEvent?.Invoke(this, new ProcessEventArgs { m_fPercent = 100 });
            BurnDoneEvent?.Invoke(this, new BurnDoneEventArgs { m_strError = error });
            JobDoneEvent?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public void Erase(bool quick, bool eject)
        {
            EraseDoneEvent?.Invoke(this, new EraseDoneEventArgs { m_strError = GetLastError() });
            JobDoneEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Abort() { }

        /// <summary>
        /// The project's folders' files under their target folders in an ISO 9660 image at path; the error, "" when written.
        /// </summary>
        string WriteImage(string path)
        {
            try
            {
                var builder = new CDBuilder { UseJoliet = Options.Joliet, VolumeIdentifier = Options.VolumeLabel ?? string.Empty };
                foreach (var dir in Dirs)
                {
                    foreach (string file in Directory.GetFiles(dir.Source, dir.Mask, dir.Recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
                    {
                        string name = file.Substring(dir.Source.Length).TrimStart('/', '\\').Replace('/', '\\');
                        builder.AddFile((dir.Target.Trim('\\') + "\\" + name).TrimStart('\\'), file);
                    }
                }
                builder.Build(path);
                return "";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }
    }

    public class BurnerOptions
    {
        public bool TestBurn { get; set; }
        public bool PerformOPC { get; set; }
        public bool Joliet { get; set; }
        public bool RockRidge { get; set; }
        public bool EjectAfterBurn { get; set; }
        public int CacheSize { get; set; }
        public bool VerifyAfterBurn { get; set; }
        public string VolumeLabel { get; set; }
    }

    public class MediumInfo
    {
        public long UsedSize { get; set; }
        public MediumType TypeCode { get; set; }
    }

    public class ProcessEventArgs : EventArgs { public float m_fPercent; }
    public class BurnDoneEventArgs : EventArgs { public string m_strError = ""; }
    public class EraseDoneEventArgs : EventArgs { public string m_strError = ""; }

    [Flags]
    public enum FileAttributes
    {
        Normal = 0x80,
        ReadOnly = 0x1,
        Hidden = 0x2,
        Archive = 0x20,
        Temporary = 0x100,
        Offline = 0x1000
    }

    public enum ASPIInterface { Internal, ASPI }
    public enum ProjectType { DVD, DVDV, BluRay }
    public enum SavePathOption { NoPath, FullPath }
    public enum MediumType { Unknown, DVDPlusR, DVDPlusRW, DVDRam, DVDRWIncRestricted, DVDRWSeqRestricted, DVDRWovr, DVDPlusRDL, DVDPlusRWDL, DVDMinusRDL, BDR, BDRDL }
}
