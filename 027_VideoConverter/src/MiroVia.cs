namespace VideoConverter
{
    /// <summary>
    /// Strongly typed accessor over the "VideoConverter.MiroVia" resource table.
    /// </summary>
    public class MiroVia
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal MiroVia()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("VideoConverter.MiroVia", typeof(MiroVia).Assembly);
                return resourceMan;
            }
        }

        public static string BDOutputQualityExplanationGood
        {
            get { return ResourceManager.GetString("BDOutputQualityExplanationGood", resourceCulture); }
        }

        public static string BDOutputQualityExplanationLow
        {
            get { return ResourceManager.GetString("BDOutputQualityExplanationLow", resourceCulture); }
        }

        public static string BDOutputQualityExplanationStandard
        {
            get { return ResourceManager.GetString("BDOutputQualityExplanationStandard", resourceCulture); }
        }

        public static string ButtonInstallGoldPack
        {
            get { return ResourceManager.GetString("ButtonInstallGoldPack", resourceCulture); }
        }

        public static string DVDDouble
        {
            get { return ResourceManager.GetString("DVDDouble", resourceCulture); }
        }

        public static string DVDMenuMotion
        {
            get { return ResourceManager.GetString("DVDMenuMotion", resourceCulture); }
        }

        public static string DVDMenuNo
        {
            get { return ResourceManager.GetString("DVDMenuNo", resourceCulture); }
        }

        public static string DVDMenuText
        {
            get { return ResourceManager.GetString("DVDMenuText", resourceCulture); }
        }

        public static string DVDMenuThumbnail
        {
            get { return ResourceManager.GetString("DVDMenuThumbnail", resourceCulture); }
        }

        public static string DVDMini
        {
            get { return ResourceManager.GetString("DVDMini", resourceCulture); }
        }

        public static string DVDOutputQualityExplanationGood
        {
            get { return ResourceManager.GetString("DVDOutputQualityExplanationGood", resourceCulture); }
        }

        public static string DVDOutputQualityExplanationLow
        {
            get { return ResourceManager.GetString("DVDOutputQualityExplanationLow", resourceCulture); }
        }

        public static string DVDOutputQualityExplanationStandard
        {
            get { return ResourceManager.GetString("DVDOutputQualityExplanationStandard", resourceCulture); }
        }

        public static string DVDStandard
        {
            get { return ResourceManager.GetString("DVDStandard", resourceCulture); }
        }

        public static string DVDTooLong20
        {
            get { return ResourceManager.GetString("DVDTooLong20", resourceCulture); }
        }

        public static string DVDTooLong38
        {
            get { return ResourceManager.GetString("DVDTooLong38", resourceCulture); }
        }

        public static string DVDTooLong5
        {
            get { return ResourceManager.GetString("DVDTooLong5", resourceCulture); }
        }

        public static string DoubleLayer
        {
            get { return ResourceManager.GetString("DoubleLayer", resourceCulture); }
        }

        public static string GoldPackSiteUrl
        {
            get { return ResourceManager.GetString("GoldPackSiteUrl", resourceCulture); }
        }

        public static string LblDiscountForThisPack
        {
            get { return ResourceManager.GetString("LblDiscountForThisPack", resourceCulture); }
        }

        public static string LblDiscountRemoveBrandingPack
        {
            get { return ResourceManager.GetString("LblDiscountRemoveBrandingPack", resourceCulture); }
        }

        public static string LblDiscountSubtitlesPack
        {
            get { return ResourceManager.GetString("LblDiscountSubtitlesPack", resourceCulture); }
        }

        public static string LblDiscountSuperSpeedPackPack
        {
            get { return ResourceManager.GetString("LblDiscountSuperSpeedPackPack", resourceCulture); }
        }

        public static string LblDiscountUnblockMp3Pack
        {
            get { return ResourceManager.GetString("LblDiscountUnblockMp3Pack", resourceCulture); }
        }

        public static string LblFoxPack1
        {
            get { return ResourceManager.GetString("LblFoxPack1", resourceCulture); }
        }

        public static string LblFoxPack2
        {
            get { return ResourceManager.GetString("LblFoxPack2", resourceCulture); }
        }

        public static string LblFoxPack3
        {
            get { return ResourceManager.GetString("LblFoxPack3", resourceCulture); }
        }

        public static string LblGoldPackOneYear
        {
            get { return ResourceManager.GetString("LblGoldPackOneYear", resourceCulture); }
        }

        public static string LblGoldPackUnlimited
        {
            get { return ResourceManager.GetString("LblGoldPackUnlimited", resourceCulture); }
        }

        public static string LblRemoveBrandingOneYear
        {
            get { return ResourceManager.GetString("LblRemoveBrandingOneYear", resourceCulture); }
        }

        public static string LblRemoveBrandingUnlimited
        {
            get { return ResourceManager.GetString("LblRemoveBrandingUnlimited", resourceCulture); }
        }

        public static string LinkTextGoldPackLearnMore
        {
            get { return ResourceManager.GetString("LinkTextGoldPackLearnMore", resourceCulture); }
        }

        public static string Mono
        {
            get { return ResourceManager.GetString("Mono", resourceCulture); }
        }

        public static string MsgFastVideoConversion
        {
            get { return ResourceManager.GetString("MsgFastVideoConversion", resourceCulture); }
        }

        public static string MsgGoldPackActivatedText
        {
            get { return ResourceManager.GetString("MsgGoldPackActivatedText", resourceCulture); }
        }

        public static string MsgGoldPackActivatedTitle
        {
            get { return ResourceManager.GetString("MsgGoldPackActivatedTitle", resourceCulture); }
        }

        public static string MsgOutputFileTooBig
        {
            get { return ResourceManager.GetString("MsgOutputFileTooBig", resourceCulture); }
        }

        public static string MsgPaymentError
        {
            get { return ResourceManager.GetString("MsgPaymentError", resourceCulture); }
        }

        public static string MsgRemoveBrandingActivatedText
        {
            get { return ResourceManager.GetString("MsgRemoveBrandingActivatedText", resourceCulture); }
        }

        public static string MsgRemoveBrandingActivatedTitle
        {
            get { return ResourceManager.GetString("MsgRemoveBrandingActivatedTitle", resourceCulture); }
        }

        public static string MsgSubtitlesPackActivatedText
        {
            get { return ResourceManager.GetString("MsgSubtitlesPackActivatedText", resourceCulture); }
        }

        public static string MsgSubtitlesPackActivatedTitle
        {
            get { return ResourceManager.GetString("MsgSubtitlesPackActivatedTitle", resourceCulture); }
        }

        public static string MsgSuperSalePackActivatedTitle
        {
            get { return ResourceManager.GetString("MsgSuperSalePackActivatedTitle", resourceCulture); }
        }

        public static string MsgSuperSpeedPackActivatedText
        {
            get { return ResourceManager.GetString("MsgSuperSpeedPackActivatedText", resourceCulture); }
        }

        public static string MsgSuperSpeedPackActivatedTitle
        {
            get { return ResourceManager.GetString("MsgSuperSpeedPackActivatedTitle", resourceCulture); }
        }

        public static string MsgTextAutomaticBackup
        {
            get { return ResourceManager.GetString("MsgTextAutomaticBackup", resourceCulture); }
        }

        public static string MsgTextDownloadError
        {
            get { return ResourceManager.GetString("MsgTextDownloadError", resourceCulture); }
        }

        public static string MsgTextEditSubtitlesEasyWay
        {
            get { return ResourceManager.GetString("MsgTextEditSubtitlesEasyWay", resourceCulture); }
        }

        public static string MsgTextEditSubtitlesSizeAndFont
        {
            get { return ResourceManager.GetString("MsgTextEditSubtitlesSizeAndFont", resourceCulture); }
        }

        public static string MsgTextExclusiveDVDMenus
        {
            get { return ResourceManager.GetString("MsgTextExclusiveDVDMenus", resourceCulture); }
        }

        public static string MsgTextMoreCoolFeatures
        {
            get { return ResourceManager.GetString("MsgTextMoreCoolFeatures", resourceCulture); }
        }

        public static string MsgTextPrioritySupport
        {
            get { return ResourceManager.GetString("MsgTextPrioritySupport", resourceCulture); }
        }

        public static string MsgTextRemoveBlackBars
        {
            get { return ResourceManager.GetString("MsgTextRemoveBlackBars", resourceCulture); }
        }

        public static string MsgTextWrongBluRayMediaType
        {
            get { return ResourceManager.GetString("MsgTextWrongBluRayMediaType", resourceCulture); }
        }

        public static string MsgTitleTooLongMovie
        {
            get { return ResourceManager.GetString("MsgTitleTooLongMovie", resourceCulture); }
        }

        public static string MsgWebPackActivatedText
        {
            get { return ResourceManager.GetString("MsgWebPackActivatedText", resourceCulture); }
        }

        public static string MsgWebPackActivatedTitle
        {
            get { return ResourceManager.GetString("MsgWebPackActivatedTitle", resourceCulture); }
        }

        public static string NImages
        {
            get { return ResourceManager.GetString("NImages", resourceCulture); }
        }

        public static string NewVersionIsAvailable
        {
            get { return ResourceManager.GetString("NewVersionIsAvailable", resourceCulture); }
        }

        public static string Part
        {
            get { return ResourceManager.GetString("Part", resourceCulture); }
        }

        public static string PremiumLearnMoreUrl
        {
            get { return ResourceManager.GetString("PremiumLearnMoreUrl", resourceCulture); }
        }

        public static string PresetSize
        {
            get { return ResourceManager.GetString("PresetSize", resourceCulture); }
        }

        public static string PresetSizeUpTo
        {
            get { return ResourceManager.GetString("PresetSizeUpTo", resourceCulture); }
        }

        public static string ProfileEditBBAuto
        {
            get { return ResourceManager.GetString("ProfileEditBBAuto", resourceCulture); }
        }

        public static string ProfileEditBBOriginal
        {
            get { return ResourceManager.GetString("ProfileEditBBOriginal", resourceCulture); }
        }

        public static string ProfileEditBBStretch
        {
            get { return ResourceManager.GetString("ProfileEditBBStretch", resourceCulture); }
        }

        public static string ProfileEditBBZoom
        {
            get { return ResourceManager.GetString("ProfileEditBBZoom", resourceCulture); }
        }

        public static string Properties
        {
            get { return ResourceManager.GetString("Properties", resourceCulture); }
        }

        public static string Stereo
        {
            get { return ResourceManager.GetString("Stereo", resourceCulture); }
        }

        public static string SubtitlesLearnMoreUrl
        {
            get { return ResourceManager.GetString("SubtitlesLearnMoreUrl", resourceCulture); }
        }

        public static string SubtitlesPackSiteUrl
        {
            get { return ResourceManager.GetString("SubtitlesPackSiteUrl", resourceCulture); }
        }

        public static string SuperSaleBannerDescription
        {
            get { return ResourceManager.GetString("SuperSaleBannerDescription", resourceCulture); }
        }

        public static string SuperSaleBannerText
        {
            get { return ResourceManager.GetString("SuperSaleBannerText", resourceCulture); }
        }

        public static string SuperSaleOneClickToPurchaseBannerButtonText
        {
            get { return ResourceManager.GetString("SuperSaleOneClickToPurchaseBannerButtonText", resourceCulture); }
        }

        public static string SuperSaleOneClickToPurchaseBannerFooter
        {
            get { return ResourceManager.GetString("SuperSaleOneClickToPurchaseBannerFooter", resourceCulture); }
        }

        public static string SuperSaleOneClickToPurchaseBannerHeader
        {
            get { return ResourceManager.GetString("SuperSaleOneClickToPurchaseBannerHeader", resourceCulture); }
        }

        public static string SuperSaleOneClickToPurchaseBannerSubheader
        {
            get { return ResourceManager.GetString("SuperSaleOneClickToPurchaseBannerSubheader", resourceCulture); }
        }

        public static string SuperSpeedPackThanks
        {
            get { return ResourceManager.GetString("SuperSpeedPackThanks", resourceCulture); }
        }

        public static string TbThanks
        {
            get { return ResourceManager.GetString("TbThanks", resourceCulture); }
        }

        public static string TitleActivatedKeyWindowRemoveBranding
        {
            get { return ResourceManager.GetString("TitleActivatedKeyWindowRemoveBranding", resourceCulture); }
        }

        public static string TitleGoldPackOnExit
        {
            get { return ResourceManager.GetString("TitleGoldPackOnExit", resourceCulture); }
        }

        public static string ToolTipNextImg
        {
            get { return ResourceManager.GetString("ToolTipNextImg", resourceCulture); }
        }

        public static string ToolTipNextVis
        {
            get { return ResourceManager.GetString("ToolTipNextVis", resourceCulture); }
        }

        public static string ToolTipPrevImg
        {
            get { return ResourceManager.GetString("ToolTipPrevImg", resourceCulture); }
        }

        public static string ToolTipPrevVis
        {
            get { return ResourceManager.GetString("ToolTipPrevVis", resourceCulture); }
        }

        public static string WndLbl1PassEncoding
        {
            get { return ResourceManager.GetString("WndLbl1PassEncoding", resourceCulture); }
        }

        public static string WndLbl2PassEncoding
        {
            get { return ResourceManager.GetString("WndLbl2PassEncoding", resourceCulture); }
        }

        public static string WndLblBDQualityExtimationExplanation
        {
            get { return ResourceManager.GetString("WndLblBDQualityExtimationExplanation", resourceCulture); }
        }

        public static string WndLblChooseDVDAction
        {
            get { return ResourceManager.GetString("WndLblChooseDVDAction", resourceCulture); }
        }

        public static string WndLblDVDMenuType
        {
            get { return ResourceManager.GetString("WndLblDVDMenuType", resourceCulture); }
        }

        public static string WndLblDVDTitle
        {
            get { return ResourceManager.GetString("WndLblDVDTitle", resourceCulture); }
        }

        public static string WndLblOriginalChannels
        {
            get { return ResourceManager.GetString("WndLblOriginalChannels", resourceCulture); }
        }

        public static string WndLblVisualization
        {
            get { return ResourceManager.GetString("WndLblVisualization", resourceCulture); }
        }

        public static string WndMnCutSelection
        {
            get { return ResourceManager.GetString("WndMnCutSelection", resourceCulture); }
        }

        public static string WndMnEndCut
        {
            get { return ResourceManager.GetString("WndMnEndCut", resourceCulture); }
        }

        public static string WndMnStartCut
        {
            get { return ResourceManager.GetString("WndMnStartCut", resourceCulture); }
        }

        public static string WndNameInstallGoldPack
        {
            get { return ResourceManager.GetString("WndNameInstallGoldPack", resourceCulture); }
        }

        public static string WndNameInstallGoldPackTwoPrices
        {
            get { return ResourceManager.GetString("WndNameInstallGoldPackTwoPrices", resourceCulture); }
        }

        public static string WndNameInstallRemoveBranding
        {
            get { return ResourceManager.GetString("WndNameInstallRemoveBranding", resourceCulture); }
        }

        public static string WndNameInstallSubtitlesPack
        {
            get { return ResourceManager.GetString("WndNameInstallSubtitlesPack", resourceCulture); }
        }

        public static string WndNameInstallSubtitlesPackTwoPrices
        {
            get { return ResourceManager.GetString("WndNameInstallSubtitlesPackTwoPrices", resourceCulture); }
        }

        public static string WndNameInstallSuperSpeedPack
        {
            get { return ResourceManager.GetString("WndNameInstallSuperSpeedPack", resourceCulture); }
        }

        public static string WndNameUnblockMP3TwoPrices
        {
            get { return ResourceManager.GetString("WndNameUnblockMP3TwoPrices", resourceCulture); }
        }

        public static string WndSuperSaleCaption
        {
            get { return ResourceManager.GetString("WndSuperSaleCaption", resourceCulture); }
        }

        public static string WndToolTipCUDAOff
        {
            get { return ResourceManager.GetString("WndToolTipCUDAOff", resourceCulture); }
        }

        public static string WndToolTipCUDAOn
        {
            get { return ResourceManager.GetString("WndToolTipCUDAOn", resourceCulture); }
        }

        public static string WndToolTipDXVAOff
        {
            get { return ResourceManager.GetString("WndToolTipDXVAOff", resourceCulture); }
        }

        public static string WndToolTipDXVAOn
        {
            get { return ResourceManager.GetString("WndToolTipDXVAOn", resourceCulture); }
        }

        public static string WndToolTipHTML5Much
        {
            get { return ResourceManager.GetString("WndToolTipHTML5Much", resourceCulture); }
        }

        public static string WndToolTipHTML5Single
        {
            get { return ResourceManager.GetString("WndToolTipHTML5Single", resourceCulture); }
        }
    }
}
