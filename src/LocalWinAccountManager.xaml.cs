/*
 * Runs a WPF window that lists, creates and deletes local Windows accounts by starting the net
 * command and reading its text output, and keeps its own colours in step with the app's dark-mode
 * setting. The constructor fills the user combo box and colours the tab borders; the Loaded event
 * then applies the background, label, context-menu and title-bar colours and subscribes to
 * App.Instance.DarkModeChanged, which the Closed handler removes again. Creating and deleting run
 * net user synchronously on the UI thread and judge success from its output. Both then refresh the
 * combo box and the delete controls through CheckForUsersToDelete. The chosen account name passes
 * from the combo box handler to the delete button through selectedUser. Closing the window shuts
 * down the whole application unless a MainWindow instance exists and reports that the app runs as
 * admin.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Text;
using System.Net.Http.Headers;
using System.Windows.Interop;
using System.Collections.Generic;

namespace IxnoVio
{
    /// <summary>
    /// Interaktionslogik für LocalWinAccountManager.xaml
    /// </summary>
    public partial class LocalWinAccountManager : Window
    {
        // Dark mode
        [DllImport("dwmapi.dll", EntryPoint = "DwmSetWindowAttribute")]
        private static extern int DwmSetWindowAttribute(nint hwnd, int attr, ref int attrValue, int attrSize);
        /// <summary>
        /// DWM attribute ids for the dark title bar; UseImmersiveDarkMode picks 19 on builds 17763
        /// to 18984 and 20 from build 18985 on.
        /// </summary>
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE_BEFORE_20H1 = 19;
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;

        /// <summary>
        /// Imported by ordinal from uxtheme.dll; EnableDarkSystemMenu passes 2 and
        /// EnableLightSystemMenu passes 3, each followed by FlushMenuThemes. A missing entry point
        /// throws when first called, and both callers catch and log that.
        /// </summary>
        [DllImport("uxtheme.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "#135")]
        static extern int SetPreferredContextMenueColor(int preferredAppMode);

        [DllImport("uxtheme.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "#136")]
        static extern void FlushMenuThemes();

        /// <summary>
        /// Returns the Brush boxes transparency object.
        /// </summary>
        public Brush Var_mainwindow_boxes_transparency_normal { get; set; }
        /// <summary>
        /// Returns the Brush Border Color object.
        /// </summary>
        public Brush Var_mainwindow_border_brush { get; set; }
        /// <summary>
        /// Returns the Brush AccentColor Color object.
        /// </summary>
        public Brush Var_app_accent_color { get; set; }
        /// <summary>
        /// Returns the current app version in the stable branch.
        /// </summary>
        public string? CurrentAppVersionStable { get; set; }

        /// <summary>
        /// Name of the account last chosen in ComboBoxUser, set by ComboBoxUser_SelectionChanged
        /// and read by the delete button; empty until a selection is made and not reset by the
        /// delete path itself.
        /// </summary>
        private string selectedUser = "";
        /// <summary>
        /// Field initializers run before the constructor body, so these read localized text from
        /// Application resources and fall back to the English strings when a key is missing or is
        /// not a string.
        /// </summary>
        private readonly string DefaultvalueToSelect = Application.Current.TryFindResource("DefaultSelectValue") as string ?? "Please select";
        private readonly string DefaultValueNoUsers = Application.Current.TryFindResource("NoDeletableUsers") as string ?? "There are no deletable users.";
        private readonly string DefaultValuePleaseCheckCheckbox = Application.Current.TryFindResource("PleaseCheckCheckbox") as string ?? "Please confirm!";

        /// <summary>
        /// Handles the initial loading of window
        /// </summary>
        public LocalWinAccountManager(Brush boxesTransparencyNormal, Brush borderBrush, Brush accentColor, string appVersion)
        {
            // Must run first: it creates the named controls (tabControl, ComboBoxUser and the
            // rest) that the later steps in this constructor use.
            InitializeComponent();

            // Centers window onto Windows form
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Binding to itself lets the XAML bindings reach the Var_ brush properties.
            DataContext = this;
            // Theming waits for Loaded because the title bar call needs a native window handle,
            // which WindowInteropHelper only returns once the window has been created.
            Loaded += LocalWinAccountManager_Loaded;

            Closing += LocalWinAccountManager_Closing;
            // Appends the localized admin-mode tag in brackets, e.g. a title "Accounts" with a
            // resource value "Admin" becomes "Accounts [Admin]"; a missing resource leaves empty
            // brackets.
            Title = $"{Title} [{Application.Current.TryFindResource("Text_AdminMode") as string}]";


            // Assign theme colors first if needed
            Var_mainwindow_boxes_transparency_normal = boxesTransparencyNormal;
            Var_mainwindow_border_brush = borderBrush;
            Var_app_accent_color = accentColor;
            CurrentAppVersionStable = appVersion;

            // Initialize border colors
            ChangeBorderColors(accentColor);

            // Populate the combo box
            PopulateUserComboBox();

            // Detach handler on close to avoid memory leaks
            this.Closed += (s, e) =>
            {
                // Removes the subscription made in the Loaded handler; App.Instance outlives this
                // window, so a kept subscription would hold a reference to it and keep calling
                // SetBackgroundColor on it.
                if (_isDarkModeHandlerAttached)
                {
                    App.Instance.DarkModeChanged -= DarkModeChangedHandler;
                    _isDarkModeHandlerAttached = false;
                }
            };
        }
        /// <summary>
        /// Guards against subscribing twice if Loaded fires again, and tells the Closed handler
        /// whether there is a subscription to remove.
        /// </summary>
        private bool _isDarkModeHandlerAttached = false;
        private void LocalWinAccountManager_Loaded(object sender, RoutedEventArgs e)
        {
            // Apply background color initially
            SetBackgroundColor();

            // Attach handler only once
            if (!_isDarkModeHandlerAttached)
            {
                App.Instance.DarkModeChanged += DarkModeChangedHandler;
                _isDarkModeHandlerAttached = true;
            }
        }
        /// <summary>
        /// The isDark value is not used; SetBackgroundColor reads App.Instance.DarkModeEnabled
        /// itself.
        /// </summary>
        private void DarkModeChangedHandler(bool isDark)
        {
            // Update background color whenever DarkModeEnabled changes
            SetBackgroundColor();
        }

        /// <summary>
        /// Applies the current theme in one pass: window background, context-menu mode, label
        /// foreground, title bar and the app_accent_color resource. Runs on Loaded and on each
        /// DarkModeChanged.
        /// </summary>
        public void SetBackgroundColor()
        {
            // A missing App.Instance counts as light mode.
            bool darkModeEnabled = App.Instance?.DarkModeEnabled ?? false;

            if (darkModeEnabled)
            {
                Background = new SolidColorBrush(App.Instance.Var_Window_Background_EndColorContrast2Black);
                EnableDarkSystemMenu();
                // Find all controls of type Label in the app window and set Foreground color
                SetLabelForegroundColor(this, Brushes.White);
            }
            else
            {
                Background = new SolidColorBrush(App.Instance.Var_Window_Background_EndColorContrast1White);
                EnableLightSystemMenu();
                // Find all controls of type Label in the app window and set Foreground color
                SetLabelForegroundColor(this, new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212121")));
            }

            // The title bar follows the same flag; SetTitleBarTheme only acts on build 22000 and
            // later.
            SetTitleBarTheme(darkModeEnabled);

            // Update app_accent_color resource so Border_headers are updated too.
            this.Resources["app_accent_color"] = Var_app_accent_color;
        }

        /// <summary>
        /// Walks the whole element tree below parent and sets Foreground on every Label. Visual
        /// children are only read for Visual or Visual3D nodes, since VisualTreeHelper throws for
        /// other objects; the logical pass also reaches elements that have no visual tree yet, such
        /// as the content of a tab that is not selected. A Label found by both passes is simply set
        /// twice.
        /// </summary>
        private void SetLabelForegroundColor(DependencyObject parent, Brush color)
        {
            try
            {
                if (parent == null)
                    return;

                if (parent is Visual || parent is System.Windows.Media.Media3D.Visual3D)
                {
                    int childCount = VisualTreeHelper.GetChildrenCount(parent);

                    for (int i = 0; i < childCount; i++)
                    {
                        DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                        if (child is Label label)
                        {
                            label.Foreground = color;
                        }

                        // Recursively check child elements
                        SetLabelForegroundColor(child, color);
                    }
                }

                // Check for logical children (for non-visual elements)
                foreach (var child in LogicalTreeHelper.GetChildren(parent))
                {
                    // Logical children can be plain objects such as strings; only
                    // DependencyObjects are walked further.
                    if (child is DependencyObject logicalChild)
                    {
                        SetLabelForegroundColor(logicalChild, color);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during the walk is treated as fatal: the message is shown, then
                // the whole application shuts down, not just this window.
                App.MessageBoxHelper.Show(
                    $"{Application.Current.TryFindResource("ErrorStartingFunction") as string ?? "Error starting function:"}\n{ex.Message}\n\n{Application.Current.TryFindResource("LocalWinAccountManagerWillExit") as string ?? "The LocalWinAccountManager will exit."}",
                    App.AppName ?? "",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                Application.Current.Shutdown();
            }
        }

        #region 'Darkmode' area

        private void EnableDarkSystemMenu()
        {
            try
            {
                SetPreferredContextMenueColor(2);
                FlushMenuThemes();
            }
            catch (Exception exc)
            {
                // Failures are only logged; the menus keep their previous colours.
                App.LogMessage($"[EnableDarkSystemMenu] ERROR: While setting dark context menus -> {exc}");
            }
        }
        private void EnableLightSystemMenu()
        {
            try
            {
                SetPreferredContextMenueColor(3);
                FlushMenuThemes();
            }
            catch (Exception exc)
            {
                App.LogMessage($"[EnableLightSystemMenu] ERROR: While setting light context menus -> {exc}");
            }
        }

        /// <summary>
        /// Only builds 22000 and later get the DWM title bar attribute; older builds keep the
        /// default title bar and only log.
        /// </summary>
        private void SetTitleBarTheme(bool darkModeEnabled)
        {
            if (App.Instance.Var_WindowsVersionBuild >= 22000) // Windows 11
            {
                App.LogMessage($"[SetTitleBarTheme] Set TitleBar theme; darkModeEnabled: {darkModeEnabled}");
                // Set dark mode for title bar
                UseImmersiveDarkMode(new WindowInteropHelper(this).Handle, darkModeEnabled);
            }
            else
            {
                App.LogMessage($"[SetTitleBarTheme] Skipping TitleBar change because os build is {App.Instance.Var_WindowsVersionBuild} and <= 22000");
            }
        }
        /// <summary>
        /// Returns true when DwmSetWindowAttribute reports success (0). Builds below 17763 return
        /// false without a call; 17763 to 18984 use attribute 19 and 18985 onward use 20. The build
        /// comes from GetOSVersionHelper, not App.Instance, and since SetTitleBarTheme only calls
        /// this from 22000 up, attribute 20 is the one used there.
        /// </summary>
        private static bool UseImmersiveDarkMode(IntPtr handle, bool enabled)
        {
            int OSBuild = GetOSVersionHelper.GetWindowsVersionBuild();

            if (OSBuild >= 17763)
            {
                var attribute = DWMWA_USE_IMMERSIVE_DARK_MODE_BEFORE_20H1;
                if (OSBuild >= 18985)
                {
                    attribute = DWMWA_USE_IMMERSIVE_DARK_MODE;
                }

                // The attribute takes a 4-byte BOOL, hence an int passed by reference with
                // sizeof(int).
                int useImmersiveDarkMode = enabled ? 1 : 0;
                return DwmSetWindowAttribute(handle, attribute, ref useImmersiveDarkMode, sizeof(int)) == 0;
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Recolours Border elements in every tab now and again each time a tab's content loads,
        /// because content of a tab that is not shown has no visual tree for the walk to reach yet.
        /// Every item in tabControl must be a TabItem, or the foreach cast throws. The hexColor
        /// argument is a Brush, not a text value.
        /// </summary>
        private void ChangeBorderColors(Brush hexColor)
        {
            Brush color = hexColor;

            foreach (TabItem tabItem in tabControl.Items)
            {
                if (tabItem.Content is FrameworkElement fe)
                {
                    // Attach event to Color BorderHeaders in tabitems after switching
                    fe.Loaded -= TabContent_Loaded;
                    fe.Loaded += TabContent_Loaded;
                }

                if (tabItem.Content is DependencyObject depObj)
                {
                    ChangeBorderColorsInElement(depObj, color);
                }
            }
        }

        /// <summary>
        /// Uses Var_app_accent_color as it is at load time, not the brush passed to
        /// ChangeBorderColors.
        /// </summary>
        private void TabContent_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is DependencyObject depObj)
            {
                ChangeBorderColorsInElement(depObj, Var_app_accent_color);
            }
        }

        /// <summary>
        /// Recursive visual-tree walk. ScrollBar subtrees are skipped. A ComboBox met outside any
        /// Border gets only its first Border descendant recoloured. A Border is recoloured and, if
        /// not already inside one, its children are walked with insideBorder set; in that walk the
        /// next Border found is recoloured but not descended into. So for Border A &gt; Grid &gt;
        /// Border B &gt; Border C, A and B change and C keeps its brush. Any other element passes
        /// the flag on unchanged.
        /// </summary>
        private void ChangeBorderColorsInElement(DependencyObject element, Brush color, bool insideBorder = false)
        {
            // Do not change the color of ScrollBar
            if (element is ScrollBar)
            {
                return;
            }

            // Handle ComboBox by only changing the border of its inner Border element
            if (element is ComboBox comboBox && !insideBorder)
            {
                // Directly find and set the border color for the direct child Border of the ComboBox
                var comboBoxBorder = FindVisualChild<Border>(comboBox);
                // If the template has not been applied yet the ComboBox has no visual children, no
                // Border is found and nothing changes. A ComboBox met inside a Border skips this
                // case and is walked like any other element.
                if (comboBoxBorder != null)
                {
                    comboBoxBorder.BorderBrush = color;
                    // Do not explore further children of the ComboBox
                }
                return; // Skip the rest of the ChangeBorderColorsInElement method for ComboBox
            }

            if (element is Border border)
            {
                border.BorderBrush = color;
                // Once we change the border color for a Border,
                // we do not need to explore further children of this Border
                if (!insideBorder)
                {
                    // Runs only for a Border outside another Border; a Border met with
                    // insideBorder set stops after being recoloured.
                    int childCount = VisualTreeHelper.GetChildrenCount(element);
                    for (int i = 0; i < childCount; i++)
                    {
                        DependencyObject child = VisualTreeHelper.GetChild(element, i);
                        ChangeBorderColorsInElement(child, color, insideBorder: true);
                    }
                }
            }
            else
            {
                // Recursively search for Borders in child elements.
                int childCount = VisualTreeHelper.GetChildrenCount(element);
                for (int i = 0; i < childCount; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(element, i);
                    ChangeBorderColorsInElement(child, color, insideBorder);
                }
            }
        }


        /// <summary>
        /// Depth-first, pre-order search: checks each child before that child's own children and
        /// returns the first match of type T at any depth, or null when there is none. parent
        /// itself is never returned.
        /// </summary>
        private T? FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            // If the parent is null, return null
            if (parent == null) return null;

            // Iterate through the visual children of the parent
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                // If the child is of type T, return it
                if (child is T tChild)
                {
                    return tChild;
                }

                // Recursively search in the child's children
                var result = FindVisualChild<T>(child);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Closing this window ends the whole application, after App.Instance.Cleanup, unless a
        /// MainWindow instance exists and reports that the app runs as admin; then only this window
        /// closes. e.Cancel is never set, so the close always goes ahead.
        /// </summary>
        private void LocalWinAccountManager_Closing(object? sender, CancelEventArgs e)
        {
            try
            {
                // Prevent deleting the app data folder if app was opened in admin mode from the MainWindow
                if (MainWindow.Instance == null || !MainWindow.Instance.Var_IsAppRunningAsAdmin)
                {
                    App.Instance.Cleanup();
                    Application.Current.Shutdown();
                }
            }
            catch (Exception ex)
            {
                // Errors from cleanup or shutdown are logged and shown to the user.
                App.LogMessage($"[LocalWinAccountManager_Closing] ERROR closing LocalWinAccountManager: {ex}");
                App.MessageBoxHelper.Show(
                    $"{Application.Current.TryFindResource("GenericErrorTitle") as string ?? "An error occurred:"}\n{ex.Message}",
                    App.AppName ?? "",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// SelectionChanged is a routed event and bubbles, so changes from nested selectors such as
        /// ComboBoxUser can reach a handler on the TabControl; the TabItem cast makes those be
        /// ignored.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var selectedTab = e.AddedItems[0] as TabItem;
                if (selectedTab != null)
                {
                    // Start the animation
                    Storyboard fadeInStoryboard = FindResource("TabSwitchStoryboard") as Storyboard;
                    // FindResource throws when the key is missing, so this check only covers a
                    // resource that is not a Storyboard.
                    if (fadeInStoryboard != null)
                    {
                        var content = selectedTab.Content as FrameworkElement;
                        if (content != null)
                        {
                            // The content is hidden first, so it starts invisible before the
                            // storyboard runs.
                            content.Opacity = 0;  // Start with the content being invisible
                            content.BeginStoryboard(fadeInStoryboard);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps value in double quotes for a process argument line, following the Windows rule
        /// that backslashes are literal unless they come before a quote. A run of backslashes is
        /// held until the next character: before a quote it is doubled plus one to escape the
        /// quote, otherwise written as is; a trailing run is doubled so it cannot escape the
        /// closing quote. Null and empty both give a pair of quotes.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var quoted = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in value ?? string.Empty)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                // Example: for a\"b the held run of 1 backslash meets a quote, so 1*2+1 = 3
                // backslashes are written, then the quote, giving a\\\"b inside the outer quotes.
                // For a\b the run of 1 meets b and is written unchanged.
                quoted.Append('\\', ch == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                quoted.Append(ch);
            }
            // Example: C:\dir\ ends with a run of 1, written as 2, so the result is "C:\dir\\" and
            // the closing quote stays a quote.
            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }

        /// <summary>
        /// Creates a local account with net user &lt;name&gt; &lt;password&gt; /add. The name is
        /// trimmed but the password is passed exactly as typed; both go through QuoteArgument. A
        /// blank name or password stops before any process starts.
        /// </summary>
        private void CreateUserButton_Click(object sender, RoutedEventArgs e)
        {
            string username = usernameTextBox.Text.Trim();
            string password = passwordBox.Password;

            if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password))
            {
                App.MessageBoxHelper.Show(Application.Current.TryFindResource("ErrorEnterUsernameAndPassword") as string ?? "Please enter a username and password.",
                                App.AppName ?? "",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                // net runs without a window and with both streams redirected, which needs
                // UseShellExecute set to false.
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = "net",
                    Arguments = $"user {QuoteArgument(username)} {QuoteArgument(password)} /add",
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                // The using block disposes the Process object; it does not end the net process.
                using (Process process = Process.Start(psi))
                {
                    if (process != null)
                    {
                        // Only the first line of each stream is read and the process is not waited
                        // for; the outcome rests on these two lines alone.
                        string output = process.StandardOutput.ReadLine();
                        string error = process.StandardError.ReadLine();

                        if (!string.IsNullOrWhiteSpace(output))
                        {
                            // Success is recognised by a German, English or French word in the
                            // first output line; any other first line is shown as an error
                            // together with its text.
                            if (output.Contains("erfolgreich") || output.Contains("successful") || output.Contains("correctement"))
                            {
                                App.MessageBoxHelper.Show(
                                    string.Format(Application.Current.TryFindResource("UserCreatedSuccessfully") as string ?? "User '{0}' was created successfully.", username),
                                    App.AppName ?? "",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Information);
                                App.LogMessage($"[CreateUserButton_Click] Successfully created user '{username}'");
                                // The new name is added to the list directly instead of rerunning
                                // net user; CheckForUsersToDelete then re-enables the delete
                                // controls and the inputs are cleared.
                                ComboBoxUser.Items.Add(username);
                                CheckForUsersToDelete();
                                ClearCreateUserInputFields();
                            }
                            else
                            {
                                App.MessageBoxHelper.Show(
                                    $"{string.Format(Application.Current.TryFindResource("ErrorCreatingUserTitle") as string ?? "Error creating user '{0}':", username)}\n{output}",
                                    App.AppName ?? "",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                                App.LogMessage($"[CreateUserButton_Click] ERROR while creating user '{username}': {output}");
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(error))
                        {
                            App.MessageBoxHelper.Show(
                                $"{string.Format(Application.Current.TryFindResource("ErrorCreatingUserTitle") as string ?? "Error creating user '{0}':", username)}\n{error}",
                                App.AppName ?? "",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            App.LogMessage($"[CreateUserButton_Click] ERROR while creating user '{username}': {error}");
                        }
                        else
                        {
                            // Reached when both first lines are blank.
                            App.MessageBoxHelper.Show(Application.Current.TryFindResource("NoOutputFromProcess") as string ?? "No output received from the process.",
                                App.AppName ?? "",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                            App.LogMessage("[CreateUserButton_Click] ERROR while creating user: No output received from the process");
                        }
                    }
                    else
                    {
                        // Process.Start returns null when no new process was started.
                        App.MessageBoxHelper.Show(Application.Current.TryFindResource("UnexpectedErrorOccurred") as string ?? "An unexpected error occurred.",
                                    App.AppName ?? "",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                        App.LogMessage("[CreateUserButton_Click] ERROR while creating user: An unexpected error occurred while attempting to execute the process.");
                    }
                }
            }
            catch (Exception ex)
            {
                App.MessageBoxHelper.Show(
                    $"{Application.Current.TryFindResource("GenericErrorTitle") as string ?? "An error occurred:"}\n{ex.Message}",
                    App.AppName ?? "",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                App.LogMessage($"[CreateUserButton_Click] ERROR while creating user: {ex}");
            }
        }

        /// <summary>
        /// Fills ComboBoxUser from the output of net user, which lists names in space-separated
        /// columns between a header and a completion line. Header, dashed separator and completion
        /// lines in German, English or French are skipped; every other line is split on spaces.
        /// Built-in and system accounts in the lists below and the signed-in user are left out, so
        /// the signed-in account cannot be picked for deletion.
        /// </summary>
        private void PopulateUserComboBox()
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = "net",
                    Arguments = "user",
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                using (Process process = Process.Start(psi))
                {
                    if (process != null)
                    {
                        string line;
                        // Clearing first drops every existing item, so a second call does not add
                        // names twice.
                        ComboBoxUser.Items.Clear();

                        string[] additionalHeaders = new[] { "Benutzerkonten", "User accounts", "comptes" };
                        string[] additionalPrefixes = new[] { "Der Befehl", "The command", "La commande" };

                        // All these lists are checked for every name whatever the system language,
                        // so Administrator is left out on an English system as well.
                        string[] builtInAccounts = new[] { "Gast", "Guest", "Invité" };
                        string[] builtInAccountsForFR = new[] { "Administrateur" };
                        string[] builtInAccountsForDE = new[] { "Administrator" };
                        string[] systemSpecialAccount = new[] { "DefaultAccount" };
                        string[] wDAGUtilityAccount = new[] { "WDAGUtilityAccount" };


                        // Compared case-insensitively with each listed name to drop the signed-in
                        // account.
                        string currentLoggedInAs = GetUserSettings.GetWindowsUsername();

                        while ((line = process.StandardOutput.ReadLine()) != null)
                        {
                            // Skip lines that start with predefined headers/prefixes
                            if (additionalHeaders.Any(header => line.StartsWith(header, StringComparison.OrdinalIgnoreCase)) ||
                                additionalPrefixes.Any(prefix => line.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) ||
                                line.StartsWith("----------", StringComparison.OrdinalIgnoreCase))
                                continue;

                            // Ignore the final success message
                            if (line.IndexOf("wurde erfolgreich ausgeführt", StringComparison.OrdinalIgnoreCase) != -1 ||
                                line.IndexOf("was completed successfully", StringComparison.OrdinalIgnoreCase) != -1 ||
                                line.IndexOf("terminée correctement", StringComparison.OrdinalIgnoreCase) != -1)
                                continue;

                            // Split the line into usernames
                            var users = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                            // Add users to the ComboBox if they are not built-in system accounts
                            foreach (var user in users)
                            {
                                // Example: the line "Alice   Gast   Bob" splits into Alice, Gast
                                // and Bob; Gast matches the built-in list, so Alice and Bob are
                                // added unless one of them is the signed-in user.
                                if (!builtInAccounts.Contains(user, StringComparer.OrdinalIgnoreCase) &&
                                    !builtInAccountsForFR.Contains(user, StringComparer.OrdinalIgnoreCase) &&
                                    !builtInAccountsForDE.Contains(user, StringComparer.OrdinalIgnoreCase) &&
                                    !systemSpecialAccount.Contains(user, StringComparer.OrdinalIgnoreCase) &&
                                    !wDAGUtilityAccount.Contains(user, StringComparer.OrdinalIgnoreCase) &&
                                    !String.Equals(user, currentLoggedInAs, StringComparison.OrdinalIgnoreCase)) // Skip the currently logged-in user
                                {
                                    ComboBoxUser.Items.Add(user);
                                }
                            }
                        }
                        // Standard output has already been read to its end here; standard error is
                        // redirected but not read, and the exit code is not checked.
                        process.WaitForExit();

                        // Sets the selection to the prompt text, then CheckForUsersToDelete
                        // enables or disables the delete controls by item count.
                        ComboBoxUser.SelectedItem = DefaultvalueToSelect;
                        CheckForUsersToDelete();
                    }
                    else
                    {
                        App.MessageBoxHelper.Show(Application.Current.TryFindResource("UnexpectedErrorOccurred") as string ?? "An unexpected error occurred.",
                                    App.AppName ?? "",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                        App.LogMessage("[PopulateUserComboBox] ERROR while PopulateUserComboBox: An unexpected error occurred while attempting to execute the process.");
                    }
                }
            }
            catch (Exception ex)
            {
                App.MessageBoxHelper.Show(
                    $"{Application.Current.TryFindResource("GenericErrorTitle") as string ?? "An error occurred:"}\n{ex.Message}",
                    App.AppName ?? "",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                App.LogMessage($"[PopulateUserComboBox] ERROR while PopulateUserComboBox: {ex}");
            }
        }

        private void ClearCreateUserInputFields()
        {
            usernameTextBox.Clear();
            passwordBox.Clear();
        }

        /// <summary>
        /// Syncs the delete controls with the item count. With no items, the combo box, checkbox
        /// and delete button are disabled and the no-users text is shown. Otherwise the combo box
        /// and checkbox are enabled and the text follows the checkbox; the delete button's state is
        /// left to the checkbox handlers.
        /// </summary>
        private void CheckForUsersToDelete()
        {
            if (ComboBoxUser.Items.Count == 0)
            {
                ComboBoxUser.IsEnabled = false;
                Checkbox_deleteuser_confirm.IsEnabled = false;
                Button_deleteduser.IsEnabled = false;
                deleteduser_notification.IsEnabled = true;
                deleteduser_notification.Text = DefaultValueNoUsers;
            }
            else
            {
                ComboBoxUser.IsEnabled = true;
                Checkbox_deleteuser_confirm.IsEnabled = true;
                // User can only delete users if the checkbox is checked
                if (Checkbox_deleteuser_confirm.IsChecked == true)
                {
                    deleteduser_notification.Text = string.Empty;
                }
                else
                {
                    deleteduser_notification.Text = DefaultValuePleaseCheckCheckbox;
                }
                // The notification is enabled only in the no-users case above, even though it may
                // show the please-confirm text here.
                deleteduser_notification.IsEnabled = false;
            }
        }

        /// <summary>
        /// ToString is used as the account name: a string item yields the name itself, while a
        /// ComboBoxItem yields its type name, a colon and its content, the form
        /// Button_deleteduser_Click tests for. A null selection keeps the previous value.
        /// </summary>
        private void ComboBoxUser_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ComboBoxUser.SelectedItem != null)
            {
                selectedUser = (ComboBoxUser.SelectedItem.ToString())!;
            }
        }

        private void Button_deleteduser_Click(object sender, RoutedEventArgs e)
        {
            // Handle if there is no user left, but the user is admin, and tries to click on delete even when the combobox is disabled.
            if ((ComboBoxUser.Items.Count == 1) && (selectedUser == "System.Windows.Controls.ComboBoxItem: " + DefaultvalueToSelect))
            {
                App.MessageBoxHelper.Show(Application.Current.TryFindResource("NoDeletableUsers") as string ?? "There are no deletable users.",
                            App.AppName ?? "",
                            MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            try
            {
                // An empty selection means no user was chosen.
                if (!string.IsNullOrEmpty(selectedUser))
                {
                    // Only an explicit false stops here; an indeterminate (null) checkbox passes
                    // through.
                    if (Checkbox_deleteuser_confirm.IsChecked == false)
                    {
                        App.MessageBoxHelper.Show(Application.Current.TryFindResource("ConfirmActionCheckboxRequired") as string ?? "Please confirm the action by checking the confirmation checkbox.",
                                    App.AppName ?? "",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // Runs net user <name> /delete with the name quoted by QuoteArgument.
                    ProcessStartInfo psi = new ProcessStartInfo
                    {
                        FileName = "net",
                        Arguments = $"user {QuoteArgument(selectedUser)} /delete",
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        UseShellExecute = false,
                        CreateNoWindow = true
                    };

                    using (Process process = Process.Start(psi))
                    {
                        if (process != null)
                        {
                            // Both streams are read to the end. Success needs exit code 0 and
                            // some stdout text, with no check of its wording.
                            string output = process.StandardOutput.ReadToEnd();
                            string error = process.StandardError.ReadToEnd();
                            // Waiting after both streams are read to the end makes ExitCode
                            // available below.
                            process.WaitForExit();

                            if (process.ExitCode == 0 && !string.IsNullOrWhiteSpace(output))
                            {
                                // Show a success message
                                App.MessageBoxHelper.Show(
                                    string.Format(Application.Current.TryFindResource("UserDeletedSuccessfully") as string ?? "User '{0}' was deleted successfully.", selectedUser),
                                    App.AppName ?? "",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Information);
                                App.LogMessage($"[ManageLocalUsers] Successfully deleted user '{selectedUser}'");
                                // Removes the matching string item. Resetting the checkbox raises
                                // its Unchecked handler when the value changes, which disables the
                                // delete button; the selection then moves to the first item before
                                // the controls are re-synced.
                                ComboBoxUser.Items.Remove(selectedUser);
                                Checkbox_deleteuser_confirm.IsChecked = false;
                                deleteduser_notification.Text = DefaultValuePleaseCheckCheckbox;
                                // Setting SelectedIndex raises SelectionChanged, which sets
                                // selectedUser to the newly selected item when there is one.
                                ComboBoxUser.SelectedIndex = 0;
                                CheckForUsersToDelete();
                            }
                            else if (!string.IsNullOrWhiteSpace(error))
                            {
                                // Reached on a non-zero exit or empty output, when standard error
                                // has text.
                                App.MessageBoxHelper.Show(
                                    $"{string.Format(Application.Current.TryFindResource("ErrorDeletingUser") as string ?? "Error deleting user '{0}':", selectedUser)}\n{error}",
                                    App.AppName ?? "",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                                App.LogMessage($"[ManageLocalUsers] ERROR while deleting user '{selectedUser}': {error}");
                            }
                            else
                            {
                                // Neither success nor error text: exit code 0 with empty output,
                                // or a failure that wrote nothing to standard error.
                                App.MessageBoxHelper.Show(Application.Current.TryFindResource("NoOutputFromProcess") as string ?? "No output received from the process.",
                                    App.AppName ?? "",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                                App.LogMessage("[ManageLocalUsers] ERROR while deleting user: No output received from the process");
                            }
                        }
                        else
                        {
                            App.MessageBoxHelper.Show(Application.Current.TryFindResource("UnexpectedErrorOccurred") as string ?? "An unexpected error occurred.",
                                    App.AppName ?? "",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                            App.LogMessage("[ManageLocalUsers] ERROR while deleting user: An unexpected error occurred while attempting to execute the process.");
                        }
                    }
                }
                else
                {
                    // No account has been selected since the window opened.
                    App.MessageBoxHelper.Show(Application.Current.TryFindResource("SelectUserPrompt") as string ?? "Please select a user!",
                                    App.AppName ?? "",
                                    MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                // Any exception from starting or reading the process ends here; only the generic
                // text is shown, and the details go to the log.
                App.MessageBoxHelper.Show(Application.Current.TryFindResource("UnexpectedErrorOccurred") as string ?? "An unexpected error occurred.",
                            App.AppName ?? "",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                App.LogMessage($"[ManageLocalUsers] ERROR while deleting user: {ex}");
            }
        }

        /// <summary>
        /// Checking the box is what enables the delete button; CheckForUsersToDelete never enables
        /// it.
        /// </summary>
        private void Checkbox_deleteuser_confirm_Checked(object sender, RoutedEventArgs e)
        {
            deleteduser_notification.Text = string.Empty;
            Button_deleteduser.IsEnabled = true;
        }

        /// <summary>
        /// Unchecking disables the delete button again and restores the please-confirm text.
        /// </summary>
        private void Checkbox_deleteuser_confirm_Unchecked(object sender, RoutedEventArgs e)
        {
            deleteduser_notification.Text = DefaultValuePleaseCheckCheckbox;
            Button_deleteduser.IsEnabled = false;
        }
    }
}
