/*
 * Samples RAM and CPU load for the dashboard, shows the results in text blocks and progress bars,
 * and can append each sample to a daily CSV file. ShowRAMUsage creates the Available MBytes
 * counter on first use and gets total memory once, through GlobalMemoryStatusEx or else WMI. Its
 * failures go through StopRAMUsageTimerAndUpdateUI, which stops Timer_ram. StartCPUUsageMonitoring
 * primes a CPU counter, then starts Timer_cpu, whose ticks run ShowTotalCPUUsage on the thread
 * pool. Counter reads run off the UI thread, and control updates go through the dispatcher.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace IxnoVio
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Takes one RAM sample. When the counter cannot be created, total memory is not positive,
        /// or anything throws, it hands over to StopRAMUsageTimerAndUpdateUI, which stops Timer_ram
        /// and shows an error in place of the values.
        /// </summary>
        private async Task ShowRAMUsage()
        {
            try
            {
                if (Counter_availmemoryCounter == null)
                {
                    // The field is checked again afterwards because
                    // InitializePerformanceCounterAsync logs and returns without throwing when the
                    // category or counter is missing, which leaves the field null.
                    await InitializePerformanceCounterAsync();
                    if (Counter_availmemoryCounter == null)
                    {
                        App.LogMessage("[ShowRAMUsage] Counter_availmemoryCounter is not initialized");
                        await StopRAMUsageTimerAndUpdateUI(System.Windows.Application.Current.TryFindResource("RAMUsageDetectionFailed") as string ?? "RAM usage detection failed!");
                        return;
                    }
                }

                // NextValue runs on the thread pool. The counter reports megabytes, and dividing
                // by 1024 gives 1024-based gigabytes, so 6144 MB becomes 6.00.
                float usageinfo_ram_avail = await Task.Run(() =>
                {
                    float availableMBytes = Counter_availmemoryCounter.NextValue();
                    return availableMBytes / 1024f; // Convert MB to GB
                });
                // This rounded value, not the raw reading, feeds the percentage below, so the
                // shown figure and the percentage agree.
                usageinfo_ram_avail = (float)Math.Round(usageinfo_ram_avail, 2);
                string formattedusageinfo_ram_avail = usageinfo_ram_avail.ToString("0.00");

                // Get total physical memory asynchronously
                long totalPhysicalMemoryBytes = await GetTotalPhysicalMemoryAsync();
                if (totalPhysicalMemoryBytes <= 0)
                {
                    App.LogMessage("[ShowRAMUsage] Invalid total physical memory value");
                    await StopRAMUsageTimerAndUpdateUI(System.Windows.Application.Current.TryFindResource("RAMUsageDetectionFailed") as string ?? "RAM usage detection failed!");
                    return;
                }

                // Uses the same 1024-based units as the available value, so 17179869184 bytes
                // gives 16.00.
                double totalPhysicalMemoryGB = ConvertBytesToGigabytes(totalPhysicalMemoryBytes);
                string usageinfo_ram_total_formatted = totalPhysicalMemoryGB.ToString("0.00");

                if (totalPhysicalMemoryGB == 0)
                {
                    App.LogMessage("[ShowRAMUsage] totalPhysicalMemoryGB is 0");
                    await StopRAMUsageTimerAndUpdateUI(System.Windows.Application.Current.TryFindResource("RAMUsageDetectionFailed") as string ?? "RAM usage detection failed!");
                    return;
                }

                // Usage is one minus the available share. With 6.00 available of 16.00, (1 -
                // 0.375) * 100 gives 62.50.
                float usedMemoryGB = (float)((1 - (usageinfo_ram_avail / totalPhysicalMemoryGB)) * 100);
                double usageinfo_ram_usage_percentage_rounded = Math.Round(usedMemoryGB, 2);
                // Values below 10 have four characters, so PadLeft adds one figure space (U+2007,
                // as wide as a digit) to keep the column width steady. 62.50 stays unchanged.
                string usageinfo_ram_usage_percentage_rounded_formatted = usageinfo_ram_usage_percentage_rounded.ToString("0.00").PadLeft(5, '\u2007');

                await Dispatcher.InvokeAsync(() =>
                {
                    // If either control is null, only this UI update is skipped. The CSV step
                    // below still runs.
                    if (wrappanel_usageinfo_ram_total_formatted_desc == null || prog_bar_ram_usage == null)
                    {
                        App.LogMessage("[ShowRAMUsage] One or more UI elements are not initialized");
                        return;
                    }
                    // Labels are reset on every sample because StopRAMUsageTimerAndUpdateUI
                    // overwrites this description with error text and centres it.
                    wrappanel_usageinfo_ram_total_formatted_desc.Text = System.Windows.Application.Current.TryFindResource("RAM_TotalCapacity") as string ?? "Total capacity:";
                    wrappanel_usageinfo_ram_total_formatted_desc.TextAlignment = System.Windows.TextAlignment.Left;
                    wrappanel_usageinfo_ram_formattedusageinfo_ram_avail_desc.Text = System.Windows.Application.Current.TryFindResource("RAM_CurrentlyAvailable") as string ?? "Currently available:";
                    wrappanel_usageinfo_ram_usage_percentage_rounded_formatted_desc.Text = System.Windows.Application.Current.TryFindResource("wrappanel_usageinfo_ram_formattedusageinfo_ram_avail_value_Text") as string ?? "Usage:";

                    wrappanel_usageinfo_ram_total_formatted_value.Text = usageinfo_ram_total_formatted + " GB";
                    wrappanel_usageinfo_ram_formattedusageinfo_ram_avail_value.Text = formattedusageinfo_ram_avail + " GB";
                    wrappanel_usageinfo_ram_usage_percentage_rounded_formatted_value.Text = usageinfo_ram_usage_percentage_rounded_formatted + "%";

                    prog_bar_ram_usage.Value = usageinfo_ram_usage_percentage_rounded;

                    // Thresholds are strict. 90.01 uses the warning brush, exactly 90.00 uses the
                    // attention brush, and 80.00 or less uses the normal brush.
                    if (usageinfo_ram_usage_percentage_rounded > 90)
                    {
                        prog_bar_ram_usage.Foreground = _brushWarning;
                    }
                    else if (usageinfo_ram_usage_percentage_rounded > 80)
                    {

                        prog_bar_ram_usage.Foreground = _brushAttention;
                    }
                    else
                    {

                        prog_bar_ram_usage.Foreground = _brushNormal;
                    }

                }, DispatcherPriority.Normal);

                if (Var_dashboard_localsystemstate_writelogfiles)
                {
                    try
                    {
                        // This return leaves the whole method, but the UI has already been
                        // updated, so it only skips the CSV row.
                        if (string.IsNullOrEmpty(Var_logFolder) || string.IsNullOrEmpty(Hostname))
                        {
                            App.LogMessage("[ShowRAMUsage] Log folder or hostname is not set");
                            return;
                        }

                        string currentDate = DateTime.Now.ToString("yyyyMMdd");
                        // One file per host, resource and day, named SysHWUsageLog_ plus Hostname,
                        // _ram_ and the yyyyMMdd date, inside Var_logFolder.
                        string csvFilePath = System.IO.Path.Combine(Var_logFolder, $"SysHWUsageLog_{Hostname}_ram_{currentDate}.csv");

                        // Checked before opening, because the append-mode StreamWriter creates the
                        // file, after which the file would always seem to exist and the header
                        // would never be written.
                        bool isNewFile = !File.Exists(csvFilePath);

                        // Rows are semicolon-separated and use the padded text, so values below 10
                        // carry the figure space into the file.
                        string csvLine = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss};{usageinfo_ram_usage_percentage_rounded_formatted}";

                        using (StreamWriter writer = new StreamWriter(csvFilePath, true))
                        {
                            if (isNewFile)
                            {
                                writer.WriteLine("Timestamp;UsagePercentage");
                                App.LogMessage($"[ShowRAMUsage] Created CSV for RAM logging at: {csvFilePath}");
                            }

                            writer.WriteLine(csvLine);
                        }
                    }
                    catch (Exception ex)
                    {
                        App.LogMessage($"[ShowRAMUsage] ERROR while writing CSV: {ex}");
                    }
                }
            }
            catch (Exception ex)
            {
                App.LogMessage($"[ShowRAMUsage] ERROR: {ex}");
                await StopRAMUsageTimerAndUpdateUI(System.Windows.Application.Current.TryFindResource("RAMUsageDetectionFailed") as string ?? "RAM usage detection failed!");
            }
        }

        /// <summary>
        /// Stops Timer_ram first, then posts an error notification. It replaces the total-capacity
        /// label with errorMessage, centred, and clears the three value texts, while the other two
        /// labels keep their text. Exceptions are only logged, so nothing is thrown back into the
        /// failure paths of ShowRAMUsage.
        /// </summary>
        private async Task StopRAMUsageTimerAndUpdateUI(string errorMessage)
        {
            try
            {
                Timer_ram.Stop();
                App.LogMessage("[StopRAMUsageTimerAndUpdateUI] Stopped Timer_ram");

                AddMessageToNotificationPopup("ShowRAMUsage", WarningLevel.Error, System.Windows.Application.Current.TryFindResource("RAMUsage_ReadError") as string ?? "Error reading RAM usage, operation aborted.");

                await Dispatcher.InvokeAsync(() =>
                {
                    wrappanel_usageinfo_ram_total_formatted_desc.Text = errorMessage;
                    wrappanel_usageinfo_ram_total_formatted_desc.TextAlignment = System.Windows.TextAlignment.Center;
                    wrappanel_usageinfo_ram_total_formatted_value.Text = string.Empty;
                    wrappanel_usageinfo_ram_formattedusageinfo_ram_avail_value.Text = string.Empty;
                    wrappanel_usageinfo_ram_usage_percentage_rounded_formatted_value.Text = string.Empty;
                }, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                App.LogMessage($"[StopRAMUsageTimerAndUpdateUI] ERROR while stopping Timer_ram: {ex}");
            }
        }

        /// <summary>
        /// Creates Counter_availmemoryCounter only while it is null. The existence checks and the
        /// construction run on the thread pool. On a missing category or counter, or on any
        /// exception, the field stays null and a log entry records the cause.
        /// </summary>
        private async Task InitializePerformanceCounterAsync()
        {
            if (Counter_availmemoryCounter == null)
            {
                try
                {
                    bool categoryExists = await Task.Run(() => PerformanceCounterCategory.Exists("Memory"));
                    if (!categoryExists)
                    {
                        App.LogMessage("[InitializePerformanceCounterAsync] Error: The 'Memory' category does not exist.");
                        return;
                    }
                    bool counterExists = await Task.Run(() =>
                    {
                        PerformanceCounterCategory category = new PerformanceCounterCategory("Memory");
                        return category.GetCounters().Any(counter => counter.CounterName == "Available MBytes");
                    });
                    if (!counterExists)
                    {
                        App.LogMessage("[InitializePerformanceCounterAsync] Error: The 'Available MBytes' counter does not exist in the 'Memory' category.");
                        return;
                    }
                    var performanceCounter = await Task.Run(() => new PerformanceCounter("Memory", "Available MBytes"));
                    Counter_availmemoryCounter = performanceCounter;

                    App.LogMessage("[InitializePerformanceCounterAsync] Performance counter for 'Available MBytes' in the 'Memory' category created successfully.");
                }
                catch (UnauthorizedAccessException ex)
                {
                    App.LogMessage($"[InitializePerformanceCounterAsync] UnauthorizedAccessException: {ex}");
                }
                catch (Exception ex)
                {
                    App.LogMessage($"[InitializePerformanceCounterAsync] General error while initializing the performance counter: {ex}");
                }
            }
        }

        /// <summary>
        /// Mirrors the Win32 MEMORYSTATUSEX layout field for field. Sequential layout keeps that
        /// order, so the native call fills the matching members.
        /// </summary>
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

        /// <summary>
        /// The return attribute marshals the native BOOL result into a C# bool.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX lpBuffer);

        private async Task<long> GetTotalPhysicalMemoryAsync()
        {
            // The first positive total is cached and returned on every later call without another
            // native or WMI query.
            if (_cachedTotalPhysicalMemory > 0)
            {
                return _cachedTotalPhysicalMemory;
            }

            try
            {
                // GlobalMemoryStatusEx requires dwLength to hold the structure size before the
                // call.
                MEMORYSTATUSEX ms = new MEMORYSTATUSEX
                {
                    dwLength = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(MEMORYSTATUSEX))
                };
                // A false return or a zero total falls through to WMI without a log entry. Only an
                // exception is logged.
                if (GlobalMemoryStatusEx(ref ms) && ms.ullTotalPhys > 0)
                {
                    _cachedTotalPhysicalMemory = (long)ms.ullTotalPhys;
                    return _cachedTotalPhysicalMemory;
                }
            }
            catch (Exception ex)
            {
                App.LogMessage("[GetTotalPhysicalMemoryAsync] WARNING: GlobalMemoryStatusEx failed, falling back to WMI: " + ex.Message);
            }

            if (_cachedTotalPhysicalMemory > 0)
            {
                return _cachedTotalPhysicalMemory;
            }

            // Runs on the thread pool and takes TotalPhysicalMemory from the first
            // Win32_ComputerSystem result. The property comes back as a boxed ulong, so it is
            // unboxed as ulong before narrowing to long.
            long fallbackValue = await Task.Run(() =>
            {
                try
                {
                    using (var searcher = new ManagementObjectSearcher("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem"))
                    using (var results = searcher.Get())
                    {
                        foreach (ManagementObject mo in results.Cast<ManagementObject>())
                        {
                            using (mo)
                            {
                                return (long)(ulong)mo["TotalPhysicalMemory"];
                            }
                        }
                    }

                    // Reached only when the query returns no rows. The catch below wraps this and
                    // any other error, and the exception passes through the await to ShowRAMUsage,
                    // whose catch stops the timer.
                    throw new InvalidOperationException("TotalPhysicalMemory not found.");
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException("ERROR retrieving total physical memory: " + ex.Message, ex);
                }
            });
            _cachedTotalPhysicalMemory = fallbackValue;
            return _cachedTotalPhysicalMemory;
        }

        private double ConvertBytesToGigabytes(long bytes)
        {
            // 1024 * 1024 * 1024 is 1073741824, which fits in an int. Casting bytes to double
            // first keeps the fraction, so 8589934592 bytes gives 8.0.
            return (double)bytes / (1024 * 1024 * 1024);
        }

        //CPU
        private async void StartCPUUsageMonitoring()
        {
            // The counter is primed, including a one-second wait, before the timer exists, so the
            // first tick reads a counter that already has a baseline sample.
            await InitializeCPUCounterAsync();

            Timer_cpu = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(Var_dashboard_interval_s)
            };
            // The handler passes the Timer_cpu field, so ShowTotalCPUUsage can stop this same
            // timer on failure.
            Timer_cpu.Tick += async (sender, e) => await ShowTotalCPUUsage(Timer_cpu);
            Timer_cpu.Start();
            App.LogMessage("[StartCPUUsageMonitoring] Started timer");
        }

        /// <summary>
        /// Runs on the thread pool. It prefers % Processor Utility from Processor Information and
        /// falls back to % Processor Time from Processor, both for the _Total instance and opened
        /// read-only. If neither exists, Counter_cpuCounter stays null and the first tick stops
        /// Timer_cpu.
        /// </summary>
        private async Task InitializeCPUCounterAsync()
        {
            await Task.Run(async () =>
            {
                try
                {
                    if (PerformanceCounterCategory.Exists("Processor Information") &&
                        PerformanceCounterCategory.CounterExists("% Processor Utility", "Processor Information"))
                    {
                        Counter_cpuCounter = new PerformanceCounter("Processor Information", "% Processor Utility", "_Total", true);
                    }
                    else if (PerformanceCounterCategory.Exists("Processor") &&
                        PerformanceCounterCategory.CounterExists("% Processor Time", "Processor"))
                    {
                        Counter_cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total", true);
                    }
                    else
                    {
                        App.LogMessage("[InitializeCPUCounterAsync] ERROR: No valid CPU performance counters found.");
                        return;
                    }
                    // The first NextValue of a rate counter has no earlier sample and returns 0.
                    // This call plus the one-second wait gives the next read a real interval to
                    // measure.
                    Counter_cpuCounter.NextValue();
                    await Task.Delay(1000);
                    App.LogMessage("[InitializeCPUCounterAsync] CPU counter initialized successfully.");
                }
                catch (Exception ex)
                {
                    App.LogMessage($"[InitializeCPUCounterAsync] ERROR: {ex}");
                }
            });
        }

        private Task ShowTotalCPUUsage(DispatcherTimer Timer_cpu)
        {
            return Task.Run(() =>
            {
                try
                {
                    if (Counter_cpuCounter == null)
                    {
                        App.LogMessage("[ShowTotalCPUUsage] Counter_cpuCounter is null, stopping timer");
                        // A DispatcherTimer belongs to the UI thread, so Stop is dispatched there
                        // from this pool thread.
                        System.Windows.Application.Current.Dispatcher.Invoke(() => Timer_cpu.Stop());
                        return;
                    }

                    string formattedCPUUsage = "00.00";
                    // Readings above 100 are clamped to keep the bar and text within 0 to 100.
                    // CPUUsage always holds a value here, so N/A arises only from a formatting
                    // exception.
                    float? CPUUsage = Counter_cpuCounter.NextValue();
                    if (CPUUsage > 100)
                    {
                        App.LogMessage("[ShowTotalCPUUsage] INFO: Measured CPU usage is higher than 100 percent, measured value: " + CPUUsage);
                        CPUUsage = 100;
                    }
                    try
                    {
                        formattedCPUUsage = CPUUsage.HasValue
                            ? CPUUsage.Value.ToString("0.00").PadLeft(5, '\u2007')
                            : "N/A";
                    }
                    catch (Exception ex)
                    {
                        App.LogMessage($"[ShowTotalCPUUsage] ERROR while converting CPU usage to string: {ex}");
                        formattedCPUUsage = "N/A";

                    }
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // N/A collapses the bar and shows a warning text instead of a percentage.
                        if (formattedCPUUsage == "N/A")
                        {
                            prog_bar_cpu_usage.Value = 0;
                            prog_bar_cpu_usage.Visibility = Visibility.Collapsed;
                            textBlock_usageinfo_cpu_info.Text = (System.Windows.Application.Current.TryFindResource("CPUUsage_CurrentReadError") as string ?? "⚠️ Current usage readings are invalid");
                        }
                        else
                        {
                            prog_bar_cpu_usage.Value = CPUUsage ?? 0;
                            textBlock_usageinfo_cpu_info.Text = formattedCPUUsage + "%";
                        }

                        // The lifted nullable comparisons use the same strict thresholds as RAM:
                        // above 90 is warning, above 80 is attention.
                        if (CPUUsage > 90)
                        {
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
                    // Set once a tick has completed its UI update.
                    if (!isFirstValidCPUValue)
                    {
                        isFirstValidCPUValue = true;
                    }

                    if (Var_dashboard_localsystemstate_writelogfiles)
                    {
                        try

                        {
                            string currentDate = DateTime.Now.ToString("yyyyMMdd");
                            string csvFilePath = System.IO.Path.Combine(Var_logFolder, $"SysHWUsageLog_{Hostname}_cpu_{currentDate}.csv");

                            bool isNewFile = !File.Exists(csvFilePath);

                            string currentDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            // Unlike the RAM log, this row holds the clamped float in its default
                            // string form, so 7.5 is written rather than a figure space followed
                            // by 7.50.
                            string csvLine = $"{currentDateTime};{CPUUsage}";

                            using (StreamWriter writer = new StreamWriter(csvFilePath, true))
                            {
                                if (isNewFile)
                                {
                                    writer.WriteLine("Timestamp;UsagePercentage");
                                    App.LogMessage($"[ShowTotalCPUUsage] Created CSV for CPU logging at: {csvFilePath}");
                                }

                                writer.WriteLine(csvLine);

                            }
                        }
                        catch (Exception ex)
                        {
                            App.LogMessage($"[ShowTotalCPUUsage] ERROR while writing CSV: {ex}");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while reading or updating ends here. A notification is posted,
                    // the CPU text shows a failure message, and the timer is stopped.
                    App.LogMessage($"[ShowTotalCPUUsage] ERROR: {ex}");

                    AddMessageToNotificationPopup("ShowTotalCPUUsage", WarningLevel.Error, System.Windows.Application.Current.TryFindResource("CPUUsage_ReadError") as string ?? "Error reading CPU usage, operation aborted.");

                    System.Windows.Application.Current.Dispatcher.Invoke(() => textBlock_usageinfo_cpu_info.Text = System.Windows.Application.Current.TryFindResource("Text_CPUUsageDetectionFailed") as string ?? "Unable to detect CPU usage!");
                    try
                    {
                        // Stop is called from the pool thread inside its own try, so a failure to
                        // stop is logged instead of escaping the task.
                        Timer_cpu.Stop();
                        App.LogMessage("[ShowTotalCPUUsage] Stopped Timer_cpu");
                    }
                    catch (Exception ex2)
                    {
                        App.LogMessage($"[ShowTotalCPUUsage] ERROR while stopping Timer_cpu: {ex2}");
                    }
                }
            });
        }
    }
}
