/*
 * Drives real downloads from start to end. Each test maps bytes to a path on a TestServer, builds
 * a TaskViewModel from a hand-made VideoSelectionResult pointing at that URL, and starts it. It
 * then waits for the Completed event and checks the output file, the temp file, the state or the
 * error category. Some tests change MaxDownloads and MaxSpeed on the DownloadManager singleton and
 * set them back in finally blocks. ffmpeg and ffprobe, run as external processes, make real media
 * input and inspect converted output. Parsing tests run ParsingViewModel against the same kind of
 * server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FMDownloaderSDK;
using VideoDownloader;
using VideoDownloader.Enums;
using VideoDownloader.Model;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.CustomEventArgs;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Errors;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Model.Tasks;
using VideoDownloader.Services;
using VideoDownloader.TaskManagers;
using VideoDownloader.ViewModels;
using Xunit;

namespace SelneLix.Tests
{
    /// <summary>
    /// The download engine (VideoTask through TaskViewModel) and the queue (DownloadManager)
    /// against a local server.
    /// </summary>
    public class DownloadTests : IDisposable
    {
        /// <summary>
        /// Upper bound for every wait and spin in these tests.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);
        /// <summary>
        /// xUnit creates a new instance per test, so each test gets its own folder, created in the
        /// constructor and deleted with its contents in Dispose.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Values i*7 wrapped to a byte (i = 40 gives 280, stored as 24), so the content is not
        /// uniform and a truncated or badly resumed transfer fails the byte comparison.
        /// </summary>
        private readonly byte[] _body = Enumerable.Range(0, 200000).Select(i => (byte)(i * 7)).ToArray();

        public DownloadTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void Download_IsWrittenToOutputPath_AndTempFileGoes()
        {
            using (var server = new TestServer())
            {
                server.Map("/v.mp4", 200, "video/mp4", _body);
                TaskViewModel task = CreateTask(server.Url("/v.mp4"), "clip.mp4", TaskAction.Download);
                // The temp path is read before the start because it is expected to be gone at the
                // end.
                string temp = task.Task.TempPaths.Single();

                CompletedEventArgs result = RunToEnd(task, task.StartAndQueue);

                Assert.True(result.IsSuccess);
                // The output keeps the name given in CreateTask inside the test folder.
                Assert.Equal(Path.Combine(_folder, "clip.mp4"), result.OutputPath);
                Assert.Equal(_body, File.ReadAllBytes(result.OutputPath));
                Assert.False(File.Exists(temp));
                Assert.True(task.IsFinished);
            }
        }

        [Fact]
        public void TakenOutputName_GetsAnIndex()
        {
            using (var server = new TestServer())
            {
                server.Map("/v.mp4", 200, "video/mp4", _body);
                // The existing file must be left untouched while the new output gets " (1)" before
                // its extension.
                File.WriteAllText(Path.Combine(_folder, "clip.mp4"), "older");
                TaskViewModel task = CreateTask(server.Url("/v.mp4"), "clip.mp4", TaskAction.Download);

                CompletedEventArgs result = RunToEnd(task, () => task.Start(null));

                Assert.Equal(Path.Combine(_folder, "clip (1).mp4"), result.OutputPath);
                Assert.Equal("older", File.ReadAllText(Path.Combine(_folder, "clip.mp4")));
            }
        }

        [Theory]
        [InlineData(TaskAction.ExtractAudio, ConversionType.NoConversion, "out.mp3", "audio")]
        [InlineData(TaskAction.DownloadAndConvert, ConversionType.AVI, "out.avi", "avi")]
        public void ExtractAndConvert_ProduceTheTargetFormat(TaskAction action, ConversionType conversion, string name, string expected)
        {
            using (var server = new TestServer())
            {
                // Conversion needs decodable media, so this test serves a real clip from MakeVideo
                // instead of the byte pattern.
                server.Map("/v.mp4", 200, "video/mp4", MakeVideo());
                TaskViewModel task = CreateTask(server.Url("/v.mp4"), name, action, conversion);

                CompletedEventArgs result = RunToEnd(task, () => task.Start(null));

                Assert.True(result.IsSuccess);
                // For extraction the stream types are listed and only "audio" is expected. For
                // conversion the container format name is read.
                string probe = action == TaskAction.ExtractAudio
                    ? Run("ffprobe", "-v error -show_entries stream=codec_type -of csv=p=0 \"" + result.OutputPath + "\"")
                    : Run("ffprobe", "-v error -show_entries format=format_name -of csv=p=0 \"" + result.OutputPath + "\"");
                Assert.Equal(expected, probe.Trim());
            }
        }

        [Fact]
        public void FailedConversion_EndsWithConverterError()
        {
            using (var server = new TestServer())
            {
                // The byte pattern is not media, so audio extraction has to fail after the
                // download succeeds.
                server.Map("/v.mp4", 200, "video/mp4", _body);
                TaskViewModel task = CreateTask(server.Url("/v.mp4"), "out.mp3", TaskAction.ExtractAudio);

                CompletedEventArgs result = RunToEnd(task, () => task.Start(null));

                Assert.Equal(TaskErrorDescription.CannotExtractAudio, result.Error.GetMessageCategory());
                Assert.True(task.IsFailed);
            }
        }

        [Theory]
        [InlineData(true, TaskErrorCategory.VideoNotFound)]
        [InlineData(false, TaskErrorCategory.ConnectionProblem)]
        public void WrongUrl_EndsFailedWithItsCategory(bool serverRuns, TaskErrorCategory expected)
        {
            var server = new TestServer();
            // The URL is taken while the server exists, so the port is known. With the server
            // disposed first nothing listens there, which gives ConnectionProblem. A running
            // server without that path gives VideoNotFound.
            string url = server.Url("/missing.mp4");
            if (!serverRuns) server.Dispose();
            TaskViewModel task = CreateTask(url, "clip.mp4", TaskAction.Download);

            CompletedEventArgs result = RunToEnd(task, () => task.Start(null));

            // A running server is disposed only after the task has completed.
            if (serverRuns) server.Dispose();
            Assert.Equal(expected, result.Error.GetMessageCategory());
            Assert.Equal(State.Failed, task.State);
            // The shown message is the description of the error category.
            Assert.Equal(expected.GetDescription(), task.ErrorMessage);
        }

        [Fact]
        public void ThirdDownload_WaitsWhileTheLimitIsTwo_AndStartsWhenASlotFrees()
        {
            // At 20000 bytes per second each 200000-byte download takes about 10 seconds, so the
            // first two are still running when checked.
            using (var server = new TestServer { BytesPerSecond = 20000 })
            {
                server.Map("/v.mp4", 200, "video/mp4", _body);
                TaskViewModel[] tasks = Enumerable.Range(0, 3).Select(i => CreateTask(server.Url("/v.mp4"), i + ".mp4", TaskAction.Download)).ToArray();
                DownloadManager.Instance.MaxDownloads = 2;
                try
                {
                    foreach (TaskViewModel task in tasks) task.StartAndQueue();
                    Assert.True(SpinWait.SpinUntil(() => tasks[0].IsDownloading && tasks[1].IsDownloading, Timeout));
                    // Gives the queue time to start the third task if it wrongly would.
                    Thread.Sleep(300);
                    Assert.Equal(State.Queued, tasks[2].State);

                    // Pausing one of the two running tasks frees a slot for the queued one.
                    tasks[0].Pause();

                    Assert.True(SpinWait.SpinUntil(() => tasks[2].IsDownloading, Timeout));
                }
                finally
                {
                    foreach (TaskViewModel task in tasks) task.Stop();
                    // Stops every task and sets the limit to 3 so later tests see the same queue
                    // size.
                    DownloadManager.Instance.MaxDownloads = 3;
                }
            }
        }

        [Fact]
        public void MaxSpeed_SlowsTheTransfer()
        {
            using (var server = new TestServer())
            {
                server.Map("/v.mp4", 200, "video/mp4", _body);
                try
                {
                    DownloadManager.Instance.MaxSpeed = 50; // KB/s: 200 KB take about 4 s
                    TimeSpan limited = Measure(CreateTask(server.Url("/v.mp4"), "a.mp4", TaskAction.Download));
                    DownloadManager.Instance.MaxSpeed = 0;
                    // 0 is used here as the unlimited setting.
                    TimeSpan unlimited = Measure(CreateTask(server.Url("/v.mp4"), "b.mp4", TaskAction.Download));

                    // The bounds leave a second of slack on either side: about 4 seconds limited,
                    // well under 2 unlimited.
                    Assert.True(limited > TimeSpan.FromSeconds(3), limited.ToString());
                    Assert.True(unlimited < TimeSpan.FromSeconds(2), unlimited.ToString());
                }
                finally
                {
                    DownloadManager.Instance.MaxSpeed = 0;
                }
            }
        }

        [Fact]
        public void SpeedChoices_StartingUnlimited_OfferHundredsToAThousand()
        {
            // Starting from the unlimited entry, the list holds that entry, an empty entry, then
            // 1000 down to 100 in steps of 100.
            var list = new DynamicSpeedLimitList(DynamicSpeedLimitList.SpeedUnlimitedString);

            Assert.Equal(new[] { DynamicSpeedLimitList.SpeedUnlimitedString, "", "1000", "900", "800", "700", "600", "500", "400", "300", "200", "100" },
                         list.GetList());
        }

        [Fact]
        public void PauseThenResume_ContinuesFromThePartialTempFile()
        {
            // At 40000 bytes per second the transfer is slow enough to pause part way through.
            using (var server = new TestServer { BytesPerSecond = 40000 })
            {
                server.Map("/v.mp4", 200, "video/mp4", _body);
                TaskViewModel task = CreateTask(server.Url("/v.mp4"), "clip.mp4", TaskAction.Download);
                // Subscribing before the start lets the final wait catch completion after the
                // resume.
                var done = Completion(task);
                task.StartAndQueue();
                // About half a second of transfer passes before the pause.
                Assert.True(SpinWait.SpinUntil(() => ((VideoTask)task.Task).DownloadedBytes > 20000, Timeout));

                task.Pause();
                // Lets the paused transfer settle so the temp file length is final.
                Thread.Sleep(500);
                long partial = new FileInfo(task.Task.TempPaths.Single()).Length;
                long sentBefore = server.BytesSent;
                // The throttle is lifted so the rest arrives quickly.
                server.BytesPerSecond = 0;
                task.Resume();

                Assert.Equal(_body, File.ReadAllBytes(Wait(done).OutputPath));
                Assert.True(partial > 0 && partial < _body.Length);
                // Only the missing bytes may be sent again, for example 176000 after a partial of
                // 24000, which shows the download continued rather than restarted.
                Assert.Equal(_body.Length - partial, server.BytesSent - sentBefore);
            }
        }

        [Fact]
        public void RestoredTask_ContinuesAtItsSavedStage()
        {
            using (var server = new TestServer())
            {
                // The server has nothing: a task saved while extracting must not download again.
                string temp = Path.Combine(_folder, "kept.part");
                // The saved stage is given a real clip as its temp file.
                File.WriteAllBytes(temp, MakeVideo());
                var persistent = new PersistentParameters(TaskAction.ExtractAudio, new[] { temp });
                TaskViewModel task = CreateTask(server.Url("/v.mp4"), "out.mp3", TaskAction.ExtractAudio, persistent: persistent);

                CompletedEventArgs result = RunToEnd(task, () => task.Start(null));

                Assert.True(result.IsSuccess);
                // No bytes sent proves the task skipped the download.
                Assert.Equal(0, server.BytesSent);
                Assert.Equal("audio", Run("ffprobe", "-v error -show_entries stream=codec_type -of csv=p=0 \"" + result.OutputPath + "\"").Trim());
                // The kept temp file is removed once extraction succeeds.
                Assert.False(File.Exists(temp));
            }
        }

        [Theory]
        [InlineData("/v.mp4", ParsingState.Completed)]
        [InlineData("/missing", ParsingState.Error)]
        public void Parsing_EndsWithTheSitesAnswer(string path, ParsingState expected)
        {
            using (var server = new TestServer())
            {
                server.Map("/v.mp4", 200, "video/mp4", _body);
                ParsingViewModel parsing = WithoutContext(() => new ParsingViewModel(server.Url(path)));
                var done = new TaskCompletionSource<bool>();
                parsing.ParsingCompleted += (sender, e) => done.TrySetResult(true);

                parsing.Start();

                Wait(done.Task);
                Assert.Equal(expected, parsing.State);
                // On failure the message is the not-found text, and on success it is empty.
                Assert.Equal(expected == ParsingState.Error ? DravotoVideoDownloader.TaskErrorVideoNotFound : "", parsing.ErrorMessage);
                // Only a completed parse carries video info in its result.
                Assert.Equal(expected == ParsingState.Completed, parsing.Result.Info != null);
            }
        }

        [Fact]
        public void StoppedParsing_IgnoresTheLateAnswer()
        {
            using (var server = new TestServer { BytesPerSecond = 1000 })
            {
                // At 1000 bytes per second this page of about 1040 bytes takes around a second, so
                // the stop lands while detection is still waiting.
                server.Map("/page", "text/html", "<html><title>Slow</title>" + new string(' ', 1000) + "</html>");
                ParsingViewModel parsing = WithoutContext(() => new ParsingViewModel(server.Url("/page")));
                bool completed = false;
                parsing.ParsingCompleted += (sender, e) => completed = true;

                parsing.Start();
                Assert.True(SpinWait.SpinUntil(() => parsing.State == ParsingState.Detecting, Timeout));
                parsing.Stop();
                // Waits past the time the full answer would arrive.
                Thread.Sleep(2000);

                Assert.Equal(ParsingState.Stopped, parsing.State);
                Assert.False(completed);
                // The late answer must neither raise the event nor fill the result.
                Assert.Null(parsing.Result);
            }
        }

        /// <summary>
        /// Builds a single-quality video at the given URL with the AutoDetect site, a Link at
        /// TimeSpan.Zero, and an output path in the test folder. Without a persistent argument the
        /// task is not persistent and starts from the beginning.
        /// </summary>
        private TaskViewModel CreateTask(string url, string name, TaskAction action,
            ConversionType conversion = ConversionType.NoConversion, PersistentParameters persistent = null)
        {
            var quality = new QualityInfo { m_url = url, m_extension = ".mp4" };
            var info = new SingleVideoInfo { m_url = url, m_title = "Clip", m_siteID = (int)SiteID.AutoDetect };
            info.m_qualities.Add(quality);
            var result = new VideoSelectionResult(info, new Link(quality, TimeSpan.Zero), Path.Combine(_folder, name), action,
                OutputType.FromConversionType(conversion), TimeSpan.Zero, persistent ?? PersistentParameters.NotPersistent, false);
            // The view model is built with no synchronization context so its events reach the
            // waiting test thread.
            return WithoutContext(() => new TaskViewModel(TaskParametersFactory.FromVideoSelectionResult(result, new TaskInfo(result, false)), null));
        }

        /// <summary>
        /// Without a UI context the view models raise their events on the worker thread.
        /// </summary>
        private static T WithoutContext<T>(Func<T> create)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            // Clearing the context only for the call keeps the caller's own context unchanged
            // afterwards.
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                return create();
            }
            finally
            {
                // Restored even if create throws.
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        private static Task<CompletedEventArgs> Completion(TaskViewModel task)
        {
            var done = new TaskCompletionSource<CompletedEventArgs>();
            // TrySetResult keeps a second Completed event from throwing.
            task.Completed += (sender, e) => done.TrySetResult(e);
            return done.Task;
        }

        private static CompletedEventArgs RunToEnd(TaskViewModel task, Action start)
        {
            // Subscribing before start keeps a fast completion from being missed.
            Task<CompletedEventArgs> done = Completion(task);
            start();
            return Wait(done);
        }

        private static T Wait<T>(Task<T> done)
        {
            // Fails the test if the task does not finish within Timeout, and reading Result
            // afterwards does not block.
            Assert.True(done.Wait(Timeout));
            return done.Result;
        }

        private static TimeSpan Measure(TaskViewModel task)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Measures the whole run through the queue until Completed, and asserts success.
            Assert.True(RunToEnd(task, task.StartAndQueue).IsSuccess);
            return watch.Elapsed;
        }

        private byte[] MakeVideo()
        {
            string path = Path.Combine(_folder, Guid.NewGuid().ToString("N") + ".mp4");
            // One second of a 64x48 test pattern at 10 frames per second plus a one second sine
            // tone, so the clip has both a video and an audio stream. The file stays in the test
            // folder until Dispose.
            Run("ffmpeg", "-nostdin -v error -f lavfi -i testsrc=duration=1:size=64x48:rate=10 -f lavfi -i sine=duration=1 \"" + path + "\"");
            return File.ReadAllBytes(path);
        }

        private static string Run(string program, string arguments)
        {
            var startInfo = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(startInfo))
            {
                // All output is read before WaitForExit so a full output pipe cannot stall the
                // child process. Standard error is not captured.
                string text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return text;
            }
        }
    }
}
