using System;
using ObvaTia.Data;
using Xunit;

namespace ObvaTia.Tests
{
    public class RGBLedsTests
    {
        /// <summary>
        /// The indicators' LEDs follow the keys' LEDs and are not among them, so the readback
        /// skips the program's own indicator records and the RGB dialog never offers them.
        /// </summary>
        [Theory]
        [InlineData(KeyboardDeviceType.G915)]
        [InlineData(KeyboardDeviceType.G915TKL)]
        public void IndicatorsFollowTheKeysLedsAndAreNotAmongThem(KeyboardDeviceType deviceType)
        {
            var leds = RGBLeds.LedIndexs(deviceType);
            Assert.Equal(RGBLeds.GetIndicatorsCount(deviceType), Enum.GetValues<RGBLeds.IndicatorType>().Length);
            foreach (var indicator in Enum.GetValues<RGBLeds.IndicatorType>())
            {
                var index = RGBLeds.GetIndicatorIndex(deviceType, indicator).Value;
                Assert.Equal(leds.Count + (byte)indicator, index);
                Assert.False(RGBLeds.IsValidLedIndex(deviceType, index));
                Assert.Equal(0xFF, RGBLeds.GetLedBrightness(deviceType, index));
            }
            Assert.True(RGBLeds.IsValidLedIndex(deviceType, (byte)leds.Count));
            Assert.Null(RGBLeds.GetIndicatorIndex(deviceType, 0));
            Assert.False(RGBLeds.IsValidLedIndex(deviceType, 0));
            Assert.Equal(0, RGBLeds.GetLedBrightness(deviceType, (byte)(leds.Count + RGBLeds.GetIndicatorsCount(deviceType) + 1)));
        }
    }
}
