/*
 * Runs the main window's two-pane file manager and its AdmiBot chat popup. Each pane has a
 * DataGrid, a path TextBox and a drive ComboBox. The pane that last got focus, tracked in
 * AdmiFile_LeftListViewActive, is the source for view, copy, move, delete and rename, and the
 * other pane is the target for copy and move. Every listing goes through LoadDirectoryAsync, and
 * each file operation reloads the panes it touched. For the chat, SendButton_Click echoes the
 * line, starts ProcessUserInput and then the dot animation; ProcessUserInput answers from the
 * first matching regex, stops the animation and re-enables input. Texts come from application
 * resources with English fallbacks.
 */
#pragma warning disable CS8632
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Path = System.IO.Path;

namespace IxnoVio
{
    public partial class MainWindow : Window
    {
        // ------------
        // | AdmiFile |
        // ------------
        
        private async Task AdmiFile_ShowFile()
        {
            TextBox focusedPathBox;
            DataGrid focusedListView;

            // The focus flag picks the source pane; the GotFocus handlers below set it, so the
            // pane the user clicked last is the one acted on.
            if (AdmiFile_LeftListViewActive)
            {
                focusedPathBox = LeftPathBox;
                focusedListView = LeftFileDataGrid;
            }
            else
            {
                focusedPathBox = RightPathBox;
                focusedListView = RightFileDataGrid;
            }

            // Both a FileInfo selection and a non-empty path box are required. A selected folder
            // (DirectoryInfo) fails the type test and gets the "select a valid file" message
            // instead.
            if (focusedListView.SelectedItem is FileInfo selectedFile && !string.IsNullOrEmpty(focusedPathBox.Text))
            {
                var progress = new ProgressDone(Instance._visibleData.Var_app_accent_color);
                var textBlock = progress.textblock_progressDone_text;

                // Resource strings hold a literal backslash followed by n, which this Replace
                // turns into a real line break. For example "Content of {0}:\n\n{1}" becomes the
                // name, a colon, a blank line and then the file text.
                var formatString = ((string?)Application.Current.TryFindResource("ProgressDone_Content") ?? "Content of {0}:\\n\\n{1}").Replace("\\n", Environment.NewLine);
                var fileName = selectedFile.Name;
                // The whole file is read as text on a worker thread so a large file does not
                // freeze the window while it loads; the await resumes on the UI thread before the
                // dialog's text is set.
                string fileContent = await Task.Run(() => File.ReadAllText(selectedFile.FullName));

                textBlock.Text = string.Format(formatString, fileName, fileContent);
                // The dialog is reused from the progress display, so its text block is switched to
                // left alignment, which suits multi-line file content.
                progress.textblock_progressDone_text.TextAlignment = System.Windows.TextAlignment.Left;
                // ShowDialog blocks until the user closes the view.
                progress.ShowDialog();
            }
            else
            {
                var message = Application.Current.TryFindResource("SelectValidFile_Message") as string ?? "Please select a valid file.";
                var caption = App.AppName ?? "";
                App.MessageBoxHelper.Show(
                    message,
                    caption,
                    MessageBoxButton.OK,
                    MessageBoxImage.Information
                );
                return;
            }
        }

