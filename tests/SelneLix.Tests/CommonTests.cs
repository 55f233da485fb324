/*
 * Checks two network-facing parts against an HttpListener on a loopback port. The first is the
 * update check of UpdatePageViewModel, which fetches a version string from
 * AppUpdater.UpdateAddress. The second is the statistics collector, which posts form-encoded
 * fields through HttpStatisticsSender. Each test answers a single request, on a background task or
 * through GetContextAsync.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Common.Statistics;
using Common.Tools;
using FmUpdater;
using VideoDownloader.Services;
using VideoDownloader.ViewModels;
using Xunit;

namespace SelneLix.Tests
{
    public class CommonTests
    {
        [Theory]
        [InlineData(1, true)]
        [InlineData(0, false)]
        public void UpdatePageShowsOnlyWhenServerOffersNewerVersion(int revisionStep, bool expected)
        {
            Version current = typeof(UpdatePageViewModel).Assembly.GetName().Version;
            var offered = new Version(current.Major, current.Minor, current.Build, current.Revision + revisionStep);
            string address;
            using (HttpListener listener = StartListener(out address))
            {
                string query = null;
                // Serves one request, keeping its query string and replying with the offered
                // version as UTF-8 text.
                Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    query = context.Request.Url.Query;
                    byte[] body = System.Text.Encoding.UTF8.GetBytes(offered.ToString());
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });
                // The address is static and is set before the view model starts its check.
                AppUpdater.UpdateAddress = address + "version";
                var page = new UpdatePageViewModel();
                var done = new ManualResetEventSlim();
                // Subscribing before StartUpdateCheck means a fast completion is not missed. The
                // wait below then allows up to 10 seconds.
                page.CheckForUpdateComplete += (s, e) => done.Set();

                page.StartUpdateCheck();

                Assert.True(done.Wait(10000));
                Assert.Equal(expected, page.NeedToShow());
                Assert.StartsWith("?app=Y2Mp3C&lang=", query);
            }
        }

        [Fact]
        public async Task StatisticsRecordIsPostedWithItsFields()
        {
            string address;
            using (HttpListener listener = StartListener(out address))
            {
                // Accepting is started before the message is sent, so the request is taken
                // whenever it arrives.
                Task<HttpListenerContext> received = listener.GetContextAsync();

                new FVDStatisticsCollectorBuilder(new BrowserInfo(), new SystemInfo())
                    .WithStatisticsSender(new HttpStatisticsSender(address))
                    .AddToCollector(CollectorFieldNames.AvailableYoutubeQualities, new[] { "720", "360" })
                    .GetCollector()
                    .SendMessage();

                // The delay acts as a 10 second timeout, and Same fails if the delay finished
                // first.
                Assert.Same(received, await Task.WhenAny(received, Task.Delay(10000)));
                HttpListenerContext context = await received;
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                context.Response.Close();
                // The body is read as key=value pairs joined by '&', with both sides unescaped. A
                // pair without '=' would throw here.
                Dictionary<string, string> fields = body.Split('&').Select(pair => pair.Split('='))
                    .ToDictionary(pair => Uri.UnescapeDataString(pair[0]), pair => Uri.UnescapeDataString(pair[1]));
                Assert.Equal("POST", context.Request.HttpMethod);
                Assert.Equal("SelneLix", fields[CollectorFieldNames.ProgramName]);
                // The quality array is expected to arrive joined by commas.
                Assert.Equal("720,360", fields[CollectorFieldNames.AvailableYoutubeQualities]);
                Assert.True(Guid.TryParse(fields[CollectorFieldNames.SessionID], out _));
            }
        }

        private static HttpListener StartListener(out string address)
        {
            // Binding to port 0 lets the system pick a free port, which is read back and then
            // released for HttpListener to use.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            address = "http://127.0.0.1:" + port + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            return listener;
        }
    }
}
