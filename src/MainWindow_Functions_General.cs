/*
 * Partial MainWindow logic for general dashboard behavior. It sets the header presenter width on
 * every tab, and switches the usage-info row between a stacked layout and a side-by-side grid
 * layout when the dashboard header crosses a width breakpoint. It reads a per-user registry value
 * that gates app deployment, and it drives the two-step first-setup flow. The two first-setup
 * handlers run in order: the landing-page button swaps to the settings page and seeds the
 * autostart combo box, then the close button validates the username, writes the settings through
 * IniFileHandler, fades to the dashboard and runs the startup work deferred by first setup.
 */
using AdmiCore;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using static IxnoVio.Functions;
using static IxnoVio.GlobalVariables_Configs;
using static IxnoVio.IniFileHandler;

#pragma warning disable CS8602 // Possible null reference

namespace IxnoVio
{
    public partial class MainWindow : Window
    {
        #region Update Content Site Width for All TabItems
        /// <summary>
        /// Walks every item and sets the width of the ContentPresenter named ContentSite inside
        /// each TabItem's template. Items that are not TabItems, TabItems without a template, and
        /// templates without that named part are skipped without error. The direct cast throws if
        /// an element named ContentSite exists but is not a ContentPresenter.
        /// </summary>
        private void UpdateContentSiteWidthForAll(System.Windows.Controls.TabControl tabControl, double newWidth)
        {
            // Loop through all TabItems in the TabControl
            foreach (var item in tabControl.Items)
            {
                // Cast the current item to a TabItem
                if (item is TabItem tabItem)
                {
                    // Check if the TabItem and its template are not null
                    if (tabItem.Template != null)
                    {
                        // Get the 'ContentSite' ContentPresenter from the TabItem's template
                        var contentPresenter = (ContentPresenter)tabItem.Template.FindName("ContentSite", tabItem);

                        // Check if the ContentPresenter is not null
                        if (contentPresenter != null)
                        {
                            // Set the width of the ContentPresenter
                            contentPresenter.Width = newWidth;
                        }
                    }
                }
            }
        }
        #endregion

        #region Update layout on size change
        // React to MainWindow_Dashboard size change
        private void Tb_dashboard_wrappannel_header_appupdate_border_all_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The comparison is strict, so the width exactly at the breakpoint gets the normal
            // layout. For example, with a breakpoint of 800, a width of 799 picks the stacked
            // layout and 800 picks the side-by-side one. This runs on every size change, so both
            // layout methods must be safe to call repeatedly.
            if (e.NewSize.Width < UsageInfoResponsiveBreakpoint)
            {
                SetSmallUsageInfoLayout();
            }
            else
            {
                SetNormalUsageInfoLayout();
            }
        }

        /// <summary>
        /// Stacks the three usage-info elements vertically: each starts in column 0, spans five
        /// columns and takes its own row (0, 1 or 2). The layout therefore assumes the host grid
        /// defines five columns and at least three rows.
        /// </summary>
        private void SetSmallUsageInfoLayout()
        {

            // Dashboard_LocalSystemState : Positions für kleine Breite
            Grid.SetColumn(Tb_dashboard_wrappanel_usageinfo_top_pctype, 0);
            Grid.SetColumnSpan(Tb_dashboard_wrappanel_usageinfo_top_pctype, 5);
            Grid.SetRow(Tb_dashboard_wrappanel_usageinfo_top_pctype, 0);

            Grid.SetColumn(Monitor_Brightness, 0);
            Grid.SetColumnSpan(Monitor_Brightness, 5);
            Grid.SetRow(Monitor_Brightness, 1);

            

            Grid.SetColumn(Dashboard_DarkMode_Stackpanel, 0);
            Grid.SetColumnSpan(Dashboard_DarkMode_Stackpanel, 5);
            Grid.SetRow(Dashboard_DarkMode_Stackpanel, 2);

            Tb_dashboard_wrappanel_usageinfo_top_pctype.HorizontalAlignment = HorizontalAlignment.Center;
            Monitor_Brightness.HorizontalAlignment = HorizontalAlignment.Center;
            Dashboard_DarkMode_Stackpanel.HorizontalAlignment = HorizontalAlignment.Center;
        }

