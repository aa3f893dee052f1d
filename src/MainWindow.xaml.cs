/*
 * Builds and configures the application's main window. It wires the window to a VisibleData
 * binding source, an IniFileHandler and the static App state, and publishes the instance through
 * the static Instance property. The constructor first sets up logging paths, ini subscriptions and
 * the minimized state. When SkipFunctions is false it goes on to hook window and system events,
 * set up the tray icon and the AppDeploy installers, and log version and environment details. It
 * also copies ini-backed settings into the settings-tab controls, starts the optional dark-mode
 * and brightness timers, and ends in either first setup or the normal finish. CPU information and
 * boot time are gathered on a background task and pushed to the UI through the Dispatcher.
 * SourceInitialized rewrites the native window style, and AdjustWindowSizeToFitScreen shrinks the
 * window to the desktop work area.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Management;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;
using WinForms = System.Windows.Forms;
using WpfApp = System.Windows.Application;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using FontFamily = System.Windows.Media.FontFamily;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using Orientation = System.Windows.Controls.Orientation;
using Path = System.IO.Path;
using RadioButton = System.Windows.Controls.RadioButton;
using Rectangle = System.Windows.Shapes.Rectangle;
using RichTextBox = System.Windows.Controls.RichTextBox;
using TextBox = System.Windows.Controls.TextBox;

namespace IxnoVio
{
    public partial class MainWindow : Window
    {
        // Global or class-level variables
        public static MainWindow? Instance { get; private set; }
        /// <summary>
        /// Points in the unit square: under a brush's default relative mapping, (0,0) to (1,1) runs
        /// diagonally from the top-left corner to the bottom-right corner.
        /// </summary>
        public Point Var_Window_Background_GradientStartPoint = new Point(0, 0);
        public Point Var_Window_Background_GradientEndPoint = new Point(1, 1);
        /// <summary>
        /// Each theme colour comes as a start/end pair, read as RGB bytes; only PastelBreeze adds a
        /// mid colour, giving a three-stop set.
        /// </summary>
        public Color Var_Window_Background_StartColorLightBlue { get; set; } = Color.FromRgb(51, 149, 214);
        public Color Var_Window_Background_EndColorLightBlue { get; set; } = Color.FromRgb(68, 152, 142);

        public Color Var_Window_Background_StartColorDarkBlue { get; set; } = Color.FromRgb(26, 98, 165);
        public Color Var_Window_Background_EndColorDarkBlue { get; set; } = Color.FromRgb(20, 77, 127);

        public Color Var_Window_Background_StartColorLightGreen { get; set; } = Color.FromRgb(122, 140, 103);
        public Color Var_Window_Background_EndColorLightGreen { get; set; } = Color.FromRgb(187, 191, 114);

        public Color Var_Window_Background_StartColorGreenViolet { get; set; } = Color.FromRgb(91, 127, 83);
        public Color Var_Window_Background_EndColorGreenViolet { get; set; } = Color.FromRgb(85, 70, 158);

        public Color Var_Window_Background_StartColorDarkRed { get; set; } = Color.FromRgb(147, 35, 57);
        public Color Var_Window_Background_EndColorDarkRed { get; set; } = Color.FromRgb(104, 0, 50);

        public Color Var_Window_Background_StartColorOrangeViolet { get; set; } = Color.FromRgb(229, 157, 35);
        public Color Var_Window_Background_EndColorOrangeViolet { get; set; } = Color.FromRgb(127, 102, 204);

        public Color Var_Window_Background_StartColorPastelBreeze { get; set; } = Color.FromRgb(120, 191, 162);
        public Color Var_Window_Background_MidColorPastelBreeze { get; set; } = Color.FromRgb(153, 139, 207);
        public Color Var_Window_Background_EndColorPastelBreeze { get; set; } = Color.FromRgb(182, 143, 207);

        /// <summary>
        /// The contrast themes use identical start and end colours, so any gradient built from them
        /// renders as one flat colour.
        /// </summary>
        public Color Var_Window_Background_StartColorContrast1White { get; set; } = Color.FromRgb(243, 243, 243);
        public Color Var_Window_Background_EndColorContrast1White { get; set; } = Color.FromRgb(243, 243, 243);

        public Color Var_Window_Background_StartColorContrast2Black { get; set; } = Color.FromRgb(32, 32, 32);
        public Color Var_Window_Background_EndColorContrast2Black { get; set; } = Color.FromRgb(32, 32, 32);

        public Color Var_Window_Background_StartColorContrast3Gray { get; set; } = Color.FromRgb(128, 128, 128);
        public Color Var_Window_Background_EndColorContrast3Gray { get; set; } = Color.FromRgb(128, 128, 128);

        /// <summary>
        /// These brushes stay null until something assigns them; code reading them must cope with
        /// null.
        /// </summary>
        private Brush? Var_previousColorBrush { get; set; }
        private Brush? _brushNormal { get; set; }
        private Brush? _brushAttention { get; set; }
        private Brush? _brushWarning { get; set; }
        public int Var_PreviousThemeIndex { get; set; }
        /// <summary>
        /// Defaults to 1, in the unit named by the _s suffix, until something overwrites it.
        /// </summary>
        public int Var_dashboard_interval_s { get; set; } = 1;

        private TabItem? TabItem_previousTab { get; set; }
        public string? Var_dotnetVersion { get; set; }
        public string? Hostname { get; set; } = null;
        public string? Username { get; set; } = null;
        public string? SystemDirectory { get; set; } = null;
        public string? CPUCores { get; set; } = null;
        public string? CurrentDir { get; set; } = null;
        /// <summary>
        /// Starts true, so code that tests this flag treats the first-setup animation as already
        /// played unless it is reset.
        /// </summary>
        private bool PlayedFirstSetupAnimation { get; set; } = true;
        private bool Var_isLayoutUpdating { get; set; } = false;
        private bool Bool_Enable_DPIScaling { get; set; } = false;
        private bool Var_hasSwitchedToDarkMode { get; set; } = false;
        private bool Var_hasSwitchedToLightMode { get; set; } = false;
        /// <summary>
        /// Starts as an empty string and is overwritten only on the UI thread, by the background
        /// boot-time task in the constructor.
        /// </summary>
        public string? ShowOSStartTime { get; set; } = String.Empty;
        /// <summary>
        /// Each usage colour has a _default twin holding the same hex string, so the working value
        /// can change while the starting value stays available.
        /// </summary>
        public string Var_pcusage_colour_normal { get; set; } = "#32843B";
        public string Var_pcusage_colour_normal_default { get; set; } = "#32843B";
        public string Var_pcusage_colour_attention { get; set; } = "#D27A35";
        public string Var_pcusage_colour_attention_default { get; set; } = "#D27A35";
        public string Var_pcusage_colour_warning { get; set; } = "#A80101";
        public string Var_pcusage_colour_warning_default { get; set; } = "#A80101";
        public string? Var_apptoinstall { get; set; } = null;
        public bool AppDeployEnabled { get; set; } = true;
        public bool Var_CloseAppWithoutAsking_enabled { get; set; } = false;
        private bool Var_isClosingConfirmed { get; set; } = false;
        public bool Var_dashboard_localsystemstate_writelogfiles { get; set; } = false;
        public string? Var_logFolder { get; set; } = null;
        public string? FullLogFolderPath { get; set; } = null;
        public bool Var_IsAppRunningAsAdmin { get; set; } = false;
        /// <summary>
        /// A field initializer, so it copies IniFileHandler.Var_IniFullPath before the constructor
        /// body runs; later changes to that static are not reflected here.
        /// </summary>
        public string? Show_Var_IniFullPath { get; set; } = IniFileHandler.Var_IniFullPath;
        private bool AdmiFile_LeftListViewActive { get; set; } = false;
        private bool TrayIconActive { get; set; } = false;
        private bool Var_alreadyGotHardwareInformation { get; set; } = false;
        private bool Var_isTabAppDeployContentLoaded { get; set; } = false;
        private bool Var_CurrentlyRunningWinUpdateCheck { get; set; } = false;
        /// <summary>
        /// Starts at -1, which no real memory size can equal, so it can be told apart from any
        /// cached size.
        /// </summary>
        private long _cachedTotalPhysicalMemory { get; set; } = -1;
        private string? CurrentlySelectedEnergyMode { get; set; } = null;
        private PerformanceCounter? Counter_cpuCounter { get; set; }
        private PerformanceCounter? Counter_availmemoryCounter { get; set; }
        private DispatcherTimer? Timer_disk { get; set; }
        private DispatcherTimer? Timer_ram { get; set; }
        private DispatcherTimer? Timer_cpu { get; set; }
        private DispatcherTimer? Timer_currentTime { get; set; }
        private DispatcherTimer? Timer_AutoUpdateCheck { get; set; }
        private DispatcherTimer? Timer_autoSwitchDarkModeTimer { get; set; }
        private DispatcherTimer? Timer_AutoSetDisplayBrightness { get; set; }
        /// <summary>
        /// Unlike the DispatcherTimer fields, a System.Timers.Timer raises Elapsed on a thread-pool
        /// thread, so its handlers must marshal to the Dispatcher before touching controls.
        /// </summary>
        private System.Timers.Timer? Timer_batteryTimer { get; set; }
        private bool Var_isBatteryLow { get; set; } = false;
        private WinForms.NotifyIcon? Var_notifyIcon { get; set; }
        public bool SkipFunctions { get; set; } = false;
        private bool AppStartCompleted { get; set; } = false;
        private bool MainWindowLoaded { get; set; } = false;
        /// <summary>
        /// NotificationMessagesCount is a separate int and is not derived from Messages.Count, so
        /// the two must be kept in step by whoever changes them.
        /// </summary>
        public int NotificationMessagesCount { get; set; } = 0; // Counter for messages
        /// <summary>
        /// Replaced with a fresh collection in the constructor before it is bound to MessageList,
        /// so items added to this first instance would not appear.
        /// </summary>
        public ObservableCollection<Message> Messages { get; set; } = new ObservableCollection<Message>();
        // Used to detect system changes to power scheme
        private string lastPowerScheme = String.Empty;
        // Dictionary to manage UI elements for each drive
        private Dictionary<string, (Grid container, System.Windows.Controls.ProgressBar progressBar, TextBlock txtVolume, TextBlock txtPercentage, TextBlock txtCapacity, Border notificationOverlay)> driveElements = new();
        /// <summary>
        /// A set, so recording the same drive key twice leaves one entry; Add returns false for the
        /// duplicate.
        /// </summary>
        private readonly HashSet<string> notifiedDrives = new HashSet<string>();

        // History to store inputs
        private readonly List<string> inputHistory = new List<string>();
        /// <summary>
        /// -1 lies before the first valid index (0) of inputHistory and so marks that no history
        /// entry is selected.
        /// </summary>
        private int inputHistoryIndex = -1; // Index for history navigation

        /// <summary>
        /// The order inside matters: named XAML elements exist only after InitializeComponent, and
        /// most later steps read static IniFileHandler settings already loaded by the time this
        /// runs.
        /// </summary>
        public MainWindow()
        {
            App.LogMessage("[AppStart] Start constructor MainWindow");
            // Must come before any access to named controls such as
            // Tb_settings_content_StartAppMinimized_checkbox, which are null until it runs.
            InitializeComponent();
            _cancellationTokenSource = new CancellationTokenSource();
            // Instance is set only after InitializeComponent, so code that reads
            // MainWindow.Instance while the XAML is loading still sees the previous value, null on
            // first creation.
            Instance = this;
            _visibleData = new VisibleData();
            // Bindings in the XAML resolve against this VisibleData object from here on; values
            // written to _visibleData later are the ones the bindings read.
            this.DataContext = _visibleData;
            // SourceInitialized fires later, once the native window handle exists and before the
            // window is shown, which is why the style change can't be made here in the
            // constructor.
            this.SourceInitialized += MainWindow_SourceInitialized;
            // Setting up system information fields for application logging
            App.LogMessage("[AppStart] Setting log folder");
            Var_logFolder = @".\Logs";
            FullLogFolderPath = Path.GetFullPath(Var_logFolder);
            App.LogMessage("[AppStart] Log folder is " + FullLogFolderPath);
            // Subscribe to toggle the theme in the app on intitialisation of the GUI system settings changed
            App.LogMessage("[AppStart] Start subscribing to IniFileHandler");
            // The handler is subscribed only after the IniFileHandler constructor returns, so a
            // ThemeIndexChanged raised inside that constructor would reach no subscriber.
            iniFileHandler = new IniFileHandler(this);
            iniFileHandler.ThemeIndexChanged += IniFileHandler_ThemeIndexChanged;
            App.LogMessage("[AppStart] Finished subscribing to IniFileHandler");
            // Check if app window should start minimized
            App.LogMessage("[AppStart] Check StartAppMinimized");
            // Reads a static flag; the checkbox is only mirrored to it here, not the other way
            // round.
            if (IniFileHandler.var_StartAppMinimized_enabled)
            {
                App.LogMessage("[AppStart] StartAppMinimized is true, minimizing window");
                Tb_settings_content_StartAppMinimized_checkbox.IsChecked = true;
                // Set before the window is shown, so the window first appears minimized.
                this.WindowState = WindowState.Minimized;
            }
            else
            {
                App.LogMessage("[AppStart] StartAppMinimized is false");
            }
            // Check if app start has been triggered by autostart, in that case minimize the app anyway
            CheckArgumentsMainWindow();
            // SkipFunctions decides the next branch: when true, everything up to the final log
            // line is skipped, leaving the event subscriptions, tray icon, timers and settings-tab
            // values unset.
            App.LogMessage("[AppStart] SkipFunctions is: " + SkipFunctions);
            // Check condition for executing main app logic
            if (!SkipFunctions == true)
            {
                // Start app main setup process
                App.LogMessage("[AppStart] Continuing with constructor");
                // Init app and setup app sources
                // ####### START NOTIFICATION BELL SETUP ####### 
                // Setup notification bell messages lists
                App.LogMessage("[AppStart] Setting up notification bell messages lists");
                // The ! binds tighter than ==, so the test above is the same as SkipFunctions ==
                // false.
                Messages = new ObservableCollection<Message>();
                // Binding the new collection here means later Add calls on Messages update
                // MessageList automatically through ObservableCollection change notifications.
                MessageList.ItemsSource = Messages;
                // ####### END NOTIFICATION BELL SETUP ####### 
                // ####### START SUBSCRIPTIONS #######
                App.LogMessage("[AppStart] Start Subscriptions");
                // Subscribe to Closing event to save the window size on app closing
                Closing += MainWindow_Closing;
                // Handle MainWindow size changes
                this.SizeChanged += MainWindow_SizeChanged;
                // Handle window state changes
                StateChanged += Window_StateChanged;
                // Subscribe to window loaded event to trigger automatic update check
                this.Loaded += MainWindow_Loaded;
                // Subscribe to app update results
                AppUpdateManager.UpdateResultEvent += UpdateUIWithAppUpdateResult;
                // Subscribe to display settings changes
                SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
                // Subscribe to toggle the theme in the app on theme change
                App.Instance.DarkModeChanged += (isDarkMode) => ToggleDarkModeInApp(true);
                // Update Time and Date on start
                InitializeCurrentTimeTimer();
                // Start Power scheme watcher
                StartPowerSchemeWatcher();
                // Among the handlers wired above, the DarkModeChanged lambda discards its
                // isDarkMode argument and always calls ToggleDarkModeInApp(true).
                // UpdateResultEvent is hooked here, before the update check further down, so a
                // result raised by that check can reach UpdateUIWithAppUpdateResult.
                App.LogMessage("[AppStart] Finished Subscriptions");
                // ####### END SUBSCRIPTIONS #######

                InitializeTrayIcon();

                // Check if AppDeploy feature is activated
                if (!IsAppDeployEnabled())
                {
                    // When AppDeploy is off, neither installation manager is created; they are
                    // assigned only in the enabled branch below.
                    App.LogMessage("[AppStart] AppDeploy is disabled");
                    AppDeployEnabled = false;
                    App.LogMessage("[AppStart] Disabling Tab_AppDeploy");
                    // The hiding work runs only when Tab_AppDeploy is non-null; otherwise
                    // AppDeployEnabled is still false but the help rows and feature texts stay
                    // visible.
                    if (Tab_AppDeploy != null)
                    {
                        Tab_AppDeploy.Visibility = Visibility.Collapsed;
                        // A height of zero pixels collapses these grid rows, so the help tables
                        // show no empty gap where the AppDeploy entries were.
                        grid_help_Tabsinfo_Row_Software.Height = new GridLength(0, GridUnitType.Pixel);
                        border_help_Versioninfo_Grid_Rows_AppDeploy.Height = new GridLength(0, GridUnitType.Pixel);
                        border_help_Versioninfo_Grid_Rows_AppDeployData.Height = new GridLength(0, GridUnitType.Pixel);
                        FirstSetup_FeaturePresentation_PELBEDORAppDeploy_Point.Visibility = Visibility.Collapsed;
                        FirstSetup_FeaturePresentation_PELBEDORAppDeploy_Desc.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    App.LogMessage("[AppStart] AppDeploy is enabled");
                    App.LogMessage("[AppStart] Start subscribing to MSIInstallationManager");
                    _installationManager = new MSIInstallationManager();
                    // The MSI and EXE managers share the same OnProgressChanged and OnLogMessage
                    // handlers, so both report through one progress and log path.
                    _installationManager.ProgressChanged += OnProgressChanged;
                    _installationManager.LogMessage += OnLogMessage;
                    App.LogMessage("[AppStart] Finished subscribing to MSIInstallationManager");
                    App.LogMessage("[AppStart] Start subscribing to EXEInstallationManager");
                    _installationManagerexe = new EXEInstallationManager();
                    _installationManagerexe.ProgressChanged += OnProgressChanged;
                    _installationManagerexe.LogMessage += OnLogMessage;
                    App.LogMessage("[AppStart] Finished subscribing to EXEInstallationManager");
                }
                // Runs while the window still has its XAML-defined Width and Height and before it
                // is shown, so an oversized default is shrunk before first display.
                AdjustWindowSizeToFitScreen();
                // ##### Logging core version details #####
                App.LogMessage("[AppVerInfo] ##### General version information #####");
                App.LogMessage("[AppVerInfo] Application version: " + _visibleData.CurrentAppVersionStable);
                App.LogMessage("[AppVerInfo] Build version: " + _visibleData.CurrentAppVersionDev);
                App.LogMessage("[AppVerInfo] Version_MainAppGUI: " + _visibleData.Var_Version_MainAppGUI);
                App.LogMessage("[AppVerInfo] Version_AdmiCore: " + _visibleData.Var_Version_AdmiCore);
                // The license version is logged only when present; AdmiFile and AdmiBot versions
                // below are logged only when their App feature flags are on.
                if (_visibleData.Var_Version_LicenseFile != null)
                    App.LogMessage("[AppVerInfo] Version_LicenseFile: " + _visibleData.Var_Version_LicenseFile);
                App.LogMessage("[AppVerInfo] Version_PELBEDOR_ServerMonitoring: " + _visibleData.Var_Version_PELBEDOR_ServerMonitoring);
                App.LogMessage("[AppVerInfo] Version_PELBEDOR_AppDeploy: " + _visibleData.Var_Version_PELBEDOR_AppDeploy);
                App.LogMessage("[AppVerInfo] Version_PELBEDOR_AppDeploy_data: " + _visibleData.Var_Version_PELBEDOR_AppDeploy_data);
                App.LogMessage("[AppVerInfo] Version_PELBEDOR_AD_Control: " + _visibleData.Var_Version_PELBEDOR_AD_Control);
                if (App.Var_AdmiFileEnabled)
                    App.LogMessage("[AppVerInfo] Version_AdmiFile: " + _visibleData.Var_Version_AdmiFile);
                if (App.Var_AdmiBotEnabled)
                    App.LogMessage("[AppVerInfo] Var_Version_AdmiBot: " + _visibleData.Var_Version_AdmiBot);
                App.LogMessage("[AppVerInfo] App start time: " + App.Instance.ShowAppStartTime);
                App.LogMessage("[AppVerInfo] ##### End general version information #####");

                // Fetching boot + system information
                // Get this information asyncronously in the background
                Task.Run(() =>
                {
                    // Getting usage information -> refresh in background to avoid GUI lag
                    LoadStartupProcessorInformation();
                    // Get the last boot up time
                    string bootTime = GetLastBootUpTime();
                    // The work above runs on a thread-pool thread via Task.Run, and WPF controls
                    // may only be touched on their Dispatcher thread, hence Invoke. Invoke blocks
                    // the background thread until this block finishes. The constructor does not
                    // wait for any of it, so the following steps run before these values are
                    // filled in.
                    this.Dispatcher.Invoke(() =>
                    {
                        // Update the UI with the retrieved data
                        ShowOSStartTime = bootTime;
                        wrappanel_usageinfo_cpu_name_value.Text = _visibleData.Var_cpu_name_shown;
                        wrappanel_usageinfo_cpu_arch_value.Text = _visibleData.Var_cpu_arch_shown;
                        wrappanel_usageinfo_cpu_socket_value.Text = _visibleData.Var_cpu_socket_shown;
                        // The same CPUCores string is written to both the usage panel and the core
                        // label.
                        wrappanel_usageinfo_cpu_CPUCores_value.Text = CPUCores;
                        txt_cpuCoreLabelContent.Text = CPUCores;
                        textblock_writelogs_text_info_tooltip.Text = FullLogFolderPath;
                        textblock_settings_settingsfilepathtext_info_tooltip.Text = Show_Var_IniFullPath;
                    });
                });
                // Setting window title
                App.LogMessage("[AppStart] Start setting titlebar");
                // With AppName "A" and stable version "1.0" this yields "A | Version 1.0"; in dev
                // mode the next line appends " | Build " and the dev version.
                Title = App.AppName + " | Version " + _visibleData.CurrentAppVersionStable;
                if (App.Var_DevModeEnabled)
                    Title += " | Build " + _visibleData.CurrentAppVersionDev;
                // Adding additional usage information elements to the dashboard
                // Add disk usage elements
                App.LogMessage("[AppStart] Creating additional dashboard usageinfo elements");
                App.LogMessage("[AppStart] Adding disk usage elements");
                // TryFindResource returns null for a missing key, and "as string" yields null for
                // a non-string resource; either way the literal fallback is used. The resource
                // text holds a backslash followed by n as two characters, and Replace turns each
                // such pair into a real line break, so "Measurement running\nPlease wait!" shows
                // on two lines.
                hinweisTextBlock.Text = ((WpfApp.Current.TryFindResource("Measurement_Running_Text") as string) ?? "Measurement running\\nPlease wait!").Replace("\\n", Environment.NewLine);
                hinweisTextBlock.Margin = new Thickness(10, 15, 10, 0);
                hinweisTextBlock.TextWrapping = TextWrapping.Wrap;
                hinweisTextBlock.FontWeight = FontWeights.Normal;
                hinweisTextBlock.TextAlignment = TextAlignment.Center;
                // Add cpu usage elements
                App.LogMessage("[AppStart] Adding cpu usage elements");
                // The progress bars start at zero so no stale value shows before the first
                // measurement.
                prog_bar_cpu_usage.Value = 0;
                // Add ram usage elements
                App.LogMessage("[AppStart] Adding ram usage elements");
                // The total-memory line temporarily shows the waiting text, while the available
                // and percentage lines stay blank until real values arrive.
                wrappanel_usageinfo_ram_total_formatted_desc.Text = ((WpfApp.Current.TryFindResource("Measurement_Running_Text") as string) ?? "Measurement running\\nPlease wait!").Replace("\\n", Environment.NewLine);
                wrappanel_usageinfo_ram_total_formatted_desc.TextAlignment = TextAlignment.Center;
                wrappanel_usageinfo_ram_formattedusageinfo_ram_avail_desc.Text = string.Empty;
                wrappanel_usageinfo_ram_usage_percentage_rounded_formatted_desc.Text = string.Empty;
                prog_bar_ram_usage.Value = 0;
                // Verifying if beta features should be enabled in the app
                CheckBetaFeatures();
                // Toggle betafeatures_enabled checkbox if enabled via ini file
                Tb_settings_content_betafeatures_checkbox.IsChecked = IniFileHandler.var_betafeatures_enabled;

                // Check if the development build flag is set
                if (App.Var_DevModeEnabled)
                {
                    // Everything in this branch depends only on App.Var_DevModeEnabled, which was
                    // already read once above when the title was built.
                    App.LogMessage("[DevModeCheck] Development mode on, enabling dev functions");
                    // Enable Dev Mode + Dev page in tab control
                    Dashboard_DevModeWarningBox_grid.IsEnabled = true;
                    Dashboard_DevModeWarningBox_grid.Visibility = Visibility.Visible;
                    App.LogMessage("[DevModeCheck] Dashboard_DevModeWarningBox_grid enabled");
                    Tab_Dev_page.IsEnabled = true;
                    Tab_Dev_page.Visibility = Visibility.Visible;
                    App.LogMessage("[DevModeCheck] Dev page (tab item) enabled");
                    // Setting dev icon
                    App.AppName = "IxnoVio-DEV";
                    // A pack URI pointing to an icon compiled into the application's own
                    // resources.
                    _visibleData.AppIconPath = "pack://application:,,,/Resources/IxnoVio_logo_dev_ico.ico";
                    // Appends to whatever title text the XAML set rather than replacing it.
                    dashboard_app_title.Text += " [Dev]";
                    App.LogMessage("[DevModeCheck] Set app name and icon to DevMode");
                }
                else
                {
                    App.LogMessage("[DevModeCheck] Development mode off");
                }
                App.LogMessage("[DevModeCheck] Finished development build detection");

                // Check Varibale for deactivation of KRBF license check
                if (App.Var_UseLicenseCheck == true)
                {
                    // Only the log output differs when license checking is on; the layout change
                    // happens just in the other branch.
                    App.LogMessage("[UseLicenseCheckActivationChecker] License check is active, not deactivating the help tab version info grid items");
                }
                else
                {
                    App.LogMessage("[UseLicenseCheckActivationChecker] License check is not active, deactivating the help tab version info grid items");
                    // Collapsing the row height hides the license-file entry in the help version
                    // table without removing it from the tree.
                    border_help_Versioninfo_Grid_Rows_LicenseFile.Height = new GridLength(0, GridUnitType.Pixel);
                }
                App.LogMessage("[UseLicenseCheckActivationChecker] Finished check for license check activation");
                // Setup UI for first use / only once
                App.LogMessage("[AppStart] Start checking current values for settings tab UI elements");
                Tb_settings_content_expertmode_checkbox.IsChecked = IniFileHandler.var_expertMode_enabled;
                // Must run before the two lines below, which read TimeSpan_startDarkMode and
                // TimeSpan_endDarkMode. The escaped colon in hh\:mm is required for a literal in a
                // TimeSpan custom format, so 7 hours 5 minutes prints as "07:05".
                IniFileHandler.ConvertDarkModeTimespans();
                Tb_settings_content_AutoSwitchDarkMode_inputStartTime.Text = IniFileHandler.TimeSpan_startDarkMode.ToString(@"hh\:mm");
                Tb_settings_content_AutoSwitchDarkMode_inputEndTime.Text = IniFileHandler.TimeSpan_endDarkMode.ToString(@"hh\:mm");
                // Check AutoSwitchDarkMode settings for checkbox status
                if (IniFileHandler.var_AutoSwitchDarkMode_enabled)
                {
                    // AutoSwitchDarkMode enabled -> set the checkbox checked state and start the timer
                    Tb_settings_content_AutoSwitchDarkMode_checkbox.IsChecked = true;
                    // The timer starts only when the feature is enabled at startup; otherwise no
                    // auto-switch timer exists until something else starts it.
                    App.LogMessage("[AppStart] AutoSwitchDarkMode enabled -> starting timer");
                    AutoSwitchDarkModeTimer();
                }
                else
                {
                    Tb_settings_content_AutoSwitchDarkMode_checkbox.IsChecked = false;
                    App.LogMessage("[AppStart] AutoSwitchDarkMode disabled -> skip starting timer");
                }
                // Setting AppStayOpenInBackground settings
                Tb_settings_content_AppStayOpenInBackground_checkbox.IsChecked = IniFileHandler.var_AppStayOpenInBackground_enabled;
                // Setting Minimize_to_tray settings
                Tb_settings_content_Minimize_to_tray_checkbox.IsChecked = IniFileHandler.var_minimize_to_tray_enabled;
                // Check if SwitchAppThemeOnSystemDarkMode is already activated and disable the theme combobox
                if (IniFileHandler.var_SwitchAppThemeOnSystemDarkModeState_enabled)
                {
                    // When the app follows the system dark mode, the manual theme combobox is
                    // disabled so the two can't be set in conflict.
                    Tb_settings_content_SwitchAppThemeOnSystemDarkModeState_checkbox.IsChecked = true;
                    ComboBox_theme_settingstab.IsEnabled = false;
                }
                // Check for UseNewDarkThemeColorsForWin11Mica
                if (IniFileHandler.var_UseNewDarkThemeColorsForWin11Mica_enabled)
                {
                    Tb_settings_content_UseNewDarkThemeColorsForWin11Mica_checkbox.IsChecked = true;
                }
                // Check settings for AutoSetDisplayBrightness
                Tb_settings_content_AutoSetDisplayBrightness_checkbox.IsChecked = IniFileHandler.var_AutoSetDisplayBrightness_enabled;
                // As with dark mode, the timespans are converted first so the start and end fields
                // below show the converted values in hh:mm form.
                IniFileHandler.ConvertAutoSetDisplayBrightnessTimespans();
                Tb_settings_content_AutoSetDisplayBrightness_inputStartTime.Text = IniFileHandler.TimeSpan_startDisplayDimming.ToString(@"hh\:mm");
                Tb_settings_content_AutoSetDisplayBrightness_inputEndTime.Text = IniFileHandler.TimeSpan_endDisplayDimming.ToString(@"hh\:mm");
                // The brightness levels are shown with plain ToString, so the fields hold exactly
                // the stored numbers.
                Tb_settings_content_AutoSetDisplayBrightness_inputDisplayNormalBrightnessLevel.Text = IniFileHandler.var_DisplayNormalBrightnessLevel.ToString();
                Tb_settings_content_AutoSetDisplayBrightness_inputDisplayDimmingLevel.Text = IniFileHandler.var_DisplayDimmingLevel.ToString();
                // Check AutoSetDisplayBrightness settings for checkbox status
                if (IniFileHandler.var_AutoSetDisplayBrightness_enabled)
                {
                    // AutoSetDisplayBrightness enabled -> set the checkbox checked state and start the timer
                    Tb_settings_content_AutoSetDisplayBrightness_checkbox.IsChecked = true;
                    // Lock manual brightness control
                    ComboBox_brightness.IsEnabled = false;
                    // Automatic brightness and the manual brightness combobox exclude each other:
                    // enabling one locks the other in both branches.
                    App.LogMessage("[AppStart] AutoSetDisplayBrightness enabled -> starting timer");
                    AutoSetDisplayBrightnessTimer();
                }
                else
                {
                    Tb_settings_content_AutoSetDisplayBrightness_checkbox.IsChecked = false;
                    // Unlock manual brightness control
                    ComboBox_brightness.IsEnabled = true;
                    App.LogMessage("[AppStart] AutoSetDisplayBrightness disabled -> skip starting timer");
                }
                // Setup logging behavior of local system state
                if (IniFileHandler.Var_dashboard_localsystemstate_writelogfiles_enabled)
                {
                    // In this branch the logged value of
                    // Var_dashboard_localsystemstate_writelogfiles is whatever
                    // EnableDashboardWriteUsageLogs left it as; only the other branch sets it
                    // explicitly.
                    Tb_settings_content_Dashboard_localsystemstate_writelogfiles_checkbox.IsChecked = true;
                    EnableDashboardWriteUsageLogs();
                    App.LogMessage("[AppStart] Activated Tb_dashboard_writeusagelogs_checkbox, because Var_dashboard_localsystemstate_writelogfiles_enabled is true");
                    App.LogMessage("[AppStart] Set Var_dashboard_localsystemstate_writelogfiles to " + Var_dashboard_localsystemstate_writelogfiles);
                }
                else
                {
                    Tb_settings_content_Dashboard_localsystemstate_writelogfiles_checkbox.IsChecked = false;
                    // The false branch resets both the field and the dashboard checkbox, so the
                    // dashboard and settings tabs agree at start.
                    Var_dashboard_localsystemstate_writelogfiles = false;
                    Tb_dashboard_writeusagelogs_checkbox.IsChecked = false;
                    App.LogMessage("[AppStart] Skipped activating Tb_dashboard_writeusagelogs_checkbox, because Var_dashboard_localsystemstate_writelogfiles_enabled is false");
                    App.LogMessage("[AppStart] Set Var_dashboard_localsystemstate_writelogfiles to " + Var_dashboard_localsystemstate_writelogfiles);
                }
                
                App.LogMessage("[AppStart] Finished checking current values for settings tab UI elements");
                // Getting system environment information and log into log files
                App.LogMessage("[GetSysEnvInfo] Getting system environment information");
                // FrameworkDescription is split on spaces and its last token kept, so a
                // description "Name X.Y" yields "X.Y". An empty string splits into one empty
                // element, so index Length - 1 is 0 and never out of range.
                string[] versionMainSplit = (RuntimeInformation.FrameworkDescription ?? string.Empty).Split(' ');
                Var_dotnetVersion = versionMainSplit[versionMainSplit.Length - 1];
                // These environment values feed only the log lines below; each null-coalesces to
                // an empty string before being logged.
                Hostname = Environment.MachineName ?? string.Empty;
                // Unlike the other values here, the username comes from GetUserSettings, not from
                // Environment, and has no empty-string fallback.
                Username = GetUserSettings.GetWindowsUsername();
                CurrentDir = Environment.CurrentDirectory ?? string.Empty;
                SystemDirectory = Environment.SystemDirectory ?? string.Empty;
                App.LogMessage("[GetSysEnvInfo] OS Start Time: " + ShowOSStartTime);
                App.LogMessage("[GetSysEnvInfo] OS Version: " + App.Instance.Var_WindowsVersionName);
                App.LogMessage("[GetSysEnvInfo] OS Build: " + App.Instance.Var_WindowsVersionBuild.ToString());
                App.LogMessage("[GetSysEnvInfo] DotNET framework version: " + Var_dotnetVersion);
                App.LogMessage("[GetSysEnvInfo] Hostname: " + Hostname);
                App.LogMessage("[GetSysEnvInfo] Username: " + Username);
                App.LogMessage("[GetSysEnvInfo] Current Directory: " + CurrentDir);
                App.LogMessage("[GetSysEnvInfo] System Directory: " + SystemDirectory);
                App.LogMessage("[GetSysEnvInfo] CPU Cores: " + CPUCores);
                App.LogMessage("[GetSysEnvInfo] Finished system environment information");
                // Runs after dev mode may have changed the icon path in _visibleData.
                CreateMainWindowImages();
                // Check for auto-update settings
                if (IniFileHandler.var_AutoUpdateCheck_enabled)
                {
                    // Start updater
                    AppUpdateManager myAppUpdateManager = new AppUpdateManager();
                    // The check is started on a local AppUpdateManager instance; results come back
                    // through the static UpdateResultEvent subscribed earlier, not through this
                    // object.
                    myAppUpdateManager.CheckAndUpdateAppVersion();
                }
                // Check if initial first start setup has been completed
                if (!IniFileHandler.var_FirstSetupDone)
                {
                    // Handle first setup call
                    RunFirstSetup();
                }
                else
                {
                    // Call the rest of the constructor normally
                    FinishConstructorAfterFirstSetup();
                }
            }
            // Logged on both paths; on the normal path either RunFirstSetup or
            // FinishConstructorAfterFirstSetup, chosen by var_FirstSetupDone, has already been
            // called by now.
            App.LogMessage("[AppStart] End constructor MainWindow");
        }

        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            var helper = new System.Windows.Interop.WindowInteropHelper(this);
            // The handle is valid here because SourceInitialized fires only after the native
            // window has been created.
            IntPtr hwnd = helper.Handle;

            // Get the current style of the window
            int style = GetWindowLong(hwnd, GWL_STYLE);

            // Add caption, minimize and maximize styles and remove the system menu
            style = style | WS_CAPTION | WS_MINIMIZEBOX | WS_MAXIMIZEBOX;
            // Clearing with &= ~ removes just the system-menu bit and leaves every other style
            // bit, including those just added, unchanged.
            style &= ~WS_SYSMENU;

            // Apply the new style to the window
            SetWindowLong(hwnd, GWL_STYLE, style);
        }

        /// <summary>
        /// Only shrinks: each dimension is clamped to the work area and never enlarged, and Left
        /// and Top are left untouched.
        /// </summary>
        private void AdjustWindowSizeToFitScreen()
        {
            App.LogMessage("[AdjustWindowSizeToFitScreen] Beginning");
            // Get the work area (excluding taskbar and other desktop bars)
            double workAreaWidth = SystemParameters.WorkArea.Width;
            // WorkArea excludes the taskbar and is given in device-independent units, the same
            // units as Width and Height, so they compare directly.
            double workAreaHeight = SystemParameters.WorkArea.Height;
            // Log the current screen work area size
            App.LogMessage($"[AdjustWindowSizeToFitScreen] Screen WorkArea Size: {workAreaWidth} x {workAreaHeight}");
            // Log the current window size
            App.LogMessage($"[AdjustWindowSizeToFitScreen] Current Window Size: {this.Width} x {this.Height}");
            // Check and adjust window width
            if (this.Width > workAreaWidth)
            {
                // A window 1400 wide on a 1366-wide work area becomes 1366 wide; a width of 1200
                // is left alone.
                App.LogMessage($"[AdjustWindowSizeToFitScreen] Window width ({this.Width}) exceeds screen width ({workAreaWidth}). Adjusting");
                this.Width = workAreaWidth;
            }
            // Check and adjust window height
            if (this.Height > workAreaHeight)
            {
                // Height is checked independently of width, so either, both or neither may change.
                App.LogMessage($"[AdjustWindowSizeToFitScreen] Window height ({this.Height}) exceeds screen height ({workAreaHeight}). Adjusting");
                this.Height = workAreaHeight;
            }
            // Log the updated window size
            App.LogMessage($"[AdjustWindowSizeToFitScreen] Final Window Size: {this.Width} x {this.Height}");
            App.LogMessage("[AdjustWindowSizeToFitScreen] Finished");
        }
    }
}
