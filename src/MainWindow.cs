/*
 * Installs the program picked in the app-deploy combo box. The selected item's text chooses one
 * switch case. Most cases build parameter objects for a download and install and hand them to one
 * of two managers: one takes EXE settings with command-line switches, the other takes MSI
 * settings. Every case first stores the program name in the Var_apptoinstall field. Later logs and
 * dialogs read that field. ARM packages are checked against the detected CPU architecture, and the
 * user confirms unless expert mode is on. Installs are awaited inside try/catch/finally so the
 * spinner and button are always restored. The license case instead asks for a key file and copies
 * it with an elevated PowerShell process.
 */
using System;
using System.IO;
using System.Management;
using Microsoft.Win32;
using System.Diagnostics;

namespace IxnoVio
{
    public partial class MainWindow
    {
        /// <summary>
        /// This is an async void click handler. It runs on the UI thread up to its first await, and
        /// nothing awaits it. Each case looks up its texts with TryFindResource and keeps an
        /// English fallback, so a missing resource never leaves a message null. Every started run
        /// ends in a finally that sets IsEnabled on the button back to true. A failed download
        /// therefore still leaves the button usable for another try.
        /// </summary>
        private async void Button_ComboBox_installapps_run_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Every log line in this handler starts with the same bracketed tag, so all steps of
            // one click can be found together in the log.
            App.LogMessage("[PELBEDOR-AppDeploy] Button Button_ComboBox_installapps_run clicked");

