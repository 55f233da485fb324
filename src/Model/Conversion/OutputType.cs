/*
 * Maps video formats, audio formats and conversion targets to the file extension a task writes,
 * paired with the conversion that produces the file. Most callers get one of the shared static
 * instances. Device targets get a fresh instance on each call.
 */
using System;

namespace VideoDownloader.Model.Conversion
{
    /// <summary>
    /// The kind of file a task writes: its extension and, for a converted file, the conversion
    /// that makes it. Two output types are equal when their extensions are.
    /// </summary>
    [Serializable]
    public class OutputType
    {
        /// <summary>
        /// The empty extension is returned both for an unrecognised video format and for
        /// NoConversion.
        /// </summary>
        public static readonly OutputType Unknown = new OutputType(string.Empty, ConversionType.NoConversion);
        public static readonly OutputType FLV = new OutputType(".flv", ConversionType.NoConversion);
        public static readonly OutputType MP4 = new OutputType(".mp4", ConversionType.NoConversion);
        public static readonly OutputType WebM = new OutputType(".webm", ConversionType.NoConversion);
        /// <summary>
        /// Unlike FLV, MP4 and WebM, this instance carries a real target. A plain downloaded .3gp
        /// therefore reports ConversionType.ThreeGP from ToConversionType.
        /// </summary>
        public static readonly OutputType ThreeGP = new OutputType(".3gp", ConversionType.ThreeGP);
        public static readonly OutputType MP3 = new OutputType(".mp3", ConversionType.MP3);
        public static readonly OutputType AVI = new OutputType(".avi", ConversionType.AVI);
        public static readonly OutputType WMV = new OutputType(".wmv", ConversionType.WMV);
        public static readonly OutputType MKV = new OutputType(".mkv", ConversionType.MKV);

        private readonly string _extension;
        private readonly ConversionType _conversion;

        private OutputType(string extension, ConversionType conversion)
        {
            _extension = extension;
            _conversion = conversion;
        }

        public static OutputType FromVideoFormat(VideoFormat format)
        {
            switch (format)
            {
                case VideoFormat.FLV: return FLV;
                case VideoFormat.MP4: return MP4;
                case VideoFormat.WebM: return WebM;
                case VideoFormat.ThreeGP: return ThreeGP;
                default: return Unknown;
            }
        }

        /// <summary>
        /// The argument is not read, because MP3 is the only AudioFormat member.
        /// </summary>
        public static OutputType FromAudioFormat(AudioFormat format)
        {
            return MP3;
        }

        /// <summary>
        /// For example, Android gives a new object with ".mp4" whose ToConversionType is Android.
        /// That object is a different reference from the static MP4.
        /// </summary>
        public static OutputType FromConversionType(ConversionType type)
        {
            switch (type)
            {
                case ConversionType.MP3: return MP3;
                case ConversionType.AVI: return AVI;
                case ConversionType.WMV: return WMV;
                case ConversionType.MKV: return MKV;
                case ConversionType.ThreeGP: return ThreeGP;
                // A caller that wants the downloaded file's own extension must not come through
                // here. Link.GetExtensionByActionAndConversion avoids it by returning the link's
                // extension for NoConversion.
                case ConversionType.NoConversion: return Unknown;
                // Apple, AppleIPad, Android and PSP are all MP4 files.
                default: return new OutputType(".mp4", type);
            }
        }

        public string GetFileExtension()
        {
            return _extension;
        }

        public ConversionType ToConversionType()
        {
            return _conversion;
        }
    }
}