        private async Task AdmiFile_CopyFile()
        {
            TextBox focusedPathBox;
            DataGrid focusedListView;
            TextBox targetPathBox;

            // The target is always the opposite pane, so a copy or move from the left pane lands
            // in the folder shown in the right pane, and the reverse.
            if (AdmiFile_LeftListViewActive)
            {
                focusedPathBox = LeftPathBox;
                focusedListView = LeftFileDataGrid;
                targetPathBox = RightPathBox;
            }
            else
            {
                focusedPathBox = RightPathBox;
                focusedListView = RightFileDataGrid;
                targetPathBox = LeftPathBox;
            }

            if (focusedListView.SelectedItem is FileInfo selectedFile && !string.IsNullOrEmpty(focusedPathBox.Text))
            {
                var title = Application.Current.TryFindResource("CopyFileDialog_Title") as string ?? "Copying file '{0}'";
                // The rename dialog is prefilled with the current name, so accepting it unchanged
                // keeps the same file name in the target folder.
                var renameDialog = new RenameDialog(selectedFile.Name, string.Format(title, selectedFile.Name), _visibleData.Var_app_accent_color);

                // ShowDialog returns true only when the dialog was confirmed; cancel or close
                // returns false or null and the copy silently stops.
                if (renameDialog.ShowDialog() == true)
                {
                    string newName = renameDialog.NewName;
                    if (!string.IsNullOrWhiteSpace(newName))
                    {
                        // The destination is the text of the other pane's path box joined with the
                        // chosen name, e.g. "D:\Backup" and "report.txt" give
                        // "D:\Backup\report.txt".
                        string destinationPath = Path.Combine(targetPathBox.Text, newName);
                        try
                        {
                            // File.Copy is called without the overwrite flag, so an existing file
                            // of that name throws an IOException, which the catch below reports.
                            // Copying into the same folder under the same name also throws.
                            await Task.Run(() => File.Copy(selectedFile.FullName, destinationPath));
                            // Both panes are reloaded after the copy so each listing shows the new
                            // state; the target grid is found by comparing the target path box
                            // with LeftPathBox.
                            await LoadDirectoryAsync(focusedPathBox.Text, focusedListView, focusedPathBox);
                            await LoadDirectoryAsync(targetPathBox.Text, targetPathBox == LeftPathBox ? LeftFileDataGrid : RightFileDataGrid, targetPathBox);
                        }
                        catch (Exception ex)
                        {
                            App.LogMessage("[AdmiFile_CopyFile] ERROR while copying file: " + ex);

                            // The fallback text already holds a real line break; the Replace only
                            // matters for resource text that spells the break as backslash-n.
                            var message = (Application.Current.TryFindResource("Error_CopyFile") as string ?? "Error copying the file:\n{0}").Replace("\\n", Environment.NewLine);
                            var caption = App.AppName ?? "";
                            App.MessageBoxHelper.Show(
                                string.Format(message, ex.Message),
                                caption,
                                MessageBoxButton.OK,
                                MessageBoxImage.Error
                            );
                        }
                    }
                    else
                    {
                        var message = Application.Current.TryFindResource("InvalidName_CopyAborted") as string ?? "Invalid name. Copy operation aborted.";
                        var caption = App.AppName ?? "";
                        App.MessageBoxHelper.Show(
                            message,
                            caption,
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning
                        );
                    }
                }
            }
        }

        private async Task AdmiFile_MoveFile()
        {
            TextBox focusedPathBox;
            DataGrid focusedListView;
            TextBox targetPathBox;

            // Same pane selection as copying: the source is the focused pane and the target is the
            // other one.
            if (AdmiFile_LeftListViewActive)
            {
                focusedPathBox = LeftPathBox;
                focusedListView = LeftFileDataGrid;
                targetPathBox = RightPathBox;
            }
            else
            {
                focusedPathBox = RightPathBox;
                focusedListView = RightFileDataGrid;
                targetPathBox = LeftPathBox;
            }

            if (focusedListView.SelectedItem is FileInfo selectedFile && !string.IsNullOrEmpty(focusedPathBox.Text))
            {
                var title = Application.Current.TryFindResource("MoveFileDialog_Title") as string ?? "Moving file '{0}'";
                var renameDialog = new RenameDialog(selectedFile.Name, string.Format(title, selectedFile.Name), _visibleData.Var_app_accent_color);

                if (renameDialog.ShowDialog() == true)
                {
                    string newName = renameDialog.NewName;
                    // A blank or whitespace-only name is rejected with a warning instead of being
                    // joined to the target path.
                    if (!string.IsNullOrWhiteSpace(newName))
                    {
                        string destinationPath = Path.Combine(targetPathBox.Text, newName);
                        try
                        {
                            // File.Move leaves the source folder without the file. It throws if
                            // the destination already exists, and the catch reports that case.
                            await Task.Run(() => File.Move(selectedFile.FullName, destinationPath));
                            // The source pane must be reloaded too, because the moved file has
                            // left its folder.
                            await LoadDirectoryAsync(focusedPathBox.Text, focusedListView, focusedPathBox);
                            await LoadDirectoryAsync(targetPathBox.Text, targetPathBox == LeftPathBox ? LeftFileDataGrid : RightFileDataGrid, targetPathBox);
                        }
                        catch (Exception ex)
                        {
                            App.LogMessage("[AdmiFile_MoveFile] ERROR while moving file: " + ex);

                            var message = (Application.Current.TryFindResource("Error_MoveFile") as string ?? "Error moving the file:\n{0}").Replace("\\n", Environment.NewLine);
                            var caption = App.AppName ?? "";
                            App.MessageBoxHelper.Show(
                                string.Format(message, ex.Message),
                                caption,
                                MessageBoxButton.OK,
                                MessageBoxImage.Error
                            );
                        }
                    }
                    else
                    {
                        var message = Application.Current.TryFindResource("InvalidName_MoveFile_Cancelled") as string ?? "Invalid name. The move operation was cancelled.";
                        var caption = App.AppName ?? "";
                        App.MessageBoxHelper.Show(
                            message,
                            caption,
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning
                        );
                    }
                }
            }
        }

        private async void FileDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter is marked handled before anything else, so the DataGrid does not also run
                // its own Enter handling on the row.
                e.Handled = true;

