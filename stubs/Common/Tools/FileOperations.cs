// Replaces the maker's Common library (Common.Tools.FileOperations): deletes a file, retrying
// while another process still holds it, until it is gone or the time is up.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Common.Tools
{
    public static class FileOperations
    {
        public static void RemoveFile(string path, int timeoutMs)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    File.Delete(path);
                    return;
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    if (watch.ElapsedMilliseconds >= timeoutMs)
                    {
                        Trace.WriteLine("Cannot remove " + path + ": " + ex.Message);
                        return;
                    }
                }
                Thread.Sleep(50);
            }
        }
    }
}
