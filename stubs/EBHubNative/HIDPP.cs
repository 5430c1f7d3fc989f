// Stand-in for the HID++ access layer of the keyboards (a device): answers from the simulated
// boards of SimulatedKeyboard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace EBHubNative
{
    public static class HIDPPDeviceManager
    {
        public static List<DeviceInfo> Enumrate()
        {
            lock (SimulatedKeyboard.All)
            {
                return SimulatedKeyboard.All.Select(o => o.ToDeviceInfo()).ToList();
            }
        }

        public static bool GetBatteryInfo(string path, byte index, ref BatteryInfo info)
        {
            lock (SimulatedKeyboard.All)
            {
                var keyboard = SimulatedKeyboard.Find(path, index);
                if (keyboard == null)
                {
                    return false;
                }
                info = keyboard.CopyBattery();
                return true;
            }
        }
    }

    public static class HIDPPWrapper
    {
        public static bool GetDeviceProperty(string path, byte index, ref DevicePropertyInfo info)
        {
            lock (SimulatedKeyboard.All)
            {
                var keyboard = SimulatedKeyboard.Find(path, index);
                if (keyboard == null)
                {
                    return false;
                }
                var properties = keyboard.Properties;
                info = new DevicePropertyInfo
                {
                    ExtendedModelId = properties.ExtendedModelId,
                    DeviceName = properties.DeviceName,
                    ModelName1 = properties.ModelName1,
                    ModelName2 = properties.ModelName2,
                    KeyboardLayout = properties.KeyboardLayout
                };
                return true;
            }
        }

        /// <summary>
        /// Changes only the fields that are set.
        /// </summary>
        public static bool UpdateDeviceProperty(string path, byte index, ref DevicePropertyInfo info)
        {
            lock (SimulatedKeyboard.All)
            {
                var keyboard = SimulatedKeyboard.Find(path, index);
                if (keyboard == null || info == null)
                {
                    return false;
                }
                var properties = keyboard.Properties;
                if (info.ExtendedModelId > 0)
                {
                    properties.ExtendedModelId = info.ExtendedModelId;
                }
                properties.DeviceName = info.DeviceName ?? properties.DeviceName;
                properties.ModelName1 = info.ModelName1 ?? properties.ModelName1;
                properties.ModelName2 = info.ModelName2 ?? properties.ModelName2;
                if (info.KeyboardLayout > 0)
                {
                    properties.KeyboardLayout = info.KeyboardLayout;
                }
                return true;
            }
        }

        /// <summary>
        /// Copies the stored config area into buffer and returns the count of bytes copied: 0 before
        /// the first write.
        /// </summary>
        public static int GetCustomConfig(string path, byte index, byte[] buffer)
        {
            lock (SimulatedKeyboard.All)
            {
                var keyboard = SimulatedKeyboard.Find(path, index);
                if (keyboard == null)
                {
                    return 0;
                }
                var count = Math.Min(buffer.Length, keyboard.ConfigMemory.Length);
                Array.Copy(keyboard.ConfigMemory, buffer, count);
                return count;
            }
        }

        /// <summary>
        /// Takes a DFU image framed by the board's head and tail and keeps the bytes between them,
        /// reporting progress from 0 to 100. A wrongly framed image is refused.
        /// </summary>
        public static bool UpdateCustomConfig(string path, byte index, byte[] image, Action<double> progress)
        {
            SimulatedKeyboard keyboard;
            lock (SimulatedKeyboard.All)
            {
                keyboard = SimulatedKeyboard.Find(path, index);
            }
            if (keyboard == null || image == null || image.Length < keyboard.DfuHead.Length + keyboard.DfuTail.Length ||
                !image.Take(keyboard.DfuHead.Length).SequenceEqual(keyboard.DfuHead) ||
                !image.Skip(image.Length - keyboard.DfuTail.Length).SequenceEqual(keyboard.DfuTail))
            {
                return false;
            }
            var config = image.Skip(keyboard.DfuHead.Length).Take(image.Length - keyboard.DfuHead.Length - keyboard.DfuTail.Length).ToArray();
            for (int percent = 0; percent <= 100; percent += 10)
            {
                progress?.Invoke(percent);
            }
            lock (SimulatedKeyboard.All)
            {
                keyboard.ConfigMemory = config;
            }
            return true;
        }

        /// <summary>
        /// The board restarts and keeps its config memory.
        /// </summary>
        public static bool ResetDevice(string path, byte index)
        {
            lock (SimulatedKeyboard.All)
            {
                return SimulatedKeyboard.Find(path, index) != null;
            }
        }
    }
}
