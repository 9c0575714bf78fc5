/*
 * Maps an HcaiStatus binding value to the pack URI string of a status icon for display. The
 * conversion runs one way only, since ConvertBack throws.
 */
using Pelterel.HcaiPms.Client.Enums;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Hcai.Converters
{
    public class Status2ImageConverter : IValueConverter
    {
        private const string StateResource = @"/Hcai;component/Resources/Images/Status";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed straight to HcaiStatus, so a null value throws instead of
            // reaching the default branch.
            switch ((HcaiStatus)value)
            {
                case HcaiStatus.NotApproved:
                    return @"/Hcai;component/Resources/Images/Status/circle-not-approved-red.png";
                case HcaiStatus.PartiallyApproved:
                    return @"/Hcai;component/Resources/Images/Status/circle-partically-approved-orange.png";
                case HcaiStatus.FullyApproved:
                    return @"/Hcai;component/Resources/Images/Status/circle-approved-green.png";
                case HcaiStatus.Received:
                    return @"/Hcai;component/Resources/Images/Status/successfully-delivered.png";
                case HcaiStatus.Urgent:
                // Both urgent statuses share one icon.
                case HcaiStatus.UrgentResponse:
                    return @"/Hcai;component/Resources/Images/Status/message_urgent_brown.png";

                // Any other status yields an empty string rather than an image path.
                default: return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
