/*
 * Checks the hex extensions: parsing ignores letter case, output is lowercase unless true is
 * passed, and empty text parses to null.
 */
using ObvaTia.Data;
using Xunit;

namespace ObvaTia.Tests
{
    public class StringUtilTests
    {
        [Fact]
        public void HexRoundTripsThroughTheExtensions()
        {
            Assert.Equal(new byte[] { 0x0A, 0xFF }, "0aFF".ToByteArray());
            Assert.Equal("0aff", new byte[] { 0x0A, 0xFF }.ToHexString());
            Assert.Equal("0AFF", new byte[] { 0x0A, 0xFF }.ToHexString(true));
            Assert.Null("".ToByteArray());
        }
    }
}
