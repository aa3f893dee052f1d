using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Management;

namespace IxnoVio
{
    public partial class MainWindow : Window
    {
        private static MainWindow? _instance;

        public static MainWindow Instance
        {
            // The null-forgiving operator only silences the compiler. Reading Instance before the
            // constructor assigns it returns null, so static callers must not run before a
            // MainWindow exists.
            get => _instance!;
            private set => _instance = value;
        }
        // Previously set color brush of a border
        private Brush? Var_previousColorBrush = null;

        // Brushes for 3 states
        private Brush _brushNormal;
        private Brush _brushAttention;
        private Brush _brushWarning;

        // Store index of previous theme
        public int Var_PreviousThemeIndex { get; set; } = 0;

        // Default background for the window
        public Point Var_Window_Background_GradientStartPoint = new Point(0, 0);
        public Point Var_Window_Background_GradientEndPoint = new Point(1, 1);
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
        public Color Var_Window_Background_StartColorContrast1White { get; set; } = Color.FromRgb(243, 243, 243);
        public Color Var_Window_Background_EndColorContrast1White { get; set; } = Color.FromRgb(243, 243, 243);
        public Color Var_Window_Background_StartColorContrast2Black { get; set; } = Color.FromRgb(32, 32, 32);
        public Color Var_Window_Background_EndColorContrast2Black { get; set; } = Color.FromRgb(32, 32, 32);
        public Color Var_Window_Background_StartColorContrast3Gray { get; set; } = Color.FromRgb(128, 128, 128);
        public Color Var_Window_Background_EndColorContrast3Gray { get; set; } = Color.FromRgb(128, 128, 128);

        // Store reference to currently selected tab
        private TabItem? TabItem_previousTab = null;

        // Global C# attributes
        public string Var_dotnetVersion { get; set; }
        public string Hostname { get; set; }
        public string Username { get; set; }
        public string SystemDirectory { get; set; }
        public string CPUCores { get; set; }
        private bool Bool_Enable_DPIScaling { get; set; } = false;
        public string CurrentDir { get; set; }
        private bool PlayedFirstSetupAnimation { get; set; } = true;
        /// <summary>
        /// This flag starts false and is checked by layout code shown in other files of the class.
        /// </summary>
        private bool Var_isLayoutUpdating = false;

        private bool Var_hasSwitchedToDarkMode = false;
        private bool Var_hasSwitchedToLightMode = false;


        public int Var_dashboard_interval_s { get; set; } = 1;

        /// <summary>
        /// Each usage colour has a matching _default value, so a customised colour can be reset to
        /// the value it started with.
        /// </summary>
        public string Var_pcusage_colour_normal { get; set; } = "#32843B";   // Green
        public string Var_pcusage_colour_normal_default { get; set; } = "#32843B";
        public string Var_pcusage_colour_attention { get; set; } = "#D27A35";    // Orange
        public string Var_pcusage_colour_attention_default { get; set; } = "#D27A35";
        public string Var_pcusage_colour_warning { get; set; } = "#A80101";      // Red
        public string Var_pcusage_colour_warning_default { get; set; } = "#A80101";

        /// <summary>
        /// This copies the static path once, when the window is constructed. A later change to
        /// IniFileHandler.Var_IniFullPath is not reflected here.
        /// </summary>
        public string Show_Var_IniFullPath { get; set; } = IniFileHandler.Var_IniFullPath;

        public string ShowOSStartTime { get; set; }

        public string Var_apptoinstall { get; set; }

        public bool AppDeployEnabled { get; set; } = true;

        public bool Var_CloseAppWithoutAsking_enabled { get; set; }

        private bool Var_isClosingConfirmed = false; // For self defined close confirmation dialog before actually close the window and kill application
                                                     // See also in function MainWindow_Closing

        public bool Var_dashboard_localsystemstate_writelogfiles { get; set; }

        public string Var_logFolder { get; set; }

        public string FullLogFolderPath { get; set; }

        public bool Var_IsAppRunningAsAdmin { get; set; } = false;

