/*
 * Drives the main window's live disk and RAM readouts, along with some status and tab-switch
 * housekeeping. StartDiskUsageMonitoring and StartRAMUsageMonitoring each create a DispatcherTimer
 * with the interval Var_dashboard_interval_s. On every disk tick, the code enumerates the drives
 * and reads each one with a timeout. It then either updates the cached controls in driveElements
 * or builds new ones, and finally drops cards for drives that were not read this tick. The RAM
 * tick reads a performance counter and the total physical memory, then writes a usage percentage
 * to fixed named controls. Both paths colour bars with the same 80/90 percent thresholds and, when
 * Var_dashboard_localsystemstate_writelogfiles is set, append one line per tick to a daily CSV in
 * Var_logFolder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Button = System.Windows.Controls.Button;

using System.Security.Principal;
using System.Windows.Data;
using System.Management;
using System.Threading;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using ToolTip = System.Windows.Controls.ToolTip;
using DataObject = System.Windows.DataObject;
using Binding = System.Windows.Data.Binding;
using CheckBox = System.Windows.Controls.CheckBox;
using ToolBar = System.Windows.Controls.ToolBar;
using Cursors = System.Windows.Input.Cursors;
using DataFormats = System.Windows.DataFormats;
using DragDropEffects = System.Windows.DragDropEffects;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using RadioButton = System.Windows.Controls.RadioButton;
using StackPanel = System.Windows.Controls.StackPanel;
using TabControl = System.Windows.Controls.TabControl;
using TextBox = System.Windows.Controls.TextBox;
using TextDecorations = System.Windows.TextDecorations;
using Timer = System.Timers.Timer;

namespace IxnoVio
{
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Sets the supported-OS banner in two places, the AD control section and the server
        /// monitoring section. Each gets either a green check with the detected version name or a
        /// dark red warning. The decision rests only on App.Instance.Var_WindowsVersionName, and
        /// every text comes from an application resource with an English fallback.
        /// </summary>
        private void SetServerOSInfoTexts()
        {
            App.LogMessage($"[SetServerOSInfoTexts] Beginning");
            // The version name must start with this exact prefix. A name such as "Microsoft
            // Windows Server 2022 Standard" takes the supported branch, while any other name,
            // including a client Windows name, takes the warning branch.
            if (App.Instance.Var_WindowsVersionName.StartsWith("Microsoft Windows Server 202"))
            {
                stackpanel_adcontrol_new_textblock_supported_os_icon.Text = "✔️";
                stackpanel_adcontrol_new_textblock_supported_os_border.BorderBrush = Brushes.Green;
                stackpanel_adcontrol_new_textblock_supported_os_leftcolor.Background = Brushes.Green;

                // Text_SupportedOS is expected to hold a {0} placeholder that receives the version
                // name; if the resource is missing or is not a string, the English fallback is
                // used instead.
                stackpanel_adcontrol_new_textblock_supported_os.Text = string.Format((Application.Current.TryFindResource("Text_SupportedOS") as string)
                                    ?? "Supported {0} detected!", App.Instance.Var_WindowsVersionName ?? "");

                // The server monitoring banner gets the same green state, so within this method
                // both banners always agree.
                servermonitoring_textblock_supported_os_icon.Text = "✔️";
                servermonitoring_textblock_supported_os_border.BorderBrush = Brushes.Green;
                servermonitoring_textblock_supported_os_leftcolor.Background = Brushes.Green;
                servermonitoring_textblock_supported_os.Text = string.Format((Application.Current.TryFindResource("Text_SupportedOS") as string)
                    ?? "Supported {0} detected!", App.Instance.Var_WindowsVersionName ?? "");
            }
            else
            {
                stackpanel_adcontrol_new_textblock_supported_os_icon.Text = "⚠";
                stackpanel_adcontrol_new_textblock_supported_os_border.BorderBrush = Brushes.DarkRed;
                stackpanel_adcontrol_new_textblock_supported_os_leftcolor.Background = Brushes.DarkRed;
                // The AD control section uses the multi-line text, which also states the minimum
                // server version, while the monitoring banner below uses the shorter single-line
                // resource.
                stackpanel_adcontrol_new_textblock_supported_os.Text =
                    (Application.Current.TryFindResource("Text_NoServerOS_MultiLine") as string)
                    ?? "This PC is not running a server OS! ServerDesk requires Windows Server version 2022 or higher!";


                servermonitoring_textblock_supported_os_icon.Text = "⚠";
                servermonitoring_textblock_supported_os_border.BorderBrush = Brushes.DarkRed;
                servermonitoring_textblock_supported_os_leftcolor.Background = Brushes.DarkRed;

                servermonitoring_textblock_supported_os.Text =
                    (Application.Current.TryFindResource("Text_NoServerOS_SingleLine") as string)
                    ?? "This PC is not running a server OS!";

            }



            App.LogMessage($"[SetServerOSInfoTexts] Finished");
        }



        // Event handler for tab selection change
        private void TabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // An event with no added items, such as a pure deselection, is ignored.
            if (e.AddedItems.Count > 0)
            {
                // SelectionChanged is a routed event, so selection changes from nested selectors
                // inside a tab, such as a DataGrid or ComboBox, bubble up here too; the TabItem
                // type test filters those out.
                if (e.AddedItems[0] is TabItem selectedTab)
                {
                    // Get the name of the selected tab
                    string tabName = !string.IsNullOrEmpty(selectedTab.Name) ? selectedTab.Name : "Unnamed Tab";

                    // Selecting any tab other than Tab_Help resets the help button's Tag to
                    // "Inactive", and the same applies to settings below, so that Tag value only
                    // survives while its own tab is selected.
                    if (tabName != "Tab_Help")
                    {
                        Button_Open_Tab_Help.Tag = "Inactive";
                    }

                    if (tabName != "Tab_Settings")
                    {
                        Button_Open_Tab_Settings.Tag = "Inactive";
                    }


                    // At this point TabItem_previousTab still refers to the tab being left,
                    // because it is only overwritten at the end of the handler. Moving that
                    // assignment earlier would stop the AdmiFile paths from being saved when the
                    // user leaves that tab.
                    if (TabItem_previousTab != null && TabItem_previousTab.Name == "Tab_AdmiFile" && App.Var_AdmiFileEnabled)
                    {
                        AdmiFile_SaveCurrentPathsToIniFile();
                    }

                    // PC info content is requested again on every visit, unlike AppDeploy below,
                    // which loads only once.
                    if (Tab_PC_Info.IsSelected)
                    {
                        StartGettingPCInfoTabContent();
                    }

                    if (Tab_AdmiFile.IsSelected)
                    {
// Both file panes load on thread-pool threads and are not awaited, so the tab appears at once
// while the listings fill in; the discard only drops the returned task.
_ = Task.Run(() => LoadDirectoryAsync(IniFileHandler.Var_AdmiFile_LeftBoxPath, LeftFileDataGrid, LeftPathBox));
_ = Task.Run(() => LoadDirectoryAsync(IniFileHandler.Var_AdmiFile_RightBoxPath, RightFileDataGrid, RightPathBox));

                        // The drive list is loaded right away on this thread, after both directory
                        // loads have been started.
                        AdmiFile_LoadDrives();
                    }

                    if (Tab_AppDeploy.IsSelected)
                    {
                        // The flag makes AppDeploy content load only on the first visit; it is set
                        // straight after the start call, not when loading finishes.
                        if (!Var_isTabAppDeployContentLoaded)
                        {
                            StartGettingTab_AppDeployContent();
                            Var_isTabAppDeployContentLoaded = true;
                        }
                    }

                    // Log the selected tab name
                    App.LogMessage($"[TabControl] Switched to tab: {tabName}");

                    // Apply the fade-in animation to the content of the selected tab
                    if (this.FindResource("TabSwitchStoryboard") is Storyboard fadeInStoryboard)
                    {
                        // Get the root panel of the selected tab and apply the animation
                        if (selectedTab.Content is FrameworkElement tabContent)
                        {
                            // Opacity is forced to 0 first so the content does not flash at full
                            // opacity before TabSwitchStoryboard begins.
                            tabContent.Opacity = 0; // Set the opacity to 0 to prepare for the animation
                            tabContent.BeginStoryboard(fadeInStoryboard); // Start the fade-in animation
                        }
                    }

                    // Store the current tab as the previous tab for the next switch
                    TabItem_previousTab = selectedTab;
                }
            }
        }



        /// <summary>
        /// A DispatcherTimer raises Tick on the UI thread and only after the first interval has
        /// elapsed, so the first disk readout appears one interval after this call. isFirstTick
        /// lives in the lambda's closure and is shared by all ticks of this timer.
        /// </summary>
        public void StartDiskUsageMonitoring()
        {
            Timer_disk = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(Var_dashboard_interval_s) // Update usage data every Xs
            };
            bool isFirstTick = true;
            Timer_disk.Tick += (sender, e) =>
            {
                // Only the first tick removes the panel's existing children and shows the usage
                // tutorial grid when border_tutorial is enabled. Later ticks leave the cards in
                // usage_diskPanel alone so that ShowDiskUsage can update them in place.
                if (isFirstTick)
                {
                    // Clear panel after timer started once, so it's not cleared every time
                    usage_diskPanel.Children.Clear();

                    isFirstTick = false;
                    if (border_tutorial.IsEnabled)
                    {
                        grid_tutorial_usageinfo.Visibility = Visibility.Visible;
                    }


                }

                // Show disk usage
                ShowDiskUsage();
            };
            Timer_disk.Start();
            App.LogMessage($"[StartDiskUsageMonitoring] Started timer");

        }
        /// <summary>
        /// Because this method is async void and is started from the dispatcher tick, it runs on
        /// the UI thread between awaits. Drive enumeration and each drive read are moved to the
        /// thread pool so that a slow drive does not freeze the window. Drives are read one after
        /// another, so a single unresponsive drive can add up to its five-second timeout to the
        /// tick.
        /// </summary>
        private async void ShowDiskUsage()
        {
            try
            {
                DriveInfo[] allDrives = await Task.Run(() => DriveInfo.GetDrives());
                HashSet<string> availableDrives = new HashSet<string>();
                foreach (DriveInfo drive in allDrives)
                 {
                     // Only fixed, network and removable drives are shown. Other types such as
                     // CD-ROM or RAM disks are skipped and are never added to availableDrives, so
                     // any card they had is removed at the end.
                     if (drive.DriveType == DriveType.Fixed || drive.DriveType == DriveType.Network || drive.DriveType == DriveType.Removable)
                     {
                         // A null result means the drive was not ready, timed out or threw. Such a
                         // drive is left out of availableDrives, so its card disappears this tick
                         // and is rebuilt when the drive answers again.
                         DriveData driveData = await GetDriveDataAsync(drive, TimeSpan.FromSeconds(5));
                         if (driveData != null)
                         {
                             // DriveInfo names end in a backslash, as in "C:\". Trimming it gives
                             // "C:", the same key that CreateDriveUIElements stores, so later
                             // ticks find the existing card.
                             string driveNameFormatted = driveData.Name.TrimEnd('\\');
                             availableDrives.Add(driveNameFormatted);

                             // Sizes are shown rounded to two decimals, but the percentages below
                             // are computed from the raw byte counts, not from these rounded
                             // values.
                             double totalSpaceGB = Math.Round(ConvertBytesToGigabytes(driveData.TotalSize), 2);
                             string formattedTotalSpaceGB = totalSpaceGB.ToString("0.00");
                             double freeSpaceGB = Math.Round(ConvertBytesToGigabytes(driveData.AvailableFreeSpace), 2);
                             string formattedFreeSpaceGB = freeSpaceGB.ToString("0.00");

                             // Calculate percentages
                             double percentFreeSpace = driveData.TotalSize > 0 ? ((double)driveData.AvailableFreeSpace / driveData.TotalSize) * 100 : 0;
                             // A zero TotalSize gives 0% free and so 100% used. For example, 500
                             // GB total with 100 GB free gives 20% free and 80.00% used; that is
                             // not above 80, so the bar stays in the normal colour.
                             double percentUsedSpace = Math.Round(100 - percentFreeSpace, 2);
                             string formattedPercentUsedSpace = percentUsedSpace.ToString("0.00");

                             // A drive that already has a card from an earlier tick is updated in
                             // place; a newly seen drive gets its controls built once by
                             // CreateDriveUIElements.
                             if (driveElements.ContainsKey(driveNameFormatted))
                             {
                                 // The tuple order must match what CreateDriveUIElements stores:
                                 // grid, progress bar, caption, info text, emoji text, icon
                                 // border.
                                 var (grid, diskProgressBar, diskCapTextBlock, diskTextBlock, emojiBlock, iconBorder) = driveElements[driveNameFormatted];
                                 // Dispatcher.Invoke runs the control updates on the UI thread,
                                 // whichever thread the continuation is on.
                                 Application.Current.Dispatcher.Invoke(() =>
                                 {
                                     diskProgressBar.Value = percentUsedSpace;

                                     Brush barColor;
                                     // Usage above 90% counts as an error and above 80% as a
                                     // warning. notifiedDrives holds one flag per drive whatever
                                     // the level, so each drive raises at most one popup until its
                                     // usage falls to 80% or less. A drive first flagged at 85%
                                     // gets no second popup when it passes 90%.
                                     if (percentUsedSpace > 90)
                                     {
                                         barColor = _brushWarning;
                                         if (!notifiedDrives.Contains(driveNameFormatted))
                                         {
                                             AddMessageToNotificationPopup("ShowDiskUsage", MainWindow.WarningLevel.Error, string.Format(
                                                 (Application.Current.TryFindResource("Text_DriveUsageError") as string) ?? "Drive {0} is {1}% full!",
                                                 driveData.Name, percentUsedSpace));

                                             notifiedDrives.Add(driveNameFormatted);
                                         }
                                     }
                                     else if (percentUsedSpace > 80)
                                     {
                                         barColor = _brushAttention;
                                         if (!notifiedDrives.Contains(driveNameFormatted))
                                         {
                                             AddMessageToNotificationPopup("ShowDiskUsage", MainWindow.WarningLevel.Warning, string.Format(
                                                 (Application.Current.TryFindResource("Text_DriveUsageWarning") as string) ?? "Drive {0} is {1}% full!",
                                                 driveData.Name, percentUsedSpace));

                                             notifiedDrives.Add(driveNameFormatted);
                                         }
                                     }
                                     else
                                     {
                                         barColor = _brushNormal;
                                         // If disk usage is at or below 80%, remove notification flag
                                         if (notifiedDrives.Contains(driveNameFormatted))
                                         {
                                             notifiedDrives.Remove(driveNameFormatted);
                                         }
                                     }

                                     diskProgressBar.Foreground = barColor;
                                     diskProgressBar.BorderBrush = Brushes.Transparent;

                                     // Update disk capacity text
                                     diskCapTextBlock.Text = $"{driveData.VolumeLabel} ({driveNameFormatted})";
                                     // Text colours are reapplied on every tick, so a change to
                                     // Var_FreeFloatingText_Color reaches existing cards on their
                                     // next update.
                                     diskCapTextBlock.Foreground = _visibleData.Var_FreeFloatingText_Color;

                                     // Update total space text
                                     diskTextBlock.Text = BuildDriveInfoText(driveData, formattedTotalSpaceGB, formattedFreeSpaceGB, formattedPercentUsedSpace, percentFreeSpace);
                                     diskTextBlock.Foreground = _visibleData.Var_FreeFloatingText_Color;

                                     // Update icon and background color
                                     var (icon, background) = GetIconDataForDrive(driveData.VolumeLabel, driveData.DriveType);
                                     emojiBlock.Text = icon;
                                     iconBorder.Background = background;
                                 });
                             }
                             else
                             {
                                 CreateDriveUIElements(driveData, formattedTotalSpaceGB, formattedFreeSpaceGB, formattedPercentUsedSpace, percentUsedSpace, percentFreeSpace);
                             }

                             // Save csv file if enabled
                             if (Var_dashboard_localsystemstate_writelogfiles)
                             {
                                 try
                                 {
                                     // Non-letters are stripped for the file name, so "C:" becomes
                                     // "C".
                                     string driveLetter = System.Text.RegularExpressions.Regex.Replace(driveNameFormatted, "[^a-zA-Z]", "");
                                     string currentDate = DateTime.Now.ToString("yyyyMMdd");
                                     // The date in the file name starts a new file each day, one
                                     // per host and drive letter.
                                     string csvFilePath = Path.Combine(Var_logFolder, $"SysHWUsageLog_{Hostname}_drives_{driveLetter}_{currentDate}.csv");
                                     // Existence is checked before the writer opens the file,
                                     // because opening in append mode creates it; this check
                                     // decides whether the header row is written first.
                                     bool csvFileExists = File.Exists(csvFilePath);
                                     string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                     // Fields are separated by semicolons; the free percentage is
                                     // written unrounded, unlike the other fields.
                                     string logLine = $"{timestamp};{formattedPercentUsedSpace};{percentFreeSpace};{formattedTotalSpaceGB};{formattedFreeSpaceGB}";

                                     using (StreamWriter sw = new StreamWriter(csvFilePath, true))
                                     {
                                         if (!csvFileExists)
                                         {
                                             // Add header if file doesn't exist
                                             sw.WriteLine("Timestamp;UsagePercentage;FreeSpacePercentage;TotalSpaceInGB;FreeSpaceInGB");
                                             App.LogMessage($"[ShowDiskUsage] Created csv for Disk {driveLetter} logging at: {csvFilePath}");
                                         }
                                         sw.WriteLine(logLine);
                                     }
                                 }
                                 catch (Exception ex)
                                 {
                                     // A CSV failure is only logged; the card has already been
                                     // updated and the loop goes on with the next drive.
                                     App.LogMessage($"[ShowDiskUsage] ERROR while writing csv: {ex}");
                                 }
                             }
                         }
                     }
                 }

                // Remove unavailable drives from UI and collection
                RemoveUnavailableDrives(availableDrives);
            }
            catch (Exception ex)
            {
                // Anything escaping the per-drive handling, such as a failure in GetDrives or in a
                // UI update, ends disk monitoring: the timer is stopped and the user gets one
                // popup.
                App.LogMessage($"[ShowDiskUsage] FATAL ERROR in loop: {ex}");
                try
                {
                    // Stopping the timer is guarded separately, so a failure here is logged and
                    // does not escape an async void method, where it would be raised on the
                    // dispatcher.
                    Timer_disk.Stop();
                    App.LogMessage($"[ShowDiskUsage] Stopped Timer_disk due to a fatal error.");
                    AddMessageToNotificationPopup("ShowDiskUsage", MainWindow.WarningLevel.Error, (Application.Current.TryFindResource("Error_ReadDiskUsageValues") as string)
                        ?? "Error reading disk usage values, function will be terminated.");
                }
                catch (Exception stopEx)
                {
                    App.LogMessage($"[ShowDiskUsage] ERROR while stopping Timer_disk: {stopEx}");
                }
            }
        }

        /// <summary>
        /// Label keywords are matched case-insensitively as substrings before the drive type is
        /// looked at, and the first matching group wins. For example, the label "Photos" contains
        /// "os" and gets the computer icon, and "Data Drive" gets the package icon because the data
        /// group is tested before the cloud group. With no keyword match, removable and network
        /// drives get their own icons and every other type gets the default.
        /// </summary>
        private (string icon, Brush background) GetIconDataForDrive(string volumeLabel, DriveType driveType)
        {
            string icon = "💽"; // Defaults
            Brush background = (Brush)new BrushConverter().ConvertFromString("#ECEFF1");

            // Specific labels
            if (!string.IsNullOrEmpty(volumeLabel))
            {
                string labelLower = volumeLabel.ToLower();

                if (labelLower.Contains("windows") || labelLower.Contains("os") || labelLower.Contains("system"))
                    return ("💻", (Brush)new BrushConverter().ConvertFromString("#E0F7FA"));

                if (labelLower.Contains("game") || labelLower.Contains("spiel"))
                    return ("🎮", (Brush)new BrushConverter().ConvertFromString("#EDE7F6"));

                if (labelLower.Contains("data") || labelLower.Contains("daten") || labelLower.Contains("backup"))
                    return ("📦", (Brush)new BrushConverter().ConvertFromString("#FFF3E0"));

                if (labelLower.Contains("google") || labelLower.Contains("cloud") || labelLower.Contains("drive"))
                    return ("☁️", (Brush)new BrushConverter().ConvertFromString("#E3F2FD"));
            }

            // DriveType fallback
            switch (driveType)
            {
                case DriveType.Removable:
                    icon = "USB";
                    background = Brushes.LightYellow;
                    break;

                case DriveType.Network:
                    icon = "🖧";
                    background = Brushes.Lavender;
                    break;
            }

            return (icon, background);
        }


        /// <summary>
        /// IsReady and the size properties are read on a thread-pool thread, since a disconnected
        /// share can block on them. The token given to Task.Run only stops a task that has not yet
        /// started; the timeout itself comes from racing the read against Task.Delay. If the delay
        /// wins, the thrown OperationCanceledException becomes null here, while the read keeps
        /// running in the background and its result is never used.
        /// </summary>
        private async Task<DriveData> GetDriveDataAsync(DriveInfo driveInfo, TimeSpan timeout)
        {
            try
            {
                using (var cts = new CancellationTokenSource(timeout))
                {
                    var readTask = Task.Run(() =>
                    {
                        // Check if drive is ready
                        if (!driveInfo.IsReady)
                            return null;

                        // Every property is copied into DriveData inside the task, so the UI code
                        // works only with this snapshot and not with the live DriveInfo.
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
                    if (await Task.WhenAny(readTask, Task.Delay(timeout)) != readTask)
                        throw new OperationCanceledException(cts.Token);
                    return await readTask;
                }
            }
            catch (OperationCanceledException)
            {
                App.LogMessage($"[GetDriveDataAsync] Timeout while accessing drive {driveInfo.Name}. It is likely unavailable.");
                return null;
            }
            catch (Exception ex)
            {
                // Other exceptions, for example an IOException from a drive that stops being ready
                // mid-read, are also reduced to null after logging, so the caller treats them like
                // a timeout.
                App.LogMessage($"[GetDriveDataAsync] ERROR accessing drive {driveInfo.Name}: {ex.Message}");
                return null;
            }
        }




        /// <summary>
        /// Builds one card: a Grid holding a horizontal StackPanel with the icon border and a
        /// vertical stack of caption, progress bar and info text. The controls are registered in
        /// driveElements under the trimmed drive name, the same key ShowDiskUsage uses. Item1, the
        /// Grid, is what RemoveUnavailableDrives later takes off usage_diskPanel.
        /// </summary>
        private void CreateDriveUIElements(DriveData driveData, string formattedTotalSpaceGB, string formattedFreeSpaceGB, string formattedPercentUsedSpace, double percentUsedSpace, double percentFreeSpace)
        {
            // Create container for drive information
            Application.Current.Dispatcher.Invoke(() =>
            {
                Grid driveInfoContainer = new Grid
                {
                    Margin = new Thickness(10)
                };


                // Extract drive letter (without backslash)
                string driveLetter = driveData.Name.TrimEnd('\\');
                var (icon, background) = GetIconDataForDrive(driveData.VolumeLabel, driveData.DriveType);

                // Background with icon
                Border iconBorder = new Border
                {
                    Width = 35,
                    Height = 35,
                    CornerRadius = new CornerRadius(8),
                    Background = background,
                    BorderThickness = new Thickness(1),
                    BorderBrush = _visibleData.Var_app_accent_color,
                    Margin = new Thickness(0, 2.5, 10, 0),
                    VerticalAlignment = VerticalAlignment.Top
                };

                // Emoji icon
                TextBlock emojiIconTextBlock = new TextBlock
                {
                    Text = icon,
                    FontSize = 16,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    FontFamily = new FontFamily("Segoe UI Emoji, Segoe UI")

                };

                iconBorder.Child = emojiIconTextBlock;

                // TextBlock for disk capacity (e.g., "C:")
                TextBlock diskCapTextBlock = new TextBlock
                {
                    Text = $"{driveData.VolumeLabel} ({driveLetter})",
                    TextWrapping = TextWrapping.Wrap,
                    FontWeight = FontWeights.SemiBold,
                    FontSize = _visibleData.Var_FontSizeNormalText,
                    Margin = new Thickness(0, 0, 0, 4)
                };

                // TextBlock for total space
                TextBlock diskTextBlock = new TextBlock
                {
                    Text = BuildDriveInfoText(driveData, formattedTotalSpaceGB, formattedFreeSpaceGB, formattedPercentUsedSpace, percentFreeSpace),
                    Margin = new Thickness(0, 4, 0, 0),
                    TextWrapping = TextWrapping.WrapWithOverflow,
                    FontSize = _visibleData.Var_FontSizeNormalText,
                    LineHeight = 18
                };

                // Progress bar with percentage of used disk space
                ProgressBar diskProgressBar = new ProgressBar
                {
                    Minimum = 0,
                    Maximum = 100,
                    Value = percentUsedSpace,
                    Height = 10,
                    Width = 225,
                    HorizontalAlignment = HorizontalAlignment.Left,
                };

                // Subscribe to the SizeChanged event
                diskProgressBar.SizeChanged += ProgressBar_SizeChanged;

                // Apply color coding to the progress bar    
                Brush barColor;
                // These are the same thresholds as the in-place update in ShowDiskUsage, but no
                // popup is raised here. A drive already above 80% when its card is built is first
                // reported on its second tick, when the update branch runs.
                if (percentUsedSpace > 90)
                {
                    barColor = _brushWarning;
                }
                else if (percentUsedSpace > 80)
                {
                    barColor = _brushAttention;
                }
                else
                {
                    barColor = _brushNormal;
                }

                diskProgressBar.Foreground = barColor;
                diskProgressBar.BorderBrush = Brushes.Transparent;

                // Apply color to the texts   
                diskCapTextBlock.Foreground = _visibleData.Var_FreeFloatingText_Color;
                diskTextBlock.Foreground = _visibleData.Var_FreeFloatingText_Color;

                StackPanel labelAndBarPanel = new StackPanel
                {
                    Orientation = System.Windows.Controls.Orientation.Vertical,
                };

                labelAndBarPanel.Children.Add(diskCapTextBlock);
                labelAndBarPanel.Children.Add(diskProgressBar);
                labelAndBarPanel.Children.Add(diskTextBlock);

                StackPanel mainpanel = new StackPanel
                {
                    Orientation = System.Windows.Controls.Orientation.Horizontal,
                };

                mainpanel.Children.Add(iconBorder);
                mainpanel.Children.Add(labelAndBarPanel);

                driveInfoContainer.Children.Add(mainpanel);

                // Store grid elements for future updates
                driveElements[driveLetter] = (driveInfoContainer, diskProgressBar, diskCapTextBlock, diskTextBlock, emojiIconTextBlock, iconBorder);

                // Add container to main panel
                usage_diskPanel.Children.Add(driveInfoContainer);
            });
        }

        /// <summary>
        /// Returns four newline-separated lines: file system and type, total GB, used percent, and
        /// free GB with free percent. Each line comes from a resource template whose placeholders
        /// are filled in order, with an English fallback when the resource is missing. Both the
        /// update path and the card builder call this, so their text matches.
        /// </summary>
        private string BuildDriveInfoText(DriveData driveData, string formattedTotalSpaceGB, string formattedFreeSpaceGB, string formattedPercentUsedSpace,
    double percentFreeSpace)
        {
            // Map DriveType to readable language
            string driveTypeText;
            // Only the three types that ShowDiskUsage lets through get their own names; the
            // default branch covers any other type.
            switch (driveData.DriveType)
            {
                case DriveType.Fixed:
                    driveTypeText = Application.Current.TryFindResource("DriveType_Fixed") as string ?? "PC drive";
                    break;
                case DriveType.Network:
                    driveTypeText = Application.Current.TryFindResource("DriveType_Network") as string ?? "Network drive";
                    break;
                case DriveType.Removable:
                    driveTypeText = Application.Current.TryFindResource("DriveType_Removable") as string ?? "Removable drive";
                    break;
                default:
                    driveTypeText = Application.Current.TryFindResource("DriveType_Unknown") as string ?? "Drive";
                    break;
            }

            // Lokalisierte Zeilen zusammenbauen
            string line1 = string.Format(
                (Application.Current.TryFindResource("DiskInfo_Type") as string) ?? "{0} {1}",
                driveData.DriveFormat, driveTypeText
            );

            string line2 = string.Format(
                (Application.Current.TryFindResource("DiskInfo_TotalSpace") as string) ?? "Total capacity: {0} GB",
                formattedTotalSpaceGB
            );

            string line3 = string.Format(
                (Application.Current.TryFindResource("DiskInfo_UsedSpace") as string) ?? "Used space: {0}%",
                formattedPercentUsedSpace
            );

            // percentFreeSpace arrives unrounded, and F2 formats it to two decimals, so 20.123
            // becomes "20.12".
            string roundedFreeSpacePercent = percentFreeSpace.ToString("F2");
            string line4 = string.Format(
                (Application.Current.TryFindResource("DiskInfo_FreeSpace") as string) ?? "Free space: {0} GB = {1}%",
                formattedFreeSpaceGB, roundedFreeSpacePercent
            );

            return $"{line1}\n{line2}\n{line3}\n{line4}";
        }


        /// <summary>
        /// Every key in driveElements that was not seen this tick is removed. ToList copies the
        /// difference first, because removing entries while enumerating the dictionary's Keys would
        /// throw. The card is taken off usage_diskPanel before the entry is dropped, since the
        /// entry holds the reference used to find it.
        /// </summary>
        private void RemoveUnavailableDrives(HashSet<string> availableDrives)
        {
            foreach (var drive in driveElements.Keys.Except(availableDrives).ToList())
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    usage_diskPanel.Children.Remove(driveElements[drive].Item1);
                });

                driveElements.Remove(drive);
            }
        }

        /// <summary>
        /// The performance counter is initialised before the timer is created, so the first tick
        /// normally finds it ready; ShowRAMUsage retries the initialisation if it is still null.
        /// Because the method is async void, it may return to its caller before Timer_ram exists.
        /// </summary>
        private async void StartRAMUsageMonitoring()
        {
            await InitializePerformanceCounterAsync();

            Timer_ram = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(Var_dashboard_interval_s) // Update usage data every Xs
            };
            Timer_ram.Tick += async (sender, e) =>
            {
                await ShowRAMUsage();
            };
            Timer_ram.Start();
            App.LogMessage($"[StartRAMUsageMonitoring] Started timer");

        }
        private async Task ShowRAMUsage()
        {
            try
            {
                // A missing counter gets one more initialisation attempt. If it is still null
                // afterwards, monitoring ends through StopRAMUsageTimerAndUpdateUI with the
                // localized failure text.
                if (Counter_availmemoryCounter == null)
                {
                    await InitializePerformanceCounterAsync();
                    if (Counter_availmemoryCounter == null)
                    {
                        App.LogMessage("[ShowRAMUsage] Counter_availmemoryCounter is not initialized");
                        await StopRAMUsageTimerAndUpdateUI((Application.Current.TryFindResource("RAMUsageDetectionFailed") as string)
                            ?? "RAM usage detection failed!");
                        return;
                    }
                }
                // NextValue runs on the thread pool. Its result divided by 1024 is treated as
                // gigabytes below, next to the total that is converted from bytes.
                float usageinfo_ram_avail = await Task.Run(() => Counter_availmemoryCounter.NextValue() / 1024f);
                usageinfo_ram_avail = (float)Math.Round(usageinfo_ram_avail, 2);
                string formattedusageinfo_ram_avail = usageinfo_ram_avail.ToString("0.00");

                // A zero or negative total counts as a failed reading and ends RAM monitoring the
                // same way.
                long totalPhysicalMemoryBytes = await GetTotalPhysicalMemoryAsync();
                if (totalPhysicalMemoryBytes <= 0)
                {
                    App.LogMessage("[ShowRAMUsage] Invalid total physical memory value");
                    await StopRAMUsageTimerAndUpdateUI((Application.Current.TryFindResource("RAMUsageDetectionFailed") as string)
                        ?? "RAM usage detection failed!");
                    return;
                }

                // Bytes are converted to gigabytes with 1024-based units, so 17179869184 bytes
                // gives 16.00.
                double totalPhysicalMemoryGB = totalPhysicalMemoryBytes / (1024.0 * 1024.0 * 1024.0);
                string usageinfo_ram_total_formatted = totalPhysicalMemoryGB.ToString("0.00");

                if (totalPhysicalMemoryGB == 0)
                {
                    App.LogMessage("[ShowRAMUsage] totalPhysicalMemoryGB is 0");
                    await StopRAMUsageTimerAndUpdateUI((Application.Current.TryFindResource("RAMUsageDetectionFailed") as string)
                        ?? "RAM usage detection failed!");
                    return;
                }

                // Usage is one minus the available share. For example, 4.00 GB available out of
                // 16.00 GB total gives (1 - 0.25) * 100 = 75.00%. The available value used here
                // has already been rounded to two decimals.
                float usageinfo_ram_usage_percentage_nonrounded = (float)((1 - (usageinfo_ram_avail / totalPhysicalMemoryGB)) * 100);
                double usageinfo_ram_usage_percentage_rounded = Math.Round(usageinfo_ram_usage_percentage_nonrounded, 2);
                // PadLeft uses U+2007, the figure space, which is as wide as a digit, so "5.00"
                // becomes " 5.00" and keeps the same width as "75.00"; "100.00" is already longer
                // and is left as is.
                string usageinfo_ram_usage_percentage_rounded_formatted = usageinfo_ram_usage_percentage_rounded.ToString("0.00").PadLeft(5, '\u2007');

                // Update UI
                await this.Dispatcher.InvokeAsync(() =>
                {
                    // Returning here skips only the UI update; the CSV logging after this call
                    // still runs.
                    if (wrappanel_usageinfo_ram_total_formatted_desc == null || prog_bar_ram_usage == null)
                    {
                        App.LogMessage("[ShowRAMUsage] One or more UI elements are not initialized");
                        return;
                    }

                    // Labels
                    wrappanel_usageinfo_ram_total_formatted_desc.Text =
                        (Application.Current.TryFindResource("RAM_TotalCapacity") as string) ?? "Total capacity:";
                    wrappanel_usageinfo_ram_total_formatted_desc.TextAlignment = TextAlignment.Left;

                    wrappanel_usageinfo_ram_formattedusageinfo_ram_avail_desc.Text =
                        (Application.Current.TryFindResource("RAM_CurrentlyAvailable") as string) ?? "Currently available:";

                    wrappanel_usageinfo_ram_usage_percentage_rounded_formatted_desc.Text =
                        (Application.Current.TryFindResource("wrappanel_usageinfo_ram_formattedusageinfo_ram_avail_value_Text") as string) ?? "Usage:";

                    // Values
                    wrappanel_usageinfo_ram_total_formatted_value.Text = $"{usageinfo_ram_total_formatted} GB";
                    wrappanel_usageinfo_ram_formattedusageinfo_ram_avail_value.Text = $"{formattedusageinfo_ram_avail} GB";
                    wrappanel_usageinfo_ram_usage_percentage_rounded_formatted_value.Text = $"{usageinfo_ram_usage_percentage_rounded_formatted}%";

                    // Update progress bar
                    prog_bar_ram_usage.Value = usageinfo_ram_usage_percentage_rounded;

                    // The colour thresholds match the disk bars: the warning brush above 90, the
                    // attention brush above 80, and the normal brush otherwise.
                    if (usageinfo_ram_usage_percentage_rounded > 90)
                        prog_bar_ram_usage.Foreground = _brushWarning;
                    else if (usageinfo_ram_usage_percentage_rounded > 80)
                        prog_bar_ram_usage.Foreground = _brushAttention;
                    else
                        prog_bar_ram_usage.Foreground = _brushNormal;
                }, System.Windows.Threading.DispatcherPriority.Normal);

                // CSV log
                if (Var_dashboard_localsystemstate_writelogfiles)
                {
                    try
                    {
                        // A missing log folder or hostname ends this tick without writing, but the
                        // timer keeps running.
                        if (string.IsNullOrEmpty(Var_logFolder) || string.IsNullOrEmpty(Hostname))
                        {
                            App.LogMessage("[ShowRAMUsage] Log folder or hostname is not set");
                            return;
                        }

                        string currentDate = DateTime.Now.ToString("yyyyMMdd");
                        // One RAM file is kept per host and day, and its header is written only
                        // when the file did not exist before this write.
                        string csvFilePath = Path.Combine(Var_logFolder, $"SysHWUsageLog_{Hostname}_ram_{currentDate}.csv");
                        bool csvFileExists = File.Exists(csvFilePath);

                        string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        // Only the padded usage percentage is logged, so the value can start with
                        // a figure space.
                        string logLine = $"{timestamp};{usageinfo_ram_usage_percentage_rounded_formatted}";

                        using (StreamWriter sw = new StreamWriter(csvFilePath, true))
                        {
                            if (!csvFileExists)
                            {
                                sw.WriteLine("Timestamp;UsagePercentage");
                                App.LogMessage($"[ShowRAMUsage] Created CSV for RAM logging at: {csvFilePath}");
                            }
                            sw.WriteLine(logLine);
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
                // Any other failure, including one in GetTotalPhysicalMemoryAsync or in the
                // awaited UI update, is logged and handed to StopRAMUsageTimerAndUpdateUI with the
                // same failure text.
                App.LogMessage($"[ShowRAMUsage] ERROR: {ex}");
                await StopRAMUsageTimerAndUpdateUI((Application.Current.TryFindResource("RAMUsageDetectionFailed") as string)
                        ?? "RAM usage detection failed!");
                return;
            }
        }
    }
}
