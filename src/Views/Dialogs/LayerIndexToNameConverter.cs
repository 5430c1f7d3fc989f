/*
 * Binding converter that shows a layer byte as its number, except 0xFF, which shows the
 * "all_rgb_layers" resource text. It works one way only, since ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ObvaTia.Views.Dialogs
{
    public class LayerIndexToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is byte layer)
            {
                if (layer == 0xFF)
                {
                    return Application.Current.Resources["all_rgb_layers"] as string;
                }
            }
            // Values that are not bytes also become plain text, and null becomes an empty string.
            return $"{value}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
