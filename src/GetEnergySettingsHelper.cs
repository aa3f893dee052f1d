using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace IxnoVio;

public static class GetEnergySettingsHelper
{
    /// <summary>
    /// GUID of the active power plan as powercfg prints it (lower case), e.g.
    /// "381b4222-f694-41f0-9685-ff5bb260df2e" for Balanced; "" when the output has none, null on error.
    /// </summary>
    public static string? GetCurrentPowerScheme()
    {
        try
        {
            using var process = Process.Start(new ProcessStartInfo("powercfg", "/getactivescheme")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            });
            string output = process!.StandardOutput.ReadToEnd();
            process.WaitForExit();
            // The line text around the GUID is localized, so only the GUID is taken
            return Regex.Match(output, @"[0-9a-fA-F]{8}(-[0-9a-fA-F]{4}){3}-[0-9a-fA-F]{12}").Value;
        }
        catch (Exception ex)
        {
            App.LogMessage($"[GetCurrentPowerScheme] ERROR: {ex}");
            return null;
        }
    }
}
