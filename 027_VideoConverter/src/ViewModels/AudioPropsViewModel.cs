/*
 * View model for one audio-track entry in a list. It holds the display text, an optional flag
 * image found in the resources by the culture's two-letter language code, a separator flag, and a
 * checked state. Changing the checked state swaps the entry's brush between blue and grey and
 * raises a change notification for TrackColor.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Drawing;

namespace VideoConverter.ViewModels
{
    public class AudioPropsViewModel : ViewModelBase
    {
        public String AudioPropsText { get; set; }
        public BitmapImage ImageFlag { get; set; }      // Какую картинку показывать рядом - по языку
        private bool m_IsChecked;
        public bool IsChecked
        {
            get
            {
                return m_IsChecked;
            }
            set
            {
                // Only a real change recolours; the field starts false, so setting false first
                // raises nothing.
                if (value != m_IsChecked)
                {
                    m_IsChecked = value;
                    if (value)
                    {
                        TrackColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 113, 179));
                    }
                    else
                    {
                        TrackColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(102, 102, 102));
                    }
                    OnPropertyChanged("TrackColor");
                }
            }
        }                              // выбрана ли в настоящее момент 
        public bool HasSeparator { get; set; }                    // нужен ли разделитель после элемента.
        public System.Windows.Media.Brush TrackColor { get; set; }
        /// <summary>
        /// Looks up the flag resource under the language code, then under the code with a "_"
        /// prefix. A null culture or no matching resource leaves ImageFlag null.
        /// </summary>
        public AudioPropsViewModel(String text, System.Globalization.CultureInfo cultureInfo, bool isChecked, bool hasSeparator = false)
        {
            AudioPropsText = text;
            Bitmap flagBitmap = null;
            if (cultureInfo != null)
            {
                if (VideoConverter.Properties.Resources.ResourceManager.GetObject(cultureInfo.TwoLetterISOLanguageName) != null)
                {
                    flagBitmap = new Bitmap(VideoConverter.Properties.Resources.ResourceManager.GetObject(cultureInfo.TwoLetterISOLanguageName) as Bitmap);
                }
                else if (VideoConverter.Properties.Resources.ResourceManager.GetObject("_" + cultureInfo.TwoLetterISOLanguageName) != null)
                {
                    flagBitmap = new Bitmap(VideoConverter.Properties.Resources.ResourceManager.GetObject("_" + cultureInfo.TwoLetterISOLanguageName) as Bitmap);
                }
            }
            if (flagBitmap != null)
            {
                // The GDI bitmap is turned into a WPF BitmapImage by saving it as PNG into memory
                // and loading a copy of those bytes.
                MemoryStream strm = new MemoryStream();
                flagBitmap.Save(strm, System.Drawing.Imaging.ImageFormat.Png);

                ImageFlag = new BitmapImage();
                ImageFlag.BeginInit();
                ImageFlag.StreamSource = new MemoryStream(strm.ToArray());                
                ImageFlag.EndInit();
            }
            IsChecked = isChecked;
            TrackColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(102, 102, 102));
            HasSeparator = hasSeparator;
        }

        public override String ToString()
        {
            return AudioPropsText;
        }
    }
}
