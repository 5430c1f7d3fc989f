/*
 * Code-behind for the RGB LED override dialog. It supplies the title, height and save/cancel
 * button text that UiHelper.ShowDialogAsync reads through IDialogContent, builds its view model
 * from the device's current mappings, and forwards add and remove clicks to that view model. After
 * the dialog closes, the caller reads the edited results through GetMappings and
 * GetBrightnessScale.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ObvaTia.Data;
using Wpf.Ui.Controls;
using Button = Wpf.Ui.Controls.Button;
using FrameworkElement = System.Windows.FrameworkElement;
using UserControl = System.Windows.Controls.UserControl;

namespace ObvaTia.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for RGBLedOverrideDialog.xaml
    /// </summary>
    public partial class RGBLedOverrideDialog : UserControl, IDialogContent
    {
        public string Title => Application.Current.Resources["rgb_settings"] as string;
        /// <summary>
        /// Content height only; UiHelper adds 165 because this dialog has a title, which gives 499.
        /// </summary>
        public double DialogHeight => 334;

        public string ButtonLeftName => Application.Current.Resources["save"] as string;
        public Visibility ButtonLeftVisibility => Visibility.Visible;
        public string ButtonRightName => Application.Current.Resources["cancel"] as string;
        public Visibility ButtonRightVisibility => Visibility.Visible;
        public RGBLedOverrideDialog(KeyboardDeviceType keyboardDeviceType, List<Tuple<byte, byte, byte>> mappings, int maxMappingCount, int maxLayerCount, int version, int? brightnessScale)
        {
            InitializeComponent();
            DataContext = new RGBLedOverrideDialogViewModel(keyboardDeviceType, mappings, maxMappingCount, maxLayerCount, version, brightnessScale);
        }

        private void OnAddButtonClick(object sender, RoutedEventArgs e)
        {
            (DataContext as RGBLedOverrideDialogViewModel)?.Add();
        }

        private void OnRemoveButtonClick(object sender, RoutedEventArgs e)
        {
            // Each remove button sits inside a mapping row, so its DataContext is that row's item.
            if ((sender as FrameworkElement)?.DataContext is RGBLedOverrideDialogViewModel.RGBMappingItem item)
            {
                (DataContext as RGBLedOverrideDialogViewModel)?.Remove(item);
            }
        }

        /// <summary>
        /// Returns null if DataContext is not the view model.
        /// </summary>
        public List<byte[]> GetMappings()
        {
            return (DataContext as RGBLedOverrideDialogViewModel)?.GetMappings();
        }

        public int? GetBrightnessScale()
        {
            return (DataContext as RGBLedOverrideDialogViewModel)?.GetBrightnessScale();
        }
    }
}
