/*
 * Turns a mail event status string into a brush for display. Each known status has a fixed colour,
 * and anything else, including null or a value that is not a string, gets the default. The brushes
 * are static, so every binding shares the same instances.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace DaltaVel.Converters
{
    public class EventMailToColorConverter : IValueConverter
    {
        #region IValueConverter implementation
        /// <summary>
        /// Processed and SoftBounce use the same ARGB value, so a processed event looks the same as
        /// an unknown status.
        /// </summary>
        private static SolidColorBrush Processed = new SolidColorBrush(Color.FromArgb(0xFF, 0xc6, 0xe0, 0x91));
        private static SolidColorBrush Queued = Brushes.Orange;
        private static SolidColorBrush Delivered = new SolidColorBrush(Color.FromArgb(0xFF, 0x89, 0xbf, 0x1d));
        private static SolidColorBrush LinkClicked = new SolidColorBrush(Color.FromArgb(0xFF, 0xb4, 0x7c, 0xd4));
        private static SolidColorBrush Opened = new SolidColorBrush(Color.FromArgb(0xFF, 0x5c, 0xc3, 0xcc));
        private static SolidColorBrush HardBounce = new SolidColorBrush(Color.FromArgb(0xFF, 0xd1, 0x46, 0x42));
        private static SolidColorBrush SoftBounce = new SolidColorBrush(Color.FromArgb(0xFF, 0xc6, 0xe0, 0x91));

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            // A null text, such as from a non-string value, matches no case and falls to the
            // default branch.
            switch (text)
            {
                case "Queued":
                    return Queued;
                case "Processed":
                    return Processed;
                case "Delivered":
                    return Delivered;
                case "Transient":
                    return Brushes.Gray;
                case "Opened":
                    return Opened;
                case "LinkClicked":
                    return LinkClicked;
                // Only "Bounced" maps to HardBounce. SoftBounce is reached only through the
                // default branch.
                case "Bounced":
                    return HardBounce;
                case "SubscriptionChanged":
                    return Brushes.HotPink;
                default:
                    return SoftBounce;
            }
        }

        /// <summary>
        /// Returns the brush it was given, not a status string, so a two-way binding would write
        /// the brush back unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        #endregion
    }
}
