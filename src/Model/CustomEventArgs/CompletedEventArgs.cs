/*
 * Carries the result of a finished task: the error, if any, and the path of the written file.
 */
using System;
using VideoDownloader.Model.Errors;

namespace VideoDownloader.Model.CustomEventArgs
{
    public delegate void CompletedEventHandler(object sender, CompletedEventArgs e);

    public class CompletedEventArgs : EventArgs
    {
        public CompletedEventArgs(IError error, string outputPath)
        {
            Error = error;
            OutputPath = outputPath;
        }

        /// <summary>
        /// Success is decided by Error alone. OutputPath plays no part in it.
        /// </summary>
        public bool IsSuccess
        {
            get { return Error == null; }
        }

        public IError Error { get; private set; }

        public string OutputPath { get; private set; }
    }
}
