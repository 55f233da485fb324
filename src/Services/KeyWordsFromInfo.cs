using System.Collections.Generic;
using FMDownloaderSDK;

namespace VideoDownloader.Services
{
    /// <summary>
    /// Collects the keywords of a video or playlist info.
    /// </summary>
    public class KeyWordsFromInfo : IInfoVisitor
    {
        private readonly List<string> _keywords = new List<string>();

        public void Visit(SingleVideoInfo info)
        {
            _keywords.AddRange(info.m_keywords);
        }

        public void Visit(PlaylistInfo info)
        {
            _keywords.AddRange(info.m_keywords);
        }

        public bool HasKeywords()
        {
            return _keywords.Count > 0;
        }

        /// <summary>
        /// The keywords joined with ','.
        /// </summary>
        public string Keywords()
        {
            return string.Join(",", _keywords);
        }
    }
}
