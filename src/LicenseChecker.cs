/*
 * Decides whether this machine holds a current license by matching its motherboard ID, or its
 * machine name as a fallback, against device entries decrypted from a cached file. CheckLicense
 * drives the flow. It reads the cached version number and looks the device up. If no valid license
 * is found, it calls CheckAndDownloadLicenseFileAsync, which fetches the server's version number,
 * asks the user, downloads the encrypted file and records the new version; then CheckLicense tries
 * the lookup once more. The static fields serverVersionInt, localVersionInt and
 * AllowedMotherboardIds carry state between these steps, with 0 meaning no known version. Fatal
 * failures show a message box and call ShutdownApp, which sets ShutdownRequested first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace IxnoVio
{
    /// <summary>
    /// Mixes static state shared by every instance (the versions, the license list and the download
    /// flag) with per-instance result properties that CheckLicense fills, so two instances see the
    /// same cached versions and the same list.
    /// </summary>
    public class LicenseChecker
    {
        /// <summary>
        /// Both remote addresses carry the stable app version as a query parameter. As static
        /// readonly fields they are built once, when the class is first used, so
        /// App.CurrentAppVersionStable must already hold its value by then.
        /// </summary>
        private static readonly string LicenseVersionUrl = $"https://downloads.example/IxnoVio/licenses/license_version.txt?version={App.CurrentAppVersionStable}";
        private static readonly string EncryptedLicenseFileUrl = $"https://downloads.example/IxnoVio/licenses/licenses_json.enc?version={App.CurrentAppVersionStable}";
        /// <summary>
        /// Relative paths resolve against the process's current working directory, not the
        /// executable's folder, so starting the app from another directory looks for a different
        /// Cache folder.
        /// </summary>
        private static readonly string LocalVersionFilePath = @".\Cache\licenseversion.txt";
        private static readonly string LocalLicenseFilePath = @".\Cache\encryptedlicense.enc";

        /// <summary>
        /// Yields the folder part of the version path. The downloaded license file goes into the
        /// same folder, so creating this one directory serves both files.
        /// </summary>
        private static readonly string cacheDirectory = Path.GetDirectoryName(LocalVersionFilePath);
        /// <summary>
        /// One client is shared by all requests. The 30-second timeout applies to each request, and
        /// exceeding it surfaces as a TaskCanceledException that lands in the general catch blocks
        /// below.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// Filled in place by DecryptAndProcessLicenseFile, which clears it and then refills it, so
        /// references held elsewhere see the new entries.
        /// </summary>
        public static List<LicenseInfo> AllowedMotherboardIds { get; private set; } = new List<LicenseInfo>();

        /// <summary>
        /// Version numbers of the server file and the cached file. 0 stands for unknown or absent,
        /// and it is what the branches below test against.
        /// </summary>
        private static int serverVersionInt;
        private static int localVersionInt;

        public string Var_motherboardId { get; set; }
        public bool IsAppLicenseValid { get; set; }
        public bool Var_IsMotherboardKnown_LicenseChecker { get; set; }
        /// <summary>
        /// "0" marks no known expiry; CheckLicense resets it to this value when the device is not
        /// in the list.
        /// </summary>
        public string Var_LicenseValidUntil_LicenseChecker { get; set; } = "0";
        public string Var_Local_LicenseFile_Version { get; set; }
        /// <summary>
        /// Set once a server version has been read successfully. Because it is static, it keeps
        /// later CheckLicense calls in the same process from starting another download round.
        /// </summary>
        public static bool AlreadyDownloadedNewLicenseInformation { get; set; } = false;

        /// <summary>
        /// Refreshes the server version when a connection exists, then takes one of three paths.
        /// Offline with no cache, the app ends. With a cache holding an older version, the user is
        /// asked about an optional update. Online with no cache, the user is asked for the first
        /// download. An accepted download is followed by UpdateLocalVersion, so the cached version
        /// number only moves after the download step has run.
        /// </summary>
        public async Task CheckAndDownloadLicenseFileAsync()
        {
            App.LogMessage("[CheckAndDownloadLicenseFileAsync] Beginning");
            try
            {
                // When online, GetServerVersionAsync stores its result in serverVersionInt.
                // Offline, serverVersionInt keeps whatever it held, 0 on a first call, so the
                // comparison further down cannot prompt for an update.
                if (await GetHardwareInformationHelper.IsInternetAvailable())
                {
                    App.LogMessage("[CheckAndDownloadLicenseFileAsync] PC has a working internet connection, proceeding with downloading current information");
                    await GetServerVersionAsync();
                }
                else
                {
                    App.LogMessage("[CheckAndDownloadLicenseFileAsync] PC has no working internet connection, proceeding with local cache, if available");
                    // localVersionInt was set by GetLocalVersion in CheckLicense before this
                    // method is entered. 0 here means no usable cached version, and without a
                    // connection nothing can be obtained.
                    if (localVersionInt == 0)
                    {
                        App.LogMessage("[CheckAndDownloadLicenseFileAsync] Local version is 0, informing user and exit the program");
                        // Resource strings and the fallback literals hold the two characters
                        // backslash and n, not a line break. The Replace turns each pair into
                        // Environment.NewLine, so localized resources must use the same escaped
                        // form.
                        App.MessageBoxHelper.Show(
                        ((Application.Current.TryFindResource("LicenseCheck_FirstLaunch_Abort") as string) ?? "During first launch, the current license info for IxnoVio must be downloaded!\\nFuture updates are optional.\\n\\nThis PC currently has no internet connection.\\n\\nThe initial download is mandatory, so the program will exit.").Replace("\\n", Environment.NewLine),
                        App.AppName ?? "",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                        );
                        ShutdownApp();
                        return;
                    }
                    else
                    {
                        App.LogMessage("[CheckAndDownloadLicenseFileAsync] Local version found, proceeding without downloading new information");
                    }
                }
            
                // Reached on the online path and on the offline path with a cache. Offline,
                // serverVersionInt is normally 0, so the update prompt is skipped.
                if (localVersionInt != 0)
                {
                    // Only a strictly higher server number prompts. With local 3 and server 5, the
                    // user is asked to go from v3 to v5; equal numbers or a lower server number
                    // just log.
                    if (serverVersionInt > localVersionInt)
                    {
                        App.LogMessage($"[CheckAndDownloadLicenseFileAsync] New license version found: {serverVersionInt}. Asking for download");
                        if (App.MessageBoxHelper.Show(
                        string.Format(((Application.Current.TryFindResource("LicenseCheck_UpdateAvailable") as string) 
                            ?? "Updated license info for IxnoVio from v{0} to v{1} is available!\\n\\nIf you've been assigned a new license, please confirm the download.\\n\\nDo you want to perform the update?").Replace("\\n", Environment.NewLine),
                            localVersionInt, serverVersionInt),
                        App.AppName ?? "",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            App.LogMessage("[CheckAndDownloadLicenseFileAsync] User agreed. Downloading license file");
                            await DownloadEncryptedLicenseFileAsync();
                            // Runs after the download call returns, whatever its outcome, and
                            // writes the server number to the version file and to localVersionInt.
                            UpdateLocalVersion(serverVersionInt);
                        }
                        else
                        {
                            App.LogMessage("[CheckAndDownloadLicenseFileAsync] User disagreed. Not downloading new license file");
                        }
                    }
                    else
                    {
                        App.LogMessage($"[CheckAndDownloadLicenseFileAsync] No new version found. Local version is up-to-date: {localVersionInt}; server version: {serverVersionInt}");
                    }
                }
                else
                {
                    App.LogMessage("[CheckAndDownloadLicenseFileAsync] No local license file found. Asking for download");
                   // First-launch path: the prompt shows the server version. Declining leaves
                   // localVersionInt at 0, so CheckLicense performs no lookup on its second pass
                   // and the license stays invalid.
                   if (App.MessageBoxHelper.Show(
                        string.Format(((Application.Current.TryFindResource("LicenseCheck_FirstLaunch_Download") as string) 
                            ?? "During first launch, the current license info (v{0}) for IxnoVio must be downloaded!\\n\\nFuture updates are optional.\\n\\nDo you want to download them now?\\nOtherwise, the program will exit.").Replace("\\n", Environment.NewLine),
                            serverVersionInt),
                        App.AppName ?? "",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        App.LogMessage("[CheckAndDownloadLicenseFileAsync] User agreed. Downloading license file");
                        await DownloadEncryptedLicenseFileAsync();
                        UpdateLocalVersion(serverVersionInt);
                    }
                    else
                    {
                        App.LogMessage("[CheckAndDownloadLicenseFileAsync] User disagreed. Not downloading new license file");
                    }
                }

                // Mirrors the static version into this instance's property, so the caller sees the
                // number in effect after any update.
                Var_Local_LicenseFile_Version = localVersionInt.ToString();
            }
            catch (Exception ex)
            {
                // Catches what escapes the branches above, for example an exception from
                // UpdateLocalVersion's directory creation. The error is shown but not rethrown, so
                // CheckLicense carries on.
                App.LogMessage($"[CheckAndDownloadLicenseFileAsync] ERROR while checking license version or downloading the license information: {ex}");
                App.MessageBoxHelper.Show(
                    string.Format(((Application.Current.TryFindResource("LicenseCheck_Error") as string) ?? "Error while checking or downloading the current license version:\\n{0}").Replace("\\n", Environment.NewLine),
                    ex.Message
                    ),
                    App.AppName ?? "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                    );
            }
        }

        /// <summary>
        /// Reads the server's version number into serverVersionInt and sets
        /// AlreadyDownloadedNewLicenseInformation on success. Each failure becomes a message box
        /// plus ShutdownApp inside this method, and none is rethrown, so the caller continues after
        /// the shutdown request. The specific catch clauses must stay ahead of the general one,
        /// since C# rejects a catch that an earlier clause already covers.
        /// </summary>
        private static async Task GetServerVersionAsync()
        {
            try
            {
                // Sends a HEAD request first, so a missing file (404) can be told apart and
                // reported with its own message before the body is fetched.
                var request = new HttpRequestMessage(HttpMethod.Head, LicenseVersionUrl);
                var headResponse = await _httpClient.SendAsync(request);
                if (headResponse.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    throw new FileNotFoundException(
                        (Application.Current.TryFindResource("Ex_LicenseFile_NotFound") as string) 
                        ?? "The requested license version file was not found.");
                }

                // Any other non-success status throws HttpRequestException, which falls through to
                // the general catch.
                headResponse.EnsureSuccessStatusCode();

                // use also get, not only head
                var response = await _httpClient.GetAsync(LicenseVersionUrl);
                response.EnsureSuccessStatusCode();

                // MediaType excludes parameters, so a text/plain header that carries a charset
                // still passes, while any other type, or none at all, is rejected.
                var contentType = response.Content.Headers.ContentType?.MediaType;
                if (contentType != "text/plain")
                {
                    throw new FormatException((Application.Current.TryFindResource("Ex_LicenseFile_InvalidMime") as string) 
                        ?? "Unexpected content type. Expected: text/plain.");
                }

                string textContent = await response.Content.ReadAsStringAsync();
                // An empty or whitespace-only body is treated as a format error rather than
                // parsed.
                if (string.IsNullOrWhiteSpace(textContent))
                {
                    throw new FormatException((Application.Current.TryFindResource("Ex_LicenseFile_HtmlInsteadOfVersion") as string) 
                        ?? "The server returned an HTML response, not a version number.");
                }

                // A body that starts with '<' after leading whitespace is taken as markup instead
                // of a number and rejected, with the body in the message.
                if (textContent.TrimStart().StartsWith("<"))
                {
                    throw new FormatException(
                    string.Format((Application.Current.TryFindResource("Ex_LicenseFile_InvalidVersionContent") as string) ?? 
                    "The content of the response could not be parsed into a version number: {0}",
                    textContent));

                }

                // The out argument writes straight into the static field. A body of " 7" plus a
                // newline becomes 7, while an unparsable body sets serverVersionInt to 0 before
                // the exception below is thrown.
                if (int.TryParse(textContent.Trim(), out serverVersionInt))
                {
                    App.LogMessage("[GetServerVersionAsync] Version: " + serverVersionInt.ToString());
                    // Only this success path sets the flag; the error paths leave it as it was.
                    AlreadyDownloadedNewLicenseInformation = true;
                    return;
                }
                else
                {
                    throw new FormatException(
                        string.Format((Application.Current.TryFindResource("Ex_LicenseFile_InvalidVersionContent") as string) ?? 
                        "The content of the response could not be parsed into a version number: {0}",
                        textContent).Replace("\\n", Environment.NewLine));
                }
            }
            catch (FileNotFoundException ex)
            {
                // A 404 on the HEAD request ends here; the message tells the user the program will
                // exit, and ShutdownApp follows.
                App.LogMessage($"[GetServerVersionAsync] ERROR file not found: {ex}");
                App.MessageBoxHelper.Show(((Application.Current.TryFindResource("Msg_LicenseFile_NotFound") as string) ?? 
                        "The requested license version file was not found.\\n\\nThe program will exit.\\nPlease contact support for further assistance.").Replace("\\n", Environment.NewLine),
                        App.AppName ?? "",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                        );
                ShutdownApp();

}
            catch (FormatException ex)
            {
                App.LogMessage($"[GetServerVersionAsync] ERROR invalid format: {ex}");
               
                    App.MessageBoxHelper.Show(((Application.Current.TryFindResource("Msg_LicenseFile_GenericProblem") as string) ?? 
                        "There was a problem retrieving the current license version. Please try again later.\\n\\nThe program will exit.\\nPlease contact support for further assistance.").Replace("\\n", Environment.NewLine),
                        App.AppName ?? "",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                        );           
                ShutdownApp();
            }
            catch (Exception ex)
            {
                // Timeouts, failed connections and other non-success statuses end here, with the
                // exception's message shown to the user.
                App.LogMessage($"[GetServerVersionAsync] ERROR while downloading license file version from server: {ex}");
                // do not finish licensing on connection issues or missing connection
                App.MessageBoxHelper.Show(
                    string.Format(((Application.Current.TryFindResource("Msg_LicenseFile_DownloadError") as string) ?? 
                    "Error downloading the current license version:\\n{0}\\n\\nThe program will exit.\\nPlease contact support for further assistance.").Replace("\\n", Environment.NewLine),
                        ex.Message),
                        App.AppName ?? "",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                        );                     
                ShutdownApp();
            }
        }

        // return local version; if no local version available, return 0
        private static int GetLocalVersion()
        {
            // Callers read localVersionInt rather than the return value. TryParse's out argument
            // writes the field directly, so an unparsable file sets it to 0, while a missing file
            // or an exception leaves the field unchanged and only the returned value is 0.
            try
            {
                if (File.Exists(LocalVersionFilePath))
                {
                    // Surrounding whitespace such as a trailing line break is trimmed before
                    // parsing, so a file holding 4 followed by CR LF reads as 4.
                    if (int.TryParse(File.ReadAllText(LocalVersionFilePath).Trim(), out localVersionInt))
                    {
                        App.LogMessage($"[GetLocalVersion] File was successfully parsed: Version: {localVersionInt}");
                        return localVersionInt;
                    }
                    else
                    {
                        App.LogMessage("[GetLocalVersion] File could not be parsed");
                        return 0;
                    }                    
                }
                else
                {
                    App.LogMessage("[GetLocalVersion] File does not exist");
                    return 0;
                }
            }
            catch (Exception ex)
            {
                App.LogMessage($"[GetLocalVersion] ERROR while checking local license file version: {ex}");
                App.MessageBoxHelper.Show(
                    string.Format((Application.Current.TryFindResource("Msg_LicenseCheck_LocalVersionError") as string) 
                    ?? "Error while checking the local license version:\\n\\n{0}", ex.Message).Replace("\\n", Environment.NewLine),
                    App.AppName ?? "",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                        );
                return 0;
            }
        }

        /// <summary>
        /// Fetches the encrypted license bytes, rejects empty or HTML-looking content, and
        /// overwrites the cached file. It returns the cached path on success; on a failure it shows
        /// a message, requests shutdown and returns null.
        /// </summary>
        private static async Task<string> DownloadEncryptedLicenseFileAsync()
        {
            App.LogMessage("[DownloadEncryptedLicenseFileAsync] Begin.");
            try
            {
                App.LogMessage("[DownloadEncryptedLicenseFileAsync] Checking if cache directory exists.");
                if (!Directory.Exists(cacheDirectory))
                {
                    App.LogMessage($"[DownloadEncryptedLicenseFileAsync] Cache directory does not exist. Creating: {cacheDirectory}");
                    Directory.CreateDirectory(cacheDirectory);
                }

                // The logged address has its dots and slashes replaced with placeholders, so the
                // log never shows the plain address.
                App.LogMessage($"[DownloadEncryptedLicenseFileAsync] Sending HEAD request to '{EncryptedLicenseFileUrl.Replace(".", "[dot]").Replace("/", "[slash]")}'");
                var headRequest = new HttpRequestMessage(HttpMethod.Head, EncryptedLicenseFileUrl);
                var headResponse = await _httpClient.SendAsync(headRequest);
                App.LogMessage($"[DownloadEncryptedLicenseFileAsync] HEAD response received. Status: {headResponse.StatusCode}");

                if (headResponse.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    App.LogMessage("[DownloadEncryptedLicenseFileAsync] File not found (404).");
                    throw new FileNotFoundException(
                        (Application.Current.TryFindResource("Ex_License_FileNotFound") as string) 
                        ?? "The requested license file was not found.");
                }

                headResponse.EnsureSuccessStatusCode();

                App.LogMessage("[DownloadEncryptedLicenseFileAsync] Starting download of encrypted license file.");
                // GetByteArrayAsync throws HttpRequestException on a non-success status, which the
                // general catch handles.
                byte[] fileContent = await _httpClient.GetByteArrayAsync(EncryptedLicenseFileUrl);
                App.LogMessage("[DownloadEncryptedLicenseFileAsync] File downloaded. Validating content.");

                // A zero-length body is rejected before anything is written, so an existing cached
                // file is not replaced with nothing.
                if (fileContent.Length == 0)
                {
                    App.LogMessage("[DownloadEncryptedLicenseFileAsync] Downloaded file is empty.");
                    throw new FormatException(
                        (Application.Current.TryFindResource("Ex_License_EmptyOrInvalid") as string) 
                        ?? "The downloaded license file is empty or invalid.");
                }

                // The encrypted bytes are decoded as UTF-8 only to search, case-insensitively, for
                // an opening or closing html tag. A hit means an error page was served instead of
                // the file.
                var fileContentString = Encoding.UTF8.GetString(fileContent);
                if (fileContentString.IndexOf("<html>", StringComparison.OrdinalIgnoreCase) >= 0 || fileContentString.IndexOf("</html>", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    App.LogMessage("[DownloadEncryptedLicenseFileAsync] Downloaded file contains HTML.");
                    throw new FormatException(
                        (Application.Current.TryFindResource("Ex_License_HtmlInstead") as string) 
                        ?? "The downloaded file contains HTML content, not a license file.");
                }

                App.LogMessage($"[DownloadEncryptedLicenseFileAsync] Saving file to {LocalLicenseFilePath}");
                // WriteAllBytes replaces any existing file, so the previous cached license is gone
                // once this line succeeds.
                File.WriteAllBytes(LocalLicenseFilePath, fileContent);

                App.LogMessage($"[DownloadEncryptedLicenseFileAsync] Encrypted license file downloaded successfully to {LocalLicenseFilePath}.");
                return LocalLicenseFilePath;
            }
            catch (FileNotFoundException ex)
            {
                App.LogMessage($"[DownloadEncryptedLicenseFileAsync] ERROR file not found: {ex}");
                App.MessageBoxHelper.Show(
                    ((Application.Current.TryFindResource("Msg_License_FileNotFound") as string) ?? 
                    "The requested license file was not found.\\n\\nThe application must be closed.\\nPlease contact support for further assistance.").Replace("\\n", Environment.NewLine),
                    App.AppName ?? "",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                        );
                ShutdownApp();
                return null;
            }
            catch (FormatException ex)
            {
                App.LogMessage($"[DownloadEncryptedLicenseFileAsync] ERROR invalid format: {ex}");
                App.MessageBoxHelper.Show(
                    ((Application.Current.TryFindResource("Msg_License_DownloadErrorGeneral") as string) ?? 
                    "There was a problem retrieving the license file. Please try again later.\\n\\nThe application must be closed.\\nPlease contact support for further assistance.").Replace("\\n", Environment.NewLine),
                    App.AppName ?? "",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                        );
                ShutdownApp();
                return null;
            }
            catch (Exception ex)
            {
                App.LogMessage($"[DownloadEncryptedLicenseFileAsync] ERROR while downloading encrypted license file: {ex}");
                App.MessageBoxHelper.Show(
                    string.Format((Application.Current.TryFindResource("Msg_License_DownloadErrorWithEx") as string) ?? 
                    "Error while downloading the license file:\\n{0}\\n\\nThe application must be closed.\\nPlease contact support for further assistance.", ex.Message).Replace("\\n", Environment.NewLine),
                        App.AppName ?? "",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                        );
                ShutdownApp();
                return null;
            }
        }

        /// <summary>
        /// Decrypts the cached file, parses it as a JSON array of LicenseInfo entries and replaces
        /// the contents of AllowedMotherboardIds with the result. Failures are logged or shown but
        /// never rethrown, so CheckLicense then searches whatever the list holds.
        /// </summary>
        private static void DecryptAndProcessLicenseFile(string encryptedFilePath)
        {
            App.LogMessage("[DecryptAndProcessLicenseFile] Beginning deserialization of file " + encryptedFilePath);

            try
            {
                string decryptedContent = EncryptionHelper.Decrypt(File.ReadAllBytes(encryptedFilePath));

                // The serializer maps JSON keys through the DataMember names on LicenseInfo, so
                // the keys device, expiryDate and comment fill the matching properties; a missing
                // key leaves its property null.
                var serializer = new DataContractJsonSerializer(typeof(List<LicenseInfo>));
                using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(decryptedContent)))
                {
                    try
                    {
                        // The list is cleared only after ReadObject succeeds, so a deserialization
                        // error keeps the entries from the previous load instead of emptying the
                        // list.
                        var licenses = (List<LicenseInfo>)serializer.ReadObject(ms);
                        AllowedMotherboardIds.Clear();
                        AllowedMotherboardIds.AddRange(licenses);
                    }
                    catch (Exception ex)
                    {
                        // The error is swallowed here, so the outer catch does not show a
                        // decryption message for a parsing error. The finally below logs its line
                        // in either case.
                        App.LogMessage("[DecryptAndProcessLicenseFile] ERROR during deserialization: " + ex.Message);
                    }
                    finally
                    {
                        App.LogMessage("[DecryptAndProcessLicenseFile] Successfully finished deserialization");
                    }
                }
            }
            catch (Exception ex)
            {
                App.LogMessage($"[DecryptAndProcessLicenseFile] ERROR while decrypting license file: {ex}");
                App.MessageBoxHelper.Show(
                    string.Format(((Application.Current.TryFindResource("Msg_License_DecryptError") as string) ?? 
                    "Error while decrypting the license file:\\n{0}").Replace("\\n", Environment.NewLine),
                    ex.Message),
                    App.AppName ?? "",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                        );
            }
        }

        /// <summary>
        /// Stores a new cached version number both on disk and in localVersionInt.
        /// </summary>
        private static void UpdateLocalVersion(int newVersion)
        {
            // Directory creation sits outside the try, so an error here propagates to the caller's
            // own catch instead of showing this method's message.
            if (!Directory.Exists(cacheDirectory))
            {
                Directory.CreateDirectory(cacheDirectory);
            }

            try
            {
                File.WriteAllText(LocalVersionFilePath, newVersion.ToString());
                App.LogMessage($"[UpdateLocalVersion] Local version updated to: {newVersion}");
                // Set only after the write has succeeded, so the field never claims a version the
                // file lacks; on failure it keeps the old value.
                localVersionInt = newVersion;
            }
            catch (Exception ex)
            {
                App.LogMessage($"[UpdateLocalVersion] ERROR while updating local version file: {ex}");
                App.MessageBoxHelper.Show(
                    string.Format(((Application.Current.TryFindResource("Msg_License_UpdateLocalVersionFile_Error") as string)
                    ?? "Error while updating the local license version file:\\n{0}").Replace("\\n", Environment.NewLine), ex.Message),
                    App.AppName ?? "",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                        );
            }
        }

        // Set once the checker has ended the program itself, so App does not explain again.
        public static bool ShutdownRequested { get; private set; }

        /// <summary>
        /// Sets ShutdownRequested first, then asks the application to shut down on the UI thread
        /// through Dispatcher.Invoke, which blocks until the call has run. Callers still reach
        /// their own return statements afterwards. The default exit code is 1; CheckLicense passes
        /// 0.
        /// </summary>
        private static void ShutdownApp(int exitCode = 1)
        {
            ShutdownRequested = true;
            Application.Current.Dispatcher.Invoke(() =>
            {
                Application.Current.Shutdown(exitCode);
            });
        }




        /// <summary>
        /// Fills the instance result properties for this machine in at most two passes. The first
        /// pass looks up the device in the cached list and, if that yields no valid license, runs
        /// one download round; the second pass repeats the lookup and then always stops. On a first
        /// launch, localVersionInt is 0, so pass one skips the lookup and downloads. Once the user
        /// accepts, pass two decrypts the new file and matches the device.
        /// </summary>
        public async Task CheckLicense()
        {
            Var_motherboardId = GetHardwareInformationHelper.GetMotherboardId();

            var notAvailable = Application.Current.TryFindResource("MotherboardIdNotAvailable") as string ?? "Motherboard identification not possible";
            var notValid = Application.Current.TryFindResource("MotherboardIdNotValid") as string ?? "No valid motherboard ID available";

            // An empty ID or either placeholder text falls back to the machine name, so the
            // license list must then hold that name as the device.
            if (string.IsNullOrEmpty(Var_motherboardId) || Var_motherboardId == notAvailable || Var_motherboardId == notValid)
            {
                Var_motherboardId = Environment.MachineName;
            }

            App.LogMessage("[CheckLicense] Var_motherboardId to work with: " + Var_motherboardId);

            App.LogMessage("[CheckLicense] Getting local version number");

            // The return value is ignored; GetLocalVersion updates localVersionInt itself.
            GetLocalVersion();
            Var_Local_LicenseFile_Version = localVersionInt.ToString();

            for (int attempt = 0; attempt < 2; attempt++)
            {
                // With SkipLicenseDownload set, the cached file is searched even when no version
                // number is recorded.
                if (localVersionInt != 0 || App.SkipLicenseDownload)
                {
                    if (File.Exists(LocalLicenseFilePath))
                    {
                        App.LogMessage("[CheckLicense] Going into DecryptAndProcessLicenseFile with LocalLicenseFilePath " + LocalLicenseFilePath);

                        DecryptAndProcessLicenseFile(LocalLicenseFilePath);

                        // Device IDs match case-insensitively, and when a device appears more than
                        // once, the first entry in file order wins.
                        var person = AllowedMotherboardIds
                        .FirstOrDefault(l => l.Device.Equals(Var_motherboardId, StringComparison.OrdinalIgnoreCase));
                        if (person != null)
                        {
                            Var_IsMotherboardKnown_LicenseChecker = true;
                            // The expiry is formatted day first, with a fixed suffix, for display
                            // only; the validity test below uses the DateTime itself.
                            Var_LicenseValidUntil_LicenseChecker = string.Format($"{person.ExpiryDate:dd.MM.yyyy HH:mm:ss} Uhr");
                            App.LogMessage($"[CheckLicense] Matching device found; ExpiryDate: {person.ExpiryDate}");
                            // The comparison is inclusive and uses local time, so an expiry equal
                            // to the current moment still counts as valid. An unparsable expiry
                            // yields DateTime.MinValue and is always expired.
                            if (DateTime.Now <= person.ExpiryDate)
                            {
                                IsAppLicenseValid = true;
                            }
                            else
                            {
                                IsAppLicenseValid = false;
                            }
                            // A found device ends the method whether its license is valid or
                            // expired, so an expired entry does not trigger a download.
                            return;
                        }
                        else
                        {
                            App.LogMessage("[CheckLicense] No matching device found for Var_motherboardId: " + Var_motherboardId);
                            Var_IsMotherboardKnown_LicenseChecker = false;
                            IsAppLicenseValid = false;
                            Var_LicenseValidUntil_LicenseChecker = "0";
                        }
                    }
                    else
                    {
                        App.LogMessage("[CheckLicense] No file found at " + LocalLicenseFilePath + "; trying to download it");
                    }
                }
                // The download round runs only on the first pass, only when nothing valid was
                // found, not after a server version has already been read in this process, and
                // never when SkipLicenseDownload is set. Any other case ends the loop.
                if (attempt == 0 && !IsAppLicenseValid && !AlreadyDownloadedNewLicenseInformation && !App.SkipLicenseDownload)
                {
                    App.LogMessage("[CheckLicense] IsAppLicenseValid is false; downloading new information");
                    await CheckAndDownloadLicenseFileAsync();
                    // Re-reads the version file so the second pass sees the number
                    // UpdateLocalVersion wrote.
                    GetLocalVersion();
                    Var_Local_LicenseFile_Version = localVersionInt.ToString();
                }
                else
                {
                    break;
                }
            }
            // When downloads are skipped and no version is recorded, the app ends with exit code
            // 0.
            if (localVersionInt == 0 && App.SkipLicenseDownload)
            {
                App.LogMessage("[CheckLicense] Closing application because localVersionInt is 0 and SkipLicenseDownload is true");
                ShutdownApp(0);
            }
        }

        /// <summary>
        /// One device entry from the decrypted JSON. The expiry arrives as text and is parsed
        /// lazily through ExpiryDate, which the serializer ignores.
        /// </summary>
        [DataContract]
        public class LicenseInfo
        {
            [DataMember(Name = "device")]
            public string Device { get; set; }

            [DataMember(Name = "expiryDate")]
            public string ExpiryDateString { get; set; }

            /// <summary>
            /// Caches the parsed expiry, including the MinValue fallback, so parsing and its error
            /// log run at most once per entry.
            /// </summary>
            private DateTime? _expiryDate;
            [IgnoreDataMember]
            public DateTime ExpiryDate
            {
                get
                {
                    if (_expiryDate.HasValue)
                    {
                        return _expiryDate.Value;
                    }

                    // TryParse uses the current culture, so the accepted date layout depends on
                    // the machine's regional settings.
                    if (DateTime.TryParse(ExpiryDateString, out var date))
                    {
                        _expiryDate = date;
                        return date;
                    }

                    App.LogMessage($"[LicenseInfo] ERROR: Invalid date in ExpiryDateString: {ExpiryDateString}");

                    // An unparsable or missing date becomes DateTime.MinValue, which CheckLicense
                    // treats as expired.
                    _expiryDate = DateTime.MinValue;
                    App.LogMessage($"[LicenseInfo] Returning with {_expiryDate.Value}");
                    return _expiryDate.Value;
                }
            }

            [DataMember(Name = "comment")]
            public string Comment { get; set; }
        }
    }
}
