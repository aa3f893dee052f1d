/*
 * Runs the main window's timed automations and its appearance changes. One timer applies a dimmed
 * or normal monitor brightness once a minute, depending on whether the clock is inside a
 * configured period that may wrap past midnight. A second timer flips the Windows light/dark
 * registry values once per period, and a third starts an app update check every 600 s. The theme
 * ComboBox handler turns an index into a brush or Mica backdrop, stores the choice in
 * IniFileHandler before SetAppAccentColor reads it back, and then updates alert, Mica and
 * title-bar colours. The title-bar buttons, size handlers and the beta and expert checkboxes are
 * handled here too; each checkbox flips a stored flag, writes it to Settings.ini and locks itself
 * for a second.
 */
using System;
using System.Diagnostics;
using System.Management;
using System.Net.Http.Json;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Security.Principal;
using System.Windows.Interop;
using System.Diagnostics.Eventing.Reader;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Security;
using System.Threading.Tasks;
using System.Text.Json.Serialization;

namespace IxnoVio
{
    public partial class MainWindow : Window
    {
        #region SetupVars

        // AutoSetDisplayBrightness function
        private void Timer_AutoSetDisplayBrightness_Tick(object? sender, EventArgs e)
        {
            // After the first tick the timer always runs once a minute, whatever interval it
            // started with; a zero start interval only affects the first tick.
            Timer_AutoSetDisplayBrightness.Interval = TimeSpan.FromMinutes(1);
            // Both levels are read before the enabled check on every tick, so edited levels take
            // effect at the next tick without restarting the timer.
            int dimmedDisplayBrightnessInt = IniFileHandler.var_DisplayDimmingLevel;
            int normalDisplayBrightnessInt = IniFileHandler.var_DisplayNormalBrightnessLevel;
            // When the feature is off the tick does nothing but the timer keeps running, so
            // turning the feature on takes effect within a minute.
            if (IniFileHandler.var_AutoSetDisplayBrightness_enabled == true)
            {
                DateTime now = DateTime.Now;
                TimeSpan timeOfDay = now.TimeOfDay;

                TimeSpan start = IniFileHandler.TimeSpan_startDisplayDimming;
                TimeSpan end = IniFileHandler.TimeSpan_endDisplayDimming;
                // With start <= end the period lies within one day and end is exclusive: for
                // 08:00–17:00, 12:00 is inside and 17:00 is not. With start > end the period wraps
                // midnight: for 22:00–06:00, both 23:30 (>= start) and 05:59 (< end) are inside,
                // while 12:00 is not. If start equals end the first branch applies and the test is
                // never true, so the normal level is applied all day.
                bool isDimmingPeriod =
                    start <= end
                        ? timeOfDay >= start && timeOfDay < end
                        : timeOfDay >= start || timeOfDay < end;

                if (isDimmingPeriod)
                {
                    App.LogMessage($"[AutoSetDisplayBrightness] Switch monitors to {dimmedDisplayBrightnessInt}% brightness level (nighttime) because time is {now.Hour:D2}:{now.Minute:D2} and AutoSetDisplayBrightness is True");
                    // Brightness is applied on every tick in the period, not only when the period
                    // changes. This reasserts the level once a minute. Only the popup below
                    // depends on a change.
                    // The popup is shown only when the target level differs from
                    // AlreadySetDisplayBrightnessInt, which keeps the minute-by-minute ticks from
                    // repeating the same notice. SetMonitorBrightness updates that value, so it is
                    // compared before the call.
                    bool brightnessChanges = AlreadySetDisplayBrightnessInt != dimmedDisplayBrightnessInt;
                    SetMonitorBrightness(dimmedDisplayBrightnessInt);
                    if (brightnessChanges)
                    {
                        // The resource lookup falls back to the English text when the key is
                        // missing; {0} receives the level, so 30 gives "Monitors were
                        // automatically set to 30% brightness".
                        AddMessageToNotificationPopup("AutoSetDisplayBrightness", MainWindow.WarningLevel.Info, string.Format((string)(App.Current.TryFindResource("Msg_AutoSetDimming") ?? "Monitors were automatically set to {0}% brightness"), dimmedDisplayBrightnessInt));
                    }
                }
                else
                {
                    App.LogMessage($"[AutoSetDisplayBrightness] Switch monitors to {normalDisplayBrightnessInt} percent brightness level (daytime) because time is {now.Hour:D2}:{now.Minute:D2} and AutoSetDisplayBrightness is True");
                    // This is the same change test as in the dimming branch. The first tick after
                    // the period ends shows one notice, and later daytime ticks only reassert the
                    // level.
                    bool brightnessChanges = AlreadySetDisplayBrightnessInt != normalDisplayBrightnessInt;
                    SetMonitorBrightness(normalDisplayBrightnessInt);
                    if (brightnessChanges)
                    {
                        AddMessageToNotificationPopup("AutoSetDisplayBrightness", MainWindow.WarningLevel.Info, string.Format((string)(App.Current.TryFindResource("Msg_AutoSetNormalBrightness") ?? "Monitors were automatically set to {0}% brightness"), normalDisplayBrightnessInt));
                    }
                }

                // Adding a minute and subtracting the same instant always gives 60 seconds, which
                // matches the interval set at the top of the tick.
                TimeSpan delay = (now.AddMinutes(1)) - now;
                App.LogMessage($"[AutoSetDisplayBrightness] Next tick in {delay.TotalSeconds} seconds");
            }
        }