            // The direct cast throws InvalidCastException if SelectedItem is anything other than a
            // ComboBoxItem, so the combo box must hold ComboBoxItem elements. With nothing
            // selected, SelectedItem is null, the if below is false, and the click ends with no
            // message at all.
            System.Windows.Controls.ComboBoxItem selectedItem = (System.Windows.Controls.ComboBoxItem)ComboBox_installapps.SelectedItem;
            if (selectedItem != null)
            {
                // The item's displayed text is the switch key. The ?? "" only applies when the
                // whole chain is null. An empty or unknown text matches no case label below, so
                // the click then ends silently.
                string programName = selectedItem?.Content.ToString() ?? "";

                // The placeholder entry is recognised by its text. The item text is compared with
                // the Text_SelectProgram resource, or with the English fallback if that resource
                // is absent. If the two ever differ, the placeholder reaches the switch, matches
                // no case, and nothing happens.
                string placeholderTextbox = (System.Windows.Application.Current.TryFindResource("Text_SelectProgram") as string) ?? "Select program";
                // String == compares ordinally and case-sensitively. A placeholder differing only
                // in letter case would not be caught here.
                if (programName == placeholderTextbox)
                {
                    App.LogMessage("[PELBEDOR-AppDeploy] No selection was made");
                    // This warning uses App.AppName as its caption. The per-case question and
                    // cancel boxes below use the fixed caption PELBEDOR-AppDeploy instead.
                    App.MessageBoxHelper.Show((System.Windows.Application.Current.TryFindResource("Text_NoSelection") as string) ?? "No selection made!", App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                }
                else switch (programName)
                {
                    // Case labels must equal the item text character for character. A new combo
                    // box entry needs a matching label here, or selecting it does nothing.
                    case "Mozilla Firefox (x64)":
                    // Var_apptoinstall is a window field, not a local. It is set first so the
                    // question, logs, success and error texts of this run all name the same
                    // program. It keeps this value after the handler returns, until the next case
                    // overwrites it.
                    Var_apptoinstall = "Mozilla Firefox (x64)";
                    App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");
                    // When the expert-mode flag is true, || short-circuits and the question box is
                    // never shown, so installation starts at once. Replace turns a stored
                    // backslash followed by n in the resource into Environment.NewLine before
                    // Format fills {0}. The English fallback already contains the name and a real
                    // newline, and Format ignores the argument it does not use.
                    if (IniFileHandler.var_expertMode_enabled || App.MessageBoxHelper.Show(
                            string.Format(((System.Windows.Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string) ?? "Do you want to install " + Var_apptoinstall + " now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!").Replace("\\n", Environment.NewLine), Var_apptoinstall),
                            "PELBEDOR-AppDeploy",
                            System.Windows.MessageBoxButton.YesNo,
                            System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                    {
                        // The animation starts before the try, and the matching finally stops it.
                        // Any path that gets this far, including a thrown exception, therefore
                        // ends with the spinner stopped and the button reset.
                        StartAppDeployWaitingAnimation(); //Start waiting animation
                        // This start entry is written only after confirmation (or in expert mode),
                        // so the log distinguishes a prepared run from a started one.
                        App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");

                        try
                        {
                            // Clearing logTextBox after confirmation means the box shows only this
                            // run's output. A declined question leaves the previous run's text
                            // visible.
                            logTextBox.Clear();
                            // The download target is built from BaseDirectory, not the working
                            // directory. With BaseDirectory C:\Tool\ the file lands at
                            // C:\Tool\PELBEDOR-AppDeploy\DLFiles\ plus the file name given here.
                            // InstallArguments holds the switches passed to the downloaded setup.
                            InstallationParametersEXE installationParams = new InstallationParametersEXE
                            {
                                DownloadUrl = "https://download.mozilla.org/?product=firefox-latest-ssl&os=win64",
                                ProductName = "Mozilla Firefox (x64)",
                                LocalExePath = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), "PELBEDOR-AppDeploy", "DLFiles", "Firefox_x64.exe"),
                                InstallArguments = "/S"
                            };
                            // While this await is pending, the UI thread is free, so the window
                            // stays responsive and the spinner keeps turning. If the manager
                            // throws, the success log and dialog below are skipped and control
                            // goes straight to the catch.
                            await _installationManagerexe.InstallProductAsync(installationParams);
                            App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                            // The finally block below runs only after this dialog call returns, so
                            // the spinner stays visible while the success box is open.
                            App.MessageBoxHelper.Show((System.Windows.Application.Current.TryFindResource("Text_InstallSuccess") as string) ?? "Installation completed successfully", App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        }
                        catch (Exception ex)
                        {
                            // The log gets the whole exception formatted into the text, with type,
                            // stack trace and inner exceptions. The dialog below shows only
                            // ex.Message.
                            App.LogMessage(string.Format("[PELBEDOR-AppDeploy] ERROR while installing {0}: {1}", Var_apptoinstall, ex));
                            // {0} is filled with the program name and {1} with ex.Message. As with
                            // the question text, a backslash-n stored in the resource is replaced
                            // by a real line break before formatting.
                            App.MessageBoxHelper.Show(string.Format(((System.Windows.Application.Current.TryFindResource("Text_AppInstallError") as string) ?? "Error installing {0}:\n{1}").Replace("\\n", Environment.NewLine), Var_apptoinstall, ex.Message), App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        }
                        finally
                        {
                            // Passing null to BeginAnimation removes the running animation from
                            // AngleProperty. The angle returns to its base value and the rotation
                            // stops.
                            RotateTransformLadeKreisAppDeploy.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, null);
                            // The icon and label go back to their idle values. The label is looked
                            // up through the same resource as elsewhere, so it matches the current
                            // language.
                            Button_ComboBox_installapps_run_icon.Text = "📥";
                            Button_ComboBox_installapps_run_text.Text = (System.Windows.Application.Current.TryFindResource("ComboBox_installapps_Text") as string) ?? "Start installation";
                            // Re-enabling here rather than after the success lines keeps the
                            // button usable after a failed download or installer error too.
                            Button_ComboBox_installapps_run.IsEnabled = true;
                            // Setting the bar to 0 lets the next run start from an empty bar, not
                            // from wherever this run stopped.
                            KRB_AppDeploy_downloadstatus_progressBar.Value = 0; //reset Progressbar value
                        }
                    }
                    else
                    {
// The decline path never started the animation, so there is nothing to reset. The text names the
// program through {0}, is logged, and is then shown with a warning icon.
string reason = string.Format((System.Windows.Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string) ?? "{0} was not installed. Reason: The operation was canceled by the user.", Var_apptoinstall);
                        App.LogMessage("[PELBEDOR-AppDeploy] " + reason);
                        App.MessageBoxHelper.Show(reason, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                    }
                    // Each case ends in break, so no case runs into the next one.
                    break;

                    // ARM packages are guarded by an architecture check before any question is
                    // asked. On a non-ARM machine nothing is downloaded.
                    case "Mozilla Firefox (ARM)":
                    Var_apptoinstall = "Mozilla Firefox (ARM)";
                    // The following check compares _visibleData.Var_cpu_arch_shown with "ARM64"
                    // exactly. Any other value, including null or lower-case "arm64", takes the
                    // else branch with the mismatch message.
                    App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");

                    // ARM-Kompatibilitätsprüfung hinzufügen
                    if (_visibleData.Var_cpu_arch_shown == "ARM64")
                    {
                        // This point is reached only on an ARM64 machine. From here on, the
                        // confirm, animate, install and reset steps mirror the x64 case above.
                        if (IniFileHandler.var_expertMode_enabled || App.MessageBoxHelper.Show(
                                string.Format(((System.Windows.Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string) ?? "Do you want to install " + Var_apptoinstall + " now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!").Replace("\\n", Environment.NewLine), Var_apptoinstall),
                                "PELBEDOR-AppDeploy",
                                System.Windows.MessageBoxButton.YesNo,
                                System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                        {
                            StartAppDeployWaitingAnimation(); //Start waiting animation
                            App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");

                            try
                            {
                                logTextBox.Clear();
                                // Same layout as the x64 parameters. Only the download address and
                                // local file name differ, so the x64 and ARM downloads never share
                                // a file in DLFiles.
                                InstallationParametersEXE installationParams = new InstallationParametersEXE
                                {
                                    DownloadUrl = "https://download.mozilla.org/?product=firefox-latest-ssl&os=win64-aarch64",
                                    ProductName = "Mozilla Firefox (ARM)",
                                    LocalExePath = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), "PELBEDOR-AppDeploy", "DLFiles", "Firefox_ARM.exe"),
                                    InstallArguments = "/S"
                                };
                                // The same EXE manager is used as for x64. The architecture
                                // decision was made earlier, and the manager only receives the ARM
                                // download address.
                                await _installationManagerexe.InstallProductAsync(installationParams);
                                App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                App.MessageBoxHelper.Show((System.Windows.Application.Current.TryFindResource("Text_InstallSuccess") as string) ?? "Installation completed successfully", App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                            catch (Exception ex)
                            {
                                App.LogMessage(string.Format("[PELBEDOR-AppDeploy] ERROR while installing {0}: {1}", Var_apptoinstall, ex));
                                App.MessageBoxHelper.Show(string.Format(((System.Windows.Application.Current.TryFindResource("Text_AppInstallError") as string) ?? "Error installing {0}:\n{1}").Replace("\\n", Environment.NewLine), Var_apptoinstall, ex.Message), App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                            finally
                            {
                                // This finally belongs to the inner try, so it runs only when an
                                // install was started. The decline and mismatch branches never
                                // changed the button and leave it alone.
                                RotateTransformLadeKreisAppDeploy.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, null);
                                Button_ComboBox_installapps_run_icon.Text = "📥";
                                Button_ComboBox_installapps_run_text.Text = (System.Windows.Application.Current.TryFindResource("ComboBox_installapps_Text") as string) ?? "Start installation";
                                Button_ComboBox_installapps_run.IsEnabled = true;
                                KRB_AppDeploy_downloadstatus_progressBar.Value = 0; //reset Progressbar value
                            }
                        }
                        else
                        {
// Declining here logs and shows the same cancel text as the x64 case, with this case's name filled
// into {0}.
string reason = string.Format((System.Windows.Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string) ?? "{0} was not installed. Reason: The operation was canceled by the user.", Var_apptoinstall);
                            App.LogMessage("[PELBEDOR-AppDeploy] " + reason);
                            App.MessageBoxHelper.Show(reason, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                    }
                    else
                    {
// {0} is the program name and {1} the detected architecture text. For example, if
// Var_cpu_arch_shown holds "AMD64", the second line asks for the package matching AMD64. The text
// is logged and shown, and the case ends without a download.
string message = string.Format(((System.Windows.Application.Current.TryFindResource("AppInstall_AbortMessage_ArchMismatch") as string) ?? "The installation of {0} is not possible on this computer.\nPlease select the appropriate package for the system architecture ({1})!").Replace("\\n", Environment.NewLine), Var_apptoinstall, _visibleData.Var_cpu_arch_shown);
                        App.LogMessage("[PELBEDOR-AppDeploy] " + message);
                        App.MessageBoxHelper.Show(message, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                    }
                    break;
                        
                //--- ESR     
case "Mozilla Firefox ESR (x64)":
                    Var_apptoinstall = "Mozilla Firefox ESR (x64)";
                    App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");
                    if (IniFileHandler.var_expertMode_enabled || App.MessageBoxHelper.Show(
                            string.Format(((System.Windows.Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string) ?? "Do you want to install " + Var_apptoinstall + " now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!").Replace("\\n", Environment.NewLine), Var_apptoinstall),
                            "PELBEDOR-AppDeploy",
                            System.Windows.MessageBoxButton.YesNo,
                            System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                    {
                        StartAppDeployWaitingAnimation(); //Start waiting animation
                        App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");

                        try
                        {
                            logTextBox.Clear();
                            // A separate file name in DLFiles keeps this download apart from the
                            // non-ESR file, so both can exist side by side.
                            InstallationParametersEXE installationParams = new InstallationParametersEXE
                            {
                                DownloadUrl = "https://download.mozilla.org/?product=firefox-esr-latest-ssl&os=win64",
                                ProductName = "Mozilla Firefox ESR (x64)",
                                LocalExePath = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), "PELBEDOR-AppDeploy", "DLFiles", "Firefox_ESR_x64.exe"),
                                InstallArguments = "/S"
                            };
                            // As in every EXE case, the manager gets one parameter object per
                            // install and is awaited before the success message.
                            await _installationManagerexe.InstallProductAsync(installationParams);
                            App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                            App.MessageBoxHelper.Show((System.Windows.Application.Current.TryFindResource("Text_InstallSuccess") as string) ?? "Installation completed successfully", App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        }
                        catch (Exception ex)
                        {
                            App.LogMessage(string.Format("[PELBEDOR-AppDeploy] ERROR while installing {0}: {1}", Var_apptoinstall, ex));
                            App.MessageBoxHelper.Show(string.Format(((System.Windows.Application.Current.TryFindResource("Text_AppInstallError") as string) ?? "Error installing {0}:\n{1}").Replace("\\n", Environment.NewLine), Var_apptoinstall, ex.Message), App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        }
                        finally
                        {
                            // The reset is identical to the other cases. Any change to the idle
                            // state of the button must be made in every finally block of this
                            // handler.
                            RotateTransformLadeKreisAppDeploy.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, null);
                            Button_ComboBox_installapps_run_icon.Text = "📥";
                            Button_ComboBox_installapps_run_text.Text = (System.Windows.Application.Current.TryFindResource("ComboBox_installapps_Text") as string) ?? "Start installation";
                            Button_ComboBox_installapps_run.IsEnabled = true;
                            KRB_AppDeploy_downloadstatus_progressBar.Value = 0; //reset Progressbar value
                        }
                    }
                    else
                    {
string reason = string.Format((System.Windows.Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string) ?? "{0} was not installed. Reason: The operation was canceled by the user.", Var_apptoinstall);
                        App.LogMessage("[PELBEDOR-AppDeploy] " + reason);
                        App.MessageBoxHelper.Show(reason, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                    }
                    break;

                    // The ESR ARM case combines the ARM64 check with the ESR download.
                    case "Mozilla Firefox ESR (ARM)":
                    Var_apptoinstall = "Mozilla Firefox ESR (ARM)";
                    App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");

                    // ARM-Kompatibilitätsprüfung hinzufügen
                    if (_visibleData.Var_cpu_arch_shown == "ARM64")
                    {
                        // Expert mode skips only the question. The architecture check above still
                        // applies, so an ARM package is never installed on another architecture.
                        if (IniFileHandler.var_expertMode_enabled || App.MessageBoxHelper.Show(
                                string.Format(((System.Windows.Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string) ?? "Do you want to install " + Var_apptoinstall + " now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!").Replace("\\n", Environment.NewLine), Var_apptoinstall),
                                "PELBEDOR-AppDeploy",
                                System.Windows.MessageBoxButton.YesNo,
                                System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                        {
                            StartAppDeployWaitingAnimation(); //Start waiting animation
                            App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");

                            try
                            {
                                logTextBox.Clear();
                                // This is the fourth distinct local file name in DLFiles for the
                                // same program family, one per edition and architecture.
                                InstallationParametersEXE installationParams = new InstallationParametersEXE
                                {
                                    DownloadUrl = "https://download.mozilla.org/?product=firefox-esr-latest-ssl&os=win64-aarch64",
                                    ProductName = "Mozilla Firefox ESR (ARM)",
                                    LocalExePath = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), "PELBEDOR-AppDeploy", "DLFiles", "Firefox_ESR_ARM.exe"),
                                    InstallArguments = "/S"
                                };
                                // Awaiting here keeps the handler on the UI context, so the code
                                // after it may touch controls directly.
                                await _installationManagerexe.InstallProductAsync(installationParams);
                                App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                App.MessageBoxHelper.Show((System.Windows.Application.Current.TryFindResource("Text_InstallSuccess") as string) ?? "Installation completed successfully", App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                            catch (Exception ex)
                            {
                                App.LogMessage(string.Format("[PELBEDOR-AppDeploy] ERROR while installing {0}: {1}", Var_apptoinstall, ex));
                                App.MessageBoxHelper.Show(string.Format(((System.Windows.Application.Current.TryFindResource("Text_AppInstallError") as string) ?? "Error installing {0}:\n{1}").Replace("\\n", Environment.NewLine), Var_apptoinstall, ex.Message), App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                            finally
                            {
                                RotateTransformLadeKreisAppDeploy.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, null);
                                Button_ComboBox_installapps_run_icon.Text = "📥";
                                Button_ComboBox_installapps_run_text.Text = (System.Windows.Application.Current.TryFindResource("ComboBox_installapps_Text") as string) ?? "Start installation";
                                Button_ComboBox_installapps_run.IsEnabled = true;
                                KRB_AppDeploy_downloadstatus_progressBar.Value = 0; //reset Progressbar value
                            }
                        }
                        else
                        {
string reason = string.Format((System.Windows.Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string) ?? "{0} was not installed. Reason: The operation was canceled by the user.", Var_apptoinstall);
                            App.LogMessage("[PELBEDOR-AppDeploy] " + reason);
                            App.MessageBoxHelper.Show(reason, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                    }
                    else
                    {
// This is the same mismatch message as the other ARM cases. The wording stays in one resource,
// AppInstall_AbortMessage_ArchMismatch, and {0}/{1} supply the specifics.
string message = string.Format(((System.Windows.Application.Current.TryFindResource("AppInstall_AbortMessage_ArchMismatch") as string) ?? "The installation of {0} is not possible on this computer.\nPlease select the appropriate package for the system architecture ({1})!").Replace("\\n", Environment.NewLine), Var_apptoinstall, _visibleData.Var_cpu_arch_shown);
                        App.LogMessage("[PELBEDOR-AppDeploy] " + message);
                        App.MessageBoxHelper.Show(message, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                    }
                    break;
     
              
                    // This is the first MSI case. It uses InstallationParameters and
                    // _installationManager instead of the EXE types, so no command-line switches
                    // are set.
                    case "Mozilla Thunderbird (x64)":
                        Var_apptoinstall = "Mozilla Thunderbird (x64)";
                        App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");
                        if (IniFileHandler.var_expertMode_enabled || App.MessageBoxHelper.Show(
                                string.Format(((System.Windows.Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string) ?? "Do you want to install " + Var_apptoinstall + " now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!").Replace("\\n", Environment.NewLine), Var_apptoinstall),
                                "PELBEDOR-AppDeploy",
                                System.Windows.MessageBoxButton.YesNo,
                                System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                        {
                            StartAppDeployWaitingAnimation(); //Start waiting animation
                            App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");

                            try
                            {
                                logTextBox.Clear();
                                // LocalMsiPath plays the role that LocalExePath has for EXE
                                // setups, in the same DLFiles folder under BaseDirectory.
                                InstallationParameters installationParams = new InstallationParameters
                                {
                                    DownloadUrl = "https://download.mozilla.org/?product=thunderbird-161.0-msi-SSL&os=win64",
                                    ProductCode = "",
                                    ProductName = "Mozilla Thunderbird (x64)",
                                    LocalMsiPath = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), "PELBEDOR-AppDeploy", "DLFiles", "thunderbirdx64.msi")
                                };
                                // This is awaited through the MSI manager. An exception from it
                                // takes the same catch and finally as in the EXE cases.
                                await _installationManager.InstallProductAsync(installationParams);
                                App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                App.MessageBoxHelper.Show((System.Windows.Application.Current.TryFindResource("Text_InstallSuccess") as string) ?? "Installation completed successfully", App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                            catch (Exception ex)
                            {
                                App.LogMessage(string.Format("[PELBEDOR-AppDeploy] ERROR while installing {0}: {1}", Var_apptoinstall, ex));
                                App.MessageBoxHelper.Show(string.Format(((System.Windows.Application.Current.TryFindResource("Text_AppInstallError") as string) ?? "Error installing {0}:\n{1}").Replace("\\n", Environment.NewLine), Var_apptoinstall, ex.Message), App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                            finally
                            {
                                RotateTransformLadeKreisAppDeploy.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, null);
                                Button_ComboBox_installapps_run_icon.Text = "📥";
                                Button_ComboBox_installapps_run_text.Text = (System.Windows.Application.Current.TryFindResource("ComboBox_installapps_Text") as string) ?? "Start installation";
                                Button_ComboBox_installapps_run.IsEnabled = true;
                                KRB_AppDeploy_downloadstatus_progressBar.Value = 0; //reset Progressbar value
                            }
                        }
                        else
                        {
string reason = string.Format((System.Windows.Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string) ?? "{0} was not installed. Reason: The operation was canceled by the user.", Var_apptoinstall);
                            App.LogMessage("[PELBEDOR-AppDeploy] " + reason);
                            App.MessageBoxHelper.Show(reason, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                        break;
                    //--- ESR     
                    case "Mozilla Thunderbird ESR (x64)":
                        // This case follows the MSI case just above; only the download address and
                        // local file name change.
                        Var_apptoinstall = "Mozilla Thunderbird ESR (x64)";
                        App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");
                        if (IniFileHandler.var_expertMode_enabled || App.MessageBoxHelper.Show(
                                string.Format(((System.Windows.Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string) ?? "Do you want to install " + Var_apptoinstall + " now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!").Replace("\\n", Environment.NewLine), Var_apptoinstall),
                                "PELBEDOR-AppDeploy",
                                System.Windows.MessageBoxButton.YesNo,
                                System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                        {
                            StartAppDeployWaitingAnimation(); //Start waiting animation
                            App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");

                            try
                            {
                                logTextBox.Clear();
                                // A different file name keeps this MSI from overwriting the one
                                // downloaded by the case above.
                                InstallationParameters installationParams = new InstallationParameters
                                {
                                    DownloadUrl = "https://download.mozilla.org/?product=thunderbird-153.8.0esr-msi-SSL&os=win64",
                                    ProductCode = "",
                                    ProductName = "Mozilla Thunderbird ESR (x64)",
                                    LocalMsiPath = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), "PELBEDOR-AppDeploy", "DLFiles", "thunderbirdESRx64.msi")
                                };
                                // When this await returns normally, the program is reported as
                                // installed. Nothing after it checks the installed state.
                                await _installationManager.InstallProductAsync(installationParams);
                                App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                App.MessageBoxHelper.Show((System.Windows.Application.Current.TryFindResource("Text_InstallSuccess") as string) ?? "Installation completed successfully", App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                            catch (Exception ex)
                            {
                                App.LogMessage(string.Format("[PELBEDOR-AppDeploy] ERROR while installing {0}: {1}", Var_apptoinstall, ex));
                                App.MessageBoxHelper.Show(string.Format(((System.Windows.Application.Current.TryFindResource("Text_AppInstallError") as string) ?? "Error installing {0}:\n{1}").Replace("\\n", Environment.NewLine), Var_apptoinstall, ex.Message), App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                            finally
                            {
                                // The reset sits in finally, so an error dialog from the catch is
                                // closed before the button becomes usable again.
                                RotateTransformLadeKreisAppDeploy.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, null);
                                Button_ComboBox_installapps_run_icon.Text = "📥";
                                Button_ComboBox_installapps_run_text.Text = (System.Windows.Application.Current.TryFindResource("ComboBox_installapps_Text") as string) ?? "Start installation";
                                Button_ComboBox_installapps_run.IsEnabled = true;
                                KRB_AppDeploy_downloadstatus_progressBar.Value = 0; //reset Progressbar value
                            }
                        }
                        else
                        {
string reason = string.Format((System.Windows.Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string) ?? "{0} was not installed. Reason: The operation was canceled by the user.", Var_apptoinstall);
                            App.LogMessage("[PELBEDOR-AppDeploy] " + reason);
                            App.MessageBoxHelper.Show(reason, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                        break;


                    // This case runs four installs in a fixed order inside one try. If any step
                    // throws, the remaining steps are skipped and the whole run is reported as one
                    // error naming this case.
                    case "LibreOffice (x64)":
                        Var_apptoinstall = "LibreOffice (x64)";
                        App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");
                        if (IniFileHandler.var_expertMode_enabled || App.MessageBoxHelper.Show(
                                string.Format(((System.Windows.Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string) ?? "Do you want to install " + Var_apptoinstall + " now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!").Replace("\\n", Environment.NewLine), Var_apptoinstall),
                                "PELBEDOR-AppDeploy",
                                System.Windows.MessageBoxButton.YesNo,
                                System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                        {
                            StartAppDeployWaitingAnimation(); //Start waiting animation
                            App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                            try
                            {
                                logTextBox.Clear();
                                // These are the MSI parameters for the main package. They are only
                                // built here; the awaits further down decide when they run.
                                InstallationParameters installationParams = new InstallationParameters
                                {
                                    DownloadUrl = "https://download.documentfoundation.org/libreoffice/stable/26.8.3/win/x86_64/LibreOffice_26.8.3_Win_x86-64.msi",
                                    ProductCode = "",
                                    ProductName = "LibreOffice (x64)",
                                    LocalMsiPath = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), "PELBEDOR-AppDeploy", "DLFiles", "LibreOfficex64.msi")
                                };
                                // The second MSI object is built the same way. It is awaited after
                                // installationParams, so it only runs once the main package has
                                // finished.
                                InstallationParameters installationParamsHelpPack = new InstallationParameters
                                {
                                    DownloadUrl = "https://download.documentfoundation.org/libreoffice/stable/26.8.3/win/x86_64/LibreOffice_26.8.3_Win_x86-64_helppack_de.msi",
                                    ProductCode = "",
                                    ProductName = "LibreOffice (x64)",
                                    LocalMsiPath = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), "PELBEDOR-AppDeploy", "DLFiles", "LibreOfficex64.msi")
                                };
                                // The runtime parameters use the EXE type. The string /quiet
                                // /norestart is handed to that setup unchanged.
                                InstallationParametersEXE installationParamsvc_redistx86 = new InstallationParametersEXE
                                {
                                    DownloadUrl = "https://aka.ms/vs/17/release/vc_redist.x86.exe",
                                    ProductName = "vc_redistx86",
                                    LocalExePath = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), "PELBEDOR-AppDeploy", "DLFiles", "vc_redistx86.exe"),
                                    InstallArguments = "/quiet /norestart"
                                }; 
                                // The second runtime object differs from the first only in
                                // download address, product name and local file.
                                InstallationParametersEXE installationParamsvc_redistx64 = new InstallationParametersEXE
                                {
                                    DownloadUrl = "https://aka.ms/vs/17/release/vc_redist.x64.exe",
                                    ProductName = "vc_redistx64",
                                    LocalExePath = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), "PELBEDOR-AppDeploy", "DLFiles", "vc_redistx64.exe"),
                                    InstallArguments = "/quiet /norestart"
                                };                        
                                // The runtime setups run before either MSI, the 32-bit one first.
                                // Each await finishes before the next call starts, so the installs
                                // never overlap.
                                await _installationManagerexe.InstallProductAsync(installationParamsvc_redistx86);
                                // This 64-bit runtime is installed second. A failure here leaves
                                // the 32-bit runtime installed and skips both MSIs.
                                await _installationManagerexe.InstallProductAsync(installationParamsvc_redistx64);
                                // The main MSI runs only after both runtime setups returned
                                // without an exception.
                                await _installationManager.InstallProductAsync(installationParams);
                                // This is the last step. Only when it returns does the handler log
                                // and show success for the whole case.
                                await _installationManager.InstallProductAsync(installationParamsHelpPack);
                                App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                App.MessageBoxHelper.Show((System.Windows.Application.Current.TryFindResource("Text_InstallSuccess") as string) ?? "Installation completed successfully", App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                            catch (Exception ex)
                            {
                                App.LogMessage(string.Format("[PELBEDOR-AppDeploy] ERROR while installing {0}: {1}", Var_apptoinstall, ex));
                                App.MessageBoxHelper.Show(string.Format(((System.Windows.Application.Current.TryFindResource("Text_AppInstallError") as string) ?? "Error installing {0}:\n{1}").Replace("\\n", Environment.NewLine), Var_apptoinstall, ex.Message), App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                            finally
                            {
                                RotateTransformLadeKreisAppDeploy.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, null);
                                Button_ComboBox_installapps_run_icon.Text = "📥";
                                Button_ComboBox_installapps_run_text.Text = (System.Windows.Application.Current.TryFindResource("ComboBox_installapps_Text") as string) ?? "Start installation";
                                Button_ComboBox_installapps_run.IsEnabled = true;
                                KRB_AppDeploy_downloadstatus_progressBar.Value = 0;
                            }
                        }
                        else
                        {
string reason = string.Format((System.Windows.Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string) ?? "{0} was not installed. Reason: The operation was canceled by the user.", Var_apptoinstall);
                            App.LogMessage("[PELBEDOR-AppDeploy] " + reason);
                            App.MessageBoxHelper.Show(reason, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                        break;

                    // This ARM variant is guarded by the same exact ARM64 check as the other ARM
                    // cases.
                    case "LibreOffice (ARM)":
                        Var_apptoinstall = "LibreOffice (ARM)";
                        App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");
                        // Any architecture text other than exactly "ARM64" jumps to the mismatch
                        // branch at the end of this case.
                        if (_visibleData.Var_cpu_arch_shown == "ARM64")
                        {
                            if (IniFileHandler.var_expertMode_enabled || App.MessageBoxHelper.Show(
                                    string.Format(((System.Windows.Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string) ?? "Do you want to install " + Var_apptoinstall + " now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!").Replace("\\n", Environment.NewLine), Var_apptoinstall),
                                    "PELBEDOR-AppDeploy",
                                    System.Windows.MessageBoxButton.YesNo,
                                    System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                            {
                                StartAppDeployWaitingAnimation(); //Start waiting animation
                                App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                                try
                                {
                                    logTextBox.Clear();
                                    // This object, installationParams, is awaited last in this
                                    // case, after the ARM runtime and the object below.
                                    InstallationParameters installationParams = new InstallationParameters
                                    {
                                        DownloadUrl = "https://download.documentfoundation.org/libreoffice/stable/26.8.3/win/aarch64/LibreOffice_26.8.3_Win_aarch64_helppack_de.msi",
                                        ProductCode = "",
                                        ProductName = "LibreOffice (x64)",
                                        LocalMsiPath = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), "PELBEDOR-AppDeploy", "DLFiles", "LibreOfficex64.msi")
                                    };
                                    // installationParamsHelpPack is awaited second here, right
                                    // after the runtime and before installationParams.
                                    InstallationParameters installationParamsHelpPack = new InstallationParameters
                                    {
                                        DownloadUrl = "https://download.documentfoundation.org/libreoffice/stable/26.8.3/win/aarch64/LibreOffice_26.8.3_Win_aarch64.msi",
                                        ProductCode = "",
                                        ProductName = "LibreOffice (ARM)",
                                        LocalMsiPath = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), "PELBEDOR-AppDeploy", "DLFiles", "LibreOfficeARM.msi")
                                    };
                                    // Only one runtime package is installed on ARM, with the same
                                    // quiet switches as the x64 runtimes.
                                    InstallationParametersEXE installationParamsvc_redistARM = new InstallationParametersEXE
                                    {
                                        DownloadUrl = "https://aka.ms/vs/17/release/vc_redist.arm64.exe",
                                        ProductName = "vc_redistARM",
                                        LocalExePath = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), "PELBEDOR-AppDeploy", "DLFiles", "vc_redistARM.exe"),
                                        InstallArguments = "/quiet /norestart"
                                    };


                                    // The runtime setup runs first. If it throws, neither MSI is
                                    // started.
                                    await _installationManagerexe.InstallProductAsync(installationParamsvc_redistARM);
                                    // installationParamsHelpPack goes through the MSI manager
                                    // second.
                                    await _installationManager.InstallProductAsync(installationParamsHelpPack);
                                    // installationParams runs last. Success is reported only after
                                    // all three awaits completed.
                                    await _installationManager.InstallProductAsync(installationParams);
                                    App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                    App.MessageBoxHelper.Show((System.Windows.Application.Current.TryFindResource("Text_InstallSuccess") as string) ?? "Installation completed successfully", App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                                }
                                catch (Exception ex)
                                {
                                    App.LogMessage(string.Format("[PELBEDOR-AppDeploy] ERROR while installing {0}: {1}", Var_apptoinstall, ex));
                                    App.MessageBoxHelper.Show(string.Format(((System.Windows.Application.Current.TryFindResource("Text_AppInstallError") as string) ?? "Error installing {0}:\n{1}").Replace("\\n", Environment.NewLine), Var_apptoinstall, ex.Message), App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                                }
                                finally
                                {
                                    RotateTransformLadeKreisAppDeploy.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, null);
                                    Button_ComboBox_installapps_run_icon.Text = "📥";
                                    Button_ComboBox_installapps_run_text.Text = (System.Windows.Application.Current.TryFindResource("ComboBox_installapps_Text") as string) ?? "Start installation";
                                    Button_ComboBox_installapps_run.IsEnabled = true;
                                    KRB_AppDeploy_downloadstatus_progressBar.Value = 0;
                                }
                            }
                            else
                            {
                                // The cancel text is built from the same resource as in every
                                // other case, with {0} set to this case's name.
                                string reason = string.Format((System.Windows.Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string) ?? "{0} was not installed. Reason: The operation was canceled by the user.", Var_apptoinstall);
                                App.LogMessage("[PELBEDOR-AppDeploy] " + reason);
                                App.MessageBoxHelper.Show(reason, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                            }
                        }
                        else
                        {
                            // The mismatch text is logged before it is shown, so the log records
                            // the detected architecture even if the dialog is dismissed.
                            string message = string.Format(((System.Windows.Application.Current.TryFindResource("AppInstall_AbortMessage_ArchMismatch") as string) ?? "The installation of {0} is not possible on this computer.\nPlease select the appropriate package for the system architecture ({1})!").Replace("\\n", Environment.NewLine), Var_apptoinstall, _visibleData.Var_cpu_arch_shown);
                            App.LogMessage("[PELBEDOR-AppDeploy] " + message);
                            App.MessageBoxHelper.Show(message, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                        break;


                    // After the setup finishes, this case runs two synchronous copy helpers inside
                    // the same try before reporting success.
                    case "Notepad++ (x64)":
                        Var_apptoinstall = "Notepad++ (x64)";
                        App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");
                        if (IniFileHandler.var_expertMode_enabled || App.MessageBoxHelper.Show(
                                string.Format(((System.Windows.Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string) ?? "Do you want to install " + Var_apptoinstall + " now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!").Replace("\\n", Environment.NewLine), Var_apptoinstall),
                                "PELBEDOR-AppDeploy",
                                System.Windows.MessageBoxButton.YesNo,
                                System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                        {
                            StartAppDeployWaitingAnimation(); //Start waiting animation
                            App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                            try
                            {
                                logTextBox.Clear();
                                // These are EXE parameters. /S is handed to the downloaded setup
                                // as given.
                                InstallationParametersEXE installationParamsEXE = new InstallationParametersEXE
                                {
                                    DownloadUrl = "https://github.com/notepad-plus-plus/notepad-plus-plus/releases/download/v8.9.9.1/npp.8.9.9.1.Installer.x64.exe",
                                    ProductName = "Notepad++ (x64)",
                                    LocalExePath = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), "PELBEDOR-AppDeploy", "DLFiles", "NPP_x64.exe"),
                                    InstallArguments = "/S"
                                };
                                // The setup must have returned before the copies below start,
                                // because they run only after this await completes.
                                await _installationManagerexe.InstallProductAsync(installationParamsEXE);
                                // CopyDirectoryWithPowerShell gets a source folder relative to the
                                // tool, a subfolder name and a target path. An exception from it
                                // is caught below, and the run is then shown as an install error
                                // even though the setup itself has already run.
                                CopyDirectoryWithPowerShell("PELBEDOR-AppDeploy/NotepadPlusPlusX64_Files", "Plugins", @"Notepad++\plugins");
                                // CopyDirectoryToUserProfile gets the same source folder with
                                // another subfolder and a target name. It runs only after the
                                // plugin copy returned.
                                CopyDirectoryToUserProfile("PELBEDOR-AppDeploy/NotepadPlusPlusX64_Files", "Settings", "Notepad++");
                                App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                App.MessageBoxHelper.Show((System.Windows.Application.Current.TryFindResource("Text_InstallSuccess") as string) ?? "Installation completed successfully", App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                            catch (Exception ex)
                            {
                                App.LogMessage(string.Format("[PELBEDOR-AppDeploy] ERROR while installing {0}: {1}", Var_apptoinstall, ex));
                                App.MessageBoxHelper.Show(string.Format(((System.Windows.Application.Current.TryFindResource("Text_AppInstallError") as string) ?? "Error installing {0}:\n{1}").Replace("\\n", Environment.NewLine), Var_apptoinstall, ex.Message), App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                            finally
                            {
                                RotateTransformLadeKreisAppDeploy.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, null);
                                Button_ComboBox_installapps_run_icon.Text = "📥";
                                Button_ComboBox_installapps_run_text.Text = (System.Windows.Application.Current.TryFindResource("ComboBox_installapps_Text") as string) ?? "Start installation";
                                Button_ComboBox_installapps_run.IsEnabled = true;
                                KRB_AppDeploy_downloadstatus_progressBar.Value = 0;
                            }
                        }
                        else
                        {
string reason = string.Format((System.Windows.Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string) ?? "{0} was not installed. Reason: The operation was canceled by the user.", Var_apptoinstall);
                            App.LogMessage("[PELBEDOR-AppDeploy] " + reason);
                            App.MessageBoxHelper.Show(reason, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                        break;

                    // The ARM case repeats the x64 one behind the ARM64 check. It copies from its
                    // own ARM source folder.
                    case "Notepad++ (ARM)":
                        Var_apptoinstall = "Notepad++ (ARM)";
                        App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");
                        // This is the same exact "ARM64" comparison as in the other ARM cases. Any
                        // other value ends in the mismatch message without a download.
                        if (_visibleData.Var_cpu_arch_shown == "ARM64")
                        {
                            if (IniFileHandler.var_expertMode_enabled || App.MessageBoxHelper.Show(
                                    string.Format(((System.Windows.Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string) ?? "Do you want to install " + Var_apptoinstall + " now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!").Replace("\\n", Environment.NewLine), Var_apptoinstall),
                                    "PELBEDOR-AppDeploy",
                                    System.Windows.MessageBoxButton.YesNo,
                                    System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                            {
                                StartAppDeployWaitingAnimation(); //Start waiting animation
                                App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                                try
                                {
                                    logTextBox.Clear();
                                    // The ARM setup is stored under its own file name in DLFiles,
                                    // next to the x64 one.
                                    InstallationParametersEXE installationParams = new InstallationParametersEXE
                                    {
                                        DownloadUrl = "https://github.com/notepad-plus-plus/notepad-plus-plus/releases/download/v8.9.9.1/npp.8.9.9.1.Installer.arm64.exe",
                                        ProductName = "Notepad++ (ARM)",
                                        LocalExePath = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), "PELBEDOR-AppDeploy", "DLFiles", "NPP_ARM.exe"),
                                        InstallArguments = "/S"
                                    };
                                    // The copies below depend on this await returning normally. A
                                    // failed setup skips them.
                                    await _installationManagerexe.InstallProductAsync(installationParams);
                                    // The source folder differs from the x64 case, so each
                                    // architecture keeps its own plugin files. The target path is
                                    // the same.
                                    CopyDirectoryWithPowerShell("PELBEDOR-AppDeploy/NotepadPlusPlusARM_Files", "Plugins", @"Notepad++\plugins");
                                    // The settings copy uses the ARM source folder with the same
                                    // subfolder and target name as x64.
                                    CopyDirectoryToUserProfile("PELBEDOR-AppDeploy/NotepadPlusPlusARM_Files", "Settings", "Notepad++");
                                    App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                    App.MessageBoxHelper.Show((System.Windows.Application.Current.TryFindResource("Text_InstallSuccess") as string) ?? "Installation completed successfully", App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                                }
                                catch (Exception ex)
                                {
                                    App.LogMessage(string.Format("[PELBEDOR-AppDeploy] ERROR while installing {0}: {1}", Var_apptoinstall, ex));
                                    App.MessageBoxHelper.Show(string.Format(((System.Windows.Application.Current.TryFindResource("Text_AppInstallError") as string) ?? "Error installing {0}:\n{1}").Replace("\\n", Environment.NewLine), Var_apptoinstall, ex.Message), App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                                }
                                finally
                                {
                                    RotateTransformLadeKreisAppDeploy.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, null);
                                    Button_ComboBox_installapps_run_icon.Text = "📥";
                                    Button_ComboBox_installapps_run_text.Text = (System.Windows.Application.Current.TryFindResource("ComboBox_installapps_Text") as string) ?? "Start installation";
                                    Button_ComboBox_installapps_run.IsEnabled = true;
                                    KRB_AppDeploy_downloadstatus_progressBar.Value = 0;
                                }
                            }
                            else
                            {
                                string reason = string.Format((System.Windows.Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string) ?? "{0} was not installed. Reason: The operation was canceled by the user.", Var_apptoinstall);
                                App.LogMessage("[PELBEDOR-AppDeploy] " + reason);
                                App.MessageBoxHelper.Show(reason, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                            }
                        }
                        else
                        {
                            string message = string.Format(((System.Windows.Application.Current.TryFindResource("AppInstall_AbortMessage_ArchMismatch") as string) ?? "The installation of {0} is not possible on this computer.\nPlease select the appropriate package for the system architecture ({1})!").Replace("\\n", Environment.NewLine), Var_apptoinstall, _visibleData.Var_cpu_arch_shown);
                            App.LogMessage("[PELBEDOR-AppDeploy] " + message);
                            App.MessageBoxHelper.Show(message, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                        break;
                    // This EXE install has a longer switch string than the other EXE cases.
                    case "Visual Studio Code (x64)":
                        Var_apptoinstall = "Visual Studio Code (x64)";
                        App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");
                        if (IniFileHandler.var_expertMode_enabled || App.MessageBoxHelper.Show(
                                string.Format(((System.Windows.Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string) ?? "Do you want to install " + Var_apptoinstall + " now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!").Replace("\\n", Environment.NewLine), Var_apptoinstall),
                                "PELBEDOR-AppDeploy",
                                System.Windows.MessageBoxButton.YesNo,
                                System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                        {
                            StartAppDeployWaitingAnimation(); //Start waiting animation
                            App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                            try
                            {
                                logTextBox.Clear();
                                // The switch string is handed over whole and unchanged, so its
                                // spacing and characters must stay exactly as the setup accepts
                                // them.
                                InstallationParametersEXE installationParamsEXE = new InstallationParametersEXE
                                {
                                    DownloadUrl = "https://code.visualstudio.com/sha/download?build=stable&os=win32-x64-user",
                                    ProductName = "Visual Studio Code (x64)",
                                    LocalExePath = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), "PELBEDOR-AppDeploy", "DLFiles", "VSCodex64Setup.exe"),
                                    InstallArguments = "/VERYSILENT /NORESTART /MERGETASKS=!runcode"
                                };
                                // As in the other single-package cases, one await and then
                                // success. Nothing extra runs after the setup.
                                await _installationManagerexe.InstallProductAsync(installationParamsEXE);
                                App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                App.MessageBoxHelper.Show((System.Windows.Application.Current.TryFindResource("Text_InstallSuccess") as string) ?? "Installation completed successfully", App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                            catch (Exception ex)
                            {
                                App.LogMessage(string.Format("[PELBEDOR-AppDeploy] ERROR while installing {0}: {1}", Var_apptoinstall, ex));
                                App.MessageBoxHelper.Show(string.Format(((System.Windows.Application.Current.TryFindResource("Text_AppInstallError") as string) ?? "Error installing {0}:\n{1}").Replace("\\n", Environment.NewLine), Var_apptoinstall, ex.Message), App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                            finally
                            {
                                RotateTransformLadeKreisAppDeploy.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, null);
                                Button_ComboBox_installapps_run_icon.Text = "📥";
                                Button_ComboBox_installapps_run_text.Text = (System.Windows.Application.Current.TryFindResource("ComboBox_installapps_Text") as string) ?? "Start installation";
                                Button_ComboBox_installapps_run.IsEnabled = true;
                                KRB_AppDeploy_downloadstatus_progressBar.Value = 0;
                            }
                        }
                        else
                        {
string reason = string.Format((System.Windows.Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string) ?? "{0} was not installed. Reason: The operation was canceled by the user.", Var_apptoinstall);
                            App.LogMessage("[PELBEDOR-AppDeploy] " + reason);
                            App.MessageBoxHelper.Show(reason, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                        break;

                    // The ARM variant uses the same switches, behind the usual ARM64 check.
                    case "Visual Studio Code (ARM)":
                        Var_apptoinstall = "Visual Studio Code (ARM)";
                        App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");
                        // A mismatch here ends in the shared architecture message. The question is
                        // never asked.
                        if (_visibleData.Var_cpu_arch_shown == "ARM64")
                        {
                            if (IniFileHandler.var_expertMode_enabled || App.MessageBoxHelper.Show(
                                    string.Format(((System.Windows.Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string) ?? "Do you want to install " + Var_apptoinstall + " now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!").Replace("\\n", Environment.NewLine), Var_apptoinstall),
                                    "PELBEDOR-AppDeploy",
                                    System.Windows.MessageBoxButton.YesNo,
                                    System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                            {
                                StartAppDeployWaitingAnimation(); //Start waiting animation
                                App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                                try
                                {
                                    logTextBox.Clear();
                                    // Only the download address and the local file name differ
                                    // from the x64 parameters.
                                    InstallationParametersEXE installationParamsEXE = new InstallationParametersEXE
                                    {
                                        DownloadUrl = "https://code.visualstudio.com/sha/download?build=stable&os=win32-arm64-user",
                                        ProductName = "Visual Studio Code (x64)",
                                        LocalExePath = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), "PELBEDOR-AppDeploy", "DLFiles", "VSCodeARMSetup.exe"),
                                        InstallArguments = "/VERYSILENT /NORESTART /MERGETASKS=!runcode"
                                    };
                                    // The awaited call is the same EXE manager as for x64, and it
                                    // fails into the same catch.
                                    await _installationManagerexe.InstallProductAsync(installationParamsEXE);
                                    App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                    App.MessageBoxHelper.Show((System.Windows.Application.Current.TryFindResource("Text_InstallSuccess") as string) ?? "Installation completed successfully", App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                                }
                                catch (Exception ex)
                                {
                                    App.LogMessage(string.Format("[PELBEDOR-AppDeploy] ERROR while installing {0}: {1}", Var_apptoinstall, ex));
                                    App.MessageBoxHelper.Show(string.Format(((System.Windows.Application.Current.TryFindResource("Text_AppInstallError") as string) ?? "Error installing {0}:\n{1}").Replace("\\n", Environment.NewLine), Var_apptoinstall, ex.Message), App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                                }
                                finally
                                {
                                    RotateTransformLadeKreisAppDeploy.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, null);
                                    Button_ComboBox_installapps_run_icon.Text = "📥";
                                    Button_ComboBox_installapps_run_text.Text = (System.Windows.Application.Current.TryFindResource("ComboBox_installapps_Text") as string) ?? "Start installation";
                                    Button_ComboBox_installapps_run.IsEnabled = true;
                                    KRB_AppDeploy_downloadstatus_progressBar.Value = 0;
                                }
                            }
                            else
                            {
                                string reason = string.Format((System.Windows.Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string) ?? "{0} was not installed. Reason: The operation was canceled by the user.", Var_apptoinstall);
                                App.LogMessage("[PELBEDOR-AppDeploy] " + reason);
                                App.MessageBoxHelper.Show(reason, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                            }
                        }
                        else
                        {
                            string message = string.Format(((System.Windows.Application.Current.TryFindResource("AppInstall_AbortMessage_ArchMismatch") as string) ?? "The installation of {0} is not possible on this computer.\nPlease select the appropriate package for the system architecture ({1})!").Replace("\\n", Environment.NewLine), Var_apptoinstall, _visibleData.Var_cpu_arch_shown);
                            App.LogMessage("[PELBEDOR-AppDeploy] " + message);
                            App.MessageBoxHelper.Show(message, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                        break;
 
                    // After the setup, this case copies a config file into every user profile.
                    case "Total Commander (x64)":
                        Var_apptoinstall = "Total Commander (x64)";
                        App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");
                        if (IniFileHandler.var_expertMode_enabled || App.MessageBoxHelper.Show(
                                string.Format(((System.Windows.Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string) ?? "Do you want to install " + Var_apptoinstall + " now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!").Replace("\\n", Environment.NewLine), Var_apptoinstall),
                                "PELBEDOR-AppDeploy",
                                System.Windows.MessageBoxButton.YesNo,
                                System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                        {
                            StartAppDeployWaitingAnimation(); //Start waiting animation
                            App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                            try
                            {
                                logTextBox.Clear();
                                // The switch string /AHMGU is handed to the setup unchanged.
                                InstallationParametersEXE installationParamsEXE = new InstallationParametersEXE
                                {
                                    DownloadUrl = "https://totalcommander.ch/115801/tcmd115801x64.exe",
                                    ProductName = "Total Commander (x64)",
                                    LocalExePath = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), "PELBEDOR-AppDeploy", "DLFiles", "TotalCommanderx64.exe"),
                                    InstallArguments = "/AHMGU"
                                };
                                // The config copy below is reached only after this await completes
                                // normally. A failed setup skips it.
                                await _installationManagerexe.InstallProductAsync(installationParamsEXE);

                                // Im Total Commander TotalCommander_Files Ordner eine Datei WINCMD.INI hinterlegen
                                string sourceFilePathwincmd = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), "PELBEDOR-AppDeploy", "TotalCommander_Files", "wincmd.ini");

                                // The source path is built from BaseDirectory, so it does not
                                // depend on the current working directory. If the file is missing,
                                // this is only logged, and the install is still reported as
                                // successful.
                                if (File.Exists(sourceFilePathwincmd))
                                {
                                    // The file exists, so it is copied to every profile that
                                    // GetUserProfiles returns and IsValidUserProfile accepts.
                                    App.LogMessage("Found " + sourceFilePathwincmd + ", now attempting to copy Total Commander config file.");
                                    // Optional: Unter Berücksichtigung von mehreren Benutzerkonten in .\Benutzer\XXX\AppData\Roaming erstellen
                                    foreach (var userProfile in GetUserProfiles())
                                    {
                                        // Profiles rejected here are skipped without a log entry.
                                        if (IsValidUserProfile(userProfile))
                                        {
                                            // The config folder is built under each profile's
                                            // AppData\Roaming. For a profile C:\Users\A, the file
                                            // ends up below C:\Users\A\AppData\Roaming.
                                            var totalCommanderConfigx64Folder = Path.Combine(userProfile, "AppData", "Roaming", "GHISLER");
                                            // CreateDirectory does nothing if the folder exists
                                            // and creates any missing parents. It is outside the
                                            // inner try, so an exception here leaves the loop and
                                            // goes to the outer catch, which reports the whole
                                            // install as failed.
                                            Directory.CreateDirectory(totalCommanderConfigx64Folder);
                                            // The destination file name matches the source name,
                                            // so each profile gets its own copy of the same ini.
                                            var destinationFilePathc = Path.Combine(totalCommanderConfigx64Folder, "wincmd.ini");
                                            try
                                            {
                                                // The third argument, true, overwrites an existing
                                                // wincmd.ini in that profile.
                                                File.Copy(sourceFilePathwincmd, destinationFilePathc, true);
                                                App.LogMessage("Copied to " + destinationFilePathc);
                                            }
                                            catch (Exception ex)
                                            {
                                                // A copy error in one profile is only logged. The
                                                // loop continues with the next profile, and the run
                                                // is still reported as successful.
                                                App.LogMessage("Error copying file to " + destinationFilePathc + ": " + ex.Message);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    App.LogMessage("Source file not found.");
                                }

                                // Success is reported here whether or not the config file was
                                // found or copied to every profile.
                                App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                App.MessageBoxHelper.Show((System.Windows.Application.Current.TryFindResource("Text_InstallSuccess") as string) ?? "Installation completed successfully", App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                            catch (Exception ex)
                            {
                                App.LogMessage(string.Format("[PELBEDOR-AppDeploy] ERROR while installing {0}: {1}", Var_apptoinstall, ex));
                                App.MessageBoxHelper.Show(string.Format(((System.Windows.Application.Current.TryFindResource("Text_AppInstallError") as string) ?? "Error installing {0}:\n{1}").Replace("\\n", Environment.NewLine), Var_apptoinstall, ex.Message), App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                            finally
                            {
                                RotateTransformLadeKreisAppDeploy.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, null);
                                Button_ComboBox_installapps_run_icon.Text = "📥";
                                Button_ComboBox_installapps_run_text.Text = (System.Windows.Application.Current.TryFindResource("ComboBox_installapps_Text") as string) ?? "Start installation";
                                Button_ComboBox_installapps_run.IsEnabled = true;
                                KRB_AppDeploy_downloadstatus_progressBar.Value = 0;
                            }
                        }
                        else
                        {
string reason = string.Format((System.Windows.Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string) ?? "{0} was not installed. Reason: The operation was canceled by the user.", Var_apptoinstall);
                            App.LogMessage("[PELBEDOR-AppDeploy] " + reason);
                            App.MessageBoxHelper.Show(reason, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                        break;
                    // This case downloads nothing. It asks for a key file, copies it with an
                    // elevated PowerShell command, and has no expert-mode check or question.
                    case "Total Commander License":
                        Var_apptoinstall = "Total Commander License";
                        App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");

                        // The animation starts before the file dialog opens, so the spinner runs
                        // behind the dialog. The finally at the end of this case stops it on every
                        // path, including cancel.
                        StartAppDeployWaitingAnimation(); //Start waiting animation
                        try
                        {
                            // RestoreDirectory puts the process working directory back after the
                            // dialog closes. Relative paths resolved later depend on that
                            // directory. The filter only offers *.key files, and the dialog opens
                            // on the desktop.
                            App.LogMessage("[PELBEDOR-AppDeploy] " + Var_apptoinstall + ": open file dialog");
                            // OpenFileDialog erstellen
                            var openFileDialog = new Microsoft.Win32.OpenFileDialog
                            {
                                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                                Filter = ".key-Files (*.key)|*.key",
                                FilterIndex = 1,
                                RestoreDirectory = true
                            };

                            // Dateiauswahl
                            if (openFileDialog.ShowDialog() == true)
                            {
                                // FileName holds the full path of the chosen file, which is used
                                // as the copy source.
                                string selectedFilePath = openFileDialog.FileName;

                                // The chosen path is logged before any copy is tried, so a failed
                                // copy can be traced to the file that was picked.
                                App.LogMessage("[PELBEDOR-AppDeploy] " + Var_apptoinstall + ": selected file: " + selectedFilePath);
                                try
                                {
                                    App.LogMessage("[PELBEDOR-AppDeploy] " + Var_apptoinstall + ": try copying the key file");
                                    // PowerShell escapes a single quote inside a single-quoted
                                    // string by doubling it. A path C:\a'b.key becomes
                                    // 'C:\a''b.key', so a quote in the name cannot end the literal
                                    // early.
                                    string escapedFilePath = selectedFilePath.Replace("'", "''");
                                    // UseShellExecute with Verb runas asks Windows to start
                                    // PowerShell elevated, which brings up the UAC prompt. The
                                    // arguments are command text for PowerShell. The copy goes to
                                    // a fixed path under Program Files, and -Force overwrites an
                                    // existing key file.
                                    var Tc_Lic = new System.Diagnostics.Process
                                    {
                                        StartInfo = new System.Diagnostics.ProcessStartInfo
                                        {
                                            FileName = "Powershell.exe",
                                            Arguments = $"Copy-Item -Path '{escapedFilePath}' -Destination 'C:\\Program Files\\totalcmd\\WINCMD.KEY' -Force",
                                            Verb = "runas",
                                            UseShellExecute = true,
                                            CreateNoWindow = true,
                                            WindowStyle = ProcessWindowStyle.Hidden
                                        }
                                    };
                                    // If the user declines the UAC prompt, Start throws a
                                    // Win32Exception, which the catch just below reports.
                                    Tc_Lic.Start();
                                    // WaitForExit blocks, and this case has no await, so the UI
                                    // thread is held until PowerShell exits and the window cannot
                                    // redraw meanwhile.
                                    Tc_Lic.WaitForExit();
                                    // Only exit code 0 counts as success. Any other code is turned
                                    // into an exception so it reaches the same catch as a start
                                    // failure.
                                    if (Tc_Lic.ExitCode != 0)
                                    {
                                        // The exit code is part of the message, so it appears in
                                        // the log and in the error dialog.
                                        throw new InvalidOperationException("PowerShell exited with code " + Tc_Lic.ExitCode);
                                    }

                                    //Meldungs-Fenster IF-Else "Lizenz wurde erfolgreich installiert" anzeigen
                                    string message = System.Windows.Application.Current.TryFindResource("TC_LicenseInstall_Success") as string ?? "License file installed successfully!";
                                    // The success text comes from TC_LicenseInstall_Success or its
                                    // English fallback. It is logged before it is shown.
                                    App.LogMessage("[PELBEDOR-AppDeploy] " + message);
                                    App.MessageBoxHelper.Show(message, App.AppName ?? "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                                }
                                catch (Exception ex)
                                {
                                    // This error text is a fixed literal, not a resource lookup,
                                    // with ex.Message appended. The full exception goes to the
                                    // log.
                                    string meldungsfenster = "Ein Fehler ist aufgetreten: " + ex.Message;
                                    App.LogMessage("[PELBEDOR-AppDeploy] " + ex?.ToString());
                                    App.MessageBoxHelper.Show(meldungsfenster, App.AppName ?? "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                }
                            }
                            else
                            {
// Closing the file dialog without a choice counts as a user cancel and shows the common cancel
// text for this case's name.
string reason = string.Format((System.Windows.Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string) ?? "{0} was not installed. Reason: The operation was canceled by the user.", Var_apptoinstall);
                                App.LogMessage("[PELBEDOR-AppDeploy] " + reason);
                                App.MessageBoxHelper.Show(reason, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The outer catch covers errors that happen while creating or showing
                            // the file dialog. It uses the same fixed error text as the inner
                            // catch.
                            string meldungsfenster = "Ein Fehler ist aufgetreten: " + ex.Message;
                            App.LogMessage("[PELBEDOR-AppDeploy] " + ex?.ToString());
                            App.MessageBoxHelper.Show(meldungsfenster, App.AppName ?? "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        }
                        finally
                        {
                            // This finally covers the whole license case, so the spinner started
                            // before the dialog is stopped after a copy, a cancel or an error.
                            RotateTransformLadeKreisAppDeploy.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, null);
                            Button_ComboBox_installapps_run_icon.Text = "📥";
                            Button_ComboBox_installapps_run_text.Text = (System.Windows.Application.Current.TryFindResource("ComboBox_installapps_Text") as string) ?? "Start installation";
                            Button_ComboBox_installapps_run.IsEnabled = true;
                            KRB_AppDeploy_downloadstatus_progressBar.Value = 0;
                        }
                        // The license case ends here. Var_apptoinstall still holds its name until
                        // another case runs.
                        break;

                    // --- BEGIN: Steam
                    case "Steam (x64)":
                        // Var_apptoinstall gets a shorter name than the case label, so every
                        // message in this case shows that shorter name.
                        Var_apptoinstall = "Steam";
                        App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");
                        if (IniFileHandler.var_expertMode_enabled || App.MessageBoxHelper.Show(
                                string.Format(((System.Windows.Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string) ?? "Do you want to install " + Var_apptoinstall + " now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!").Replace("\\n", Environment.NewLine), Var_apptoinstall),
                                "PELBEDOR-AppDeploy",
                                System.Windows.MessageBoxButton.YesNo,
                                System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                        {
                            StartAppDeployWaitingAnimation(); //Start waiting animation
                            App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                            try
                            {
                                logTextBox.Clear();
                                // This is a single EXE setup with /S, stored in DLFiles under the
                                // local name given here.
                                InstallationParametersEXE installationParamsEXE = new InstallationParametersEXE
                                {
                                    DownloadUrl = "https://cdn.fastly.steamstatic.com/client/installer/SteamSetup.exe",
                                    ProductName = "Steam Installer",
                                    LocalExePath = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), "PELBEDOR-AppDeploy", "DLFiles", "SteamSetup.exe"),
                                    InstallArguments = "/S"
                                };
                                // One await and then success. No files are copied after this
                                // setup.
                                await _installationManagerexe.InstallProductAsync(installationParamsEXE);
                                App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                App.MessageBoxHelper.Show((System.Windows.Application.Current.TryFindResource("Text_InstallSuccess") as string) ?? "Installation completed successfully", App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                            catch (Exception ex)
                            {
                                App.LogMessage(string.Format("[PELBEDOR-AppDeploy] ERROR while installing {0}: {1}", Var_apptoinstall, ex));
                                App.MessageBoxHelper.Show(string.Format(((System.Windows.Application.Current.TryFindResource("Text_AppInstallError") as string) ?? "Error installing {0}:\n{1}").Replace("\\n", Environment.NewLine), Var_apptoinstall, ex.Message), App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                            finally
                            {
                                RotateTransformLadeKreisAppDeploy.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, null);
                                Button_ComboBox_installapps_run_icon.Text = "📥";
                                Button_ComboBox_installapps_run_text.Text = (System.Windows.Application.Current.TryFindResource("ComboBox_installapps_Text") as string) ?? "Start installation";
                                Button_ComboBox_installapps_run.IsEnabled = true;
                                KRB_AppDeploy_downloadstatus_progressBar.Value = 0;
                            }
                        }
                        else
                        {
                            string reason = string.Format((System.Windows.Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string) ?? "{0} was not installed. Reason: The operation was canceled by the user.", Var_apptoinstall);
                            App.LogMessage("[PELBEDOR-AppDeploy] " + reason);
                            App.MessageBoxHelper.Show(reason, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }                        
                        break;
                    // --- END: Steam

                    // --- BEGIN: Epic Games Launcher
                    case "Epic Games Launcher (x64)":
                        // As in the case above, the stored name is shorter than the label, and all
                        // dialogs and logs use it.
                        Var_apptoinstall = "Epic Games Launcher";
                        App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");
                        if (IniFileHandler.var_expertMode_enabled || App.MessageBoxHelper.Show(
                                string.Format(((System.Windows.Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string) ?? "Do you want to install " + Var_apptoinstall + " now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!").Replace("\\n", Environment.NewLine), Var_apptoinstall),
                                "PELBEDOR-AppDeploy",
                                System.Windows.MessageBoxButton.YesNo,
                                System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                        {
                            StartAppDeployWaitingAnimation(); //Start waiting animation
                            App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                            try
                            {
                                logTextBox.Clear();
                                // The download address is used exactly as written. The local file
                                // keeps its own fixed name in DLFiles.
                                InstallationParametersEXE installationParamsEXE = new InstallationParametersEXE
                                {
                                    DownloadUrl = "https://epicgames-download1.akamaized.net/Builds/UnrealEngineLauncher/Installers/Windows/EpicInstaller-20.3.3.exe?launcherfilename=EpicInstaller-20.3.3.exe",
                                    ProductName = "Epic Games Launcher (x64)",
                                    LocalExePath = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), "PELBEDOR-AppDeploy", "DLFiles", "EpicGamesLauncher_x64_setup.exe"),
                                    InstallArguments = "/S"
                                };
                                // An exception from the download or setup ends in the shared error
                                // dialog with the shorter name from Var_apptoinstall.
                                await _installationManagerexe.InstallProductAsync(installationParamsEXE);
                                App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                App.MessageBoxHelper.Show((System.Windows.Application.Current.TryFindResource("Text_InstallSuccess") as string) ?? "Installation completed successfully", App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                            catch (Exception ex)
                            {
                                App.LogMessage(string.Format("[PELBEDOR-AppDeploy] ERROR while installing {0}: {1}", Var_apptoinstall, ex));
                                App.MessageBoxHelper.Show(string.Format(((System.Windows.Application.Current.TryFindResource("Text_AppInstallError") as string) ?? "Error installing {0}:\n{1}").Replace("\\n", Environment.NewLine), Var_apptoinstall, ex.Message), App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                            finally
                            {
                                RotateTransformLadeKreisAppDeploy.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, null);
                                Button_ComboBox_installapps_run_icon.Text = "📥";
                                Button_ComboBox_installapps_run_text.Text = (System.Windows.Application.Current.TryFindResource("ComboBox_installapps_Text") as string) ?? "Start installation";
                                Button_ComboBox_installapps_run.IsEnabled = true;
                                KRB_AppDeploy_downloadstatus_progressBar.Value = 0;
                            }
                        }
                        else
                        {
                            string reason = string.Format((System.Windows.Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string) ?? "{0} was not installed. Reason: The operation was canceled by the user.", Var_apptoinstall);
                            App.LogMessage("[PELBEDOR-AppDeploy] " + reason);
                            App.MessageBoxHelper.Show(reason, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }                        
                        break;
                    // --- END: Epic Games Launcher


                   //Google Chrome beginnt hier
                   case "Google Chrome (x64)":
                        // This is an MSI case, and Var_apptoinstall again holds a name shorter
                        // than the case label.
                        Var_apptoinstall = "Google Chrome";
                        App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");
                        if (IniFileHandler.var_expertMode_enabled || App.MessageBoxHelper.Show(
                                string.Format(((System.Windows.Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string) ?? "Do you want to install " + Var_apptoinstall + " now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!").Replace("\\n", Environment.NewLine), Var_apptoinstall),
                                "PELBEDOR-AppDeploy",
                                System.Windows.MessageBoxButton.YesNo,
                                System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                        {
                            StartAppDeployWaitingAnimation(); //Start waiting animation
                            App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");

                            try
                            {
                                // URL und Pfad zur Datei definieren
                                logTextBox.Clear();
                                // These are MSI parameters for _installationManager. The download
                                // address is passed through unchanged.
                                InstallationParameters installationParams = new InstallationParameters
                                {
                                    DownloadUrl = "https://dl.google.com/tag/s/appguid%3D%7B8A69D345-D564-463C-AFF1-A69D9E530F96%7D%26iid%3D%7B687FBEE4-2804-362E-DF00-5CE6BA255914%7D%26lang%3Den%26browser%3D4%26usagestats%3D0%26appname%3DGoogle%2520Chrome%26needsadmin%3Dtrue%26ap%3Dx64-stable-statsdef_0%26brand%3DGCEA/dl/chrome/install/googlechromestandaloneenterprise64.msi",
                                    ProductCode = "",
                                    ProductName = "Google Chrome (x64)",
                                    LocalMsiPath = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), "PELBEDOR-AppDeploy", "DLFiles", "GoogleChromex64.msi")
                                };
                                // The MSI manager is awaited once. Its result decides between the
                                // success box and the error box.
                                await _installationManager.InstallProductAsync(installationParams);
                                App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                App.MessageBoxHelper.Show((System.Windows.Application.Current.TryFindResource("Text_InstallSuccess") as string) ?? "Installation completed successfully", App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                            catch (Exception ex)
                            {
                                App.LogMessage(string.Format("[PELBEDOR-AppDeploy] ERROR while installing {0}: {1}", Var_apptoinstall, ex));
                                App.MessageBoxHelper.Show(string.Format(((System.Windows.Application.Current.TryFindResource("Text_AppInstallError") as string) ?? "Error installing {0}:\n{1}").Replace("\\n", Environment.NewLine), Var_apptoinstall, ex.Message), App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                            finally
                            {
                                RotateTransformLadeKreisAppDeploy.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, null);
                                Button_ComboBox_installapps_run_icon.Text = "📥";
                                Button_ComboBox_installapps_run_text.Text = (System.Windows.Application.Current.TryFindResource("ComboBox_installapps_Text") as string) ?? "Start installation";
                                Button_ComboBox_installapps_run.IsEnabled = true;
                                // The bar is reset together with the button, so both look idle
                                // after an MSI run just as after an EXE run.
                                KRB_AppDeploy_downloadstatus_progressBar.Value = 0; //reset Progressbar value
                            }
                        }
                        else
                        {
string reason = string.Format((System.Windows.Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string) ?? "{0} was not installed. Reason: The operation was canceled by the user.", Var_apptoinstall);
                            App.LogMessage("[PELBEDOR-AppDeploy] " + reason);
                            App.MessageBoxHelper.Show(reason, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                        break;

                    // This ARM MSI case repeats the x64 MSI flow behind the ARM64 check.
                    case "Google Chrome (ARM)":
                        Var_apptoinstall = "Google Chrome (ARM)";
                        App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");
                        // This is the same exact "ARM64" comparison as before. Any other value
                        // shows the mismatch text and downloads nothing.
                        if (_visibleData.Var_cpu_arch_shown == "ARM64")
                        {
                            if (IniFileHandler.var_expertMode_enabled || App.MessageBoxHelper.Show(
                                    string.Format(((System.Windows.Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string) ?? "Do you want to install " + Var_apptoinstall + " now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!").Replace("\\n", Environment.NewLine), Var_apptoinstall),
                                    "PELBEDOR-AppDeploy",
                                    System.Windows.MessageBoxButton.YesNo,
                                    System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                            {
                                StartAppDeployWaitingAnimation(); //Start waiting animation
                                App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");

                                try
                                {
                                    logTextBox.Clear();
                                    // The ARM MSI goes to its own local file name, separate from
                                    // the x64 MSI in the same DLFiles folder.
                                    InstallationParameters installationParams = new InstallationParameters
                                    {
                                        DownloadUrl = "https://dl.google.com/tag/s/appguid%3D%7B8A69D345-D564-463C-AFF1-A69D9E530F96%7D%26iid%3D%7B62CE8B74-27D2-B42B-C96F-EA2142FD7A56%7D%26lang%3Den%26browser%3D5%26usagestats%3D0%26appname%3DGoogle%2520Chrome%26needsadmin%3Dtrue%26ap%3Darm64-stable-statsdef_0%26brand%3DGCEA/dl/chrome/install/GoogleChromeStandaloneEnterprise_Arm64.msi",
                                        ProductCode = "",
                                        ProductName = "Google Chrome (ARM)",
                                        LocalMsiPath = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), "PELBEDOR-AppDeploy", "DLFiles", "GoogleChromeARM.msi")
                                    };
                                    // This await is the only install step in the case. Success is
                                    // reported once it returns without an exception.
                                    await _installationManager.InstallProductAsync(installationParams);
                                    App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                    App.MessageBoxHelper.Show((System.Windows.Application.Current.TryFindResource("Text_InstallSuccess") as string) ?? "Installation completed successfully", App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                                }
                                catch (Exception ex)
                                {
                                    App.LogMessage(string.Format("[PELBEDOR-AppDeploy] ERROR while installing {0}: {1}", Var_apptoinstall, ex));
                                    App.MessageBoxHelper.Show(string.Format(((System.Windows.Application.Current.TryFindResource("Text_AppInstallError") as string) ?? "Error installing {0}:\n{1}").Replace("\\n", Environment.NewLine), Var_apptoinstall, ex.Message), App.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                                }
                                finally
                                {
                                    RotateTransformLadeKreisAppDeploy.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, null);
                                    Button_ComboBox_installapps_run_icon.Text = "📥";
                                    Button_ComboBox_installapps_run_text.Text = (System.Windows.Application.Current.TryFindResource("ComboBox_installapps_Text") as string) ?? "Start installation";
                                    Button_ComboBox_installapps_run.IsEnabled = true;
                                    KRB_AppDeploy_downloadstatus_progressBar.Value = 0;
                                }
                            }
                            else
                            {
                                string reason = string.Format((System.Windows.Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string) ?? "{0} was not installed. Reason: The operation was canceled by the user.", Var_apptoinstall);
                                App.LogMessage("[PELBEDOR-AppDeploy] " + reason);
                                App.MessageBoxHelper.Show(reason, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                            }
                        }
                        else
                        {
                            // The mismatch text names this case and the detected architecture. It
                            // is logged and then shown with a warning icon.
                            string message = string.Format(((System.Windows.Application.Current.TryFindResource("AppInstall_AbortMessage_ArchMismatch") as string) ?? "The installation of {0} is not possible on this computer.\nPlease select the appropriate package for the system architecture ({1})!").Replace("\\n", Environment.NewLine), Var_apptoinstall, _visibleData.Var_cpu_arch_shown);
                            App.LogMessage("[PELBEDOR-AppDeploy] " + message);
                            App.MessageBoxHelper.Show(message, "PELBEDOR-AppDeploy", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                        // This is the last case. A combo box text not listed in any label ends the
                        // click here without any feedback.
                        break;
                }
            }
        }
    }
}
