/*
 * Maps an HcaiStatus value to a brush for WPF bindings: ReceivedByAdjuster shows red,
 * PartiallyAdjusted orange, Adjusted green, and every other status black.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

using Pelterel.HcaiPms.Client.Enums;

namespace Hcai.Converters
{
    public class AdjStatus2ColorConverter : IValueConverter
    {
        /// <summary>
        /// These are shared static instances from System.Windows.Media.Brushes, so every call hands
        /// back the same brush object.
        /// </summary>
        private static readonly SolidColorBrush BrushAdj = Brushes.Green;
        private static readonly SolidColorBrush BrushNotAdj = Brushes.Red;
        private static readonly SolidColorBrush BrushPartAdj = Brushes.Orange;
        private static readonly SolidColorBrush BrushDef = Brushes.Black;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding source must supply an HcaiStatus, because the value is unboxed with a
            // direct cast.
            switch ((HcaiStatus)value)
            {
                case HcaiStatus.ReceivedByAdjuster:
                    return BrushNotAdj;
                case HcaiStatus.PartiallyAdjusted:
                    return BrushPartAdj;
                case HcaiStatus.Adjusted:
                    return BrushAdj;
                default:
                    return BrushDef;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
