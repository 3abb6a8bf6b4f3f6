/*
 * Integration tests that run the real ffmpeg and ffprobe tools. Each test generates a source file
 * in a temporary folder with ffmpeg, sets up a FileInput and runs Convert with "ffmpeg" as the
 * converter. It then checks Status and inspects the output with ffprobe.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using FileConverter;
using Xunit;

public class FileInputTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own folder, which Dispose
    /// deletes along with its contents.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("fileconverter").FullName;

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    [Fact]
    public void AddedFileTakesItsTypeFromItsExtension()
    {
        Assert.Equal("Image", MainWindow.FileInput.FromPath("/music/cover.PNG").FileType);
        Assert.Equal("Audio", MainWindow.FileInput.FromPath("/music/song.mp3").FileType);
        MainWindow.FileInput video = MainWindow.FileInput.FromPath("/films/clip.Mkv");
        Assert.Equal("Video", video.FileType);
        // With the default FormatSelectedId of 0, the first video format is chosen.
        Assert.Equal("mp4", video.OutputFormat);
        Assert.Null(MainWindow.FileInput.FromPath("/notes/readme.txt"));
    }

    [Fact]
    public void AudioIsTrimmedAndSpedUp()
    {
        MainWindow.FileInput file = Input("song.wav", "-f lavfi -i sine=duration=4");
        // Index 2 in Audio is flac, and compression 3 gives level 9; seeking 1 s into a 4 s tone,
        // keeping 2 s and playing it at double speed leaves 1 s.
        file.FormatSelectedId = 2;
        file.CompressionSelectedId = 3;
        file.TrimStartTime = "00:00:01";
        file.TrimEndTime = "00:00:02";
        file.FileSetVolume = "0.5";
        file.FileSetSpeed = "2.0";
        file.Convert("ffmpeg");

        Assert.Equal("Completed", file.Status);
        Assert.Equal(1.0, Duration("song.flac"), 0.1);
    }

    [Fact]
    public void ImageWidthKeepsAspectRatio()
    {
        MainWindow.FileInput file = Input("picture.png", "-f lavfi -i testsrc=size=64x32 -frames:v 1");
        file.FormatSelectedId = 1;
        file.FilePrefixName = "small_";
        // Only the width is set, so the 64x32 source scales to 32x16.
        file.ImageWidth = "32";
        file.Convert("ffmpeg");

        Assert.Equal("Completed", file.Status);
        Assert.Equal("32,16", Probe("small_picture.jpg", "-select_streams v:0 -show_entries stream=width,height"));
    }

    [Fact]
    public void VideoIsReducedToH265AndSpedUp()
    {
        MainWindow.FileInput file = Input("clip.mp4", "-f lavfi -i testsrc=duration=2:size=64x64:rate=10 -f lavfi -i sine=duration=2");
        file.FormatSelectedId = 1;
        file.H265Checked = true;
        file.TrimReduceSizeChecked = true;
        file.FileSetSpeed = "2";
        file.Convert("ffmpeg");

        Assert.Equal("Completed", file.Status);
        // hevc is ffprobe's codec name for H.265, and the 2 s clip at speed 2 should last about 1
        // s.
        Assert.Equal("hevc", Probe("clip.mkv", "-select_streams v:0 -show_entries stream=codec_name"));
        Assert.Equal(1.0, Duration("clip.mkv"), 0.3);
    }

    [Fact]
    public void MissingInputFails()
    {
        // FromPath only looks at the extension, so a path that does not exist still yields an
        // input, and converting it makes the converter fail.
        MainWindow.FileInput file = MainWindow.FileInput.FromPath(Path.Combine(folder, "missing.mp3"));
        file.Convert("ffmpeg");

        Assert.Equal("Failed", file.Status);
    }

    private MainWindow.FileInput Input(string name, string source)
    {
        Run("ffmpeg", $"-y {source} \"{Path.Combine(folder, name)}\"");
        return MainWindow.FileInput.FromPath(Path.Combine(folder, name));
    }

    private double Duration(string name)
    {
        return double.Parse(Probe(name, "-show_entries format=duration"), CultureInfo.InvariantCulture);
    }

    private string Probe(string name, string entries)
    {
        // The csv=p=0 option prints the values alone, comma-separated, for example "32,16".
        return Run("ffprobe", $"{entries} -of csv=p=0 \"{Path.Combine(folder, name)}\"").Trim();
    }

    private static string Run(string program, string arguments)
    {
        // The "-v error" option keeps only error messages, and any nonzero exit code fails the
        // test at once.
        using (Process process = Process.Start(new ProcessStartInfo(program, "-v error " + arguments) { RedirectStandardOutput = true }))
        {
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            return output;
        }
    }
}
