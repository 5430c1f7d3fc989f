/*
 * Dialog content that offers the models and, where supported, the layouts of one keyboard device
 * type, and reports the choices through ExtendedModelId and LayoutType. The constructor fills both
 * combo boxes and preselects the values passed in. It also keeps those values in readonly fields,
 * so each property falls back to them while its box has no selected value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ObvaTia.Data;

namespace ObvaTia.Views.Dialogs
{
    /// <summary>
    /// Chooses the keyboard's model among those KeyboardConfigs knows for its device type, and its
    /// layout where the keyboard supports layouts.
    /// </summary>
    public partial class DeviceModifyDialog : UserControl, IDialogContent
    {
        public string Title => Application.Current.Resources["modify_model"] as string;

        public double DialogHeight => 140;

        public string ButtonLeftName => Application.Current.Resources["save"] as string;

        public Visibility ButtonLeftVisibility => Visibility.Visible;

        public string ButtonRightName => Application.Current.Resources["cancel"] as string;

        public Visibility ButtonRightVisibility => Visibility.Visible;

        public KeyboardDeviceType DeviceType { get; private set; }

        /// <summary>
        /// The chosen model; the current one while none is chosen.
        /// </summary>
        public byte ExtendedModelId => ModelComboBox.SelectedValue is byte id ? id : extModelId;

        public KeyboardLayerLayoutType LayoutType => LayoutComboBox.SelectedValue is KeyboardLayerLayoutType layout ? layout : layoutType;

        private readonly byte extModelId;
        private readonly KeyboardLayerLayoutType layoutType;

        public DeviceModifyDialog(KeyboardDeviceType deviceType, byte extModelId, KeyboardLayerLayoutType layout, bool layoutSupported)
        {
            InitializeComponent();
            DeviceType = deviceType;
            this.extModelId = extModelId;
            layoutType = layout;
            // Ids of 0 are left out, so a current id of 0 matches no entry; each entry is labelled
            // as display name, then color and id in parentheses.
            ModelComboBox.ItemsSource = KeyboardConfigs.GetExtendedModelIds(deviceType).Where(id => id > 0).Select(id => new KeyValuePair<byte, string>(id,
                $"{KeyboardConfigs.GetModelDisplayName(deviceType, id)} ({KeyboardConfigs.GetModelColor(deviceType, id)}, {id})")).ToList();
            // When extModelId is not in the list, as with 0, nothing is selected and
            // ExtendedModelId keeps returning extModelId.
            ModelComboBox.SelectedValue = extModelId;
            // Only the panel is hidden; the layout box is still filled and preselected, so
            // LayoutType answers the same way whether or not layouts are supported.
            LayoutPanel.Visibility = layoutSupported ? Visibility.Visible : Visibility.Collapsed;
            LayoutComboBox.ItemsSource = Enum.GetValues<KeyboardLayerLayoutType>().Where(o => o != KeyboardLayerLayoutType.Default)
                .Select(o => new KeyValuePair<KeyboardLayerLayoutType, string>(o, o.ToFriendlyString())).ToList();
            // Default is not offered, so a layout of Default selects nothing and LayoutType
            // returns Default until one is picked.
            LayoutComboBox.SelectedValue = layout;
        }
    }
}