        public ObservableCollection<Message> Messages { get; set; } = new ObservableCollection<Message>();

        private bool AdmiFile_LeftListViewActive = false;

        private bool TrayIconActive = false;

        private bool Var_alreadyGotHardwareInformation = false;

        private bool Var_isTabAppDeployContentLoaded = false;
        private bool Var_CurrentlyRunningWinUpdateCheck = false;

        private string CurrentlySelectedEnergyMode;

        private string lastPowerScheme = string.Empty;

        private PerformanceCounter Counter_cpuCounter;
        private PerformanceCounter Counter_availmemoryCounter;

        // Cached total physical memory, -1 until measured
        private long _cachedTotalPhysicalMemory { get; set; } = -1L;

        DispatcherTimer Timer_disk;
        DispatcherTimer Timer_ram;
        DispatcherTimer Timer_cpu;

        DispatcherTimer Timer_currentTime;

        DispatcherTimer Timer_AutoUpdateCheck;
        DispatcherTimer Timer_autoSwitchDarkModeTimer;
        DispatcherTimer Timer_AutoSetDisplayBrightness;
        DispatcherTimer? Timer_PowerScheme;
        System.Timers.Timer Timer_batteryTimer;

        // Settings file handler, created in the constructor
        private IniFileHandler iniFileHandler;

        // AppDeploy installers, only created when AppDeploy is enabled
        private MSIInstallationManager? _installationManager;
        private EXEInstallationManager? _installationManagerexe;

        // Cancelled when the app closes
        private CancellationTokenSource _cancellationTokenSource;

        private bool Var_isBatteryLow = false;

        private System.Windows.Forms.NotifyIcon Var_notifyIcon;

        // UI elements per drive for the dashboard disk usage
        private Dictionary<string, (Grid, ProgressBar, TextBlock, TextBlock, TextBlock, Border)> driveElements = new Dictionary<string, (Grid, ProgressBar, TextBlock, TextBlock, TextBlock, Border)>();
        /// <summary>
        /// Being a set, adding a drive a second time has no effect, which lets each drive be
        /// recorded only once.
        /// </summary>
        private readonly HashSet<string> notifiedDrives = new HashSet<string>();

        // Input history
        private readonly List<string> inputHistory = new List<string>();
        private int inputHistoryIndex = -1;


        public bool SkipFunctions { get; set; } = false;

        private bool AppStartCompleted = false;

        private bool MainWindowLoaded = false;

        public int NotificationMessagesCount { get; set; } = 0;

