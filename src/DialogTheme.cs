using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace IxnoVio
{
    /// <summary>
    /// Accent colour, dark/light background and title-bar theme for the small dialogs
    /// (NewVersionChangelogWindow, RenameDialog), done as in ProgressDone.
    /// </summary>
    internal static class DialogTheme
    {
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;

        [DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

        // Applies the theme when the window is loaded and again on each system dark-mode change until it closes.
        public static void Attach(Window window, Brush accentColor)
        {
            window.Resources["app_accent_color"] = accentColor;
            void DarkModeChangedHandler(bool isDark) => SetBackgroundColor(window);
            window.Loaded += (s, e) =>
            {
                SetBackgroundColor(window);
                App.Instance.DarkModeChanged += DarkModeChangedHandler;
            };
            window.Closed += (s, e) => App.Instance.DarkModeChanged -= DarkModeChangedHandler;
        }

        private static void SetBackgroundColor(Window window)
        {
            bool darkModeEnabled = App.Instance?.DarkModeEnabled ?? false;

            window.Background = new SolidColorBrush(darkModeEnabled ? App.Instance.Var_Window_Background_EndColorContrast2Black : App.Instance.Var_Window_Background_EndColorContrast1White);

            if (App.Instance.Var_WindowsVersionBuild >= 22000)
            {
                App.LogMessage($"[SetTitleBarTheme] Set TitleBar theme; darkModeEnabled: {darkModeEnabled}");

                // From build 18985 on (so always here) DWM uses attribute 20
                int useImmersiveDarkMode = darkModeEnabled ? 1 : 0;
                DwmSetWindowAttribute(new WindowInteropHelper(window).Handle, DWMWA_USE_IMMERSIVE_DARK_MODE, ref useImmersiveDarkMode, sizeof(int));
            }
            else
            {
                App.LogMessage($"[SetTitleBarTheme] Skipping TitleBar change because os build is {App.Instance.Var_WindowsVersionBuild} and <= 22000");
            }
        }
    }
}
