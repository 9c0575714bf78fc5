// Stand-in for TX Text Control's WPF MeasureConverter (commercial, not served).
using System;
using System.Globalization;
using System.Windows.Data;

namespace TXTextControl.WPF
{
    public enum MeasuringUnit { DeviceIndependentPixel, Inch, Cm, Mm, Point, Twip }

    /// <summary>Converts WPF units (1/96 inch) to Unit and back; ConvertBack answers whole WPF units.</summary>
    public class MeasureConverter : IValueConverter
    {
        public MeasuringUnit Unit { get; set; }

        private double WpfUnitsPerUnit
        {
            get
            {
                switch (Unit)
                {
                    case MeasuringUnit.Inch: return 96;
                    case MeasuringUnit.Cm: return 96 / 2.54;
                    case MeasuringUnit.Mm: return 96 / 25.4;
                    case MeasuringUnit.Point: return 96 / 72.0;
                    case MeasuringUnit.Twip: return 96 / 1440.0;
                    default: return 1;
                }
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            System.Convert.ToDouble(value, culture) / WpfUnitsPerUnit;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            (int)Math.Round(System.Convert.ToDouble(value, culture) * WpfUnitsPerUnit);
    }
}