        public MainWindow()
        {
            App.LogMessage("[AppStart] Start constructor MainWindow");
            InitializeComponent();

            // Create the cancellation token source for use in updates
            _cancellationTokenSource = new CancellationTokenSource();

            // Instance is assigned right after InitializeComponent and before IniFileHandler, the
            // installers and the timers are created, so anything they do through
            // MainWindow.Instance sees this window.
            Instance = this;

            _visibleData = new VisibleData(); // Models Instance related Model for Visible Data
            this.DataContext = _visibleData; // Setting variable for UI data fields


            // This is subscribed before the native window exists. The handle the style change
            // needs is only available once SourceInitialized fires, not here in the constructor.
            SourceInitialized += MainWindow_SourceInitialized;

            App.LogMessage("[AppStart] Setting log folder");
            Var_logFolder = ".\\Logs";
            FullLogFolderPath = Path.GetFullPath(Var_logFolder);
            App.LogMessage("[AppStart] Log folder is " + FullLogFolderPath);
            
            App.LogMessage("[AppStart] Start subscribing to IniFileHandler");
            // Subscribe to object for checking INI file
            iniFileHandler = new IniFileHandler(this);

            // Subscribe to the theme index changed event
            iniFileHandler.ThemeIndexChanged += IniFileHandler_ThemeIndexChanged;
            App.LogMessage("[AppStart] Finished subscribing to IniFileHandler");

            App.LogMessage("[AppStart] Check StartAppMinimized");
            // Start window minimized
            if (IniFileHandler.var_StartAppMinimized_enabled == true)
            {
                App.LogMessage("[AppStart] StartAppMinimized is true, minimizing window");
                Tb_settings_content_StartAppMinimized_checkbox.IsChecked = true;
                // Setting the state here, before the window is first shown, means it opens
                // minimized and does not flash at normal size.
                WindowState = WindowState.Minimized;
            }
            else  // IniFileHandler.var_StartAppMinimized_enabled == false
            {
                App.LogMessage("[AppStart] StartAppMinimized is false");
            }

            // Check popup-up options like log, message, help and arguments
            CheckArgumentsMainWindow();

            App.LogMessage("[AppStart] SkipFunctions is: " + SkipFunctions.ToString());
            // CheckArgumentsMainWindow sets SkipFunctions. When it is true, none of the handlers,
            // timers, tray icon, installers or settings below are set up, so the window has no
            // Closing, Loaded or resize handling.
            if (SkipFunctions == false)
            {
                // Starts only, if argument not contains -dev, -version or -help
                App.LogMessage("[AppStart] Continuing with constructor");

                App.LogMessage("[AppStart] Setting up notification bell messages lists");
                // This replaces the collection created by the field initializer. ItemsSource has
                // to be assigned after the replacement, or the list would stay bound to the
                // discarded instance.
                Messages = new ObservableCollection<Message>();
                MessageList.ItemsSource = Messages;

                // Methods to subscribe to (C# events)
                App.LogMessage("[AppStart] Start Subscriptions");
                Closing += MainWindow_Closing;
                SizeChanged += MainWindow_SizeChanged;
                StateChanged += Window_StateChanged;
                Loaded += MainWindow_Loaded;

                AppUpdateManager.UpdateResultEvent += UpdateUIWithAppUpdateResult;

                // Checker for OS darkmode and lightmode
                SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
                // The handler ignores the isDarkMode argument and always passes true.
                App.Instance.DarkModeChanged += (isDarkMode) => ToggleDarkModeInApp(true); // Only used when using Windows 11 mica

                InitializeCurrentTimeTimer();

                StartPowerSchemeWatcher();
                App.LogMessage("[AppStart] Finished Subscriptions");

                // Create tray icon
                InitializeTrayIcon();

                // Check if AppDeploy is enabled or disabled in INI file
                if (IsAppDeployEnabled() == false)
                {
                    App.LogMessage("[AppStart] AppDeploy is disabled");

                    // The flag and the hidden UI only change in one direction. Nothing here turns
                    // AppDeploy back on during the same run.
                    AppDeployEnabled = false;
                    App.LogMessage("[AppStart] Disabling Tab_AppDeploy");

                    // Disable the tab, if AppDeploy is disabled in INI file
                    if (Tab_AppDeploy != null)
                    {
                        // The help-page rows and the first-setup elements are only collapsed
                        // inside this null check, so they stay visible if Tab_AppDeploy is null.
                        Tab_AppDeploy.Visibility = Visibility.Collapsed;

                        // Deactivate AppDeploy Tab in Help -> Pages Overview Section
                        grid_help_Tabsinfo_Row_Software.Height = new GridLength(0, GridUnitType.Pixel);

                        // Deactivate AppDeploy Tab in Help -> Version Info Section
                        border_help_Versioninfo_Grid_Rows_AppDeploy.Height = new GridLength(0, GridUnitType.Pixel);
                        border_help_Versioninfo_Grid_Rows_AppDeployData.Height = new GridLength(0, GridUnitType.Pixel);

                        // Deactivate First Setup Presentation UI Elements
                        FirstSetup_FeaturePresentation_KRBAppDeploy_Point.Visibility = Visibility.Collapsed;
                        FirstSetup_FeaturePresentation_KRBAppDeploy_Desc.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    App.LogMessage("[AppStart] AppDeploy is enabled");
                    // Subscribe to MSI installer object for AppDeploy download
                    App.LogMessage("[AppStart] Start subscribing to MSIInstallationManager");
                    // The installation managers are only created when AppDeploy is enabled.
                    // Otherwise they stay unassigned, so any code that uses them must check for
                    // that.
                    _installationManager = new MSIInstallationManager();
                    _installationManager.ProgressChanged += OnProgressChanged;
                    _installationManager.LogMessage += OnLogMessage;
                    App.LogMessage("[AppStart] Finished subscribing to MSIInstallationManager");

                    // Subscribe to EXE installer object for AppDeploy download
                    App.LogMessage("[AppStart] Start subscribing to EXEInstallationManager");
                    _installationManagerexe = new EXEInstallationManager();
                    _installationManagerexe.ProgressChanged += OnProgressChanged;
                    _installationManagerexe.LogMessage += OnLogMessage;
                    App.LogMessage("[AppStart] Finished subscribing to EXEInstallationManager");
                }

                // This runs before Loaded and uses the Width and Height the window has at this
                // point.
                AdjustWindowSizeToFitScreen();


                App.LogMessage("[AppVerInfo] ##### General version information #####");
                App.LogMessage("[AppVerInfo] Application version: " + _visibleData.CurrentAppVersionStable);
                App.LogMessage("[AppVerInfo] Build version: " + _visibleData.CurrentAppVersionDev);
                App.LogMessage("[AppVerInfo] Version_MainAppGUI: " + _visibleData.Var_Version_MainAppGUI);
                App.LogMessage("[AppVerInfo] Version_AdmiCore: " + _visibleData.Var_Version_AdmiCore);
                if (_visibleData.Var_Version_LicenseFile != null)
                {
                    App.LogMessage("[AppVerInfo] Version_LicenseFile: " + _visibleData.Var_Version_LicenseFile);
                }
                App.LogMessage("[AppVerInfo] Version_KRB_ServerMonitoring: " + _visibleData.Var_Version_PELBEDOR_ServerMonitoring);
                App.LogMessage("[AppVerInfo] Version_KRB_AppDeploy: " + _visibleData.Var_Version_PELBEDOR_AppDeploy);
                App.LogMessage("[AppVerInfo] Version_KRB_AppDeploy_data: " + _visibleData.Var_Version_PELBEDOR_AppDeploy_data);
                App.LogMessage("[AppVerInfo] Version_KRB_AD_Control: " + _visibleData.Var_Version_PELBEDOR_AD_Control);
                if (App.Var_AdmiFileEnabled)
                {
                    App.LogMessage("[AppVerInfo] Version_AdmiFile: " + _visibleData.Var_Version_AdmiFile);
                }

                if (App.Var_AdmiBotEnabled)
                {
                    App.LogMessage("[AppVerInfo] Var_Version_AdmiBot: " + _visibleData.Var_Version_AdmiBot);
                }

                App.LogMessage("[AppVerInfo] App start time: " + App.Instance.ShowAppStartTime);
                App.LogMessage("[AppVerInfo] ##### End general version information #####");

                // Get CPU information and uptime
                // This only needs to run once, no need in the regular 1 second interval clock
                // Start background task
                _ = Task.Run(() =>
                { 
                    // This block runs on a thread-pool thread so that the hardware queries do not
                    // block window creation. Controls are only touched inside Dispatcher.Invoke,
                    // because WPF elements belong to the UI thread.
                    GetProcessorArchitecture();
                    DisplayCPUInformation();

                    // Get uptime
                    string bootTime = GetLastBootUpTime();

                    // Invoke blocks the background task until the UI thread has applied these
                    // values. The outer task is discarded, so an exception thrown in it goes
                    // unobserved.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        ShowOSStartTime = bootTime;

                        // Setup shown information for CPU and RAM
                        wrappanel_usageinfo_cpu_name_value.Text = _visibleData.Var_cpu_name_shown;
                        wrappanel_usageinfo_cpu_arch_value.Text = _visibleData.Var_cpu_arch_shown;
                        wrappanel_usageinfo_cpu_socket_value.Text = _visibleData.Var_cpu_socket_shown;
                        wrappanel_usageinfo_cpu_CPUCores_value.Text = CPUCores;
                        txt_cpuCoreLabelContent.Text = CPUCores;
                        // Set name for logfolder in dashboard and settings tab
                        textblock_writelogs_text_info_tooltip.Text = FullLogFolderPath;
                        textblock_settings_settingsfilepathtext_info_tooltip.Text = Show_Var_IniFullPath;
                    }));                    
                });