        // Creates and starts the display brightness timer
        private void AutoSetDisplayBrightnessTimer()
        {
            // A zero first interval applies the brightness at once; the tick then sets one minute
            Timer_AutoSetDisplayBrightness = new DispatcherTimer
            {
                Interval = InstantlyStartTimer_AutoSetDisplayBrightness ? TimeSpan.Zero : TimeSpan.FromMinutes(1)
            };
            // The flag is consumed here, so a later call to this method waits the usual minute
            // unless something sets the flag again first.
            InstantlyStartTimer_AutoSetDisplayBrightness = false;
            // The handler is attached before Start, so no tick can fire without it.
            Timer_AutoSetDisplayBrightness.Tick += Timer_AutoSetDisplayBrightness_Tick;
            Timer_AutoSetDisplayBrightness.Start();
            App.LogMessage("[AutoSetDisplayBrightnessTimer] Started Timer_AutoSetDisplayBrightness");
        }

        // Creates and starts the dark mode timer, checking once a minute
        private void AutoSwitchDarkModeTimer()
        {
            // There is no instant-start option here, so the first dark mode check happens one
            // minute after the timer starts.
            Timer_autoSwitchDarkModeTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMinutes(1)
            };
            // The DispatcherTimer ticks on the UI thread, and the await brings the flag updates
            // and popup in CheckDarkModeTime back to that thread. Only the registry work inside
            // ChangeDarkMode runs on the thread pool.
            Timer_autoSwitchDarkModeTimer.Tick += async (s, e) => await CheckDarkModeTime();
            Timer_autoSwitchDarkModeTimer.Start();
            App.LogMessage("[AutoSwitchDarkModeTimer] Started Timer_autoSwitchDarkModeTimer");
        }

