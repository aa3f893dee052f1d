/*
 * Supports the main window with four jobs: switching the usage-info strip between a compact and a
 * normal grid layout, running the first-setup pages, building the tray icon and its menu, and
 * starting local PC monitoring, including a battery timer on battery-powered machines. The tray
 * menu items are kept in fields so UpdateTrayIconTexts can relabel them later, and the Restart and
 * Exit paths dispose the tray icon before leaving. After a valid username is entered, the
 * first-setup handler writes the settings file and then calls FinishConstructorAfterFirstSetup.
 * SendTicketMail and the diagnostics dialog share GetTechnicalInfoText. CheckArgumentsMainWindow
 * reacts to command-line switches and can relaunch the app elevated or run the licence encryptor.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Media;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Forms = System.Windows.Forms;
using Drawing = System.Drawing;
using System.Management;
using IoPath = System.IO.Path;
using NIcon = System.Drawing.Icon;
using System.Windows.Input;
using System.Resources;
using Microsoft.Win32;
using System.ComponentModel;
using System.CodeDom;
using System.Net.NetworkInformation;

#pragma warning disable CA1416

namespace IxnoVio
{
    public partial class MainWindow : Window
    {

        /// <summary>
        /// The compact layout stacks the three items in rows 0 to 2, each spanning columns 1 to
        /// 3, between the label (column 0) and the right-side panel (column 4).
        /// </summary>
        private void SetSmallUsageInfoLayout()
        {
            Grid.SetColumn(Tb_dashboard_wrappanel_usageinfo_top_pctype, 1);
            Grid.SetColumnSpan(Tb_dashboard_wrappanel_usageinfo_top_pctype, 3);
            Grid.SetRow(Tb_dashboard_wrappanel_usageinfo_top_pctype, 0);

            Grid.SetColumn(Monitor_Brightness, 1);
            Grid.SetColumnSpan(Monitor_Brightness, 3);
            Grid.SetRow(Monitor_Brightness, 1);

            Grid.SetColumn(Dashboard_DarkMode_Stackpanel, 1);
            Grid.SetColumnSpan(Dashboard_DarkMode_Stackpanel, 3);
            Grid.SetRow(Dashboard_DarkMode_Stackpanel, 2);

            // Centring is set in both layout methods, so either one can be applied no matter which
            // layout was active before.
            Tb_dashboard_wrappanel_usageinfo_top_pctype.HorizontalAlignment = HorizontalAlignment.Center;
            Monitor_Brightness.HorizontalAlignment = HorizontalAlignment.Center;
            Dashboard_DarkMode_Stackpanel.HorizontalAlignment = HorizontalAlignment.Center;
        }

        /// <summary>
        /// Places the three items side by side in row 0, in columns 1, 2 and 3. Each span is reset
        /// to 1 here because the compact layout leaves a span of 3, and those wider cells would
        /// overlap their neighbours.
        /// </summary>
        private void SetNormalUsageInfoLayout()
        {
            Grid.SetColumn(Tb_dashboard_wrappanel_usageinfo_top_pctype, 1);
            Grid.SetColumnSpan(Tb_dashboard_wrappanel_usageinfo_top_pctype, 1);
            Grid.SetRow(Tb_dashboard_wrappanel_usageinfo_top_pctype, 0);

            Grid.SetColumn(Monitor_Brightness, 2);
            Grid.SetColumnSpan(Monitor_Brightness, 1);
            Grid.SetRow(Monitor_Brightness, 0);

            Grid.SetColumn(Dashboard_DarkMode_Stackpanel, 3);
            Grid.SetColumnSpan(Dashboard_DarkMode_Stackpanel, 1);
            Grid.SetRow(Dashboard_DarkMode_Stackpanel, 0);

            Tb_dashboard_wrappanel_usageinfo_top_pctype.HorizontalAlignment = HorizontalAlignment.Center;
            Monitor_Brightness.HorizontalAlignment = HorizontalAlignment.Center;
            Dashboard_DarkMode_Stackpanel.HorizontalAlignment = HorizontalAlignment.Center;
        }

        /// <summary>
        /// Only the exact string "1" enables the feature. A missing key, a missing value, any other
        /// value or any exception all give false, and each path is logged. A DWORD of 1 turns into
        /// "1" through ToString and enables it, while a string such as "true" disables it.
        /// </summary>
        private bool IsAppDeployEnabled()
        {
            try
            {
                // OpenSubKey opens the key read-only and returns null when it is absent; the using
                // block releases the key handle on every return path.
                using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Minolix\IxnoVio"))
                {
                    if (key == null)
                    {
                        App.LogMessage("[IsAppDeployEnabled] Registry key not found -> DISABLED");
                        return false;
                    }

                    // GetValue returns null when the value is missing, and the null-conditional
                    // keeps raw null instead of throwing.
                    var raw = key.GetValue("EnableAppDeploy")?.ToString();
                    if (raw == null)
                    {
                        App.LogMessage("[IsAppDeployEnabled] Registry value missing -> DISABLED");
                        return false;
                    }

                    if (raw == "1")
                    {
                        App.LogMessage("[IsAppDeployEnabled] EnableAppDeploy=1 -> ENABLED");
                        return true;
                    }

                    App.LogMessage($"[IsAppDeployEnabled] EnableAppDeploy={raw} -> DISABLED");
                    return false;
                }
            }
            catch (Exception ex)
            {
                App.LogMessage($"[IsAppDeployEnabled] Exception '{ex.GetType().Name}': {ex.Message} -> DISABLED");
                return false;
            }
        }

        private async void Button_firstsetup_landingpage_nextpage_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled first, so a second click during the fade cannot run the page
            // swap twice.
            Button_firstsetup_landingpage_nextpage.IsEnabled = false;

            await Animations.FadeOutAnimationWithCompletion(this);

            // The landing page is swapped for the setup page between the fade-out and the fade-in,
            // so the change happens while the window is faded.
            scrollviewer_firstsetup_landingpage.Visibility = Visibility.Hidden;
            scrollviewer_firstsetup_landingpage.IsEnabled = false;

            firstsetup_scrollviewer.Visibility = Visibility.Visible;
            firstsetup_scrollviewer.IsEnabled = true;

            // Temporarily disable SelectionChangedEventHandler for combobox selection
            Tb_settings_content_appautostart_combobox_firstsetup.SelectionChanged -= Tb_settings_content_appautostart_combobox_SelectionChanged;
            var state = GetUserSettings.GetAutoStartState();
            // The auto-start state enum is cast straight to an item index, so the enum order must
            // match the order of the combobox items.
            Tb_settings_content_appautostart_combobox_firstsetup.SelectedIndex = (int)state;
            // The handler is re-attached only after the index is set, so later choices made by the
            // user are handled again.
            Tb_settings_content_appautostart_combobox_firstsetup.SelectionChanged += Tb_settings_content_appautostart_combobox_SelectionChanged;

            await Animations.FadeInAnimationWithCompletion(this);
        }

        private async void Button_closeFirstSetupWindow_Click(object sender, RoutedEventArgs e)
        {
            // A null or empty name shows the "must not be empty" error. Anything else must match
            // the pattern: 1 to 30 characters, each a Unicode letter, a combining mark or an ASCII
            // digit. So "José2" passes, while "Anna_1" (underscore) and any 31-character name
            // fail.
            if (string.IsNullOrEmpty(username_input_firstsetup.Text))
            {
                username_input_firstsetup_error.Visibility = Visibility.Visible;
                username_input_firstsetup_error.Text = Application.Current.TryFindResource("UsernameInput_FirstSetupError") as string ?? "Username must not be empty!";
            }
            else if (Regex.IsMatch(username_input_firstsetup.Text, @"^[\p{L}\p{M}0-9]{1,30}$"))
            {
                // Disabling the button keeps the save-and-transition sequence from running twice.
                Button_closeFirstSetupWindow.IsEnabled = false;

                // The username, the FirstSetupDone flag and the current theme are written to the
                // settings ini. The in-memory flag is also set so the running session sees the
                // setup as done; a null name or theme is written as an empty string.
                IniFileHandler.Var_Dashboard_Username = username_input_firstsetup.Text;
                IniFileHandler.WriteIntoSettingsIni("Username", IniFileHandler.Var_Dashboard_Username ?? "");
                IniFileHandler.WriteIntoSettingsIni("FirstSetupDone", "True");
                IniFileHandler.WriteIntoSettingsIni("Theme", IniFileHandler.Var_AppTheme ?? "");
                IniFileHandler.var_FirstSetupDone = true;

                AddMessageToNotificationPopup("RunFirstSetup", WarningLevel.Info, Application.Current.TryFindResource("Notification_RunFirstSetup_Completed") as string ?? "Initial setup is complete");

                await Animations.FadeOutAnimationWithCompletion(this);

                // The tutorial overlay is shown while the usage columns and the dashboard
                // scrollbar stay hidden until the delay below.
                grid_tutorial_usageinfo_columns.Visibility = Visibility.Hidden;
                border_tutorial.Visibility = Visibility.Visible;
                border_tutorial.IsEnabled = true;
                ScrollViewer_Tab_Dashboard.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;

                firstsetup_scrollviewer.Visibility = Visibility.Hidden;
                firstsetup_scrollviewer.IsEnabled = false;

                tabControl.Visibility = Visibility.Visible;
                tabControl.IsEnabled = true;

                await Animations.FadeInAnimationWithCompletion(this);

                // Runs only on the successful path, after the dashboard has faded in.
                FinishConstructorAfterFirstSetup();

                // Waits one dashboard interval, converted from seconds to milliseconds, before
                // showing the usage columns; an interval of 2 gives 2000 ms. The await keeps the
                // UI responsive while it waits.
                await Task.Delay(Var_dashboard_interval_s * 1000);
                grid_tutorial_usageinfo_columns.Visibility = Visibility.Visible;
            }
            else
            {
                username_input_firstsetup_error.Visibility = Visibility.Visible;
                string errorMessage = Application.Current.TryFindResource("UsernameInputFirstSetupError") as string ?? "The username may only contain uppercase and lowercase letters, digits, and be at most 30 characters long!";
                username_input_firstsetup_error.Text = errorMessage;
                App.LogMessage($"[FirstSetup] Tried to change username to {username_input_firstsetup.Text}: the username may only contain uppercase and lowercase letters and numbers and be a maximum of 30 characters long");
            }

            // Sits after all three branches, so the update-check choice is logged on every click,
            // whatever the username check decided.
            if (Tb_settings_content_enable_online_services_checkbox_firstsetup.IsChecked == true)
            {
                App.LogMessage("[FirstSetup] Automatic update check enabled");
            }
            else
            {
                App.LogMessage("[FirstSetup] Automatic update check disabled");
            }
            return;
        }

        /// <summary>
        /// Loads the app icon from the resource at _visibleData.AppIconPath, shows it in the tray
        /// at once and attaches a context menu. The menu order is: a header with the name and
        /// version, a separator, Show/Hide, Restart, another separator, then Exit. Any exception is
        /// logged rather than thrown, and the finish message is logged either way.
        /// </summary>
        private void InitializeTrayIcon()
        {
            App.LogMessage("[InitializeTrayIcon] Beginning");
            try
            {
                var appIcon = new NIcon(Application.GetResourceStream(new Uri(_visibleData.AppIconPath)).Stream);
                Var_notifyIcon = new Forms.NotifyIcon
                {
                    Icon = appIcon,
                    Visible = true,
                    Text = App.AppName ?? ""
                };

                // UpdateTrayIconTexts checks this flag before it touches the menu items.
                TrayIconActive = true;

                Var_notifyIcon.DoubleClick += NotifyIcon_DoubleClick;

                var menu = new Forms.ContextMenuStrip();

                menu.Items.Add(new Forms.ToolStripLabel
                {
                    Text = $" {App.AppName} | Version {_visibleData.CurrentAppVersionStable}",
                    Image = appIcon.ToBitmap()
                });

                menu.Items.Add(new Forms.ToolStripSeparator());

                // The three actionable items are stored in fields so their texts can be replaced
                // after a language change without rebuilding the menu.
                _trayMenuItemShowHide = new Forms.ToolStripMenuItem
                {
                    Text = Application.Current.TryFindResource("Button_ShowHide_Text") as string ?? "🔍 Show/Hide"
                };
                _trayMenuItemShowHide.Click += MenuItemShowHideApp_Click;
                menu.Items.Add(_trayMenuItemShowHide);

                _trayMenuItemExit = new Forms.ToolStripMenuItem
                {
                    Text = Application.Current.TryFindResource("Button_Exit_Text") as string ?? "🛑 Exit"
                };
                _trayMenuItemExit.Click += MenuItemExit_Click;

                _trayMenuItemRestart = new Forms.ToolStripMenuItem
                {
                    Text = Application.Current.TryFindResource("Button_Restart_Text") as string ?? "🔄 Restart"
                };
                _trayMenuItemRestart.Click += MenuItemRestartApp_Click;
                menu.Items.Add(_trayMenuItemRestart);

                menu.Items.Add(new Forms.ToolStripSeparator());

                // Exit is created before Restart but added last, so it sits below the second
                // separator.
                menu.Items.Add(_trayMenuItemExit);

                Var_notifyIcon.ContextMenuStrip = menu;
            }
            catch (Exception ex)
            {
                App.LogMessage($"[InitializeTrayIcon] ERROR: {ex}");
            }
            finally
            {
                App.LogMessage("[InitializeTrayIcon] Finished");
            }
        }

        /// <summary>
        /// The toggle depends only on WindowState. A minimized window is shown and restored; any
        /// other state is minimized and hidden.
        /// </summary>
        private void ShowHideApp()
        {
            if (this.WindowState == WindowState.Minimized)
            {
                // Show comes before the state change so the window is visible when it returns to
                // Normal.
                this.Show();
                this.WindowState = WindowState.Normal;
            }
            else
            {
                this.WindowState = WindowState.Minimized;
                this.Hide();
            }
        }
        private void NotifyIcon_DoubleClick(object sender, EventArgs e)
        {
            ShowHideApp();
        }
        private void MenuItemShowHideApp_Click(object sender, EventArgs e)
        {
            ShowHideApp();
        }
        private void MenuItemRestartApp_Click(object sender, EventArgs e)
        {
            // Disposing the NotifyIcon removes it from the tray before the restart starts another
            // instance.
            Var_notifyIcon.Dispose();
            RestartProgram();
        }

        private void Button_app_restart_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Dashboard] Button Button_app_restart clicked");
            // Reuses the tray handler, so the button, the restart text and the tray menu all
            // restart the same way.
            MenuItemRestartApp_Click(sender, e);
        }

        private void RestartText_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Restart after a language change, so the new texts are loaded.
            Button_app_restart_Click(sender, e);
        }
        private void MenuItemExit_Click(object sender, EventArgs e)
        {
            // The flag is set before Shutdown, so any code run during shutdown that reads it
            // already sees true.
            Var_notifyIcon.Dispose();
            Var_CloseAppWithoutAsking_enabled = true;
            Application.Current.Shutdown();
        }

        /// <summary>
        /// The base handler runs first. The window is hidden on minimize only when the
        /// minimize-to-tray ini setting is on; otherwise it stays on the taskbar. It can be brought
        /// back through ShowHideApp from the tray.
        /// </summary>
        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);

            if (WindowState == WindowState.Minimized && IniFileHandler.var_minimize_to_tray_enabled)
            {
                this.Hide();
            }
        }

        /// <summary>
        /// Re-reads the localized texts for the three stored menu items. It returns early when the
        /// tray icon was never created, and it leaves the header label unchanged.
        /// </summary>
        private void UpdateTrayIconTexts()
        {
            if (!TrayIconActive || Var_notifyIcon == null)
                return;

            _trayMenuItemShowHide.Text = Application.Current.TryFindResource("Button_ShowHide_Text") as string ?? "🔍 Show/Hide";
            _trayMenuItemRestart.Text = Application.Current.TryFindResource("Button_Restart_Text") as string ?? "🔄 Restart";
            _trayMenuItemExit.Text = Application.Current.TryFindResource("Button_Exit_Text") as string ?? "🛑 Exit";
        }

        private Forms.ToolStripMenuItem _trayMenuItemShowHide;
        private Forms.ToolStripMenuItem _trayMenuItemRestart;
        private Forms.ToolStripMenuItem _trayMenuItemExit;

        private void StartLocalPCMonitoring()
        {
            // Initialize cached brushes for better performance
            InitializeBrushCache();

            // The brush cache is filled before anything else, because the battery handler uses
            // _brushWarning.
            StartDiskUsageMonitoring();
            StartRAMUsageMonitoring();
            StartCPUUsageMonitoring();
            HighlightCurrentEnergyMode();

            App.LogMessage("[GetPCTypeInformation] Start getting PC hardware type");
            // The chassis query runs on a thread-pool thread. The result is handled through
            // Dispatcher.Invoke, so the label update and the timer start happen on the UI thread.
            Task.Run(() =>
            {
                var computerType = GetPCTypeInformation.GetChassisType();
                App.LogMessage($"[GetPCTypeInformation] Computer type: {computerType}");

                this.Dispatcher.Invoke(() =>
                {
                    // Only this exact string starts the battery timer; any other chassis text sets
                    // the static "This PC" label instead.
                    if (computerType == "Battery-Powered Device")
                    {
                        StartBatteryStatusTimer();
                    }
                    else
                    {
                        Tb_dashboard_wrappanel_usageinfo_top_pctype_text.Text = Application.Current.TryFindResource("Tb_dashboard_wrappanel_usageinfo_top_pctype_text") as string ?? "🖥️ This PC";
                        App.LogMessage("[BatteryStatus] Computer type is not a notebook, skipping Timer_batteryTimer");
                    }
                });
            });

            // Its result is not awaited, so this method returns without waiting for the temp-file
            // count.
            ShowTempFileAmountAsync();
        }

        private void InitializeBrushCache()
        {
            // BrushConverter parses colour strings such as "#RRGGBB" or colour names. A string it
            // cannot parse throws here, and the null-forgiving operator only silences the compiler
            // warning.
            _brushNormal = (Brush)new BrushConverter().ConvertFromString(Var_pcusage_colour_normal)!;
            _brushAttention = (Brush)new BrushConverter().ConvertFromString(Var_pcusage_colour_attention)!;
            _brushWarning = (Brush)new BrushConverter().ConvertFromString(Var_pcusage_colour_warning)!;
        }

        /// <summary>
        /// Asks WMI for Win32_OperatingSystem.LastBootUpTime. The first non-empty value is
        /// converted from DMTF format to a local DateTime and formatted with the current culture.
        /// If no row has a value, or the query throws, the localized "Not determinable" text is
        /// returned.
        /// </summary>
        public static string GetLastBootUpTime()
        {
            try
            {
                var searcher = new ManagementObjectSearcher("SELECT LastBootUpTime FROM Win32_OperatingSystem");
                foreach (ManagementObject obj in searcher.Get().Cast<ManagementObject>())
                {
                    var rawBootTime = obj["LastBootUpTime"]?.ToString();
                    if (!string.IsNullOrEmpty(rawBootTime))
                    {
                        var convertedBootTime = ManagementDateTimeConverter.ToDateTime(rawBootTime);
                        var culture = System.Globalization.CultureInfo.CurrentCulture;
                        return convertedBootTime.ToString(culture);
                    }
                }
                return Application.Current.TryFindResource("Text_NotDeterminable") as string ?? "Not determinable";
            }
            catch (Exception ex)
            {
                App.LogMessage($"[GetLastBootUpTime] ERROR while getting last boot time: {ex}");
                return Application.Current.TryFindResource("Text_NotDeterminable") as string ?? "Not determinable";
            }
        }

        private void Textblock_border_bottomLink_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SendTicketMail();
            // Marks the click as handled so the mouse-down does not bubble further up the tree.
            e.Handled = true;
        }

        private void StartBatteryStatusTimer()
        {
            App.LogMessage("[StartBatteryStatusTimer] Starting timer");
            // The first reading appears after 5000 ms, not immediately. AutoReset repeats the tick
            // every 5 s, and each call replaces the timer stored in the field.
            Timer_batteryTimer = new System.Timers.Timer(5000);
            Timer_batteryTimer.Elapsed += OnBatteryTimerElapsed;
            Timer_batteryTimer.AutoReset = true;
            Timer_batteryTimer.Enabled = true;
        }

        /// <summary>
        /// Elapsed fires on a thread-pool thread, so the whole read and UI update runs inside
        /// Dispatcher.Invoke, which means GetBatteryStatus is also called on the UI thread. An
        /// exception inside the delegate comes back through Invoke and is caught and logged here.
        /// </summary>
        private void OnBatteryTimerElapsed(Object? sender, ElapsedEventArgs? e)
        {
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    var (batteryPercentage, isCharging) = GetPCTypeInformation.GetBatteryStatus();
                    var batteryStatus = string.Format(Application.Current.TryFindResource("Text_BatteryStatus") as string ?? "💻 Battery status: {0}%", batteryPercentage);
                    // Battery low check

                    if (batteryPercentage <= 20)
                    {
                        // The low flag is set at 20 % or less and cleared above it. For example,
                        // 20 sets it and 21 clears it.
                        if (!Var_isBatteryLow)
                        {
                            Var_isBatteryLow = true;
                        }
                    }
                    else if (Var_isBatteryLow)
                    {
                        Var_isBatteryLow = false;
                    }

                    // While charging, a fixed colour is used; otherwise the shared free-floating
                    // text colour. The warning brush overrides both only when the battery is low
                    // and not charging: 15 % on battery shows the warning brush, while 15 % while
                    // charging keeps the charging colour.
                    var textBrush = isCharging ? (Brush)new BrushConverter().ConvertFrom("#1A62A5") : _visibleData.Var_FreeFloatingText_Color;

                    if (Var_isBatteryLow && !isCharging)
                    {
                        textBrush = _brushWarning;
                    }

                    // The charging suffix is built with a leading space so it sits apart from the
                    // percentage.
                    var chargingText = $" {Application.Current.TryFindResource(isCharging ? "Text_BatteryCharging" : "") as string ?? (isCharging ? "(Charging)" : "")}";

                    // With the fallback texts, this gives something like "💻 Battery status: 57%
                    // (Charging)".
                    Tb_dashboard_wrappanel_usageinfo_top_pctype_text.Text = $"{batteryStatus}{chargingText}";
                    Tb_dashboard_wrappanel_usageinfo_top_pctype_text.Foreground = textBrush;
                });
            }
            catch (Exception ex)
            {
                App.LogMessage($"[BatteryStatus] ERROR: {ex}");
            }
        }

        /// <summary>
        /// Sets the logging flag and ticks the checkbox, then creates the log folder if it is
        /// missing. If folder creation fails, the error is logged, but the flag stays true.
        /// </summary>
        private void EnableDashboardWriteUsageLogs()
        {
            Var_dashboard_localsystemstate_writelogfiles = true;
            Tb_dashboard_writeusagelogs_checkbox.IsChecked = true;

            if (!Directory.Exists(Var_logFolder))
            {
                try
                {
                    Directory.CreateDirectory(Var_logFolder);
                    App.LogMessage("[AppStart] Created log folder");
                }
                catch (Exception ex)
                {
                    App.LogMessage($"[AppStart] ERROR while creating log folder: {ex}");
                }
            }
        }

        /// <summary>
        /// Builds a localized support mail and opens it through a mailto link, falling back to
        /// Notepad when that is not possible.
        /// </summary>
        private void SendTicketMail()
        {
            string email = $"support@ticketdesk.example";

            string datePart = DateTime.Now.ToString("yyyyMMdd");
            int randomPart = new Random().Next(0, 999999);
            // The ticket number is the date part plus a random number from 0 to 999998, padded to
            // six digits; a random value of 42 gives "<datePart>-000042".
            string uniqueTicketNumber = $"{datePart}-{randomPart:D6}";

            // The Logs folder is resolved against the current working directory, not the
            // executable's folder.
            string logsFolderPath = IoPath.Combine(Directory.GetCurrentDirectory(), "Logs");

            // Resource strings store line breaks as the two characters backslash and n, and these
            // are replaced with real newlines before formatting.
            string header = string.Format((Application.Current.TryFindResource("TicketHeader") as string ?? "❶ [{0} Ticket {1}]").Replace("\\n", Environment.NewLine), App.AppName, uniqueTicketNumber);
            string bugDescription = (Application.Current.TryFindResource("BugDescriptionPrompt") as string ?? "Please describe the bug or feature request here:").Replace("\\n", Environment.NewLine);
            string reproduce = (Application.Current.TryFindResource("ReproduceBugPrompt") as string ?? "[If bug report] How can the error be reproduced?").Replace("\\n", Environment.NewLine);
            string behavior = (Application.Current.TryFindResource("BugBehaviorPrompt") as string ?? "[If bug report] What behavior occurs?").Replace("\\n", Environment.NewLine);
            string expected = (Application.Current.TryFindResource("ExpectedBehaviorPrompt") as string ?? "[If bug report] What is the expected behavior?").Replace("\\n", Environment.NewLine);

            string logsTitle = (Application.Current.TryFindResource("LogsSectionTitle") as string ?? "❷ [Logs]").Replace("\\n", Environment.NewLine);
            string logsInstructionsHeader = (Application.Current.TryFindResource("LogsInstructionsHeader") as string ?? "Instructions for attaching log data:").Replace("\\n", Environment.NewLine);
            string instruction1 = (Application.Current.TryFindResource("LogsStep1") as string ?? "1. 🛑 If possible, please close the program.").Replace("\\n", Environment.NewLine);
            string instruction2 = string.Format((Application.Current.TryFindResource("LogsStep2") as string ?? "2. 📂 An Explorer window with the log folder (path: {0}) has been opened.").Replace("\\n", Environment.NewLine), logsFolderPath);
            string instruction3 = string.Format((Application.Current.TryFindResource("LogsStep3") as string ?? "3. 📄 Please attach the log file \"{0}\" to this mail by dragging it into the mail window.").Replace("\\n", Environment.NewLine), App.Var_LogFileName);
            string instruction4 = (Application.Current.TryFindResource("LogsStep4") as string ?? "4. 📨 Send the mail!").Replace("\\n", Environment.NewLine);

            string thanks = (Application.Current.TryFindResource("ThanksMessage") as string ?? "Thank you for your support!").Replace("\\n", Environment.NewLine);
            string technical = (Application.Current.TryFindResource("TechInfoTitle") as string ?? "❸ [Technical information for the developer]").Replace("\\n", Environment.NewLine);
            string normalPrompt = (Application.Current.TryFindResource("NormalRequestPrompt") as string ?? "Please describe your request here:").Replace("\\n", Environment.NewLine);

            string subjectFormat = (Application.Current.TryFindResource("TicketSubject") as string ?? "Ticket {0}").Replace("\\n", Environment.NewLine);

            string body;

            // The long body with log-attachment steps is used only when console logging is on and
            // the Logs folder exists; otherwise the body is a short prompt plus the technical
            // block.
            if (App.Var_ConsoleLoggingEnabled == true && Directory.Exists(logsFolderPath))
            {
                // The whole body is escaped once, so newlines become %0A and the text fits in the
                // mailto query; the subject is escaped separately when the link is built.
                body = Uri.EscapeDataString(
                    header + "\n" +
                    bugDescription + "\n\n" +
                    reproduce + "\n\n" +
                    behavior + "\n\n" +
                    expected + "\n\n\n" +
                    logsTitle + "\n+------------------------------------------------------------------------------------------------------------+\n" +
                    logsInstructionsHeader + "\n\n" +
                    instruction1 + "\n\n" +
                    instruction2 + "\n\n" +
                    instruction3 + "\n\n" +
                    instruction4 + "\n\n" +
                    thanks + "\n+------------------------------------------------------------------------------------------------------------+\n\n" +
                    technical + "\n" +
                    GetTechnicalInfoText()
                );
            }
            else
            {
                body = Uri.EscapeDataString(
                    header + "\n" +
                    normalPrompt + "\n\n\n" +
                    technical + "\n" +
                    GetTechnicalInfoText()
                );
            }

            string subject = string.Format(subjectFormat, uniqueTicketNumber);
            string mailtoLink = $"mailto:{email}?subject={Uri.EscapeDataString(subject)}&body={body}";

            // The condition is checked again here. The message box blocks until OK is pressed, so
            // Explorer opens the folder before the mail client or the Notepad fallback appears.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (App.Var_ConsoleLoggingEnabled == true && Directory.Exists(logsFolderPath))
                {
                    App.LogMessage("[SendSupportMail] Opening log folder at: " + logsFolderPath);
                    Process.Start(new ProcessStartInfo("explorer.exe", logsFolderPath) { UseShellExecute = true });
                    App.MessageBoxHelper.Show(
                        ((Application.Current.TryFindResource("SendTicketMail_LogFolderOpened_MessageBox_Text") as string) ?? "The log folder has been opened.\\nClick OK to open the support email.").Replace("\\n", Environment.NewLine),
                        App.AppName ?? "",
                        MessageBoxButton.OK,
                        MessageBoxImage.Information
                    );
                }

                try
                {
                    // When mailto cannot be opened, or starting it throws, the same escaped body
                    // goes to App.ShowMailInNotepad.
                    if (App.CanOpenMailto())
                    {
                        var psi = new ProcessStartInfo(mailtoLink) { UseShellExecute = true };
                        Process.Start(psi);
                    }
                    else
                    {
                        App.ShowMailInNotepad(email, uniqueTicketNumber, body);
                    }
                }
                catch
                {
                    App.ShowMailInNotepad(email, uniqueTicketNumber, body);
                }
            });
        }

        /// <summary>
        /// Shows the same technical block as the support mail in the diagnostics dialog.
        /// </summary>
        private void BtnShowDiagnostics_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[HelpTab] Button Button_OpenInfoDialog clicked");

            string text = GetTechnicalInfoText();

            // The dialog is modal and owned by this window, so it stays on top of it and centred
            // over it.
            new DiagInfosDialog(text, _visibleData.Var_app_accent_color) { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// The technical block (versions, enabled modules, start time) of the support mail and the
        /// diagnostics dialog.
        /// </summary>
        private string GetTechnicalInfoText()
        {
            // Fixed lines are always present. The licence-file line appears only when its version
            // is non-empty, the two AppDeploy lines only when AppDeployEnabled is set, and the
            // AdmiFile and AdmiBot lines only when their flags are exactly true, so null counts as
            // off. The start time comes last and has no trailing newline.
            return
                "App version: " + _visibleData.CurrentAppVersionStable + "\n" +
                "Build version: " + _visibleData.CurrentAppVersionDev + "\n" +
                "Version_MainAppGUI: " + _visibleData.Var_Version_MainAppGUI + "\n" +
                "Version_AdmiCore: " + _visibleData.Var_Version_AdmiCore + "\n" +
                (string.IsNullOrEmpty(_visibleData.Var_Version_LicenseFile) ? "" : "Version_LicenseFile: " + _visibleData.Var_Version_LicenseFile + "\n") +
                "Version_PELBEDOR_ServerMonitoring: " + _visibleData.Var_Version_PELBEDOR_ServerMonitoring + "\n" +
                (AppDeployEnabled ? "Version_PELBEDOR_AppDeploy: " + _visibleData.Var_Version_PELBEDOR_AppDeploy + "\n" : "") +
                (AppDeployEnabled ? "Version_PELBEDOR_AppDeploy_data: " + _visibleData.Var_Version_PELBEDOR_AppDeploy_data + "\n" : "") +
                "Version_PELBEDOR_AD_Control: " + _visibleData.Var_Version_PELBEDOR_AD_Control + "\n" +
                (App.Var_AdmiFileEnabled == true ? "Version_AdmiFile: " + _visibleData.Var_Version_AdmiFile + "\n" : "") +
                (App.Var_AdmiBotEnabled == true ? "Version_AdmiBot: " + _visibleData.Var_Version_AdmiBot + "\n" : "") +
                "App start time: " + App.Instance.ShowAppStartTime;
        }

        private void Textblock_border_bottomLink_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hand cursor while the pointer is over the link; MouseLeave clears the override
            // again.
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Textblock_border_bottomLink_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        private void CheckArgumentsMainWindow()
        {
            App.LogMessage("[CheckArgumentsMainWindow] Beginning");

            // With exactly one argument and dev mode off, console logging is turned off and the
            // method returns before any other switch or the final argument log is processed.
            if (App.Instance.CommandLineArgs.Length == 1 && App.Var_DevModeEnabled == false)
            {
                App.Var_ConsoleLoggingEnabled = false;
                return;
            }

            // Sets SkipFunctions and opens the licence encryptor. This check does not return, so
            // /admin can still be handled afterwards in the same call.
            if (App.Instance.CommandLineArgs.Contains("/encryptlicensefile"))
            {
                SkipFunctions = true;
                App.LogMessage("[CheckArgumentsMainWindow] Launching into License file encryptor");
                EncryptLicenseFile();
            }

            // /admin relaunches the app elevated unless /createuser is also present.
            if (App.Instance.CommandLineArgs.Contains("/admin") && !App.Instance.CommandLineArgs.Contains("/createuser"))
            {
                try
                {
                    var proc = new ProcessStartInfo
                    {
                        FileName = IoPath.Combine(IoPath.GetDirectoryName(Environment.GetCommandLineArgs()[0]) ?? "", "IxnoVio.exe"),
                        Verb = "runas",
                        UseShellExecute = true
                    };
                    Process.Start(proc);
                    // Kill ends this process at once, without normal shutdown; it is reached only
                    // if Process.Start did not throw.
                    Process.GetCurrentProcess().Kill();
                }
                catch (Exception ex)
                {
                    App.LogMessage($"[CheckArgumentsMainWindow] ERROR while starting the app in Admin-Mode: {ex}");
                    // If the elevated start fails, for example because the UAC prompt is declined,
                    // the exception message is shown and the app continues with normal rights.
                    App.MessageBoxHelper.Show(
                        string.Format(((Application.Current.TryFindResource("Text_ElevatedStartError_Line1") as string) ?? "Error starting application with elevated rights:\\n{0}").Replace("\\n", Environment.NewLine) + Environment.NewLine + Environment.NewLine + ((Application.Current.TryFindResource("Text_ElevatedStartError_Line2") as string) ?? "The program will now start with normal user rights.").Replace("\\n", Environment.NewLine), ex.Message),
                        App.AppName ?? "",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                    );
                }
            }
            // Reached whenever the early return was not taken, including after a failed elevated
            // start.
            App.LogMessage($"[CheckArgumentsMainWindow] {string.Join(" ", App.Instance.CommandLineArgs)}");
        }

        /// <summary>
        /// Encrypts a licence JSON picked by the user into licenses_json.enc in the same folder.
        /// EncryptionHelper.EncryptFile reports its own errors and then rethrows.
        /// </summary>
        private void EncryptLicenseFile()
        {
            App.LogMessage("[EncryptLicenseFile] Beginning");
            var openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "JSON files (*.json)|*.json|All files (*.*)|*.*",
                FilterIndex = 1,
                RestoreDirectory = true
            };

            // Cancelling the dialog, or any result other than true, ends the method without
            // output.
            if (openFileDialog.ShowDialog() != true)
            {
                App.LogMessage("[EncryptLicenseFile] No file selected");
                return;
            }

            // The output is written next to the chosen file under a fixed name, whatever the input
            // file is called.
            string outputFilePath = IoPath.Combine(IoPath.GetDirectoryName(openFileDialog.FileName) ?? "", "licenses_json.enc");
            try
            {
                EncryptionHelper.EncryptFile(openFileDialog.FileName, outputFilePath);
                App.MessageBoxHelper.Show(
                    string.Format(Application.Current.TryFindResource("Msg_LicenseFileEncrypted") as string ?? "The license file was encrypted and saved as {0}", outputFilePath),
                    App.AppName ?? "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information
                );
            }
            catch (Exception ex)
            {
                // Only the message is logged here, and no message box is shown.
                App.LogMessage("[EncryptLicenseFile] ERROR: " + ex.Message);
            }
        }
    }
}
