using System.Collections.Generic;
using System.Linq;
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
            Assert.Equal(firmware.StartsWith("MPK14") ? KeyboardDeviceType.G915TKL : KeyboardDeviceType.G915, config.device);

            var dfu = new KeyboardLayerDFUConfig(config.dfu);
            Assert.NotEmpty(dfu.Head);
            Assert.NotEmpty(dfu.Tail);

            var regions = config.keymaps.configs.Select(o => new KeyboardLayerConfig(o)).ToDictionary(o => o.Type);
            var sorted = regions.Values.OrderBy(o => o.Offset).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                Assert.True(sorted[i].Length > 0);
                var end = i + 1 < sorted.Count ? sorted[i + 1].Offset : dfu.Length;
                Assert.True(sorted[i].Offset + sorted[i].Length <= end, $"{sorted[i].Type} overlaps what follows it");
            }

            Keycodes.Instance.SetUsage(config.device == KeyboardDeviceType.G915 ? KeycodeUsage.G915 : KeycodeUsage.G915TKL);
            var defaults = new List<Keycode>();
            foreach (var layer in config.keymaps.layers)
            {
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
                if (layer.ldidx != null)
                {
                    Assert.True(RGBLeds.IsValidLedIndex(config.device, layer.ldidx.Value), $"LED {layer.ldidx}");
                }
                Assert.True(layer.layoutType == KeyboardLayerLayoutType.Default || config.keymaps.layouts.Contains(layer.layoutType));
            }
            Assert.NotEmpty(Keycodes.Instance.RequiredKeys);
            Assert.All(Keycodes.Instance.RequiredKeys, key => Assert.Contains(key, defaults));
        }
    }
}