                App.LogMessage("[AppStart] Start setting titlebar");
                // The title is built here from App.AppName. The dev-mode rename further down
                // happens afterwards, so the title keeps the name that was set at this point.
                Title = App.AppName + " | Version " + _visibleData.CurrentAppVersionStable;

                if (App.Var_DevModeEnabled == true)
                {
                    Title = Title + " | Build " + _visibleData.CurrentAppVersionDev;
                }

                App.LogMessage("[AppStart] Creating additional dashboard usageinfo elements");
                App.LogMessage("[AppStart] Adding disk usage elements");
                // Create visual elements for the dashboard progress bars in the UI
                // Get "Early load loadscreen" text for initial hardware measurements or the default text "Measurement running\nPlease wait!" if it doesn't exist
                string loadingText = Application.Current.TryFindResource("Measurement_Running_Text") as string ?? "Measurement running\\nPlease wait!";

                // Replace "\n" with actual new lines
                loadingText = loadingText.Replace("\\n", Environment.NewLine);

                // The same loading text is applied separately to the disk hint and to the RAM
                // description (loadingText2), so each can be replaced on its own once its
                // measurements arrive.
                hinweisTextBlock.Text = loadingText;
                hinweisTextBlock.Margin = new Thickness(10, 15, 10, 0);
                hinweisTextBlock.TextWrapping = TextWrapping.Wrap;
                hinweisTextBlock.FontWeight = FontWeights.Normal;
                hinweisTextBlock.TextAlignment = TextAlignment.Center;

