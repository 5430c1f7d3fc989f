// Stand-in for the keyboard's HID++ access layer (a device): the data types it reports.
using System.Collections.Generic;

namespace EBHubNative
{
    public enum DeviceTypeFlags
    {
        Unknown,
        Software
    }

    /// <summary>
    /// Device names the main firmware, the same entry as Firmware.
    /// </summary>
    public enum FirmwareTypeFlags
    {
        Firmware,
        Bootloader,
        Softdevice,
        Device = Firmware
    }

    public enum ChargeStatusFlags
    {
        NotCharging,
        Charging,
        Full
    }

    public enum ConnectionTypeFlags
    {
        USB_v1,
        USB_v2,
        BT,
        RF
    }

    public class FirmwareInfo
    {
        public string Prefix;
        public int Major;
        public int Minor;
        public int Build;
    }

    public class BatteryInfo
    {
        /// <summary>
        /// Percent.
        /// </summary>
        public int Level;
        /// <summary>
        /// Millivolts.
        /// </summary>
        public int Voltage;
        public ChargeStatusFlags ChargeStatus;
    }

    /// <summary>
    /// Fields left unset (0 or null) are not to be changed.
    /// </summary>
    public class DevicePropertyInfo
    {
        public byte ExtendedModelId;
        public string DeviceName;
        public string ModelName1;
        public string ModelName2;
        public byte KeyboardLayout;
    }

    public class DeviceInfo
    {
        public string Path;
        public byte Index;
        public string Name;
        public byte[] ModelId;
        public byte[] UnitId;
        public byte ExtModelId;
        public DeviceTypeFlags DeviceType;
        public ConnectionTypeFlags ConnectionType;
        public Dictionary<FirmwareTypeFlags, FirmwareInfo> FirmwareInfos = new Dictionary<FirmwareTypeFlags, FirmwareInfo>();
        public BatteryInfo BatteryInfo;
    }
}
