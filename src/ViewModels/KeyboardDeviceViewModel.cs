/*
 * Turns a DeviceInfo reported for a keyboard into bindable display values: firmware versions,
 * names looked up by firmware version, battery and connection status as single-character strings,
 * and model name and colour. The constructor and later refreshes both run Update, which reads the
 * firmware map first and then calls UpdateBatteryInfo and UpdatePropertyInfo. UpdateBatteryInfo
 * and UpdatePropertyInfo can also be called on their own for partial refreshes. UpdatePropertyInfo
 * reads DeviceType, so DeviceType must be set before it runs.
 */
using ObvaTia.Data;
using ObvaTia.Frameworks;
using EBHubNative;

using System.Windows.Media;

namespace ObvaTia.ViewModels
{
    public class KeyboardDeviceViewModel : ViewModelBase
    {
        #region NotifyProperties

        public string Name
        {
            get => name;
            private set => SetProperty(ref name, value);
        }
        private string name = string.Empty;
        public string FullName
        {
            get => fullName;
            private set => SetProperty(ref fullName, value);
        }
        private string fullName = string.Empty;
        public string DeviceId
        {
            get => deviceId;
            private set => SetProperty(ref deviceId, value);
        }
        private string deviceId = string.Empty;
        public string ModelName
        {
            get => modelName;
            private set => SetProperty(ref modelName, value);
        }
        private string modelName = string.Empty;

        public SolidColorBrush ModelColorBrush
        {
            get => modelColorBrush;
            private set => SetProperty(ref modelColorBrush, value);
        }
        private SolidColorBrush modelColorBrush;

        public bool IsModifyModelAvaliabled
        {
            get => isModifyModelAvaliabled;
            private set => SetProperty(ref isModifyModelAvaliabled, value);
        }
        private bool isModifyModelAvaliabled;

        /// <summary>
        /// These five values are plain auto-properties and are not assigned through SetProperty,
        /// unlike the backing-field properties around them.
        /// </summary>
        public string ConfigPath { get; private set; }
        public DeviceInfo Info { get; private set; }
        public DevicePropertyInfo PropertyInfo { get; private set; }
        public KeyboardDeviceType DeviceType { get; private set; }
        public KeyboardLayerLayoutType KeyboardLayout { get; private set; }
        public string FirmwareVersion
        {
            get => firmwareVersion;
            private set => SetProperty(ref firmwareVersion, value);
        }
        private string firmwareVersion = string.Empty;

        public string BootloaderVersion
        {
            get => bootloaderVersion;
            private set => SetProperty(ref bootloaderVersion, value);
        }
        private string bootloaderVersion = string.Empty;

        public string SoftdeviceVersion
        {
            get => softdeviceVersion;
            private set => SetProperty(ref softdeviceVersion, value);
        }
        private string softdeviceVersion = string.Empty;

        public string BatteryLevel
        {
            get => batteryLevel;
            private set => SetProperty(ref batteryLevel, value);
        }
        /// <summary>
        /// Stays "Unknown" until a non-null BatteryInfo is applied; BatteryVoltage and
        /// ConnectionType follow the same pattern.
        /// </summary>
        private string batteryLevel = "Unknown";

        public string BatteryVoltage
        {
            get => batteryVoltage;
            private set => SetProperty(ref batteryVoltage, value);
        }
        private string batteryVoltage = "Unknown";

        public string BatteryStatus
        {
            get => batteryStatus;
            private set => SetProperty(ref batteryStatus, value);
        }
        private string batteryStatus = string.Empty;

        public string ConnectionType
        {
            get => connectionType;
            private set => SetProperty(ref connectionType, value);
        }
        private string connectionType = "Unknown";

        #endregion

        #region Constructor

        public KeyboardDeviceViewModel(DeviceInfo device)
        {
            // Construction uses the same path as a later refresh, so every property starts from
            // the same rules.
            Update(device);
        }

        #endregion

        #region Functions