                App.LogMessage("[AppStart] Adding cpu usage elements");
                // CPU Usage Elements
                // Percent bar
                prog_bar_cpu_usage.Value = 0;

                App.LogMessage("[AppStart] Adding ram usage elements");
                // RAM Usage Elements

                // Show information in textblocks for RAM usage
                // Show total RAM
                // Get "Early load loadscreen" text for initial hardware measurements or the default text "Measurement running\nPlease wait!" if it doesn't exist
                string loadingText2 = Application.Current.TryFindResource("Measurement_Running_Text") as string ?? "Measurement running\\nPlease wait!";

                // Replace "\n" with actual new lines
                loadingText2 = loadingText2.Replace("\\n", Environment.NewLine);

                wrappanel_usageinfo_ram_total_formatted_desc.Text = loadingText2;
                wrappanel_usageinfo_ram_total_formatted_desc.TextAlignment = TextAlignment.Center;

                wrappanel_usageinfo_ram_formattedusageinfo_ram_avail_desc.Text = string.Empty;
                wrappanel_usageinfo_ram_usage_percentage_rounded_formatted_desc.Text = string.Empty;

                // Percentage bar
                prog_bar_ram_usage.Value = 0;

                // Check if any beta features are enabled and warn user
                CheckBetaFeatures();

                // Set check state for beta features
                Tb_settings_content_betafeatures_checkbox.IsChecked = IniFileHandler.var_betafeatures_enabled;

                // Set DevMode related labels if Dev_Mode is enabled in INI
                if (App.Var_DevModeEnabled == true)
                {
                    // Enable dev interface
                    App.LogMessage("[DevModeCheck] Development mode on, enabling dev functions");

                    Dashboard_DevModeWarningBox_grid.IsEnabled = true;
                    Dashboard_DevModeWarningBox_grid.Visibility = Visibility.Visible;
                    App.LogMessage("[DevModeCheck] Dashboard_DevModeWarningBox_grid enabled");

                    Tab_Dev_page.IsEnabled = true;
                    Tab_Dev_page.Visibility = Visibility.Visible;
                    App.LogMessage("[DevModeCheck] Dev page (tab item) enabled");

                    // Only the name and icon change here. The window title was already set above
                    // and is not rebuilt.
                    App.AppName = "IxnoVio-DEV";

                    _visibleData.AppIconPath = "pack://application:,,,/Resources/IxnoVio_logo_dev_ico.ico";

                    dashboard_app_title.Text += " [Dev]";
                    App.LogMessage("[DevModeCheck] Set app name and icon to DevMode");

                }
                else
                {
                    App.LogMessage("[DevModeCheck] Development mode off");

                }
                App.LogMessage("[DevModeCheck] Finished development build detection");

