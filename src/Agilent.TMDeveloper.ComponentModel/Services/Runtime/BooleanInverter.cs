/*
 * WPF value converter that negates a boolean in both directions, so a binding can show or edit the
 * opposite of a flag.
 */
using System;
using System.Windows.Data;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
    public class BooleanInverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Parsing the text form accepts a bool or the strings "True"/"False"; null fails on
            // ToString and other text throws FormatException.
            bool inVal = bool.Parse(value.ToString());
            return !inVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool invertVal = bool.Parse(value.ToString());
            return !invertVal;
        }

        #endregion
    }
}
