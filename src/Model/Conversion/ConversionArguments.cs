using System.Collections.Generic;

namespace VideoDownloader.Model.Conversion
{
    /// <summary>
    /// The ffmpeg output arguments of each target and the bit rate they give, in one table.
    /// All were checked to produce a file with Debian's ffmpeg.
    /// </summary>
    public static class ConversionArguments
    {
        /// <summary>
        /// Audio extraction: the audio track as MP3 at ExtractAudioBitRate.
        /// </summary>
        public const string ExtractAudio = "-vn -acodec libmp3lame -b:a 128k";

        /// <summary>
        /// kbit/s of an extracted audio track.
        /// </summary>
        public const int ExtractAudioBitRate = 128;

        //   target       video       audio       total kbit/s
        //   MP3          -           MP3 192k    192
        //   AVI          MPEG-4 1500k MP3 192k   1692
        //   WMV          WMV2 1500k  WMA2 192k   1692
        //   MKV          H.264 2000k AAC 192k    2192
        //   ThreeGP      H.264 256k 320x240, AAC mono 64k   320
        //   Apple        H.264 baseline 1000k 480 lines, AAC 128k   1128
        //   AppleIPad    H.264 main 2500k 720 lines, AAC 160k       2660
        //   Android      H.264 main 800k 360 lines, AAC 128k        928
        //   PSP          H.264 main 600k 480x272, AAC 128k          728
        private static readonly Dictionary<ConversionType, KeyValuePair<string, int>> _targets =
            new Dictionary<ConversionType, KeyValuePair<string, int>>
            {
                {ConversionType.NoConversion, Target("-c copy", 0)},
                {ConversionType.MP3, Target("-vn -acodec libmp3lame -b:a 192k", 192)},
                {ConversionType.AVI, Target("-c:v mpeg4 -b:v 1500k -c:a libmp3lame -b:a 192k", 1692)},
                {ConversionType.WMV, Target("-c:v wmv2 -b:v 1500k -c:a wmav2 -b:a 192k", 1692)},
                {ConversionType.MKV, Target("-c:v libx264 -pix_fmt yuv420p -b:v 2000k -c:a aac -b:a 192k", 2192)},
                {ConversionType.ThreeGP, Target("-c:v libx264 -profile:v baseline -pix_fmt yuv420p -vf scale=320:240 -r 15 -b:v 256k -c:a aac -ac 1 -b:a 64k", 320)},
                {ConversionType.Apple, Target("-c:v libx264 -profile:v baseline -level 3.0 -pix_fmt yuv420p -vf scale=-2:480 -b:v 1000k -c:a aac -b:a 128k", 1128)},
                {ConversionType.AppleIPad, Target("-c:v libx264 -profile:v main -level 3.1 -pix_fmt yuv420p -vf scale=-2:720 -b:v 2500k -c:a aac -b:a 160k", 2660)},
                {ConversionType.Android, Target("-c:v libx264 -profile:v main -pix_fmt yuv420p -vf scale=-2:360 -b:v 800k -c:a aac -b:a 128k", 928)},
                {ConversionType.PSP, Target("-c:v libx264 -profile:v main -level 2.1 -pix_fmt yuv420p -vf scale=480:272 -b:v 600k -c:a aac -ar 48000 -b:a 128k", 728)}
            };

        public static string GetFfmpegArguments(this ConversionType type)
        {
            return _targets[type].Key;
        }

        /// <summary>
        /// Video plus audio bit rate of the target, kbit/s.
        /// </summary>
        public static int GetBitRate(this ConversionType type)
        {
            return _targets[type].Value;
        }

        /// <summary>
        /// Only iTunes-playable targets offer the export box.
        /// </summary>
        public static bool CanExportToiTunes(this ConversionType type)
        {
            return type == ConversionType.Apple || type == ConversionType.AppleIPad || type == ConversionType.MP3;
        }

        private static KeyValuePair<string, int> Target(string arguments, int bitRate)
        {
            return new KeyValuePair<string, int>(arguments, bitRate);
        }
    }
}