                // Finish DevMode check
                // Check if UseLicenseCheck is activated or not
                if (App.Var_UseLicenseCheck == true)
                {
                    App.LogMessage("[UseLicenseCheckActivationChecker] License check is active, not deactivating the help tab version info grid items");
                    // Nothing to do, always display license text in help -> version info
                }
                else
                {
                    // UseLicenseCheck is not activated, disable the license file content in the help -> version info widget
                    // Just set the grid items to have zero height, so no version label is shown in this user's case
                    App.LogMessage("[UseLicenseCheckActivationChecker] License check is not active, deactivating the help tab version info grid items");
                    // A zero pixel height hides the row while keeping it in the grid, so the row
                    // indices of the other version entries do not shift.
                    border_help_Versioninfo_Grid_Rows_LicenseFile.Height = new GridLength(0, GridUnitType.Pixel);
                }
                App.LogMessage("[UseLicenseCheckActivationChecker] Finished check for license check activation");


                // Start current settings value check for subsettings ui items
                App.LogMessage("[AppStart] Start checking current values for settings tab UI elements");

                // Set check state for Expert Mode
                Tb_settings_content_expertmode_checkbox.IsChecked = IniFileHandler.var_expertMode_enabled;

                // Check if either darkmode or dark window decoration is set to Automatic and display UI
                IniFileHandler.ConvertDarkModeTimespans();

                // Set check state for AutoSwitchDarkMode and starttime and endtime inputs
                Tb_settings_content_AutoSwitchDarkMode_inputStartTime.Text = IniFileHandler.TimeSpan_startDarkMode.ToString(@"hh\:mm");
                Tb_settings_content_AutoSwitchDarkMode_inputEndTime.Text = IniFileHandler.TimeSpan_endDarkMode.ToString(@"hh\:mm");
                if (IniFileHandler.var_AutoSwitchDarkMode_enabled == true)
                {
                    Tb_settings_content_AutoSwitchDarkMode_checkbox.IsChecked = true;
                    // Start AutoSwitchDarkModeTimer
                    App.LogMessage("[AppStart] AutoSwitchDarkMode enabled -> starting timer");
                    // The timer is only started when the saved setting is enabled. When it is off,
                    // no timer object is created at startup.
                    AutoSwitchDarkModeTimer();
                }
                else // IniFileHandler.var_AutoSwitchDarkMode_enabled == false
                {
                    Tb_settings_content_AutoSwitchDarkMode_checkbox.IsChecked = false;
                    App.LogMessage("[AppStart] AutoSwitchDarkMode disabled -> skip starting timer");
                }

                // Set check states for app settings behaviour
                Tb_settings_content_AppStayOpenInBackground_checkbox.IsChecked = IniFileHandler.var_AppStayOpenInBackground_enabled;
                Tb_settings_content_Minimize_to_tray_checkbox.IsChecked = IniFileHandler.var_minimize_to_tray_enabled;
                if (IniFileHandler.var_SwitchAppThemeOnSystemDarkModeState_enabled == true)
                {
                    Tb_settings_content_SwitchAppThemeOnSystemDarkModeState_checkbox.IsChecked = true;
                    // The theme combo box is only disabled in this branch. There is no else
                    // branch, so it keeps its XAML state when following the system theme is off.
                    ComboBox_theme_settingstab.IsEnabled = false; // Disable theme switcher
                }

                if (IniFileHandler.var_UseNewDarkThemeColorsForWin11Mica_enabled == true)
                {
                    Tb_settings_content_UseNewDarkThemeColorsForWin11Mica_checkbox.IsChecked = true;
                }

