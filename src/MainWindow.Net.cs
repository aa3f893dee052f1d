/*
 * Shows a progress dialog centered on the main window for about one second, closes it, then shows
 * a modal completion window. Both windows get the app accent color, and their text comes from
 * application resources, with built-in English text when a key is missing.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

namespace IxnoVio
{
    public partial class MainWindow : System.Windows.Window
    {
        #region NotifyFunction

        public async Task StartDownloadTestProcess()
        {
            var progressDialog = new ProgressDialog(_visibleData.Var_app_accent_color) { Owner = this };
            progressDialog.textblock_progressDialog_text.Text = Application.Current.TryFindResource("ProgressDownloadingAndInstalling") as string ?? "Downloading and installing…";

            // Set dialog position to window middle without blowing it up accidentally
            progressDialog.MaxHeight = ActualHeight;
            // Caps the dialog at the main window's current rendered size.
            progressDialog.MaxWidth = ActualWidth;

            // Good practice: ensure it’s placed relative to *your* window
            progressDialog.Owner = this;
            progressDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            progressDialog.Show();
            // Show is non-modal, so the UI stays responsive while the delay runs on a pool thread.
            await Task.Run(async () =>
            {
                await Task.Delay(1000);             

                // This lambda runs off the UI thread, so the window must be closed through the
                // Dispatcher.
                Dispatcher.Invoke(() =>
                {
                    // Close ProgressDialog before showing ProgressDone
                    if (progressDialog.IsVisible)
                    {
                        progressDialog.Close();
                    }
                });
            });

            Dispatcher.Invoke(() =>
            {
                // The dialog was normally closed already; the visibility check keeps a second
                // close harmless.
                if (progressDialog.IsVisible)
                {
                    progressDialog.Close();
                }

                var doneWindow = new ProgressDone(_visibleData.Var_app_accent_color) { Owner = this };
                doneWindow.textblock_progressDone_text.Text = Application.Current.TryFindResource("ProcessDoneMessage") as string ?? "Test process completed!";
                // ShowDialog blocks until the user closes it, so the returned task completes only
                // afterwards.
                doneWindow.ShowDialog();
            });
        }

        #endregion NotifyFunction
    }
}