        public void Update(DeviceInfo device)
        {
            // Only the three known firmware kinds are read; other keys are ignored. A kind missing
            // from the map leaves its version unchanged: empty on first use, or the value from an
            // earlier Update.
            foreach (var kvp in device.FirmwareInfos)
            {
                switch (kvp.Key)
                {
                    case FirmwareTypeFlags.Firmware:
                        FirmwareVersion = KeyboardConfigs.FirmwareInfoToString(kvp.Value);
                        break;
                    case FirmwareTypeFlags.Bootloader:
                        BootloaderVersion = KeyboardConfigs.FirmwareInfoToString(kvp.Value);
                        break;
                    case FirmwareTypeFlags.Softdevice:
                        SoftdeviceVersion = KeyboardConfigs.FirmwareInfoToString(kvp.Value);
                        break;
                    default:
                        break;
                }
            }
            // FirmwareVersion must already be filled by the loop above, because it is the key into
            // ConfigMaps for Name, FullName and ConfigPath.
            Name = KeyboardConfigs.ConfigMaps[FirmwareVersion].Name;
            // Joins the config name and the config version with a space, e.g. name "K1" and
            // version "2.0" give "K1 2.0".
            FullName = string.Format("{0} {1}", Name, KeyboardConfigs.ConfigMaps[FirmwareVersion].Version);
            ConfigPath = KeyboardConfigs.ConfigMaps[FirmwareVersion].ConfigPath;
            Info = device;
            // UnitId and ModelId are converted with different flags to ToHexString, so the two hex
            // strings are not formatted the same way.
            DeviceId = StringUtil.ToHexString(Info.UnitId, true);
            // DeviceType has to be set here, before UpdatePropertyInfo, which uses it for the
            // model name, colour, modify flag and layout lookups.
            DeviceType = KeyboardConfigs.GetDeviceType(StringUtil.ToHexString(Info.ModelId, false));
            UpdateBatteryInfo(Info.BatteryInfo);
            // Only ExtendedModelId and DeviceName are copied, so the layout passed on to
            // GetLayoutType is the default value of DevicePropertyInfo.KeyboardLayout.
            UpdatePropertyInfo(new DevicePropertyInfo { ExtendedModelId = Info.ExtModelId, DeviceName = Info.Name });
            KeyboardLayout = KeyboardLayerLayoutType.ANSI;
            // Both USB variants map to the same character. Any connection type not listed falls to
            // the default character.
            switch (Info.ConnectionType)
            {
                case ConnectionTypeFlags.USB_v1:
                case ConnectionTypeFlags.USB_v2:
                    ConnectionType = char.ConvertFromUtf32(0xEC41);
                    break;
                case ConnectionTypeFlags.BT:
                    ConnectionType = char.ConvertFromUtf32(0xEC3F);
                    break;
                case ConnectionTypeFlags.RF:
                    ConnectionType = char.ConvertFromUtf32(0xECF0);
                    break;
                default:
                    ConnectionType = char.ConvertFromUtf32(0xE9CE);
                    break;
            }
        }

