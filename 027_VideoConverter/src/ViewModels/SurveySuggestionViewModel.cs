using System;
using System.Windows.Input;
using Common.Commands;
using Common.Services;
using Common.Tools;
using Common.Tools.Web;
using Common.ViewModels;

namespace VideoConverter.ViewModels
{
    public class SurveySuggestionViewModel : ViewModelBase
    {
        private const string SurveyUrl =
            "https://docs.google.com/forms/d/SURVEY_FORM_ID";

        private readonly INavigator _navigator;
        private readonly IUrlOpener _urlOpener;
        private readonly IRegedit _regeditCurrentUser;
        private ICommand _closeCommand;
        private ICommand _openSurveyCommand;

        public SurveySuggestionViewModel(
            INavigator navigator,
            IUrlOpener urlOpener,
            IRegedit regeditCurrentUser)
        {
            _navigator = navigator;
            _urlOpener = urlOpener;
            _regeditCurrentUser = regeditCurrentUser;
        }

        public string DescriptionText
        {
            get { return "Mindfully answer a few questions to get a free key to remove Dravoto logo and unlock all software features."; }
        }

        public string ButtonText
        {
            get { return "Take a survey"; }
        }

        public string HintText
        {
            get { return "All your answers are protected by the Personal Data Act."; }
        }

        public ICommand CloseCommand
        {
            get
            {
                // Commands are created lazily once and then reused, so bindings always see the
                // same instance.
                return _closeCommand ?? (_closeCommand = new DelegateCommand(ClosePopup));
            }
        }

        public ICommand OpenSurveyCommand
        {
            get
            {
                return _openSurveyCommand ?? (_openSurveyCommand = new DelegateCommand(OpenSurveyUrl));
            }
        }

        private void ClosePopup()
        {
            _navigator.CloseByInstance(this);
        }

        private void OpenSurveyUrl()
        {
            // The registry flag is written only after the URL is handed to the opener, so if
            // opening throws, the flag stays unset and the popup still closes only on success.
            _urlOpener.OpenUrl(new Uri(SurveyUrl));
            // The flag is stored under the current user, so each Windows account keeps its own
            // record of having taken the survey.
            SetSurveyHasAlreadyBeenPassedToRegistry();
            ClosePopup();
        }

        private void SetSurveyHasAlreadyBeenPassedToRegistry()
        {
            using (var tr = _regeditCurrentUser.OpenSession())
            {
                tr.SetValue("SurveyHasAlreadyBeenPassed", true);
            }
        }
    }
}
