/*
 * Starts and feeds the dashboard's local system monitoring, and builds support tickets.
 * StartLocalPCMonitoring prepares cached brushes and starts disk, RAM and CPU monitoring. It then
 * checks the chassis type on a worker thread and either starts a five-second battery timer or sets
 * a fixed label. The battery handler uses the cached warning brush, so the cache must be built
 * first. GetLastBootUpTime queries WMI and keeps the first formatted result. SendTicketMail
 * assembles a localized mailto message with version details and, when logging is on and the log
 * folder exists, opens that folder first; the bottom link handlers trigger it and switch the
 * cursor.
 */
using AdmiCore;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static IxnoVio.Functions;
using static IxnoVio.GlobalVariables_Configs;
using static IxnoVio.GlobalVariables_Status;
using static IxnoVio.PcUsage;
using Brushes = System.Windows.Media.Brushes;

namespace IxnoVio
{
    public partial class MainWindow : Window
    {
        #region MainApp MonitorPage : Start local system usage monitoring
        /// <summary>
        /// The brush cache is built before anything else, and in particular before the battery
        /// timer can be started.
        /// </summary>
        private void StartLocalPCMonitoring()
        {
            InitializeBrushCache();
            StartDiskUsageMonitoring();
            StartRAMUsageMonitoring();
            StartCPUUsageMonitoring();
            HighlightCurrentEnergyMode();

            App.LogMessage("[GetPCTypeInformation] Start getting PC hardware type");
            // Chassis detection runs on a thread-pool thread so the query does not block the UI.
            // The result is passed back with Dispatcher.Invoke because the TextBlock can only be
            // changed on the UI thread.
            Task.Run(() =>
            {
                var computerType = GetPCTypeInformation.GetChassisType();
                App.LogMessage($"[GetPCTypeInformation] Computer type: {computerType}");
            
                // Explicitly schedule UI updates:
                Dispatcher.Invoke(() =>
                {
                    // Only the exact string Battery-Powered Device starts the battery timer. Any
                    // other result, including null or an unknown type, gets the static label.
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
            // The call is not awaited, so this method does not wait for any asynchronous part of
            // the temp-file count.
            ShowTempFileAmountAsync();
        }
        #endregion

        #region Initialize Brush Cache
        // Initialize Brush Cache
        private void InitializeBrushCache()
        {
            // Each configured color string is converted once. BrushConverter accepts forms such as
            // #RRGGBB or named colors, and an unparsable string throws here, at startup, rather
            // than during later updates.
            _brushNormal = (Brush)new BrushConverter().ConvertFromString(Var_pcusage_colour_normal);
            _brushAttention = (Brush)new BrushConverter().ConvertFromString(Var_pcusage_colour_attention);
            _brushWarning = (Brush)new BrushConverter().ConvertFromString(Var_pcusage_colour_warning);
        }
        #endregion

        #region Get Last Boot-Up Time
        // Get last boot-up time using Windows Management Instrumentation
        public static string GetLastBootUpTime()
        {
            try
            {
                // Return from cache, if available
                if (!string.IsNullOrEmpty(_cachedLastBootUpTime))
                {
                    return _cachedLastBootUpTime;
                }

                // The loop returns on the first instance with a non-empty LastBootUpTime. The
                // using blocks dispose the searcher, the result collection and each object that is
                // visited.
                using (var searcher = new ManagementObjectSearcher("SELECT LastBootUpTime FROM Win32_OperatingSystem"))
                using (var results = searcher.Get())
                {
                    foreach (var queryObj in results.Cast<ManagementObject>())
                    {
                        using (queryObj)
                        {
                            var rawValue = queryObj["LastBootUpTime"]?.ToString();
                            if (!string.IsNullOrEmpty(rawValue))
                            {
                                // WMI returns a DMTF datetime string. ManagementDateTimeConverter
                                // turns it into a local DateTime, which is then formatted with the
                                // current culture's general date and time pattern.
                                var parsedDate = ManagementDateTimeConverter.ToDateTime(rawValue);
                                CultureInfo currentCulture = CultureInfo.CurrentCulture;
                                _cachedLastBootUpTime = parsedDate.ToString(currentCulture);
                                return _cachedLastBootUpTime;
                            }
                        }
                    }
                }

                // This is reached when no instance has a value. The fallback text is returned but
                // not cached, so the next call tries WMI again.
                return Application.Current.TryFindResource("Text_NotDeterminable") as string ?? "Not determinable";
            }
            catch (Exception ex)
            {
                App.LogMessage($"[GetLastBootUpTime] ERROR while getting last boot time: {ex}");
                return Application.Current.TryFindResource("Text_NotDeterminable") as string ?? "Not determinable";
            }
        }
        #endregion

        #region Bottom link mail support 
        // Open support ticket
        private void Textblock_border_bottomLink_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The event is marked handled so the mouse-down does not bubble on to parent elements.
            SendTicketMail();
            e.Handled = true;
        }

        #region Battery monitoring
        private void StartBatteryStatusTimer()
        {
            App.LogMessage("[StartBatteryStatusTimer] Starting timer");
            // The timer fires every 5000 ms on a thread-pool thread. AutoReset keeps it firing
            // until it is stopped, and its handler marshals the work to the UI thread.
            Timer_batteryTimer = new System.Timers.Timer(5000);
            Timer_batteryTimer.Elapsed += OnBatteryTimerElapsed;
            Timer_batteryTimer.AutoReset = true;
            Timer_batteryTimer.Enabled = true;
        }
        private void OnBatteryTimerElapsed(object? sender, ElapsedEventArgs e)
        {
            try
            {
                // The battery query and the label update both run inside Dispatcher.Invoke, so the
                // timer thread waits for the UI thread. Exceptions thrown inside the delegate come
                // back through Invoke and are logged by the catch below.
                Dispatcher.Invoke(() =>
                {
                    var (discharge, ischarging) = GetPCTypeInformation.GetBatteryStatus();

                    // The resource text must contain {0}, which receives the charge percentage;
                    // for example, 57 gives "Battery status: 57%".
                    string batteryText = string.Format(Application.Current.TryFindResource("Text_BatteryStatus") as string ?? "💻 Battery status: {0}%", discharge);

                    // Track whether the battery is low
                    if (discharge <= 20)
                    {
                        // The threshold is inclusive: 20 sets the low flag and 21 clears it. The
                        // flag is written only when its value actually changes.
                        if (!Var_isBatteryLow)
                        {
                            Var_isBatteryLow = true;
                        }
                    }
                    else
                    {
                        if (Var_isBatteryLow)
                        {
                            Var_isBatteryLow = false;
                        }
                    }

                    // Set to default color
                    Brush textColor = ischarging ? (Brush)new BrushConverter().ConvertFrom("#1A62A5")! : _visibleData.Var_FreeFloatingText_Color;

                    // Low battery?
                    if (Var_isBatteryLow && !ischarging)
                    {
                        // Color priority: the warning brush when the battery is low and not
                        // charging; otherwise a fixed blue while charging, or the shared text
                        // color. For example, 15% on battery shows the warning color, 15% while
                        // charging shows blue, and 60% on battery shows the text color.
                        textColor = _brushWarning;
                    }

                    // The suffix always starts with a space. While charging it carries the
                    // localized charging text, with (Charging) as the fallback.
                    string chargingStatus = $" {Application.Current.TryFindResource(ischarging ? "Text_BatteryCharging" : "") ?? (ischarging ? "(Charging)" : "")}";

                    // The label and its color are replaced on every tick.
                    Tb_dashboard_wrappanel_usageinfo_top_pctype_text.Text = batteryText + chargingStatus;
                    Tb_dashboard_wrappanel_usageinfo_top_pctype_text.Foreground = textColor;
                });
            }
            catch (Exception ex)
            {
                App.LogMessage($"[BatteryStatus] ERROR: {ex}");
            }
        }
        #endregion

        // Enable dashboard write usage logs
        private void EnableDashboardWriteUsageLogs()
        {
            // The in-memory flag and the checkbox are set before the folder is created, so the
            // option shows as enabled even if folder creation fails. That failure is only logged.
            Var_dashboard_localsystemstate_writelogfiles = true;
            Tb_dashboard_writeusagelogs_checkbox.IsChecked = true;

            // Check if the log folder exists and create it if not
            if (!Directory.Exists(Var_logFolder))
            {
                try
                {
                    Directory.CreateDirectory(Var_logFolder);
                    App.LogMessage("[AppStart] Created log folder");
                }
                catch (Exception ex)
                {
                    App.LogMessage("[AppStart] ERROR while creating log folder: " + ex);
                }
            }
        }
        #endregion

        #region Send Ticket Mail & Cursor Handlers
        /// <summary>
        /// Builds a mailto link with a percent-encoded subject and body. It opens the link through
        /// the shell, or shows the mail text through App.ShowMailInNotepad when mailto cannot be
        /// opened or starting it throws.
        /// </summary>
        private void SendTicketMail()
        {
            // Email address to which the ticket should be sent.
            string email = "support@ticketdesk.example";

            // Date in the format YYYYMMDD and a random six-digit number for uniqueness.
            string dateString = DateTime.Now.ToString("yyyyMMdd");
            // The ticket number is the current date as yyyyMMdd, a dash, and a random value below
            // 999999 padded to six digits; for example, a random 42 becomes 000042.
            string randomNumber = new Random().Next(0, 999999).ToString("D6");
            string uniqueTicketNumber = $"{dateString}-{randomNumber}";

            // The folder containing the log files.
            string logsFolderPath = Path.Combine(Directory.GetCurrentDirectory(), "Logs");

            // Texts for the mail body.
            string ticketHeader = string.Format((Application.Current.TryFindResource("TicketHeader") as string ?? "❶ [{0} Ticket {1}]").Replace("\\n", Environment.NewLine), App.AppName, uniqueTicketNumber);
            // Every text is a localized resource with an English fallback. A literal backslash-n
            // sequence in the text is replaced by a real line break, so resources can store line
            // breaks as \n. The header format receives the app name as {0} and the ticket number
            // as {1}.
            string bugDescriptionPrompt = (Application.Current.TryFindResource("BugDescriptionPrompt") as string ?? "Please describe the bug or feature request here:").Replace("\\n", Environment.NewLine);
            string reproduceBugPrompt = (Application.Current.TryFindResource("ReproduceBugPrompt") as string ?? "[If bug report] How can the error be reproduced?").Replace("\\n", Environment.NewLine);
            string bugBehaviorPrompt = (Application.Current.TryFindResource("BugBehaviorPrompt") as string ?? "[If bug report] What behavior occurs?").Replace("\\n", Environment.NewLine);
            string expectedBehaviorPrompt = (Application.Current.TryFindResource("ExpectedBehaviorPrompt") as string ?? "[If bug report] What is the expected behavior?").Replace("\\n", Environment.NewLine);
            string logsSectionTitle = (Application.Current.TryFindResource("LogsSectionTitle") as string ?? "❷ [Logs]").Replace("\\n", Environment.NewLine);
            string logsInstructionsHeader = (Application.Current.TryFindResource("LogsInstructionsHeader") as string ?? "Instructions for attaching log data:").Replace("\\n", Environment.NewLine);
            string logsStep1 = (Application.Current.TryFindResource("LogsStep1") as string ?? "1. 🛑 If possible, please close the program.").Replace("\\n", Environment.NewLine);
            // LogsStep2 and LogsStep3 are format strings whose {0} receives the log folder path
            // and the log file name respectively. A localized text using {1} or higher would make
            // string.Format throw a FormatException.
            string logsStep2 = string.Format(((Application.Current.TryFindResource("LogsStep2") as string) ?? "2. 📂 An Explorer window with the log folder (path: {0}) has been opened.").Replace("\\n", Environment.NewLine), logsFolderPath);
            string logsStep3 = string.Format(((Application.Current.TryFindResource("LogsStep3") as string) ?? "3. 📄 Please attach the log file \"{0}\" to this mail by dragging it into the mail window.").Replace("\\n", Environment.NewLine), App.Var_LogFileName);
            string logsStep4 = ((Application.Current.TryFindResource("LogsStep4") as string) ?? "4. 📨 Send the mail!").Replace("\\n", Environment.NewLine);
            string thanksMessage = (Application.Current.TryFindResource("ThanksMessage") as string ?? "Thank you for your support!").Replace("\\n", Environment.NewLine);
            string technicalInfoTitle = (Application.Current.TryFindResource("TechInfoTitle") as string ??"❸ [Technical information for the developer]").Replace("\\n", Environment.NewLine);
            string normalRequestPrompt = (Application.Current.TryFindResource("NormalRequestPrompt") as string ?? "Please describe your request here:").Replace("\\n", Environment.NewLine);

            // Text for the mail subject.
            string ticketSubject = (Application.Current.TryFindResource("TicketSubject") as string ?? "Ticket {0}").Replace("\\n", Environment.NewLine);

            // The three body variants share the same technical block. The full log instructions
            // are used only when console logging is on and a Logs folder exists under the current
            // directory. Optional lines are left out when the license version is empty or when a
            // component is disabled. The whole text is percent-encoded with Uri.EscapeDataString,
            // so line breaks and emoji survive inside the mailto URL.
            string body;

            if (App.Var_ConsoleLoggingEnabled)
            {
                // If logs are enabled AND the logs folder actually exists…
                if (Directory.Exists(logsFolderPath))
                {
                    body =
                        Uri.EscapeDataString(
                            $"{ticketHeader}\n" +
                            $"{bugDescriptionPrompt}\n\n" +
                            $"{reproduceBugPrompt}\n\n" +
                            $"{bugBehaviorPrompt}\n\n" +
                            $"{expectedBehaviorPrompt}\n\n\n" +
                            $"{logsSectionTitle}\n" +
                            "+------------------------------------------------------------------------------------------------------------+\n" +
                            $"{logsInstructionsHeader}\n\n" +
                            $"{logsStep1}\n\n" +
                            $"{logsStep2}\n\n" +
                            $"{logsStep3}\n\n" +
                            $"{logsStep4}\n\n" +
                            $"{thanksMessage}\n" +
                            "+------------------------------------------------------------------------------------------------------------+\n\n" +
                            $"{technicalInfoTitle}\n" +
                            $"App version: {_visibleData.CurrentAppVersionStable}\n" +
                            $"Build version: {_visibleData.CurrentAppVersionDev}\n" +
                            $"Version_MainAppGUI: {_visibleData.Var_Version_MainAppGUI}\n" +
                            $"Version_AdmiCore: {_visibleData.Var_Version_AdmiCore}\n" +
                            (string.IsNullOrEmpty(_visibleData.Var_Version_LicenseFile) ? "" : $"Version_LicenseFile: {_visibleData.Var_Version_LicenseFile}\n") +
                            $"Version_PELBEDOR_ServerMonitoring: {_visibleData.Var_Version_PELBEDOR_ServerMonitoring}\n" +
                            (AppDeployEnabled ? $"Version_PELBEDOR_AppDeploy: {_visibleData.Var_Version_PELBEDOR_AppDeploy}\n" : "") +
                            (AppDeployEnabled ? $"Version_PELBEDOR_AppDeploy_data: {_visibleData.Var_Version_PELBEDOR_AppDeploy_data}\n" : "") +
                            $"Version_PELBEDOR_AD_Control: {_visibleData.Var_Version_PELBEDOR_AD_Control}\n" +
                            (App.Var_AdmiFileEnabled ? $"Version_AdmiFile: {_visibleData.Var_Version_AdmiFile}\n" : "") +
                            (App.Var_AdmiBotEnabled ? $"Version_AdmiBot: {_visibleData.Var_Version_AdmiBot}\n" : "") +
                            $"App start time: {App.Instance.ShowAppStartTime}"
                        );
                }
                else
                {
                    // Logs are enabled but folder does not exist → fall back to “normal” request
                    body =
                        Uri.EscapeDataString(
                            $"{ticketHeader}\n" +
                            $"{normalRequestPrompt}\n\n\n" +
                            $"{technicalInfoTitle}\n" +
                            $"App version: {_visibleData.CurrentAppVersionStable}\n" +
                            $"Build version: {_visibleData.CurrentAppVersionDev}\n" +
                            $"Version_MainAppGUI: {_visibleData.Var_Version_MainAppGUI}\n" +
                            $"Version_AdmiCore: {_visibleData.Var_Version_AdmiCore}\n" +
                            (string.IsNullOrEmpty(_visibleData.Var_Version_LicenseFile) ? "" : $"Version_LicenseFile: {_visibleData.Var_Version_LicenseFile}\n") +
                            $"Version_PELBEDOR_ServerMonitoring: {_visibleData.Var_Version_PELBEDOR_ServerMonitoring}\n" +
                            (AppDeployEnabled ? $"Version_PELBEDOR_AppDeploy: {_visibleData.Var_Version_PELBEDOR_AppDeploy}\n" : "") +
                            (AppDeployEnabled ? $"Version_PELBEDOR_AppDeploy_data: {_visibleData.Var_Version_PELBEDOR_AppDeploy_data}\n" : "") +
                            $"Version_PELBEDOR_AD_Control: {_visibleData.Var_Version_PELBEDOR_AD_Control}\n" +
                            (App.Var_AdmiFileEnabled ? $"Version_AdmiFile: {_visibleData.Var_Version_AdmiFile}\n" : "") +
                            (App.Var_AdmiBotEnabled ? $"Version_AdmiBot: {_visibleData.Var_Version_AdmiBot}\n" : "") +
                            $"App start time: {App.Instance.ShowAppStartTime}"
                        );
                }
            }
            else
            {
                // Logs feature entirely disabled → normal request branch
                body =
                    Uri.EscapeDataString(
                        $"{ticketHeader}\n" +
                        $"{normalRequestPrompt}\n\n\n" +
                        $"{technicalInfoTitle}\n" +
                        $"App version: {_visibleData.CurrentAppVersionStable}\n" +
                        $"Build version: {_visibleData.CurrentAppVersionDev}\n" +
                        $"Version_MainAppGUI: {_visibleData.Var_Version_MainAppGUI}\n" +
                        $"Version_AdmiCore: {_visibleData.Var_Version_AdmiCore}\n" +
                        (string.IsNullOrEmpty(_visibleData.Var_Version_LicenseFile) ? "" : $"Version_LicenseFile: {_visibleData.Var_Version_LicenseFile}\n") +
                        $"Version_PELBEDOR_ServerMonitoring: {_visibleData.Var_Version_PELBEDOR_ServerMonitoring}\n" +
                        (AppDeployEnabled ? $"Version_PELBEDOR_AppDeploy: {_visibleData.Var_Version_PELBEDOR_AppDeploy}\n" : "") +
                        (AppDeployEnabled ? $"Version_PELBEDOR_AppDeploy_data: {_visibleData.Var_Version_PELBEDOR_AppDeploy_data}\n" : "") +
                        $"Version_PELBEDOR_AD_Control: {_visibleData.Var_Version_PELBEDOR_AD_Control}\n" +
                        (App.Var_AdmiFileEnabled ? $"Version_AdmiFile: {_visibleData.Var_Version_AdmiFile}\n" : "") +
                        (App.Var_AdmiBotEnabled ? $"Version_AdmiBot: {_visibleData.Var_Version_AdmiBot}\n" : "") +
                        $"App start time: {App.Instance.ShowAppStartTime}"
                    );
            }

            // Format the subject.
            string mailSubject = string.Format(ticketSubject, uniqueTicketNumber);

            // Compose the mailto URL.
            string mailtoLink = "mailto:" + email + "?subject=" + Uri.EscapeDataString(mailSubject) + "&body=" + body;

            // Open the mail client on the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
            {

                // Decide, whether to open the logs folder or just send an email (logs only exist if enabled AND folder exists).
                if (App.Var_ConsoleLoggingEnabled && Directory.Exists(logsFolderPath))
                {
                    // Open the log folder in Explorer.
                    App.LogMessage("[SendSupportMail] Opening log folder at: " + logsFolderPath);
                    // This block runs synchronously on the UI thread through Dispatcher.Invoke.
                    // Explorer is started with the folder path as its argument, and the Process
                    // object is disposed at once because nothing waits for it.
                    var psi = new ProcessStartInfo("explorer.exe", logsFolderPath)
                    {
                        UseShellExecute = true
                    };
                    Process.Start(psi)?.Dispose();

                    // Message box.
                    string sendTicketMailLogFolderOpenedMessageBoxText = (Application.Current.TryFindResource("SendTicketMail_LogFolderOpened_MessageBox_Text") as string ?? "The log folder has been opened.\\nClick OK to open the support email.").Replace("\\n", Environment.NewLine);
                    // The mail client is opened only after this call returns, so the user sees the
                    // folder notice first.
                    App.MessageBoxHelper.Show(sendTicketMailLogFolderOpenedMessageBoxText, App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Information);
                }

                // Finalize mail
                try
                {
                    // The check and the start share one try block, so a false result or any
                    // exception from starting the shell both fall back to the notepad display.
                    // That display receives the already percent-encoded body.
                    if (App.CanOpenMailto())
                    {
                        var ps = new ProcessStartInfo(mailtoLink) { UseShellExecute = true };
                        Process.Start(ps)?.Dispose();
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

        // Change cursor
        private void Textblock_border_bottomLink_MouseEnter(object sender, MouseEventArgs e)
        {
            // OverrideCursor applies to the whole application, not just the link, so the leave
            // handler must reset it to null.
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Textblock_border_bottomLink_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }
        #endregion
    }
}
