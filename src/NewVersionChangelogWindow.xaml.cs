using System.Windows;
using System.Windows.Media;

namespace IxnoVio
{
    /// <summary>
    /// Shows the changelog of a new app version; AppUpdateManager fills the text block.
    /// </summary>
    public partial class NewVersionChangelogWindow : Window
    {
        public NewVersionChangelogWindow(Brush accentColor, string onlineAppVer)
        {
            InitializeComponent();
            Title = $"{App.AppName} {onlineAppVer}";
            // Prevent outgrowing the user's screen, as in ProgressDone
            MaxHeight = SystemParameters.PrimaryScreenHeight;
            MaxWidth = SystemParameters.PrimaryScreenWidth;
            DialogTheme.Attach(this, accentColor);
        }

        private void Button_close_window_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
