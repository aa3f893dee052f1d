/*
 * Checks whether a newer release of the application is published and reports the outcome to the
 * UI. CheckAndUpdateAppVersion chooses a version URL from the LTS and dev flags. It downloads the
 * online version string into a local file, but only when that file is missing or older than the
 * request interval. It compares that string part by part with the installed version and records
 * the outcome as a pipe-separated status line in a second cache file. Within the interval it
 * rebuilds the message from that status line instead of querying again. Results go out through the
 * static UpdateResultEvent and the main window's notification popup; when an update is found, a
 * changelog window is filled from a block cut out of an HTML page.
 */
namespace IxnoVio
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Instance state such as the timestamps and request interval persists between calls on the
    /// same object, while the changelog window and the result event are static and so shared by
    /// every instance.
    /// </summary>
    public class AppUpdateManager
    {
        // Object and path for caching version information
        private static readonly string VersionCacheFilePath = @".\Cache\appupdater_result.cache";
        /// <summary>
        /// Derived from the status cache path, so it resolves to the relative Cache folder. All
        /// three cache files live there, and the folder must exist before any of them is written.
        /// </summary>
        private readonly string cacheDirectory = System.IO.Path.GetDirectoryName(VersionCacheFilePath);
        /// <summary>
        /// Shared by CheckAndUpdateAppVersion and ShowNewVersionChangelogWindow; both overwrite it
        /// with the current time, so its value depends on which of them ran last.
        /// </summary>
        private DateTime currentDateTime;
        private string currentDateTimeString;
        /// <summary>
        /// Write time of the downloaded version file; the age derived from it decides whether a new
        /// HTTP request is allowed.
        /// </summary>
        private DateTime lastWriteTime;
        private readonly string NewVersionChangelogCacheFilePath = @".\Cache\NewVersionChangelogCache.cache";
        /// <summary>
        /// Holds the status message rebuilt from the cache file; only the cached-result path
        /// assigns it.
        /// </summary>
        public string lastUpdateresult = "";

        /// <summary>
        /// Static, so a single changelog window is shared across all instances; the Closed handler
        /// resets it to null so the next call builds a fresh window.
        /// </summary>
        private static NewVersionChangelogWindow _newVersionChangelogWindow = null;
        private DateTime lastWriteTimeNewVersionChangelogCacheFile;

        /// <summary>
        /// Minimum age in seconds of a cache file before it is downloaded again; it governs both
        /// the version file and the changelog cache. Dev mode lowers it to 10 for the rest of the
        /// object's life.
        /// </summary>
        private int requestInterval = 600;

        // Separator used in the cache file (Status|Field1|Field2|...)
        private const char CacheSep = '|';

        /// <summary>
        /// Runs the whole check. The flag decides only whether UpdateResultEvent receives the
        /// dashboard texts; writes to the status cache and popup messages happen either way. Every
        /// early exit first writes an ERROR status, so a later cached call can report the failure.
        /// </summary>
        public async Task CheckAndUpdateAppVersion(bool ChangeDashboardButtonContent)
        {
            App.LogMessage("[AppUpdateManager] CheckAndUpdateAppVersion started.");

            // A missing main window or an empty stable version ends the check before any file or
            // network access.
            string currentAppVersion = MainWindow.Instance?._visibleData.CurrentAppVersionStable;

            if (string.IsNullOrEmpty(currentAppVersion))
            {
                App.LogMessage("[AppUpdateManager] CurrentAppVersionStable is null or empty.");
                return;
            }

            // Each of the five outputs starts as "None", so a failure that happens before the
            // online version is read still passes "None" as onlineAppVer to the event.
            string updateResult = "None";
            string updateLabelText = "None";
            string updateiconContent = "None";
            string updateiconToolTip = "None";
            string onlineAppVer = "None";
            App.LogMessage($"[AppUpdateManager] Current App Version Stable: {currentAppVersion}");

            // The assignments below override one another in order, so the last matching one wins:
            // LTS plus dev mode gives the LTS dev-test URL, LTS alone the LTS URL, dev alone the
            // dev-test URL, and neither flag the default. Every variant sends
            // App.CurrentAppVersionStable as the query value.
            string versionUrl = "https://www.updates.example/IxnoVio/versioninfo?version=" + App.CurrentAppVersionStable;

            if (App.Var_DevModeEnabled)
            {
                versionUrl = "https://www.updates.example/IxnoVio/versioninfo_dev_test?version=" + App.CurrentAppVersionStable;
                // Assigned to the field, not a local, so the shorter interval also applies to
                // later checks and to the changelog cache.
                requestInterval = 10; // 10 seconds min Interval between requests from dev-version
            }

            if (App.LTS_Release)
            {
                versionUrl = "https://www.updates.example/IxnoVio/LTS/versioninfo_LTS?version=" + App.CurrentAppVersionStable;
            }

            if (App.LTS_Release && App.Var_DevModeEnabled)
            {
                versionUrl = "https://www.updates.example/IxnoVio/LTS/versioninfo_LTS_dev_test?version=" + App.CurrentAppVersionStable;
            }

            string versionInfoFilePath = @".\Cache\appversioninfo.cache";

            currentDateTime = DateTime.Now;
            // This day-first timestamp is substituted into every "Status as of" label built below.
            currentDateTimeString = currentDateTime.ToString("dd.MM.yyyy HH:mm");

            // Checking last-access-time of version info file
            if (!File.Exists(versionInfoFilePath))
            {
                // Inserting default time to enforce query
                lastWriteTime = currentDateTime;
            }
            else
            {
                // The file's write time is refreshed only by a successful download, so a failed
                // request leaves the old timestamp in place and the next call may query again at
                // once.
                lastWriteTime = File.GetLastWriteTime(versionInfoFilePath);
            }

            // Cachefolder?
            if (!string.IsNullOrEmpty(cacheDirectory) && !Directory.Exists(cacheDirectory))
            {
                // Created before the try block because every branch below, including the error
                // handlers, writes the status cache into this folder.
                Directory.CreateDirectory(cacheDirectory);
            }

            // Any exception not handled by the inner try blocks, for example from reading the
            // cache or showing the changelog window, falls through to the outer catch at the end.
            try
            {
                // Download only if no local file is present or the minimum time span has passed, and online services are enabled
                if ((!File.Exists(versionInfoFilePath) || (currentDateTime - lastWriteTime).TotalSeconds > requestInterval) && IniFileHandler.var_online_services_enabled)
                {
                    try
                    {
                        DateTime startTime = DateTime.Now;
                        App.LogMessage("[AppUpdateManager] Starting HTTP request to download version info.");
                        // When the 30-second client timeout expires, the request ends in a
                        // TaskCanceledException, which the timeout branch below reports.
                        using (var client = new System.Net.Http.HttpClient())
                        {
                            // Timeout of 30s
                            client.Timeout = TimeSpan.FromSeconds(30);

                            using (var cancellationTokenSource = new System.Threading.CancellationTokenSource())
                            {
                                try
                                {
                                    var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, versionUrl);

                                    var response = await client.SendAsync(request, cancellationTokenSource.Token);
                                    App.LogMessage("[AppUpdateManager] HTTP request completed.");
                                    if (response.IsSuccessStatusCode)
                                    {
                                        // Downloading bytes and saving file
                                        var responseBytes = await response.Content.ReadAsByteArrayAsync();
                                        // Writing the file also sets its write time, which
                                        // restarts the interval measured on the next call.
                                        File.WriteAllBytes(versionInfoFilePath, responseBytes);
                                        App.LogMessage("[AppUpdateManager] Version info file successfully downloaded.");
                                    }
                                    else
                                    {
                                        // Unlike the exception branches, a non-success status code
                                        // raises only the warning popup and leaves
                                        // UpdateResultEvent untouched.
                                        updateResult = Application.Current.TryFindResource("Label_DownloadFailed_InvalidResponse") as string ?? "Download failed – server response invalid!";
                                        updateLabelText = string.Format(Application.Current.TryFindResource("Label_TimestampStatus") as string ?? "Status as of: {0}", currentDateTimeString);
                                        updateiconContent = "⭮";
                                        updateiconToolTip = Application.Current.TryFindResource("Tooltip_CheckUpdates") as string ?? "Checks for available software updates";
                                        // The status line is stored as "ERROR|INVALID_RESPONSE";
                                        // the cached branch turns any ERROR status into the
                                        // generic download-error label.
                                        WriteUpdateCache("ERROR", "INVALID_RESPONSE");
                                        MainWindow.Instance?.AddMessageToNotificationPopup("AppUpdateCheck", MainWindow.WarningLevel.Warning, updateResult);
                                        App.LogMessage($"[AppUpdateManager] HTTP request failed with status: {response.StatusCode}");
                                        return;
                                    }
                                }
                                catch (TaskCanceledException)
                                {
                                    // The timeout branch records TIMEOUT as the detail field. On a
                                    // later cached read the detail field is ignored and the same
                                    // download-error label is shown.
                                    updateResult = Application.Current.TryFindResource("Label_DownloadAborted_SlowServer") as string ?? "Download canceled – server too slow!";
                                    updateLabelText = string.Format(Application.Current.TryFindResource("Label_TimestampStatus") as string ?? "Status as of: {0}", currentDateTimeString);
                                    updateiconContent = "⭮";
                                    updateiconToolTip = Application.Current.TryFindResource("Tooltip_CheckUpdates") as string ?? "Checks for available software updates";
                                    WriteUpdateCache("ERROR", "TIMEOUT");
                                    MainWindow.Instance?.AddMessageToNotificationPopup("AppUpdateCheck", MainWindow.WarningLevel.Warning, updateResult);
                                    App.LogMessage("[AppUpdateManager] HTTP request was cancelled.");
                                    return;
                                }
                                catch (System.Net.Http.HttpRequestException ex)
                                {
                                    updateResult = Application.Current.TryFindResource("Label_DownloadError_VersionInfo") as string ?? "Error downloading version information! ⚠️";
                                    updateLabelText = string.Format(Application.Current.TryFindResource("Label_TimestampStatus") as string ?? "Status as of: {0}", currentDateTimeString);
                                    updateiconContent = "⭮";
                                    updateiconToolTip = Application.Current.TryFindResource("Tooltip_CheckUpdates") as string ?? "Checks for available software updates";
                                    WriteUpdateCache("ERROR", "INVALID_RESPONSE");
                                    App.LogMessage($"[AppUpdateManager] Exception occurred: {ex}");
                                    if (ChangeDashboardButtonContent)
                                    {
                                        // Receives the outputs in the order result text, label
                                        // text, icon, tooltip and online version; the handler's
                                        // first parameter is named labelText but gets the result
                                        // message.
                                        UpdateResultEvent?.Invoke(updateResult, updateLabelText, updateiconContent, updateiconToolTip, onlineAppVer);
                                    }
                                    MainWindow.Instance?.AddMessageToNotificationPopup("AppUpdateCheck", MainWindow.WarningLevel.Warning, updateResult);
                                    App.LogMessage($"[AppUpdateManager] Error in HTTP request: {ex.Message}");
                                    return;
                                }
                            }
                        }

                        // Measured only after a successful download, because every failure path
                        // above returns first.
                        TimeSpan downloadTime = DateTime.Now - startTime;
                        App.LogMessage($"[AppUpdateManager] Download time for version file: {downloadTime.TotalMilliseconds} ms");
                    }
                    catch (Exception ex)
                    {
                        updateResult = Application.Current.TryFindResource("Label_DownloadError_VersionInfo") as string ?? "Error downloading version information! ⚠️";
                        updateLabelText = string.Format(Application.Current.TryFindResource("Label_TimestampStatus") as string ?? "Status as of: {0}", currentDateTimeString);
                        updateiconContent = "⭮";
                        updateiconToolTip = Application.Current.TryFindResource("Tooltip_CheckUpdates") as string ?? "Checks for available software updates";
                        WriteUpdateCache("ERROR", "INVALID_RESPONSE");
                        App.LogMessage($"[AppUpdateManager] Error in downloading version info: {ex}");
                        if (ChangeDashboardButtonContent)
                        {
                            UpdateResultEvent?.Invoke(updateResult, updateLabelText, updateiconContent, updateiconToolTip, onlineAppVer);
                        }
                        MainWindow.Instance?.AddMessageToNotificationPopup("AppUpdateCheck", MainWindow.WarningLevel.Warning, updateResult);
                        return;
                    }
                }
                else
                {
                    // Using the cached result instead of a new query
                    int secondsUntilNextQuery = (int)Math.Round(requestInterval - (DateTime.Now - File.GetLastWriteTime(versionInfoFilePath)).TotalSeconds);
                    // Reads the version file directly; if online services are disabled and the
                    // file was never downloaded, this read throws and the outer catch reports the
                    // error.
                    onlineAppVer = File.ReadAllText(versionInfoFilePath);

                    DateTime cacheReadStart = DateTime.Now;
                    // The message comes from the stored status rather than a new comparison, so it
                    // reflects the outcome of the last real check.
                    var (cacheStatus, cacheFields) = ReadUpdateCache();
                    lastUpdateresult = BuildLabelTextFromCache(cacheStatus, cacheFields, onlineAppVer, currentAppVersion);
                    TimeSpan cacheReadTime = DateTime.Now - cacheReadStart;
                    App.LogMessage($"[AppUpdateManager] Time to read cache-file {VersionCacheFilePath}: {cacheReadTime.TotalMilliseconds} ms");

                    updateResult = lastUpdateresult;
                    updateLabelText = string.Format(Application.Current.TryFindResource("Label_NextQueryIn") as string ?? "Next query possible in {0}s", secondsUntilNextQuery);
                    updateiconContent = "⭮";
                    updateiconToolTip = Application.Current.TryFindResource("Tooltip_CheckUpdates") as string ?? "Checks for available software updates";

                    // When an update is still pending, the changelog window is shown again on each
                    // cached check; a window that is already visible is only brought to the front.
                    if (CacheIndicatesUpdateAvailable(cacheStatus))
                    {
                        await ShowNewVersionChangelogWindow(onlineAppVer);
                        updateiconContent = "ℹ️";
                        updateiconToolTip = Application.Current.TryFindResource("Tooltip_MoreInfo") as string ?? "Show more information";
                    }

                    // On this path the popup is also skipped when the event has no subscribers.
                    if (UpdateResultEvent != null)
                    {
                        if (ChangeDashboardButtonContent)
                        {
                            UpdateResultEvent?.Invoke(updateResult, updateLabelText, updateiconContent, updateiconToolTip, onlineAppVer);
                        }
                        MainWindow.Instance?.AddMessageToNotificationPopup("AppUpdateCheck", MainWindow.WarningLevel.Info, lastUpdateresult);
                    }
                    return;
                }

                // Loading content of the versioninfo-file
                try
                {
                    // Read on a worker thread so that file I/O does not block the UI thread that
                    // awaits this method.
                    DateTime startTime = DateTime.Now;

                    // Asynchron load
                    onlineAppVer = await Task.Run(() => File.ReadAllText(versionInfoFilePath));

                    TimeSpan readTime = DateTime.Now - startTime;
                    App.LogMessage($"[AppUpdateManager] Time to read downloaded version file {versionInfoFilePath}: {readTime.TotalMilliseconds} ms");
                }
                catch (Exception ex)
                {
                    updateResult = Application.Current.TryFindResource("Label_DownloadReadError") as string ?? "Error reading the downloaded file! ⚠️";
                    updateLabelText = string.Format(Application.Current.TryFindResource("Label_TimestampStatus") as string ?? "Status as of: {0}", currentDateTimeString);
                    updateiconContent = "⭮";
                    updateiconToolTip = Application.Current.TryFindResource("Tooltip_CheckUpdates") as string ?? "Checks for available software updates";
                    // The status is recorded as an ERROR with INVALID_RESPONSE even though the
                    // download succeeded, because only the read of the local file failed.
                    WriteUpdateCache("ERROR", "INVALID_RESPONSE");
                    App.LogMessage($"[AppUpdateManager] Exception occurred: {ex}");
                    if (UpdateResultEvent != null)
                    {
                        if (ChangeDashboardButtonContent)
                        {
                            UpdateResultEvent?.Invoke(updateResult, updateLabelText, updateiconContent, updateiconToolTip, onlineAppVer);
                        }
                        MainWindow.Instance?.AddMessageToNotificationPopup("AppUpdateCheck", MainWindow.WarningLevel.Warning, updateResult);
                    }
                    return;
                }

                // Compare new version-string with the local one
                try
                {
                    // Dots and underscores both act as separators, so "1.2_3" and "1.2.3" yield
                    // the same parts.
                    string[] currentVersionParts = ExtractVersionParts(currentAppVersion);
                    string[] onlineVersionParts = ExtractVersionParts(onlineAppVer);

                    // Debugging purposes
                    App.LogMessage($"[AppUpdateManager] Extracted current version parts: {string.Join(".", currentVersionParts)}");
                    App.LogMessage($"[AppUpdateManager] Extracted file version parts: {string.Join(".", onlineVersionParts)}");

                    // Missing trailing parts count as "0", so "1.2" and "1.2.0" compare equal. The
                    // first part that differs decides the result: "1.2.3" against "1.2.10"
                    // compares 3 with 10 and marks the online version as newer.
                    int maxLength = Math.Max(currentVersionParts.Length, onlineVersionParts.Length);
                    bool isVersionEqual = true;
                    bool isOnlineVersionNewer = false, isCurrentVersionNewer = false;

                    for (int i = 0; i < maxLength; i++)
                    {
                        string currentPart = i < currentVersionParts.Length ? currentVersionParts[i] : "0";
                        string onlinePart = i < onlineVersionParts.Length ? onlineVersionParts[i] : "0";

                        App.LogMessage($"[AppUpdateManager] Comparing Part {i}: Local version part: {currentPart} - Online version part: {onlinePart}");

                        int comparisonResult = CompareVersionParts(currentPart, onlinePart);

                        if (comparisonResult < 0)
                        {
                            isOnlineVersionNewer = true;
                            isVersionEqual = false;
                            break;
                        }
                        else if (comparisonResult > 0)
                        {
                            isVersionEqual = false;
                            isCurrentVersionNewer = true;
                            break;
                        }
                    }

                    // Each outcome writes its status line, such as "UPTODATE|",
                    // "UPDATE_AVAILABLE|2.0" or "INSTALLED_NEWER|1.5|1.4". These are the lines
                    // ReadUpdateCache later parses when the cached branch runs.
                    if (isVersionEqual)
                    {
                        // Versions are equal -> No new version available
                        updateResult = Application.Current.TryFindResource("Label_ProgramUpToDate") as string ?? "Program version is up to date ✔️";
                        updateLabelText = string.Format(Application.Current.TryFindResource("Label_TimestampStatus") as string ?? "Status as of: {0}", currentDateTimeString);
                        updateiconContent = "⭮";
                        updateiconToolTip = Application.Current.TryFindResource("Tooltip_NoNewVersion") as string ?? "No new program version available";
                        WriteUpdateCache("UPTODATE");
                        App.LogMessage($"[AppUpdateManager] Versions are the same.");
                    }
                    else
                    {
                        if (isOnlineVersionNewer)
                        {
                            updateResult = Application.Current.TryFindResource("Label_NewVersionAvailable") as string ?? "New program version {0} available!";
                            // The whole text of the downloaded file is placed into the message,
                            // exactly as the server sent it.
                            updateResult = string.Format(updateResult, onlineAppVer);
                            updateLabelText = string.Format(Application.Current.TryFindResource("Label_TimestampStatus") as string ?? "Status as of: {0}", currentDateTimeString);
                            updateiconContent = "ℹ️";
                            updateiconToolTip = Application.Current.TryFindResource("Tooltip_MoreInfo") as string ?? "Show more information";
                            // The stored field lets the cached branch rebuild this exact message
                            // without the version file.
                            WriteUpdateCache("UPDATE_AVAILABLE", onlineAppVer);
                            App.LogMessage($"[AppUpdateManager] Newer version is available.");
                            // Awaited, so the changelog download and window setup finish before
                            // the event and popup below are raised.
                            await ShowNewVersionChangelogWindow(onlineAppVer);
                        }
                        else if (isCurrentVersionNewer)
                        {
                            updateResult = Application.Current.TryFindResource("Label_InstalledNewer") as string ?? "Local: v{0} - Online: v{1} 🚫";
                            updateResult = string.Format(updateResult, currentAppVersion, onlineAppVer);
                            updateLabelText = string.Format(Application.Current.TryFindResource("Label_TimestampStatus") as string ?? "Status as of: {0}", currentDateTimeString);
                            updateiconContent = "⭮";
                            updateiconToolTip = Application.Current.TryFindResource("Tooltip_NoNewVersion") as string ?? "No new program version available";
                            WriteUpdateCache("INSTALLED_NEWER", currentAppVersion, onlineAppVer);
                            App.LogMessage($"[AppUpdateManager] Installed version is newer.");
                        }
                        else
                        {
                            updateResult = Application.Current.TryFindResource("Label_InvalidVersionReceived") as string ?? "Invalid version number received ⚠️";
                            updateLabelText = string.Format(Application.Current.TryFindResource("Label_TimestampStatus") as string ?? "Status as of: {0}", currentDateTimeString);
                            updateiconContent = "⭮";
                            updateiconToolTip = Application.Current.TryFindResource("Tooltip_CheckUpdates") as string ?? "Checks for available software updates";
                            WriteUpdateCache("ERROR", "INVALID_RESPONSE");
                            App.LogMessage($"[AppUpdateManager] Unexpected version comparison result.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Reached when comparing versions throws, for example if the downloaded
                    // content is null.
                    updateResult = Application.Current.TryFindResource("Label_InvalidFormat") as string ?? "Invalid format ⚠️";
                    updateLabelText = string.Format(Application.Current.TryFindResource("Label_TimestampStatus") as string ?? "Status as of: {0}", currentDateTimeString);
                    updateiconContent = "⭮";
                    updateiconToolTip = Application.Current.TryFindResource("Tooltip_CheckUpdates") as string ?? "Checks for available software updates";
                    WriteUpdateCache("ERROR", "INVALID_RESPONSE");
                    App.LogMessage($"[AppUpdateManager] Error during version comparison: {ex.Message}");
                }
                // Common exit for both a successful comparison and a failed one; the popup uses
                // Info level here even when the result is an error message.
                if (ChangeDashboardButtonContent)
                {
                    UpdateResultEvent?.Invoke(updateResult, updateLabelText, updateiconContent, updateiconToolTip, onlineAppVer);
                }
                MainWindow.Instance?.AddMessageToNotificationPopup("AppUpdateCheck", MainWindow.WarningLevel.Info, updateResult);
            }

            catch (Exception ex)
            {
                // The timestamp is passed as a format argument, so it appears only if the resource
                // text contains a placeholder.
                updateResult = string.Format(Application.Current.TryFindResource("Txt_UpdateCheckErrorLabel") as string ?? "Error during check! ⚠️", currentDateTimeString);
                updateLabelText = string.Format(Application.Current.TryFindResource("Label_TimestampStatus") as string ?? "Status as of: {0}", currentDateTimeString);
                updateiconContent = "⭮";
                updateiconToolTip = Application.Current.TryFindResource("Tooltip_CheckUpdates") as string ?? "Checks for available software updates";
                WriteUpdateCache("ERROR", "INVALID_RESPONSE");
                // As in the cached branch, nothing is shown when UpdateResultEvent has no
                // subscribers, although the ERROR status is still written.
                if (UpdateResultEvent != null)
                {
                    if (ChangeDashboardButtonContent)
                    {
                        UpdateResultEvent?.Invoke(updateResult, updateLabelText, updateiconContent, updateiconToolTip, onlineAppVer);
                    }
                    MainWindow.Instance?.AddMessageToNotificationPopup("AppUpdateCheck", MainWindow.WarningLevel.Warning, updateResult);
                }
                App.LogMessage($"[AppUpdateManager] Exception occurred: {ex}");
            }
        }

        /// <summary>
        /// Splits on dots first, then splits any part containing underscores again and adds its
        /// pieces in place. Example: "2.1_4.7" gives ["2","1","4","7"]. Empty pieces are kept, so
        /// "1..2" yields an empty middle part.
        /// </summary>
        private string[] ExtractVersionParts(string version)
        {
            // Trenne nach dem Punkt, um die Haupt-Versionsteile zu bekommen
            var versionParts = version.Split('.');

            // Erstelle eine neue Liste, um alle Teile zu verarbeiten
            var extractedParts = new List<string>();

            // Prüfe jeden Versionsteil: Wenn der Teil einen "_" enthält, trenne ihn
            foreach (var part in versionParts)
            {
                if (part.Contains("_"))
                {
                    // Spalte anhand von "_" und füge die einzelnen Werte hinzu
                    var subParts = part.Split('_');
                    extractedParts.AddRange(subParts);
                }
                else
                {
                    // Füge den Teil direkt hinzu
                    extractedParts.Add(part);
                }
            }

            return extractedParts.ToArray();
        }

        /// <summary>
        /// If either part contains an underscore, both are split on it and compared piece by piece,
        /// with missing pieces padded as "0". Otherwise the two parts are compared directly. The
        /// result is negative when the local part is older and positive when it is newer.
        /// </summary>
        private int CompareVersionParts(string localPart, string onlinePart)
        {
            // Sortiere numerische und alphanumerische Werte
            if (localPart.Contains("_") || onlinePart.Contains("_"))
            {
                // Beispiel-Versionen wie 1_0_0_0
                var localSubParts = localPart.Split('_');
                var onlineSubParts = onlinePart.Split('_');

                // Vergleiche als Zahlen, falls möglich
                for (int i = 0; i < Math.Max(localSubParts.Length, onlineSubParts.Length); i++)
                {
                    // Padding works as in the main loop: "1_0" against "1_0_0" compares "0" with
                    // "0" in the third position and returns 0.
                    string localValue = i < localSubParts.Length ? localSubParts[i] : "0";
                    string onlineValue = i < onlineSubParts.Length ? onlineSubParts[i] : "0";

                    int comparison = CompareNumericOrString(localValue, onlineValue);
                    if (comparison != 0) return comparison;
                }
                return 0; // Komplett gleich
            }

            // Standard-Vergleich (numerisch oder alphabetisch)
            return CompareNumericOrString(localPart, onlinePart);
        }

        /// <summary>
        /// Integers are compared by value only when both strings parse; otherwise the comparison is
        /// ordinal and character by character. Examples: "9" against "10" gives negative, but "9a"
        /// against "10" compares '9' with '1' and gives positive.
        /// </summary>
        private int CompareNumericOrString(string a, string b)
        {
            bool isANumeric = int.TryParse(a, out int aValue);
            bool isBNumeric = int.TryParse(b, out int bValue);

            if (isANumeric && isBNumeric)
            {
                return aValue.CompareTo(bValue);
            }

            return string.Compare(a, b, StringComparison.Ordinal);
        }


        /// <summary>
        /// Fetches the changelog from the web page at most once per request interval and caches it
        /// in a file. It then fills and shows the shared window, falling back to a message box if
        /// the window cannot be built or shown.
        /// </summary>
        private async Task ShowNewVersionChangelogWindow(string onlineAppVer)
        {
            App.LogMessage("[ShowNewVersionChangelogWindow] Beginning");
            // Überprüfen, ob _newVersionChangelogWindow nicht null ist und noch sichtbar ist
            if (_newVersionChangelogWindow != null && _newVersionChangelogWindow.IsVisible)
            {
                _newVersionChangelogWindow.Activate(); // Bringt das vorhandene Fenster in den Vordergrund, wenn öffenmtlich..
                return;
            }
            if (!File.Exists(NewVersionChangelogCacheFilePath))
            {
                // Inserting default time to enforce query
                lastWriteTimeNewVersionChangelogCacheFile = currentDateTime;
            }
            else
            {
                lastWriteTimeNewVersionChangelogCacheFile = File.GetLastWriteTime(NewVersionChangelogCacheFilePath);
            }

            // If not existing, create Cache-Folder
            if (!Directory.Exists(cacheDirectory)) { Directory.CreateDirectory(cacheDirectory); }

            currentDateTime = DateTime.Now;
            currentDateTimeString = currentDateTime.ToString("dd.MM.yyyy HH:mm");
            string changelogContentFile = string.Empty;

            // Download only if no local file is present or the minimum time span has passed, and online services are enabled
            if ((!File.Exists(NewVersionChangelogCacheFilePath) || (currentDateTime - lastWriteTimeNewVersionChangelogCacheFile).TotalSeconds > requestInterval) && IniFileHandler.var_online_services_enabled)
            {
                // Web://url für changelog--Eintrag:
                var versionUrl = "https://www.updates.example/IxnoVio/updates/";

                // HTTPClient für Abruf des Changelog:
                changelogContentFile = await GetCurrentVersionBlockContentFromWebPageAsync(versionUrl);

                // The download helper returns null when the block is not found or the request
                // fails, so this cache file may end up empty. The write still refreshes its
                // timestamp, which blocks another download until the interval passes.
                File.WriteAllText(NewVersionChangelogCacheFilePath, changelogContentFile);
            }
            else
            {
                if (File.Exists(NewVersionChangelogCacheFilePath))
                {
                    // Offline with no cache file, the content stays empty and the placeholder text
                    // below is shown instead.
                    changelogContentFile = await Task.Run(() => File.ReadAllText(NewVersionChangelogCacheFilePath));
                }
            }

            try
            {
                if (string.IsNullOrWhiteSpace(changelogContentFile))
                {
                    changelogContentFile = Application.Current.TryFindResource("Msg_NoChangelogContent") as string ?? "The changelog content could not be retrieved!";
                }

                App.LogMessage($"[ShowNewVersionChangelogWindow] Opening NewVersionChangelogWindow with content: {changelogContentFile}");

                // Erstellen nur, falls _newVersionChangelogWindow null ist
                if (_newVersionChangelogWindow == null)
                {
                    // The window gets the user's accent color if the main window provides one,
                    // otherwise a fixed fallback brush. The online version passed in at creation
                    // stays with the window until it is closed.
                    _newVersionChangelogWindow = new NewVersionChangelogWindow(MainWindow.Instance?._visibleData?.Var_app_accent_color ?? (Brush)new BrushConverter().ConvertFromString("#1A62A5"), onlineAppVer);
                }

                // The heading names the online version and ends with a line break, so the
                // changelog text starts on its own line.
                string replaceString = string.Format(Application.Current.TryFindResource("OnlyCurrentVersionChangelogShown") as string ?? "The following changes were introduced in version {0}:{1}", onlineAppVer, Environment.NewLine);
                _newVersionChangelogWindow.textblock_NewVersionChangelogWindow_text.Text = replaceString + changelogContentFile;
                _newVersionChangelogWindow.textblock_NewVersionChangelogWindow_text.TextAlignment = TextAlignment.Left;

                // Setze das Fenster wieder auf null, wenn es geschlossen wird, damit es wiederverwendet werden kann
                _newVersionChangelogWindow.Closed += (s, e) => _newVersionChangelogWindow = null; // Reset beim Schließen

                _newVersionChangelogWindow.Show();
            }
            catch
            {
                App.LogMessage($"[ShowNewVersionChangelogWindow] ERROR: Couldn't open NewVersionChangelogWindow -> showing fallback Messagebox with the results");

                // The resource text may contain literal "\n" sequences, which are turned into real
                // line breaks before formatting.
                App.MessageBoxHelper.Show(
                    string.Format(
                        ((Application.Current.TryFindResource("Msg_NewVersionAvailable") ?? "A new version of IxnoVio is available!\n\nChangelog for version {0}:\n{1}") as string)
                            .Replace("\\n", Environment.NewLine),
                        onlineAppVer,
                        changelogContentFile
                    ),
                    App.AppName ?? "",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Returns the plain text inside the HTML element whose id is the version block, or null if
        /// that element cannot be found. On a download error it shows a message box and returns
        /// null. LTS builds read the ESR block instead of the current one.
        /// </summary>
        private async Task<string> GetCurrentVersionBlockContentFromWebPageAsync(string url)
        {
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    string blockId = App.LTS_Release ? "ESRVersionBlock" : "CurrentVersionBlock";
                    // Lade den Webseiteninhalt
                    string responseContent = await client.GetStringAsync(url);

                    // Finde das Element mit der Block-ID
                    int sectionStartIndex = responseContent.IndexOf($"id=\"{blockId}\"");
                    if (sectionStartIndex == -1)
                    {
                        sectionStartIndex = responseContent.IndexOf($"id='{blockId}'");
                    }

                    if (sectionStartIndex != -1)
                    {
                        // Suche den vorherigen Tag (z. B. <div>, <li>, <p>, etc.)
                        int tagStartIndex = responseContent.LastIndexOf("<", sectionStartIndex);
                        if (tagStartIndex != -1)
                        {
                            // Tag-Name bis zum ersten Leerzeichen ermitteln
                            int nameStartIndex = tagStartIndex + 1;
                            // The tag name ends at the first space after "<", or at ">" if there
                            // is no space. Example: in <div class="c" id="CurrentVersionBlock">
                            // the name is "div".
                            int nameEndIndex = responseContent.IndexOf(" ", nameStartIndex);
                            if (nameEndIndex == -1)
                            {
                                nameEndIndex = responseContent.IndexOf(">", nameStartIndex);
                            }

                            if (nameEndIndex != -1)
                            {
                                string tagName = responseContent.Substring(nameStartIndex, nameEndIndex - nameStartIndex);

                                // Suche das Ende des öffnenden Tags
                                int tagContentStartIndex = responseContent.IndexOf(">", sectionStartIndex) + 1;

                                // Suche den passenden schließenden Tag
                                string closingTag = $"</{tagName}>";
                                // The block ends at the first closing tag with the same name, so
                                // an inner element of that type would cut it short. Example: in
                                // <div id="CurrentVersionBlock"><ul><li>Fix</li></ul></div> the
                                // content is "<ul><li>Fix</li></ul>", which becomes "Fix" below.
                                int tagEndIndex = responseContent.IndexOf(closingTag, tagContentStartIndex);

                                if (tagContentStartIndex != -1 && tagEndIndex != -1)
                                {
                                    // Extrahiere den Inhalt zwischen dem öffnenden und schließenden Tag
                                    string versionContent = responseContent.Substring(tagContentStartIndex, tagEndIndex - tagContentStartIndex);

                                    // Bereinige HTML-Tags und entferne unnötige Leerzeichen/Einrückungen
                                    string cleanedContent = StripHtmlTags(versionContent).Trim();

                                    // Entferne redundante Leerzeichen am Zeilenanfang
                                    string[] lines = cleanedContent.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                                    for (int i = 0; i < lines.Length; i++)
                                    {
                                        lines[i] = lines[i].TrimStart(); // Entferne führende Leerzeichen
                                    }

                                    return string.Join(Environment.NewLine, lines);
                                }
                            }
                        }
                    }

                    // Wenn der Start-Tag oder Inhalt nicht gefunden wird
                    return null;
                }
                catch (Exception ex)
                {
                    // The message box appears on every failed fetch, and the caller then writes
                    // the empty result to the cache file.
                    App.MessageBoxHelper.Show(
                        string.Format(((Application.Current.TryFindResource("Msg_WebsiteFetchError") as string) ?? "Error fetching the website: {0}").Replace("\\n", Environment.NewLine), ex.Message),
                        App.AppName ?? "",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                    );
                    App.LogMessage($"[GetCurrentVersionBlockContentFromWebPageAsync] Exception occurred: {ex}");
                    return null;
                }
            }
        }

        /// <summary>
        /// Removes every run from "&lt;" to the next "&gt;" and then decodes six common entities.
        /// Any other entity, such as numeric ones other than &amp;#39;, is left as it is.
        /// </summary>
        private string StripHtmlTags(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            // Entferne HTML-Tags
            string noHtmlTags = System.Text.RegularExpressions.Regex.Replace(input, "<[^>]*>", string.Empty);

            // Entferne zusätzliche Formatierungen (z. B. &nbsp;)
            return noHtmlTags
                .Replace("&nbsp;", " ")
                .Replace("&amp;", "&")
                .Replace("&lt;", "<")
                .Replace("&gt;", ">")
                .Replace("&quot;", "\"")
                .Replace("&#39;", "'");
        }

        /// <summary>
        /// Writes the status, a separator, then the fields joined by the separator, replacing the
        /// previous content. A call without fields still ends with the separator, as in
        /// "UPTODATE|", so ReadUpdateCache accepts it. A field that contains "|" is split into
        /// extra fields when read back.
        /// </summary>
        private void WriteUpdateCache(string status, params string[] fields)
        {
            // Constructs Cache file
            string content = status + CacheSep + string.Join(CacheSep.ToString(), fields ?? Array.Empty<string>());
            File.WriteAllText(VersionCacheFilePath, content);
        }

        /// <summary>
        /// Parses the status file written by WriteUpdateCache. A missing file, or content without a
        /// separator, yields MISSING. Empty or blank content, or a blank status, yields INVALID,
        /// which BuildLabelTextFromCache turns into the invalid-format label.
        /// </summary>
        private (string status, string[] fields) ReadUpdateCache()
        {
            if (!File.Exists(VersionCacheFilePath))
            {
                return ("MISSING", Array.Empty<string>());
            }

            var raw = File.ReadAllText(VersionCacheFilePath);
            if (string.IsNullOrWhiteSpace(raw))
            {
                return ("INVALID", Array.Empty<string>());
            }

            if (raw.IndexOf(CacheSep) < 0)
            {
                // Invalid Cache file -> reinsert
                return ("MISSING", Array.Empty<string>());
            }

            // Example: "INSTALLED_NEWER|1.5|1.4" splits into the status "INSTALLED_NEWER" and the
            // fields ["1.5","1.4"]. Only the status is trimmed; the fields are returned as stored.
            var parts = raw.Split(CacheSep);
            if (parts.Length == 0 || string.IsNullOrWhiteSpace(parts[0]))
            {
                return ("INVALID", Array.Empty<string>());
            }

            var status = parts[0].Trim();
            if (parts.Length <= 1)
            {
                return (status, Array.Empty<string>());
            }

            // Fields: reading out
            var rest = new string[parts.Length - 1];
            // Copies everything after the status into the field array, so "UPTODATE|" yields one
            // empty field.
            Array.Copy(parts, 1, rest, 0, rest.Length);
            return (status, rest);
        }

        // Building message strings for labels from Input
        private string BuildLabelTextFromCache(string status, string[] fields, string onlineAppVer, string localVer)
        {
            // Status names must match those written by CheckAndUpdateAppVersion exactly, including
            // case; any other value, including INVALID, falls to the invalid-format label.
            switch (status)
            {
                case "UPTODATE":
                    return Application.Current.TryFindResource("Label_ProgramUpToDate") as string ?? "Program version is up to date ✔️";

                case "UPDATE_AVAILABLE":
                    {
                        // Blank or absent fields fall back to the versions passed in by the
                        // caller, so an older status line without fields still produces a complete
                        // message.
                        var onlineVer = (fields.Length > 0 && !string.IsNullOrWhiteSpace(fields[0])) ? fields[0] : onlineAppVer;
                        return string.Format(
                            Application.Current.TryFindResource("Label_NewVersionAvailable") as string ?? "New program version {0} available!", onlineVer);
                    }

                case "INSTALLED_NEWER":
                    {
                        var current = (fields.Length > 0 && !string.IsNullOrWhiteSpace(fields[0])) ? fields[0] : localVer;
                        var onlineVer = (fields.Length > 1 && !string.IsNullOrWhiteSpace(fields[1])) ? fields[1] : onlineAppVer;
                        return string.Format(Application.Current.TryFindResource("Label_InstalledNewer") as string ?? "Local: v{0} - Online: v{1} 🚫", current, onlineVer);
                    }

                case "ERROR":
                    // ERROR entries all map to the same label, whatever detail field was stored,
                    // so TIMEOUT and INVALID_RESPONSE look the same here.
                    return Application.Current.TryFindResource("Label_DownloadError_VersionInfo") as string ?? "Error downloading version information! ⚠️";

                case "MISSING":
                    return Application.Current.TryFindResource("Label_CacheFileMissing") as string ?? "Missing cache file!";

                default:
                    return Application.Current.TryFindResource("Label_InvalidFormat") as string ?? "Invalid format ⚠️";
            }
        }


        /// <summary>
        /// Only this exact status reopens the changelog window on the cached path.
        /// </summary>
        private bool CacheIndicatesUpdateAvailable(string status)
        {
            return status == "UPDATE_AVAILABLE";
        }

        /// <summary>
        /// Parameters arrive in the order result message, timestamp or countdown label, icon glyph,
        /// tooltip and online version text.
        /// </summary>
        public delegate void UpdateResultHandler(string labelText, string text, string iconContent, string iconToolTip, string onlineAppVer);
        /// <summary>
        /// Static, so subscribers receive the results of every instance, and handlers stay attached
        /// until they are removed.
        /// </summary>
        public static event UpdateResultHandler UpdateResultEvent;
    }
}
