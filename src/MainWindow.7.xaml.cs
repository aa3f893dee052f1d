/*
 * Gathers a set of main-window actions: developer buttons that throw exceptions on purpose, a
 * progress-dialog demo, the feedback and online-message buttons, the notification popup, monitor
 * brightness and the entry points of the Windows Update check. A notification is a Message whose
 * Text is a wrapping TextBlock, which may end in a clickable link that runs a delegate. Each new
 * message is inserted at the front of the shared Messages collection. Adding, deleting and
 * clearing messages then call UpdateShowMessagesButtonContent, which refreshes the bell counter,
 * its colour and the brushes of every message. Brightness goes from the combo box to
 * SetMonitorBrightness(int), which clamps it and hands it to EnumDisplayMonitors as callback data;
 * MonitorEnum then applies it to each physical monitor through the dxva2 import, and
 * AlreadySetDisplayBrightnessInt holds the last requested level so that the same request is not
 * applied twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using WUApiLib;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Text.Json;
using System.Windows.Controls;
using System.IO;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Documents;
using CheckBox = System.Windows.Controls.CheckBox;
using Control = System.Windows.Controls.Control;
using ListView = System.Windows.Controls.ListView;
using ListViewItem = System.Windows.Controls.ListViewItem;
using ProgressBar = System.Windows.Controls.ProgressBar;
using RadioButton = System.Windows.Controls.RadioButton;
using Rectangle = System.Windows.Shapes.Rectangle;
using System.Net.NetworkInformation;
using System.Security;
using System.Windows.Data;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using PowerLineStatus = System.Windows.Forms.PowerLineStatus;
using SystemColors = System.Windows.SystemColors;
using Tab = System.Windows.Controls.TabItem;


namespace IxnoVio
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        #region Define

        // Sets the brightness of a physical monitor
        [DllImport("dxva2.dll", EntryPoint = "SetMonitorBrightness", SetLastError = true)]
        private static extern bool SetMonitorBrightness(IntPtr hMonitor, int brightness);

        #endregion

        #region UI and Event Handling

#pragma warning disable CS1998

        // Executed async to not block the UI thread
        private async void Button_ShowExampleProgressWindows_Click(object sender, RoutedEventArgs e)
        {
            // The dialog takes the current accent colour and gets this window as Owner, so it
            // belongs to the main window. Its text falls back to a fixed English string when the
            // WaitMessage resource is missing.
            App.LogMessage("[Beta-Features] Button Button_ShowExampleProgressWindows_Click clicked");

            // Neuen Dialog erstellen
            var progressDialog = new ProgressDialog(_visibleData.Var_app_accent_color)
            {
                Owner = this // WICHTIG: Setzt das aktuelle Hauptfenster als Eltern-Element
            };

            // Text für den Dialog abrufen (mit Fallback)
            progressDialog.textblock_progressDialog_text.Text =
                Application.Current.TryFindResource("WaitMessage") as string ?? "Please wait!";

            // Den Dialog anzeigen (blockiert das Parent-Fenster)
            progressDialog.Show();

            // Simuliere eine lange Dauer in einer separaten Task/Thread
            await Task.Run(async () =>
            {
                // The five-second wait runs on a pool thread. The await keeps the UI thread free,
                // and the dialog stays open during that time.
                await Task.Delay(5000); // Simuliere 5 Sekunden Arbeit
            });

            // UI-Update muss im UI-Thread ausgeführt werden
            Dispatcher.Invoke(() =>
            {
                // Dialog schließen (entsperrt das Parent-Fenster)
                progressDialog.Close();

                // Meldung anzeigen
                App.MessageBoxHelper.Show(
                    (Application.Current.TryFindResource("ProgressDialogTestCompleted") as string ?? "Simulierter Vorgang abgeschlossen!"),
                    App.AppName ?? "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information
                );
            });
        }

        /// <summary>
        /// Causes a general unhandled exception for testing purposes.
        /// </summary>
        private void Button_devpage_CauseGeneralException_Click(object sender, RoutedEventArgs e)
        {
            // The exception leaves the click handler unhandled. Whatever catches unhandled UI
            // exceptions in the application decides what happens next.
            App.LogMessage("[DevTab] Button_devpage_CauseGeneralException clicked");
            // Causes unhandled exception
            throw new Exception(Application.Current.TryFindResource("TestExceptionMessage") as string ?? "This is a test exception");
        }

        /// <summary>
        /// Causes a NullReferenceException for testing purposes.
        /// </summary>
        private void Button_devpage_CauseNullReferenceException_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[DevTab] Button_devpage_CauseNullReferenceException clicked");
            // Causes unhandled exception (NullReferenceException)
            string testString = null;
            // Calling ToString on the null reference throws NullReferenceException before
            // LogMessage can run, so nothing is logged on this line.
            App.LogMessage(testString.ToString());
        }

        /// <summary>
        /// Causes a DivideByZeroException for testing purposes.
        /// </summary>
        private void Button_devpage_CauseDivideByZeroException_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[DevTab] Button_devpage_CauseDivideByZeroException clicked");
            // Causes unhandled exception (DivideByZeroException)
            int divisor = 0;
            // The divisor is held in a local set to zero, so the integer division throws
            // DivideByZeroException when it runs.
            int result = 10 / divisor;
            // This is never reached, because the division above always throws.
            App.MessageBoxHelper.Show(result.ToString(), App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Causes an ArgumentException for testing purposes.
        /// </summary>
        private void Button_devpage_CauseArgumentException_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[DevTab] Button_devpage_CauseArgumentException clicked");
            // Value is always null, so the check below always succeeds and the throw always
            // happens.
            string value = null;
            if (string.IsNullOrEmpty(value))
            {
                // nameof(value) sets the exception's ParamName to "value". The message comes from
                // the ArgNullOrEmpty resource, with an English fallback.
                throw new ArgumentException(Application.Current.TryFindResource("ArgNullOrEmpty") as string ?? "Parameter cannot be null or empty", nameof(value));
            }
        }

        /// <summary>
        /// Causes a FileNotFoundException for testing purposes.
        /// </summary>
        private void Button_devpage_CauseFileNotFoundException_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[DevTab] Button_devpage_CauseFileNotFoundException clicked");
            // The relative path is resolved against the process's current directory. When no such
            // file exists, the constructor throws FileNotFoundException, so the using declaration
            // never gets a reader to dispose.
            using var reader = new StreamReader("NotExistingFile.txt");
        }

        /// <summary>
        /// Causes a IndexOutOfRangeException for testing purposes.
        /// </summary>
        private void Button_devpage_CauseIndexOutOfRangeException_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[DevTab] Button_devpage_CauseIndexOutOfRangeException clicked");
            int[] array = new int[5];
            // The array has indices 0 to 4, so reading index 10 throws IndexOutOfRangeException
            // and the message box below is never shown.
            int value = array[10];
            App.MessageBoxHelper.Show(value.ToString(), App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Causes a KeyNotFoundException for testing purposes.
        /// </summary>
        private void Button_devpage_CauseKeyNotFoundException_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[DevTab] Button_devpage_CauseKeyNotFoundException clicked");
            Dictionary<string, string> dict = new Dictionary<string, string>();
            // The dictionary indexer throws KeyNotFoundException for a key that is not present,
            // because the dictionary is empty.
            App.MessageBoxHelper.Show(dict["not_existing_key"].ToString(), App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Causes a FormatException for testing purposes.
        /// </summary>
        private void Button_devpage_CauseFormatException_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[DevTab] Button_devpage_CauseFormatException clicked");
            // int.Parse throws FormatException for "abc" because it contains no digits, so Show is
            // never called.
            App.MessageBoxHelper.Show(int.Parse("abc").ToString(), App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        ///  Sends feedback and logs data
        /// </summary>
        private void Button_border_bottom_sendfeedback_Click(object sender, RoutedEventArgs e)
        {
            // Asks the user first and opens the ticket mail only after a Yes.
            App.LogMessage("[Dashboard] Button_border_bottom_sendfeedback clicked");

            // Resource strings store line breaks as the two characters backslash and n. Replace
            // turns them into real newlines before the text is shown.
            MessageBoxResult SendTicketMessage = App.MessageBoxHelper.Show(
                (Application.Current.TryFindResource("SendTicketMail_Message") as string ?? "To send feedback and possibly existing log data, a pre-filled ticket email with further instructions will be opened.\n\nProceed?").Replace("\\n", Environment.NewLine),
                App.AppName ?? "",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question
            );
            // No or closing the box leaves the method without any further action.
            if (SendTicketMessage == MessageBoxResult.Yes)
            {
                try
                {
                    App.LogMessage("[FeedbackButton] Trying to opening ticket mail");
                    // Any exception from SendTicketMail is caught below and only logged, so the
                    // user sees no error dialog.
                    SendTicketMail();
                }
                catch (Exception exception)
                {
                    App.LogMessage($"[FeedbackButton] ERROR while opening ticket mail: {exception}");
                }
            }
        }

        /// <summary>
        /// Checks Server for new message
        /// Executed async to not block the UI thread
        /// </summary>
        private void Button_border_bottom_updatemessage_Click(object sender, RoutedEventArgs e)
        {
            // The task is not awaited. The handler returns at once and any exception from
            // GetOnlineMessages is not seen here.
            App.LogMessage("[Dashboard] Button_border_bottom_updatemessage clicked");
            // Run it async / get new data task started
            Task.Run(async () => { await GetOnlineMessages(); });
        }

        /// <summary>
        /// Closes the tutorial box
        /// </summary>
        private void Border_tutorial_closeButton_Click(object sender, RoutedEventArgs e)
        {
            // Disabling the close button stops a second click from starting another fade while the
            // first one is still running.
            border_tutorial_closeButton.IsEnabled = false;
            Animations.FadeOutAndSlideUp(border_tutorial, () =>
            {
                // This runs only after the fade-out and slide-up finish. Only then is the box
                // collapsed, the dashboard scroll bar set back to Auto and the button enabled
                // again.
                border_tutorial.Visibility = Visibility.Collapsed;
                border_tutorial.IsEnabled = false;
                ScrollViewer_Tab_Dashboard.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                border_tutorial_closeButton.IsEnabled = true;
            });
        }

        #endregion

        #region Message Notification Popup

        #region Add Message

        /// <summary>
        /// Helpter function to add new simple message to MessagePopup
        /// </summary>
        /// <param name="module"></param>
        /// <param name="warningLevel"></param>
        /// <param name="message"></param>
        public void AddMessageToNotificationPopup(string module, WarningLevel warningLevel, string message)
        {

            // The timestamp uses a day.month.year order with a 24-hour clock and no seconds.
            string date = DateTime.Now.ToString("dd.MM.yyyy HH:mm");
            // An empty or whitespace-only message adds nothing, but the bell counter is still
            // refreshed below.
            if (!string.IsNullOrWhiteSpace(message))
            {
                // Header und Warnungsstufe bestimmen
                string icon;
                // Each WarningLevel is given its own icon, which goes at the front of the header.
                switch (warningLevel)
                {
                    case WarningLevel.Info:
                        icon = "ℹ️";
                        break;
                    case WarningLevel.Error:
                        icon = "⛔";
                        break;
                    case WarningLevel.Warning:
                        icon = "⚠️";
                        break;
                    default:
                        // Any other enum value throws before a message is created, so
                        // UpdateShowMessagesButtonContent is not reached either.
                        throw new ArgumentOutOfRangeException(nameof(warningLevel), warningLevel, null);
                }

                // Create a styled TextBlock
                var textBlock = new TextBlock
                {
                    TextWrapping = TextWrapping.Wrap
                };

                // Add the message as plain text
                textBlock.Inlines.Add(message);

                // Header
                string header = string.Format(
                    (Application.Current.TryFindResource("Notification_HeaderTemplate") as string ?? "{0} {1} from {2}"),
                    icon, date, module
                );

                // Add new message to message collection
                Message NewMessage = new Message
                {
                    Header = header,
                    Text = textBlock,
                    WarningLevel = warningLevel,
                };

                // Log new created message
                string LogTextBlockText = textBlock.Text;
                // Newlines in the header and body are replaced with spaces, so each created
                // message takes a single log line. The message is then inserted at index 0, so the
                // newest is shown at the top.
                App.LogMessage($"[MessagePopup] Created new message: {NewMessage.Header.Replace(Environment.NewLine, " ").Replace("\n", " ").Replace("\r", " ")}, {LogTextBlockText.Replace(Environment.NewLine, " ").Replace("\n", " ").Replace("\r", " ")}");

                // add new message to collection
                Messages.Insert(0, NewMessage);

            }
            // Runs on both paths, so the counter and its colour always match the collection.
            UpdateShowMessagesButtonContent();
        }

        /// <summary>
        /// Helper função to add a message with a link to the MessagePopup
        /// </summary>
        /// <param name="module"></param>
        /// <param name="warningLevel"></param>
        /// <param name="message"></param>
        /// <param name="linkTitle"></param>
        /// <param name="action"></param>
        public void AddMessageWithLinkToNotificationPopup(string module, WarningLevel warningLevel, string message,
            string linkTitle, NotificationAction action)
        {

            // Builds the same header as the plain variant. The body, however, ends with a
            // link-styled block that runs a parameterless delegate when clicked.
            string date = DateTime.Now.ToString("dd.MM.yyyy HH:mm");
            // Whitespace-only text adds nothing. The link title and action are then dropped as
            // well.
            if (!string.IsNullOrWhiteSpace(message))
            {
                // Header und Warnungsstufe bestimmen
                string icon;
                switch (warningLevel)
                {
                    case WarningLevel.Info:
                        icon = "ℹ️";
                        break;
                    case WarningLevel.Error:
                        icon = "⛔";
                        break;
                    case WarningLevel.Warning:
                        icon = "⚠️";
                        break;
                    default:
                        // Unknown levels throw before the link or its handlers are built.
                        throw new ArgumentOutOfRangeException(nameof(warningLevel), warningLevel, null);
                }

                // Create a styled TextBlock
                var textBlock = new TextBlock
                {
                    TextWrapping = TextWrapping.Wrap
                };

                // Add the message as plain text
                textBlock.Inlines.Add(message + "\n");

                // Create a TextBlock for the link
                var border = new Border
                {
                    Background = new SolidColorBrush(Color.FromArgb(50, 120, 120, 120)),
                    BorderBrush = (Brush)new BrushConverter().ConvertFromString("#727272"),
                    BorderThickness = new Thickness(1),
                    CornerRadius = new CornerRadius(5),
                    Padding = new Thickness(5, 1, 5, 1),    // Adjust padding for spacing inside the border
                    Margin = new Thickness(4, 4, 4, 2)      // Controls spacing around the button
                };

                // The link is a TextBlock, not a Button. Clicks come through MouseLeftButtonUp,
                // and the hand cursor is the only hint that it can be clicked.
                var linkButton = new TextBlock
                {
                    Text = linkTitle,
                    Foreground = Brushes.DodgerBlue,
                    Cursor = Cursors.Hand,
                    FontWeight = FontWeights.SemiBold
                };

                // Hover effekt
                linkButton.MouseEnter += (s, e) =>
                {
                    // Alpha 50 of 255 gives about 20% opacity. Hovering tints the pill blue, and
                    // leaving restores the grey it was created with.
                    border.Background = new SolidColorBrush(Color.FromArgb(50, 30, 144, 255));
                };

                linkButton.MouseLeave += (s, e) =>
                {
                    // Uses the same grey and alpha as the border's starting background, so the
                    // pill looks unchanged once the mouse leaves.
                    border.Background = new SolidColorBrush(Color.FromArgb(50, 120, 120, 120));
                };

                // Navigate to link if link is clicked
                linkButton.MouseLeftButtonUp += (sender, e) =>
                {
                    // The module and action are captured when the message is created, so the click
                    // still runs that delegate however long the message stays in the list.
                    try
                    {
                        // Logs the delegate's method name, or "unknown" when action is null.
                        App.LogMessage($"[MessagePopup] Link clicked in message module '{module}' (action: {action?.Method?.Name ?? "unknown"})");
                        // A null action makes the click only write the log line. An exception from
                        // the action is caught below and shown in an error box instead of leaving
                        // the mouse event.
                        action?.Invoke();
                    }
                    catch (Exception ex)
                    {
                        // Übersetzbare Meldung aus den Ressourcen laden (mit Fallback)
                        App.MessageBoxHelper.Show(
                            string.Format(
                                (Application.Current.TryFindResource("ActionExecutionError_Message") as string
                                 ?? "Error executing action:\n{0}").Replace("\\n", Environment.NewLine),
                                ex.Message),
                            App.AppName ?? "",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error
                        );
                    }
                };

                // The border wraps the link text and gives it its own padding and rounded
                // background, so the link reads as a button.
                border.Child = linkButton;

                // Add the inline button to the text block
                textBlock.Inlines.Add(new InlineUIContainer(border));

                // Header
                string header = string.Format(
                    (Application.Current.TryFindResource("Notification_HeaderTemplate") as string ?? "{0} {1} from {2}"),
                    icon, date, module
                );


                // Add new message to message collection
                Message NewMessage = new Message
                {
                    Header = header,
                    Text = textBlock,
                    WarningLevel = warningLevel,
                };


                // Log new created message
                string LogTextBlockText = textBlock.Text;
                // Flattens line breaks to spaces, as in the plain variant, so the log entry stays
                // on one line.
                App.LogMessage($"[MessagePopup] Created new message: {NewMessage.Header.Replace(Environment.NewLine, " ").Replace("\n", " ").Replace("\r", " ")}, {LogTextBlockText.Replace(Environment.NewLine, " ").Replace("\n", " ").Replace("\r", " ")}");

                // add new message to collection
                Messages.Insert(0, NewMessage);
            }
            // Like the plain variant, this refreshes the counter even when no message was added.
            UpdateShowMessagesButtonContent();
        }

        /// <summary>
        /// Helper função to add a message with a link to the MessagePopup
        /// <typeparam name="T"></typeparam>
        /// </summary>
        /// <param name="module"></param>
        /// <param name="warningLevel"></param>
        /// <param name="message"></param>
        /// <param name="linkTitle"></param>
        /// <param name="action"></param>
        /// <param name="argument"></param>
        public void AddMessageWithLinkToNotificationPopup<T>(string module, WarningLevel warningLevel, string message,
            string linkTitle, NotificationActionWithParameter<T> action, T argument)
        {

            // This generic overload differs from the one above only in its delegate type and in a
            // smaller pill with no outline.
            string date = DateTime.Now.ToString("dd.MM.yyyy HH:mm");
            // Skips creating the message for empty or whitespace text, as the other two variants
            // do.
            if (!string.IsNullOrWhiteSpace(message))
            {
                // Header und Warnungsstufe bestimmen
                string icon;
                switch (warningLevel)
                {
                    case WarningLevel.Info:
                        icon = "ℹ️";
                        break;
                    case WarningLevel.Error:
                        icon = "⛔";
                        break;
                    case WarningLevel.Warning:
                        icon = "⚠️";
                        break;
                    default:
                        // As in the other variants, unknown levels throw before anything is built.
                        throw new ArgumentOutOfRangeException(nameof(warningLevel), warningLevel, null);
                }

                // Create a styled TextBlock
                var textBlock = new TextBlock
                {
                    TextWrapping = TextWrapping.Wrap
                };

                // Add the message as plain text
                textBlock.Inlines.Add(message + "\n");

                // Create a TextBlock for the link
                var border = new Border
                {
                    Background = new SolidColorBrush(Color.FromArgb(50, 120, 120, 120)),
                    CornerRadius = new CornerRadius(5),
                    Padding = new Thickness(5, 2, 5, 2),
                    Margin = new Thickness(0, 4, 0, 0)
                };


                // Styled the same as the link of the non-generic overload.
                var linkButton = new TextBlock
                {
                    Text = linkTitle,
                    Foreground = Brushes.DodgerBlue,
                    Cursor = Cursors.Hand,
                    FontWeight = FontWeights.SemiBold
                };

                // Hover-Effekt
                linkButton.MouseEnter += (s, e) =>
                {
                    // The same hover tint as the other link variant.
                    border.Background = new SolidColorBrush(Color.FromArgb(50, 30, 144, 255));
                };

                linkButton.MouseLeave += (s, e) =>
                {
                    // Restores the grey background set when the border was created.
                    border.Background = new SolidColorBrush(Color.FromArgb(50, 120, 120, 120));
                };

                // Navigate to link if link is clicked
                linkButton.MouseLeftButtonUp += (sender, e) =>
                {
                    try
                    {
                        // As in the parameterless variant, the log records the module and the
                        // delegate's method name.
                        App.LogMessage($"[MessagePopup] Link clicked in message module '{module}' (action: {action?.Method?.Name ?? "unknown"})");
                        // The argument is captured when the message is created. Every click passes
                        // that same value, even if the caller's variable changes later.
                        action?.Invoke(argument);
                    }
                    catch (Exception ex)
                    {
                        // Übersetzbare Meldung aus den Ressourcen laden (mit Fallback)
                        App.MessageBoxHelper.Show(
                            string.Format(
                                (Application.Current.TryFindResource("ActionExecutionError_Message") as string
                                 ?? "Error executing action:\n{0}").Replace("\\n", Environment.NewLine),
                                ex.Message),
                            App.AppName ?? "",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error
                        );
                    }
                };

                // Puts the link text into the border before both are embedded in the message text.
                border.Child = linkButton;

                // Add the inline button to the text block
                textBlock.Inlines.Add(new InlineUIContainer(border));

                // Header
                string header = string.Format(
                    (Application.Current.TryFindResource("Notification_HeaderTemplate") as string ?? "{0} {1} from {2}"),
                    icon, date, module
                );

                // Add new message to message collection
                Message NewMessage = new Message
                {
                    Header = header,
                    Text = textBlock,
                    WarningLevel = warningLevel,
                };

                // Log new created message
                string LogTextBlockText = textBlock.Text;
                // Flattens newlines in the header and body to spaces for a single log line.
                App.LogMessage($"[MessagePopup] Created new message: {NewMessage.Header.Replace(Environment.NewLine, " ").Replace("\n", " ").Replace("\r", " ")}, {LogTextBlockText.Replace(Environment.NewLine, " ").Replace("\n", " ").Replace("\r", " ")}");

                // add new message to collection
                Messages.Insert(0, NewMessage);

            }
            // Called whether or not a message was added.
            UpdateShowMessagesButtonContent();
        }
        #endregion

        /// <summary>
        /// Deletes selected message
        /// </summary>
        private void DeleteMessageNotificationPopup_Click(object sender, RoutedEventArgs e)
        {
            // The delete button's Tag must hold the Message it belongs to. Any other sender or Tag
            // removes nothing but still refreshes the counter.
            App.LogMessage("[MessagePopup] Button DeleteMessageNotificationPopup_Click clicked");

            // Pattern matching checks the sender type and the Tag type in one step and binds both
            // when they match.
            if (sender is Button button && button.Tag is Message message)
            {
                // Handles instances where Text is not plain text (e.g. message with link)
                if (message.Text != null)
                {
                    // TextBlock.Text is read only so the log entry holds the message body.
                    string LogTextBlockText = message.Text.Text;
                    App.LogMessage($"[MessagePopup] Deleted message: {message.Header.Replace(Environment.NewLine, " ").Replace("\n", " ").Replace("\r", " ")}, {LogTextBlockText.Replace(Environment.NewLine, " ").Replace("\n", " ").Replace("\r", " ")}");
                }
                else
                {
                    App.LogMessage($"[MessagePopup] Deleted message: {message.Header.Replace(Environment.NewLine, " ").Replace("\n", " ").Replace("\r", " ")}, {message.Text.Text.Replace(Environment.NewLine, " ").Replace("\n", " ").Replace("\r", " ")}");
                }
                // Removes the message from the collection the list is bound to, so its row goes
                // away.
                Messages.Remove(message);
            }
            UpdateShowMessagesButtonContent();
        }

        /// <summary>
        /// Updates the ShowMessagesButton content (number of messages + warning level color)
        /// </summary>
        private void UpdateShowMessagesButtonContent()
        {
            // The count is kept in NotificationMessagesCount because ShowMessagesButton_Click also
            // reads it to decide whether to show the hourglass.
            NotificationMessagesCount = Messages.Count;

            // The bell badge shows the bare number, while the popup title below adds the localized
            // word before it.
            NotificationBellButton_CurrentNumber.Text = $"{NotificationMessagesCount}";

            string currentMessagesText = (Application.Current.TryFindResource("Notification_Title") as string ?? "Notifications");
            MessagePopup_label_NotificationNumber.Text = $"{currentMessagesText} ({NotificationMessagesCount})";
            
            // Warnstufe ermitteln – höchste Priorität zuerst
            bool containsError = Messages.Any(m => m.WarningLevel == WarningLevel.Error);
            // Error beats Warning, and Warning beats Info. For example, one Warning among two Info
            // messages gives the attention colour, and adding one Error switches the colour to
            // warning.
            bool containsWarning = Messages.Any(m => m.WarningLevel == WarningLevel.Warning);

            // Farblogik je nach Priorität
            if (NotificationMessagesCount >= 1)
            {
                // The colour settings are strings, so a BrushConverter turns them into brushes. A
                // string it cannot parse makes ConvertFromString throw.
                var converter = new BrushConverter();

                // Picks the brush for the badge background from the highest level found.
                NotificationBellButton_CurrentNumber_border.Background =
                    containsError
                        ? (Brush)converter.ConvertFromString(Var_pcusage_colour_warning)
                        : containsWarning
                            ? (Brush)converter.ConvertFromString(Var_pcusage_colour_attention)
                            : (Brush)converter.ConvertFromString(Var_pcusage_colour_normal);
            }
            else
            {
                // With no messages, the badge falls back to the _brushNormal brush.
                NotificationBellButton_CurrentNumber_border.Background = _brushNormal;
            }

            // Every change to the message count also re-applies the theme brushes to each message.
            UpdateMessagePopupFontColor();
        }

        /// <summary>
        /// Update font color depending on selected accent 
        /// </summary>
        private void UpdateMessagePopupFontColor()
        {
            // Dark mode uses white text, and light mode a dark grey (#212121). Both set
            // AccentColor to the current app accent.
            if (App.Instance.DarkModeEnabled)
            {
                // Sets the white text brush and current accent on every message in dark mode.
                foreach (Message m in Messages)
                {
                    m.FontColor = Brushes.White;
                    m.AccentColor = _visibleData.Var_app_accent_color;
                }
            }
            else
            {
                // Sets the dark-grey text brush and current accent on every message in light mode.
                foreach (Message m in Messages)
                {
                    // A new brush is parsed for each message on every call.
                    m.FontColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212121"));
                    m.AccentColor = _visibleData.Var_app_accent_color;
                }
            }

            // Refresh view
            CollectionViewSource.GetDefaultView(Messages).Refresh();
        }

        /// <summary>
        /// Opens the ShowMessagesButton Popup, checks if message count >= 500 to delay popup opening and show loading emoji
        /// </summary>

        private async void ShowMessagesButton_Click(object sender, RoutedEventArgs e)
        {
            // The Tag string marks the button as active for styling. Disabling it stops repeat
            // clicks until MessagePopup_Closed turns it back on.
            ShowMessagesButton.Tag = "Active";
            ShowMessagesButton.IsEnabled = false;

            // If logs contain more than 500 messages, load item with delay and show loading emoji to prevent UI hang off
            if (NotificationMessagesCount >= 500)
            {
                // At 500 or more messages, the hourglass replaces the count while the popup builds
                // its items.
                NotificationBellButton_CurrentNumber.Text = "⏳";

                // The 150 ms pause gives the UI thread time to draw the hourglass before opening
                // the popup, which takes longer with many items.
                await Task.Delay(150);
            }

            // Opening the popup makes the list build its items.
            MessagePopup.IsOpen = true;
            // Puts the real number back in place of the hourglass.
            NotificationBellButton_CurrentNumber.Text = $"{NotificationMessagesCount}";
        }

        /// <summary>
        /// Deletes all messages from the collection
        /// </summary>

        private void ClearNotificationPopup_Click(object sender, RoutedEventArgs e)
        {
            // Empties the list, forces a garbage collection, then closes the popup.
            App.LogMessage("[MessagePopup] Button ClearNotificationPopup_Click clicked");

            // The null-conditional call skips Clear when Messages is null. Rebinding below then
            // sets ItemsSource to null.
            Messages?.Clear();      // clear collection entries 
            // Detaching and re-attaching ItemsSource makes the list drop its item containers and
            // build them again from the empty collection.
            MessageList.ItemsSource = null;     // cut binding
            // The forced collection and the wait for finalizers block the UI thread until both
            // finish.
            GC.Collect();           // garbage collector: free memory...
            GC.WaitForPendingFinalizers();      // ... wait...
            MessageList.ItemsSource = Messages; // ... and rebind

            // Closing the popup raises MessagePopup_Closed, which enables the bell button again.
            MessagePopup.IsOpen = false;        // close popup
            UpdateShowMessagesButtonContent();
        }

        // Occurs when the popup is closed 
        private void MessagePopup_Closed(object sender, EventArgs e)
        {
            // Enable button after expansion animation has finished
            ShowMessagesButton.IsEnabled = true;
            // Together with IsEnabled, this undoes what ShowMessagesButton_Click set.
            ShowMessagesButton.Tag = "Inactive";
        }

        /// <summary>
        /// This method is triggered when clicking the Button_sendTestNotification button.
        /// It creates a sample info message for testing purposes.
        /// </summary>
        private void Button_sendTestNotification_Click(object sender, RoutedEventArgs e)
        {
            // Adds one random Info message so the popup can be tested.
            App.LogMessage("[Beta-Features] Button Button_sendTestNotification clicked");

            // A new Random is created for each click.
            var random = new System.Random();
            SendTestNotification(random);
        }

        /// <summary>
        /// Sends 500 TestNotification Messages for testing purposes
        /// </summary>
        private void Button_border_bottom_send500TestNotification_Click(object sender, RoutedEventArgs e)
        {
            var random = new System.Random();
            // One Random instance is reused for all 500 messages. Each add refreshes the counter,
            // so the count ends at least at 500, which triggers the hourglass path when the popup
            // is opened.
            for (int i = 0; i < 500; i++)
            {
                SendTestNotification(random);
            }
        }

        /// <summary>
        /// Builds two random alphanumeric strings of equal length and adds them as one two-line
        /// Info message.
        /// </summary>
        private void SendTestNotification(Random random)
        {
            // 26 upper-case letters, 26 lower-case letters and 10 digits give 62 characters, so
            // random.Next(chars.Length) returns an index from 0 to 61.
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

            // The length of both random strings is taken from DWMWA_USE_IMMERSIVE_DARK_MODE.
            int len = DWMWA_USE_IMMERSIVE_DARK_MODE;

            // Arrays für die Zeichen
            char[] text1Chars = new char[len];
            // Both buffers have the same length and are filled in one loop.
            char[] text2Chars = new char[len];

            // Each pass draws two independent indices, one for each string.
            for (int i = 0; i < len; i++)
            {
                // This index goes into the first string only.
                int index = random.Next(chars.Length);
                text1Chars[i] = chars[index];
                // The second string gets its own fresh draw, so the two lines differ.
                text2Chars[i] = chars[random.Next(chars.Length)];
            }

            // Turns the filled buffers into strings.
            string firstText = new string(text1Chars);
            string secondText = new string(text2Chars);

            // The newline puts the strings on two lines in the popup.
            AddMessageToNotificationPopup("TestNotification", WarningLevel.Info, firstText + "\n" + secondText);
        }

        #endregion
     
        // Start einer Lade-Animation
        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            // Rotation langsam starten:
            var rotationAnimation = new DoubleAnimation
            {
                From = 0,
                To = 360,
                Duration = new Duration(TimeSpan.FromSeconds(1.25)),
                RepeatBehavior = RepeatBehavior.Forever
            };

            // One full turn takes 1.25 seconds and repeats until the animation is removed.
            RotateTransformLadeKreis.BeginAnimation(RotateTransform.AngleProperty, rotationAnimation);

            // Animation nach 5 Sekunden anhalten
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
            timer.Tick += (s, args) =>
            {
                // Stopping the timer in its own tick makes it fire only once, five seconds after
                // the click.
                timer.Stop(); // nur einmal

                // Rotation anhalten
                RotateTransformLadeKreis.BeginAnimation(RotateTransform.AngleProperty, null);
            };
            // Each click creates its own timer and restarts the rotation from 0, so quick repeat
            // clicks give several timers that stop the same animation.
            timer.Start();
        }

        // Asynchronous start a loading circle animation
        private async void StartLoading_Click(object sender, RoutedEventArgs e)
        {
            // The bar stays visible while LoadDataAsync runs. The await keeps the UI responsive
            // during that time.
            LoadingProgressBar.Visibility = Visibility.Visible;
            await LoadDataAsync();
            // Runs on the UI thread after the delay ends, so the bar can be hidden directly.
            LoadingProgressBar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Returns a task that finishes after five seconds and does no other work.
        /// </summary>
        private Task LoadDataAsync()
        {
            // The five-second delay is the only thing this task does.
            return Task.Delay(5000);
        }

        // Receives user selection for screen brightness and calls SetMonitorBrightness
        private void ComboBox_brightness_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each combo item carries its brightness percent in Tag. Items without a Tag, or with
            // a Tag that is not an integer, are ignored.
            if (ComboBox_brightness.SelectedItem is ComboBoxItem selectedItem && selectedItem.Tag != null)
            {
                // TryParse avoids an exception when the Tag text is not a number.
                if (int.TryParse(selectedItem.Tag.ToString(), out int brightnessLeveltoset))
                {
                    // A repeated choice gets an information box here. SetMonitorBrightness checks
                    // the same condition again but only logs it.
                    if (AlreadySetDisplayBrightnessInt != brightnessLeveltoset)
                    {
                        // An int argument selects the private overload below, not the dxva2
                        // import, which takes a monitor handle.
                        SetMonitorBrightness(brightnessLeveltoset);
                    }
                    else
                    {
                        // Logs and tells the user when the chosen level equals the last requested
                        // level.
                        App.LogMessage($"[ComboBox_brightness_SelectionChanged] Not changing brightness level because brightness level to set (value {brightnessLeveltoset}) was equal to AlreadySetDisplayBrightnessInt (value {AlreadySetDisplayBrightnessInt})");
                        // The resource text takes the percent as {0}.
                        App.MessageBoxHelper.Show(string.Format(Application.Current.TryFindResource("MonitorBrightness_AlreadySet") as string ?? "Monitor brightness was already set to {0}%.", brightnessLeveltoset),
                            App.AppName ?? "",
                            MessageBoxButton.OK,
                            MessageBoxImage.Information
                        );
                    }
                }
            }
        }

        /// <summary>
        /// Sets the display brightness to the selected value using Win API and MonitorEnum
        /// </summary>
        /// <param name="brightnessLeveltoset"></param>
        private void SetMonitorBrightness(int brightnessLeveltoset)
        {
            // Any exception on this path is caught below and turned into an Error notification
            // rather than a crash.
            try
            {
                // The same check as in the combo handler, so direct callers also skip requests for
                // the level already set.
                if (AlreadySetDisplayBrightnessInt != brightnessLeveltoset)
                {
                    // Ensure brightness is between 0 and 100
                    int brightness = Math.Max(0, Math.Min(100, brightnessLeveltoset));
                    // The level is clamped to 0–100: 150 becomes 100 and -5 becomes 0. In dev mode
                    // the hardware is not touched and an Info notification reports the skipped
                    // change.
                    if (App.Var_DevModeEnabled == false)
                    {
                        // Convert the brightness value to IntPtr
                        IntPtr lParam = (IntPtr)brightness;

                        // Enumerate Monitors und Setzen Monitorhelligkeit (über MonitorEnum)
                        EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, MonitorEnum, lParam);
                    }
                    else
                    {
                        // Logs that dev mode stopped the hardware change, with the clamped value.
                        App.LogMessage($"[SetMonitorBrightness] DEBUG: Display brightness was not adjusted to {brightness} percent because DevMode is active");
                        // The notification reports the clamped percent that would have been
                        // applied.
                        string TextLabelMessageLocalized = string.Format(
                            Application.Current.TryFindResource("DevModeBrightnessChange_NotApplied") as string
                            ?? "Dev mode active, brightness change to {0}% was not applied to the hardware!",
                            brightness);
                        // Dev mode reports the skipped change in the popup rather than in a
                        // dialog.
                        AddMessageToNotificationPopup("SetMonitorBrightness", WarningLevel.Info,
                            TextLabelMessageLocalized); // Add message to notification popup
                    }

                    // Stores the requested value, not the clamped one. After a request for 150, a
                    // later request for 100 is therefore not seen as equal and is sent again.
                    AlreadySetDisplayBrightnessInt = brightnessLeveltoset;
                }
                else
                {
                    // Equal requests end here with only a log line.
                    App.LogMessage($"[SetMonitorBrightness] INFO: brightness level to set (value {brightnessLeveltoset}) was equal to AlreadySetDisplayBrightnessInt (value {AlreadySetDisplayBrightnessInt})");
                }
            }
            catch (Exception ex)
            {
                // The full exception goes to the log, while the notification shows only its
                // Message.
                App.LogMessage($"[SetMonitorBrightness] ERROR {ex}");
                // The backslash-n sequences in the resource text become real line breaks before
                // the error text is filled in.
                string TextLabelMessageLocalized = string.Format(
                    (Application.Current.TryFindResource("SetMonitorBrightness_Error") as string ?? "Error while setting monitor brightness:\n{0}").Replace("\\n", Environment.NewLine),
                    ex.Message);

                // Failures become Error notifications, which turn the bell badge to the warning
                // colour.
                AddMessageToNotificationPopup("SetMonitorBrightness", WarningLevel.Error, TextLabelMessageLocalized); // Add message to notification popup
            }
        }

        // Callback for EnumDisplayMonitors: sets the brightness of all physical monitors of a display
        private bool MonitorEnum(IntPtr hMonitor, IntPtr hdcMonitor, IntPtr lprcMonitor, IntPtr dwData)
        {
            // Reads back the percent that SetMonitorBrightness(int) put into the callback data as
            // an IntPtr.
            int brightnessLeveltoset = dwData.ToInt32();

            // Filled by the count query below and used to size the monitor array.
            uint numberOfPhysicalMonitors;
            // One display handle can stand for several physical monitors, so the count is needed
            // before the array can be sized.
            if (!GetNumberOfPhysicalMonitorsFromHMONITOR(hMonitor, out numberOfPhysicalMonitors))
            {
                App.LogMessage($"[MonitorEnum] Failed to get the number of physical monitors");
                App.MessageBoxHelper.Show(Application.Current.TryFindResource("Error_MonitorIdentification") as string ?? "Error identifying monitors.", App.AppName ?? "",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                // Returning false from this callback stops EnumDisplayMonitors, so later displays
                // are skipped.
                return false;
            }

            // Sized to the count reported for this display.
            PhysicalMonitor[] physicalMonitors = new PhysicalMonitor[numberOfPhysicalMonitors];
            // Fills the array with the handles and descriptions of this display's physical
            // monitors.
            if (!GetPhysicalMonitorsFromHMONITOR(hMonitor, numberOfPhysicalMonitors, physicalMonitors))
            {

                // On failure this is logged, an error box is shown and the enumeration ends.
                App.LogMessage($"[MonitorEnum] Failed to get physical monitors");
                App.MessageBoxHelper.Show(Application.Current.TryFindResource("Error_MonitorIdentification") as string ?? "Error identifying monitors.", App.AppName ?? "",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                // Returning false here also stops the enumeration of the remaining displays.
                return false;
            }

            // Setze die Helligkeit für jeden physikalischen Monitor
            foreach (var monitor in physicalMonitors)
            {
                // An IntPtr handle selects the dxva2 import, not the private int overload. A
                // failure on one monitor is reported, and the loop goes on with the next one.
                if (!SetMonitorBrightness(monitor.hPhysicalMonitor, brightnessLeveltoset))
                {
                    // The failing monitor is named by its description in both the log and the
                    // error box.
                    App.LogMessage($"[MonitorEnum] Failed to set brightness for monitor {monitor.szPhysicalMonitorDescription}");
                    App.MessageBoxHelper.Show(string.Format(Application.Current.TryFindResource("Error_SetzenMonitorhelligkeit") as string ?? "Error setting brightness for monitor {0}.", monitor.szPhysicalMonitorDescription), App.AppName ?? "",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    // Each monitor that succeeds gets its own log line and Info notification,
                    // which name it and give the percent.
                    App.LogMessage($"[MonitorEnum] Brightness of monitor {monitor.szPhysicalMonitorDescription} set to {brightnessLeveltoset} percent");
                    // The resource text takes the monitor description as {0} and the percent as
                    // {1}.
                    AddMessageToNotificationPopup("SetMonitorBrightness", WarningLevel.Info, string.Format(Application.Current.TryFindResource("Info_MonitorBrightnessSet") as string ?? "Monitor brightness {0} set to {1}%", monitor.szPhysicalMonitorDescription, brightnessLeveltoset)); // Add message to notification popup
                }
            }

            // Frees the physical monitor handles that GetPhysicalMonitorsFromHMONITOR returned,
            // after every monitor in the array has been handled.
            DestroyPhysicalMonitors(numberOfPhysicalMonitors, physicalMonitors);

            // Returning true makes EnumDisplayMonitors go on with the next display.
            return true;
        }

        /// <summary>
        /// Starts Windows Update check on button clicked
        /// </summary>
        private async void Button_WinUpdateCheck_Click(object sender, RoutedEventArgs e)
        {
            // When Var_CurrentlyRunningWinUpdateCheck is true, the click only writes this log line
            // and starts no second check.
            App.LogMessage("[Shortcuts] Button Button_WinUpdateCheck_Click clicked");
            // The check runs on a pool thread with message boxes enabled. Awaiting it keeps the
            // handler alive until the check finishes.
            if (Var_CurrentlyRunningWinUpdateCheck == false)
                await Task.Run(async () => { await CheckWinUpdates(ShowResultsInMessageBoxes: true); });
        }

        /// <summary>
        /// Starts Windows Update check without MessageBoxes
        /// </summary>
        private async void StartCheckWinUpdatesNoMessageBoxes()
        {
            // Runs the same check with message boxes turned off. Because the method is async void,
            // callers cannot await it or see its exceptions.
            await Task.Run(async () => { await CheckWinUpdates(ShowResultsInMessageBoxes: false); });
        }

        /// <summary>
        /// Checks if the Windows Update Agent API is available and working
        /// </summary>
        /// <returns>True if the Update Agent API is available and working, otherwise false</returns>
        private bool CheckIfUpdateAgentAvailable()
        {
            // Any failure while looking up or creating the COM class, or while casting it, is
            // caught and reported as false.
            try
            {
                // COM-Objekt erstellen
                Type? type = Type.GetTypeFromCLSID(new Guid("4CB43D7F-7EEE-4906-8698-60DA1C38F2FE"));
                // Creates an instance from the class id and casts it to UpdateSession. The
                // instance is used only to prove that creation works and is not kept.
                UpdateSession updateSession = (UpdateSession)Activator.CreateInstance(type);

                // Reaching this line means creation and cast both worked, so the API is reported
                // as available.
                App.LogMessage($"[CheckIfUpdateAgentAvailable] Microsoft Update Agent API is available");
                // Returns true as soon as one session object could be created.
                return true;
            }
            catch (Exception ex)
            {
                // The full exception, including its stack, is logged before false is returned.
                App.LogMessage($"[CheckIfUpdateAgentAvailable] Microsoft Update Agent API is not available: {ex}");
                // Callers can use false to skip the update check.
                return false;
            }
        }

    }
}
