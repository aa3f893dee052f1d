/*
 * Shows a window that lists pending package updates reported by the winget command-line tool and
 * installs the ones the user selects. A check runs "winget update" on a background task, parses
 * its text table row by row and adds UpdateItem entries to the bound Updates collection through
 * the UI dispatcher. An install runs one "winget upgrade" per selected item and removes each item
 * whose process exits with code 0. Both operations share _cancellationTokenSource, which the
 * cancel button and window closing signal and which is polled only between rows or packages.
 * Background, title bar and context menu colors follow the application's dark-mode flag, applied
 * on Loaded and again on every DarkModeChanged event until the window closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;

namespace IxnoVio
{
    public partial class WinAppsUpdater : Window
    {
        /// <summary>
        /// Shared by the update search and the installer, and each run replaces it with a new
        /// source. Cancellation is seen only by those loops at their next check, so a winget
        /// process that is already running is left to finish.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// DWM attribute ids chosen by UseImmersiveDarkMode: 19 is used for builds 17763 to 18984,
        /// and 20 from build 18985 on.
        /// </summary>
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE_BEFORE_20H1 = 19;
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;
        /// <summary>
        /// Makes sure DarkModeChangedHandler is added only once even if Loaded fires again, and
        /// removed in Closed only when it was actually added.
        /// </summary>
        private bool _isDarkModeHandlerAttached = false; // Track subscription

        #region Main Variables
        /// <summary>
        /// Bound to updatesGrid, so it may only change on the UI thread. That is why the background
        /// parse and install loops add and remove items through Dispatcher.Invoke.
        /// </summary>
        public ObservableCollection<UpdateItem> Updates { get; set; } = new ObservableCollection<UpdateItem>();
        /// <summary>
        /// Brushes supplied by the constructor. Var_app_accent_color is copied into the window
        /// resources by SetBackgroundColor.
        /// </summary>
        public Brush Var_mainwindow_boxes_transparency_normal { get; set; }
        public Brush Var_mainwindow_border_brush { get; set; }
        public Brush Var_app_accent_color { get; set; }
        /// <summary>
        /// True while a search is running so that a second click returns at once. It is set only
        /// after the internet check succeeds, and cleared in that branch's finally or in the
        /// offline branch.
        /// </summary>
        private bool Bool_isChecking { get; set; } = false;
        #endregion

        #region Constructor
        /// <summary>
        /// The caller passes in the theme brushes. DataContext is the window itself so XAML
        /// bindings can reach Updates and the brush properties.
        /// </summary>
        public WinAppsUpdater(Brush boxesTransparencyNormal, Brush borderBrush, Brush accentColor)
        {
            InitializeComponent();

            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.DataContext = this;
            // Theme work waits for Loaded because SetTitleBarTheme needs the native window handle,
            // which does not exist yet in the constructor.
            this.Loaded += WinAppsUpdater_Loaded;
            
            this.Closing += WinAppsUpdater_Closing;
            // Removing the handler from the application-wide DarkModeChanged event stops
            // App.Instance from holding the closed window and from repainting it.
            this.Closed += (s, e) =>
            {
                if (_isDarkModeHandlerAttached)
                {
                    App.Instance.DarkModeChanged -= DarkModeChangedHandler;
                    _isDarkModeHandlerAttached = false;
                }
            };
            
            // Check admin mode and update title
            if (IsRunAsAdmin())
            {
                // Appends the localized admin label in brackets. If the resource is missing, the
                // cast yields null and the title ends with empty brackets.
                this.Title = $"{this.Title} [{Application.Current.TryFindResource("Text_AdminMode") as string}]";
            }


            // Initialize collection
            Updates = new ObservableCollection<UpdateItem>();
            // Updates is replaced just above, so the grid is pointed explicitly at this new
            // instance rather than at the one from the property initializer.
            updatesGrid.ItemsSource = Updates;

            Var_mainwindow_boxes_transparency_normal = boxesTransparencyNormal;
            Var_mainwindow_border_brush = borderBrush;
            Var_app_accent_color = accentColor;
        }
        #endregion

        #region Title and Color
        /// <summary>
        /// Applies the current theme once the window handle exists, then subscribes to later theme
        /// changes.
        /// </summary>
        private void WinAppsUpdater_Loaded(object sender, RoutedEventArgs e)
        {
            SetBackgroundColor();
            
            // Subscribe to dark mode changes
            if (!_isDarkModeHandlerAttached)
            {
                App.Instance.DarkModeChanged += DarkModeChangedHandler;
                _isDarkModeHandlerAttached = true;
            }
        }

        /// <summary>
        /// The isDark argument is not read. SetBackgroundColor fetches the current setting from
        /// App.Instance itself.
        /// </summary>
        private void DarkModeChangedHandler(bool isDark)
        {
            SetBackgroundColor();
        }

        /// <summary>
        /// When MainWindow.Instance is already null, this window is the last one, so closing it
        /// cleans up the application and then shuts it down. Any exception is logged and shown
        /// instead of being thrown.
        /// </summary>
        private void WinAppsUpdater_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Close Application when MainWindow was already closed
                if (MainWindow.Instance == null)
                {
                    // Cleanup resources
                    App.Instance.Cleanup();
                    // Shutdown application
                    Application.Current.Shutdown();
                }
            }
            catch (Exception ex)
            {
                App.LogMessage($"[WinAppsUpdater_Closing] ERROR closing WinAppsUpdater: {ex}");
                // The resource text may contain a literal backslash-n, which is turned into a real
                // line break before the exception message is inserted at {0}.
                App.MessageBoxHelper.Show(
                    string.Format(
                        (Application.Current.TryFindResource("Error_Generic") as string ?? "An error occurred:\n{0}")
                        .Replace("\\n", Environment.NewLine),
                        ex.Message
                    ),
                    App.AppName ?? "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
        }

        /// <summary>
        /// Returns an HRESULT in which 0 means success; UseImmersiveDarkMode checks for exactly
        /// that value.
        /// </summary>
        [DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

        /// <summary>
        /// Imported by ordinal rather than by name. A failure to bind the export throws when the
        /// function is called, and EnableDarkSystemMenu and EnableLightSystemMenu catch and log
        /// that.
        /// </summary>
        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "#135")]
        private static extern int SetPreferredContextMenueColor(int preferredAppMode);

        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "#136")]
        private static extern void FlushMenuThemes();

        /// <summary>
        /// Cancels and disposes the shared token source so a search or install loop that is still
        /// running stops at its next check. The null checks cover a window closed before any run
        /// started.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
        }

        /// <summary>
        /// Runs on Loaded and on every DarkModeChanged event. A single read of DarkModeEnabled
        /// drives the background, the context menu mode and the title bar, so all three stay
        /// consistent.
        /// </summary>
        public void SetBackgroundColor()
        {
            App.LogMessage("[SetBackgroundColor] Beginning");

            var darkModeEnabled = App.Instance?.DarkModeEnabled ?? false;

            if (darkModeEnabled)
            {
                this.Background = new SolidColorBrush(App.Instance.Var_Window_Background_EndColorContrast2Black);
                EnableDarkSystemMenu();
            }
            else
            {
                this.Background = new SolidColorBrush(App.Instance.Var_Window_Background_EndColorContrast1White);
                EnableLightSystemMenu();
            }
            
            SetTitleBarTheme(darkModeEnabled);

            //Set accent color
            this.Resources["app_accent_color"] = this.Var_app_accent_color;

            App.LogMessage("[SetBackgroundColor] Finished");
        }
        
        /// <summary>
        /// Sets the preferred menu mode, then flushes menu themes so the new mode is used. Both
        /// native calls are inside the try, so a missing export only produces a log line.
        /// </summary>
        private void EnableDarkSystemMenu()
        {
            try
            {
                SetPreferredContextMenueColor(2);
                FlushMenuThemes();
            }
            catch (Exception ex)
            {
                App.LogMessage($"[EnableDarkSystemMenu] ERROR: While setting dark context menus -> {ex}");
            }
        }

        /// <summary>
        /// Same sequence as EnableDarkSystemMenu, with the other mode value.
        /// </summary>
        private void EnableLightSystemMenu()
        {
            try
            {
                SetPreferredContextMenueColor(3);
                FlushMenuThemes();
            }
            catch (Exception ex)
            {
                App.LogMessage($"[EnableLightSystemMenu] ERROR: While setting light context menus -> {ex}");
            }
        }

        /// <summary>
        /// Acts only on builds 22000 and later. On older builds the title bar is left unchanged and
        /// the skip is logged.
        /// </summary>
        private void SetTitleBarTheme(bool darkModeEnabled)
        {
            if (App.Instance.Var_WindowsVersionBuild >= 22000)
            {
                App.LogMessage($"[SetTitleBarTheme] Set TitleBar theme; darkModeEnabled: {darkModeEnabled}");

                // The handle is nonzero only once the window's native source exists. That holds
                // here because this runs from Loaded or later.
                IntPtr hWnd = new WindowInteropHelper(this).Handle;
                WinAppsUpdater.UseImmersiveDarkMode(hWnd, darkModeEnabled);
            }
            else
            {
                App.LogMessage($"[SetTitleBarTheme] Skipping TitleBar change because os build is {App.Instance.Var_WindowsVersionBuild} and <= 22000");
            }
        }

        /// <summary>
        /// Trace: build 19041 is at least 18985, so attribute 20 is used. Build 18362 uses 19.
        /// Build 17134 returns false without any native call. The flag is sent as a 4-byte int, 1
        /// for dark and 0 for light.
        /// </summary>
        private static bool UseImmersiveDarkMode(IntPtr handle, bool enabled)
        {
            var ver = GetOSVersionHelper.GetWindowsVersionBuild();
            if (ver >= 17763)
            {
                var attribute = DWMWA_USE_IMMERSIVE_DARK_MODE_BEFORE_20H1;

                if (ver >= 18985)
                {
                    attribute = DWMWA_USE_IMMERSIVE_DARK_MODE;
                }

                int useImmersiveDarkMode = enabled ? 1 : 0;
                // True only when the HRESULT is 0. SetTitleBarTheme ignores the result.
                return DwmSetWindowAttribute(handle, attribute, ref useImmersiveDarkMode, sizeof(int)) == 0;
            }

            return false;
        }
        #endregion Title and Color
        
        #region Admin
        /// <summary>
        /// Tests the current process identity for membership in the built-in Administrators role.
        /// With UAC this is normally true only for an elevated process.
        /// </summary>
        public bool IsRunAsAdmin()
        {
            var principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
        #endregion Admin

        #region Button Actions
        /// <summary>
        /// Flow: disable the button and start the spinner, check connectivity, then either search
        /// (real or dev-mode dummies) or report offline. The outer finally always restores the
        /// button, even after the offline branch has already done so.
        /// </summary>
        private async void BtnCheckUpdates_Click(object sender, RoutedEventArgs e)
        {
            if (Bool_isChecking)
            {
                return;
            }

            App.LogMessage("[BtnCheckUpdates_Click] Beginning");

            try
            {
                // Gray out groupBox and change font-size
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The click handler runs on the UI thread, so this Invoke executes at once and
                    // the button is disabled and spinning before the first await.
                    BtnCheckUpdates.IsEnabled = false;
                    BtnCheckUpdates_icon.Text = "◞";
                    BtnCheckUpdates_icon.FontWeight = FontWeights.Bold;
                    BtnCheckUpdates_text.Text = (Application.Current.TryFindResource("BtnInstallUpdates_Wait") as string) ?? "Please wait!";

                    // Define animation for rotation (from 0° to 360°)
                    DoubleAnimation rotateAnimation = new DoubleAnimation
                    {
                        From = 0,         // Start at 0°
                        To = 360,         // End at 360°
                        Duration = TimeSpan.FromSeconds(1.25), // Duration for one full rotation
                        RepeatBehavior = RepeatBehavior.Forever // Loop animation infinitely
                    };

                    // Apply animation to the RotateTransform's Angle property
                    RotateTransformLadeKreis_BtnCheckUpdates.BeginAnimation(RotateTransform.AngleProperty, rotateAnimation);
                });

                // Awaited before Bool_isChecking is set. If it throws, the outer catch shows the
                // error and the outer finally resets the button.
                if (await GetHardwareInformationHelper.IsInternetAvailable())
                {
                    try
                    {
                        Bool_isChecking = true;

                        App.LogMessage("[BtnCheckUpdates_Click] Internet is available, beginning update search");

                        // Perform the asynchronous update check and get updates
                        statusText.Text = (Application.Current.TryFindResource("Status_SearchingUpdates") as string) ?? "Searching for updates...";
                        // Cleared before searching so the grid shows only this run's results.
                        Updates.Clear();

                        // Search for updates via WinGet                       
                        _cancellationTokenSource = new CancellationTokenSource();
                        // Captured locally so the parse loop polls this run's source even if the
                        // field is later replaced.
                        var cancelToken = _cancellationTokenSource.Token;

                        // Search real updates
                        if (!App.Var_DevModeEnabled)
                        {
                            // Rows appear in the grid as each is dispatched during the parse,
                            // before this await returns.
                            await CheckForUpdates(cancelToken);
                        }
                        // Search dummy updates
                        else
                        {
                            // Dev mode skips winget and adds five selected dummy rows, Dev-Mode-0
                            // to Dev-Mode-4, whose version texts are not real numbers.
                            for (int i = 0; i < 5; i++)
                            {
                                var item = new UpdateItem()
                                {
                                    Name = $"Dev-Mode-{i}",
                                    Id = $"active-{i}",
                                    CurrentVersion = "currentVer",
                                    AvailableVersion = "availableVer",
                                    IsSelected = true
                                };

                                Updates.Add(item);
                            }
                        }

                        // Install is enabled whenever any row exists, selected or not. The install
                        // handler checks the selection itself.
                        BtnInstallUpdates.IsEnabled = Updates.Any();

                        // Ensure the UI is updated
                        if (Updates.Count == 0)
                        {
                            // Wording by count: 0 gives the no-updates text, 1 gives the singular
                            // text, and otherwise the count fills {0}, so 3 gives "3 updates
                            // found".
                            statusText.Text = (Application.Current.TryFindResource("Status_NoUpdatesFound") as string) ?? "No updates found";
                        }
                        else if (Updates.Count == 1)
                        {
                            statusText.Text = (Application.Current.TryFindResource("Status_OneUpdateFound") as string) ?? "1 update found";
                        }
                        else
                        {
                            statusText.Text = string.Format(
                                (Application.Current.TryFindResource("Status_MultipleUpdatesFound") as string) ?? "{0} updates found",
                                Updates.Count
                            );
                        }
                    }
                    // Catch if error occur while searching for updates with received data
                    catch (Exception ex)
                    {
                        // Log message
                        App.LogMessage($"[BtnCheckUpdates_Click] ERROR while searching for updates after checking for internet availability: {ex}");

                        // Set status text
                        statusText.Text = (Application.Current.TryFindResource("Status_UpdateSearchError") as string) ?? "Error searching for updates";

                        // Open MessageBox
                        App.MessageBoxHelper.Show(
                            string.Format(
                                (Application.Current.TryFindResource("Msg_UpdateSearchError") as string) ?? "Error searching for updates: {0}",
                                ex.Message
                            ),
                            App.AppName,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error
                        );
                    }
                    // Finally do stuff
                    finally
                    {
                        // Runs even when the search failed, so the flag is cleared and the next
                        // click is accepted.
                        App.LogMessage("[BtnCheckUpdates_Click] Finished");

                        Bool_isChecking = false;
                    }
                }
                // It is Offline
                else
                {
                    // The offline path resets the flag and the button directly; the outer finally
                    // then repeats the same reset.
                    statusText.Text = (Application.Current.TryFindResource("Status_NoInternetConnection") as string) ?? "The PC has no active internet connection!";

                    Bool_isChecking = false;

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        BtnCheckUpdates.IsEnabled = true;

                        // Remove existing animation
                        RotateTransformLadeKreis_BtnCheckUpdates.BeginAnimation(RotateTransform.AngleProperty, null);

                        BtnCheckUpdates_icon.Text = "🔂";
                        BtnCheckUpdates_icon.FontWeight = FontWeights.Normal;
                        BtnCheckUpdates_text.Text = (Application.Current.TryFindResource("BtnCheckUpdates_SearchUpdates") as string) ?? "Check for updates";
                    });
                }
            }
            // Catch if error occur while searching for updates without received data
            catch (Exception ex)
            {
                // Reached only for failures outside the inner try, such as the connectivity check
                // or the first UI update.
                App.LogMessage($"[BtnCheckUpdates_Click] ERROR while searching for updates before checking for internet availability: {ex}");

                // Open MessageBox
                App.MessageBoxHelper.Show(
                    string.Format(
                        (Application.Current.TryFindResource("Msg_UpdateSearchError") as string) ?? "Error searching for updates: {0}",
                        ex.Message
                    ),
                    App.AppName ?? "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
            // Finally do stuff
            finally
            {
                // Passing null to BeginAnimation removes the endless spin, which otherwise never
                // stops, and the idle icon and text are restored.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    BtnCheckUpdates.IsEnabled = true;
                    RotateTransformLadeKreis_BtnCheckUpdates.BeginAnimation(RotateTransform.AngleProperty, null);
                    BtnCheckUpdates_icon.Text = "🔂";
                    BtnCheckUpdates_icon.FontWeight = FontWeights.Normal;
                    BtnCheckUpdates_text.Text = (Application.Current.TryFindResource("BtnCheckUpdates_SearchUpdates") as string) ?? "Check for updates";
                });
            }
        }

        /// <summary>
        /// Runs winget synchronously on a thread-pool thread and parses its table output.
        /// Cancellation is polled only between rows, after the process has already exited.
        /// </summary>
        private Task CheckForUpdates(CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                var p = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = "winget",
                        Arguments = "update --accept-source-agreements",
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        CreateNoWindow = true,
                        StandardOutputEncoding = Encoding.UTF8,
                        StandardErrorEncoding = Encoding.UTF8
                    }
                };

                p.Start();

                // Reading all of standard output before WaitForExit keeps the child from stalling
                // on a full output pipe.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();

                // Splitting on \n and trimming \r handles both CRLF and LF line endings.
                var lines = output.Split('\n').Select(l => l.TrimEnd('\r')).ToList();

                // Locate the header line so we know where the table starts
                var headerLine = lines.FirstOrDefault(l => l.Contains("Name") && l.Contains("Version"));
                // With no header line, for example when winget prints only a message, nothing is
                // added and the task ends normally.
                if (headerLine == null)
                {
                    // No header found => no table
                    App.LogMessage($"[CheckForUpdates] No header line found");
                    return;
                }

                // Process lines after the header separator line
                // Typically there's an underline line (like ----), then the table itself
                foreach (var line in lines
                    // Move to the line just after the header line
                    .SkipWhile(l => l != headerLine)
                    // Now skip two more lines: the "header" and the "separator"
                    .Skip(2)
                    // We stop once we hit an empty line
                    .TakeWhile(l => !string.IsNullOrWhiteSpace(l)))
                {
                    // Check for cancellation
                    if (cancellationToken.IsCancellationRequested)
                    {
                        // Rows added before cancellation stay in Updates, and the caller still
                        // reports their count.
                        App.LogMessage($"[CheckForUpdates] Task was canceled.");
                        return;
                    }

                    try
                    {
                        // Skip lines too short to hold a table row
                        if (line.Length < 10)
                        {
                            continue;
                        }

                        App.LogMessage($"[CheckForUpdates] Processing line: {line}");

                        // Source names that mark the column to the right of the versions; matching
                        // is case-insensitive.
                        var knownSources = new[] { "winget", "msstore" };

                        // Hopefully, your line always starts with 'Name' chunk, then 'Id' chunk, etc.
                        // but we need to find which columns are the last two and the first chunk.
                        // We'll do it by scanning from the right:
                        var cols = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        // Splitting on runs of spaces turns multi-word names into several columns.
                        // That is why the code locates columns from the right, where the versions
                        // and the source sit.
                        if (cols.Length < 4)
                        {
                            // Not enough columns to parse, skip
                            App.LogMessage($"[CheckForUpdates] Ignoring line (too few columns): {line}");
                            continue;
                        }

                        // Step 1: find the index of the last known source track from right
                        var idxSource = Array.FindLastIndex(cols, x => knownSources.Contains(x, StringComparer.OrdinalIgnoreCase));

                        // If not found, fallback to the end of the array
                        if (idxSource == -1)
                        {
                            // With no source column the last two columns are taken as the
                            // versions. For example, "App App.Id 1.0 1.1" gives available 1.1 and
                            // current 1.0.
                            idxSource = cols.Length;
                        }

                        // Step 2: The two columns left of the source are (idxSource-1) = AvailableVersion, (idxSource-2) = CurrentVersion
                        var available = cols[idxSource - 1];
                        // Trace for "Foo Bar Foo.Bar 1.0 1.1 winget": cols has 6 entries,
                        // idxSource is 5, available is 1.1 and current is 1.0. A source at index 0
                        // or 1 makes these indexes negative, and the catch below logs the row and
                        // skips it.
                        var current = cols[idxSource - 2];
                        // Plain dotted numbers such as 1.2.3 pass. Texts like Unknown or v1.0 fail
                        // LooksLikeVersion and drop the whole row.
                        if (!LooksLikeVersion(current) || !LooksLikeVersion(available))
                        {
                            // fallback if these columns don't look like versions
                            App.LogMessage($"[CheckForUpdates] Ignoring line (no valid versions): {line}");
                            continue;
                        }

                        // The `Id` column sits directly left of the current version
                        var idxId = idxSource - 2;

                        // Name is everything before the Id column
                        var nameParts = cols.Take(idxId - 1);

                        var nameStr = string.Join(" ", nameParts);
                        // Continuing the trace, idxId is 3, so the Id is cols[2] (Foo.Bar) and the
                        // name joins cols[0] and cols[1] into "Foo Bar". A row with exactly one
                        // column before the versions yields that column as the Id and an empty
                        // name.
                        var idStr = cols[idxId - 1];

                        // Add to Updates on the UI thread
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Invoke blocks the parser until the item has been added on the UI
                            // thread, so rows keep winget's order.
                            var item = new UpdateItem
                            {
                                Name = nameStr,
                                Id = idStr,
                                CurrentVersion = current,
                                AvailableVersion = available,
                                IsSelected = true
                            };

                            App.LogMessage($"[CheckForUpdates] Adding item: {item.Name} - {item.Id} - {item.CurrentVersion} - {item.AvailableVersion}");

                            Updates.Add(item);
                        });
                    }
                    catch (Exception ex)
                    {
                        // A malformed row is only logged, and the remaining rows are still parsed.
                        App.LogMessage($"[CheckForUpdates] ERROR Error processing line: {ex}");
                    }
                }
            });
        }

        // A small regex/check to see if a string looks like a version:
        private bool LooksLikeVersion(string input)
        {
            // e.g. 1.2.3, 1.2, 10.0.14393.0, etc.
            return Regex.IsMatch(input, @"^\d+(\.\d+)*$");
        }

        /// <summary>
        /// Installs the selected rows one at a time in list order and removes each one that
        /// succeeds. The final status reports cancelled, failed or done, in that order of priority.
        /// </summary>
        private async void BtnInstallUpdates_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[BtnInstallUpdates_Click] Beginning");

            // ToList takes a snapshot, so removing items from Updates during the loop does not
            // disturb the iteration.
            var selectedUpdates = Updates.Where(u => u.IsSelected).ToList();

            if (!selectedUpdates.Any())
            {
                App.MessageBoxHelper.Show(
                    (Application.Current.TryFindResource("Msg_SelectAtLeastOneUpdate") as string) ?? "Please select at least one update.",
                    App.AppName,
                    MessageBoxButton.OK,
                    MessageBoxImage.Information
                );
                return;
            }

            statusText.Text = (Application.Current.TryFindResource("Status_InstallingUpdates") as string) ?? "Installing updates...";
            // Enabled before the token source exists, but no click can arrive in between, because
            // this UI-thread code does not yield until the await below.
            BtnCancelInstall.IsEnabled = true;
            
            _cancellationTokenSource = new CancellationTokenSource();
            // Captured locally so the finally reports on this run's token even if the field is
            // replaced.
            var cancelToken = _cancellationTokenSource.Token;

            // GUI Start
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Check is disabled as well, so a search cannot clear or refill Updates while the
                // install is removing items from it.
                BtnInstallUpdates.IsEnabled = false;
                BtnCheckUpdates.IsEnabled = false;
                BtnInstallUpdates_icon.Text = "◞";
                BtnInstallUpdates_icon.FontWeight = FontWeights.Bold;
                BtnInstallUpdates_text.Text = (Application.Current.TryFindResource("BtnInstallUpdates_Wait") as string) ?? "Please wait!";
                
                // Define animation for rotation (from 0° to 360°)
                DoubleAnimation rotateAnimation = new DoubleAnimation
                {
                    From = 0,         // Start at 0°
                    To = 360,         // End at 360°
                    Duration = TimeSpan.FromSeconds(1.25), // Duration for one full rotation
                    RepeatBehavior = RepeatBehavior.Forever // Loop animation infinitely
                };

                // Apply animation to the RotateTransform's Angle property
                RotateTransformLadeKreis_BtnInstallUpdates.BeginAnimation(RotateTransform.AngleProperty, rotateAnimation);
            });

            // Written inside the background lambda and read in the finally only after the awaited
            // task has completed.
            bool hadErrors = false;

            try
            {
                // Exceptions from the lambda, such as winget failing to start, surface at this
                // await and go to the catch below. Packages already updated stay removed from the
                // list.
                await Task.Run(async () =>
                {
                    // Update software
                    foreach (var update in selectedUpdates)
                    {
                        // Checked once per package, so cancelling stops before the next package
                        // and never interrupts the one already running.
                        if (cancelToken.IsCancellationRequested)
                        {
                            App.LogMessage($"[InstallUpdates] Task was cancelled.");
                            return;
                        }

                        // Dev-Mode simulation
                        if (App.Var_DevModeEnabled)
                        {
                            App.LogMessage($"[DevMode] Simulate update installation for {update.Id}...");
                            // Dev mode waits one second per item and always treats it as a
                            // success.
                            await Task.Delay(1000);

                            // Remove the successfully updated item on UI thread
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                Updates.Remove(update);
                            });

                            App.LogMessage($"[DevMode] {update.Id}  successfully removed from list");
                        }
                        // Real update installation
                        else
                        {
                            // Quotes are stripped from the Id so it stays one quoted argument, and
                            // a null Id becomes an empty quoted argument. The agreement and
                            // interactivity flags keep winget from waiting for input, which nobody
                            // could give with CreateNoWindow set.
                            var p = new Process
                            {
                                StartInfo = new ProcessStartInfo
                                {
                                    FileName = "winget",
                                    Arguments = $"upgrade \"{update.Id?.Replace("\"", string.Empty)}\" --exact --accept-source-agreements --disable-interactivity --silent --include-unknown --accept-package-agreements --force",
                                    UseShellExecute = false,
                                    RedirectStandardOutput = true,
                                    RedirectStandardError = true,
                                    CreateNoWindow = true
                                }
                            };

                            // Lines arrive on pool threads. The null Data sent at end of stream
                            // fails IsNullOrWhiteSpace and is dropped, as are lines
                            // IsFilteredOutput marks as progress noise.
                            p.OutputDataReceived += (outputSender, outputArgs) =>
                            {
                                if (!string.IsNullOrWhiteSpace(outputArgs.Data) && !IsFilteredOutput(outputArgs.Data))
                                {
                                    App.LogMessage($"[InstallWingetUpdates]: {outputArgs.Data}");
                                }
                            };

                            p.ErrorDataReceived += (errorSender, errorArgs) =>
                            {
                                if (!string.IsNullOrWhiteSpace(errorArgs.Data) && !IsFilteredOutput(errorArgs.Data))
                                {
                                    App.LogMessage($"[InstallWingetUpdates Error]: {errorArgs.Data}");
                                }
                            };

                            p.Start();

                            // Begin asynchronous read operations
                            p.BeginOutputReadLine();
                            // Both streams are drained asynchronously from the start, so neither
                            // pipe can fill up and stall the child while WaitForExit blocks.
                            p.BeginErrorReadLine();

                            // Wait until the process has exited
                            p.WaitForExit();

                            // Check the exit code
                            if (p.ExitCode == 0)
                            {
                                // Remove the successfully updated item on UI thread
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    Updates.Remove(update);
                                });
                            }
                            else
                            {
                                // A nonzero exit code keeps the row in the list so it can be
                                // retried, and makes the final status an error unless a cancel was
                                // requested.
                                hadErrors = true;

                                App.LogMessage($"[InstallWingetUpdates Error]: ERROR while installing update {update.Id}. Ended with ExitCode {p.ExitCode}");
                            }
                        }
                    }
                });
            }
            // Catch if error occur while installing updates 
            catch (Exception ex)
            {
                // Reached when the background task throws. The status set here is overwritten by
                // the finally below.
                App.LogMessage($"[InstallWingetUpdates] ERROR while installing updates: {ex}");

                statusText.Text = (Application.Current.TryFindResource("Status_UpdateInstallError") as string) ?? "Error installing updates";

                App.MessageBoxHelper.Show(
                    string.Format(
                        (Application.Current.TryFindResource("Msg_UpdateInstallError") as string) ?? "Error installing updates: {0}",
                        ex.Message
                    ),
                    App.AppName,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
            finally
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    BtnCancelInstall.IsEnabled = false;
                    BtnCheckUpdates.IsEnabled = true;
                    // Install stays available only while rows remain, such as packages that
                    // failed.
                    BtnInstallUpdates.IsEnabled = Updates.Any();
                    RotateTransformLadeKreis_BtnInstallUpdates.BeginAnimation(RotateTransform.AngleProperty, null);
                    BtnInstallUpdates_icon.Text = "📥";
                    BtnInstallUpdates_icon.FontWeight = FontWeights.Normal;
                    BtnInstallUpdates_text.Text = (Application.Current.TryFindResource("BtnInstallUpdates_Install") as string) ?? "Install packages";
                });
                
                // A cancellation request wins over errors, and errors win over success. For
                // example, one failed package followed by a cancel shows the cancelled text.
                statusText.Text = cancelToken.IsCancellationRequested
                    ? (Application.Current.TryFindResource("Status_InstallCancelled") as string) ?? "Installation cancelled"
                    : hadErrors
                        ? (Application.Current.TryFindResource("Status_UpdateInstallError") as string) ?? "Error installing updates"
                        : (Application.Current.TryFindResource("Status_UpdatesInstalled") as string) ?? "Updates successfully installed";

                App.LogMessage("[BtnInstallUpdates_Click] Finished");
            }
        }

        /// <summary>
        /// Returns true for lines treated as progress noise: any line holding a slash, hyphen,
        /// backslash or pipe, the listed garbled or block characters, or a line ending in a
        /// percentage. "Downloading  45%" matches the regex, but "45% done" does not, because the
        /// percent sign must end the line.
        /// </summary>
        private bool IsFilteredOutput(string output)
        {
            // Check for any character in the set '/','-','\', or '|'
            // This covers the spinner frames (like '/', '-', '\\', and '|')
            if ("/-\\|".Any(c => output.Contains(c)))
            {
                return true;
            }

            // Check for common encoding issues (e.g. garbled spinner/progress characters)
            if (output.Contains("â–’"))
            {
                return true;
            }

            // Use Unicode escapes for block characters (U+2588, U+2593, U+2591)
            if (output.Contains("\u2588") || output.Contains("\u2593") || output.Contains("\u2591"))
            {
                return true;
            }

            // Use a regular expression to filter lines that look like percentage progress.
            // The regex \s+\d{1,3}%$ will match any string that ends with whitespace followed by 1 to 3 digits and a '%'
            if (Regex.IsMatch(output, @"\s+\d{1,3}%$"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Cancels the most recently created source, whether it came from a search or an install.
        /// The running loop notices at its next check, and the button is disabled so it is not
        /// pressed again.
        /// </summary>
        private void BtnCancelInstall_Click(object sender, RoutedEventArgs e)
        {
            if (_cancellationTokenSource != null)
            {
                App.LogMessage($"[InstallUpdates] Termination required.");
                _cancellationTokenSource.Cancel();

                BtnCancelInstall.IsEnabled = false;
            }
        }
        #endregion Button Actions
    }
}