        // Creates and starts the app update timer; 600 s matches the update manager's request interval
        private void AutoUpdateCheck()
        {
            // The first check runs ten minutes after start, and each tick creates a new
            // AppUpdateManager.
            Timer_AutoUpdateCheck = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(600)
            };
            // Only true makes the manager report through UpdateResultEvent
            Timer_AutoUpdateCheck.Tick += async (s, e) => await new AppUpdateManager().CheckAndUpdateAppVersion(true);
            Timer_AutoUpdateCheck.Start();
            App.LogMessage("[AutoUpdateCheck] Started Timer_AutoUpdateCheck");
        }

        // Handler of AppUpdateManager.UpdateResultEvent, which passes the result text first and the status label second
        private void UpdateUIWithAppUpdateResult(string updateResult, string updateLabelText, string iconContent, string iconToolTip, string onlineAppVer)
        {
            // These assignments touch WPF controls directly, so this handler must be raised on the
            // dispatcher thread.
            txtblock_dashboard_appupdate.Text = updateResult;
            txtblock_dashboard_appupdate_label.Text = updateLabelText;
            Button_dashboard_appupdate_icon.Content = iconContent;
            Button_dashboard_appupdate_icon.ToolTip = iconToolTip;
            // The online version is only logged; the dashboard shows the texts passed in.
            App.LogMessage("[UpdateUIWithAppUpdateResult] Dashboard update info set, online version: " + onlineAppVer);
        }

        // AutoSwitchDarkMode function
        private async Task CheckDarkModeTime()
        {
            // This is the same enable gate as the brightness tick. When it is off the tick
            // returns, but the timer keeps running.
            if (IniFileHandler.var_AutoSwitchDarkMode_enabled == true)
            {
                DateTime now = DateTime.Now;
                TimeSpan timeOfDay = now.TimeOfDay;

                TimeSpan start = IniFileHandler.TimeSpan_startDarkMode;
                TimeSpan end = IniFileHandler.TimeSpan_endDarkMode;
                // The period test matches the brightness one. For 19:00–07:00, 06:30 counts as
                // dark and 07:00 does not.
                bool isDarkModePeriod =
                    start <= end
                        ? timeOfDay >= start && timeOfDay < end
                        : timeOfDay >= start || timeOfDay < end;

                // Dark is applied only when all three hold: the clock is in the period, the system
                // is light, and this automation has not already switched to dark. The two flags
                // are reset only by the opposite switch. If the user goes back to light by hand
                // after the automation switched to dark, that is not reverted while
                // Var_hasSwitchedToDarkMode stays true.
                if (isDarkModePeriod && !App.Instance.DarkModeEnabled && !Var_hasSwitchedToDarkMode)
                {
                    App.LogMessage($"[AutoSwitchDarkMode] Switch system to dark mode because time is {now.Hour:D2}:{now.Minute:D2} and AutoSwitchDarkMode is True");
                    // ChangeDarkMode flips the current registry value instead of writing dark.
                    // This branch relies on App.Instance.DarkModeEnabled matching the registry
                    // being light.
                    await ChangeDarkMode();

                    // The flags and the popup come after the await. If ChangeDarkMode throws, the
                    // exception surfaces here and neither is updated.
                    Var_hasSwitchedToDarkMode = true;
                    Var_hasSwitchedToLightMode = false;

                    AddMessageToNotificationPopup("AutoSwitchDarkMode", MainWindow.WarningLevel.Info, (string)(App.Current.TryFindResource("Msg_AutoSwitchDarkMode_Enabled") ?? "PC was automatically switched to dark mode"));
                }
                else if (!isDarkModePeriod && App.Instance.DarkModeEnabled && !Var_hasSwitchedToLightMode)
                {
                    App.LogMessage($"[AutoSwitchDarkMode] Switch system to light mode because time is {now.Hour:D2}:{now.Minute:D2} and AutoSwitchDarkMode is True");
                    // Here the toggle is expected to land on light, because DarkModeEnabled was
                    // true in the condition above.
                    await ChangeDarkMode();

                    Var_hasSwitchedToLightMode = true;
                    Var_hasSwitchedToDarkMode = false;

                    AddMessageToNotificationPopup("AutoSwitchDarkMode", MainWindow.WarningLevel.Info, (string)(App.Current.TryFindResource("Msg_AutoSwitchDarkMode_Disabled") ?? "PC was automatically switched to light mode"));
                }
                else
                {
                    // This is also logged on every tick where a flag holds back a switch, not only
                    // when the state already matches.
                    App.LogMessage("[AutoSwitchDarkMode] System is already in correct DarkMode state, no need to switch (Checked because AutoSwitchDarkMode is True)");
                }
                // The next whole minute is used only for the log. At 14:05:42.300 it is
                // 14:06:00.000, so the log shows 17.7 s, while the timer itself keeps its
                // one-minute interval.
                DateTime nextMinute = now.AddMinutes(1).AddSeconds(-now.Second).AddMilliseconds(-now.Millisecond);
                TimeSpan delay = nextMinute - now;
                App.LogMessage($"[AutoSwitchDarkMode] Next tick in {delay.TotalSeconds} seconds");
            }
        }

        // Toggles the Windows system theme (apps and taskbar) between light and dark
        private Task ChangeDarkMode()
        {
            // Task.Run keeps the registry access and the broadcast off the UI thread, because the
            // broadcast below can wait up to 5000 ms for other windows to respond.
            return Task.Run(() =>
            {
                using RegistryKey personalizeKey = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize");
                // 0 is dark, 1 or a missing value is light
                int newLightThemeValue = (personalizeKey.GetValue("AppsUseLightTheme") as int? ?? 1) == 0 ? 1 : 0;
                // CreateSubKey opens the Personalize key, or creates it if it is missing, so the
                // reads and writes below have a key to work on.
                App.LogMessage("[ChangeDarkMode] Switch system to " + (newLightThemeValue == 0 ? "dark" : "light") + " mode");
                // Only AppsUseLightTheme decides the new value, and SystemUsesLightTheme is
                // overwritten to match. Apps = 0 with System = 1 therefore becomes 1 and 1.
                personalizeKey.SetValue("AppsUseLightTheme", newLightThemeValue, RegistryValueKind.DWord);
                personalizeKey.SetValue("SystemUsesLightTheme", newLightThemeValue, RegistryValueKind.DWord);
                // WM_SETTINGCHANGE "ImmersiveColorSet" to HWND_BROADCAST makes Windows and the apps (and App's SystemEvents) apply it
                SendMessageTimeout((IntPtr)0xFFFF, 0x001A, IntPtr.Zero, "ImmersiveColorSet", 0x0002, 5000, out _);
            });
        }

        private async void Button_pcsettings_change_darkmode_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Dashboard] Button Button_pcsettings_change_darkmode clicked");
            // Toggles the Windows system theme, then updates the button and info texts.
            await ChangeDarkMode();
            // This runs after the registry write has finished, and back on the UI thread, so the
            // info texts read the new state.
            SetDarkModeInfoTexts();
        }

        // [Event Handler] Block mouse wheel scrolling on closed ComboBoxes
        private void ComboBox_PreviewMouseWheel_stopScrolling(object sender, MouseWheelEventArgs e)
        {
            var comboBox = sender as ComboBox;
            // An open drop-down still gets the wheel, so its list can scroll.
            if (comboBox != null && !comboBox.IsDropDownOpen)
            {
                // Marking the preview event handled also marks the bubbling MouseWheel as handled.
                // The closed ComboBox does not change its selection, and its parent ScrollViewer
                // does not scroll either.
                e.Handled = true;
            }
        }

        // When true, the notification colours follow the system dark mode state instead of the theme
        private bool SwitchAppAlertColorsOnSystemDarkModeState = false;

        // [Event Handler] Theme ComboBox Change
        private async void ComboBox_theme_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            // A null sender and an empty selection both give -1, and the handler leaves without
            // changing anything.
            int selectedIndex = comboBox?.SelectedIndex ?? -1;

            if (selectedIndex == -1)
            {
                return;
            }

            // Each case fills only one of the two brushes or the Mica flag; the branch after the
            // switch picks which one is applied.
            LinearGradientBrush? gradientBrush = null;
            ImageBrush? imageBrush = null;
            bool enableMica = false;
            string theme;
            // Index 0 and any index above 16 have no case and hit default, which returns before
            // anything is stored.
            switch (selectedIndex)
            {
                case 1:
                    theme = "LightBlue";
                    // Cases 1–6 and 8–10 build two-colour gradients that share the same start and
                    // end points.
                    gradientBrush = new LinearGradientBrush(
                        Var_Window_Background_StartColorLightBlue,
                        Var_Window_Background_EndColorLightBlue,
                        Var_Window_Background_GradientStartPoint,
                        Var_Window_Background_GradientEndPoint);
                    break;
                case 2:
                    theme = "DarkBlue";
                    gradientBrush = new LinearGradientBrush(
                        Var_Window_Background_StartColorDarkBlue,
                        Var_Window_Background_EndColorDarkBlue,
                        Var_Window_Background_GradientStartPoint,
                        Var_Window_Background_GradientEndPoint);
                    break;
                case 3:
                    theme = "LightGreen";
                    gradientBrush = new LinearGradientBrush(
                        Var_Window_Background_StartColorLightGreen,
                        Var_Window_Background_EndColorLightGreen,
                        Var_Window_Background_GradientStartPoint,
                        Var_Window_Background_GradientEndPoint);
                    break;
                case 4:
                    theme = "GreenViolet";
                    gradientBrush = new LinearGradientBrush(
                        Var_Window_Background_StartColorGreenViolet,
                        Var_Window_Background_EndColorGreenViolet,
                        Var_Window_Background_GradientStartPoint,
                        Var_Window_Background_GradientEndPoint);
                    break;
                case 5:
                    theme = "DarkRed";
                    gradientBrush = new LinearGradientBrush(
                        Var_Window_Background_StartColorDarkRed,
                        Var_Window_Background_EndColorDarkRed,
                        Var_Window_Background_GradientStartPoint,
                        Var_Window_Background_GradientEndPoint);
                    break;
                case 6:
                    theme = "OrangeViolet";
                    gradientBrush = new LinearGradientBrush(
                        Var_Window_Background_StartColorOrangeViolet,
                        Var_Window_Background_EndColorOrangeViolet,
                        Var_Window_Background_GradientStartPoint,
                        Var_Window_Background_GradientEndPoint);
                    break;
                case 7:
                    theme = "PastelBreeze";
                    // PastelBreeze is the only gradient with three stops, at 0, 0.5 and 1.0, so it
                    // needs the stop-by-stop construction.
                    gradientBrush = new LinearGradientBrush();
                    gradientBrush.StartPoint = Var_Window_Background_GradientStartPoint;
                    gradientBrush.EndPoint = Var_Window_Background_GradientEndPoint;
                    gradientBrush.GradientStops.Add(new GradientStop(Var_Window_Background_StartColorPastelBreeze, 0.0));
                    gradientBrush.GradientStops.Add(new GradientStop(Var_Window_Background_MidColorPastelBreeze, 0.5));
                    gradientBrush.GradientStops.Add(new GradientStop(Var_Window_Background_EndColorPastelBreeze, 1.0));
                    break;
                case 8:
                    theme = "Contrast1White";
                    gradientBrush = new LinearGradientBrush(
                        Var_Window_Background_StartColorContrast1White,
                        Var_Window_Background_EndColorContrast1White,
                        Var_Window_Background_GradientStartPoint,
                        Var_Window_Background_GradientEndPoint);
                    break;
                case 9:
                    theme = "Contrast2Black";
                    gradientBrush = new LinearGradientBrush(
                        Var_Window_Background_StartColorContrast2Black,
                        Var_Window_Background_EndColorContrast2Black,
                        Var_Window_Background_GradientStartPoint,
                        Var_Window_Background_GradientEndPoint);
                    break;
                case 10:
                    theme = "Contrast3Gray";
                    gradientBrush = new LinearGradientBrush(
                        Var_Window_Background_StartColorContrast3Gray,
                        Var_Window_Background_EndColorContrast3Gray,
                        Var_Window_Background_GradientStartPoint,
                        Var_Window_Background_GradientEndPoint);
                    break;
                case 11:
                    theme = "Wallpaper1";
                    // The pack URI loads the image from the application's resources. Wallpaper1
                    // uses Stretch.None and is drawn at its native size, while the other image
                    // themes use UniformToFill.
                    Uri resourceUri = new Uri("pack://application:,,,/Resources/SetupBackground.jpg");

                    imageBrush = new ImageBrush
                    {
                        ImageSource = new BitmapImage(resourceUri),
                        Opacity = 1.0,
                        Stretch = Stretch.None
                    };
                    break;
                case 12:
                    theme = "Wallpaper2";
                    Uri resourceUri2 = new Uri("pack://application:,,,/Resources/Theme_Wallpaper2.jpg");

                    imageBrush = new ImageBrush
                    {
                        ImageSource = new BitmapImage(resourceUri2),
                        Opacity = 1.0,
                        Stretch = Stretch.UniformToFill
                    };
                    break;
                case 13:
                    theme = "Wallpaper3";
                    Uri resourceUri3 = new Uri("pack://application:,,,/Resources/Theme_Wallpaper3.jpg");

                    imageBrush = new ImageBrush
                    {
                        ImageSource = new BitmapImage(resourceUri3),
                        Opacity = 1.0,
                        Stretch = Stretch.UniformToFill
                    };
                    break;
                case 14:
                    theme = "Wallpaper4";
                    Uri resourceUri4 = new Uri("pack://application:,,,/Resources/Theme_Wallpaper4.jpg");

                    imageBrush = new ImageBrush
                    {
                        ImageSource = new BitmapImage(resourceUri4),
                        Opacity = 1.0,
                        Stretch = Stretch.UniformToFill
                    };
                    break;
                case 15:
                    theme = "Rainbow";
                    Uri resourceUri5 = new Uri("pack://application:,,,/Resources/Theme_Rainbow.jpg");
                    imageBrush = new ImageBrush
                    {
                        ImageSource = new BitmapImage(resourceUri5),
                        Opacity = 1.0,
                        Stretch = Stretch.UniformToFill
                    };
                    break;
                case 16:
                    theme = "Windows11Mica";
                    // Mica builds no brush. The window background is set to Transparent further
                    // down so the DWM backdrop can show through.
                    enableMica = true;
                    break;
                default:
                    return;
            }

            // Backup theme & themeindex to memory
            IniFileHandler.Var_ThemeIndex = selectedIndex;
            // The index must be stored before SetAppAccentColor runs, because that method reads
            // Var_ThemeIndex and not the sender.
            IniFileHandler.Var_AppTheme = theme;

            // Write to Settings.ini if completed with setup
            if (AppStartCompleted == true)
            {
                // During setup the choice is kept only in memory; Settings.ini is written only
                // once AppStartCompleted is true.
                IniFileHandler.WriteIntoSettingsIni("Theme", theme);
            }

            // Set Accent Colors
            if (App.ChangeAppAccentColorEnabled)
            {
                // When accent changing is off, the previous accent brush stays in place.
                SetAppAccentColor();
            }

            // Handle Free-floating text color
            if (theme == "Contrast2Black" || theme == "Contrast3Gray")
            {
                // Later in this handler UpdateMicaStatus may call UpdateThemeColors, which sets
                // Var_FreeFloatingText_Color again.
                _visibleData.Var_FreeFloatingText_Color = new System.Windows.Media.SolidColorBrush((Color)ColorConverter.ConvertFromString("#9AFFFFFF"));
            }
            else
            {
                _visibleData.Var_FreeFloatingText_Color = new System.Windows.Media.SolidColorBrush((Color)ColorConverter.ConvertFromString("#212121"));
            }

            // Set Notification Colors
            if (SwitchAppAlertColorsOnSystemDarkModeState == true)
            {
                // Hardcode to dark colors (handling custom accent color gets way too complicated for these situations)
                if (theme == "Contrast1White" || theme == "Contrast2Black" || theme == "Contrast3Gray")
                {
                    // All three alert levels get the same dark grey on the contrast themes, so
                    // they no longer differ in colour.
                    Var_pcusage_colour_normal = "#212121";
                    Var_pcusage_colour_attention = "#212121";
                    Var_pcusage_colour_warning = "#212121";
                }
                else
                {
                    // Every other theme gets the default normal, attention and warning colours
                    // back.
                    Var_pcusage_colour_normal = Var_pcusage_colour_normal_default;
                    Var_pcusage_colour_attention = Var_pcusage_colour_attention_default;
                    Var_pcusage_colour_warning = Var_pcusage_colour_warning_default;
                }
            }

            // The fade-out and the fade-in below use the same test, so the window dims and comes
            // back only after the first-setup animation has played and while the tutorial border
            // is disabled.
            if (PlayedFirstSetupAnimation == true && border_tutorial.IsEnabled == false)
            {
                Animations.FadeHalfOutAnimation(this);
            }

            if (enableMica == true)
            {
                this.Background = System.Windows.Media.Brushes.Transparent;
                // Only the Mica theme copies the stored option. Every other theme forces it to
                // false, so UpdateThemeColors uses its plain colour set.
                App.UseNewDarkThemeColorsForWin11Mica = IniFileHandler.var_UseNewDarkThemeColorsForWin11Mica_enabled;

                // Awaiting an empty callback at Render priority lets work already queued at that
                // priority or higher run first, so the transparent background gets its render pass
                // before the DWM attributes change.
                await Dispatcher.InvokeAsync(() => { }, DispatcherPriority.Render);

                UpdateMicaStatus(true);
            }
            else
            {
                App.UseNewDarkThemeColorsForWin11Mica = false;

                await Dispatcher.InvokeAsync(() => { }, DispatcherPriority.Render);

                // The backdrop is reset to none before the new brush is assigned.
                UpdateMicaStatus(false);

                // Indices 11–15 are the image cases. Every other index reaching this point (1–10)
                // built a gradient.
                if (selectedIndex >= 11 && selectedIndex <= 15)
                {
                    this.Background = imageBrush;
                }
                else
                {
                    this.Background = gradientBrush;
                }
            }

            UpdateShowMessagesButtonContent();

            if (PlayedFirstSetupAnimation == true && border_tutorial.IsEnabled == false)
            {
                Animations.FadeHalfInAnimation(this);
            }

            // The title bar is updated last, from the theme name and not the index.
            UpdateTitleBarColors(theme);

            // Log
            App.LogMessage("[Settings] Changed theme to " + IniFileHandler.Var_AppTheme);
        }

        private void SetAppAccentColor()
        {
            // The value is read from the stored index, so this method can run outside the theme
            // handler. Index 0 or any unknown value falls through to white.
            int accentColorInt = IniFileHandler.Var_ThemeIndex;
            App.LogMessage($"[SetAppAccentColor] Beginning, set AppThemeIndex is {accentColorInt}");

            // Several themes share colours: 1 and 11–14 all use #1A62A5, and 9, 10 and 15 all use
            // #4C4C4C.
            if (accentColorInt == 1) // LightBlue
            {
                _visibleData.Var_app_accent_color = (Brush)new BrushConverter().ConvertFromString("#1A62A5"); // Steel Blue
            }
            else if (accentColorInt == 2) // DarkBlue
            {
                _visibleData.Var_app_accent_color = (Brush)new BrushConverter().ConvertFromString("#00137F"); // Dark Blue
            }
            else if (accentColorInt == 3) // LightGreen
            {
                _visibleData.Var_app_accent_color = (Brush)new BrushConverter().ConvertFromString("#427212"); // Steel Green
            }
            else if (accentColorInt == 4) // GreenViolet
            {
                _visibleData.Var_app_accent_color = (Brush)new BrushConverter().ConvertFromString("#57007F"); // Dark Purple
            }
            else if (accentColorInt == 5) // DarkRed
            {
                _visibleData.Var_app_accent_color = (Brush)new BrushConverter().ConvertFromString("#932339"); // Dark Red
            }
            else if (accentColorInt == 6) // OrangeViolet
            {
                _visibleData.Var_app_accent_color = (Brush)new BrushConverter().ConvertFromString("#A54200"); // Dark Orange
            }
            else if (accentColorInt == 7) // PastelBreeze
            {
                _visibleData.Var_app_accent_color = (Brush)new BrushConverter().ConvertFromString("#2D7A8C"); // Teal
            }
            else if (accentColorInt == 8) // Contrast1White
            {
                _visibleData.Var_app_accent_color = (Brush)new BrushConverter().ConvertFromString("#7390A3"); // Steel Gray
            }
            else if (accentColorInt == 9) // Contrast2Black
            {
                _visibleData.Var_app_accent_color = (Brush)new BrushConverter().ConvertFromString("#4C4C4C"); // Dark Gray
            }
            else if (accentColorInt == 10) // Contrast3Gray
            {
                _visibleData.Var_app_accent_color = (Brush)new BrushConverter().ConvertFromString("#4C4C4C"); // Dark Gray
            }
            else if (accentColorInt == 11) // Wallpaper1
            {
                _visibleData.Var_app_accent_color = (Brush)new BrushConverter().ConvertFromString("#1A62A5"); // Light Blue
            }
            else if (accentColorInt == 12) // Wallpaper2
            {
                _visibleData.Var_app_accent_color = (Brush)new BrushConverter().ConvertFromString("#1A62A5"); // Light Blue
            }
            else if (accentColorInt == 13) // Wallpaper3
            {
                _visibleData.Var_app_accent_color = (Brush)new BrushConverter().ConvertFromString("#1A62A5"); // Light Blue
            }
            else if (accentColorInt == 14) // Wallpaper4
            {
                _visibleData.Var_app_accent_color = (Brush)new BrushConverter().ConvertFromString("#1A62A5"); // Light Blue
            }
            else if (accentColorInt == 15) // Rainbow
            {
                _visibleData.Var_app_accent_color = (Brush)new BrushConverter().ConvertFromString("#4C4C4C"); // Dark Gray
            }
            else if (accentColorInt == 16) // Windows11Mica
            {
                _visibleData.Var_app_accent_color = (Brush)new BrushConverter().ConvertFromString("#727272"); // Dim Gray
            }
            else // Windows / Unknown (default)
            {
                _visibleData.Var_app_accent_color = (Brush)new BrushConverter().ConvertFromString("#FFFFFF"); // White
            }

            // Passthrough to Dark & Light Mode System resources and attach to Window
            App.Instance.Var_app_accent_color = _visibleData.Var_app_accent_color;
            // This replaces the window-level "app_accent_color" entry, so elements that look it up
            // dynamically pick up the new brush.
            this.Resources["app_accent_color"] = _visibleData.Var_app_accent_color;
        }

        private void UpdateMicaStatus(bool enable)
        {
            App.LogMessage("[UpdateMicaStatus] Beginning");
            // Get the window handle
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;

            // Set SystemBackdropType (1 = None, 2 = Mica)
            int backdropType = (enable == true) ? 2 : 1;
            // The handle comes from WindowInteropHelper, which gives IntPtr.Zero until the
            // window's native handle exists. sizeof(int) passes the 4-byte size of the value.
            DwmSetWindowAttribute(hwnd, 38, ref backdropType, sizeof(int)); // 38 = DWMWA_SYSTEMBACKDROP_TYPE

            // Set window attribute 1029 according to the Mica state
            int darkMode = (enable == true) ? (1) : (0);
            // The value is 1 when Mica is enabled and 0 otherwise; it is passed by reference like
            // the backdrop type.
            DwmSetWindowAttribute(hwnd, 1029, ref darkMode, sizeof(int));

            // Outside these three states the brushes are left as they are; for example, an early
            // call during start-up changes only the DWM attributes.
            if (AppStartCompleted == true || scrollviewer_firstsetup_landingpage.IsEnabled == true || firstsetup_scrollviewer.IsEnabled == true)
            {
                // The current system dark mode state is read at this moment. These colours do not
                // follow later system changes unless this runs again.
                UpdateThemeColors(App.Instance.DarkModeEnabled);
            }
            App.LogMessage("[UpdateMicaStatus] Finished");
        }

        // Handle App UI when in a dark / light environment
        private void UpdateThemeColors(bool isDarkMode)
        {
            App.LogMessage("[UpdateThemeColors] Beginning");
            // The isDarkMode argument matters only when the new Mica colours are on; otherwise a
            // single light set is used whatever its value.
            if (App.UseNewDarkThemeColorsForWin11Mica)
            {
                if (isDarkMode)
                {
                    // The leading byte of each ARGB string is the alpha: #08 is 8/255, about 3%
                    // white, and #2E is 46/255, about 18%, so dark Mica keeps the boxes nearly
                    // clear.
                    _visibleData.Var_mainwindow_boxes_transparency_normal = (Brush)new BrushConverter().ConvertFromString("#08FFFFFF");
                    _visibleData.Var_mainwindow_boxes_transparency_half = (Brush)new BrushConverter().ConvertFromString("#05FFFFFF");
                    _visibleData.Var_mainwindow_boxes_transparency_40 = (Brush)new BrushConverter().ConvertFromString("#0AFFFFFF");
                    _visibleData.Var_mainwindow_boxes_transparency_extra = (Brush)new BrushConverter().ConvertFromString("#2EFFFFFF");
                    _visibleData.Var_mainwindow_button_background = (Brush)new BrushConverter().ConvertFromString("#1AFFFFFF");

                    _visibleData.Var_FreeFloatingText_Color = new System.Windows.Media.SolidColorBrush((Color)ColorConverter.ConvertFromString("#9AFFFFFF"));
                    _visibleData.Var_FreeFloatingSubText_Color = new System.Windows.Media.SolidColorBrush((Color)ColorConverter.ConvertFromString("#B2B2B2"));
                }
                else
                {
                    // The light Mica set uses stronger white: #40 is 64/255, about 25%, and #66 is
                    // 102/255, about 40%.
                    _visibleData.Var_mainwindow_boxes_transparency_normal = (Brush)new BrushConverter().ConvertFromString("#40FFFFFF");
                    _visibleData.Var_mainwindow_boxes_transparency_half = (Brush)new BrushConverter().ConvertFromString("#2EFFFFFF");
                    _visibleData.Var_mainwindow_boxes_transparency_40 = (Brush)new BrushConverter().ConvertFromString("#4DFFFFFF");
                    _visibleData.Var_mainwindow_boxes_transparency_extra = (Brush)new BrushConverter().ConvertFromString("#66FFFFFF");
                    _visibleData.Var_mainwindow_button_background = (Brush)new BrushConverter().ConvertFromString("#66FFFFFF");

                    _visibleData.Var_FreeFloatingText_Color = new System.Windows.Media.SolidColorBrush((Color)ColorConverter.ConvertFromString("#212121"));
                    _visibleData.Var_FreeFloatingSubText_Color = new System.Windows.Media.SolidColorBrush((Color)ColorConverter.ConvertFromString("#3F3F3F"));
                }
            }
            else
            {
                // Without Mica the boxes are more opaque: #80 is 128/255, about 50%, and #E6 is
                // 230/255, about 90%.
                _visibleData.Var_mainwindow_boxes_transparency_normal = (Brush)new BrushConverter().ConvertFromString("#80FFFFFF");
                _visibleData.Var_mainwindow_boxes_transparency_half = (Brush)new BrushConverter().ConvertFromString("#4DFFFFFF");
                _visibleData.Var_mainwindow_boxes_transparency_40 = (Brush)new BrushConverter().ConvertFromString("#4DFFFFFF");
                _visibleData.Var_mainwindow_boxes_transparency_extra = (Brush)new BrushConverter().ConvertFromString("#E6FFFFFF");
                _visibleData.Var_mainwindow_button_background = (Brush)new BrushConverter().ConvertFromString("#80FFFFFF");

                _visibleData.Var_FreeFloatingText_Color = new System.Windows.Media.SolidColorBrush((Color)ColorConverter.ConvertFromString("#212121"));
                _visibleData.Var_FreeFloatingSubText_Color = new System.Windows.Media.SolidColorBrush((Color)ColorConverter.ConvertFromString("#3F3F3F"));
            }
            App.LogMessage("[UpdateThemeColors] Finished");
        }

        // [Event Handler] Title bar buttons

        private void Minimize_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        private void Maximize_Click(object sender, RoutedEventArgs e)
        {
            // A single button toggles between maximized and restored, based on the current state.
            if (this.WindowState == WindowState.Maximized)
                SystemCommands.RestoreWindow(this);
            else
                SystemCommands.MaximizeWindow(this);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // This goes through the window's normal close path, so any Closing handlers still run.
            SystemCommands.CloseWindow(this);
        }

        // Reset Window Maximization Logic
        private void Window_StateChanged(object? sender, EventArgs e)
        {
            // Minimized also falls into the else branch, so the margin goes back to 0 and the
            // button shows "1" then too.
            if (this.WindowState == WindowState.Maximized)
            {
                BtnMaximize.Content = "2";
                // The 8-unit inset on every side is applied only while maximized and is removed on
                // restore.
                RootGrid.Margin = new Thickness(8);
            }
            else
            {
                BtnMaximize.Content = "1";
                RootGrid.Margin = new Thickness(0);
            }
        }

        // UpdateTitleBarColors

        private void UpdateTitleBarColors(string themeName)
        {
            // Determine dark/light theme logic
            bool isDark = false;

            // Check standard dark themes
            if (themeName == "DarkBlue" || themeName == "GreenViolet" || themeName == "DarkRed" ||
                themeName == "OrangeViolet" || themeName == "Contrast2Black" || themeName == "Contrast3Gray" ||
                themeName == "Wallpaper1" || themeName == "Wallpaper2" || themeName == "Wallpaper3" || themeName == "Wallpaper4" || themeName == "Rainbow")
            {
                // Image themes count as dark even though their pictures differ. Any theme name not
                // listed, including unknown ones, keeps the light brushes.
                isDark = true;
            }
            // Handle Windows11Mica dynamic dark/light check
            else if (themeName == "Windows11Mica")
            {
                // Mica follows the system dark mode state at the time of the call; it is not
                // rechecked later.
                isDark = App.Instance.DarkModeEnabled;
            }

            if (isDark)
            {
                // Dark Theme overrides
                Resources["TitleBarForegroundBrush"] = Brushes.White;
                // #19 is 25/255, about 10% white, for hover, and #33 is 51/255, about 20%, for
                // pressed.
                Resources["TitleBarHoverBrush"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#19FFFFFF"));
                Resources["TitleBarPressedBrush"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#33FFFFFF"));
            }
            else
            {
                // Light Theme overrides
                Resources["TitleBarForegroundBrush"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212121"));
                // These are the same alpha steps in black, so hover and pressed stay visible on
                // light backgrounds.
                Resources["TitleBarHoverBrush"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#19000000"));
                Resources["TitleBarPressedBrush"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#33000000"));
            }
        }

        #region ContentSize Changed

        /// <summary>
        /// DataGrid neu zeichnen, bei Änderung der Höhe der WrapPannel
        /// </summary>
        private void Tb_dashboard_wrappannel_FileManger_SizeChanged(object sender, EventArgs e)
        {
            // Both grids are capped at 70% of the panel's height; a 500-unit panel gives each grid
            // a MaxHeight of 350.
            LeftFileDataGrid.MaxHeight = Tb_dashboard_wrappannel_FileManger.ActualHeight * 0.7;
            RightFileDataGrid.MaxHeight = Tb_dashboard_wrappannel_FileManger.ActualHeight * 0.7;
        }

        private void ProgressBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Clips the bar (and its fill) to a rounded shape that follows its current size.
            if (sender is ProgressBar progressBar)
            {
                // Corner radii of half the height give fully rounded ends; a 200×10 bar gets radii
                // of 5. The new size comes from the event arguments, so the clip follows every
                // resize.
                progressBar.Clip = new RectangleGeometry(new Rect(e.NewSize), e.NewSize.Height / 2, e.NewSize.Height / 2);
            }
        }
        #endregion

        #region Settings SubContent
        private void ToggleBetaFeaturesCheckboxCheckState()
        {
            // The stored flag is flipped rather than copied from the checkbox; the callers' guard
            // makes the two match after the flip.
            IniFileHandler.var_betafeatures_enabled = !IniFileHandler.var_betafeatures_enabled;
            App.LogMessage("[Settings] Changed BetaFeatures to " + IniFileHandler.var_betafeatures_enabled.ToString());
        }
        private void Tb_settings_content_betafeatures_checkbox_Checked(object sender, RoutedEventArgs e)
        {
            // The handler acts only when the checkbox and the stored flag differ, so setting
            // IsChecked from code to the stored value causes no write and no toggle.
            if (Tb_settings_content_betafeatures_checkbox.IsChecked != IniFileHandler.var_betafeatures_enabled)
            {
                ToggleBetaFeaturesCheckboxCheckState();
                // CheckBetaFeatures runs after the flip, so it sees the new value.
                CheckBetaFeatures();
                // The flag is written with bool's ToString, so the file holds "True" or "False".
                IniFileHandler.WriteIntoSettingsIni("EnableBetaFeatures", $"{IniFileHandler.var_betafeatures_enabled}");

                // Disabling the checkbox for one second keeps rapid clicks from toggling and
                // writing again before the setting has been applied.
                Tb_settings_content_betafeatures_checkbox.IsEnabled = false;
                var timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(1)
                };

                timer.Tick += (s, args) =>
                {
                    Tb_settings_content_betafeatures_checkbox.IsEnabled = true;
                    // The timer stops itself inside its first tick, so it re-enables the checkbox
                    // once and then stays idle.
                    timer.Stop();
                };

                timer.Start();
            }
        }
        private void Tb_settings_content_betafeatures_checkbox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecked uses the same guard and steps as Checked, so either event leaves the
            // checkbox, the flag and Settings.ini in agreement.
            if (Tb_settings_content_betafeatures_checkbox.IsChecked != IniFileHandler.var_betafeatures_enabled)
            {
                ToggleBetaFeaturesCheckboxCheckState();
                CheckBetaFeatures();
                IniFileHandler.WriteIntoSettingsIni("EnableBetaFeatures", $"{IniFileHandler.var_betafeatures_enabled}");

                Tb_settings_content_betafeatures_checkbox.IsEnabled = false;
                var timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(1)
                };

                timer.Tick += (s, args) =>
                {
                    Tb_settings_content_betafeatures_checkbox.IsEnabled = true;
                    timer.Stop();
                };

                timer.Start();
            }
        }

        private void ToggleExpertModeCheckboxCheckState()
        {
            // This works like the beta toggle: the stored value is flipped, and the guard in the
            // callers keeps it in step with the checkbox.
            IniFileHandler.var_expertMode_enabled = !IniFileHandler.var_expertMode_enabled;
            App.LogMessage("[Settings] Changed ExpertMode to " + IniFileHandler.var_expertMode_enabled.ToString());
        }

        private void Tb_settings_content_expertmode_checkbox_Checked(object sender, RoutedEventArgs e)
        {
            // The guard matches the beta checkbox. Unlike beta, no refresh method is called after
            // the flip; only the setting is written.
            if (Tb_settings_content_expertmode_checkbox.IsChecked != IniFileHandler.var_expertMode_enabled)
            {
                ToggleExpertModeCheckboxCheckState();
                IniFileHandler.WriteIntoSettingsIni("ExpertMode", $"{IniFileHandler.var_expertMode_enabled}");
                // The checkbox is locked for one second, as with the beta checkbox.
                Tb_settings_content_expertmode_checkbox.IsEnabled = false;

                var timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(1)
                };

                timer.Tick += (s, args) =>
                {
                    Tb_settings_content_expertmode_checkbox.IsEnabled = true;
                    timer.Stop();
                };

                timer.Start();
            }
        }
        private void Tb_settings_content_expertmode_checkbox_Unchecked(object sender, RoutedEventArgs e)
        {
            // The unchecked path repeats the checked path exactly, including the one-shot timer
            // that re-enables the checkbox.
            if (Tb_settings_content_expertmode_checkbox.IsChecked != IniFileHandler.var_expertMode_enabled)
            {
                ToggleExpertModeCheckboxCheckState();
                IniFileHandler.WriteIntoSettingsIni("ExpertMode", $"{IniFileHandler.var_expertMode_enabled}");
                Tb_settings_content_expertmode_checkbox.IsEnabled = false;

                var timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(1)
                };

                timer.Tick += (s, args) =>
                {
                    Tb_settings_content_expertmode_checkbox.IsEnabled = true;
                    timer.Stop();
                };

                timer.Start();
            }
        }
        #endregion
        #endregion
    }
}
