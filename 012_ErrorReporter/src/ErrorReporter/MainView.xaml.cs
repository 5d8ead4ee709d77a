/*
 * Shows a window that lets the user open the log file's location, leave an email address, and
 * accept or cancel. The choice becomes the process exit code through static state: OK sets
 * exitCode to 0, Cancel sets it to 1, and the OnExit handler, subscribed in the constructor,
 * copies that value into the application's exit code. OK first writes a non-blank email to
 * UserEmail.txt in the log file's folder.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Common;

namespace ErrorReporter
{
   /// <summary>
   /// Interaction logic for MainWindow.xaml
   /// </summary>
   public partial class MainView
   {
      #region Constructor

      public MainView(string logPath, string appName, string iconPath)
      {
         InitializeComponent();
         Style = (Style)TryFindResource("MyWindowStyle");

         this._logPath = logPath;
         if (appName != null)
         {
            Title = appName;
            runAppName.Text = appName;
         }

         // The icon is set only for an existing file; SetIcon swallows load errors, so the default
         // icon remains.
         if (!string.IsNullOrWhiteSpace(iconPath) && File.Exists(iconPath))
         {
            SetIcon(iconPath);
         }

         App.Current.Exit += new ExitEventHandler(OnExit);
      }

      #endregion

      #region logic

      void SetIcon(string path)
      {
         try
         {
            this.Icon = BitmapFrame.Create(new Uri("file:///" + path));
         }
         catch (Exception)
         {
         }
      }

      void Hyperlink_Click(object sender, RoutedEventArgs e)
      {
         if (File.Exists(_logPath))
         {
            ProcessStartInfo psi = null;
            try
            {
               psi = new ProcessStartInfo("Explorer");
               psi.UseShellExecute = false; // if to use ShellExecute then open file, cannot select it.
               // The quotes keep a path with spaces as one Explorer argument.
               psi.Arguments = "\"" + this._logPath + "\"";

               Process.Start(psi);
            }
            catch (System.ComponentModel.Win32Exception)
            {
               OpenAsDialog.ShowDialog(this._logPath);
            }
            catch (Exception exc)
            {
               DravotoDialog.Show(QuavaLia.MsgTitleOpeningError, QuavaLia.MsgTextOpeningError);
               return;
            }
            finally
            {
               if (psi != null)
                  psi = null;
            }
         }
         else
         {
            DravotoDialog.Show(QuavaLia.MsgTitleNoFile, QuavaLia.MsgTextNoFile);
         }
      }

      const string EmailFileName = "UserEmail.txt";

      void btnOk_Click(object sender, RoutedEventArgs e)
      {
         if (!string.IsNullOrWhiteSpace(this.tbEmail.Text))
         {
            try
            {
               // File.CreateText replaces any earlier email file. A failed write is ignored, and
               // the window still closes with exit code 0.
               string emailPath = Path.Combine(Path.GetDirectoryName(this._logPath), EmailFileName);

               using (TextWriter writer = File.CreateText(emailPath))
               {
                  writer.WriteLine(this.tbEmail.Text);
               }
            }
            catch (Exception ex)
            {
            }
         }

         exitCode = 0;
         this.Close();
      }

      void btnCancel_Click(object sender, RoutedEventArgs e)
      {
         exitCode = 1;
         this.Close();
      }

      private void NonRectWindow_Loaded(object sender, RoutedEventArgs e)
      {
         if (!this.IsActive)
         {
            this.Activate(); // this is to display the window activated always!
         }
      }

      #endregion

      #region Nested

      /// <summary>
      /// Static so the static OnExit can read it. It stays 0 when the window is closed without
      /// either button.
      /// </summary>
      static int exitCode;

      string _logPath;

      private static void OnExit(object sender, ExitEventArgs args)
      {
         args.ApplicationExitCode = exitCode;
      }

      #endregion

      private void NonRectWindow_MouseMove(object sender, MouseEventArgs e)
      {
         // The window leaves the topmost state the first time the mouse moves over it, so other
         // windows can then cover it.
         if (this.Topmost)
         {
            this.Topmost = false;
         }
      }
   }
}
