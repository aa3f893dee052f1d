using System;
using System.Diagnostics;

namespace IxnoVio
{
    /// <summary>
    /// Shutdown and restarts through PowerShell, like the log-off button (shutdown -l). They run immediately.
    /// </summary>
    public class PCActions
    {
        public void ShutdownPC() => RunShutdown("/s /t 0", false);

        public void RestartPC() => RunShutdown("/r /t 0", false);

        // Restarting into the firmware setup needs admin rights, so it asks for elevation
        public void RestartPCIntoUEFI() => RunShutdown("/r /fw /t 0", true);

        private static void RunShutdown(string arguments, bool elevated)
        {
            App.LogMessage($"[PCActions] Running shutdown {arguments}");
            try
            {
                Process.Start(new ProcessStartInfo("Powershell.exe", "shutdown " + arguments) { UseShellExecute = elevated, Verb = elevated ? "runas" : "" });
            }
            catch (Exception ex)
            {
                // e.g. the elevation prompt was declined
                App.LogMessage($"[PCActions] ERROR while running shutdown {arguments}: {ex}");
            }
        }
    }
}
