/*
 * WPF value converters and a brush helper that turn model values into display values. They map a
 * task state to a taskbar progress state, a date to an age bucket, an error count to a localized
 * label, and time spans to clock-style text. Input of an unexpected type yields null, except in
 * the date converter, which yields AgeClass.Unknown. Only TimeSpanToStringConverter supports
 * ConvertBack; the others throw there, so they suit one-way bindings only.
 */
namespace VideoDownloader.Converters
{
    using System;
    using System.Text;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shell;
    using VideoDownloader.Model.Enums;
    using VideoDownloader.Enums;

    [ValueConversion(typeof(AllTasksState), typeof(TaskbarItemProgressState))]
    public class AllTaskStateToTaskbarProgressStateConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            if (value is AllTasksState)
            {
                switch ((AllTasksState)value)
                {
                    case AllTasksState.Normal:
                        return TaskbarItemProgressState.Normal;
                    case AllTasksState.OnPause:
                        return TaskbarItemProgressState.Paused;
                    // Indeterminate maps to None, so the taskbar shows no progress indicator
                    // rather than an indeterminate one.
                    case AllTasksState.Indeterminate:
                        return TaskbarItemProgressState.None;
                    case AllTasksState.Error:
                        return TaskbarItemProgressState.Error;
                    // Any enum value not listed above yields null.
                    default:
                        return null;
                }
                
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A two-way binding that writes back through this converter throws here.
            throw new NotImplementedException();
        }

        #endregion
    }

    /// <summary>
    /// Lazily creates and caches two static brushes, so every caller shares the same brush
    /// instances.
    /// </summary>
    internal static class SpeedColors {

        private static System.Windows.Media.SolidColorBrush _speedUnlimitedBrush;
        private static System.Windows.Media.SolidColorBrush _speedLimitedBrush;

        public static System.Windows.Media.SolidColorBrush GetSpeedUnlimitedBrush() {
            if (_speedUnlimitedBrush == null) {
                // Brushes.Gray is itself a shared system brush, so it is stored as it is.
                _speedUnlimitedBrush = Brushes.Gray;
            }
            return _speedUnlimitedBrush;
        }

        public static System.Windows.Media.SolidColorBrush GetSpeedLimitedBrush() {
            if (_speedLimitedBrush == null) {
                // The brush is parsed from hex text on the first call only; later calls return the
                // cached instance.
                _speedLimitedBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#da6565"));
            }
            return _speedLimitedBrush;
        }
    }

    [ValueConversion(typeof(DateTime), typeof(AgeClass))]
    public class DateTimeToAgeClassConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is DateTime))
                return AgeClass.Unknown;

            DateTime dt = (DateTime)value;
            AgeClass ageClass = AgeClass.Unknown;

            // Buckets are measured from midnight today, so any future date also counts as Today.
            if (dt >= DateTime.Today)
            {
                ageClass = AgeClass.Today;
            }
            else if (dt >= DateTime.Today.AddDays(-1))
            {
                ageClass = AgeClass.Yesterday;
            }
            else if (dt >= DateTime.Today.AddDays(-7))
            {
                ageClass = AgeClass.ThisWeek;
            }
            else if (dt >= DateTime.Today.AddDays(-30))
            {
                ageClass = AgeClass.ThisMonth;
            }
            else
            {
                ageClass = AgeClass.BeforeThisMonth;
            }
            return ageClass;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    [ValueConversion(typeof(Int32), typeof(string))]
    public class ErrorTracksNumConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;
            if (value is int)
            {
                int errorCount = (int)value;
                // A zero count gives an empty string, so nothing is displayed.
                if (errorCount == 0)
                {
                    return string.Empty;
                }
                else
                {
                    // Only exactly one uses the singular resource. A count of 3 gives "(3 " +
                    // Errors + ")", and negative counts also take the plural branch.
                    if (errorCount == 1)
                    {
                        return "(" + errorCount.ToString() + " " + DravotoVideoDownloader.Error + ")";
                    }
                    else
                    {
                        return "(" + errorCount.ToString() + " " + DravotoVideoDownloader.Errors + ")";
                    }
                }
            }
            else
                return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    [ValueConversion(typeof(DateTime), typeof(string))]
    public class TimeSpanToStringConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is TimeSpan))
                return null;
            TimeSpan timeSpan = (TimeSpan)value;
            // A string converter parameter is used as a standard TimeSpan format and skips the
            // custom layout below.
            string format = parameter as string;

            if(format != null){
                return timeSpan.ToString(format);
            }

            // Hours use TotalHours, so they are not capped at 24; 26 hours gives "26:00:00". For
            // example, 1h5m3s gives "1:05:03", 4m7s gives "4:07", and zero or negative spans give
            // an empty string.
            StringBuilder builder = new StringBuilder();
            if (timeSpan.TotalHours >= 1)
            {
                builder.Append((int)timeSpan.TotalHours);
                builder.Append(":");
            }
            // A span under one second but above zero still gives "0:00".
            if (timeSpan.TotalSeconds > 0)
            {
                // Minutes are zero-padded only when there is a preceding hour part.
                if (timeSpan.TotalHours >= 1)
                {
                    builder.Append(timeSpan.Minutes.ToString("00"));
                }
                else
                {
                    builder.Append(timeSpan.Minutes);
                }
                builder.Append(":");
            }
            if (timeSpan.TotalSeconds > 0)
            {
                builder.Append(timeSpan.Seconds.ToString("00"));
            }
            return builder.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string s = value as string;
            if (value == null)
                return null;
            // TimeSpan.Parse throws on text it cannot parse.
            return TimeSpan.Parse(s);

        }
        #endregion
    }

    public class EstimatedTimeConverter : IValueConverter
    {
        #region IValueConverter Members
        /// <summary>
        /// Formats a remaining-time estimate. TimeSpan.MaxValue shows as "∞", a day or more shows
        /// the Unestimated resource, and anything shorter uses the same layout as
        /// TimeSpanToStringConverter. For example, 2h3m9s gives "2:03:09".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;
            if (value is TimeSpan)
            {
                TimeSpan timeSpan = (TimeSpan)value;

                if (timeSpan == TimeSpan.MaxValue)
                {
                    return "∞";
                }

                StringBuilder builder = new StringBuilder();
                if (timeSpan.TotalHours >= 1)
                {
                    if (timeSpan.TotalDays >= 1)
                    {
                        return DravotoVideoDownloader.Unestimated;
                    }
                    // The Hours component is sufficient here because spans of a day or more have
                    // already returned.
                    builder.Append(timeSpan.Hours);
                    builder.Append(":");
                }
                if (timeSpan.TotalSeconds > 0)
                {
                    if (timeSpan.TotalHours >= 1)
                    {
                        builder.Append(timeSpan.Minutes.ToString("00"));
                    }
                    else
                    {
                        builder.Append(timeSpan.Minutes);
                    }
                    builder.Append(":");
                }
                if (timeSpan.TotalSeconds > 0)
                {
                    builder.Append(timeSpan.Seconds.ToString("00"));
                }
                return builder.ToString();
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
