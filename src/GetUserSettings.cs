/*
 * Reads per-user facts: the login name from the USERNAME environment variable, and whether a
 * Windows autostart entry is set. The autostart check follows a chain from the current user's Run
 * key to a batch file on disk, then to the executable name inside it. Any missing link or any
 * exception yields Disabled.
 */
using System;
using Microsoft.Win32;
using System.IO;

namespace IxnoVio;

class GetUserSettings
{
    public static string GetWindowsUsername()
    {
        try
        {
            string username = Environment.GetEnvironmentVariable("USERNAME");
            // A null or empty value falls through to "Unknown", as does any exception.
            if (!string.IsNullOrEmpty(username))
            {
                return username;
            }
        }
        catch (Exception ex)
        {
            App.LogMessage($"[GetWindowsUsername] ERROR: {ex}");
        }
        return "Unknown";
    }

    /// <summary>
    /// Decides autostart from the "IxnoVio" value under the current user's Run key, read-only,
    /// which must hold a path to a batch script whose text names the executable.
    /// </summary>
    public static AutoStartState GetAutoStartState()
    {
        App.LogMessage($"[GetAutoStartState] Beginning");
        try
        {
            // The false argument opens the key read-only, so this check never needs write access;
            // OpenSubKey gives null when the key is absent.
            using (var key = Registry.CurrentUser.OpenSubKey(
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", false))
            {
                App.LogMessage("[GetAutoStartState] Opened registry key");
                if (key != null)
                {
                    App.LogMessage("[GetAutoStartState] Registry key is not null");
                    if (key.GetValue("IxnoVio") != null)
                    {
                        App.LogMessage("[GetAutoStartState] Found 'IxnoVio' entry in registry");
                        // Retrieves the batch script path from the registry.
                        string batchScriptPath = key.GetValue("IxnoVio").ToString();
                        App.LogMessage($"[GetAutoStartState] Found batch script path: {batchScriptPath}");
                        // A relative path is resolved against the process's current directory, and
                        // a missing file leaves the state Disabled.
                        if (System.IO.File.Exists(batchScriptPath))
                        {
                            string batchScriptContent = System.IO.File.ReadAllText(batchScriptPath);
                            // Checked before the plain name, since "IxnoVio_Logging.exe" does not
                            // contain "IxnoVio.exe" and must take precedence when both appear.
                            if (batchScriptContent.Contains("IxnoVio_Logging.exe"))
                            {
                                App.LogMessage("[GetAutoStartState] Detected 'IxnoVio_Logging.exe' in batch script");
                                return AutoStartState.EnabledWithLogging;
                            }
                            // Both Contains checks are ordinal and case-sensitive, so a script
                            // naming "ixnovio.exe" in other casing matches neither and ends as
                            // Disabled.
                            if (batchScriptContent.Contains("IxnoVio.exe"))
                            {
                                App.LogMessage("[GetAutoStartState] Detected 'IxnoVio.exe' in batch script");
                                return AutoStartState.Enabled;
                            }
                            App.LogMessage("[GetAutoStartState] Batch script does not match known executables");
                        }
                        else
                        {
                            App.LogMessage("[GetAutoStartState] Batch script file does not exist");
                        }
                    }
                    else
                    {
                        App.LogMessage("[GetAutoStartState] 'IxnoVio' entry not found in registry");
                    }
                }
                else
                {
                    App.LogMessage("[GetAutoStartState] Registry key is null");
                }
            }
        }
        catch (Exception ex)
        {
            // Failures such as an unreadable file or denied registry access are logged here and
            // end as Disabled rather than propagating.
            App.LogMessage($"[GetAutoStartState] ERROR while reading autostart state: {ex}");
        }
        App.LogMessage("[GetAutoStartState] Returning AutoStartState.Disabled");
        // Every path that did not return Enabled or EnabledWithLogging above reaches this line.
        return AutoStartState.Disabled;
    }
}
