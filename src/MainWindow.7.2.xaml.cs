using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Management;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using static IxnoVio.SelectedSoftwareUpdateData;

namespace IxnoVio
{
    public partial class MainWindow : Window, IComponentConnector, IStyleConnector
    {
        // AppDeploy (.exe) ----------------------------------
        private async void Button_ComboBox_installapps_run_Click(object sender, RoutedEventArgs e)
        {
            // Every click is logged before any check, so the log records the attempt even when the
            // handler stops at the no-selection or placeholder test.
            App.LogMessage("[PELBEDOR-AppDeploy] Button Button_ComboBox_installapps_run clicked");

            // SelectedItem is null when nothing is chosen, and the as-cast also gives null if the
            // selected object is not a ComboBoxItem; both cases skip to the final else branch,
            // which reports that no selection was made.
            ComboBoxItem? item = ComboBox_installapps.SelectedItem as ComboBoxItem;
            // Only a real ComboBoxItem gets past this test, so everything below works on the
            // item's content text and never on another object type.
            if (item is not null)
            {
                // The item's content is turned into its display text, and that text alone picks
                // the recipe in the switch below. The case labels must match the combo box entries
                // character for character, and if a content yields an empty string it reaches
                // default.
                string ComboBox_installapps_SelectedItemContent = item?.Content.ToString() ?? "";
                // The placeholder text is looked up in the application resources, so it follows
                // the active UI language; the English fallback is used only when the key is
                // missing. If the combo box showed a different placeholder than this lookup
                // returns, the placeholder would reach the switch and end silently in default.
                string textSelectProgram = Application.Current.TryFindResource("Text_SelectProgram") as string ?? "Select program";

                // Choosing the placeholder counts as no selection and produces the same warning as
                // having no item at all.
                if (ComboBox_installapps_SelectedItemContent == textSelectProgram)
                {
                    // Same log text as the no-item branch at the end, so both ways of not choosing
                    // look identical in the log.
                    App.LogMessage("[PELBEDOR-AppDeploy] No selection was made");
                    // The warning uses the resource text with an English fallback and App.AppName
                    // as title, unlike the install prompts below, which use the fixed module
                    // title.
                    App.MessageBoxHelper.Show(Application.Current.TryFindResource("Text_NoSelection") as string ?? "No selection made!", App.AppName, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    // Dispatch uses exact, case-sensitive string equality. Each case is
                    // self-contained: it sets the shared Var_apptoinstall field, builds its own
                    // URL, local path and arguments, and repeats the confirm, install and cleanup
                    // sequence. A new combo box entry needs its own case here, or it falls into
                    // default and does nothing.
                    switch (ComboBox_installapps_SelectedItemContent)
                    {
                        // x64 executable entry. No architecture test is made for x64 entries, so
                        // it is offered on any machine, unlike the ARM entries that follow.
                        case "Mozilla Firefox (x64)":
                            {
                                // Var_apptoinstall is a field, not a local. Every log line and
                                // message box in this case reads it, so it is set before the first
                                // log call.
                                Var_apptoinstall = "Mozilla Firefox (x64)";
                                // Mozillas offizielle Download-URL für den Firefox-Installer im silent-Modus 
                                string DownloadUrl = "https://download.mozilla.org/?product=firefox-latest-ssl&os=win64";
                                // Lokaler Pfad, unter dem der Installer gespeichert wird
                                string localPath = System.IO.Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), @"PELBEDOR-AppDeploy", @"DLFiles", @"Firefox_x64.exe");

                                // Parameter für die Installation, z. B. Silent-Install-Argumente
                                string installArgs = "/S";

                                // The installer's target path is built from the application base
                                // directory. For a base of C:\Tools\App\, GetFullPath keeps it as
                                // is and Combine gives C:\Tools\App\PELBEDOR-AppDeploy\DLFiles\
                                // followed by this case's file name.
                                App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");

                                // Benutzerhinweis anzeigen (sofern kein Expertenmodus aktiv ist)
                                bool expertModeActive = IniFileHandler.var_expertMode_enabled;
                                // With expert mode on, the ternary yields Yes without showing a
                                // dialog, so the install starts at once. Otherwise the resource
                                // template has literal backslash-n pairs turned into real line
                                // breaks, and string.Format puts the package name into {0}. The
                                // English fallback is an interpolated string that already holds
                                // the name and has no placeholder, so Format returns it unchanged.
                                // Only Yes proceeds; No takes the cancel branch.
                                MessageBoxResult AppDeployInstallResult = expertModeActive ? MessageBoxResult.Yes : App.MessageBoxHelper.Show(string.Format(
                                    (
                                        Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string
                                        ?? $"Do you want to install {Var_apptoinstall} now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!"
                                    ).Replace("\\n", Environment.NewLine),
                                    Var_apptoinstall
                                    ),
                                    "PELBEDOR-AppDeploy",
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Question
                                    );

                                // benutzerabfrage mit MessageBox
                                if (AppDeployInstallResult == MessageBoxResult.Yes)
                                {
                                    // Puts the UI into its busy state before the first await. The
                                    // finally block below is the only place that undoes it, so the
                                    // two must stay paired.
                                    StartAppDeployWaitingAnimation();
                                    // Logged before the try, so the start of the run is recorded
                                    // even if clearing the log box or the install itself throws.
                                    App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                                    // Every step that can fail during the install sits in this
                                    // try, so no exception leaves this async void handler. An
                                    // exception escaping an async void method is raised on the
                                    // dispatcher instead of reaching a message box.
                                    try
                                    {
                                        // The on-screen log box is emptied at the start of each
                                        // run, so earlier text does not mix with the output of
                                        // this one.
                                        logTextBox.Clear();
                                        // The executable route needs a download URL, a local file
                                        // where the download is stored and run, and the argument
                                        // string handed to the installer. ProductName is the text
                                        // this install passes to the manager, separate from the
                                        // Var_apptoinstall text used in messages.
                                        var installationParamsexe = new InstallationParametersEXE
                                        {
                                            DownloadUrl = DownloadUrl,
                                            ProductName = "Mozilla Firefox (x64)",
                                            LocalExePath = localPath,
                                            InstallArguments = installArgs
                                        };

                                        // Awaited, so the handler gives the UI thread back while
                                        // the download and install run, and continues on the UI
                                        // thread afterwards. The success lines below run only if
                                        // this call returns without throwing.
                                        await _installationManagerexe.InstallProductAsync(installationParamsexe);
                                        // Success is logged only after the awaited call completes;
                                        // a failure anywhere above jumps straight to catch and
                                        // skips this line.
                                        App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                        // The success dialog uses the resource text with an
                                        // English fallback and App.AppName as title.
                                        App.MessageBoxHelper.Show(Application.Current.TryFindResource("Text_InstallSuccess") as string ?? "Installation completed successfully", App.AppName, MessageBoxButton.OK, MessageBoxImage.Information);
                                    }
                                    catch (Exception exception)
                                    {
                                        // The whole exception, including type and stack trace,
                                        // goes to the log, while the dialog below shows only
                                        // exception.Message.
                                        App.LogMessage($"[PELBEDOR-AppDeploy] ERROR while installing {Var_apptoinstall}: {exception}");
                                        // The error template gets the package name as {0} and the
                                        // exception message as {1}; escaped line-break pairs from
                                        // the resource are expanded before formatting. For
                                        // example, a resource "Error installing {0}:\n{1}" with a
                                        // timeout message shows the name, a line break, then the
                                        // timeout text.
                                        App.MessageBoxHelper.Show(string.Format(
                                            (
                                                Application.Current.TryFindResource("Text_AppInstallError") as string
                                                ?? "Error installing {0}:\n{1}"
                                            )
                                            .Replace("\\n", Environment.NewLine),
                                            Var_apptoinstall, exception.Message),
                                            App.AppName,
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Information
                                            );
                                    }
                                    finally
                                    {
                                        // Passing null to BeginAnimation removes the running
                                        // animation from the rotation angle, so the spinner stops.
                                        // This finally block runs after success and after a caught
                                        // error alike.
                                        RotateTransformLadeKreisAppDeploy.BeginAnimation(RotateTransform.AngleProperty, null);
                                        // The button icon goes back to its idle symbol, whatever
                                        // the waiting animation set it to.
                                        Button_ComboBox_installapps_run_icon.Text = "📥";
                                        // The label is restored from resources with an English
                                        // fallback, so it follows the current UI language.
                                        Button_ComboBox_installapps_run_text.Text = Application.Current.TryFindResource("ComboBox_installapps_Text") as string ?? "Start installation";
                                        // The button is enabled again at the end of every run, so
                                        // the user can start another install.
                                        Button_ComboBox_installapps_run.IsEnabled = true;
                                        // Resetting the progress bar to zero lets the next run
                                        // start from an empty bar.
                                        PELBEDOR_AppDeploy_downloadstatus_progressBar.Value = 0;
                                    }
                                }
                                else
                                {
                                    // The cancel message gets the package name as {0}. Unlike the
                                    // prompt and error templates, it is not passed through the
                                    // backslash-n replacement.
                                    string AppDeployCancelApp = string.Format(
                                    Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string ?? "{0} was not installed. Reason: The operation was canceled by the user.",
                                    Var_apptoinstall);

                                    // The cancel text is logged with the module prefix, and the
                                    // dialog below shows the same text.
                                    App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployCancelApp);
                                    // The cancel notice is a warning with the fixed module title;
                                    // no download has happened at this point.
                                    App.MessageBoxHelper.Show(AppDeployCancelApp, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                break;
                            }
                        // ARM64 executable entry. Unlike the x64 entries, it is guarded by an
                        // architecture test, so it installs only where the detected CPU
                        // architecture text is ARM64.
                        case "Mozilla Firefox (ARM)":
                            {
                                // The field is set before the architecture test, so the mismatch
                                // message further down can also name the package.
                                Var_apptoinstall = "Mozilla Firefox (ARM)";
                                // Mozillas offizielle Download-URL für den Firefox-Installer im silent-Modus 
                                string DownloadUrl = "https://download.mozilla.org/?product=firefox-latest-ssl&os=win64-aarch64";
                                // Lokaler Pfad, unter dem der Installer gespeichert wird
                                string localPath = System.IO.Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), @"PELBEDOR-AppDeploy", @"DLFiles", @"Firefox_ARM.exe");

                                // Parameter für die Installation, z. B. Silent-Install-Argumente
                                string installArgs = "/S";

                                // Logged before the architecture test, so a rejected attempt still
                                // leaves a preparing entry in the log. The test below compares
                                // _visibleData.Var_cpu_arch_shown with "ARM64" using ordinal,
                                // case-sensitive equality.
                                App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");

                                // Prüfen, ob die korrekte App-Version für die Architektur des Computers verwendet wird
                                if (_visibleData.Var_cpu_arch_shown == "ARM64")
                                {
                                    // Benutzerhinweis anzeigen (sofern kein Expertenmodus aktiv ist)
                                    bool expertModeActive = IniFileHandler.var_expertMode_enabled;
                                    // Confirmation comes only after the architecture test has
                                    // passed, so on a non-ARM64 machine even an expert-mode user
                                    // gets the mismatch warning instead of an automatic install.
                                    MessageBoxResult AppDeployInstallResult = expertModeActive ? MessageBoxResult.Yes : App.MessageBoxHelper.Show(string.Format(
                                        (
                                            Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string
                                            ?? $"Do you want to install {Var_apptoinstall} now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!"
                                        ).Replace("\\n", Environment.NewLine),
                                        Var_apptoinstall
                                        ),
                                        "PELBEDOR-AppDeploy",
                                        MessageBoxButton.YesNo,
                                        MessageBoxImage.Question
                                        );

                                    // benutzerabfrage mit MessageBox
                                    if (AppDeployInstallResult == MessageBoxResult.Yes)
                                    {
                                        // The busy state starts only after confirmation; the
                                        // mismatch and cancel branches never start it and so need
                                        // no cleanup.
                                        StartAppDeployWaitingAnimation();
                                        // The start is logged for the ARM package before any
                                        // download begins.
                                        App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                                        // Same guarded sequence as the x64 entry; only the
                                        // parameter values differ.
                                        try
                                        {
                                            // The log box is cleared inside the try, so a failure
                                            // here is also reported through the catch.
                                            logTextBox.Clear();
                                            // Compared with the x64 entry, only the download URL,
                                            // local file name and product name differ; the silent
                                            // argument string is the same.
                                            var installationParamsexe = new InstallationParametersEXE
                                            {
                                                DownloadUrl = DownloadUrl,
                                                ProductName = "Mozilla Firefox (ARM)",
                                                LocalExePath = localPath,
                                                InstallArguments = installArgs
                                            };

                                            // Download and install are both inside this one
                                            // awaited call; the handler does nothing between them.
                                            await _installationManagerexe.InstallProductAsync(installationParamsexe);
                                            // Reached only if the awaited install returned
                                            // normally.
                                            App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                            App.MessageBoxHelper.Show(Application.Current.TryFindResource("Text_InstallSuccess") as string ?? "Installation completed successfully", App.AppName, MessageBoxButton.OK, MessageBoxImage.Information);
                                        }
                                        catch (Exception exception)
                                        {
                                            // Full exception text for the log; the user sees only
                                            // its Message below.
                                            App.LogMessage($"[PELBEDOR-AppDeploy] ERROR while installing {Var_apptoinstall}: {exception}");
                                            // Same error template and argument order as every
                                            // other install case: name first, then exception
                                            // message.
                                            App.MessageBoxHelper.Show(string.Format(
                                                (
                                                    Application.Current.TryFindResource("Text_AppInstallError") as string
                                                    ?? "Error installing {0}:\n{1}"
                                                )
                                                .Replace("\\n", Environment.NewLine),
                                                Var_apptoinstall, exception.Message),
                                                App.AppName,
                                                MessageBoxButton.OK,
                                                MessageBoxImage.Information
                                                );
                                        }
                                        finally
                                        {
                                            // Stops the spinner. This same cleanup is repeated in
                                            // every install case, so a change to
                                            // StartAppDeployWaitingAnimation needs matching
                                            // changes in each of these finally blocks.
                                            RotateTransformLadeKreisAppDeploy.BeginAnimation(RotateTransform.AngleProperty, null);
                                            // Idle icon restored.
                                            Button_ComboBox_installapps_run_icon.Text = "📥";
                                            // Idle label restored from resources.
                                            Button_ComboBox_installapps_run_text.Text = Application.Current.TryFindResource("ComboBox_installapps_Text") as string ?? "Start installation";
                                            // Button usable again after the run.
                                            Button_ComboBox_installapps_run.IsEnabled = true;
                                            // Progress bar cleared.
                                            PELBEDOR_AppDeploy_downloadstatus_progressBar.Value = 0;
                                        }
                                    }
                                    else
                                    {
                                        // The user declined; the template's {0} receives the
                                        // package name.
                                        string AppDeployCancelApp = string.Format(
                                        Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string ?? "{0} was not installed. Reason: The operation was canceled by the user.",
                                        Var_apptoinstall);

                                        // The cancellation is written to the log before it is
                                        // shown.
                                        App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployCancelApp);
                                        // Warning with the fixed module title.
                                        App.MessageBoxHelper.Show(AppDeployCancelApp, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    }
                                }
                                else
                                {
                                    // Hinweis anzeigen, dass das angeforderte Paket von der Computerarchitektur nicht unterstützt wird
                                    string AppDeployArchMismatch = string.Format(
                                    (
                                        Application.Current.TryFindResource("AppInstall_AbortMessage_ArchMismatch") as string ??
                                        "The installation of {0} is not possible on this computer.\nPlease select the appropriate package for the system architecture ({1})!"
                                    ).Replace("\\n", Environment.NewLine),
                                    Var_apptoinstall,
                                    _visibleData.Var_cpu_arch_shown
                                    );
                                    // Mismatch path: {0} gets the package name and {1} the
                                    // detected architecture text, so a machine reporting x64 is
                                    // asked to pick the package for (x64). The message is logged
                                    // and shown as a warning, and nothing is downloaded.
                                    App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployArchMismatch);
                                    // Same text as the log line, shown with the fixed module
                                    // title.
                                    App.MessageBoxHelper.Show(AppDeployArchMismatch, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                // Ends the ARM case whichever of its three branches ran:
                                // installed, cancelled or architecture mismatch.
                                break;
                            }
                        // x64 executable entry built on the same pattern as the first case, with
                        // its own URL and local file name and no architecture test.
                        case "Mozilla Firefox ESR (x64)":
                            {
                                // Set first, because every message in this case reads the field.
                                Var_apptoinstall = "Mozilla Firefox ESR (x64)";
                                // Mozillas offizielle Download-URL für den Firefox-Installer im silent-Modus 
                                string DownloadUrl = "https://download.mozilla.org/?product=firefox-esr-latest-ssl&os=win64";
                                // Lokaler Pfad, unter dem der Installer gespeichert wird
                                string localPath = System.IO.Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), @"PELBEDOR-AppDeploy", @"DLFiles", @"Firefox_ESR_x64.exe");

                                // Parameter für die Installation, z. B. Silent-Install-Argumente
                                string installArgs = "/S";

                                // The local path for this entry points to its own file name in
                                // DLFiles, so it does not share a download file with the other
                                // executable entries.
                                App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");

                                // Benutzerhinweis anzeigen (sofern kein Expertenmodus aktiv ist)
                                bool expertModeActive = IniFileHandler.var_expertMode_enabled;
                                // Expert mode answers Yes on the user's behalf; otherwise the
                                // localized question with line breaks expanded decides.
                                MessageBoxResult AppDeployInstallResult = expertModeActive ? MessageBoxResult.Yes : App.MessageBoxHelper.Show(string.Format(
                                    (
                                        Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string
                                        ?? $"Do you want to install {Var_apptoinstall} now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!"
                                    ).Replace("\\n", Environment.NewLine),
                                    Var_apptoinstall
                                    ),
                                    "PELBEDOR-AppDeploy",
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Question
                                    );

                                // benutzerabfrage mit MessageBox
                                if (AppDeployInstallResult == MessageBoxResult.Yes)
                                {
                                    // Busy state begins; it is cleared only in the finally block
                                    // below.
                                    StartAppDeployWaitingAnimation();
                                    // Start logged before the try, so it appears even if the
                                    // install fails at once.
                                    App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                                    // Catches every failure from the clear, the parameter setup
                                    // and the install.
                                    try
                                    {
                                        // Clearing the log box for this run.
                                        logTextBox.Clear();
                                        // Same argument string as the other silent executable
                                        // entries; only URL, path and name change.
                                        var installationParamsexe = new InstallationParametersEXE
                                        {
                                            DownloadUrl = DownloadUrl,
                                            ProductName = "Mozilla Firefox ESR (x64)",
                                            LocalExePath = localPath,
                                            InstallArguments = installArgs
                                        };

                                        // Awaited install; control resumes on the UI thread when
                                        // it finishes or throws.
                                        await _installationManagerexe.InstallProductAsync(installationParamsexe);
                                        // Logged only on normal completion.
                                        App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                        // Information dialog confirming success.
                                        App.MessageBoxHelper.Show(Application.Current.TryFindResource("Text_InstallSuccess") as string ?? "Installation completed successfully", App.AppName, MessageBoxButton.OK, MessageBoxImage.Information);
                                    }
                                    catch (Exception exception)
                                    {
                                        // Exception logged in full.
                                        App.LogMessage($"[PELBEDOR-AppDeploy] ERROR while installing {Var_apptoinstall}: {exception}");
                                        // The user sees the package name and only the exception's
                                        // Message.
                                        App.MessageBoxHelper.Show(string.Format(
                                            (
                                                Application.Current.TryFindResource("Text_AppInstallError") as string
                                                ?? "Error installing {0}:\n{1}"
                                            )
                                            .Replace("\\n", Environment.NewLine),
                                            Var_apptoinstall, exception.Message),
                                            App.AppName,
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Information
                                            );
                                    }
                                    finally
                                    {
                                        // Spinner stopped by removing its animation.
                                        RotateTransformLadeKreisAppDeploy.BeginAnimation(RotateTransform.AngleProperty, null);
                                        // Icon reset.
                                        Button_ComboBox_installapps_run_icon.Text = "📥";
                                        // Label reset.
                                        Button_ComboBox_installapps_run_text.Text = Application.Current.TryFindResource("ComboBox_installapps_Text") as string ?? "Start installation";
                                        // Button re-enabled.
                                        Button_ComboBox_installapps_run.IsEnabled = true;
                                        // Progress bar reset to 0.
                                        PELBEDOR_AppDeploy_downloadstatus_progressBar.Value = 0;
                                    }
                                }
                                else
                                {
                                    // Declined by the user; the message is built from the abort
                                    // template.
                                    string AppDeployCancelApp = string.Format(
                                    Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string ?? "{0} was not installed. Reason: The operation was canceled by the user.",
                                    Var_apptoinstall);

                                    // Logged with the module prefix.
                                    App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployCancelApp);
                                    // Shown as a warning.
                                    App.MessageBoxHelper.Show(AppDeployCancelApp, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                // End of this entry.
                                break;
                            }
                        // ARM64 executable entry; like the other ARM cases, it checks the
                        // architecture before asking anything.
                        case "Mozilla Firefox ESR (ARM)":
                            {
                                // Field set before the architecture test so both the mismatch
                                // message and the install messages can use it.
                                Var_apptoinstall = "Mozilla Firefox ESR (ARM)";
                                // Mozillas offizielle Download-URL für den Firefox-Installer im silent-Modus 
                                string DownloadUrl = "https://download.mozilla.org/?product=firefox-esr-latest-ssl&os=win64-aarch64";
                                // Lokaler Pfad, unter dem der Installer gespeichert wird
                                string localPath = System.IO.Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), @"PELBEDOR-AppDeploy", @"DLFiles", @"Firefox_ESR_ARM.exe");

                                // Parameter für die Installation, z. B. Silent-Install-Argumente
                                string installArgs = "/S";

                                // Logged before the architecture decision, so every attempt
                                // appears in the log even if it is rejected.
                                App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");

                                // Prüfen, ob die korrekte App-Version für die Architektur des Computers verwendet wird
                                if (_visibleData.Var_cpu_arch_shown == "ARM64")
                                {
                                    // Benutzerhinweis anzeigen (sofern kein Expertenmodus aktiv ist)
                                    bool expertModeActive = IniFileHandler.var_expertMode_enabled;
                                    // The prompt is reached only on ARM64; expert mode skips it
                                    // and returns Yes.
                                    MessageBoxResult AppDeployInstallResult = expertModeActive ? MessageBoxResult.Yes : App.MessageBoxHelper.Show(string.Format(
                                        (
                                            Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string
                                            ?? $"Do you want to install {Var_apptoinstall} now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!"
                                        ).Replace("\\n", Environment.NewLine),
                                        Var_apptoinstall
                                        ),
                                        "PELBEDOR-AppDeploy",
                                        MessageBoxButton.YesNo,
                                        MessageBoxImage.Question
                                        );

                                    // benutzerabfrage mit MessageBox
                                    if (AppDeployInstallResult == MessageBoxResult.Yes)
                                    {
                                        // Waiting animation started only on the confirmed path.
                                        StartAppDeployWaitingAnimation();
                                        // Start of the install recorded.
                                        App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                                        // Guards the whole install sequence.
                                        try
                                        {
                                            // Old log output removed before this run.
                                            logTextBox.Clear();
                                            // Executable parameters for the ARM build; the
                                            // argument string is the same as for the x64 one.
                                            var installationParamsexe = new InstallationParametersEXE
                                            {
                                                DownloadUrl = DownloadUrl,
                                                ProductName = "Mozilla Firefox ESR (ARM)",
                                                LocalExePath = localPath,
                                                InstallArguments = installArgs
                                            };

                                            // The single awaited step for this entry.
                                            await _installationManagerexe.InstallProductAsync(installationParamsexe);
                                            // Success logged after the await returns.
                                            App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                            // Success dialog.
                                            App.MessageBoxHelper.Show(Application.Current.TryFindResource("Text_InstallSuccess") as string ?? "Installation completed successfully", App.AppName, MessageBoxButton.OK, MessageBoxImage.Information);
                                        }
                                        catch (Exception exception)
                                        {
                                            // Exception logged including stack trace.
                                            App.LogMessage($"[PELBEDOR-AppDeploy] ERROR while installing {Var_apptoinstall}: {exception}");
                                            // Error template filled with the name and the
                                            // exception message.
                                            App.MessageBoxHelper.Show(string.Format(
                                                (
                                                    Application.Current.TryFindResource("Text_AppInstallError") as string
                                                    ?? "Error installing {0}:\n{1}"
                                                )
                                                .Replace("\\n", Environment.NewLine),
                                                Var_apptoinstall, exception.Message),
                                                App.AppName,
                                                MessageBoxButton.OK,
                                                MessageBoxImage.Information
                                                );
                                        }
                                        finally
                                        {
                                            // Spinner stopped in every outcome of the try.
                                            RotateTransformLadeKreisAppDeploy.BeginAnimation(RotateTransform.AngleProperty, null);
                                            // Idle icon.
                                            Button_ComboBox_installapps_run_icon.Text = "📥";
                                            // Idle label from resources.
                                            Button_ComboBox_installapps_run_text.Text = Application.Current.TryFindResource("ComboBox_installapps_Text") as string ?? "Start installation";
                                            // Button enabled.
                                            Button_ComboBox_installapps_run.IsEnabled = true;
                                            // Progress cleared.
                                            PELBEDOR_AppDeploy_downloadstatus_progressBar.Value = 0;
                                        }
                                    }
                                    else
                                    {
                                        // Cancel message for this entry.
                                        string AppDeployCancelApp = string.Format(
                                        Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string ?? "{0} was not installed. Reason: The operation was canceled by the user.",
                                        Var_apptoinstall);

                                        // Logged.
                                        App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployCancelApp);
                                        // Warning shown.
                                        App.MessageBoxHelper.Show(AppDeployCancelApp, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    }
                                }
                                else
                                {
                                    // Hinweis anzeigen, dass das angeforderte Paket von der Computerarchitektur nicht unterstützt wird
                                    string AppDeployArchMismatch = string.Format(
                                    (
                                        Application.Current.TryFindResource("AppInstall_AbortMessage_ArchMismatch") as string ??
                                        "The installation of {0} is not possible on this computer.\nPlease select the appropriate package for the system architecture ({1})!"
                                    ).Replace("\\n", Environment.NewLine),
                                    Var_apptoinstall,
                                    _visibleData.Var_cpu_arch_shown
                                    );
                                    // Mismatch logged with the package name and detected
                                    // architecture text.
                                    App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployArchMismatch);
                                    // The same text is shown to the user; the busy state was never
                                    // started on this path.
                                    App.MessageBoxHelper.Show(AppDeployArchMismatch, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                // End of this ARM entry.
                                break;
                            }
                        // Mozilla Thunderbird (x64)
                        case "Mozilla Thunderbird (x64)":
                            {
                                // First Windows Installer entry: from here, some cases use
                                // InstallationParameters and _installationManager instead of the
                                // executable route.
                                Var_apptoinstall = "Mozilla Thunderbird (x64)";
                                // Mozillas offizielle Download-URL für den Thunderbird-Installer im silent-Modus 
                                string DownloadUrl = "https://download.mozilla.org/?product=thunderbird-157.0.1-msi-SSL&os=win64";
                                // Lokaler Pfad, unter dem der Installer gespeichert wird
                                string localPath = System.IO.Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), @"PELBEDOR-AppDeploy", @"DLFiles", @"thunderbirdx64.msi");

