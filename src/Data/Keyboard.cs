/*
 * Describes keyboard configurations and maps a connected device to them. KeyboardConfig nests a
 * keymap (configs, layouts and layers) and a DFU block. ConfigMaps ties a firmware string,
 * formatted by FirmwareInfoToString, to a name, a version and a JSON resource path. IsValid admits
 * a device only when its type, hex model id and device firmware are all known, and GetSerial joins
 * the model and unit ids in hex. For device types that have an extended model table, a model byte
 * resolves to names and a color through GetExtendedModelInfo, and layout ids convert to layout
 * types and back.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;

namespace ObvaTia.Data {
    public static class KeyboardLayerTypeExtensions {
        /// <summary>
        /// Takes the text from the application's resource dictionary, so Application.Current has to
        /// exist. A missing key or a non-string value yields null, and Default shares the "unknown"
        /// key with any unlisted value.
        /// </summary>
        public static string ToLocalizedString(this KeyboardLayerType layerType) {
            switch (layerType) {
                case KeyboardLayerType.Default:
                    return Application.Current.Resources["unknown"] as String;
                case KeyboardLayerType.Encoder:
                    return Application.Current.Resources["usbhid"] as String;
                case KeyboardLayerType.GKeys:
                    return Application.Current.Resources["system"] as String;
                case KeyboardLayerType.LEDOD:
                    return Application.Current.Resources["logitech"] as String;
                default:
                    return Application.Current.Resources["unknown"] as String;
            }
        }
    }

    public static class KeyboardLayerLayoutTypeExtensions {
        /// <summary>
        /// Fixed labels that are not localized; any unlisted value reads as "ANSI".
        /// </summary>
        public static string ToFriendlyString(this KeyboardLayerLayoutType layoutType) {
            switch (layoutType) {
                case KeyboardLayerLayoutType.ANSI:
                    return "ANSI";
                case KeyboardLayerLayoutType.InternationalISO:
                    return "International ISO";
                case KeyboardLayerLayoutType.ISO:
                    return "ISO";
                case KeyboardLayerLayoutType.JIS:
                    return "JIS";
                default:
                    return "ANSI";
            }
        }
    }

    /// <summary>
    /// x and y are plain doubles and read as 0 when unset, while the nullable members stay null.
    /// This lets consumers tell an absent w, h, x2, y2, round or ldidx apart from a zero or false
    /// one.
    /// </summary>
    public class KeyboardLayer {
        public List<int[]> matrix { get; set; }
        public List<string> code { get; set; }
        public byte? ldidx { get; set; }
        public KeyboardLayerType type { get; set; }
        public double x { get; set; }
        public double y { get; set; }
        public double? w { get; set; }
        public double? h { get; set; }
        public double? x2 { get; set; }
        public double? y2 { get; set; }
        public bool? round { get; set; }
        public string label { get; set; }
        public byte[] rgbmapping { get; set; }
        public KeyboardLayerLayoutType layoutType { get; set; }
    }

    /// <summary>
    /// Settings for one keymap block; rows, columns, layers and fnType together decide its byte
    /// size through length.
    /// </summary>
    public class KeyboardKeymapConfig {
        public KeyboardLayerType type { get; set; }
        public KeyboardLayerFnType fnType { get; set; }
        public int version { get; set; }
        public int layers { get; set; }
        public int offset { get; set; }
        public int rows { get; set; }
        public int columns { get; set; }
        /// <summary>
        /// Rows × columns keycodes of Keycodes.KeycodeLength bytes each, multiplied by layers only
        /// when fnType is Software. With a KeycodeLength of k, 6 rows and 17 columns give 102k
        /// bytes, or 408k with 4 layers under Software. Other fn types ignore layers.
        /// </summary>
        public int length {
            get {
                var length = rows * columns * Keycodes.KeycodeLength;
                if (fnType == KeyboardLayerFnType.Software) {
                    length *= layers;
                }
                return length;
            }
        }
    }

    public class KeyboardKeymap {
        public List<KeyboardKeymapConfig> configs { get; set; }
        public List<KeyboardLayerLayoutType> layouts { get; set; }
        public List<KeyboardLayer> layers { get; set; }
    }

    public class KeyboardDFUConfig {
        public string head { get; set; }
        public string tail { get; set; }
        public int length { get; set; }
        public int readback { get; set; }
    }

    public class KeyboardConfig {
        public string name { get; set; }
        public string manufacturer { get; set; }
        public string maintainer { get; set; }
        public string url { get; set; }
        public KeyboardDeviceType device { get; set; }
        public KeyboardKeymap keymaps { get; set; }
        public KeyboardDFUConfig dfu { get; set; }
    }

    public class KeyboardConfigInfo {
        public String Name { get; private set; }
        public String Version { get; private set; }
        public String ConfigPath { get; private set; }
        /// <summary>
        /// The values are set only through this constructor; ConfigMaps holds one instance for each
        /// firmware string.
        /// </summary>
        public KeyboardConfigInfo(String name, String ver, String config) {
            Name = name;
            Version = ver;
            ConfigPath = config;
        }
    }

    public static class KeyboardConfigs {
        /// <summary>
        /// Kept as lower-case hex because IsValid compares them with ToHexString output in its
        /// default casing, so an upper-case entry would never match.
        /// </summary>
        private const String ModelIdOfG915 = "b354407cc33e";
        private const String ModelIdOfG915TKL = "b35f408ec343";
        /// <summary>
        /// These public names are the values that extModelInfoMaps hands out through the getters
        /// below.
        /// </summary>
        public const String DeviceNameOfG913 = "G913 WIRELESS RGB MECHANICAL GAMING KEYBOARD";
        public const String DeviceNameOfG915 = "G915 WIRELESS RGB MECHANICAL GAMING KEYBOARD";
        public const String DeviceNameOfG913TKL = "G913 TKL LIGHTSPEED Wireless RGB Mechanical Gaming Keyboard";
        public const String DeviceNameOfG915TKL = "G915 TKL LIGHTSPEED Wireless RGB Mechanical Gaming Keyboard";
        public const String ModelNameOfG913 = "G913 KEYBOARD";
        public const String ModelNameOfG915 = "G915 KEYBOARD";
        public const String ModelNameOfG913TKL = "G913 TKL";
        public const String ModelNameOfG915TKL = "G915 TKL";
        public const String ModelDisplayNameOfG913 = "G913";
        public const String ModelDisplayNameOfG915 = "G915";
        public const String ModelDisplayNameOfG913TKL = "G913 TKL";
        public const String ModelDisplayNameOfG915TKL = "G915 TKL";

        public static readonly HashSet<String> ModelIds = new HashSet<String> {
            ModelIdOfG915,
            ModelIdOfG915TKL
        };

        /// <summary>
        /// Keys must match FirmwareInfoToString output exactly. Several keys share one name and
        /// resource path, and only a firmware string listed here lets IsValid accept a device.
        /// </summary>
        public static readonly Dictionary<String, KeyboardConfigInfo> ConfigMaps = new Dictionary<String, KeyboardConfigInfo> {
            { "MPK09.04.0049", new KeyboardConfigInfo("N81G", "v0.1", "/Resources/n81g-0.1.json") },
            { "MPK09.04.0050", new KeyboardConfigInfo("N81G", "v0.2", "/Resources/n81g-0.2.json") },
            { "MPK09.04.0051", new KeyboardConfigInfo("N81G", "v0.3+", "/Resources/n81g-0.3.json") },
            { "MPK09.05.0045", new KeyboardConfigInfo("N81G", "v0.3+", "/Resources/n81g-0.3.json") },
            { "MPK09.05.0000", new KeyboardConfigInfo("N98G", "v0.1", "/Resources/n98g-0.1.json") },
            { "MPK09.05.0050", new KeyboardConfigInfo("N98G", "v0.1", "/Resources/n98g-0.1.json") },
            { "MPK14.04.0022", new KeyboardConfigInfo("N80G", "v0.1", "/Resources/n80g-0.1.json") },
            { "MPK14.04.0024", new KeyboardConfigInfo("EVO80", "v0.1", "/Resources/n80g-0.1.json") },
            { "MPK14.04.0025", new KeyboardConfigInfo("EVO80", "v0.1", "/Resources/n80g-0.1_1.json") },
            { "MPK14.04.0026", new KeyboardConfigInfo("EVO80 7U", "v0.1", "/Resources/n80g-0.1_2.json") },
            { "MPK14.04.0028", new KeyboardConfigInfo("BUFF80 R2", "v0.1", "/Resources/n80g-0.1_3.json") }
        };

        /// <summary>
        /// For each device type, maps an extended model byte to device name, model name, display
        /// name and body color. Listing order matters because the fallbacks and GetExtendedModelIds
        /// follow enumeration order, and the keys are not in numeric order (7, 10 and 11 come
        /// before 6, 8 and 9).
        /// </summary>
        private static readonly Dictionary<KeyboardDeviceType,
            Dictionary<byte, Tuple<String, String, String, KeyboardDeviceColorType>>> extModelInfoMaps = new Dictionary<KeyboardDeviceType,
            Dictionary<byte, Tuple<String, String, String, KeyboardDeviceColorType>>> {
                { KeyboardDeviceType.G915, new Dictionary<byte, Tuple<String, String, String, KeyboardDeviceColorType>> {
                    { 0, new Tuple<String, String, String, KeyboardDeviceColorType>(DeviceNameOfG915, ModelNameOfG915, ModelDisplayNameOfG915, KeyboardDeviceColorType.Black) },
                    { 3, new Tuple<String, String, String, KeyboardDeviceColorType>(DeviceNameOfG913, ModelNameOfG913, ModelDisplayNameOfG913, KeyboardDeviceColorType.Black) },
                    { 4, new Tuple<String, String, String, KeyboardDeviceColorType>(DeviceNameOfG913, ModelNameOfG913, ModelDisplayNameOfG913, KeyboardDeviceColorType.Black) },
                    { 5, new Tuple<String, String, String, KeyboardDeviceColorType>(DeviceNameOfG913, ModelNameOfG913, ModelDisplayNameOfG913, KeyboardDeviceColorType.Black) }
                } },
                { KeyboardDeviceType.G915TKL, new Dictionary<byte, Tuple<String, String, String, KeyboardDeviceColorType>> {
                    { 0, new Tuple<String, String, String, KeyboardDeviceColorType>(DeviceNameOfG915TKL, ModelNameOfG915TKL, ModelDisplayNameOfG915TKL, KeyboardDeviceColorType.Black) },
                    { 3, new Tuple<String, String, String, KeyboardDeviceColorType>(DeviceNameOfG913TKL, ModelNameOfG913TKL, ModelDisplayNameOfG913TKL, KeyboardDeviceColorType.Black) },
                    { 4, new Tuple<String, String, String, KeyboardDeviceColorType>(DeviceNameOfG913TKL, ModelNameOfG913TKL, ModelDisplayNameOfG913TKL, KeyboardDeviceColorType.Black) },
                    { 5, new Tuple<String, String, String, KeyboardDeviceColorType>(DeviceNameOfG913TKL, ModelNameOfG913TKL, ModelDisplayNameOfG913TKL, KeyboardDeviceColorType.Black) },
                    { 7, new Tuple<String, String, String, KeyboardDeviceColorType>(DeviceNameOfG913TKL, ModelNameOfG913TKL, ModelDisplayNameOfG913TKL, KeyboardDeviceColorType.White) },
                    { 10, new Tuple<String, String, String, KeyboardDeviceColorType>(DeviceNameOfG913TKL, ModelNameOfG913TKL, ModelDisplayNameOfG913TKL, KeyboardDeviceColorType.White) },
                    { 11,new Tuple<String, String, String, KeyboardDeviceColorType>(DeviceNameOfG913TKL, ModelNameOfG913TKL, ModelDisplayNameOfG913TKL, KeyboardDeviceColorType.White) },
                    { 6, new Tuple<String, String, String, KeyboardDeviceColorType>(DeviceNameOfG915TKL, ModelNameOfG915TKL, ModelDisplayNameOfG915TKL, KeyboardDeviceColorType.White) },
                    { 8, new Tuple<String, String, String, KeyboardDeviceColorType>(DeviceNameOfG915TKL, ModelNameOfG915TKL, ModelDisplayNameOfG915TKL, KeyboardDeviceColorType.White) },
                    { 9, new Tuple<String, String, String, KeyboardDeviceColorType>(DeviceNameOfG915TKL, ModelNameOfG915TKL, ModelDisplayNameOfG915TKL, KeyboardDeviceColorType.White) },
                } }
        };

        /// <summary>
        /// Prefix, then Major and Minor as two upper-case hex digits and Build as four, separated
        /// by dots. For example, Prefix "P", Major 10, Minor 2 and Build 300 give "P0A.02.012C".
        /// </summary>
        public static String FirmwareInfoToString(EBHubNative.FirmwareInfo info) {
            return String.Format("{0}{1:X2}.{2:X2}.{3:X4}", info.Prefix, info.Major, info.Minor, info.Build);
        }

        /// <summary>
        /// Every condition has to hold, and a null device gives false. The ContainsKey test comes
        /// before the indexer, so a device without a device firmware entry returns false instead of
        /// throwing.
        /// </summary>
        public static bool IsValid(EBHubNative.DeviceInfo device) {
            bool valid = false;

            if (device != null &&
                device.DeviceType == EBHubNative.DeviceTypeFlags.Software &&
                ModelIds.Contains(StringUtil.ToHexString(device.ModelId)) &&
                device.FirmwareInfos.ContainsKey(EBHubNative.FirmwareTypeFlags.Device) &&
                ConfigMaps.ContainsKey(FirmwareInfoToString(device.FirmwareInfos[EBHubNative.FirmwareTypeFlags.Device]))) {
                valid = true;
            }

            return valid;
        }

        /// <summary>
        /// Model id hex followed directly by unit id hex, both lower-case and unseparated: ModelId
        /// {0xAB, 0x01} with UnitId {0x02} gives "ab0102".
        /// </summary>
        public static String GetSerial(EBHubNative.DeviceInfo device) {
            if (device == null) {
                return String.Empty;
            }

            return String.Format("{0}{1}",
                StringUtil.ToHexString(device.ModelId),
                StringUtil.ToHexString(device.UnitId));
        }

        /// <summary>
        /// Only an exact, case-sensitive match with the one constant tested picks its type; every
        /// other string, null or unknown included, gets the type returned below.
        /// </summary>
        public static KeyboardDeviceType GetDeviceType(String modelId) {
            if (String.Equals(modelId, ModelIdOfG915TKL)) {
                return KeyboardDeviceType.G915TKL;
            }
            else {
                return KeyboardDeviceType.G915;
            }
        }

        /// <summary>
        /// Falls back twice. An unlisted device type uses the first table enumerated, and an
        /// unlisted model byte uses that table's first entry, the one with key 0. For example, the
        /// second table with byte 12 returns the entry for 0, so the getters below get a tuple even
        /// for unknown bytes.
        /// </summary>
        private static Tuple<String, String, String, KeyboardDeviceColorType> GetExtendedModelInfo(KeyboardDeviceType deviceType, byte extModelId) {
            if (!extModelInfoMaps.TryGetValue(deviceType, out var infoMaps)) {
                infoMaps = extModelInfoMaps.FirstOrDefault().Value;
            }

            if (!infoMaps.TryGetValue(extModelId, out var info)) {
                info = infoMaps.FirstOrDefault().Value;
            }

            return info;
        }

        /// <summary>
        /// The extended model ids known for a device type, the fallback id 0 first.
        /// </summary>
        public static List<byte> GetExtendedModelIds(KeyboardDeviceType deviceType) {
            // An unknown device type gets an empty list here, whereas the getters below fall back
            // to the first table.
            return extModelInfoMaps.TryGetValue(deviceType, out var infoMaps) ? infoMaps.Keys.ToList() : new List<byte>();
        }

        /// <summary>
        /// The four getters each take one item of the same tuple, so they share
        /// GetExtendedModelInfo's fallbacks.
        /// </summary>
        public static String GetDeviceName(KeyboardDeviceType deviceType, byte extModelId) {
            return GetExtendedModelInfo(deviceType, extModelId).Item1;
        }

        public static String GetModelName(KeyboardDeviceType deviceType, byte extModelId) {
            return GetExtendedModelInfo(deviceType, extModelId).Item2;
        }

        public static String GetModelDisplayName(KeyboardDeviceType deviceType, byte extModelId) {
            return GetExtendedModelInfo(deviceType, extModelId).Item3;
        }

        public static KeyboardDeviceColorType GetModelColor(KeyboardDeviceType deviceType, byte extModelId) {
            return GetExtendedModelInfo(deviceType, extModelId).Item4;
        }

        /// <summary>
        /// True exactly for the two device types that have an extended model table.
        /// </summary>
        public static bool IsModifyModelAvaliabled(KeyboardDeviceType deviceType) {
            switch (deviceType) {
                case KeyboardDeviceType.G915:
                case KeyboardDeviceType.G915TKL:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only one device type reads layoutTypeId. There, 2, 7 and 55 mean International ISO; 3,
        /// 4, 5 and 8 mean ISO; 10 means JIS; and 0, 1 or an unlisted id such as 6 gives ANSI.
        /// Every other device type reports ANSI whatever the id.
        /// </summary>
        public static KeyboardLayerLayoutType GetLayoutType(KeyboardDeviceType deviceType, byte layoutTypeId) {
            switch (deviceType) {
                case KeyboardDeviceType.G915TKL: {
                        switch (layoutTypeId) {
                            case 0:
                            case 1:
                                return KeyboardLayerLayoutType.ANSI;
                            case 2:
                            case 7:
                            case 55:
                                return KeyboardLayerLayoutType.InternationalISO;
                            case 3:
                            case 4:
                            case 5:
                            case 8:
                                return KeyboardLayerLayoutType.ISO;
                            case 10:
                                return KeyboardLayerLayoutType.JIS;
                            default:
                                return KeyboardLayerLayoutType.ANSI;
                        }
                    }
                default:
                    return KeyboardLayerLayoutType.ANSI;
            }
        }

        /// <summary>
        /// Gives one id listed for each layout, so GetLayoutType(t, GetFirstOrDefaultLayoutId(t,
        /// ISO)) goes through id 3 and returns ISO again. Any other device type, or an unlisted
        /// layout, gives 0, which GetLayoutType reads as ANSI.
        /// </summary>
        public static byte GetFirstOrDefaultLayoutId(KeyboardDeviceType deviceType, KeyboardLayerLayoutType layoutType) {
            switch (deviceType) {
                case KeyboardDeviceType.G915TKL: {
                        switch (layoutType) {
                            case KeyboardLayerLayoutType.ANSI:
                                return 1;
                            case KeyboardLayerLayoutType.InternationalISO:
                                return 2;
                            case KeyboardLayerLayoutType.ISO:
                                return 3;
                            case KeyboardLayerLayoutType.JIS:
                                return 10;
                        }
                        break;
                    }
                default:
                    break;
            }

            return 0;
        }
    }
}
