/*
 * Shows a modal dialog holding a block of diagnostic text, themed like CustomMessageBox, with one
 * button that copies the text to the clipboard and one that closes the dialog. The constructor
 * stores the accent brush both as a local resource and as a dependency property, fills in the text
 * and merges the app's string resources. On Loaded the dialog paints its dark or light colours,
 * sets the information icon, subscribes to DarkModeChanged and focuses the Close button. Closed
 * removes that subscription again. Copy failures are reported through CustomMessageBox using the
 * same accent brush.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IxnoVio
{
    public partial class DiagInfosDialog : Window
    {
        [DllImport("dwmapi.dll", PreserveSig = true)]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE_BEFORE_20H1 = 19;
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;

        public static readonly DependencyProperty VarAppAccentColorProperty =
            DependencyProperty.Register("VarAppAccentColor", typeof(Brush), typeof(DiagInfosDialog), new PropertyMetadata(Brushes.Transparent));

        public Brush VarAppAccentColor
        {
            get { return (Brush)GetValue(VarAppAccentColorProperty); }
            set { SetValue(VarAppAccentColorProperty, value); }
        }

        private bool _isDarkModeHandlerAttached;

        #region Constructor

        public DiagInfosDialog(string messageText, Brush accentColor)
        {
            InitializeComponent();

            // The brush goes under a resource key and into the property, so resource lookups and
            // bindings to VarAppAccentColor see the same brush. A null argument is replaced with a
            // fixed hex brush.
            if (accentColor != null)
            {
                this.Resources["app_accent_color"] = accentColor;
                VarAppAccentColor = accentColor;
            }
            else
            {
                var varDefaultAccentColor = (Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#1A62A5");
                this.Resources["app_accent_color"] = varDefaultAccentColor;
                VarAppAccentColor = varDefaultAccentColor;
            }

            TxtMessage.Text = messageText;

            var searchResult = System.Windows.Application.Current.Resources.MergedDictionaries
            .FirstOrDefault(d => d.Source != null && d.Source.OriginalString.Contains("StringResources"));

            // The string resources are merged only when the app has a dictionary whose source
            // contains StringResources; otherwise the dialog opens without them.
            if (searchResult != null)
            {
                this.Resources.MergedDictionaries.Add(searchResult);
            }

            this.Loaded += DiagInfosDialog_Loaded;
            this.KeyDown += DiagInfosDialog_KeyDown;

            // When window got closed
            Closed += (s, e) =>
            {
                if (_isDarkModeHandlerAttached)
                {
                    App.Instance.DarkModeChanged -= DarkModeChangedHandler;
                    _isDarkModeHandlerAttached = false;
                }
            };
        }

        private void DiagInfosDialog_Loaded(object sender, RoutedEventArgs e)
        {
            SetBackgroundColor();
            SetMessageBoxImage();


            // The flag prevents a second subscription if Loaded fires again.
            if (!_isDarkModeHandlerAttached)
            {
                App.Instance.DarkModeChanged += DarkModeChangedHandler;
                _isDarkModeHandlerAttached = true;
            }

            BtnClose.Focus();
        }
        private void DarkModeChangedHandler(bool isDark)
        {
            SetBackgroundColor();
        }

        public void SetBackgroundColor()
        {
            bool darkModeEnabled = App.Instance?.DarkModeEnabled ?? false;

            if (darkModeEnabled)
            {
                this.Background = new SolidColorBrush(App.Instance.Var_Window_Background_EndColorContrast2Black);
                Background_ButtonBar.Background = new SolidColorBrush(Color.FromRgb(42, 45, 51));
                TxtMessage.Foreground = Brushes.White;
            }
            else
            {
                this.Background = new SolidColorBrush(App.Instance.Var_Window_Background_EndColorContrast1White);
                Background_ButtonBar.Background = new SolidColorBrush(Color.FromRgb(232, 235, 237));
                TxtMessage.Foreground = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#212121"));
            }

            // Change TitleBarTheme
            SetTitleBarTheme(darkModeEnabled);
        }

        private void SetTitleBarTheme(bool darkModeEnabled)
        {
            // Unlike CustomMessageBox, this dialog changes the title bar only when the app's
            // cached build is 22000 or higher. For example, build 19045 is logged and skipped
            // here, even though UseImmersiveDarkMode would accept it.
            if (App.Instance.Var_WindowsVersionBuild >= 22000) 
            {
                App.LogMessage($"[SetTitleBarTheme] Set TitleBar theme; darkModeEnabled: {darkModeEnabled}");

                UseImmersiveDarkMode(new System.Windows.Interop.WindowInteropHelper(this).Handle, darkModeEnabled);
            }
            else
            {
                App.LogMessage($"[SetTitleBarTheme] Skipping TitleBar change because os build is {App.Instance.Var_WindowsVersionBuild} and <= 22000");
            }
        }

        /// <summary>
        /// Uses the same build mapping as CustomMessageBox: attribute 19 from build 17763,
        /// attribute 20 from 18985, and false below 17763 or when DWM returns a non-zero HRESULT.
        /// </summary>
        private static bool UseImmersiveDarkMode(IntPtr handle, bool enabled)
        {
            int buildVersion = GetOSVersionHelper.GetWindowsVersionBuild();

            if (buildVersion >= 17763)
            {
                var attribute = DWMWA_USE_IMMERSIVE_DARK_MODE_BEFORE_20H1;
                if (buildVersion >= 18985)
                {
                    attribute = DWMWA_USE_IMMERSIVE_DARK_MODE;
                }

                int useImmersiveDarkMode = enabled ? 1 : 0;
                return DwmSetWindowAttribute(handle, attribute, ref useImmersiveDarkMode, sizeof(int)) == 0;
            }

            return false;
        }

        /// <summary>
        /// The icon is always the information image; if it cannot be created it is hidden.
        /// </summary>
        private void SetMessageBoxImage()
        {
            try
            {
                MessageIcon.Source = new BitmapImage(new Uri("pack://application:,,,/Resources_BrataVia/icon_messagebox_information.png"));
                MessageIcon.Visibility = Visibility.Visible;
            }
            catch
            {
                MessageIcon.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region event handling

        /// <summary>
        /// Clipboard access can throw, for instance when another process holds the clipboard open.
        /// The error text is then shown in a CustomMessageBox using this dialog's accent brush.
        /// </summary>
        private void BtnCopy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Clipboard.SetText(TxtMessage.Text);
            }
            catch (Exception ex)
            {
                CustomMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error, VarAppAccentColor);
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Escape closes the dialog unconditionally, since closing is its only outcome.
        /// </summary>
        private void DiagInfosDialog_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }
        #endregion
    }   
}
