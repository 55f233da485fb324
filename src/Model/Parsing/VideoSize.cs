/*
 * A frame size compared by value, so two separately built sizes with the same numbers count as
 * equal.
 */
namespace VideoDownloader.Model.Parsing
{
    /// <summary>
    /// Frame size of a video; 0 where the site does not tell.
    /// </summary>
    public class VideoSize
    {
        public static readonly VideoSize Empty = new VideoSize(0, 0);

        public VideoSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as VideoSize;
            return other != null && other.Width == Width && other.Height == Height;
        }

        public override int GetHashCode()
        {
            // For example, (0, 720) hashes to 720. Sizes made by Link have width 0, so their hash
            // is their height.
            return Width * 31 + Height;
        }

        public static bool operator ==(VideoSize left, VideoSize right)
        {
            // Checking left for null first avoids calling Equals on null. Two nulls are equal, and
            // null against a size is not.
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(VideoSize left, VideoSize right)
        {
            return !(left == right);
        }
    }
}
