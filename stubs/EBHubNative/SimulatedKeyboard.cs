// Stand-in for the keyboards behind the HID++ access layer (a device): two simulated boards, each
// with its own properties, battery and config memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace EBHubNative
{
    internal class SimulatedKeyboard
    {
        public string Path;
        public byte Index;
        public byte[] ModelId;
        public byte[] UnitId;
        public ConnectionTypeFlags ConnectionType;
        public Dictionary<FirmwareTypeFlags, FirmwareInfo> FirmwareInfos;
        public BatteryInfo Battery;
        public DevicePropertyInfo Properties;
        /// <summary>
        /// The framing a DFU image must carry for this board's firmware.
        /// </summary>
        public byte[] DfuHead;
        public byte[] DfuTail;
        /// <summary>
        /// The config area as last written; empty until the first write.
        /// </summary>
        public byte[] ConfigMemory = new byte[0];

        public static readonly List<SimulatedKeyboard> All = new List<SimulatedKeyboard>
        {
            new SimulatedKeyboard
            {
                Path = "sim:n81g",
                Index = 1,
                ModelId = new byte[] { 0xb3, 0x54, 0x40, 0x7c, 0xc3, 0x3e },
                UnitId = new byte[] { 0x1a, 0x2b, 0x3c, 0x4d },
                ConnectionType = ConnectionTypeFlags.RF,
                FirmwareInfos = Firmware(9, 4, 0x49),
                Battery = new BatteryInfo { Level = 87, Voltage = 3950, ChargeStatus = ChargeStatusFlags.NotCharging },
                Properties = new DevicePropertyInfo { ExtendedModelId = 0, DeviceName = "G915 WIRELESS RGB MECHANICAL GAMING KEYBOARD", ModelName1 = "G915 KEYBOARD", ModelName2 = "G915 KEYBOARD", KeyboardLayout = 0 },
                DfuHead = Hex("4e383147010000000000000000000000"),
                DfuTail = Hex("aa55aa55")
            },
            new SimulatedKeyboard
            {
                Path = "sim:n80g",
                Index = 2,
                ModelId = new byte[] { 0xb3, 0x5f, 0x40, 0x8e, 0xc3, 0x43 },
                UnitId = new byte[] { 0x5e, 0x6f, 0x70, 0x81 },
                ConnectionType = ConnectionTypeFlags.USB_v2,
                FirmwareInfos = Firmware(0x14, 4, 0x28),
                Battery = new BatteryInfo { Level = 55, Voltage = 3800, ChargeStatus = ChargeStatusFlags.Charging },
                Properties = new DevicePropertyInfo { ExtendedModelId = 6, DeviceName = "G915 TKL LIGHTSPEED Wireless RGB Mechanical Gaming Keyboard", ModelName1 = "G915 TKL", ModelName2 = "G915 TKL", KeyboardLayout = 1 },
                DfuHead = Hex("4e383047010300000000000000000000"),
                DfuTail = Hex("aa55aa55")
            }
        };

        public static SimulatedKeyboard Find(string path, byte index)
        {
            return All.FirstOrDefault(o => o.Path == path && o.Index == index);
        }

        private static Dictionary<FirmwareTypeFlags, FirmwareInfo> Firmware(int major, int minor, int build)
        {
            return new Dictionary<FirmwareTypeFlags, FirmwareInfo>
            {
                { FirmwareTypeFlags.Firmware, new FirmwareInfo { Prefix = "MPK", Major = major, Minor = minor, Build = build } },
                { FirmwareTypeFlags.Bootloader, new FirmwareInfo { Prefix = "BOT", Major = major, Minor = 1, Build = 0x05 } },
                { FirmwareTypeFlags.Softdevice, new FirmwareInfo { Prefix = "SD", Major = 7, Minor = 2, Build = 0x01 } }
            };
        }

        private static byte[] Hex(string text)
        {
            return Convert.FromHexString(text);
        }

        public BatteryInfo CopyBattery()
        {
            return new BatteryInfo { Level = Battery.Level, Voltage = Battery.Voltage, ChargeStatus = Battery.ChargeStatus };
        }

        public DeviceInfo ToDeviceInfo()
        {
            return new DeviceInfo
            {
                Path = Path,
                Index = Index,
                Name = Properties.DeviceName,
                ModelId = ModelId.ToArray(),
                UnitId = UnitId.ToArray(),
                ExtModelId = Properties.ExtendedModelId,
                DeviceType = DeviceTypeFlags.Software,
                ConnectionType = ConnectionType,
                FirmwareInfos = new Dictionary<FirmwareTypeFlags, FirmwareInfo>(FirmwareInfos),
                BatteryInfo = CopyBattery()
            };
        }
    }
}
