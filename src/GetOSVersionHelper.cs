/*
 * Reports the running Windows edition name and build number from WMI's Win32_OperatingSystem
 * class, and the update build revision from the registry. Each method logs any exception through
 * App.LogMessage and returns a fallback instead of throwing.
 */
using System;
using System.Management;
using Microsoft.Win32;
using System.Linq;

namespace IxnoVio;

public static class GetOSVersionHelper
{
    public static string GetWindowsVersionName()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem");
            // Returns from the first object; an empty result set leaves the loop and falls through
            // to the fallback.
            foreach (var mo in searcher.Get().Cast<ManagementObject>())
            {
                using (mo)
                {
                    return mo["Caption"].ToString();
                }
            }
        }
        catch (Exception ex)
        {
            App.LogMessage($"[GetWindowsVersionName] ERROR: {ex}");
        }

        return "Windows version detection failed";
    }

    public static int GetWindowsVersionBuild()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher("SELECT BuildNumber FROM Win32_OperatingSystem");
            foreach (var mo in searcher.Get().Cast<ManagementObject>())
            {
                using (mo)
                {
                    // A value such as "19045" becomes 19045; a missing or non-numeric one throws
                    // and ends at -1.
                    return Convert.ToInt32(mo["BuildNumber"].ToString());
                }
            }
        }
        catch (Exception ex)
        {
            App.LogMessage($"[GetWindowsVersionBuild] ERROR: {ex}");
        }

        return -1;
    }

    public static int GetWindowsBuildRevision()
    {
        try
        {
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var key = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            {
                // Only a DWORD value boxes as int; a missing key or value, or another type, falls
                // through to -1.
                if (key?.GetValue("UBR") is int revision)
                {
                    return revision;
                }
            }
        }
        catch (Exception ex)
        {
            App.LogMessage($"[GetWindowsBuildRevision] ERROR: {ex}");
        }

        return -1;
    }
}
