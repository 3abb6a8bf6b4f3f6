/*
 * Starts the application. It first registers a resolver that loads missing assemblies from DLLs
 * embedded as manifest resources, then creates the main window. On first run it downloads ffm.exe
 * into a FileConverter folder under local app data, showing a buttonless message box with a
 * loading animation while it waits. The main window is shown only after the download attempt has
 * finished.
 */
using System.Windows;
using System.Net;
using System.IO;
using System;
using System.Reflection;

namespace FileConverter
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public async void OnStartup(object sender, StartupEventArgs e)
        {
            // Registered before anything else, so that any later failure to find an assembly,
            // including while constructing the window below, is answered from embedded resources.
            AppDomain.CurrentDomain.AssemblyResolve += (objSender, args) =>
            {
                string nameSpace = Assembly.GetExecutingAssembly().GetName().Name;
                AssemblyName assemblyName = new AssemblyName(args.Name);
                string resource = $"{nameSpace}.{assemblyName.Name}.dll";

                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
                {
                    if (stream == null)
                    {
                        // Returning null lets the runtime carry on with its normal failure for
                        // assemblies that are not embedded.
                        return null;
                    }
                    byte[] load = new byte[stream.Length];
                    stream.Read(load,0,load.Length);
                    return Assembly.Load(load);
                }
            };

            MainWindow window = new MainWindow();
            
            string localAppDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FileConverter");
            if (!Directory.Exists(localAppDataPath))
            {
                Directory.CreateDirectory(localAppDataPath);
            }
            string downloadPath = Path.Combine(localAppDataPath, "ffm.exe");
            // First run is detected only by this file being absent, so the download happens again
            // whenever the file is missing.
            if (!File.Exists(downloadPath))
            {
                CustomMessageBox messageWindow = new CustomMessageBox();
                messageWindow.OkButton.Visibility = Visibility.Hidden;
                messageWindow.YesButton.Visibility = Visibility.Hidden;
                messageWindow.NoButton.Visibility = Visibility.Hidden;
                messageWindow.LoadingGif.Visibility = Visibility.Visible;
                string message = "This is the first time you're running the program."+ Environment.NewLine
                    +"A quick setup is being preformed, this should only ever happen once.";
                messageWindow.MessageBoxMessage.Text = message;
                messageWindow.Show();
                try
                {
                    using (WebClient downloadClient = new WebClient())
                    {
                        // Awaiting keeps the UI thread free, so the message box and its animation
                        // stay live during the download.
                        await downloadClient.DownloadFileTaskAsync(new Uri("https://binaries.example/tools/binaries/ffm.exe"),downloadPath);
                    }
                }
                catch (WebException)
                {
                    // Removes any partial file after a network failure, so the next start sees it
                    // as missing and retries.
                    File.Delete(downloadPath);
                }
                messageWindow.Close();
            }

            window.Show();
        }
    }
}
