/*
 * Runs the main window's notification popup, its developer and beta buttons, monitor brightness
 * control and a Windows Update check. Messages are built as wrapped TextBlocks, optionally ending
 * in a clickable link button that runs a delegate, and are inserted newest-first into the shared
 * Messages collection. Every add, delete or clear ends in UpdateShowMessagesButtonContent, which
 * recounts, recolours the bell badge and reapplies font colours. Brightness requests go from the
 * combo box through SetMonitorBrightness into MonitorEnum, which sets each physical monitor
 * through dxva2 and remembers the last request in AlreadySetDisplayBrightnessInt. The update check
 * runs on a worker thread, is guarded by Var_CurrentlyRunningWinUpdateCheck, and hands its spinner
 * and result back to the UI through the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Windows.Threading;
using Microsoft.Win32;

namespace IxnoVio
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Takes a physical monitor handle from GetPhysicalMonitorsFromHMONITOR, not an HMONITOR.
        /// It shares its name with the instance method SetMonitorBrightness(int); the two-argument
        /// call in MonitorEnum resolves to this extern.
        /// </summary>
        [DllImport("dxva2.dll", SetLastError = true)]
        private static extern bool SetMonitorBrightness(IntPtr hMonitor, int brightness);

        /// <summary>
        /// With a zero hdc and clip rectangle, Windows calls lpfnEnum once for every display and
        /// passes dwData through unchanged. SetMonitorBrightness uses dwData to carry the
        /// brightness percentage into MonitorEnum.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumDelegate lpfnEnum, IntPtr dwData);

        /// <summary>
        /// Fills an array the caller allocates. Its size must come from
        /// GetNumberOfPhysicalMonitorsFromHMONITOR for the same HMONITOR.
        /// </summary>
        [DllImport("dxva2.dll", SetLastError = true)]
        private static extern bool GetPhysicalMonitorsFromHMONITOR(IntPtr hMonitor, uint dwPhysicalMonitorArraySize, [Out] PhysicalMonitor[] pPhysicalMonitorArray);

        /// <summary>
        /// Gives the count that MonitorEnum uses to size the PhysicalMonitor array before asking
        /// for the handles.
        /// </summary>
        [DllImport("dxva2.dll", SetLastError = true)]
        private static extern bool GetNumberOfPhysicalMonitorsFromHMONITOR(IntPtr hMonitor, out uint pdwNumberOfPhysicalMonitors);

        /// <summary>
        /// Releases the handles that GetPhysicalMonitorsFromHMONITOR opened. MonitorEnum calls it
        /// once, after it has tried every monitor of one display.
        /// </summary>
        [DllImport("dxva2.dll", SetLastError = true)]
        private static extern bool DestroyPhysicalMonitors(uint dwPhysicalMonitorArraySize, PhysicalMonitor[] pPhysicalMonitorArray);

        /// <summary>
        /// Last brightness requested, in percent, or null before the first request. The comparisons
        /// use lifted int? semantics: null != 50 is true, so the first request always goes through.
        /// It stores the value before clamping, so a request of 130 is remembered as 130.
        /// </summary>
        public int? AlreadySetDisplayBrightnessInt;

        // https://learn.microsoft.com/de-de/windows/win32/api/dwmapi/ne-dwmapi-dwmwindowattribute
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE_BEFORE_20H1 = 19;
        /// <summary>
        /// Apart from naming a DWM attribute, its value 20 also sets how many random characters
        /// each line of a test notification has in SendTestNotification.
        /// </summary>
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;

        /// <summary>
        /// attrValue is passed by reference together with its size in bytes, which is 4 for an int.
        /// The return value is an HRESULT, where 0 means success.
        /// </summary>
        [DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

        // Window style access for the caption and the minimize/maximize buttons
        private const int GWL_STYLE = -16;
        /// <summary>
        /// Bit masks within the GWL_STYLE value. WS_CAPTION spans two bits, the title bar and its
        /// border, so it is 0xC00000 rather than a single bit.
        /// </summary>
        private const int WS_CAPTION = 0xC00000;
        private const int WS_MINIMIZEBOX = 0x20000;
        private const int WS_MAXIMIZEBOX = 0x10000;

        /// <summary>
        /// GWL_STYLE (-16) selects the window's style bits. SetWindowLong writes the whole 32-bit
        /// value back, so changing a single flag means reading, masking and writing the value
        /// again.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        // Broadcasts a setting change, so Windows and the apps pick up a new theme
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint Msg, IntPtr wParam, string lParam, uint fuFlags, uint uTimeout, out IntPtr lpdwResult);

        /// <summary>
        /// Beta demo: shows a progress dialog in the app's accent colour for about one second and
        /// then closes it.
        /// </summary>
        private async void Button_ShowExampleProgressWindows_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Beta-Features] Button Button_ShowExampleProgressWindows_Click clicked");
            var progressDialog = new ProgressDialog(_visibleData.Var_app_accent_color)
            {
                Owner = this
            };
            // Looks up a localised string in the application resources. If the key is missing, the
            // as-cast gives null and the English literal is used instead. The same pattern is used
            // for every user-facing text in this file.
            progressDialog.textblock_progressDialog_text.Text = Application.Current.TryFindResource("WaitMessage") as string ??
                                                                "Please wait!";
            progressDialog.Show();
            // The delay runs on the thread pool. Because this is an async handler started on the
            // UI thread, execution resumes on the UI thread afterwards, so the Dispatcher.Invoke
            // below runs at once.
            await Task.Run(async () => 
            {
                await Task.Delay(1000);
            });
            this.Dispatcher.Invoke(() => 
            {
                progressDialog.Close();
            });
        }

        private void Button_devpage_CauseGeneralException_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[DevTab] Button_devpage_CauseGeneralException clicked");
            // Throws a plain Exception with a localised text. Nothing here catches it, so it
            // reaches whatever global handler the application has.
            throw new Exception(
                Application.Current.TryFindResource("TestExceptionMessage") as string ?? "This is a test exception");
        }

        private void Button_devpage_CauseNullReferenceException_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[DevTab] Button_devpage_CauseNullReferenceException clicked");
            object? o = null;
            // o is null, so the ToString call throws a NullReferenceException before anything is
            // logged.
            App.LogMessage(o.ToString());
        }

        private void Button_devpage_CauseDivideByZeroException_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[DevTab] Button_devpage_CauseDivideByZeroException clicked");
            int o = 0;
            // Integer division by a zero held in a variable throws DivideByZeroException at run
            // time, so the message box is never shown.
            App.MessageBoxHelper.Show((10 / o).ToString(), App.AppName ?? "",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }

        private void Button_devpage_CauseArgumentException_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[DevTab] Button_devpage_CauseArgumentException clicked");
            string? value = null;
            // value is always null here, so the branch is always taken. The exception's ParamName
            // is "value".
            if (String.IsNullOrEmpty(value))
            {
                throw new ArgumentException(Application.Current.TryFindResource("ArgNullOrEmpty") as string ??
                                            "Parameter cannot be null or empty", nameof(value));
            }
        }

        private void Button_devpage_CauseFileNotFoundException_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[DevTab] Button_devpage_CauseFileNotFoundException clicked");
            // Opening a file that does not exist in the working directory throws
            // FileNotFoundException from the StreamReader constructor.
            using (StreamReader reader = new StreamReader("NotExistingFile.txt"))
            {
            }
        }

        private void Button_devpage_CauseIndexOutOfRangeException_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[DevTab] Button_devpage_CauseIndexOutOfRangeException clicked");
            int[] array = new int[5];
            // Index 10 is past the last valid index, 4, of a five-element array, so this throws
            // IndexOutOfRangeException.
            int value = array[10];
            App.MessageBoxHelper.Show(value.ToString(), App.AppName ?? "",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }

        private void Button_devpage_CauseKeyNotFoundException_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[DevTab] Button_devpage_CauseKeyNotFoundException clicked");
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // Reading a missing key through the indexer throws KeyNotFoundException. TryGetValue
            // would return false instead.
            App.MessageBoxHelper.Show(dictionary["not_existing_key"].ToString(), App.AppName ?? "",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }

        private void Button_devpage_CauseFormatException_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[DevTab] Button_devpage_CauseFormatException clicked");
            // "abc" is not a valid integer, so int.Parse throws FormatException.
            App.MessageBoxHelper.Show(int.Parse("abc").ToString(), App.AppName ?? "", MessageBoxButton.OK,
                MessageBoxImage.Information);
        }

        private void Button_border_bottom_sendfeedback_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Dashboard] Button_border_bottom_sendfeedback clicked");
            // Resource strings may hold a literal backslash-n sequence. Replace turns it into a
            // real line break; the fallback text already uses a real \n and is left unchanged.
            var result = App.MessageBoxHelper.Show((Application.Current.TryFindResource("SendTicketMail_Message") as string ??
                                                    "To send feedback and possibly existing log data, a pre-filled ticket email with further instructions will be opened.\n\nProceed?").Replace("\\n", Environment.NewLine),
                App.AppName ?? "", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                // A failure while opening the ticket mail is only logged. The user gets no dialog.
                try
                {
                    App.LogMessage("[FeedbackButton] Trying to opening ticket mail");
                    SendTicketMail();
                }
                catch (Exception ex)
                {
                    App.LogMessage($"[FeedbackButton] ERROR while opening ticket mail: {ex}");
                }
            }
        }
        private void Button_border_bottom_updatemessage_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Dashboard] Button_border_bottom_updatemessage clicked");
            // Fire-and-forget: the click handler returns at once and the task is not awaited, so
            // any exception from GetOnlineMessages is not seen here.
            Task.Run(async () =>
            {
                await GetOnlineMessages();
            });
        }

        private void Border_tutorial_closeButton_Click(object sender, RoutedEventArgs e)
        {
            // Disabled for the length of the animation so a second click cannot start another
            // fade. The completion callback enables it again.
            border_tutorial_closeButton.IsEnabled = false;
            Animations.FadeOutAndSlideUp(border_tutorial, () =>
            {
                border_tutorial.Visibility = Visibility.Collapsed;
                border_tutorial.IsEnabled = false;
                // Once the tutorial box is collapsed, the dashboard scroll bar goes back to
                // appearing only when it is needed.
                ScrollViewer_Tab_Dashboard.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                
                border_tutorial_closeButton.IsEnabled = true;
                return;
            });
        }

        /// <summary>
        /// A null, empty or whitespace-only message creates nothing, but the badge is still
        /// refreshed. A WarningLevel outside Info, Error and Warning throws before anything is
        /// added.
        /// </summary>
        public void AddMessageToNotificationPopup(string module, WarningLevel warningLevel, string message)
        {
            // The timestamp is taken when the method is called and has minute precision, formatted
            // day.month.year hours:minutes.
            string currentDateTime = DateTime.Now.ToString("dd.MM.yyyy HH:mm");

            if (!string.IsNullOrWhiteSpace(message))
            {
                string warningLevelIcon;

                if (warningLevel == WarningLevel.Info)
                {
                    warningLevelIcon = "ℹ️";
                }
                else if (warningLevel == WarningLevel.Error)
                {
                    warningLevelIcon = "⛔";
                }
                else if (warningLevel == WarningLevel.Warning)
                {
                    warningLevelIcon = "⚠️";
                }
                else
                {
                    throw new ArgumentOutOfRangeException(nameof(warningLevel), warningLevel, null);
                }

                TextBlock textBlock = new()
                {
                    TextWrapping = TextWrapping.Wrap
                };

                // Text normal hinzufügen
                textBlock.Inlines.Add(message);

                // Default template "{0} {1} from {2}" gives icon, timestamp and module, for
                // example "⚠️ <timestamp> from WinUpdateCheck". A localised template must keep the
                // three placeholders, or string.Format throws.
                string header = string.Format(Application.Current.TryFindResource("Notification_HeaderTemplate") as string ?? "{0} {1} from {2}", warningLevelIcon,
                    currentDateTime, module);

                var newMessage = new Message
                {
                    Header = header,
                    Text = textBlock,
                    WarningLevel = warningLevel
                };

                string logMessageText = textBlock.Text;
                // Header and body have every kind of line break replaced by spaces, so each
                // message takes exactly one line in the log.
                App.LogMessage($"[MessagePopup] Created new message: {newMessage.Header.Replace(Environment.NewLine, " ").Replace("\n", " ").Replace("\r", " ")}, {logMessageText.Replace(Environment.NewLine, " ").Replace("\n", " ").Replace("\r", " ")}");
                // Inserting at index 0 keeps the newest message at the top of the popup list.
                Messages.Insert(0, newMessage);
            }

            UpdateShowMessagesButtonContent();
        }

        /// <summary>
        /// Builds the same message as AddMessageToNotificationPopup, with a clickable link button
        /// after the text that invokes action. The whitespace check and the WarningLevel check
        /// behave the same way.
        /// </summary>
        public void AddMessageWithLinkToNotificationPopup(string module, WarningLevel warningLevel, string message, string linkTitle, NotificationAction action)
        {
            string currentDateTime = DateTime.Now.ToString("dd.MM.yyyy HH:mm");

            if (!string.IsNullOrWhiteSpace(message))
            {
                string warningLevelIcon;

                switch (warningLevel)
                {
                    case WarningLevel.Info:
                        warningLevelIcon = "ℹ️";
                        break;
                    case WarningLevel.Error:
                        warningLevelIcon = "⛔";
                        break;
                    case WarningLevel.Warning:
                        warningLevelIcon = "⚠️";
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(warningLevel), warningLevel, null);
                }

                var textBlock = new TextBlock
                {
                    TextWrapping = TextWrapping.Wrap
                };

                // The trailing newline puts the link button on its own line below the message
                // text.
                textBlock.Inlines.Add(message + "\n");

                // border als Button
                var buttonBorder = new Border
                {
                    Background = new SolidColorBrush(Color.FromArgb(50, 120, 120, 120)),
                    BorderBrush = (Brush)new BrushConverter().ConvertFromString("#727272"),
                    BorderThickness = new Thickness(1),
                    CornerRadius = new CornerRadius(5),
                    Padding = new Thickness(5, 1, 5, 1),
                    Margin = new Thickness(4,4,4,2)
                };

                var linkTextBlock = new TextBlock
                {
                    Text = linkTitle,
                    Foreground = Brushes.DodgerBlue,
                    Cursor = Cursors.Hand,
                    FontWeight = FontWeights.SemiBold
                };

                // Hover feedback: alpha 50 out of 255 gives a faint tint, blue while the pointer
                // is over the link and grey again when it leaves. Each event creates a new brush.
                linkTextBlock.MouseEnter += (s, e) =>
                {
                    buttonBorder.Background = new SolidColorBrush(Color.FromArgb(50, 30, 144, 255));
                };

                linkTextBlock.MouseLeave += (s, e) =>
                {
                    buttonBorder.Background = new SolidColorBrush(Color.FromArgb(50, 120, 120, 120));
                };

                // The handler captures module and action when the message is created, so a click
                // runs the delegate supplied at that time. If action is null, the click is only
                // logged.
                linkTextBlock.MouseLeftButtonUp += (sender, e) =>
                {
                    try
                    {
                        App.LogMessage($"[MessagePopup] Link clicked in message module '{module}' (action: {action?.Method?.Name ?? "unknown"})");
                        action?.Invoke();
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from the action are shown in a message box instead of
                        // spreading into WPF input handling. The default text puts ex.Message at
                        // {0}.
                        App.MessageBoxHelper.Show(string.Format((Application.Current.TryFindResource("ActionExecutionError_Message") as string ?? "Error executing action:\n{0}").Replace("\\n", Environment.NewLine), ex.Message),
                            App.AppName ?? "",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                };

                buttonBorder.Child = linkTextBlock;

                // InlineUIContainer lets the bordered link sit inside the TextBlock's inline flow,
                // right after the message text.
                textBlock.Inlines.Add(new InlineUIContainer(buttonBorder));

                string header = string.Format(Application.Current.TryFindResource("Notification_HeaderTemplate") as string ?? "{0} {1} from {2}", warningLevelIcon,
                    currentDateTime, module);

                var newMessage = new Message
                {
                    Header = header,
                    Text = textBlock,
                    WarningLevel = warningLevel
                };

                string logMessageText = textBlock.Text;
                App.LogMessage($"[MessagePopup] Created new message: {newMessage.Header.Replace(Environment.NewLine, " ").Replace("\n", " ").Replace("\r", " ")}, {logMessageText.Replace(Environment.NewLine, " ").Replace("\n", " ").Replace("\r", " ")}");

                Messages.Insert(0, newMessage);
            }
            UpdateShowMessagesButtonContent();
        }

        /// <summary>
        /// Generic variant: argument is captured when the message is created and passed to action
        /// on each click. The border here has no outline and different padding and margin from the
        /// non-generic version.
        /// </summary>
        public void AddMessageWithLinkToNotificationPopup<T>(string module, WarningLevel warningLevel, string message, string linkTitle, NotificationActionWithParameter<T> action, T argument)
        {
            string currentDateTime = DateTime.Now.ToString("dd.MM.yyyy HH:mm");

            if (!string.IsNullOrWhiteSpace(message))
            {
                string warningLevelIcon;

                switch (warningLevel)
                {
                    case WarningLevel.Info:
                        warningLevelIcon = "ℹ️";
                        break;
                    case WarningLevel.Error:
                        warningLevelIcon = "⛔";
                        break;
                    case WarningLevel.Warning:
                        warningLevelIcon = "⚠️";
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(warningLevel), warningLevel, null);
                }

                var textBlock = new TextBlock
                {
                    TextWrapping = TextWrapping.Wrap
                };

                textBlock.Inlines.Add(message + "\n");

                var buttonBorder = new Border
                {
                    Background = new SolidColorBrush(Color.FromArgb(50, 120, 120, 120)),
                    CornerRadius = new CornerRadius(5),
                    Padding = new Thickness(5, 2, 5, 2),
                    Margin = new Thickness(0, 4, 0, 0)
                };

                var linkTextBlock = new TextBlock
                {
                    Text = linkTitle,
                    Foreground = Brushes.DodgerBlue,
                    Cursor = Cursors.Hand,
                    FontWeight = FontWeights.SemiBold
                };

                linkTextBlock.MouseEnter += (s, e) =>
                {
                    buttonBorder.Background = new SolidColorBrush(Color.FromArgb(50, 30, 144, 255));
                };

                linkTextBlock.MouseLeave += (s, e) =>
                {
                    buttonBorder.Background = new SolidColorBrush(Color.FromArgb(50, 120, 120, 120));
                };

                linkTextBlock.MouseLeftButtonUp += (sender, e) =>
                {
                    try
                    {
                        App.LogMessage($"[MessagePopup] Link clicked in message module '{module}' (action: {action?.Method?.Name ?? "unknown"})");
                        action?.Invoke(argument);
                    }
                    catch (Exception ex)
                    {
                        App.MessageBoxHelper.Show(string.Format((Application.Current.TryFindResource("ActionExecutionError_Message") as string ?? "Error executing action:\n{0}").Replace("\\n", Environment.NewLine), ex.Message),
                            App.AppName ?? "",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                };

                buttonBorder.Child = linkTextBlock;

                textBlock.Inlines.Add(new InlineUIContainer(buttonBorder));

                string header = string.Format(Application.Current.TryFindResource("Notification_HeaderTemplate") as string ?? "{0} {1} from {2}", warningLevelIcon,
                    currentDateTime, module);

                var newMessage = new Message
                {
                    Header = header,
                    Text = textBlock,
                    WarningLevel = warningLevel
                };

                string logMessageText = textBlock.Text;
                App.LogMessage($"[MessagePopup] Created new message: {newMessage.Header.Replace(Environment.NewLine, " ").Replace("\n", " ").Replace("\r", " ")}, {logMessageText.Replace(Environment.NewLine, " ").Replace("\n", " ").Replace("\r", " ")}");

                Messages.Insert(0, newMessage);
            }
            UpdateShowMessagesButtonContent();
        }

        private void DeleteMessageNotificationPopup_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[MessagePopup] Button DeleteMessageNotificationPopup_Click clicked");
            // Handles the delete button: it must be a Button whose Tag holds the Message. Any
            // other sender removes nothing, but the badge is still refreshed.
            if (sender is Button button && button.Tag is Message message)
            {
                if (message.Text is not null)
                {
                    string messageText = message.Text.Text;
                    App.LogMessage($"[MessagePopup] Deleted message: {message.Header.Replace(Environment.NewLine, " ").Replace("\n", " ").Replace("\r", " ")}, {messageText.Replace(Environment.NewLine, " ").Replace("\n", " ").Replace("\r", " ")}");
                }
                else
                {
                    App.LogMessage($"[MessagePopup] Deleted message: {message.Header.Replace(Environment.NewLine, " ").Replace("\n", " ").Replace("\r", " ")}, {message.Text.Text.Replace(Environment.NewLine, " ").Replace("\n", " ").Replace("\r", " ")}");
                }
                
                // Remove compares by reference, so only this Message instance is taken out of the
                // collection.
                Messages.Remove(message);
            }
            UpdateShowMessagesButtonContent();
        }

        /// <summary>
        /// Recomputes everything that depends on the message list. Every method that adds, deletes
        /// or clears messages calls it afterwards.
        /// </summary>
        private void UpdateShowMessagesButtonContent()
        {
            // NotificationMessagesCount is cached here. ShowMessagesButton_Click reads it, so it
            // is only current after this method has run.
            NotificationMessagesCount = Messages.Count;
            NotificationBellButton_CurrentNumber.Text = string.Format("{0}", NotificationMessagesCount);

            string notificationTitle = Application.Current.TryFindResource("Notification_Title") as string ?? "Notifications";
            MessagePopup_label_NotificationNumber.Text =
                string.Format("{0} ({1})", notificationTitle, NotificationMessagesCount);
            // Badge colour priority: any Error wins, then any Warning, otherwise normal. For
            // example, three messages with one Warning and no Error give the attention colour.
            bool anyMessageHasError = Messages.Any(m => m.WarningLevel == WarningLevel.Error);
            bool anyMessageHasWarning = Messages.Any(m => m.WarningLevel == WarningLevel.Warning);
            if (NotificationMessagesCount >= 1)
            {
                BrushConverter brushConverter = new BrushConverter();
                if (anyMessageHasError)
                {
                    // Var_pcusage_colour_* are colour strings that BrushConverter parses into
                    // brushes. An unparsable string would throw here.
                    NotificationBellButton_CurrentNumber_border.Background =
                        (Brush)brushConverter.ConvertFromString(Var_pcusage_colour_warning);
                }
                else
                {
                    if (anyMessageHasWarning)
                    {
                        NotificationBellButton_CurrentNumber_border.Background =
                            (Brush)brushConverter.ConvertFromString(Var_pcusage_colour_attention);
                    }
                    else
                    {
                        NotificationBellButton_CurrentNumber_border.Background =
                            (Brush)brushConverter.ConvertFromString(Var_pcusage_colour_normal);
                    }
                }
            }
            else
            {
                // With no messages the badge falls back to the prepared _brushNormal brush, not a
                // parsed colour string.
                NotificationBellButton_CurrentNumber_border.Background = _brushNormal;
            }

            // Change font color of message based on dark mode status
            UpdateMessagePopupFontColor();
        }

        /// <summary>
        /// Sets FontColor and AccentColor on every Message according to the current dark-mode
        /// setting, then refreshes the list view.
        /// </summary>
        private void UpdateMessagePopupFontColor()
        {
            // Dark mode uses white text. Light mode uses a new #212121 brush for each message.
            // Both use the same accent colour.
            if (App.Instance.DarkModeEnabled)
            {
                foreach (var message in Messages)
                {
                    message.FontColor = Brushes.White;
                    message.AccentColor = _visibleData.Var_app_accent_color;
                }
            }
            else
            {
                foreach (var message in Messages)
                {
                    message.FontColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212121"));
                    message.AccentColor = _visibleData.Var_app_accent_color;
                }
            }
            
            // Refreshing the default view makes the bound MessageList regenerate its items, so the
            // new colours appear.
            CollectionViewSource.GetDefaultView(Messages).Refresh();
        }

        /// <summary>
        /// Opens the popup and marks the bell button active. The button stays disabled until
        /// MessagePopup_Closed enables it again, so it cannot be opened twice.
        /// </summary>
        private async void ShowMessagesButton_Click(object sender, RoutedEventArgs e)
        {
            ShowMessagesButton.Tag = "Active";
            ShowMessagesButton.IsEnabled = false;

            // From 500 messages on, opening the popup may take a noticeable time. The hourglass is
            // set first, and the 150 ms await gives the dispatcher a chance to render it before
            // the list is built.
            if (NotificationMessagesCount >= 500)
            {
                NotificationBellButton_CurrentNumber.Text = "⏳";
                await Task.Delay(150);
            }

            MessagePopup.IsOpen = true;
            // Puts the count back in place of the hourglass. This also happens when the hourglass
            // was never shown.
            NotificationBellButton_CurrentNumber.Text = string.Format("{0}", NotificationMessagesCount);
        }

        private void Button_Open_Tab_Help_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[TabBar] Button Button_Open_Tab_Help clicked");
            // Selecting first: TabControl_SelectionChanged resets the Tag, so it is set afterwards.
            Tab_Help.IsSelected = true;
            Button_Open_Tab_Help.Tag = "Active";
        }

        private void Button_Open_Tab_Settings_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[TabBar] Button Button_Open_Tab_Settings clicked");
            // Uses the same order as the help button: select the tab first, then set the Tag.
            Tab_Settings.IsSelected = true;
            Button_Open_Tab_Settings.Tag = "Active";
        }

        private void ClearNotificationPopup_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[MessagePopup] Button ClearNotificationPopup_Click clicked");
            // Clear Source
            Messages?.Clear();

            // Detaches MessageList from the cleared collection and attaches it again afterwards,
            // so the list rebinds to the now empty source.
            MessageList.ItemsSource = null;

            // Forces a full collection and waits for finalizers on the UI thread. The window
            // blocks until both are done.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            MessageList.ItemsSource = Messages;

            // Close Popup
            MessagePopup.IsOpen = false;

            // Redisplay button in notification color at zero notifications
            UpdateShowMessagesButtonContent();
        }

        /// <summary>
        /// Counterpart of ShowMessagesButton_Click: when the popup closes, the bell button can be
        /// clicked again and is shown as inactive.
        /// </summary>
        private void MessagePopup_Closed(object sender, EventArgs e)
        {
            ShowMessagesButton.IsEnabled = true;
            ShowMessagesButton.Tag = "Inactive";
        }

        private void Button_sendTestNotification_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Beta-Features] Button Button_sendTestNotification clicked");
            var random = new Random();
            SendTestNotification(random);
        }

        /// <summary>
        /// Adds 500 random notifications one by one. Each call refreshes the badge and the view, so
        /// the work grows with the number of messages already listed.
        /// </summary>
        private void Button_border_bottom_send500TestNotification_Click(object sender, RoutedEventArgs e)
        {
            var random = new Random();

            for (int i = 0; i < 500; i++)
            {
                SendTestNotification(random);
            }
        }

        /// <summary>
        /// Builds two random strings of 20 characters, drawn from the 62 letters and digits, and
        /// posts them as one Info message with two lines.
        /// </summary>
        private void SendTestNotification(Random random)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            // length takes the constant's value, 20, so each line of the test message is 20
            // characters long.
            int length = DWMWA_USE_IMMERSIVE_DARK_MODE;
            var stringChars = new char[length];
            var stringChars2 = new char[length];

            for (int i = 0; i < length; i++)
            {
                int randomIndex = random.Next(chars.Length);
                stringChars[i] = chars[randomIndex];
                stringChars2[i] = chars[random.Next(chars.Length)];
            }

            string message = new string(stringChars);
            string message2 = new string(stringChars2);
            AddMessageToNotificationPopup("TestNotification", WarningLevel.Info, message + "\n" + message2);
        }

        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            // Legt eine DoubleAnimation fest, die den Winkel des RotateTransform animiert
            var rotateAnimation = new DoubleAnimation
            {
                From = 0,
                To = 360,
                Duration = new Duration(TimeSpan.FromSeconds(1.25)),
                RepeatBehavior = RepeatBehavior.Forever
            };

            // Starten Sie die Animation
            RotateTransformLadeKreis.BeginAnimation(RotateTransform.AngleProperty, rotateAnimation);

            // Eine Logik, die die Animation nach einer gewissen Zeit stoppt
            // Hier als Beispiel nach 5 Sekunden
            var timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(5)
            };


            // The timer lives only in this closure. Because Tick stops it, the spinner is halted
            // exactly once, five seconds after the click.
            timer.Tick += (s, args) =>
            {
                timer.Stop();
                // Beenden Sie die Animation, indem Sie die Animation entfernen und den Winkel zurücksetzen
                RotateTransformLadeKreis.BeginAnimation(RotateTransform.AngleProperty, null);
            };
            timer.Start();
        }

        private async void StartLoading_Click(object sender, RoutedEventArgs e)
        {
            // Zeigt die Ladeanzeige an
            LoadingProgressBar.Visibility = Visibility.Visible;

            // Simulieren eines längeren Prozesses
            await LoadDataAsync();

            // Versteckt die Ladeanzeige nach Abschluss
            LoadingProgressBar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Returns the Task.Delay task directly with no async state machine. StartLoading_Click
        /// awaits it on the UI thread and hides the bar after five seconds.
        /// </summary>
        private Task LoadDataAsync()
        {
            // Simuliert das Laden von Daten (z.B. mit Task.Delay)
            return Task.Delay(5000); // Simuliert eine Verzögerung von 5 Sekunden
        }

        private void Button_devpage_EncryptLicenseFile_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[DevPage] Button Button_devpage_EncryptLicenseFile clicked");
            // Only logs the click and calls EncryptLicenseFile; this handler adds no checks of its
            // own.
            EncryptLicenseFile();
        }

        private void ComboBox_brightness_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Versucht, das SelectedItem als ComboBoxItem zu casten
            if (ComboBox_brightness.SelectedItem is ComboBoxItem selectedItem && selectedItem.Tag != null)
            {
                // The item's Tag holds the brightness as text. A Tag that does not parse as an int
                // is ignored without any message.
                string selectedValue = selectedItem.Tag.ToString();

                // Hier ist die Logik, wie der Wert verarbeitet wird
                if (int.TryParse(selectedValue, out int brightnessToSet))
                {
                    // A repeated value is caught here with a dialog for the user.
                    // SetMonitorBrightness repeats the same check but only logs it. For example,
                    // choosing 50 twice in a row shows the "already set" box.
                    if (AlreadySetDisplayBrightnessInt != brightnessToSet)
                    {
                        SetMonitorBrightness(brightnessToSet);
                    }
                    else
                    {
                        App.LogMessage(
                            $"[ComboBox_brightness_SelectionChanged] Not changing brightness level because brightness level to set (value {brightnessToSet}) was equal to AlreadySetDisplayBrightnessInt (value {AlreadySetDisplayBrightnessInt})");
                        App.MessageBoxHelper.Show(
                            string.Format(Application.Current.TryFindResource("MonitorBrightness_AlreadySet") as string ?? "Monitor brightness was already set to {0}%.",
                                brightnessToSet), App.AppName ?? "",
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
                    }
                }
            }
        }

        /// <summary>
        /// Clamps the request to 0–100 and applies it to every monitor through EnumDisplayMonitors,
        /// unless dev mode is on, in which case only a notification is posted. In both cases the
        /// request is remembered in AlreadySetDisplayBrightnessInt.
        /// </summary>
        private void SetMonitorBrightness(int brightnessLeveltoset)
        {
            try
            {
                if (AlreadySetDisplayBrightnessInt != brightnessLeveltoset)
                {
                    // Clamps to 0–100: 130 becomes Min(100, 130) = 100, then Max(0, 100) = 100; -5
                    // becomes Min(100, -5) = -5, then Max(0, -5) = 0.
                    int validBrightness = Math.Max(0, Math.Min(100, brightnessLeveltoset));

                    if (!App.Var_DevModeEnabled)
                    {
                        // The percentage travels as the IntPtr dwData argument and is read back
                        // with ToInt32 in MonitorEnum.
                        IntPtr brightness = (IntPtr)validBrightness;
                        EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, MonitorEnum, brightness);
                    }
                    else
                    {
                        App.LogMessage(
                            $"[SetMonitorBrightness] DEBUG: Display brightness was not adjusted to {validBrightness} percent because DevMode is active");
                        string message = string.Format(Application.Current.TryFindResource("DevModeBrightnessChange_NotApplied") as string ??
                                                        "Dev mode active, brightness change to {0}% was not applied to the hardware!",
                            validBrightness);
                        AddMessageToNotificationPopup("SetMonitorBrightness", WarningLevel.Info, message);
                    }

                    // This is also set in dev mode, so a later request for the same value is
                    // treated as already set even though the hardware was never changed.
                    AlreadySetDisplayBrightnessInt = brightnessLeveltoset;
                }
                else
                {
                    App.LogMessage(
                        $"[SetMonitorBrightness] INFO: brightness level to set (value {brightnessLeveltoset}) was equal to AlreadySetDisplayBrightnessInt (value {AlreadySetDisplayBrightnessInt})");
                }
            }
            catch (Exception ex)
            {
                // Any exception from the block above is logged and posted as an Error notification
                // instead of reaching the caller.
                App.LogMessage($"[SetMonitorBrightness] ERROR {ex}");
                string message = string.Format((Application.Current.TryFindResource("SetMonitorBrightness_Error") as string ?? "Error while setting monitor brightness:\n{0}").Replace("\\n", Environment.NewLine),
                    ex.Message);
                AddMessageToNotificationPopup("SetMonitorBrightness", WarningLevel.Error, message);
            }
        }

        /// <summary>
        /// Callback for EnumDisplayMonitors, called once for each display. It opens the display's
        /// physical monitor handles, sets each one's brightness and releases the handles. Returning
        /// false ends the whole enumeration, so displays after a failed one are not handled.
        /// </summary>
        private bool MonitorEnum(IntPtr hMonitor, IntPtr hdcMonitor, IntPtr lprcMonitor, IntPtr dwData)
        {
            int brightness = dwData.ToInt32();
            uint numPhysicalMonitors;

            if (!GetNumberOfPhysicalMonitorsFromHMONITOR(hMonitor, out numPhysicalMonitors))
            {
                App.LogMessage("[MonitorEnum] Failed to get the number of physical monitors");
                App.MessageBoxHelper.Show(Application.Current.TryFindResource("Error_MonitorIdentification") as string ?? "Error identifying monitors.", App.AppName ?? "",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // The array length comes from the count just read. If the count is 0, the array is
            // empty and the loop below does nothing.
            PhysicalMonitor[] physicalMonitors = new PhysicalMonitor[numPhysicalMonitors];

            if (!GetPhysicalMonitorsFromHMONITOR(hMonitor, numPhysicalMonitors, physicalMonitors))
            {
                App.LogMessage("[MonitorEnum] Failed to get physical monitors");
                App.MessageBoxHelper.Show(Application.Current.TryFindResource("Error_MonitorIdentification") as string ?? "Error identifying monitors.", App.AppName ?? "",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // A monitor that rejects the value gets an error box, and the loop moves on to the
            // others. Each monitor that succeeds gets its own Info notification.
            foreach (var physicalMonitor in physicalMonitors)
            {
                if (!SetMonitorBrightness(physicalMonitor.hPhysicalMonitor, brightness))
                {
                    App.LogMessage("[MonitorEnum] Failed to set brightness for monitor " + physicalMonitor.szPhysicalMonitorDescription);
                    App.MessageBoxHelper.Show(string.Format(Application.Current.TryFindResource("Error_SetzenMonitorhelligkeit") as string ?? "Error setting brightness for monitor {0}.", physicalMonitor.szPhysicalMonitorDescription), App.AppName ?? "",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    App.LogMessage($"[MonitorEnum] Brightness of monitor {physicalMonitor.szPhysicalMonitorDescription} set to {brightness} percent");
                    AddMessageToNotificationPopup("SetMonitorBrightness", WarningLevel.Info,
                        string.Format(Application.Current.TryFindResource("Info_MonitorBrightnessSet") as string ?? "Monitor brightness {0} set to {1}%", physicalMonitor.szPhysicalMonitorDescription, brightness));
                }
            }

            // Releases the handles opened above. The two early returns exit before any handles are
            // held.
            DestroyPhysicalMonitors(numPhysicalMonitors, physicalMonitors);
            return true;
        }

        private async void Button_WinUpdateCheck_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[Shortcuts] Button Button_WinUpdateCheck_Click clicked");
            // A click while a check is already running does nothing. The flag is set inside
            // CheckWinUpdates and cleared on the UI thread once the check ends.
            if (Var_CurrentlyRunningWinUpdateCheck == false)
            {
                await Task.Run(async () =>
                {
                    await CheckWinUpdates(true);
                });
            }
        }

        private async void StartCheckWinUpdatesNoMessageBoxes()
        {
            // Same check as the button, but the result is posted to the notification popup instead
            // of a message box. As an async void method, its callers cannot await it.
            await Task.Run(async () =>
            {
                await CheckWinUpdates(false);
            });
        }

        /// <summary>
        /// https://learn.microsoft.com/de-de/windows/win32/api/_wua/?prodcutfilter-desktop=1
        /// </summary>
        private bool CheckIfUpdateAgentAvailable()
        {
            // Creating a WUApiLib.UpdateSession fails with an exception when the Update Agent COM
            // class is not available. The session is created only as a probe and then dropped.
            try
            {
                var updateSession = new WUApiLib.UpdateSession();
                App.LogMessage("[CheckIfUpdateAgentAvailable] Microsoft Update Agent API is available");
                return true;
            }
            catch (Exception ex)
            {
                App.LogMessage("[CheckIfUpdateAgentAvailable] Microsoft Update Agent API is not available: " + ex);
                return false;
            }
        }

        /// <summary>
        /// Searches Windows Update for updates not yet installed. Callers run it on a worker
        /// thread; the UI is only touched through the dispatcher.
        /// </summary>
        private async Task CheckWinUpdates(bool showResultsInMessageBoxes)
        {
            App.LogMessage("[CheckWinUpdates] Beginning");
            // Set on the calling worker thread. It is cleared only inside the final
            // Dispatcher.Invoke, so it stays true for the whole search.
            Var_CurrentlyRunningWinUpdateCheck = true;

            // Saves the button's current label so it can be restored after the check.
            // Dispatcher.Invoke is synchronous, so the value is assigned before the search starts.
            string buttonText = "";
            Dispatcher.Invoke(() =>
            {
                buttonText = LoadingText_Button_WinUpdateCheck.Text;
                // Shows a spinner glyph that keeps rotating once per 1.25 seconds until the
                // animation is removed at the end.
                LoadingText_Button_WinUpdateCheck.Text = "◞";
                RotateTransformLadeKreis_Button_WinUpdateCheck.BeginAnimation(RotateTransform.AngleProperty, new DoubleAnimation
                {
                    From = 0,
                    To = 360,
                    Duration = TimeSpan.FromSeconds(1.25),
                    RepeatBehavior = RepeatBehavior.Forever
                });
            });

            string result;
            WarningLevel warningLevel = WarningLevel.Info;
            if (CheckIfUpdateAgentAvailable())
            {
                try
                {
                    // The search itself can take minutes, so it always runs off the UI thread
                    List<string> updateTitles = await Task.Run(() =>
                    {
                        // The Windows Update search criteria choose updates that are neither
                        // installed nor hidden. Only the titles are copied into a plain list
                        // before leaving the task.
                        WUApiLib.ISearchResult searchResult = new WUApiLib.UpdateSession().CreateUpdateSearcher().Search("IsInstalled=0 and IsHidden=0");
                        var titles = new List<string>();
                        // The COM update collection is walked by index from 0 to Count - 1 rather
                        // than with foreach.
                        for (int i = 0; i < searchResult.Updates.Count; i++)
                        {
                            titles.Add(searchResult.Updates[i].Title);
                        }
                        return titles;
                    });

                    App.LogMessage("[CheckWinUpdates] Found " + updateTitles.Count + " Windows updates");
                    // With zero titles, the "up to date" text is used. Otherwise, for two updates,
                    // the default text reads "2 Windows updates available:" followed by each title
                    // on its own line. The fallback uses a literal backslash-n, which Replace
                    // turns into a real line break.
                    result = updateTitles.Count == 0
                        ? Application.Current.TryFindResource("Msg_WinUpdates_NoneAvailable") as string ?? "Windows is up to date, no updates available."
                        : string.Format((Application.Current.TryFindResource("Msg_WinUpdates_Available") as string ?? "{0} Windows updates available:\\n{1}").Replace("\\n", Environment.NewLine), updateTitles.Count, string.Join(Environment.NewLine, updateTitles));
                }
                catch (Exception ex)
                {
                    // A failed search is logged and reported with Error level. The spinner is
                    // still stopped below, because the exception does not leave this method.
                    App.LogMessage("[CheckWinUpdates] ERROR while searching for Windows updates: " + ex);
                    result = string.Format(Application.Current.TryFindResource("Msg_WinUpdates_Error") as string ?? "Error while checking for Windows updates: {0}", ex.Message);
                    warningLevel = WarningLevel.Error;
                }
            }
            else
            {
                result = Application.Current.TryFindResource("Msg_WinUpdates_AgentNotAvailable") as string ?? "The Windows Update Agent is not available on this PC.";
                warningLevel = WarningLevel.Error;
            }

            // Runs on the UI thread: it stops the spinner, restores the label and clears the
            // running flag before reporting. Error level maps to the error icon in the message
            // box; every other level maps to the information icon.
            Dispatcher.Invoke(() =>
            {
                RotateTransformLadeKreis_Button_WinUpdateCheck.BeginAnimation(RotateTransform.AngleProperty, null);
                LoadingText_Button_WinUpdateCheck.Text = buttonText;
                Var_CurrentlyRunningWinUpdateCheck = false;

                if (showResultsInMessageBoxes)
                {
                    App.MessageBoxHelper.Show(result, App.AppName ?? "", MessageBoxButton.OK, warningLevel == WarningLevel.Error ? MessageBoxImage.Error : MessageBoxImage.Information);
                }
                else
                {
                    AddMessageToNotificationPopup("WinUpdateCheck", warningLevel, result);
                }
            });
            App.LogMessage("[CheckWinUpdates] Finished");
        }
    }
}
