/*
 * Opens the error-report window after the program that launched it has exited. It needs at least a
 * process id and a log path as arguments, and takes an optional third argument as the version to
 * report. It waits until no running process has that id, then shows the report window for the log.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Threading;
using Common;

namespace ProblemHandler
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static string Version = null;

        /// <summary>
        /// Scans every running process on each call and matches by id only.
        /// </summary>
        public static bool IsProcessOpen(int id)
        {
            foreach (Process p in Process.GetProcesses())
            {
                if (p.Id == id)
                    return true;
            }
            return false;
        }

        private void OnStartup(object sender, StartupEventArgs e)
        {
            // With fewer than two arguments there is no process to wait for or log to show, so the
            // app exits.
            if (e.Args.Count() < 2)
            {
                Shutdown();
                return;
            }

            if (e.Args.Count() >= 3)
                Version = e.Args[2];

            Thread.Sleep(500);

            // Throws if the first argument isn't an integer.
            int pid = Convert.ToInt32(e.Args[0]);
            while (IsProcessOpen(pid))
            {
                Thread.Sleep(100);
            }

            var mainView = new Views.MainView(e.Args[1]);
            mainView.Show();
        }
    }
}