        /// <summary>
        /// Puts all three elements on row 0 in columns 1, 2 and 3. Each span is reset to 1
        /// explicitly, because otherwise the span of 5 set by the stacked layout would stay
        /// attached and the elements would overlap.
        /// </summary>
        private void SetNormalUsageInfoLayout()
        {
            // Dashboard_LocalSystemState : Positions für normale Breite
            Grid.SetColumn(Tb_dashboard_wrappanel_usageinfo_top_pctype, 1);
            Grid.SetColumnSpan(Tb_dashboard_wrappanel_usageinfo_top_pctype, 1);
            Grid.SetRow(Tb_dashboard_wrappanel_usageinfo_top_pctype, 0);

            Grid.SetColumn(Monitor_Brightness, 2);
            Grid.SetColumnSpan(Monitor_Brightness, 1);
            Grid.SetRow(Monitor_Brightness, 0);


            Grid.SetColumn(Dashboard_DarkMode_Stackpanel, 3);
            Grid.SetColumnSpan(Dashboard_DarkMode_Stackpanel, 1);
            Grid.SetRow(Dashboard_DarkMode_Stackpanel, 0);

            // Alignment is the same in both layouts, but it is set in each one so either method
            // alone leaves a complete state.
            Tb_dashboard_wrappanel_usageinfo_top_pctype.HorizontalAlignment = HorizontalAlignment.Center;
            Monitor_Brightness.HorizontalAlignment = HorizontalAlignment.Center;
            Dashboard_DarkMode_Stackpanel.HorizontalAlignment = HorizontalAlignment.Center;
        }
        #endregion

