/*
 * Downloads a parsed M3U playlist through PlaylistViewModel against a TestServer, and checks that
 * PlaylistXmlReader remembers a playlist's folder. Run parses the list, keeps the entries at the
 * given indices and targets a folder named after the playlist title under a per-test root. It then
 * starts the playlist and returns the Completed arguments after waiting up to 60 s. Dispose
 * removes the root.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using FMDownloaderSDK;
using VideoDownloader.Model;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.CustomEventArgs;
using VideoDownloader.Model.Enums;
using VideoDownloader.Services;
using VideoDownloader.ViewModels;
using Xunit;

namespace SelneLix.Tests
{
    /// <summary>
    /// A parsed M3U list downloaded through PlaylistViewModel, and the remembered playlist folder.
    /// </summary>
    public class PlaylistTests : IDisposable
    {
        /// <summary>
        /// Playlist title "Mix" with three entries on root-relative paths resolved against the
        /// server; indices 0 and 2 are One and Three.
        /// </summary>
        private const string List = "#EXTM3U\n#PLAYLIST:Mix\n#EXTINF:5,One\n/one.mp4\n#EXTINF:5,Two\n/two.mp4\n#EXTINF:5,Three\n/three.mp4\n";
        private readonly string _root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Two bodies of different lengths and byte patterns, so swapped or mixed-up files fail the
        /// comparison.
        /// </summary>
        private readonly byte[] _one = Enumerable.Range(0, 50000).Select(i => (byte)i).ToArray();
        private readonly byte[] _three = Enumerable.Range(0, 70000).Select(i => (byte)(i * 3)).ToArray();

        public void Dispose()
        {
            // The reader test never creates the root, hence the existence check.
            if (Directory.Exists(_root)) Directory.Delete(_root, true);
        }

        [Fact]
        public void CheckedVideos_ArriveInThePlaylistFolder()
        {
            using (var server = new TestServer())
            {
                server.Map("/list.m3u", "audio/x-mpegurl", List);
                server.Map("/one.mp4", 200, "video/mp4", _one);
                // Two is served but not picked, so its absence shows that only the checked entries
                // are downloaded.
                server.Map("/two.mp4", 200, "video/mp4", new byte[10]);
                server.Map("/three.mp4", 200, "video/mp4", _three);
                CompletedEventArgs result = Run(server, 0, 2);

                string folder = Path.Combine(_root, "Mix");
                Assert.True(result.IsSuccess);
                // For a playlist, the reported output is the folder, not a single file.
                Assert.Equal(folder, result.OutputPath);
                Assert.Equal(_one, File.ReadAllBytes(Path.Combine(folder, "One.mp4")));
                Assert.Equal(_three, File.ReadAllBytes(Path.Combine(folder, "Three.mp4")));
                Assert.False(File.Exists(Path.Combine(folder, "Two.mp4")));
            }
        }

        [Fact]
        public void FailedVideo_IsThePlaylistsError_AndTheNextStillRuns()
        {
            using (var server = new TestServer())
            {
                server.Map("/list.m3u", "audio/x-mpegurl", List);
                // one.mp4 is left unmapped so that the first picked entry fails.
                server.Map("/three.mp4", 200, "video/mp4", _three);
                CompletedEventArgs result = Run(server, 0, 2);

                // One failed entry makes the whole playlist unsuccessful, yet Three is still
                // downloaded.
                Assert.False(result.IsSuccess);
                Assert.Equal(_three, File.ReadAllBytes(Path.Combine(_root, "Mix", "Three.mp4")));
            }
        }

        [Fact]
        public void PlaylistFolder_IsOfferedAgainByANewReader()
        {
            // A unique key, so entries stored by earlier runs cannot collide with it.
            string id = "http://127.0.0.1/" + Guid.NewGuid().ToString("N") + ".m3u";

            new PlaylistXmlReader().AddPlaylistToPlaylistDictionary(id, _root);

            // A second reader finds the folder, which shows the first one saved it.
            Assert.Equal(_root, new PlaylistXmlReader().GetPlaylistDictionary()[id]);
        }

        private CompletedEventArgs Run(TestServer server, params int[] picked)
        {
            // The cast requires the list URL to parse as a playlist.
            var info = (PlaylistInfo)VideoSite.Parse(server.Url("/list.m3u")).Info;
            var selection = new PlaylistSelectionResult(info, picked.Select(i => info.m_videos[i]).ToList(), Path.Combine(_root, info.m_title),
                                                        TaskAction.Download, OutputType.Unknown, ConversionType.NoConversion, PlaylistQuality.Best);
            var playlist = new PlaylistViewModel(selection);
            CompletedEventArgs result = null;
            var done = new ManualResetEventSlim();
            playlist.Completed += (sender, e) =>
            {
                result = e;
                done.Set();
            };

            playlist.StartAndQueue();

            // Completed must fire within 60 s, and by then the playlist must report itself
            // finished.
            Assert.True(done.Wait(TimeSpan.FromSeconds(60)));
            Assert.True(playlist.IsFinished);
            return result;
        }
    }
}
