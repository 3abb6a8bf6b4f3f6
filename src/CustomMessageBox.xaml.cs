/*
 * Reusable message window whose XAML buttons route to the handlers here. They can close it,
 * restart the application, or pass a bulk removal on to the MainWindow supplied at construction.
 */
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FileConverter
{
    /// <summary>
    /// Interaction logic for CustomMessageBox.xaml
    /// </summary>
    public partial class CustomMessageBox : Window
    {
        private MainWindow _mainWindow;

        /// <summary>
        /// The window is optional. Only the two remove handlers use it, so they need a box
        /// constructed with one.
        /// </summary>
        public CustomMessageBox(MainWindow mainWindow = null)
        {
            InitializeComponent();
            if (mainWindow != null)
            {
                _mainWindow = mainWindow;
            }
        }
        
        /// <summary>
        /// Pressing the left button anywhere on the window starts a drag, so the whole body acts as
        /// a move handle.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }
        
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        
        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            // Launches a new process from the entry assembly's location, then shuts this one down,
            // which restarts the application.
            Process.Start(Assembly.GetEntryAssembly().Location);
            App.Current.Shutdown();
        }
        
        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void RemoveAllButton_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow.RemoveAll(sender, e);
            Close();
        }

        private void RemoveCompletedButton_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow.RemoveCompleted(sender, e);
            Close();
        }

        private void CloseMessageBox(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
