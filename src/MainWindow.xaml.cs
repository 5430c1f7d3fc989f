using System.Windows;
using ObvaTia.ViewModels;

namespace ObvaTia
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lists the keyboards once the window is open.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            (DataContext as KeyLayersViewModel)?.RefreshKeyboardDevices();
        }
    }
}
