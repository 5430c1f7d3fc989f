// Stand-in for the WPF-UI control library: a button that shows a symbol icon.
using System.Windows;

namespace Wpf.Ui.Controls
{
    public enum SymbolRegular
    {
        Empty,
        Add24
    }

    public class Button : System.Windows.Controls.Button
    {
        /// <summary>
        /// This stub overwrites Content when Icon is set ("+" for Add24, otherwise null); WPF-UI
        /// draws the icon beside the Content.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(SymbolRegular), typeof(Button),
            new PropertyMetadata(SymbolRegular.Empty, (d, e) => ((Button)d).Content = (SymbolRegular)e.NewValue == SymbolRegular.Add24 ? "+" : null));

        public SymbolRegular Icon
        {
            get => (SymbolRegular)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
    }
}
