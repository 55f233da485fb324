using System;
using System.Linq;
using FMDownloaderSDK;
using Xunit;

namespace SelneLix.Tests
{
    /// <summary>
    /// The video-site replacement against a local server.
    /// </summary>
    public class SiteReplacementTests
    {
        [Fact]
        public void Page_GivesOneQualityPerSourceWithItsSize()
        {
            using (var server = new TestServer())
            {
                server.Map("/v720.mp4", 200, "video/mp4", new byte[720]);
                server.Map("/media/big", 200, "video/webm", new byte[1080]);
                server.Map("/watch", "text/html", "<html><head><title>Clip &amp; more</title><meta property=\"video:duration\" content=\"75\">"
                    + "<meta name=\"rating\" content=\"adult\"></head><body><video poster=\"/p.jpg\"><source src=\"v720.mp4\" height=\"720\">"
                    + "<source src='/media/big' label='1080p'></video></body></html>");

                ParseResult result = VideoSite.Parse(server.Url("/watch"));

                var info = (SingleVideoInfo)result.Info;
                Assert.Equal("Clip & more", info.m_title);
                Assert.Equal(TimeSpan.FromSeconds(75), info.m_duration);
                Assert.True(info.m_isAdult);
                Assert.Equal(server.Url("/p.jpg"), info.m_thumbnailUrl);
                Assert.Equal(new[] { "720 720 .mp4 " + server.Url("/v720.mp4"), "1080 1080 .webm " + server.Url("/media/big") },
                    info.m_qualities.Select(q => q.m_qualityID + " " + q.m_size + " " + q.m_extension + " " + q.m_url));
            }
        }

        [Fact]
        public void M3uList_GivesPlaylistOfItsMediaUrls()
        {
            using (var server = new TestServer())
            {
                server.Map("/a.mp3", 200, "audio/mpeg", new byte[10]);
                server.Map("/b", 200, "video/mp4", new byte[20]);
                server.Map("/list.m3u", "audio/x-mpegurl", "#EXTM3U\n#PLAYLIST:Mix\n#EXTINF:61,First song\na.mp3\n" + server.Url("/b") + "\n");

                var playlist = (PlaylistInfo)VideoSite.Parse(server.Url("/list.m3u")).Info;

                Assert.Equal("Mix", playlist.m_title);
                Assert.Equal(new[] { "First song 61 10 .mp3 False", "b 0 20 .mp4 True" }, playlist.m_videos.Select(v => v.m_title + " "
                    + v.m_duration.TotalSeconds + " " + v.m_qualities[0].m_size + " " + v.m_qualities[0].m_extension + " " + v.m_qualities[0].m_hasVideo));
            }
        }

        [Fact]
        public void PrivateVideo_NeedsLoginAndTakesOnlyTheRightOne()
        {
            using (var server = new TestServer("ann", "secret"))
            {
                server.Map("/private.mp4", 200, "video/mp4", new byte[5]);
                string url = server.Url("/private.mp4");

                Assert.Equal(ParseStatus.LoginRequired, VideoSite.Parse(url).Status);
                Assert.Equal(ParseStatus.LoginFailed, VideoSite.Parse(url, "ann", "wrong").Status);
                ParseResult result = VideoSite.Parse(url, "ann", "secret");
                Assert.Equal(ParseStatus.Success, result.Status);
                Assert.Equal("secret", ((SingleVideoInfo)result.Info).m_qualities[0].m_password);
            }
        }

        [Fact]
        public void MissingServer_IsConnectionError()
        {
            string url;
            using (var server = new TestServer())
            {
                url = server.Url("/v.mp4");
            }

            Assert.Equal(ParseStatus.ConnectionError, VideoSite.Parse(url).Status);
        }
    }
}
