/*
 * Reads the switches -log, -name and -icon, each taking the argument that follows it, and opens
 * the report window with them, or shuts down with exit code 1 when no usable log path was given.
 */
using System.Windows;

namespace ErrorReporter
{
   /// <summary>
   /// Interaction logic for App.xaml
   /// </summary>
   public partial class App : Application
   {
      private void OnStartup(object sender, StartupEventArgs e)
      {
         string logPath = string.Empty;
         string appName = null;
         string iconPath = null;

         for (int i = 0; i < e.Args.Length; i++)
         {
            string arg = e.Args[i];
            try
            {
               // Unknown arguments are skipped. If a switch is the last argument, e.Args[++i]
               // throws, the empty catch keeps the earlier value, and the loop ends because i has
               // passed the length.
               switch (arg)
               {
                  case "-log":
                     logPath = e.Args[++i];
                     break;
                  case "-name":
                     appName = e.Args[++i];
                     break;
                  case "-icon":
                     iconPath = e.Args[++i];
                     break;
               }
            }
            catch
            {
            }
         }

         if (!string.IsNullOrWhiteSpace(logPath))
         {
            MainView window = new MainView(logPath, appName, iconPath);
            window.Show();
            // A log path of exactly "exit" still creates and shows the window before the
            // application is shut down with code 1.
            if (logPath == "exit")
            {
               Application.Current.Shutdown(1);
               return;
            }
         }
         else
         {
            Application.Current.Shutdown(1);
         }
      }
   }
}
