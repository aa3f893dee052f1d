/*
 * Shows a themed modal replacement for the WPF MessageBox and returns the MessageBoxResult the
 * user picks. The static Show overloads all lead into one overload that moves the call onto the
 * application's UI thread. ShowInternal then builds the window, sets its buttons, icon and system
 * sound, blocks in ShowDialog, and reads the result field that the button and Escape handlers set
 * before they close the window. On load the window takes its colours from the app's dark-mode
 * flag, requests a matching title bar from the desktop window manager, and stays subscribed to the
 * app's DarkModeChanged event until it closes. If building or showing the window fails, the stock
 * MessageBox.Show is called with the same arguments.
 */
using System;
using System.Linq;
using System.Media;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace IxnoVio
{
    public partial class CustomMessageBox : Window
    {
        /// <summary>
        /// Used by YesButton_Click, NoButton_Click, CancelButton_Click
        /// </summary>
        MessageBoxResult result;

        /// <summary>
        /// This is a Win32 call into the desktop window manager that returns an HRESULT.
        /// PreserveSig keeps that HRESULT as the int return value instead of turning failures into
        /// exceptions, which is why UseImmersiveDarkMode compares the result with 0.
        /// </summary>
        [DllImport("dwmapi.dll", PreserveSig = true)]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);
        /// <summary>
        /// This is the window attribute id used on builds 17763 up to 18984; from build 18985 on,
        /// UseImmersiveDarkMode uses the next constant instead.
        /// </summary>
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE_BEFORE_20H1 = 19;
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;

        /// <summary>
        /// The accent brush is a dependency property so it can serve as a binding source; it holds
        /// a transparent brush until ShowInternal assigns a real one.
        /// </summary>
        public static readonly DependencyProperty VarAppAccentColorProperty =
            DependencyProperty.Register("VarAppAccentColor", typeof(Brush), typeof(CustomMessageBox), new PropertyMetadata(Brushes.Transparent));

        public Brush VarAppAccentColor
        {
            get { return (Brush)GetValue(VarAppAccentColorProperty); }
            set { SetValue(VarAppAccentColorProperty, value); }
        }

        /// <summary>
        /// Guards the DarkModeChanged subscription so Loaded never adds the handler twice and
        /// Closed only removes it when it was actually added.
        /// </summary>
        private bool _isDarkModeHandlerAttached;

        #region Constructor

        // Standard Konstruktor. Es ist keine Nutzung dieser MessageBox gestattet.
        private CustomMessageBox()
        {
            // This call must come first, because it creates the named elements (MessageText, the
            // four buttons, MessageIcon) that ShowInternal's object initializer and the Set
            // methods write to right after construction.
            InitializeComponent();

            // Add the StringResources.xaml file to the resource dictionary
            // so that the strings can be referenced in the ui while the
            // error msg window is opened before the mainwindow
            this.Resources.MergedDictionaries.Add(
                System.Windows.Application.Current.Resources.MergedDictionaries
                    .FirstOrDefault(d => d.Source != null && d.Source.OriginalString.Contains("StringResources"))
            );

            // Colours and the title bar are applied in Loaded rather than in the constructor,
            // because the native window handle that SetTitleBarTheme needs only exists once the
            // window is shown.
            this.Loaded += CustomMessageBox_Loaded;

            // Escape handling depends on the button visibility that SetButtonConfiguration sets
            // before the dialog is shown.
            this.KeyDown += CustomMessageBox_KeyDown;

            // When window got closed
            Closed += (s, e) =>
            {
                // Unsubscribing here stops the app-wide DarkModeChanged event from calling into,
                // and keeping a reference to, a dialog that is already closed.
                if (_isDarkModeHandlerAttached)
                {
                    App.Instance.DarkModeChanged -= DarkModeChangedHandler;
                    _isDarkModeHandlerAttached = false;
                }
            };
        }

        private void CustomMessageBox_Loaded(object sender, RoutedEventArgs e)
        {
            SetBackgroundColor();

            // Loaded can fire more than once for a WPF window, so the flag prevents a second
            // subscription that would repaint the dialog twice per theme change.
            if (!_isDarkModeHandlerAttached)
            {
                App.Instance.DarkModeChanged += DarkModeChangedHandler;
                _isDarkModeHandlerAttached = true;
            }

            this.Focus();
        }

        /// <summary>
        /// SetBackgroundColor rereads the flag from App.Instance instead of using isDark, so the
        /// repaint follows the app's current state.
        /// </summary>
        private void DarkModeChangedHandler(bool isDark)
        {
            SetBackgroundColor();
        }

        /// <summary>
        /// This method is public so callers can repaint an open dialog. It takes the window
        /// background from the app's contrast colours, uses fixed RGB values for the button bar,
        /// then updates the title bar with the same flag.
        /// </summary>
        public void SetBackgroundColor()
        {
            // A null App.Instance counts as light mode for this flag.
            bool darkModeEnabled = App.Instance?.DarkModeEnabled ?? false;

            if (darkModeEnabled)
            {
                this.Background = new SolidColorBrush(App.Instance.Var_Window_Background_EndColorContrast2Black);
                Background_ButtonBar.Background = new SolidColorBrush(Color.FromRgb(42, 45, 51));
                MessageText.Foreground = Brushes.White;
            }
            else
            {
                this.Background = new SolidColorBrush(App.Instance.Var_Window_Background_EndColorContrast1White);
                Background_ButtonBar.Background = new SolidColorBrush(Color.FromRgb(232, 235, 237));
                // ConvertFromString returns object, so the result is cast to Color before it is
                // wrapped in a brush.
                MessageText.Foreground = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#212121"));
            }

            // Change TitleBarTheme
            SetTitleBarTheme(darkModeEnabled);
        }

        private void SetTitleBarTheme(bool DarkModeEnabled)
        {
            // WindowInteropHelper.Handle is only non-zero once the native window exists, which
            // holds when this runs from Loaded or from a later theme change.
            UseImmersiveDarkMode(new System.Windows.Interop.WindowInteropHelper(this).Handle, DarkModeEnabled);
        }

        /// <summary>
        /// Chooses the DWM attribute by OS build. Below 17763 it returns false without calling DWM;
        /// from 17763 to 18984 it sends attribute 19; from 18985 on it sends 20. For example, build
        /// 19045 sends 20, build 18362 sends 19 and build 17134 returns false. The result is true
        /// only when DWM returns 0.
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

                // DWM expects a 4-byte BOOL, so the flag is passed by reference as an int of 1 or
                // 0, with sizeof(int) as its size.
                int useImmersiveDarkMode = enabled ? 1 : 0;
                return DwmSetWindowAttribute(handle, attribute, ref useImmersiveDarkMode, sizeof(int)) == 0;
            }

            return false;
        }
        #endregion

        #region Events

        /// <summary>
        /// Escape gives Cancel when a Cancel button is visible, and OK when OK is the only button.
        /// In the YesNo layout none of the checks match, so Escape leaves the dialog open.
        /// </summary>
        private void CustomMessageBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // When Ok button and Cancel button are visible
                if (OkButton.Visibility == Visibility.Visible && CancelButton.Visibility == Visibility.Visible)
                {
                    result = MessageBoxResult.Cancel;
                    Close();
                    return;
                }

                // When Yes button, No button and Cancel button are visible
                if (YesButton.Visibility == Visibility.Visible && NoButton.Visibility == Visibility.Visible && CancelButton.Visibility == Visibility.Visible)
                {
                    result = MessageBoxResult.Cancel;
                    Close();
                    return;
                }

                // When only Ok button is visible
                if (OkButton.Visibility == Visibility.Visible)
                {
                    // This branch is reached only after both Cancel layouts have been ruled out,
                    // so it covers the OK-only layout.
                    result = MessageBoxResult.OK;
                    Close();
                }
            }
        }

        #endregion


        #region Custom MessageBox Helper Methods
        
        /// <summary>
        /// Builds, configures and shows one dialog, then returns its result field after ShowDialog
        /// comes back. A dialog closed through the title bar keeps the field's default,
        /// MessageBoxResult.None. Any exception here, including from the constructor or ShowDialog,
        /// is logged and answered by the stock MessageBox.Show with the same text, caption, buttons
        /// and icon.
        /// </summary>
        private static MessageBoxResult ShowInternal(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, Brush accentColor)
        {
            MessageBoxResult result;

            try
            {
                // Specify accentColor
                accentColor = accentColor ?? (Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#1A62A5");

                // The initializer runs after the constructor's InitializeComponent, so MessageText
                // already exists and the nested initializer only sets its Text.
                CustomMessageBox msgBox = new CustomMessageBox
                {
                    Title = caption,
                    VarAppAccentColor = accentColor,
                    MessageText = { Text = messageBoxText }
                };

                // Configure buttons
                msgBox.SetButtonConfiguration(button);
                // Configure icon
                msgBox.SetMessageBoxImage(icon);
                // Ton abspielen
                msgBox.PlaySound(icon);


                // Show window
                msgBox.ShowDialog();
                // ShowDialog blocks until a handler calls Close, so the result field is final by
                // this point.
                result = msgBox.result;
                msgBox.Close();
            }
            catch (Exception ex)
            {
                App.LogMessage($"[MessageBoxResult] ERROR while creating custom message box: {ex}");

                result = MessageBox.Show(messageBoxText, caption, button, icon);
            }

            return result;
        }

        /// <summary>
        /// The shorter overloads fill in an empty caption, the OK button and no icon, and all of
        /// them end in the five-argument Show.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK, MessageBoxImage.None);
        }
        
        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            return Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return Show(messageBoxText, caption, button, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // When App.Instance is null the accent brush is null, and ShowInternal then
            // substitutes its fixed default brush.
            return Show(messageBoxText, caption, button, icon, App.Instance?.Var_app_accent_color);
        }

        /// <summary>
        /// Routes the call to the application's UI thread. On that thread it calls ShowInternal
        /// directly. From any other thread it uses the synchronous Dispatcher.Invoke, so the caller
        /// blocks and still receives the result. With no Application or dispatcher it uses the
        /// stock MessageBox.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, Brush accentColor)
        {
            if (System.Windows.Application.Current?.Dispatcher?.CheckAccess() == true)
            {
                return ShowInternal(messageBoxText, caption, button, icon, accentColor);
            }
            else if (System.Windows.Application.Current?.Dispatcher != null)
            {
                // The result stays None if Invoke throws before the lambda assigns it; in that
                // case the catch replaces it with the stock box's answer.
                MessageBoxResult result = MessageBoxResult.None;
                // ShowInternal already catches its own failures, so this catch only sees
                // exceptions raised by Invoke itself.
                try
                {
                    // Dispatcher invoke current window to prevent crash when close is called
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        result = ShowInternal(messageBoxText, caption, button, icon, accentColor);
                    });
                }
                catch (Exception ex)
                {
                    App.LogMessage($"[MessageBoxResult] ERROR while preparing custom message box: {ex}");

                    result = MessageBox.Show(messageBoxText, caption, button, icon);
                }
                return result;
            }
            else
            {
                // fallback in case of no active dispatcher (e.g. in tests)
                return MessageBox.Show(messageBoxText, caption, button, icon);
            }
        }


        /// <summary>
        /// Each of the four layouts sets all four buttons, so XAML defaults never decide
        /// visibility. It also focuses the default button: OK in the OK layouts, Yes in the Yes/No
        /// layouts.
        /// </summary>
        private void SetButtonConfiguration(MessageBoxButton button)
        {
            switch (button)
            {
                case MessageBoxButton.OK:
                    YesButton.Visibility = Visibility.Collapsed;
                    NoButton.Visibility = Visibility.Collapsed;
                    CancelButton.Visibility = Visibility.Collapsed;
                    OkButton.Visibility = Visibility.Visible;
                    OkButton.Focus();
                    break;
                case MessageBoxButton.OKCancel:
                    YesButton.Visibility = Visibility.Collapsed;
                    NoButton.Visibility = Visibility.Collapsed;
                    CancelButton.Visibility = Visibility.Visible;
                    OkButton.Visibility = Visibility.Visible;
                    OkButton.Focus();
                    break;
                case MessageBoxButton.YesNo:
                    YesButton.Visibility = Visibility.Visible;
                    NoButton.Visibility = Visibility.Visible;
                    CancelButton.Visibility = Visibility.Collapsed;
                    OkButton.Visibility = Visibility.Collapsed;
                    YesButton.Focus();
                    break;
                case MessageBoxButton.YesNoCancel:
                    YesButton.Visibility = Visibility.Visible;
                    NoButton.Visibility = Visibility.Visible;
                    CancelButton.Visibility = Visibility.Visible;
                    OkButton.Visibility = Visibility.Collapsed;
                    YesButton.Focus();
                    break;
            }
        }

        /// <summary>
        /// Maps the four standard icons to packaged images. Exclamation, Asterisk, Hand and Stop
        /// share numeric values with the named cases, so they land in those cases too. None, or any
        /// other value, hides the image.
        /// </summary>
        private void SetMessageBoxImage(MessageBoxImage icon)
        {
            string iconPath;

            switch (icon)
            {
                case MessageBoxImage.Warning: // Warning, Exclamation
                    iconPath = "pack://application:,,,/Resources_BrataVia/icon_messagebox_warning.png";
                    break;
                case MessageBoxImage.Question:
                    iconPath = "pack://application:,,,/Resources_BrataVia/icon_messagebox_question.png"; ;
                    break;
                case MessageBoxImage.Information: // Information, Asterisk
                    iconPath = "pack://application:,,,/Resources_BrataVia/icon_messagebox_information.png";
                    break;
                case MessageBoxImage.Error: // Error, Hand, Stop
                    iconPath = "pack://application:,,,/Resources_BrataVia/icon_messagebox_error.png"; ;
                    break;
                default:
                    MessageIcon.Visibility = Visibility.Collapsed;
                    return;
            }

            // If creating the image throws, the icon is hidden and the dialog still opens.
            try
            {
                MessageIcon.Source = new BitmapImage(new Uri(iconPath));
                MessageIcon.Visibility = Visibility.Visible;
            }
            catch
            {
                MessageIcon.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Uses the same four cases as SetMessageBoxImage, and None plays nothing. It is called
        /// before ShowDialog, so the sound starts before the dialog blocks.
        /// </summary>
        private void PlaySound(MessageBoxImage icon)
        {
            switch (icon)
            {
                case MessageBoxImage.Warning: // Warning, Exclamation
                    SystemSounds.Exclamation.Play();
                    break;
                case MessageBoxImage.Question:
                    SystemSounds.Question.Play();
                    break;
                case MessageBoxImage.Information: // Information, Asterisk
                    SystemSounds.Asterisk.Play();
                    break;
                case MessageBoxImage.Error: // Error, Hand, Stop
                    SystemSounds.Hand.Play();
                    break;
                default:
                    break;
            }
        }

        #endregion


        #region Ui events

        /// <summary>
        /// Each button handler stores its result before calling Close, and ShowInternal reads that
        /// value once ShowDialog returns.
        /// </summary>
        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            result = MessageBoxResult.Yes;
            Close();
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            result = MessageBoxResult.No;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            result = MessageBoxResult.Cancel;
            Close();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            result = MessageBoxResult.OK;
            Close();
        }

        #endregion
    }
}
