/*
 * Reads memory and CPU figures for the dashboard, switches optional feature areas of the window on
 * or off, and launches system tools and log files from buttons. Slow system queries such as
 * counter setup and the WMI lookup run on thread-pool tasks, and all control updates are
 * marshalled back to the UI thread through the dispatcher. The CPU path runs in a fixed order:
 * StartCPUUsageMonitoring first awaits InitializeCPUCounterAsync, which fills Counter_cpuCounter,
 * and only then starts Timer_cpu, whose ticks call ShowTotalCPUUsage. CheckBetaFeatures sets the
 * static App feature flags before calling the two activation checks that read them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Json;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Management;


namespace IxnoVio
{
    public partial class MainWindow : Window
    {
        #region RAM-Usage

        /// <summary>
        /// Ends RAM monitoring after a read failure: it stops Timer_ram, queues an error
        /// notification, and puts errorMessage where the total-memory label was, clearing the three
        /// value fields so no stale numbers stay on screen. Any exception along the way is only
        /// logged, so callers never see it fail.
        /// </summary>
        private async Task StopRAMUsageTimerAndUpdateUI(string errorMessage)
        {
            try
            {
                // The timer is stopped first so that no further tick can write new values over the
                // error text set below.
                Timer_ram.Stop();
                App.LogMessage("[StopRAMUsageTimerAndUpdateUI] Stopped Timer_ram");
                // The text comes from the localized resource "RAMUsage_ReadError", with the
                // English string used when that resource is missing or is not a string.
                AddMessageToNotificationPopup(
                    "ShowRAMUsage",
                    WarningLevel.Error,
                    (string)Application.Current.TryFindResource("RAMUsage_ReadError") ??
                    "Error reading RAM usage, operation aborted.");

                // Control properties may only be set on the UI thread, so the label changes go
                // through the window's dispatcher and are awaited before the method returns.
                await Dispatcher.InvokeAsync(() =>
                {
                    // The description label takes the caller's message and is centred, because the
                    // value fields next to it are cleared and the message alone fills the row.
                    wrappanel_usageinfo_ram_total_formatted_desc.Text = errorMessage;
                    wrappanel_usageinfo_ram_total_formatted_desc.TextAlignment = TextAlignment.Center;
                    wrappanel_usageinfo_ram_total_formatted_value.Text = string.Empty;
                    wrappanel_usageinfo_ram_formattedusageinfo_ram_avail_value.Text = string.Empty;
                    wrappanel_usageinfo_ram_usage_percentage_rounded_formatted_value.Text = string.Empty;
                });
            }
            catch (Exception ex)
            {
                App.LogMessage($"[StopRAMUsageTimerAndUpdateUI] ERROR while stopping Timer_ram: {ex}");
            }
        }


        /// <summary>
        /// Creates Counter_availmemoryCounter only while it is still null, so repeated calls are
        /// cheap once it succeeds. On a missing category, a missing counter or any exception it
        /// logs and returns with the field still null, which lets a later call try again.
        /// </summary>
        private async Task InitializePerformanceCounterAsync()
        {
            if (Counter_availmemoryCounter == null)
            {
                try
                {
                    // Counter category lookups can be slow, so they run on the thread pool to keep
                    // the UI responsive.
                    if (!await Task.Run(() => PerformanceCounterCategory.Exists("Memory")))
                    {
                        App.LogMessage("[InitializePerformanceCounterAsync] Error: The 'Memory' category does not exist.");
                        return;
                    }

                    // The "Available MBytes" counter is looked for by exact name among all
                    // counters of the "Memory" category before one is built, so an absent counter
                    // is logged clearly instead of surfacing as a constructor exception.
                    if (!await Task.Run(() =>
                            new PerformanceCounterCategory("Memory").GetCounters()
                                .Any(counter => counter.CounterName == "Available MBytes")))
                    {
                        App.LogMessage("[InitializePerformanceCounterAsync] Error: The 'Available MBytes' counter does not exist in the 'Memory' category.");
                        return;
                    }

                    // The counter itself is also built off the UI thread, and the field is
                    // assigned only after it has been created.
                    Counter_availmemoryCounter = await Task.Run(() =>
                        new PerformanceCounter("Memory", "Available MBytes"));

                    App.LogMessage("[InitializePerformanceCounterAsync] Performance counter for 'Available MBytes' in the 'Memory' category created successfully.");
                }
                catch (UnauthorizedAccessException authEx)
                {
                    // Access-denied errors get their own log entry, so they can be told apart from
                    // other setup failures in the log.
                    App.LogMessage($"[InitializePerformanceCounterAsync] UnauthorizedAccessException: {authEx}");
                }
                catch (Exception ex)
                {
                    App.LogMessage($"[InitializePerformanceCounterAsync] General error while initializing the performance counter: {ex}");
                }
            }
        }

        /// <summary>
        /// Returns the machine's physical memory in bytes from WMI, caching it in
        /// _cachedTotalPhysicalMemory after the first success. A cached value of zero or less
        /// counts as "not yet read", so the query runs again on the next call.
        /// </summary>
        private async Task<long> GetTotalPhysicalMemoryAsync()
        {
            // A positive cache is returned right away, so WMI is queried at most once while it
            // keeps succeeding.
            if (_cachedTotalPhysicalMemory > 0)
            {
                return _cachedTotalPhysicalMemory;
            }

            // If the lambda throws, the await rethrows and this assignment never happens, so the
            // cache stays unset and the exception reaches the caller.
            _cachedTotalPhysicalMemory = await Task.Run(() =>
            {
                try
                {
                    // Win32_ComputerSystem normally yields a single instance, and the searcher is
                    // disposed as soon as the value is read.
                    using (var searcher = new ManagementObjectSearcher("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem"))
                    {
                        foreach (var obj in searcher.Get().Cast<ManagementObject>())
                        {
                            // WMI reports TotalPhysicalMemory as an unsigned 64-bit value, so it
                            // is unboxed as ulong first and then converted to long. Returning from
                            // inside the loop means only the first instance is ever used.
                            return (long)(ulong)obj["TotalPhysicalMemory"];
                        }
                    }
                    // Reached only when the query returns no instances at all.
                    throw new InvalidOperationException("TotalPhysicalMemory not found.");
                }
                catch (Exception ex)
                {
                    // This catch also catches the "not found" exception just above, so every
                    // failure reaches the caller as an InvalidOperationException whose message
                    // starts with the same prefix and whose inner exception holds the cause.
                    throw new InvalidOperationException("ERROR retrieving total physical memory: " + ex.Message, ex);
                }
            });

            return _cachedTotalPhysicalMemory;
        }

        /// <summary>
        /// Converts with binary units, dividing by 1024 three times. For example, 17179869184 bytes
        /// gives 16.0, and 1073741824 bytes gives 1.0.
        /// </summary>
        private double ConvertBytesToGigabytes(long bytes)
        {
            return bytes / (1024.0 * 1024.0 * 1024.0);
        }



        #endregion


        #region CPU-Usage

        /// <summary>
        /// Because this is async void, exceptions cannot be awaited by the caller, and the caller
        /// resumes before the timer exists. The timer is created even when counter setup failed; in
        /// that case Counter_cpuCounter stays null, and the first tick finds it null and stops the
        /// timer.
        /// </summary>
        private async void StartCPUUsageMonitoring()
        {
            // Initialisiert in einem Hintergrund-Thread.
            await InitializeCPUCounterAsync();

            // Timer mit dem eingestellten Dashboard-Intervall.
            Timer_cpu = new DispatcherTimer { Interval = TimeSpan.FromSeconds(Var_dashboard_interval_s) };
            // DispatcherTimer does not wait for an async handler to finish, so if a reading takes
            // longer than the interval, the next tick starts another ShowTotalCPUUsage alongside
            // it.
            Timer_cpu.Tick += async (sender, e) =>
            {
                // The lambda's own Timer_cpu field is passed along, so that the tick handler can
                // stop the very timer that called it.
                await ShowTotalCPUUsage(Timer_cpu);
            };
            Timer_cpu.Start();
            App.LogMessage($"[StartCPUUsageMonitoring] Started timer");
        }

        /// <summary>
        /// Sets Counter_cpuCounter on the thread pool. Task.Run unwraps the async lambda, so
        /// awaiting this also waits through the one-second warm-up delay. If neither counter set is
        /// available, or any step throws, it logs and leaves the field unchanged.
        /// </summary>
        private async Task InitializeCPUCounterAsync()
        {
            await Task.Run(async () =>
            {
                try
                {
                    // Performance counter names
                    string processorCategoryName, counterName;
                    // "% Processor Utility" in "Processor Information" is tried first, and "%
                    // Processor Time" in the older "Processor" category is the fallback.
                    processorCategoryName = "Processor Information";
                    counterName = "% Processor Utility";

                    // Check if "Processor Information" exists and has the expected counter
                    if (PerformanceCounterCategory.Exists(processorCategoryName) &&
                    PerformanceCounterCategory.CounterExists(counterName, processorCategoryName))
                    {
                        // The instance "_Total" adds up all logical processors, and the final true
                        // opens the counter read-only.
                        Counter_cpuCounter = new PerformanceCounter(
                            "Processor Information",
                            "% Processor Utility",
                            "_Total",
                            true
                        );
                    }
                    // Fallback to "Processor" category if "Processor Information" is unavailable
                    else if (PerformanceCounterCategory.Exists("Processor") &&
                            PerformanceCounterCategory.CounterExists("% Processor Time", "Processor"))
                    {
                        Counter_cpuCounter = new PerformanceCounter(
                            "Processor",
                            "% Processor Time",
                            "_Total",
                            true
                        );
                    }
                    else
                    {
                        // Returning here skips the warm-up, and the timer's first tick will then
                        // find no counter and stop.
                        App.LogMessage("[InitializeCPUCounterAsync] ERROR: No valid CPU performance counters found.");
                        return;
                    }

                    // Initialize counter with an initial value
                    Counter_cpuCounter.NextValue();
                    // A rate counter's first NextValue call only records a starting sample and
                    // reports 0, so the priming call plus this wait makes the first timer tick
                    // show a real percentage.
                    await Task.Delay(1000); // 1s delay for accurate readings

                    App.LogMessage("[InitializeCPUCounterAsync] CPU counter initialized successfully.");
                }
                catch (Exception ex)
                {
                    App.LogMessage($"[InitializeCPUCounterAsync] ERROR: {ex}");
                }
            });
        }

        // Set once the first valid CPU reading arrived
        private bool isFirstValidCPUValue = false;

        /// <summary>
        /// Runs one reading on the thread pool: it takes a value, caps it at 100, formats it,
        /// updates the progress bar and label on the UI thread, and, when enabled, appends a row to
        /// a daily CSV file. Any failure outside the CSV step shows an error and stops the timer,
        /// so a broken counter does not repeat the same error on every tick.
        /// </summary>
        private Task ShowTotalCPUUsage(DispatcherTimer Timer_cpu)
        {
            return Task.Run(() =>
            {
                try
                {
                    // If counter is null (disposed or invalid), stop the timer
                    if (Counter_cpuCounter == null)
                    {
                        // A null counter means setup did not succeed, so the timer is stopped on
                        // the UI thread, which owns the DispatcherTimer.
                        App.LogMessage("[ShowTotalCPUUsage] Counter_cpuCounter is null, stopping timer");
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Timer_cpu.Stop();
                        });
                        return;
                    }

                    // Calculate current CPU usage
                    // remove input that are too high

                    string formattedCPUUsage = "00.00"; // Holds the CPU usage

                    // Each call returns the average usage since the previous call, which is why
                    // the timer interval sets how long each averaging window is.
                    float? CPUUsage = Counter_cpuCounter.NextValue(); // Get next CPU usage value
                    // Comparing the nullable value is false when it is null, so only real readings
                    // above 100 are logged and clamped to 100.
                    if (CPUUsage > 100)
                    {
                        App.LogMessage("[ShowTotalCPUUsage] INFO: Measured CPU usage is higher than 100 percent, measured value: " + CPUUsage);
                        CPUUsage = 100;
                    }

                    // Format to a 5-character string, padding left with figure-space if needed
                    try
                    {
                        // "0.00" always gives two decimals, and PadLeft fills with figure spaces
                        // up to 5 characters so the digits line up from tick to tick. For example,
                        // 5.3 becomes "5.30" and gains one leading figure space, while 100 becomes
                        // "100.00", which is longer than 5 and is left untouched.
                        formattedCPUUsage = CPUUsage?.ToString("0.00").PadLeft(5, '\u2007') ?? "N/A";
                    }
                    catch (Exception ex)
                    {
                        App.LogMessage("[ShowTotalCPUUsage] ERROR while converting CPU usage to string: " + ex);
                        formattedCPUUsage = "N/A";
                    }

                    // Invoke blocks this worker thread until the controls have been updated, so
                    // the CSV row below is written only after the screen shows the same value.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // "N/A" results only when formatting fails or the value is null. In that
                        // case the bar is hidden and zeroed, and the label shows the localized
                        // read-error text.
                        if (formattedCPUUsage == "N/A")
                        {
                            prog_bar_cpu_usage.Value = 0;
                            prog_bar_cpu_usage.Visibility = Visibility.Collapsed;
                            textBlock_usageinfo_cpu_info.Text =
                            (string)Application.Current.TryFindResource("CPUUsage_CurrentReadError") ??
                            "⚠️ Current usage readings are invalid";
                        }
                        else
                        {
                            // The bar receives the clamped value, so it never goes past 100.
                            prog_bar_cpu_usage.Value = CPUUsage ?? 0;
                            textBlock_usageinfo_cpu_info.Text = formattedCPUUsage + "%";
                        }

                        // Apply dynamic colors to the progress bar based on CPU usage
                        if (CPUUsage > 90)
                        {
                            // Above 90 the warning brush is used, above 80 the attention brush,
                            // and anything else, including exactly 80 or a null value, uses the
                            // normal brush. For example, 91 is warning, 85 is attention and 80 is
                            // normal.
                            prog_bar_cpu_usage.Foreground = _brushWarning;
                        }
                        else if (CPUUsage > 80)
                        {
                            prog_bar_cpu_usage.Foreground = _brushAttention;
                        }
                        else
                        {
                            prog_bar_cpu_usage.Foreground = _brushNormal;
                        }
                    });

                    // marked as valid value since a result was fetched successfully
                    if (!isFirstValidCPUValue)
                    {
                        // The flag is only ever set to true, after a reading has made it through
                        // the UI update.
                        isFirstValidCPUValue = true;
                    }

                    // CSV logging runs only when the dashboard's log-file setting is on, and a
                    // failure here is logged without stopping the timer.
                    if (Var_dashboard_localsystemstate_writelogfiles)
                    {
                        // CSV logging (separated by ";")
                        try
                        {
                            // The date stamp gives a new file each calendar day, and the host name
                            // in the file name keeps logs from different machines apart inside the
                            // same folder.
                            string todaysDate = DateTime.Now.ToString("yyyyMMdd");
                            string logFileOne = Path.Combine(Var_logFolder, $"SysHWUsageLog_{Hostname}_cpu_{todaysDate}.csv");
                            // Whether the file exists is checked before opening it, because
                            // opening in append mode creates the file and would hide that this is
                            // its first write.
                            bool isFirstLogFileOne = !File.Exists(logFileOne);
                            string timeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            // The float is formatted with the current culture, so its decimal
                            // separator may be a comma; the semicolon as field separator keeps
                            // that from splitting the field.
                            string csvLine = $"{timeStamp};{CPUUsage}";

                            // In append mode an existing file keeps its rows, and disposing the
                            // writer flushes and closes the file after each single row.
                            using (var writer = new StreamWriter(logFileOne, append: true))
                            {
                                // The header row is written only when this write created the file.
                                if (isFirstLogFileOne)
                                {
                                    writer.WriteLine("Timestamp;UsagePercentage");
                                    App.LogMessage($"[ShowTotalCPUUsage] Created CSV for CPU logging at: {logFileOne}");
                                }
                                writer.WriteLine(csvLine);
                            }
                        }
                        catch (Exception ex)
                        {
                            App.LogMessage("[ShowTotalCPUUsage] ERROR while writing CSV: " + ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Reached when reading the counter or updating the UI throws. The user gets
                    // both a notification and a replacement label text.
                    App.LogMessage($"[ShowTotalCPUUsage] ERROR: {ex}");
                    AddMessageToNotificationPopup("ShowTotalCPUUsage", WarningLevel.Error,
                    (string)Application.Current.TryFindResource("CPUUsage_ReadError") ??
                    "Error reading CPU usage, operation aborted.");
                    // If the update fails, stop the timer to avoid repeated errors.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The label is reset on the UI thread, because this catch block runs on
                        // the worker thread.
                        textBlock_usageinfo_cpu_info.Text =
                            Application.Current.TryFindResource("Text_CPUUsageDetectionFailed") as string ??
                            "Unable to detect CPU usage!";
                    });
                    // The stop call sits inside its own try, so a problem while stopping is only
                    // logged and cannot escape the task.
                    try
                    {
                        Timer_cpu.Stop();
                        App.LogMessage($"[ShowTotalCPUUsage] Stopped Timer_cpu");
                    }
                    catch (Exception e)
                    {
                        App.LogMessage($"[ShowTotalCPUUsage] ERROR while stopping Timer_cpu: {e}");
                    }
                }
            });
        }
        #endregion
        #region Beta Features Check
        /// <summary>
        /// Checks the state of Beta features, enables or disables them and changes styles accordingly
        /// </summary>
        public void CheckBetaFeatures()
        {
            // Rebuilds the list of beta features from scratch on each call, because the list text
            // is cleared and then added to line by line. At the end it always runs both activation
            // checks, which read the App flags set here, so the flags must be set before those
            // calls.
            App.LogMessage($"[CheckBetaFeatures] Beginning");
            // variable for beta features page activated content
            tb_betafeatures_activated_features_content.Text = string.Empty;

            // check if beta feature tab can be enabled
            if (IniFileHandler.var_betafeatures_enabled)
            {
                App.LogMessage($"[CheckBetaFeatures] Start enabling beta features");
                // After start-up the tab fades in with an animation; during start-up its
                // properties are set directly so the window opens already in its final state.
                if (AppStartCompleted)
                {
                    Animations.AnimateFadeInTabVisibility(Tab_Beta_features);
                }
                else
                {
                    Tab_Beta_features.IsEnabled = true;
                    Tab_Beta_features.Visibility = Visibility.Visible;
                }
                // Each list line comes from a localized resource, with the English bullet text
                // used when the resource is missing.
                tb_betafeatures_activated_features_content.Text +=
                (string)(Application.Current.TryFindResource("BetaFeature_Line1") ??
                "• Beta features page");
                // show help tab for this beta page
                grid_help_Tabsinfo_Row_betafeatures.Height = GridLength.Auto;
                // Setting the row height to Auto shows the matching row of the help tab, and a
                // height of 0 in the other branch hides it.
                App.LogMessage($"[CheckBetaFeatures] Enabled beta features tab");
                tb_betafeatures_activated_features_content.Text +=
                    "\n" +
                    (string)(Application.Current.TryFindResource("BetaFeature_Line2") ??
                    "• Description line in the help page");

                // activate of deactivate AdmiFile
                App.Var_AdmiFileEnabled = true;
                // This static flag is what CheckAdmiFileActivation reads to decide whether its tab
                // is shown.
                App.LogMessage($"[CheckBetaFeatures] Set Var_AdmiFileEnabled to true");
                tb_betafeatures_activated_features_content.Text +=
                    "\n" +
                    (string)(Application.Current.TryFindResource("BetaFeature_Line3") ??
                    "• AdmiFile 🗂️, a simple two-pane file manager");

                // activate of deactivate AdmiBot
                App.Var_AdmiBotEnabled = true;
                App.LogMessage($"[CheckBetaFeatures] Set Var_AdmiBotEnabled to true");
                tb_betafeatures_activated_features_content.Text +=
                    "\n" +
                    (string)(Application.Current.TryFindResource("BetaFeature_Line4") ??
                    "• AdmiBot 🤖, a chatbot that can adjust screen brightness and manage the PC");
                App.LogMessage($"[CheckBetaFeatures] beta features enabled");

            }
            // deactivate beta page
            else if (!IniFileHandler.var_betafeatures_enabled)
            {
                // This branch is simply the opposite of the one above, so exactly one of the two
                // runs on each call.
                App.LogMessage($"[CheckBetaFeatures] Start disabling beta features");
                // The same rule as in the enable branch applies: animate after start-up, set
                // properties directly before it.
                if (AppStartCompleted)
                {
                    Animations.AnimateFadeOutTabVisibility(Tab_Beta_features);
                }
                else
                {
                    Tab_Beta_features.IsEnabled = false;
                    Tab_Beta_features.Visibility = Visibility.Collapsed;
                }
                // Hide grid line for this beta page in help tab
                grid_help_Tabsinfo_Row_betafeatures.Height = new GridLength(0, GridUnitType.Pixel);
                App.LogMessage($"[CheckBetaFeatures] Disabled beta features tab");

                // activate of deactivate AdmiFile
                App.Var_AdmiFileEnabled = false;
                App.LogMessage($"[CheckBetaFeatures] Set Var_AdmiFileEnabled to false");
                // Because the text was cleared at the top, the list in this branch begins with a
                // newline before its first entry.
                tb_betafeatures_activated_features_content.Text +=
                    "\n" +
                    "• AdmiFile";

                // activate of deactivate AdmiBot
                App.Var_AdmiBotEnabled = false;
                App.LogMessage($"[CheckBetaFeatures] Set Var_AdmiBotEnabled to false");
                tb_betafeatures_activated_features_content.Text +=
                    "\n" +
                    "• AdmiBot";
                App.LogMessage($"[CheckBetaFeatures] beta features disabled");
            }
            // This check runs first and the bot check second. Both depend only on the flags just
            // set, and not on each other.
            CheckAdmiFileActivation();
            CheckAdmiBotActivation();
        }
        #endregion
        #region AdmiBot_Check
        /// <summary>
        /// check if AdmiBot is beta feature became avtive or deactivated and handles gui states accordingly
        /// </summary>
        private void CheckAdmiBotActivation()
        {
            // show AdmiBot button and other info elements for AdmiBot
            if (App.Var_AdmiBotEnabled)
            {
                // Only the button's change is animated; the popup below is always switched
                // directly, whatever AppStartCompleted is.
                if (AppStartCompleted)
                {
                    Animations.AnimateFadeInButtonVisibility(ShowAdmiBotButton);
                }
                else
                {
                    ShowAdmiBotButton.IsEnabled = true;
                    ShowAdmiBotButton.Visibility = Visibility.Visible;
                }
                App.LogMessage($"[AdmiBotCheck] AdmiBot button enabled");

                // Enabling the popup and making it visible lets the bot window open; it is not
                // opened here.
                AdmiBotPopup.IsEnabled = true;
                AdmiBotPopup.Visibility = Visibility.Visible;
                App.LogMessage($"[AdmiBotCheck] AdmiBot popup enabled");

                // show AdmiBot component version infos in help tab
                border_help_Versioninfo_Grid_Rows_AdmiBot.Height = GridLength.Auto;
                App.LogMessage($"[AdmiBotCheck] AdmiBot version info at help tab enabled");
            }
            // hide AdmiBot window, AdmiBot button and other info elements for AdmiBot
            else
            {
                // Turning the flag off hides the button and collapses the popup, so an open popup
                // disappears as well.
                if (AppStartCompleted)
                {
                    Animations.AnimateFadeOutButtonVisibility(ShowAdmiBotButton);
                }
                else
                {
                    ShowAdmiBotButton.IsEnabled = false;
                    ShowAdmiBotButton.Visibility = Visibility.Collapsed;
                }
                App.LogMessage($"[AdmiBotCheck] AdmiBot button disabled");

                // The popup is switched off directly, even while the button is still fading out.
                AdmiBotPopup.IsEnabled = false;
                AdmiBotPopup.Visibility = Visibility.Collapsed;
                App.LogMessage($"[AdmiBotCheck] AdmiBot popup disabled");

                // hide AdmiBot component version infos in help tab
                border_help_Versioninfo_Grid_Rows_AdmiBot.Height = new GridLength(0, GridUnitType.Pixel);
                App.LogMessage($"[AdmiBotCheck] AdmiBot version info at help tab disabled");
            }
            // Called in both branches, so the bot's theme is reapplied whenever its activation is
            // checked.
            ToggleAdminBotDarkMode();
        }
        #endregion
        #region AdmiFile_Check
        /// <summary>
        /// check if AdmiFile is beta feature became avtive or deactivated and handles gui states accordingly
        /// </summary>
        private void CheckAdmiFileActivation()
        {
            // show AdmiFile tab and other info elements for AdmiFile
            if (App.Var_AdmiFileEnabled)
            {
                // The tab fades in after start-up and is set directly before it, as for the beta
                // tab.
                if (AppStartCompleted)
                {
                    Animations.AnimateFadeInTabVisibility(Tab_AdmiFile);
                }
                else
                {
                    Tab_AdmiFile.IsEnabled = true;
                    Tab_AdmiFile.Visibility = Visibility.Visible;
                }
                App.LogMessage($"[AdmiFileCheck] AdmiFile tab enabled");
                // Two help-tab rows belong to this feature, the tab description and the version
                // info, and both follow the flag.
                grid_help_Tabsinfo_Row_AdmiFile.Height = GridLength.Auto;
                App.LogMessage($"[AdmiFileCheck] AdmiFile tab info at help tab enabled");

                // show AdmiFile component version infos in help tab
                border_help_Versioninfo_Grid_Rows_AdmiFile.Height = GridLength.Auto;
                App.LogMessage($"[AdmiFileCheck] AdmiFile version info at help tab enabled");
            }
            // hide AdmiFile tab and other info elements for AdmiFile
            else
            {
                // Disabling fades or collapses the tab, and both help-tab rows are set to a height
                // of 0.
                if (AppStartCompleted)
                {
                    Animations.AnimateFadeOutTabVisibility(Tab_AdmiFile);
                }
                else
                {
                    Tab_AdmiFile.IsEnabled = false;
                    Tab_AdmiFile.Visibility = Visibility.Collapsed;
                }
                App.LogMessage($"[AdmiFileCheck] AdmiFile tab disabled");
                grid_help_Tabsinfo_Row_AdmiFile.Height = new GridLength(0, GridUnitType.Pixel);
                App.LogMessage($"[AdmiFileCheck] AdmiFile tab info at help tab disabled");

                // hide AdmiFile component version infos in help tab
                border_help_Versioninfo_Grid_Rows_AdmiFile.Height = new GridLength(0, GridUnitType.Pixel);
                App.LogMessage($"[AdmiFileCheck] AdmiFile version info at help tab disabled");
            }
        }
        #endregion

        #region shortcuts
        /// <summary>
        /// Runs a PowerShell command and returns the output as a string.
        /// </summary>
        /// <param name="command">The PowerShell command to execute.</param>
        /// <returns>The output of the command.</returns>
        private string RunPowerShellCommand(string command)
        {
            // The command text is passed unchanged as PowerShell's argument string, and a null
            // command becomes empty. Only standard output is captured, and CreateNoWindow keeps a
            // console window from appearing.
            ProcessStartInfo psi = new ProcessStartInfo
            {
                FileName = "powershell.exe",
                Arguments = command ?? "",
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            // Both the process and its output stream are disposed when the block ends.
            using (Process process = Process.Start(psi))
            using (StreamReader reader = process.StandardOutput)
            {
                // All output is read before waiting for exit, so a child process that fills the
                // pipe cannot block while nothing reads from it.
                string output = reader.ReadToEnd();
                process.WaitForExit();
                // TrimEnd removes trailing whitespace, and the multiline pattern deletes lines
                // that contain only whitespace, together with their line breaks. For example,
                // "A\r\n\r\nB" becomes "A\r\nB".
                return Regex.Replace(output.TrimEnd(), @"^\s+$[\r\n]*", "", RegexOptions.Multiline);
            }
        }

        /// <summary>
        /// Opens a new command prompt. Like the other shortcut buttons, it logs the click, and if
        /// starting fails it logs the exception and shows a generic error box.
        /// </summary>
        private void Button_start_cmd_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Shortcuts] Button Button_start_cmd clicked");
            try
            {
                // UseShellExecute lets the Windows shell find the program by name, so no full path
                // is needed.
                Process.Start(new ProcessStartInfo { FileName = "cmd.exe", UseShellExecute = true });
            }
            catch (Exception ex)
            {
                App.LogMessage($"[Shortcuts] ERROR while opening cmd: {ex}");
                // The "Error_Generic" template may contain a literal backslash-n, which is turned
                // into a real line break before ex.Message is placed into {0}.
                App.MessageBoxHelper.Show(
                    string.Format((Application.Current.TryFindResource("Error_Generic") as string ?? "An error occurred:\n{0}").Replace("\\n", Environment.NewLine), ex.Message),
                    App.AppName ?? "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
        }

        /// <summary>
        /// Opens a PowerShell window in the same way as the command-prompt button.
        /// </summary>
        private void Button_start_ps_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Shortcuts] Button Button_start_ps clicked");
            try
            {
                Process.Start(new ProcessStartInfo { FileName = "powershell.exe", UseShellExecute = true });
            }
            catch (Exception ex)
            {
                App.LogMessage($"[Shortcuts] ERROR while opening powershell: {ex}");
                App.MessageBoxHelper.Show(
                    string.Format((Application.Current.TryFindResource("Error_Generic") as string ?? "An error occurred:\n{0}").Replace("\\n", Environment.NewLine), ex.Message),
                    App.AppName ?? "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
        }

        /// <summary>
        /// Opens Task Manager; on failure it shows the same error box as the other shortcuts.
        /// </summary>
        private void Button_start_taskmgr_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Shortcuts] Button Button_start_taskmgr clicked");
            try
            {
                Process.Start(new ProcessStartInfo { FileName = "taskmgr.exe", UseShellExecute = true });
            }
            catch (Exception ex)
            {
                App.LogMessage($"[Shortcuts] ERROR while opening taskmgr: {ex}");
                App.MessageBoxHelper.Show(
                    string.Format((Application.Current.TryFindResource("Error_Generic") as string ?? "An error occurred:\n{0}").Replace("\\n", Environment.NewLine), ex.Message),
                    App.AppName ?? "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
        }

        /// <summary>
        /// Opens the registry editor; if the program needs elevation and the prompt is declined,
        /// Process.Start throws and the catch shows the error box.
        /// </summary>
        private void Button_start_regedit_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Shortcuts] Button Button_start_regedit clicked");
            try
            {
                // The call returns as soon as the program has been started, without waiting for
                // it.
                Process.Start(new ProcessStartInfo { FileName = "regedit.exe", UseShellExecute = true });
            }
            catch (Exception ex)
            {
                App.LogMessage($"[Shortcuts] ERROR while opening regedit: {ex}");
                App.MessageBoxHelper.Show(
                    string.Format((Application.Current.TryFindResource("Error_Generic") as string ?? "An error occurred:\n{0}").Replace("\\n", Environment.NewLine), ex.Message),
                    App.AppName ?? "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
        }

        /// <summary>
        /// Opens the DirectX diagnostic tool using the same start-and-report pattern.
        /// </summary>
        private void Button_start_dxdiag_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Shortcuts] Button Button_start_dxdiag clicked");
            try
            {
                Process.Start(new ProcessStartInfo { FileName = "dxdiag.exe", UseShellExecute = true });
            }
            catch (Exception ex)
            {
                App.LogMessage($"[Shortcuts] ERROR while opening dxdiag: {ex}");
                App.MessageBoxHelper.Show(
                    string.Format((Application.Current.TryFindResource("Error_Generic") as string ?? "An error occurred:\n{0}").Replace("\\n", Environment.NewLine), ex.Message),
                    App.AppName ?? "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
        }

        /// <summary>
        /// Opens the system configuration tool, which also asks for elevation, so a declined prompt
        /// ends in the catch below.
        /// </summary>
        private void Button_start_msconfig_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Shortcuts] Button Button_start_msconfig clicked");
            try
            {
                Process.Start(new ProcessStartInfo { FileName = "msconfig.exe", UseShellExecute = true });
            }
            catch (Exception ex)
            {
                App.LogMessage($"[Shortcuts] ERROR while opening msconfig: {ex}");
                App.MessageBoxHelper.Show(
                    string.Format((Application.Current.TryFindResource("Error_Generic") as string ?? "An error occurred:\n{0}").Replace("\\n", Environment.NewLine), ex.Message),
                    App.AppName ?? "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
        }

        /// <summary>
        /// Opens the Services console.
        /// </summary>
        private void Button_start_services_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Shortcuts] Button Button_start_services clicked");
            try
            {
                // A .msc file is not an executable; it opens through its shell file association,
                // which is why UseShellExecute must be true here.
                Process.Start(new ProcessStartInfo { FileName = "services.msc", UseShellExecute = true });
            }
            catch (Exception ex)
            {
                App.LogMessage($"[Shortcuts] ERROR while opening services: {ex}");
                App.MessageBoxHelper.Show(
                    string.Format((Application.Current.TryFindResource("Error_Generic") as string ?? "An error occurred:\n{0}").Replace("\\n", Environment.NewLine), ex.Message),
                    App.AppName ?? "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
        }

        /// <summary>
        /// Opens the Event Viewer using the same start-and-report pattern.
        /// </summary>
        private void Button_start_eventvwr_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Shortcuts] Button Button_start_eventvwr clicked");
            try
            {
                Process.Start(new ProcessStartInfo { FileName = "eventvwr.exe", UseShellExecute = true });
            }
            catch (Exception ex)
            {
                App.LogMessage($"[Shortcuts] ERROR while opening eventvwr: {ex}");
                App.MessageBoxHelper.Show(
                    string.Format((Application.Current.TryFindResource("Error_Generic") as string ?? "An error occurred:\n{0}").Replace("\\n", Environment.NewLine), ex.Message),
                    App.AppName ?? "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
        }
        /// <summary>
        /// Starts the monitoring batch file through PowerShell.
        /// </summary>
        private void Button_start_monitoring_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[PELBEDOR-ServerMonitoring] Start server monitoring");
            // The relative path is resolved against the process's current working directory. There
            // is no try block here, so a start failure propagates out of the handler.
            Process.Start("Powershell.exe", @".\KRB-ServerMonitoring_Server\Monitoring.bat");
        }

        /// <summary>
        /// Runs "Get-ExecutionPolicy -List" and shows its output. The PowerShell call runs on the
        /// UI thread, so the window does not respond until PowerShell has exited.
        /// </summary>
        private void Button_ShowExecutionPolicy_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[ShowExecutionPolicies] Show current execution policies");
            // Retrieve execution policies (without username)
            string executionPolicies = RunPowerShellCommand("Get-ExecutionPolicy -List");

            // Log the output message to console and log file.
            App.LogMessage($"[ShowExecutionPolicies] \n{executionPolicies}");

            // Show the execution policies in baloon alert
            try
            {
                // The result window takes the app's accent colour, and setting Owner keeps it tied
                // to this window.
                var progressDone = new ProgressDone(_visibleData.Var_app_accent_color)
                {
                    Owner = this // Set MainWindow as parent
                };
                // The command output is shown unchanged, apart from the blank lines
                // RunPowerShellCommand has removed, and right-aligned.
                progressDone.textblock_progressDone_text.Text = executionPolicies;
                progressDone.textblock_progressDone_text.TextAlignment = TextAlignment.Right;
                progressDone.Show();
            }
            catch
            {
                // If the result window cannot be built or shown, a plain message box shows the
                // same text instead.
                App.LogMessage("[ShowExecutionPolicies] ERROR: Couldn't open ProgressDone -> showing fallback Messagebox with the results");
                App.MessageBoxHelper.Show(
                    executionPolicies,
                    App.AppName ?? "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information
                );
            }
        }
        #endregion

        #region PELBEDOR-ServerMonitoring
        /// <summary>
        /// Opens the specified log file for viewing.
        /// </summary>
        /// <param name="filePath">The full path to the log file.</param>
        private void OpenServerMonitoringLogfile(string filePath)
        {
            // Relative paths are checked against the current working directory, and a missing file
            // gets a warning box instead of a start attempt.
            if (File.Exists(filePath))
            {
                try
                {
                    // The file opens in whatever program Windows has associated with its
                    // extension.
                    App.LogMessage($"[OpenServerMonitoringLogfile] Opening file {filePath}");
                    // UseShellExecute opens the file with its associated application.
                    Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
                }
                catch (Exception ex)
                {
                    App.LogMessage($"[OpenServerMonitoringLogfile] ERROR while opening file {filePath}: {ex}");
                    // The "Error_FileOpen" template is handled like "Error_Generic": literal
                    // backslash-n sequences become line breaks, then ex.Message fills {0}.
                    App.MessageBoxHelper.Show(
                       string.Format((((Application.Current.TryFindResource("Error_FileOpen") as string) ?? "Error opening file:\n{0}").Replace("\\n", Environment.NewLine)), ex.Message),
                       App.AppName ?? "",
                       MessageBoxButton.OK,
                       MessageBoxImage.Error
                   );
                }
            }
            else
            {
                // A missing file is logged and reported with a warning icon, not the error icon
                // used for start failures.
                App.LogMessage($"[OpenServerMonitoringLogfile] ERROR: File {filePath} does not exist");
                App.MessageBoxHelper.Show(
                   (Application.Current.TryFindResource("Error_FileNotExist") as string) ?? "The file does not exist!",
                   App.AppName ?? "",
                   MessageBoxButton.OK,
                   MessageBoxImage.Warning
               );
            }
        }
        /// <summary>
        /// Handler for the 'Run' button of the log viewer.
        /// Opens the log file selected from the combo box.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event args</param>
        private void ComboBox_logs_run_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage($"[PELBEDOR-ServerMonitoring] Button ComboBox_logs_run clicked");
            // The selected index picks the log file. Index 0 is the placeholder entry, and any
            // index other than 1 to 3, including -1 for no selection, leaves logFile empty.
            int selectedLog = ComboBox_logs.SelectedIndex;
            string logFile = "";
            switch (selectedLog)
            {
                // Choosing the placeholder shows a "no selection" warning and opens nothing.
                case 0:
                    App.MessageBoxHelper.Show(
                        (Application.Current.TryFindResource("Msg_SelectLog") as string) ?? "No selection made!",
                        App.AppName ?? "",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning
                    );
                    break;
                // Indexes 1 to 3 map to three fixed text files in the monitoring logs folder,
                // relative to the working directory. For example, index 2 opens WDS.txt.
                case 1:
                    logFile = @".\KRB-ServerMonitoring_Server\logs\monitoring\usagelog.txt";
                    break;
                case 2:
                    logFile = @".\KRB-ServerMonitoring_Server\logs\monitoring\WDS.txt";
                    break;
                case 3:
                    logFile = @".\KRB-ServerMonitoring_Server\logs\monitoring\FTP.txt";
                    break;
                // For an unexpected index no message is shown, and nothing is opened.
                default:
                    break;
            }
            // An empty path means index 0 or an unmatched index, so only the three mapped entries
            // reach OpenServerMonitoringLogfile.
            if (!string.IsNullOrEmpty(logFile))
            {
                OpenServerMonitoringLogfile(logFile);
            }
        }
        #endregion
    }
}
