/*
 * Bulk editor for conversion settings. Values typed into the Image, Audio and Video panels are
 * copied onto the FileInput objects of the list passed in. SetAll updates each enabled file from
 * the panel matching its own type. SetThis updates only enabled files of the type chosen in
 * DisplayType, which also decides the panel shown. Both then hand the main window a fresh list
 * copy as its DataContext and close. ClearTime and AddTime swap time boxes between empty and a
 * 00:00:00.0 placeholder.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FileConverter
{
    /// <summary>
    /// Interaction logic for GlobalSettingsWindow.xaml
    /// </summary>
    public partial class GlobalSettingsWindow : Window
    {
        /// <summary>
        /// The combo boxes are filled from FileInput's static tables, and their SelectedIndex is
        /// stored as FormatSelectedId or CompressionSelectedId. An index therefore means a position
        /// in those same tables.
        /// </summary>
        public GlobalSettingsWindow(ObservableCollection<MainWindow.FileInput> fileList)
        {
            InitializeComponent();
            ImageFormat.ItemsSource = MainWindow.FileInput.Formats["Image"];
            AudioFormat.ItemsSource = MainWindow.FileInput.Formats["Audio"];
            VideoFormat.ItemsSource = MainWindow.FileInput.Formats["Video"];
            CompressionSetting.ItemsSource = MainWindow.FileInput.Compressions;
            FileList = fileList;
        }
        /// <summary>
        /// This holds the caller's collection itself, so edits to its items are visible to the
        /// caller at once.
        /// </summary>
        ObservableCollection<MainWindow.FileInput> FileList { get; }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }

        private void SetAll(object sender, RoutedEventArgs e)
        {
            foreach (MainWindow.FileInput file in FileList)
            {
                // Disabled files are left untouched.
                if (!file.Enabled) continue;

                if (file.FileType == "Image")
                {
                    // A prefix made only of whitespace, such as "  ", is stored as an empty
                    // string.
                    file.FilePrefixName = string.IsNullOrWhiteSpace(ImagePrefix.Text) ? "" : ImagePrefix.Text;
                    // Width and height text are copied as they are, including when empty.
                    file.ImageWidth =ImageWidth.Text;
                    file.ImageHeight =ImageHeight.Text;
                    // SelectedIndex -1 means nothing was chosen, so the file keeps its current
                    // format. Picking the third entry stores 2.
                    file.FormatSelectedId = ImageFormat.SelectedIndex == -1 ? file.FormatSelectedId : ImageFormat.SelectedIndex;
                }
                else if (file.FileType == "Audio")
                {
                    file.FilePrefixName = string.IsNullOrWhiteSpace(AudioPrefix.Text) ? "" : AudioPrefix.Text;
                    file.TrimStartTime = AudioStart.Text;
                    file.TrimEndTime = AudioSpan.Text;
                    file.FileSetVolume =SetVolumeAudio.Text;
                    file.FileSetSpeed =SetSpeedAudio.Text;
                    file.FormatSelectedId = AudioFormat.SelectedIndex == -1 ? file.FormatSelectedId : AudioFormat.SelectedIndex;
                }
                else if (file.FileType == "Video")
                {
                    file.FilePrefixName = string.IsNullOrWhiteSpace(VideoPrefix.Text) ? "" : VideoPrefix.Text;
                    file.TrimStartTime = VideoStart.Text;
                    file.TrimEndTime = VideoSpan.Text;
                    file.FileSetVolume =SetVolumeVideo.Text;
                    file.FileSetSpeed =SetSpeedVideo.Text;
                    file.FormatSelectedId = VideoFormat.SelectedIndex == -1 ? file.FormatSelectedId : VideoFormat.SelectedIndex;
                    file.ImageWidth = VideoWidth.Text;
                    file.ImageHeight = VideoHieght.Text;
                    // IsChecked is nullable, and a null (indeterminate) state is stored as false.
                    file.TrimReduceSizeChecked = VideoReduceFilesize.IsChecked ?? false;
                    file.H265Checked = VideoH265.IsChecked ?? false;
                    file.TrimCRFLevel = VideoCRF.Text;
                }

                // Compression is applied to every enabled file, outside the type branches. A file
                // whose FileType matches none of the three still gets it here, but gets nothing in
                // SetThis.
                file.CompressionSelectedId = CompressionSetting.SelectedIndex == -1 ? file.CompressionSelectedId : CompressionSetting.SelectedIndex;
            }
            
            // A new List instance is assigned, so the DataContext actually changes and bindings
            // re-evaluate, even though the items are the same objects.
            Application.Current.MainWindow.DataContext = FileList.ToList();
            Close();
        }

        private void SetThis(object sender, RoutedEventArgs e)
        {
            // The combo box text is compared with "Image", "Audio" and "Video" exactly. Any other
            // text matches no branch and updates nothing.
            string setSelected = DisplayType.Text;
            foreach (MainWindow.FileInput file in FileList)
            {
                if (!file.Enabled) continue;
                
                // Compression is set inside each type branch, so only files of the selected type
                // receive it.
                if (file.FileType == setSelected && setSelected == "Image")
                {
                    file.FilePrefixName = string.IsNullOrWhiteSpace(ImagePrefix.Text) ? "" : ImagePrefix.Text;
                    file.ImageWidth =ImageWidth.Text;
                    file.ImageHeight =ImageHeight.Text;
                    file.FormatSelectedId = ImageFormat.SelectedIndex == -1 ? file.FormatSelectedId : ImageFormat.SelectedIndex;
                    file.CompressionSelectedId = CompressionSetting.SelectedIndex == -1 ? file.CompressionSelectedId : CompressionSetting.SelectedIndex;
                }
                else if (file.FileType == setSelected && setSelected == "Audio")
                {
                    file.FilePrefixName = string.IsNullOrWhiteSpace(AudioPrefix.Text) ? "" : AudioPrefix.Text;
                    file.TrimStartTime = AudioStart.Text;
                    file.TrimEndTime = AudioSpan.Text;
                    file.FileSetVolume =SetVolumeAudio.Text;
                    file.FileSetSpeed =SetSpeedAudio.Text;
                    file.FormatSelectedId = AudioFormat.SelectedIndex == -1 ? file.FormatSelectedId : AudioFormat.SelectedIndex;
                    file.CompressionSelectedId = CompressionSetting.SelectedIndex == -1 ? file.CompressionSelectedId : CompressionSetting.SelectedIndex;
                }
                else if (file.FileType == setSelected && setSelected == "Video")
                {
                    file.FilePrefixName = string.IsNullOrWhiteSpace(VideoPrefix.Text) ? "" : VideoPrefix.Text;
                    file.TrimStartTime = VideoStart.Text;
                    file.TrimEndTime = VideoSpan.Text;
                    file.FileSetVolume =SetVolumeVideo.Text;
                    file.FileSetSpeed =SetSpeedVideo.Text;
                    file.FormatSelectedId = VideoFormat.SelectedIndex == -1 ? file.FormatSelectedId : VideoFormat.SelectedIndex;
                    file.ImageWidth = VideoWidth.Text;
                    file.ImageHeight = VideoHieght.Text;
                    file.TrimReduceSizeChecked = VideoReduceFilesize.IsChecked ?? false;
                    file.H265Checked = VideoH265.IsChecked ?? false;
                    file.TrimCRFLevel = VideoCRF.Text;
                    file.CompressionSelectedId = CompressionSetting.SelectedIndex == -1 ? file.CompressionSelectedId : CompressionSetting.SelectedIndex;
                }
            }

            // Same refresh as in SetAll: a new list object is assigned so the main window rebinds.
            Application.Current.MainWindow.DataContext = FileList.ToList();
            Close();
        }
        
        private void DisplayType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int typeIndex = DisplayType.SelectedIndex;
            // Index 0 shows the image panel and 1 the audio panel. Any other value, including -1
            // when nothing is selected, shows the video panel.
            if (typeIndex == 0)
            {
                ImageGrid.Visibility = Visibility.Visible;
                AudioGrid.Visibility = Visibility.Hidden;
                VideoGrid.Visibility = Visibility.Hidden;
            }
            else if (typeIndex == 1)
            {
                ImageGrid.Visibility = Visibility.Hidden;
                AudioGrid.Visibility = Visibility.Visible;
                VideoGrid.Visibility = Visibility.Hidden;
            }
            else
            {
                ImageGrid.Visibility = Visibility.Hidden;
                AudioGrid.Visibility = Visibility.Hidden;
                VideoGrid.Visibility = Visibility.Visible;
            }
        }

        private void ForceNumbersOnlyForTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true rejects the typed text. Only digits, colon, period and minus
            // get through, so "1:30.5" is accepted and "a" is blocked.
            e.Handled = Regex.IsMatch(e.Text, "[^0-9:.-]+");
        }

        private void ClearTime(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            // Only the exact placeholder is cleared, so a time the user typed is kept.
            if (textBox.Text == "00:00:00.0")
            {
                textBox.Clear();
            }
        }

        private void AddTime(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            // An empty or whitespace-only box gets the placeholder back, so time fields never stay
            // blank.
            if (string.IsNullOrWhiteSpace(textBox.Text))
            {
                textBox.Text = "00:00:00.0";
            }
        }

        private void CloseWindowButton(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
