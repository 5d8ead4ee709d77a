/*
 * Localized string table for the UI. It pairs a lazily created ResourceManager over the
 * Common.QuavaLia resources with one static property per key, and each property reads its string
 * for the culture held in Culture.
 */
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Dravoto.CustomControls;

namespace Common
{
    /// <summary>
    /// Strongly typed accessor over the "Common.QuavaLia" resource table; every string property
    /// below looks up its own key at call time, so a renamed or missing key returns null rather
    /// than failing to compile.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), global::System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class QuavaLia
    {
        /// <summary>
        /// Cached manager, null until the ResourceManager getter first runs.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// The culture passed to every GetString call. While it is null, the ResourceManager uses
        /// the current UI culture of the calling thread.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// Every member is static. The internal constructor keeps other assemblies from creating
        /// instances.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal QuavaLia()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The manager is built on first access from the resources named Common.QuavaLia in
                // this assembly, then reused by every property.
                if ((object.ReferenceEquals(resourceMan, null)))
                {
                    // The base name must match the embedded resource name. A mismatch makes the
                    // first GetString call throw MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Common.QuavaLia", typeof(QuavaLia).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            // Setting Culture changes what every later property read returns. Strings already read
            // keep the language they were read in.
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Each property name matches its key string, so adding a string needs a resource entry and
        /// a property with the same spelling.
        /// </summary>
        public static string AboutFaceBookLink
        {
            get
            {
                return ResourceManager.GetString("AboutFaceBookLink", resourceCulture);
            }
        }

        public static string AboutMsgTextLinkError
        {
            get
            {
                return ResourceManager.GetString("AboutMsgTextLinkError", resourceCulture);
            }
        }

        public static string AboutMsgTitleLinkError
        {
            get
            {
                return ResourceManager.GetString("AboutMsgTitleLinkError", resourceCulture);
            }
        }

        public static string AboutTitle
        {
            get
            {
                return ResourceManager.GetString("AboutTitle", resourceCulture);
            }
        }

        public static string AboutTitleConfirmation
        {
            get
            {
                return ResourceManager.GetString("AboutTitleConfirmation", resourceCulture);
            }
        }

        public static string AboutTitleInformation
        {
            get
            {
                return ResourceManager.GetString("AboutTitleInformation", resourceCulture);
            }
        }

        public static string AboutTitleSuccess
        {
            get
            {
                return ResourceManager.GetString("AboutTitleSuccess", resourceCulture);
            }
        }

        public static string AboutTitleWarning
        {
            get
            {
                return ResourceManager.GetString("AboutTitleWarning", resourceCulture);
            }
        }

        public static string AboutTwitterLink
        {
            get
            {
                return ResourceManager.GetString("AboutTwitterLink", resourceCulture);
            }
        }

        public static string AboutYouTubeLink
        {
            get
            {
                return ResourceManager.GetString("AboutYouTubeLink", resourceCulture);
            }
        }

        public static string BtnAudio
        {
            get
            {
                return ResourceManager.GetString("BtnAudio", resourceCulture);
            }
        }

        public static string BtnBurn
        {
            get
            {
                return ResourceManager.GetString("BtnBurn", resourceCulture);
            }
        }

        public static string Cancel
        {
            get
            {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }

        public static string CapsLockIsTurnOn
        {
            get
            {
                return ResourceManager.GetString("CapsLockIsTurnOn", resourceCulture);
            }
        }

        public static string Close
        {
            get
            {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }

        public static string Edit
        {
            get
            {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }

        public static string FilterAllFiles
        {
            get
            {
                return ResourceManager.GetString("FilterAllFiles", resourceCulture);
            }
        }

        public static string FilterAudioFiles
        {
            get
            {
                return ResourceManager.GetString("FilterAudioFiles", resourceCulture);
            }
        }

        public static string FormSupFormatsLblAudio
        {
            get
            {
                return ResourceManager.GetString("FormSupFormatsLblAudio", resourceCulture);
            }
        }

        public static string FormSupFormatsLblPhoto
        {
            get
            {
                return ResourceManager.GetString("FormSupFormatsLblPhoto", resourceCulture);
            }
        }

        public static string FormSupFormatsLblVideo
        {
            get
            {
                return ResourceManager.GetString("FormSupFormatsLblVideo", resourceCulture);
            }
        }

        /// <summary>
        /// Read by the FormSupportedFormats constructor to fill its Title.
        /// </summary>
        public static string FormSupportedFormatsTitle
        {
            get
            {
                return ResourceManager.GetString("FormSupportedFormatsTitle", resourceCulture);
            }
        }

        public static string FormSupportedSitesTitle
        {
            get
            {
                return ResourceManager.GetString("FormSupportedSitesTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Follows the same pattern. The key is the literal QuavaLia_Designer, looked up like any
        /// other entry.
        /// </summary>
        public static string QuavaLia_Designer
        {
            get
            {
                return ResourceManager.GetString("QuavaLia_Designer", resourceCulture);
            }
        }

        public static string LoginDots
        {
            get
            {
                return ResourceManager.GetString("LoginDots", resourceCulture);
            }
        }

        public static string MsgTextBurningFinishedSuccessfully
        {
            get
            {
                return ResourceManager.GetString("MsgTextBurningFinishedSuccessfully", resourceCulture);
            }
        }

        public static string MsgTextConnectionError
        {
            get
            {
                return ResourceManager.GetString("MsgTextConnectionError", resourceCulture);
            }
        }

        public static string MsgTextDiscIsNotEmptyErase
        {
            get
            {
                return ResourceManager.GetString("MsgTextDiscIsNotEmptyErase", resourceCulture);
            }
        }

        public static string MsgTextDiscIsNotEmptyNotRewritable
        {
            get
            {
                return ResourceManager.GetString("MsgTextDiscIsNotEmptyNotRewritable", resourceCulture);
            }
        }

        public static string MsgTextFileOpenError
        {
            get
            {
                return ResourceManager.GetString("MsgTextFileOpenError", resourceCulture);
            }
        }

        public static string MsgTextFilesOpenError
        {
            get
            {
                return ResourceManager.GetString("MsgTextFilesOpenError", resourceCulture);
            }
        }

        public static string MsgTitleBurningIsComplete
        {
            get
            {
                return ResourceManager.GetString("MsgTitleBurningIsComplete", resourceCulture);
            }
        }

        public static string MsgTitleConnectionError
        {
            get
            {
                return ResourceManager.GetString("MsgTitleConnectionError", resourceCulture);
            }
        }

        public static string MsgTitleDiscIsNotEmpty
        {
            get
            {
                return ResourceManager.GetString("MsgTitleDiscIsNotEmpty", resourceCulture);
            }
        }

        public static string MsgTitleDriveIsEmpty
        {
            get
            {
                return ResourceManager.GetString("MsgTitleDriveIsEmpty", resourceCulture);
            }
        }

        public static string MsgTitleErasingIsComplete
        {
            get
            {
                return ResourceManager.GetString("MsgTitleErasingIsComplete", resourceCulture);
            }
        }

        public static string MsgTitleFileCanNotBeOpened
        {
            get
            {
                return ResourceManager.GetString("MsgTitleFileCanNotBeOpened", resourceCulture);
            }
        }

        public static string MsgTitleNoInputFiles
        {
            get
            {
                return ResourceManager.GetString("MsgTitleNoInputFiles", resourceCulture);
            }
        }

        public static string No
        {
            get
            {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }

        public static string OK
        {
            get
            {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }

        public static string OpeningDots
        {
            get
            {
                return ResourceManager.GetString("OpeningDots", resourceCulture);
            }
        }

        public static string ProgressBurning
        {
            get
            {
                return ResourceManager.GetString("ProgressBurning", resourceCulture);
            }
        }

        public static string ShowInFolder
        {
            get
            {
                return ResourceManager.GetString("ShowInFolder", resourceCulture);
            }
        }

        public static string WndChRememberPassword
        {
            get
            {
                return ResourceManager.GetString("WndChRememberPassword", resourceCulture);
            }
        }

        public static string WndLblDuration
        {
            get
            {
                return ResourceManager.GetString("WndLblDuration", resourceCulture);
            }
        }

        public static string WndLblInvalidLoginPassword
        {
            get
            {
                return ResourceManager.GetString("WndLblInvalidLoginPassword", resourceCulture);
            }
        }

        public static string WndLblLogin
        {
            get
            {
                return ResourceManager.GetString("WndLblLogin", resourceCulture);
            }
        }

        public static string WndLblPassword
        {
            get
            {
                return ResourceManager.GetString("WndLblPassword", resourceCulture);
            }
        }

        public static string WndLblRecorder
        {
            get
            {
                return ResourceManager.GetString("WndLblRecorder", resourceCulture);
            }
        }

        public static string WndLblSaveTo
        {
            get
            {
                return ResourceManager.GetString("WndLblSaveTo", resourceCulture);
            }
        }

        public static string WndMnAbout
        {
            get
            {
                return ResourceManager.GetString("WndMnAbout", resourceCulture);
            }
        }

        public static string WndMnAddAudioDots
        {
            get
            {
                return ResourceManager.GetString("WndMnAddAudioDots", resourceCulture);
            }
        }

        public static string WndMnExit
        {
            get
            {
                return ResourceManager.GetString("WndMnExit", resourceCulture);
            }
        }

        public static string WndMnFile
        {
            get
            {
                return ResourceManager.GetString("WndMnFile", resourceCulture);
            }
        }

        public static string WndMnHelp
        {
            get
            {
                return ResourceManager.GetString("WndMnHelp", resourceCulture);
            }
        }

        public static string WndMnIntroVideo
        {
            get
            {
                return ResourceManager.GetString("WndMnIntroVideo", resourceCulture);
            }
        }

        public static string WndMnPaste
        {
            get
            {
                return ResourceManager.GetString("WndMnPaste", resourceCulture);
            }
        }

        public static string WndMnRemove
        {
            get
            {
                return ResourceManager.GetString("WndMnRemove", resourceCulture);
            }
        }

        public static string WndMnRemoveAll
        {
            get
            {
                return ResourceManager.GetString("WndMnRemoveAll", resourceCulture);
            }
        }

        public static string WndMnRename
        {
            get
            {
                return ResourceManager.GetString("WndMnRename", resourceCulture);
            }
        }

        public static string Yes
        {
            get
            {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }

        /// <summary>
        /// A second alphabetical run of keys starts here, so look in both runs when searching for a
        /// key or adding one.
        /// </summary>
        public static string AddAudioDots
        {
            get
            {
                return ResourceManager.GetString("AddAudioDots", resourceCulture);
            }
        }

        public static string Auto
        {
            get
            {
                return ResourceManager.GetString("Auto", resourceCulture);
            }
        }

        public static string BDTooLong
        {
            get
            {
                return ResourceManager.GetString("BDTooLong", resourceCulture);
            }
        }

        public static string CalculatingFormatProperties
        {
            get
            {
                return ResourceManager.GetString("CalculatingFormatProperties", resourceCulture);
            }
        }

        public static string ChooseFormatWndTitleOutputParameters
        {
            get
            {
                return ResourceManager.GetString("ChooseFormatWndTitleOutputParameters", resourceCulture);
            }
        }

        public static string ChooseOutputFolder
        {
            get
            {
                return ResourceManager.GetString("ChooseOutputFolder", resourceCulture);
            }
        }

        public static string Custom
        {
            get
            {
                return ResourceManager.GetString("Custom", resourceCulture);
            }
        }

        public static string CustomPresetSizeUpTo
        {
            get
            {
                return ResourceManager.GetString("CustomPresetSizeUpTo", resourceCulture);
            }
        }

        public static string DiscDetectingDots
        {
            get
            {
                return ResourceManager.GetString("DiscDetectingDots", resourceCulture);
            }
        }

        public static string Format
        {
            get
            {
                return ResourceManager.GetString("Format", resourceCulture);
            }
        }

        public static string InitializingDots
        {
            get
            {
                return ResourceManager.GetString("InitializingDots", resourceCulture);
            }
        }

        public static string MegaPackInstalledSuccessButton
        {
            get
            {
                return ResourceManager.GetString("MegaPackInstalledSuccessButton", resourceCulture);
            }
        }

        /// <summary>
        /// Separate key from BDTooLong and MsgTextTooLongMovie. Each property reads only its own
        /// entry.
        /// </summary>
        public static string MsgTextBDTooLongMovie
        {
            get
            {
                return ResourceManager.GetString("MsgTextBDTooLongMovie", resourceCulture);
            }
        }

        public static string MsgTextErrExpToiTunes
        {
            get
            {
                return ResourceManager.GetString("MsgTextErrExpToiTunes", resourceCulture);
            }
        }

        public static string MsgTextErrInitiTunes
        {
            get
            {
                return ResourceManager.GetString("MsgTextErrInitiTunes", resourceCulture);
            }
        }

        public static string MsgTextErrorCanNotCreateOutputDirectory
        {
            get
            {
                return ResourceManager.GetString("MsgTextErrorCanNotCreateOutputDirectory", resourceCulture);
            }
        }

        public static string MsgTextFormatDisc
        {
            get
            {
                return ResourceManager.GetString("MsgTextFormatDisc", resourceCulture);
            }
        }

        public static string MsgTextGetInfoFailed
        {
            get
            {
                return ResourceManager.GetString("MsgTextGetInfoFailed", resourceCulture);
            }
        }

        public static string MsgTextInsertWritableDVD
        {
            get
            {
                return ResourceManager.GetString("MsgTextInsertWritableDVD", resourceCulture);
            }
        }

        public static string MsgTextNoFile
        {
            get
            {
                return ResourceManager.GetString("MsgTextNoFile", resourceCulture);
            }
        }

        public static string MsgTextNoFreeSpaceOnOutputPath
        {
            get
            {
                return ResourceManager.GetString("MsgTextNoFreeSpaceOnOutputPath", resourceCulture);
            }
        }

        public static string MsgTextNoFreeSpaceOrCanNotCreateTempDirectory
        {
            get
            {
                return ResourceManager.GetString("MsgTextNoFreeSpaceOrCanNotCreateTempDirectory", resourceCulture);
            }
        }

        public static string MsgTextNoVideo
        {
            get
            {
                return ResourceManager.GetString("MsgTextNoVideo", resourceCulture);
            }
        }

        public static string MsgTextOpeningError
        {
            get
            {
                return ResourceManager.GetString("MsgTextOpeningError", resourceCulture);
            }
        }

        public static string MsgTextOverwriteFileFailed
        {
            get
            {
                return ResourceManager.GetString("MsgTextOverwriteFileFailed", resourceCulture);
            }
        }

        public static string MsgTextPlayerOpenSourceError
        {
            get
            {
                return ResourceManager.GetString("MsgTextPlayerOpenSourceError", resourceCulture);
            }
        }

        public static string MsgTextPlayerWillBeClosed
        {
            get
            {
                return ResourceManager.GetString("MsgTextPlayerWillBeClosed", resourceCulture);
            }
        }

        public static string MsgTextRequiredFreeSpace
        {
            get
            {
                return ResourceManager.GetString("MsgTextRequiredFreeSpace", resourceCulture);
            }
        }

        public static string MsgTextSiteNotSupported
        {
            get
            {
                return ResourceManager.GetString("MsgTextSiteNotSupported", resourceCulture);
            }
        }

        public static string MsgTextTooLongMovie
        {
            get
            {
                return ResourceManager.GetString("MsgTextTooLongMovie", resourceCulture);
            }
        }

        public static string MsgTextUploadingError
        {
            get
            {
                return ResourceManager.GetString("MsgTextUploadingError", resourceCulture);
            }
        }

        public static string MsgTextWrongCountry
        {
            get
            {
                return ResourceManager.GetString("MsgTextWrongCountry", resourceCulture);
            }
        }

        public static string MsgTextWrongDVDMediaType
        {
            get
            {
                return ResourceManager.GetString("MsgTextWrongDVDMediaType", resourceCulture);
            }
        }

        public static string MsgTitleConversionError
        {
            get
            {
                return ResourceManager.GetString("MsgTitleConversionError", resourceCulture);
            }
        }

        public static string MsgTitleConversionIsComplete
        {
            get
            {
                return ResourceManager.GetString("MsgTitleConversionIsComplete", resourceCulture);
            }
        }

        public static string MsgTitleDiscIsNonRewritable
        {
            get
            {
                return ResourceManager.GetString("MsgTitleDiscIsNonRewritable", resourceCulture);
            }
        }

        public static string MsgTitleDiscIsNotDVD
        {
            get
            {
                return ResourceManager.GetString("MsgTitleDiscIsNotDVD", resourceCulture);
            }
        }

        public static string MsgTitleDownloadingError
        {
            get
            {
                return ResourceManager.GetString("MsgTitleDownloadingError", resourceCulture);
            }
        }

        public static string MsgTitleFailedToCreateTempFolder
        {
            get
            {
                return ResourceManager.GetString("MsgTitleFailedToCreateTempFolder", resourceCulture);
            }
        }

        public static string MsgTitleFormatDisc
        {
            get
            {
                return ResourceManager.GetString("MsgTitleFormatDisc", resourceCulture);
            }
        }

        public static string MsgTitleGetInfoFailed
        {
            get
            {
                return ResourceManager.GetString("MsgTitleGetInfoFailed", resourceCulture);
            }
        }

        public static string MsgTitleNoFile
        {
            get
            {
                return ResourceManager.GetString("MsgTitleNoFile", resourceCulture);
            }
        }

        public static string MsgTitleNoFreeSpace
        {
            get
            {
                return ResourceManager.GetString("MsgTitleNoFreeSpace", resourceCulture);
            }
        }

        public static string MsgTitleNoVideo
        {
            get
            {
                return ResourceManager.GetString("MsgTitleNoVideo", resourceCulture);
            }
        }

        public static string MsgTitleOpeningError
        {
            get
            {
                return ResourceManager.GetString("MsgTitleOpeningError", resourceCulture);
            }
        }

        public static string MsgTitleOverwriteFileFailed
        {
            get
            {
                return ResourceManager.GetString("MsgTitleOverwriteFileFailed", resourceCulture);
            }
        }

        public static string MsgTitlePlayerError
        {
            get
            {
                return ResourceManager.GetString("MsgTitlePlayerError", resourceCulture);
            }
        }

        public static string MsgTitlePlayerOpenSourceError
        {
            get
            {
                return ResourceManager.GetString("MsgTitlePlayerOpenSourceError", resourceCulture);
            }
        }

        public static string MsgTitleSiteNotSupported
        {
            get
            {
                return ResourceManager.GetString("MsgTitleSiteNotSupported", resourceCulture);
            }
        }

        public static string MsgTitleWrongCountry
        {
            get
            {
                return ResourceManager.GetString("MsgTitleWrongCountry", resourceCulture);
            }
        }

        public static string MsgTitleWrongDVDMediaType
        {
            get
            {
                return ResourceManager.GetString("MsgTitleWrongDVDMediaType", resourceCulture);
            }
        }

        public static string NoAudio
        {
            get
            {
                return ResourceManager.GetString("NoAudio", resourceCulture);
            }
        }

        /// <summary>
        /// Keys such as Original, Auto and Custom are plain words, and they still resolve through
        /// the same culture-aware lookup as the message strings.
        /// </summary>
        public static string Original
        {
            get
            {
                return ResourceManager.GetString("Original", resourceCulture);
            }
        }

        public static string PhotoSlideshow
        {
            get
            {
                return ResourceManager.GetString("PhotoSlideshow", resourceCulture);
            }
        }

        public static string PlayerWithRLButton
        {
            get
            {
                return ResourceManager.GetString("PlayerWithRLButton", resourceCulture);
            }
        }

        public static string PlayerWithRLLabel
        {
            get
            {
                return ResourceManager.GetString("PlayerWithRLLabel", resourceCulture);
            }
        }

        public static string ReactivateButton
        {
            get
            {
                return ResourceManager.GetString("ReactivateButton", resourceCulture);
            }
        }

        public static string ReactivateFailedText
        {
            get
            {
                return ResourceManager.GetString("ReactivateFailedText", resourceCulture);
            }
        }

        public static string ReactivateFailedTitle
        {
            get
            {
                return ResourceManager.GetString("ReactivateFailedTitle", resourceCulture);
            }
        }

        public static string ReactivateSuccessText
        {
            get
            {
                return ResourceManager.GetString("ReactivateSuccessText", resourceCulture);
            }
        }

        public static string ReactivateSuccessTitle
        {
            get
            {
                return ResourceManager.GetString("ReactivateSuccessTitle", resourceCulture);
            }
        }

        public static string Untitled
        {
            get
            {
                return ResourceManager.GetString("Untitled", resourceCulture);
            }
        }

        public static string WndLblAddYourPreset
        {
            get
            {
                return ResourceManager.GetString("WndLblAddYourPreset", resourceCulture);
            }
        }

        public static string WndLblCopyNum
        {
            get
            {
                return ResourceManager.GetString("WndLblCopyNum", resourceCulture);
            }
        }

        public static string WndLblUploading
        {
            get
            {
                return ResourceManager.GetString("WndLblUploading", resourceCulture);
            }
        }

        public static string WndMnMute
        {
            get
            {
                return ResourceManager.GetString("WndMnMute", resourceCulture);
            }
        }

        public static string WndMnPlayPause
        {
            get
            {
                return ResourceManager.GetString("WndMnPlayPause", resourceCulture);
            }
        }

        public static string WndTitleOutputParameters
        {
            get
            {
                return ResourceManager.GetString("WndTitleOutputParameters", resourceCulture);
            }
        }
    }
}