        public void UpdateBatteryInfo(BatteryInfo info)
        {
            // The default status character is set before the null check, so a null argument still
            // resets BatteryStatus. Level and voltage keep their earlier values.
            BatteryStatus = char.ConvertFromUtf32(0xE996);
            if (info == null)
            {
                return;
            }
            BatteryLevel = string.Format("{0}%", info.Level);
            // The raw voltage is divided by 1000 and shown with three decimals, e.g. 3712 gives
            // "3.712V".
            BatteryVoltage = string.Format("{0:0.000}V", info.Voltage / 1000.0);
            switch (info.ChargeStatus)
            {
                // The checks run from high to low, and each break leaves the switch. The first
                // threshold the level reaches picks the character. For example, level 75 fails 99,
                // 90 and 80 and stops at 70, giving 0xEBB2.
                case ChargeStatusFlags.Charging:
                    if (info.Level >= 99) { BatteryStatus = char.ConvertFromUtf32(0xEBB5); break;}
                    if (info.Level >= 90) { BatteryStatus = char.ConvertFromUtf32(0xEBB4); break; }
                    if (info.Level >= 80) { BatteryStatus = char.ConvertFromUtf32(0xEBB3); break; }
                    if (info.Level >= 70) { BatteryStatus = char.ConvertFromUtf32(0xEBB2); break; }
                    if (info.Level >= 60) { BatteryStatus = char.ConvertFromUtf32(0xEBB1); break; }
                    if (info.Level >= 50) { BatteryStatus = char.ConvertFromUtf32(0xEBB0); break; }
                    if (info.Level >= 40) { BatteryStatus = char.ConvertFromUtf32(0xEBAF); break; }
                    if (info.Level >= 30) { BatteryStatus = char.ConvertFromUtf32(0xEBAE); break; }
                    if (info.Level >= 20) { BatteryStatus = char.ConvertFromUtf32(0xEBAD); break; }
                    if (info.Level >= 10) { BatteryStatus = char.ConvertFromUtf32(0xEBAC); break; }
                    // Levels below 10, including any negative value, end here.
                    BatteryStatus = char.ConvertFromUtf32(0xEBAB);
                    break;
                case ChargeStatusFlags.Full:
                    // A full battery uses the same character as charging at level 99 or more.
                    BatteryStatus = char.ConvertFromUtf32(0xEBB5);
                    break;
                // Uses the same ten-step ladder as Charging, with its own range of code points
                // (0xEBAA down to 0xEBA0).
                case ChargeStatusFlags.NotCharging:
                    if (info.Level >= 99) { BatteryStatus = char.ConvertFromUtf32(0xEBAA); break; }
                    if (info.Level >= 90) { BatteryStatus = char.ConvertFromUtf32(0xEBA9); break; }
                    if (info.Level >= 80) { BatteryStatus = char.ConvertFromUtf32(0xEBA8); break; }
                    if (info.Level >= 70) { BatteryStatus = char.ConvertFromUtf32(0xEBA7); break; }
                    if (info.Level >= 60) { BatteryStatus = char.ConvertFromUtf32(0xEBA6); break; }
                    if (info.Level >= 50) { BatteryStatus = char.ConvertFromUtf32(0xEBA5); break; }
                    if (info.Level >= 40) { BatteryStatus = char.ConvertFromUtf32(0xEBA4); break; }
                    if (info.Level >= 30) { BatteryStatus = char.ConvertFromUtf32(0xEBA3); break; }
                    if (info.Level >= 20) { BatteryStatus = char.ConvertFromUtf32(0xEBA2); break; }
                    if (info.Level >= 10) { BatteryStatus = char.ConvertFromUtf32(0xEBA1); break; }
                    BatteryStatus = char.ConvertFromUtf32(0xEBA0);
                    break;
                default:
                    // Any other charge status, including values not named here, gets this single
                    // character whatever the level.
                    BatteryStatus = char.ConvertFromUtf32(0xEC02);
                    break;
            }
        }

        public void UpdatePropertyInfo(DevicePropertyInfo info)
        {
            // A null argument leaves PropertyInfo, ModelName, colour, modify flag and layout
            // exactly as they were.
            if (info == null)
            {
                return;
            }
            PropertyInfo = info;
            // The name and colour depend on both the current DeviceType and the extended model id,
            // so a stale DeviceType gives a lookup for the wrong device type.
            ModelName = KeyboardConfigs.GetModelDisplayName(DeviceType, info.ExtendedModelId);
            KeyboardDeviceColorType deviceModelColor = KeyboardConfigs.GetModelColor(DeviceType, info.ExtendedModelId);
            // Only White gives a white brush. Black, and every other colour value through the
            // default label, gives black. A new brush is created on each call.
            switch (deviceModelColor)
            {
                case KeyboardDeviceColorType.Black:
                default:
                    ModelColorBrush = new SolidColorBrush(Colors.Black);
                    break;
                case KeyboardDeviceColorType.White:
                    ModelColorBrush = new SolidColorBrush(Colors.White);
                    break;
            }
            IsModifyModelAvaliabled = KeyboardConfigs.IsModifyModelAvaliabled(DeviceType);
            KeyboardLayout = KeyboardConfigs.GetLayoutType(DeviceType, info.KeyboardLayout);
        }

        #endregion
    }
}
