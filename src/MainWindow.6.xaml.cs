/*
 * Gives the main window's tool buttons their click handlers: three open Windows admin consoles
 * through the shell, one starts a monitoring batch script through PowerShell, one shows PowerShell
 * execution policies in a result window, and a combo box picks a monitoring log to open. Each
 * console launcher logs the click, then starts the process inside a try block, turning failures
 * into a localized error box. The log picker maps the selected index to a relative path and passes
 * it to OpenServerMonitoringLogfile, which checks that the file exists before starting it.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.Generic;

namespace IxnoVio
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Supplies the accent color given to the ProgressDone window in
        /// Button_ShowExecutionPolicy_Click.
        /// </summary>
        public VisibleData _visibleData;

        // Start Shortcuts
        private void Button_start_msconfig_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Shortcuts] Button Button_start_msconfig clicked");
            try
            {
                // UseShellExecute lets the shell resolve the executable name through the system's
                // search rules.
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = "msconfig.exe",
                    UseShellExecute = true
                };

                Process.Start(psi);
            }
            catch (Exception ex)
            {
                App.LogMessage("[Shortcuts] ERROR while opening msconfig: " + ex);

                // TryFindResource returns object, so "as string" also falls back when the resource
                // is missing or not a string; Replace turns a literal backslash-n stored in the
                // resource text into a real line break, while the fallback already holds a real
                // newline.
                string errorMessage = (Application.Current.TryFindResource("Error_Generic") as string ?? "An error occurred:\n{0}").Replace("\\n", Environment.NewLine);
                App.MessageBoxHelper.Show(string.Format(errorMessage, ex.Message), App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void Button_start_services_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Shortcuts] Button Button_start_services clicked");
            try
            {
                // A .msc console is a document, not an executable, so UseShellExecute is needed to
                // open it with its associated host.
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = "services.msc",
                    UseShellExecute = true
                };

                Process.Start(psi);
            }
            catch (Exception ex)
            {
                App.LogMessage("[Shortcuts] ERROR while opening services: " + ex);

                string errorMessage = (Application.Current.TryFindResource("Error_Generic") as string ?? "An error occurred:\n{0}").Replace("\\n", Environment.NewLine);
                App.MessageBoxHelper.Show(string.Format(errorMessage, ex.Message), App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void Button_start_eventvwr_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Shortcuts] Button Button_start_eventvwr clicked");
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = "eventvwr.exe",
                    UseShellExecute = true
                };

                Process.Start(psi);
            }
            catch (Exception ex)
            {
                App.LogMessage("[Shortcuts] ERROR while opening eventvwr: " + ex);

                string errorMessage = (Application.Current.TryFindResource("Error_Generic") as string ?? "An error occurred:\n{0}").Replace("\\n", Environment.NewLine);

                App.MessageBoxHelper.Show(string.Format(errorMessage, ex.Message), App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Error);

            }
        }
        // End Shortcuts

        // Start Server Monitoring
        private void Button_start_monitoring_Click(object sender, RoutedEventArgs e)
        {
            // The batch path is relative, so it resolves against the process's current working
            // directory, not necessarily the executable's folder; no try block surrounds this
            // start, unlike the shortcut handlers.
            App.LogMessage("[PELBEDOR-ServerMonitoring] Start server monitoring");

            // Start Powershell env directly
            Process.Start("Powershell.exe", ".\\PELBEDOR-ServerMonitoring_Server\\Monitoring.bat");
        }

        private void Button_ShowExecutionPolicy_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[ShowExecutionPolicies] Show current execution policies");

            // Get current policies
            string results = RunPowerShellCommand("Get-ExecutionPolicy -List");

            // The leading newline puts the multi-line policy table on its own lines below the log
            // prefix.
            App.LogMessage("[ShowExecutionPolicies] " + "\n" + results);

            // Any exception while building or showing the window, including a null _visibleData,
            // drops to the catch, so the results are still shown in a plain message box.
            try
            {
                // Show results
                ProgressDone _progressDone_window = new ProgressDone(_visibleData.Var_app_accent_color)
                {
                    Owner = this
                };
                _progressDone_window.textblock_progressDone_text.Text = results;
                // Right alignment is applied after the text is set and before Show.
                _progressDone_window.textblock_progressDone_text.TextAlignment = TextAlignment.Right;
                _progressDone_window.Show();
            }
            catch
            {
                App.LogMessage("[ShowExecutionPolicies] ERROR: Couldn't open ProgressDone -> showing fallback Messagebox with the results");

                // Show error messagebox
                App.MessageBoxHelper.Show(results, App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Information);
            }

        }

        private void OpenServerMonitoringLogfile(string filePath)
        {
            // The existence check gives a missing file its own warning; a file that exists but
            // cannot be started still reaches the catch below.
            if (System.IO.File.Exists(filePath))
            {
                try
                {
                    App.LogMessage("[OpenServerMonitoringLogfile] Opening file " + filePath);

                    Process.Start(filePath);
                }
                catch (Exception ex)
                {
                    App.LogMessage("[OpenServerMonitoringLogfile] ERROR while opening file " + filePath + ": " + ex);

                    // Unlike the shortcut handlers, ToString is used here, so a non-string
                    // resource is converted instead of replaced by the fallback.
                    string errorMessage = (Application.Current.TryFindResource("Error_FileOpen") ?? "Error opening file:\n{0}").ToString().Replace("\\n", Environment.NewLine);

                    App.MessageBoxHelper.Show(string.Format(errorMessage, ex.Message), App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                App.LogMessage("[OpenServerMonitoringLogfile] ERROR: File " + filePath + " does not exist");

                App.MessageBoxHelper.Show((Application.Current.TryFindResource("Error_FileNotExist") ?? "The file does not exist!").ToString(), App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void ComboBox_logs_run_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[PELBEDOR-ServerMonitoring] Button ComboBox_logs_run clicked");

            // Index 0 only warns and leaves the path empty; index -1, meaning nothing selected,
            // matches no case and the method does nothing. For example, index 2 sets the WDS.txt
            // path, which is then passed to OpenServerMonitoringLogfile.
            int indexcomboBoxClick = ComboBox_logs.SelectedIndex;
            string filePathToComboBox = "";

            switch (indexcomboBoxClick)
            {
                case 0:
                    App.MessageBoxHelper.Show((Application.Current.TryFindResource("Msg_SelectLog") ?? "No selection made!").ToString(), App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Warning);
                    break;
                case 1:
                    filePathToComboBox = ".\\PELBEDOR-ServerMonitoring_Server\\logs\\monitoring\\usagelog.txt";
                    break;
                case 2:
                    filePathToComboBox = ".\\PELBEDOR-ServerMonitoring_Server\\logs\\monitoring\\WDS.txt";
                    break;
                case 3:
                    filePathToComboBox = ".\\PELBEDOR-ServerMonitoring_Server\\logs\\monitoring\\FTP.txt";
                    break;
            }

            // Opens the selected file in the default texteditor
            if (!string.IsNullOrEmpty(filePathToComboBox))
            {
                // Reached only for indexes 1 to 3, since only those cases assign a non-empty path.
                OpenServerMonitoringLogfile(filePathToComboBox);
            }
        }
        // End Server Monitoring


    }
}
