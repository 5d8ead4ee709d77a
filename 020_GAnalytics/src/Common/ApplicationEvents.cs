/*
 * Lists the application events that collectors map to parameter factories; these values are the
 * keys of the Mapping tables and the event in delayed records. Members are grouped by prefix, with
 * blank lines between groups. Most take their numbers implicitly, each one more than the member
 * above it.
 */
namespace GAnalytics.Common
{
    public enum ApplicationEvents
    {
        /// <summary>
        /// Implicitly 0; each following member without an explicit value is one more than the
        /// member above it.
        /// </summary>
        ConverterCommon_SaveCustomPresets,

        FVC_OpenFvc,
        FVC_SuperSpeedPackShowPurchaseForm,
        FVC_SuperSpeedPackShowPurchaseFormDuringConvertion,
        FVC_SuperSpeedPackClickButtonForPayment,

        FVC_RemoveBrandingShowPurchaseForm,
        FVC_RemoveBrandingShowPurchaseFormTwoPrices,
        FVC_RemoveBrandingFromHelpClicked,
        FVC_RemoveBrandingActivatedKey,
        FVC_RemoveBrandingClickPayPalOneYear,
        FVC_RemoveBrandingClickFastSpringOneYear,
        FVC_RemoveBrandingClickPayPalUnlimited,
        FVC_RemoveBrandingClickFastSpringUnlimited,
        FVC_RemoveBrandingClickedStartNow,
        FVC_RemoveBrandingClickedBuyCard,
        FVC_RemoveBrandingOutputConvertClicked,
        FVC_RemoveBrandingOutputFormShown,

        FVC_RemoveBrandingPopupVer2,
        FVC_RemoveBrandingPopupVer2Closed,
        FVC_RemoveBrandingPopupVer2ClickedContinue,
        FVC_RemoveBrandingPopupVer2Clicked,

        FVC_GoldPackClickFastSpringOneYear,
        FVC_GoldPackClickFastSpringUnlimited,
        FVC_GoldPackClickPayPalOneYear,
        FVC_GoldPackClickPayPalUnlimited,
        FVC_GoldPackShowPurchase,
        FVC_GoldPackShowPurchaseFromAds,
        FVC_GoldPackShowPurchaseFromDvd,
        FVC_GoldPackShowPurchaseFromConversion,
        FVC_GoldPackShowPurchaseFromMenu,
        FVC_GoldPackShowBanner,
        FVC_GoldPackClickedInstall,

        FVC_SubtitlesPackShowBanner,
        FVC_SubtitlesPackClickedInstall,
        FVC_SubtitlesPackActivatedKey,

        FVC_WebPackShowWindowOnPasteUrl,
        FVC_WebPackShowPurchaseForm,
        FVC_WebPackClickPayButtonPayPal,
        FVC_WebPackClickPayButtonFastSpring,


        FVC_GoldPackGiraffeShowPurchaseForm,
        FVC_RemoveBrandingGiraffeShowPurchaseForm,
        FVC_SubtitlesPackGiraffeShowPurchaseForm,
        FVC_UnblockMp3PackGiraffeShowPurchaseForm,

        FVC_GoldPackGiraffeForPayPalSelected,
        FVC_RemoveBrandingGiraffeForPayPalSelected,
        FVC_SubtitlesPackGiraffeForPayPalSelected,
        FVC_UnblockMp3PackGiraffeForPayPalSelected,

        FVC_GoldPackGiraffeForCardSelected,
        FVC_RemoveBrandingGiraffeForCardSelected,
        FVC_SubtitlesPackGiraffeForCardSelected,
        FVC_UnblockMp3PackGiraffeForCardSelected,

        FVC_SubtitlesPackShowPurchaseForm,
        FVC_SubtitlesPackActivatedByPayPal,
        FVC_SubtitlesPackActivatedByCard,

        FVC_SuperSalePackShowBanner,
        FVC_SuperSalePackShowPurchaseForm,
        FVC_SuperSalePackClickPayButtonPayPal,
        FVC_SuperSalePackClickPayButtonFastSpring,

        FVC_UnblockMp3PackShowPurchaseForm,
        FVC_UnblockMp3PackClickedBuyPaypal,
        FVC_UnblockMp3PackClickedBuyCard,
        FVC_UnblockMp3PackClosePopup,
        FVC_UnblockMp3PackGetGoldPack,
        FVC_UnblockMp3PackShowPopup,

        FVC_InputVideo,
        FVC_InputUrlVideo,
        FVC_OutputVideoFormat,

        FVC_AddVideo,
        FVC_AddDvd,

        FVC_ShowDvdAd,
        FVC_ClickedGoldDvdAd,
        FVC_DonateClicked,
        FVC_RemoveBrandingOutputClicked,

        FVC_EditorClicked,
        FVC_EditorClickedFromMenu,

