/*
 * Integration tests that drive MainViewModel end to end against a local TestServer. They check
 * that an added URL downloads straight into a per-test folder, that a private video is retried
 * with each stored account of the detected site, and that startup cleanup keeps a saved task's
 * temp file but deletes other temp files. They also cover the adult-cover rule and how popups
 * close. The constructor switches the shared UserSettings singleton to automatic best-quality
 * download into that folder with popups off, and Dispose undoes part of it. CreateTask builds a
 * task without parsing, and AssertDownloaded waits for a finished task and checks its file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FMDownloaderSDK;
using VideoDownloader.Enums;
using VideoDownloader.Model;
using VideoDownloader.Model.Automation;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Model.Tasks;
using VideoDownloader.Persistent;
using VideoDownloader.Settings;
using VideoDownloader.ViewModels;
using Xunit;

// MainViewModel and TempFolderManager clean the shared temp folder, which would break the
// downloads other test classes run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelneLix.Tests
{
    /// <summary>
    /// The joins in MainViewModel (adding a URL, one-click, saved logins), the saved-task list at
    /// restart and the pop-up messages.
    /// </summary>
    public class MainViewModelTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder. Files left
        /// by one test therefore cannot satisfy another test's file checks.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// 50,000 bytes following i*3 truncated to a byte, so a truncated or shifted copy fails the
        /// byte-for-byte comparison. For example, i = 100 gives 300, which is stored as 44.
        /// </summary>
        private readonly byte[] _body = Enumerable.Range(0, 50000).Select(i => (byte)(i * 3)).ToArray();

        public MainViewModelTests()
        {
            Directory.CreateDirectory(_folder);
            // UserSettings.Instance is process-wide, and Dispose resets only IsAutomationEnabled.
            // The action, quality, folder and popup values stay as set here for whatever runs
            // next.
            UserSettings settings = UserSettings.Instance;
            settings.IsAutomationEnabled = true;
            settings.AutomationAction = AutoAction.Download;
            settings.AutomationQuality = AutoQuality.Best;
            settings.AutomationOutputFolder = _folder;
            // With ShowPopups off, finished or failed downloads open no message window while the
            // tests run.
            settings.ShowPopups = false;
        }

        public void Dispose()
        {
            UserSettings.Instance.IsAutomationEnabled = false;
            // Only logins starting with "test-" are removed, which covers both accounts added in
            // the private-video test. The null check skips accounts without a login instead of
            // throwing.
            UserSettings.Instance.Accounts.RemoveAll(account => account.Login != null && account.Login.StartsWith("test-"));
            // Recursive delete of everything the test wrote; it throws if a file inside is still
            // held open.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void AddedUrl_WithOneClick_EndsInTheAutomationFolderWithoutADialog()
        {
            using (var server = new TestServer())
            {
                server.Map("/clip.mp4", 200, "video/mp4", _body);
                var main = new MainViewModel();

                // The padding spaces make the test depend on the URL being trimmed before it is
                // used. With automation on, Add must start the download with no selection step.
                main.NewUrl = "  " + server.Url("/clip.mp4") + " ";
                main.AddCommand.Execute(null);

                AssertDownloaded(main, Path.Combine(_folder, "clip.mp4"));
                // After a successful add, the input box is emptied.
                Assert.Equal(string.Empty, main.NewUrl);
            }
        }

        [Fact]
        public void PrivateVideo_IsRetriedWithEachSavedAccountOfTheSite()
        {
            // The server demands these credentials. Because the first stored account,
            // "test-wrong", fails, the file only arrives if later accounts are also tried.
            using (var server = new TestServer("test-user", "secret"))
            {
                server.Map("/private.mp4", 200, "video/mp4", _body);
                // Accounts are registered under the site detected for the server's address, so the
                // lookup for this URL finds both of them.
                SiteID site = VideoSite.DetectSite(server.BaseUrl);
                UserSettings.Instance.Accounts.Add(new Account("test-wrong", "nope", site));
                UserSettings.Instance.Accounts.Add(new Account("test-user", "secret", site));
                var main = new MainViewModel();

                main.NewUrl = server.Url("/private.mp4");
                main.AddCommand.Execute(null);

                AssertDownloaded(main, Path.Combine(_folder, "private.mp4"));
            }
        }

        /// <summary>
        /// Under Mono BinaryFormatter cannot save PersistentTask (its base names WPF's Brush), so
        /// the list carries the names the real task gives in a plain saved task.
        /// </summary>
        [Fact]
        public void SavedTaskTempFile_SurvivesTheStart_AndOtherTempFilesGo()
        {
            // Port 1 on loopback; the task is never started and serves only for its temp path and
            // its persistent form.
            TaskViewModel task = CreateTask("http://127.0.0.1:1/clip.mp4");
            // Single() also asserts that a plain download task owns exactly one temp path.
            string partial = task.Task.TempPaths.Single();
            File.WriteAllBytes(partial, _body);
            // A .part file in the same temp folder that no saved task names; startup cleanup must
            // delete it.
            string stray = Path.Combine(TempFolderSettings.getTempFolder(), Guid.NewGuid().ToString("N") + ".part");
            File.WriteAllText(stray, "left by a task nobody saved");
            string listFile = Path.Combine(UserSettings.DefaultPersistentPath, "tasks.dat");
            var manager = new PersistentManager(listFile);
            // Only the real task's temp file names are written, wrapped in the serializable
            // SavedTask whose Restore returns null.
            manager.AddTask(new SavedTask(task.CreatePersistentTask(0).TempFileNames));
            // The list is saved before MainViewModel is constructed, and the asserts below show
            // that construction reads it.
            manager.SaveState();
            try
            {
                var main = new MainViewModel();

                Assert.True(File.Exists(partial));
                Assert.False(File.Exists(stray));
                // Restore returns null, so the saved entry yields no restored download in the
                // list.
                Assert.Empty(main.PersistentDownloads);
            }
            finally
            {
                // Runs even when an assert fails, so later MainViewModel starts in other tests do
                // not find this saved task.
                File.Delete(listFile);
                File.Delete(partial);
            }
        }

        [Fact]
        public void AdultVideo_ShowsTheSafePreviewOnlyWhileAdultSitesAreLocked()
        {
            // Without a master password, an adult video keeps the default cover.
            Assert.Equal(CoverType.Default, CreateTask("http://127.0.0.1:1/clip.mp4", true).CoverType);
            // Setting a master password locks adult sites; the finally block clears it because the
            // settings are shared.
            UserSettings.Instance.MasterPassword = "lock";
            try
            {
                Assert.Equal(CoverType.SafePreview, CreateTask("http://127.0.0.1:1/clip.mp4", true).CoverType);
                // While locked, a non-adult video still gets the default cover.
                Assert.Equal(CoverType.Default, CreateTask("http://127.0.0.1:1/clip.mp4").CoverType);
            }
            finally
            {
                UserSettings.Instance.MasterPassword = null;
            }
        }

        [Fact]
        public void Popup_ClosesOnceByItself_OrAtOnceOnQuickClose()
        {
            // A 100 ms lifetime, after which the popup is expected to close by itself.
            var timed = new PopupMessageViewModel(PopupMessageType.TaskCompleted, "clip", TimeSpan.FromMilliseconds(100), _folder);
            int shown = 0, closed = 0, quickClosed = 0;
            var closedEvent = new ManualResetEventSlim();
            timed.ShowRequest += sender => shown++;
            timed.CloseRequest += sender => { closed++; closedEvent.Set(); };

            timed.Show();
            Assert.Equal(1, shown);
            Assert.False(timed.IsClosed);
            // Nothing calls close here, so the event can only come from the popup's own timer; the
            // wait gives up after 5 s.
            Assert.True(closedEvent.Wait(5000));
            // A manual close after the timed one must not raise CloseRequest again, so closed
            // stays at 1.
            timed.CloseExecute();
            Assert.True(timed.IsClosed);
            Assert.Equal(1, closed);

            var quick = new PopupMessageViewModel(PopupMessageType.DownloadError, "clip", TimeSpan.FromMilliseconds(100), _folder);
            quick.QuickCloseRequest += sender => quickClosed++;
            quick.CloseRequest += sender => closed++;
            quick.Show();
            // QuickClose must raise QuickCloseRequest instead of CloseRequest.
            quick.QuickClose();
            // Sleeps past the 100 ms lifetime, so a late timed close of the quick popup would be
            // counted.
            Thread.Sleep(300);
            Assert.True(quick.IsClosed);
            Assert.Equal(1, quickClosed);
            // closed is shared with the first popup, so it staying at 1 shows the quick popup
            // never raised CloseRequest, even after its timer ran out.
            Assert.Equal(1, closed);
        }

        /// <summary>
        /// The parsing item at the top of the list is replaced by the task, which writes the file.
        /// </summary>
        private void AssertDownloaded(MainViewModel main, string file)
        {
            // Polls for up to 30 s. OfType skips list entries that are not TaskViewModel, such as
            // the parsing item.
            Assert.True(SpinWait.SpinUntil(() => main.Tasks.OfType<TaskViewModel>().Any(task => task.IsFinished), 30000));
            // Single() plus the cast require the parsing item to be gone, leaving only the task.
            var done = (TaskViewModel)main.Tasks.Single();
            Assert.Equal(file, done.OutputPath);
            // Comparing full contents catches partial or repeated writes, not just a wrong size.
            Assert.Equal(_body, File.ReadAllBytes(file));
        }

        /// <summary>
        /// Marked serializable so PersistentManager can write it as part of the task list.
        /// </summary>
        [Serializable]
        private class SavedTask : IPersistentTask
        {
            private readonly List<string> _tempFileNames;

            public SavedTask(IEnumerable<string> tempFileNames)
            {
                // Copied into a list so the stored names do not depend on re-enumerating the
                // caller's sequence.
                _tempFileNames = tempFileNames.ToList();
            }

            public IEnumerable<string> TempFileNames
            {
                get { return _tempFileNames; }
            }

            public PersistentDownloadInfoViewModel Restore(MainViewModel mainViewModel)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a TaskViewModel directly from a selection result, without parsing. It has one 360
        /// quality of the given URL, a Download action and output at clip.mp4 in the test folder;
        /// isAdult only sets the video's adult flag.
        /// </summary>
        private TaskViewModel CreateTask(string url, bool isAdult = false)
        {
            var quality = new QualityInfo { m_url = url, m_extension = ".mp4", m_qualityID = 360 };
            var info = new SingleVideoInfo { m_url = url, m_title = "clip", m_isAdult = isAdult };
            info.m_qualities.Add(quality);
            var link = new Link(quality, TimeSpan.Zero);
            var result = new VideoSelectionResult(info, link, Path.Combine(_folder, "clip.mp4"), TaskAction.Download,
                OutputType.FromVideoFormat(link.VideoType), TimeSpan.Zero, PersistentParameters.NotPersistent, false);
            return new TaskViewModel(TaskParametersFactory.FromVideoSelectionResult(result, new TaskInfo(result, false)), null);
        }
    }
}
