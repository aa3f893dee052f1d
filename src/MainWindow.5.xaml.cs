/*
 * Keeps the main window's status and dashboard areas current: it themes the admin bot popup,
 * reports whether the host runs a supported server OS, reacts to tab switches, and drives the disk
 * and RAM usage dashboards from DispatcherTimer ticks. The disk pipeline works like this: the
 * timer tick calls ShowDiskUsage, which reads each drive through GetDriveDataAsync with a timeout,
 * then either updates the cached controls in driveElements or builds new ones via
 * CreateDriveUIElements, and finally drops vanished drives with RemoveUnavailableDrives. Warning
 * popups are deduplicated through the shared notifiedDrives set. The tab handler relies on
 * TabItem_previousTab still holding the tab being left until its last step.
 */
using IxnoVio.Properties;
using IxnoVio.ViewModels;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Media;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace IxnoVio
{
    public partial class MainWindow : Window
    {
        #region
        //#################################################################
        //### ToggleDarkMode of Adminbot Popup ##############################
        //#################################################################

        private void ToggleAdminBotDarkMode()
        {
            // Im Darkmode ist eine andere Popupfarbe zu wÃ¤hlen
            if (App.Instance.DarkModeEnabled)
            {
                // Dark mode sets a fixed dark border background and turns every header text
                // element and the spacer line white. The light branch below sets the same six
                // properties, so any element added to one branch must also be added to the other,
                // or it keeps the previous mode's color after a toggle.
                AdmiBotPopup_border.Background = (Brush)new BrushConverter().ConvertFrom("#1F2021");
                AdmiBotPopup_header_icon.Foreground = Brushes.White;
                AdmiBotPopup_header_label.Foreground = Brushes.White;
                AdmiBotPopup_header_label_versionnumber_label.Foreground = Brushes.White;
                AdmiBotPopup_header_label_versionnumber.Foreground = Brushes.White;
                AdmiBotPopup_label_spacer.BorderBrush = Brushes.White;
            }

            // Ansonsten default-Popopfarbe zeigen
            else
            {
                // Each assignment in this branch creates its own brush instance, so no two
                // elements share one brush object and recoloring one later does not affect the
                // others.
                AdmiBotPopup_border.Background = (Brush)new BrushConverter().ConvertFrom("#F2FFFFFF");
                AdmiBotPopup_header_icon.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212121"));
                AdmiBotPopup_header_label.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212121"));
                AdmiBotPopup_header_label_versionnumber_label.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212121"));
                AdmiBotPopup_header_label_versionnumber.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212121"));
                AdmiBotPopup_label_spacer.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212121"));
            }
        }

        #endregion


        //#################################################################
        //### SetServerOSInfoTexts ##########################################
        //#################################################################

        /// <Summary>
        /// This function sets the ServerOS information texts of
        /// - AD-Control
        /// - Server Monitoring
        /// </Summary>
        private void SetServerOSInfoTexts()
        {
            // The log entries at the start and end bracket the whole update, which makes it
            // visible in the log if the method throws part way through.
            App.LogMessage("[SetServerOSInfoTexts] Beginning");

            // Detection is a case-sensitive prefix match on the version name. For example,
            // "Microsoft Windows Server 2022 Standard" takes this branch, while "Microsoft Windows
            // Server 2019 Standard" and any client edition take the else branch. A null version
            // name would throw here before any text is set.
            if (App.Instance.Var_WindowsVersionName.StartsWith("Microsoft Windows Server 202"))
            {
                // ##########################
                // ### AD-Control Textblock #
                // ##########################
                // Server OS found
                stackpanel_adcontrol_new_textblock_supported_os_icon.Text = "✔\uFE0F";
                // The border and the left color strip are both set to green so that the two stay
                // consistent. The else branch sets the same pair to dark red.
                stackpanel_adcontrol_new_textblock_supported_os_border.BorderBrush = Brushes.Green;
                stackpanel_adcontrol_new_textblock_supported_os_leftcolor.Background = Brushes.Green;
                // TryFindResource yields null when the key is missing, and "as string" yields null
                // when the resource is not a string. In either case the English fallback is used.
                // Both variants use {0}, which is filled with the detected version name.
                stackpanel_adcontrol_new_textblock_supported_os.Text = string.Format(
                    Application.Current.TryFindResource("Text_SupportedOS") as string ?? "Supported {0} detected!",
                    App.Instance.Var_WindowsVersionName); // Textblock 1

                // ################################
                // ### Server Monitoring Textblock #
                // ################################
                // Server OS found
                servermonitoring_textblock_supported_os_icon.Text = "✔\uFE0F";
                // The server monitoring block mirrors the AD-Control block property for property,
                // so both panels always show the same verdict.
                servermonitoring_textblock_supported_os_border.BorderBrush = Brushes.Green;
                servermonitoring_textblock_supported_os_leftcolor.Background = Brushes.Green;
                servermonitoring_textblock_supported_os.Text = string.Format(
                    Application.Current.TryFindResource("Text_SupportedOS") as string ?? "Supported {0} detected!",
                    App.Instance.Var_WindowsVersionName); // Textblock 1
            }
            else
            {
                // No server OS found
                // ##########################
                // ### AD-Control Textblock #
                // ##########################
                stackpanel_adcontrol_new_textblock_supported_os_icon.Text = "⚠";
                // Same border and strip pairing as the supported case, here in dark red to mark
                // the unsupported state.
                stackpanel_adcontrol_new_textblock_supported_os_border.BorderBrush = Brushes.DarkRed;
                stackpanel_adcontrol_new_textblock_supported_os_leftcolor.Background = Brushes.DarkRed;
                // The unsupported message has no placeholder, so it is assigned directly rather
                // than passed through string.Format. This panel uses the multi-line variant of the
                // text.
                stackpanel_adcontrol_new_textblock_supported_os.Text = Application.Current.TryFindResource("Text_NoServerOS_MultiLine") as string ??
                "This PC is not running a server OS! KRB-AD-Control requires Windows Server version 2022 or higher!"; // Textblock 1

                // ################################
                // ### Server Monitoring Textblock #
                // ################################
                servermonitoring_textblock_supported_os_icon.Text = "⚠";
                servermonitoring_textblock_supported_os_border.BorderBrush = Brushes.DarkRed;
                servermonitoring_textblock_supported_os_leftcolor.Background = Brushes.DarkRed;
                // The monitoring panel uses a single-line resource instead of the multi-line text
                // used for AD-Control. Both fall back to English when the key is absent.
                servermonitoring_textblock_supported_os.Text = Application.Current.TryFindResource("Text_NoServerOS_SingleLine") as string ??
                "This PC is not running a server OS!"; // Textblock 1
            }
            // This entry is only reached if neither branch threw.
            App.LogMessage("[SetServerOSInfoTexts] Finished");
        }

        //#################################################################
        //### TabControl_SelectionChanged #################################
        //#################################################################
        private void TabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only the first added item is examined. If the event carries an item that is not a
            // TabItem, the cast below yields null and the whole handler is skipped, previous-tab
            // tracking included.
            if (e.AddedItems.Count > 0)
            {
                // Neues Tab
                System.Windows.Controls.TabItem selectedTab = e.AddedItems[0] as System.Windows.Controls.TabItem;

                // Everything from here to the end depends on a real TabItem, including the final
                // update of TabItem_previousTab.
                if (selectedTab != null)
                {
                    // The fallback name only affects the comparisons and the log line below. An
                    // unnamed tab never equals "Tab_Help" or "Tab_Settings", so both buttons get
                    // reset.
                    string tabName = !string.IsNullOrEmpty(selectedTab.Name) ? selectedTab.Name : "Unnamed Tab";

                    // Reset Icon-Content
                    if (tabName != "Tab_Help")
                    {
                        // Every switch to a tab other than Help resets this button's Tag to
                        // "Inactive". Switching to Help itself leaves the Tag as it is here.
                        Button_Open_Tab_Help.Tag = "Inactive";
                    }
                    if (tabName != "Tab_Settings")
                    {
                        // This is the same rule for the Settings button: it is reset on any switch
                        // except one to the Settings tab.
                        Button_Open_Tab_Settings.Tag = "Inactive";
                    }

                    // Falls das zuvor aktive Tab AdmiFile war,
                    // und AdmiFile aktiviert ist
                    if (TabItem_previousTab != null)
                    {
                        // TabItem_previousTab is reassigned only at the end of this handler, so at
                        // this point it still refers to the tab being left. Leaving AdmiFile is
                        // therefore detected here, before the new tab loads anything.
                        if (TabItem_previousTab.Name == "Tab_AdmiFile")
                        {
                            // Paths are persisted only while AdmiFile is enabled. With the feature
                            // off, leaving the tab writes nothing.
                            if (App.Var_AdmiFileEnabled)
                            {
                                // This saves synchronously before any AdmiFile reload further down
                                // can start on a later switch back to the tab.
                                AdmiFile_SaveCurrentPathsToIniFile();
                            }
                        }
                    }

                    // ########################
                    if (Tab_PC_Info.IsSelected)
                    {
                        // Fetches Content for Tab_PC_Info if Tab is selected
                        StartGettingPCInfoTabContent();
                    }

                    // ########################
                    if (Tab_AdmiFile.IsSelected)
                    {
                        // Fetch files for left and right windows
                        _ = Task.Run(() => LoadDirectoryAsync(IniFileHandler.Var_AdmiFile_LeftBoxPath, LeftFileDataGrid, LeftPathBox));
                        // Both directory loads start on thread-pool tasks that run concurrently
                        // and are not awaited, so this handler returns before either finishes.
                        // Their tasks are discarded, so exceptions from them are not observed
                        // here. AdmiFile_LoadDrives then runs immediately on the UI thread. Every
                        // selection of the tab reloads both panes from the paths held in
                        // IniFileHandler.
                        _ = Task.Run(() => LoadDirectoryAsync(IniFileHandler.Var_AdmiFile_RightBoxPath, RightFileDataGrid, RightPathBox));
                        // Drive loading does not wait for the two directory loads started just
                        // above.
                        AdmiFile_LoadDrives();
                    }

                    // ########################
                    if (Tab_AppDeploy.IsSelected && !Var_isTabAppDeployContentLoaded)
                    {
                        // Fetches Content for Tab_AppDeploy if Tab is selected
                        // The ContentLoaded boolean is to prevent that the tab
                        // gets re-loaded each time it is selected
                        StartGettingTab_AppDeployContent();
                        // The flag is set as soon as the start call returns, whether or not
                        // loading succeeded. Because of that, later selections of AppDeploy never
                        // call StartGettingTab_AppDeployContent again for the lifetime of this
                        // flag.
                        Var_isTabAppDeployContentLoaded = true;
                    }
                    // ########################

                    // Logging
                    App.LogMessage($"[TabControl] Switched to tab: {tabName}");

                    // Storyboard erstmalig in den Ressourcen suchen
                    var tabSwitchStoryboard = this.FindResource("TabSwitchStoryboard") as Storyboard;

                    // Wenn Storyboard gefunden ist...
                    if (tabSwitchStoryboard != null)
                    {
                        // ... animiere das gerade angezeigte Tab.
                        if (selectedTab.Content is FrameworkElement content)
                        {
                            // Reset Opacity auf 0 â†’ sonst kein Fade
                            content.Opacity = 0;

                            // Storyboard starten (richtiges Storyboard benutzen)
                            content.BeginStoryboard(tabSwitchStoryboard);
                        }
                    }

                    // Das aktuelle Tab zu `TabItem_previousTab` hinzufÃ¼gen
                    TabItem_previousTab = selectedTab;
                }
            }
        }


        //#################################################################
        //### Show Disk Usage ##########################################
        //#################################################################

        /// <summary>
        /// Starts async disk usage monitoring.
        /// </summary>
        public void StartDiskUsageMonitoring()
        {
            // A DispatcherTimer raises Tick on the UI thread. Its first tick comes only after one
            // full interval, so the placeholder stays visible for Var_dashboard_interval_s seconds
            // after start.
            this.Timer_disk = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(Var_dashboard_interval_s)
            };

            // This flag is captured by the lambda, so it belongs to this timer's handler and flips
            // only once.
            bool isFirstTick = true; // Var, um den ersten Tick zu erkennen

            this.Timer_disk.Tick += (sender, e) =>
            {
                if (isFirstTick)
                {
                    // Clear removes every child of usage_diskPanel, not just the placeholder. It
                    // runs before the first ShowDiskUsage call, so drive elements created
                    // afterwards are kept.
                    usage_diskPanel.Children.Clear(); // Remove placeholder tutorial box
                    isFirstTick = false;

                    // Show the divider laterally. 
                    if (border_tutorial.IsEnabled)
                    {
                        // The usage info divider is revealed only when the tutorial border is
                        // enabled. Otherwise it stays in its current visibility.
                        grid_tutorial_usageinfo.Visibility = Visibility.Visible;
                    }
                }

                // ShowDiskUsage is async void, so the tick handler does not wait for it. If a pass
                // takes longer than the interval (for example, several unreachable drives at up to
                // 5 s each), the next tick can start another pass before the first finishes.
                ShowDiskUsage();
            };

            // The timer keeps running until ShowDiskUsage stops it after an unhandled error.
            this.Timer_disk.Start();
            // This logs only that the timer started. No drive has been read yet, because the first
            // tick comes one interval later.
            App.LogMessage("[StartDiskUsageMonitoring] Started timer");
        }

        /// <summary>
        /// Just shows the disk usage as executed by the timer.
        /// </summary>
        private async void ShowDiskUsage()
        {
            // Any exception that escapes the per-drive work lands in the outer catch, which stops
            // Timer_disk permanently. Only CSV writing has its own local catch.
            try
            {
                // GetDrives runs on the thread pool. Because this method is started from the
                // UI-thread tick, execution resumes on the UI thread after the await.
                DriveInfo[] drives = await Task.Run(() => DriveInfo.GetDrives());
                // This collects the normalized names of drives that were read successfully in this
                // pass. RemoveUnavailableDrives treats any cached drive missing from this set as
                // gone.
                HashSet<string> availableDrives = new HashSet<string>();

                // Drives are awaited one after another, so the pass takes roughly the sum of the
                // individual read times. Only fixed, network and removable drives are considered.
                foreach (DriveInfo drive in drives)
                {
                    // Nur physische, Netzwerk- und Wechsellaufwerke anzeigen
                    if (drive.DriveType == DriveType.Fixed || drive.DriveType == DriveType.Network || drive.DriveType == DriveType.Removable)
                    {
                        // A null result covers three cases: the drive is not ready, the read timed
                        // out, or the read failed. Skipping it keeps the name out of
                        // availableDrives, so an existing tile for that drive is removed at the
                        // end of this same pass.
                        DriveData driveData = await GetDriveDataAsync(drive, TimeSpan.FromSeconds(5));
                        if (driveData == null) continue;

                        // Trim backslash from drive name and add it to the host drive list
                        string driveNameFormatted = driveData.Name.TrimEnd('\\');
                        // Trimming the trailing backslash turns "C:\" into the key "C:". This key
                        // is used for driveElements, notifiedDrives and the CSV file name.
                        availableDrives.Add(driveNameFormatted);

                        // Formatierung der GrÃ¶ÃŸe und Nutzung
                        double totalSpaceGB = Math.Round(ConvertBytesToGigabytes(driveData.TotalSize), 2);
                        // The "0.00" format always gives two decimals and uses the current
                        // culture's decimal separator, e.g. 465.8 becomes "465.80".
                        string formattedTotalSpaceGB = totalSpaceGB.ToString("0.00");

                        // Free space uses the same byte-to-gigabyte conversion and rounding as the
                        // total, so both columns have the same precision.
                        double freeSpaceGB = Math.Round(ConvertBytesToGigabytes(driveData.AvailableFreeSpace), 2);
                        string formattedFreeSpaceGB = freeSpaceGB.ToString("0.00");

                        // This guards against division by zero. Example: TotalSize 200 and
                        // AvailableFreeSpace 30 give 15% free, hence 85% used. A TotalSize of 0
                        // yields 0% free, so such a drive shows as 100% used.
                        double percentFreeSpace = driveData.TotalSize > 0
                            ? ((double)driveData.AvailableFreeSpace / driveData.TotalSize) * 100
                            : 0;
                        // Only the used percentage is rounded. percentFreeSpace stays unrounded
                        // and is passed on as is to the info text and the CSV line.
                        double percentUsedSpace = Math.Round(100 - percentFreeSpace, 2);
                        // This formatted value is what both the info text and the CSV
                        // UsagePercentage column show.
                        string formattedPercentUsedSpace = percentUsedSpace.ToString("0.00");

                        // If UI element already exists, then...
                        if (driveElements.ContainsKey(driveNameFormatted))
                        {
                            // Deconstruction relies on the tuple order stored in
                            // CreateDriveUIElements. The container element is not needed for an
                            // update.
                            var (container, diskProgressBar, capTextBlock, infoTextBlock, emojiBlock, iconBorder) = driveElements[driveNameFormatted];

                            // ... Update UI safely with async calls
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // The caller already runs on the UI thread, so Invoke executes
                                // this delegate synchronously before the loop moves on.
                                diskProgressBar.Value = percentUsedSpace;

                                // Progressbar und Icon farblich anpassen
                                Brush brush;
                                // Thresholds are strict: 90.00% used falls to the attention
                                // branch, while 90.01% counts as a warning. The same bands are
                                // repeated in CreateDriveUIElements.
                                if (percentUsedSpace > 90)
                                {
                                    // _brushWarning is shared by all drives in this band and is
                                    // also used when tiles are first created.
                                    brush = _brushWarning;
                                    // Add a popup message for the log if it doesn't exist before
                                    if (!notifiedDrives.Contains(driveNameFormatted))
                                    {
                                        // The popup call is not awaited, so display happens
                                        // independently of this update.
                                        _ = AddMessageToNotificationPopup(
                                        "ShowDiskUsage",
                                        WarningLevel.Error,
                                        string.Format(Application.Current.TryFindResource("Text_DriveUsageError") as string ?? "Drive {0} is {1}% full!", driveData.Name, percentUsedSpace)
                                    );
                                        // Once a drive is recorded in this set, crossing from the
                                        // attention band (above 80%) into the warning band (above
                                        // 90%) does not raise the error popup, because the set is
                                        // checked first. Each drive gets only one popup until it
                                        // drops back to normal.
                                        notifiedDrives.Add(driveNameFormatted);
                                    }
                                }
                                else if (percentUsedSpace > 80)
                                {
                                    // _brushAttention covers the range from just above 80% up to
                                    // 90% used.
                                    brush = _brushAttention;
                                    // Add a popup message for the log if it doesn't exist before
                                    if (!notifiedDrives.Contains(driveNameFormatted))
                                    {
                                        // The Warning level is used here, versus Error above 90%.
                                        // The fallback message text is identical for both levels.
                                        _ = AddMessageToNotificationPopup(
                                            "ShowDiskUsage",
                                            WarningLevel.Warning,
                                            string.Format(Application.Current.TryFindResource("Text_DriveUsageWarning") as string ?? "Drive {0} is {1}% full!", driveData.Name, percentUsedSpace)
                                        );
                                        // The drive stays marked until its usage falls to 80% or
                                        // below, which suppresses repeated warnings on every tick.
                                        notifiedDrives.Add(driveNameFormatted);
                                    }
                                }
                                else
                                {
                                    // At 80.00% or less, the drive uses the normal brush.
                                    brush = _brushNormal;
                                    // Remove it from the popup messages if it got back to normal
                                    if (notifiedDrives.Contains(driveNameFormatted))
                                    {
                                        // Removing the name re-arms the notification, so a later
                                        // rise above 80% raises a new popup.
                                        notifiedDrives.Remove(driveNameFormatted);
                                    }
                                }

                                // The bar color is reassigned on every tick, so a change of band
                                // shows up within one interval.
                                diskProgressBar.Foreground = brush;
                                // The transparent border matches the styling of newly created
                                // bars, so updated and new tiles look alike.
                                diskProgressBar.BorderBrush = Brushes.Transparent;

                                // Update the text for the drive et all
                                capTextBlock.Text = $"{driveData.VolumeLabel} ({driveNameFormatted})";
                                // Caption and colors are re-applied on every tick, so a renamed
                                // volume label or a changed text color takes effect on the next
                                // tick.
                                capTextBlock.Foreground = _visibleData.Var_FreeFloatingText_Color;

                                // Update the drive info text
                                infoTextBlock.Text = BuildDriveInfoText(driveData, formattedTotalSpaceGB, formattedFreeSpaceGB, formattedPercentUsedSpace, percentFreeSpace);
                                // This color comes from the same _visibleData source used when
                                // tiles are created, so both paths follow the current light/dark
                                // setting.
                                infoTextBlock.Foreground = _visibleData.Var_FreeFloatingText_Color;

                                // Get the emoji + color for the UI element
                                var (emoji, backgroundColor) = GetIconDataForDrive(driveData.VolumeLabel, driveData.DriveType);
                                // The icon is recomputed on every tick, so a label change can
                                // switch the emoji, e.g. a volume relabelled to "Backup" gets the
                                // data icon.
                                emojiBlock.Text = emoji;
                                // The brush comes from GetIconDataForDrive, which builds a new
                                // brush on each call.
                                iconBorder.Background = backgroundColor;

                            });
                        }
                        // Otherwise, create a new UI element for the new drive (happens when the drive is newly connected)
                        else
                        {
                            // CreateDriveUIElements registers the new controls in driveElements,
                            // so the next tick takes the update path. Popups are only raised on
                            // the update path, so a newly attached drive that is already over 80%
                            // is first announced one interval later.
                            CreateDriveUIElements(driveData, formattedTotalSpaceGB, formattedFreeSpaceGB, formattedPercentUsedSpace, percentUsedSpace, percentFreeSpace);
                        }

                        // Write csv logs if required
                        if (Var_dashboard_localsystemstate_writelogfiles)
                        {
                            // CSV errors are caught per drive and only logged, so they never reach
                            // the outer catch and never stop the timer.
                            try
                            {
                                // Keeping only ASCII letters turns "C:" into "C" for use in the
                                // file name.
                                string sanitizedDriveName = Regex.Replace(driveNameFormatted, @"[^a-zA-Z]", "");
                                // Using the local date gives one file per host, drive and day. A
                                // new file begins after local midnight.
                                string currentDate = DateTime.Now.ToString("yyyyMMdd");
                                // Hostname and Var_logFolder are used as they stand, with no
                                // further validation in this method.
                                string logPath = System.IO.Path.Combine(Var_logFolder, "SysHWUsageLog_" + Hostname + "_drives_" + sanitizedDriveName + "_" + currentDate + ".csv");

                                // The existence check must come before the StreamWriter opens the
                                // file, because append mode creates a missing file and the header
                                // would then never be written.
                                bool fileExists = File.Exists(logPath);
                                // This timestamp uses local time, matching the date used in the
                                // file name.
                                string datestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                // Fields are separated by semicolons. The free-space percentage is
                                // written unrounded with its default formatting, unlike the other
                                // numeric columns.
                                string csv_logentry = $"{datestamp};{formattedPercentUsedSpace};{percentFreeSpace};{formattedTotalSpaceGB};{formattedFreeSpaceGB}";

                                // Append mode adds to an existing file. The using block closes the
                                // file after each entry, so every tick reopens it.
                                using (var sw = new StreamWriter(logPath, true))
                                {
                                    // The header is written only when the file did not exist
                                    // before this write.
                                    if (!fileExists)
                                    {
                                        // The column order matches the order of fields in
                                        // csv_logentry.
                                        sw.WriteLine("Timestamp;UsagePercentage;FreeSpacePercentage;TotalSpaceInGB;FreeSpaceInGB");
                                        // This is logged once per file, on creation.
                                        App.LogMessage($"[ShowDiskUsage] Created csv for Disk " + sanitizedDriveName + " logging at: " + logPath);
                                    }
                                    // This adds exactly one data line per drive per tick.
                                    sw.WriteLine(csv_logentry);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Only this drive's CSV entry is skipped. Other drives and the UI
                                // update continue.
                                App.LogMessage("[ShowDiskUsage] ERROR while writing csv: " + ex);
                            }
                        }
                    }
                }

                // This runs only when the whole loop completes. A pass aborted by an exception
                // removes no tiles.
                RemoveUnavailableDrives(availableDrives); // Entferne Laufwerke, die nicht mehr existieren

            }
            catch (Exception ExceptionMessage)
            {
                // Reaching this point ends disk monitoring, as the timer is stopped below.
                App.LogMessage("[ShowDiskUsage] FATAL ERROR in loop: " + ExceptionMessage);
                // Stopping the timer and sending the popup get their own try, so a failure here is
                // logged instead of escaping an async void method.
                try
                {
                    // Nothing in this method restarts Timer_disk, so no further passes run after
                    // this stop.
                    Timer_disk.Stop();
                    // This confirms in the log that the stop itself succeeded.
                    App.LogMessage("[ShowDiskUsage] Stopped Timer_disk due to a fatal error.");
                    // The popup is not awaited. It tells the user that disk monitoring has ended.
                    _ = this.AddMessageToNotificationPopup(
                        "ShowDiskUsage",
                        WarningLevel.Error,
                        $"{Application.Current.TryFindResource("Error_ReadDiskUsageValues") as string ?? "Error reading disk usage values, function will be terminated."}"
                    );
                }
                catch (Exception StopException)
                {
                    // Only logged; the method returns normally after this.
                    App.LogMessage("[ShowDiskUsage] ERROR while stopping Timer_disk: " + StopException);
                }
            }
        }

        /// <summary>
        /// Returns emoji and color values for a drive. so not every 
        /// UI element has to create its own emoji and color.
        /// This way they are only generated once.
        /// Returns ("emoji", Brush)
        /// </summary>
        /// <param name="volumeLabel"></param>
        /// <param name="driveType"></param>
        /// <returns></returns>
        private (string emoji, Brush backgroundColor) GetIconDataForDrive(string volumeLabel, DriveType driveType)
        {
            // Default emoji & color
            string emojiStringDefault = "💽"; // HDD
            // This default serves fixed drives and any drive type without a specific case below. A
            // new brush is created on each call.
            Brush backgroundColorDefault = (Brush)new BrushConverter().ConvertFromString("#ECEFF1");

            // --- 1. PrioritÃ¤t: Bezeichnung prÃ¼fen ---
            if (!string.IsNullOrEmpty(volumeLabel))
            {
                // The label is lower-cased but not trimmed, and matching is by substring. For
                // example, "Photos" becomes "photos", which contains "os" and gets the system
                // icon.
                string labelTrimmed = volumeLabel.ToLower();

                // Checks run in order and the first match wins, e.g. a label "Game Data" matches
                // "game" before "data".
                if (labelTrimmed.Contains("windows") || labelTrimmed.Contains("os") || labelTrimmed.Contains("system"))
                    return ("💻", (Brush)new BrushConverter().ConvertFromString("#E0F7FA")); // Hellblau
                // This matches labels containing "game" or "spiel" in any letter case.
                if (labelTrimmed.Contains("game") || labelTrimmed.Contains("spiel"))
                    return ("🎮", (Brush)new BrushConverter().ConvertFromString("#EDE7F6")); // Hellviolett
                // A label containing "backup" lands here even on a removable drive, because label
                // checks take priority over the type switch.
                if (labelTrimmed.Contains("data") || labelTrimmed.Contains("daten") || labelTrimmed.Contains("backup"))
                    return ("📦", (Brush)new BrushConverter().ConvertFromString("#FFF3E0")); // Hellorange
                // "drive" is checked only after the three earlier groups have failed to match.
                if (labelTrimmed.Contains("google") || labelTrimmed.Contains("cloud") || labelTrimmed.Contains("drive"))
                    return ("☁\uFE0F", (Brush)new BrushConverter().ConvertFromString("#E3F2FD")); // Hellblau
            }

            // --- 2. PrioritÃ¤t: Laufwerkstyp ---
            switch (driveType)
            {
                // This is reached only when the label is empty or matched none of the groups
                // above.
                case DriveType.Removable:
                    // Removable drives get the plain text "USB" instead of an emoji.
                    return ("USB", Brushes.LightYellow); // Gelb fÃ¼r USB-Sticks
                // Network drives without a matching label get the network symbol.
                case DriveType.Network:
                    return ("🖧", Brushes.Lavender); // Lila fÃ¼r Netzwerk
                // Fixed and other drive types fall back to the default pair built at the start.
                default:
                    // This returns the same default emoji and color for every unmatched case.
                    return (emojiStringDefault, backgroundColorDefault); // Standard-Icon
            }
        }

        /// <summary>
        /// A timeout is used in case a network drive is no longer reachable, as checking for drives can take a long time in this case.
        /// This is a workaround to prevent blocking and the UI can remain responsive during this process.
        /// </summary>
        /// <param name="driveInfo"></param>
        /// <param name="timeout"></param>
        /// <returns>DriveData</returns>
        private async Task<DriveData> GetDriveDataAsync(DriveInfo driveInfo, TimeSpan timeout)
        {
            // Any failure is turned into a null result, so callers only need to check for null.
            try
            {
                // The token passed to Task.Run only stops the task from starting if it is already
                // cancelled. It does not interrupt a read that is in progress. The timeout is
                // enforced by the WhenAny race below.
                using (var cts = new CancellationTokenSource(timeout))
                {
                    // All DriveInfo property reads happen inside the task, because these reads
                    // access the drive and can block, for example on an unreachable network drive.
                    Task<DriveData> driveTask = Task.Run(() =>
                    {
                        // A drive that is not ready, such as a card reader with no media, yields
                        // null without being treated as an error.
                        if (!driveInfo.IsReady) return null;

                        // The values are copied into a DriveData object, so later formatting does
                        // not touch the drive again.
                        return new DriveData
                        {
                            Name = driveInfo.Name,
                            VolumeLabel = driveInfo.VolumeLabel,
                            DriveFormat = driveInfo.DriveFormat,
                            DriveType = driveInfo.DriveType,
                            TotalSize = driveInfo.TotalSize,
                            AvailableFreeSpace = driveInfo.AvailableFreeSpace
                        };
                    }, cts.Token);

                    // If the delay completes first, the method throws to reach the timeout catch.
                    // The read task keeps running in the background, and its result is discarded.
                    if (await Task.WhenAny(driveTask, Task.Delay(timeout)) != driveTask)
                    {
                        // This exception is caught just below and converted into a logged null
                        // result.
                        throw new OperationCanceledException();
                    }

                    // Awaiting rethrows any exception from the read itself, such as an
                    // IOException, which the general catch handles.
                    return await driveTask;
                }
            }
            catch (OperationCanceledException)
            {
                // A timeout is logged by drive name, and the caller simply skips this drive for
                // the current pass.
                App.LogMessage($"[GetDriveDataAsync] Timeout while accessing drive {driveInfo.Name}. It is likely unavailable.");
                // Returning null here removes the drive's tile for this pass, because
                // ShowDiskUsage leaves it out of the available set.
                return null; // If timeout hit, return nothing and continue with other drives
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the full stack trace.
                App.LogMessage($"[GetDriveDataAsync] ERROR accessing drive {driveInfo.Name}: {ex.Message}");
                // Other errors are handled the same way as a timeout.
                return null;
            }
        }

        /// <summary>
        /// Creates UI elements for the host page.
        /// </summary>
        /// <param name="driveData"></param>
        /// <param name="formattedTotalSpaceGB"></param>
        /// <param name="formattedFreeSpaceGB"></param>
        /// <param name="formattedPercentUsedSpace"></param>
        /// <param name="percentUsedSpace"></param>
        /// <param name="percentFreeSpace"></param>
        private void CreateDriveUIElements(DriveData driveData, string formattedTotalSpaceGB, string formattedFreeSpaceGB, string formattedPercentUsedSpace, double percentUsedSpace, double percentFreeSpace)
        {
            // The caller already runs on the UI thread, so Invoke runs this delegate
            // synchronously, and the element is registered before ShowDiskUsage continues.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // This Grid is stored as the first tuple item, and RemoveUnavailableDrives uses it
                // to take the tile off the panel.
                Grid container = new Grid
                {
                    Margin = new Thickness(10, 10, 10, 10)
                };

                // **ICON-DESIGN**
                string driveNameFormatted = driveData.Name.TrimEnd('\\'); // Remove backslash
                (string emoji, Brush backgroundColor) = GetIconDataForDrive(driveData.VolumeLabel, driveData.DriveType);

                // Border for icon backgrounds
                Border iconBorder = new Border
                {
                    Width = 35,
                    Height = 35,
                    CornerRadius = new CornerRadius(8),
                    Background = backgroundColor,
                    BorderThickness = new Thickness(1),
                    BorderBrush = _visibleData.Var_app_accent_color,
                    Margin = new Thickness(0, 2.5, 10, 0),
                    VerticalAlignment = VerticalAlignment.Top
                };

                // Emoji fÃ¼r das Icon
                TextBlock emojiBlock = new TextBlock
                {
                    Text = emoji,
                    FontSize = 16,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    FontFamily = new FontFamily("Segoe UI Emoji, Segoe UI"),
                };

                // The emoji text block is the border's only child, centered inside the 35x35 box.
                iconBorder.Child = emojiBlock;

                // Laufwerksbezeichnung und -info
                TextBlock capTextBlock = new TextBlock
                {
                    Text = $"{driveData.VolumeLabel} ({driveNameFormatted})",
                    TextWrapping = TextWrapping.Wrap,
                    FontWeight = FontWeights.SemiBold,
                    FontSize = _visibleData.Var_FontSizeNormalText,
                    Margin = new Thickness(0, 0, 0, 4)
                };

                // The info text comes from BuildDriveInfoText, so it matches the text the update
                // path writes on later ticks.
                TextBlock infoTextBlock = new TextBlock
                {
                    Text = BuildDriveInfoText(driveData, formattedTotalSpaceGB, formattedFreeSpaceGB, formattedPercentUsedSpace, percentFreeSpace),
                    Margin = new Thickness(0, 4, 0, 0),
                    TextWrapping = TextWrapping.WrapWithOverflow,
                    FontSize = _visibleData.Var_FontSizeNormalText,
                    LineHeight = 18
                };

                // The 0–100 range matches percentUsedSpace directly, so the value needs no
                // scaling.
                ProgressBar diskProgressBar = new ProgressBar
                {
                    Minimum = 0,
                    Maximum = 100,
                    Value = percentUsedSpace,
                    Height = 10,
                    Width = 225,
                    HorizontalAlignment = HorizontalAlignment.Left
                };
                // This subscribes the same handler for every drive bar created here.
                diskProgressBar.SizeChanged += ProgressBar_SizeChanged;

                // The thresholds here must stay identical to those in ShowDiskUsage, or a new tile
                // would change color on its first update.
                Brush brush; // Progressbar-Farbe anpassen
                if (percentUsedSpace > 90)
                {
                    brush = _brushWarning;
                }
                else if (percentUsedSpace > 80)
                {
                    brush = _brushAttention;
                }
                else
                {
                    brush = _brushNormal;
                }

                // This color is applied before the bar is added to the panel, so the first display
                // already shows the right band.
                diskProgressBar.Foreground = brush;
                // Same transparent border as the update path.
                diskProgressBar.BorderBrush = Brushes.Transparent;

                // Change text colors for light/dark mode according to settings
                capTextBlock.Foreground = _visibleData.Var_FreeFloatingText_Color;
                // Both text blocks take their color from _visibleData, as on later updates.
                infoTextBlock.Foreground = _visibleData.Var_FreeFloatingText_Color;

                // The vertical stack holds the caption, the bar and the info text, in that order.
                StackPanel infoStackPanel = new StackPanel
                {
                    Orientation = System.Windows.Controls.Orientation.Vertical,
                };
                // Adding the caption first places it above the progress bar.
                infoStackPanel.Children.Add(capTextBlock);
                infoStackPanel.Children.Add(diskProgressBar);
                infoStackPanel.Children.Add(infoTextBlock);

                // The horizontal stack places the icon to the left of the text column.
                StackPanel driveinfoStackPanel = new StackPanel
                {
                    Orientation = System.Windows.Controls.Orientation.Horizontal
                };
                // The icon border comes before the text column, so it renders leftmost.
                driveinfoStackPanel.Children.Add(iconBorder);
                // The text column follows the icon.
                driveinfoStackPanel.Children.Add(infoStackPanel);


                // The container wraps this stack, and its margin spaces the tiles apart.
                container.Children.Add(driveinfoStackPanel);


                // The indexer overwrites any existing entry for the same key. The tuple order must
                // match the deconstruction in ShowDiskUsage and the Item1 access in
                // RemoveUnavailableDrives.
                driveElements[driveNameFormatted] = (container, diskProgressBar, capTextBlock, infoTextBlock, emojiBlock, iconBorder);

                // New tiles are appended, so their order follows the order in which drives first
                // appeared.
                usage_diskPanel.Children.Add(container);

            });
        }

        /// <summary>
        /// Builds a string with all relevant information about a drive and returns it.
        /// </summary>
        /// <param name="driveData"></param>
        /// <param name="formattedTotalSpaceGB"></param>
        /// <param name="formattedFreeSpaceGB"></param>
        /// <param name="formattedPercentUsedSpace"></param>
        /// <param name="percentFreeSpace"></param>
        /// <returns></returns>
        private string BuildDriveInfoText(DriveData driveData, string formattedTotalSpaceGB, string formattedFreeSpaceGB, string formattedPercentUsedSpace, double percentFreeSpace)
        {
            // The type name is localized through resources, with English fallbacks.
            string driveTypeString;
            // Drive types other than the three listed here get the generic label.
            switch (driveData.DriveType)
            {
                case DriveType.Fixed:
                    // "as string" makes a missing or non-string resource use the fallback.
                    driveTypeString = Application.Current.TryFindResource("DriveType_Fixed") as string ?? "PC drive";
                    break;
                case DriveType.Network:
                    driveTypeString = Application.Current.TryFindResource("DriveType_Network") as string ?? "Network drive";
                    break;
                case DriveType.Removable:
                    driveTypeString = Application.Current.TryFindResource("DriveType_Removable") as string ?? "Removable drive";
                    break;
                default:
                    driveTypeString = Application.Current.TryFindResource("DriveType_Unknown") as string ?? "Drive";
                    break;
            }

            // The format string receives the file system first and the type name second, e.g.
            // "NTFS PC drive" with the fallback.
            string driveInfo = string.Format(
                        Application.Current.TryFindResource("DiskInfo_Type") as string ?? "{0} {1}",
                        driveData.DriveFormat,
                        driveTypeString
                   );

            // The total is already formatted with two decimals by the caller.
            string totalInfo = string.Format(
                        Application.Current.TryFindResource("DiskInfo_TotalSpace") as string ?? "Total capacity: {0} GB",
                        formattedTotalSpaceGB
                   );

            // This uses the rounded used percentage passed in by the caller.
            string usageInfo = string.Format(
                        Application.Current.TryFindResource("DiskInfo_UsedSpace") as string ?? "Used space: {0}%",
                        formattedPercentUsedSpace
                   );

            // Free percent is rounded only for display here, e.g. 33.3333 becomes "33.33". "F2"
            // gives the same digits as the "0.00" format used elsewhere.
            string freeSpaceRounded = percentFreeSpace.ToString("F2");

            // The free line shows both the absolute value in GB and the percentage.
            string freeInfo = string.Format(
                        Application.Current.TryFindResource("DiskInfo_FreeSpace") as string ?? "Free space: {0} GB = {1}%",
                        formattedFreeSpaceGB,
                        freeSpaceRounded
                   );

            // Four lines separated by newlines: type, total, used, free.
            return $"{driveInfo}\n{totalInfo}\n{usageInfo}\n{freeInfo}";
        }

        /// <summary>
        /// Remove drive info for drives which do no longer exist.
        /// </summary>
        /// <param name="availableDrives"></param>
        private void RemoveUnavailableDrives(HashSet<string> availableDrives)
        {
            // ToList takes a snapshot of the stale keys first, because the loop removes entries
            // from driveElements while iterating. Except compares the cached keys against the
            // names seen in this pass.
            foreach (var drive in driveElements.Keys.Except(availableDrives).ToList())
            {
                // The tile is removed from the panel synchronously before its dictionary entry is
                // dropped.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Item1 is the container Grid stored by CreateDriveUIElements.
                    usage_diskPanel.Children.Remove(driveElements[drive].Item1);
                });
                // After this, a drive that reappears is treated as new and gets a fresh tile.
                driveElements.Remove(drive);
            }
        }


        //#################################################################
        //### Show RAM Usage ##########################################
        //#################################################################
        private async void StartRAMUsageMonitoring()
        {
            // The counter initialization is awaited before the timer exists, so the first RAM tick
            // comes at least one interval after initialization finishes. Because the method is
            // async void, callers cannot wait for it.
            await InitializePerformanceCounterAsync();

            // This uses the same interval setting as the disk timer.
            this.Timer_ram = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(Var_dashboard_interval_s)
            };

            // The async lambda is not awaited by the timer, so a slow ShowRAMUsage does not delay
            // the next tick.
            this.Timer_ram.Tick += async (sender, e) =>
            {
                await ShowRAMUsage();
            };

            // Once started, this timer is not stopped anywhere in the code here.
            this.Timer_ram.Start();
            // This logs only after initialization has completed and the timer is running.
            App.LogMessage("[StartRAMUsageMonitoring] Started timer");
        }

    }
}
