using System;
using System.Collections.Generic;

namespace ObvaTia.Data
{
    public class RGBLed
    {
        public byte Index { get; private set; }
        public string Name { get; private set; }

        public RGBLed(byte index, string name)
        {
            Index = index;
            Name = name;
        }
    }

    /// <summary>
    /// The LED tables of the supported keyboards: the keys' LEDs, named by legend. The indicators'
    /// LEDs follow them in IndicatorType order and are left out of the tables, because the program
    /// maps them itself. Index 0 is unused, because 0 means no selection.
    /// </summary>
    public static class RGBLeds
    {
        /// <summary>
        /// 0 means no indicator.
        /// </summary>
        public enum IndicatorType : byte
        {
            LightSpeed = 1,
            Bluetooth,
            GameMode
        }

        private static readonly string[] mainKeys = {
            "Esc", "F1", "F2", "F3", "F4", "F5", "F6", "F7", "F8", "F9", "F10", "F11", "F12", "Print Screen", "Scroll Lock", "Pause",
            "`", "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "-", "=", "Backspace", "Insert", "Home", "Page Up",
            "Tab", "Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P", "[", "]", "\\", "Delete", "End", "Page Down",
            "Caps Lock", "A", "S", "D", "F", "G", "H", "J", "K", "L", ";", "'", "ISO #", "Enter",
            "Left Shift", "ISO \\", "Z", "X", "C", "V", "B", "N", "M", ",", ".", "/", "Right Shift", "Up",
            "Left Ctrl", "Left Win", "Left Alt", "Space", "Right Alt", "Right Win", "Menu", "Right Ctrl", "Left", "Down", "Right"
        };

        private static readonly string[] fullSizeKeys = {
            "Num Lock", "Num /", "Num *", "Num -", "Num 7", "Num 8", "Num 9", "Num +", "Num 4", "Num 5", "Num 6",
            "Num 1", "Num 2", "Num 3", "Num Enter", "Num 0", "Num .", "G1", "G2", "G3", "G4", "G5", "M1", "M2", "M3", "MR"
        };

        private static readonly string[] systemKeys = {
            "LightSpeed", "Bluetooth", "Game Mode", "Brightness", "Logo"
        };

        private static readonly int indicatorsCount = Enum.GetValues<IndicatorType>().Length;

        private static readonly Dictionary<KeyboardDeviceType, List<RGBLed>> ledMaps = new Dictionary<KeyboardDeviceType, List<RGBLed>> {
            { KeyboardDeviceType.G915, BuildLeds(mainKeys, fullSizeKeys, systemKeys) },
            { KeyboardDeviceType.G915TKL, BuildLeds(mainKeys, systemKeys) }
        };

        private static List<RGBLed> BuildLeds(params string[][] groups)
        {
            var leds = new List<RGBLed>();
            foreach (var group in groups)
            {
                foreach (var name in group)
                {
                    leds.Add(new RGBLed((byte)(leds.Count + 1), name));
                }
            }
            return leds;
        }

        /// <summary>
        /// Null for a device type without a table.
        /// </summary>
        public static List<RGBLed> LedIndexs(KeyboardDeviceType deviceType)
        {
            return ledMaps.TryGetValue(deviceType, out var leds) ? leds : null;
        }

        public static bool IsValidLedIndex(KeyboardDeviceType deviceType, byte index)
        {
            var leds = LedIndexs(deviceType);
            return leds != null && index > 0 && index <= leds.Count;
        }

        public static int GetIndicatorsCount(KeyboardDeviceType deviceType)
        {
            return LedIndexs(deviceType) != null ? indicatorsCount : 0;
        }

        /// <summary>
        /// The LED of an indicator, or null where the device lacks it.
        /// </summary>
        public static byte? GetIndicatorIndex(KeyboardDeviceType deviceType, IndicatorType indicator)
        {
            var leds = LedIndexs(deviceType);
            if (leds == null || (byte)indicator < 1 || (byte)indicator > indicatorsCount)
            {
                return null;
            }
            return (byte)(leds.Count + (byte)indicator);
        }

        /// <summary>
        /// Full brightness for every LED of the device, its indicators' too, 0 for an index it lacks.
        /// </summary>
        public static byte GetLedBrightness(KeyboardDeviceType deviceType, byte index)
        {
            var leds = LedIndexs(deviceType);
            return leds != null && index > 0 && index <= leds.Count + indicatorsCount ? (byte)0xFF : (byte)0;
        }

        /// <summary>
        /// Layer 0xFF stands for all layers.
        /// </summary>
        public static byte GetDefaultLayer(KeyboardDeviceType deviceType, int version)
        {
            return 0xFF;
        }
    }
}
