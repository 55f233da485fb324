// Replaces the maker's conversion chain (its converter and audio extractor).
// Instead it runs the ffmpeg program: `ffmpeg -y -i input <arguments> output`.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace FMDownloaderSDK
{
    public static class MediaConverter
    {
        private const int TailLines = 10;

        private const string FfmpegPath = "ffmpeg";

        /// <summary>
        /// Runs `ffmpeg -hide_banner -y -i input arguments output`. Throws ConversionException (message = the last lines
        /// ffmpeg wrote to stderr) when ffmpeg cannot start or exits non-zero; when the token is cancelled
        /// the process is killed and OperationCanceledException is thrown.
        /// </summary>
        public static void Convert(string inputPath, string outputPath, string arguments, CancellationToken token)
        {
            var startInfo = new ProcessStartInfo(FfmpegPath, "-hide_banner -y -i \"" + inputPath + "\" " + arguments + " \"" + outputPath + "\"")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardError = true,
                // ffmpeg reads commands from stdin; a closed pipe keeps it from waiting on the console.
                RedirectStandardInput = true
            };
            var tail = new Queue<string>();
            using (var process = new Process { StartInfo = startInfo })
            {
                // Read asynchronously: ffmpeg writes a lot to stderr and would block on a full pipe.
                process.ErrorDataReceived += (sender, e) =>
                {
                    if (e.Data == null)
                    {
                        return;
                    }
                    lock (tail)
                    {
                        tail.Enqueue(e.Data);
                        if (tail.Count > TailLines)
                        {
                            tail.Dequeue();
                        }
                    }
                };
                try
                {
                    process.Start();
                }
                catch (Win32Exception ex)
                {
                    throw new ConversionException("Cannot start " + FfmpegPath + ": " + ex.Message);
                }
                process.StandardInput.Close();
                process.BeginErrorReadLine();
                using (token.Register(() => Kill(process)))
                {
                    process.WaitForExit();
                }
                token.ThrowIfCancellationRequested();
                if (process.ExitCode != 0)
                {
                    lock (tail)
                    {
                        throw new ConversionException(string.Join(Environment.NewLine, tail));
                    }
                }
            }
        }

        private static void Kill(Process process)
        {
            try
            {
                process.Kill();
            }
            catch (InvalidOperationException)
            {
                // It has already exited.
            }
        }
    }

    public class ConversionException : Exception
    {
        public ConversionException(string message) : base(message)
        {
        }
    }
}
