/*
 * Turns one user-chosen media file into a converter command line and runs it. FromPath sorts a
 * path into one of the Formats categories by its extension, and the window's settings fill the
 * public properties. Convert then builds arguments from those properties, starts the converter,
 * waits for it and records the result in Status. A setting counts only when IsSet accepts it, so
 * blank text leaves the converter's default.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace FileConverter
{
    public partial class MainWindow
    {
        public class FileInput
        {
            public static readonly Dictionary<string, string[]> Formats = new Dictionary<string, string[]>
            {
                { "Image", new[] { "png", "jpg", "bmp", "gif", "webp" } },
                { "Audio", new[] { "mp3", "wav", "flac", "ogg", "m4a" } },
                { "Video", new[] { "mp4", "mkv", "avi", "mov", "webm" } }
            };
            /// <summary>
            /// Convert passes the selected index times three as the compression level, so Low gives
            /// 3 and High gives 9, while None (index 0) adds no option.
            /// </summary>
            public static readonly string[] Compressions = { "None", "Low", "Medium", "High" };

            public string FilePath { get; set; }
            public string FileName => Path.GetFileName(FilePath);
            public string FileType { get; set; }
            public bool Enabled { get; set; } = true;
            public string Status { get; set; } = "Pending";
            /// <summary>
            /// FromPath leaves FormatSelectedId at 0, so a new file targets the first format of its
            /// category; for example, a .mkv video becomes mp4.
            /// </summary>
            public string OutputFormat => Formats[FileType][FormatSelectedId];

            public string FilePrefixName { get; set; } = "";
            public string ImageWidth { get; set; }
            public string ImageHeight { get; set; }
            public int FormatSelectedId { get; set; }
            public int CompressionSelectedId { get; set; }
            public string TrimStartTime { get; set; }
            public string TrimEndTime { get; set; }
            public string FileSetVolume { get; set; }
            public string FileSetSpeed { get; set; }
            public bool TrimReduceSizeChecked { get; set; }
            public bool H265Checked { get; set; }
            public string TrimCRFLevel { get; set; }

            public static FileInput FromPath(string path)
            {
                string extension = Path.GetExtension(path).TrimStart('.').ToLowerInvariant();
                string fileType = Formats.Keys.FirstOrDefault(type => Formats[type].Contains(extension));
                // Unsupported extensions give null, so callers must check the result before using
                // it; whether the path exists is not checked here.
                return fileType == null ? null : new FileInput { FilePath = path, FileType = fileType };
            }

            public void Convert(string converterPath)
            {
                string output = Path.Combine(Path.GetDirectoryName(FilePath),
                    FilePrefixName + Path.GetFileNameWithoutExtension(FilePath) + "." + OutputFormat);
                List<string> arguments = new List<string> { "-y" };
                // Both trim options come before "-i", so they apply to the input: -ss seeks to the
                // start and -t limits how much is read, which makes TrimEndTime a duration rather
                // than an end point.
                if (IsSet(TrimStartTime)) arguments.Add("-ss " + TrimStartTime);
                if (IsSet(TrimEndTime)) arguments.Add("-t " + TrimEndTime);
                arguments.Add($"-i \"{FilePath}\"");

                List<string> videoFilters = new List<string>();
                List<string> audioFilters = new List<string>();
                if (FileType != "Audio" && (IsSet(ImageWidth) || IsSet(ImageHeight)))
                {
                    // A missing side becomes -1, which keeps the aspect ratio, so a width of 32 on
                    // a 64x32 image gives 32x16.
                    videoFilters.Add($"scale={(IsSet(ImageWidth) ? ImageWidth : "-1")}:{(IsSet(ImageHeight) ? ImageHeight : "-1")}");
                }
                if (IsSet(FileSetVolume)) audioFilters.Add("volume=" + FileSetVolume);
                // Speed changes the audio tempo and, for video, divides timestamps by the same
                // factor so picture and sound stay in step; a speed of 2 turns a 2-second clip
                // into 1 second.
                if (IsSet(FileSetSpeed))
                {
                    audioFilters.Add("atempo=" + FileSetSpeed);
                    if (FileType == "Video") videoFilters.Add("setpts=PTS/" + FileSetSpeed);
                }
                if (videoFilters.Count > 0) arguments.Add("-filter:v " + string.Join(",", videoFilters));
                if (audioFilters.Count > 0) arguments.Add("-filter:a " + string.Join(",", audioFilters));

                if (FileType == "Video")
                {
                    if (H265Checked) arguments.Add("-c:v libx265");
                    // Without a level, the constant rate factor defaults to 28.
                    if (TrimReduceSizeChecked) arguments.Add("-crf " + (IsSet(TrimCRFLevel) ? TrimCRFLevel : "28"));
                }
                if (CompressionSelectedId > 0) arguments.Add("-compression_level " + CompressionSelectedId * 3);
                arguments.Add($"\"{output}\"");

                ProcessStartInfo startInfo = new ProcessStartInfo(converterPath, string.Join(" ", arguments))
                {
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                using (Process process = Process.Start(startInfo))
                {
                    // Blocks the calling thread until the converter exits, and only exit code 0
                    // counts as completed.
                    process.WaitForExit();
                    Status = process.ExitCode == 0 ? "Completed" : "Failed";
                }
            }

            private static bool IsSet(string value)
            {
                // The zero time string also counts as unset, so an untouched time field adds no
                // trim option.
                return !string.IsNullOrWhiteSpace(value) && value != "00:00:00.0";
            }
        }
    }
}
