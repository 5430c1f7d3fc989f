/*
 * Checks that the shared Keycodes instance answers for whichever model SetUsage last selected. The
 * selection is state kept between calls and between tests, so each test sets it first. The
 * required keys and code lookups are then checked against that model.
 */
using System.Linq;
using ObvaTia.Data;
using Xunit;

namespace ObvaTia.Tests
{
    public class KeycodesTests
    {
        [Fact]
        public void RequiredKeysFollowTheModel()
        {
            Keycodes.Instance.SetUsage(KeycodeUsage.G915);
            Assert.Equal(new[] { "KC_OEM_LIGHTSPEED", "KC_OEM_BLUETOOTH" }, Keycodes.Instance.RequiredKeys.Select(o => o.Name));
            Keycodes.Instance.SetUsage(KeycodeUsage.G915TKL);
            Assert.Equal(new[] { "KC_OEM_LIGHTSPEED", "KC_OEM_BLUETOOTH", "KC_OEM_FUNCTION" }, Keycodes.Instance.RequiredKeys.Select(o => o.Name));
            // Codes read back from a device or a config are arrays of their own.
            Assert.True(Keycodes.Instance.RequiredKeys[0].Equals("09000000".ToByteArray()));
            // Equals compares contents, so a fresh array matches while a different required key's
            // code does not.
            Assert.False(Keycodes.Instance.RequiredKeys[0].Equals(Keycodes.Instance.RequiredKeys[1].Code));
        }

        [Fact]
        public void CodesResolveAgainstTheSelectedModelOnly()
        {
            Keycodes.Instance.SetUsage(KeycodeUsage.G915);
            Assert.Equal("KC_A", Keycodes.Instance.GetKeycodeByCode("01000408").Name);
            Assert.Equal("KC_OEM_RIGHT_WIN", Keycodes.Instance.GetKeycodeByCode("0d000000").Name);
            // This code is only known to the TKL table, so here it gives null rather than a
            // fallback key.
            Assert.Null(Keycodes.Instance.GetKeycodeByCode("04000000"));

            Keycodes.Instance.SetUsage(KeycodeUsage.G915TKL);
            // Lookup takes raw bytes as well as hex text.
            Assert.Equal("KC_A", Keycodes.Instance.GetKeycodeByCode(new byte[] { 1, 0, 4, 8 }).Name);
            // The same code names a different key on each model.
            Assert.Equal("KC_OEM_RIGHT_ALT", Keycodes.Instance.GetKeycodeByCode("0d000000").Name);
            Assert.Equal(0, Keycodes.Instance.GetKeycodeByCode("04000000").MaxLayer);
        }
    }
}
