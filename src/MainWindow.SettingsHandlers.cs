using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;

namespace IxnoVio
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// SelectedIndex is compared with AutoStartState values, so the combobox item order must
        /// match that enum. An index outside the three cases, including -1 for no selection,
        /// changes nothing.
        /// </summary>
        private void Tb_settings_content_appautostart_combobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox?.SelectedItem is ComboBoxItem selectedItem)
            {
                int selectedIndex = comboBox.SelectedIndex;
                switch (selectedIndex)
                {
                    case (int)AutoStartState.Disabled: // Option: "Disabled"
                        SetUserSettings.SetAppAutoStart(false, "IxnoVio.exe");
                        return;
                    case (int)AutoStartState.Enabled: // Option: "Enabled"
                        SetUserSettings.SetAppAutoStart(true, "IxnoVio.exe");
                        return;
                    case (int)AutoStartState.EnabledWithLogging: // Option: "Enabled (logging)"
                        // Logging mode registers a different executable name for autostart, not a
                        // flag on the same executable.
                        SetUserSettings.SetAppAutoStart(true, "IxnoVio_Logging.exe");
                        return;
                }
            }
        }
        private void ToggleStartAppMinimizedCheckboxCheckState()
        {
            IniFileHandler.var_StartAppMinimized_enabled = !IniFileHandler.var_StartAppMinimized_enabled;
            App.LogMessage("[Settings] Changed StartAppMinimized to " + IniFileHandler.var_StartAppMinimized_enabled.ToString());
        }
        private void Tb_settings_content_StartAppMinimized_checkbox_Checked(object sender, RoutedEventArgs e)
        {
            // Same mismatch guard as every handler in this file. Checked also fires when startup
            // code sets IsChecked from the INI value; because the flag already matches then,
            // nothing is toggled or rewritten.
            if (Tb_settings_content_StartAppMinimized_checkbox.IsChecked != IniFileHandler.var_StartAppMinimized_enabled)
            {
                ToggleStartAppMinimizedCheckboxCheckState();
                // Writes after the toggle, so the INI always receives the new value. The bool
                // interpolates as "True" or "False".
                IniFileHandler.WriteIntoSettingsIni("StartAppMinimized", $"{IniFileHandler.var_StartAppMinimized_enabled}");

                // The checkbox is locked for one second so a rapid double click cannot flip the
                // setting twice and write the INI twice within that window.
                Tb_settings_content_StartAppMinimized_checkbox.IsEnabled = false;

                // Create a DispatcherTimer to add a delay
                DispatcherTimer timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(1) // Adjust the delay as needed
                };

                // Define the event handler for the Tick event
                timer.Tick += (s, args) =>
                {
                    // Enable the button after the delay
                    Tb_settings_content_StartAppMinimized_checkbox.IsEnabled = true;

                    // Stop the timer
                    timer.Stop();
                };

                // Start the timer
                timer.Start();
            }
        }
        private void Tb_settings_content_StartAppMinimized_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Tb_settings_content_StartAppMinimized_checkbox.IsChecked != IniFileHandler.var_StartAppMinimized_enabled)
            {
                ToggleStartAppMinimizedCheckboxCheckState();
                IniFileHandler.WriteIntoSettingsIni("StartAppMinimized", $"{IniFileHandler.var_StartAppMinimized_enabled}");
                Tb_settings_content_StartAppMinimized_checkbox.IsEnabled = false;

                // Create a DispatcherTimer to add a delay
                DispatcherTimer timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(1) // Adjust the delay as needed
                };

                // Define the event handler for the Tick event
                timer.Tick += (s, args) =>
                {
                    // Each handler call creates its own one-shot timer. It stops itself on the
                    // first tick, so it re-enables the control exactly once.
                    Tb_settings_content_StartAppMinimized_checkbox.IsEnabled = true;

                    // Stop the timer
                    timer.Stop();
                };

                // Start the timer
                timer.Start();
            }
        }

        private void ToggleAppStayOpenInBackgroundCheckboxCheckState()
        {
            IniFileHandler.var_AppStayOpenInBackground_enabled = !IniFileHandler.var_AppStayOpenInBackground_enabled;
            App.LogMessage("[Settings] Changed AppStayOpenInBackground to " + IniFileHandler.var_AppStayOpenInBackground_enabled.ToString());
        }
        private void Tb_settings_content_AppStayOpenInBackground_checkbox_Checked(object sender, RoutedEventArgs e)
        {
            if (Tb_settings_content_AppStayOpenInBackground_checkbox.IsChecked != IniFileHandler.var_AppStayOpenInBackground_enabled)
            {
                ToggleAppStayOpenInBackgroundCheckboxCheckState();
                IniFileHandler.WriteIntoSettingsIni("AppStayOpenInBackground", $"{IniFileHandler.var_AppStayOpenInBackground_enabled}");
                Tb_settings_content_AppStayOpenInBackground_checkbox.IsEnabled = false;

                // Create a DispatcherTimer to add a delay
                DispatcherTimer timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(1) // Adjust the delay as needed
                };

                // Define the event handler for the Tick event
                timer.Tick += (s, args) =>
                {
                    Tb_settings_content_AppStayOpenInBackground_checkbox.IsEnabled = true;

                    // Stop the timer
                    timer.Stop();
                };

                // Start the timer
                timer.Start();
            }
        }
        private void Tb_settings_content_AppStayOpenInBackground_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Tb_settings_content_AppStayOpenInBackground_checkbox.IsChecked != IniFileHandler.var_AppStayOpenInBackground_enabled)
            {
                ToggleAppStayOpenInBackgroundCheckboxCheckState();
                IniFileHandler.WriteIntoSettingsIni("AppStayOpenInBackground", $"{IniFileHandler.var_AppStayOpenInBackground_enabled}");
                Tb_settings_content_AppStayOpenInBackground_checkbox.IsEnabled = false;

                // Create a DispatcherTimer to add a delay
                DispatcherTimer timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(1) // Adjust the delay as needed
                };

                // Define the event handler for the Tick event
                timer.Tick += (s, args) =>
                {
                    Tb_settings_content_AppStayOpenInBackground_checkbox.IsEnabled = true;

                    // Stop the timer
                    timer.Stop();
                };

                // Start the timer
                timer.Start();
            }
        }

        private void ToggleMinimizeToTrayCheckboxCheckState()
        {
            IniFileHandler.var_minimize_to_tray_enabled = !IniFileHandler.var_minimize_to_tray_enabled;
            App.LogMessage("[Settings] Changed MinimizeToTray to " + IniFileHandler.var_minimize_to_tray_enabled.ToString());
        }
        private void Tb_settings_content_Minimize_to_tray_checkbox_Checked(object sender, RoutedEventArgs e)
        {
            if (Tb_settings_content_Minimize_to_tray_checkbox.IsChecked != IniFileHandler.var_minimize_to_tray_enabled)
            {
                ToggleMinimizeToTrayCheckboxCheckState();
                IniFileHandler.WriteIntoSettingsIni("Minimize_to_tray", $"{IniFileHandler.var_minimize_to_tray_enabled}");
                Tb_settings_content_Minimize_to_tray_checkbox.IsEnabled = false;

                // Create a DispatcherTimer to add a delay
                DispatcherTimer timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(1) // Adjust the delay as needed
                };

                // Define the event handler for the Tick event
                timer.Tick += (s, args) =>
                {
                    Tb_settings_content_Minimize_to_tray_checkbox.IsEnabled = true;

                    // Stop the timer
                    timer.Stop();
                };

                // Start the timer
                timer.Start();
            }
        }
        private void Tb_settings_content_Minimize_to_tray_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Tb_settings_content_Minimize_to_tray_checkbox.IsChecked != IniFileHandler.var_minimize_to_tray_enabled)
            {
                ToggleMinimizeToTrayCheckboxCheckState();
                IniFileHandler.WriteIntoSettingsIni("Minimize_to_tray", $"{IniFileHandler.var_minimize_to_tray_enabled}");
                Tb_settings_content_Minimize_to_tray_checkbox.IsEnabled = false;

                // Create a DispatcherTimer to add a delay
                DispatcherTimer timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(1) // Adjust the delay as needed
                };

                // Define the event handler for the Tick event
                timer.Tick += (s, args) =>
                {
                    Tb_settings_content_Minimize_to_tray_checkbox.IsEnabled = true;

                    // Stop the timer
                    timer.Stop();
                };

                // Start the timer
                timer.Start();
            }
        }

        /// <summary>
        /// Programmatically ensures online services are enabled (same behavior as toggling the checkbox).
        /// Safe to call multiple times.
        /// </summary>
        public void EnableOnlineServices()
        {
            // Guards on the in-memory flag, not on the checkbox. Setting IsChecked raises Checked
            // when the control exists; the direct call below only runs when that did not already
            // enable the flag, so the toggle is not entered twice.
            if (!IniFileHandler.var_online_services_enabled)
            {
                App.LogMessage("[EnableOnlineServices] Enabling online services via EnsureOnlineServicesEnabled()");
                // Set checkbox UI (this will trigger the Checked handler below if materialized)
                Tb_settings_content_enable_online_services_checkbox.IsChecked = true;
                // Call the same logic used by the checked handler so behavior is identical
                if (!IniFileHandler.var_online_services_enabled)
                {
                    Tb_settings_content_enable_online_services_checkbox_Checked(Tb_settings_content_enable_online_services_checkbox, new RoutedEventArgs());
                }
            }
            else
            {
                App.LogMessage("[EnableOnlineServices] Online services already enabled");
            }
        }

        private void ToggleOnline_servicesCheckboxCheckState()
        {
            IniFileHandler.var_online_services_enabled = !IniFileHandler.var_online_services_enabled;
            App.LogMessage("[Settings] Changed Online_services to " + IniFileHandler.var_online_services_enabled.ToString());
        }
        /// <summary>
        /// Shared by the user click and EnableOnlineServices. The extra first-setup condition lets
        /// the handler run even when the checkbox already matches the flag, which is the case when
        /// EnableOnlineServices has just set IsChecked. Because the step below is a toggle and not
        /// an assignment, EnableOnlineServices enters it only once per call.
        /// </summary>
        private void Tb_settings_content_enable_online_services_checkbox_Checked(object sender, RoutedEventArgs e)
        {
            // The mismatch test makes the handler a no-op when IsChecked already equals the stored
            // flag. That covers loading the saved value into the control, and it stops a
            // programmatic IsChecked assignment from flipping the flag a second time.
            if (Tb_settings_content_enable_online_services_checkbox.IsChecked != IniFileHandler.var_online_services_enabled || Tb_settings_content_enable_online_services_checkbox_firstsetup.IsChecked == true)
            {
                ToggleOnline_servicesCheckboxCheckState();
                App.LogMessage($"[Privacy] OnlineServices: Enabled");
                IniFileHandler.WriteIntoSettingsIni("Online_services", $"{IniFileHandler.var_online_services_enabled}");
                Tb_settings_content_enable_online_services_checkbox.IsEnabled = false;
                // The first-setup copy of this checkbox is only locked while the first-setup view
                // is enabled. The timer tick repeats this check, so if the view closes during the
                // second, that copy is left as it is.
                if (firstsetup_scrollviewer.IsEnabled)
                {
                    Tb_settings_content_enable_online_services_checkbox_firstsetup.IsEnabled = false;
                }
                // Auto update is only offered while online services are on. The Unchecked handler
                // disables it again.
                Tb_settings_content_autoappupdate_checkbox.IsEnabled = true;
                App.LogMessage("[Tb_settings_content_enable_online_services_Unchecked] Enabled auto app update checkbox at automations tab");
                // get online messages
                // only works if AppStartCompleted is already true
                if (AppStartCompleted)
                {
                    // Runs in the background and is not awaited, so the UI thread is not blocked
                    // by the network call; any failure there is not seen here.
                    _ = Task.Run(GetOnlineMessages);

                    // start/stop timer based on AutoUpdateCheck_enabled
                    if (IniFileHandler.var_AutoUpdateCheck_enabled)
                    {
                        // The timer is only started when it is missing or stopped, so repeated
                        // enabling does not create a second update timer.
                        if (Timer_AutoUpdateCheck == null || !Timer_AutoUpdateCheck.IsEnabled)
                        {
                            AutoUpdateCheck();
                            App.LogMessage("[Settings] AutoUpdateCheck enabled -> started timer");
                        }
                    }
                }

                // Small delay before reenabling button
                // Create a DispatcherTimer to add a delay
                DispatcherTimer timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(1) // Adjust the delay as needed
                };
                // Define the event handler for the Tick event
                timer.Tick += (s, args) =>
                {
                    Tb_settings_content_enable_online_services_checkbox.IsEnabled = true;
                    if (firstsetup_scrollviewer.IsEnabled)
                    {
                        Tb_settings_content_enable_online_services_checkbox_firstsetup.IsEnabled = true;
                    }
                    // Stop the timer
                    timer.Stop();
                };
                // Start the timer
                timer.Start();
            }
        }
        private void Tb_settings_content_enable_online_services_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Tb_settings_content_enable_online_services_checkbox.IsChecked != IniFileHandler.var_online_services_enabled)
            {
                ToggleOnline_servicesCheckboxCheckState();
                App.LogMessage($"[Privacy] OnlineServices: Disabled");
                IniFileHandler.WriteIntoSettingsIni("Online_services", $"{IniFileHandler.var_online_services_enabled}");
                Tb_settings_content_enable_online_services_checkbox.IsEnabled = false;
                if(firstsetup_scrollviewer.IsEnabled)
                {
                    Tb_settings_content_enable_online_services_checkbox_firstsetup.IsEnabled = false;
                }
                // Disables the auto-update checkbox but leaves the AutoUpdateCheck setting as it
                // was; only the running timer is stopped below. Turning online services back on
                // restarts it when that setting is still true.
                Tb_settings_content_autoappupdate_checkbox.IsEnabled = false;
                App.LogMessage("[Tb_settings_content_enable_online_services_Unchecked] Disabled auto app update checkbox at automations tab");

                // stop the auto update timer (if running)
                if (Timer_AutoUpdateCheck != null && Timer_AutoUpdateCheck.IsEnabled)
                {
                    Timer_AutoUpdateCheck.Stop();
                    App.LogMessage("[Settings] AutoUpdateCheck disabled -> stopped timer");
                }

                // Create a DispatcherTimer to add a delay
                DispatcherTimer timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(1) // Adjust the delay as needed
                };

                // Define the event handler for the Tick event
                timer.Tick += (s, args) =>
                {
                    Tb_settings_content_enable_online_services_checkbox.IsEnabled = true;
                    if (firstsetup_scrollviewer.IsEnabled)
                    {
                        Tb_settings_content_enable_online_services_checkbox_firstsetup.IsEnabled = true;
                    }
                    // Stop the timer
                    timer.Stop();
                };

                // Start the timer
                timer.Start();
            }
        }

        private void ToggleDashboard_localsystemstate_writelogfilesCheckState()
        {
            IniFileHandler.Var_dashboard_localsystemstate_writelogfiles_enabled = !IniFileHandler.Var_dashboard_localsystemstate_writelogfiles_enabled;
            App.LogMessage("[Settings] Changed dashboard_localsystemstate_writelogfiles to " + IniFileHandler.Var_dashboard_localsystemstate_writelogfiles_enabled.ToString());
        }
        private void Tb_settings_content_Dashboard_localsystemstate_writelogfiles_checkbox_Checked(object sender, RoutedEventArgs e)
        {
            if (Tb_settings_content_Dashboard_localsystemstate_writelogfiles_checkbox.IsChecked != IniFileHandler.Var_dashboard_localsystemstate_writelogfiles_enabled)
            {
                ToggleDashboard_localsystemstate_writelogfilesCheckState();
                IniFileHandler.WriteIntoSettingsIni("Dashboard_localsystemstate_writelogfiles", $"{IniFileHandler.Var_dashboard_localsystemstate_writelogfiles_enabled}");
                // Only the enable path calls this. The Unchecked handler changes the flag and INI
                // and calls nothing matching it.
                EnableDashboardWriteUsageLogs();
                Tb_settings_content_Dashboard_localsystemstate_writelogfiles_checkbox.IsEnabled = false;

                // Create a DispatcherTimer to add a delay
                DispatcherTimer timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(1) // Adjust the delay as needed
                };

                // Define the event handler for the Tick event
                timer.Tick += (s, args) =>
                {
                    Tb_settings_content_Dashboard_localsystemstate_writelogfiles_checkbox.IsEnabled = true;

                    // Stop the timer
                    timer.Stop();
                };

                // Start the timer
                timer.Start();
            }
        }
        private void Tb_settings_content_Dashboard_localsystemstate_writelogfiles_checkbox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Tb_settings_content_Dashboard_localsystemstate_writelogfiles_checkbox.IsChecked != IniFileHandler.Var_dashboard_localsystemstate_writelogfiles_enabled)
            {
                ToggleDashboard_localsystemstate_writelogfilesCheckState();
                IniFileHandler.WriteIntoSettingsIni("Dashboard_localsystemstate_writelogfiles", $"{IniFileHandler.Var_dashboard_localsystemstate_writelogfiles_enabled}");
                Tb_settings_content_Dashboard_localsystemstate_writelogfiles_checkbox.IsEnabled = false;

                // Create a DispatcherTimer to add a delay
                DispatcherTimer timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(1) // Adjust the delay as needed
                };

                // Define the event handler for the Tick event
                timer.Tick += (s, args) =>
                {
                    Tb_settings_content_Dashboard_localsystemstate_writelogfiles_checkbox.IsEnabled = true;

                    // Stop the timer
                    timer.Stop();
                };

                // Start the timer
                timer.Start();
            }
        }

        // The dashboard checkbox switches usage logging for this run only; the setting above is
        // what turns it on at start. The guards make both handlers no-ops when code sets IsChecked.
        private void Tb_dashboard_writeusagelogs_checkbox_Checked(object sender, RoutedEventArgs e)
        {
            if (!Var_dashboard_localsystemstate_writelogfiles)
            {
                EnableDashboardWriteUsageLogs();
                App.LogMessage("[Dashboard] Set Var_dashboard_localsystemstate_writelogfiles to True");
            }
        }
        private void Tb_dashboard_writeusagelogs_checkbox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Var_dashboard_localsystemstate_writelogfiles)
            {
                Var_dashboard_localsystemstate_writelogfiles = false;
                App.LogMessage("[Dashboard] Set Var_dashboard_localsystemstate_writelogfiles to False");
            }
        }

        private void LanguageSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangeAppLanguage((ComboBox)sender);
        }
        private void LanguageSelector_Firstsetup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangeAppLanguage((ComboBox)sender);
        }

        /// <summary>
        /// Saves the language code held in the selected item's Tag, swaps the merged
        /// StringResources dictionary and asks for a restart, which loads the remaining texts.
        /// </summary>
        private void ChangeAppLanguage(ComboBox selector)
        {
            if (selector.SelectedItem is ComboBoxItem { Tag: string code })
            {
                IniFileHandler.Var_AppLangCode = code;
                IniFileHandler.WriteIntoSettingsIni("AppLangCode", code);
                App.LogMessage("[Settings] Changed AppLangCode to " + code);

                App.Instance.LoadLanguageDictionary(code);

                UpdateTrayIconTexts();
                RestartBorder.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Besides flipping the flag, this starts or stops the update timer straight away. It is
        /// the only toggle in this file that starts a timer as a side effect, apart from dark mode.
        /// </summary>
        private void ToggleAutoUpdateCheckboxCheckState()
        {
            IniFileHandler.var_AutoUpdateCheck_enabled = !IniFileHandler.var_AutoUpdateCheck_enabled;
            App.LogMessage("[Settings] AutoUpdateCheck checkbox is " + IniFileHandler.var_AutoUpdateCheck_enabled.ToString());

            // start/stop timer based on AutoUpdateCheck_enabled
            if (IniFileHandler.var_AutoUpdateCheck_enabled)
            {
                if (Timer_AutoUpdateCheck == null || !Timer_AutoUpdateCheck.IsEnabled)
                {
                    AutoUpdateCheck();
                    App.LogMessage("[Settings] AutoUpdateCheck enabled -> started timer");
                }
            }
            else if (!IniFileHandler.var_AutoUpdateCheck_enabled && Timer_AutoUpdateCheck != null && Timer_AutoUpdateCheck.IsEnabled)
            {
                Timer_AutoUpdateCheck.Stop();
                App.LogMessage("[Settings] AutoUpdateCheck disabled -> stopped timer");
            }
        }
        private void Tb_settings_content_autoappupdate_checkbox_Checked(object sender, RoutedEventArgs e)
        {
            if (Tb_settings_content_autoappupdate_checkbox.IsChecked != IniFileHandler.var_AutoUpdateCheck_enabled)
            {
                ToggleAutoUpdateCheckboxCheckState();
                IniFileHandler.WriteIntoSettingsIni("AutoUpdateCheck", $"{IniFileHandler.var_AutoUpdateCheck_enabled}");
                Tb_settings_content_autoappupdate_checkbox.IsEnabled = false;

                // The one-second re-enable only happens while online services are on. Otherwise
                // the checkbox stays disabled, which matches the state the online-services
                // Unchecked handler leaves it in.
                if (IniFileHandler.var_online_services_enabled == true)
                {
                    // Create a DispatcherTimer to add a delay
                    DispatcherTimer timer = new DispatcherTimer
                    {
                        Interval = TimeSpan.FromSeconds(1) // Adjust the delay as needed
                    };

                    // Define the event handler for the Tick event
                    timer.Tick += (s, args) =>
                    {
                        Tb_settings_content_autoappupdate_checkbox.IsEnabled = true;

                        // Stop the timer
                        timer.Stop();
                    };

                    // Start the timer
                    timer.Start();
                }
            }
        }
        private void Tb_settings_content_autoappupdate_checkbox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Tb_settings_content_autoappupdate_checkbox.IsChecked != IniFileHandler.var_AutoUpdateCheck_enabled)
            {
                ToggleAutoUpdateCheckboxCheckState();
                IniFileHandler.WriteIntoSettingsIni("AutoUpdateCheck", $"{IniFileHandler.var_AutoUpdateCheck_enabled}");
                Tb_settings_content_autoappupdate_checkbox.IsEnabled = false;

                if (IniFileHandler.var_online_services_enabled == true)
                {
                    // Create a DispatcherTimer to add a delay
                    DispatcherTimer timer = new DispatcherTimer
                    {
                        Interval = TimeSpan.FromSeconds(1) // Adjust the delay as needed
                    };

                    // Define the event handler for the Tick event
                    timer.Tick += (s, args) =>
                    {
                        Tb_settings_content_autoappupdate_checkbox.IsEnabled = true;

                        // Stop the timer
                        timer.Stop();
                    };

                    // Start the timer
                    timer.Start();
                }
            }
        }

        /// <summary>
        /// This is async void and the handlers call it without awaiting. They therefore write the
        /// INI before CheckDarkModeTime finishes, and an exception here is not caught by the
        /// caller.
        /// </summary>
        private async void ToggleAutoSwitchDarkModeCheckboxCheckState()
        {
            IniFileHandler.var_AutoSwitchDarkMode_enabled = !IniFileHandler.var_AutoSwitchDarkMode_enabled;
            App.LogMessage("[Settings] Changed AutoSwitchDarkMode to " + IniFileHandler.var_AutoSwitchDarkMode_enabled.ToString());

            if (IniFileHandler.var_AutoSwitchDarkMode_enabled)
            {
                // Applies the theme for the current time first, then starts the periodic timer, so
                // the effect is immediate rather than waiting for the first tick.
                if (Timer_autoSwitchDarkModeTimer == null || !Timer_autoSwitchDarkModeTimer.IsEnabled)
                {
                    await CheckDarkModeTime();
                    AutoSwitchDarkModeTimer();
                    App.LogMessage("[Settings] AutoSwitchDarkMode enabled -> started timer");
                }
            }
            else if (!IniFileHandler.var_AutoSwitchDarkMode_enabled && Timer_autoSwitchDarkModeTimer != null && Timer_autoSwitchDarkModeTimer.IsEnabled)
            {
                Timer_autoSwitchDarkModeTimer.Stop();
                App.LogMessage("[Settings] AutoSwitchDarkMode disabled -> stopped timer");
            }
        }
        private void Tb_settings_content_AutoSwitchDarkMode_checkbox_Checked(object sender, RoutedEventArgs e)
        {
            if (Tb_settings_content_AutoSwitchDarkMode_checkbox.IsChecked != IniFileHandler.var_AutoSwitchDarkMode_enabled)
            {
                ToggleAutoSwitchDarkModeCheckboxCheckState();
                IniFileHandler.WriteIntoSettingsIni("AutoSwitchDarkMode", $"{IniFileHandler.var_AutoSwitchDarkMode_enabled}");
                Tb_settings_content_AutoSwitchDarkMode_checkbox.IsEnabled = false;

                // Create a DispatcherTimer to add a delay
                DispatcherTimer timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(1) // Adjust the delay as needed
                };

                // Define the event handler for the Tick event
                timer.Tick += (s, args) =>
                {
                    Tb_settings_content_AutoSwitchDarkMode_checkbox.IsEnabled = true;

                    // Stop the timer
                    timer.Stop();
                };

                // Start the timer
                timer.Start();
            }
        }
        private void Tb_settings_content_AutoSwitchDarkMode_checkbox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Tb_settings_content_AutoSwitchDarkMode_checkbox.IsChecked != IniFileHandler.var_AutoSwitchDarkMode_enabled)
            {
                ToggleAutoSwitchDarkModeCheckboxCheckState();
                IniFileHandler.WriteIntoSettingsIni("AutoSwitchDarkMode", $"{IniFileHandler.var_AutoSwitchDarkMode_enabled}");
                Tb_settings_content_AutoSwitchDarkMode_checkbox.IsEnabled = false;

                // Create a DispatcherTimer to add a delay
                DispatcherTimer timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(1) // Adjust the delay as needed
                };

                // Define the event handler for the Tick event
                timer.Tick += (s, args) =>
                {
                    Tb_settings_content_AutoSwitchDarkMode_checkbox.IsEnabled = true;

                    // Stop the timer
                    timer.Stop();
                };

                // Start the timer
                timer.Start();
            }
        }
        private async void Tb_settings_content_AutoSwitchDarkMode_input_savebutton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(Tb_settings_content_AutoSwitchDarkMode_inputStartTime.Text))
            {
                App.MessageBoxHelper.Show(Application.Current.TryFindResource("Msg_InputFieldEmpty") as string ?? "Input field must not be empty!", App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Warning);
                App.LogMessage("[Settings] Input field for DarkMode start time is empty");
                return;
            }
            if (string.IsNullOrEmpty(Tb_settings_content_AutoSwitchDarkMode_inputEndTime.Text))
            {
                App.MessageBoxHelper.Show(Application.Current.TryFindResource("Msg_InputFieldEmpty") as string ?? "Input field must not be empty!", App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Warning);
                App.LogMessage("[Settings] Input field for DarkMode end time is empty");
                return;
            }

            string userInputStartTime = Tb_settings_content_AutoSwitchDarkMode_inputStartTime.Text;
            string userInputEndTime = Tb_settings_content_AutoSwitchDarkMode_inputEndTime.Text;

            // Both inputs must parse. If either fails, neither start nor end is stored, so the
            // saved pair never ends up half changed.
            if (TimeSpan.TryParse(userInputStartTime, out TimeSpan parsedTimeSpanStart) && TimeSpan.TryParse(userInputEndTime, out TimeSpan parsedTimeSpanEnd))
            {
                // Assign the parsed TimeSpan to the ini file handling variables
                IniFileHandler.TimeSpan_startDarkMode = parsedTimeSpanStart;
                IniFileHandler.TimeSpan_endDarkMode = parsedTimeSpanEnd;

                // Format and assign string representation to the ini file handling variables
                string tempStartTime = $"{IniFileHandler.TimeSpan_startDarkMode.Hours}, {IniFileHandler.TimeSpan_startDarkMode.Minutes}, {IniFileHandler.TimeSpan_startDarkMode.Seconds}";
                string tempEndTime = $"{IniFileHandler.TimeSpan_endDarkMode.Hours}, {IniFileHandler.TimeSpan_endDarkMode.Minutes}, {IniFileHandler.TimeSpan_endDarkMode.Seconds}";
                IniFileHandler.Var_startDarkMode = tempStartTime;
                IniFileHandler.Var_endDarkMode = tempEndTime;
                IniFileHandler.WriteIntoSettingsIni("startDarkMode", tempStartTime ?? "");
                IniFileHandler.WriteIntoSettingsIni("endDarkMode", tempEndTime ?? "");
            }
            else
            {
                // Handle the case where the input is not a valid time
                App.MessageBoxHelper.Show((string)(Application.Current.TryFindResource("Text_InvalidTimeFormat") ?? "Invalid time. Please enter in HH:mm format."), App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // The theme is re-evaluated only when the schedule is active. This also runs after a
            // failed parse, and then uses the previously stored times.
            if (Tb_settings_content_AutoSwitchDarkMode_checkbox.IsChecked == true)
            {
                await CheckDarkModeTime();
            }

            // Locked only after the await, so the save button can still be clicked while
            // CheckDarkModeTime is running.
            Tb_settings_content_AutoSwitchDarkMode_input_savebutton.IsEnabled = false;

            // Create a DispatcherTimer to add a delay
            DispatcherTimer timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(1) // Adjust the delay as needed
            };

            // Define the event handler for the Tick event
            timer.Tick += (s, args) =>
            {
                Tb_settings_content_AutoSwitchDarkMode_input_savebutton.IsEnabled = true;

                // Stop the timer
                timer.Stop();
            };

            // Start the timer
            timer.Start();
        }

        private void ToggleSwitchAppThemeOnSystemDarkModeStateCheckboxCheckState()
        {
            IniFileHandler.var_SwitchAppThemeOnSystemDarkModeState_enabled = !IniFileHandler.var_SwitchAppThemeOnSystemDarkModeState_enabled;
            App.LogMessage("[Settings] Changed SwitchAppThemeOnSystemDarkModeState to " + IniFileHandler.var_SwitchAppThemeOnSystemDarkModeState_enabled.ToString());
        }
        private void Tb_settings_content_SwitchAppThemeOnSystemDarkModeState_checkbox_Checked(object sender, RoutedEventArgs e)
        {
            if (Tb_settings_content_SwitchAppThemeOnSystemDarkModeState_checkbox.IsChecked != IniFileHandler.var_SwitchAppThemeOnSystemDarkModeState_enabled)
            {
                ToggleSwitchAppThemeOnSystemDarkModeStateCheckboxCheckState();
                IniFileHandler.WriteIntoSettingsIni("SwitchAppThemeOnSystemDarkModeState", $"{IniFileHandler.var_SwitchAppThemeOnSystemDarkModeState_enabled}");
                // Not awaited. The UI changes below run without waiting for the theme switch to
                // finish.
                _ = ToggleDarkModeInAppAsync(true);
                // While the app follows the system dark mode, manual theme selection is disabled.
                // Unchecking gives it back.
                ComboBox_theme_settingstab.IsEnabled = false;

                Tb_settings_content_SwitchAppThemeOnSystemDarkModeState_checkbox.IsEnabled = false;

                // Create a DispatcherTimer to add a delay
                DispatcherTimer timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(1) // Adjust the delay as needed
                };

                // Define the event handler for the Tick event
                timer.Tick += (s, args) =>
                {
                    Tb_settings_content_SwitchAppThemeOnSystemDarkModeState_checkbox.IsEnabled = true;

                    // Stop the timer
                    timer.Stop();
                };

                // Start the timer
                timer.Start();
            }
        }
        private void Tb_settings_content_SwitchAppThemeOnSystemDarkModeState_checkbox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Tb_settings_content_SwitchAppThemeOnSystemDarkModeState_checkbox.IsChecked != IniFileHandler.var_SwitchAppThemeOnSystemDarkModeState_enabled)
            {
                ToggleSwitchAppThemeOnSystemDarkModeStateCheckboxCheckState();
                IniFileHandler.WriteIntoSettingsIni("SwitchAppThemeOnSystemDarkModeState", $"{IniFileHandler.var_SwitchAppThemeOnSystemDarkModeState_enabled}");
                _ = ToggleDarkModeInAppAsync(true);
                // The system menu and title bar are forced to light right after the theme toggle
                // is started. These calls can run before that asynchronous toggle has completed.
                EnableLightSystemMenu(); // enable system menu
                SetTitleBarLightMode(); // set title bar to light mode
                ComboBox_theme_settingstab.IsEnabled = true;
                Tb_settings_content_SwitchAppThemeOnSystemDarkModeState_checkbox.IsEnabled = false;

                // Create a DispatcherTimer to add a delay
                DispatcherTimer timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(1) // Adjust the delay as needed
                };

                // Define the event handler for the Tick event
                timer.Tick += (s, args) =>
                {
                    Tb_settings_content_SwitchAppThemeOnSystemDarkModeState_checkbox.IsEnabled = true;

                    // Stop the timer
                    timer.Stop();
                };

                // Start the timer
                timer.Start();
            }
        }

        //
        // ToggleUseNewDarkThemeColorsForWin11MicaCheckboxCheckState
        //
        private void ToggleUseNewDarkThemeColorsForWin11MicaCheckboxCheckState()
        {
            // The flag and App.UseNewDarkThemeColorsForWin11Mica are kept equal here. This method
            // does not write the INI and does not re-apply the theme.
            IniFileHandler.var_UseNewDarkThemeColorsForWin11Mica_enabled = !IniFileHandler.var_UseNewDarkThemeColorsForWin11Mica_enabled;
            App.UseNewDarkThemeColorsForWin11Mica = IniFileHandler.var_UseNewDarkThemeColorsForWin11Mica_enabled;
            App.LogMessage("[Settings] Changed UseNewDarkThemeColorsForWin11Mica to " + IniFileHandler.var_UseNewDarkThemeColorsForWin11Mica_enabled.ToString());
        }
    }
}
