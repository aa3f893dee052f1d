/*
 * Launches Windows tools from shortcut buttons and provides a helper that runs a PowerShell
 * command and returns its cleaned output. Each click handler logs the click and starts the tool
 * through the shell with Process.Start. On any exception it logs the full exception and shows the
 * Error_Generic message with the exception text in its {0} placeholder. RunPowerShellCommand runs
 * hidden with its output redirected and blocks until the process ends.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;


namespace IxnoVio
{
    public partial class MainWindow : Window
    {
        #region Shortcuts

        /// <summary>
        /// Runs the PowerShell command
        /// </summary>
        private string RunPowerShellCommand(string command)
        {
            // command becomes the whole argument string, and null becomes an empty argument list.
            // UseShellExecute must be false for RedirectStandardOutput to be allowed, and
            // CreateNoWindow keeps a console window from appearing.
            ProcessStartInfo processInfo = new ProcessStartInfo
            {
            FileName = "powershell.exe",
                Arguments = command ?? "",
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true,
            };
            using (Process process = Process.Start(processInfo))
            using (StreamReader reader = process.StandardOutput)
            {
                // Output is read to the end before WaitForExit. Waiting first could block if the
                // process fills the redirected output buffer while nothing reads it.
                string result = reader.ReadToEnd();
                process.WaitForExit();

                // TrimEnd drops trailing whitespace. The multiline pattern then deletes each line
                // holding only whitespace, together with the line break after it, so the lines a,
                // three spaces, b become the lines a, b, and indentation on kept lines is
                // untouched.
                return Regex.Replace(result.TrimEnd(), @"^\s+$[\r\n]*", "", RegexOptions.Multiline);
            }
        }

        #region Button Click handler

        /// <summary>
        /// Open command prompt window
        /// </summary>
        private void Button_start_cmd_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Shortcuts] Button Button_start_cmd clicked");
            try
            {
                // UseShellExecute = true lets the shell locate cmd.exe by name. The returned
                // Process object is neither stored nor awaited.
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = "cmd.exe",
                    UseShellExecute = true
                };
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                App.LogMessage($"[Shortcuts] ERROR while opening cmd: {ex}");
                // Resource strings hold line breaks as the two characters backslash and n, which
                // Replace turns into Environment.NewLine before string.Format inserts ex.Message.
                // The fallback literal already holds a real newline, so Replace leaves it
                // unchanged.
                App.MessageBoxHelper.Show(string.Format((System.Windows.Application.Current.TryFindResource("Error_Generic") as string ?? "An error occurred:\n{0}").Replace("\\n", Environment.NewLine), ex.Message), App.AppName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Open powershell
        /// </summary>
        private void Button_start_ps_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Shortcuts] Button Button_start_ps clicked");
            try
            {
                // Same launch-and-report pattern as Button_start_cmd_Click, but this opens an
                // interactive PowerShell window, unlike the hidden process in
                // RunPowerShellCommand.
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = "powershell.exe",
                    UseShellExecute = true
                };
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                App.LogMessage($"[Shortcuts] ERROR while opening powershell: {ex}");
                App.MessageBoxHelper.Show(string.Format((System.Windows.Application.Current.TryFindResource("Error_Generic") as string ?? "An error occurred:\n{0}").Replace("\\n", Environment.NewLine), ex.Message), App.AppName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Open task manager
        /// </summary>
        private void Button_start_taskmgr_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Shortcuts] Button Button_start_taskmgr clicked");
            try
            {
                // If the launch fails, Process.Start throws and the catch below logs the exception
                // and shows it.
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = "taskmgr.exe",
                    UseShellExecute = true
                };
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                App.LogMessage($"[Shortcuts] ERROR while opening taskmgr: {ex}");
                App.MessageBoxHelper.Show(string.Format((System.Windows.Application.Current.TryFindResource("Error_Generic") as string ?? "An error occurred:\n{0}").Replace("\\n", Environment.NewLine), ex.Message), App.AppName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Open registry editor
        /// </summary>
        private void Button_start_regedit_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Shortcuts] Button Button_start_regedit clicked");
            try
            {
                // Started the same way. A failed launch is reported through the shared
                // Error_Generic message.
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = "regedit.exe",
                    UseShellExecute = true
                };
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                App.LogMessage($"[Shortcuts] ERROR while opening regedit: {ex}");
                App.MessageBoxHelper.Show(string.Format((System.Windows.Application.Current.TryFindResource("Error_Generic") as string ?? "An error occurred:\n{0}").Replace("\\n", Environment.NewLine), ex.Message), App.AppName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Open DirectX diagnostic tool
        /// </summary>
        private void Button_start_dxdiag_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Shortcuts] Button Button_start_dxdiag clicked");
            try
            {
                // Same pattern again, with the tool name in the log entry as the only difference
                // in error handling.
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = "dxdiag.exe",
                    UseShellExecute = true
                };
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                App.LogMessage($"[Shortcuts] ERROR while opening dxdiag: {ex}");
                App.MessageBoxHelper.Show(string.Format((System.Windows.Application.Current.TryFindResource("Error_Generic") as string ?? "An error occurred:\n{0}").Replace("\\n", Environment.NewLine), ex.Message), App.AppName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        #endregion
        #endregion
    }
}
