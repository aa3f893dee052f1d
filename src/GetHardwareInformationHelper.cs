using System;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace IxnoVio;

/// <summary>
/// Connectivity probe and hardware IDs read from WMI.
/// </summary>
public static class GetHardwareInformationHelper
{
    // Answers from the PC's network state: a connected network interface counts as a connection.
    public static Task<bool> IsInternetAvailable()
    {
        bool available = NetworkInterface.GetIsNetworkAvailable();
        if (!available)
        {
            App.LogMessage("[IsInternetAvailable] No network connection available");
        }
        return Task.FromResult(available);
    }

    public static string? GetHardwareId() => QueryWmi("Win32_ComputerSystemProduct", "UUID");

    public static string? GetProcessorId() => QueryWmi("Win32_Processor", "ProcessorId");

    public static string? GetHardDriveId() => QueryWmi("Win32_DiskDrive WHERE Index = 0", "SerialNumber");

    /// <summary>
    /// On failure this returns the texts LicenseChecker.CheckLicense compares against: WMI error →
    /// MotherboardIdNotAvailable, empty serial number → MotherboardIdNotValid.
    /// </summary>
    public static string? GetMotherboardId()
    {
        string? id = QueryWmi("Win32_BaseBoard", "SerialNumber");
        if (id == null) { return Application.Current.TryFindResource("MotherboardIdNotAvailable") as string ?? "Motherboard identification not possible"; }
        if (id == "") { return Application.Current.TryFindResource("MotherboardIdNotValid") as string ?? "No valid motherboard ID available"; }
        return id;
    }

    // First value of the property (trimmed); "" when WMI has none, null when the query fails.
    private static string? QueryWmi(string source, string property, [CallerMemberName] string caller = "")
    {
        try
        {
            using var searcher = new ManagementObjectSearcher($"SELECT {property} FROM {source}");
            foreach (var mo in searcher.Get().Cast<ManagementObject>())
            {
                using (mo)
                {
                    return mo[property]?.ToString()?.Trim() ?? "";
                }
            }
            return "";
        }
        catch (Exception ex)
        {
            App.LogMessage($"[{caller}] ERROR: {ex}");
            return null;
        }
    }
}
