/*
 * WPF value converter that hides an element when the bound boolean is true and shows it when
 * false; Hidden keeps the element's layout space, unlike Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
    public class BooleanToHiddenVisibility : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visibility = Visibility.Visible;

            // Parsing the text form accepts bools and "True"/"False" strings in any case; any
            // other text throws FormatException.
            bool inVal = bool.Parse(value.ToString());
            if (inVal == true)
            {
                visibility = Visibility.Hidden;
            }
            else
            {
                visibility = Visibility.Visible;
            }

            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: a Visibility is never turned back into a boolean.
            throw new NotSupportedException();

        }

        #endregion
    }
}
