/*
 * Keeps the application's settings in a key=value file under the user's roaming application-data
 * folder, and mirrors them into public static fields that the rest of the program reads. Startup
 * order matters. SettingsIniCreator creates the file or appends missing default keys, then loads
 * it into the private settings dictionary. SettingsIniReader then validates each entry, runs a
 * one-time migration, saves corrections through WriteIntoSettingsIni and fills the static fields,
 * after which the Convert methods turn the stored time strings into TimeSpan values.
 * WriteIntoSettingsIni patches single lines in place; if the file has vanished, it snapshots the
 * current static fields and recreates the file from them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using MessageBox = IxnoVio.App.MessageBoxHelper;
using static IxnoVio.App;
using System.Net.NetworkInformation;
using System.Windows.Markup;
using System.Security.Claims;


namespace IxnoVio
{
    /// <summary>
    /// All settings state is static, so every instance and every static caller share one set of
    /// values. The only per-instance members are the stored window and the ThemeIndexChanged event.
    /// That is why ReadAppTheme, GetThemeIndex and SettingsIniReader, which can raise the event,
    /// are instance methods.
    /// </summary>
    public class IniFileHandler
    {

        /// <summary>
        /// Set by the constructor that takes a window; the parameterless constructor leaves it
        /// null, so any use of it has to allow for that.
        /// </summary>
        private readonly MainWindow mainWindow;

        /// <summary>
        /// Parsed contents of the file as last loaded by SettingsIniCreator through ReadSettings.
        /// It is null until then, and in that case SettingsIniReader only logs an error. The
        /// migration code also patches entries here, so later reads in the same pass see the
        /// corrected values.
        /// </summary>
        private static Dictionary<string, string>? settings;

        public static string? Var_IniFileName = "settings.ini";
        /// <summary>
        /// Roaming application-data folder of the current user; every path built below starts from
        /// it.
        /// </summary>
        public static string? Var_IniAppDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        public static string? Var_IniToolFolderPath = "Minolix\\IxnoVio";
        /// <summary>
        /// Static initializers run in declaration order, so these combined paths rely on the three
        /// fields above being declared first; with a part still null, Path.Combine would throw
        /// during type initialization.
        /// </summary>
        public static string? Var_IniDirPath = Path.Combine(Var_IniAppDataFolderPath, Var_IniToolFolderPath);
        /// <summary>
        /// Computed once when the type initializes; changing the part fields later does not change
        /// this path, which SettingsIniCreator and WriteIntoSettingsIni both use as the file
        /// location.
        /// </summary>
        public static string? Var_IniFullPath = Path.Combine(Var_IniAppDataFolderPath, Var_IniToolFolderPath, Var_IniFileName);

        /// <summary>
        /// Raw 'HH, MM, SS' strings as stored in the file; ConvertDarkModeTimespans turns them into
        /// the TimeSpan fields below once SettingsIniReader has validated them.
        /// </summary>
        public static string? Var_startDarkMode;
        public static string? Var_endDarkMode;
        public static TimeSpan TimeSpan_startDarkMode;
        public static TimeSpan TimeSpan_endDarkMode;
        /// <summary>
        /// Holds 1 to 30 characters once SettingsIniReader has accepted the file value.
        /// </summary>
        public static string Var_Dashboard_Username;

        public static bool var_expertMode_enabled;
        public static bool var_betafeatures_enabled;
        public static bool var_AutoUpdateCheck_enabled;
        public static bool var_AutoSwitchDarkMode_enabled;
        public static bool var_SwitchAppThemeOnSystemDarkModeState_enabled;
        public static bool var_UseNewDarkThemeColorsForWin11Mica_enabled;

        public static bool var_AutoSetDisplayBrightness_enabled;
        public static string Var_startDisplayDimming;
        public static string Var_endDisplayDimming;
        public static TimeSpan TimeSpan_startDisplayDimming;
        public static TimeSpan TimeSpan_endDisplayDimming;
        /// <summary>
        /// Percent values that SettingsIniReader keeps within 0..100; out-of-range file values fall
        /// back to 25 for dimming and 50 for normal brightness.
        /// </summary>
        public static int var_DisplayDimmingLevel;
        public static int var_DisplayNormalBrightnessLevel;

        /// <summary>
        /// Start folders read from the file; an empty entry is replaced by the C:\ root and written
        /// back.
        /// </summary>
        public static string? Var_AdmiFile_LeftBoxPath;
        public static string? Var_AdmiFile_RightBoxPath;
        public static bool Var_dashboard_localsystemstate_writelogfiles_enabled;
        public static bool var_StartAppMinimized_enabled;
        public static bool var_AppStayOpenInBackground_enabled;
        public static bool var_minimize_to_tray_enabled;
        public static bool var_online_services_enabled;

        /// <summary>
        /// Starts at Contrast1White, the same fallback ReadAppTheme uses for unknown theme names.
        /// </summary>
        public static string? Var_AppTheme = "Contrast1White";
        /// <summary>
        /// Position 1..16 of Var_AppTheme in the list GetThemeIndex checks; it is only set through
        /// SetThemeIndex, so every change raises ThemeIndexChanged.
        /// </summary>
        public static int Var_ThemeIndex;

        /// <summary>
        /// Null means no language is set; SettingsIniReader maps an empty file value to null.
        /// </summary>
        public static string? Var_AppLangCode;
        /// <summary>
        /// Starts true, but SettingsIniReader overwrites it from FirstSetupDone, which new files
        /// carry as False.
        /// </summary>
        public static bool var_FirstSetupDone = true;

        /// <summary>
        /// Values for every key a complete file must contain, in the same text form the reader
        /// accepts: booleans as True/False, times as 'HH, MM, SS', levels as integer text.
        /// SettingsIniCreator appends any of these keys that an existing file lacks. The version
        /// and username entries are evaluated once, when the class is first used.
        /// </summary>
        public static Dictionary<string, string> defaultSettings = new Dictionary<string, string>
        {
            { "CurrentAppVersionStable", App.CurrentAppVersionStable ?? "" },
            { "OnlineServicesMigrationDone", "False" },
            { "AppLangCode", "" },
            { "ExpertMode", "False" },
            { "Theme", "Contrast1White" },
            { "AutoUpdateCheck", "True" },
            { "EnableBetaFeatures", "True" },
            { "Username", GetUserSettings.GetWindowsUsername().ToString() },
            { "startDarkMode", "22, 00, 00" },
            { "endDarkMode", "06, 00, 00" },
            { "AutoSwitchDarkMode", "False" },
            { "SwitchAppThemeOnSystemDarkModeState", "False" },
            { "UseNewDarkThemeColorsForWin11Mica", "True" },
            { "AutoSetDisplayBrightness", "False" },
            { "startDisplayDimming", "22, 00, 00" },
            { "endDisplayDimming", "06, 00, 00" },
            { "DisplayDimmingLevel", "25" },
            { "DisplayNormalBrightnessLevel", "50" },
            { "Dashboard_localsystemstate_writelogfiles", "False" },
            { "StartAppMinimized", "False" },
            { "AppStayOpenInBackground", "False" },
            { "Minimize_to_tray", "False" },
            { "Online_services", "True" },
            { "AdmiFile_LeftBoxPath", "C:\\" },
            { "AdmiFile_RightBoxPath", "C:\\" },
            { "FirstSetupDone", "False" }
        };
        /// <summary>
        /// Snapshot of the live static values in file form.
        /// InitializeReadCurrentlySetSettingsDictionary and FillReadCurrentlySetSettingsDictionary
        /// rebuild it, and WriteIntoSettingsIni hands it to SettingsIniCreator when the file has
        /// gone missing.
        /// </summary>
        public static Dictionary<string, string> ReadCurrentlySetSettings = new Dictionary<string, string>();

        /// <summary>
        /// Raised by SetThemeIndex with the new index; only handlers attached to the instance on
        /// which the reading methods run are notified.
        /// </summary>
        public event ThemeIndexChangedEventHandler? ThemeIndexChanged;


        public IniFileHandler(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
        }

        public IniFileHandler()
        {
            this.mainWindow = null;
        }


        /// <summary>
        /// Replaces the snapshot with a fresh dictionary holding the same 26 keys as
        /// defaultSettings, in the same order, each mapped to empty text.
        /// FillReadCurrentlySetSettingsDictionary is meant to follow and overwrite every key with a
        /// live value.
        /// </summary>
        public static void InitializeReadCurrentlySetSettingsDictionary()
        {
            ReadCurrentlySetSettings = new Dictionary<string, string>
            {
                { "CurrentAppVersionStable", "" },
                { "OnlineServicesMigrationDone", "" },
                { "AppLangCode", "" },
                { "ExpertMode", "" },
                { "Theme", "" },
                { "AutoUpdateCheck", "" },
                { "EnableBetaFeatures", "" },
                { "Username", "" },
                { "startDarkMode", "" },
                { "endDarkMode", "" },
                { "AutoSwitchDarkMode", "" },
                { "SwitchAppThemeOnSystemDarkModeState", "" },
                { "UseNewDarkThemeColorsForWin11Mica", "" },
                { "AutoSetDisplayBrightness", "" },
                { "startDisplayDimming", "" },
                { "endDisplayDimming", "" },
                { "DisplayDimmingLevel", "" },
                { "DisplayNormalBrightnessLevel", "" },
                { "Dashboard_localsystemstate_writelogfiles", "" },
                { "StartAppMinimized", "" },
                { "AppStayOpenInBackground", "" },
                { "Minimize_to_tray", "" },
                { "Online_services", "" },
                { "AdmiFile_LeftBoxPath", "" },
                { "AdmiFile_RightBoxPath", "" },
                { "FirstSetupDone", "" }
            };
        }

        // Neue INI-Datei erstellen oder fehlende Werte hinzufügen
        public static void SettingsIniCreator(Dictionary<string, string> newSettings)
        {

            // The outcome depends on whether the file exists. If it exists, newSettings is
            // ignored: the file is parsed, any defaultSettings key it lacks is appended with its
            // default value, and the file is rewritten only if something was added. If it does not
            // exist, the folder is created and newSettings is written as given. Either way the
            // file is then loaded into the settings field, so this has to run before
            // SettingsIniReader.
            string iniFilePath = Var_IniFullPath;
            

            if (File.Exists(iniFilePath))
            {

                Dictionary<string, string> currentSettings = new Dictionary<string, string>();

                // Only key=value lines are kept. Blank lines, lines starting with ';' and section
                // headers starting with '[' (checked after trimming) are skipped, so a rewrite
                // below leaves them out.
                foreach (string line in File.ReadAllLines(iniFilePath))
                {
                    if (string.IsNullOrWhiteSpace(line) || line.Trim().StartsWith(";") || line.Trim().StartsWith("["))
                        continue;

                    // Splitting with a limit of 2 cuts at the first '=' only, so a value may
                    // itself contain '='. For 'Path=C:\a=b' the key is 'Path' and the value
                    // 'C:\a=b'. A repeated key keeps its last value.
                    var parts = line.Split(new[] { '=' }, 2);
                    if (parts.Length == 2)
                    {
                        currentSettings[parts[0].Trim()] = parts[1].Trim();
                    }
                }

                // Existing values always win and only absent keys take a default. For example, a
                // file without FirstSetupDone gains 'FirstSetupDone=False' while its own Theme
                // line stays as it was.
                bool updated = false;
                foreach (var setting in defaultSettings)
                {
                    if (!currentSettings.ContainsKey(setting.Key))
                    {
                        currentSettings.Add(setting.Key, setting.Value);
                        updated = true;
                    }
                }

                // Skipping the rewrite when nothing was added leaves complete files untouched,
                // including comment and section lines that the rewrite would not carry over.
                if (updated)
                {
                    try
                    {
                        // The StreamWriter replaces the whole file with the merged pairs in the
                        // dictionary's enumeration order. Each pair is written as 'key=value' with
                        // no spaces, which is the exact form WriteIntoSettingsIni later matches
                        // against.
                        using (StreamWriter writer = new StreamWriter(iniFilePath))
                        {
                            foreach (var kv in currentSettings)
                            {
                                writer.WriteLine($"{kv.Key}={kv.Value}");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The localized text from the application resources is used if present,
                        // otherwise the English fallback; {0} receives the file name and {1} the
                        // exception message.
                        MessageBox.Show(
                            string.Format(
                                (string)(Application.Current.TryFindResource("ErrorUpdatingSettingsFile")
                                        ?? "Error updating settings file {0}: {1}"),
                                Var_IniFileName, ex.Message),
                            App.AppName ?? "",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        LogMessage("[SettingsIniCreator] ERROR while updating settings file: " + ex.ToString());
                        // Shutdown is marshalled through the dispatcher so it runs on the UI
                        // thread whichever thread called this; exit code 1 marks the failure.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Application.Current.Shutdown(1);
                        });
                    }
                }
            }

            else
            {
                try
                {
                    // Creating the folder first is needed on a first run, because StreamWriter
                    // does not create missing directories and would throw.
                    if (!Directory.Exists(Var_IniDirPath))
                        Directory.CreateDirectory(Var_IniDirPath);

                    // This branch is also reached from WriteIntoSettingsIni after the file was
                    // deleted; newSettings is then the snapshot of live values rather than the
                    // defaults.
                    using (StreamWriter writer = new StreamWriter(Var_IniFullPath))
                    {
                        foreach (var kv in newSettings)
                        {
                            writer.WriteLine($"{kv.Key}={kv.Value}");
                        };
                    }
                }
                catch (Exception ex)
                {
                    // Same localized-message, log and shutdown handling as the update branch
                    // above, with its own resource key.
                    MessageBox.Show(
                        string.Format(
                            (string)(Application.Current.TryFindResource("ErrorCreatingSettingsFile")
                                    ?? "Error creating settings file {0}: {1}"),
                            Var_IniFileName, ex.Message),
                        App.AppName ?? "",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    LogMessage("[SettingsIniCreator] ERROR while creating settings file: " + ex.ToString());
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Application.Current.Shutdown(1);
                    });
                }
            }
            // Reloads from disk instead of reusing the dictionaries built above, so settings
            // reflects what the file actually holds. If the file cannot be read, ReadSettings
            // returns an empty dictionary.
            settings = ReadSettings(iniFilePath);
        }

        /// <summary>
        /// Parses the file into a fresh dictionary that replaces the settings field. The parameter
        /// shares its name with the static path field and hides it inside this method. Lines are
        /// not trimmed before the ';' check here.
        /// </summary>
        private static Dictionary<string, string> ReadSettings(string Var_IniFullPath)
        {
            Dictionary<string, string> settings = new Dictionary<string, string>();

            try
            {
                foreach (string line in File.ReadAllLines(Var_IniFullPath))
                {
                    if (string.IsNullOrWhiteSpace(line) || line.StartsWith(";")) // Kommentare ignorieren
                        continue;

                    // Same first-'=' split as in SettingsIniCreator, with key and value trimmed,
                    // so 'Theme = DarkBlue' gives key 'Theme' and value 'DarkBlue'. A later
                    // duplicate key replaces an earlier one.
                    var parts = line.Split(new[] { '=' }, 2);
                    if (parts.Length == 2)
                    {
                        string key = parts[0].Trim();
                        string value = parts[1].Trim();
                        settings[key] = value;
                    }
                    else
                    {
                        // Lines without '=' are logged and skipped. A '[Section]' header ends up
                        // here, because this parser does not skip headers the way
                        // SettingsIniCreator's does.
                        App.LogMessage("[ReadSettings] ERROR: Invalid format in line: " + line);
                    }
                }
            }
            catch (Exception ex)
            {
                // ReadAllLines reads the whole file before the loop starts, so an I/O failure
                // leaves the dictionary empty rather than half filled.
                App.LogMessage("[ReadSettings] ERROR while reading file: " + ex.ToString());
            }

            return settings;
        }

        // Variablen der Ini Datei abfragen und im Programm richtig verwenden
        public void SettingsIniReader()
        {
            // Local check for the 'HH, MM, SS' time format. Spaces are removed, and the text must
            // split into exactly three comma-separated integers, with hour 0..23 and minute and
            // second 0..59. '22, 00, 00' passes; '22:00:00' fails because it yields a single part,
            // and '24, 00, 00' fails on the hour range. It applies the same rules as
            // ParseTimeSpan, so a value that passes here parses there without falling back to
            // midnight.
            bool IsValidTimeSpanFormat(string input)
            {
                var parts = input.Replace(" ", "").Split(',');
                if (parts.Length != 3) return false;

                return int.TryParse(parts[0], out int hour) && hour >= 0 && hour <= 23 &&
                       int.TryParse(parts[1], out int minute) && minute >= 0 && minute <= 59 &&
                       int.TryParse(parts[2], out int second) && second >= 0 && second <= 59;
            }

            // Everything below needs the dictionary loaded by SettingsIniCreator. Each setting is
            // read in its own try block, so a failure on one key only affects that key. A boolean
            // counts as enabled only when its trimmed text equals 'true' ignoring case; other text
            // or a missing key disables it. For text, time and level settings, a missing key
            // leaves the static field as it was.
            if (settings != null)
            {
                foreach (var setting in settings)
                {
                    // Logs every key and value as loaded, before the migration or any correction
                    // below changes them.
                    LogMessage("[SettingsIniReader] -> Key: " + setting.Key + ", Value: " + setting.Value);
                }

                // MIGRATION: Online_services + AutoUpdateCheck aktivieren falls Version kleiner 4.1.0 und Migration noch nicht durchgeführt wurde
                try
                {
                    // One-time migration guarded by the OnlineServicesMigrationDone flag: files
                    // whose stored version is below 4.1.0 get Online_services and AutoUpdateCheck
                    // switched on. The stored version is taken from the dictionary as loaded, not
                    // from the running application.
                    App.LogMessage("[Migration] Starting Online_services/AutoUpdateCheck migration check...");

                    string migrationDoneRaw;
                    if (!settings.TryGetValue("OnlineServicesMigrationDone", out migrationDoneRaw))
                    {
                        App.LogMessage("[Migration] Key 'OnlineServicesMigrationDone' not found. Assuming migration not done.");
                        // kein return – Default verwendet
                    }

                    // A missing key leaves migrationDoneRaw null. Like any text other than 'true'
                    // (ignoring case and surrounding spaces), that counts as not done.
                    bool migrationDoneFlag = migrationDoneRaw != null && migrationDoneRaw.Trim().ToLower() == "true";
                    App.LogMessage($"[Migration] OnlineServicesMigrationDone = '{migrationDoneRaw}' -> Parsed: {migrationDoneFlag}");

                    if (migrationDoneFlag)
                    {
                        App.LogMessage("[Migration] Migration already completed. Skipping.");
                    }
                    else
                    {
                        // When no stored version is found, the done flag is not written, so the
                        // check repeats on the next start.
                        string storedVersionStringOnly;
                        if (!settings.TryGetValue("CurrentAppVersionStable", out storedVersionStringOnly))
                        {
                            App.LogMessage("[Migration] ERROR: Key 'CurrentAppVersionStable' not found. Migration aborted (flag not set).");
                        }
                        else if (string.IsNullOrWhiteSpace(storedVersionStringOnly))
                        {
                            App.LogMessage("[Migration] ERROR: 'CurrentAppVersionStable' is empty/whitespace. Migration aborted (flag not set).");
                        }
                        else
                        {
                            App.LogMessage($"[Migration] INI version detected: {storedVersionStringOnly}");
                            App.LogMessage("[Migration] Comparing INI version with target version 4.1.0 ...");
                            // For example, '4.0.9' gives -1 because its second segment 0 is below
                            // 1, so it migrates. '4.1.0_beta2' has the same core as 4.1.0 but a
                            // suffix, which ranks below the plain release, so it also gives -1 and
                            // migrates. '4.1.0' gives 0 and '4.2.0' gives 1, and neither migrates.
                            int cmp = CompareVersions(storedVersionStringOnly, "4.1.0");
                            App.LogMessage($"[Migration] Version compare result (INI vs 4.1.0): {cmp}");

                            if (cmp < 0)
                            {
                                App.LogMessage("[Migration] Version is lower than 4.1.0 -> Enabling Online_services and AutoUpdateCheck.");

                                // Online_services
                                string onlineServicesOldRaw;
                                settings.TryGetValue("Online_services", out onlineServicesOldRaw);
                                bool onlineServicesOld = onlineServicesOldRaw != null && onlineServicesOldRaw.Trim().ToLower() == "true";
                                App.LogMessage($"[Migration] Online_services before migration: '{onlineServicesOldRaw}' -> Parsed: {onlineServicesOld}");

                                // The value is written to the file, patched into the settings
                                // dictionary and mirrored into the static field. The dictionary
                                // patch matters because the Online_services read further down in
                                // this method takes its value from settings and would otherwise
                                // switch the field back off.
                                if (!onlineServicesOld)
                                {
                                    WriteIntoSettingsIni("Online_services", "True");
                                    settings["Online_services"] = "True";
                                    var_online_services_enabled = true;
                                    App.LogMessage("[Migration] Online_services successfully set to True.");
                                }
                                else
                                {
                                    App.LogMessage("[Migration] Online_services already True -> no write needed.");
                                    var_online_services_enabled = true;
                                }

                                // AutoUpdateCheck
                                string autoUpdateOldRaw;
                                settings.TryGetValue("AutoUpdateCheck", out autoUpdateOldRaw);
                                bool autoUpdateOld = autoUpdateOldRaw != null && autoUpdateOldRaw.Trim().ToLower() == "true";
                                App.LogMessage($"[Migration] AutoUpdateCheck before migration: '{autoUpdateOldRaw}' -> Parsed: {autoUpdateOld}");

                                // Same three steps as for Online_services, so the AutoUpdateCheck
                                // read further down keeps the field on.
                                if (!autoUpdateOld)
                                {
                                    WriteIntoSettingsIni("AutoUpdateCheck", "True");
                                    settings["AutoUpdateCheck"] = "True";
                                    var_AutoUpdateCheck_enabled = true;
                                    App.LogMessage("[Migration] AutoUpdateCheck successfully set to True.");
                                }
                                else
                                {
                                    App.LogMessage("[Migration] AutoUpdateCheck already True -> no write needed.");
                                    var_AutoUpdateCheck_enabled = true;
                                }
                            }
                            else if (cmp == 0)
                            {
                                App.LogMessage("[Migration] Version equals 4.1.0 -> No migration needed.");
                            }
                            else
                            {
                                App.LogMessage("[Migration] Version is higher than 4.1.0 -> No migration needed.");
                            }

                            // Migration als erledigt markieren (egal ob Migration nötig war oder nicht)
                            WriteIntoSettingsIni("OnlineServicesMigrationDone", "True");
                            // Set for every comparison result once a version was found, so the
                            // migration runs at most once per settings file. The dictionary entry
                            // makes FillReadCurrentlySetSettingsDictionary carry True into a
                            // recreated file.
                            settings["OnlineServicesMigrationDone"] = "True";
                            App.LogMessage("[Migration] OnlineServicesMigrationDone flag set to True.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception thrown before the flag is written leaves the flag unset, so the
                    // migration is tried again on the next start.
                    App.LogMessage("[Migration] ERROR during Online_services/AutoUpdateCheck migration: " + ex.ToString());
                }

                try
                {
                    string readVersionString;
                    // A missing key leaves readVersionString null, which differs from any non-null
                    // running version and is treated as a version change.
                    settings.TryGetValue("CurrentAppVersionStable", out readVersionString);

                    // Uses plain string equality rather than CompareVersions, so any difference,
                    // older or newer, counts as a change. Rewriting the stored version to the
                    // running one means this block runs once per version switch.
                    if (readVersionString != App.CurrentAppVersionStable)
                    {
                        App.LogMessage("[SettingsIniReader] Running a new version of " + App.AppName + ", version number in settingsfile (" + readVersionString + ") is not equal to App.CurrentAppVersionStable (" + App.CurrentAppVersionStable + ")");
                        WriteIntoSettingsIni("CurrentAppVersionStable", App.CurrentAppVersionStable ?? "");

                        // Relative path, resolved against the process's current working directory
                        // rather than the settings folder.
                        string Var_SessionCachePath = @".\Cache\";

                        try
                        {
                            App.LogMessage("[SettingsIniReader] Check if the cache folder exists");
                            
                            // Files and subfolders are deleted but the Cache folder itself stays.
                            // An exception on any entry stops the rest of the cleanup and is only
                            // logged.
                            if (Directory.Exists(Var_SessionCachePath))
                            {
                                App.LogMessage("[SettingsIniReader] Try to clear the cache folder");

                                // Alle Dateien im Ordner löschen
                                foreach (string file in Directory.GetFiles(Var_SessionCachePath))
                                {
                                    File.Delete(file);
                                }

                                // Alle Unterordner im Ordner löschen
                                foreach (string subDir in Directory.GetDirectories(Var_SessionCachePath))
                                {
                                    Directory.Delete(subDir, true);
                                }

                                App.LogMessage("[SettingsIniReader] Successfully deleted the cache folder");

                            }
                            else
                            {
                                App.LogMessage("[SettingsIniReader] Cache folder does not exist");
                            }
                        }
                        catch (Exception ex)
                        {
                            App.LogMessage($"[SettingsIniReader] ERROR while deleting cache folder content: {ex}");
                        }
                    }

                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);
                }


                // Read AppLangCode
                try
                {
                    string readAppLangCode;
                    // An empty value maps to null so that other code sees no language set; a
                    // missing key keeps the previous value.
                    if (settings.TryGetValue("AppLangCode", out readAppLangCode))
                    {
                        if (readAppLangCode == string.Empty || readAppLangCode == null)
                        {
                            Var_AppLangCode = null;
                        }
                        else
                        {
                            Var_AppLangCode = readAppLangCode;
                        }
                    }

                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);
                    App.LogMessage("[SettingsIniReader] Setting Var_AppLangCode = null;");
                    Var_AppLangCode = null;
                }

                // Read ExpertMode
                try
                {
                    string readexpertMode;
                    // For example, 'TRUE ' and 'true' enable expert mode, while 'yes', '1' or an
                    // absent key disable it.
                    if (settings.TryGetValue("ExpertMode", out readexpertMode) && readexpertMode.Trim().ToLower() == "true")
                    {
                        var_expertMode_enabled = true;
                    }
                    else
                    {
                        var_expertMode_enabled = false;
                    }
                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);
                    App.LogMessage("[SettingsIniReader] Setting var_expertMode_enabled = true");
                    var_expertMode_enabled = true;
                }

                // Read Theme
                ReadAppTheme();

                // Get Theme Index
                GetThemeIndex();

                // Read betaFeatures
                try
                {
                    string readbetaFeatures;
                    if (settings.TryGetValue("EnableBetaFeatures", out readbetaFeatures) && readbetaFeatures.Trim().ToLower() == "true")
                    {
                        var_betafeatures_enabled = true;
                    }
                    else
                    {
                        var_betafeatures_enabled = false;
                    }
                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);
                    App.LogMessage("[SettingsIniReader] Setting var_betafeatures_enabled = false");
                    var_betafeatures_enabled = false;
                }

                // Read startDarkMode
                try
                {
                    string readDarkModeStartTime;
                    // An invalid time is replaced by the 22:00 default, reported to the user and
                    // written back, so the message does not reappear on the next start. A missing
                    // key leaves Var_startDarkMode unchanged.
                    if (settings.TryGetValue("startDarkMode", out readDarkModeStartTime))
                    {
                        if (!IsValidTimeSpanFormat(readDarkModeStartTime))
                        {
                            Var_startDarkMode = "22, 00, 00";
                            MessageBox.Show(
                                $"{(string)(Application.Current.TryFindResource("ErrorTimeSettingInIniFile_Part1") ?? "The time setting in the config file")} {Var_IniFileName} {(string)(Application.Current.TryFindResource("ErrorTimeSettingInIniFile_Part2") ?? "is incompatible and will be reset to the default value!")}",
                                App.AppName ?? "",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            App.LogMessage("[SettingsIniReader] -> ERROR: The time specification in the settings file is not compatible and is reset to the default value");
                            // WriteIntoSettingsIni changes only the file line; the settings
                            // dictionary keeps the old text for the rest of this pass.
                            WriteIntoSettingsIni("startDarkMode", Var_startDarkMode ?? "");
                        }
                        else
                        {
                            Var_startDarkMode = readDarkModeStartTime;
                        }
                    }
                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);
                    App.LogMessage("[SettingsIniReader] Setting Var_startDarkMode = \"22, 00, 00\"");
                    Var_startDarkMode = "22, 00, 00";
                }

                // Read endDarkMode
                try
                {
                    string readDarkModeEndTime;
                    if (settings.TryGetValue("endDarkMode", out readDarkModeEndTime))
                    {
                        if (!IsValidTimeSpanFormat(readDarkModeEndTime))
                        {
                            Var_endDarkMode = "06, 00, 00";
                            MessageBox.Show(
                                $"{(string)(Application.Current.TryFindResource("ErrorTimeSettingInIniFile_Part1") ?? "The time setting in the config file")} {Var_IniFileName} {(string)(Application.Current.TryFindResource("ErrorTimeSettingInIniFile_Part2") ?? "is incompatible and will be reset to the default value!")}",
                                App.AppName ?? "",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            App.LogMessage("[SettingsIniReader] -> ERROR: The time specification in the settings file is not compatible and is reset to the default value");
                            WriteIntoSettingsIni("endDarkMode", Var_endDarkMode ?? "");
                        }
                        else
                        {
                            Var_endDarkMode = readDarkModeEndTime;
                        }
                    }
                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);
                    App.LogMessage("[SettingsIniReader] Setting Var_endDarkMode = \"06, 00, 00\"");
                    Var_endDarkMode = "06, 00, 00";
                }

                // Read AutoSwitchDarkMode
                try
                {
                    string readautoSwitchDarkMode;
                    if (settings.TryGetValue("AutoSwitchDarkMode", out readautoSwitchDarkMode) && readautoSwitchDarkMode.Trim().ToLower() == "true")
                    {
                        var_AutoSwitchDarkMode_enabled = true;
                    }
                    else
                    {
                        var_AutoSwitchDarkMode_enabled = false;
                    }
                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);
                    App.LogMessage("[SettingsIniReader] Setting var_AutoSwitchDarkMode_enabled = false");
                    var_AutoSwitchDarkMode_enabled = false;
                }

                // Read AutoUpdateCheck
                try
                {
                    string readautoUpdateCheck;
                    // This read sees the value forced by the migration above, because the
                    // migration patched the settings dictionary as well as the file.
                    if (settings.TryGetValue("AutoUpdateCheck", out readautoUpdateCheck) && readautoUpdateCheck.Trim().ToLower() == "true")
                    {
                        var_AutoUpdateCheck_enabled = true;
                    }
                    else
                    {
                        var_AutoUpdateCheck_enabled = false;
                    }
                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);
                    App.LogMessage("[SettingsIniReader] Setting var_AutoUpdateCheck_enabled = false");
                    var_AutoUpdateCheck_enabled = false;
                }

                // Read SwitchAppThemeOnSystemDarkModeState
                try
                {
                    string readautoSwitchAppThemeOnSystemDarkModeStatus;
                    if (settings.TryGetValue("SwitchAppThemeOnSystemDarkModeState", out readautoSwitchAppThemeOnSystemDarkModeStatus) && readautoSwitchAppThemeOnSystemDarkModeStatus.Trim().ToLower() == "true")
                    {
                        var_SwitchAppThemeOnSystemDarkModeState_enabled = true;
                    }
                    else
                    {
                        var_SwitchAppThemeOnSystemDarkModeState_enabled = false;
                    }
                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);
                    App.LogMessage("[SettingsIniReader] Setting var_SwitchAppThemeOnSystemDarkModeState_enabled = false");
                    var_SwitchAppThemeOnSystemDarkModeState_enabled = false;
                }

                // Read UseNewDarkThemeColorsForWin11Mica
                try
                {
                    string readUseNewDarkThemeColorsForWin11Mica;
                    if (settings.TryGetValue("UseNewDarkThemeColorsForWin11Mica", out readUseNewDarkThemeColorsForWin11Mica) && readUseNewDarkThemeColorsForWin11Mica.Trim().ToLower() == "true")
                    {
                        var_UseNewDarkThemeColorsForWin11Mica_enabled = true;
                    }
                    else
                    {
                        var_UseNewDarkThemeColorsForWin11Mica_enabled = false;
                    }
                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);
                    App.LogMessage("[SettingsIniReader] Setting var_UseNewDarkThemeColorsForWin11Mica_enabled = false");
                    var_UseNewDarkThemeColorsForWin11Mica_enabled = false;
                }

                // Read AutoSetDisplayBrightness
                try
                {
                    string readAutoSetDisplayBrightness;
                    if (settings.TryGetValue("AutoSetDisplayBrightness", out readAutoSetDisplayBrightness) && readAutoSetDisplayBrightness.Trim().ToLower() == "true")
                    {
                        var_AutoSetDisplayBrightness_enabled = true;
                    }
                    else
                    {
                        var_AutoSetDisplayBrightness_enabled = false;
                    }
                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);
                    App.LogMessage("[SettingsIniReader] Setting var_AutoSetDisplayBrightness_enabled = false");
                    var_AutoSetDisplayBrightness_enabled = false;
                }

                // Read startDisplayDimming
                try
                {
                    string readstartDisplayDimming;
                    if (settings.TryGetValue("startDisplayDimming", out readstartDisplayDimming))
                    {
                        // Same reset, message and write-back as for the dark-mode times, with the
                        // same 22:00 start and 06:00 end defaults.
                        if (!IsValidTimeSpanFormat(readstartDisplayDimming))
                        {
                            Var_startDisplayDimming = "22, 00, 00";
                            MessageBox.Show(
                                $"{(string)(Application.Current.TryFindResource("ErrorTimeSettingInIniFile_Part1") ?? "The time setting in the config file")} {Var_IniFileName} {(string)(Application.Current.TryFindResource("ErrorTimeSettingInIniFile_Part2") ?? "is incompatible and will be reset to the default value!")}",
                                App.AppName ?? "",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            App.LogMessage("[SettingsIniReader] -> ERROR: The time specification in the settings file is not compatible and is reset to the default value");
                            WriteIntoSettingsIni("startDisplayDimming", Var_startDisplayDimming ?? "");
                        }
                        else
                        {
                            Var_startDisplayDimming = readstartDisplayDimming;
                        }
                    }
                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);
                    App.LogMessage("[SettingsIniReader] Setting Var_startDisplayDimming = \"22, 00, 00\"");
                    Var_startDisplayDimming = "22, 00, 00";
                }

                // Read endDisplayDimming
                try
                {
                    string readendDisplayDimming;
                    if (settings.TryGetValue("endDisplayDimming", out readendDisplayDimming))
                    {
                        if (!IsValidTimeSpanFormat(readendDisplayDimming))
                        {
                            Var_endDisplayDimming = "06, 00, 00";
                            MessageBox.Show(
                                $"{(string)(Application.Current.TryFindResource("ErrorTimeSettingInIniFile_Part1") ?? "The time setting in the config file")} {Var_IniFileName} {(string)(Application.Current.TryFindResource("ErrorTimeSettingInIniFile_Part2") ?? "is incompatible and will be reset to the default value!")}",
                                App.AppName ?? "",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            App.LogMessage("[SettingsIniReader] -> ERROR: The time specification in the settings file is not compatible and is reset to the default value");
                            WriteIntoSettingsIni("endDisplayDimming", Var_endDisplayDimming ?? "");
                        }
                        else
                        {
                            Var_endDisplayDimming = readendDisplayDimming;
                        }
                    }
                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);
                    App.LogMessage("[SettingsIniReader] Setting Var_endDisplayDimming = \"06, 00, 00\"");
                    Var_endDisplayDimming = "06, 00, 00";
                }

                // Read DisplayDimmingLevel
                try
                {
                    string readDisplayDimmingLevel;
                    if (settings.TryGetValue("DisplayDimmingLevel", out readDisplayDimmingLevel))
                    {
                        // The level must be an integer from 0 to 100 inclusive. For example, 101
                        // or -5 is replaced by 25, reported and written back, while 0 and 100 are
                        // accepted.
                        int.TryParse(readDisplayDimmingLevel, out int readNewDisplayDimmingLevel);

                        if (readNewDisplayDimmingLevel < 0 || readNewDisplayDimmingLevel > 100)
                        {
                            var_DisplayDimmingLevel = 25;
                            MessageBox.Show(
                                $"{(string)(Application.Current.TryFindResource("ErrorSettingInIniFile_Part1") ?? "The setting in the config file")} {Var_IniFileName} {(string)(Application.Current.TryFindResource("ErrorSettingInIniFile_Part2") ?? "is incompatible and will be reset to the default value!")}",
                                App.AppName ?? "",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            App.LogMessage("[SettingsIniReader] -> ERROR: The DisplayDimmingLevel amount specification in the settings file is not compatible and is reset to the default value");
                            WriteIntoSettingsIni("DisplayDimmingLevel", $"{var_DisplayDimmingLevel}");

                        }
                        else
                        {
                            var_DisplayDimmingLevel = readNewDisplayDimmingLevel;
                        }
                    }
                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);
                    App.LogMessage("[SettingsIniReader] Setting var_DisplayDimmingLevel = \"25\"");
                    var_DisplayDimmingLevel = 25;
                }

                // Read DisplayNormalBrightnessLevel
                try
                {
                    string readDisplayDimmingLevel;
                    if (settings.TryGetValue("DisplayNormalBrightnessLevel", out readDisplayDimmingLevel))
                    {
                        // Same 0..100 rule as the dimming level, with 50 as the fallback value
                        // that is written back.
                        int.TryParse(readDisplayDimmingLevel, out int readNewDisplayNormalBrightnessLevel);

                        if (readNewDisplayNormalBrightnessLevel < 0 || readNewDisplayNormalBrightnessLevel > 100)
                        {
                            var_DisplayNormalBrightnessLevel = 50;
                            MessageBox.Show(
                                $"{(string)(Application.Current.TryFindResource("ErrorSettingInIniFile_Part1") ?? "The setting in the config file")} {Var_IniFileName} {(string)(Application.Current.TryFindResource("ErrorSettingInIniFile_Part2") ?? "is incompatible and will be reset to the default value!")}",
                                App.AppName ?? "",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            App.LogMessage("[SettingsIniReader] -> ERROR: The DisplayNormalBrightnessLevel amount specification in the settings file is not compatible and is reset to the default value");
                            WriteIntoSettingsIni("DisplayNormalBrightnessLevel", $"{var_DisplayNormalBrightnessLevel}");

                        }
                        else
                        {
                            var_DisplayNormalBrightnessLevel = readNewDisplayNormalBrightnessLevel;
                        }
                    }
                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);
                    App.LogMessage("[SettingsIniReader] Setting var_DisplayNormalBrightnessLevel = \"50\"");
                    var_DisplayNormalBrightnessLevel = 50;
                }

                // Read StartAppMinimized
                try
                {
                    string readStartAppMinimized;
                    if (settings.TryGetValue("StartAppMinimized", out readStartAppMinimized) && readStartAppMinimized.Trim().ToLower() == "true")
                    {
                        var_StartAppMinimized_enabled = true;
                    }
                    else
                    {
                        var_StartAppMinimized_enabled = false;
                    }
                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);
                    App.LogMessage("[SettingsIniReader] Setting StartAppMinimized = false");
                    var_StartAppMinimized_enabled = false;
                }

                // Read AppStayOpenInBackground
                try
                {
                    string readStartAppStayOpenInBackground;
                    if (settings.TryGetValue("AppStayOpenInBackground", out readStartAppStayOpenInBackground) && readStartAppStayOpenInBackground.Trim().ToLower() == "true")
                    {
                        var_AppStayOpenInBackground_enabled = true;
                    }
                    else
                    {
                        var_AppStayOpenInBackground_enabled = false;
                    }
                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);
                    App.LogMessage("[SettingsIniReader] Setting AppStayOpenInBackground = false");
                    var_AppStayOpenInBackground_enabled = false;
                }

                // Read Minimize_to_tray
                try
                {
                    string readMinimizeToTray;
                    if (settings.TryGetValue("Minimize_to_tray", out readMinimizeToTray) && readMinimizeToTray.Trim().ToLower() == "true")
                    {
                        var_minimize_to_tray_enabled = true;
                    }
                    else
                    {
                        var_minimize_to_tray_enabled = false;
                    }
                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);
                    App.LogMessage("[SettingsIniReader] Setting Minimize_to_tray = false");
                    var_minimize_to_tray_enabled = false;
                }

                // Read Online_services
                try
                {
                    string readonlineServices;
                    // Reads the value after any migration patch, so a migrated file ends this pass
                    // with Online_services enabled.
                    if (settings.TryGetValue("Online_services", out readonlineServices) && readonlineServices.Trim().ToLower() == "true")
                    {
                        var_online_services_enabled = true;
                    }
                    else
                    {
                        var_online_services_enabled = false;
                    }
                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);
                    App.LogMessage("[SettingsIniReader] Setting Online_services = false");
                    var_online_services_enabled = false;
                }

                // Read Dashboard_localsystemstate_writelogfiles
                try
                {
                    string readdashboard_localsystemstate_writelogfiles;
                    if (settings.TryGetValue("Dashboard_localsystemstate_writelogfiles", out readdashboard_localsystemstate_writelogfiles) && readdashboard_localsystemstate_writelogfiles.Trim().ToLower() == "true")
                    {
                        Var_dashboard_localsystemstate_writelogfiles_enabled = true;
                    }
                    else
                    {
                        Var_dashboard_localsystemstate_writelogfiles_enabled = false;
                    }
                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);
                    App.LogMessage("[SettingsIniReader] Setting Dashboard_localsystemstate_writelogfiles = false");
                    Var_dashboard_localsystemstate_writelogfiles_enabled = false;
                }

                // Read AdmiFile_LeftBoxPath
                try
                {
                    string readAdmiFile_LeftBoxPath;
                    if (settings.TryGetValue("AdmiFile_LeftBoxPath", out readAdmiFile_LeftBoxPath))
                    {
                        // An empty path is reset to the C:\ root, reported and saved. Any
                        // non-empty text is taken as it stands, without checking that the folder
                        // exists.
                        if (readAdmiFile_LeftBoxPath == string.Empty || readAdmiFile_LeftBoxPath == null)
                        {
                            Var_AdmiFile_LeftBoxPath = @"C:\";
                            MessageBox.Show(
                                $"{(string)(Application.Current.TryFindResource("ErrorEmptyBoxPath_Part1") ?? "The path for")} '{"AdmiFile_LeftBoxPath"}' {(string)(Application.Current.TryFindResource("ErrorEmptyBoxPath_Part2") ?? "in the config file is empty and will be changed to the main directory!")} '{Var_IniFileName}'",
                                App.AppName ?? "",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            App.LogMessage("[SettingsIniReader] -> ERROR: Path for AdmiFile_LeftBoxPath was empty, set to main directory");
                            WriteIntoSettingsIni("AdmiFile_LeftBoxPath", Var_AdmiFile_LeftBoxPath ?? "");
                        }
                        else
                        {
                            Var_AdmiFile_LeftBoxPath = readAdmiFile_LeftBoxPath;
                        }
                    }
                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);
                    Var_AdmiFile_LeftBoxPath = @"C:\";
                    App.LogMessage("[SettingsIniReader] Setting Var_AdmiFile_LeftBoxPath = " + Var_AdmiFile_LeftBoxPath);
                }

                // Read AdmiFile_RightBoxPath
                try
                {
                    string readAdmiFile_RightBoxPath;
                    if (settings.TryGetValue("AdmiFile_RightBoxPath", out readAdmiFile_RightBoxPath))
                    {
                        if (readAdmiFile_RightBoxPath == string.Empty || readAdmiFile_RightBoxPath == null)
                        {
                            Var_AdmiFile_RightBoxPath = @"C:\";
                            MessageBox.Show(
                                $"{(string)(Application.Current.TryFindResource("ErrorEmptyBoxPath_Part1") ?? "The path for")} '{"AdmiFile_RightBoxPath"}' {(string)(Application.Current.TryFindResource("ErrorEmptyBoxPath_Part2") ?? "in the config file is empty and will be changed to the main directory!")} '{Var_IniFileName}'",
                                App.AppName ?? "",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            App.LogMessage("[SettingsIniReader] -> ERROR: Path for AdmiFile_RightBoxPath was empty, set to main directory");
                            WriteIntoSettingsIni("AdmiFile_RightBoxPath", Var_AdmiFile_RightBoxPath ?? "");
                        }
                        else
                        {
                            Var_AdmiFile_RightBoxPath = readAdmiFile_RightBoxPath;
                        }
                    }
                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);
                    Var_AdmiFile_RightBoxPath = @"C:\";
                    App.LogMessage("[SettingsIniReader] Setting Var_AdmiFile_RightBoxPath = " + Var_AdmiFile_RightBoxPath);
                }

                // Read FirstSetupDone
                try
                {
                    string readFirstSetupDone;
                    if (settings.TryGetValue("FirstSetupDone", out readFirstSetupDone) && readFirstSetupDone.Trim().ToLower() == "true")
                    {
                        var_FirstSetupDone = true;
                    }
                    else
                    {
                        var_FirstSetupDone = false;
                    }
                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);
                    App.LogMessage("[SettingsIniReader] Setting var_FirstSetupDone = false");
                    var_FirstSetupDone = false;
                }

                // Read Username
                try
                {
                    string readUsername;
                    if (settings.TryGetValue("Username", out readUsername))
                    {
                        // Usernames must have 1 to 30 characters; a 31-character name, for
                        // example, is replaced by 'Benutzer', reported and written back. The catch
                        // block below uses a different fallback: the localized
                        // Dashboard_DefaultUser_Text resource, or 'User'.
                        if (readUsername == string.Empty || readUsername == null || readUsername.Length > 30)
                        {
                            Var_Dashboard_Username = "Benutzer";
                            MessageBox.Show(
                                $"{(string)(Application.Current.TryFindResource("ErrorUserNameInIniFile_Part1") ?? "The username in the config file")} '{Var_IniFileName}' {(string)(Application.Current.TryFindResource("ErrorUserNameInIniFile_Part2") ?? "is empty or longer than the allowed 30 characters and will be reset to the default name!")} '{""}'",
                                App.AppName ?? "",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            App.LogMessage("[SettingsIniReader] -> ERROR: Username has more than 30 characters, set to default username");
                            WriteIntoSettingsIni("Username", Var_Dashboard_Username ?? "");
                        }
                        else
                        {
                            Var_Dashboard_Username = readUsername;
                        }
                    }
                }
                catch (Exception ex)
                {
                    App.LogMessage("[SettingsIniReader] ERROR reading " + Var_IniFileName + ex.Message);

                        
                    App.LogMessage("[SettingsIniReader] Setting Username = " + Application.Current.TryFindResource("Dashboard_DefaultUser_Text")?.ToString());
                    Var_Dashboard_Username = Application.Current.TryFindResource("Dashboard_DefaultUser_Text") as string ?? "User";
                }
            }

            else
            {
                // Reached when SettingsIniCreator has not loaded the file yet; no static field is
                // changed here, so each keeps whatever value it already had.
                App.LogMessage("[SettingsIniReader] ERROR: Settings not initialized");
            }

        }

        /// <summary>
        /// Must run before GetThemeIndex, which maps the Var_AppTheme chosen here to an index. Only
        /// the 16 listed names are accepted, with exact, case-sensitive matching; anything else,
        /// 'darkblue' included, falls back to Contrast1White without changing the file. Expects the
        /// settings dictionary to be loaded.
        /// </summary>
        public void ReadAppTheme()
        {
            var validThemes = new HashSet<string>
            {
                "LightBlue", "DarkBlue", "LightGreen", "GreenViolet",
                "DarkRed", "OrangeViolet", "PastelBreeze",
                "Contrast1White", "Contrast2Black", "Contrast3Gray",
                "Wallpaper1", "Wallpaper2", "Wallpaper3", "Wallpaper4",
                "Rainbow", "Windows11Mica"
            };

            string iniTheme;
            if (settings.TryGetValue("Theme", out iniTheme) && validThemes.Contains(iniTheme))
            {
                Var_AppTheme = iniTheme;
            }
            else
            {
                App.LogMessage("[ReadAppTheme] ERROR: Theme not found or invalid, defaulting to Contrast1White");
                Var_AppTheme = "Contrast1White";
            }


            // Check if current OS is Win11. If not, reset setting to Win10 theme
            if (Var_AppTheme == "Windows11Mica" && !App.Instance.Var_WindowsVersionName.StartsWith("Microsoft Windows 11"))
            {
                // Windows11Mica is kept only when App.Instance.Var_WindowsVersionName starts with
                // 'Microsoft Windows 11'. Otherwise the fallback theme is also written to the
                // file, so the next start does not repeat this reset.
                App.LogMessage("[ReadAppTheme] WARN: Windows11Mica is written in the settingsfile, but OS is not Windows 11, setting to Contrast1White");
                Var_AppTheme = "Contrast1White";
                WriteIntoSettingsIni("Theme", Var_AppTheme);
            }

        }

        /// <summary>
        /// Maps theme names to 1..16 in the same order as ReadAppTheme's list: DarkBlue gives 2 and
        /// Windows11Mica gives 16, while an unexpected name gives 1. Every branch goes through
        /// SetThemeIndex, so each call raises ThemeIndexChanged exactly once.
        /// </summary>
        public void GetThemeIndex()
        {
            if (Var_AppTheme == "LightBlue")
            {
                SetThemeIndex(1);
            }
            else if (Var_AppTheme == "DarkBlue")
            {
                SetThemeIndex(2);
            }
            else if (Var_AppTheme == "LightGreen")
            {
                SetThemeIndex(3);
            }
            else if (Var_AppTheme == "GreenViolet")
            {
                SetThemeIndex(4);
            }
            else if (Var_AppTheme == "DarkRed")
            {
                SetThemeIndex(5);
            }
            else if (Var_AppTheme == "OrangeViolet")
            {
                SetThemeIndex(6);
            }
            else if (Var_AppTheme == "PastelBreeze")
            {
                SetThemeIndex(7);
            }
            else if (Var_AppTheme == "Contrast1White")
            {
                SetThemeIndex(8);
            }
            else if (Var_AppTheme == "Contrast2Black")
            {
                SetThemeIndex(9);
            }
            else if (Var_AppTheme == "Contrast3Gray")
            {
                SetThemeIndex(10);
            }
            else if (Var_AppTheme == "Wallpaper1")
            {
                SetThemeIndex(11);
            }
            else if (Var_AppTheme == "Wallpaper2")
            {
                SetThemeIndex(12);
            }
            else if (Var_AppTheme == "Wallpaper3")
            {
                SetThemeIndex(13);
            }
            else if (Var_AppTheme == "Wallpaper4")
            {
                SetThemeIndex(14);
            }
            else if (Var_AppTheme == "Rainbow")
            {
                SetThemeIndex(15);
            }
            else if (Var_AppTheme == "Windows11Mica")
            {
                SetThemeIndex(16);
            }
            else
            {
                SetThemeIndex(1);
            }
        }

        /// <summary>
        /// The index is stored before the event is raised, so handlers that read Var_ThemeIndex see
        /// the new value; with no handlers attached, only the field changes.
        /// </summary>
        public void SetThemeIndex(int ThemeIndex)
        {
            Var_ThemeIndex = ThemeIndex;
            // Das Event auslösen
            ThemeIndexChanged?.Invoke(ThemeIndex);
        }

        // Convert dark mode start/end times to TimeSpan (from settings.ini)
        public static void ConvertDarkModeTimespans()
        {
            // Must run after SettingsIniReader has set the strings; a null string is passed as
            // empty text, which ParseTimeSpan turns into 00:00:00.
            TimeSpan_startDarkMode = ParseTimeSpan(Var_startDarkMode ?? "");
            TimeSpan_endDarkMode = ParseTimeSpan(Var_endDarkMode ?? "");
        }

        // Convert display dimming start/end times to TimeSpan (from settings.ini)
        public static void ConvertAutoSetDisplayBrightnessTimespans()
        {
            // Same conversion for the display-dimming window; a value that does not parse becomes
            // 00:00:00.
            TimeSpan_startDisplayDimming = ParseTimeSpan(Var_startDisplayDimming ?? "");
            TimeSpan_endDisplayDimming = ParseTimeSpan(Var_endDisplayDimming ?? "");
        }

        // Convert a String into TimeSpan
        public static TimeSpan ParseTimeSpan(string timeString)
        {
            // Trims, removes all spaces, splits on commas and accepts exactly three integers
            // within clock ranges; '06, 30, 15' becomes 06:30:15. Inputs with the wrong part count
            // such as '06:30', with non-numeric parts, or with out-of-range values like '25, 00,
            // 00' return 00:00:00 after logging. Any other exception is caught too, so no
            // exception leaves the method.
            try
            {
                App.LogMessage($"[ParseTimeSpan] Parsing time string: '{timeString}'");

                var parts = timeString.Trim().Replace(" ", "").Split(',');
                App.LogMessage($"[ParseTimeSpan] Split parts: {string.Join(" | ", parts)}");

                if (parts.Length != 3)
                {
                    App.LogMessage("[ParseTimeSpan] ERROR: Length of autodarkmode timespan in settings ini file is incorrect, setting timespan to \"00, 00, 00\"");
                    return new TimeSpan(0, 0, 0);
                }

                if (!int.TryParse(parts[0], out int hours) ||
                    !int.TryParse(parts[1], out int minutes) ||
                    !int.TryParse(parts[2], out int seconds))
                {
                    App.LogMessage("[ParseTimeSpan] ERROR: Failed to parse time values, setting timespan to \"00, 00, 00\"");
                    return new TimeSpan(0, 0, 0);
                }

                if (hours < 0 || hours > 23 || minutes < 0 || minutes > 59 || seconds < 0 || seconds > 59)
                {
                    App.LogMessage("[ParseTimeSpan] ERROR: Invalid time values in settings ini file, setting timespan to \"00, 00, 00\"");
                    return new TimeSpan(0, 0, 0);
                }

                return new TimeSpan(hours, minutes, seconds);
            }
            catch (Exception ex)
            {
                App.LogMessage($"[ParseTimeSpan] ERROR: An unexpected error occurred - {ex.Message}. Setting timespan to \"00, 00, 00\"");
                return new TimeSpan(0, 0, 0);
            }
        }

        /// <summary>
        /// Replaces the value of one existing key in place. The first line that starts exactly with
        /// 'setting=' is rewritten, and the other lines, comments and line order are kept. The
        /// match is case-sensitive and needs the key at the start of the line with no space before
        /// '='. An unknown key is only logged, never appended.
        /// </summary>
        public static void WriteIntoSettingsIni(string setting, string value)
        {
            try
            {
                // Datei nicht vorhanden: Fehler auslösen, die Datei wird dann mit den aktuellen Werten neu erstellt
                if (!File.Exists(Var_IniFullPath))
                {
                    App.LogMessage("[WriteIntoSettingsIni] ERROR: Settings file was not found. Path: " + Var_IniFullPath);
                    throw new FileNotFoundException(
                        $"{Application.Current.TryFindResource("ErrorFileNotFound_Part1") ?? "The file"} '{Var_IniFullPath}' {Application.Current.TryFindResource("ErrorFileNotFound_Part2") ?? "was not found."}"
                    );
                }

                // Datei vorhanden → INI-Zeilen einlesen und aktualisieren
                var iniLines = File.ReadAllLines(Var_IniFullPath);
                // Set when a matching line is rewritten; the loop stops at the first match, so any
                // later duplicate line keeps its old value.
                bool updated = false;

                for (int i = 0; i < iniLines.Length; i++)
                {
                    if (iniLines[i].StartsWith(setting + "="))
                    {
                        iniLines[i] = setting + "=" + value;
                        App.LogMessage("[WriteIntoSettingsIni] Wrote line into ini file: " + iniLines[i]);
                        updated = true;
                        break;
                    }
                }

                if (!updated)
                {
                    App.LogMessage("[WriteIntoSettingsIni] ERROR: Setting '" + setting + "' not found in ini file.");
                }

                // Written even when nothing matched, which leaves the content unchanged apart from
                // being saved as UTF-8.
                File.WriteAllLines(Var_IniFullPath, iniLines, Encoding.UTF8);

            }
            catch (FileNotFoundException)
            {
                // Datei fehlt: leeres Dictionary + aktuelle Werte
                InitializeReadCurrentlySetSettingsDictionary();
                // The snapshot is rebuilt from the static fields as they are at this moment, not
                // from the setting and value arguments; SettingsIniCreator then writes it to a new
                // file and reloads settings. The FileNotFoundException thrown above is how the
                // missing-file case reaches this branch, and one raised by ReadAllLines when the
                // file disappears between the check and the read lands here too.
                FillReadCurrentlySetSettingsDictionary();
                App.MessageBoxHelper.Show(
                    string.Format(
                        (string)(Application.Current.TryFindResource("ErrorRecreateSettingsFile")
                        ?? "Error: Settings file not found.{0}{0}A new file will be created using the current configuration."),
                        Environment.NewLine),
                    App.AppName ?? "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);

                // Neu anlegen mit Aufruf der ReadCurrentlySetSettings
                SettingsIniCreator(ReadCurrentlySetSettings);
            }
            catch (UnauthorizedAccessException ex)
            {
                // Datei gesperrt: Benutzer informieren, aber kein INI-Reset
                App.MessageBoxHelper.Show(
                    string.Format(
                        (string)(Application.Current.TryFindResource("ErrorAccessDenied")
                        ?? "Error: Access denied. {0}"),
                        ex.Message),
                    App.AppName ?? "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                // Alle anderen Fehler
                App.MessageBoxHelper.Show(
                    string.Format(
                        (string)(Application.Current.TryFindResource("ErrorWritingIni")
                        ?? "Error writing to INI file: {0}"),
                        ex.Message),
                    App.AppName ?? "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        // Diese Methode frischt das Dictionary mit den momentan gültigen Settings immer auf
        public static void FillReadCurrentlySetSettingsDictionary()
        {
            // Fills every snapshot key from the live static fields, using interpolation to turn
            // booleans into 'True'/'False' and integers into digits, the same text the reader
            // accepts. CurrentAppVersionStable comes from the running app.
            // OnlineServicesMigrationDone comes from the loaded settings if present, else 'False'.
            // Null strings become empty text. Assignment by key also adds keys the dictionary
            // lacks.
            ReadCurrentlySetSettings["CurrentAppVersionStable"] = App.CurrentAppVersionStable ?? "";
            ReadCurrentlySetSettings["OnlineServicesMigrationDone"] = settings != null && settings.ContainsKey("OnlineServicesMigrationDone") ? settings["OnlineServicesMigrationDone"] : "False";
            ReadCurrentlySetSettings["AppLangCode"] = Var_AppLangCode ?? "";
            ReadCurrentlySetSettings["ExpertMode"] = $"{var_expertMode_enabled}";
            ReadCurrentlySetSettings["Theme"] = Var_AppTheme ?? "";
            ReadCurrentlySetSettings["AutoUpdateCheck"] = $"{var_AutoUpdateCheck_enabled}";
            ReadCurrentlySetSettings["EnableBetaFeatures"] = $"{var_betafeatures_enabled}";
            ReadCurrentlySetSettings["Username"] = Var_Dashboard_Username ?? "";
            ReadCurrentlySetSettings["startDarkMode"] = Var_startDarkMode ?? "";
            ReadCurrentlySetSettings["endDarkMode"] = Var_endDarkMode ?? "";
            ReadCurrentlySetSettings["AutoSwitchDarkMode"] = $"{var_AutoSwitchDarkMode_enabled}";
            ReadCurrentlySetSettings["SwitchAppThemeOnSystemDarkModeState"] = $"{var_SwitchAppThemeOnSystemDarkModeState_enabled}";
            ReadCurrentlySetSettings["UseNewDarkThemeColorsForWin11Mica"] = $"{var_UseNewDarkThemeColorsForWin11Mica_enabled}";
            ReadCurrentlySetSettings["AutoSetDisplayBrightness"] = $"{var_AutoSetDisplayBrightness_enabled}";
            ReadCurrentlySetSettings["startDisplayDimming"] = Var_startDisplayDimming ?? "";
            ReadCurrentlySetSettings["endDisplayDimming"] = Var_endDisplayDimming ?? "";
            ReadCurrentlySetSettings["DisplayDimmingLevel"] = $"{var_DisplayDimmingLevel}";
            ReadCurrentlySetSettings["DisplayNormalBrightnessLevel"] = $"{var_DisplayNormalBrightnessLevel}";
            ReadCurrentlySetSettings["Dashboard_localsystemstate_writelogfiles"] = $"{Var_dashboard_localsystemstate_writelogfiles_enabled}";
            ReadCurrentlySetSettings["StartAppMinimized"] = $"{var_StartAppMinimized_enabled}";
            ReadCurrentlySetSettings["AppStayOpenInBackground"] = $"{var_AppStayOpenInBackground_enabled}";
            ReadCurrentlySetSettings["Minimize_to_tray"] = $"{var_minimize_to_tray_enabled}";
            ReadCurrentlySetSettings["Online_services"] = $"{var_online_services_enabled}";
            ReadCurrentlySetSettings["AdmiFile_LeftBoxPath"] = Var_AdmiFile_LeftBoxPath ?? "";
            ReadCurrentlySetSettings["AdmiFile_RightBoxPath"] = Var_AdmiFile_RightBoxPath ?? "";
            ReadCurrentlySetSettings["FirstSetupDone"] = $"{var_FirstSetupDone}";
        }




        /// <summary>
        /// Returns a negative, zero or positive number in the manner of CompareTo. The numeric
        /// cores are compared first, and only when they are equal does the suffix decide, with no
        /// suffix ranking above any suffix, so '4.1.0' is greater than '4.1.0-rc1'. Two suffixes
        /// compare ordinally ignoring case, so 'beta1' is below 'BETA2' and 'Beta1' equals 'beta1'.
        /// </summary>
        private static int CompareVersions(string versionA, string versionB)
        {
            // vergleicht nur den numerischen Kern
            int CompareCore(string a, string b)
            {
                // Dotted segments are compared one by one, and a missing segment counts as '0'. So
                // '4.1' equals '4.1.0', and '4.10' is greater than '4.9' because the segments
                // compare as numbers. If either segment of a pair is not an integer, the pair is
                // compared as ordinal strings.
                string[] pA = (a ?? "0").Split('.');
                string[] pB = (b ?? "0").Split('.');

                int maxLen = Math.Max(pA.Length, pB.Length);
                for (int i = 0; i < maxLen; i++)
                {
                    string sA = i < pA.Length ? pA[i] : "0";
                    string sB = i < pB.Length ? pB[i] : "0";

                    if (int.TryParse(sA, out int nA) && int.TryParse(sB, out int nB))
                    {
                        int cmp = nA.CompareTo(nB);
                        if (cmp != 0) return cmp;
                    }
                    else
                    {
                        int cmp = string.Compare(sA, sB, StringComparison.Ordinal);
                        if (cmp != 0) return cmp;
                    }
                }
                return 0;
            }

            SplitCoreAndSuffix(versionA, out var coreA, out var suffixA);
            SplitCoreAndSuffix(versionB, out var coreB, out var suffixB);

            int coreCmp = CompareCore(coreA, coreB);
            if (coreCmp != 0) return coreCmp;

            // Kern gleich -> Suffix-Logik
            bool sAEmpty = string.IsNullOrWhiteSpace(suffixA);
            bool sBEmpty = string.IsNullOrWhiteSpace(suffixB);

            if (sAEmpty && sBEmpty) return 0;
            if (sAEmpty && !sBEmpty) return 1;  // stable > beta
            if (!sAEmpty && sBEmpty) return -1; // beta < stable

            return string.Compare(suffixA, suffixB, StringComparison.OrdinalIgnoreCase);
        }

        // helper: Version "2.1.4_beta1" -> core="2.1.4", suffix="beta1"
        internal static void SplitCoreAndSuffix(string? v, out string core, out string suffix)
        {
            // Cuts at whichever of '_' or '-' comes first and drops the separator itself. For
            // '2.1.4-rc_1', '-' sits at index 5 and '_' at 8, so the core is '2.1.4' and the
            // suffix is 'rc_1'. Null, or text without a separator, gives the trimmed text as the
            // core and an empty suffix.
            core = (v ?? "").Trim();
            suffix = "";

            int idx = core.IndexOf('_');
            int idx2 = core.IndexOf('-');

            int cut = -1;
            if (idx >= 0 && idx2 >= 0) cut = Math.Min(idx, idx2);
            else if (idx >= 0) cut = idx;
            else if (idx2 >= 0) cut = idx2;

            if (cut >= 0)
            {
                suffix = core.Substring(cut + 1); // Inhalt nach Trenner
                core = core.Substring(0, cut);    // Kern vor Trenner (3 Zahlen)
            }
        }


    }
}
