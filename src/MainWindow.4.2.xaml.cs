/*
 * Fills parts of the main window with online notices and local system details. GetOnlineMessages
 * downloads a short message text into a local Cache folder at most once every ten minutes and
 * reuses the cached copy otherwise. It posts that text to the notification popup with links that
 * call OpenKnownIssuesWindow and OpenChangeLogWindow; all three check
 * IniFileHandler.var_online_services_enabled first. StartGettingPCInfoTabContent runs the PC info
 * steps until one run completes without an exception, calling GetSysHWIDs,
 * DisplayRuntimeInformation and DisplayLocalIPAddress, which in turn runs GetLocalIPAddress on a
 * worker thread. DisplayRuntimeInformation builds the OS build line from inlines, using BoundRun
 * for text whose colour follows _visibleData.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using Cursors = System.Windows.Input.Cursors;
using MessageBox = System.Windows.MessageBox;

namespace IxnoVio
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Decides between a download, the cached copy and a status message, then shows the result
        /// in the notification popup. The checks come in a fixed order: the online services
        /// setting, then dev mode, then an internet check. Only when all three pass does it touch
        /// the cache. Every message it posts uses the tag "OnlineMessage". The bottom update button
        /// is disabled while it runs so the user can't start a second run during the first.
        /// </summary>
        private async Task GetOnlineMessages()
        {
            App.LogMessage("[GetOnlineMessages] Beginning");

            // Invoke runs the change on the UI thread whatever thread reaches this point. The
            // button is re-enabled at the end of the method and in each download catch before its
            // early return.
            this.Dispatcher.Invoke(() =>
            {
                Button_border_bottom_updatemessage.IsEnabled = false;
            });

            if(IniFileHandler.var_online_services_enabled == true)
            {
                if(!App.Var_DevModeEnabled)
                {
                    // Awaited before any file access, so with no connection neither the cache
                    // folder nor the cached file is read, and the user only gets the no-connection
                    // notice below.
                    bool systemHaveInternetConnection = await GetHardwareInformationHelper.IsInternetAvailable();
                    if (systemHaveInternetConnection)
                    {
                        DateTime Var_this_moment = DateTime.Now;
                        DateTime lastWriteTime;
                        // The version goes into the query string. LTS builds switch to a separate
                        // path and take the version from App instead of _visibleData.
                        string Var_downloadFileUrl = "https://downloads.example/IxnoVio/online_message?version=" + _visibleData.CurrentAppVersionStable;

                        if (App.LTS_Release == true)
                            Var_downloadFileUrl = "https://downloads.example/IxnoVio/LTS/online_message_LTS?version=" + App.CurrentAppVersionStable;

                        // The path is relative, so the Cache folder resolves against the process's
                        // current working directory.
                        string messageInfoFilePath = ".\\" + "Cache" + @"\" + "online_message";
                        // A cached file younger than this is reused instead of being downloaded
                        // again.
                        double thresholdInSeconds = 600; // 10 minutes

                        // When no cached file exists, lastWriteTime is set to now only so it has a
                        // value. The missing file itself forces a download in the condition below.
                        if (!File.Exists(messageInfoFilePath))
                            lastWriteTime = Var_this_moment;
                        else
                            lastWriteTime = File.GetLastWriteTime(messageInfoFilePath);

                        // Only hours and minutes are kept, for the "loaded message from" text on
                        // the cache path. The date is dropped.
                        string lastWriteTimeOnlyTime = lastWriteTime.ToString("HH:mm");

                        // Created before a download so File.WriteAllBytes has a target folder.
                        if (!Directory.Exists(".\\" + "Cache"))
                            Directory.CreateDirectory(".\\" + "Cache");

                        // Read again after the file and folder checks so the age is compared
                        // against the current moment.
                        Var_this_moment = DateTime.Now;

                        // Example: a cache written at 14:00 with now at 14:11 is 660 seconds old,
                        // over 600, so it downloads. At 14:05 it is 300 seconds old, so the cached
                        // text is shown with "14:00".
                        if ((!File.Exists(messageInfoFilePath)) || ((Var_this_moment - lastWriteTime).TotalSeconds > thresholdInSeconds))
                        {
                            App.LogMessage("[GetOnlineMessages] Trying to download online messages file");

                            try
                            {
                                // A new client is made per call and disposed at the end of the
                                // block. The 10 second timeout surfaces as TaskCanceledException,
                                // which is caught separately below.
                                using (HttpClient client = new HttpClient())
                                {
                                    // Setzen des Timeouts auf 10 Sekunden
                                    client.Timeout = TimeSpan.FromSeconds(10);

                                    // Herunterladen der Datei und Speichern an angegebener Stelle
                                    byte[] fileBytes = await client.GetByteArrayAsync(Var_downloadFileUrl);

                                    // Speichern der heruntergeladenen Datei an angegebener Stelle
                                    File.WriteAllBytes(messageInfoFilePath, fileBytes);
                                }

                                // Read back from the saved file with File.ReadAllText, the same
                                // call the cache path uses, so both paths turn the bytes into text
                                // the same way.
                                string fileContent = File.ReadAllText(messageInfoFilePath);

                                this.Dispatcher.Invoke(() =>
                                {
                                    // Two entries are posted: a known issues link, then the
                                    // downloaded text with a changelog link. Each resource lookup
                                    // falls back to built-in English text when the key is missing.
                                    AddMessageWithLinkToNotificationPopup(
                                        tag: "OnlineMessage",
                                        level: WarningLevel.Info,
                                        message: (string)(Application.Current.TryFindResource("Text_KnownIssues_Notification")
                                                         ?? "Known issues and their resolution status can be viewed here."),
                                        linkText: (string)(Application.Current.TryFindResource("Text_KnownIssues_Button")
                                                         ?? "View known issues"),
                                        action: new NotificationAction(OpenKnownIssuesWindow)
                                    );

                                    // Only the resource lines are part of the format string.
                                    // fileContent goes in as the {0} argument, so braces in the
                                    // downloaded text are printed as they are, while braces in the
                                    // two resources would be read as format items.
                                    AddMessageWithLinkToNotificationPopup(
                                        tag: "OnlineMessage",
                                        level: WarningLevel.Info,
                                        message: string.Format(
                                            (string)(Application.Current.TryFindResource("Text_Changelog_Notification_Line1")
                                                     ?? "[Download successful]")
                                            + "\n" + "{0}" + "\n\n"
                                            + (string)(Application.Current.TryFindResource("Text_Changelog_Notification_Line3")
                                                       ?? "You can view the changes for the current release version in the online changelog."),
                                            fileContent
                                        ),
                                        linkText: (string)(Application.Current.TryFindResource("Text_Changelog_Button")
                                                         ?? "View IxnoVio changelog"),
                                        action: new NotificationAction(OpenChangeLogWindow)
                                    );
                                });
                                // CRLF is replaced first so a Windows line break becomes one
                                // marker. In the other order, "\r\n" would leave a stray "\r"
                                // before the marker.
                                App.LogMessage("[GetOnlineMessages] " + fileContent.Replace("\r\n", " [newline] ").Replace("\n", " [newline] "));
                            }
                            catch (HttpRequestException httpEx)
                            {
                                // The general Exception catch comes after the specific ones, so
                                // each specific type lands in its own handler. Every catch posts
                                // an error notice, logs, re-enables the button and returns,
                                // because the return skips the re-enable at the end of the method.
                                // HttpRequestException covers failed requests and non-success
                                // status codes from GetByteArrayAsync.
                                string errorMessage = (string)(Application.Current.TryFindResource("Text_OnlineMessage_NetworkError")
                                                   ?? "Error downloading online messages (network error)");
                                
                                this.Dispatcher.Invoke(() =>
                                {
                                    AddMessageToNotificationPopup("OnlineMessage", MainWindow.WarningLevel.Error, errorMessage);
                                });
                                App.LogMessage($"[GetOnlineMessages] ERROR while downloading online messages (Network Error): {httpEx}");
                                this.Dispatcher.Invoke(() =>
                                {
                                    Button_border_bottom_updatemessage.IsEnabled = true;
                                });
                                return;
                            }
                            catch (IOException ioEx)
                            {
                                // IOException here comes from writing the cache file or reading it
                                // back, for example when another process holds it open.
                                string errorMessage = (string)(Application.Current.TryFindResource("Text_OnlineMessage_FileAccessError")
                                                   ?? "Error accessing file for online messages");
                                this.Dispatcher.Invoke(() =>
                                {
                                    AddMessageToNotificationPopup("OnlineMessage", MainWindow.WarningLevel.Error, errorMessage);
                                });
                                App.LogMessage($"[GetOnlineMessages] ERROR while accessing the file for online messages: {ioEx}");
                                this.Dispatcher.Invoke(() =>
                                {
                                    Button_border_bottom_updatemessage.IsEnabled = true;
                                });
                                return;
                            }
                            catch (TaskCanceledException)
                            {
                                // HttpClient reports its own timeout as TaskCanceledException, so
                                // this catch handles the 10 second limit set above.
                                string errorMessage = (string)(Application.Current.TryFindResource("Text_OnlineMessage_Timeout")
                                                   ?? "Error downloading online messages (timeout)");
                                this.Dispatcher.Invoke(() =>
                                {
                                    AddMessageToNotificationPopup("OnlineMessage", MainWindow.WarningLevel.Error, errorMessage);
                                });
                                App.LogMessage("[GetOnlineMessages] ERROR: Timeout while downloading online messages");
                                this.Dispatcher.Invoke(() =>
                                {
                                    Button_border_bottom_updatemessage.IsEnabled = true;
                                });
                                return;
                            }
                            catch (Exception ex)
                            {
                                // Catches any remaining failure from the download, save or popup
                                // steps, including exceptions thrown inside the Dispatcher.Invoke
                                // call.
                                string errorMessage = (string)(Application.Current.TryFindResource("Text_OnlineMessage_GenericError")
                                                   ?? "Error downloading online messages (general error)");
                                this.Dispatcher.Invoke(() =>
                                {
                                    AddMessageToNotificationPopup("OnlineMessage", MainWindow.WarningLevel.Error, errorMessage);
                                });
                                App.LogMessage($"[GetOnlineMessages] ERROR while downloading online messages (General Error): {ex}");
                                this.Dispatcher.Invoke(() =>
                                {
                                    Button_border_bottom_updatemessage.IsEnabled = true;
                                });
                                return;
                            }
                        }
                        else
                        {
                            // Reached only when the cached file exists and is at most ten minutes
                            // old.
                            App.LogMessage("[GetOnlineMessages] Skipped download because local file is up to date (interval 10 min)");

                            // Lese den Inhalt aus der bereits heruntergeladenen Datei
                            try
                            {
                                // The file read runs on a worker thread so the UI thread isn't
                                // blocked. The popup update then goes back through the dispatcher.
                                string existingFileContent = await Task.Run(() => File.ReadAllText(messageInfoFilePath));

                                this.Dispatcher.Invoke(() =>
                                {
                                    // Hinweis auf bekannte IxnoVio-Bugs
                                    AddMessageWithLinkToNotificationPopup(
                                        tag: "OnlineMessage",
                                        level: WarningLevel.Info,
                                        message: (string)(Application.Current.TryFindResource("Text_OnlineMessage_KnownIssues")
                                                         ?? "Known IxnoVio bugs and their resolution status can be found here."),
                                        linkText: (string)(Application.Current.TryFindResource("Text_OnlineMessage_ShowIssues")
                                                         ?? "Show known issues"),
                                        action: new NotificationAction(OpenKnownIssuesWindow)
                                    );

                                    // 2) Cache-Inhalt
                                    AddMessageWithLinkToNotificationPopup(
                                        tag: "OnlineMessage",
                                        level: WarningLevel.Info,
                                        message: String.Format(
                                            (((string)(Application.Current.TryFindResource("Text_OnlineMessage_Changelog")
                                                       ?? "[Loaded message from {0}]\n{1}\n\nThe changes for the current release version can be viewed in the changelog (online)."))
                                             .Replace("\\n", Environment.NewLine)),
                                            lastWriteTimeOnlyTime, // 0
                                            existingFileContent    // 1
                                        ),
                                        linkText: (string)(Application.Current.TryFindResource("Text_OnlineMessage_ShowChangelog")
                                                         ?? "Show IxnoVio changelog"),
                                        action: new NotificationAction(OpenChangeLogWindow)
                                    );
                                });
                            }
                            catch (Exception ex)
                            {
                                // A failed cache read is shown at Info level, not Error. It
                                // doesn't return early, so the button is still re-enabled at the
                                // end.
                                this.Dispatcher.Invoke(() =>
                                {
                                    AddMessageToNotificationPopup("OnlineMessage", MainWindow.WarningLevel.Info,
                                        (string)(Application.Current.TryFindResource("Text_OnlineMessage_LastMsgFailed")
                                        ?? "[Error: Last message could not be opened!]"));
                                });
                                App.LogMessage("[GetOnlineMessages] ERROR while reading cached file: " + ex.ToString());
                            }
                        }
                    }
                    else
                    {
                        // Without internet the user gets only an info notice; nothing is read or
                        // downloaded.
                        this.Dispatcher.Invoke(() =>
                        {
                            string message = (string)(Application.Current.TryFindResource("Text_OnlineMessage_NoInternet")
                                ?? "Cannot download online messages. The PC has no active internet connection!");

                            AddMessageToNotificationPopup("OnlineMessage", MainWindow.WarningLevel.Info, message);
                        });
                        App.LogMessage("[AppUpdateCheck] WARNING: PC has no working internet connection, not able to search for updates");
                    }
                }
                else
                {
                    // In dev mode no network or cache access happens at all.
                    string devmodemessage = (string)(Application.Current.TryFindResource("Text_OnlineMessage_DevMode") ?? "Dev mode active, skipping download");

                    this.Dispatcher.Invoke(() =>
                    {
                        AddMessageToNotificationPopup("OnlineMessage", MainWindow.WarningLevel.Info, devmodemessage);
                    });
                    App.LogMessage("[GetOnlineMessages] Dev mode active, skipping download of message file");
                }
            }
            else
            {
                // Uses "as string", so a resource that isn't a string falls back to the English
                // text. Literal backslash-n pairs in either text become line breaks.
                string onlineservicesdisabledmessage = (Application.Current.TryFindResource("OnlineServicesDisabledMessage") as string
                                                        ?? "Online services are disabled.\\nTo use this feature, please enable the \"Online Services\" option in settings.")
                                                       .Replace("\\n", Environment.NewLine);

                string onlineservicesactivatelinktext = (Application.Current.TryFindResource("OnlineServicesActivateLinkText") as string
                                                        ?? "Activate online services")
                                                       .Replace("\\n", Environment.NewLine);

                // The link calls EnableOnlineServices so the user can turn the setting on from the
                // popup.
                this.Dispatcher.Invoke(() =>
                {
                    AddMessageWithLinkToNotificationPopup(
                        tag: "OnlineMessage",
                        level: WarningLevel.Info,
                        message: onlineservicesdisabledmessage,
                        linkText: onlineservicesactivatelinktext,
                        action: new NotificationAction(EnableOnlineServices)
                    );
                });

                App.LogMessage("[GetOnlineMessages] Online services disabled, skipping download of message file");
            }
            // Reached on every path that doesn't return early: no internet, dev mode, cache read,
            // successful download and online services disabled.
            this.Dispatcher.Invoke(() =>
            {
                Button_border_bottom_updatemessage.IsEnabled = true;
            });
        }

        /// <summary>
        /// Callback for the changelog link in the popup. It is async void, so an exception from
        /// CheckAndUpdateChangelog would have no task to surface on. The catch shows it in a
        /// message box and the log instead.
        /// </summary>
        private async void OpenChangeLogWindow()
        {
            App.LogMessage("[OpenChangeLogWindow] Opening GetOnlineChangelog");

            // Closes the notification popup first so it doesn't stay open over what follows.
            if (MessagePopup.IsOpen == true)
            {
                MessagePopup.IsOpen = false;
            }

            if (IniFileHandler.var_online_services_enabled == true)
            {
                // A new GetOnlineChangelog is made per click; no instance is kept between calls.
                var getOnlineChangelog = new GetOnlineChangelog();

                try
                {
                    await getOnlineChangelog.CheckAndUpdateChangelog();
                }
                catch (Exception ex)
                {
                    App.LogMessage($"[OpenChangeLogWindow] Unhandled exception: {ex}");
                    App.MessageBoxHelper.Show(ex.Message, App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                // With online services off, the user gets both a modal box and a popup entry. The
                // entry is tagged with this method's name rather than "OnlineMessage".
                string onlineservicesdisabledmessage = (Application.Current.TryFindResource("OnlineServicesDisabledMessage") as string
                                                        ?? "Online services are disabled.\\nTo use this feature, please enable the \"Online Services\" option in settings.")
                                                       .Replace("\\n", Environment.NewLine);

                App.MessageBoxHelper.Show(
                    onlineservicesdisabledmessage,
                    App.AppName ?? "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information
                );

                this.Dispatcher.Invoke(() =>
                {
                    AddMessageToNotificationPopup("OpenChangeLogWindow", MainWindow.WarningLevel.Info, onlineservicesdisabledmessage);
                });

                App.LogMessage("[OpenChangeLogWindow] Online services disabled, skipping download of changelog");
            }
        }

        /// <summary>
        /// Same flow as OpenChangeLogWindow, applied to the known issues file. It closes the popup
        /// and checks the online services setting. Then it either awaits the fetch, with errors
        /// shown in a message box, or reports that online services are off.
        /// </summary>
        private async void OpenKnownIssuesWindow()
        {
            App.LogMessage("[OpenKnownIssuesWindow] Opening GetOnlineKnownIssuesFile");

            if (MessagePopup.IsOpen == true)
            {
                MessagePopup.IsOpen = false;
            }

            if (IniFileHandler.var_online_services_enabled == true)
            {
                var getOnlineKnownIssues = new GetOnlineKnownIssuesFile();

                try
                {
                    await getOnlineKnownIssues.CheckAndUpdateKnownIssuesFile();
                }
                catch (Exception ex)
                {
                    App.LogMessage($"[OpenKnownIssuesWindow] Unhandled exception: {ex}");
                    App.MessageBoxHelper.Show(ex.Message, App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                string onlineservicesdisabledmessage = (Application.Current.TryFindResource("OnlineServicesDisabledMessage") as string
                                                        ?? "Online services are disabled.\\nTo use this feature, please enable the \"Online Services\" option in settings.")
                                                       .Replace("\\n", Environment.NewLine);

                App.MessageBoxHelper.Show(
                    onlineservicesdisabledmessage,
                    App.AppName ?? "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information
                );

                this.Dispatcher.Invoke(() =>
                {
                    AddMessageToNotificationPopup("OpenKnownIssuesWindow", MainWindow.WarningLevel.Info, onlineservicesdisabledmessage);
                });

                App.LogMessage("[OpenKnownIssuesWindow] Online services disabled, skipping download of changelog");
            }
        }

        /// <summary>
        /// Shows the IPv4 addresses of active interfaces in the PC info tab. A waiting text is
        /// shown first. The finally block writes whatever ipAddressesText holds at the end, so the
        /// early return, the no-address case and errors all reach the screen and the log.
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

                // Task.Run unwraps the returned Task of bool. Without internet the method returns
                // here, and the finally block still displays the no-connection text.
                bool internetAvailable = await Task.Run(() => GetHardwareInformationHelper.IsInternetAvailable());

                if (!internetAvailable)
                {
                    ipAddressesText = (string)(Application.Current.TryFindResource("Text_IP_NoInternet") ?? "No active internet connection");
                    return;
                }

                // Interface enumeration runs on a worker thread. GetLocalIPAddress catches its own
                // errors, so a failure there gives an empty or partial list rather than an
                // exception.
                List<NetworkDeviceInfo> devices = await Task.Run(() => GetLocalIPAddress());

                string combinedIpAddresses = await Task.Run(() => string.Join("\n", devices
                    .SelectMany(device => device.IpAddresses
                        .Select(ip => $"{ip} ({device.Name})"))));

                ipAddressesText = combinedIpAddresses;

                // The joined text is empty when no adapter qualifies or none of them has an IPv4
                // address.
                if (string.IsNullOrEmpty(ipAddressesText))
                {
                    ipAddressesText = (string)(Application.Current.TryFindResource("Text_IP_None") ?? "No IP addresses found");
                }
            }
            catch (Exception ex)
            {
                // The resource's {0} receives only ex.Message; the full exception goes to the log.
                ipAddressesText = string.Format((string)(Application.Current.TryFindResource("Text_IP_Error") ?? "Error retrieving IP addresses: {0}"), ex.Message);
                App.LogMessage("[GetSysEnvInfo] Error while fetching IP addresses: " + ex.ToString());
            }
            finally
            {
                await this.Dispatcher.InvokeAsync(() =>
                {
                    txt_ipadressinfoContent.Text = ipAddressesText;
                });

                // Replacing "\n" keeps the log entry on one line.
                App.LogMessage("[GetSysEnvInfo] Local IP addresses: " + ipAddressesText.Replace("\n", " [newline] "));
            }
        }

        /// <summary>
        /// Returns one entry per network interface that is up and not loopback, each holding its
        /// IPv4 unicast addresses in the order reported. Interfaces without an IPv4 address are
        /// still included with an empty list. Any exception is logged and the entries collected so
        /// far are returned, so the caller always gets a list.
        /// </summary>
        private List<NetworkDeviceInfo> GetLocalIPAddress()
        {
            var networkDevices = new List<NetworkDeviceInfo>();

            try
            {
                var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

                foreach (var networkInterface in networkInterfaces)
                {
                    if (networkInterface.OperationalStatus == OperationalStatus.Up && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    {
                        var device = new NetworkDeviceInfo
                        {
                            Name = networkInterface.Name,
                            IpAddresses = new List<string>()
                        };

                        var ipProperties = networkInterface.GetIPProperties();
                        foreach (var ipAddress in ipProperties.UnicastAddresses)
                        {
                            // InterNetwork is IPv4, so IPv6 addresses are skipped.
                            if (ipAddress.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                device.IpAddresses.Add(ipAddress.Address.ToString());
                            }
                        }

                        networkDevices.Add(device);
                    }
                }
            }
            catch (Exception ex)
            {
                App.LogMessage("[GetLocalIPAddress] ERROR while getting ip address information: " + ex);
            }

            return networkDevices;
        }

        /// <summary>
        /// Var_alreadyGotHardwareInformation is set only after all steps finish without throwing. A
        /// failure leaves it false, so the next call runs every step again. The awaited steps run
        /// one after another in the order shown. DisplayLocalIPAddress is async void and not
        /// awaited, so the flag is set and success is logged while its lookup may still be running.
        /// Its errors are handled inside it, not here.
        /// </summary>
        private async void StartGettingPCInfoTabContent()
        {
            // Check if already retrieved
            if (!Var_alreadyGotHardwareInformation)
            {
                try
                {
                    App.LogMessage("[PCInfoTabClicked] Start functions to get hardware information");

                    // The first three steps run synchronously on the thread that called this
                    // method.
                    GetSysHWIDs();
                    DisplayRuntimeInformation();
                    DisplayCPUInformationAtPCInfoTab();
                    await DisplayRAMInformationAsync();
                    await DisplayBaseboardInformationAsync();
                    await DisplayGraphicsInformationAsync();
                    DisplayLocalIPAddress();

                    Var_alreadyGotHardwareInformation = true;

                    App.LogMessage("[PCInfoTabClicked] Successfully finished");
                }
                catch (Exception ex)
                {
                    App.LogMessage("[PCInfoTabClicked] ERROR: " + ex);
                }
            }
        }

        /// <summary>
        /// Copies a theme index change into the settings combo box, but only after app start has
        /// completed. Before that, the change is ignored here.
        /// </summary>
        private void IniFileHandler_ThemeIndexChanged(int ThemeIndex)
        {
            if ((AppStartCompleted == true))
            {
                ComboBox_theme_settingstab.SelectedIndex = ThemeIndex;
            }
        }

        /// <summary>
        /// Reads four IDs through GetHardwareInformationHelper and shows each in its text box, with
        /// null shown as empty. It then logs them; string concatenation also logs a null ID as
        /// empty text. It sets controls directly, so it has to run on the UI thread.
        /// </summary>
        private void GetSysHWIDs()
        {
            App.LogMessage("[GetSysHWIDs] Start getting Hardware IDs");

            // Get IDs
            string hwid = GetHardwareInformationHelper.GetHardwareId();
            string processorId = GetHardwareInformationHelper.GetProcessorId();
            string hardDriveId = GetHardwareInformationHelper.GetHardDriveId();
            string motherboardId = GetHardwareInformationHelper.GetMotherboardId();

            // Show in GUI
            txt_hardwareIdContent.Text = hwid ?? "";
            txtProcessorIdContent.Text = processorId ?? "";
            txtHardDriveIdContent.Text = hardDriveId ?? "";
            txtMotherboardIdContent.Text = motherboardId ?? "";

            // Log
            App.LogMessage("[GetSysHWIDs] Hardware ID: " + hwid);
            App.LogMessage("[GetSysHWIDs] Processor ID: " + processorId);
            App.LogMessage("[GetSysHWIDs] Hard drive ID: " + hardDriveId);
            App.LogMessage("[GetSysHWIDs] Motherboard ID: " + motherboardId);
            App.LogMessage("[GetSysHWIDs] Finished getting Hardware IDs");
        }

        /// <summary>
        /// Fills the runtime text boxes, each showing null as empty, then rebuilds the OS build
        /// line as a sequence of inlines. The build branches are tested in order and the first
        /// match wins. The order is: exact builds 26300, 26200 and 26100; the listed older builds
        /// on non-server systems; Windows 11 by name; Windows 10 on non-server systems; a generic
        /// fallback.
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

            // Build UI
            txt_osVersionLabelContent_os_build_check.Inlines.Clear();

            // Check if Server
            bool isServer = App.Instance.Var_WindowsVersionName
                                                .StartsWith("Microsoft Windows Server 2");

            // Get Build+Revision
            int maj = App.Instance.Var_WindowsVersionBuild;
            int rev = App.Instance.Var_WindowsVersionBuildRevision;
            // A negative revision is treated as absent. Example: build 26100 with revision 4351
            // gives "26100.4351"; with revision -1 it gives just "26100".
            string packed = rev >= 0
                            ? $"{maj}.{rev}"
                            : maj.ToString();

            // Hilfsvariablen für Lokalisierung
            string upToDateText = (string)(Application.Current.TryFindResource("Text_OS_Build_Current")
                                          ?? "(current)");
            string allValueStringsMainDesc = "";

            // Every branch formats packed into {0}. The descriptive build text goes through
            // BoundRun so its colour follows the binding, while suffixes and warnings use fixed
            // brushes.
            if (maj == 26300)
            {
                allValueStringsMainDesc = string.Format((string)(Application.Current.TryFindResource("Text_OS_Build_26300")
                                                      ?? "Build {0} (26H2) "), packed);

                txt_osVersionLabelContent_os_build_check.Inlines.Add(BoundRun(allValueStringsMainDesc));

                // Only non-server systems get the green suffix, after a separate space run.
                if (!isServer)
                {
                    // "(current)" in Grün
                    txt_osVersionLabelContent_os_build_check.Inlines.Add(new Run(" "));
                    txt_osVersionLabelContent_os_build_check.Inlines.Add(new Run(upToDateText) { Foreground = Brushes.Green });
                }
            }
            else if (maj == 26200)
            {
                allValueStringsMainDesc = string.Format((string)(Application.Current.TryFindResource("Text_OS_Build_26200")
                                                      ?? "Build {0} (25H2) "), packed);

                txt_osVersionLabelContent_os_build_check.Inlines.Add(BoundRun(allValueStringsMainDesc));

                if (!isServer)
                {
                    txt_osVersionLabelContent_os_build_check.Inlines.Add(new Run(" "));
                    txt_osVersionLabelContent_os_build_check.Inlines.Add(new Run(upToDateText) { Foreground = Brushes.Green });
                }
            }
            else if (maj == 26100)
            {
                allValueStringsMainDesc = string.Format((string)(Application.Current.TryFindResource("Text_OS_Build_26100")
                                                      ?? "Build {0} (24H2) "), packed);

                txt_osVersionLabelContent_os_build_check.Inlines.Add(BoundRun(allValueStringsMainDesc));

                if (!isServer)
                {
                    txt_osVersionLabelContent_os_build_check.Inlines.Add(new Run(" "));
                    // Same green suffix pattern, but with its own resource text for this build.
                    txt_osVersionLabelContent_os_build_check.Inlines.Add(new Run((string)(Application.Current.TryFindResource("Text_OS_Build_Current_UpgradeAvailable")
                                                                                        ?? "(current – update to 25H2 available)"))
                    { Foreground = Brushes.Green });
                }
            }
            else if (((maj == 22631) || (maj == 22621) || (maj == 22000)) && !isServer)
            {
                // Hier nur Text als Run, da wir keine "Grün" zugefügt haben
                // aus der Ressource holen
                allValueStringsMainDesc = string.Format(((string)(Application.Current.TryFindResource("Text_OS_Build_Unsupported")
                                              ?? "Build {0} is no longer supported.\nPlease upgrade to 25H2 via Settings!"))
                                                      .Replace("\\n", Environment.NewLine), packed);
                txt_osVersionLabelContent_os_build_check.Inlines.Add(new Run(allValueStringsMainDesc) { Foreground = Brushes.DarkRed });
            }
            else if (App.Instance.Var_WindowsVersionName.StartsWith("Microsoft Windows 11"))
            {
                // Dieses Label soll an FreeFloating-Color binden
                allValueStringsMainDesc = string.Format(((string)(Application.Current.TryFindResource("Text_OS_Build_Generic")
                                              ?? "Build {0}"))
                                                       .Replace("\\n", Environment.NewLine), packed);

                txt_osVersionLabelContent_os_build_check.Inlines.Add(BoundRun(allValueStringsMainDesc));
            }
            else if (App.Instance.Var_WindowsVersionName.StartsWith("Microsoft Windows 10") && !isServer)
            {
                // Rot, mit formatiertem Inhalt
                allValueStringsMainDesc = string.Format(((string)(Application.Current.TryFindResource("Text_OS_Build_Win10")
                                              ?? "This PC is using Windows 10 (Build {0}).\nPlease upgrade to Windows 11 via Settings!"))
                                                       .Replace("\\n", Environment.NewLine), packed);
                // Fügt letzteres Run ohne Binding ein
                txt_osVersionLabelContent_os_build_check.Inlines.Add(new Run(allValueStringsMainDesc) { Foreground = Brushes.DarkRed });
            }
            else
            {
                // Fallback: Generische Build-Anzeige
                txt_osVersionLabelContent_os_build_check.Inlines.Add(BoundRun(string.Format((string)(Application.Current.TryFindResource("Text_OS_Build_Generic")
                                                                  ?? "Build {0}"), packed)));
            }
        }

        /// <summary>
        /// Wraps text in a Run whose Foreground is bound one way to Var_FreeFloatingText_Color on
        /// _visibleData. The colour follows that property as the source updates it, unlike Runs
        /// given a fixed brush. Each call creates its own Run and its own binding.
        /// </summary>
        private Run BoundRun(string text)
        {
            var run = new Run(text);
            run.SetBinding(
                TextElement.ForegroundProperty,
                new Binding("Var_FreeFloatingText_Color")
                {
                    Source = _visibleData,
                    Mode = BindingMode.OneWay
                }
            );
            return run;
        }

    }
}
