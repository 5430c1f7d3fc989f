using System;
using ObvaTia.Data;
using Xunit;

namespace ObvaTia.Tests
{
    public class RGBLedsTests
    {
        [Theory]
        [InlineData(KeyboardDeviceType.G915)]
        [InlineData(KeyboardDeviceType.G915TKL)]
        public void IndicatorsAreValidLedsOfTheDevice(KeyboardDeviceType deviceType)
        {
            var leds = RGBLeds.LedIndexs(deviceType);
            Assert.Equal(RGBLeds.GetIndicatorsCount(deviceType), Enum.GetValues<RGBLeds.IndicatorType>().Length);
            foreach (var indicator in Enum.GetValues<RGBLeds.IndicatorType>())
            {
                var index = RGBLeds.GetIndicatorIndex(deviceType, indicator).Value;
                Assert.True(RGBLeds.IsValidLedIndex(deviceType, index));
                Assert.EndsWith("Indicator", leds[index - 1].Name);
            }
            Assert.Null(RGBLeds.GetIndicatorIndex(deviceType, 0));
            Assert.False(RGBLeds.IsValidLedIndex(deviceType, 0));
            Assert.False(RGBLeds.IsValidLedIndex(deviceType, (byte)(leds.Count + 1)));
            Assert.Equal(0, RGBLeds.GetLedBrightness(deviceType, 0xFF));
        }
    }
}
