/*
 * Creates the system-tray icon and its context menu, and routes tray actions back to the window.
 * InitializeTrayIcon loads the app icon from an application resource, builds the NotifyIcon with a
 * title label and show/hide, restart and exit entries, and sets TrayIconActive.
 * UpdateTrayIconTexts depends on that flag and on the menu item fields stored during
 * initialization. Minimizing hides the window when minimize-to-tray is enabled, and ShowHideApp
 * toggles between hidden-and-minimized and shown-and-normal.
 */
using System;
using System.IO;
using System.Windows;
using Application = System.Windows.Application;
using Drawing = System.Drawing;
using Forms = System.Windows.Forms;

namespace IxnoVio
{
    public partial class MainWindow : Window
    {

        #region Tray-Icon initialization
        private void InitializeTrayIcon()
        {
            App.LogMessage("[InitializeTrayIcon] Beginning");
            try
            {
                // When no resource stream is returned, no icon or menu is created and
                // TrayIconActive is left unchanged, so later text updates are skipped. Any
                // exception is logged and not rethrown, so the window keeps running without a tray
                // icon.
                var iconStream = Application.GetResourceStream(new Uri(_visibleData.AppIconPath));
                if (iconStream != null)
                {
                    // The resource stream is disposed at the end of this block, after the icon and
                    // the menu have been built.
                    using (var stream = iconStream.Stream)
                    {
                        var icon = new Drawing.Icon(stream);
                        Var_notifyIcon = new Forms.NotifyIcon
                        {
                            Icon = icon,
                            Visible = true,
                            Text = App.AppName ?? ""
                        };
                        // The flag is set as soon as the icon exists, before the menu is built.
                        // UpdateTrayIconTexts checks it before touching the menu items.
                        TrayIconActive = true;

                        Var_notifyIcon.DoubleClick += NotifyIcon_DoubleClick;

                        var contextMenu = new Forms.ContextMenuStrip();
                        var appTitleItem = new Forms.ToolStripLabel
                        {
                            Text = " " + App.AppName + " | Version " + _visibleData.CurrentAppVersionStable,
                            Image = icon.ToBitmap()
                        };
                        var separator1 = new Forms.ToolStripSeparator();
                        // The three clickable items are kept in fields so their texts can be
                        // replaced after a language change. The title label and the separators
                        // stay local because their content is never updated.
                        _trayMenuItemShowHide = new Forms.ToolStripMenuItem
                        {
                            Text = Application.Current.TryFindResource("Button_ShowHide_Text") as string ?? "🔍 Show/Hide",
                        };
                        _trayMenuItemShowHide.Click += MenuItemShowHideApp_Click;
                        var separator2 = new Forms.ToolStripSeparator();
                        _trayMenuItemExit = new Forms.ToolStripMenuItem
                        {
                            Text = Application.Current.TryFindResource("Button_Exit_Text") as string ?? "🛑 Exit"
                        };
                        _trayMenuItemExit.Click += MenuItemExit_Click;
                        _trayMenuItemRestart = new Forms.ToolStripMenuItem
                        {
                            Text = Application.Current.TryFindResource("Button_Restart_Text") as string ?? "🔄 Restart",
                        };
                        _trayMenuItemRestart.Click += MenuItemRestartApp_Click;
                        // Items are added in display order: title, separator, show/hide, restart,
                        // separator, exit.
                        contextMenu.Items.Add(appTitleItem);
                        contextMenu.Items.Add(separator1);
                        contextMenu.Items.Add(_trayMenuItemShowHide);
                        contextMenu.Items.Add(_trayMenuItemRestart);
                        contextMenu.Items.Add(separator2);
                        contextMenu.Items.Add(_trayMenuItemExit);

                        Var_notifyIcon.ContextMenuStrip = contextMenu;
                    }
                }
            }
            catch (Exception ex)
            {
                App.LogMessage("[InitializeTrayIcon] ERROR: " + ex);
            }
            finally
            {
                App.LogMessage("[InitializeTrayIcon] Finished");
            }
        }

        private void ShowHideApp()
        {
            // The minimized state decides the toggle. A minimized window is shown and set to
            // Normal, and any other state (Normal or Maximized) is minimized and hidden. A window
            // that was maximized therefore comes back as Normal.
            if (this.WindowState == WindowState.Minimized)
            {
                this.Show();
                this.WindowState = WindowState.Normal;
            }
            else
            {
                this.WindowState = WindowState.Minimized;
                this.Hide();
            }
        }

        void NotifyIcon_DoubleClick(object sender, EventArgs e)
        {
            ShowHideApp();
        }

        void MenuItemShowHideApp_Click(object sender, EventArgs e)
        {
            ShowHideApp();
        }

        void MenuItemRestartApp_Click(object sender, EventArgs e)
        {
            // The tray icon is disposed before the restart so it is removed from the notification
            // area instead of lingering.
            Var_notifyIcon.Dispose();
            RestartProgram();
        }

        void MenuItemExit_Click(object sender, EventArgs e)
        {
            Var_notifyIcon.Dispose();
            // The flag is set before Shutdown so any code reacting to the close already sees it.
            Var_CloseAppWithoutAsking_enabled = true;
            Application.Current.Shutdown();
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            // The base handler runs first. Hiding happens only when minimize-to-tray is enabled;
            // otherwise the window stays minimized in the taskbar.
            if (this.WindowState == WindowState.Minimized && IniFileHandler.var_minimize_to_tray_enabled)
            {
                this.Hide();
            }
        }
        #endregion

        #region Update tray icon texts after language changes
        // Update tray icon menu texts based on selected language
        private void UpdateTrayIconTexts()
        {
            // Returns early when the tray was never created, because the menu item fields are
            // assigned only by InitializeTrayIcon.
            if (!TrayIconActive || Var_notifyIcon == null) return;

            _trayMenuItemShowHide.Text = Application.Current.TryFindResource("Button_ShowHide_Text") as string ?? "🔍 Show/Hide";
            _trayMenuItemRestart.Text = Application.Current.TryFindResource("Button_Restart_Text") as string ?? "🔄 Restart";
            _trayMenuItemExit.Text = Application.Current.TryFindResource("Button_Exit_Text") as string ?? "🛑 Exit";
        }
        #endregion
    }
}
