/*
 * Turns the three one-click choices (action, quality, output folder) into the task action and
 * conversion target that a task runs with. Both are read-only after construction and are worked
 * out on each read from AutoAction, so they always agree with it.
 */
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;

namespace VideoDownloader.Model.Automation
{
    /// <summary>
    /// The one-click choices, with the task action and conversion they mean.
    /// </summary>
    public class AutomationParameters
    {
        public AutomationParameters(AutoAction action, AutoQuality quality, string outputFolder)
        {
            AutoAction = action;
            Quality = quality;
            OutputFolder = outputFolder;
        }

        public AutoAction AutoAction { get; private set; }

        public AutoQuality Quality { get; private set; }

        public string OutputFolder { get; private set; }

        /// <summary>
        /// ConvertToMP3 maps to DownloadAndConvert and Download maps to Download. ExtractAudio maps
        /// to TaskAction.ExtractAudio, whose MP3 encoding comes from
        /// ConversionArguments.ExtractAudio rather than from Conversion.
        /// </summary>
        public TaskAction Action
        {
            get
            {
                switch (AutoAction)
                {
                    case AutoAction.ExtractAudio: return TaskAction.ExtractAudio;
                    case AutoAction.ConvertToMP3: return TaskAction.DownloadAndConvert;
                    default: return TaskAction.Download;
                }
            }
        }

        public ConversionType Conversion
        {
            // Only ConvertToMP3 yields a target (MP3). Download and ExtractAudio both give
            // NoConversion.
            get { return AutoAction == AutoAction.ConvertToMP3 ? ConversionType.MP3 : ConversionType.NoConversion; }
        }
    }
}
