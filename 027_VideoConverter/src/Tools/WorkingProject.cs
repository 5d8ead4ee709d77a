/*
 * Saves and restores the converter's working project as XML files in a Projects folder under the
 * user's Documents directory, with some settings going to the registry instead. SaveProject
 * rebuilds a WorkingProjectList from the live tracks, options and format settings, then serializes
 * it; LoadProject deserializes a file and pushes its contents back into the tracks, options and
 * settings through the MainViewModel. All state is static, so a WorkingProject must be constructed
 * first to supply the view model. Unnamed saves go to an "Autosave" project guarded by a named
 * mutex, and at class start-up an autosave file whose mutex no running process holds is adopted as
 * a terminated project that LoadProject can restore.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using VideoConverter.Models;
using ConverterCommon;
using NLog;
using Common;
using Common.Tools;
using VideoConverter.ViewModels;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Tracks;
using VideoConverter.Models.ConvertSettings;

namespace VideoConverter.Tools.WorkingProject
{
    public class WorkingProject
    {
        #region Serializer Errors Event Handlers

        /// <summary>
        /// Both handlers are empty, so unknown elements and attributes in a project file are passed
        /// over without effect on the result.
        /// </summary>
        private static void SerializerUnknownNode(Object sender, XmlNodeEventArgs e)
        { 
        }
        
        private static void SerializerUnknownAttribute(Object sender, XmlAttributeEventArgs e)
        {
        }

        #endregion
        
        #region Serializer Class

        /// <summary>
        /// TrackList is typed List&lt;object&gt;, so XmlSerializer only accepts the item types
        /// listed here; each item is written as a Track element tagged with its type, and adding a
        /// new track project class means adding it here too.
        /// </summary>
        [XmlInclude(typeof(AudioTrackProject))]
        [XmlInclude(typeof(VideoTrackProject))]
        [XmlInclude(typeof(URLTrackProject))]
        [XmlInclude(typeof(DVDTrackProject))]
        [XmlInclude(typeof(SlideShowTrackProject))]
        [XmlRoot("WorkingProject", IsNullable = false)]
        public class WorkingProjectList
        {
            /// <summary>
            /// Holds the AudioTrackProject, VideoTrackProject, DVDTrackProject,
            /// SlideShowTrackProject and URLTrackProject items in the order of Track.Tracks; it
            /// stays null when there were no tracks to save.
            /// </summary>
            [XmlElement("Track")] 
            public List<object> TrackList;

            [XmlElement("Options")] 
            public OptionsProject Options;

            /// <summary>
            /// Set from SettingsBase.CurrentFormat on save; a null value on load is replaced by
            /// "MP4".
            /// </summary>
            public string LastConvertGroupName;
            public int PresetIndex;
            public string ConvertFolder;
            public int DVDMenuTemplateIndex;
            /// <summary>
            /// Holds the integer value of the BD menu type; -1 on load means the BD settings are
            /// left alone.
            /// </summary>
            public int BDMenuIndex;
            public string DiscTitle;
        }

        public class SlideShowTrackProject
        {
            public List<string> FileList;
            public string Title;
            public double Interval;
            public List<string> AudioPathCollection;
            /// <summary>
            /// Position of the selected audio file inside AudioPathCollection, or -1 when none is
            /// used.
            /// </summary>
            public int AudioIndex;
            public bool IsPanoram;

            public SlideShowTrackProject()
            {
                FileList = new List<string>();
            }
        }

        public class AudioTrackProject
        {
            public string FilePath;
            public string Title;
            /// <summary>
            /// -1 means ImageFilePath holds the picture to show; any other value is a visualization
            /// index.
            /// </summary>
            public int VisualizationIndex;
            public string ImageFilePath;
            public bool IsTrackEdited;
        }

        public class VideoTrackProject
        {
            public string FilePath;
            public string Title;
            public List<string> AudioCollection;
            public int AudioCollectionIndex;
            public List<string> SubtitleCollection;
            public int SubtitleIndex;
            public string SubtitlesFontFamily;
            public byte SubtitlesFontSize;
            public int EditRotate;
            /// <summary>
            /// Each entry is a kept span between two consecutive begin times returned by the
            /// track's delete interval object.
            /// </summary>
            public List<DeleteIntervalProject> DeleteInterval;
            public bool IsTrackEdited;
            public bool IsFrameCropped;
            public bool IsFrameCroppedManually;
        }

        public class DeleteIntervalProject
        {
            [XmlAttribute]
            public long StartTime;

            [XmlAttribute]
            public long EndTime;
        }

        public class URLTrackProject
        {
            [XmlAttribute]
            public string URL;
        }

        /// <summary>
        /// Reuses every video field; FilePath holds the DVD folder and DVDTitleID picks the title
        /// within it.
        /// </summary>
        public class DVDTrackProject : VideoTrackProject
        {
            [XmlAttribute]
            public int DVDTitleID;
        }

        public class OptionsProject
        {
            public URLOptionsProject URLOptions;
            public string TempFolder;
            public AccelerationOptionsProject AcsellerationOptions;
            public ProxyProjectProject ProxyOptions;
            /// <summary>
            /// A culture name such as "en-US"; LoadOptions builds a CultureInfo from it.
            /// </summary>
            public string Languages;
            public bool Join;
        }

        public class URLOptionsProject
        {
            [XmlAttribute]
            public bool HideAdultVideo;

            [XmlAttribute]
            public bool HideAdultThumbs;
        }

        public class AccelerationOptionsProject
        {
            [XmlAttribute]
            public bool AvtoAcceleration;
            
            [XmlAttribute]
            public bool CudaAcceleration;
            
            [XmlAttribute]
            public bool DXVAAcceleration;
        }

        public class ProxyProjectProject
        {
            [XmlAttribute]
            public bool UseProxy;
            
            [XmlAttribute]
            public string HTTPProxy;
            
            [XmlAttribute]
            public int Port;
            
            [XmlAttribute]
            public bool AuthorizationRequired;
            
            [XmlAttribute]
            public string Login;
            
            [XmlAttribute]
            public string Password;
        }
        
        #endregion

        #region Fields

        private const string AutosaveProjectName = null;
        /// <summary>
        /// Relative path joined onto the Documents folder; the trailing backslash keeps it a
        /// directory for Path.Combine.
        /// </summary>
        private const string ProjectsDirectory = "Dravoto\\MiroVia\\Projects\\";
        /// <summary>
        /// Autosave file names are this prefix plus a 32-digit GUID; CheckForTerminatedProjects
        /// only considers files starting with it.
        /// </summary>
        private const string AutosaveProjectPrefix = "Autosave";

        /// <summary>
        /// Static, so the last constructed WorkingProject decides which view model every static
        /// method uses.
        /// </summary>
        private static MainViewModel _mainViewModel;
        
        /// <summary>
        /// The project being built by SaveProject or just read by ReadWorkingProjectFromXML; Load*
        /// and Save* methods all work on this one instance.
        /// </summary>
        private static WorkingProjectList _workingProjectList;

        private static string _myDocumentsPath;
        /// <summary>
        /// Null until a save or remove without a name creates it, or LoadProject adopts a
        /// terminated project's name.
        /// </summary>
        private static string _autoSaveProjectName = null;
        private static string _terminatedProjectName = null;
        /// <summary>
        /// Created owned under the autosave name and held for the life of the process, so other
        /// instances see the file as in use.
        /// </summary>
        private static Mutex _autoSaveProjectMutex = null;
        /// <summary>
        /// The mutex claimed for the adopted terminated project; LoadProject moves it into
        /// _autoSaveProjectMutex together with the name.
        /// </summary>
        private static Mutex _terminatedProjectMutex = null;
        private static readonly Logger Logger;

        #endregion

        /// <summary>
        /// True for the whole of LoadProject; SaveProject returns at once while it is set, so saves
        /// triggered while tracks are being re-added do not rewrite the file.
        /// </summary>
        public static bool IsLoading { get; private set; }

        /// <summary>
        /// True only when CheckForTerminatedProjects found an autosave file and won its mutex.
        /// </summary>
        public static bool HasTerminatedProject { get { return !string.IsNullOrEmpty(_terminatedProjectName); } }

        /// <summary>
        /// This runs once, on first use of the class. The startup scan also runs here, so
        /// HasTerminatedProject is settled before its first query.
        /// </summary>
        static WorkingProject()
        {
            Logger = LogManager.GetCurrentClassLogger();

            _myDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            CheckForTerminatedProjects();
        }

        /// <summary>
        /// The main view model creates the project it saves and restores; the settings dialogs are handed this instance.
        /// </summary>
        public WorkingProject(MainViewModel mainViewModel)
        {
            // The field is static, so LoadProject, SaveProject and the helpers they call need this
            // constructor to have run at least once.
            _mainViewModel = mainViewModel;
        }

        /// <summary>
        /// Saves as SaveProject does; a failure is logged and does not stop the caller's conversion.
        /// </summary>
        public void SafeSaveProject(string projectName)
        {
            try
            {
                SaveProject(projectName);
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Exception on SaveProject", ex);
            }
        }

        // ReSharper disable once UnusedMember.Global
        public static bool ReadWorkingProjectFromXML(string projectPath)
        {
            // A missing file is not an error: the project is reset to an empty list and true is
            // returned.
            if (!File.Exists(projectPath))
            {
                _workingProjectList = new WorkingProjectList();
                return true;
            }

            try
            {
                // A new serializer is built on each call; the two empty handlers are attached
                // before reading.
                var serializer = new XmlSerializer(typeof (WorkingProjectList));
                serializer.UnknownNode += SerializerUnknownNode;
                serializer.UnknownAttribute += SerializerUnknownAttribute;
                
                _workingProjectList = new WorkingProjectList();
                using (var fileStream = new FileStream(projectPath, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        // DTDs are rejected and no XmlResolver is set, so the reader does not
                        // fetch anything outside the file.
                        var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                        using (var xmlReader = XmlReader.Create(fileStream, readerSettings))
                        {
                            _workingProjectList = (WorkingProjectList) serializer.Deserialize(xmlReader);
                        }
                    }
                    catch (Exception)
                    {
                        // A file that cannot be parsed leaves an empty project, yet the method
                        // still returns true; false comes only from failures outside this inner
                        // try, such as opening the file.
                        _workingProjectList = new WorkingProjectList();
                    }
                }
                
                return true;
            }
            catch (Exception)
            {
                // Whatever failed, _workingProjectList is never left null after this method.
                _workingProjectList = new WorkingProjectList();
                return false;
            }
        }

        // ReSharper disable once UnusedMethodReturnValue.Local
        private static bool WriteWorkingProjectToXML(string path)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(WorkingProjectList));
                serializer.UnknownNode += SerializerUnknownNode;
                serializer.UnknownAttribute += SerializerUnknownAttribute;
                
                // StreamWriter replaces any existing file at the path; any exception returns
                // false, and SaveProject does not look at the result.
                TextWriter textWriter = new StreamWriter(path);
                serializer.Serialize(textWriter, _workingProjectList);
                textWriter.Close();
                
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        
        /// <summary>
        /// With no name, the current autosave is loaded; if there is none yet, a terminated project
        /// found at start-up is taken over, name and mutex, so later autosaves write back into that
        /// same file.
        /// </summary>
        public static void LoadProject(string projectName = null)
        {
            try
            {
                IsLoading = true;

                if (string.IsNullOrEmpty(projectName))
                {
                    if (string.IsNullOrEmpty(_autoSaveProjectName))
                    {
                        if (HasTerminatedProject)
                        {
                            _autoSaveProjectName = _terminatedProjectName;
                            _autoSaveProjectMutex = _terminatedProjectMutex;
                        }
                        else
                        {
                            // With neither name set, projectName stays null, the path lookup
                            // throws on projectName.Replace, and the catch below logs it, so
                            // nothing is loaded.
                            _autoSaveProjectName = null;
                        }
                    }

                    projectName = _autoSaveProjectName;
                }

                // The read result is ignored: every failure still leaves a non-null, possibly
                // empty, project for the steps below.
                ReadWorkingProjectFromXML(GetProjectPathByName(projectName));
                // One try covers all four steps, so an exception in one step, such as an unknown
                // culture name in LoadOptions, skips the steps after it.
                LoadTracks();
                LoadOptions();
                LoadConvertParameters();
                LoadFavouriteButton();
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Exception on LoadProject", ex);
            }
            finally
            {
                IsLoading = false;
            }
        }
        
        #region Load
        
        /// <summary>
        /// Only hands the project to AdderFromWorkingProject when it has at least one track,
        /// passing the view model's events and parse manager for it to use.
        /// </summary>
        private static void LoadTracks()
        {
            if (_workingProjectList != null && _workingProjectList.TrackList != null && _workingProjectList.TrackList.Count > 0)
            {
                var adder = new AdderFromWorkingProject();

                adder.AddFilesFromWorkingProject(_workingProjectList,
                                                 _mainViewModel.TrackOpenedEvent,
                                                 _mainViewModel.PhotoProjectOpenedEvent,
                                                 _mainViewModel.DVDProjectOpenedEvent,
                                                 _mainViewModel.URLOpenedEvent,
                                                 _mainViewModel.ParseManager);
            }
        }

        private static void LoadFavouriteButton()
        {
            // Locks the shared Regedit object so the Open, read and Close sequence is not
            // interleaved with other code locking the same object.
            lock (_mainViewModel.Regedit)
            {
                _mainViewModel.Regedit.Open(false);
                _mainViewModel.ReadFromRegistryFavouriteButton(_mainViewModel.Regedit);
                _mainViewModel.Regedit.Close();
            }
        }
        
        /// <summary>
        /// Fills the dialogs' output folders from the registry: at every start (the main view model) and again on a restore.
        /// </summary>
        public static void LoadOutputFolders(IRegedit regedit)
        {
            lock (regedit)
            {
                regedit.Open(false);
                // Five registry slots: "OutputDirectory" and "OutputPath1" to "OutputPath4"; slots
                // 0 to 2 fall back to ConstantPaths defaults when empty, slots 3 and 4 stay empty.
                var dirs = new string[5];
                dirs[0] = regedit.GetValue("OutputDirectory", string.Empty);
                dirs[1] = regedit.GetValue("OutputPath1", string.Empty);
                dirs[2] = regedit.GetValue("OutputPath2", string.Empty);
                dirs[3] = regedit.GetValue("OutputPath3", string.Empty);
                dirs[4] = regedit.GetValue("OutputPath4", string.Empty);
                if (string.IsNullOrEmpty(dirs[0]))
                    dirs[0] = ConstantPaths.DefaultOutputFolder0;
                if (string.IsNullOrEmpty(dirs[1]))
                    dirs[1] = ConstantPaths.DefaultOutputFolder1;
                if (string.IsNullOrEmpty(dirs[2]))
                    dirs[2] = ConstantPaths.DefaultOutputFolder2;

                // The collection is rebuilt from scratch, and only directories that exist on disk
                // are added, so later slots move up when an earlier one is missing.
                FormatSettings.OutputPathCollection.Clear();
            
                foreach (var dir in dirs)
                {
                    if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
                        FormatSettings.OutputPathCollection.Add(new Common.OutputPathViewModel(FormatSettings.OutputFileName, dir));
                }
                var index = regedit.GetValue("OutputPathIndex", 0);
                // A stored index is kept only when it falls in 1 to Count-1; e.g. index 3 with two
                // existing folders, or index 0, both become 0.
                if (index > FormatSettings.OutputPathCollection.Count - 1 || index <= 0)
                {
                    index = 0;
                }
                regedit.Close();
                FormatSettings.OutputPathCurrentIndex = index;
            }
        }

        /// <summary>
        /// Restores the preset index for the saved format group, the output folders and the DVD or
        /// BD menu choices.
        /// </summary>
        private static void LoadConvertParameters()
        {
            if (_mainViewModel == null && _workingProjectList == null)
                return;
            
            if (_workingProjectList.LastConvertGroupName == null)
                _workingProjectList.LastConvertGroupName = "MP4";
            // The preset index is applied only when the group exists and is a ConvertSettings;
            // e.g. "MP4" with PresetIndex 2 sets that group's preset to 2.
            if (_mainViewModel.SettingsList.Keys.Contains(_workingProjectList.LastConvertGroupName) &&
                _mainViewModel.SettingsList[_workingProjectList.LastConvertGroupName] is ConvertSettings)
                (_mainViewModel.SettingsList[_workingProjectList.LastConvertGroupName] as ConvertSettings).PresetIndex = _workingProjectList.PresetIndex;

            LoadOutputFolders(_mainViewModel.Regedit);

            // -1 is the only value that skips this block; an index absent from the file
            // deserializes as 0, so the block still runs.
            if (_workingProjectList.DVDMenuTemplateIndex != -1 && _mainViewModel.SettingsList.ContainsKey("DVD"))
            {
                (_mainViewModel.SettingsList["DVD"] as DVDSettings).MenuTemplateIndex = _workingProjectList.DVDMenuTemplateIndex;
                (_mainViewModel.SettingsList["DVD"] as DVDSettings).DiscName = _workingProjectList.DiscTitle;
            }

            if (_workingProjectList.BDMenuIndex != -1 && _mainViewModel.SettingsList.ContainsKey("BD"))
            {
                // Any exception in these two assignments falls back to the Domestic BD menu type.
                try
                {
                    (_mainViewModel.SettingsList["BD"] as BDSettings).MenuType = (BDWriter.BDMenuType) _workingProjectList.BDMenuIndex;
                    (_mainViewModel.SettingsList["BD"] as BDSettings).DiscName = _workingProjectList.DiscTitle;
                }
                catch(Exception)
                {
                    (_mainViewModel.SettingsList["BD"] as BDSettings).MenuType = BDWriter.BDMenuType.Domestic;
                }
            }

        }

        /// <summary>
        /// Copies URL, acceleration, proxy, language and join settings from the global option
        /// singletons into a fresh OptionsProject; LoadOptions relies on all three sub-objects
        /// being filled here.
        /// </summary>
        private static void SaveOptions()
        {
            var options = new OptionsProject();
            options.URLOptions = new URLOptionsProject();
            options.URLOptions.HideAdultVideo = Options.Instance.MakeAdultVideoHidden;
            options.URLOptions.HideAdultThumbs = ConverterOptions.Instance.HideAdultThumbs;

            options.AcsellerationOptions = new AccelerationOptionsProject();
            options.AcsellerationOptions.AvtoAcceleration = Options.Instance.AutoAcceleration;
            options.AcsellerationOptions.CudaAcceleration = Options.Instance.UseCUDA;
            options.AcsellerationOptions.DXVAAcceleration = Options.Instance.UseDXVA;

            options.ProxyOptions = new ProxyProjectProject();
            options.ProxyOptions.UseProxy = ConverterOptions.Instance.ProxyEnabled;
            options.ProxyOptions.HTTPProxy = ConverterOptions.Instance.Proxy.Address;
            options.ProxyOptions.Port = ConverterOptions.Instance.Proxy.Port;
            options.ProxyOptions.AuthorizationRequired = ConverterOptions.Instance.Proxy.AuthorizationRequired;
            options.ProxyOptions.Login = ConverterOptions.Instance.Proxy.Login;
            options.ProxyOptions.Password = ConverterOptions.Instance.Proxy.Password;

            // A non-blank UserCulture that differs from the active culture wins, so a chosen
            // language not yet applied is still saved.
            if (!string.IsNullOrWhiteSpace(Options.Instance.UserCulture) &&
                Options.Instance.CultureInfo.Name != Options.Instance.UserCulture)
            {
                options.Languages = Options.Instance.UserCulture;
            }
            else
            {
                options.Languages = Options.Instance.CultureInfo.Name;
            }

            options.Join = JoinSettings.Join;
            _workingProjectList.Options = options;
        }
        
        /// <summary>
        /// Only returns early when Options is null; the three sub-objects are used without checks,
        /// as SaveOptions always writes them.
        /// </summary>
        private static void LoadOptions()
        {
            if (_workingProjectList == null || _workingProjectList.Options == null)
            {
                return;
            }
            
            Logger.Info("Loading options for working project");

            ConverterOptions.Instance.HideAdultThumbs = _workingProjectList.Options.URLOptions.HideAdultThumbs;
            Options.Instance.MakeAdultVideoHidden = _workingProjectList.Options.URLOptions.HideAdultVideo;

            Options.Instance.AutoAcceleration = _workingProjectList.Options.AcsellerationOptions.AvtoAcceleration;
            Options.Instance.UseCUDA = _workingProjectList.Options.AcsellerationOptions.CudaAcceleration;
            Options.Instance.UseDXVA = _workingProjectList.Options.AcsellerationOptions.DXVAAcceleration;

            // ProxyEnabled is set even when no proxy address was saved, in which case the current
            // Proxy object is kept.
            ConverterOptions.Instance.ProxyEnabled = _workingProjectList.Options.ProxyOptions.UseProxy;
            if (!string.IsNullOrEmpty(_workingProjectList.Options.ProxyOptions.HTTPProxy))
            {
                ConverterOptions.Instance.Proxy = new Proxy(_workingProjectList.Options.ProxyOptions.HTTPProxy,
                                                                 _workingProjectList.Options.ProxyOptions.Port);
                ConverterOptions.Instance.Proxy.Login = _workingProjectList.Options.ProxyOptions.Login;
                ConverterOptions.Instance.Proxy.Password = _workingProjectList.Options.ProxyOptions.Password;
                ConverterOptions.Instance.Proxy.AuthorizationRequired = _workingProjectList.Options.ProxyOptions.AuthorizationRequired;
            }

            // The CultureInfo constructor throws on a null or unknown name, which ends this method
            // before the culture and join settings are stored.
            Options.Instance.CultureInfo = new System.Globalization.CultureInfo(_workingProjectList.Options.Languages);
            ApplicationSettings.Instance.Culture = _workingProjectList.Options.Languages;

            JoinSettings.Join = _workingProjectList.Options.Join;
        }
        #endregion

        #region Save

        /// <summary>
        /// Always starts from a new WorkingProjectList, so nothing from the last loaded file
        /// survives; the order is tracks, options, convert parameters, favourite button, then the
        /// file write.
        /// </summary>
        public static void SaveProject(string projectName = null)
        {
            if (IsLoading)
            {
                return;
            }

            // Any earlier project is dropped here; SaveTracks then only fills TrackList when
            // Track.Tracks is not empty.
            _workingProjectList = new WorkingProjectList();

            // Runs before SaveTracks reads Track.Tracks.
            _mainViewModel.AddTracksToConverter();
            SaveTracks();
            SaveOptions();
            SaveConvertParameters();
            SaveFavouriteButton();

            if (string.IsNullOrEmpty(projectName))
            {
                if (string.IsNullOrEmpty(_autoSaveProjectName))
                {
                    // GUID format "N" gives 32 hex digits with no hyphens, so the name is the
                    // prefix followed by those digits.
                    _autoSaveProjectName = AutosaveProjectPrefix + Guid.NewGuid().ToString("N");
                    // Owned from creation so that CheckForTerminatedProjects in another process
                    // gets createdNew false and skips this file.
                    _autoSaveProjectMutex = new Mutex(true, _autoSaveProjectName);
                }

                projectName = _autoSaveProjectName;
            }

            WriteWorkingProjectToXML(GetProjectPathByName(projectName));
        }

        /// <summary>
        /// Resolves an empty name the same way SaveProject does, so with no autosave yet a new name
        /// and mutex are made and no file is found to delete.
        /// </summary>
        public static void RemoveProject(string projectName = null)
        {
            if (string.IsNullOrEmpty(projectName))
            {
                if (string.IsNullOrEmpty(_autoSaveProjectName))
                {
                    _autoSaveProjectName = AutosaveProjectPrefix + Guid.NewGuid().ToString("N");
                    _autoSaveProjectMutex = new Mutex(true, _autoSaveProjectName);
                }

                projectName = _autoSaveProjectName;
            }

            // Deleting a missing file is avoided by the existence check; other I/O failures reach
            // the caller.
            string projectPath = GetProjectPathByName(projectName);
            if (File.Exists(projectPath))
            {
                File.Delete(projectPath);
            }
        }

        // ReSharper disable once UnusedMember.Global
        public static bool IsProjectExists(string projectName)
        {
            // Empty or null names return false before GetProjectPathByName, which would throw on
            // null.
            if (string.IsNullOrEmpty(projectName))
            {
                return false;
            }

            string projectPath = GetProjectPathByName(projectName);
            return File.Exists(projectPath);
        }

        private static void SaveFavouriteButton()
        {
            lock (_mainViewModel.Regedit)
            {
                _mainViewModel.Regedit.Open(true);
                _mainViewModel.WriteToRegistryFavouriteButton(_mainViewModel.Regedit);
                _mainViewModel.Regedit.Close();
            }
        }

        /// <summary>
        /// Records the current format in the project and writes its menu, preset and output folder
        /// values to the registry inside one Open/Close under the Regedit lock.
        /// </summary>
        private static void SaveConvertParameters()
        {
            lock (_mainViewModel.Regedit)
            {
                _mainViewModel.Regedit.Open(true);
                _workingProjectList.LastConvertGroupName = SettingsBase.CurrentFormat;
                // Only the branch for the current format runs, so values for other formats keep
                // what the new WorkingProjectList defaults them to.
                switch (SettingsBase.CurrentFormat)
                {
                    case "DVD":
                        if (_mainViewModel.SettingsList.ContainsKey("DVD"))
                        {
                            _workingProjectList.DVDMenuTemplateIndex = (_mainViewModel.SettingsList["DVD"] as DVDSettings).MenuTemplateIndex;
                            _workingProjectList.DiscTitle = (_mainViewModel.SettingsList["DVD"] as DiscSettings).DiscName;
                            _mainViewModel.Regedit.SetValue("DVDMenuTemplateIndex", _workingProjectList.DVDMenuTemplateIndex);
                        }
                        break;
                    
                    case "BD":
                        if (_mainViewModel.SettingsList.ContainsKey("BD"))
                        {
                            _workingProjectList.BDMenuIndex = (int)((_mainViewModel.SettingsList["BD"] as BDSettings).MenuType);
                            _workingProjectList.DiscTitle = (_mainViewModel.SettingsList["BD"] as DiscSettings).DiscName;
                            _mainViewModel.Regedit.SetValue("BDMenuType", _workingProjectList.BDMenuIndex);
                        }
                        break;

                    // Apple and MP3 both read the "Apple" settings entry, but the registry key
                    // uses the current format, e.g. "MP3PresetIndex".
                    case "Apple":
                    case "MP3":
                        if (_mainViewModel.SettingsList != null && _mainViewModel.SettingsList.ContainsKey("Apple"))
                        {
                            _workingProjectList.ConvertFolder = FormatSettings.OutputDirectory;
                            _workingProjectList.PresetIndex = (_mainViewModel.SettingsList["Apple"] as FormatMP4Settings).PresetIndex;
                            _mainViewModel.Regedit.SetValue(SettingsBase.CurrentFormat + "PresetIndex", (_mainViewModel.SettingsList["Apple"] as FormatMP4Settings).PresetIndex);
                            // Slot 0, when present, is written as
                            // "OutputDirectory", and slots 1 onward as "OutputPath1", "OutputPath2"
                            // and so on. These match the keys LoadConvertParameters reads back, up to
                            // OutputPath4.
                            if (FormatSettings.OutputPathCollection.Count > 0)
                                _mainViewModel.Regedit.SetValue("OutputDirectory", FormatSettings.OutputPathCollection[0].Directory);

                            // Slot i goes to "OutputPath" + i only when its FilePath is not blank;
                            // a slot skipped here keeps whatever value the registry already held.
                            for (int i = 1; i < FormatSettings.OutputPathCollection.Count; i++)
                            {
                                if (!string.IsNullOrWhiteSpace(FormatSettings.OutputPathCollection[i].FilePath))
                                    _mainViewModel.Regedit.SetValue("OutputPath" + i, FormatSettings.OutputPathCollection[i].Directory);
                            }

                            _mainViewModel.Regedit.SetValue("OutputPathIndex", FormatSettings.OutputPathCurrentIndex);
                        }
                        break;

                    case "HTML5":
                        if (_mainViewModel.SettingsList != null && _mainViewModel.SettingsList.ContainsKey("HTML5"))
                        {
                            _workingProjectList.ConvertFolder = FormatSettings.OutputDirectory;
                            _workingProjectList.PresetIndex = (_mainViewModel.SettingsList["HTML5"] as HTML5Settings).PresetIndex;
                            _mainViewModel.Regedit.SetValue(SettingsBase.CurrentFormat + "PresetIndex", (_mainViewModel.SettingsList["HTML5"] as HTML5Settings).PresetIndex);
                            if (FormatSettings.OutputPathCollection.Count > 0)
                                _mainViewModel.Regedit.SetValue("OutputDirectory", FormatSettings.OutputPathCollection[0].Directory);

                            for (int i = 1; i < FormatSettings.OutputPathCollection.Count; i++)
                            {
                                if (!string.IsNullOrWhiteSpace(FormatSettings.OutputPathCollection[i].FilePath))
                                    _mainViewModel.Regedit.SetValue("OutputPath" + i, FormatSettings.OutputPathCollection[i].Directory);
                            }

                            _mainViewModel.Regedit.SetValue("OutputPathIndex", FormatSettings.OutputPathCurrentIndex);
                        }
                        break;

                    // Only LastConvertGroupName, set above, is recorded for this format.
                    case "Youtube":
                        break;

                    // Uses FormatSettings.PresetIndexCurrentFormat rather than a settings entry;
                    // ConvertFolder is stored even when SettingsList is null or empty.
                    default:
                        _workingProjectList.ConvertFolder = FormatSettings.OutputDirectory;
                        if (_mainViewModel.SettingsList != null && _mainViewModel.SettingsList.Keys.Count > 0)
                        {
                            _workingProjectList.PresetIndex = FormatSettings.PresetIndexCurrentFormat;
                            _mainViewModel.Regedit.SetValue(SettingsBase.CurrentFormat + "PresetIndex", FormatSettings.PresetIndexCurrentFormat);
                            if (FormatSettings.OutputPathCollection.Count > 0)
                                _mainViewModel.Regedit.SetValue("OutputDirectory", FormatSettings.OutputPathCollection[0].Directory);

                            for (int i = 1; i < FormatSettings.OutputPathCollection.Count; i++)
                            {
                                if (!string.IsNullOrWhiteSpace(FormatSettings.OutputPathCollection[i].FilePath))
                                    _mainViewModel.Regedit.SetValue("OutputPath" + i, FormatSettings.OutputPathCollection[i].Directory);
                            }

                            _mainViewModel.Regedit.SetValue("OutputPathIndex", FormatSettings.OutputPathCurrentIndex);
                        }
                        break;
                }
                _mainViewModel.Regedit.Close();
            }
        }
        
        /// <summary>
        /// Turns each live track into its project class and appends it to TrackList in Track.Tracks
        /// order.
        /// </summary>
        private static void SaveTracks()
        {
            // Leaves TrackList null when there are no tracks; LoadTracks checks for that.
            if (Track.Tracks.Count == 0) 
            {
                return;
            }

            if (_workingProjectList == null)
            {
                _workingProjectList = new WorkingProjectList();
            }           
      
            if (_workingProjectList.TrackList == null)
            {
                _workingProjectList.TrackList = new List<object>();
            }

            _workingProjectList.TrackList.Clear();

            foreach (var track in Track.Tracks)
            {
                // The type tests are separate ifs, not else-if, so a track matching more than one
                // of these types adds one entry for each.
                if (track is VideoTrack)
                {
                    if (track is DVDTitleTrack)
                    {
                        SaveDVDTrack(track as DVDTitleTrack);
                    }
                    else
                    {
                        AddVideoTrackProject(CreateProject(track as VideoTrack));
                    }
                }

                if (track is AudioTrack)
                {
                    SaveAudioTrack(track as AudioTrack);
                }

                if (track is SlideShowTrack)
                {
                    SaveSlideShowTrack(track as SlideShowTrack);
                }

                if (track is URLTrackBase)
                {
                    SaveURLTrack(track as URLTrackBase);
                }
            }
        }

        /// <summary>
        /// Builds a project entry for a video track backed by a file; any other media source gives
        /// null, which SaveTracks passes straight to AddVideoTrackProject.
        /// </summary>
        public static VideoTrackProject CreateProject(IVideoTrack track)
        {
            if (!(track.MediaSource is FMMediaSourceLib.MediaSourceFile))
                return null;

            VideoTrackProject project = new VideoTrackProject
            {
                FilePath = (track.MediaSource as FMMediaSourceLib.MediaSourceFile).FileName,
                Title = track.Title,
                AudioCollectionIndex = track.CurrentAudioIndex,
                SubtitleIndex = track.Subtitles.SelectedIndex,
                SubtitleCollection = track.Subtitles.GetExternalSubtitlesFilenames(),
                SubtitlesFontFamily = track.Subtitles.FontFamily,
                SubtitlesFontSize = track.Subtitles.FontSize,
                EditRotate = (int) track.RotateMode,
                IsTrackEdited = track.IsEdited,
                IsFrameCropped = track.IsFrameCropped,
                IsFrameCroppedManually = track.IsFrameCroppedManually,
                AudioCollection = new List<string>()
            };

            // Only extra audio sources that are files are kept, by file name.
            if (track.CollectionAudioProps != null)
            {
                foreach (var item in track.CollectionAudioProps)
                {
                    if (item is FMMediaSourceLib.MediaSourceFile)
                        project.AudioCollection.Add((item as FMMediaSourceLib.MediaSourceFile).FileName);
                } 
            }

            // The addresses of the three pointer variables are passed, so the call can replace
            // each pointer; the loop then reads through them by index.
            unsafe
            {
                if (track.DeleteInterval != null)
                {
                    int intervalCount;
                    int* ArrIsExcept = stackalloc int[1];
                    long* ArrBeginTimes = stackalloc long[1];
                    long* ArrEndTimes = stackalloc long[1];
                    track.DeleteInterval.GetIntervals(out intervalCount, (IntPtr) (&ArrIsExcept),
                        (IntPtr) (&ArrBeginTimes), (IntPtr) (&ArrEndTimes));

                    project.DeleteInterval = new List<DeleteIntervalProject>();
                    // Each interval runs from one begin time to the next and is kept only when its
                    // flag is 0; e.g. begin times 0, 5000, 9000 with flags 0, 1, 0 give i = 0 and
                    // 1, keeping only 0 to 5000.
                    for (int i = 0; i < intervalCount - 1; i++)
                    {
                        if (ArrIsExcept[i] == 0)
                        {
                            var interval = new DeleteIntervalProject()
                            {
                                StartTime = ArrBeginTimes[i],
                                EndTime = ArrBeginTimes[i + 1]
                            };
                            project.DeleteInterval.Add(interval);
                        }
                    }
                }
            }

            return project;
        }

        /// <summary>
        /// Assumes SaveTracks has already created TrackList.
        /// </summary>
        public static void AddVideoTrackProject(VideoTrackProject project)
        {
            _workingProjectList.TrackList.Add(project);
        }

        /// <summary>
        /// Skips audio tracks whose source is not a file, so such tracks are missing from the saved
        /// project.
        /// </summary>
        private static void SaveAudioTrack(AudioTrack track)
        {
            if (!(track.MediaSource is FMMediaSourceLib.MediaSourceFile))
                return;

            var audioTrack = new AudioTrackProject();
            
            audioTrack.FilePath = (track.MediaSource as FMMediaSourceLib.MediaSourceFile).FileName;
            audioTrack.Title = track.Title;
            // An image visualization is saved as index -1 plus its path only when the image file
            // still exists; otherwise the default visualization index is stored.
            if (track.IsImageVisualization)
            {
                if (!String.IsNullOrEmpty(track.ImageFileName) && File.Exists(track.ImageFileName))
                {
                    audioTrack.VisualizationIndex = -1;
                    audioTrack.ImageFilePath = track.ImageFileName;
                }
                else
                {
                    audioTrack.VisualizationIndex = AudioTrack.DefaultVisualizationIndex;
                }
            }
            else
            {
                audioTrack.VisualizationIndex = track.VisualizationIndex;
            }

            audioTrack.IsTrackEdited = track.IsEdited;

            _workingProjectList.TrackList.Add(audioTrack);
        }

        /// <summary>
        /// Keeps only image paths that exist on disk, while every audio path is kept as it stands.
        /// </summary>
        private static void SaveSlideShowTrack(SlideShowTrack track)
        {
            var slideShowTrack = new SlideShowTrackProject();
            
            slideShowTrack.FileList = new List<string>();
            foreach (string imagePath in track.ImageFileNameList)
            {
                if (!String.IsNullOrEmpty(imagePath) && File.Exists(imagePath))
                {
                    slideShowTrack.FileList.Add(imagePath);
                }
            }
            slideShowTrack.Title = track.Title;
            slideShowTrack.AudioPathCollection = new List<string>();
            foreach (string audioPath in track.AudioFileNameCollection)
            {
                slideShowTrack.AudioPathCollection.Add(audioPath);
            }
           
            // AudioIndex is the position of the current audio file in the saved list, or -1 when
            // audio is off, the file is missing or it is not in the list.
            if (track.IsAudio)
                if (!String.IsNullOrEmpty(track.AudioFileName) && File.Exists(track.AudioFileName) && slideShowTrack.AudioPathCollection.Contains(track.AudioFileName))
                    slideShowTrack.AudioIndex = slideShowTrack.AudioPathCollection.IndexOf(track.AudioFileName);
                else
                    slideShowTrack.AudioIndex = -1;
            else
                slideShowTrack.AudioIndex = -1;

            slideShowTrack.IsPanoram = track.Panoram;

            // Stored as milliseconds, e.g. a 3-second interval becomes 3000.
            slideShowTrack.Interval = track.Interval.TotalMilliseconds;

            _workingProjectList.TrackList.Add(slideShowTrack);
        }

        private static void SaveDVDTrack(DVDTitleTrack track)
        {
            // Same fields as a video entry, except FilePath is the DVD folder and the title ID
            // picks the title.
            var   dvdTrack = new DVDTrackProject
            {
                FilePath = track.DVDFolder,
                DVDTitleID = track.TitleID,
                Title = track.Title,
                AudioCollectionIndex = track.CurrentAudioIndex,
                AudioCollection = new List<string>()
            };

            foreach (var item in track.CollectionAudioProps)
            {
                if (item is FMMediaSourceLib.MediaSourceFile)
                    dvdTrack.AudioCollection.Add((item as FMMediaSourceLib.MediaSourceFile).FileName);
            }

            dvdTrack.SubtitleIndex = track.Subtitles.SelectedIndex;
            dvdTrack.SubtitleCollection = track.Subtitles.GetExternalSubtitlesFilenames();
            dvdTrack.SubtitlesFontFamily = track.Subtitles.FontFamily;
            dvdTrack.SubtitlesFontSize = track.Subtitles.FontSize;
            dvdTrack.EditRotate =(int)track.RotateMode;
            
            // Same interval decoding as in CreateProject, from each begin time to the next for
            // intervals flagged 0.
            unsafe
            {
                int intervalCount;
                int *ArrIsExcept = stackalloc int[1];
                long *ArrBeginTimes = stackalloc long[1], ArrEndTimes = stackalloc long[1];
                track.DeleteInterval.GetIntervals(out intervalCount, (IntPtr)(&ArrIsExcept), (IntPtr)(&ArrBeginTimes), (IntPtr)(&ArrEndTimes));
                
                dvdTrack.DeleteInterval = new List<DeleteIntervalProject>();
                for (int i = 0; i < intervalCount - 1; i++)
                {
                    if (ArrIsExcept[i] == 0)
                    {
                        var interval = new DeleteIntervalProject()
                            {
                                StartTime = ArrBeginTimes[i],
                                EndTime = ArrBeginTimes[i + 1]
                            };
                        dvdTrack.DeleteInterval.Add(interval);
                    }
                }
            }

            dvdTrack.IsTrackEdited = track.IsEdited;

            _workingProjectList.TrackList.Add(dvdTrack);
        }

        /// <summary>
        /// Only the URL is saved; LoadTracks hands it back to the URL opened event.
        /// </summary>
        private static void SaveURLTrack(URLTrackBase urlTrackBase)
        {
            var urlTrack = new URLTrackProject { URL = urlTrackBase.URLPath };
            _workingProjectList.TrackList.Add(urlTrack);
        }

        #endregion

        #region Common

        /// <summary>
        /// Creates the Projects directory on first use, then maps the name to an escaped .xml file
        /// name inside it.
        /// </summary>
        private static string GetProjectPathByName(string projectName)
        {
            string projectDirecory = Path.Combine(_myDocumentsPath, ProjectsDirectory);
            if (!Directory.Exists(projectDirecory))
                Directory.CreateDirectory(projectDirecory);

            return Path.Combine(projectDirecory, ValidateProjectName(projectName) + ".xml");
        }

        /// <summary>
        /// Makes any project name usable as a file name by escaping characters that file names
        /// cannot hold.
        /// </summary>
        private static string ValidateProjectName(string projectName)
        {
            // Literal percent signs are doubled first so they cannot be confused with the escapes
            // added below, e.g. "50%" becomes "50%%".
            string retVal = projectName.Replace("%", "%%");
            foreach (var invalidFileName in Path.GetInvalidFileNameChars())
            {
                string strInvalidFileName = new string(invalidFileName, 1);
                // Each invalid character becomes "%" plus its character code, e.g. "a/b" becomes
                // "a%47b".
                string escapedFileName = "%" + Convert.ToInt16(invalidFileName);
                retVal = retVal.Replace(strInvalidFileName, escapedFileName);
            }
            return retVal;
        }

        /// <summary>
        /// Runs once from the static constructor, before any project has been saved by this
        /// process.
        /// </summary>
        private static void CheckForTerminatedProjects()
        {
            string projectDirecory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ProjectsDirectory);
            if (!Directory.Exists(projectDirecory))
                return;

            // Files are taken in the order the directory enumeration gives; at most one is adopted
            // because of the break below.
            foreach (var file in Directory.EnumerateFiles(projectDirecory))
            {
                var projectName = Path.GetFileNameWithoutExtension(file);
                if (projectName == null || projectName.StartsWith(AutosaveProjectPrefix))
                {
                    // Passing true for ownership means a newly created mutex belongs to this
                    // process; createdNew is false when another process already has one under this
                    // name.
                    var mutex = new Mutex(true, projectName, out var createdNew);
                    // A running instance still holds this autosave, so its handle is closed and
                    // the next file is tried.
                    if (!createdNew)
                    {
                        mutex.Close();
                        continue;
                    }

                    // The mutex stays owned, so later instances skip this file while LoadProject
                    // may take it over as the autosave.
                    _terminatedProjectName = projectName;
                    _terminatedProjectMutex = mutex;

                    break;
                }
            }
        }

        #endregion
        
    }
}
