using Microsoft.Win32;
using System;
using System.IO;
using System.Reflection;

namespace IxnoVio
{
    internal class SetUserSettings
    {
        private const string AppName = "IxnoVio";
        private static readonly string AppPath = Assembly.GetExecutingAssembly().Location;

        /// <summary>
        /// Writes a VBScript next to the executable and registers it under the per-user Run key, so
        /// the app starts with no visible window at login. Every failure is logged and swallowed,
        /// so callers get no signal that it failed.
        /// </summary>
        public static void SetAppAutoStart(bool enable, string exeName = "IxnoVio.exe")
        {
            try
            {
                // OpenSubKey returns null if the key is missing; the NullReferenceException that
                // follows lands in the catch below.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
                {
                    App.LogMessage("[SetAppAutoStart] Opening registry key for IxnoVio");

                    // The script goes in the assembly's folder, so that folder must be writable by
                    // the user.
                    string batPath = Path.Combine(Path.GetDirectoryName(AppPath), "IxnoVio_Starter.vbs");
                    if (enable)
                    {
                        // Doubles each quote because VBScript escapes a quote inside a string
                        // literal that way; a name like a"b becomes a""b.
                        string safeExeName = exeName.Replace("\"", "\"\"");

                        string vbsContent =
                            "Set fso = CreateObject(\"Scripting.FileSystemObject\")\n" +
                            "scriptPath = fso.GetParentFolderName(WScript.ScriptFullName)\n\n" +
                            "Set WshShell = CreateObject(\"WScript.Shell\")\n" +
                            "WshShell.CurrentDirectory = scriptPath \n" +
                            "WshShell.Run \"\"\"" + safeExeName + "\"\"\", 0, False";

                        File.WriteAllText(batPath, vbsContent);

                        key.SetValue(AppName, batPath);
                        App.LogMessage("[SetAppAutoStart] Successfully added IxnoVio to registry autostart with " + exeName + " (invisible)");
                    }
                    else
                    {
                        App.LogMessage("[SetAppAutoStart] Disabling autostart");
                        // Passing false avoids an exception when the value was never set.
                        key.DeleteValue(AppName, false);
                        if (File.Exists(batPath))
                        {
                            File.Delete(batPath);
                            App.LogMessage("[SetAppAutoStart] Deleted batch script");
                        }
                        App.LogMessage("[SetAppAutoStart] Successfully removed IxnoVio from registry autostart");
                    }
                }
            }
            catch (Exception ex)
            {
                App.LogMessage($"[SetAppAutoStart] ERROR while changing autostart setting in registry: {ex}");
            }
        }
    }
}
