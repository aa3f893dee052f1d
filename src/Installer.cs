/*
 * Downloads an installer file with the bitsadmin command-line tool and runs it silently through
 * msiexec with elevation, showing progress in one dialog and the result in another. Each run
 * writes timestamped lines to its own log file. Callers await DownloadFileAsync first and then
 * call Install, which only checks that a file exists at installerPath. Download progress crosses
 * threads through Progress<int>, so the dialog text is updated on the context captured when the
 * reporter is built. Each path through Install that returns swaps the progress dialog for the
 * completion dialog.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace IxnoVio
{
    public class Installer
    {
        private string appName;
        private string downloadUrl;
        private string installerPath;
        private ProgressDialog progressDialog;
        private ProgressDone progressDone;
        /// <summary>
        /// Relative to the process working directory, not to the executable's folder.
        /// </summary>
        private string logFolder = @".\Logs";
        private string logFilePath;

        public Installer(string appName, string downloadUrl, string installerPath, ProgressDialog progressDialog)
        {
            this.appName = appName;
            this.downloadUrl = downloadUrl;
            this.installerPath = installerPath;
            this.progressDialog = progressDialog;
            // Needs MainWindow.Instance to be set before any Installer is constructed.
            this.progressDone = new ProgressDone(MainWindow.Instance._visibleData.Var_app_accent_color);

            // Set up log file
            string dateTime = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
            // The timestamp uses dashes and an underscore instead of colons, which Windows file
            // names cannot contain. The path is fixed here, so every Log call on this instance
            // appends to the same file.
            logFilePath = Path.Combine(logFolder, $"log_PELBEDOR-AppDeploy_install_{appName}_{dateTime}.txt");

            // Ensure log folder exists
            Directory.CreateDirectory("./Logs");
            // This call must come after the directory creation, because appending to a file does
            // not create missing folders.
            Log("Installation started");
        }

        /// <summary>
        /// Static, so appends from all Installer instances are serialized, even when they write to
        /// different files.
        /// </summary>
        private static readonly object logLock = new object();

        /// <summary>
        /// If the append throws an IOException, the message goes to a shared error file instead;
        /// that fallback write is not taken under the lock.
        /// </summary>
        private void Log(string message)
        {
            string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            string logMessage = $"[{timestamp}] {appName}: {message}\n";
            try
            {
                lock (logLock)
                {
                    File.AppendAllText(logFilePath, logMessage);
                }
            }
            catch (IOException ex)
            {
                // Log IOException to a general error log if writing to the app-specific log fails
                File.AppendAllText(Path.Combine(logFolder, "log_PELBEDOR-AppDeploy_error.txt"), $"[{timestamp}] ERROR: {appName}: {ex.Message}\n");
            }
        }

        internal static string QuoteArgument(string value, string quoteReplacement)
        {
            // Wraps the value in double quotes and replaces embedded quotes. For example, a"b with
            // "%22" becomes "a%22b", and null becomes an empty quoted pair.
            return "\"" + (value ?? string.Empty).Replace("\"", quoteReplacement) + "\"";
        }

        public async Task<bool> DownloadFileAsync()
        {
            try
            {
                progressDialog.textblock_progressDialog_text.Text = "Herunterladen...";
                progressDialog.Show();
                Log("Starting download with BITS...");

                // The callback both updates the dialog and logs, so each reported percentage adds
                // a log line.
                IProgress<int> progress = new Progress<int>(percent =>
                {
                    progressDialog.textblock_progressDialog_text.Text = $"Herunterladen... {percent}%";
                    Log($"Download progress: {percent}%");
                });

                // Run on a worker thread because StartBITSDownload blocks until bitsadmin exits.
                await Task.Run(() => StartBITSDownload(downloadUrl, installerPath, progress));
                Log("Download completed");
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including a non-zero bitsadmin exit, ends here. The progress
                // dialog stays open and shows the failure text.
                Log($"Download failed: {ex.Message}");
                progressDialog.textblock_progressDialog_text.Text = "Download fehlgeschlagen!";
                return false;
            }
        }

        internal static void StartBITSDownload(string url, string destination, IProgress<int> progress)
        {
            // The URL keeps its quotes in percent-encoded form, while quotes in the destination
            // path are dropped.
            Process process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "bitsadmin.exe",
                    Arguments = "/transfer DownloadJob " + QuoteArgument(url, "%22") + " " + QuoteArgument(destination, string.Empty),
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
            };

            process.Start();

            // Reads output line by line until bitsadmin closes its output stream.
            while (!process.StandardOutput.EndOfStream)
            {
                string output = process.StandardOutput.ReadLine();
                if (output.Contains("Progress"))
                {
                    // The first run of digits on a line containing "Progress" is taken as the
                    // percentage, so a line whose first number is 45 reports 45.
                    var match = System.Text.RegularExpressions.Regex.Match(output, @"\d+");
                    if (match.Success)
                    {
                        int percent = int.Parse(match.Value);
                        progress.Report(percent);
                    }
                }
            }

            process.WaitForExit();
            if (process.ExitCode != 0)
            {
                // Standard error is only read after the process exits.
                throw new Exception("BITS download failed: " + process.StandardError.ReadToEnd());
            }
        }

        public bool Install()
        {
            if (!File.Exists(installerPath))
            {
                Log("Installation file not found!");
                ShowFinalDialog("Installation fehlgeschlagen: Datei nicht gefunden.");
                return false;
            }

            Log("Starting installation...");
            progressDialog.textblock_progressDialog_text.Text = "Installation läuft...";

            int exitCode;
            try
            {
                // /i installs the package and /qn suppresses all installer UI.
                exitCode = ExecuteProcess(@"msiexec.exe", "/i " + QuoteArgument(installerPath, string.Empty) + " /qn");
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // Raised when the process cannot start, for example when the user cancels the
                // elevation prompt.
                Log($"Installation could not be started: {ex.Message}");
                ShowFinalDialog("Installation fehlgeschlagen: " + ex.Message);
                return false;
            }

            if (exitCode == 0)
            {
                Log("Installation successful");
                ShowFinalDialog("Installation erfolgreich abgeschlossen!");
                return true;
            }
            else
            {
                Log($"Installation failed, error code: {exitCode}");
                ShowFinalDialog($"Installation fehlgeschlagen mit Fehlercode: {exitCode}");
                return false;
            }
        }

        internal static int ExecuteProcess(string fileName, string arguments)
        {
            // Shell execution is required for the runas verb, so output cannot be redirected here.
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = fileName,
                Arguments = arguments,
                UseShellExecute = true,
                Verb = "runas",
                CreateNoWindow = true
            };

            Process process = new Process { StartInfo = startInfo };
            process.Start();
            process.WaitForExit();

            // Install treats only 0 as success.
            return process.ExitCode;
        }

        private void ShowFinalDialog(string message)
        {
            // The progress dialog is closed before the result is shown, so only one dialog is
            // visible.
            progressDialog.Close();
            progressDone.textblock_progressDone_text.Text = message;
            progressDone.Show();
        }
    }
}