        #region Check to verify that AppDeploy is enabled
        // Request the value of EnableAppDeploy-Regkey
        private bool IsAppDeployEnabled()
        {
            // Every failure path ends in false and writes a log line: a missing key, a missing
            // value, any other value, or an exception while opening or reading. The feature is
            // therefore off unless the value is explicitly present.
            try
            {
                // OpenSubKey with only a name opens the key read-only in the current user hive.
                // The using block disposes the key on every return path.
                using (RegistryKey? key = Registry.CurrentUser.OpenSubKey(@"Software\Minolix\IxnoVio"))
                {
                    if (key == null)
                    {
                        App.LogMessage("[IsAppDeployEnabled] Registry key not found -> DISABLED");
                        return false;
                    }

                    object? value = key.GetValue("EnableAppDeploy");

                    if (value == null)
                    {
                        App.LogMessage("[IsAppDeployEnabled] Registry value missing -> DISABLED");
                        return false;
                    }

                    // The check compares the value's string form, so a DWORD of 1 and a string "1"
                    // both enable the feature. "true", " 1" or 2 do not.
                    if (value.ToString() == "1")
                    {
                        App.LogMessage("[IsAppDeployEnabled] EnableAppDeploy=1 -> ENABLED");
                        return true;
                    }
                    else
                    {
                        App.LogMessage($"[IsAppDeployEnabled] EnableAppDeploy={value} -> DISABLED");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                App.LogMessage($"[IsAppDeployEnabled] Exception '{ex.GetType().Name}': {ex.Message} -> DISABLED");
                return false;
            }
        }
        #endregion

        #region First Setup App User Interface Actions
        /// <summary>
        /// The button is disabled first so a second click during the fade-out cannot start the page
        /// switch twice. It is not re-enabled here because the landing page is collapsed afterward.
        /// </summary>
        private async void Button_firstsetup_landingpage_nextpage_Click(object sender, RoutedEventArgs e)
        {
            Button_firstsetup_landingpage_nextpage.IsEnabled = false;
            // The fade-out is awaited before the visibility changes, so the swap between the two
            // scroll viewers happens while the window is faded out.
            await Animations.FadeOutAnimationWithCompletion(this);
            // Set current scrollviewer params
            scrollviewer_firstsetup_landingpage.Visibility = Visibility.Collapsed;
            scrollviewer_firstsetup_landingpage.IsEnabled = false;
            // Set new scrollviewer params
            firstsetup_scrollviewer.Visibility = Visibility.Visible;
            firstsetup_scrollviewer.IsEnabled = true;
            // AutoStart combo box without SelectionChanged
            Tb_settings_content_appautostart_combobox_firstsetup.SelectionChanged -= Tb_settings_content_appautostart_combobox_SelectionChanged;
            AutoStartState state = GetUserSettings.GetAutoStartState();
            Tb_settings_content_appautostart_combobox_firstsetup.SelectedIndex = (int)state;
            Tb_settings_content_appautostart_combobox_firstsetup.SelectionChanged += Tb_settings_content_appautostart_combobox_SelectionChanged;
            // Fade-in
            await Animations.FadeInAnimationWithCompletion(this);
        }

        private async void Button_closeFirstSetupWindow_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(username_input_firstsetup.Text))
            {
                username_input_firstsetup_error.Visibility = Visibility.Visible;
                // The localized resource is preferred. The English literal is used when the key is
                // missing or its value is not a string.
                username_input_firstsetup_error.Text = Application.Current.TryFindResource("UsernameInput_FirstSetupError") as string ?? "Username must not be empty!";
            }
            else if (Regex.IsMatch(username_input_firstsetup.Text, @"^[\p{L}\p{M}0-9]{1,30}$"))
            {
                // The pattern accepts 1 to 30 characters that are Unicode letters, combining marks
                // or ASCII digits. "Zoë42" passes, while "john doe" (it has a space) or a
                // 31-character name fails. The button is disabled so the awaits below cannot be
                // entered twice.
                Button_closeFirstSetupWindow.IsEnabled = false;
                // The in-memory username is set first because the next call writes that field back
                // through the static import.
                IniFileHandler.Var_Dashboard_Username = username_input_firstsetup.Text;
                IniFileHandler.WriteIntoSettingsIni("Username", Var_Dashboard_Username ?? "");
                // FirstSetupDone is stored as the text True, and the in-memory flag is set as well
                // so it matches the settings file.
                IniFileHandler.WriteIntoSettingsIni("FirstSetupDone", "True");
                IniFileHandler.WriteIntoSettingsIni("Theme", Var_AppTheme ?? "");
                IniFileHandler.var_FirstSetupDone = true;
                AddMessageToNotificationPopup("RunFirstSetup", WarningLevel.Info, Application.Current.TryFindResource("Notification_RunFirstSetup_Completed") as string ?? "Initial setup is complete");
                await Animations.FadeOutAnimationWithCompletion(this);

                // Hide onboarding grid
                grid_tutorial_usageinfo_columns.Visibility = Visibility.Collapsed;

                // Show the tutorial
                border_tutorial.Visibility = Visibility.Visible;
                // The onboarding grid stays collapsed while the tutorial border is shown. It
                // becomes visible again only after the delay at the end of this branch.
                border_tutorial.IsEnabled = true;

                // Hide ScrollbarVisibility again
                ScrollViewer_Tab_Dashboard.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;


                // Show the actual dashboard
                firstsetup_scrollviewer.Visibility = Visibility.Collapsed;
                firstsetup_scrollviewer.IsEnabled = false;
                // The tabs are shown and enabled only after the setup scroll viewer is collapsed
                // and disabled, so the two are never interactive at the same time.
                tabControl.Visibility = Visibility.Visible;
                tabControl.IsEnabled = true;

                await Animations.FadeInAnimationWithCompletion(this);

                // The deferred startup work runs after the fade-in, with the dashboard already
                // visible. The following delay converts the interval from seconds to milliseconds;
                // for example, an interval of 5 waits 5000 ms before the onboarding grid
                // reappears.
                FinishConstructorAfterFirstSetup();

                // Wait longer while the toolbar slides out
                await Task.Delay(Var_dashboard_interval_s * 1000);

                // Show the onboarding grid again
                grid_tutorial_usageinfo_columns.Visibility = Visibility.Visible;
            }
            else
            {
                // On the format error path nothing is written and the button stays enabled, so the
                // user can correct the name and try again.
                username_input_firstsetup_error.Visibility = Visibility.Visible;
                string usernameerror1 = Application.Current.TryFindResource("UsernameInputFirstSetupError") as string ?? @"The username may only contain uppercase and lowercase letters, digits, and be at most 30 characters long!";
                username_input_firstsetup_error.Text = usernameerror1;
                // The rejected input is written to the log exactly as typed.
                App.LogMessage("[FirstSetup] Tried to change username to " + username_input_firstsetup.Text + ": the username may only contain uppercase and lowercase letters and numbers and be a maximum of 30 characters long");
            }



            // This runs after whichever branch above was taken and only logs the checkbox state.
            // IsChecked is a nullable bool, so an indeterminate checkbox is logged as disabled.
            if (Tb_settings_content_enable_online_services_checkbox_firstsetup.IsChecked == true)
            {
                App.LogMessage("[FirstSetup] Automatic update check enabled");
            }
            else
            {
                App.LogMessage("[FirstSetup] Automatic update check disabled");
            }
        }
        #endregion
    }
}