        FVC_KingLevelExitPopupPayPal,
        FVC_KingLevelExitPopupCard,
        FVC_KingLevelExitPopupClosed,
        FVC_KingLevelExitPopupShown,

        FVC_UnblockMp3PackShowPurchaseFormTwoPrices,
        FVC_UnblockMp3PackActivatedPayPal,
        FVC_UnblockMp3PackActivatedCard,

        /// <summary>
        /// The explicit 82 equals the count of members above, so it matches what implicit numbering
        /// would give. Inserting a member anywhere above this line would make
        /// FVC_UnblockMp3PackActivatedCard 82 as well; C# accepts two names with one value, so both
        /// would share one dictionary entry.
        /// </summary>
        FVC_VideoConversionStarted = 82,
        FVC_VideoConversionFinished = 83,
        FVC_VideoConversionPause = 84,
        FVC_VideoConversionCanceled = 85,

        /// <summary>
        /// Continues from 85, so FVC_VideoEditorCut is 86 and FVC_VideoEditorEndCut is 92.
        /// </summary>
        FVC_VideoEditorCut,
        FVC_VideoEditorRotate,
        FVC_VideoEditorCutAndRotate,
        FVC_VideoEditorOnlyCut,
        FVC_VideoEditorOnlyRotate,
        FVC_VideoEditorStartCut,
        FVC_VideoEditorEndCut,

        /// <summary>
        /// Pinned to 93, again one past the member above; adding a member to the editor group
        /// before it would duplicate 93 the same way.
        /// </summary>
        ConverterCommon_ClickedCustomPreset = 93,
        /// <summary>
        /// From here on numbering follows on from 93, so FVC_BannedKeyEntered is 94; adding or
        /// removing a member in this tail shifts the numbers of everything below it.
        /// </summary>
        FVC_BannedKeyEntered,
        FVC_GetFreeKeyButtonPressedOnKeyBan,

        FVC_ExperimentFeedbackOnAppStart,

        FVC_MegaPackBannerShow,
        FVC_MegaPackShowPurchaseForm,
        FVC_MegaPackPayClicked,

        FVC_FeedbackShowBanner,
        FVC_FeedbackCloseBanner,
        FVC_SendFeedback,

        /// <summary>
        /// FVD_ and FAC_ members share this enum with the FVC_ ones, so one Mapping table type
        /// serves all of them.
        /// </summary>
        FVD_VideoDurationConstraintShowBanner,

        FAC_Open,

        FAC_CrossShow,
        FAC_CrossClick,

        FAC_InfinitePackShowBarrier,
        FAC_InfinitePackShowOffer,
        FAC_InfinitePackPayClicked,

        /// <summary>
        /// Members from here down keep the same implicit counting. Appending after the last member
        /// shifts no existing number, while inserting in between renumbers everything below.
        /// </summary>
        MT_start,
        MT_success,
        MT_fail,
        ShowSubtitlesInstallationFormSales,
        ActivateSubtitlesSales,
        ActivateSubtitlesByCardSales,
        PURCHASE_SUCCESS,
        MegaPackClickFromHelpPanel,
        REMOVE_BRANDING_SHOW_THE_FORM,
        REMOVE_BRANDING_BUY_PACK_FINISH_UNLIMITED,
        REMOVE_BRANDING_BUY_PACK_FINISH_ONE_YEAR,
        REMOVE_BRANDING_BUY_PACK_FINISH_BY_CARD_UNLIMITED,
        REMOVE_BRANDING_BUY_PACK_FINISH_BY_CARD_ONE_YEAR,
        SubtitlesPack_First_Displayed_On_Splash,
        SubtitlesPack_First_Installed_On_Splash,
        KL_PACK_BUY_PACK_START,
        KL_PACK_BUY_PACK_START_BY_CARD,
        KL_PACK_BUY_PACK_AFTER_CLOSE,
        VC_MP3_UNLOCK_PACK_SHOW_THE_FORM,
        VC_MP3_UNLOCK_PACK_BUY_PACK_START,
        VC_MP3_UNLOCK_PACK_BUY_PACK_START_BY_CARD,
        VC_MP3_UNLOCK_PACK_BUY_PACK_FINISH,
        VC_MP3_UNLOCK_PACK_BUY_PACK_FINISH_BY_CARD,
        VIDEO_SUPER_SALE_PACK_BUY_PACK_START,
        VIDEO_SUPER_SALE_PACK_BUY_PACK_START_BY_CARD,
        WEB_PACK_SHOW_THE_FORM,
        WEB_PACK_BUY_PACK_FINISH,
        WEB_PACK_BUY_PACK_FINISH_BY_CARD,
        OnExitKingLevelDonationLoaded,
        UnblockMp3DonationLinkOpened,
        SuperSalePackAdvertisingShow,
        SuperSalePackAdvertisingOnInstallationScreen
    }
}
