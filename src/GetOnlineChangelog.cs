using System;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace IxnoVio
{
    public class GetOnlineChangelog
    {
        public Task CheckAndUpdateChangelog() => OnlineTextFile.DownloadAndShowAsync(
            App.LTS_Release ? "https://downloads.example/IxnoVio/LTS/changelog_LTS?version=" : "https://downloads.example/IxnoVio/changelog?version=", "changelog");
    }

    public class GetOnlineKnownIssuesFile
    {
        public Task CheckAndUpdateKnownIssuesFile() => OnlineTextFile.DownloadAndShowAsync(
            App.LTS_Release ? "https://downloads.example/IxnoVio/LTS/known_issues_LTS?version=" : "https://downloads.example/IxnoVio/known_issues?version=", "known_issues");
    }

    /// <summary>
    /// Downloads a text file into .\Cache at most every 10 minutes, as GetOnlineMessages does,
    /// and shows it in a ProgressDone window. Errors go to the caller.
    /// </summary>
    internal static class OnlineTextFile
    {
        public static async Task DownloadAndShowAsync(string url, string cacheFileName, [CallerMemberName] string caller = "")
        {
            url += App.CurrentAppVersionStable;
            string cacheFilePath = Path.Combine(".\\Cache", cacheFileName);
            Directory.CreateDirectory(".\\Cache");

            // The file's age comes from its local last-write time, and 600 s is the 10-minute
            // interval. A copy written at 12:00 is reused until 12:10.
            if (!File.Exists(cacheFilePath) || (DateTime.Now - File.GetLastWriteTime(cacheFilePath)).TotalSeconds > 600)
            {
                App.LogMessage($"[{caller}] Downloading {url}");
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                // The file is written only after the whole body has arrived. A failed or timed-out
                // download throws and leaves the older copy and its old timestamp in place, so the
                // next call tries again.
                File.WriteAllBytes(cacheFilePath, await client.GetByteArrayAsync(url));
            }
            else
            {
                App.LogMessage($"[{caller}] Skipped download because local file is up to date (interval 10 min)");
            }

            var progressDone = new ProgressDone(MainWindow.Instance._visibleData.Var_app_accent_color) { Owner = MainWindow.Instance };
            progressDone.textblock_progressDone_text.Text = await File.ReadAllTextAsync(cacheFilePath);
            progressDone.Show();
        }
    }
}
