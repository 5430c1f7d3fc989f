using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ObvaTia.Views.Pages
{
    /// <summary>
    /// Picks a key's entry for the current layer: the first value is the key's per-layer list, the
    /// second the layer index.
    /// </summary>
    public class LayerItemConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length == 2 && values[0] is IList items && values[1] is int index && index >= 0 && index < items.Count)
            {
                return items[index];
            }
            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
