#region used namespaces
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WinForms = System.Windows.Forms;
using Microsoft.Win32;

using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using Cursors = System.Windows.Input.Cursors;
using Image = System.Windows.Controls.Image;
using ComboBox = System.Windows.Controls.ComboBox;
using Label = System.Windows.Controls.Label;
using ListBox = System.Windows.Controls.ListBox;
using MessageBox = System.Windows.MessageBox;
using ProgressBar = System.Windows.Controls.ProgressBar;
using TabControl = System.Windows.Controls.TabControl;
using TabItem = System.Windows.Controls.TabItem;
using TextBox = System.Windows.Controls.TextBox;
using ToolTip = System.Windows.Controls.ToolTip;
using Timer = System.Timers.Timer;

#endregion

namespace IxnoVio
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region System open/close/minimize and first setup (language,theme,etc.) methods
        #region System FirstSetup methods
        /// <summary>
        /// In here the FirstSetup Explanation-Animation is started and afterwards the App-FirstSetup begins enabling the UI what the User can setup.
        /// </summary>
        private async void RunFirstSetup()
        {
            App.LogMessage("[AppStart] First app start -> going into setup");

            //switching from "old" UI to "new" FirstSetup UI
            tabControl.Visibility = Visibility.Collapsed;
            tabControl.IsEnabled = false;
            scrollviewer_firstsetup_landingpage.Visibility = Visibility.Visible;
            scrollviewer_firstsetup_landingpage.IsEnabled = true;

            //Setting Firstsetup-Page 0 things from what was selected in settingsfile or detected at load/first start up
            //- Language
            //- Username
            //- Online-Services
            //- Window-Theme

            //Language
            LanguageSelector_Firstsetup.SelectionChanged -= LanguageSelector_Firstsetup_SelectionChanged;
            var language = IniFileHandler.Var_AppLangCode; //Get chosen language from settingsfile
            // If no item's Tag matches the saved code, the selection stays where it was.
            for (int i = 0; i < LanguageSelector_Firstsetup.Items.Count; i++)
            {
                if (LanguageSelector_Firstsetup.Items[i] is ComboBoxItem cbi && (string)cbi.Tag == language)
                {
                    LanguageSelector_Firstsetup.SelectedIndex = i; //Change language based on settingsfile
                    break;
                }
            }
            LanguageSelector_Firstsetup.SelectionChanged += LanguageSelector_Firstsetup_SelectionChanged;
            //Language

            //Username
            username_input_firstsetup.Text = Username ?? ""; //Set username_input to at app start detected username
            //Username

            //Online-Services
            if (IniFileHandler.var_online_services_enabled)
            {
                App.LogMessage("[AppStart] OnlineServices are active, activating OnlineServices checkbox at FirstSetup");

                // Both handlers are detached so that ticking the box to mirror the settings file
                // does not run the enable logic again.
                Tb_settings_content_enable_online_services_checkbox_firstsetup.Checked -= Tb_settings_content_enable_online_services_checkbox_Checked;
                Tb_settings_content_enable_online_services_checkbox_firstsetup.Unchecked -= Tb_settings_content_enable_online_services_Unchecked;

                Tb_settings_content_enable_online_services_checkbox_firstsetup.IsChecked = true;

                Tb_settings_content_enable_online_services_checkbox_firstsetup.Checked += Tb_settings_content_enable_online_services_checkbox_Checked;
                Tb_settings_content_enable_online_services_checkbox_firstsetup.Unchecked += Tb_settings_content_enable_online_services_Unchecked;
            }
            //Online-Services

            //Window-Theme
            PlayedFirstSetupAnimation = false;
            //if we are running on Win11 in 24H2 then set another theme as default because of having that brighter livery at titlebar with dark mode enabled and white window theme selected
            if (App.Instance.Var_WindowsVersionName.StartsWith("Microsoft Windows 11"))
            {
                // Index 16 is the Win11-only theme entry; on other systems that entry is removed
                // right below, so only index 8 is valid there and the removal must stay after this
                // selection.
                ComboBox_theme.SelectedIndex = 16; //Window-Theme -> Adwaita light as default on Win11 machines
            }
            else
            {
                ComboBox_theme.SelectedIndex = 8; //Window-Theme -> 7642 Theme as default since vista white by default on Win11 got changed
            }
            // Removing index 16 shifts every later theme down by one, so stored theme indexes
            // above 16 only match the list on Win11 machines.
            if (!App.Instance.Var_WindowsVersionName.StartsWith("Microsoft Windows 11"))
            {
                if (ComboBox_theme.Items.Count > 16)
                {
                    //Needs to be removed if not on Win11, else the app would not run at start because every item would be shifted by 1. The 16 is the index of the Adwaita_light theme (only enabled if machine runs Win11)
                    ComboBox_theme.Items.RemoveAt(16);
                }
            }
            //Window-Theme
            //Setting Firstsetup-Page 0 things from what was selected in settingsfile or detected at load/first start up

            //Last things here
            await Animations.FadeInAnimationWithCompletion(this);
            // Set only after the awaited fade-in, so code checking this flag sees true only once
            // the animation is done.
            PlayedFirstSetupAnimation = true;
            //Last things here
        }

        /// <summary>
        /// This method starts the final updating methods after FirstSetup is completed.
        /// </summary>
        private async void FinishConstructorAfterFirstSetup()
        { 
            App.LogMessage("[FinishConstructorAfterFirstSetup] Beginning");

            if (!App.Instance.Var_WindowsVersionName.StartsWith("Microsoft Windows 11"))
            {
                if (ComboBox_theme_settingstab.Items.Count > 16)
                {
                    //Needs to be removed if not on Win11, else the app would not run at start because every item would be shifted by 1. The 16 is the index of the Adwaita_light theme (only enabled if machine runs Win11)
                    ComboBox_theme_settingstab.Items.RemoveAt(16);
                }
            }
            // Assigned after the Win11-only entry is removed, so the stored index matches the list
            // as shown; on other systems an index of 16 selects nothing.
            ComboBox_theme_settingstab.SelectedIndex = IniFileHandler.Var_ThemeIndex; //ONLY USED A FIRST FETCH AFTER THAT AT UpdateNightlySettingsComponents() and FileWatcher!!!

            // Events are detached only on the first run; AppStartCompleted is set to true at the
            // end of this method, so on a later call the checkbox changes below run their
            // handlers.
            if (!AppStartCompleted)
            {
                Tb_settings_content_enable_online_services_checkbox.Checked -= Tb_settings_content_enable_online_services_checkbox_Checked;
                Tb_settings_content_enable_online_services_checkbox.Unchecked -= Tb_settings_content_enable_online_services_Unchecked;
                App.LogMessage("[AppStart] Disabled checked events for Online_services checkbox for upcoming var_online_services_enabled check");

                Tb_settings_content_autoappupdate_checkbox.Checked -= Tb_settings_content_autoappupdate_checkbox_Checked;
                Tb_settings_content_autoappupdate_checkbox.Unchecked -= Tb_settings_content_autoappupdate_checkbox_Unchecked;
                App.LogMessage("[AppStart] Disabled checked events for AutoUpdateCheck checkbox for upcoming var_online_services_enabled check");
            }
            //we can only use update stuff if OnlineServices is configured, so we need to check this here
            //because here is the first point we can be sure the settingsfile is already created and alive
            if (IniFileHandler.var_online_services_enabled)
            {
                App.LogMessage("[AppStart] var_online_services_enabled is true");

                Tb_settings_content_enable_online_services_checkbox.IsChecked = true;
                App.LogMessage("[AppStart] Checked Online_services checkbox");

                Tb_settings_content_autoappupdate_checkbox.IsEnabled = true;
                App.LogMessage("[AppStart] Enabled AutoUpdateCheck checkbox");

                //starting auto update check if wish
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

                // The Checked and Unchecked handlers are detached during start-up, so this only
                // changes the box and no timer logic runs.
                Tb_settings_content_autoappupdate_checkbox.IsChecked = false; //maybe triggering checked event also stops the timer, so this is the most correct!! Don't worry, we disabled the Checked events for now
                App.LogMessage("[AppStart] Unchecked AutoUpdateCheck checkbox");

                // Automatic update checks depend on online services, so a stored true is turned
                // off and written back to keep the settings file consistent.
                if (IniFileHandler.var_AutoUpdateCheck_enabled)
                {
                    App.LogMessage("[AppStart] AutoUpdateCheck is not disabled already in settingsfile, disabling it now");

                    IniFileHandler.var_AutoUpdateCheck_enabled = false;
                    IniFileHandler.WriteIntoSettingsIni("AutoUpdateCheck", $"{IniFileHandler.var_AutoUpdateCheck_enabled}"); //Saving change to settingsfile
                    App.LogMessage("[AppStart] Done disabling AutoUpdateCheck in settingsfile");
                }

                Tb_settings_content_autoappupdate_checkbox.IsEnabled = false;
                App.LogMessage("[AppStart] Disabled AutoUpdateCheck checkbox");
            }
            // This runs after the branch above, so with online services off the flag is already
            // false and the box ends unchecked.
            if (IniFileHandler.var_AutoUpdateCheck_enabled)
            {
                Tb_settings_content_autoappupdate_checkbox.IsChecked = true;

            }
            else
            {
                Tb_settings_content_autoappupdate_checkbox.IsChecked = false;
            }
            //we can only use update stuff if OnlineServices is configured, so we need to check this here

            if (!AppStartCompleted)//We check this here so that the checked events get enabled after the var_online_services_enabled check again!!
            {
                Tb_settings_content_enable_online_services_checkbox.Checked += Tb_settings_content_enable_online_services_checkbox_Checked;
                Tb_settings_content_enable_online_services_checkbox.Unchecked += Tb_settings_content_enable_online_services_Unchecked;
                App.LogMessage("[AppStart] Enabled checked events for Online_services checkbox after var_online_services_enabled check");

                Tb_settings_content_autoappupdate_checkbox.Checked += Tb_settings_content_autoappupdate_checkbox_Checked;
                Tb_settings_content_autoappupdate_checkbox.Unchecked += Tb_settings_content_autoappupdate_checkbox_Unchecked;
                App.LogMessage("[AppStart] Enabled checked events for AutoUpdateCheck checkbox after var_online_services_enabled check");
            }

            //AppAutoStart
            Tb_settings_content_appautostart_combobox.SelectionChanged -= Tb_settings_content_appautostart_combobox_SelectionChanged;
            AutoStartState autoStartState = GetUserSettings.GetAutoStartState();
            // The enum value is used directly as the combobox index, so the item order must match
            // the AutoStartState order.
            Tb_settings_content_appautostart_combobox.SelectedIndex = (int)autoStartState;
            Tb_settings_content_appautostart_combobox.SelectionChanged += Tb_settings_content_appautostart_combobox_SelectionChanged;
            //AppAutoStart

            LanguageSelector.SelectionChanged -= LanguageSelector_SelectionChanged;
            var language = IniFileHandler.Var_AppLangCode; //Get chosen language from settingsfile
            for (int i = 0; i < LanguageSelector.Items.Count; i++)
            {
                if (LanguageSelector.Items[i] is ComboBoxItem cbi && (string)cbi.Tag == language)
                {
                    LanguageSelector.SelectedIndex = i; //Change language based on settingsfile
                    break;
                }
            }
            LanguageSelector.SelectionChanged += LanguageSelector_SelectionChanged;

            //Activate logging if wished
            if (App.Var_DevModeEnabled)
            {
                App.LogMessage("[AppStart] Var_DevMode is true, activating ConsoleLogging");
                App.Var_ConsoleLoggingEnabled = true;
                txt_pcinfo_logginginfoContent.Text = Application.Current.TryFindResource("LoggingInfo_DevModeEnabled") as string ?? "Enabled (Dev-Mode)";
            }

            // This only changes the label; console logging itself is switched on elsewhere.
            if (App.Instance.CommandLineArgs.Contains("/logging"))
            {
                txt_pcinfo_logginginfoContent.Text = (string)(Application.Current.TryFindResource("Text_Enabled") ?? "Enabled");
            }

            //Check app config Administrator state and restart as admin if wished.
            App.LogMessage("[AppStart] Check IsAppRunningAsAdmin");
            // When not elevated, a notification offers a restart through StartAsAdmin; when
            // elevated, the button is disabled because it has nothing left to do.
            if (!IsRunAsAdmin())
            {
                Var_IsAppRunningAsAdmin = false;
                AddMessageWithLinkToNotificationPopup("AdminModeCheck", WarningLevel.Info, App.AppName + " " + (Application.Current.TryFindResource("AdminModeCheck_Message") as string ?? "is not running in administrator mode"), Application.Current.TryFindResource("AdminModeCheck_Link") as string ?? "Restart in admin mode", StartAsAdmin);
            }
            else
            {
                Var_IsAppRunningAsAdmin = true;
                Button_run_app_as_admin.Content = Application.Current.TryFindResource("Button_run_app_as_admin_Content") as string ?? "🔓 Admin mode";
                Button_run_app_as_admin.IsEnabled = false;
            }

            App.LogMessage("[AdminModeCheck] Is app running as admin: " + Var_IsAppRunningAsAdmin);

            if (Var_IsAppRunningAsAdmin)
            {
                // If the resource is missing, the title gets empty brackets.
                Title = Title + $@" [{Application.Current.TryFindResource("Text_AdminMode") as string}]";
            }

            App.LogMessage($"[AppStart] Titlebar content is: \"{Title}\"");
            App.LogMessage($"[AppStart] Finished setting titlebar");

            // This appends to the existing text, so calling it more than once repeats the
            // interval.
            txtblock_dashboard_usageinfo_intervalinfo.Text += $" {Var_dashboard_interval_s}s";

            SetServerOSInfoTexts(); //What Windows Version is running
            SetDarkModeInfoTexts();
            SetDashboardUsername();
            Tb_settings_content_username_input.Text = IniFileHandler.Var_Dashboard_Username;

            //Check online messages of developer and load "System-Data" back to memory if available in its settingsfile we pull while runtime
            Task.Run(() => GetOnlineMessages());

            //Get system information and monitor if user wished
            App.LogMessage("[AppStart] Starting local pc monitoring");
                // AppStartCompleted is set only after monitoring has been started.
                StartLocalPCMonitoring();
            App.LogMessage("[AppStart] Finished starting local pc monitoring");

            AppStartCompleted = true;
            App.LogMessage("[AppStart] App start completed");
        }
        #endregion

        //Waiting for window to load completely to catch user actions and prevent even earlier errors
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[MainWindow_Loaded] MainWindow loaded");
            // Size-change handling does nothing until this flag is set.
            MainWindowLoaded = true;

            //Set dark mode as app-wide style
            ToggleDarkModeInApp(true);
        }

        //On app closing, do what needs to be done - This should set the app into a "closing" mode so it can prepare for being closed or asking if that's wished
        #region System MainWindow_Closing/Close/Stop methods
        private async void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // The second Close call made by Shutdown arrives here; returning without setting
            // Cancel lets the window close.
            if (Var_isClosingConfirmed)
                return; //Skip all functions because was already confirmed and runs right now

            // Closing only hides the window to the tray, so the app keeps running.
            if (IniFileHandler.var_AppStayOpenInBackground_enabled)
            {
                e.Cancel = true;
                ShowHideApp();
                App.LogMessage("[ClosingApplication] App stays active because var_AppStayOpenInBackground_enabled is true");
                return;
            }

            // A confirmation is asked only when none of these bypasses apply and first setup is
            // finished.
            if (!Var_CloseAppWithoutAsking_enabled //If force close is not active
                && !App.QuitWithoutAskingHardException //If hard exception has not been activated (Only in F12+F10 App restart, dev-mode, quick action items)
                && !IniFileHandler.var_expertMode_enabled //If App ExpertMode is deactivated
                && IniFileHandler.var_FirstSetupDone) //If FirstSetup is finished
            {
                //return to program if wished
                if (App.MessageBoxHelper.Show(string.Format(Application.Current.TryFindResource("AppExit_Confirmation") as string ?? "Should {0} really be closed?", App.AppName),
                                    App.AppName,
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }

            // The flag is set before the awaits below so that a close request arriving meanwhile
            // returns right away.
            Var_isClosingConfirmed = true; 
            // Closing is cancelled for now because the awaits below give control back before
            // cleanup has finished; shutdown is started by hand at the end.
            e.Cancel = true; //We are doing a WindowClosing process ourselves

            App.LogMessage("[ClosingApplication] User requested to close application");

            //Save current paths to settings file if wished
            if (App.Var_AdmiFileEnabled)
            {
                AdmiFile_SaveCurrentPathsToIniFile();
            }

            //This will stop all running timers/background tasks
            await StopBackgroundTasksAsync();
            // Background work is cancelled before the timers are stopped.
            await StopAllTimersAsync();

            App.LogMessage("[ClosingApplication] All background tasks and timers stopped. Proceeding with window close");

            //UI not needed any more
            e.Cancel = false; 

            //Application cleanup
            App.Instance.Cleanup();
            // Shutdown closes the window again; Var_isClosingConfirmed lets that call pass
            // straight through.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Cancelling background tasks on app closing, so they are not crashing because app is closed while task is running
        /// </summary>
        private async Task StopBackgroundTasksAsync()
        {
            // Cancel runs on a thread-pool thread; the wrapper only adds a duration log line.
            await MeasureActionDurationAsync(async () => { await Task.Run(() => _cancellationTokenSource.Cancel()); }, "[ClosingApplication] Background tasks stopped");
        }

        /// <summary>
        /// This is used to measure the duration to find out if we need to make parts async or not
        /// Use it that way: await MeasureActionDurationAsync(DetectAudioControllersAndAddFunctions, "[AppStart] Measuring complete time for async method \"xyz\"");
        /// </summary>
        /// <param name="action">Method</param>
        /// <param name="logMessage">LogMessage to print out while debugging</param>
        private async Task MeasureActionDurationAsync(Func<Task> action, string logMessage)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            try
            {
                await action();
            }
            finally
            {
                // The duration is logged even if the action throws; the exception still reaches
                // the caller.
                stopwatch.Stop();
                App.LogMessage($"{logMessage}. Duration: {stopwatch.Elapsed.TotalMilliseconds} milliseconds");
            }
        }

        /// <summary>
        /// Called when app gets closed. We need to unsubscribe from events to prevent memory leaks
        /// and also stop all running timers.
        /// </summary>
        protected override async void OnClosed(EventArgs e)
        {
            // OnClosed is async void, so base.OnClosed runs only after both awaits have finished.
            if (!SkipFunctions)
            {
                await UnsubscribeFromEventsAsync();
                await DisposeTrayIconIfActiveAsync();
            }

            base.OnClosed(e);
        }

        /// <summary>
        /// Unsubscribes from events to prevent memory leaks.
        /// </summary>
        private async Task UnsubscribeFromEventsAsync()
        {
            // These removals run on a thread-pool thread, not the UI thread.
            await Task.Run(() =>
            {
                TryUnsubscribe(() => SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged, "DisplaySettingsChanged");
                TryUnsubscribe(() => AppUpdateManager.UpdateResultEvent -= UpdateUIWithAppUpdateResult, "UpdateResultEvent");
                TryUnsubscribe(() => iniFileHandler.ThemeIndexChanged -= IniFileHandler_ThemeIndexChanged, "ThemeIndexChanged");
                TryUnsubscribe(() => SizeChanged -= MainWindow_SizeChanged, "SizeChanged");
            });
        }

        /// <summary>
        /// Attempts to unsubscribe from an event and logs the result. Needed to prevent memory leaks!
        /// Try/Catch in store => maybe Exception occured
        /// Log in store => save anything
        /// </summary>
        private void TryUnsubscribe(Action unsubscribeAction, string eventName)
        {
            try
            {
                // A failing removal is logged and does not stop the remaining ones.
                unsubscribeAction();
                App.LogMessage($"[OnClosed] Successfully unsubscribed from {eventName}");
            }
            catch (Exception ex)
            {
                App.LogMessage($"[OnClosed] ERROR: Could not unsubscribe from {eventName}:\n{ex.Message}");
            }
        }

        /// <summary>
        /// Disposes tray icon if active. Needed for right handling of icon even if app is closed.
        /// </summary>
        private async Task DisposeTrayIconIfActiveAsync()
        {
            // Only disposed when the tray icon is active, so Var_notifyIcon is only touched in
            // that case.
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
                        App.LogMessage($"[OnClosed] ERROR: Could not dispose tray icon: {ex.Message}");
                    }
                });
            }
        }

        /// <summary>
        /// This stops all timers if app gets closed
        /// </summary>
        private async Task StopAllTimersAsync()
        {
            await StopTimerAsync(Timer_disk, nameof(Timer_disk));
            await StopTimerAsync(Timer_ram, nameof(Timer_ram));
            await StopTimerAsync(Timer_cpu, nameof(Timer_cpu));
            await StopTimerAsync(Timer_currentTime, nameof(Timer_currentTime));
            await StopTimerAsync(Timer_AutoUpdateCheck, nameof(Timer_AutoUpdateCheck));
            await StopTimerAsync(Timer_autoSwitchDarkModeTimer, nameof(Timer_autoSwitchDarkModeTimer));
            await StopTimerAsync(Timer_AutoSetDisplayBrightness, nameof(Timer_AutoSetDisplayBrightness));
            await StopTimerAsync(Timer_batteryTimer, nameof(Timer_batteryTimer));
            await StopTimerAsync(Timer_PowerScheme, nameof(Timer_PowerScheme));
        }

        /// <summary>
        /// Stops timer asynchronously and logs the result. Used to stop timers if app is closed.
        /// </summary>
        private Task StopTimerAsync(object timer, string timerName)
        {
            // This accepts any object because the timers are of different kinds; a null or unknown
            // type falls through to the skipped branch.
            if (timer is Timer sysTimer)
            {
                sysTimer.Stop();
                App.LogMessage($"[StopAllTimers] Timer '{timerName}' (System.Timers.Timer) stopped");
            }
            else if (timer is DispatcherTimer dispatcherTimer)
            {
                // A DispatcherTimer has to be stopped on its dispatcher thread, so the call is
                // marshalled with Invoke.
                Application.Current.Dispatcher.Invoke(() => dispatcherTimer.Stop());
                App.LogMessage($"[StopAllTimers] Timer '{timerName}' (DispatcherTimer) stopped");
            }
            else
            {
                App.LogMessage($"[StopAllTimers] Timer '{timerName}' not running -> skipped");
            }

            // All work above is synchronous; the Task is returned so callers can await it the same
            // way as the other steps.
            return Task.CompletedTask;
        }
        #endregion

        //This adds the logo instead text glyph and image to help tab
        #region System Create images
        /// <summary>
        /// Adds all necessary image to sources that use images instead of text
        /// (AppLogo 3,AddAppLogoImage)
        /// (AdmiFile-Logo,CreateMainWindowImages_AdmiFile_Logo)
        /// (Minolix_Logo,AddHelpTabContactImage)
        /// </summary>
        private void CreateMainWindowImages()
        {
            App.LogMessage("[CreateMainWindowImages] Beginning");
            AddAppLogoImage();
            CreateMainWindowImages_AdmiFile_Logo();
            AddHelpTabContactImage();
            App.LogMessage("[CreateMainWindowImages] Finished");
        }

        /// <summary>
        /// This will create an image with a rounded circle as shape to show the app logo at top left side of app window
        /// </summary>
        private void AddAppLogoImage()
        {
            try
            {
                App.LogMessage("[AddAppLogoImage] Beginning");
                // The same logo is added to three headers; a header whose Child is not a Grid is
                // logged and skipped.
                if (Tb_dashboard_border_header_applogo.Child is Grid grid) //this is for Dashboard
                {
                    Image appLogo3Image = new Image
                    {
                        Source = new BitmapImage(new Uri(_visibleData.AppIconPath)),
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,

                        RenderTransformOrigin = new Point(0.5, 0.5),
                        RenderTransform = new ScaleTransform(1.1, 1.1), // + 10% Icon Size
                    };
                    RenderOptions.SetBitmapScalingMode(appLogo3Image, BitmapScalingMode.HighQuality);
                    grid.Children.Add(appLogo3Image);
                }
                else
                {
                    App.LogMessage($"[AddAppLogoImage] No Grid found inside the Border");
                }

                if (tb_firstsetup_landingpage_wrappannel_border_header_applogo.Child is Grid grid1) //this is for FirstSetup Page 0 FirstPage
                {
                    Image appLogo3Image = new Image
                    {
                        Source = new BitmapImage(new Uri(_visibleData.AppIconPath)),
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,

                        RenderTransformOrigin = new Point(0.5, 0.5),
                        RenderTransform = new ScaleTransform(1.1, 1.1), // + 10% Icon Size
                    };
                    RenderOptions.SetBitmapScalingMode(appLogo3Image, BitmapScalingMode.HighQuality);
                    grid1.Children.Add(appLogo3Image);
                }
                else
                {
                    App.LogMessage($"[AddAppLogoImage] No Grid found inside the Border");
                }

                if (tb_firstsetup_settings_wrappannel_border_header_applogo.Child is Grid grid2) //this is for FirstSetup Page 1 SettingsPage
                {
                    Image appLogo3Image = new Image
                    {
                        Source = new BitmapImage(new Uri(_visibleData.AppIconPath)),
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,

                        RenderTransformOrigin = new Point(0.5, 0.5),
                        RenderTransform = new ScaleTransform(1.1, 1.1), // + 10% Icon Size
                    };
                    RenderOptions.SetBitmapScalingMode(appLogo3Image, BitmapScalingMode.HighQuality);
                    grid2.Children.Add(appLogo3Image);
                }
                else
                {
                    App.LogMessage($"[AddAppLogoImage] No Grid found inside the Border");
                }
            }
            catch (Exception ex)
            {
                App.LogMessage($"[AddAppLogoImage] ERROR while adding the app logo: {ex}");
            }
            finally
            {
                App.LogMessage("[AddAppLogoImage] Finished");
            }
        }


        /// <summary>
        /// This will create an image with a rounded circle as shape to show the AdmiFile logo at FileManager module button
        /// </summary>
        private void CreateMainWindowImages_AdmiFile_Logo()
        {
            try
            {
                App.LogMessage("[CreateMainWindowImages_AdmiFile_Logo] Beginning");
                Border border = new Border
                {
                    Width = 60,
                    Height = 60,
                    CornerRadius = new CornerRadius(50), // Half of height/width for circle
                    BorderBrush = _visibleData.Var_FreeFloatingText_Color,
                    BorderThickness = new Thickness(1.5),
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left, 
                    Margin = new Thickness(2),
                };

                Grid logoGrid = new Grid();
                Image image = new Image
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/Resources/AdmiFile_logo_ico.ico", UriKind.Absolute)),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,

                    RenderTransformOrigin = new Point(0.5, 0.5),
                    RenderTransform = new ScaleTransform(1.1, 1.1), // + 10% Icon Size
                };
                RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.HighQuality);
                logoGrid.Children.Add(image);

                border.Child = logoGrid;
                Tb_dashboard_wrappannel_FileManger_module_icon.Children.Add(border);
            }
            catch (Exception ex)
            {
                App.LogMessage($"[CreateMainWindowImages_AdmiFile_Logo] ERROR while adding image: {ex}");
            }
            finally
            {
                App.LogMessage("[CreateMainWindowImages_AdmiFile_Logo] Finished");
            }
        }



        /// <summary>
        /// This will create an image for Minolixs Logo and place it at the Help tab on "Contact us"
        /// It needs to be done through ImageBrush to really set the shape of .ico to rounded border. Otherwise the corners would be hidden.
        /// </summary>
        private void AddHelpTabContactImage()
        {
            try
            {
                App.LogMessage("[AddHelpTabContactImage] Beginning");
                // Stretch.Fill scales the icon to the background of the textblock.
                ImageBrush helpTabContactImage = new ImageBrush
                {
                    Stretch = Stretch.Fill,
                    ImageSource = new BitmapImage(new Uri("pack://application:,,,/Resources/logo_minolix_rndcorners.ico"))
                };
                RenderOptions.SetBitmapScalingMode(helpTabContactImage, BitmapScalingMode.HighQuality);

                textblock_contact_icon.Background = helpTabContactImage;
            }
            catch (Exception ex)
            {
                App.LogMessage($"[AddHelpTabContactImage] ERROR while adding image: {ex}");
            }
            finally
            {
                App.LogMessage("[AddHelpTabContactImage] Finished");
            }
        }
        #endregion

        //Resizing app to adjust view so user has everything on the display in a good size and position
        #region Window resize methods
        /// <summary>
        /// Modifies the logo3, tab-buttons and text in container buttons if the window size gets decreased a lot
        /// </summary>
        private void MainWindow_SizeChanged(object sender, EventArgs e)
        {
            // Size events can fire before the window has loaded, when the named elements are not
            // ready yet.
            if (!MainWindowLoaded)
            {
                return;
            }

            // Changing the layout can raise SizeChanged again; this guard stops the handler from
            // calling itself.
            if (Var_isLayoutUpdating) //We use this so the WindowSizeChanged event doesn't retrigger itself when we work with changing the window size
                return;

            Var_isLayoutUpdating = true;
            try
            {
                UpdateUIForWindowSize();
                EnhancedUpdateUIForWindowSize();
            }
            finally
            {
                // Reset in finally so that an exception in the layout code does not block all
                // later resizes.
                Var_isLayoutUpdating = false;
            }
        }

        private void UpdateUIForWindowSize()
        {
            // Below 675 px the sidebar goes compact and the tab-bar buttons are stacked
            // vertically.
            double minWidthThreshold = 675;
            if (ActualWidth < minWidthThreshold)
            {

                SidebarState.SetIsCompact(this.tabControl, true); //Set sidebar to compact mode to remove left sided space
                dashboard_app_title.Visibility = Visibility.Collapsed; //Hide app title on left sided sidebar
                // The ContentSite width is 20 in compact mode and 95 in normal mode.
                if (App.ChangeTabBarButtonWidthAtDecreasedWindowSize) UpdateContentSiteWidthForAll(this.tabControl, 20); //SideBar-Block is used every time to set the width of the block per Tab-Item



                //moving upper stackpanels bottom
                if (stackpanel_tabbar_buttons_left.Orientation != Orientation.Vertical) {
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

        private void UndoUpdateUIForWindowSize()
        {

            SidebarState.SetIsCompact(this.tabControl, false); //Set sidebar to normal sized mode to use left sided space
            dashboard_app_title.Visibility = Visibility.Visible; //Show app title on left sided sidebar
            if (App.ChangeTabBarButtonWidthAtDecreasedWindowSize) UpdateContentSiteWidthForAll(this.tabControl, 95); //SideBar-Block is used every time to set the width of the block per Tab-Item



            //moving upper stackpanels back to default
            if (this.stackpanel_tabbar_buttons_left.Orientation != Orientation.Horizontal)
            {
                stackpanel_tabbar_buttons_left.Orientation = System.Windows.Controls.Orientation.Horizontal;
                App.LogMessage("[UndoEnhancedUpdateUIForWindowSize] Changed Orientation of stackpanel_tabbar_buttons_left to Horizontal");
            }
            if (this.stackpanel_tabbar_buttons_right.Orientation != Orientation.Horizontal)
            {
                stackpanel_tabbar_buttons_right.Orientation = System.Windows.Controls.Orientation.Horizontal;
                App.LogMessage("[UndoEnhancedUpdateUIForWindowSize] Changed Orientation of stackpanel_tabbar_buttons_right to Horizontal");
            }
        }

        private void EnhancedUpdateUIForWindowSize()
        {
            double minWidthThresholdSoft;
            if (App.Var_AdmiFileEnabled)
            {
                // The two-column help layout needs 1070 px with AdmiFile enabled and 970 px
                // without it.
                minWidthThresholdSoft = 1070;
            }
            else
            {
                minWidthThresholdSoft = 970; //This is the optimum width after changes to the ui in general so the two columns are properly used
            }

            //Activating single-row layout if needed
            if (ActualWidth < minWidthThresholdSoft)
            {
                // Single-column layout: columns 1 and 2 shrink to 0 and the version box moves to
                // row 1, column 0.
                helprow1.Height = new GridLength(1, GridUnitType.Auto);
                helpcol1.Width = new GridLength(0);
                helpcol2.Width = new GridLength(0);
                helpcol0.MaxWidth = double.PositiveInfinity;
                Grid.SetRow(border_help_Versioninfo_grid, 1);
                Grid.SetColumn(border_help_Versioninfo_grid, 0);

                border_help_Tabsinfo.MaxWidth = double.PositiveInfinity;
                border_help_Versioninfo.MaxWidth = double.PositiveInfinity;

                // The wrap panel is bound to the width of the about grid; the undo path removes
                // this binding again.
                wrappanel_help_TabsAndVersioninfo.SetBinding(FrameworkElement.WidthProperty, new Binding("ActualWidth") { ElementName = "border_help_aboutthisapp_grid" });
            }
            else//New base-layout
            {
                UndoEnhancedUpdateUIForWindowSize();
            }
        }

        private void UndoEnhancedUpdateUIForWindowSize() //New base-layout
        {
            // Back to the two-column layout with 700 px caps; row 1 is set to 0 once the version
            // box moves back to column 2.
            helprow1.Height = new GridLength(0);
            helpcol1.Width = new GridLength(10);
            helpcol2.Width = new GridLength(1, GridUnitType.Star);
            helpcol0.MaxWidth = 700;

            border_help_Tabsinfo.MaxWidth = 700;
            border_help_Versioninfo.MaxWidth = 700;

            Grid.SetRow(border_help_Versioninfo_grid, 0);
            Grid.SetColumn(border_help_Versioninfo_grid, 2);

            BindingOperations.ClearBinding(wrappanel_help_TabsAndVersioninfo, WidthProperty);
        }

        /// <summary>
        /// This adapts all TabItems to decreased size but still usable
        /// </summary>
        private void UpdateContentSiteWidthForAll(TabControl tabControl, double newWidth)
        {
            foreach (var item in tabControl.Items)
            {
                if (item is TabItem tabItem && tabItem.Template != null)
                {
                    // ContentSite is only found once the template has been applied; tabs without
                    // it are skipped.
                    var contentSite = tabItem.Template.FindName("ContentSite", tabItem) as ContentPresenter;
                    if (contentSite != null)
                    {
                        contentSite.Width = newWidth;
                    }
                }
            }
        }
        #endregion

        // Width below which the compact usage-info layout is used
        private const double UsageInfoResponsiveBreakpoint = 900;

        private void Tb_dashboard_wrappannel_header_appupdate_border_all_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The usage-info layout switches at UsageInfoResponsiveBreakpoint based on this
            // border's new width, not the window's.
            if (e.NewSize.Width < UsageInfoResponsiveBreakpoint)
            {
                SetSmallUsageInfoLayout();
            }
            else
            {
                SetNormalUsageInfoLayout();
            }
        }
        #endregion
    }
}
