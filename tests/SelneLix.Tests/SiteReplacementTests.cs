/*
 * Tests VideoSite.Parse on a plain HTML page served by a local TestServer, and on a server that
 * has already been closed.
 */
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
                // Covers an &amp; entity in the title, a duration meta tag, an adult rating, a
                // relative poster and two sources. One source has a height attribute and the other
                // a label, with the path in double quotes for one and single quotes for the other.
                server.Map("/watch", "text/html", "<html><head><title>Clip &amp; more</title><meta property=\"video:duration\" content=\"75\">"
                    + "<meta name=\"rating\" content=\"adult\"></head><body><video poster=\"/p.jpg\"><source src=\"v720.mp4\" height=\"720\">"
                    + "<source src='/media/big' label='1080p'></video></body></html>");

                ParseResult result = VideoSite.Parse(server.Url("/watch"));

                var info = (SingleVideoInfo)result.Info;
                Assert.Equal("Clip & more", info.m_title);
                Assert.Equal(TimeSpan.FromSeconds(75), info.m_duration);
                Assert.True(info.m_isAdult);
                Assert.Equal(server.Url("/p.jpg"), info.m_thumbnailUrl);
                // Qualities come out in page order. The IDs come from the height attribute and the
                // label, the sizes match the served byte counts (720 and 1,080), the webm
                // extension matches the source's content type, and the URLs are made absolute.
                Assert.Equal(new[] { "720 720 .mp4 " + server.Url("/v720.mp4"), "1080 1080 .webm " + server.Url("/media/big") },
                    info.m_qualities.Select(q => q.m_qualityID + " " + q.m_size + " " + q.m_extension + " " + q.m_url));
            }
        }

        [Fact]
        public void MissingServer_IsConnectionError()
        {
            string url;
            using (var server = new TestServer())
            {
                // The server is disposed before parsing, so nothing answers at this URL.
                url = server.Url("/v.mp4");
            }

            Assert.Equal(ParseStatus.ConnectionError, VideoSite.Parse(url).Status);
        }
    }
}
