/*
 * Fills the PC Info, dashboard and app install tabs of the main window, and keeps them current as
 * the system changes. The hardware readers query WMI or the screen list on worker threads. They
 * write to the TextBlocks through the Dispatcher, show a localized "not available" text first and
 * replace it only when a value is found. Two DispatcherTimers drive the clock and a power scheme
 * poll that re-highlights the energy button when the scheme changes. The dark mode toggle chains
 * the title bar, popup colors, AdminBot colors and theme index updates on the UI thread, with the
 * DWM call at the bottom of that chain.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WPFLocalizeExtension.Engine;
using static IxnoVio.UpdateAdminBotDarkModeColors;


namespace IxnoVio
{
    /// <summary>
    /// Main backend of app, contains all logic for the main window and its buttons.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Displays the CPU information at the PC Info tab
        /// </summary>
        private void DisplayCPUInformationAtPCInfoTab()
        {
            // Each field starts with its localized fallback, so a missing or "Unknown" value
            // leaves the "not available" text rather than a blank or a stale value.
            txt_pc_info_hardware_cpu_nameContent.Text = System.Windows.Application.Current.TryFindResource("Text_CPUInfo_NotAvailable") as string ?? "Processor information not available";
            txt_pc_info_hardware_cpu_socketContent.Text = System.Windows.Application.Current.TryFindResource("Text_CPUSocketInfo_NotAvailable") as string ?? "Socket information not available";
            txt_pc_info_hardware_cpu_architectureContent.Text = System.Windows.Application.Current.TryFindResource("Text_CPUArchitectureInfo_NotAvailable") as string ?? "Architecture information not available";

            // The literal "Unknown" is treated like an empty value, so it is never shown as a real
            // CPU name. The same rule applies to socket and architecture below.
            if (!string.IsNullOrEmpty(_visibleData.Var_cpu_name_shown) && _visibleData.Var_cpu_name_shown != "Unknown")
            {
                txt_pc_info_hardware_cpu_nameContent.Text = _visibleData.Var_cpu_name_shown;
            }
            if (!string.IsNullOrEmpty(_visibleData.Var_cpu_socket_shown) && _visibleData.Var_cpu_socket_shown != "Unknown")
            {
                txt_pc_info_hardware_cpu_socketContent.Text = _visibleData.Var_cpu_socket_shown;
            }
            if (!string.IsNullOrEmpty(_visibleData.Var_cpu_arch_shown) && _visibleData.Var_cpu_arch_shown != "Unknown")
            {
                txt_pc_info_hardware_cpu_architectureContent.Text = _visibleData.Var_cpu_arch_shown;
            }
        }


        /// <summary>
        /// Async task to display the RAM information in the PC Info tab
        /// </summary>
        private async Task DisplayRAMInformationAsync()
        {
            // Localized message placeholders
            string textLoading = System.Windows.Application.Current.TryFindResource("Text_RAMInfo_Loading") as string ?? "Loading RAM information...";
            // Every text is read from the resources before Task.Run, so the worker thread only
            // formats strings. Each lookup falls back to the English literal when the key is
            // missing.
            string textNotAvailable = System.Windows.Application.Current.TryFindResource("Text_RAMInfo_NotAvailable") as string ?? "RAM information not available";
            // The format strings take positional arguments: module uses {0} for the counter,
            // size/speed uses {0} GB and {1} MHz, and the form factor line uses {0}, {1} and {2}.
            // A localized resource must keep the same placeholders or string.Format throws, which
            // lands in the outer catch.
            string textModuleFmt = System.Windows.Application.Current.TryFindResource("Text_RAMInfo_Module") as string ?? "Module {0}";
            string textSizeSpeedFmt = System.Windows.Application.Current.TryFindResource("Text_RAMInfo_SizeSpeed") as string ?? "Size: {0} GB, Speed: {1} MHz";
            string textManufacturerModelFmt = System.Windows.Application.Current.TryFindResource("Text_RAMInfo_ManufacturerModel") as string ?? "Manufacturer: {0}, Model: {1}";
            string textFormFactorSlotSerialFmt = System.Windows.Application.Current.TryFindResource("Text_RAMInfo_FormFactorSlotSerial") as string ?? "Form factor: {0}, Slot: {1}, Serial number: {2}";
            string textWarningUnreadable = System.Windows.Application.Current.TryFindResource("Text_RAMInfo_WarningUnreadable") as string ?? "Note: Some RAM information could not be read.";

            // Show localized loading message
            await this.Dispatcher.InvokeAsync(() =>
            {
                // The loading text is set on the UI thread before the WMI query starts, so it
                // stays visible for the length of the query.
                txt_pc_info_hardware_ramContent.Text = textLoading;
            });

            App.LogMessage("[DisplayRAMInformationAsync] Start task");
            try
            {
                // The tuple carries the text together with whether any module was found. That lets
                // the caller choose between the joined text and the "not available" message
                // without parsing the string.
                var result = await Task.Run(() =>
                {
                    var sb = new System.Text.StringBuilder();
                    bool hasWarning = false;
                    int moduleCounter = 1;

                    // Only the seven properties read below are selected. Reading any other
                    // property from these objects would fail.
                    using (var searcher = new ManagementObjectSearcher("SELECT Capacity, Speed, Manufacturer, PartNumber, FormFactor, DeviceLocator, SerialNumber FROM Win32_PhysicalMemory"))
                    {
                        using (var results = searcher.Get())
                        {
                            // The results are copied to a list so the count is known up front. The
                            // count decides whether a module gets a trailing blank line.
                            var ramModules = results.Cast<ManagementObject>().ToList();
                            int ramModuleCount = ramModules.Count;

                            // With no modules the tuple reports HasModules false, and the caller
                            // shows textNotAvailable and logs an error.
                            if (ramModuleCount == 0)
                            {
                                return (Result: string.Empty, HasModules: false, Warning: false);
                            }

                            foreach (ManagementObject ramModule in ramModules)
                            {
                                // Each ManagementObject is disposed after its properties are read,
                                // whether or not reading them throws.
                                using (ramModule)
                                {
                                    try
                                    {
                                        var capacityObj = ramModule["Capacity"];
                                        var speedObj = ramModule["Speed"];
                                        var manufacturerObj = ramModule["Manufacturer"];
                                        var partNumberObj = ramModule["PartNumber"];
                                        var formFactorObj = ramModule["FormFactor"];
                                        var locatorObj = ramModule["DeviceLocator"];
                                        var serialObj = ramModule["SerialNumber"];

                                        // moduleCounter only advances after a module is appended
                                        // successfully. A module whose properties throw is left
                                        // out, and the next module takes its number.
                                        string moduleString = string.Format(textModuleFmt, moduleCounter) + "\n";
                                        string sizeSpeedString = string.Empty;

                                        // The size/speed line needs both values; if either is
                                        // null, the whole line is omitted rather than printed half
                                        // empty.
                                        if (capacityObj != null && speedObj != null)
                                        {
                                            // Capacity is in bytes and is divided by 1024³ to give
                                            // binary gigabytes, rounded to two decimals. For
                                            // example, 17179869184 bytes gives 16, and 4294967296
                                            // bytes gives 4.
                                            double ramSize = Math.Round(Convert.ToUInt64(capacityObj) / (1024.0 * 1024 * 1024), 2);
                                            uint ramSpeed = Convert.ToUInt32(speedObj);
                                            sizeSpeedString = string.Format(textSizeSpeedFmt, ramSize, ramSpeed) + "\n";
                                        }

                                        moduleString += sizeSpeedString;

                                        // The manufacturer line appears when at least one of the
                                        // two values exists. The missing one is printed as an
                                        // empty string.
                                        if (manufacturerObj != null || partNumberObj != null)
                                        {
                                            string manufacturer = manufacturerObj?.ToString() ?? "";
                                            string partNumber = partNumberObj?.ToString() ?? "";
                                            moduleString += string.Format(textManufacturerModelFmt, manufacturer, partNumber) + "\n";
                                        }

                                        if (formFactorObj != null || locatorObj != null || serialObj != null)
                                        {
                                            string formFactor = formFactorObj?.ToString() ?? "";
                                            string locator = locatorObj?.ToString() ?? "";
                                            string serial = serialObj?.ToString() ?? "";
                                            // FormFactor is printed as the raw value WMI returns,
                                            // with no mapping to a name. This last line has no
                                            // newline of its own.
                                            moduleString += string.Format(textFormFactorSlotSerialFmt, formFactor, locator, serial);
                                        }

                                        // A blank-line separator is added between modules but not
                                        // after the last one. For example, with 2 modules, module
                                        // 1 gets it (1 < 2) and module 2 does not.
                                        if (moduleCounter < ramModuleCount)
                                        {
                                            moduleString += "\n";
                                        }

                                        sb.Append(moduleString);
                                        moduleCounter++;
                                    }
                                    catch (ManagementException ex)
                                    {
                                        // Property failures are caught per module, so one bad
                                        // module does not stop the others from being listed. The
                                        // flag adds a note at the end of the text.
                                        hasWarning = true;
                                        App.LogMessage($"[DisplayRAMInformationAsync] WARNING: Failed to retrieve some properties for RAM module {moduleCounter}: {ex.Message}");
                                    }
                                }
                            }

                            if (hasWarning)
                            {
                                // The note follows the last module directly, with no newline
                                // before it. If every module failed, the text is just this note
                                // and HasModules is still true.
                                sb.Append(textWarningUnreadable);
                            }

                            return (Result: sb.ToString(), HasModules: true, Warning: hasWarning);
                        }
                    }
                });

                string ramResultText = result.Result;
                bool hasModules = result.HasModules;

                await this.Dispatcher.InvokeAsync(() =>
                {
                    // This runs on the UI thread because the TextBlock can only be changed there.
                    txt_pc_info_hardware_ramContent.Text = hasModules ? ramResultText : textNotAvailable;
                });

                if (!hasModules)
                {
                    App.LogMessage("[DisplayRAMInformationAsync] ERROR: No RAM modules detected");
                }

                // The shown text is logged with newlines replaced by a marker, so the whole RAM
                // listing fits on one log line.
                App.LogMessage("[DisplayRAMInformationAsync] " + txt_pc_info_hardware_ramContent.Text.Replace("\r\n", " [newline] ").Replace("\n", " [newline] "));
                App.LogMessage("[DisplayRAMInformationAsync] Successfully finished");

            }
            catch (Exception ex)
            {
                // Any failure outside the per-module catch, such as a failed WMI query or a format
                // error, ends here. The field falls back to the "not available" text.
                App.LogMessage("[DisplayRAMInformationAsync] ERROR: " + (ex?.ToString()));
                await this.Dispatcher.InvokeAsync(() =>
                {
                    txt_pc_info_hardware_ramContent.Text = textNotAvailable;
                });
            }
        }



        /// <summary>
        /// Async task to display the baseboard information in the PC Info tab
        /// </summary>
        private async Task DisplayBaseboardInformationAsync()
        {
            string baseboardNotAvailable = System.Windows.Application.Current.TryFindResource("Text_Baseboard_NotAvailable") as string ?? "Baseboard information not available";
            string uefiNotAvailable = System.Windows.Application.Current.TryFindResource("Text_UEFI_NotAvailable") as string ?? "UEFI information not available";

            // Both fields show "not available" up front. A failed or empty lookup therefore leaves
            // that text in place without any extra handling.
            await this.Dispatcher.InvokeAsync(() =>
            {
                txt_pc_info_hardware_baseboard_nameContent.Text = baseboardNotAvailable;
                txt_pc_info_hardware_baseboard_biosContent.Text = uefiNotAvailable;
            });

            App.LogMessage("[DisplayBaseboardInformationAsync] Start task");
            // The board name and the firmware version sit in separate try blocks. A failure in the
            // first lookup does not stop the second.
            try
            {
                string baseboardName = await Task.Run(() =>
                {
                    using var searcher = new ManagementObjectSearcher("SELECT Product FROM Win32_BaseBoard");
                    using var results = searcher.Get();
                    // The first board entry with a non-empty Product wins, and later entries are
                    // ignored. An empty string means no usable entry was found.
                    foreach (ManagementObject result in results.Cast<ManagementObject>())
                    {
                        using (result)
                        {
                            var product = result["Product"];
                            if (!string.IsNullOrEmpty(product?.ToString()))
                            {
                                return product.ToString();
                            }
                        }
                    }
                    return string.Empty;
                });

                await this.Dispatcher.InvokeAsync(() =>
                {
                    // An empty name maps back to the "not available" text instead of blanking the
                    // field.
                    txt_pc_info_hardware_baseboard_nameContent.Text = string.IsNullOrEmpty(baseboardName) ? baseboardNotAvailable : baseboardName;
                });

                App.LogMessage("[DisplayBaseboardInformationAsync] baseboard_name: " + baseboardName);

            }
            catch (Exception ex)
            {
                App.LogMessage("[DisplayBaseboardInformationAsync] ERROR: " + (ex?.ToString()));
            }

            try
            {
                // This uses the same first-non-empty scan as the board name, applied to the SMBIOS
                // firmware version.
                string uefiVersion = await Task.Run(() =>
                {
                    using var searcher = new ManagementObjectSearcher("SELECT SMBIOSBIOSVersion FROM Win32_BIOS");
                    using var results = searcher.Get();
                    foreach (ManagementObject result in results.Cast<ManagementObject>())
                    {
                        using (result)
                        {
                            var version = result["SMBIOSBIOSVersion"];
                            if (!string.IsNullOrEmpty(version?.ToString()))
                            {
                                return version.ToString();
                            }
                        }
                    }
                    return string.Empty;
                });

                await this.Dispatcher.InvokeAsync(() =>
                {
                    txt_pc_info_hardware_baseboard_biosContent.Text = string.IsNullOrEmpty(uefiVersion) ? uefiNotAvailable : uefiVersion;
                });

                App.LogMessage("[DisplayBaseboardInformationAsync] baseboard_bios: " + uefiVersion);
            }
            catch (Exception ex)
            {
                App.LogMessage("[DisplayBaseboardInformationAsync] ERROR: " + (ex?.ToString()));
            }

            // This final message is logged even when one or both lookups failed, because each
            // failure is caught inside its own block.
            App.LogMessage("[DisplayBaseboardInformationAsync] Successfully finished");
        }



        /// <summary>
        /// Async task to display the graphics information in the PC Info tab
        /// </summary>
        private async Task DisplayGraphicsInformationAsync()
        {
            string gpuInfoNA = System.Windows.Application.Current.TryFindResource("Text_GPUInfo_NotAvailable") as string ?? "Graphics card information not available";
            string displayInfoNA = System.Windows.Application.Current.TryFindResource("Text_DisplayInfo_NotAvailable") as string ?? "Monitor information not available";

            await this.Dispatcher.InvokeAsync(() =>
            {
                txt_pc_info_hardware_gpu_nameContent.Text = gpuInfoNA;
                txtDisplayResContent.Text = displayInfoNA;
            });

            App.LogMessage("[DisplayGraphicsInformationAsync] Start tasks gpu_name and txtDisplayResContent");
            try
            {
                // The worker catches its own WMI errors and returns an empty string. An empty
                // result then shows the "not available" text instead of reaching the outer catch.
                string gpuName = await Task.Run(() =>
                {
                    try
                    {
                        using var searcher = new ManagementObjectSearcher("SELECT Name FROM Win32_VideoController");
                        using var results = searcher.Get();
                        foreach (ManagementObject result in results.Cast<ManagementObject>())
                        {
                            using (result)
                            {
                                // Every adapter name is logged before filtering, so adapters that
                                // are skipped can still be seen in the log.
                                var name = result["Name"]?.ToString() ?? string.Empty;
                                App.LogMessage("[DisplayGraphicsInformationAsync] Found adapter: " + name);

                                // Only names containing one of these three case-sensitive
                                // substrings are accepted, and the first match is returned. If all
                                // adapters fail the test, the result is empty.
                                if (name.Contains("NVIDIA") || name.Contains("AMD") || name.Contains("Intel"))
                                {
                                    return name;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        App.LogMessage("[DisplayGraphicsInformationAsync] Exception during WMI query: " + (ex?.ToString()));
                    }

                    return string.Empty;
                });

                await this.Dispatcher.InvokeAsync(() =>
                {
                    txt_pc_info_hardware_gpu_nameContent.Text = string.IsNullOrEmpty(gpuName) ? gpuInfoNA : gpuName;
                });

                if (!string.IsNullOrEmpty(gpuName))
                {
                    App.LogMessage("[DisplayGraphicsInformationAsync] gpu_name: " + gpuName);
                    App.LogMessage("[DisplayGraphicsInformationAsync] gpu_name task successfully finished");
                }
                else
                {
                    App.LogMessage("[DisplayGraphicsInformationAsync] WARNING: No physical GPU detected – result is empty or virtual adapter");
                }
            }
            catch (Exception ex)
            {
                App.LogMessage("[DisplayGraphicsInformationAsync] ERROR: While retrieving gpu_name: " + (ex?.ToString()));
            }

            try
            {
                // Each screen becomes one line, numbered from 1 in the order AllScreens returns
                // them. Bounds gives the pixel width and height.
                string displayInfo = await Task.Run(() =>
                {
                    int screenCounter = 1;
                    var displayList = new List<string>();
                    foreach (var screen in System.Windows.Forms.Screen.AllScreens)
                    {
                        int displayHorizontalResolution = screen.Bounds.Width;
                        int displayVerticalResolution = screen.Bounds.Height;

                        // The format takes {0} for the monitor number, {1} for the width and {2}
                        // for the height. For example, the second screen at 2560×1440 gives
                        // "Monitor 2 - 2560 x 1440".
                        string monitorInfoFormat = System.Windows.Application.Current.TryFindResource("Text_MonitorResolution") as string ?? "Monitor {0} - {1} x {2}";
                        displayList.Add(string.Format(monitorInfoFormat, screenCounter, displayHorizontalResolution, displayVerticalResolution));

                        screenCounter += 1;
                    }

                    // With no screens the joined string is empty, which the next step turns into
                    // the "not available" text.
                    return string.Join("\n", displayList);
                });

                await this.Dispatcher.InvokeAsync(() =>
                {
                    txtDisplayResContent.Text = string.IsNullOrEmpty(displayInfo) ? displayInfoNA : displayInfo;
                });

                App.LogMessage("[DisplayGraphicsInformationAsync] " + displayInfo.Replace("\r\n", " [newline] ").Replace("\n", " [newline] "));
                App.LogMessage("[DisplayGraphicsInformationAsync] txtDisplayResContent task successfully finished");
            }
            catch (Exception ex)
            {
                App.LogMessage("[DisplayGraphicsInformationAsync] ERROR: While doing task txtDisplayResContent: " + (ex?.ToString()));
            }

            App.LogMessage("[DisplayGraphicsInformationAsync] Successfully finished");
        }


        /// <summary>
        /// Displays the CPU architecture at the AppDeploy tab and prepares the combobox for APP installation
        /// </summary>
        private void StartGettingTab_AppDeployContent()
        {
            // Var_cpu_arch_shown drives both the header text and which ARM entries the combo box
            // gets. The exact value "ARM64" is the only one that counts as ARM.
            string currentArchitecture = _visibleData.Var_cpu_arch_shown;
            string infoLabel = System.Windows.Application.Current.TryFindResource("Text_SystemArchitecture") as string ?? "This PC uses the {0} architecture.";
            string armPackagesInfo = System.Windows.Application.Current.TryFindResource("Text_ARMPackagesFiltered") as string ?? "ARM Packages have been hidden.";

            AppDeploy_header_infolabel_systemarch_text.Text = string.Format(infoLabel, currentArchitecture);
            if (currentArchitecture != "ARM64")
            {
                // For every other value, including an empty or "Unknown" architecture, the note
                // that ARM packages are hidden is added.
                AppDeploy_header_infolabel_systemarch_text.Text += " " + armPackagesInfo;
            }

            // The combo box is filled after the header, using the same architecture value.
            InitializeComboBox_installappsItems();
        }


        /// <summary>
        /// Generates the items for ComboBox_installapps
        /// </summary>
        private void InitializeComboBox_installappsItems()
        {
            // Each call adds items to ComboBox_installapps without clearing it first.
            string comboBoxItem_selectProgram = System.Windows.Application.Current.TryFindResource("Text_SelectProgram") as string ?? "Select program";
            ComboBoxItem comboBoxItem_selectProgram_item = new ComboBoxItem
            {
                Content = comboBoxItem_selectProgram,
                IsEnabled = false,
                Visibility = Visibility.Collapsed
            };
            // The placeholder is the first item (index 0). It is disabled and collapsed, so it
            // cannot be chosen from the list.
            ComboBox_installapps.Items.Add(comboBoxItem_selectProgram_item);

            // x64
            ComboBox_installapps.Items.Add(CreateComboBoxItem("Mozilla Firefox (x64)", "#FF5F2F"));
            // Each ARM entry is added right after its x64 counterpart, and only when the
            // architecture is exactly "ARM64". Item positions therefore differ between ARM and
            // other systems.
            if (_visibleData.Var_cpu_arch_shown == "ARM64") ComboBox_installapps.Items.Add(CreateComboBoxItem("Mozilla Firefox (ARM)", "#FF5F2F"));

            ComboBox_installapps.Items.Add(CreateComboBoxItem("Mozilla Firefox ESR (x64)", "#a33e1f"));
            if (_visibleData.Var_cpu_arch_shown == "ARM64") ComboBox_installapps.Items.Add(CreateComboBoxItem("Mozilla Firefox ESR (ARM)", "#a33e1f"));

            ComboBox_installapps.Items.Add(CreateComboBoxItem("Mozilla Thunderbird (x64)", "#15427c"));
            ComboBox_installapps.Items.Add(CreateComboBoxItem("Mozilla Thunderbird ESR (x64)", "#15427c"));

            ComboBox_installapps.Items.Add(CreateComboBoxItem("LibreOffice (x64)", "#00A500"));
            if (_visibleData.Var_cpu_arch_shown == "ARM64") ComboBox_installapps.Items.Add(CreateComboBoxItem("LibreOffice (ARM)", "#00A500"));

            ComboBox_installapps.Items.Add(CreateComboBoxItem("Notepad++ (x64)", "#38612f"));
            if (_visibleData.Var_cpu_arch_shown == "ARM64") ComboBox_installapps.Items.Add(CreateComboBoxItem("Notepad++ (ARM)", "#38612f"));

            ComboBox_installapps.Items.Add(CreateComboBoxItem("Visual Studio Code (x64)", "#0078d4"));
            if (_visibleData.Var_cpu_arch_shown == "ARM64") ComboBox_installapps.Items.Add(CreateComboBoxItem("Visual Studio Code (ARM)", "#0078d4"));

            ComboBox_installapps.Items.Add(CreateComboBoxItem("Total Commander (x64)", "#103EC5"));
            ComboBox_installapps.Items.Add(CreateComboBoxItem("Total Commander License", "#103EC5"));

            ComboBox_installapps.Items.Add(CreateComboBoxItem("Steam (x64)", "#212121"));
            ComboBox_installapps.Items.Add(CreateComboBoxItem("Epic Games Launcher (x64)", "#212121"));
            ComboBox_installapps.Items.Add(CreateComboBoxItem("Google Chrome (x64)", "#212121"));
            if (_visibleData.Var_cpu_arch_shown == "ARM64") ComboBox_installapps.Items.Add(CreateComboBoxItem("Google Chrome (ARM)", "#212121"));
        }


        /// <summary>
        /// Generates an object of class ComboBoxItem
        /// </summary>
        /// <param name="content">Text of the Combobox Item</param>
        /// <param name="color">Text color of the ComboboxItem</param>
        /// <returns></returns>
        private ComboBoxItem CreateComboBoxItem(string content, string color)
        {
            // The color string is parsed by BrushConverter, so a string it cannot parse throws
            // here.
            return new ComboBoxItem
            {
                Content = content,
                Foreground = (System.Windows.Media.Brush)new BrushConverter().ConvertFromString(color)
            };
        }



        /// <summary>
        /// Display size change at the PCInfo tab when display settings are being changed
        /// </summary>
        private async void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            App.LogMessage("[SystemEvents_DisplaySettingsChanged] Display settings changed, updating monitor info.");

            // The refresh only runs once the hardware information has been gathered the first
            // time. It reruns the whole graphics method, so the GPU query repeats along with the
            // monitor list.
            if (Var_alreadyGotHardwareInformation)
            {
                await DisplayGraphicsInformationAsync();
            }
        }


        /// <summary>
        /// Starts the timer for the time display on the dashboard
        /// </summary>
        private async void InitializeCurrentTimeTimer()
        {
            // Ticks arrive every second on the UI thread, so the handler can write the TextBlock
            // directly.
            Timer_currentTime = new System.Windows.Threading.DispatcherTimer();
            Timer_currentTime.Interval = TimeSpan.FromSeconds(1);
            Timer_currentTime.Tick += Timer_currentTime_Tick;
            Timer_currentTime.Start();

            // The first tick comes after one second. By the time the two-second wait ends and the
            // dashboard_time field is swapped for txtblock_time, the clock text is already set.
            await Task.Delay(2000);
            dashboard_time.Text = "";
            dashboard_time.Visibility = Visibility.Collapsed;
            txtblock_time.Visibility = Visibility.Visible;
        }


        /// <summary>
        /// Sets the current time, triggered by Timer_currentTime
        /// </summary>
        private void Timer_currentTime_Tick(object sender, EventArgs e)
        {
            // The 24-hour pattern always gives eight characters, for example "09:05:07".
            txtblock_time.Text = DateTime.Now.ToString("HH:mm:ss");
        }



        /// <summary>
        /// Starts the timer that monitors the current power scheme and reacts on changes.
        /// </summary>
        private async void StartPowerSchemeWatcher()
        {
            // The starting scheme is read before the timer starts, so the first tick compares
            // against the real current scheme and does not count it as a change.
            var initialScheme = await Task.Run(() => GetEnergySettingsHelper.GetCurrentPowerScheme());
            lastPowerScheme = initialScheme;

            Timer_PowerScheme = new System.Windows.Threading.DispatcherTimer();
            // A three-second interval means a scheme change shows up on the dashboard within about
            // three seconds.
            Timer_PowerScheme.Interval = TimeSpan.FromSeconds(3);
            Timer_PowerScheme.Tick += PowerSchemeTimer_Tick;
            Timer_PowerScheme.Start();
        }


        /// <summary>
        /// Is triggered at every tick of Timer_PowerScheme to check for changes of the power scheme and react if this has happened.
        /// </summary>
        private async void PowerSchemeTimer_Tick(object sender, EventArgs e)
        {
            // The handler is async void, and the timer keeps ticking during the await. This flag
            // skips a tick while an earlier check is still running, so two reads never overlap.
            if (_isCheckingPowerScheme)
            {
                return;
            }

            _isCheckingPowerScheme = true;

            try
            {
                string currentScheme = await Task.Run(() => GetEnergySettingsHelper.GetCurrentPowerScheme());

                // An empty or null result stops the timer for good. Nothing in this method starts
                // it again, so the dashboard no longer tracks scheme changes after that.
                if (string.IsNullOrEmpty(currentScheme))
                {
                    App.LogMessage("[PowerSchemeTimer_Tick] Failed to retrieve current power scheme. Stopping Timer_PowerScheme.");
                    Timer_PowerScheme.Stop();
                    return;
                }

                // The button is re-highlighted only when the scheme differs from the last one
                // stored, so unchanged polls do no UI work.
                if (currentScheme != lastPowerScheme)
                {
                    lastPowerScheme = currentScheme;
                    App.LogMessage("[PowerSchemeTimer_Tick] Power scheme changed to " + lastPowerScheme + ", highlighting the correct button at dashboard");
                    HighlightCurrentEnergyMode();
                }
            }
            catch (Exception ex)
            {
                App.LogMessage("[PowerSchemeTimer_Tick] Error: " + ex.Message);
            }
            finally
            {
                // The flag is reset in finally, so an exception or the early return after Stop
                // cannot leave later ticks skipped forever.
                _isCheckingPowerScheme = false;
            }
        }


        /// <summary>
        /// Restarts IxnoVio with the arguments it was launched with.
        /// </summary>
        public void RestartProgram()
        {
            // Element 0 of the command-line arguments is the program path, and it is used only to
            // find the directory holding the executables. The rest are joined with single spaces
            // and passed on unchanged.
            string filePath = System.Environment.GetCommandLineArgs()[0];
            string exeFilePath = Path.Combine(Path.GetDirectoryName(filePath), "IxnoVio.exe");
            string Var_argumentsToApply = string.Join(" ", Environment.GetCommandLineArgs().Skip(1));

            // This is a substring match on the joined argument string. When it matches, the
            // logging executable is preferred and IxnoVio.exe is the fallback. Every branch ends
            // this process with exit code 0 right after starting the new one.
            if (Var_argumentsToApply.Contains("/logging"))
            {
                string exeLoggingPath = Path.Combine(Path.GetDirectoryName(filePath), "IxnoVio_Logging.exe");
                if (File.Exists(exeLoggingPath))
                {
                    App.LogMessage("[RestartProgram] Restarting with arguments " + Var_argumentsToApply);
                    Process.Start(exeLoggingPath, Var_argumentsToApply);
                    Environment.Exit(0);
                }
                else
                {
                    App.LogMessage("[RestartProgram] Could not find file " + exeLoggingPath + " -> restarting without logging");
                    Process.Start(exeFilePath, Var_argumentsToApply);
                    Environment.Exit(0);
                }
            }
            else
            {
                App.LogMessage("[RestartProgram] Restarting with arguments " + Var_argumentsToApply);
                Process.Start(exeFilePath, Var_argumentsToApply);
                Environment.Exit(0);
            }
        }


        /// <summary>
        /// Toggles dark mode in the app
        /// </summary>
        /// <param name="ExecuteUpdateThemeColors">If the theme colors should also be updated</param>
        /// <returns></returns>
        private Task ToggleDarkModeInAppAsync(bool ExecuteUpdateThemeColors)
        {
            // The returned Task completes when ToggleDarkModeInApp returns to the dispatcher.
            // Because that method is async void, this happens at its first await, before the
            // delayed UpdateThemeColors call has run.
            return System.Windows.Application.Current.Dispatcher.InvokeAsync(() => ToggleDarkModeInApp(ExecuteUpdateThemeColors)).Task;
        }


        /// <summary>
        /// Toggles dark mode in the app
        /// </summary>
        private async void ToggleDarkModeInApp(bool ExecuteUpdateThemeColors)
        {
            // Set DarkModeEnabled in App.xaml.cs
            App.Instance.DarkModeEnabled = App.Instance.GetCurrentDarkModeSetting();
            // Update texts at Setting Tab
            SetDarkModeInfoTexts();

            // APPLY THEME COLORS AND DARK MODE
            string Var_AppTheme = IniFileHandler.Var_AppTheme;
            // Set Background of your App Title Bar
            UpdateTitleBarColors(Var_AppTheme);

            // SET dark/light MODE
            if (App.Instance.DarkModeEnabled)
            {
                // The title bar and system menu are switched before the popup colors, which are
                // set inline for each mode. UpdateMessagePopupFontColor runs after the background
                // is changed.
                SetTitleBarDarkMode();
                EnableDarkSystemMenu();

                // Set Background and border of popup message
                MessagePopup_border.Background = (System.Windows.Media.Brush)new BrushConverter().ConvertFrom("#1F2021");
                MessagePopup_label_NotificationNumber.Foreground = System.Windows.Media.Brushes.White;
                MessagePopup_label_spacer.BorderBrush = System.Windows.Media.Brushes.White;
                UpdateMessagePopupFontColor();

                // The AdminBot colors are refreshed in both branches, but only when the bot is
                // enabled.
                if (App.Var_AdmiBotEnabled) ToggleAdminBotDarkMode();
            }
            else
            {
                // In light mode the popup number label and spacer share one color string, each
                // given its own new SolidColorBrush.
                SetTitleBarLightMode();
                EnableLightSystemMenu();

                // Set Background and border of popup message
                MessagePopup_border.Background = (System.Windows.Media.Brush)new BrushConverter().ConvertFrom("#F2FFFFFF");
                MessagePopup_label_NotificationNumber.Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#212121"));
                MessagePopup_label_spacer.BorderBrush = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#212121"));
                UpdateMessagePopupFontColor();

                if (App.Var_AdmiBotEnabled) ToggleAdminBotDarkMode();
            }


            // Automatic theme switching runs only when the ini setting enables it. It comes after
            // DarkModeEnabled is updated, because it reads that flag.
            if (IniFileHandler.var_SwitchAppThemeOnSystemDarkModeState_enabled)
            {
                // Switch to self-defined theme: Windows 11 | Dark | Light
                // Only applied when it's a preset Windows theme, and not overwritten by the user
                ChangeBackgroundOnUserPreferenceChanged();
            }

            // After everything: If own theme is still selected, the new font colors are applied
            if (ExecuteUpdateThemeColors && Var_AppTheme == "Windows11Mica")
            {
                //Give the background time to initalize its design either with light or dark mode.
                await Task.Delay(200);
                // The theme colors are applied only when the caller asks for it and the theme is
                // "Windows11Mica". They are applied after a 200 ms delay, using the dark mode
                // state read at the top.
                UpdateThemeColors(App.Instance.DarkModeEnabled);
            }
        }


        /// <summary>
        /// Called when stackpanel Messages has loaded -> children are ready
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MessageList_Loaded(object sender, RoutedEventArgs e)
        {
            // The configured normal font size is applied to every Message already in Messages when
            // the list loads.
            foreach (Message message in Messages)
            {
                message.FontSize = _visibleData.Var_FontSizeNormalText;
            }
        }


        /// <summary>
        /// Finds a visual child of a target type (T) within a parent element by its name.
        /// </summary>
        /// <typeparam name="T">The type of the child element to find.</typeparam>
        /// <param name="parent">The parent <see cref="DependencyObject"/> to search within.</param>
        /// <param name="childName">The name of the child element to find.</param>
        /// <returns>The found child of type T or null if not found.</returns>
        private T FindVisualChild<T>(DependencyObject parent, string childName) where T : FrameworkElement
        {
            // A null parent returns null at once, which also ends recursion on a branch with no
            // parent.
            if (parent == null) return null;

            // The search is depth first: each child is tested, then its subtree is searched before
            // the next sibling. The first element found whose Name matches exactly
            // (case-sensitive) is returned.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T element && element.Name == childName)
                {
                    return element;
                }
                var foundChild = FindVisualChild<T>(child, childName);
                if (foundChild != null) return foundChild;
            }
            return null;
        }



        /// <summary>
        /// Switch to self-defined theme: Windows 11 | Dark | Light, only applied when it's a preset Windows theme and not overwritten by the user.
        /// </summary>
        private void ChangeBackgroundOnUserPreferenceChanged()
        {
            // Theme index 16 is left alone, so the automatic switch never overwrites that setting.
            if (IniFileHandler.Var_ThemeIndex != 16)
            {
                // The Windows 11 name check comes first, so on Windows 11 the Windows11 theme is
                // chosen whatever the dark mode state. Only on other systems does DarkModeEnabled
                // choose between Dark and Light.
                if (App.Instance.Var_WindowsVersionName.StartsWith("Microsoft Windows 11"))
                {
                    // Theme
                    iniFileHandler.SetThemeIndex((int)VisibleData.ColorThemes.Windows11);
                }
                else if (App.Instance.DarkModeEnabled)
                {
                    // Theme
                    iniFileHandler.SetThemeIndex((int)VisibleData.ColorThemes.Dark);
                }
                else
                {
                    // Theme
                    iniFileHandler.SetThemeIndex((int)VisibleData.ColorThemes.Light);
                }
            }
        }


        /// <summary>
        /// Sets the titlebar to dark mode if OS Build >= 22000 (Windows 11)
        /// </summary>
        private void SetTitleBarDarkMode()
        {
            // Builds below 22000 are only logged and left alone, so the title bar keeps its
            // default look there.
            if (App.Instance.Var_WindowsVersionBuild >= 22000)
            {
                App.LogMessage("[SetTitleBarDarkMode] Set TitleBar to dark mode");
                UseImmersiveDarkMode(new System.Windows.Interop.WindowInteropHelper(this).Handle, true);
            }
            else
            {
                App.LogMessage("[SetTitleBarDarkMode] Skipping TitleBar change because os build is " + App.Instance.Var_WindowsVersionBuild.ToString() + " and <= 22000");
            }
        }


        /// <summary>
        /// Sets the titlebar to light mode if OS Build >= 22000 (Windows 11)
        /// </summary>
        private void SetTitleBarLightMode()
        {
            if (App.Instance.Var_WindowsVersionBuild >= 22000)
            {
                App.LogMessage("[SetTitleBarLightMode] Set TitleBar to light mode");
                // This mirrors SetTitleBarDarkMode and passes false to set the title bar attribute
                // back to light.
                UseImmersiveDarkMode(new System.Windows.Interop.WindowInteropHelper(this).Handle, false);
            }
            else
            {
                App.LogMessage("[SetTitleBarLightMode] Skipping TitleBar change because os build is " + App.Instance.Var_WindowsVersionBuild.ToString() + " and <= 22000");
            }
        }


        /// <summary>
        /// Sets text of dark mode button and info at settings tab.
        /// </summary>
        private void SetDarkModeInfoTexts()
        {
            // Both the button text and the info label follow App.Instance.DarkModeEnabled. The
            // button offers the opposite action of the current state.
            if (App.Instance.DarkModeEnabled)
            {
                Button_pcsettings_change_darkmode_text.Text = System.Windows.Application.Current.TryFindResource("Text_DarkMode_Disable") as string ?? "🌓 Disable";
                txt_pcinfo_darkmodeinfoContent.Text = System.Windows.Application.Current.TryFindResource("Text_Enabled") as string ?? "Enabled";
            }
            else
            {
                Button_pcsettings_change_darkmode_text.Text = System.Windows.Application.Current.TryFindResource("Text_DarkMode_Enable") as string ?? "🌓 Enable";
                txt_pcinfo_darkmodeinfoContent.Text = System.Windows.Application.Current.TryFindResource("Text_Disabled") as string ?? "Disabled";
            }
        }


        /// <summary>
        /// Applies the titlebar color
        /// </summary>
        /// <param name="handle">Handle of the target window</param>
        /// <param name="enabled"></param>
        /// <returns></returns>
        private static bool UseImmersiveDarkMode(IntPtr handle, bool enabled)
        {
            // Builds below 17763 return false without calling DWM. From 17763 the older attribute
            // is used, and from 18985 the newer one. When called from the two title bar methods
            // here, which need build 22000 or higher, the newer attribute is always the one
            // chosen.
            if (App.Instance.Var_WindowsVersionBuild >= 17763)
            {
                var attribute = DWMWA_USE_IMMERSIVE_DARK_MODE_BEFORE_20H1;
                if (App.Instance.Var_WindowsVersionBuild >= 18985)
                {
                    attribute = DWMWA_USE_IMMERSIVE_DARK_MODE;
                }
                int useImmersiveDarkMode = enabled ? 1 : 0;
                // The attribute value is a 4-byte int, 1 for dark and 0 for light. The method
                // returns true only when DwmSetWindowAttribute returns 0 (S_OK).
                return DwmSetWindowAttribute(handle, (int)attribute, ref useImmersiveDarkMode, sizeof(int)) == 0;
            }
            return false;
        }

    }
}
