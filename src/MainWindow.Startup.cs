/*
 * Runs the main window's startup, close and resize work. RunFirstSetup shows the first-setup page
 * and fills its controls from IniFileHandler. FinishConstructorAfterFirstSetup then matches the
 * settings-tab controls to the stored config, records admin state, starts the online-message fetch
 * and local monitoring, and sets AppStartCompleted. Throughout, SelectionChanged and
 * Checked/Unchecked handlers are removed while controls are set in code and added back afterwards,
 * so showing stored values does not run the user handlers. Closing either hides the window or
 * confirms, holds the close, stops background work and timers, then calls Shutdown, and OnClosed
 * releases events, the tray icon and counters. SizeChanged switches the tab bar and help tab
 * between compact and full layouts at fixed widths.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace IxnoVio
{
    public partial class MainWindow : Window
    {
        #region startup function

        // "first start" page
        private async void RunFirstSetup()
        {
            // The tab control is hidden and disabled, and the first-setup page is shown, so only
            // the setup page takes input while setup is pending.
            App.LogMessage("[AppStart] First app start -> going into setup");

            tabControl.Visibility = Visibility.Collapsed;
            tabControl.IsEnabled = false;
            scrollviewer_firstsetup_landingpage.Visibility = Visibility.Visible;
            scrollviewer_firstsetup_landingpage.IsEnabled = true;

            // The handler is removed before SelectedIndex is set from the saved language code and
            // added back after the loop. Restoring the saved choice therefore does not run the
            // handler as if the user had picked a language.
            LanguageSelector_Firstsetup.SelectionChanged -= LanguageSelector_Firstsetup_SelectionChanged;

            // Set the app's language-selector index
            string appLangCode = IniFileHandler.Var_AppLangCode;

            // Looks for the item whose Tag string equals the saved code and stops at the first
            // match. If no item matches, SelectedIndex keeps its previous value.
            for (int i = 0; i < LanguageSelector_Firstsetup.Items.Count; i++)
            {
                ComboBoxItem item = LanguageSelector.Items[i] as ComboBoxItem;
                if (item != null && (string)item.Tag == appLangCode)
                {
                    LanguageSelector_Firstsetup.SelectedIndex = i;
                    break;
                }
            }

            LanguageSelector_Firstsetup.SelectionChanged += LanguageSelector_Firstsetup_SelectionChanged;

            // A null Username becomes an empty text box rather than a null Text.
            if (Username != null)
            {
                username_input_firstsetup.Text = Username;
            }
            else
            {
                username_input_firstsetup.Text = "";
            }

            // The first-setup checkbox is changed only when online services are enabled, and its
            // handlers are removed around the assignment. When the service is disabled, the
            // checkbox keeps whatever state it already had.
            if (IniFileHandler.var_online_services_enabled)
            {
                App.LogMessage("[AppStart] OnlineServices are active, activating OnlineServices checkbox at FirstSetup");
                Tb_settings_content_enable_online_services_checkbox_firstsetup.Checked -= Tb_settings_content_enable_online_services_checkbox_Checked;
                Tb_settings_content_enable_online_services_checkbox_firstsetup.Unchecked -= Tb_settings_content_enable_online_services_Unchecked;

                Tb_settings_content_enable_online_services_checkbox_firstsetup.IsChecked = true;

                Tb_settings_content_enable_online_services_checkbox_firstsetup.Checked += Tb_settings_content_enable_online_services_checkbox_Checked;
                Tb_settings_content_enable_online_services_checkbox_firstsetup.Unchecked += Tb_settings_content_enable_online_services_Unchecked;
            }

            // The flag is false while the fade-in runs and becomes true only after the awaited
            // animation finishes, so other code can tell whether the intro is still playing.
            PlayedFirstSetupAnimation = false;

            // Set the app's individual theme selector index, which differs on Windows 11
            if (App.Instance.Var_WindowsVersionName.StartsWith("Microsoft Windows 11"))
            {
                // Windows 11 is detected only by the "Microsoft Windows 11" prefix of
                // Var_WindowsVersionName. Every other name, Windows 10 included, takes the else
                // branch and gets index 8.
                ComboBox_theme.SelectedIndex = 16;
            }
            else
            {
                ComboBox_theme.SelectedIndex = 8;
            }

            // If not windows 11 then remove the unsupported element from combobox
            if (!App.Instance.Var_WindowsVersionName.StartsWith("Microsoft Windows 11"))
            {
                // The count check keeps RemoveAt from throwing when the list has 16 or fewer
                // items. The item at index 16 is dropped only off Windows 11, after SelectedIndex
                // was already set to 8, which lies below the removed item.
                if (ComboBox_theme.Items.Count > 16)
                {
                    ComboBox_theme.Items.RemoveAt(16);
                }
            }

            // Because this is async void, control returns to the caller at this await. The last
            // line runs on the UI thread once the animation completes.
            await Animations.FadeInAnimationWithCompletion(this);

            PlayedFirstSetupAnimation = true;
        }

        // After clicked "Save config and continue"
        private async void FinishConstructorAfterFirstSetup()
        {
            // Finishes startup after the first setup is saved. AppStartCompleted, set at the very
            // end, makes any later call skip the blocks that remove and add back the checkbox
            // handlers.
            App.LogMessage("[FinishConstructorAfterFirstSetup] Beginning");

            // If not windows 11 then remove the unsupported element from combobox
            if (!App.Instance.Var_WindowsVersionName.StartsWith("Microsoft Windows 11"))
            {
                // The index-16 theme item is removed before SelectedIndex is assigned, so the
                // saved Var_ThemeIndex is applied to the shortened list on systems other than
                // Windows 11.
                if (ComboBox_theme_settingstab.Items.Count > 16)
                {
                    ComboBox_theme_settingstab.Items.RemoveAt(16);
                }
            }

            // Set the app's individual theme selector index.
            ComboBox_theme_settingstab.SelectedIndex = IniFileHandler.Var_ThemeIndex;

            // If appstart is complete, then dont re-add already active eventhandler
            if (!AppStartCompleted)
            {
                // Both checkboxes lose their handlers before IsChecked is set from the config
                // below, so showing stored values does not run the user handlers. Once
                // AppStartCompleted is true, the handlers stay attached and are not removed again.
                Tb_settings_content_enable_online_services_checkbox.Checked -= Tb_settings_content_enable_online_services_checkbox_Checked;
                Tb_settings_content_enable_online_services_checkbox.Unchecked -= Tb_settings_content_enable_online_services_Unchecked;
                App.LogMessage("[AppStart] Disabled checked events for Online_services checkbox for upcoming var_online_services_enabled check");

                Tb_settings_content_autoappupdate_checkbox.Checked -= Tb_settings_content_autoappupdate_checkbox_Checked;
                Tb_settings_content_autoappupdate_checkbox.Unchecked -= Tb_settings_content_autoappupdate_checkbox_Unchecked;
                App.LogMessage("[AppStart] Disabled checked events for AutoUpdateCheck checkbox for upcoming var_online_services_enabled check");
            }

            // Full check online services checkbox and start timers if active in config
            if (IniFileHandler.var_online_services_enabled)
            {
                App.LogMessage("[AppStart] var_online_services_enabled is true");

                Tb_settings_content_enable_online_services_checkbox.IsChecked = true;
                App.LogMessage("[AppStart] Checked Online_services checkbox");

                // The auto-update checkbox can be used only while online services are on. The else
                // branch disables it.
                Tb_settings_content_autoappupdate_checkbox.IsEnabled = true;
                App.LogMessage("[AppStart] Enabled AutoUpdateCheck checkbox");

                // The update-check timer is started only when online services and AutoUpdateCheck
                // are both enabled.
                if (IniFileHandler.var_AutoUpdateCheck_enabled)
                {
                    App.LogMessage("[AppStart] AutoUpdateCheck enabled -> starting timer");
                    AutoUpdateCheck();
                }
                else
                {
                    App.LogMessage("[AppStart] AutoUpdateCheck disabled -> skip starting timer");
                }
            }
            else
            {
                App.LogMessage("[AppStart] var_online_services_enabled is false");

                Tb_settings_content_enable_online_services_checkbox.IsChecked = false;
                App.LogMessage("[AppStart] Unchecked Online_services checkbox");

                Tb_settings_content_autoappupdate_checkbox.IsChecked = false;
                App.LogMessage("[AppStart] Unchecked AutoUpdateCheck checkbox");

                // With online services off, a stored AutoUpdateCheck of true is switched off and
                // written back. Example: online false and AutoUpdateCheck true give a flag of
                // false, "False" written to the ini file, and the checkbox unchecked and disabled.
                if (IniFileHandler.var_AutoUpdateCheck_enabled)
                {
                    App.LogMessage("[AppStart] AutoUpdateCheck is not disabled already in settingsfile, disabling it now");
                    IniFileHandler.var_AutoUpdateCheck_enabled = false;
                    IniFileHandler.WriteIntoSettingsIni("AutoUpdateCheck", $"{IniFileHandler.var_AutoUpdateCheck_enabled}");
                    App.LogMessage("[AppStart] Done disabling AutoUpdateCheck in settingsfile");
                }

                Tb_settings_content_autoappupdate_checkbox.IsEnabled = false;
                App.LogMessage("[AppStart] Disabled AutoUpdateCheck checkbox");
            }

            // This runs after the branch above. In the offline case the flag is already false, so
            // it only repeats the unchecked state. In the online case it copies the stored flag to
            // the checkbox.
            if (IniFileHandler.var_AutoUpdateCheck_enabled)
            {
                Tb_settings_content_autoappupdate_checkbox.IsChecked = true;
            }
            else
            {
                Tb_settings_content_autoappupdate_checkbox.IsChecked = false;
            }

            // Checks complete -> re-add eventhandler
            if (!AppStartCompleted)
            {
                // Handlers are added back only on the first run, matching the earlier removal, so
                // each handler stays attached exactly once.
                Tb_settings_content_enable_online_services_checkbox.Checked += Tb_settings_content_enable_online_services_checkbox_Checked;
                Tb_settings_content_enable_online_services_checkbox.Unchecked += Tb_settings_content_enable_online_services_Unchecked;
                App.LogMessage("[AppStart] Enabled checked events for Online_services checkbox after var_online_services_enabled check");

                Tb_settings_content_autoappupdate_checkbox.Checked += Tb_settings_content_autoappupdate_checkbox_Checked;
                Tb_settings_content_autoappupdate_checkbox.Unchecked += Tb_settings_content_autoappupdate_checkbox_Unchecked;
                App.LogMessage("[AppStart] Enabled checked events for AutoUpdateCheck checkbox after var_online_services_enabled check");
            }

            // set comboboxes correct

            // Set the autostart selection from the current autostart state
            Tb_settings_content_appautostart_combobox.SelectionChanged -= Tb_settings_content_appautostart_combobox_SelectionChanged;
            // The combobox index is the numeric value of the AutoStartState enum, so the combobox
            // items must stay in the same order as the enum members.
            AutoStartState autoStartState = GetUserSettings.GetAutoStartState();
            Tb_settings_content_appautostart_combobox.SelectedIndex = (int)autoStartState;
            Tb_settings_content_appautostart_combobox.SelectionChanged += Tb_settings_content_appautostart_combobox_SelectionChanged;

            // Set the app's language-selector index
            LanguageSelector.SelectionChanged -= LanguageSelector_SelectionChanged;

            // Set the app's language-selector index
            string appLangCode = IniFileHandler.Var_AppLangCode;

            // This is the same Tag-to-code lookup as in first setup, applied to the settings-tab
            // selector. An unmatched code leaves the selection unchanged.
            for (int i = 0; i < LanguageSelector.Items.Count; i++)
            {
                ComboBoxItem item = LanguageSelector.Items[i] as ComboBoxItem;
                if (item != null && (string)item.Tag == appLangCode)
                {
                    LanguageSelector.SelectedIndex = i;
                    break;
                }
            }

            LanguageSelector.SelectionChanged += LanguageSelector_SelectionChanged;

            // Activate consoleLogging with devmode
            if (App.Var_DevModeEnabled)
            {
                // Dev mode turns console logging on and labels it as dev mode. If /logging is also
                // passed, the block below overwrites only the label, with the plain enabled text.
                App.LogMessage("[AppStart] Var_DevMode is true, activating ConsoleLogging");

                App.Var_ConsoleLoggingEnabled = true;
                // TryFindResource returns null for a missing key, so the English fallback after ??
                // is shown instead.
                txt_pcinfo_logginginfoContent.Text = Application.Current.TryFindResource("LoggingInfo_DevModeEnabled") as string ?? "Enabled (Dev-Mode)";
            }

            // Activate consoleLogging with a starting parameter
            if (App.Instance.CommandLineArgs.Contains("/logging"))
            {
                // Only the label text changes here. This block does not set
                // Var_ConsoleLoggingEnabled.
                txt_pcinfo_logginginfoContent.Text = (string)(Application.Current.TryFindResource("Text_Enabled") ?? "Enabled");
            }

            // Admin mode
            App.LogMessage("[AppStart] Check IsAppRunningAsAdmin");
            // When the app is not elevated, a notification is added whose link runs StartAsAdmin.
            // When it is elevated, the restart button is relabelled and disabled because the app
            // is already in admin mode.
            if (!IsRunAsAdmin())
            {
                Var_IsAppRunningAsAdmin = false;

                AddMessageWithLinkToNotificationPopup(
                    "AdminModeCheck",
                    WarningLevel.Info,
                    (App.AppName) + " " + (Application.Current.TryFindResource("AdminModeCheck_Message") as string ?? "is not running in administrator mode"),
                    Application.Current.TryFindResource("AdminModeCheck_Link") as string ?? "Restart in admin mode",
                    StartAsAdmin
                );
            }
            else
            {
                Var_IsAppRunningAsAdmin = true;
                Button_run_app_as_admin.Content = Application.Current.TryFindResource("Button_run_app_as_admin_Content") as string ?? "🔓 Admin mode";
                Button_run_app_as_admin.IsEnabled = false;
            }
            App.LogMessage("[AdminModeCheck] Is app running as admin: " + Var_IsAppRunningAsAdmin.ToString());

            if (Var_IsAppRunningAsAdmin)
            {
                // If Text_AdminMode is not found, the as-cast yields null, which concatenates as
                // an empty string, leaving " []" in the title.
                Title += " [" + (Application.Current.TryFindResource("Text_AdminMode") as string) + "]";
            }
            App.LogMessage($"[AppStart] Titlebar content is: \"{Title}\"");
            App.LogMessage("[AppStart] Finished setting titlebar");

            // Texts
            txtblock_dashboard_usageinfo_intervalinfo.Text += $" {Var_dashboard_interval_s}s";

            // These fill the dashboard and info texts. They run after the admin check so that
            // Title and the notification are already set.
            SetServerOSInfoTexts();
            SetDarkModeInfoTexts();
            SetDashboardUsername();

            Tb_settings_content_username_input.Text = IniFileHandler.Var_Dashboard_Username;

            // GetOnlineMessages runs on a thread-pool thread and is not awaited, so startup
            // continues at once. The discarded task means any exception from it is not observed
            // here.
            _ = Task.Run(() => GetOnlineMessages());

            // Local pc stuff
            App.LogMessage("[AppStart] Starting local pc monitoring");
            // Local monitoring starts after all settings controls have been set.
            StartLocalPCMonitoring();
            App.LogMessage("[AppStart] Finished starting local pc monitoring");

            // This is set last, so the handler-removal and add-back blocks above run only on the
            // first call.
            AppStartCompleted = true;
            App.LogMessage("[AppStart] App start completed");
        }

        #endregion

        #region window events

        #region window loaded

        /// <summary>
        /// MainWindowLoaded gates MainWindow_SizeChanged, which ignores resizes until this handler
        /// has run.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[MainWindow_Loaded] MainWindow loaded");

            MainWindowLoaded = true;

            // Window loaded -> Set correct theme
            ToggleDarkModeInApp(true);
        }

        #endregion 

        #region window closing

        /// <summary>
        /// This is an async void handler, so WPF reads e.Cancel as soon as the handler reaches its
        /// first await. The method therefore sets Cancel = true before awaiting, and it ends the
        /// app itself with Shutdown rather than through this close.
        /// </summary>
        private async void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Avoid multiple closing confirmations
            if (Var_isClosingConfirmed)
            {
                // Var_isClosingConfirmed is set before the awaits, so a second Closing event, such
                // as one raised while Shutdown closes windows, passes straight through without
                // asking again.
                return; // allow closing directly if we are already closing
            }

            // User clicked the close button and the "Keep running in background" option is enabled
            if (IniFileHandler.var_AppStayOpenInBackground_enabled == true)
            {
                // With background mode on, the close becomes a hide through ShowHideApp. Nothing
                // is stopped or saved on this path.
                e.Cancel = true;  // prevent window to closing
                ShowHideApp(); // minimize to tray

                App.LogMessage("[ClosingApplication] App stays active because var_AppStayOpenInBackground_enabled is true");
                return;
            }
            /* 
             * Checks if the app should be closed without asking. 
             * For example if quitwithoutasking is enabled, if app.xaml rises an exception, if expertmode is on or if the first startup wasn't finished
             */
            if (!(Var_CloseAppWithoutAsking_enabled == true ||
                App.QuitWithoutAskingHardException == true ||
                IniFileHandler.var_expertMode_enabled == true ||
                !IniFileHandler.var_FirstSetupDone))
            {
                // Normal close message
                string message = string.Format(Application.Current.TryFindResource("AppExit_Confirmation") as string ?? "Should {0} really be closed?", App.AppName);

                // Show confirmation dialog
                var result = App.MessageBoxHelper.Show(
                    message,
                    App.AppName,             // Title
                    MessageBoxButton.YesNo,  // Result options
                    MessageBoxImage.Question // Icon
                );

                // Only No cancels the close; any other result carries on with the shutdown steps.
                if (result == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return; // User canceled -> cancel closing
                }
            }

            Var_isClosingConfirmed = true; // Set flag to avoid duplicate confirmation

            // The close is held while the awaited stop steps run, because WPF regains control at
            // the first await below.
            e.Cancel = true; // Cancel default closing behavior

            App.LogMessage("[ClosingApplication] User requested to close application");

            // Save the current AdmiFile paths
            if(App.Var_AdmiFileEnabled)
            {
                // The AdmiFile paths are written before any task or timer is stopped, and only
                // when AdmiFile is enabled.
                AdmiFile_SaveCurrentPathsToIniFile();
            }

            // The order is: cancel background tasks, stop timers, run App cleanup, then Shutdown.
            await StopBackgroundTasksAsync();
            await StopAllTimersAsync();

            App.LogMessage("[ClosingApplication] All background tasks and timers stopped. Proceeding with window close");

            e.Cancel = false; // Allow actual closing

            App.Instance.Cleanup(); // Trigger app cleanup
            Application.Current.Shutdown(); // close
        }

        /// <summary>
        /// Cancels the shared _cancellationTokenSource on a thread-pool thread and logs the time
        /// taken. Cancel runs registered callbacks synchronously, so the logged duration includes
        /// them.
        /// </summary>
        private async Task StopBackgroundTasksAsync()
        {
            await MeasureActionDurationAsync(async () =>
            {
                await Task.Run(() =>
                {
                    _cancellationTokenSource.Cancel();
                });
            }, "[ClosingApplication] Background tasks stopped");
        }

        /// <summary>
        /// The stopwatch is stopped and the duration logged in finally, so the line is written even
        /// when the action throws, and the exception still reaches the caller. Example log:
        /// "[ClosingApplication] Background tasks stopped. Duration: 0.42 milliseconds".
        /// </summary>
        private async Task MeasureActionDurationAsync(Func<Task> action, string logMessage)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();

            try
            {
                await action();
            }
            finally
            {
                stopwatch.Stop();
                App.LogMessage($"{logMessage}. Duration: {stopwatch.Elapsed.TotalMilliseconds} milliseconds");
            }
        }

        #region window closed

        /// <summary>
        /// When SkipFunctions is true, all cleanup is skipped. Because the method is async void,
        /// base.OnClosed runs only after the awaited steps finish.
        /// </summary>
        protected override async void OnClosed(EventArgs e)
        {
            if (!SkipFunctions)
            {
                await UnsubscribeFromEventsAsync();
                await DisposeTrayIconIfActiveAsync();
                DisposePerformanceCountersAndResources();
            }

            base.OnClosed(e);
        }

        /// <summary>
        /// Each resource is released in its own try, so one failure is logged without stopping the
        /// others. The counter and timer fields are set to null afterwards, so the ?. calls skip
        /// them on any later pass.
        /// </summary>
        private void DisposePerformanceCountersAndResources()
        {
            try
            {
                Counter_cpuCounter?.Dispose();
                Counter_cpuCounter = null;
                App.LogMessage("[OnClosed] Counter_cpuCounter disposed");
            }
            catch (Exception ex)
            {
                App.LogMessage("[OnClosed] ERROR disposing Counter_cpuCounter: " + ex.Message);
            }

            try
            {
                Counter_availmemoryCounter?.Dispose();
                Counter_availmemoryCounter = null;
                App.LogMessage("[OnClosed] Counter_availmemoryCounter disposed");
            }
            catch (Exception ex)
            {
                App.LogMessage("[OnClosed] ERROR disposing Counter_availmemoryCounter: " + ex.Message);
            }

            try
            {
                // Stop comes before Dispose so the timer schedules no further Elapsed events while
                // it is being released.
                Timer_batteryTimer?.Stop();
                Timer_batteryTimer?.Dispose();
                Timer_batteryTimer = null;
                App.LogMessage("[OnClosed] Timer_batteryTimer disposed");
            }
            catch (Exception ex)
            {
                App.LogMessage("[OnClosed] ERROR disposing Timer_batteryTimer: " + ex.Message);
            }

            try
            {
                _cancellationTokenSource?.Dispose();
                App.LogMessage("[OnClosed] _cancellationTokenSource disposed");
            }
            catch (Exception ex)
            {
                App.LogMessage("[OnClosed] ERROR disposing _cancellationTokenSource: " + ex.Message);
            }
        }

        private async Task UnsubscribeFromEventsAsync()
        {
            // All four removals run on a thread-pool thread. Each goes through TryUnsubscribe, so
            // one throwing removal is logged and the rest still run.
            await Task.Run(() =>
            {
                // DisplaySettingsChanged is a static event, so removing the handler drops the
                // static publisher's reference to this window.
                TryUnsubscribe(() => SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged, "DisplaySettingsChanged");
                TryUnsubscribe(() => AppUpdateManager.UpdateResultEvent -= UpdateUIWithAppUpdateResult, "UpdateResultEvent");
                TryUnsubscribe(() => iniFileHandler.ThemeIndexChanged -= IniFileHandler_ThemeIndexChanged, "ThemeIndexChanged");
                TryUnsubscribe(() => this.SizeChanged -= MainWindow_SizeChanged, "SizeChanged");
            });
        }

        /// <summary>
        /// Runs one removal and logs success, or logs only the exception message on failure.
        /// Exceptions never leave this method.
        /// </summary>
        private void TryUnsubscribe(Action unsubscribeAction, string eventName)
        {
            try
            {
                unsubscribeAction();
                App.LogMessage($"[OnClosed] Successfully unsubscribed from {eventName}");
            }
            catch (Exception ex)
            {
                App.LogMessage($"[OnClosed] ERROR: Could not unsubscribe from {eventName}:\n{ex.Message}");
            }
        }

        private async Task DisposeTrayIconIfActiveAsync()
        {
            // Var_notifyIcon is touched only while TrayIconActive is true. A dispose failure is
            // logged and the close continues.
            if (TrayIconActive)
            {
                await Task.Run(() =>
                {
                    try
                    {
                        Var_notifyIcon.Dispose();
                        App.LogMessage("[OnClosed] Tray icon successfully disposed");
                    }
                    catch (Exception ex)
                    {
                        App.LogMessage("[OnClosed] ERROR: Could not dispose tray icon: " + ex.Message);
                    }
                });
            }
        }

        #endregion

        /// <summary>
        /// Timers are stopped one after another in this fixed order. StopTimerAsync returns a
        /// completed task, so each await finishes at once and nothing runs concurrently.
        /// </summary>
        private async Task StopAllTimersAsync()
        {
            await StopTimerAsync(Timer_disk, "Timer_disk");
            await StopTimerAsync(Timer_ram, "Timer_ram");
            await StopTimerAsync(Timer_cpu, "Timer_cpu");
            await StopTimerAsync(Timer_currentTime, "Timer_currentTime");
            await StopTimerAsync(Timer_AutoUpdateCheck, "Timer_AutoUpdateCheck");
            await StopTimerAsync(Timer_autoSwitchDarkModeTimer, "Timer_autoSwitchDarkModeTimer");
            await StopTimerAsync(Timer_AutoSetDisplayBrightness, "Timer_AutoSetDisplayBrightness");
            await StopTimerAsync(Timer_batteryTimer, "Timer_batteryTimer"); // System.Timers.Timer
            await StopTimerAsync(Timer_PowerScheme, "Timer_PowerScheme"); // DispatcherTimer
        }

        /// <summary>
        /// Chooses the branch by runtime type. A System.Timers.Timer is stopped and disposed. A
        /// DispatcherTimer is only stopped, through the application dispatcher that owns the UI
        /// thread. Null or any other type is logged as skipped. Example: Timer_PowerScheme takes
        /// the DispatcherTimer branch.
        /// </summary>
        private Task StopTimerAsync(object timer, string timerName)
        {
            if (timer is System.Timers.Timer systemTimer)
            {
                systemTimer.Stop();
                systemTimer.Dispose();
                App.LogMessage($"[StopAllTimers] Timer '{timerName}' (System.Timers.Timer) stopped and disposed");
            }
            else if (timer is DispatcherTimer dispatcherTimer)
            {
                Application.Current.Dispatcher.Invoke(() => dispatcherTimer.Stop());
                App.LogMessage($"[StopAllTimers] Timer '{timerName}' (DispatcherTimer) stopped");
            }
            else
            {
                App.LogMessage($"[StopAllTimers] Timer '{timerName}' not running -> skipped");
            }

            return Task.CompletedTask;
        }

        #endregion

        #endregion

        #region window sizechanged

        /// <summary>
        /// Before Loaded, resizes are ignored. Var_isLayoutUpdating blocks re-entry while the two
        /// update methods run, and it is cleared in finally so an exception cannot leave it set.
        /// </summary>
        private void MainWindow_SizeChanged(object sender, EventArgs e)
        {
            // Do nothing until the main window has fully loaded
            if (!MainWindowLoaded)
            {
                return;
            }

            if (Var_isLayoutUpdating)
            {
                return; // Prevent multiple simultaneous updates
            }

            Var_isLayoutUpdating = true;

            try
            {
                // Update the UI layout based on the new window size
                UpdateUIForWindowSize();
                EnhancedUpdateUIForWindowSize();
            }
            finally
            {
                Var_isLayoutUpdating = false; // Reset the flag
            }
        }
        private void UpdateUIForWindowSize()
        {
            // Below 675 device-independent units of ActualWidth, the tab bar goes compact and
            // vertical. At 675 or more it is restored. Example: 674 gives the compact layout, 675
            // the horizontal one.
            double minWidthForHorizontal = 675; // Minimum width required to display tabs horizontally

            if (this.ActualWidth < minWidthForHorizontal)
            {
                // Switch to vertical layout
                SidebarState.SetIsCompact(tabControl, true);
                dashboard_app_title.Visibility = Visibility.Collapsed;

                // Tab header widths change, to 20 when compact and 95 when full, only when
                // App.ChangeTabBarButtonWidthAtDecreasedWindowSize is set.
                if (App.ChangeTabBarButtonWidthAtDecreasedWindowSize)
                {
                    UpdateContentSiteWidthForAll(tabControl, 20); // Change width
                }

                // Orientation is assigned and logged only when it differs, so repeated resize
                // events do not repeat the change or the log line.
                if (stackpanel_tabbar_buttons_left.Orientation != Orientation.Vertical)
                {
                    stackpanel_tabbar_buttons_left.Orientation = Orientation.Vertical;
                    App.LogMessage("[UndoEnhancedUpdateUIForWindowSize] Changed Orientation of stackpanel_tabbar_buttons_left to Vertical");
                }

                if (stackpanel_tabbar_buttons_right.Orientation != Orientation.Vertical)
                {
                    stackpanel_tabbar_buttons_right.Orientation = Orientation.Vertical;
                    App.LogMessage("[EnhancedUpdateUIForWindowSize] Changed Orientation of stackpanel_tabbar_buttons_right to Vertical");
                }
            }
            else
            {
                UndoUpdateUIForWindowSize();
            }
        }

        /// <summary>
        /// This runs on every resize at or above the threshold. It is idempotent: the sidebar
        /// state, visibility and widths are simply set again, and orientation changes only when
        /// needed.
        /// </summary>
        private void UndoUpdateUIForWindowSize()
        {
            // Revert to original layout with horizontal tabs
            SidebarState.SetIsCompact(tabControl, false);
            dashboard_app_title.Visibility = Visibility.Visible;

            if (App.ChangeTabBarButtonWidthAtDecreasedWindowSize)
            {
                UpdateContentSiteWidthForAll(tabControl, 95);
            }

            if (stackpanel_tabbar_buttons_left.Orientation != Orientation.Horizontal)
            {
                stackpanel_tabbar_buttons_left.Orientation = Orientation.Horizontal;
                App.LogMessage("[UndoEnhancedUpdateUIForWindowSize] Changed Orientation of stackpanel_tabbar_buttons_left to Horizontal");
            }
            if (stackpanel_tabbar_buttons_right.Orientation != Orientation.Horizontal)
            {
                stackpanel_tabbar_buttons_right.Orientation = Orientation.Horizontal;
                App.LogMessage("[UndoEnhancedUpdateUIForWindowSize] Changed Orientation of stackpanel_tabbar_buttons_right to Horizontal");
            }
        }

        /// <summary>
        /// The help-tab threshold depends on AdmiFile: 1070 when it is enabled, 970 when not.
        /// Example: at width 1000 the help tab uses the row layout with AdmiFile and the column
        /// layout without it.
        /// </summary>
        private void EnhancedUpdateUIForWindowSize()
        {
            double minWidthForHorizontal;

            if (App.Var_AdmiFileEnabled)
            {
                minWidthForHorizontal = 1070;
            }
            else
            {
                minWidthForHorizontal = 970;
            }

            //Help content
            if (this.ActualWidth < minWidthForHorizontal)
            {
                // Switch to row layout
                helprow1.Height = new GridLength(1, GridUnitType.Auto);
                // Columns 1 and 2 shrink to zero and the version-info grid moves to row 1, column
                // 0, stacking it under the tabs info. The 700-unit MaxWidth limits are lifted so
                // both borders can span the width.
                helpcol1.Width = new GridLength(0);
                helpcol2.Width = new GridLength(0);

                helpcol0.MaxWidth = double.PositiveInfinity;

                Grid.SetRow(border_help_Versioninfo_grid, 1);     // Move to next row
                Grid.SetColumn(border_help_Versioninfo_grid, 0);  // Reset to first column

                border_help_Tabsinfo.MaxWidth = double.PositiveInfinity;
                border_help_Versioninfo.MaxWidth = double.PositiveInfinity;
                // Rebind width to match parent
                wrappanel_help_TabsAndVersioninfo.SetBinding(FrameworkElement.WidthProperty, new Binding("ActualWidth")
                {
                    ElementName = "border_help_aboutthisapp_grid"
                });
            }
            else
            {
                // Revert to original layout with columns
                UndoEnhancedUpdateUIForWindowSize();
            }
        }
        /// <summary>
        /// Reverses the row layout exactly. Row 1 collapses, column 1 becomes a 10-unit spacer,
        /// column 2 takes the star share, MaxWidth 700 is restored, and version info returns to row
        /// 0, column 2.
        /// </summary>
        private void UndoEnhancedUpdateUIForWindowSize()
        {
            // Revert to original layout with columns
            helprow1.Height = new GridLength(0);

            helpcol1.Width = new GridLength(10);
            helpcol2.Width = new GridLength(1, GridUnitType.Star);
            helpcol0.MaxWidth = 700;

            border_help_Tabsinfo.MaxWidth = 700;
            border_help_Versioninfo.MaxWidth = 700;

            // Row and column are reset together. Leaving either one at its stacked value would
            // place the version grid in the collapsed row or the spacer column.
            Grid.SetRow(border_help_Versioninfo_grid, 0);
            Grid.SetColumn(border_help_Versioninfo_grid, 2);

            // Remove the width binding again
            BindingOperations.ClearBinding(wrappanel_help_TabsAndVersioninfo, FrameworkElement.WidthProperty);
        }

        #endregion
    }
}