                // Set check states for autosetting display brightness
                Tb_settings_content_AutoSetDisplayBrightness_checkbox.IsChecked = IniFileHandler.var_AutoSetDisplayBrightness_enabled;
                // Convert the display dimming timespans and display UI
                IniFileHandler.ConvertAutoSetDisplayBrightnessTimespans();
                // ConvertAutoSetDisplayBrightnessTimespans runs first, so these fields hold
                // converted values. 22:00 shows as "22:00".
                Tb_settings_content_AutoSetDisplayBrightness_inputStartTime.Text = IniFileHandler.TimeSpan_startDisplayDimming.ToString(@"hh\:mm");
                Tb_settings_content_AutoSetDisplayBrightness_inputEndTime.Text = IniFileHandler.TimeSpan_endDisplayDimming.ToString(@"hh\:mm");
                Tb_settings_content_AutoSetDisplayBrightness_inputDisplayNormalBrightnessLevel.Text = IniFileHandler.var_DisplayNormalBrightnessLevel.ToString();
                Tb_settings_content_AutoSetDisplayBrightness_inputDisplayDimmingLevel.Text = IniFileHandler.var_DisplayDimmingLevel.ToString();

                if (IniFileHandler.var_AutoSetDisplayBrightness_enabled == true)
                {
                    Tb_settings_content_AutoSetDisplayBrightness_checkbox.IsChecked = true;
                    // Manual brightness selection is locked while timed dimming is active and is
                    // unlocked in the else branch. The two states are kept mutually exclusive.
                    ComboBox_brightness.IsEnabled = false;

                    // Start AutoSetDisplayBrightnessTimer
                    App.LogMessage("[AppStart] AutoSetDisplayBrightness enabled -> starting timer");
                    AutoSetDisplayBrightnessTimer();
                }
                else // IniFileHandler.var_AutoSetDisplayBrightness_enabled == false
                {
                    Tb_settings_content_AutoSetDisplayBrightness_checkbox.IsChecked = false;
                    ComboBox_brightness.IsEnabled = true;
                    App.LogMessage("[AppStart] AutoSetDisplayBrightness disabled -> skip starting timer");
                }

                if (IniFileHandler.Var_dashboard_localsystemstate_writelogfiles_enabled == true)
                {
                    Tb_settings_content_Dashboard_localsystemstate_writelogfiles_checkbox.IsChecked = true;

                    // This branch only calls EnableDashboardWriteUsageLogs, which is expected to
                    // set the flag logged next. The else branch sets the flag directly.
                    EnableDashboardWriteUsageLogs();
                    App.LogMessage("[AppStart] Activated Tb_dashboard_writeusagelogs_checkbox, because Var_dashboard_localsystemstate_writelogfiles_enabled is true");
                    App.LogMessage("[AppStart] Set Var_dashboard_localsystemstate_writelogfiles to " + Var_dashboard_localsystemstate_writelogfiles.ToString());
                }
                else // Var_dashboard_localsystemstate_writelogfiles_enabled == false
                {
                    Tb_settings_content_Dashboard_localsystemstate_writelogfiles_checkbox.IsChecked = false;
                    Var_dashboard_localsystemstate_writelogfiles = false;
                    Tb_dashboard_writeusagelogs_checkbox.IsChecked = false;
                    App.LogMessage("[AppStart] Skipped activating Tb_dashboard_writeusagelogs_checkbox, because Var_dashboard_localsystemstate_writelogfiles_enabled is false");
                    App.LogMessage("[AppStart] Set Var_dashboard_localsystemstate_writelogfiles to " + Var_dashboard_localsystemstate_writelogfiles.ToString());
                }

                App.LogMessage("[AppStart] Finished checking current values for settings tab UI elements");

                App.LogMessage("[GetSysEnvInfo] Getting system environment information");
                // Get user and system environment
                string[] dotnetFrameworkVersion = (RuntimeInformation.FrameworkDescription ?? "").Split(' ');
                Var_dotnetVersion = dotnetFrameworkVersion[dotnetFrameworkVersion.Length - 1];