                var dataGrid = sender as DataGrid;
                if (dataGrid != null)
                {
                    // Grid items are the FileSystemInfo objects that LoadDirectoryAsync puts in
                    // ItemsSource, so each row is either a DirectoryInfo or a FileInfo.
                    var selectedItem = dataGrid.SelectedItem as FileSystemInfo;
                    if (selectedItem != null)
                    {
                        if (selectedItem is DirectoryInfo directory)
                        {
                            // The pane is found by the grid's Name, so the grids must keep the
                            // names LeftFileDataGrid and RightFileDataGrid or every grid will be
                            // treated as the right one.
                            TextBox associatedPathBox = dataGrid.Name == "LeftFileDataGrid" ? LeftPathBox : RightPathBox;
                            await LoadDirectoryAsync(directory.FullName, dataGrid, associatedPathBox);
                        }
                        else if (selectedItem is FileInfo file)
                        {
                            try
                            {
                                // With UseShellExecute set, the operating system opens the file
                                // with the program associated with its type instead of trying to
                                // run it as an executable.
                                Process.Start(new ProcessStartInfo(file.FullName) { UseShellExecute = true });
                            }
                            catch (Exception ex)
                            {
                                App.LogMessage("[FileDataGrid_PreviewKeyDown] ERROR while opening file: " + ex);

                                var message = Application.Current.TryFindResource("FileOpen_Error") as string ?? "Could not open file: {0}";
                                var caption = App.AppName ?? "";
                                App.MessageBoxHelper.Show(
                                    string.Format(message, ex.Message),
                                    caption,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error
                                );
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A synthetic Enter key event is built from the grid's presentation source and the click's
        /// timestamp and passed straight to the key handler. Marking that event handled does not
        /// mark the mouse event.
        /// </summary>
        private void FileDataGrid_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click does what Enter does: open the selected folder in the grid or the
            // selected file with its program.
            FileDataGrid_PreviewKeyDown(sender, new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual((Visual)sender), e.Timestamp, Key.Enter));
        }

        private async void PathBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter loads the typed path into the grid of the same side.
            if (e.Key == Key.Enter && sender is TextBox box)
            {
                // The path box is the only input here; if the typed path cannot be read,
                // LoadDirectoryAsync shows the error and leaves the grid as it was.
                await LoadDirectoryAsync(box.Text, sender == LeftPathBox ? LeftFileDataGrid : RightFileDataGrid, box);
            }
        }

        /// <summary>
        /// Two-pane keyboard commands on the active pane: F3 view, F5 copy, F6 move, F8/Delete
        /// delete, F2 rename.
        /// </summary>
        private async void AdmiFile_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys without a case pass through with Handled left false, so the controls still
            // receive them.
            switch (e.Key)
            {
                case Key.F3:
                    e.Handled = true;
                    await AdmiFile_ShowFile();
                    break;
                case Key.F5:
                    e.Handled = true;
                    await AdmiFile_CopyFile();
                    break;
                case Key.F6:
                    e.Handled = true;
                    await AdmiFile_MoveFile();
                    break;
                case Key.F8:
                case Key.Delete:
                    e.Handled = true;
                    // The delete and rename handlers are called directly with the key event args;
                    // they ignore both arguments and act on the focused pane.
                    DeleteButton_Click(sender, e);
                    break;
                case Key.F2:
                    e.Handled = true;
                    RenameButton_Click(sender, e);
                    break;
            }
        }

        // Buttons beginning
        private async void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            // The copy button and F5 share AdmiFile_CopyFile, so both take the focused pane as
            // source.
            await AdmiFile_CopyFile();
        }

        private async void MoveButton_Click(object sender, RoutedEventArgs e)
        {
            // The move button and F6 share AdmiFile_MoveFile.
            await AdmiFile_MoveFile();
        }

        private async void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            TextBox focusedPathBox;
            DataGrid focusedListView;

            if (AdmiFile_LeftListViewActive)
            {
                focusedPathBox = LeftPathBox;
                focusedListView = LeftFileDataGrid;
            }
            else
            {
                focusedPathBox = RightPathBox;
                focusedListView = RightFileDataGrid;
            }

