/*
 * Main window that holds the files to convert and handles its buttons. Files are added by
 * AddFiles, removed by RemoveCompleted or RemoveAll, and converted one after another by
 * ConvertFiles through FileInput.Convert. After each change the window assigns a fresh copy of
 * FileList as DataContext, so bindings pick up the new contents and Status values.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;

namespace FileConverter
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContext = FileList.ToList();
        }
        /// <summary>
        /// This is the owning collection, and DataContext only ever holds copies of it, so edits
        /// must be made here and followed by a new copy.
        /// </summary>
        public ObservableCollection<FileInput> FileList { get; } = new ObservableCollection<FileInput>();

        private void AddFiles(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog { Multiselect = true };
            if (fileDialog.ShowDialog() != true) return;

            foreach (string path in fileDialog.FileNames)
            {
                // Files with unsupported extensions come back null and are skipped without any
                // message.
                FileInput file = FileInput.FromPath(path);
                if (file != null)
                {
                    FileList.Add(file);
                }
            }
            DataContext = FileList.ToList();
        }

        private void OpenSettings(object sender, RoutedEventArgs e)
        {
            // The settings window receives the live collection rather than a copy.
            GlobalSettingsWindow settingsWindow = new GlobalSettingsWindow(FileList);
            settingsWindow.Owner = this;
            settingsWindow.ShowDialog();
        }

        private void RemoveFiles(object sender, RoutedEventArgs e)
        {
            // Of the message box buttons, only the Completed and All choices are left visible.
            CustomMessageBox messageWindow = new CustomMessageBox(this);
            messageWindow.OkButton.Visibility = Visibility.Hidden;
            messageWindow.YesButton.Visibility = Visibility.Hidden;
            messageWindow.NoButton.Visibility = Visibility.Hidden;
            messageWindow.CompletedButton.Visibility = Visibility.Visible;
            messageWindow.AllButton.Visibility = Visibility.Visible;
            messageWindow.MessageBoxMessage.Text = "Remove the completed files or all of them?";
            messageWindow.ShowDialog();
        }

        public void RemoveCompleted(object sender, RoutedEventArgs e)
        {
            // The matches are copied to a list first because removing items from a collection
            // while enumerating it throws.
            foreach (FileInput file in FileList.Where(file => file.Status == "Completed").ToList())
            {
                FileList.Remove(file);
            }
            DataContext = FileList.ToList();
        }

        public void RemoveAll(object sender, RoutedEventArgs e)
        {
            FileList.Clear();
            DataContext = FileList.ToList();
        }

        private async void ConvertFiles(object sender, RoutedEventArgs e)
        {
            string converterPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FileConverter", "ffm.exe");
            if (!File.Exists(converterPath))
            {
                CustomMessageBox messageWindow = new CustomMessageBox(this);
                messageWindow.OkButton.Visibility = Visibility.Hidden;
                messageWindow.MessageBoxMessage.Text = "ffm.exe was not found." + Environment.NewLine
                    + "Restart the program to download it again?";
                messageWindow.ShowDialog();
                return;
            }

            // Disabling the button stops a second run from starting while this one is still
            // awaiting.
            ConvertButton.IsEnabled = false;
            // Disabled and already completed files are skipped, so pressing Convert again retries
            // only pending and failed ones.
            foreach (FileInput file in FileList.Where(file => file.Enabled && file.Status != "Completed").ToList())
            {
                // Each conversion runs on a pool thread because Convert blocks until the process
                // exits; awaiting it keeps the window responsive and converts the files one at a
                // time.
                await Task.Run(() => file.Convert(converterPath));
                DataContext = FileList.ToList();
            }
            ConvertButton.IsEnabled = true;
        }
    }
}
