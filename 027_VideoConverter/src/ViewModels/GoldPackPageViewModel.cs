/*
 * View model for an advertising page that promotes the gold pack. NeedToShow, Show and UnShow
 * share Options.Instance.GoldPackAlreadyShownTimes as a display counter. The two commands forward
 * to PremiumVersionUtils. The banner line is picked at random from four localized texts, both at
 * construction and whenever UpdateGoldPackBannerText is called. The remaining string properties
 * return MiroVia texts.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Common.Advertising.Pages.ViewModel;
using ConverterCommon.Models;
using ConverterCommon.Tools;
using VideoConverter.Commands;
using VideoConverter.Tools;

namespace VideoConverter.ViewModels
{
    public class GoldPackPageViewModel : AdvertisingPageViewModelBase
    {
        private ICommand _installPremiumCommand;
        private string _goldPackBannerText;
        private ICommand _premiumLearnMoreCommand;
        private readonly List<string> _goldPackBannerTexts = new List<string>
        {
            MiroVia.MsgTextExclusiveDVDMenus,
            MiroVia.MsgTextAutomaticBackup, 
            MiroVia.MsgTextRemoveBlackBars,
            MiroVia.MsgTextPrioritySupport
        };

        public GoldPackPageViewModel()
        {
            UpdateGoldPackBannerText();
        }

        public static bool IsBusiness
        {
            get { return false; }
        }

        public override bool NeedToShow()
        {
            bool isLicenseValid = LicenseChecker.IsLicenseValid();
            // The page is offered only while IsBusiness is false, no valid license is found and
            // the counter is below 4. Example: a counter of 3 allows one more display; once Show
            // raises it to 4, the page is no longer offered.
            return !(IsBusiness || isLicenseValid) && Options.Instance.GoldPackAlreadyShownTimes < 4;
        }

        public override void UnShow()
        {
            // Reverses one Show by decrementing the same counter; no lower bound is applied here.
            Options.Instance.GoldPackAlreadyShownTimes = Options.Instance.GoldPackAlreadyShownTimes - 1;
        }

        public override void Show()
        {
            // Persists through the shared Options instance, so the count carries over to the next
            // NeedToShow check.
            Options.Instance.GoldPackAlreadyShownTimes = Options.Instance.GoldPackAlreadyShownTimes + 1;
        }

        public ICommand InstallPremiumCommand
        {
            get { return _installPremiumCommand ?? (_installPremiumCommand = new DelegateCommand(InstallPremiumCommandExecute)); }
        }

        public ICommand PremiumLearnMoreCommand
        {
            get { return _premiumLearnMoreCommand ?? (_premiumLearnMoreCommand = new DelegateCommand(PremiumLearnMoreCommandExecute)); }
        }

        private void InstallPremiumCommandExecute()
        {
            PremiumVersionUtils.DoInstallPremium();
        }

        private void PremiumLearnMoreCommandExecute()
        {
            PremiumVersionUtils.DoLearnMore();
        }

        public string GoldPackBannerText
        {
            get { return _goldPackBannerText; }
            private set
            {
                if (_goldPackBannerText == value) return;
                _goldPackBannerText = value;
                OnPropertyChanged("GoldPackBannerText");
            }
        }

        public void UpdateGoldPackBannerText()
        {
            // Next's upper bound is exclusive, so the index runs from 0 to Count - 1; a fresh
            // Random is built on each call.
            GoldPackBannerText = _goldPackBannerTexts[new Random().Next(0, _goldPackBannerTexts.Count)];
        }

        public string BtnInstall
        {
            get { return MiroVia.ButtonInstallGoldPack; }
        }

        public string MsgTextMoreCoolFeatures
        {
            get { return MiroVia.MsgTextMoreCoolFeatures; }
        }

        public string LinkTextGoldPackLearnMore
        {
            get { return MiroVia.LinkTextGoldPackLearnMore; }
        }
    }
}