                                // Parameter für die Installation, z. B. Silent-Install-Argumente
                                string productCode = "";

                                // The local target here is an .msi file under DLFiles, and the
                                // download URL names a fixed release instead of a latest alias.
                                App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");

                                // Benutzerhinweis anzeigen (sofern kein Expertenmodus aktiv ist)
                                bool expertModeActive = IniFileHandler.var_expertMode_enabled;
                                // Confirmation as in the executable entries; expert mode skips it.
                                MessageBoxResult AppDeployInstallResult = expertModeActive ? MessageBoxResult.Yes : App.MessageBoxHelper.Show(string.Format(
                                    (
                                        Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string
                                        ?? $"Do you want to install {Var_apptoinstall} now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!"
                                    ).Replace("\\n", Environment.NewLine),
                                    Var_apptoinstall
                                    ),
                                    "PELBEDOR-AppDeploy",
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Question
                                    );

                                // benutzerabfrage mit MessageBox
                                if (AppDeployInstallResult == MessageBoxResult.Yes)
                                {
                                    // Busy state on.
                                    StartAppDeployWaitingAnimation();
                                    // Start logged before the try.
                                    App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                                    // The MSI install is guarded the same way as the executable
                                    // ones.
                                    try
                                    {
                                        // Log box cleared for this run.
                                        logTextBox.Clear();
                                        // The MSI route carries ProductCode and LocalMsiPath
                                        // instead of an argument string; productCode is passed
                                        // exactly as set above. Any command-line options for the
                                        // MSI are left to the installation manager.
                                        var installationParams = new InstallationParameters
                                        {
                                            DownloadUrl = DownloadUrl,
                                            ProductCode = productCode,
                                            ProductName = "Mozilla Thunderbird (x64)",
                                            LocalMsiPath = localPath
                                        };

                                        // Awaited on the MSI manager. Both managers are used as
                                        // awaitable with the same method name, so the surrounding
                                        // success and error handling is identical.
                                        await _installationManager.InstallProductAsync(installationParams);
                                        // Success logged once the MSI install returns.
                                        App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                        // Success dialog.
                                        App.MessageBoxHelper.Show(Application.Current.TryFindResource("Text_InstallSuccess") as string ?? "Installation completed successfully", App.AppName, MessageBoxButton.OK, MessageBoxImage.Information);
                                    }
                                    catch (Exception exception)
                                    {
                                        // Full exception to the log.
                                        App.LogMessage($"[PELBEDOR-AppDeploy] ERROR while installing {Var_apptoinstall}: {exception}");
                                        // User-facing error with the name and the exception
                                        // message.
                                        App.MessageBoxHelper.Show(string.Format(
                                            (
                                                Application.Current.TryFindResource("Text_AppInstallError") as string
                                                ?? "Error installing {0}:\n{1}"
                                            )
                                            .Replace("\\n", Environment.NewLine),
                                            Var_apptoinstall, exception.Message),
                                            App.AppName,
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Information
                                            );
                                    }
                                    finally
                                    {
                                        // Spinner stopped.
                                        RotateTransformLadeKreisAppDeploy.BeginAnimation(RotateTransform.AngleProperty, null);
                                        // Icon reset.
                                        Button_ComboBox_installapps_run_icon.Text = "📥";
                                        // Label reset.
                                        Button_ComboBox_installapps_run_text.Text = Application.Current.TryFindResource("ComboBox_installapps_Text") as string ?? "Start installation";
                                        // Button enabled again.
                                        Button_ComboBox_installapps_run.IsEnabled = true;
                                        // Progress bar back to 0.
                                        PELBEDOR_AppDeploy_downloadstatus_progressBar.Value = 0;
                                    }
                                }
                                else
                                {
                                    // Cancel message from the abort template.
                                    string AppDeployCancelApp = string.Format(
                                    Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string ?? "{0} was not installed. Reason: The operation was canceled by the user.",
                                    Var_apptoinstall);

                                    // Logged.
                                    App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployCancelApp);
                                    // Shown as a warning.
                                    App.MessageBoxHelper.Show(AppDeployCancelApp, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                // End of this MSI entry.
                                break;
                            }
                        // Mozilla Thunderbird ESR (x64)
                        case "Mozilla Thunderbird ESR (x64)":
                            {
                                // MSI entry for the extended-support channel; the URL pins a
                                // specific version, so a newer release needs a URL change here.
                                Var_apptoinstall = "Mozilla Thunderbird ESR (x64)";
                                // Mozillas offizielle Download-URL für den Thunderbird-Installer im silent-Modus 
                                string DownloadUrl = "https://download.mozilla.org/?product=thunderbird-153.4.0esr-msi-SSL&os=win64";
                                // Lokaler Pfad, unter dem der Installer gespeichert wird
                                string localPath = System.IO.Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), @"PELBEDOR-AppDeploy", @"DLFiles", @"thunderbirdESRx64.msi");

