/*
 * Handles the settings and admin parts of the main window: check-box, save-button and dashboard
 * handlers store the user's choices through IniFileHandler, keep its static fields in step, and
 * update the affected controls. Each check-box handler first compares the box's IsChecked with the
 * stored flag, so a box that code sets to match the flag triggers no second toggle. Several
 * handlers then disable their control for one second using a one-shot DispatcherTimer. The
 * brightness save handler switches the auto-brightness feature off, validates and stores the
 * schedule, then switches it back on and restarts its timer. Elevation helpers relaunch the
 * executable with the runas verb, and two uxtheme imports switch the menu theme.
 */
using System;
using System.Diagnostics; //For System.Diagnostics.Process.Start
using System.IO;
using System.Linq;
using System.Management;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shell;
using System.Windows.Threading;

using Forms = System.Windows.Forms;

using System.Runtime.Serialization.Json;

using Microsoft.Win32;


using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using MessageBox = System.Windows.MessageBox;
using Orientation = System.Windows.Controls.Orientation;
using Path = System.IO.Path;
using ProgressBar = System.Windows.Controls.ProgressBar;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using TextBox = System.Windows.Controls.TextBox;
using Timer = System.Windows.Forms.Timer;

namespace IxnoVio
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// The leading # in EntryPoint binds this import by ordinal rather than by name. The int is
        /// passed through unchanged: EnableDarkSystemMenu passes 2 and EnableLightSystemMenu passes
        /// 3. If the DLL has no such ordinal, the runtime throws EntryPointNotFoundException on the
        /// first call, and both callers catch it.
        /// </summary>
        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "#135")]
        private static extern int SetPreferredContextMenueColor(int preferredAppMode);

        /// <summary>
        /// Also bound by ordinal. Both callers invoke it right after SetPreferredContextMenueColor
        /// inside the same try block, so if the first call throws, this one is skipped.
        /// </summary>
        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "#136")]
        private static extern void FlushMenuThemes();

        /// <summary>
        /// Starts false, and this file only ever sets it to true. That happens in the brightness
        /// save handler, just before it stops and recreates Timer_AutoSetDisplayBrightness.
        /// </summary>
        private bool InstantlyStartTimer_AutoSetDisplayBrightness = false;

        private void Tb_settings_content_UseNewDarkThemeColorsForWin11Mica_checkbox_Checked(object sender, RoutedEventArgs e)
        {
            // IsChecked is a bool? while the stored flag is a bool. They differ only when the box
            // now disagrees with the stored value, as after a user click. Example: stored false,
            // user checks the box, true != false, so the toggle runs. A box set from code to the
            // stored value passes the guard untouched.
            if (Tb_settings_content_UseNewDarkThemeColorsForWin11Mica_checkbox.IsChecked != IniFileHandler.var_UseNewDarkThemeColorsForWin11Mica_enabled)
            {
                ToggleUseNewDarkThemeColorsForWin11MicaCheckboxCheckState();
                // Persists whatever value the toggle left in
                // var_UseNewDarkThemeColorsForWin11Mica_enabled. Interpolating a bool writes
                // "True" or "False".
                IniFileHandler.WriteIntoSettingsIni("UseNewDarkThemeColorsForWin11Mica", $"{IniFileHandler.var_UseNewDarkThemeColorsForWin11Mica_enabled}");
                // Colors are refreshed only while the Mica theme is active. Under any other theme,
                // this handler only changes the stored value.
                if (IniFileHandler.Var_AppTheme == "Windows11Mica")
                {
                    // Reapplies the theme colors for the current dark-mode state, so the new
                    // setting shows without changing the mode itself.
                    UpdateThemeColors(App.Instance.DarkModeEnabled);
                }

                // Workaround: Entprelle kurz, damit der Handler nicht doppelt feuert
                Tb_settings_content_UseNewDarkThemeColorsForWin11Mica_checkbox.IsEnabled = false;
                // Each click creates a fresh timer. The Tick lambda captures t so it can stop
                // itself, making the timer fire once, one second later, on the UI thread where the
                // check box may be touched.
                var t = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                t.Tick += (s, args) =>
                {
                    Tb_settings_content_UseNewDarkThemeColorsForWin11Mica_checkbox.IsEnabled = true;
                    // Stopping here is what makes the timer one-shot; without it, the timer would
                    // tick, and re-enable the box, every second.
                    t.Stop();
                };
                t.Start();
            }
        }

        private void Tb_settings_content_UseNewDarkThemeColorsForWin11Mica_checkbox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Same guard in the other direction. Example: stored true, user unchecks the box,
            // false != true, so the toggle runs once.
            if (Tb_settings_content_UseNewDarkThemeColorsForWin11Mica_checkbox.IsChecked != IniFileHandler.var_UseNewDarkThemeColorsForWin11Mica_enabled)
            {
                ToggleUseNewDarkThemeColorsForWin11MicaCheckboxCheckState();
                IniFileHandler.WriteIntoSettingsIni("UseNewDarkThemeColorsForWin11Mica", $"{IniFileHandler.var_UseNewDarkThemeColorsForWin11Mica_enabled}");
                if (IniFileHandler.Var_AppTheme == "Windows11Mica")
                {
                    UpdateThemeColors(App.Instance.DarkModeEnabled);
                }

                // Workaround: Entprelle kurz, damit der Handler nicht doppelt feuert
                Tb_settings_content_UseNewDarkThemeColorsForWin11Mica_checkbox.IsEnabled = false;
                // Same one-second, self-stopping re-enable timer as in the Checked handler.
                var t = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                t.Tick += (s, args) =>
                {
                    Tb_settings_content_UseNewDarkThemeColorsForWin11Mica_checkbox.IsEnabled = true;
                    t.Stop();
                };
                t.Start();
            }
        }

        /// <summary>
        /// Flips the auto-brightness flag, writes and logs it, then brings the timer, the check box
        /// and the manual brightness ComboBox in line with the new value. The save handler calls
        /// this twice to pause and resume the feature around a change.
        /// </summary>
        private void ToggleAutoSetDisplayBrightnessCheckboxCheckState()
        {
            IniFileHandler.var_AutoSetDisplayBrightness_enabled = !IniFileHandler.var_AutoSetDisplayBrightness_enabled;
            // Written before the timer is touched, so the ini value already reflects the new state
            // even if starting the timer fails.
            IniFileHandler.WriteIntoSettingsIni("AutoSetDisplayBrightness", $"{IniFileHandler.var_AutoSetDisplayBrightness_enabled}");
            App.LogMessage("[Settings] Changed AutoSetDisplayBrightness to " + IniFileHandler.var_AutoSetDisplayBrightness_enabled.ToString());

            if (IniFileHandler.var_AutoSetDisplayBrightness_enabled)
            {
                // Calls AutoSetDisplayBrightnessTimer only when no timer exists yet or the
                // existing one is stopped. A timer that is already running is left as it is.
                if (Timer_AutoSetDisplayBrightness == null || !Timer_AutoSetDisplayBrightness.IsEnabled)
                {
                    AutoSetDisplayBrightnessTimer();
                    App.LogMessage("[Settings] AutoSetDisplayBrightness enabled -> started timer");
                }

                // This raises Checked only if the box was unchecked. The handler's guard then
                // finds box and flag equal and does nothing, which lets the save handler call this
                // method without recursion.
                Tb_settings_content_AutoSetDisplayBrightness_checkbox.IsChecked = true;
                // While automatic brightness is on, the manual ComboBox is locked and reset to its
                // first entry. Turning the feature off unlocks it, again at index 0.
                ComboBox_brightness.IsEnabled = false;
                ComboBox_brightness.SelectedIndex = 0;
            }
            else if (!IniFileHandler.var_AutoSetDisplayBrightness_enabled)
            {
                // Only a timer that exists and is running gets stopped. A null timer, never
                // created, is skipped without error.
                if (Timer_AutoSetDisplayBrightness != null && Timer_AutoSetDisplayBrightness.IsEnabled)
                {
                    Timer_AutoSetDisplayBrightness.Stop();
                    App.LogMessage("[Settings] AutoSetDisplayBrightness disabled -> stopped timer");
                }

                Tb_settings_content_AutoSetDisplayBrightness_checkbox.IsChecked = false;
                ComboBox_brightness.IsEnabled = true;
                ComboBox_brightness.SelectedIndex = 0;
            }
        }

        private void Tb_settings_content_AutoSetDisplayBrightness_checkbox_Checked(object sender, RoutedEventArgs e)
        {
            // Acts only when the box disagrees with the stored flag. A Checked event caused by the
            // toggle method setting IsChecked itself therefore ends here.
            if (Tb_settings_content_AutoSetDisplayBrightness_checkbox.IsChecked != IniFileHandler.var_AutoSetDisplayBrightness_enabled)
            {
                ToggleAutoSetDisplayBrightnessCheckboxCheckState();

                // Workaround: Entprelle kurz, damit der Handler nicht doppelt feuert
                Tb_settings_content_AutoSetDisplayBrightness_checkbox.IsEnabled = false;
                // Locks the box for one second; the Tick lambda re-enables it and stops its own
                // timer.
                var t = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                t.Tick += (s, args) =>
                {
                    Tb_settings_content_AutoSetDisplayBrightness_checkbox.IsEnabled = true;
                    t.Stop();
                };
                t.Start();
            }
        }

        private void Tb_settings_content_AutoSetDisplayBrightness_checkbox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Mirror of the Checked guard. Stored true with the box now unchecked means a real
            // change, so the toggle runs.
            if (Tb_settings_content_AutoSetDisplayBrightness_checkbox.IsChecked != IniFileHandler.var_AutoSetDisplayBrightness_enabled)
            {
                ToggleAutoSetDisplayBrightnessCheckboxCheckState();

                // Workaround: Entprelle kurz, damit der Handler nicht doppelt feuert
                Tb_settings_content_AutoSetDisplayBrightness_checkbox.IsEnabled = false;
                // Same one-shot, one-second re-enable as in the Checked handler.
                var t = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                t.Tick += (s, args) =>
                {
                    Tb_settings_content_AutoSetDisplayBrightness_checkbox.IsEnabled = true;
                    t.Stop();
                };
                t.Start();
            }
        }

        private void Tb_settings_content_AutoSetDisplayBrightness_input_savebutton_Click(object sender, RoutedEventArgs e)
        {
            //Disable AutoSetDisplayBrightness if it was although that Button was clicked
            bool AutoSetDisplayBrightness_enabled = false;
            // If the feature is on, it is switched off first: the timer stops, the box unchecks
            // and the ComboBox unlocks. The local flag remembers this so the feature can be
            // switched back on once the new values are stored.
            if (IniFileHandler.var_AutoSetDisplayBrightness_enabled)
            {
                AutoSetDisplayBrightness_enabled = true;
                ToggleAutoSetDisplayBrightnessCheckboxCheckState();
            }

            string startTime = Tb_settings_content_AutoSetDisplayBrightness_inputStartTime.Text;
            string endTime = Tb_settings_content_AutoSetDisplayBrightness_inputEndTime.Text;
            string displayNormalBrightnessLevel = Tb_settings_content_AutoSetDisplayBrightness_inputDisplayNormalBrightnessLevel.Text;
            string displayDimmingLevel = Tb_settings_content_AutoSetDisplayBrightness_inputDisplayDimmingLevel.Text;

            int displayNormalBrightnessLevelInt;
            // The brightness text is parsed before any emptiness check. An empty or non-numeric
            // field fails here and shows the brightness-range message.
            if (!int.TryParse(displayNormalBrightnessLevel, out displayNormalBrightnessLevelInt))
            {
                App.MessageBoxHelper.Show(Application.Current.TryFindResource("Msg_InvalidBrightnessInput") as string ?? "Please enter a number between 0 and 100 for the screen brightness!",
                                 App.AppName ?? "",
                                 MessageBoxButton.OK,
                                 MessageBoxImage.Warning);
                App.LogMessage("[Settings_AutoSetDisplayBrightness] ERROR while trying to parse " + displayNormalBrightnessLevel + " from input field Tb_settings_content_AutoSetDisplayBrightness_inputDisplayNormalBrightnessLevel into int");
                return;
            }

            int displayDimmingLevelInt;
            if (!int.TryParse(displayDimmingLevel, out displayDimmingLevelInt))
            {
                App.MessageBoxHelper.Show(Application.Current.TryFindResource("Msg_InvalidBrightnessInput") as string ?? "Please enter a number between 0 and 100 for the screen brightness!",
                                 App.AppName ?? "",
                                 MessageBoxButton.OK,
                                 MessageBoxImage.Warning);
                App.LogMessage("[Settings_AutoSetDisplayBrightness] ERROR while trying to parse " + displayDimmingLevel + " from input field Tb_settings_content_AutoSetDisplayBrightness_inputDisplayDimmingLevel into int");
                return;
            }

            // Only emptiness is checked for the time fields here. Their format is checked later by
            // TimeSpan.TryParse.
            if (string.IsNullOrEmpty(startTime))
            {
                App.MessageBoxHelper.Show(Application.Current.TryFindResource("Msg_FieldMustNotBeEmpty") as string ?? "Field must not be empty!",
                                 App.AppName ?? "",
                                 MessageBoxButton.OK,
                                 MessageBoxImage.Warning);
                App.LogMessage("[Settings_AutoSetDisplayBrightness] Input field for AutoSetDisplayBrightness start time is empty");
                return;
            }

            if (string.IsNullOrEmpty(endTime))
            {
                App.MessageBoxHelper.Show(Application.Current.TryFindResource("Msg_FieldMustNotBeEmpty") as string ?? "Field must not be empty!",
                                 App.AppName ?? "",
                                 MessageBoxButton.OK,
                                 MessageBoxImage.Warning);
                App.LogMessage("[Settings_AutoSetDisplayBrightness] Input field for AutoSetDisplayBrightness end time is empty");
                return;
            }

            if (string.IsNullOrEmpty(displayNormalBrightnessLevel))
            {
                App.MessageBoxHelper.Show(Application.Current.TryFindResource("Msg_FieldMustNotBeEmpty") as string ?? "Field must not be empty!",
                                 App.AppName ?? "",
                                 MessageBoxButton.OK,
                                 MessageBoxImage.Warning);
                App.LogMessage("[Settings_AutoSetDisplayBrightness] Input field for AutoSetDisplayBrightness normal level is empty");
                return;
            }

            if (string.IsNullOrEmpty(displayDimmingLevel))
            {
                App.MessageBoxHelper.Show(Application.Current.TryFindResource("Msg_FieldMustNotBeEmpty") as string ?? "Field must not be empty!",
                                 App.AppName ?? "",
                                 MessageBoxButton.OK,
                                 MessageBoxImage.Warning);
                App.LogMessage("[Settings_AutoSetDisplayBrightness] Input field for AutoSetDisplayBrightness normal level is empty");
                return;
            }

            // Valid levels are 0 to 100 inclusive: 0 and 100 pass, while -1 or 101 shows the range
            // message and returns before anything is stored.
            if (displayNormalBrightnessLevelInt < 0 || displayNormalBrightnessLevelInt > 100)
            {
                App.MessageBoxHelper.Show(Application.Current.TryFindResource("Msg_InvalidBrightnessInput") as string ?? "Please enter a number between 0 and 100 for the screen brightness!",
                                 App.AppName ?? "",
                                 MessageBoxButton.OK,
                                 MessageBoxImage.Warning);
                App.LogMessage("[Settings_AutoSetDisplayBrightness] Input field for AutoSetDisplayBrightness normal level is empty");
                return;
            }
            // Same inclusive 0 to 100 range, applied to the dimming level.
            if (displayDimmingLevelInt < 0 || displayDimmingLevelInt > 100)
            {
                App.MessageBoxHelper.Show(Application.Current.TryFindResource("Msg_InvalidBrightnessInput") as string ?? "Please enter a number between 0 and 100 for the screen brightness!",
                                 App.AppName ?? "",
                                 MessageBoxButton.OK,
                                 MessageBoxImage.Warning);
                App.LogMessage("[Settings_AutoSetDisplayBrightness] Input field for AutoSetDisplayBrightness normal level is empty");
                return;
            }

            TimeSpan startTime_TimeSpan;
            TimeSpan endTime_TimeSpan;
            // Both times must parse as TimeSpan; "22:30" gives 22 hours and 30 minutes. Because &&
            // short-circuits, the end time is parsed only after the start time succeeded. If
            // either fails, the invalid-time message appears and nothing is written.
            if (TimeSpan.TryParse(startTime, out startTime_TimeSpan) && TimeSpan.TryParse(endTime, out endTime_TimeSpan)
                && (displayNormalBrightnessLevelInt > 0 || displayNormalBrightnessLevelInt < 100)
                && (displayDimmingLevelInt > 0 || displayDimmingLevelInt < 100))
            {
                // The static fields are updated first, then the same values are written to the ini
                // file below.
                IniFileHandler.TimeSpan_startDisplayDimming = startTime_TimeSpan;
                IniFileHandler.TimeSpan_endDisplayDimming = endTime_TimeSpan;
                IniFileHandler.var_DisplayNormalBrightnessLevel = displayNormalBrightnessLevelInt;
                IniFileHandler.var_DisplayDimmingLevel = displayDimmingLevelInt;
                // Times are stored as hours, minutes and seconds separated by comma and space,
                // without padding. For example, "07:05" becomes "7, 5, 0", and "22:30" becomes
                // "22, 30, 0".
                string startStr = $"{IniFileHandler.TimeSpan_startDisplayDimming.Hours}, {IniFileHandler.TimeSpan_startDisplayDimming.Minutes}, {IniFileHandler.TimeSpan_startDisplayDimming.Seconds}";
                string endStr = $"{IniFileHandler.TimeSpan_endDisplayDimming.Hours}, {IniFileHandler.TimeSpan_endDisplayDimming.Minutes}, {IniFileHandler.TimeSpan_endDisplayDimming.Seconds}";
                // The string forms are also kept in Var_startDisplayDimming and
                // Var_endDisplayDimming, matching exactly what goes to the file.
                IniFileHandler.Var_startDisplayDimming = startStr;
                IniFileHandler.Var_endDisplayDimming = endStr;
                IniFileHandler.WriteIntoSettingsIni("startDisplayDimming", startStr);
                IniFileHandler.WriteIntoSettingsIni("endDisplayDimming", endStr);
                IniFileHandler.WriteIntoSettingsIni("DisplayNormalBrightnessLevel", $"{displayNormalBrightnessLevelInt}");
                IniFileHandler.WriteIntoSettingsIni("DisplayDimmingLevel", $"{displayDimmingLevelInt}");
            }
            else
            {
                App.MessageBoxHelper.Show(Application.Current.TryFindResource("Text_InvalidTimeFormat") as string ?? "Invalid time. Please enter in HH:mm format.",
                                 App.AppName ?? "",
                                 MessageBoxButton.OK,
                                 MessageBoxImage.Warning);
                App.LogMessage("[Settings_AutoSetDisplayBrightness] Time format is invalid");
                return;
            }

            // Switches the feature back on. The timer was stopped at the start, so the toggle's
            // check sees a stopped timer and calls AutoSetDisplayBrightnessTimer again.
            if (AutoSetDisplayBrightness_enabled)
            {
                ToggleAutoSetDisplayBrightnessCheckboxCheckState();
            }

            // After a resume above, the timer is running again. This block therefore stops it and
            // creates it once more, with InstantlyStartTimer_AutoSetDisplayBrightness set first.
            // Any exception during the restart is only logged.
            if (Timer_AutoSetDisplayBrightness != null && Timer_AutoSetDisplayBrightness.IsEnabled)
            {
                App.LogMessage("[Settings_AutoSetDisplayBrightness] Reset Timer_AutoSetDisplayBrightness because AutoSetDisplayBrightness was activated");
                try
                {
                    InstantlyStartTimer_AutoSetDisplayBrightness = true;
                    Timer_AutoSetDisplayBrightness.Stop();
                    AutoSetDisplayBrightnessTimer();
                    App.LogMessage("[Settings_AutoSetDisplayBrightness] Successfully reset Timer_AutoSetDisplayBrightness");
                }

                catch (Exception ex)
                {
                    App.LogMessage("[Settings_AutoSetDisplayBrightness] ERROR while resetting Timer_AutoSetDisplayBrightness: " + ex);
                }
            }

            // Workaround: Entprelle kurz, damit der Handler nicht doppelt feuert
            Tb_settings_content_AutoSetDisplayBrightness_input_savebutton.IsEnabled = false;
            // Reached only after a successful save. Every early return above leaves the save
            // button enabled.
            var t = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            t.Tick += (s, args) =>
            {
                Tb_settings_content_AutoSetDisplayBrightness_input_savebutton.IsEnabled = true;
                t.Stop();
            };
            t.Start();
        }

        private void Tb_settings_content_username_saveButton_Click(object sender, RoutedEventArgs e)
        {
            // Checked before any validation: an unchanged name shows an info box and returns, so
            // the stored name is never rewritten with itself. A null stored name never equals the
            // box text, so an empty box falls through to the emptiness check.
            if (Tb_settings_content_username_input.Text == IniFileHandler.Var_Dashboard_Username)
            {
                App.MessageBoxHelper.Show(Application.Current.TryFindResource("UsernameUnchanged_Message") as string ?? "The username is unchanged.",
                    App.AppName,
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                App.LogMessage("[Settings_SetUsername] Username \"" + IniFileHandler.Var_Dashboard_Username + "\" has not changed");
                return;
            }

            // IsNullOrEmpty lets a whitespace-only name through to the regex, which rejects it
            // because spaces are not allowed.
            if (string.IsNullOrEmpty(Tb_settings_content_username_input.Text))
            {
                App.MessageBoxHelper.Show(Application.Current.TryFindResource("UsernameNotEmpty_Error") as string ?? "The username cannot be empty!",
                    App.AppName,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                App.LogMessage("[Settings_SetUsername] Username input field is empty. Previous username \"" + IniFileHandler.Var_Dashboard_Username + "\"");
                return;
            }


            // Accepts 1 to 30 characters, each a Unicode letter, a combining mark or an ASCII
            // digit. "User42" passes, "User 42" fails on the space, and "Ab-c" fails on the
            // hyphen. CultureInvariant keeps matching independent of the current culture.
            if (Regex.IsMatch(Tb_settings_content_username_input.Text, @"^[\p{L}\p{M}0-9]{1,30}$",
                RegexOptions.CultureInvariant))
            {
                // The order is memory, then file (null written as ""), then label.
                // SetDashboardUsername reads the same static field to build the greeting.
                IniFileHandler.Var_Dashboard_Username = Tb_settings_content_username_input.Text;
                IniFileHandler.WriteIntoSettingsIni("Username", IniFileHandler.Var_Dashboard_Username ?? "");
                SetDashboardUsername();
                App.LogMessage("[Settings_SetUsername] Changed username to \"" + IniFileHandler.Var_Dashboard_Username + "\"");

                // Workaround: Entprelle kurz, damit der Handler nicht doppelt feuert
                Tb_settings_content_username_savebutton.IsEnabled = false;
                // The one-second lock applies only after an accepted change. Rejected input leaves
                // the save button enabled for another try.
                var t = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                t.Tick += (s, args) =>
                {
                    Tb_settings_content_username_savebutton.IsEnabled = true;
                    t.Stop();
                };
                t.Start();
            }
            else
            {
                App.MessageBoxHelper.Show(Application.Current.TryFindResource("UsernameInputFirstSetupError") as string ?? "The username may only contain uppercase and lowercase letters, digits, and be at most 30 characters long!",
                                 App.AppName ?? "",
                                 MessageBoxButton.OK,
                                 MessageBoxImage.Warning);
                App.LogMessage("[Settings_SetUsername] Tried to change username to " + Tb_settings_content_username_input.Text + ": the username may only contain uppercase and lowercase letters and numbers and be a maximum of 30 characters long");
            }

        }

        private void SetDashboardUsername()
        {
            try
            {
                // Both texts come from the application resources, falling back to English when a
                // key is missing.
                string welcomeText = Application.Current.TryFindResource("Dashboard_Welcome_Text") as string ?? "Welcome";
                string defaultUserText = Application.Current.TryFindResource("Dashboard_DefaultUser_Text") as string ?? "User";

                // A null, empty or whitespace-only name gets the default greeting. With the
                // fallback texts, "User42" gives "Welcome, User42!" and no name gives "Welcome,
                // User!".
                if (!string.IsNullOrWhiteSpace(IniFileHandler.Var_Dashboard_Username))
                {
                    // Username is set → personalized greeting
                    txtblock_username.Text = welcomeText + ", " + IniFileHandler.Var_Dashboard_Username + "!";
                }
                else
                {
                    // Username is NULL → default greeting
                    txtblock_username.Text = welcomeText + ", " + defaultUserText + "!";
                }

                App.LogMessage("[SetDashboardUsername] Changed username to \"" + IniFileHandler.Var_Dashboard_Username + "\"");
            }
            catch (Exception ex)
            {
                // On any exception, the default greeting is written anyway, so the label is not
                // left with an older value.
                App.LogMessage("ERROR: While writing dashboard username: " + ex);
                string welcomeText = Application.Current.TryFindResource("Dashboard_Welcome_Text") as string ?? "Welcome";
                string defaultUserText = Application.Current.TryFindResource("Dashboard_DefaultUser_Text") as string ?? "User";
                txtblock_username.Text = welcomeText + ", " + defaultUserText + "!";
            }
        }

        private void Button_shortcuts_useractions_create_new_user_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Shortcuts] Button Button_shortcuts_useractions_create_new_user clicked");

            //Check if program is run with admin privileges and if not, start it with admin privileges. If the admin privileges are already given, open a new Add User window.
            if (!IsRunAsAdmin())
            {
                // In expert mode, || short-circuits, so the question is never shown and the
                // relaunch starts at once. Otherwise only a Yes answer relaunches; No does
                // nothing.
                string elevationRequestMessage = Application.Current.TryFindResource("Msg_AdminRightsRequired_Text") as string ?? "This function requires administrator privileges. Should it be restarted with elevated privileges?";
                if (IniFileHandler.var_expertMode_enabled || App.MessageBoxHelper.Show(elevationRequestMessage, App.AppName ?? "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    StartCreateUserAsAdmin();
                }
            }
            else
            {
                // Already elevated: the account manager opens in this process, with no restart.
                App.Instance.OpenLocalWinAccountManager();
            }
        }

        private void StartCreateUserAsAdmin()
        {
            try
            {
                // argument /createuser will open the add user window after restart
                string args = "/createuser"; //defaults to opening the "Add User" window after restart

                // With console logging on, /logging is passed ahead of /createuser, so the
                // elevated instance also logs.
                if (App.Var_ConsoleLoggingEnabled)
                {
                    args = "/logging /createuser";
                }

                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                // The path is the folder of argv[0] plus the fixed name IxnoVio.exe. Whatever this
                // file is called, IxnoVio.exe from that same folder is launched.
                startInfo.FileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]), "IxnoVio.exe");
                startInfo.Verb = "runas"; // "runas" gives admin privileges
                // ProcessStartInfo honours Verb only with UseShellExecute set to true. Without it,
                // runas would be ignored and no elevation prompt would appear.
                startInfo.UseShellExecute = true;
                startInfo.Arguments = args;

                // This process keeps running, and only the new instance receives /createuser. If
                // the elevation prompt is declined, Process.Start throws and the catch below
                // reports it.
                System.Diagnostics.Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                App.LogMessage("[StartCreateUserAsAdmin] ERROR: While starting LocalWinAccountManager with admin privileges: " + ex);
                // Resource texts may hold literal backslash-n pairs, which Replace turns into line
                // breaks. ex.Message then fills {0}.
                string msgTemplate = Application.Current.TryFindResource("Msg_AdminStartLocalAccounts_Error") as string
                     ?? "Error while launching 'Local Windows account management' with elevated rights:\\n\\n{0}";
                App.MessageBoxHelper.Show(string.Format(msgTemplate.Replace("\\n", Environment.NewLine), ex.Message),
                                 App.AppName ?? "",
                                 MessageBoxButton.OK,
                                 MessageBoxImage.Error);
            }
        }

        public bool IsRunAsAdmin()
        {
            // Decides elevation by asking whether the current Windows identity is in the built-in
            // Administrators role.
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        private void StartAsAdmin()
        {

            // argv[0] names the running program. The remaining arguments are joined with single
            // spaces, so "/logging /createuser" stays "/logging /createuser".
            string exePath = Environment.GetCommandLineArgs()[0];
            string args = string.Join(" ", Environment.GetCommandLineArgs().Skip(1));

            // A substring test: any argument text containing "/logging" selects the logging
            // branch.
            if (args.Contains("/logging"))
            {
                // The logging variant is expected as IxnoVio_Logging.exe in the same folder as the
                // running program.
                string path = Path.Combine(Path.GetDirectoryName(exePath), "IxnoVio_Logging.exe");

                if (File.Exists(path))
                {
                    try
                    {
                        ProcessStartInfo startInfo = new ProcessStartInfo();
                        // No Arguments are set, so the elevated instance starts without the
                        // current command-line arguments.
                        startInfo.FileName = path;
                        startInfo.Verb = "runas"; //"runas" gives admin privileges
                        startInfo.UseShellExecute = true;

                        App.LogMessage("[StartAsAdmin] Restarting into Admin-Mode with logging");
                        Process.Start(startInfo);
                        // MainWindow_Closing is unhooked before Close so that it does not run for
                        // this close. The elevated instance has already been started at this
                        // point.
                        Closing -= MainWindow_Closing;
                        Close();
                    }
                    catch (Exception ex)
                    {
                        // On failure, Close is never reached, so the current window stays open
                        // after the error box.
                        App.LogMessage("[StartAsAdmin] ERROR: While restarting in Admin-Mode with logging: " + ex);
                        App.MessageBoxHelper.Show(string.Format((Application.Current.TryFindResource("Msg_Error_StartAppElevated") as string ?? "Error starting the application with elevated privileges:\n{0}").Replace("\\n", Environment.NewLine), ex.Message),
                                     App.AppName ?? "",
                                     MessageBoxButton.OK,
                                     MessageBoxImage.Error);
                    }
                }
                else
                {
                    // The logging executable is missing, so this branch logs and falls back to the
                    // plain, unelevated relaunch below.
                    App.LogMessage("[RestartProgram] Could not find file " + path + " -> restarting without logging");
                    // This fallback starts IxnoVio.exe from the same folder with the same arguments
                    // without "runas", so it runs unelevated, and then ends the process.
                    Process.Start(Path.Combine(Path.GetDirectoryName(exePath), "IxnoVio.exe"), args);
                    System.Environment.Exit(0);
                    return;
                }
            }
            else
            {
                try
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    // Non-logging branch: IxnoVio.exe is relaunched elevated from the folder of
                    // argv[0], again without arguments.
                    startInfo.FileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]), "IxnoVio.exe");
                    startInfo.Verb = "runas"; //"runas" gives admin privileges
                    startInfo.UseShellExecute = true;

                    App.LogMessage("[StartAsAdmin] Restarting into Admin-Mode");
                    Process.Start(startInfo);
                    // As in the logging branch, the closing handler is removed so that closing
                    // this window skips it.
                    Closing -= MainWindow_Closing;
                    Close();
                }
                catch (Exception ex)
                {
                    App.LogMessage("[StartAsAdmin] ERROR: While restarting in Admin-Mode: " + ex);
                    App.MessageBoxHelper.Show(string.Format((Application.Current.TryFindResource("Msg_Error_StartAppElevated") as string ?? "Error starting the application with elevated privileges:\n{0}").Replace("\\n", Environment.NewLine), ex.Message),
                                     App.AppName ?? "",
                                     MessageBoxButton.OK,
                                     MessageBoxImage.Error);
                }
            }
        }

        private void Button_run_app_as_admin_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Dashboard] Button Button_run_app_as_admin clicked");

            // Only a non-elevated process restarts. When already elevated, the click produces just
            // the log line.
            if (!IsRunAsAdmin())
            {
                StartAsAdmin();
                return;
            }
        }

        private void Tb_settings_content_resetsettings_Button_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Settings] Button Tb_settings_content_resetsettings_button clicked");
            // {0} receives App.AppName, and literal backslash-n pairs in the resource text become
            // line breaks.
            MessageBoxResult result = App.MessageBoxHelper.Show(string.Format((Application.Current.TryFindResource("Msg_ResetSettingsConfirmation") as string ?? "This will reset all settings, restart {0}, and open the setup screen.\n\nProceed?").Replace("\\n", Environment.NewLine), App.AppName),
                                              App.AppName ?? "",
                                              MessageBoxButton.YesNo,
                                              MessageBoxImage.Question);

            // Only Yes proceeds; No or closing the box leaves the settings untouched.
            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    // RestartProgram runs whether or not the ini file existed. A missing file is
                    // only logged.
                    if (File.Exists(IniFileHandler.Var_IniFullPath))
                    {
                        File.Delete(IniFileHandler.Var_IniFullPath);
                        App.LogMessage("[Settings] Successfully deleted settings file");
                        App.LogMessage("[Settings] Restarting into setup");
                        RestartProgram();
                    }
                    else
                    {
                        App.LogMessage("[Settings] ERROR while deleting settings file failed: File not existing; restarting program");
                        RestartProgram();
                    }
                }
                catch (Exception ex)
                {
                    // Reached if File.Delete or RestartProgram throws. A failing delete leaves the
                    // file in place and shows the error instead of restarting.
                    App.LogMessage("[Settings] Deleted settings file failed -> " + ex);
                    App.MessageBoxHelper.Show(string.Format((Application.Current.TryFindResource("Msg_Error_ResetApp") as string ?? "Error resetting the application:\n{0}").Replace("\\n", Environment.NewLine), ex.Message),
                                     App.AppName ?? "",
                                     MessageBoxButton.OK,
                                     MessageBoxImage.Error);
                }
            }
        }

        private void EnableDarkSystemMenu()
        {
            try
            {
                // Passes 2 to the ordinal import, then flushes menu themes. Any failure is only
                // logged, so the window keeps working with the previous menu look.
                SetPreferredContextMenueColor(2);
                FlushMenuThemes();
            }
            catch (Exception ex)
            {
                App.LogMessage("[EnableDarkSystemMenu] ERROR: While setting dark context menus -> " + ex);
            }
        }

        private void EnableLightSystemMenu()
        {
            try
            {
                // Same sequence as EnableDarkSystemMenu, but passes 3.
                SetPreferredContextMenueColor(3);
                FlushMenuThemes();
            }
            catch (Exception ex)
            {
                App.LogMessage("[EnableLightSystemMenu] ERROR: While setting light context menus -> " + ex);
            }
        }

        private void Button_ShowCustomMessageBox_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Beta-Features] Button Button_ShowCustomMessageBox clicked");
            // Four calls run in sequence, one per icon type: information, question, error and
            // warning, with OK, YesNo, OKCancel and YesNoCancel buttons. Each text is a base line,
            // a newline and a type line, each taken from resources or an English fallback. The
            // results are discarded.
            CustomMessageBox.Show((Application.Current.TryFindResource("Msg_Custom_Base") as string ?? "This is a test for a customized message box.")
            + "\n" + (Application.Current.TryFindResource("Msg_Type_Info") as string ?? "Type: Information"),
                     App.AppName,
                     MessageBoxButton.OK,
                     MessageBoxImage.Information);
            CustomMessageBox.Show((Application.Current.TryFindResource("Msg_Custom_Base") as string ?? "This is a test for a customized message box.")
            + "\n" + (Application.Current.TryFindResource("Msg_Type_Question") as string ?? "Type: Question"),
                     App.AppName,
                     MessageBoxButton.YesNo,
                     MessageBoxImage.Question);
            CustomMessageBox.Show((Application.Current.TryFindResource("Msg_Custom_Base") as string ?? "This is a test for a customized message box.")
            + "\n" + (Application.Current.TryFindResource("Msg_Type_Error") as string ?? "Type: Error"),
                     App.AppName,
                     MessageBoxButton.OKCancel,
                     MessageBoxImage.Error);
            CustomMessageBox.Show((Application.Current.TryFindResource("Msg_Custom_Base") as string ?? "This is a test for a customized message box.")
            + "\n" + (Application.Current.TryFindResource("Msg_Type_Warning") as string ?? "Type: Warning"),
                     App.AppName,
                     MessageBoxButton.YesNoCancel,
                     MessageBoxImage.Warning);
        }
        private void Button_ShowDefaultMessageBox_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Beta-Features] Button Button_ShowDefaultMessageBox clicked");
            // The same four cases through the standard WPF MessageBox. Each Show blocks until
            // closed, so the boxes appear one after another. Asterisk has the same enum value as
            // Information.
            MessageBox.Show((Application.Current.TryFindResource("Msg_Default_Base") as string ?? "This is a test for a standard message box.")
            + "\n" + (Application.Current.TryFindResource("Msg_Type_Info") as string ?? "Type: Information"),
                     App.AppName,
                     MessageBoxButton.OK,
                     MessageBoxImage.Asterisk);
            MessageBox.Show((Application.Current.TryFindResource("Msg_Default_Base") as string ?? "This is a test for a standard message box.")
            + "\n" + (Application.Current.TryFindResource("Msg_Type_Question") as string ?? "Type: Question"),
                     App.AppName,
                     MessageBoxButton.YesNo,
                     MessageBoxImage.Question);
            MessageBox.Show((Application.Current.TryFindResource("Msg_Default_Base") as string ?? "This is a test for a standard message box.")
            + "\n" + (Application.Current.TryFindResource("Msg_Type_Error") as string ?? "Type: Error"),
                     App.AppName,
                     MessageBoxButton.OKCancel,
                     MessageBoxImage.Error);
            MessageBox.Show((Application.Current.TryFindResource("Msg_Default_Base") as string ?? "This is a test for a standard message box.")
            + "\n" + (Application.Current.TryFindResource("Msg_Type_Warning") as string ?? "Type: Warning"),
                     App.AppName,
                     MessageBoxButton.YesNoCancel,
                     MessageBoxImage.Warning);
        }
    }
}
