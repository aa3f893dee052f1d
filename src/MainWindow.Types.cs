using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace IxnoVio
{
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Represents network device information, including its name and associated IP addresses.
        /// </summary>
        public class NetworkDeviceInfo
        {
            public string Name { get; set; }
            public List<string> IpAddresses { get; set; }
        }
        public class DriveData
        {
            public string Name { get; set; }
            public string VolumeLabel { get; set; }
            public string DriveFormat { get; set; }
            public DriveType DriveType { get; set; }
            public long TotalSize { get; set; }
            public long AvailableFreeSpace { get; set; }
        }

        private enum EnergyMode
        {
            PowerSaverScheme,
            Balanced,
            HighPerformance
        }

        private delegate bool MonitorEnumDelegate(IntPtr hMonitor, IntPtr hdcMonitor, IntPtr lprcMonitor, IntPtr dwData);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct MEMORYSTATUSEX
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct PhysicalMonitor
        {
            public IntPtr hPhysicalMonitor;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szPhysicalMonitorDescription;
        }

        #region NotifyFunction

        #region CallFunction

        public delegate void NotificationAction();

        public delegate void NotificationActionWithParameter<T>(T arg);

        public enum WarningLevel
        {
            Info,
            Error,
            Warning
        }

        #endregion CallFunction

        #endregion NotifyFunction
    }

    public class Message : INotifyPropertyChanged
    {
        private Brush _accentColor = MainWindow.Instance._visibleData.Var_app_accent_color;
        private Brush _fontColor = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#212121"));
        
        private int _fontSize = 14;

        public string Header { get; set; }
        public TextBlock Text { get; set; }
        public MainWindow.WarningLevel WarningLevel { get; set; }

        public Brush AccentColor
        {
            get => _accentColor;
            set
            {
                _accentColor = value;
                OnPropertyChanged(nameof(AccentColor));
            }
        }

        public Brush FontColor
        {
            get => _fontColor;
            set
            {
                _fontColor = value;
                OnPropertyChanged(nameof(FontColor));
            }
        }

        public int FontSize
        {
            get => _fontSize;
            set
            {
                _fontSize = value;
                OnPropertyChanged(nameof(FontSize));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public static class SidebarState
    {
        public static readonly DependencyProperty IsCompactProperty =
            DependencyProperty.RegisterAttached(
                "IsCompact",
                typeof(bool),
                typeof(SidebarState),
                new PropertyMetadata(false));

        public static void SetIsCompact(UIElement element, bool value)
        {
            element.SetValue(IsCompactProperty, value);
        }

        public static bool GetIsCompact(UIElement element)
        {
            return (bool)element.GetValue(IsCompactProperty);
        }
    }

    public partial class ProgressDialog : Window
    {
        public Brush Var_app_accent_color { get; set; }
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE_BEFORE_20H1 = 19;
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;

        private bool _isDarkModeHandlerAttached = false;

        [DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

        public ProgressDialog(Brush accentColor)
        {
            this.InitializeComponent();
            DataContext = this;
            Loaded += ProgressDialog_Loaded;
            Var_app_accent_color = accentColor;
            Closed += (s, e) => {
                if (_isDarkModeHandlerAttached)
                {
                    App.Instance.DarkModeChanged -= DarkModeChangedHandler;
                    _isDarkModeHandlerAttached = false;
                }
            };
        }

        private void ProgressDialog_Loaded(object sender, RoutedEventArgs e)
        {
            SetBackgroundColor();

            if (!_isDarkModeHandlerAttached)
            {
                App.Instance.DarkModeChanged += DarkModeChangedHandler;
                _isDarkModeHandlerAttached = true;
            }
        }

        private void DarkModeChangedHandler(bool isDark)
        {
            SetBackgroundColor();
        }

        public void SetBackgroundColor()
        {
            bool _darkModeEnabled = App.Instance?.DarkModeEnabled ?? false;

            if (_darkModeEnabled)
            {
                this.Background = new SolidColorBrush(App.Instance.Var_Window_Background_EndColorContrast2Black);
            }
            else
            {
                this.Background = new SolidColorBrush(App.Instance.Var_Window_Background_EndColorContrast1White);
            }

            SetTitleBarTheme(_darkModeEnabled);

            this.Resources["app_accent_color"] = Var_app_accent_color;
        }

        private void SetTitleBarTheme(bool darkModeEnabled)
        {

            if (App.Instance.Var_WindowsVersionBuild >= 22000)
            {
                App.LogMessage($"[SetTitleBarTheme] Set TitleBar theme; darkModeEnabled: {darkModeEnabled}");

                var hWnd = new WindowInteropHelper(this).Handle;

                UseImmersiveDarkMode(hWnd, darkModeEnabled);
            }
            else
            {
                App.LogMessage($"[SetTitleBarTheme] Skipping TitleBar change because os build is {App.Instance.Var_WindowsVersionBuild} and <= 22000");
            }
        }

        // enables or disables dark mode for native UI parts of the window.
        // utilizes undocumented feature from Windows 10
        private static bool UseImmersiveDarkMode(IntPtr handle, bool enabled)
        {
            int OsVersion = GetOSVersionHelper.GetWindowsVersionBuild();

            if (OsVersion >= 17763)
            {
                int attribute = DWMWA_USE_IMMERSIVE_DARK_MODE_BEFORE_20H1;
                if (OsVersion >= 18985)
                {
                    attribute = DWMWA_USE_IMMERSIVE_DARK_MODE;
                }

                int useImmersiveDarkMode = enabled ? 1 : 0;
                return DwmSetWindowAttribute(handle, attribute, ref useImmersiveDarkMode, sizeof(int)) == 0;
            }

            return false;
        }
    }

    public partial class ProgressDone : Window
    {
        public Brush Var_app_accent_color { get; set; }
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE_BEFORE_20H1 = 19;
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;

        private bool _isDarkModeHandlerAttached = false;

        [DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

        public ProgressDone(Brush accentColor)
        {
            this.InitializeComponent();
            DataContext = this;
            SetWindowMaxDimensions();
            Loaded += ProgressDone_Loaded;
            Var_app_accent_color = accentColor;
            Closed += (s, e) => {
                if (_isDarkModeHandlerAttached)
                {
                    App.Instance.DarkModeChanged -= DarkModeChangedHandler;
                    _isDarkModeHandlerAttached = false;
                }
            };
        }

        private void SetWindowMaxDimensions()
        {
            // Prevent outgrowing from actual user screen by setting the limit to the max screen size detected
            this.MaxHeight = SystemParameters.PrimaryScreenHeight;
            this.MaxWidth = SystemParameters.PrimaryScreenWidth;
        }

        private void ProgressDone_Loaded(object sender, RoutedEventArgs e)
        {
            SetBackgroundColor();

            if (!_isDarkModeHandlerAttached)
            {
                App.Instance.DarkModeChanged += DarkModeChangedHandler;
                _isDarkModeHandlerAttached = true;
            }
        }

        private void DarkModeChangedHandler(bool isDark)
        {
            SetBackgroundColor();
        }

        public void SetBackgroundColor()
        {
            bool _darkModeEnabled = App.Instance?.DarkModeEnabled ?? false;

            if (_darkModeEnabled)
            {
                this.Background = new SolidColorBrush(App.Instance.Var_Window_Background_EndColorContrast2Black);
            }
            else
            {
                this.Background = new SolidColorBrush(App.Instance.Var_Window_Background_EndColorContrast1White);
            }

            SetTitleBarTheme(_darkModeEnabled);

            this.Resources["app_accent_color"] = Var_app_accent_color;
        }

        private void SetTitleBarTheme(bool darkModeEnabled)
        {

            if (App.Instance.Var_WindowsVersionBuild >= 22000)
            {
                App.LogMessage($"[SetTitleBarTheme] Set TitleBar theme; darkModeEnabled: {darkModeEnabled}");

                var hWnd = new WindowInteropHelper(this).Handle;

                UseImmersiveDarkMode(hWnd, darkModeEnabled);
            }
            else
            {
                App.LogMessage($"[SetTitleBarTheme] Skipping TitleBar change because os build is {App.Instance.Var_WindowsVersionBuild} and <= 22000");
            }
        }

        // enables or disables dark mode for native UI parts of the window.
        // utilizes undocumented feature from Windows 10
        private static bool UseImmersiveDarkMode(IntPtr handle, bool enabled)
        {
            int OsVersion = GetOSVersionHelper.GetWindowsVersionBuild();

            if (OsVersion >= 17763)
            {
                int attribute = DWMWA_USE_IMMERSIVE_DARK_MODE_BEFORE_20H1;
                if (OsVersion >= 18985)
                {
                    attribute = DWMWA_USE_IMMERSIVE_DARK_MODE;
                }

                int useImmersiveDarkMode = enabled ? 1 : 0;
                return DwmSetWindowAttribute(handle, attribute, ref useImmersiveDarkMode, sizeof(int)) == 0;
            }

            return false;
        }

        private void Button_close_window_Click(object sender, RoutedEventArgs e)
        {
            // Close current window
            Close();
        }
    }
}


namespace IxnoVio
{
    public enum AutoStartState
    {
        Disabled,
        Enabled,
        EnabledWithLogging
    }

    public delegate void ThemeIndexChangedEventHandler(int index);
}

namespace IxnoVio.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode()]
    [CompilerGenerated()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("IxnoVio.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
    }
}

namespace IxnoVio.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.9.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }
    }
}