                // Each environment value falls back to an empty string, so the log lines below
                // never concatenate a null.
                Hostname = Environment.MachineName ?? "";
                Username = GetUserSettings.GetWindowsUsername();
                CurrentDir = Environment.CurrentDirectory ?? "";
                SystemDirectory = Environment.SystemDirectory ?? "";

                // ShowOSStartTime is set by the background task through the dispatcher. At this
                // point that may not have happened yet.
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

                // Load images and startup images
                CreateMainWindowImages();

                // Check for update, if it is enabled in the INI file
                if (IniFileHandler.var_AutoUpdateCheck_enabled == true)
                {
                    // The result is discarded on purpose. The check runs without being awaited,
                    // and it reports back through UpdateResultEvent, which was subscribed earlier.
                    _ = new AppUpdateManager().CheckAndUpdateAppVersion(false); // Autoupdate is not a manual user check
                }

                // Check if first setup is done
                // If not first setup is done, don't run the constructor
                if (IniFileHandler.var_FirstSetupDone == false)
                {
                    // Exactly one of the two paths runs. FinishConstructorAfterFirstSetup is
                    // deferred until first setup completes instead of being called here.
                    RunFirstSetup();
                }
                else
                {
                    FinishConstructorAfterFirstSetup();
                }
            }

            App.LogMessage("[AppStart] End constructor MainWindow");
        }

        private async void Button_dashboard_appupdate_icon_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Dashboard] Button Button_dashboard_appupdate_icon clicked");
            // A manual check: true lets the result reach the dashboard through UpdateResultEvent.
            await new AppUpdateManager().CheckAndUpdateAppVersion(true);
        }

        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            var hwnd = new WindowInteropHelper(this).Handle;
            // The current style is read and then changed bit by bit, so every style bit the rest
            // of the code does not touch keeps its value.
            int style = GetWindowLong(hwnd, GWL_STYLE);

            // Add caption, minimize & maximize button and clear the system menu flag
            style |= WS_CAPTION | WS_MINIMIZEBOX | WS_MAXIMIZEBOX;
            // The bitwise complement clears only this one bit and leaves the caption, minimize and
            // maximize bits set just above intact.
            style &= ~0x80000;
            SetWindowLong(hwnd, GWL_STYLE, style);
        }

        // A function to adjust window size
        private void AdjustWindowSizeToFitScreen()
        {
            App.LogMessage("[AdjustWindowSizeToFitScreen] Beginning");

            // Get screen width as single values
            double screenWidth = SystemParameters.WorkArea.Width;
            double screenHeight = SystemParameters.WorkArea.Height;

            // Log screen width and height values to logfile
            App.LogMessage($"[AdjustWindowSizeToFitScreen] Screen WorkArea Size: {screenWidth} x {screenHeight}");

            // Log window width and height values to logfile
            App.LogMessage($"[AdjustWindowSizeToFitScreen] Current Window Size: {this.Width} x {this.Height}");

            // Adjust window width and height to fit screen if it is too large
            if (this.Width > screenWidth)
            {
                App.LogMessage($"[AdjustWindowSizeToFitScreen] Window width ({this.Width}) exceeds screen width ({screenWidth}). Adjusting");
                // The size is only ever reduced, never enlarged, and the position is not changed.
                // With a 1920 by 1040 work area, a window 2000 wide becomes 1920 and a 900 high
                // window stays 900.
                this.Width = screenWidth;
            }
            if (this.Height > screenHeight)
            {
                App.LogMessage($"[AdjustWindowSizeToFitScreen] Window height ({this.Height}) exceeds screen height ({screenHeight}). Adjusting");
                this.Height = screenHeight;
            }

            // Log window width and height values to logfile
            App.LogMessage($"[AdjustWindowSizeToFitScreen] Final Window Size: {this.Width} x {this.Height}");

            App.LogMessage("[AdjustWindowSizeToFitScreen] Finished");
        }
    }
}
