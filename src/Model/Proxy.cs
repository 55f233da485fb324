/*
 * Proxy endpoint and optional login, which ThumbnailTools applies when asked.
 */
namespace VideoDownloader.Model
{
    public class Proxy
    {
        public string Address { get; set; }

        public int Port { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }
    }
}
