/*
 * Code-behind that forwards the page's button clicks, search text and keycode clicks to the
 * KeyLayersViewModel set as DataContext, which does the work. Only the About button acts on its
 * own, opening its dialog through UiHelper.
 */
using System.Windows;
using System.Windows.Controls;
using ObvaTia.Helpers;
using ObvaTia.ViewModels;
using ObvaTia.Views.Dialogs;

namespace ObvaTia.Views.Pages
{
    /// <summary>
    /// The keyboard page: devices, the key layout of the current layer and the keycode palette.
    /// </summary>
    public partial class KeyLayersPage : UserControl
    {
        /// <summary>
        /// This is null until the DataContext is a KeyLayersViewModel; every handler uses ?. so its
        /// click does nothing until then.
        /// </summary>
        private KeyLayersViewModel ViewModel => DataContext as KeyLayersViewModel;

        public KeyLayersPage()
        {
            InitializeComponent();
        }

        private void OnRefreshClick(object sender, RoutedEventArgs e)
        {
            ViewModel?.RefreshKeyboardDevices();
        }

        private void OnWriteClick(object sender, RoutedEventArgs e)
        {
            ViewModel?.UpdateKeyboardConfig();
        }

        private void OnRepairClick(object sender, RoutedEventArgs e)
        {
            ViewModel?.RepairKeyboardConfig();
        }

        private void OnRGBClick(object sender, RoutedEventArgs e)
        {
            ViewModel?.ModifyKeyboardRGBMapping();
        }

        private void OnModifyModelClick(object sender, RoutedEventArgs e)
        {
            ViewModel?.ModifyKeyboardDeviceModel();
        }

        /// <summary>
        /// This is async void because it is an event handler; it needs no view model, so the About
        /// dialog opens even while ViewModel is null.
        /// </summary>
        private async void OnAboutClick(object sender, RoutedEventArgs e)
        {
            await UiHelper.Instance.ShowDialogAsync(new AboutDialog());
        }

        private void OnDismissClick(object sender, RoutedEventArgs e)
        {
            ViewModel?.DismissUploadingTip();
        }

        private void OnSearchTextChanged(object sender, TextChangedEventArgs e)
        {
            // Sends the box's whole text on each change, or null if the sender is not a TextBox.
            ViewModel?.FilterKeycodes((sender as TextBox)?.Text);
        }

        /// <summary>
        /// Assigns the clicked keycode to the selected key on the current layer.
        /// </summary>
        private void OnKeycodeClick(object sender, RoutedEventArgs e)
        {
            // This is null when no key in KeyboardList is selected, and it is still handed to the
            // view model together with the code.
            var key = KeyboardList.SelectedItem as KeyboardLayerItemViewModel;
            if ((sender as FrameworkElement)?.DataContext is KeycodeItemViewModel keycode)
            {
                ViewModel?.UpdateKeyboardLayerItem(ref key, keycode.Code);
            }
        }
    }
}
