/*
 * Runs the ffmpeg executable synchronously with formatted arguments and turns a failure into an
 * error report plus an exception. The static constructor locates the executable once. If no
 * candidate exists, the path stays null and the searched paths are kept for
 * ThrowIfInvalidParameters to report on each Start. Start captures standard output and error into
 * per-instance buffers that are cleared at the start of each call, so one instance must not run
 * overlapping Start calls.
 */
using System;
using System.Diagnostics;
using System.Text;
using NLog;
using System.Linq;
using System.IO;
using System.Reflection;
using DownloaderCommon.ErrorReporter;

namespace DownloaderCommon
{
    public class FfmpegHelper : IFfmpegHelper
    {
        private static readonly Logger _logger;
        private readonly StringBuilder _standardOutput = new StringBuilder();
        private readonly StringBuilder _standardError = new StringBuilder();
        private static readonly string _ffmpegExePath;
        static string[] _directoriesWeSearchingFfmpeg;

        static FfmpegHelper()
        {
            _logger = LogManager.GetCurrentClassLogger();
            // A lookup exception is only logged, so type initialization succeeds and the failure
            // surfaces later as InvalidProgramException from Start.
            try
            {
                _ffmpegExePath = GetFfmpegFilename();
            }
            catch (Exception ex)
            {
                _logger.Info("Exception occured while finding ffmpeg.exe: " + ex);
            }
        }

        private static string GetFfmpegFilename()
        {
            var executingDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var debugFfmpeg = Path.Combine(executingDir, @"FmLib\ffmpeg.exe");
            var releaseFfmpeg = Path.Combine(executingDir, @"..\..\..\COM\1.1\ffmpeg.exe");

            // Search order: FmLib\ffmpeg.exe next to the assembly, then COM\1.1\ffmpeg.exe three
            // directories up, then each PATH entry.
            if (File.Exists(debugFfmpeg))
                return debugFfmpeg;
            else if (File.Exists(releaseFfmpeg))
                return releaseFfmpeg;
            // An unset PATH counts as empty; each entry is checked for a file named exactly
            // ffmpeg, without an extension.
            var onPath = (Environment.GetEnvironmentVariable("PATH") ?? string.Empty)
                .Split(Path.PathSeparator)
                .Select(dir => Path.Combine(dir, "ffmpeg"))
                .FirstOrDefault(File.Exists);
            if (onPath != null)
                return onPath;
            else
            {

                // Only the two fixed candidates are recorded for the report; PATH entries are not.
                _directoriesWeSearchingFfmpeg = new[] { debugFfmpeg, releaseFfmpeg };
                throw new FileNotFoundException("Failed to find ffmpeg.exe");
            }
        }

        public void Start(string format, params object[] arguments)
        {
            _standardOutput.Clear();
            _standardError.Clear();
            // Throws before any process is created when no executable was found.
            ThrowIfInvalidParameters();

            var ffmpegProcess = new Process
                                    {
                                        StartInfo = new ProcessStartInfo
                                                        {
                                                            FileName = _ffmpegExePath,
                                                            Arguments = string.Format(format, arguments),
                                                            CreateNoWindow = true,
                                                            RedirectStandardError = true,
                                                            RedirectStandardOutput = true,
                                                            UseShellExecute = false
                                                        }
                                    };
            ffmpegProcess.ErrorDataReceived += FfmpegProcessOnErrorDataReceived;
            ffmpegProcess.OutputDataReceived += FfmpegProcessOnOutputDataReceived;
            ffmpegProcess.Start();
            // Both streams are read asynchronously, so ffmpeg cannot stall on a full pipe while
            // this thread waits.
            ffmpegProcess.BeginOutputReadLine();
            ffmpegProcess.BeginErrorReadLine();
            // The parameterless WaitForExit also waits for the asynchronous readers to finish, so
            // both buffers are complete when the exit code is checked.
            ffmpegProcess.WaitForExit();
            if (ffmpegProcess.ExitCode != 0)
            {
                var stdout = _standardOutput.ToString();
                var stderror = _standardError.ToString();

                // The exit code goes into the line field of the report, with stdout and stderr
                // joined by CRLF.
                ErrorReporter.ErrorReporter.Report(stdout + "\r\n" + stderror, "FFMPEGERROR.cpp", ffmpegProcess.ExitCode.ToString());
                throw new InvalidProgramException("Ffmpeg exe return code : " + ffmpegProcess.ExitCode);
            }
        }

        private void FfmpegProcessOnOutputDataReceived(object sender, DataReceivedEventArgs dataReceivedEventArgs)
        {
            // Data is null when the stream closes; AppendLine then adds only a line break.
            _standardOutput.AppendLine(dataReceivedEventArgs.Data);
        }

        private void FfmpegProcessOnErrorDataReceived(object sender, DataReceivedEventArgs dataReceivedEventArgs)
        {
            _standardError.AppendLine(dataReceivedEventArgs.Data);
        }

        private static void ThrowIfInvalidParameters()
        {
            if (_ffmpegExePath == null)
            {
                if (_directoriesWeSearchingFfmpeg != null)
                {
                    // Aggregate joins the searched paths with CRLF, so candidates a and b give
                    // a\r\nb after the heading line.
                    ErrorReporter.ErrorReporter.Report("fail to find ffmpeg.exe\r\n" + _directoriesWeSearchingFfmpeg.Aggregate((s1, s2) => (s1 ?? "Path not found") + "\r\n" + s2), "FFMPEGERROR", "1");
                }
                else
                {
                    ErrorReporter.ErrorReporter.Report("fail to find ffmpeg.exe", "FFMPEGERROR", "1");
                }
                throw new InvalidProgramException("Failed to find ffmpeg.exe");
            }
        }
    }
}
