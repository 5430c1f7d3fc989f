/*
 * Tests KeyboardConfigs' device checks and lookup tables against the enumerated boards and fixed
 * ids. It covers which devices are accepted, how firmware maps to a config, how layout ids convert
 * both ways, what model info various ids get, and how the keymap length depends on the Fn type.
 */
using System.Linq;
using EBHubNative;
using ObvaTia.Data;
using Xunit;

namespace ObvaTia.Tests
{
    public class KeyboardConfigsTests
    {
        /// <summary>
        /// Finding keyboards: every enumerated board is taken, and its firmware names a config.
        /// </summary>
        [Fact]
        public void EnumeratedKeyboardsAreValidAndMapToConfigs()
        {
            var devices = HIDPPDeviceManager.Enumrate().Where(KeyboardConfigs.IsValid).ToList();
            // Both enumerated boards pass IsValid, and their firmware strings come out in
            // enumeration order.
            Assert.Equal(2, devices.Count);
            var firmwares = devices.Select(o => KeyboardConfigs.FirmwareInfoToString(o.FirmwareInfos[FirmwareTypeFlags.Firmware])).ToList();
            Assert.Equal(new[] { "MPK09.04.0049", "MPK14.04.0028" }, firmwares);
            // The second board's model id, as a hex string, gives G915TKL.
            Assert.Equal(KeyboardDeviceType.G915TKL, KeyboardConfigs.GetDeviceType(devices[1].ModelId.ToHexString()));
        }

        [Fact]
        public void IsValidRefusesWhatItCannotConfigure()
        {
            Assert.False(KeyboardConfigs.IsValid(null));
            // Each case enumerates again, so every check changes a fresh DeviceInfo and earlier
            // changes do not carry over.
            DeviceInfo Valid() => HIDPPDeviceManager.Enumrate()[0];

            var device = Valid();
            // Each case changes one field of an accepted device and expects IsValid to refuse it.
            device.DeviceType = DeviceTypeFlags.Unknown;
            Assert.False(KeyboardConfigs.IsValid(device));

            device = Valid();
            device.ModelId = new byte[] { 1, 2, 3, 4, 5, 6 };
            Assert.False(KeyboardConfigs.IsValid(device));

            device = Valid();
            device.FirmwareInfos.Remove(FirmwareTypeFlags.Device);
            Assert.False(KeyboardConfigs.IsValid(device));

            device = Valid();
            device.FirmwareInfos[FirmwareTypeFlags.Device] = new FirmwareInfo { Prefix = "MPK", Major = 9, Minor = 4, Build = 0x48 };
            Assert.False(KeyboardConfigs.IsValid(device));
        }

        [Fact]
        public void LayoutIdsMapBothWays()
        {
            foreach (var layout in new[] { KeyboardLayerLayoutType.ANSI, KeyboardLayerLayoutType.InternationalISO, KeyboardLayerLayoutType.ISO, KeyboardLayerLayoutType.JIS })
            {
                // For the G915TKL, each layout's id converts back to the same layout, while the
                // G915 gets id 0 for all four layouts.
                var id = KeyboardConfigs.GetFirstOrDefaultLayoutId(KeyboardDeviceType.G915TKL, layout);
                Assert.Equal(layout, KeyboardConfigs.GetLayoutType(KeyboardDeviceType.G915TKL, id));
                Assert.Equal(0, KeyboardConfigs.GetFirstOrDefaultLayoutId(KeyboardDeviceType.G915, layout));
            }
            // The test pins id 55 to InternationalISO, while 99 for the G915TKL and 3 for the G915
            // both give ANSI.
            Assert.Equal(KeyboardLayerLayoutType.InternationalISO, KeyboardConfigs.GetLayoutType(KeyboardDeviceType.G915TKL, 55));
            Assert.Equal(KeyboardLayerLayoutType.ANSI, KeyboardConfigs.GetLayoutType(KeyboardDeviceType.G915TKL, 99));
            Assert.Equal(KeyboardLayerLayoutType.ANSI, KeyboardConfigs.GetLayoutType(KeyboardDeviceType.G915, 3));
        }

        [Fact]
        public void ModelInfoFallsBackToTheFirstEntry()
        {
            // Id 6 of the G915TKL is White and id 4 of the G915 has the G913 model name, while an
            // id of 99 still gets the G915TKL device name and Black.
            Assert.Equal(KeyboardDeviceColorType.White, KeyboardConfigs.GetModelColor(KeyboardDeviceType.G915TKL, 6));
            Assert.Equal(KeyboardConfigs.ModelNameOfG913, KeyboardConfigs.GetModelName(KeyboardDeviceType.G915, 4));
            Assert.Equal(KeyboardConfigs.DeviceNameOfG915TKL, KeyboardConfigs.GetDeviceName(KeyboardDeviceType.G915TKL, 99));
            Assert.Equal(KeyboardDeviceColorType.Black, KeyboardConfigs.GetModelColor(KeyboardDeviceType.G915TKL, 99));
            Assert.Equal(KeyboardDeviceType.G915, KeyboardConfigs.GetDeviceType("000000000000"));
        }

        [Fact]
        public void KeymapLengthCountsEveryLayerOnlyWithSoftwareFn()
        {
            // 6 rows by 21 columns gives 126 cells of KeycodeLength each, and by default only one
            // layer counts.
            var config = new KeyboardKeymapConfig { rows = 6, columns = 21, layers = 4 };
            Assert.Equal(6 * 21 * Keycodes.KeycodeLength, config.length);
            // With a Software Fn all 4 layers count, so the length becomes four times larger.
            config.fnType = KeyboardLayerFnType.Software;
            Assert.Equal(6 * 21 * Keycodes.KeycodeLength * 4, config.length);
        }
    }
}
