/*
 * Checks the embedded keyboard configs. The theory runs one case per firmware key in
 * KeyboardConfigs.ConfigMaps: it parses that config and checks its device type, DFU framing,
 * region layout, keycodes, LED indices and layouts. The fact writes a framed image to each
 * accepted board and reads the config area back.
 */
using System.Collections.Generic;
using System.Linq;
using EBHubNative;
using ObvaTia.Data;
using ObvaTia.ViewModels;
using Xunit;

namespace ObvaTia.Tests
{
    public class KeyboardConfigFilesTests
    {
        public static IEnumerable<object[]> Firmwares => KeyboardConfigs.ConfigMaps.Select(o => new object[] { o.Key });

        /// <summary>
        /// Each firmware's embedded config loads as the program loads it and can be laid out,
        /// uploaded and read back.
        /// </summary>
        [Theory]
        [MemberData(nameof(Firmwares))]
        public void ConfigOfEachFirmwareLoadsAndFitsItsRegions(string firmware)
        {
            var text = FileUtil.GetStringFromEmbeddedResource(KeyboardConfigs.ConfigMaps[firmware].ConfigPath);
            Assert.True(JsonUtil.IsValid(text));
            var config = JsonUtil.Deserialize<KeyboardConfig>(text);
            // Firmware keys that start with MPK14 must give a G915TKL config, and all other keys a
            // G915 config.
            Assert.Equal(firmware.StartsWith("MPK14") ? KeyboardDeviceType.G915TKL : KeyboardDeviceType.G915, config.device);

            var dfu = new KeyboardLayerDFUConfig(config.dfu);
            Assert.NotEmpty(dfu.Head);
            Assert.NotEmpty(dfu.Tail);

            // ToDictionary throws on a repeated Type, so two regions of the same type fail the
            // test here.
            var regions = config.keymaps.configs.Select(o => new KeyboardLayerConfig(o)).ToDictionary(o => o.Type);
            var sorted = regions.Values.OrderBy(o => o.Offset).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                Assert.True(sorted[i].Length > 0);
                // Regions sorted by offset must not overlap, and the last one must end by
                // dfu.Length; for example, offset 0 with length 100 fits before a region at 100
                // but not before one at 99.
                var end = i + 1 < sorted.Count ? sorted[i + 1].Offset : dfu.Length;
                Assert.True(sorted[i].Offset + sorted[i].Length <= end, $"{sorted[i].Type} overlaps what follows it");
            }

            // Keycodes.Instance is shared, so the usage for this device is set before any
            // GetKeycodeByCode call, and each theory case sets it again for its own device.
            Keycodes.Instance.SetUsage(config.device == KeyboardDeviceType.G915 ? KeycodeUsage.G915 : KeycodeUsage.G915TKL);
            var defaults = new List<Keycode>();
            foreach (var layer in config.keymaps.layers)
            {
                // Each layer's type must name one of the regions, whose rows and columns then
                // bound the layer's 0-based matrix positions.
                Assert.True(regions.TryGetValue(layer.type, out var region));
                foreach (var position in layer.matrix ?? new List<int[]>())
                {
                    Assert.InRange(position[0], 0, region.Rows - 1);
                    Assert.InRange(position[1], 0, region.Columns - 1);
                }
                foreach (var code in layer.code ?? new List<string>())
                {
                    var keycode = Keycodes.Instance.GetKeycodeByCode(code);
                    Assert.True(keycode != null, $"{code} is not a {config.device} keycode");
                    defaults.Add(keycode);
                }
                // ldidx is optional, so only an index that is set gets checked.
                if (layer.ldidx != null)
                {
                    Assert.True(RGBLeds.IsValidLedIndex(config.device, layer.ldidx.Value), $"LED {layer.ldidx}");
                }
                // A layer either applies to every layout (Default) or to a layout that the config
                // lists.
                Assert.True(layer.layoutType == KeyboardLayerLayoutType.Default || config.keymaps.layouts.Contains(layer.layoutType));
            }
            Assert.NotEmpty(Keycodes.Instance.RequiredKeys);
            // Every required key must be among the codes that the config's layers assign.
            Assert.All(Keycodes.Instance.RequiredKeys, key => Assert.Contains(key, defaults));

            // A key that a layout moves keeps its matrix position in the other layout, so a
            // readback after a layout change gives it its own code.
            foreach (var key in config.keymaps.layers.Where(o => o.layoutType != KeyboardLayerLayoutType.Default).GroupBy(o => o.code[0]))
            {
                // Keys are grouped by their first code and compared by their first matrix
                // position.
                Assert.Single(key.Select(o => (o.matrix[0][0], o.matrix[0][1])).Distinct());
            }
        }

        /// <summary>
        /// Writing the keymap: a found board takes an image framed by its config's DFU head and
        /// tail, and reads back the config area from its first byte.
        /// </summary>
        [Fact]
        public void FoundBoardsReadBackTheConfigAreaOfAnImageFramedByTheirConfig()
        {
            // Only boards that KeyboardConfigs accepts are written, each with the config that its
            // firmware string selects.
            foreach (var device in HIDPPDeviceManager.Enumrate().Where(KeyboardConfigs.IsValid))
            {
                var firmware = KeyboardConfigs.FirmwareInfoToString(device.FirmwareInfos[FirmwareTypeFlags.Firmware]);
                var config = JsonUtil.Deserialize<KeyboardConfig>(FileUtil.GetStringFromEmbeddedResource(KeyboardConfigs.ConfigMaps[firmware].ConfigPath));
                var dfu = new KeyboardLayerDFUConfig(config.dfu);
                // Fills the whole area with 1 to 251 repeating (i = 251 gives 1 again) and never
                // 0, so a buffer left zeroed cannot match.
                var area = Enumerable.Range(0, dfu.Length).Select(i => (byte)(i % 251 + 1)).ToArray();
                // The progress callback may be null.
                Assert.True(HIDPPWrapper.UpdateCustomConfig(device.Path, device.Index, dfu.Head.Concat(area).Concat(dfu.Tail).ToArray(), null));
                var readback = new byte[dfu.Length];
                // The count must equal dfu.Length, so the area is read back in full, starting from
                // its first byte.
                Assert.Equal(dfu.Length, HIDPPWrapper.GetCustomConfig(device.Path, device.Index, readback));
                Assert.Equal(area, readback);
            }
        }
    }
}
