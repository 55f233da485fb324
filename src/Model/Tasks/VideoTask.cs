/*
 * Runs one video task on a worker thread, while Pause, Stop and the getters act from other
 * threads. Start creates a cancellation source and a thread that runs Run: a download stage into
 * _tempPaths[0] (skipped for a task restored with its download done), a conversion into
 * _tempPaths[1] when the action asks for one, then MoveToOutput and the deletion of the temp
 * files. Pause and Stop set the state under _lock and cancel the token, and Run's catch tells such
 * a cancel from a failure by that token. Byte counts go through Interlocked so that other threads
 * can read them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Common.Tools;
using FMDownloaderSDK;
using NLog;
using VideoDownloader.Enums;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Errors;
using VideoDownloader.Model.Subtasks;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Settings;

namespace VideoDownloader.Model.Tasks
{
    /// <summary>
    /// Downloads one video to a temp file (resuming it with an HTTP Range), converts or extracts
    /// it with ffmpeg when the action asks, and moves the result to the output path. The work runs
    /// on a worker thread; events are raised on that thread.
    /// </summary>
    public class VideoTask : ITask
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private const int BufferSize = 64 * 1024;
        /// <summary>
        /// Download recomputes Speed and raises ProgressChanged once this much time has passed
        /// since the last sample.
        /// </summary>
        private static readonly TimeSpan MeasureInterval = TimeSpan.FromMilliseconds(500);

        private readonly TaskParameters _parameters;
        /// <summary>
        /// Guards _state, _isRunning, _cancellation and _tempPaths; events are raised only after it
        /// is released, so handlers can call back into the task.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Index 0 is the download file (.part) and index 1 the conversion output that Convert
        /// adds; the list is emptied when the task completes or is stopped.
        /// </summary>
        private readonly List<string> _tempPaths = new List<string>();
        /// <summary>
        /// A new source is created for each Start, since a cancelled source stays cancelled; the
        /// worker holds only the token taken at its own Start.
        /// </summary>
        private CancellationTokenSource _cancellation;
        /// <summary>
        /// True from Start until Run ends; Pause and Stop use it to choose between cancelling the
        /// worker and acting at once.
        /// </summary>
        private bool _isRunning;
        private State _state = State.Queued;
        private TaskAction _currentAction = TaskAction.Download;
        private IError _error;
        private string _outputPath;
        /// <summary>
        /// Written by the worker and read by other threads through Interlocked, because 64-bit
        /// reads and writes are not atomic in a 32-bit process.
        /// </summary>
        private long _downloadedBytes;
        private long _totalBytes;
        private double _speed;
        private int _speedLimit;

        public VideoTask(TaskParameters parameters)
        {
            _parameters = parameters;
            _outputPath = parameters.OutputPath;
            // Persistent must not be null: a fresh task passes NotPersistent, and a restored one
            // brings its stage and temp files.
            if (parameters.Persistent.IsPersistent)
            {
                _currentAction = parameters.Persistent.Action;
                _tempPaths.AddRange(parameters.Persistent.TempFileNames);
            }
            if (_tempPaths.Count == 0)
            {
                _tempPaths.Add(CreateTempPath(".part"));
            }
        }

        /// <summary>
        /// Raised on the worker about every 500 ms while downloading and once when the download
        /// ends; it is not raised during conversion.
        /// </summary>
        public event EventHandler ProgressChanged;

        /// <summary>
        /// Raised on the worker for stage changes, completion and failure, and on the caller's
        /// thread by Pause and Stop.
        /// </summary>
        public event EventHandler StateChanged;

        public ITaskParameter Parameters
        {
            get { return _parameters; }
        }

        public ISubtaskInfo Info
        {
            get { return _parameters.Info; }
        }

        /// <summary>
        /// Download while downloading, DownloadAndConvert or ExtractAudio while converting. Set
        /// before Start, it chooses the stage the task starts at.
        /// </summary>
        public TaskAction CurrentAction
        {
            get { return _currentAction; }
            set { _currentAction = value; }
        }

        public IEnumerable<string> TempPaths
        {
            get
            {
                lock (_lock)
                {
                    // A copy taken under the lock, so callers can enumerate it while the worker
                    // adds or clears paths.
                    return _tempPaths.ToList();
                }
            }
        }

        public State State
        {
            get { return _state; }
        }

        public IError Error
        {
            get { return _error; }
        }

        public long DownloadedBytes
        {
            get { return Interlocked.Read(ref _downloadedBytes); }
        }

        public long TotalBytes
        {
            get { return Interlocked.Read(ref _totalBytes); }
        }

        /// <summary>
        /// Bytes per second, measured.
        /// </summary>
        public double Speed
        {
            get { return _speed; }
        }

        /// <summary>
        /// The final file once Completed (with an index when the chosen name was taken).
        /// </summary>
        public string OutputPath
        {
            get { return _outputPath; }
        }

        /// <summary>
        /// Bytes per second, 0 = unlimited; read for every chunk, so a change applies at once.
        /// </summary>
        public int SpeedLimit
        {
            get { return _speedLimit; }
            set { _speedLimit = value; }
        }

        /// <summary>
        /// Starts or resumes the work on a worker thread and returns at once. A finished or running
        /// task is left as it is.
        /// </summary>
        public void Start()
        {
            CancellationToken token;
            lock (_lock)
            {
                // Completed is final; a Paused, Failed or Stopped task can be started again.
                if (_isRunning || _state == State.Completed)
                {
                    return;
                }
                // Stop emptied the list, so a restart after Stop downloads from zero into a new
                // file.
                if (_tempPaths.Count == 0)
                {
                    _tempPaths.Add(CreateTempPath(".part"));
                }
                _isRunning = true;
                _error = null;
                _cancellation = new CancellationTokenSource();
                token = _cancellation.Token;
            }
            // The thread is started outside the lock; as a background thread it does not keep the
            // process alive on exit.
            new Thread(() => Run(token)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Stops the transfer and keeps the temp files, so Start continues where it stopped.
        /// </summary>
        public void Pause()
        {
            lock (_lock)
            {
                // Queued, Downloading, Converting and Paused tasks become Paused, and a repeated
                // Pause raises StateChanged again.
                if (_state == State.Completed || _state == State.Failed || _state == State.Stopped)
                {
                    return;
                }
                _state = State.Paused;
                // The worker then ends in Run's catch, which leaves the Paused state and the temp
                // files in place for the next Start.
                if (_isRunning)
                {
                    _cancellation.Cancel();
                }
            }
            OnStateChanged();
        }

        /// <summary>
        /// Cancels the work and deletes the temp files (the worker deletes them when it is running).
        /// </summary>
        public void Stop()
        {
            lock (_lock)
            {
                // A Failed task can still be stopped, which deletes the files it kept for a retry.
                if (_state == State.Completed || _state == State.Stopped)
                {
                    return;
                }
                _state = State.Stopped;
                if (_isRunning)
                {
                    _cancellation.Cancel();
                }
                else
                {
                    DeleteTempFiles();
                }
            }
            OnStateChanged();
        }

        private void Run(CancellationToken token)
        {
            try
            {
                string downloadPath = _tempPaths[0];
                // A task saved at its conversion stage has its whole download already.
                if (_currentAction == TaskAction.Download || !File.Exists(downloadPath))
                {
                    SetStage(State.Downloading, TaskAction.Download, token);
                    Download(downloadPath, token);
                }
                // Without conversion, the .part file itself is moved to the output path.
                string result = downloadPath;
                // Uses the requested action, not _currentAction, so a plain Download task skips
                // this stage.
                if (_parameters.Action == TaskAction.DownloadAndConvert || _parameters.Action == TaskAction.ExtractAudio)
                {
                    SetStage(State.Converting, _parameters.Action, token);
                    result = Convert(downloadPath, token);
                }
                MoveToOutput(result);
                lock (_lock)
                {
                    // The moved file is already gone from its temp path, and File.Delete ignores a
                    // missing file, so only leftovers are removed.
                    DeleteTempFiles();
                    _isRunning = false;
                    _state = State.Completed;
                }
                OnStateChanged();
            }
            catch (Exception ex)
            {
                // Any exception after a cancel, whatever its kind (for example the WebException
                // from the aborted request), counts as the pause or stop and not as a failure.
                bool failed;
                lock (_lock)
                {
                    _isRunning = false;
                    _speed = 0;
                    // Pause and Stop cancel the token and have set the state already.
                    failed = !token.IsCancellationRequested;
                    if (failed)
                    {
                        _logger.Warn(ex, "Task failed: " + _parameters.Info.Url);
                        _error = new TaskError(GetErrorCategory(ex));
                        // Temp files are kept on failure, so a later Start resumes the download
                        // with a Range request.
                        _state = State.Failed;
                    }
                    else if (_state == State.Stopped)
                    {
                        // Deleted here rather than in Stop, because the worker's file streams are
                        // closed only once the exception has left Download.
                        DeleteTempFiles();
                    }
                }
                // Pause and Stop have already raised StateChanged, so only a failure raises it
                // here.
                if (failed)
                {
                    OnStateChanged();
                }
            }
        }

        private void SetStage(State state, TaskAction action, CancellationToken token)
        {
            lock (_lock)
            {
                // A Pause or Stop that came before the worker got here wins.
                token.ThrowIfCancellationRequested();
                // The check and the set share one lock with Pause and Stop, so a Pause that comes
                // later overwrites this stage instead of being overwritten by it.
                _state = state;
                _currentAction = action;
            }
            OnStateChanged();
        }

        private void Download(string path, CancellationToken token)
        {
            // Only the first map entry is used; the factory builds a one-entry map.
            QualityInfo quality = _parameters.VideoQualityInfoMap.Values.First();
            long existing = File.Exists(path) ? new FileInfo(path).Length : 0;
            var request = (HttpWebRequest)WebRequest.Create(quality.m_url);
            // Login and password go into a Basic Authorization header, as Base64 of the UTF-8
            // bytes of "login:password".
            if (!string.IsNullOrEmpty(quality.m_login))
            {
                request.Headers[HttpRequestHeader.Authorization] = "Basic " +
                    System.Convert.ToBase64String(Encoding.UTF8.GetBytes(quality.m_login + ":" + quality.m_password));
            }
            if (existing > 0)
            {
                request.AddRange(existing);
            }
            // A cancel aborts the request, which ends a blocking GetResponse or Read with a
            // WebException; disposing the registration detaches it.
            using (token.Register(request.Abort))
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                // A server that ignores the Range sends the whole file again.
                if (response.StatusCode != HttpStatusCode.PartialContent)
                {
                    existing = 0;
                }
                Interlocked.Exchange(ref _downloadedBytes, existing);
                // Content-Length is -1 when unknown, and the size from QualityInfo is used
                // instead. Example: 3,000,000 bytes on disk and a 206 reply with Content-Length
                // 7,000,000 give a total of 10,000,000.
                Interlocked.Exchange(ref _totalBytes, response.ContentLength >= 0 ? existing + response.ContentLength : quality.m_size);
                FilenameTools.EnsureFolder(path);
                // Append continues the partial file, while Create truncates it, so a full reply to
                // an ignored Range overwrites the old bytes.
                using (Stream input = response.GetResponseStream())
                using (var output = new FileStream(path, existing > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write))
                {
                    var buffer = new byte[BufferSize];
                    // measure times the 500 ms speed samples, and window times the throttle;
                    // window restarts only when the limit changes, so the pacing spans the whole
                    // download.
                    var measure = Stopwatch.StartNew();
                    long measuredBytes = 0;
                    var window = Stopwatch.StartNew();
                    long windowBytes = 0;
                    int windowLimit = _speedLimit;
                    while (true)
                    {
                        int limit = _speedLimit;
                        // Bytes counted under an old limit would distort the pacing for a new one.
                        if (limit != windowLimit)
                        {
                            window.Restart();
                            windowBytes = 0;
                            windowLimit = limit;
                        }
                        // Limited: about a tenth of a second's worth per chunk.
                        int count = limit > 0 ? Math.Min(BufferSize, Math.Max(512, limit / 10)) : BufferSize;
                        // Chunk sizes: a 100,000 B/s limit reads 10,000 bytes, 2,000 B/s reads the
                        // 512 minimum and 1,000,000 B/s the 65,536 maximum; Read may return fewer.
                        int read = input.Read(buffer, 0, count);
                        if (read == 0)
                        {
                            break;
                        }
                        output.Write(buffer, 0, read);
                        Interlocked.Add(ref _downloadedBytes, read);
                        measuredBytes += read;
                        windowBytes += read;
                        if (limit > 0)
                        {
                            // ahead is how long the window's bytes should have taken at the limit,
                            // minus the time they took: 50,000 bytes at 100,000 B/s after 300 ms
                            // waits 200 ms.
                            double ahead = windowBytes * 1000.0 / limit - window.ElapsedMilliseconds;
                            if (ahead > 0)
                            {
                                // Waiting on the token's handle lets a Pause or Stop end the wait
                                // at once.
                                token.WaitHandle.WaitOne(TimeSpan.FromMilliseconds(ahead));
                            }
                        }
                        token.ThrowIfCancellationRequested();
                        if (measure.Elapsed >= MeasureInterval)
                        {
                            // Example: 600,000 bytes over 0.5 s give 1,200,000 B/s.
                            _speed = measuredBytes / measure.Elapsed.TotalSeconds;
                            measure.Restart();
                            measuredBytes = 0;
                            OnProgressChanged();
                        }
                    }
                }
            }
            // The final report lets observers see the full byte count and zero speed.
            _speed = 0;
            OnProgressChanged();
        }

        private string Convert(string inputPath, CancellationToken token)
        {
            // ffmpeg chooses the container by the extension, so the temp file takes the output's.
            string outputPath;
            // A restored task reuses its saved conversion path; a new path is recorded so that
            // Stop and completion delete it and a persistent copy can keep it.
            lock (_lock)
            {
                outputPath = _tempPaths.Count > 1 ? _tempPaths[1] : CreateTempPath(Path.GetExtension(_parameters.OutputPath));
                if (_tempPaths.Count == 1)
                {
                    _tempPaths.Add(outputPath);
                }
            }
            // ExtractAudio uses a fixed argument set, and DownloadAndConvert uses those of the
            // chosen ConversionType.
            string arguments = _parameters.Action == TaskAction.ExtractAudio
                ? ConversionArguments.ExtractAudio
                : _parameters.Conversion.GetFfmpegArguments();
            MediaConverter.Convert(inputPath, outputPath, arguments, token);
            return outputPath;
        }

        private void MoveToOutput(string path)
        {
            FilenameTools.EnsureFolder(_parameters.OutputPath);
            string outputPath = FilenameTools.AddIndexToExistingFile(_parameters.OutputPath);
            // File.Move throws if the source is missing or the target exists; the error reaches
            // Run's catch and fails the task with its temp files kept.
            File.Move(path, outputPath);
            // Updated only after the move has succeeded.
            _outputPath = outputPath;
        }

        private Enum GetErrorCategory(Exception ex)
        {
            var webException = ex as WebException;
            if (webException != null)
            {
                var response = webException.Response as HttpWebResponse;
                // A 404 reply means VideoNotFound; any other web error, including one with no
                // reply such as a timeout, is ConnectionProblem.
                return response != null && response.StatusCode == HttpStatusCode.NotFound
                    ? TaskErrorCategory.VideoNotFound
                    : TaskErrorCategory.ConnectionProblem;
            }
            if (ex is ConversionException)
            {
                return _parameters.Action == TaskAction.ExtractAudio
                    ? TaskErrorDescription.CannotExtractAudio
                    : TaskErrorDescription.ConversionFailed;
            }
            if (ex is UnauthorizedAccessException)
            {
                // Access was denied, as with an output folder that cannot be written.
                return TaskErrorCategory.DirectoryProblem;
            }
            // A broken connection while reading the body comes as an IOException over a socket error.
            if (ex is IOException)
            {
                // Other IOExceptions, such as a full disk or a file in use, count as
                // SaveFileProblem.
                return ex.InnerException is SocketException ? TaskErrorCategory.ConnectionProblem : TaskErrorCategory.SaveFileProblem;
            }
            return TaskErrorCategory.Unknown;
        }

        private static string CreateTempPath(string extension)
        {
            // A GUID in N format gives 32 hex digits without hyphens, so names from different
            // tasks do not collide.
            return Path.Combine(TempFolderSettings.getTempFolder(), Guid.NewGuid().ToString("N") + extension);
        }

        /// <summary>
        /// Called under the lock.
        /// </summary>
        private void DeleteTempFiles()
        {
            // A failed delete is logged and does not stop the rest.
            foreach (string path in _tempPaths)
            {
                try
                {
                    File.Delete(path);
                }
                catch (Exception ex)
                {
                    _logger.Warn(ex, "Cannot delete temp file " + path);
                }
            }
            // Cleared even when a delete failed, so those files are no longer tracked.
            _tempPaths.Clear();
        }

        private void OnStateChanged()
        {
            // Copying the delegate first keeps a handler removed on another thread from leaving a
            // null between the check and the call.
            EventHandler handler = StateChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private void OnProgressChanged()
        {
            EventHandler handler = ProgressChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
