/*
 * Gathers machine and runtime details for the PC info tab and fetches a short online message file
 * for the notification popup. GetOnlineMessages is gated by the online-services setting, dev mode
 * and an internet check, and re-downloads a cached message file at most every ten minutes; its
 * notification links open the changelog and known-issues handlers defined here. Processor data
 * flows in two stages: the WMI readers store name, socket and architecture in _visibleData, and
 * DisplayCPUInformationAtPCInfoTab later copies valid values into the tab's text blocks.
 * StartGettingPCInfoTabContent runs the tab's display steps once, in a fixed order, on the
 * window's thread.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

using IxnoVio;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Runtime.CompilerServices;

namespace IxnoVio
{
    public partial class MainWindow : Window
    {
        #region Get Online Messages

        /// <summary>
        /// Decides which notification to show from four gates checked in turn: online services
        /// enabled, dev mode off, internet reachable, then cache age. Whatever the outcome, it adds
        /// at least one "OnlineMessage" entry and logs it. The refresh button is disabled for the
        /// whole run, so a second run cannot start from it while one is in progress.
        /// </summary>
        private async Task GetOnlineMessages()
        {
            App.LogMessage($"[GetOnlineMessages] Beginning");

            // All UI element access goes through Dispatcher.Invoke so it runs on the window's
            // thread, whichever thread an await resumes on.
            this.Dispatcher.Invoke(() =>
            {
                Button_border_bottom_updatemessage.IsEnabled = false;
            });
            
            if (IniFileHandler.var_online_services_enabled == true)
            {
                if (!App.Var_DevModeEnabled)
                {

                    // Runs before any cache logic, so without internet even a fresh cached file is
                    // not shown; only the no-connection notice appears.
                    if (await GetHardwareInformationHelper.IsInternetAvailable())
                    {
                        DateTime now = DateTime.Now;
                        string url = "https://downloads.example/IxnoVio/online_message?version=" + _visibleData.CurrentAppVersionStable;
                        // LTS builds replace the whole URL and take the version from App instead
                        // of _visibleData.
                        if (App.LTS_Release) { url = "https://downloads.example/IxnoVio/LTS/online_message_LTS?version=" + App.CurrentAppVersionStable; }
                        // Relative path, so the cache folder lands under the process's current
                        // working directory, not necessarily beside the executable.
                        string messageInfoFilePath = ".\\Cache\\online_message";
                        // Interval in seconds: 600 s is the ten minutes named in the skip log
                        // message.
                        int redownloadinterval = 600;

                        DateTime lastModified;
                        // A missing file falls back to now, giving an age of zero; the
                        // !File.Exists test below still forces the download in that case.
                        lastModified = File.Exists(messageInfoFilePath) ? File.GetLastWriteTime(messageInfoFilePath) : now;
                        string lastWriteTimeOnlyTime = lastModified.ToString("HH:mm");
                        // The folder must exist before File.WriteAllBytes, which does not create
                        // directories.
                        if (!Directory.Exists(".\\Cache"))
                        {
                            Directory.CreateDirectory(".\\Cache");
                        }

                        now = DateTime.Now;
                        string Testoutput = now.ToString("dd.MM.yyyy HH:mm");

                        // Example: file written at 14:00, now 14:05, age 300 s, so the cache is
                        // used; at 14:11 the age is 660 s > 600, so it is downloaded again.
                        if (!File.Exists(messageInfoFilePath) || (now - lastModified).TotalSeconds > redownloadinterval)
                        {
                            App.LogMessage($"[GetOnlineMessages] Trying to download online messages file");

                            try
                            {
                                using (var client = new HttpClient())
                                {
                                    // On a timeout HttpClient throws TaskCanceledException, which
                                    // has its own catch below with a timeout-specific message.
                                    client.Timeout = TimeSpan.FromSeconds(10);
                                    byte[] fileBytes = await client.GetByteArrayAsync(url);
                                    // The raw bytes are saved first and then read back as text, so
                                    // the cache file and the shown text match, and the write time
                                    // drives the next interval check.
                                    File.WriteAllBytes(messageInfoFilePath, fileBytes);
                                }

                                string fileContent = File.ReadAllText(messageInfoFilePath);

                                // Two entries are added in this order: the known-issues link, then
                                // the message text with the changelog link. The cached branch
                                // below adds the same pair.
                                this.Dispatcher.Invoke(() =>
                                {
                                    AddMessageWithLinkToNotificationPopup("OnlineMessage", WarningLevel.Info, (string)(Application.Current.TryFindResource("Text_KnownIssues_Notification") ?? "Known issues and their resolution status can be viewed here."),
                                        (string)(Application.Current.TryFindResource("Text_KnownIssues_Button") ?? "View known issues"),
                                        OpenKnownIssuesWindow);

                                    // The downloaded text is a format argument, not part of the
                                    // format string, so braces inside it are printed as they are.
                                    AddMessageWithLinkToNotificationPopup("OnlineMessage", WarningLevel.Info, string.Format((string)(Application.Current.TryFindResource("Text_Changelog_Notification_Line1") ?? "[Download successful]") + "\n{0}\n\n" + ((string)(Application.Current.TryFindResource("Text_Changelog_Notification_Line3") ?? "You can view the changes for the current release version in the online changelog.")), fileContent),
                                    (string)(Application.Current.TryFindResource("Text_Changelog_Button") ?? "View IxnoVio changelog"),
                                    OpenChangeLogWindow);
                                });

                                // Line breaks are flattened to " [newline] " so the whole message
                                // fits on one log line.
                                App.LogMessage($"[GetOnlineMessages] " + fileContent.Replace("\r\n", " [newline] ").Replace("\n", " [newline] "));
                            }
                            catch (HttpRequestException e)
                            {
                                {
                                    // Each catch returns early and re-enables the button itself,
                                    // because the final re-enable at the end of the method is
                                    // skipped by the return.
                                    var errorMessage = (string)(Application.Current.TryFindResource("Text_OnlineMessage_NetworkError") ?? "Error downloading online messages (network error)");
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        AddMessageToNotificationPopup("OnlineMessage", WarningLevel.Error, errorMessage);
                                    });
                                    App.LogMessage($"[GetOnlineMessages] ERROR while downloading online messages (Network Error): {e}");
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        Button_border_bottom_updatemessage.IsEnabled = true;
                                    });
                                    return;
                                }
                            }
                            catch (IOException e)
                            {
                                {
                                    var errorMessage = (string)(Application.Current.TryFindResource("Text_OnlineMessage_FileAccessError") ?? "Error accessing file for online messages");
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        AddMessageToNotificationPopup("OnlineMessage", WarningLevel.Error, errorMessage);
                                    });
                                    App.LogMessage($"[GetOnlineMessages] ERROR while accessing the file for online messages: {e}");
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        Button_border_bottom_updatemessage.IsEnabled = true;
                                    });
                                    return;
                                }
                            }
                            catch (TaskCanceledException)
                            {
                                {
                                    // The exception object is not logged here; only a fixed
                                    // timeout line is written.
                                    var errorMessage = (string)(Application.Current.TryFindResource("Text_OnlineMessage_Timeout") ?? "Error downloading online messages (timeout)");
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        AddMessageToNotificationPopup("OnlineMessage", WarningLevel.Error, errorMessage);
                                    });
                                    App.LogMessage($"[GetOnlineMessages] ERROR: Timeout while downloading online messages");
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        Button_border_bottom_updatemessage.IsEnabled = true;
                                    });
                                    return;
                                }
                            }
                            catch (Exception e)
                            {
                                {
                                    // Catches anything the specific handlers miss, e.g.
                                    // UnauthorizedAccessException when the cache folder is not
                                    // writable, since it is not an IOException.
                                    var errorMessage = (string)(Application.Current.TryFindResource("Text_OnlineMessage_GenericError") ?? "Error downloading online messages (general error)");
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        AddMessageToNotificationPopup("OnlineMessage", WarningLevel.Error, errorMessage);
                                    });
                                    App.LogMessage($"[GetOnlineMessages] ERROR while downloading online messages (General Error): {e}");
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        Button_border_bottom_updatemessage.IsEnabled = true;
                                    });
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // Cache is younger than the interval, so the stored text is shown with
                            // its write time instead of downloading.
                            App.LogMessage($"[GetOnlineMessages] Skipped download because local file is up to date (interval 10 min)");

                            try
                            {
                                // The file read runs on the thread pool so the await does not
                                // block the window thread on disk access.
                                string existingFileContent = await Task.Run(() => File.ReadAllText(messageInfoFilePath));
                                this.Dispatcher.Invoke(() =>
                                {
                                    AddMessageWithLinkToNotificationPopup("OnlineMessage", WarningLevel.Info, (string)(Application.Current.TryFindResource("Text_OnlineMessage_KnownIssues") ?? "Known IxnoVio bugs and their resolution status can be found here."),
                                        (string)(Application.Current.TryFindResource("Text_OnlineMessage_ShowIssues") ?? "Show known issues"),
                                        OpenKnownIssuesWindow);

                                    // The resource template takes {0} as the HH:mm write time and
                                    // {1} as the cached text. Literal backslash-n sequences in the
                                    // resource are turned into real line breaks.
                                    AddMessageWithLinkToNotificationPopup("OnlineMessage", WarningLevel.Info, string.Format(((string)(Application.Current.TryFindResource("Text_OnlineMessage_Changelog") ?? "[Loaded message from {0}]\n{1}\n\nThe changes for the current release version can be viewed in the changelog (online).")).Replace("\\n", Environment.NewLine), lastWriteTimeOnlyTime, existingFileContent),
                                        (string)(Application.Current.TryFindResource("Text_OnlineMessage_ShowChangelog") ?? "Show IxnoVio changelog"),
                                        OpenChangeLogWindow);
                                });
                            }
                            catch (Exception ex)
                            {
                                // A failed read adds only an info entry and does not return, so
                                // execution reaches the final button re-enable.
                                this.Dispatcher.Invoke(() =>
                                {
                                    AddMessageToNotificationPopup("OnlineMessage", WarningLevel.Info, (string)(Application.Current.TryFindResource("Text_OnlineMessage_LastMsgFailed") ?? "[Error: Last message could not be opened!]"));
                                });
                                App.LogMessage("[GetOnlineMessages] ERROR while reading cached file: " + ex.ToString());
                            }
                        }
                    }
                    else
                    {
                        // No connection: only a notice is added, and the cache file is left
                        // untouched.
                        this.Dispatcher.Invoke(() =>
                        {
                            AddMessageToNotificationPopup("OnlineMessage", WarningLevel.Info, (string)(Application.Current.TryFindResource("Text_OnlineMessage_NoInternet") ?? "Cannot download online messages. The PC has no active internet connection!"));
                        });
                        App.LogMessage("[AppUpdateCheck] WARNING: PC has no working internet connection, not able to search for updates");
                    }
                }
                else
                {
                    // Dev mode skips all network and cache access and only reports that it
                    // skipped.
                    var devmodemessage = (string)(Application.Current.TryFindResource("Text_OnlineMessage_DevMode") ?? "Dev mode active, skipping download");
                    this.Dispatcher.Invoke(() =>
                    {
                        AddMessageToNotificationPopup("OnlineMessage", WarningLevel.Info, devmodemessage);
                    });
                    App.LogMessage($"[GetOnlineMessages] Dev mode active, skipping download of message file");
                }
            }
            else
            {
                // When online services are off, the notice carries a link that calls
                // EnableOnlineServices instead of just showing text.
                var onlineservicesdisabledmessage = (((Application.Current.TryFindResource("OnlineServicesDisabledMessage") as string) ?? "Online services are disabled.\\nTo use this feature, please enable the \"Online Services\" option in settings.").Replace("\\n", Environment.NewLine));
                var onlineservicesactivatelinktext = (((Application.Current.TryFindResource("OnlineServicesActivateLinkText") as string) ?? "Activate online services").Replace("\\n", Environment.NewLine));
                this.Dispatcher.Invoke(() =>
                {
                    AddMessageWithLinkToNotificationPopup("OnlineMessage", WarningLevel.Info, onlineservicesdisabledmessage,
                        onlineservicesactivatelinktext,
                        EnableOnlineServices);
                });
                App.LogMessage($"[GetOnlineMessages] Online services disabled, skipping download of message file");
            }

            // Reached by every path that does not return from a download catch block, restoring
            // the button.
            this.Dispatcher.Invoke(() =>
            {
                Button_border_bottom_updatemessage.IsEnabled = true;
            });
        }

        /// <summary>
        /// Link callback for the changelog notification. It closes the message popup, then lets
        /// GetOnlineChangelog fetch and show the changelog if online services are enabled.
        /// </summary>
        private async void OpenChangeLogWindow()
        {
            App.LogMessage($"[OpenChangeLogWindow] Opening GetOnlineChangelog");
            // The popup is closed before the await so it is not left open over the window that
            // follows.
            if (MessagePopup.IsOpen) { MessagePopup.IsOpen = false; }

            if (IniFileHandler.var_online_services_enabled == true)
            {
                GetOnlineChangelog changeLogService = new GetOnlineChangelog();
                // The method is async void, so an exception escaping it would reach the dispatcher
                // unhandled; it is logged and shown in a message box instead.
                try
                {
                    await changeLogService.CheckAndUpdateChangelog();
                }
                catch (Exception ex)
                {
                    App.LogMessage($"[OpenChangeLogWindow] Unhandled exception: {ex}");
                    App.MessageBoxHelper.Show(ex.Message, App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                // Services can be switched off after the notification was added, so the setting is
                // checked again here. The user gets both a message box and a popup entry.
                var onlineservicesdisabledmessage = (((Application.Current.TryFindResource("OnlineServicesDisabledMessage") as string) ?? "Online services are disabled.\\nTo use this feature, please enable the \"Online Services\" option in settings.").Replace("\\n", Environment.NewLine));
                App.MessageBoxHelper.Show(onlineservicesdisabledmessage, App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Information);
                this.Dispatcher.Invoke(() =>
                {
                    AddMessageToNotificationPopup("OpenChangeLogWindow", WarningLevel.Info, onlineservicesdisabledmessage);
                });
                App.LogMessage($"[OpenChangeLogWindow] Online services disabled, skipping download of changelog");
            }
        }

        /// <summary>
        /// Same flow as OpenChangeLogWindow, but with GetOnlineKnownIssuesFile; the disabled branch
        /// reuses the changelog wording in its log line.
        /// </summary>
        private async void OpenKnownIssuesWindow()
        {
            App.LogMessage($"[OpenKnownIssuesWindow] Opening GetOnlineKnownIssuesFile");
            if (MessagePopup.IsOpen) { MessagePopup.IsOpen = false; }

            if (IniFileHandler.var_online_services_enabled == true)
            {
                GetOnlineKnownIssuesFile knownIssueService = new GetOnlineKnownIssuesFile();
                try
                {
                    await knownIssueService.CheckAndUpdateKnownIssuesFile();
                }
                catch (Exception ex)
                {
                    App.LogMessage($"[OpenKnownIssuesWindow] Unhandled exception: {ex}");
                    App.MessageBoxHelper.Show(ex.Message, App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                var onlineservicesdisabledmessage = (((Application.Current.TryFindResource("OnlineServicesDisabledMessage") as string) ?? "Online services are disabled.\\nTo use this feature, please enable the \"Online Services\" option in settings.").Replace("\\n", Environment.NewLine));
                App.MessageBoxHelper.Show(onlineservicesdisabledmessage, App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Information);
                this.Dispatcher.Invoke(() =>
                {
                    AddMessageToNotificationPopup("OpenKnownIssuesWindow", WarningLevel.Info, onlineservicesdisabledmessage);
                });
                App.LogMessage($"[OpenKnownIssuesWindow] Online services disabled, skipping download of changelog");
            }
        }

        #endregion

        #region Network Device Information

        /// <summary>
        /// Fills the IP text block in three steps: a wait text, then the internet check and address
        /// lookup off the window thread, then the result written in finally. The result can be the
        /// address list, a none-found text, a no-internet text or an error text.
        /// </summary>
        private async void DisplayLocalIPAddress()
        {
            string ipAddressesText = (string)(Application.Current.TryFindResource("Text_IP_Wait") ?? "⏳ Determining IP addresses, please wait!");
            try
            {
                await this.Dispatcher.InvokeAsync(() =>
                {
                    txt_ipadressinfoContent.Text = ipAddressesText;
                });

                // Without internet the adapters are not queried at all, even though local
                // addresses exist without a connection.
                bool internetAvailable = await Task.Run(() => GetHardwareInformationHelper.IsInternetAvailable());

                if (internetAvailable)
                {
                    var localIPAddresses = await Task.Run(() => GetLocalIPAddress());

                    var deviceIpPairs = localIPAddresses;
                    // One line per address, formatted as "address (interface name)". For example,
                    // an interface with two IPv4 addresses gives two lines, and one with none
                    // gives no line.
                    ipAddressesText = await Task.Run(() => string.Join("\n",
                        deviceIpPairs.SelectMany(device =>
                            device.IpAddresses.Select(ip => $"{ip} ({device.Name})")
                        )
                    ));
                    // Empty when no interface passed the filter or none had an IPv4 address.
                    if (string.IsNullOrEmpty(ipAddressesText))
                    {
                        ipAddressesText = (string)(Application.Current.TryFindResource("Text_IP_None") ?? "No IP addresses found");
                    }
                }
                else
                {
                    ipAddressesText = (string)(Application.Current.TryFindResource("Text_IP_NoInternet") ?? "No active internet connection");
                }
            }
            catch (Exception initex)
            {
                ipAddressesText = string.Format((string)(Application.Current.TryFindResource("Text_IP_Error") ?? "Error retrieving IP addresses: {0}"), initex.Message);
                App.LogMessage("[GetSysEnvInfo] Error while fetching IP addresses: " + initex.ToString());
            }
            finally
            {
                // Runs on every path, so the wait text is always replaced and the final text is
                // logged.
                await this.Dispatcher.InvokeAsync(() =>
                {
                    txt_ipadressinfoContent.Text = ipAddressesText;
                });
                App.LogMessage("[GetSysEnvInfo] Local IP addresses: " + ipAddressesText.Replace("\n", " [newline] "));
            }
        }

        /// <summary>
        /// Lists interfaces that are up and not loopback, each with its IPv4 unicast addresses.
        /// Never returns null: on an exception it logs and returns whatever was collected before
        /// the failure.
        /// </summary>
        private List<NetworkDeviceInfo> GetLocalIPAddress()
        {
            var result = new List<NetworkDeviceInfo>();

            try
            {
                // Hole alle Netzwerk-Interfaces
                var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

                // Durchsuche jedes Interface
                foreach (var ni in networkInterfaces)
                {
                    // Überprüfen, ob das Interface aktiv und kein Loopback-Interface ist
                    if (ni.OperationalStatus == OperationalStatus.Up && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    {
                        // Erstelle ein NetworkDeviceInfo-Objekt für dieses Interface
                        var deviceInfo = new NetworkDeviceInfo
                        {
                            Name = ni.Name,
                            IpAddresses = new List<string>()
                        };

                        // Hole die IP-Adressen für dieses Interface
                        foreach (var ip in ni.GetIPProperties().UnicastAddresses)
                        {
                            // Only IPv4 (InterNetwork) is kept; an interface with only IPv6
                            // addresses is still added, with an empty address list.
                            if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            {
                                deviceInfo.IpAddresses.Add(ip.Address.ToString());
                            }
                        }

                        // Füge die Geräteinformationen zur Liste hinzu
                        result.Add(deviceInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                App.LogMessage($"[GetLocalIPAddress] ERROR while getting ip address information: " + ex.ToString());
            }

            return result;
        }


        #endregion

        #region PC Info Tab

        /// <summary>
        /// Loads the PC info tab content once per window. The flag is set only after every awaited
        /// step finished, so an exception leaves it false and the next call repeats all steps.
        /// </summary>
        private async void StartGettingPCInfoTabContent()
        {
            if (!Var_alreadyGotHardwareInformation)
            {
                try
                {
                    App.LogMessage($"[PCInfoTabClicked] Start functions to get hardware information");

                    // The synchronous steps run first on the window thread; they write text blocks
                    // directly, which requires that thread.
                    GetSysHWIDs();

                    DisplayRuntimeInformation();
                    // Only copies values already stored in _visibleData by the WMI readers; if
                    // those have not run, the fallback texts stay.
                    DisplayCPUInformationAtPCInfoTab();

                    // Awaited one after another, so RAM, baseboard and graphics are filled in this
                    // fixed order.
                    await DisplayRAMInformationAsync();

                    await DisplayBaseboardInformationAsync();

                    await DisplayGraphicsInformationAsync();

                    // async void and not awaited: the IP lookup keeps running after the flag is
                    // set and handles its own errors.
                    DisplayLocalIPAddress();

                    Var_alreadyGotHardwareInformation = true;

                    App.LogMessage($"[PCInfoTabClicked] Successfully finished");
                }
                catch (Exception ex)
                {
                    App.LogMessage($"[PCInfoTabClicked] ERROR: " + ex.ToString());
                }
            }
        }

        #endregion

        #region Startup related information gathering

        /// <summary>
        /// Mirrors a theme index change into the settings combo box, but only once startup has
        /// completed; earlier changes are ignored here.
        /// </summary>
        private void IniFileHandler_ThemeIndexChanged(int ThemeIndex)
        {
            if (AppStartCompleted == true)
            {
                ComboBox_theme_settingstab.SelectedIndex = ThemeIndex;
            }
        }

        /// <summary>
        /// Reads the first Win32_Processor instance through WMI and stores architecture, name and
        /// socket in _visibleData for later display. Any exception is logged, and fields not yet
        /// written keep their earlier values.
        /// </summary>
        private void LoadStartupProcessorInformation()
        {
            App.LogMessage("[LoadStartupProcessorInformation] Start task");

            // Logical processor count from the runtime, set before the WMI query so it is filled
            // even when WMI fails.
            CPUCores = $"{Environment.ProcessorCount}";

            try
            {
                // One query fetches all three properties, so a single WMI round trip serves
                // architecture, name and socket.
                using (var searcher = new ManagementObjectSearcher("SELECT Architecture, Name, SocketDesignation FROM Win32_Processor"))
                using (var items = searcher.Get())
                {
                    foreach (var item in items.Cast<ManagementObject>())
                    {
                        // Each ManagementObject is disposed after use, along with the searcher and
                        // the result collection.
                        using (item)
                        {
                            var archObj = item["Architecture"];
                            // The pattern match requires a boxed ushort; a missing or differently
                            // typed value goes to the else branch as "Unknown".
                            if (archObj is ushort architectureCode)
                            {
                                // Codes as mapped here: 0 x86, 9 x64, 5 ARM, 12 ARM64. For
                                // example, code 9 stores "x64"; any other number stores "Unknown".
                                switch (architectureCode)
                                {
                                    case 0: _visibleData.Var_cpu_arch_shown = "x86"; break;
                                    case 9: _visibleData.Var_cpu_arch_shown = "x64"; break;
                                    case 5: _visibleData.Var_cpu_arch_shown = "ARM"; break;
                                    case 12: _visibleData.Var_cpu_arch_shown = "ARM64"; break;
                                    default: _visibleData.Var_cpu_arch_shown = "Unknown"; break;
                                }

                                App.LogMessage($"[LoadStartupProcessorInformation] Detected an " + _visibleData.Var_cpu_arch_shown + "-based system");
                            }
                            else
                            {
                                _visibleData.Var_cpu_arch_shown = "Unknown";
                                App.LogMessage($"[LoadStartupProcessorInformation] ERROR: no cpu arch information found");
                            }

                            var processorName = item["Name"];
                            // Null or empty names leave the previous _visibleData value in place
                            // and only log an error; the socket is handled the same way.
                            if (!string.IsNullOrEmpty(processorName?.ToString()))
                            {
                                _visibleData.Var_cpu_name_shown = processorName.ToString();
                            }
                            else
                            {
                                App.LogMessage($"[LoadStartupProcessorInformation] ERROR: cpu_name is empty");
                            }

                            var processorSocket = item["SocketDesignation"];
                            if (!string.IsNullOrEmpty(processorSocket?.ToString()))
                            {
                                _visibleData.Var_cpu_socket_shown = processorSocket.ToString();
                            }
                            else
                            {
                                App.LogMessage($"[LoadStartupProcessorInformation] ERROR: cpu_socket is empty");
                            }

                            // Stops after the first instance, so on a multi-socket machine only
                            // the first processor is reported.
                            break;
                        }
                    }
                }

                App.LogMessage($"[LoadStartupProcessorInformation] " + _visibleData.Var_cpu_name_shown);
                App.LogMessage($"[LoadStartupProcessorInformation] " + _visibleData.Var_cpu_socket_shown);

                App.LogMessage($"[LoadStartupProcessorInformation] Successfully finished");
            }
            catch (Exception ex)
            {
                App.LogMessage($"[LoadStartupProcessorInformation] ERROR: " + ex.ToString());
            }
        }

        /// <summary>
        /// Reads four hardware identifiers through GetHardwareInformationHelper, shows them on the
        /// tab and logs them. It writes the text blocks directly, so it must run on the window
        /// thread.
        /// </summary>
        private void GetSysHWIDs()
        {
            App.LogMessage($"[GetSysHWIDs] Start getting Hardware IDs");

            var hardwareId = GetHardwareInformationHelper.GetHardwareId();
            var processorId = GetHardwareInformationHelper.GetProcessorId();
            var hardDriveId = GetHardwareInformationHelper.GetHardDriveId();
            var motherboardId = GetHardwareInformationHelper.GetMotherboardId();

            // A null result is shown as an empty text rather than left at the previous content.
            txt_hardwareIdContent.Text = hardwareId ?? "";
            txtProcessorIdContent.Text = processorId ?? "";
            txtHardDriveIdContent.Text = hardDriveId ?? "";
            txtMotherboardIdContent.Text = motherboardId ?? "";

            App.LogMessage("[GetSysHWIDs] Hardware ID: " + hardwareId);
            App.LogMessage("[GetSysHWIDs] Processor ID: " + processorId);
            App.LogMessage("[GetSysHWIDs] Hard drive ID: " + hardDriveId);
            App.LogMessage("[GetSysHWIDs] Motherboard ID: " + motherboardId);

            App.LogMessage("[GetSysHWIDs] Finished getting Hardware IDs");
        }
        #endregion

        #region Other Information

        /// <summary>
        /// Copies OS, runtime, host, user and directory values into the tab and builds a coloured
        /// build-status line. It must run on the window thread because it edits text blocks and
        /// their inlines.
        /// </summary>
        private void DisplayRuntimeInformation()
        {
            txt_osNameLabelContent.Text = App.Instance.Var_WindowsVersionName ?? "";

            txt_Var_dotnetVersioninfoContent.Text = Var_dotnetVersion ?? "";
            txt_hostnameLabelContent.Text = Hostname ?? "";
            txt_usernameLabelContent.Text = Username ?? "";
            txt_osstarttimeContent.Text = GetLastBootUpTime() ?? "";
            txt_appstarttimeContent.Text = App.Instance.ShowAppStartTime ?? "";
            txt_SystemDirectoryContent.Text = SystemDirectory ?? "";
            txt_CurrentVerzeichnisContent.Text = CurrentDir ?? "";

            // Cleared first so repeated calls rebuild the line instead of appending to it.
            txt_osVersionLabelContent_os_build_check.Inlines.Clear();

            // Server editions are detected by name prefix; for them the branches below add no
            // "current" tag and no upgrade warning.
            bool isServer = App.Instance.Var_WindowsVersionName.StartsWith("Microsoft Windows Server 2");
            int buildNum = App.Instance.Var_WindowsVersionBuild;
            int revision = App.Instance.Var_WindowsVersionBuildRevision;
            // A negative revision means none is known. Example: build 26100 with revision 4351
            // shows "26100.4351"; with revision -1 it shows "26100".
            string buildText = revision >= 0 ? $"{buildNum}.{revision}" : buildNum.ToString();

            // Checked in order: exact build numbers first, then the Windows 11 and Windows 10 name
            // prefixes, then a generic fallback. The first match wins.
            if (buildNum == 26300)
            {
                txt_osVersionLabelContent_os_build_check.Inlines.Add(BoundRun(
                    string.Format((string)(Application.Current.TryFindResource("Text_OS_Build_26300") ?? "Build {0} (26H2) "), buildText)));

                // Client editions get a green tag after a spacing run; a server on the same build
                // shows only the themed build text.
                if (!isServer)
                {
                    txt_osVersionLabelContent_os_build_check.Inlines.Add(new Run(" "));
                    txt_osVersionLabelContent_os_build_check.Inlines.Add(new Run(
                        (string)(Application.Current.TryFindResource("Text_OS_Build_Current") ?? "(current)"))
                    { Foreground = Brushes.Green });
                }
            }
            else if (buildNum == 26200)
            {
                txt_osVersionLabelContent_os_build_check.Inlines.Add(BoundRun(
                    string.Format((string)(Application.Current.TryFindResource("Text_OS_Build_26200") ?? "Build {0} (25H2) "), buildText)));

                if (!isServer)
                {
                    txt_osVersionLabelContent_os_build_check.Inlines.Add(new Run(" "));
                    txt_osVersionLabelContent_os_build_check.Inlines.Add(new Run(
                        (string)(Application.Current.TryFindResource("Text_OS_Build_Current") ?? "(current)"))
                    { Foreground = Brushes.Green });
                }
            }
            else if (buildNum == 26100)
            {
                txt_osVersionLabelContent_os_build_check.Inlines.Add(BoundRun(
                    string.Format((string)(Application.Current.TryFindResource("Text_OS_Build_26100") ?? "Build {0} (24H2) "), buildText)));

                if (!isServer)
                {
                    txt_osVersionLabelContent_os_build_check.Inlines.Add(new Run(" "));
                    // Build 26100 gets a different green tag, one that also mentions the available
                    // update.
                    txt_osVersionLabelContent_os_build_check.Inlines.Add(new Run(
                        (string)(Application.Current.TryFindResource("Text_OS_Build_Current_UpgradeAvailable") ?? "(current – update to 25H2 available)"))
                    { Foreground = Brushes.Green });
                }
            }
            else if ((buildNum == 22631 || buildNum == 22621 || buildNum == 22000) && !isServer)
            {
                // These three builds on client editions get a fixed dark red notice instead of the
                // themed text. On a server they fall through to the name checks below.
                txt_osVersionLabelContent_os_build_check.Inlines.Add(new Run(
                    string.Format(
                        ((Application.Current.TryFindResource("Text_OS_Build_Unsupported") as string ?? "Build {0} is no longer supported.\nPlease upgrade to 25H2 via Settings!")
                            .Replace("\\n", Environment.NewLine)),
                        buildText)
                )
                { Foreground = Brushes.DarkRed });
            }
            else if (App.Instance.Var_WindowsVersionName.StartsWith("Microsoft Windows 11"))
            {
                // Any other Windows 11 build, e.g. an unlisted insider build, gets only the themed
                // build number.
                txt_osVersionLabelContent_os_build_check.Inlines.Add(BoundRun(
                    string.Format(
                        ((Application.Current.TryFindResource("Text_OS_Build_Generic") as string ?? "Build {0}")
                            .Replace("\\n", Environment.NewLine)),
                        buildText)
                ));
            }
            else if (App.Instance.Var_WindowsVersionName.StartsWith("Microsoft Windows 10") && !isServer)
            {
                // Windows 10 clients get a dark red upgrade notice. Windows 10 servers do not
                // match the name prefix and reach the generic branch.
                txt_osVersionLabelContent_os_build_check.Inlines.Add(
                    new Run(string.Format(
                        ((Application.Current.TryFindResource("Text_OS_Build_Win10") as string ?? "This PC is using Windows 10 (Build {0}).\nPlease upgrade to Windows 11 via Settings!")
                            .Replace("\\n", Environment.NewLine)),
                        buildText))
                    { Foreground = Brushes.DarkRed });
            }
            else
            {
                // Fallback for any name not matched above, including server editions on listed
                // builds.
                txt_osVersionLabelContent_os_build_check.Inlines.Add(BoundRun(
                    string.Format(
                        (string)(Application.Current.TryFindResource("Text_OS_Build_Generic") ?? "Build {0}"),
                        buildText)
                ));
            }
        }

        /// <summary>
        /// Creates a Run whose foreground is bound one-way to Var_FreeFloatingText_Color on
        /// _visibleData, so the text follows that colour. Runs built with a fixed green or dark red
        /// brush do not follow it.
        /// </summary>
        private Run BoundRun(string text)
        {
            var run = new Run(text);
            run.SetBinding(TextElement.ForegroundProperty, new Binding("Var_FreeFloatingText_Color") { Source = _visibleData, Mode = BindingMode.OneWay });
            return run;
        }

        #endregion

        /// <summary>
        /// Architecture-only variant of the WMI read in LoadStartupProcessorInformation, using the
        /// same code mapping but reading the first instance through First().
        /// </summary>
        private void GetProcessorArchitecture()
        {
            App.LogMessage("[GetProcessorArchitecture] Start task");

            try
            {
                // WMI-abfrage für Processor-Architektur
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Architecture FROM Win32_Processor"))
                {
                    ManagementObjectCollection collection = searcher.Get();

                    // With zero instances nothing is changed and only an error is logged.
                    if (collection.Count > 0)
                    {
                        // Hol das erste Exemplar von Win32_Processor und lese die Architecture-Eigenschaft
                        ushort architectureCode = (ushort)collection.Cast<ManagementObject>().First()["Architecture"];

                        // The ushort cast happens before this reset; if Architecture is missing or
                        // not a ushort, the cast throws and the catch leaves the previous value
                        // untouched.
                        _visibleData.Var_cpu_arch_shown = "";

                        if (architectureCode == 0)
                        {
                            _visibleData.Var_cpu_arch_shown = "x86";
                        }
                        else if (architectureCode == 9)
                        {
                            _visibleData.Var_cpu_arch_shown = "x64";
                        }
                        else if (architectureCode == 5)
                        {
                            _visibleData.Var_cpu_arch_shown = "ARM";
                        }
                        else if (architectureCode == 12)
                        {
                            _visibleData.Var_cpu_arch_shown = "ARM64";
                        }
                        else
                        {
                            _visibleData.Var_cpu_arch_shown = "Unknown";
                        }

                        App.LogMessage("[GetProcessorArchitecture] Detected an " + _visibleData.Var_cpu_arch_shown + "-based system");
                        App.LogMessage("[GetProcessorArchitecture] Successfully finished");
                    }
                    else
                    {
                        App.LogMessage("[GetProcessorArchitecture] ERROR: no cpu arch information found");
                    }
                }
            }
            catch (Exception ex)
            {
                App.LogMessage("[GetProcessorArchitecture] ERROR: " + ex);
            }
        }

        /// <summary>
        /// Reads name and socket of the first Win32_Processor instance into _visibleData, setting
        /// CPUCores first as a fallback. The field updates match those in
        /// LoadStartupProcessorInformation, without the architecture.
        /// </summary>
        private void DisplayCPUInformation()
        {
            App.LogMessage("[DisplayCPUInformation] Start task");

            // Fallback cores xy
            CPUCores = $"{Environment.ProcessorCount}";

            try
            {
                // WMI-Query to get processor info
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(new ObjectQuery("SELECT Name, SocketDesignation FROM Win32_Processor")))
                {
                    ManagementObjectCollection collection = searcher.Get();

                    // An empty result leaves name and socket unchanged; the log lines after this
                    // block then print whatever values were stored before.
                    if (collection.Count > 0)
                    {
                        ManagementObject processorInfo = collection.Cast<ManagementObject>().First();
                        object processorName = processorInfo["Name"];
                        object processorSocket = processorInfo["SocketDesignation"];

                        // Check if processorName is valid and if so set cpuinfo full
                        if (!String.IsNullOrEmpty(processorName?.ToString()))
                        {
                            _visibleData.Var_cpu_name_shown = processorName.ToString();
                        }
                        else
                        {
                            App.LogMessage("[DisplayCPUInformation] ERROR: cpu_name is empty");
                        }

                        // Check if processorSocket is valid and if so set socket full
                        if (!String.IsNullOrEmpty(processorSocket?.ToString()))
                        {
                            _visibleData.Var_cpu_socket_shown = processorSocket.ToString();
                        }
                        else
                        {
                            App.LogMessage("[DisplayCPUInformation] ERROR: cpu_socket is empty");
                        }
                    }
                    else
                    {
                        App.LogMessage("[DisplayCPUInformation] ERROR: no cpu information found");
                    }
                }
                App.LogMessage("[DisplayCPUInformation] " + _visibleData.Var_cpu_name_shown);
                App.LogMessage("[DisplayCPUInformation] " + _visibleData.Var_cpu_socket_shown);
                App.LogMessage("[DisplayCPUInformation] Successfully finished");
            }
            catch (Exception ex)
            {
                App.LogMessage("[DisplayCPUInformation] ERROR: " + ex);
            }
        }


        /// <summary>
        /// Sets the "not available" texts first and overwrites each with its _visibleData value
        /// only when that value is non-empty and not "Unknown". Because each field is checked on
        /// its own, a known name can appear next to an unavailable architecture.
        /// </summary>
        private void DisplayCPUInformationAtPCInfoTab()
        {
            // Prüfen, ob der PC passende Werte liefert, ansonsten Fallback-Werte benutzen
            txt_pc_info_hardware_cpu_nameContent.Text = (string)(Application
                .Current.TryFindResource("Text_CPUInfo_NotAvailable") ?? "Processor information not available");

            txt_pc_info_hardware_cpu_socketContent.Text = (string)(Application
                .Current.TryFindResource("Text_CPUSocketInfo_NotAvailable") ?? "Socket information not available");

            txt_pc_info_hardware_cpu_architectureContent.Text = (string)(Application
                .Current.TryFindResource("Text_CPUArchitectureInfo_NotAvailable") ?? "Architecture information not available");

            // Check ob gültig
            if (!string.IsNullOrEmpty(_visibleData.Var_cpu_name_shown) && _visibleData.Var_cpu_name_shown != "Unknown")
            {
                // "Unknown" is what the architecture mapping writes for unmapped codes, so it is
                // treated the same as an empty value here.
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
    }
}
