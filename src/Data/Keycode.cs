/*
 * Holds one keycode definition (its raw code bytes, category, usage and display names) and turns a
 * category into a localized label.
 */
using System;
using System.Collections;
using System.Windows;

namespace ObvaTia.Data {
    public static class KeycodeTypeExtension {
        /// <summary>
        /// Reads labels from the application's resources. Unknown and any unlisted value share the
        /// "unknown" key, and a missing entry yields null.
        /// </summary>
        public static string ToLocalizedString(this KeycodeType keycodeType) {
            switch (keycodeType) {
                case KeycodeType.Basic:
                    return Application.Current.Resources["basic"] as String;
                case KeycodeType.OEM:
                    return Application.Current.Resources["function"] as String;
                case KeycodeType.Extended:
                    return Application.Current.Resources["extended"] as String;
                case KeycodeType.Indicators:
                    return Application.Current.Resources["indicators"] as String;
                case KeycodeType.Unknown:
                default:
                    return Application.Current.Resources["unknown"] as String;
            }
        }
    }

    public class Keycode {
        public string Name;
        public KeycodeType Type;
        public KeycodeUsage Usage;
        public string Alias;
        public string Alias2;
        public byte[] Code;
        public RGBLeds.IndicatorType? IndicatorType;
        /// <summary>
        /// Starts at 255 from the constructor unless the creator sets another value.
        /// </summary>
        public int MaxLayer;

        public Keycode() {
            MaxLayer = 255;
        }

        /// <summary>
        /// Compares the code bytes, so an equal but separate array, such as a code read back from
        /// a device, matches too.
        /// </summary>
        public bool Equals(byte[] code) {
            return StructuralComparisons.StructuralEqualityComparer.Equals(Code, code);
        }

        /// <summary>
        /// Prefers Alias2, then Alias, then Name, and turns line breaks into spaces so a label fits
        /// on one line: an Alias of "Num\nLock" with no Alias2 gives "Num Lock".
        /// </summary>
        public override string ToString() {
            if (!String.IsNullOrEmpty(Alias2)) {
                return Alias2.Replace('\n', ' ');
            }
            if (!String.IsNullOrEmpty(Alias)) {
                return Alias.Replace('\n', ' ');
            }
            return Name;
        }
    }
}
