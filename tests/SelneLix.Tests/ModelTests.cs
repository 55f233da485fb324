/*
 * Tests of the program's model classes. The settings and history tests write through the real
 * singletons, then build a second instance through the private constructor by reflection, so they
 * check what was persisted rather than what is held in memory. The other tests compute on Link and
 * QualityInfo values: size estimates, output extensions and quality picking. The free-space test
 * runs against the real temp drive, using very large sizes and durations to force each failure
 * result.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using FMDownloaderSDK;
using VideoDownloader.Enums;
using VideoDownloader.Model;
using VideoDownloader.Model.Automation;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.History;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Services;
using VideoDownloader.Settings;
using Xunit;

namespace SelneLix.Tests
{
    /// <summary>
    /// The program's own model: settings, history, size estimates, the free-space check and
    /// the link rules.
    /// </summary>
    public class ModelTests
    {
        [Fact]
        public void Settings_SurviveSaveAndAFreshLoad()
        {
            var settings = UserSettings.Instance;
            // A random value, so a value saved by an earlier run cannot make the check pass.
            int quality = new Random().Next(1, 100000);
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            settings.LastSelectedQuality = quality;
            settings.AutomationOutputFolder = folder;
            bool saved = false;
            // Kept in a variable so the handler can be removed from the shared singleton right
            // after the save.
            SettingsSavedEventHandler onSaved = (sender, e) => saved = true;
            settings.SettingsSaved += onSaved;
            settings.SaveToRegistry();
            settings.SettingsSaved -= onSaved;

            // The private constructor is the first-use load Instance runs.
            var fresh = (UserSettings) Activator.CreateInstance(typeof(UserSettings), true);

            Assert.True(saved);
            Assert.Equal(quality, fresh.LastSelectedQuality);
            Assert.Equal(folder, fresh.AutomationOutputFolder);
            // A fresh load must also fill in defaults: some remembered folders, and one checkbox
            // state per ConversionType value. The states are counted by distinct key, so
            // duplicates cannot make up for a missing type.
            Assert.NotEmpty(fresh.LastSelectedFolders);
            Assert.Equal(Enum.GetValues(typeof(ConversionType)).Length,
                         fresh.iTunesCheckBoxStates.Select(pair => pair.Item1).Distinct().Count());
        }

        [Fact]
        public void History_KeepsNewestFirst_SearchesRemovesClearsAndPersists()
        {
            var history = History.Instance;
            // The unique mark appears in the older item's title and, upper-cased, in the newer
            // item's path. The search must therefore span both fields, ignore case and match no
            // other history entry.
            string mark = Guid.NewGuid().ToString("N");
            var older = new HistoryItem { Title = "Alpha " + mark, Url = "http://127.0.0.1/a", OutputPath = "/v/a.mp4" };
            var newer = new HistoryItem { Title = "Beta", Url = "http://127.0.0.1/b", OutputPath = "/v/" + mark.ToUpper() + "/b.mp4" };
            history.Append(older);
            history.Append(newer);
            // Append puts the newest item first, at the lower index.
            Assert.True(history.IndexOf(newer) < history.IndexOf(older));

            var done = new ManualResetEventSlim();
            // The search runs asynchronously and signals through the callback; Result is read only
            // after the wait.
            SearchWorker worker = history.SearchAsync(mark, w => done.Set());
            Assert.True(done.Wait(5000));
            // Title of one, output path of the other, whatever the case.
            Assert.Equal(new[] { newer, older }, worker.Result);

            HistoryItem removed = null;
            EventHandler<HistoryItem> onRemove = (sender, item) => removed = item;
            history.RemoveEvent += onRemove;
            history.Remove(older);
            history.RemoveEvent -= onRemove;
            Assert.Same(older, removed);
            Assert.Equal(-1, history.IndexOf(older));

            // A fresh load shows the removal was saved, not just applied in memory.
            var reloaded = (History) Activator.CreateInstance(typeof(History), true);
            Assert.Contains(reloaded, item => item.OutputPath == newer.OutputPath);
            Assert.DoesNotContain(reloaded, item => item.Title == older.Title);

            history.Clear();
            Assert.Empty(history);
            // Clear is persisted too, so a fresh load comes back empty.
            Assert.Empty((History) Activator.CreateInstance(typeof(History), true));
        }

        [Fact]
        public void SizeEstimate_UsesDurationAndTargetBitRate()
        {
            var video = new Link(new QualityInfo { m_size = 5000000, m_extension = ".mp4" }, TimeSpan.FromSeconds(60));
            var audio = new Link(new QualityInfo { m_size = 700000, m_extension = ".mp3", m_hasVideo = false }, TimeSpan.FromSeconds(60));
            // The estimator is built with null, and the asserts below depend only on the links
            // passed in.
            var estimator = new OutputSizeEstimator(null);

            // The video link has no audio size of its own, so the estimate is 128 kbit/s over the
            // duration: 60 × 128,000 / 8 = 960,000 bytes.
            Assert.Equal(60 * 128000 / 8.0, estimator.AudioSize(new[] { video }));
            // An audio-only link keeps its reported size.
            Assert.Equal(700000, estimator.AudioSize(new[] { audio }));
            Assert.Equal(5000000, estimator.VideoSize(new[] { video }, ConversionType.NoConversion));
            // Converting to MKV uses 2,192,000 bit/s over 60 s: 60 × 2,192,000 / 8 = 16,440,000
            // bytes, well above the source's 5,000,000.
            Assert.Equal(60 * 2192000 / 8.0, estimator.VideoSize(new[] { video }, ConversionType.MKV));
        }

        [Fact]
        public void FreeSpaceCheck_NamesTheFolderThatLacksRoom()
        {
            // The output folder does not exist yet; the first check must create it, as the next
            // assert shows.
            string output = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "clip.mkv");

            Assert.Equal(FreeSpaceCheckingResult.EnoughFreeSpace,
                         Check(output, TaskAction.Download, 1000, TimeSpan.FromSeconds(1)));
            Assert.True(Directory.Exists(Path.GetDirectoryName(output)));
            // About 2.3 × 10^18 bytes cannot fit on any drive, and the temp path is the one
            // reported.
            Assert.Equal(FreeSpaceCheckingResult.NoFreeSpaceOnTempPath,
                         Check(output, TaskAction.Download, long.MaxValue / 4, TimeSpan.FromSeconds(1)));
            // A small download whose conversion would not fit anywhere.
            Assert.Equal(FreeSpaceCheckingResult.NoFreeSpaceOnOutputPath,
                         Check(output, TaskAction.DownloadAndConvert, 1000, TimeSpan.FromDays(100000)));
            // An empty output path throws ArgumentException instead of returning a result.
            Assert.Throws<ArgumentException>(() => Check("", TaskAction.Download, 1000, TimeSpan.Zero));
            // A non-recursive delete is enough because the checks only create the folder and never
            // write into it.
            Directory.Delete(Path.GetDirectoryName(output));
        }

        [Fact]
        public void OutputExtension_FollowsActionAndConversion()
        {
            var link = new Link(new QualityInfo { m_extension = ".webm" }, TimeSpan.Zero);

            // A plain download keeps the source extension, whatever conversion is passed.
            Assert.Equal(".webm", link.GetExtensionByActionAndConversion(TaskAction.Download, ConversionType.AVI));
            // Extracting audio gives .mp3.
            Assert.Equal(".mp3", link.GetExtensionByActionAndConversion(TaskAction.ExtractAudio, ConversionType.NoConversion));
            // Converting for Apple gives .mp4.
            Assert.Equal(".mp4", link.GetExtensionByActionAndConversion(TaskAction.DownloadAndConvert, ConversionType.Apple));
        }

        [Fact]
        public void PickLink_TakesTheHighestNotAboveTheQuality_ElseTheLowest()
        {
            Link low = Height(360), middle = Height(720), high = Height(1080);
            // The links are deliberately unsorted, so picking cannot rely on list order.
            var links = new[] { middle, high, low };

            Assert.Same(high, PlaylistQuality.Best.PickLink(links));
            Assert.Same(middle, PlaylistQuality.HD.PickLink(links));
            Assert.Same(low, PlaylistQuality.Mobile.PickLink(links));
            // A 480 limit rules out 720 and 1080, which leaves 360.
            Assert.Same(low, AutoQuality.Medium480.PickLink(links));
        }

        private static Link Height(int height)
        {
            // Only the quality ID is set; PickLink compares that number as the height.
            return new Link(new QualityInfo { m_qualityID = height }, TimeSpan.Zero);
        }

        /// <summary>
        /// Runs FreeSpaceChecker on a single link with the given size and duration, converting to
        /// MKV.
        /// </summary>
        private static FreeSpaceCheckingResult Check(string output, TaskAction action, long size, TimeSpan duration)
        {
            var info = new SingleVideoInfo();
            var link = new Link(new QualityInfo { m_size = size, m_extension = ".mp4" }, duration);
            var result = new VideoSelectionResult(info, link, output, action, OutputType.FromConversionType(ConversionType.MKV),
                                                  duration, PersistentParameters.NotPersistent, false);
            return new FreeSpaceChecker(result, link).Check();
        }
    }
}
