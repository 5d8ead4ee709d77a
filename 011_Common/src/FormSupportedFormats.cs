/*
 * Shows a modal window that lists supported video, audio and photo file extensions. Show builds a
 * fresh instance through the private constructor, which fills Title from the localized string
 * table and fills the three extension strings. ShowFormSupportedFormat then creates the view,
 * makes this instance its DataContext and opens it centered on the application's main window.
 * EscCommand closes that view with its animation, and does nothing before a view exists.
 */
using Common.Commands;
using System.Windows;

namespace Common
{
    public class FormSupportedFormats
    {

        public string Title { get; set; }
        public string TextFormatMovie { get; set; }
        public string TextFormatMusic { get; set; }
        public string TextFormatPhoto { get; set; }

        /// <summary>
        /// Set only by ShowFormSupportedFormat. Esc checks it for null, so the command does nothing
        /// before the window is created.
        /// </summary>
        private FormSupportedFormatsView formatView;

        private DelegateCommand escCommand;
        public System.Windows.Input.ICommand EscCommand
        {
            get
            {
                // Created on first read, so every later read returns the same command object.
                if (escCommand == null) escCommand = new DelegateCommand(Esc);
                return escCommand;
            }
        }

        

        private void Esc()
        {
            if (formatView != null) formatView.AnimatedClose();
        }

        private FormSupportedFormats()
        {
            Title = QuavaLia.FormSupportedFormatsTitle;

            TextFormatMovie = "amv, avs, bik, bnk, cavs, cdg, dpg, dv1394, dxa, ea, ffm, film, film_cpk, flc, flh, fli, flm, flt, flx, gxf, h261, h263, h264, mj2, mjpg, mkm, mtv, mxf, nc, nut, nuv, ogm, ogv, pva, r3d, rax, rms, rmx, rpl, rtsp, sdp, smk, thp, vc1, vfw, vro";
            TextFormatMusic = "au, aif, aiff, aifc, ac3, adts, alaw, apc, ape, caf, dts, gsd,dsm, mka, mlp, mmf, m4r, mp1, mp2, mpeg3, mpc, mp+, m2a, nut, oma, qcp, ra, rmj, shn, tta, voc, w64, wv, xa";
            TextFormatPhoto = "anm, dpx, jpg, pam, pbm, pcx, pgm, ppm, sgi, sr, ras, tga, txd";
        }

        public void ShowFormSupportedFormat()
        {
            formatView = new FormSupportedFormatsView();
            // Set before ShowDialog, so this instance is the binding source for the whole time the
            // dialog is open.
            formatView.DataContext = this;
           
            formatView.ShowInTaskbar = false;
           

         
            formatView.Owner = Application.Current.MainWindow;
            formatView.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // ShowDialog blocks until the window closes, so Show returns only after the dialog is
            // dismissed.
            formatView.ShowDialog();
        

        }

        public static void Show()
        {
            new FormSupportedFormats().ShowFormSupportedFormat();
        }
    }
}
