/*
 * A sub-progress line whose border brush marks the last part with light grey (224, 224, 224) and
 * leaves other parts transparent; the flag is fixed at construction.
 */
using System.Windows.Media;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;

namespace VideoConverter.ViewModels
{
    public class SubProgressTextLineViewModel : ProgressTextLineViewModelBase
    {
        #region Initialization

        public SubProgressTextLineViewModel(string format, bool isLastPart)
            : base(format)
        {
            _isLastPart = isLastPart;
        }
        #endregion

        #region Data

        readonly bool _isLastPart;

        #endregion

        public Brush BorderBrush
        {
            get
            {
                if (_isLastPart)
                {
                    // A new brush instance is created on every read.
                    return new SolidColorBrush(Color.FromRgb(224, 224, 224));
                }
                else
                {
                    return Brushes.Transparent;
                }
            }
        }
    }
}
