/*
 * Converts between hex strings and byte arrays, two hex digits per byte.
 */
using System;
using System.Text;

namespace ObvaTia.Data {
    public static class StringUtil {
        /// <summary>
        /// Reads two digits at a time in base 16 and accepts either case, so "0aFF" gives {0x0A,
        /// 0xFF}. Null or empty input gives null.
        /// </summary>
        public static byte[] ToByteArray(this string hexString) {
            if (string.IsNullOrEmpty(hexString)) {
                return null;
            }
            byte[] bytes = new byte[hexString.Length / 2];
            for (int i = 0; i < hexString.Length; i = i + 2) {
                bytes[i / 2] = Convert.ToByte(hexString.Substring(i, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// Lower-case by default: {0x0A, 0xFF} gives "0aff", or "0AFF" with upper set.
        /// </summary>
        public static string ToHexString(this byte[] bytes, bool upper = false) {
            return ToHexString(bytes, 0, bytes.Length, upper);
        }

        /// <summary>
        /// Formats length bytes starting at index offset, two digits each.
        /// </summary>
        public static string ToHexString(byte[] bytes, int offset, int length, bool upper = false) {
            var hexString = new StringBuilder(length * 2);
            for (int i = 0; i < length; ++i) {
                byte b = bytes[offset + i];
                if (upper) {
                    hexString.AppendFormat("{0:X2}", b);
                }
                else {
                    hexString.AppendFormat("{0:x2}", b);
                }
            }
            return hexString.ToString();
        }
    }
}