            // Unlike view, copy and move, delete accepts files and folders alike, and it does not
            // check the path box.
            if (focusedListView.SelectedItem is FileSystemInfo selectedItem)
            {
                try
                {
                    bool canContinue = false;

                    // In expert mode no confirmation is asked and deletion starts at once;
                    // otherwise only a Yes answer lets it continue.
                    if (!IniFileHandler.var_expertMode_enabled)
                    {
                        // The placeholder {0} receives the item name, and the backslash-n pairs
                        // become line breaks so the warning stands on its own paragraph.
                        string message = (Application.Current.TryFindResource("DeleteFile_ConfirmMessage") as string ?? "Do you really want to delete the file {0}?\\n\\nNote: The file cannot be restored!").Replace("\\n", Environment.NewLine);
                        string caption = App.AppName ?? "";
                        var result = App.MessageBoxHelper.Show(
                            string.Format(message, selectedItem.Name),
                            caption,
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Question
                        );

                        if (result == MessageBoxResult.Yes)
                            canContinue = true;
                    }
                    else
                        canContinue = true;

                    if (canContinue)
                    {
                        if (selectedItem is FileInfo file)
                        {
                            await Task.Run(() => file.Delete());
                        }
                        else if (selectedItem is DirectoryInfo directory)
                        {
                            // The true argument deletes the folder with everything inside it, not
                            // only an empty folder.
                            await Task.Run(() => directory.Delete(true));
                        }

                        // Only the source pane is reloaded; if the other pane shows the same
                        // folder, it keeps the stale listing until it is reloaded.
                        await LoadDirectoryAsync(focusedPathBox.Text, focusedListView, focusedPathBox);
                    }
                }
                catch (Exception ex)
                {
                    App.LogMessage("[DeleteButton_Click] ERROR while deleting file: " + ex);

                    var message = (Application.Current.TryFindResource("Error_DeleteFile") as string ?? "Error deleting file:\n{0}").Replace("\\n", Environment.NewLine);
                    var caption = App.AppName ?? "";
                    App.MessageBoxHelper.Show(
                        string.Format(message, ex.Message),
                        caption,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                    );
                }
            }
        }

        private async void RenameButton_Click(object sender, RoutedEventArgs e)
        {
            TextBox focusedPathBox;
            DataGrid focusedListView;

            if (AdmiFile_LeftListViewActive)
            {
                focusedPathBox = LeftPathBox;
                focusedListView = LeftFileDataGrid;
            }
            else
            {
                focusedPathBox = RightPathBox;
                focusedListView = RightFileDataGrid;
            }

            // Renaming works on files and folders; the new name stays in the item's own folder
            // rather than the other pane.
            if (focusedListView.SelectedItem is FileSystemInfo selectedItem)
            {
                var dialogTitle = Application.Current.TryFindResource("RenameFile_DialogTitle") as string ?? "Renaming file '{0}'";
                var renameDialog = new RenameDialog(selectedItem.Name, string.Format(dialogTitle, selectedItem.Name), _visibleData.Var_app_accent_color);

                if (renameDialog.ShowDialog() == true)
                {
                    string newName = renameDialog.NewName;
                    if (!string.IsNullOrWhiteSpace(newName))
                    {
                        // The parent folder comes from the item's full path, e.g. "C:\Data\a.txt"
                        // gives "C:\Data", so only the last name part changes.
                        string directoryPath = Path.GetDirectoryName(selectedItem.FullName);
                        string newPath = Path.Combine(directoryPath, newName);

                        try
                        {
                            if (selectedItem is FileInfo file)
                            {
                                // MoveTo within the same folder is a rename; it throws if an entry
                                // with the new name already exists, which the catch reports.
                                await Task.Run(() => file.MoveTo(newPath));
                            }
                            else if (selectedItem is DirectoryInfo directory)
                            {
                                await Task.Run(() => directory.MoveTo(newPath));
                            }
                            await LoadDirectoryAsync(focusedPathBox.Text, focusedListView, focusedPathBox);
                        }
                        catch (Exception ex)
                        {
                            App.LogMessage("[RenameButton_Click] ERROR while renaming file: " + ex);

                            var message = (Application.Current.TryFindResource("Error_RenameFile") as string ?? "Error renaming file:\n{0}").Replace("\\n", Environment.NewLine);
                            var caption = App.AppName ?? "";
                            App.MessageBoxHelper.Show(
                                string.Format(message, ex.Message),
                                caption,
                                MessageBoxButton.OK,
                                MessageBoxImage.Error
                            );
                        }
                    }
                }
            }
        }
        // Buttons end

        private async void AdmiFile_button_leftpath_up_Click(object sender, RoutedEventArgs e)
        {
            if (LeftPathBox != null)
            {
                // GetParent returns null for a root such as "C:\", which leads to the "no parent
                // directory" message instead of a reload.
                string? parentDirectory = Directory.GetParent(LeftPathBox.Text)?.FullName;
                if (parentDirectory != null)
                {
                    await LoadDirectoryAsync(parentDirectory, LeftFileDataGrid, LeftPathBox);
                }
                else
                {
                    var message = Application.Current.TryFindResource("NoParentDirectory_Message") as string ?? "No parent directory available.";
                    var caption = App.AppName ?? "";
                    App.MessageBoxHelper.Show(
                        message,
                        caption,
                        MessageBoxButton.OK,
                        MessageBoxImage.Information
                    );
                }
            }
            else
            {
                var message = Application.Current.TryFindResource("NoPageSelected_Message") as string ?? "No page selected.";
                var caption = App.AppName ?? "";
                App.MessageBoxHelper.Show(
                    message,
                    caption,
                    MessageBoxButton.OK,
                    MessageBoxImage.Information
                );
            }
        }

        private async void AdmiFile_button_rightpath_up_Click(object sender, RoutedEventArgs e)
        {
            if (RightPathBox != null)
            {
                // Same as the left button, but on the right pane.
                string? parentDirectory = Directory.GetParent(RightPathBox.Text)?.FullName;
                if (parentDirectory != null)
                {
                    await LoadDirectoryAsync(parentDirectory, RightFileDataGrid, RightPathBox);
                }
                else
                {
                    var message = Application.Current.TryFindResource("NoParentDirectory_Message") as string ?? "No parent directory available.";
                    var caption = App.AppName ?? "";
                    App.MessageBoxHelper.Show(
                        message,
                        caption,
                        MessageBoxButton.OK,
                        MessageBoxImage.Information
                    );
                }
            }
            else
            {
                var message = Application.Current.TryFindResource("NoPageSelected_Message") as string ?? "No page selected.";
                var caption = App.AppName ?? "";
                App.MessageBoxHelper.Show(
                    message,
                    caption,
                    MessageBoxButton.OK,
                    MessageBoxImage.Information
                );
            }
        }

        /// <summary>
        /// Focus inside a pane marks it as the active source for all pane commands.
        /// </summary>
        private void LeftFileDataGrid_GotFocus(object sender, RoutedEventArgs e)
        {
            AdmiFile_LeftListViewActive = true;
        }

        private void RightFileDataGrid_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus in the right grid makes it the source and the left pane the target.
            AdmiFile_LeftListViewActive = false;
        }

        // Set while the drive combo boxes are being filled
        private bool AdmiFile_IsInitializingDrives = false;

        // Shows the folders, then the files of path in grid and the path in pathBox; callable from any thread
        private async Task LoadDirectoryAsync(string? path, DataGrid grid, TextBox pathBox)
        {
            try
            {
                // Reading the folder runs on a worker thread so slow or network drives do not
                // block the window. Folders are added before files, and within each group the
                // order is that returned by the file system.
                List<FileSystemInfo> entries = await Task.Run(() =>
                {
                    // A null path makes the DirectoryInfo constructor throw; the exception lands
                    // in the catch below like any other read failure.
                    var directory = new DirectoryInfo(path!);
                    var items = new List<FileSystemInfo>(directory.GetDirectories());
                    items.AddRange(directory.GetFiles());
                    return items;
                });

                // The grid and path box are updated together and only after a successful read. On
                // failure both keep their old contents, so a mistyped path stays in the box.
                await Dispatcher.InvokeAsync(() =>
                {
                    grid.ItemsSource = entries;
                    pathBox.Text = path;
                });
            }
            catch (Exception ex)
            {
                App.LogMessage("[LoadDirectoryAsync] ERROR while loading directory " + path + ": " + ex);

                var message = Application.Current.TryFindResource("LoadDirectoryError_Message") as string ?? "Error loading directory: {0}";
                // The message box is shown through the dispatcher so it runs on the UI thread even
                // when this method continues on a worker thread.
                await Dispatcher.InvokeAsync(() => App.MessageBoxHelper.Show(
                    string.Format(message, ex.Message),
                    App.AppName ?? "",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                ));
            }
        }

        // Saves both pane paths to the settings file
        private void AdmiFile_SaveCurrentPathsToIniFile()
        {
            // The in-memory settings values are updated first and then written to the settings
            // file, so later reads of these values match what is on disk.
            IniFileHandler.Var_AdmiFile_LeftBoxPath = LeftPathBox.Text;
            IniFileHandler.Var_AdmiFile_RightBoxPath = RightPathBox.Text;
            IniFileHandler.WriteIntoSettingsIni("AdmiFile_LeftBoxPath", IniFileHandler.Var_AdmiFile_LeftBoxPath);
            IniFileHandler.WriteIntoSettingsIni("AdmiFile_RightBoxPath", IniFileHandler.Var_AdmiFile_RightBoxPath);
            App.LogMessage("[AdmiFile_SaveCurrentPathsToIniFile] Saved paths " + LeftPathBox.Text + " and " + RightPathBox.Text);
        }

        private void AdmiFile_LoadDrives()
        {
            try
            {
                // The flag is raised before the ComboBox items and selections change, so the
                // SelectionChanged handlers return early instead of loading a drive root during
                // setup.
                AdmiFile_IsInitializingDrives = true;

                var drives = DriveInfo.GetDrives();

                var driveItems = new List<string>();
                foreach (var drive in drives)
                {
                    // Only a ready drive can report its label; drives that are not ready, such as
                    // an empty card reader, or drives without a label show just their name, e.g.
                    // "C:\ (System)" against "E:\".
                    if (drive.IsReady && !string.IsNullOrEmpty(drive.VolumeLabel))
                    {
                        driveItems.Add($"{drive.Name} ({drive.VolumeLabel})");
                    }
                    else
                    {
                        driveItems.Add(drive.Name);
                    }
                }

                // Both ComboBoxes share the same list instance.
                LeftDriveComboBox.ItemsSource = driveItems;
                RightDriveComboBox.ItemsSource = driveItems;

                if (driveItems.Count > 0)
                {
                    // The first drive is preselected in both boxes; because the flag is still set,
                    // neither pane is loaded by this selection.
                    LeftDriveComboBox.SelectedIndex = 0;
                    RightDriveComboBox.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                App.LogMessage("[AdmiFile_LoadDrives] ERROR while loading drives: " + ex);

                var message = Application.Current.TryFindResource("LoadDrivesError_Message") as string ?? "Error loading drives: {0}";
                var caption = App.AppName ?? "";
                App.MessageBoxHelper.Show(
                    string.Format(message, ex.Message),
                    caption,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
            finally
            {
                // The flag is cleared in finally so a failure while listing drives cannot leave
                // the SelectionChanged handlers disabled for good.
                AdmiFile_IsInitializingDrives = false;
            }
        }

        private async void LeftDriveComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (AdmiFile_IsInitializingDrives)
                return;

            if (LeftDriveComboBox.SelectedItem is string selectedDrive)
            {
                // The root is the text up to the first space, so "C:\ (System)" gives "C:\" and a
                // plain "E:\" stays unchanged.
                var rootPath = selectedDrive.Split(' ')[0];
                await LoadDirectoryAsync(rootPath, LeftFileDataGrid, LeftPathBox);
            }
        }

        private async void RightDriveComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (AdmiFile_IsInitializingDrives)
                return;

            if (RightDriveComboBox.SelectedItem is string selectedDrive)
            {
                // Same root extraction as the left box, loaded into the right pane.
                var rootPath = selectedDrive.Split(' ')[0];
                await LoadDirectoryAsync(rootPath, RightFileDataGrid, RightPathBox);
            }
        }

        private void ShowAdmiBotButton_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled while the popup is open so it cannot be opened twice;
            // AdmiBotPopup_Closed re-enables it and resets the Tag.
            ShowAdmiBotButton.Tag = "Active";
            ShowAdmiBotButton.IsEnabled = false;
            AdmiBotPopup.IsOpen = true;

            App.LogMessage("[AdmiBot] Opened AdmiBotPopup");

            // The welcome text is added only when the chat is empty, so reopening the popup keeps
            // the earlier conversation.
            CheckAndDisplayWelcomeMessage();

            UserInput.Focus();
        }

        private void AdmiBotPopup_Closed(object sender, EventArgs e)
        {
            ShowAdmiBotButton.IsEnabled = true;
            ShowAdmiBotButton.Tag = "Inactive";

            App.LogMessage("[AdmiBot] Closed AdmiBotPopup");
        }

        private void ClearAdmiBotOutput_Click(object sender, RoutedEventArgs e)
        {
            App.LogMessage("[AdmiBot] Button ClearAdmiBotOutput_Click clicked");

            // Emptying the chat document means the next opening of the popup shows the welcome
            // text again.
            ChatOutput.Document.Blocks.Clear();
            UserInput.Clear();
            SendButton.IsEnabled = false;
            inputHistory.Clear();
            // An index of -1 means no history entry is shown; the arrow keys in UserInput_KeyDown
            // start from this state.
            inputHistoryIndex = -1;
        }

        // AdmiBot "typing" animation: timer and current number of dots
        private DispatcherTimer? loadingTimer;
        /// <summary>
        /// Cycles 0 to 3 on each tick. It is not reset when the animation stops, so the next
        /// animation continues from the last count.
        /// </summary>
        private int dotCount = 0;

        private void StartLoadingAnimation()
        {
            // A new timer is created on each start and each tick comes every half second;
            // StopLoadingAnimation stops it and drops the reference.
            loadingTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(500)
            };
            loadingTimer.Tick += LoadingTimer_Tick;
            loadingTimer.Start();
        }

        private void LoadingTimer_Tick(object? sender, EventArgs e)
        {
            // The count goes 1, 2, 3, 0, so the input box shows one, two and three dots separated
            // by spaces and then an empty box before repeating.
            dotCount = (dotCount + 1) % 4;
            UserInput.Text = string.Join(" ", new string('⬤', dotCount).ToCharArray());
        }

        private void StopLoadingAnimation()
        {
            if (loadingTimer != null)
            {
                loadingTimer.Stop();
                // Setting the timer to null before clearing the box lets UserInput_TextChanged
                // react to the cleared text again, which disables the Send button for the empty
                // box.
                loadingTimer = null;
                UserInput.Clear();
            }
        }

        private void UserInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            // While the timer runs, the dots written into the box would enable the Send button, so
            // the button state is only updated when no animation is active.
            if (loadingTimer == null)
            {
                SendButton.IsEnabled = !string.IsNullOrWhiteSpace(UserInput.Text);
            }
        }

        private void UserInput_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && !string.IsNullOrWhiteSpace(UserInput.Text))
            {
                e.Handled = true;
                // Enter with an empty or blank box is ignored, so nothing is sent.
                SendButton_Click(sender, e);
            }

            if (e.Key == Key.Up)
            {
                // History is kept newest first because SendButton_Click inserts at position 0, and
                // the entry shown is inputHistory[Count - 1 - inputHistoryIndex].
                if (inputHistory.Count == 0)
                    return;

                if (inputHistoryIndex == -1)
                {
                    // The first Up press sets the index to Count - 1, which shows entry 0, the
                    // newest line. Each further Up lowers the index and goes one line older,
                    // stopping at the oldest.
                    inputHistoryIndex = inputHistory.Count - 1;
                }
                else if (inputHistoryIndex > 0)
                {
                    inputHistoryIndex--;
                }

                UserInput.Text = inputHistory[inputHistory.Count - 1 - inputHistoryIndex];
                // The caret is placed at the end of the recalled text so the user can keep typing
                // after it.
                UserInput.SelectionStart = UserInput.Text.Length;
                UserInput.Focus();
            }
            else if (e.Key == Key.Down)
            {
                // Down raises the index and goes one line newer; from the newest entry it clears
                // the box and returns to index -1. From -1 with a non-empty history it goes to
                // index 0, which shows the oldest line.
                if (inputHistoryIndex < inputHistory.Count - 1)
                {
                    inputHistoryIndex++;
                    UserInput.Text = inputHistory[inputHistory.Count - 1 - inputHistoryIndex];
                    UserInput.SelectionStart = UserInput.Text.Length;
                    UserInput.Focus();
                }
                else
                {
                    inputHistoryIndex = -1;
                    UserInput.Clear();
                    SendButton.IsEnabled = false;
                }
            }
        }

        private void CheckAndDisplayWelcomeMessage()
        {
            var range = new TextRange(ChatOutput.Document.ContentStart, ChatOutput.Document.ContentEnd);

            // Only whitespace counts as empty, because the FlowDocument text of an empty chat can
            // still hold line break characters.
            if (string.IsNullOrEmpty(range.Text.Trim()))
            {
                var welcomeMessage = new FlowDocument();
                var welcomeParagraph = new Paragraph();

                string part1 = ((string?)Application.Current.TryFindResource("Welcome_Message") ?? "Welcome to AdmiBot!").Replace("\\n", Environment.NewLine);
                string part2 = ((string?)Application.Current.TryFindResource("Welcome_Notice") ?? "Note: This chatbot uses neither AI nor a language model (LLM). Answers are based solely on predefined regex matches.\\nAdmiBot may make mistakes!\\n\\n").Replace("\\n", Environment.NewLine);
                string part3 = ((string?)Application.Current.TryFindResource("Welcome_Help") ?? "Start for example with \"What can you do?\"").Replace("\\n", Environment.NewLine);

                var boldRun = new Run(part1)
                {
                    FontWeight = FontWeights.Bold
                };
                welcomeParagraph.Inlines.Add(boldRun);

                welcomeParagraph.Inlines.Add(new LineBreak());

                // The warning colour is a colour string converted to a brush, so it must be in a
                // format BrushConverter understands, such as a hex value or a colour name.
                var warningRun = new Run(part2)
                {
                    Foreground = (Brush)new BrushConverter().ConvertFromString(Var_pcusage_colour_warning)
                };
                welcomeParagraph.Inlines.Add(warningRun);

                var normalRun = new Run(part3);
                welcomeParagraph.Inlines.Add(normalRun);

                welcomeMessage.Blocks.Add(welcomeParagraph);

                // The whole document is replaced instead of a block being added, which is only
                // done when the chat was empty.
                ChatOutput.Document = welcomeMessage;
            }
        }

        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            // Both inputs stay disabled until ProcessUserInput has posted its reply and re-enabled
            // the box.
            SendButton.IsEnabled = false;
            UserInput.IsEnabled = false;

            string userInput = UserInput.Text.Trim();
            if (!string.IsNullOrEmpty(userInput))
            {
                // The trimmed line goes to the front of the history and any history browsing is
                // reset, so the next Up press shows this line.
                inputHistory.Insert(0, userInput);
                inputHistoryIndex = -1;

                AppendUserInput(userInput);
                // ProcessUserInput returns at its first await, so StartLoadingAnimation below runs
                // before the reply is written.
                ProcessUserInput(userInput);
            }

            StartLoadingAnimation();
        }

        // Adds the user's line to the chat
        private void AppendUserInput(string userInput)
        {
            var paragraph = new Paragraph();
            paragraph.Inlines.Add(new Run((Application.Current.TryFindResource("AdmiBot_UserPrefix") as string ?? "You") + ": ") { FontWeight = FontWeights.Bold });
            paragraph.Inlines.Add(new Run(userInput));
            // Adding a paragraph to the existing document keeps the earlier chat, and ScrollToEnd
            // shows the newest line.
            ChatOutput.Document.Blocks.Add(paragraph);
            ChatOutput.ScrollToEnd();
        }

        // Answers from predefined regex matches only. The short wait lets the caller start the typing animation first.
        private async void ProcessUserInput(string userInput)
        {
            // The delay lets the dot animation run for a moment before the answer appears.
            await Task.Delay(800);

            // Every test is case-insensitive and looks anywhere in the line, so "HELP me" matches
            // as well.
            bool Matches(string pattern) => System.Text.RegularExpressions.Regex.IsMatch(userInput, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            string reply;
            // The tests run in order and the first match wins. For example, "Hello, what time is
            // it?" gets the greeting because the hello pattern is checked before the time pattern.
            if (Matches(@"what can you do|\bhelp\b"))
            {
                reply = (Application.Current.TryFindResource("AdmiBot_Reply_Capabilities") as string ?? "I can tell you the time, the date, the name of this PC, your user name and the Windows version.\\nAsk for example \"What time is it?\"").Replace("\\n", Environment.NewLine);
            }
            else if (Matches(@"\b(hi|hello|hey)\b"))
            {
                reply = Application.Current.TryFindResource("AdmiBot_Reply_Hello") as string ?? "Hello! How can I help you?";
            }
            else if (Matches(@"\btime\b|\bclock\b"))
            {
                // The time uses a 24-hour clock with hours and minutes, e.g. 14:05 for five past
                // two in the afternoon.
                reply = string.Format(Application.Current.TryFindResource("AdmiBot_Reply_Time") as string ?? "It is {0}.", DateTime.Now.ToString("HH:mm"));
            }
            else if (Matches(@"\b(date|today|day)\b"))
            {
                // The date is written as a two-digit day, two-digit month and four-digit year
                // separated by dots; "today" and "day" also lead here.
                reply = string.Format(Application.Current.TryFindResource("AdmiBot_Reply_Date") as string ?? "Today is {0}.", DateTime.Now.ToString("dd.MM.yyyy"));
            }
            else if (Matches(@"host ?name|pc ?name|computer ?name|name of (this|my) (pc|computer)"))
            {
                // The optional space in patterns such as "host ?name" accepts both "hostname" and
                // "host name".
                reply = string.Format(Application.Current.TryFindResource("AdmiBot_Reply_Hostname") as string ?? "This PC is called {0}.", Hostname);
            }
            else if (Matches(@"user ?name|who am i"))
            {
                reply = string.Format(Application.Current.TryFindResource("AdmiBot_Reply_Username") as string ?? "You are signed in as {0}.", Username);
            }
            else if (Matches(@"windows|\bos\b|version"))
            {
                // Any mention of "windows" or "version", or "os" as a separate word, gives the
                // version answer, unless an earlier pattern matched first.
                reply = string.Format(Application.Current.TryFindResource("AdmiBot_Reply_WindowsVersion") as string ?? "This PC runs {0} (build {1}).", App.Instance.Var_WindowsVersionName, App.Instance.Var_WindowsVersionBuild);
            }
            else if (Matches(@"\bthanks?\b|thank you"))
            {
                reply = Application.Current.TryFindResource("AdmiBot_Reply_Thanks") as string ?? "You're welcome!";
            }
            else
            {
                // Lines that match none of the patterns get the fallback reply, which points back
                // to the help question.
                reply = Application.Current.TryFindResource("AdmiBot_Reply_Unknown") as string ?? "Sorry, I did not understand that. Try \"What can you do?\"";
            }

            App.LogMessage("[AdmiBot] Replied to user input");

            var paragraph = new Paragraph();
            // The bot's prefix uses the app accent colour and the user's prefix does not, so the
            // two speakers can be told apart.
            paragraph.Inlines.Add(new Run("AdmiBot: ") { FontWeight = FontWeights.Bold, Foreground = _visibleData.Var_app_accent_color });
            paragraph.Inlines.Add(new Run(reply));
            ChatOutput.Document.Blocks.Add(paragraph);
            ChatOutput.ScrollToEnd();

            // The Send button follows the typed text again (UserInput_TextChanged) once the animation is stopped
            StopLoadingAnimation();
            // The box is re-enabled only after the animation has stopped and cleared it, so the
            // dots never remain as input text.
            UserInput.IsEnabled = true;
            UserInput.Focus();
        }
    }
}
