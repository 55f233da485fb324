// Replaces the data types of the maker's video-site SDK (site IDs, video, playlist and quality infos).
// Instead of the SDK's own site readers filling them, VideoSite.Parse fills them from what the server
// at the URL answers; the types only hold that answer and let a visitor walk it.
using System;
using System.Collections.Generic;

namespace FMDownloaderSDK
{
    public enum SiteID
    {
        None = 0,
        AutoDetect,
        YouTube,
        Facebook,
        Nicovideo,
        Vkontakte,
        Yandex,
        Mail_RU
    }

    public interface IInfoVisitor
    {
        void Visit(SingleVideoInfo info);
        void Visit(PlaylistInfo info);
    }

    [Serializable]
    public abstract class AbstractInfo
    {
        public string m_url;
        public string m_title;
        /// <summary>(int)SiteID</summary>
        public int m_siteID;
        public bool m_isAdult;
        public string m_thumbnailUrl;
        public List<string> m_keywords = new List<string>();

        /// <summary>"Video" or "Playlist".</summary>
        public abstract string GetUrlType();

        public abstract void Visit(IInfoVisitor visitor);
    }

    [Serializable]
    public class SingleVideoInfo : AbstractInfo
    {
        public TimeSpan m_duration;
        public List<QualityInfo> m_qualities = new List<QualityInfo>();

        public override string GetUrlType()
        {
            return "Video";
        }

        public override void Visit(IInfoVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    [Serializable]
    public class PlaylistInfo : AbstractInfo
    {
        public List<SingleVideoInfo> m_videos = new List<SingleVideoInfo>();

        public override string GetUrlType()
        {
            return "Playlist";
        }

        public override void Visit(IInfoVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    [Serializable]
    public class QualityInfo
    {
        /// <summary>The height the page states (720, 1080...), 0 when unknown.</summary>
        public int m_qualityID;
        /// <summary>Absolute URL of the media file.</summary>
        public string m_url;
        /// <summary>Bytes, from Content-Length, 0 when unknown.</summary>
        public long m_size;
        /// <summary>".mp4", ".webm", ".mp3"... from the URL path or the content type.</summary>
        public string m_extension;
        /// <summary>False for an audio-only file.</summary>
        public bool m_hasVideo = true;
        /// <summary>Set when the site asked for a login; the download sends them again.</summary>
        public string m_login;
        public string m_password;
    }
}
