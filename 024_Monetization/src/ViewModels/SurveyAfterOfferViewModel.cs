/*
 * Backs a one-question survey shown after an offer. Choosing a radio button stores the chosen
 * variant and enables the OK button, and OK sends that choice to analytics before raising
 * OkSurveyClicked. The title and the five variant texts are read from the text provider on every
 * access. Visibility is set from outside and notifies only when it changes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Analytics;
using Analytics.Events.FVC;
using Common.Annotations;
using Common.Commands;
using Common.ViewModels;
using Monetization.Services.TextProviders;

namespace Monetization.ViewModels
{
    public class SurveyAfterOfferViewModel : ViewModelBase,  ISurveyAfterOfferViewModel
    {
        private readonly IAnalytics _analytics;
        private string _selectedVariant;
        private bool _isOkButtonEnabled;
        private readonly ISurveyAfterOfferTextProvider _surveyAfterOfferTextProvider;
        private bool _isVisible;

        public event Action OkSurveyClicked;

        public SurveyAfterOfferViewModel(IAnalytics analytics, ISurveyAfterOfferTextProvider surveyAfterOfferTextProvider)
        {
            _analytics = analytics;
            _surveyAfterOfferTextProvider = surveyAfterOfferTextProvider;
        }

        public bool IsOkButtonEnabled
        {
            get { return _isOkButtonEnabled; }
            set
            {
                _isOkButtonEnabled = value;
                OnPropertyChanged();
            }
        }
        
        public bool IsVisible
        {
            get { return _isVisible;}
            set
            {
                if (_isVisible == value) 
                {
                    return;
                }
                 
                _isVisible = value;
                OnPropertyChanged();
            }
        }
        
        public string Title => _surveyAfterOfferTextProvider.Title;
        public string Variant1 => _surveyAfterOfferTextProvider.Variant1;
        public string Variant2 => _surveyAfterOfferTextProvider.Variant2;
        public string Variant3 => _surveyAfterOfferTextProvider.Variant3;
        public string Variant4 => _surveyAfterOfferTextProvider.Variant4;
        public string Variant5 => _surveyAfterOfferTextProvider.Variant5;

        public ICommand OkCommand
        {
            get { return new DelegateCommand(Ok); }
        }

        public ICommand RadioButtonCommand
        {
            // Each read returns a new typed command whose string parameter, supplied by the view,
            // is the chosen variant.
            get { return new DelegateCommand<string>(ChooseRadioButton); }
        }

        private void Ok()
        {
            // Analytics is sent before subscribers run; if OK runs before any choice, the event
            // carries a null variant.
            _analytics.HandleEvent(new OkSurveyButtonClickedEvent(_selectedVariant));
            OkSurveyClicked?.Invoke();
        }

        private void ChooseRadioButton(string selectedVariant)
        {
            // The button is enabled on the first choice and never disabled again here; later
            // choices only replace the stored variant.
            if(!IsOkButtonEnabled)
            { 
                IsOkButtonEnabled = true; 
            }
            _selectedVariant = selectedVariant;
        }
    }
}