                                // Parameter für die Installation, z. B. Silent-Install-Argumente
                                string productCode = "";

                                // Local file name differs from the regular MSI entry, so both
                                // downloads can sit in DLFiles at the same time.
                                App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");

                                // Benutzerhinweis anzeigen (sofern kein Expertenmodus aktiv ist)
                                bool expertModeActive = IniFileHandler.var_expertMode_enabled;
                                // Same confirmation rule: expert mode yields Yes without a dialog.
                                MessageBoxResult AppDeployInstallResult = expertModeActive ? MessageBoxResult.Yes : App.MessageBoxHelper.Show(string.Format(
                                    (
                                        Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string
                                        ?? $"Do you want to install {Var_apptoinstall} now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!"
                                    ).Replace("\\n", Environment.NewLine),
                                    Var_apptoinstall
                                    ),
                                    "PELBEDOR-AppDeploy",
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Question
                                    );

                                // benutzerabfrage mit MessageBox
                                if (AppDeployInstallResult == MessageBoxResult.Yes)
                                {
                                    // Busy state on.
                                    StartAppDeployWaitingAnimation();
                                    // Start logged.
                                    App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                                    // Guarded install.
                                    try
                                    {
                                        // Log box cleared.
                                        logTextBox.Clear();
                                        // MSI parameters; ProductName matches the case label.
                                        var installationParams = new InstallationParameters
                                        {
                                            DownloadUrl = DownloadUrl,
                                            ProductCode = productCode,
                                            ProductName = "Mozilla Thunderbird ESR (x64)",
                                            LocalMsiPath = localPath
                                        };

                                        // Awaited MSI install.
                                        await _installationManager.InstallProductAsync(installationParams);
                                        // Logged on success.
                                        App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                        // Success dialog.
                                        App.MessageBoxHelper.Show(Application.Current.TryFindResource("Text_InstallSuccess") as string ?? "Installation completed successfully", App.AppName, MessageBoxButton.OK, MessageBoxImage.Information);
                                    }
                                    catch (Exception exception)
                                    {
                                        // Exception logged.
                                        App.LogMessage($"[PELBEDOR-AppDeploy] ERROR while installing {Var_apptoinstall}: {exception}");
                                        // Error dialog.
                                        App.MessageBoxHelper.Show(string.Format(
                                            (
                                                Application.Current.TryFindResource("Text_AppInstallError") as string
                                                ?? "Error installing {0}:\n{1}"
                                            )
                                            .Replace("\\n", Environment.NewLine),
                                            Var_apptoinstall, exception.Message),
                                            App.AppName,
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Information
                                            );
                                    }
                                    finally
                                    {
                                        // Spinner stopped.
                                        RotateTransformLadeKreisAppDeploy.BeginAnimation(RotateTransform.AngleProperty, null);
                                        // Icon reset.
                                        Button_ComboBox_installapps_run_icon.Text = "📥";
                                        // Label reset.
                                        Button_ComboBox_installapps_run_text.Text = Application.Current.TryFindResource("ComboBox_installapps_Text") as string ?? "Start installation";
                                        // Button enabled.
                                        Button_ComboBox_installapps_run.IsEnabled = true;
                                        // Progress cleared.
                                        PELBEDOR_AppDeploy_downloadstatus_progressBar.Value = 0;
                                    }
                                }
                                else
                                {
                                    // Cancel text.
                                    string AppDeployCancelApp = string.Format(
                                    Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string ?? "{0} was not installed. Reason: The operation was canceled by the user.",
                                    Var_apptoinstall);

                                    // Logged.
                                    App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployCancelApp);
                                    // Shown.
                                    App.MessageBoxHelper.Show(AppDeployCancelApp, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                // End of this entry.
                                break;
                            }
                        // LibreOffice (x64)
                        case "LibreOffice (x64)":
                            {
                                // Multi-step MSI entry: it installs two runtime redistributables,
                                // the main package and a help pack, in that order. The URLs pin
                                // one release, so the main package and the help pack must be
                                // updated together.
                                Var_apptoinstall = "LibreOffice (x64)";
                                // Offizielle Download-URL für den LibreOffice-Installer im silent-Modus 
                                string downloadLibreOffice = "https://download.documentfoundation.org/libreoffice/stable/26.8.1/win/x86_64/LibreOffice_26.8.1_Win_x86-64.msi";
                                // Lokaler Pfad, unter dem der Installer gespeichert wird
                                string localPathLibreOffice = System.IO.Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), @"PELBEDOR-AppDeploy", @"DLFiles", @"LibreOfficex64.msi");

                                // Offizielle Download-URL für das LibreOfficeHilfe-Paket im silent-Modus 
                                string downloadLibreOfficeHelpPack = "https://download.documentfoundation.org/libreoffice/stable/26.8.1/win/x86_64/LibreOffice_26.8.1_Win_x86-64_helppack_de.msi";

                                // Parameter für die Installation, z. B. Silent-Install-Argumente
                                string productCode = "";

                                // The main MSI, the help pack MSI and both runtime executables are
                                // described below; only the prompt and the busy state are shared
                                // by all four steps.
                                App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");

                                // Benutzerhinweis anzeigen (sofern kein Expertenmodus aktiv ist)
                                bool expertModeActive = IniFileHandler.var_expertMode_enabled;
                                // One confirmation covers all four installs; declining skips every
                                // one of them.
                                MessageBoxResult AppDeployInstallResult = expertModeActive ? MessageBoxResult.Yes : App.MessageBoxHelper.Show(string.Format(
                                    (
                                        Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string
                                        ?? $"Do you want to install {Var_apptoinstall} now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!"
                                    ).Replace("\\n", Environment.NewLine),
                                    Var_apptoinstall
                                    ),
                                    "PELBEDOR-AppDeploy",
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Question
                                    );

                                // benutzerabfrage mit MessageBox
                                if (AppDeployInstallResult == MessageBoxResult.Yes)
                                {
                                    // Busy state on for the whole four-step sequence.
                                    StartAppDeployWaitingAnimation();
                                    // Start logged once, not per step.
                                    App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                                    // One try spans all four awaits, so the first failing step
                                    // stops the rest.
                                    try
                                    {
                                        // Log box cleared once for all four steps.
                                        logTextBox.Clear();
                                        // Main package parameters for the MSI manager.
                                        var installationParams = new InstallationParameters
                                        {
                                            DownloadUrl = downloadLibreOffice,
                                            ProductCode = productCode,
                                            ProductName = "LibreOffice (x64)",
                                            LocalMsiPath = localPathLibreOffice
                                        };

                                        // The help pack is a second MSI install that reuses the
                                        // main package's ProductName and productCode but has its
                                        // own download URL.
                                        var installationParamsHelpPack = new InstallationParameters
                                        {
                                            DownloadUrl = downloadLibreOfficeHelpPack,
                                            ProductCode = productCode,
                                            ProductName = "LibreOffice (x64)",
                                            LocalMsiPath = localPathLibreOffice
                                        };

                                        // LibreOffice setzt VC_redist 14 (x86 & x64) als Abhängigkeit voraus

                                        var installationParamsvc_redistx86 = new InstallationParametersEXE
                                        {
                                            DownloadUrl = "https://aka.ms/vs/17/release/vc_redist.x86.exe",
                                            ProductName = "vc_redistx86",
                                            LocalExePath = System.IO.Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), @"PELBEDOR-AppDeploy", @"DLFiles", @"vc_redistx86.exe"),
                                            InstallArguments = "/quiet /norestart"
                                        };

                                        // The x64 runtime is described like the x86 one above:
                                        // executable route, its own file in DLFiles, and the same
                                        // argument string.
                                        var installationParamsvc_redistx64 = new InstallationParametersEXE
                                        {
                                            DownloadUrl = "https://aka.ms/vs/17/release/vc_redist.x64.exe",
                                            ProductName = "vc_redistx64",
                                            LocalExePath = System.IO.Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), @"PELBEDOR-AppDeploy", @"DLFiles", @"vc_redistx64.exe"),
                                            InstallArguments = "/quiet /norestart"
                                        };

                                        // Installation starten
                                        await _installationManagerexe.InstallProductAsync(installationParamsvc_redistx86);
                                        // Steps run strictly one after another: x86 runtime, x64
                                        // runtime, main MSI, help pack. If any step throws, the
                                        // remaining ones are skipped and the catch reports the
                                        // failure under the package name. Only the logged
                                        // exception shows which step failed.
                                        await _installationManagerexe.InstallProductAsync(installationParamsvc_redistx64);
                                        // The main MSI is installed only after both runtimes
                                        // returned without error.
                                        await _installationManager.InstallProductAsync(installationParams);
                                        // The help pack is installed last, after the main package.
                                        await _installationManager.InstallProductAsync(installationParamsHelpPack);
                                        // Success is logged only when all four steps completed.
                                        App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                        // A single success dialog for the whole sequence.
                                        App.MessageBoxHelper.Show(Application.Current.TryFindResource("Text_InstallSuccess") as string ?? "Installation completed successfully", App.AppName, MessageBoxButton.OK, MessageBoxImage.Information);
                                    }
                                    catch (Exception exception)
                                    {
                                        // Logged exception identifies the failing step through its
                                        // message and stack.
                                        App.LogMessage($"[PELBEDOR-AppDeploy] ERROR while installing {Var_apptoinstall}: {exception}");
                                        // Error dialog names the main package even when a runtime
                                        // or the help pack failed.
                                        App.MessageBoxHelper.Show(string.Format(
                                            (
                                                Application.Current.TryFindResource("Text_AppInstallError") as string
                                                ?? "Error installing {0}:\n{1}"
                                            )
                                            .Replace("\\n", Environment.NewLine),
                                            Var_apptoinstall, exception.Message),
                                            App.AppName,
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Information
                                            );
                                    }
                                    finally
                                    {
                                        // Spinner stopped after the last step or the first
                                        // failure.
                                        RotateTransformLadeKreisAppDeploy.BeginAnimation(RotateTransform.AngleProperty, null);
                                        // Icon reset.
                                        Button_ComboBox_installapps_run_icon.Text = "📥";
                                        // Label reset.
                                        Button_ComboBox_installapps_run_text.Text = Application.Current.TryFindResource("ComboBox_installapps_Text") as string ?? "Start installation";
                                        // Button enabled.
                                        Button_ComboBox_installapps_run.IsEnabled = true;
                                        // Progress cleared.
                                        PELBEDOR_AppDeploy_downloadstatus_progressBar.Value = 0;
                                    }
                                }
                                else
                                {
                                    // Cancel message; none of the four steps ran.
                                    string AppDeployCancelApp = string.Format(
                                    Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string ?? "{0} was not installed. Reason: The operation was canceled by the user.",
                                    Var_apptoinstall);

                                    // Logged.
                                    App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployCancelApp);
                                    // Shown.
                                    App.MessageBoxHelper.Show(AppDeployCancelApp, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                // End of the multi-step x64 entry.
                                break;
                            }
                        // LibreOffice (ARM)
                        case "LibreOffice (ARM)":
                            {
                                // ARM64 variant of the multi-step entry: one runtime instead of
                                // two, then main package and help pack, all behind the ARM64
                                // architecture test.
                                Var_apptoinstall = "LibreOffice (ARM)";
                                // Offizielle Download-URL für den LibreOffice-Installer im silent-Modus 
                                string downloadLibreOffice = "https://download.documentfoundation.org/libreoffice/stable/26.8.1/win/aarch64/LibreOffice_26.8.1_Win_aarch64.msi";
                                // Lokaler Pfad, unter dem der Installer gespeichert wird
                                string localPathLibreOffice = System.IO.Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), @"PELBEDOR-AppDeploy", @"DLFiles", @"LibreOfficeARM.msi");

                                // Offizielle Download-URL für das LibreOfficeHilfe-Paket im silent-Modus 
                                string downloadLibreOfficeHelpPack = "https://download.documentfoundation.org/libreoffice/stable/26.8.1/win/aarch64/LibreOffice_26.8.1_Win_aarch64_helppack_de.msi";
                                // Lokaler Pfad, unter dem der Installer gespeichert wird
                                string localPathLibreOfficeHelpPack = System.IO.Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), @"PELBEDOR-AppDeploy", @"DLFiles", @"LibreOfficex64.msi");

                                // Parameter für die Installation, z.B. Silent-Install-Argumente
                                string productCode = "";

                                // Logged before the architecture test.
                                App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");

                                // Prüfen, ob die korrekte App-Version für die Architektur des Computers verwendet wird
                                if (_visibleData.Var_cpu_arch_shown == "ARM64")
                                {
                                    // Benutzerhinweis anzeigen (sofern kein Expertenmodus aktiv ist)
                                    bool expertModeActive = IniFileHandler.var_expertMode_enabled;
                                    // On ARM64 only; expert mode answers Yes.
                                    MessageBoxResult AppDeployInstallResult = expertModeActive ? MessageBoxResult.Yes : App.MessageBoxHelper.Show(string.Format(
                                        (
                                            Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string
                                            ?? $"Do you want to install {Var_apptoinstall} now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!"
                                        ).Replace("\\n", Environment.NewLine),
                                        Var_apptoinstall
                                        ),
                                        "PELBEDOR-AppDeploy",
                                        MessageBoxButton.YesNo,
                                        MessageBoxImage.Question
                                        );

                                    // benutzerabfrage mit MessageBox
                                    if (AppDeployInstallResult == MessageBoxResult.Yes)
                                    {
                                        // Busy state on.
                                        StartAppDeployWaitingAnimation();
                                        // Start logged.
                                        App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                                        // One try for all three steps.
                                        try
                                        {
                                            // Log box cleared.
                                            logTextBox.Clear();
                                            // The variable names here are swapped relative to
                                            // their contents: installationParamsHelpPack holds the
                                            // main package URL and path, and installationParams
                                            // holds the help pack URL and path. The await order
                                            // below installs the main package first, following the
                                            // contents.
                                            var installationParamsHelpPack = new InstallationParameters
                                            {
                                                DownloadUrl = downloadLibreOffice,
                                                ProductCode = productCode,
                                                ProductName = "LibreOffice (ARM)",
                                                LocalMsiPath = localPathLibreOffice
                                            };

                                            // Help pack parameters, with their own local path
                                            // variable.
                                            var installationParams = new InstallationParameters
                                            {
                                                DownloadUrl = downloadLibreOfficeHelpPack,
                                                ProductCode = productCode,
                                                ProductName = "LibreOffice (x64)",
                                                LocalMsiPath = localPathLibreOfficeHelpPack
                                            };

                                            // LibreOffice setzt VC_redist 14 (ARM) als Abhängigkeit voraus

                                            var installationParamsvc_redistx64 = new InstallationParametersEXE
                                            {
                                                DownloadUrl = "https://aka.ms/vs/17/release/vc_redist.arm64.exe",
                                                ProductName = "vc_redistARM",
                                                LocalExePath = System.IO.Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), @"PELBEDOR-AppDeploy", @"DLFiles", @"vc_redistARM.exe"),
                                                InstallArguments = "/quiet /norestart"
                                            };

                                            // Installation starten
                                            await _installationManagerexe.InstallProductAsync(installationParamsvc_redistx64);
                                            // Runtime first (awaited on the line above), then this
                                            // main package, then the help pack; a throw from any
                                            // step skips the rest.
                                            await _installationManager.InstallProductAsync(installationParamsHelpPack);
                                            // Help pack installed last.
                                            await _installationManager.InstallProductAsync(installationParams);
                                            // Logged only when all three steps completed.
                                            App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                            // One success dialog for the sequence.
                                            App.MessageBoxHelper.Show(Application.Current.TryFindResource("Text_InstallSuccess") as string ?? "Installation completed successfully", App.AppName, MessageBoxButton.OK, MessageBoxImage.Information);
                                        }
                                        catch (Exception exception)
                                        {
                                            // Exception logged.
                                            App.LogMessage($"[PELBEDOR-AppDeploy] ERROR while installing {Var_apptoinstall}: {exception}");
                                            // Error dialog under the package name.
                                            App.MessageBoxHelper.Show(string.Format(
                                                (
                                                    Application.Current.TryFindResource("Text_AppInstallError") as string
                                                    ?? "Error installing {0}:\n{1}"
                                                )
                                                .Replace("\\n", Environment.NewLine),
                                                Var_apptoinstall, exception.Message),
                                                App.AppName,
                                                MessageBoxButton.OK,
                                                MessageBoxImage.Information
                                                );
                                        }
                                        finally
                                        {
                                            // Spinner stopped.
                                            RotateTransformLadeKreisAppDeploy.BeginAnimation(RotateTransform.AngleProperty, null);
                                            // Icon reset.
                                            Button_ComboBox_installapps_run_icon.Text = "📥";
                                            // Label reset.
                                            Button_ComboBox_installapps_run_text.Text = Application.Current.TryFindResource("ComboBox_installapps_Text") as string ?? "Start installation";
                                            // Button enabled.
                                            Button_ComboBox_installapps_run.IsEnabled = true;
                                            // Progress cleared.
                                            PELBEDOR_AppDeploy_downloadstatus_progressBar.Value = 0;
                                        }
                                    }
                                    else
                                    {
                                        // Cancel message.
                                        string AppDeployCancelApp = string.Format(
                                        Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string ?? "{0} was not installed. Reason: The operation was canceled by the user.",
                                        Var_apptoinstall);

                                        // Logged.
                                        App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployCancelApp);
                                        // Shown.
                                        App.MessageBoxHelper.Show(AppDeployCancelApp, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    }
                                }
                                else
                                {
                                    // Hinweis anzeigen, dass das angeforderte Paket von der Computerarchitektur nicht unterstützt wird
                                    string AppDeployArchMismatch = string.Format(
                                    (
                                        Application.Current.TryFindResource("AppInstall_AbortMessage_ArchMismatch") as string ??
                                        "The installation of {0} is not possible on this computer.\nPlease select the appropriate package for the system architecture ({1})!"
                                    ).Replace("\\n", Environment.NewLine),
                                    Var_apptoinstall,
                                    _visibleData.Var_cpu_arch_shown
                                    );
                                    // Mismatch logged with the detected architecture text.
                                    App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployArchMismatch);
                                    // Shown as a warning; none of the three steps ran.
                                    App.MessageBoxHelper.Show(AppDeployArchMismatch, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                // End of the ARM multi-step entry.
                                break;
                            }
                        // Notepad++ (x64)
                        case "Notepad++ (x64)":
                            {
                                // Executable entry with post-install copying of prepared plugin
                                // and settings folders; the URL pins one release.
                                Var_apptoinstall = "Notepad++ (x64)";
                                // Offizielle Download-URL für den Notepad++-Installer im silent-Modus 
                                string downloadNPP = "https://github.com/notepad-plus-plus/notepad-plus-plus/releases/download/v8.9.8.1/npp.8.9.8.1.Installer.x64.exe";
                                // Lokaler Pfad, unter dem der Installer gespeichert wird
                                string localPathNPP = System.IO.Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), @"PELBEDOR-AppDeploy", @"DLFiles", @"NPP_x64.exe");

                                // Parameter für die Installation, z. B. Silent-Install-Argumente
                                string installArgs = "/S";

                                // Preparing logged before confirmation.
                                App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");

                                // Benutzerhinweis anzeigen (sofern kein Expertenmodus aktiv ist)
                                bool expertModeActive = IniFileHandler.var_expertMode_enabled;
                                // Expert mode skips the confirmation; otherwise the localized
                                // question decides.
                                MessageBoxResult AppDeployInstallResult = expertModeActive ? MessageBoxResult.Yes : App.MessageBoxHelper.Show(string.Format(
                                    (
                                        Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string
                                        ?? $"Do you want to install {Var_apptoinstall} now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!"
                                    ).Replace("\\n", Environment.NewLine),
                                    Var_apptoinstall
                                    ),
                                    "PELBEDOR-AppDeploy",
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Question
                                    );

                                // benutzerabfrage mit MessageBox
                                if (AppDeployInstallResult == MessageBoxResult.Yes)
                                {
                                    // Busy state on.
                                    StartAppDeployWaitingAnimation();
                                    // Start logged.
                                    App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                                    // The install and both copy steps share this try.
                                    try
                                    {
                                        // Log box cleared.
                                        logTextBox.Clear();
                                        // Executable parameters with the silent argument string.
                                        var installationParamsexe = new InstallationParametersEXE
                                        {
                                            DownloadUrl = downloadNPP,
                                            ProductName = "Notepad++ (x64)",
                                            LocalExePath = localPathNPP,
                                            InstallArguments = installArgs
                                        };

                                        // After the installer returns, two copy steps follow. They
                                        // run only if the install succeeded, and an exception from
                                        // either lands in the shared catch, so the error dialog is
                                        // shown even though the program itself is already
                                        // installed. The source folders are relative paths given
                                        // to the helper methods.
                                        await _installationManagerexe.InstallProductAsync(installationParamsexe);

                                        // Plugin-Ordner kopieren
                                        // Abrufen des Plugin-Ordners (Wir verwenden dazu die Methode "CopyDirectoryWithPowerShell").
                                        CopyDirectoryWithPowerShell(
                                        sourceDir: @"PELBEDOR-AppDeploy/NotepadPlusPlusX64_Files",
                                        subFolderName: "Plugins",
                                        destinationDir: @"Notepad++\plugins" // Neuer Zielordner
                                        );

                                        // Ordner Settings in das User-Verzeichnis z.B. C:\Users\user\AppData\Roaming\Notepad++ (für Notepad++) kopieren (Wir verwenden dazu die Methode "CopyDirectoryToUserProfile").
                                        CopyDirectoryToUserProfile(
                                        sourceDir: @"PELBEDOR-AppDeploy/NotepadPlusPlusX64_Files",
                                        subFolderName: "Settings",
                                        destinationDir: "Notepad++" // Zielordner
                                        );

                                        // Success is logged only after the install and both copy
                                        // calls returned.
                                        App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                        // Success dialog.
                                        App.MessageBoxHelper.Show(Application.Current.TryFindResource("Text_InstallSuccess") as string ?? "Installation completed successfully", App.AppName, MessageBoxButton.OK, MessageBoxImage.Information);
                                    }
                                    catch (Exception exception)
                                    {
                                        // Exception logged, whether it came from the install or a
                                        // copy step.
                                        App.LogMessage($"[PELBEDOR-AppDeploy] ERROR while installing {Var_apptoinstall}: {exception}");
                                        // Error dialog.
                                        App.MessageBoxHelper.Show(string.Format(
                                            (
                                                Application.Current.TryFindResource("Text_AppInstallError") as string
                                                ?? "Error installing {0}:\n{1}"
                                            )
                                            .Replace("\\n", Environment.NewLine),
                                            Var_apptoinstall, exception.Message),
                                            App.AppName,
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Information
                                            );
                                    }
                                    finally
                                    {
                                        // Spinner stopped.
                                        RotateTransformLadeKreisAppDeploy.BeginAnimation(RotateTransform.AngleProperty, null);
                                        // Icon reset.
                                        Button_ComboBox_installapps_run_icon.Text = "📥";
                                        // Label reset.
                                        Button_ComboBox_installapps_run_text.Text = Application.Current.TryFindResource("ComboBox_installapps_Text") as string ?? "Start installation";
                                        // Button enabled.
                                        Button_ComboBox_installapps_run.IsEnabled = true;
                                        // Progress cleared.
                                        PELBEDOR_AppDeploy_downloadstatus_progressBar.Value = 0;
                                    }
                                }
                                else
                                {
                                    // Cancel message.
                                    string AppDeployCancelApp = string.Format(
                                    Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string ?? "{0} was not installed. Reason: The operation was canceled by the user.",
                                    Var_apptoinstall);

                                    // Logged.
                                    App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployCancelApp);
                                    // Shown.
                                    App.MessageBoxHelper.Show(AppDeployCancelApp, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                // End of this entry.
                                break;
                            }
                        // Notepad++ (ARM)
                        case "Notepad++ (ARM)":
                            {
                                // ARM64 counterpart of the previous entry, with its own installer
                                // and its own source folder for the copied files.
                                Var_apptoinstall = "Notepad++ (ARM)";
                                // Offizielle Download-URL für den Notepad++-Installer im silent-Modus 
                                string downloadNPP = "https://github.com/notepad-plus-plus/notepad-plus-plus/releases/download/v8.9.8.1/npp.8.9.8.1.Installer.arm64.exe";
                                // Lokaler Pfad, unter dem der Installer gespeichert wird
                                string localPathNPP = System.IO.Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), @"PELBEDOR-AppDeploy", @"DLFiles", @"NPP_ARM.exe");

                                // Parameter für die Installation, z.B. Silent-Install-Argumente
                                string installArgs = "/S";

                                // Logged before the architecture test.
                                App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");

                                // Prüfen, ob die korrekte App-Version für die Architektur des Computers verwendet wird
                                if (_visibleData.Var_cpu_arch_shown == "ARM64")
                                {
                                    // Benutzerhinweis anzeigen (sofern kein Expertenmodus aktiv ist)
                                    bool expertModeActive = IniFileHandler.var_expertMode_enabled;
                                    // On ARM64 only; expert mode skips the prompt.
                                    MessageBoxResult AppDeployInstallResult = expertModeActive ? MessageBoxResult.Yes : App.MessageBoxHelper.Show(string.Format(
                                        (
                                            Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string
                                            ?? $"Do you want to install {Var_apptoinstall} now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!"
                                        ).Replace("\\n", Environment.NewLine),
                                        Var_apptoinstall
                                        ),
                                        "PELBEDOR-AppDeploy",
                                        MessageBoxButton.YesNo,
                                        MessageBoxImage.Question
                                        );

                                    // benutzerabfrage mit MessageBox
                                    if (AppDeployInstallResult == MessageBoxResult.Yes)
                                    {
                                        // Busy state on.
                                        StartAppDeployWaitingAnimation();
                                        // Start logged.
                                        App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                                        // Install and copies guarded together.
                                        try
                                        {
                                            // Log box cleared.
                                            logTextBox.Clear();
                                            // Executable parameters for the ARM installer.
                                            var installationParamsexe = new InstallationParametersEXE
                                            {
                                                DownloadUrl = downloadNPP,
                                                ProductName = "Notepad++ (ARM)",
                                                LocalExePath = localPathNPP,
                                                InstallArguments = installArgs
                                            };

                                            // The copy steps that follow read from the
                                            // ARM-specific files folder; the destination names are
                                            // the same as in the x64 entry.
                                            await _installationManagerexe.InstallProductAsync(installationParamsexe);

                                            // Plugin-Ordner kopieren
                                            // Abrufen des Plugin-Ordners (Wir verwenden dazu die Methode "CopyDirectoryWithPowerShell").
                                            CopyDirectoryWithPowerShell(
                                            sourceDir: @"PELBEDOR-AppDeploy/NotepadPlusPlusARM_Files",
                                            subFolderName: "Plugins",
                                            destinationDir: @"Notepad++\plugins" // Neuer Zielordner
                                            );

                                            // Ordner Settings in das User-Verzeichnis z.B. C:\Users\user\AppData\Roaming\Notepad++ (für Notepad++) kopieren (Wir verwenden dazu die Methode "CopyDirectoryToUserProfile").
                                            CopyDirectoryToUserProfile(
                                            sourceDir: @"PELBEDOR-AppDeploy/NotepadPlusPlusARM_Files",
                                            subFolderName: "Settings",
                                            destinationDir: "Notepad++" // Zielordner
                                            );

                                            // Logged after install and both copies.
                                            App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                            // Success dialog.
                                            App.MessageBoxHelper.Show(Application.Current.TryFindResource("Text_InstallSuccess") as string ?? "Installation completed successfully", App.AppName, MessageBoxButton.OK, MessageBoxImage.Information);
                                        }
                                        catch (Exception exception)
                                        {
                                            // Exception logged.
                                            App.LogMessage($"[PELBEDOR-AppDeploy] ERROR while installing {Var_apptoinstall}: {exception}");
                                            // Error dialog.
                                            App.MessageBoxHelper.Show(string.Format(
                                                (
                                                    Application.Current.TryFindResource("Text_AppInstallError") as string
                                                    ?? "Error installing {0}:\n{1}"
                                                )
                                                .Replace("\\n", Environment.NewLine),
                                                Var_apptoinstall, exception.Message),
                                                App.AppName,
                                                MessageBoxButton.OK,
                                                MessageBoxImage.Information
                                                );
                                        }
                                        finally
                                        {
                                            // Spinner stopped.
                                            RotateTransformLadeKreisAppDeploy.BeginAnimation(RotateTransform.AngleProperty, null);
                                            // Icon reset.
                                            Button_ComboBox_installapps_run_icon.Text = "📥";
                                            // Label reset.
                                            Button_ComboBox_installapps_run_text.Text = Application.Current.TryFindResource("ComboBox_installapps_Text") as string ?? "Start installation";
                                            // Button enabled.
                                            Button_ComboBox_installapps_run.IsEnabled = true;
                                            // Progress cleared.
                                            PELBEDOR_AppDeploy_downloadstatus_progressBar.Value = 0;
                                        }
                                    }
                                    else
                                    {
                                        // Cancel message.
                                        string AppDeployCancelApp = string.Format(
                                        Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string ?? "{0} was not installed. Reason: The operation was canceled by the user.",
                                        Var_apptoinstall);

                                        // Logged.
                                        App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployCancelApp);
                                        // Shown.
                                        App.MessageBoxHelper.Show(AppDeployCancelApp, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    }
                                }
                                else
                                {
                                    // Hinweis anzeigen, dass das angeforderte Paket von der Computerarchitektur nicht unterstützt wird
                                    string AppDeployArchMismatch = string.Format(
                                    (
                                        Application.Current.TryFindResource("AppInstall_AbortMessage_ArchMismatch") as string ??
                                        "The installation of {0} is not possible on this computer.\nPlease select the appropriate package for the system architecture ({1})!"
                                    ).Replace("\\n", Environment.NewLine),
                                    Var_apptoinstall,
                                    _visibleData.Var_cpu_arch_shown
                                    );
                                    // Mismatch logged.
                                    App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployArchMismatch);
                                    // Shown as a warning.
                                    App.MessageBoxHelper.Show(AppDeployArchMismatch, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                // End of this ARM entry.
                                break;
                            }
                        // Visual Studio Code (x64)
                        case "Visual Studio Code (x64)":
                            {
                                // Executable entry whose URL asks for the stable per-user x64
                                // build.
                                Var_apptoinstall = "Visual Studio Code (x64)";
                                // Offizielle Download-URL für den Visual-Studio-Code-Installer im silent-Modus 
                                string downloadVSC = "https://code.visualstudio.com/sha/download?build=stable&os=win32-x64-user";
                                // Lokaler Pfad, unter dem der Installer gespeichert wird
                                string localPathVSC = System.IO.Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), @"PELBEDOR-AppDeploy", @"DLFiles", @"VSCodex64Setup.exe");

                                // Parameter für die Installation, z. B. Silent-Install-Argumente
                                string installArgs = "/VERYSILENT /NORESTART /MERGETASKS=!runcode";

                                // Preparing logged; the argument string above has more switches
                                // than the /S used by several other entries and is passed
                                // unchanged.
                                App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");

                                // Benutzerhinweis anzeigen (sofern kein Expertenmodus aktiv ist)
                                bool expertModeActive = IniFileHandler.var_expertMode_enabled;
                                // Confirmation or expert-mode auto Yes.
                                MessageBoxResult AppDeployInstallResult = expertModeActive ? MessageBoxResult.Yes : App.MessageBoxHelper.Show(string.Format(
                                    (
                                        Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string
                                        ?? $"Do you want to install {Var_apptoinstall} now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!"
                                   ).Replace("\\n", Environment.NewLine),
                                    Var_apptoinstall
                                   ),
                                    "PELBEDOR-AppDeploy",
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Question
                                   );

                                // benutzerabfrage mit MessageBox
                                if (AppDeployInstallResult == MessageBoxResult.Yes)
                                {
                                    // Busy state on.
                                    StartAppDeployWaitingAnimation();
                                    // Start logged.
                                    App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                                    // Guarded install.
                                    try
                                    {
                                        // Log box cleared.
                                        logTextBox.Clear();
                                        // Executable parameters with this entry's own argument
                                        // string.
                                        var installationParamsexe = new InstallationParametersEXE
                                        {
                                            DownloadUrl = downloadVSC,
                                            ProductName = "Visual Studio Code (x64)",
                                            LocalExePath = localPathVSC,
                                            InstallArguments = installArgs
                                        };

                                        // Single awaited install step.
                                        await _installationManagerexe.InstallProductAsync(installationParamsexe);
                                        // Logged on success.
                                        App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                        // Success dialog.
                                        App.MessageBoxHelper.Show(Application.Current.TryFindResource("Text_InstallSuccess") as string ?? "Installation completed successfully", App.AppName, MessageBoxButton.OK, MessageBoxImage.Information);
                                    }
                                    catch (Exception exception)
                                    {
                                        // Exception logged.
                                        App.LogMessage($"[PELBEDOR-AppDeploy] ERROR while installing {Var_apptoinstall}: {exception}");
                                        // Error dialog.
                                        App.MessageBoxHelper.Show(string.Format(
                                            (
                                                Application.Current.TryFindResource("Text_AppInstallError") as string
                                                ?? "Error installing {0}:\n{1}"
                                            )
                                            .Replace("\\n", Environment.NewLine),
                                            Var_apptoinstall, exception.Message),
                                            App.AppName,
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Information
                                            );
                                    }
                                    finally
                                    {
                                        // Spinner stopped.
                                        RotateTransformLadeKreisAppDeploy.BeginAnimation(RotateTransform.AngleProperty, null);
                                        // Icon reset.
                                        Button_ComboBox_installapps_run_icon.Text = "📥";
                                        // Label reset.
                                        Button_ComboBox_installapps_run_text.Text = Application.Current.TryFindResource("ComboBox_installapps_Text") as string ?? "Start installation";
                                        // Button enabled.
                                        Button_ComboBox_installapps_run.IsEnabled = true;
                                        // Progress cleared.
                                        PELBEDOR_AppDeploy_downloadstatus_progressBar.Value = 0;
                                    }
                                }
                                else
                                {
                                    // Cancel message.
                                    string AppDeployCancelApp = string.Format(
                                    Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string ?? "{0} was not installed. Reason: The operation was canceled by the user.",
                                    Var_apptoinstall);

                                    // Logged.
                                    App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployCancelApp);
                                    // Shown.
                                    App.MessageBoxHelper.Show(AppDeployCancelApp, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                // End of this entry.
                                break;
                            }
                        // Visual Studio Code (ARM)
                        case "Visual Studio Code (ARM)":
                            {
                                // ARM64 variant using the per-user ARM64 download and the same
                                // argument string as the x64 entry.
                                Var_apptoinstall = "Visual Studio Code (ARM)";
                                // Offizielle Download-URL für den Visual-Studio-Code-Installer im silent-Modus 
                                string downloadVSC = "https://code.visualstudio.com/sha/download?build=stable&os=win32-arm64-user";
                                // Lokaler Pfad, unter dem der Installer gespeichert wird
                                string localPathVSC = System.IO.Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), @"PELBEDOR-AppDeploy", @"DLFiles", @"VSCodeARMSetup.exe");

                                // Parameter für die Installation, z. B. Silent-Install-Argumente
                                string installArgs = "/VERYSILENT /NORESTART /MERGETASKS=!runcode";

                                // Logged before the architecture test.
                                App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");

                                // Prüfen, ob die korrekte App-Version für die Architektur des Computers verwendet wird
                                if (_visibleData.Var_cpu_arch_shown == "ARM64")
                                {
                                    // Benutzerhinweis anzeigen (sofern kein Expertenmodus aktiv ist)
                                    bool expertModeActive = IniFileHandler.var_expertMode_enabled;
                                    // On ARM64 only; expert mode skips the prompt.
                                    MessageBoxResult AppDeployInstallResult = expertModeActive ? MessageBoxResult.Yes : App.MessageBoxHelper.Show(string.Format(
                                        (
                                            Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string
                                            ?? $"Do you want to install {Var_apptoinstall} now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!"
                                        ).Replace("\\n", Environment.NewLine),
                                        Var_apptoinstall
                                        ),
                                        "PELBEDOR-AppDeploy",
                                        MessageBoxButton.YesNo,
                                        MessageBoxImage.Question
                                        );

                                    // benutzerabfrage mit MessageBox
                                    if (AppDeployInstallResult == MessageBoxResult.Yes)
                                    {
                                        // Busy state on.
                                        StartAppDeployWaitingAnimation();
                                        // Start logged.
                                        App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                                        // Guarded install.
                                        try
                                        {
                                            // Log box cleared.
                                            logTextBox.Clear();
                                            // The URL and local path are the ARM ones; the
                                            // ProductName string here is what the manager
                                            // receives, while messages use Var_apptoinstall.
                                            var installationParamsexe = new InstallationParametersEXE
                                            {
                                                DownloadUrl = downloadVSC,
                                                ProductName = "Visual Studio Code (x64)",
                                                LocalExePath = localPathVSC,
                                                InstallArguments = installArgs
                                            };

                                            // Single awaited install step.
                                            await _installationManagerexe.InstallProductAsync(installationParamsexe);
                                            // Logged on success.
                                            App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                            // Success dialog.
                                            App.MessageBoxHelper.Show(Application.Current.TryFindResource("Text_InstallSuccess") as string ?? "Installation completed successfully", App.AppName, MessageBoxButton.OK, MessageBoxImage.Information);
                                        }
                                        catch (Exception exception)
                                        {
                                            // Exception logged.
                                            App.LogMessage($"[PELBEDOR-AppDeploy] ERROR while installing {Var_apptoinstall}: {exception}");
                                            // Error dialog.
                                            App.MessageBoxHelper.Show(string.Format(
                                                (
                                                    Application.Current.TryFindResource("Text_AppInstallError") as string
                                                    ?? "Error installing {0}:\n{1}"
                                                )
                                                .Replace("\\n", Environment.NewLine),
                                                Var_apptoinstall, exception.Message),
                                                App.AppName,
                                                MessageBoxButton.OK,
                                                MessageBoxImage.Information
                                                );
                                        }
                                        finally
                                        {
                                            // Spinner stopped.
                                            RotateTransformLadeKreisAppDeploy.BeginAnimation(RotateTransform.AngleProperty, null);
                                            // Icon reset.
                                            Button_ComboBox_installapps_run_icon.Text = "📥";
                                            // Label reset.
                                            Button_ComboBox_installapps_run_text.Text = Application.Current.TryFindResource("ComboBox_installapps_Text") as string ?? "Start installation";
                                            // Button enabled.
                                            Button_ComboBox_installapps_run.IsEnabled = true;
                                            // Progress cleared.
                                            PELBEDOR_AppDeploy_downloadstatus_progressBar.Value = 0;
                                        }
                                    }
                                    else
                                    {
                                        // Cancel message.
                                        string AppDeployCancelApp = string.Format(
                                        Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string ?? "{0} was not installed. Reason: The operation was canceled by the user.",
                                        Var_apptoinstall);

                                        // Logged.
                                        App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployCancelApp);
                                        // Shown.
                                        App.MessageBoxHelper.Show(AppDeployCancelApp, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    }
                                }
                                else
                                {
                                    // Hinweis anzeigen, dass das angeforderte Paket von der Computerarchitektur nicht unterstützt wird
                                    string AppDeployArchMismatch = string.Format(
                                    (
                                        Application.Current.TryFindResource("AppInstall_AbortMessage_ArchMismatch") as string ??
                                        "The installation of {0} is not possible on this computer.\nPlease select the appropriate package for the system architecture ({1})!"
                                    ).Replace("\\n", Environment.NewLine),
                                    Var_apptoinstall,
                                    _visibleData.Var_cpu_arch_shown
                                    );
                                    // Mismatch logged.
                                    App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployArchMismatch);
                                    // Shown as a warning.
                                    App.MessageBoxHelper.Show(AppDeployArchMismatch, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                // End of this ARM entry.
                                break;
                            }
                        // Total Commander (inkl. Plugin + Settings)
                        case "Total Commander (x64)":
                            {
                                // Executable entry followed by copying one prepared configuration
                                // file into every accepted user profile. The local variable names
                                // come from an earlier entry but hold this entry's URL and path.
                                Var_apptoinstall = "Total Commander (x64)";
                                // Das Programm Total Commander
                                // Offizielle Download-URL für den Total-Commander-Installer im silent-Modus 
                                string downloadVSC = "https://totalcommander.ch/1158/tcmd1158x64.exe";
                                // Lokaler Pfad, unter dem der Installer gespeichert wird
                                string localPathVSC = System.IO.Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), @"PELBEDOR-AppDeploy", @"DLFiles", @"TotalCommanderx64.exe");

                                // Parameter für die Installation, z. B. Silent-Install-Argumente
                                string installArgs = "/AHMGU";

                                // Preparing logged; the installer arguments above are passed
                                // unchanged.
                                App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");

                                // Benutzerhinweis anzeigen (sofern kein Expertenmodus aktiv ist)
                                bool expertModeActive = IniFileHandler.var_expertMode_enabled;
                                // Confirmation or expert-mode auto Yes.
                                MessageBoxResult AppDeployInstallResult = expertModeActive ? MessageBoxResult.Yes : App.MessageBoxHelper.Show(string.Format(
                                    (
                                        Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string
                                        ?? $"Do you want to install {Var_apptoinstall} now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!"
                                    ).Replace("\\n", Environment.NewLine),
                                    Var_apptoinstall
                                    ),
                                    "PELBEDOR-AppDeploy",
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Question
                                    );

                                // benutzerabfrage mit MessageBox
                                if (AppDeployInstallResult == MessageBoxResult.Yes)
                                {
                                    // Busy state on.
                                    StartAppDeployWaitingAnimation();
                                    // Start logged.
                                    App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                                    // Install and config copy share this try.
                                    try
                                    {
                                        // Log box cleared.
                                        logTextBox.Clear();
                                        // Executable parameters.
                                        var installationParamsexe = new InstallationParametersEXE
                                        {
                                            DownloadUrl = downloadVSC,
                                            ProductName = "Total Commander (x64)",
                                            LocalExePath = localPathVSC,
                                            InstallArguments = installArgs
                                        };

                                        // The configuration copy below runs only after the
                                        // installer returned without error.
                                        await _installationManagerexe.InstallProductAsync(installationParamsexe);

                                        // Nun kopieren wir optional noch eine vorbereitete Konfiguration (wincmd.ini) in das Verzeichnis:
                                        // - C:\Users\<Benutzer>\AppData\Roaming\GHISLER
                                        string sourceFile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KRB-AppDeploy", "TotalCommander_Files", "wincmd.ini");

                                        // The configuration file is optional: if it is missing,
                                        // only a log line is written and the case still reports
                                        // success.
                                        if (System.IO.File.Exists(sourceFile))
                                        {
                                            // The source file path is logged before copying
                                            // starts.
                                            App.LogMessage($"Found {sourceFile}, now attempting to copy Total Commander config file.");

                                            // Loops over every path GetUserProfiles returns and
                                            // copies only into those IsValidUserProfile accepts;
                                            // rejected profiles are skipped without a log line.
                                            foreach (string profile in GetUserProfiles())
                                            {
                                                // Filters each profile path before anything is
                                                // created in it.
                                                if (IsValidUserProfile(profile))
                                                {
                                                    // Der Zielordner im Profil
                                                    string destinationDir = System.IO.Path.Combine(profile, "AppData", "Roaming", "GHISLER");
                                                    // CreateDirectory does nothing if the folder already
                                                    // exists. It sits outside the inner try, so a
                                                    // failure here leaves the loop for the outer catch,
                                                    // which skips the remaining profiles and the success
                                                    // dialog.
                                                    System.IO.Directory.CreateDirectory(destinationDir);

                                                    // The target keeps the file name wincmd.ini inside
                                                    // the profile's Roaming folder.
                                                    string destinationFile = System.IO.Path.Combine(destinationDir, "wincmd.ini");
                                                    // Only the copy itself is guarded per profile.
                                                    try
                                                    {
                                                        // Overwrite is true, so a configuration already in
                                                        // the profile is replaced.
                                                        System.IO.File.Copy(sourceFile, destinationFile, true);
                                                        // Each successful target is logged.
                                                        App.LogMessage($"Copied to {destinationFile}");
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        // A failed copy is logged and the loop goes on to
                                                        // the next profile; it does not fail the install or
                                                        // show a dialog.
                                                        App.LogMessage($"Error copying file to {destinationFile}: {ex.Message}");
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Missing source is only logged, without the module
                                            // prefix or the path.
                                            App.LogMessage($"Source file not found.");
                                        }

                                        // Reached whether the configuration was copied, partly
                                        // copied or missing.
                                        App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                        // Success dialog.
                                        App.MessageBoxHelper.Show(Application.Current.TryFindResource("Text_InstallSuccess") as string ?? "Installation completed successfully", App.AppName, MessageBoxButton.OK, MessageBoxImage.Information);
                                    }
                                    catch (Exception exception)
                                    {
                                        // Exception logged, from the install or from directory
                                        // creation.
                                        App.LogMessage($"[PELBEDOR-AppDeploy] ERROR while installing {Var_apptoinstall}: {exception}");
                                        // Error dialog.
                                        App.MessageBoxHelper.Show(string.Format(
                                            (
                                                Application.Current.TryFindResource("Text_AppInstallError") as string
                                                ?? "Error installing {0}:\n{1}"
                                            )
                                            .Replace("\\n", Environment.NewLine),
                                            Var_apptoinstall, exception.Message),
                                            App.AppName,
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Information
                                            );
                                    }
                                    finally
                                    {
                                        // Spinner stopped.
                                        RotateTransformLadeKreisAppDeploy.BeginAnimation(RotateTransform.AngleProperty, null);
                                        // Icon reset.
                                        Button_ComboBox_installapps_run_icon.Text = "📥";
                                        // Label reset.
                                        Button_ComboBox_installapps_run_text.Text = Application.Current.TryFindResource("ComboBox_installapps_Text") as string ?? "Start installation";
                                        // Button enabled.
                                        Button_ComboBox_installapps_run.IsEnabled = true;
                                        // Progress cleared.
                                        PELBEDOR_AppDeploy_downloadstatus_progressBar.Value = 0;
                                    }
                                }
                                else
                                {
                                    // Cancel message.
                                    string AppDeployCancelApp = string.Format(
                                    Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string ?? "{0} was not installed. Reason: The operation was canceled by the user.",
                                    Var_apptoinstall);

                                    // Logged.
                                    App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployCancelApp);
                                    // Shown.
                                    App.MessageBoxHelper.Show(AppDeployCancelApp, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                // End of this entry.
                                break;
                            }
                        // Total Commander Lizenz (Schlüsseldatei installieren)
                        case "Total Commander License":
                            {
                                // License entry: nothing is downloaded. The user picks a .key
                                // file, and an elevated PowerShell process copies it under a fixed
                                // name into a fixed program folder.
                                Var_apptoinstall = "Total Commander License";
                                // Das Programm Total Commander
                                // 1. Schritt: .key-Datei auswählen (standardmäßig vom Desktop)
                                // 2. Schritt: .key-Datei als WINCMD.KEY in "C:\Program Files\totalcmd\" kopieren (Admin Erforderlich)

                                App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");

                                // Unlike the install entries, there is no confirmation dialog and
                                // no expert-mode check; the busy state starts at once and stays on
                                // while the file dialog is open.
                                StartAppDeployWaitingAnimation();
                                // The outer try covers opening the file dialog; the copy has its
                                // own try inside.
                                try
                                {
                                    // - Dateiauswahl öffnen
                                    App.LogMessage("[PELBEDOR-AppDeploy] " + Var_apptoinstall + ": open file dialog");
                                    // The dialog starts on the desktop and lists only .key files;
                                    // RestoreDirectory makes it put the process's current
                                    // directory back after closing.
                                    OpenFileDialog openFileDialog = new OpenFileDialog
                                    {
                                        InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop), // Desktop als Standardordner
                                        Filter = ".key-Files (*.key)|*.key", // Nur .key-Dateien anzeigen
                                        FilterIndex = 1,
                                        RestoreDirectory = true
                                    };

                                    // Prüfen, ob die Datei ausgewählt wurde
                                    if (openFileDialog.ShowDialog() == true)
                                    {
                                        // FileName holds the full path of the chosen file.
                                        string KeyFile = openFileDialog.FileName;
                                        // The chosen path is logged before copying.
                                        App.LogMessage("[PELBEDOR-AppDeploy] " + Var_apptoinstall + ": selected file: " + KeyFile);

                                        // The inner try keeps a failed copy from reaching the
                                        // outer catch, and both catches show the same kind of
                                        // message.
                                        try
                                        {
                                            // Schlüsseldatei in das Programmverzeichnis kopieren
                                            App.LogMessage("[PELBEDOR-AppDeploy] " + Var_apptoinstall + ": try copying the key file");
                                            // The copy runs in a separate PowerShell process with
                                            // the runas verb, which needs UseShellExecute true and
                                            // raises the system elevation prompt. The source path
                                            // is wrapped in single quotes and each quote inside it
                                            // is doubled, PowerShell's escape in single-quoted
                                            // strings: C:\Keys\it's.key becomes
                                            // 'C:\Keys\it''s.key'. -Force overwrites an existing
                                            // key file at the fixed destination.
                                            Process powershell = new Process
                                            {
                                                StartInfo = new ProcessStartInfo
                                                {
                                                    FileName = "Powershell.exe",
                                                    Arguments = "Copy-Item -LiteralPath '" + KeyFile.Replace("'", "''") + "' -Destination 'C:\\Program Files\\totalcmd\\WINCMD.KEY' -Force",
                                                    Verb = "runas", // Admin-Rechte anfordern
                                                    UseShellExecute = true,
                                                    CreateNoWindow = true,
                                                    WindowStyle = ProcessWindowStyle.Hidden
                                                }
                                            };
                                            // If the elevation prompt is declined, Start throws,
                                            // and the inner catch reports it as an error.
                                            powershell.Start();
                                            // WaitForExit must return before ExitCode can be read;
                                            // reading it while the process still runs throws.
                                            powershell.WaitForExit();
                                            // PowerShell ends with a non-zero code when the copy
                                            // failed, for example when the destination folder does
                                            // not exist.
                                            if (powershell.ExitCode != 0)
                                            {
                                                // The non-zero code becomes an exception, so the
                                                // inner catch shows it like a failed start.
                                                throw new InvalidOperationException("PowerShell exited with code " + powershell.ExitCode);
                                            }
                                            // Success text from resources with an English
                                            // fallback.
                                            string message = Application.Current.TryFindResource("TC_LicenseInstall_Success") as string ?? "License file installed successfully!";
                                            // Logged with the module prefix.
                                            App.LogMessage("[PELBEDOR-AppDeploy] " + message);
                                            // App.AppName ?? "" keeps the dialog title from being
                                            // null.
                                            App.MessageBoxHelper.Show(message, App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Information);
                                        }
                                        catch (Exception exception)
                                        {
                                            // The error text is a fixed German sentence with the
                                            // exception message appended, not a resource lookup.
                                            string message = $"Ein Fehler ist aufgetreten: {exception.Message}";
                                            // The full exception goes only to the log.
                                            App.LogMessage("[PELBEDOR-AppDeploy] " + exception);
                                            // Shown with the error icon, unlike the install
                                            // entries, which use the information icon for errors.
                                            App.MessageBoxHelper.Show(message, App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                    }
                                    else
                                    {
                                        // ShowDialog returning false or null means the dialog was
                                        // closed without a file; this is treated as a user cancel
                                        // with the shared abort template.
                                        string AppDeployCancelApp = string.Format(
                                        Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string ?? "{0} was not installed. Reason: The operation was canceled by the user.",
                                        Var_apptoinstall);

                                        // Logged.
                                        App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployCancelApp);
                                        // Shown as a warning.
                                        App.MessageBoxHelper.Show(AppDeployCancelApp, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    }
                                }
                                catch (Exception exception)
                                {
                                    // The outer catch covers failures outside the copy, such as
                                    // creating or showing the file dialog.
                                    string message = $"Ein Fehler ist aufgetreten: {exception.Message}";
                                    // Full exception logged.
                                    App.LogMessage("[PELBEDOR-AppDeploy] " + exception);
                                    // Same fixed German text format as the inner catch.
                                    App.MessageBoxHelper.Show(message, App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                                finally
                                {
                                    // Cleanup runs for every outcome, including cancel, because
                                    // the busy state started before the dialog opened.
                                    RotateTransformLadeKreisAppDeploy.BeginAnimation(RotateTransform.AngleProperty, null);
                                    // Icon reset.
                                    Button_ComboBox_installapps_run_icon.Text = "📥";
                                    // Label reset.
                                    Button_ComboBox_installapps_run_text.Text = Application.Current.TryFindResource("ComboBox_installapps_Text") as string ?? "Start installation";
                                    // Button enabled.
                                    Button_ComboBox_installapps_run.IsEnabled = true;
                                    // Progress cleared.
                                    PELBEDOR_AppDeploy_downloadstatus_progressBar.Value = 0;
                                }
                                // End of the license entry.
                                break;
                            }
                        // Steam
                        case "Steam (x64)":
                            {
                                // The name used in messages is shorter than the case label, and
                                // the ProductName passed to the manager below is a third text;
                                // only ProductName reaches the manager.
                                Var_apptoinstall = "Steam";
                                // Offizielle Download-URL
                                string DownloadUrl = "https://cdn.fastly.steamstatic.com/client/installer/SteamSetup.exe";
                                // Lokaler Pfad, unter dem der Installer gespeichert wird
                                string localPath = System.IO.Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), @"PELBEDOR-AppDeploy", @"DLFiles", @"SteamSetup.exe");

                                // Parameter für die Installation, z. B. Silent-Install-Argumente
                                string installArgs = "/S";

                                // Preparing logged; the installer URL is an unversioned download,
                                // so each run fetches the current installer.
                                App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");

                                // Benutzerhinweis anzeigen (sofern kein Expertenmodus aktiv ist)
                                bool expertModeActive = IniFileHandler.var_expertMode_enabled;
                                // Confirmation or expert-mode auto Yes.
                                MessageBoxResult AppDeployInstallResult = expertModeActive ? MessageBoxResult.Yes : App.MessageBoxHelper.Show(string.Format(
                                    (
                                        Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string
                                        ?? $"Do you want to install {Var_apptoinstall} now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!"
                                    ).Replace("\\n", Environment.NewLine),
                                    Var_apptoinstall
                                    ),
                                    "PELBEDOR-AppDeploy",
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Question
                                    );

                                // benutzerabfrage mit MessageBox
                                if (AppDeployInstallResult == MessageBoxResult.Yes)
                                {
                                    // Busy state on.
                                    StartAppDeployWaitingAnimation();
                                    // Start logged.
                                    App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                                    // Guarded install.
                                    try
                                    {
                                        // Log box cleared.
                                        logTextBox.Clear();
                                        // Executable parameters with the silent argument string.
                                        var installationsParams = new InstallationParametersEXE
                                        {
                                            DownloadUrl = DownloadUrl,
                                            ProductName = "Steam Installer",
                                            LocalExePath = localPath,
                                            InstallArguments = installArgs
                                        };

                                        // Single awaited install step.
                                        await _installationManagerexe.InstallProductAsync(installationsParams);
                                        // Logged on success.
                                        App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                        // Success dialog.
                                        App.MessageBoxHelper.Show(Application.Current.TryFindResource("Text_InstallSuccess") as string ?? "Installation completed successfully", App.AppName, MessageBoxButton.OK, MessageBoxImage.Information);
                                    }
                                    catch (Exception exception)
                                    {
                                        // Exception logged.
                                        App.LogMessage($"[PELBEDOR-AppDeploy] ERROR while installing {Var_apptoinstall}: {exception}");
                                        // Error dialog.
                                        App.MessageBoxHelper.Show(string.Format(
                                            (
                                                Application.Current.TryFindResource("Text_AppInstallError") as string
                                                ?? "Error installing {0}:\n{1}"
                                            )
                                            .Replace("\\n", Environment.NewLine),
                                            Var_apptoinstall, exception.Message),
                                            App.AppName,
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Information
                                        );
                                    }
                                    finally
                                    {
                                        // Spinner stopped.
                                        RotateTransformLadeKreisAppDeploy.BeginAnimation(RotateTransform.AngleProperty, null);
                                        // Icon reset.
                                        Button_ComboBox_installapps_run_icon.Text = "📥";
                                        // Label reset.
                                        Button_ComboBox_installapps_run_text.Text = Application.Current.TryFindResource("ComboBox_installapps_Text") as string ?? "Start installation";
                                        // Button enabled.
                                        Button_ComboBox_installapps_run.IsEnabled = true;
                                        // Progress cleared.
                                        PELBEDOR_AppDeploy_downloadstatus_progressBar.Value = 0;
                                    }
                                }
                                else
                                {
                                    // Cancel message.
                                    string AppDeployCancelApp = string.Format(
                                    Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string ?? "{0} was not installed. Reason: The operation was canceled by the user.",
                                    Var_apptoinstall);

                                    // Logged.
                                    App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployCancelApp);
                                    // Shown.
                                    App.MessageBoxHelper.Show(AppDeployCancelApp, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                // End of this entry.
                                break;
                            }
                        // Epic Games Launcher
                        case "Epic Games Launcher (x64)":
                            {
                                // Executable entry whose URL pins one installer version; the
                                // shorter name here is used in all messages.
                                Var_apptoinstall = "Epic Games Launcher";
                                // Offizielle Download-URL
                                string DownloadUrlEGL = "https://epicgames-download1.akamaized.net/Builds/UnrealEngineLauncher/Installers/Windows/EpicInstaller-20.3.3.exe?launcherfilename=EpicInstaller-20.3.3.exe";
                                // Lokaler Pfad, unter dem der Installer gespeichert wird
                                string localPath = System.IO.Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), @"PELBEDOR-AppDeploy", @"DLFiles", @"EpicGamesLauncher_x64_setup.exe");

                                // Parameter für die Installation, z. B. Silent-Install-Argumente
                                string installArgs = "/S";

                                // Preparing logged.
                                App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");

                                // Benutzerhinweis anzeigen (sofern kein Expertenmodus aktiv ist)
                                bool expertModeActive = IniFileHandler.var_expertMode_enabled;
                                // Confirmation or expert-mode auto Yes; the name is formatted into
                                // {0}.
                                MessageBoxResult AppDeployInstallResult = expertModeActive ? MessageBoxResult.Yes : App.MessageBoxHelper.Show(string.Format(
                                    (
                                        Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string
                                        ?? $"Do you want to install {Var_apptoinstall} now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!"
                                    ).Replace("\\n", Environment.NewLine),
                                    Var_apptoinstall),
                                    "PELBEDOR-AppDeploy",
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Question
                                    );

                                // benutzerabfrage mit MessageBox
                                if (AppDeployInstallResult == MessageBoxResult.Yes)
                                {
                                    // Busy state on.
                                    StartAppDeployWaitingAnimation();
                                    // Start logged.
                                    App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                                    // Guarded install.
                                    try
                                    {
                                        // Log box cleared.
                                        logTextBox.Clear();
                                        // Executable parameters; ProductName keeps the full case
                                        // label.
                                        var installationsParams = new InstallationParametersEXE
                                        {
                                            DownloadUrl = DownloadUrlEGL,
                                            ProductName = "Epic Games Launcher (x64)",
                                            LocalExePath = localPath,
                                            InstallArguments = installArgs
                                        };

                                        // Single awaited install step.
                                        await _installationManagerexe.InstallProductAsync(installationsParams);
                                        // Logged on success.
                                        App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                        // Success dialog.
                                        App.MessageBoxHelper.Show(Application.Current.TryFindResource("Text_InstallSuccess") as string ?? "Installation completed successfully", App.AppName, MessageBoxButton.OK, MessageBoxImage.Information);
                                    }
                                    catch (Exception exception)
                                    {
                                        // Exception logged.
                                        App.LogMessage($"[PELBEDOR-AppDeploy] ERROR while installing {Var_apptoinstall}: {exception}");
                                        // Error dialog.
                                        App.MessageBoxHelper.Show(string.Format(
                                            (
                                                Application.Current.TryFindResource("Text_AppInstallError") as string
                                                ?? "Error installing {0}:\n{1}"
                                            )
                                            .Replace("\\n", Environment.NewLine),
                                            Var_apptoinstall, exception.Message),
                                            App.AppName,
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Information
                                        );
                                    }
                                    finally
                                    {
                                        // Spinner stopped.
                                        RotateTransformLadeKreisAppDeploy.BeginAnimation(RotateTransform.AngleProperty, null);
                                        // Icon reset.
                                        Button_ComboBox_installapps_run_icon.Text = "📥";
                                        // Label reset.
                                        Button_ComboBox_installapps_run_text.Text = Application.Current.TryFindResource("ComboBox_installapps_Text") as string ?? "Start installation";
                                        // Button enabled.
                                        Button_ComboBox_installapps_run.IsEnabled = true;
                                        // Progress cleared.
                                        PELBEDOR_AppDeploy_downloadstatus_progressBar.Value = 0;
                                    }
                                }
                                else
                                {
                                    // Cancel message.
                                    string AppDeployCancelApp = string.Format(
                                    Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string ?? "{0} was not installed. Reason: The operation was canceled by the user.",
                                    Var_apptoinstall);

                                    // Logged.
                                    App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployCancelApp);
                                    // Shown.
                                    App.MessageBoxHelper.Show(AppDeployCancelApp, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                // End of this entry.
                                break;
                            }
                        // Google Chrome (x64)
                        case "Google Chrome (x64)":
                            {
                                // MSI entry; the long download URL is used verbatim and the file
                                // is stored as an .msi in DLFiles.
                                Var_apptoinstall = "Google Chrome";
                                // Offizielle Download-URL für Google Chrome
                                string DownloadUrlChrome = "https://dl.google.com/tag/s/appguid%3D%7B8A69D345-D564-463C-AFF1-A69D9E530F96%7D%26iid%3D%7B687FBEE4-2804-362E-DF00-5CE6BA255914%7D%26lang%3Den%26browser%3D4%26usagestats%3D0%26appname%3DGoogle%2520Chrome%26needsadmin%3Dtrue%26ap%3Dx64-stable-statsdef_0%26brand%3DGCEA/dl/chrome/install/googlechromestandaloneenterprise64.msi";
                                // Lokaler Pfad, unter dem der Installer gespeichert wird
                                string localPathChrome = System.IO.Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), @"PELBEDOR-AppDeploy", @"DLFiles", @"GoogleChromex64.msi");

                                // Parameter für die Installation, z. B. Silent-Install-Argumente
                                string productCode = "";

                                // Preparing logged; no architecture test, as with the other x64
                                // entries.
                                App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");

                                // Benutzerhinweis anzeigen (sofern kein Expertenmodus aktiv ist)
                                bool expertModeActive = IniFileHandler.var_expertMode_enabled;
                                // Confirmation or expert-mode auto Yes.
                                MessageBoxResult AppDeployInstallResult = expertModeActive ? MessageBoxResult.Yes : App.MessageBoxHelper.Show(string.Format(
                                    (
                                        Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string
                                        ?? $"Do you want to install {Var_apptoinstall} now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!"
                                    ).Replace("\\n", Environment.NewLine),
                                    Var_apptoinstall),
                                    "PELBEDOR-AppDeploy",
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Question
                                    );

                                // benutzerabfrage mit MessageBox
                                if (AppDeployInstallResult == MessageBoxResult.Yes)
                                {
                                    // Busy state on.
                                    StartAppDeployWaitingAnimation();
                                    // Start logged.
                                    App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                                    // Guarded install.
                                    try
                                    {
                                        // Log box cleared.
                                        logTextBox.Clear();
                                        // MSI parameters with productCode passed as set above.
                                        var installationParams = new InstallationParameters
                                        {
                                            DownloadUrl = DownloadUrlChrome,
                                            ProductCode = productCode,
                                            ProductName = "Google Chrome (x64)",
                                            LocalMsiPath = localPathChrome
                                        };

                                        // Awaited on the MSI manager.
                                        await _installationManager.InstallProductAsync(installationParams);
                                        // Logged on success.
                                        App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                        // Success dialog.
                                        App.MessageBoxHelper.Show(Application.Current.TryFindResource("Text_InstallSuccess") as string ?? "Installation completed successfully", App.AppName, MessageBoxButton.OK, MessageBoxImage.Information);
                                    }
                                    catch (Exception exception)
                                    {
                                        // Exception logged.
                                        App.LogMessage($"[PELBEDOR-AppDeploy] ERROR while installing {Var_apptoinstall}: {exception}");
                                        // Error dialog.
                                        App.MessageBoxHelper.Show(string.Format(
                                            (
                                                Application.Current.TryFindResource("Text_AppInstallError") as string
                                                ?? "Error installing {0}:\n{1}"
                                            )
                                            .Replace("\\n", Environment.NewLine),
                                            Var_apptoinstall, exception.Message),
                                            App.AppName,
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Information
                                            );
                                    }
                                    finally
                                    {
                                        // Spinner stopped.
                                        RotateTransformLadeKreisAppDeploy.BeginAnimation(RotateTransform.AngleProperty, null);
                                        // Icon reset.
                                        Button_ComboBox_installapps_run_icon.Text = "📥";
                                        // Label reset.
                                        Button_ComboBox_installapps_run_text.Text = Application.Current.TryFindResource("ComboBox_installapps_Text") as string ?? "Start installation";
                                        // Button enabled.
                                        Button_ComboBox_installapps_run.IsEnabled = true;
                                        // Progress cleared.
                                        PELBEDOR_AppDeploy_downloadstatus_progressBar.Value = 0;
                                    }
                                }
                                else
                                {
                                    // Cancel message.
                                    string AppDeployCancelApp = string.Format(
                                    Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string ?? "{0} was not installed. Reason: The operation was canceled by the user.",
                                    Var_apptoinstall);

                                    // Logged.
                                    App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployCancelApp);
                                    // Shown.
                                    App.MessageBoxHelper.Show(AppDeployCancelApp, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                // End of this entry.
                                break;
                            }
                        // Google Chrome (ARM)
                        case "Google Chrome (ARM)":
                            {
                                // ARM64 MSI entry; it is the only ARM entry using the MSI manager.
                                Var_apptoinstall = "Google Chrome (ARM)";
                                // Offizielle Download-URL für Google Chrome
                                string DownloadUrlChrome = "https://dl.google.com/tag/s/appguid%3D%7B8A69D345-D564-463C-AFF1-A69D9E530F96%7D%26iid%3D%7B62CE8B74-27D2-B42B-C96F-EA2142FD7A56%7D%26lang%3Den%26browser%3D5%26usagestats%3D0%26appname%3DGoogle%2520Chrome%26needsadmin%3Dtrue%26ap%3Darm64-stable-statsdef_0%26brand%3DGCEA/dl/chrome/install/GoogleChromeStandaloneEnterprise_Arm64.msi";
                                // Lokaler Pfad, unter dem der Installer gespeichert wird
                                string localPathChrome = System.IO.Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), @"PELBEDOR-AppDeploy", @"DLFiles", @"GoogleChromeARM.msi");

                                // Parameter für die Installation, z. B. Silent-Install-Argumente
                                string productCode = "";

                                // Logged before the architecture test.
                                App.LogMessage("[PELBEDOR-AppDeploy] Preparing installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy.");

                                // Same ARM64 guard as the other ARM entries: an ordinal,
                                // case-sensitive comparison, so only the exact text ARM64 passes
                                // and a value such as arm64 would be rejected.
                                if (_visibleData.Var_cpu_arch_shown == "ARM64")
                                {
                                    // Benutzerhinweis anzeigen (sofern kein Expertenmodus aktiv ist)
                                    bool expertModeActive = IniFileHandler.var_expertMode_enabled;
                                    // Reached only on ARM64; expert mode skips the prompt.
                                    MessageBoxResult AppDeployInstallResult = expertModeActive ? MessageBoxResult.Yes : App.MessageBoxHelper.Show(string.Format(
                                        (
                                            Application.Current.TryFindResource("AppDeploy_AppInstall_Question") as string
                                            ?? $"Do you want to install {Var_apptoinstall} now via PELBEDOR-AppDeploy?\n\nNote: Installation requires an active internet connection!"
                                       ).Replace("\\n", Environment.NewLine),
                                        Var_apptoinstall
                                       ),
                                        "PELBEDOR-AppDeploy",
                                        MessageBoxButton.YesNo,
                                        MessageBoxImage.Question
                                       );

                                    // benutzerabfrage mit MessageBox
                                    if (AppDeployInstallResult == MessageBoxResult.Yes)
                                    {
                                        // Busy state on.
                                        StartAppDeployWaitingAnimation();
                                        // Start logged.
                                        App.LogMessage("[PELBEDOR-AppDeploy] Start installation of " + Var_apptoinstall + " via PELBEDOR-AppDeploy. In order to view the installation logs, please refer to the setup folder.");
                                        // Guarded install.
                                        try
                                        {
                                            // Log box cleared.
                                            logTextBox.Clear();
                                            // MSI parameters for the ARM package.
                                            var installationParams = new InstallationParameters
                                            {
                                                DownloadUrl = DownloadUrlChrome,
                                                ProductCode = productCode,
                                                ProductName = "Google Chrome (ARM)",
                                                LocalMsiPath = localPathChrome
                                            };

                                            // Awaited MSI install.
                                            await _installationManager.InstallProductAsync(installationParams);
                                            // Logged on success.
                                            App.LogMessage("[PELBEDOR-AppDeploy] Installation of " + Var_apptoinstall + " completed successfully");
                                            // Success dialog.
                                            App.MessageBoxHelper.Show(Application.Current.TryFindResource("Text_InstallSuccess") as string ?? "Installation completed successfully", App.AppName, MessageBoxButton.OK, MessageBoxImage.Information);
                                        }
                                        catch (Exception exception)
                                        {
                                            // Exception logged.
                                            App.LogMessage($"[PELBEDOR-AppDeploy] ERROR while installing {Var_apptoinstall}: {exception}");
                                            // Error dialog.
                                            App.MessageBoxHelper.Show(string.Format(
                                                (
                                                    Application.Current.TryFindResource("Text_AppInstallError") as string
                                                    ?? "Error installing {0}:\n{1}"
                                                )
                                                .Replace("\\n", Environment.NewLine),
                                                Var_apptoinstall, exception.Message),
                                                App.AppName,
                                                MessageBoxButton.OK,
                                                MessageBoxImage.Information
                                                );
                                        }
                                        finally
                                        {
                                            // Spinner stopped.
                                            RotateTransformLadeKreisAppDeploy.BeginAnimation(RotateTransform.AngleProperty, null);
                                            // Icon reset.
                                            Button_ComboBox_installapps_run_icon.Text = "📥";
                                            // Label reset.
                                            Button_ComboBox_installapps_run_text.Text = Application.Current.TryFindResource("ComboBox_installapps_Text") as string ?? "Start installation";
                                            // Button enabled.
                                            Button_ComboBox_installapps_run.IsEnabled = true;
                                            // Progress cleared.
                                            PELBEDOR_AppDeploy_downloadstatus_progressBar.Value = 0;
                                        }
                                    }
                                    else
                                    {
                                        // Cancel message.
                                        string AppDeployCancelApp = string.Format(
                                        Application.Current.TryFindResource("Text_AppNotInstalled_Abort") as string ?? "{0} was not installed. Reason: The operation was canceled by the user.",
                                        Var_apptoinstall);

                                        // Logged.
                                        App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployCancelApp);
                                        // Shown.
                                        App.MessageBoxHelper.Show(AppDeployCancelApp, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    }
                                }
                                else
                                {
                                    // Hinweis anzeigen, dass das angeforderte Paket von der Computerarchitektur nicht unterstützt wird
                                    string AppDeployArchMismatch = string.Format(
                                    (
                                        Application.Current.TryFindResource("AppInstall_AbortMessage_ArchMismatch") as string ??
                                        "The installation of {0} is not possible on this computer.\nPlease select the appropriate package for the system architecture ({1})!"
                                    ).Replace("\\n", Environment.NewLine),
                                    Var_apptoinstall,
                                    _visibleData.Var_cpu_arch_shown
                                    );
                                    // Mismatch logged with the detected architecture text.
                                    App.LogMessage($"[PELBEDOR-AppDeploy] " + AppDeployArchMismatch);
                                    // Shown as a warning; nothing was downloaded.
                                    App.MessageBoxHelper.Show(AppDeployArchMismatch, "PELBEDOR-AppDeploy", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                // End of the last listed entry.
                                break;
                            }
                        // Any text not matched above ends here, including a new combo box entry
                        // without a case. It leaves no log line and no message.
                        default:
                            {
                                // Nothing is started here, so no cleanup is needed.
                                break;
                            }
                    }
                }
            }
            else
            {
                // Reached when no ComboBoxItem is selected.
                App.LogMessage("[PELBEDOR-AppDeploy] No selection was made");
                // The same warning as the placeholder branch.
                App.MessageBoxHelper.Show(Application.Current.TryFindResource("Text_NoSelection") as string ?? "No selection made!", App.AppName, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
