using System;
using System.Management;
using System.Linq;
using System.Windows.Forms;

namespace IxnoVio;

public class GetPCTypeInformation
{
    // Get the chassis type
    public static string GetChassisType()
    {
        try
        {
            // Query for SystemEnclosure information
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT ChassisTypes FROM Win32_SystemEnclosure"))
            {
                // Define battery-powered chassis types
                                                                    // 8: Portable, 9: Laptop, 10: Notebook, 11: Hand Held, 14: Sub Notebook, 30: Tablet, 31: Convertible, 32: Detachable
                ushort[] batteryPoweredChassisTypes = new ushort[] { 8, 9, 10, 11, 14, 30, 31, 32 };

                // Get chassis types
                foreach (ManagementObject queryObj in searcher.Get().Cast<ManagementObject>())
                {
                    // A chassis type from the list anywhere in any enclosure is enough to report
                    // battery-powered.
                    using (queryObj)
                    {
                        // A null ChassisTypes array throws NullReferenceException, which the
                        // ManagementException handler does not catch.
                        var chassisTypes = (ushort[])queryObj["ChassisTypes"];
                        foreach (ushort chassisType in chassisTypes)
                        {
                            App.LogMessage($"[GetPCTypeInformation] ChassisType: {chassisType}");
                            if (batteryPoweredChassisTypes.Contains(chassisType))
                            {
                                return "Battery-Powered Device";
                            }
                        }
                    }
                }
            }
            App.LogMessage($"[GetPCTypeInformation] No battery-powered chassis found.");
            // Also returned when WMI reports no enclosure at all.
            return "Non-Battery Device";
        }
        catch (ManagementException ex)
        {
            App.LogMessage($"[GetPCTypeInformation] ERROR in GetChassisType(): {ex}");
            // Only WMI errors are caught here; other exceptions reach the caller.
            return "Unknown"; // Return "Unknown" if there is an error
        }
    }

    /// <summary>
    /// Returns the charge as 0 to 100 and whether mains power is connected.
    /// </summary>
    public static (float BatteryPercentage, bool IsCharging) GetBatteryStatus()
    {
        try
        {
            // Retrieve the battery information
            PowerStatus batteryInfo = SystemInformation.PowerStatus;

            // Calculate the battery life percentage
            float batteryPercentage = (batteryInfo.BatteryLifePercent) * 100;

            // Check if the battery is charging
            bool isCharging = batteryInfo.PowerLineStatus == PowerLineStatus.Online;

            // Return the battery percentage and charging status as a tuple
            return (batteryPercentage, isCharging);
        }
        catch (Exception ex)
        {
            // Catch any unforseen Exceptions
            App.LogMessage($"[GetBatteryStatus] ERROR while retrieving battery status: {ex}");
            // A failure reads as an empty battery on battery power, so callers cannot tell it from
            // a real reading.
            return (0.0f, false); // Return 0% and not charging if an error occurs
        }
    }
}
