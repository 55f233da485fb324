using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace VideoDownloader.ViewModels.Converters
{
    /// <summary>
    /// Paints an image with Uniform stretch: a DrawingImage becomes a DrawingBrush of its drawing,
    /// any other ImageSource an ImageBrush. Anything else gives null.
    /// </summary>
    [ValueConversion(typeof(ImageSource), typeof(Brush))]
    public class ImageSourceToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var drawingImage = value as DrawingImage;
            if (drawingImage != null)
                return new DrawingBrush(drawingImage.Drawing) { Stretch = Stretch.Uniform };

            var imageSource = value as ImageSource;
            if (imageSource == null)
                return null;
            return new ImageBrush(imageSource) { Stretch = Stretch.Uniform };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
