/*
 * Round-trips a list of KeyboardLayer objects through JsonUtil. It checks that every field the
 * first layer sets, and the second layer's type and RGB mapping, come back equal, and then that
 * IsValid refuses text that is not JSON.
 */
using System.Collections.Generic;
using ObvaTia.Data;
using Xunit;

namespace ObvaTia.Tests
{
    public class JsonUtilTests
    {
        [Fact]
        public void CachedLayersRoundTripWithTheirRGBMappings()
        {
            var layers = new List<KeyboardLayer>
            {
                new KeyboardLayer { matrix = new List<int[]> { new[] { 2, 3 } }, code = new List<string> { "01000408" }, ldidx = 7, layoutType = KeyboardLayerLayoutType.ISO },
                new KeyboardLayer { type = KeyboardLayerType.LEDOD, rgbmapping = new byte[] { 91, 7, 255, 255 } }
            };
            var text = JsonUtil.Serialize(layers);
            Assert.True(JsonUtil.IsValid(text));
            var read = JsonUtil.Deserialize<List<KeyboardLayer>>(text);
            Assert.Equal(new[] { 2, 3 }, read[0].matrix[0]);
            Assert.Equal("01000408", read[0].code[0]);
            Assert.Equal((byte)7, read[0].ldidx);
            Assert.Equal(KeyboardLayerLayoutType.ISO, read[0].layoutType);
            Assert.Equal(KeyboardLayerType.LEDOD, read[1].type);
            // The bytes include 255, so the mapping must survive at the top of the byte range.
            Assert.Equal(new byte[] { 91, 7, 255, 255 }, read[1].rgbmapping);
            Assert.False(JsonUtil.IsValid("\u001f\u008b\u0008 not json"));
        }
    }
}
