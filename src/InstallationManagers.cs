using System;
using System.IO;
using System.Threading.Tasks;

namespace IxnoVio
{
    public class InstallationParameters
    {
        public string DownloadUrl { get; set; } = "";
        public string ProductCode { get; set; } = "";
        public string ProductName { get; set; } = "";
        public string LocalMsiPath { get; set; } = "";
    }

    public class InstallationParametersEXE
    {
        public string DownloadUrl { get; set; } = "";
        public string ProductName { get; set; } = "";
        public string LocalExePath { get; set; } = "";
        public string InstallArguments { get; set; } = "";
    }

    /// <summary>
    /// AppDeploy: downloads an installer with BITS and runs it silently, using the Installer
    /// class's download and process helpers. Throws on any failure, so a chain of installs stops
    /// at the first error.
    /// </summary>
    public abstract class InstallationManagerBase
    {
        public event EventHandler<int>? ProgressChanged;
        public event EventHandler<string>? LogMessage;

        protected async Task DownloadAndInstallAsync(string productName, string downloadUrl, string localPath, string fileName, string arguments)
        {
            LogMessage?.Invoke(this, $"[InstallProductAsync] Downloading {productName} from {downloadUrl}");
            ProgressChanged?.Invoke(this, 0);
            // localPath must contain a directory part, because that directory is created before
            // the download writes into it.
            Directory.CreateDirectory(Path.GetDirectoryName(localPath)!);
            // Progress<T> captures the synchronization context current at this point. Percentages
            // reported from the BITS task therefore reach ProgressChanged on the caller's thread.
            var progress = new Progress<int>(percent => ProgressChanged?.Invoke(this, percent));
            await Task.Run(() => Installer.StartBITSDownload(downloadUrl, localPath, progress));
            ProgressChanged?.Invoke(this, 100);

            LogMessage?.Invoke(this, $"[InstallProductAsync] Installing {productName}");
            int exitCode = await Task.Run(() => Installer.ExecuteProcess(fileName, arguments));
            // Only exit code 0 counts as success. Every other code throws.
            if (exitCode != 0)
            {
                throw new Exception($"Installation of {productName} failed with exit code {exitCode}");
            }
            LogMessage?.Invoke(this, $"[InstallProductAsync] {productName} installed successfully");
        }
    }

    public class MSIInstallationManager : InstallationManagerBase
    {
        /// <summary>
        /// The MSI path is quoted so a path with spaces stays one argument, and /qn runs msiexec
        /// with no user interface.
        /// </summary>
        public Task InstallProductAsync(InstallationParameters parameters) =>
            DownloadAndInstallAsync(parameters.ProductName, parameters.DownloadUrl, parameters.LocalMsiPath,
                "msiexec.exe", "/i " + Installer.QuoteArgument(parameters.LocalMsiPath, string.Empty) + " /qn");
    }

    public class EXEInstallationManager : InstallationManagerBase
    {
        /// <summary>
        /// Here the downloaded file itself is run, and InstallArguments are passed on as given,
        /// without quoting.
        /// </summary>
        public Task InstallProductAsync(InstallationParametersEXE parameters) =>
            DownloadAndInstallAsync(parameters.ProductName, parameters.DownloadUrl, parameters.LocalExePath,
                parameters.LocalExePath, parameters.InstallArguments);
    }
}
