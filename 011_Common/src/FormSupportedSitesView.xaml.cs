/*
 * A window of site links. Each site button passes its own named Hyperlink to Hyperlink_Click,
 * which opens the link's NavigateUri through Process.Start. Hyperlink_Click also accepts a
 * StackPanel whose first child is a Label holding a Hyperlink. The constructor subscribes to the
 * application-wide NavigationFailed event before building the UI, then applies the MyWindowStyle
 * resource. Failed navigations caused by a WebException are shown in a dialog and marked handled.
 */
namespace Common
{
    #region using
    using System;
    using System.Windows;
    using System.Windows.Navigation;
    using System.Diagnostics;
    using System.Net;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using Dravoto.CustomControls;

    #endregion using

    public partial class FormSupportedSitesView : NonRectWindow
    {
        #region Constructor

        public FormSupportedSitesView()
        {
            // The event belongs to Application.Current, so this handler receives navigation
            // failures from the whole application, not only from this window.
            Application.Current.NavigationFailed += Current_NavigationFailed;
            
            InitializeComponent();
            // TryFindResource returns null for a missing key instead of throwing, so a missing
            // MyWindowStyle leaves the window with no explicit style.
            this.Style = (Style)TryFindResource("MyWindowStyle");
        }

        #endregion Constructor

        #region Event handler

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            // For a StackPanel sender, the Hyperlink inside the Label in its first child replaces
            // the sender. Any other sender that is not itself a Hyperlink leaves link null, and
            // nothing is opened.
            if (sender is StackPanel && (((sender as StackPanel).Children[0]) as Label).Content is Hyperlink)
            {
                link = (((sender as StackPanel).Children[0]) as Label).Content as Hyperlink;
            }
            if (link != null)
            {
                // The URI is started as a process, so the shell opens it with the default handler
                // for its scheme, such as the browser for an http address.
                Process.Start(link.NavigateUri.ToString());
            }
        }

        private void btnFaceBook_Click(object sender, RoutedEventArgs e)
        {
            // Each button handler hands over its matching named Hyperlink as the sender, so the
            // target comes from that link's NavigateUri and not from the button.
            Hyperlink_Click(linkFaceBook, e);
        }

        private void btnYouTube_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink_Click(linkYouTube, e);
        }

        private void btnVimeo_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink_Click(linkVimeo, e);
        } 

        private void btnDailymotion_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink_Click(linkDailymotion, e);
        }

        private void btnGoogle_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink_Click(linkGoogle, e);
        }

        private void btnMegavideo_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink_Click(linkMegavideo, e);
        }

        private void btnMetacafe_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink_Click(linkMetacafe, e);
        }

        private void btnBreak_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink_Click(linkBreak, e);
        }

        private void btnLiveLeak_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink_Click(linkLiveLeak, e);
        }

        private void btnVeoh_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink_Click(linkVeoh, e);
        }

        private void btnStupidVideos_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink_Click(linkStupidVideos, e);
        }

        private void btnPhotobucket_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink_Click(linkPhotobucket, e);
        }

        #endregion Event handler

        #region common service functions
        private void Current_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Only WebException failures are shown and handled. Any other failure keeps Handled
            // false and is left to other handlers.
            if (e.Exception is WebException)
            {
                // The message is the failed URI followed directly by the error text, with no
                // separator added.
                DravotoDialog.Show(
                    QuavaLia.AboutMsgTitleLinkError,
                    e.Uri.ToString() + QuavaLia.AboutMsgTextLinkError);
                e.Handled = true;
            }
        }
        #endregion common service functions
    }
}
