using System.Windows;
using System.Windows.Media;

namespace IxnoVio
{
    /// <summary>
    /// Asks for a file name (AdmiFile copy, move and rename); prefilled with the current name.
    /// </summary>
    public partial class RenameDialog : Window
    {
        public string NewName => TextBox_NewName.Text;

        public RenameDialog(string currentName, string title, Brush accentColor)
        {
            InitializeComponent();
            Title = title;
            TextBox_NewName.Text = currentName;
            DialogTheme.Attach(this, accentColor);
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
