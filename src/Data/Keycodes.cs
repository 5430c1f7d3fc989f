/*
 * Holds one fixed table of key definitions, each pairing a name and display labels with a
 * four-byte code, and turns it into the subset that fits one keyboard usage. SetUsage filters the
 * table into Keys, copies a few named entries into RequiredKeys, and empties the lookup map
 * whenever the usage changes. GetKeycodeByCode packs a four-byte code into a uint and finds the
 * matching entry through a dictionary it builds from Keys on the first lookup after each reset.
 * SetUsage must run before any lookup, because until Keys is filled every lookup returns null.
 * Callers reach the shared object through Instance.
 */
using System;
using System.Collections.Generic;

namespace ObvaTia.Data
{
    /// <summary>
    /// A shared catalogue whose state lives in instance fields of the object returned by Instance.
    /// Every caller that goes through Instance therefore sees the same selected usage, the same
    /// Keys and RequiredKeys lists and the same lookup map. No constructor is declared, so C#
    /// supplies a public parameterless one. Code that writes new Keycodes() gets a separate object
    /// with its own usage, lists and map, and calls on it do not affect the shared one.
    /// </summary>
    public class Keycodes
    {
        /// <summary>
        /// Backing store for Instance. It stays null until the first read of Instance. The getter
        /// is the only place that assigns it, and only while it is null, so once set it keeps the
        /// same object for the life of the process.
        /// </summary>
        private static Keycodes _instance;
        /// <summary>
        /// Lazily created shared object. The big _keycodes table is an instance field initializer,
        /// so every entry and its byte array is built when the getter first constructs the object,
        /// not when the type is loaded. KeycodeLength is static and is ready before that happens.
        /// </summary>
        public static Keycodes Instance
        {
            // Each read passes through the null check below. After the first read the stored
            // object is returned unchanged, so repeated reads are a field load and a comparison.
            get
            {
                // Only the first read finds the field null and builds the object. Building it runs
                // all field initializers: the full _keycodes table, the empty Keys and
                // RequiredKeys lists, and the empty map.
                if (_instance == null)
                {
                    // The new object's _keycodeUsage starts at the enum's default value. A first
                    // SetUsage call passing that same value still fills Keys, because the fill is
                    // triggered by the list being empty, not by the usage comparison.
                    _instance = new();
                }
                // Never null at this point, since the branch above assigns the field whenever it
                // was null.
                return _instance;
            }
        }

        /// <summary>
        /// Length in bytes of every Code in the table: each literal array has four elements, and
        /// the transparent entry is allocated with this length. Lookups depend on it, because
        /// KeycodeToUInt32 reads exactly four bytes from the start of a code. Any new entry must
        /// keep this length to be found.
        /// </summary>
        public static readonly int KeycodeLength = 4;

        /// <summary>
        /// Master table in declaration order: basic keys, extended keys, then two OEM blocks, each
        /// tagged with its own device-specific Usage. Basic codes follow {1, 0, n, 8} and extended
        /// codes {1, 0, n, 12, 13 or 14}. Entries that share the third byte still pack to different
        /// keys because the last byte differs. Example on little-endian hardware: left alt {1, 0,
        /// 226, 8} packs to 149028865, and mute {1, 0, 226, 12} packs to 216137729. Entries that do
        /// not set Usage keep Keycode's default, and SetUsage keeps them only if that default
        /// equals Common or the chosen usage.
        /// </summary>
        private readonly IReadOnlyList<Keycode> _keycodes = new List<Keycode>
        {
            new()
            {
                // First entry, and the only one whose Code is allocated from KeycodeLength instead
                // of written out, which gives it the four-byte length KeycodeToUInt32 needs. Every
                // entry is an object initializer, so Alias2, Usage, MaxLayer and IndicatorType
                // keep Keycode's defaults unless an entry sets them. Here Alias2 is a
                // one-character label. Two-line labels elsewhere put \n between their lines, as in
                // the number row, where "!\n1" has the shifted symbol on the first line.
                Name = "KC_TRANSPARENT",
                Type = KeycodeType.Basic,
                Alias = "Transparent",
                Alias2 = "∨",
                Code = new byte[KeycodeLength]
            },
            new()
            {
                Name = "KC_A",
                Type = KeycodeType.Basic,
                Alias = "a",
                Code = new byte[] { 1, 0, 4, 8 },
            },
            new()
            {
                Name = "KC_B",
                Type = KeycodeType.Basic,
                Alias = "b",
                Code = new byte[] { 1, 0, 5, 8 },
            },
            new()
            {
                Name = "KC_C",
                Type = KeycodeType.Basic,
                Alias = "c",
                Code = new byte[] { 1, 0, 6, 8 },
            },
            new()
            {
                Name = "KC_D",
                Type = KeycodeType.Basic,
                Alias = "d",
                Code = new byte[] { 1, 0, 7, 8 },
            },
            new()
            {
                Name = "KC_E",
                Type = KeycodeType.Basic,
                Alias = "e",
                Code = new byte[] { 1, 0, 8, 8 },
            },
            new()
            {
                Name = "KC_F",
                Type = KeycodeType.Basic,
                Alias = "f",
                Code = new byte[] { 1, 0, 9, 8 },
            },
            new()
            {
                Name = "KC_G",
                Type = KeycodeType.Basic,
                Alias = "g",
                Code = new byte[] { 1, 0, 10, 8 },
            },
            new()
            {
                Name = "KC_H",
                Type = KeycodeType.Basic,
                Alias = "h",
                Code = new byte[] { 1, 0, 11, 8 },
            },
            new()
            {
                Name = "KC_I",
                Type = KeycodeType.Basic,
                Alias = "i",
                Code = new byte[] { 1, 0, 12, 8 },
            },
            new()
            {
                Name = "KC_J",
                Type = KeycodeType.Basic,
                Alias = "j",
                Code = new byte[] { 1, 0, 13, 8 },
            },
            new()
            {
                Name = "KC_K",
                Type = KeycodeType.Basic,
                Alias = "k",
                Code = new byte[] { 1, 0, 14, 8 },
            },
            new()
            {
                Name = "KC_L",
                Type = KeycodeType.Basic,
                Alias = "l",
                Code = new byte[] { 1, 0, 15, 8 },
            },
            new()
            {
                Name = "KC_M",
                Type = KeycodeType.Basic,
                Alias = "m",
                Code = new byte[] { 1, 0, 16, 8 },
            },
            new()
            {
                Name = "KC_N",
                Type = KeycodeType.Basic,
                Alias = "n",
                Code = new byte[] { 1, 0, 17, 8 },
            },
            new()
            {
                Name = "KC_O",
                Type = KeycodeType.Basic,
                Alias = "o",
                Code = new byte[] { 1, 0, 18, 8 },
            },
            new()
            {
                Name = "KC_P",
                Type = KeycodeType.Basic,
                Alias = "p",
                Code = new byte[] { 1, 0, 19, 8 },
            },
            new()
            {
                Name = "KC_Q",
                Type = KeycodeType.Basic,
                Alias = "q",
                Code = new byte[] { 1, 0, 20, 8 },
            },
            new()
            {
                Name = "KC_R",
                Type = KeycodeType.Basic,
                Alias = "r",
                Code = new byte[] { 1, 0, 21, 8 },
            },
            new()
            {
                Name = "KC_S",
                Type = KeycodeType.Basic,
                Alias = "s",
                Code = new byte[] { 1, 0, 22, 8 },
            },
            new()
            {
                Name = "KC_T",
                Type = KeycodeType.Basic,
                Alias = "t",
                Code = new byte[] { 1, 0, 23, 8 },
            },
            new()
            {
                Name = "KC_U",
                Type = KeycodeType.Basic,
                Alias = "u",
                Code = new byte[] { 1, 0, 24, 8 },
            },
            new()
            {
                Name = "KC_V",
                Type = KeycodeType.Basic,
                Alias = "v",
                Code = new byte[] { 1, 0, 25, 8 },
            },
            new()
            {
                Name = "KC_W",
                Type = KeycodeType.Basic,
                Alias = "w",
                Code = new byte[] { 1, 0, 26, 8 },
            },
            new()
            {
                Name = "KC_X",
                Type = KeycodeType.Basic,
                Alias = "x",
                Code = new byte[] { 1, 0, 27, 8 },
            },
            new()
            {
                Name = "KC_Y",
                Type = KeycodeType.Basic,
                Alias = "y",
                Code = new byte[] { 1, 0, 28, 8 },
            },
            new()
            {
                Name = "KC_Z",
                Type = KeycodeType.Basic,
                Alias = "z",
                Code = new byte[] { 1, 0, 29, 8 }
            },
            new()
            {
                Name = "KC_1",
                Type = KeycodeType.Basic,
                Alias = "!\n1",
                Code = new byte[] { 1, 0, 30, 8 },
            },
            new()
            {
                Name = "KC_2",
                Type = KeycodeType.Basic,
                Alias = "@\n2",
                Code = new byte[] { 1, 0, 31, 8 },
            },
            new()
            {
                Name = "KC_3",
                Type = KeycodeType.Basic,
                Alias = "#\n3",
                Code = new byte[] { 1, 0, 32, 8 },
            },
            new()
            {
                Name = "KC_4",
                Type = KeycodeType.Basic,
                Alias = "$\n4",
                Code = new byte[] { 1, 0, 33, 8 },
            },
            new()
            {
                Name = "KC_5",
                Type = KeycodeType.Basic,
                Alias = "%\n5",
                Code = new byte[] { 1, 0, 34, 8 },
            },
            new()
            {
                Name = "KC_6",
                Type = KeycodeType.Basic,
                Alias = "^\n6",
                Code = new byte[] { 1, 0, 35, 8 },
            },
            new()
            {
                Name = "KC_7",
                Type = KeycodeType.Basic,
                Alias = "&\n7",
                Code = new byte[] { 1, 0, 36, 8 },
            },
            new()
            {
                Name = "KC_8",
                Type = KeycodeType.Basic,
                Alias = "*\n8",
                Code = new byte[] { 1, 0, 37, 8 },
            },
            new()
            {
                Name = "KC_9",
                Type = KeycodeType.Basic,
                Alias = "(\n9",
                Code = new byte[] { 1, 0, 38, 8 },
            },
            new()
            {
                Name = "KC_0",
                Type = KeycodeType.Basic,
                Alias = ")\n0",
                Code = new byte[] { 1, 0, 39, 8 },
            },
            new()
            {
                Name = "KC_F1",
                Type = KeycodeType.Basic,
                Alias = "F1",
                Code = new byte[] { 1, 0, 58, 8 },
            },
            new()
            {
                Name = "KC_F2",
                Type = KeycodeType.Basic,
                Alias = "F2",
                Code = new byte[] { 1, 0, 59, 8 },
            },
            new()
            {
                Name = "KC_F3",
                Type = KeycodeType.Basic,
                Alias = "F3",
                Code = new byte[] { 1, 0, 60, 8 },
            },
            new()
            {
                Name = "KC_F4",
                Type = KeycodeType.Basic,
                Alias = "F4",
                Code = new byte[] { 1, 0, 61, 8 },
            },
            new()
            {
                Name = "KC_F5",
                Type = KeycodeType.Basic,
                Alias = "F5",
                Code = new byte[] { 1, 0, 62, 8 },
            },
            new()
            {
                Name = "KC_F6",
                Type = KeycodeType.Basic,
                Alias = "F6",
                Code = new byte[] { 1, 0, 63, 8 },
            },
            new()
            {
                Name = "KC_F7",
                Type = KeycodeType.Basic,
                Alias = "F7",
                Code = new byte[] { 1, 0, 64, 8 },
            },
            new()
            {
                Name = "KC_F8",
                Type = KeycodeType.Basic,
                Alias = "F8",
                Code = new byte[] { 1, 0, 65, 8 },
            },
            new()
            {
                Name = "KC_F9",
                Type = KeycodeType.Basic,
                Alias = "F9",
                Code = new byte[] { 1, 0, 66, 8 },
            },
            new()
            {
                Name = "KC_F10",
                Type = KeycodeType.Basic,
                Alias = "F10",
                Code = new byte[] { 1, 0, 67, 8 },
            },
            new()
            {
                Name = "KC_F11",
                Type = KeycodeType.Basic,
                Alias = "F11",
                Code = new byte[] { 1, 0, 68, 8 },
            },
            new()
            {
                Name = "KC_F12",
                Type = KeycodeType.Basic,
                Alias = "F12",
                Code = new byte[] { 1, 0, 69, 8 },
            },
            new()
            {
                Name = "KC_F13",
                Type = KeycodeType.Basic,
                Alias = "F13",
                Code = new byte[] { 1, 0, 104, 8 }
            },
            new()
            {
                Name = "KC_F14",
                Type = KeycodeType.Basic,
                Alias = "F14",
                Code = new byte[] { 1, 0, 105, 8 }
            },
            new()
            {
                Name = "KC_F15",
                Type = KeycodeType.Basic,
                Alias = "F15",
                Code = new byte[] { 1, 0, 106, 8 }
            },
            new()
            {
                Name = "KC_F16",
                Type = KeycodeType.Basic,
                Alias = "F16",
                Code = new byte[] { 1, 0, 107, 8 }
            },
            new()
            {
                Name = "KC_F17",
                Type = KeycodeType.Basic,
                Alias = "F17",
                Code = new byte[] { 1, 0, 108, 8 }
            },
            new()
            {
                Name = "KC_F18",
                Type = KeycodeType.Basic,
                Alias = "F18",
                Code = new byte[] { 1, 0, 109, 8 }
            },
            new()
            {
                Name = "KC_F19",
                Type = KeycodeType.Basic,
                Alias = "F19",
                Code = new byte[] { 1, 0, 110, 8 }
            },
            new()
            {
                Name = "KC_F20",
                Type = KeycodeType.Basic,
                Alias = "F20",
                Code = new byte[] { 1, 0, 111, 8 }
            },
            new()
            {
                Name = "KC_F21",
                Type = KeycodeType.Basic,
                Alias = "F21",
                Code = new byte[] { 1, 0, 112, 8 }
            },
            new()
            {
                Name = "KC_F22",
                Type = KeycodeType.Basic,
                Alias = "F22",
                Code = new byte[] { 1, 0, 113, 8 }
            },
            new()
            {
                Name = "KC_F23",
                Type = KeycodeType.Basic,
                Alias = "F23",
                Code = new byte[] { 1, 0, 114, 8 }
            },
            new()
            {
                Name = "KC_F24",
                Type = KeycodeType.Basic,
                Alias = "F24",
                Code = new byte[] { 1, 0, 115, 8 }
            },
            new()
            {
                Name = "KC_ENTER",
                Type = KeycodeType.Basic,
                Alias = "Enter",
                Code = new byte[] { 1, 0, 40, 8 },
            },
            new()
            {
                Name = "KC_ESCAPE",
                Type = KeycodeType.Basic,
                Alias = "Esc",
                Code = new byte[] { 1, 0, 41, 8 },
            },
            new()
            {
                Name = "KC_BACKSPACE",
                Type = KeycodeType.Basic,
                Alias = "Backspace",
                Alias2 = "Bksp",
                Code = new byte[] { 1, 0, 42, 8 },
            },
            new()
            {
                Name = "KC_TAB",
                Type = KeycodeType.Basic,
                Alias = "Tab",
                Code = new byte[] { 1, 0, 43, 8 }
            },
            new()
            {
                Name = "KC_SPACE",
                Type = KeycodeType.Basic,
                Alias = "Space",
                Code = new byte[] { 1, 0, 44, 8 },
            },
            new()
            {
                Name = "KC_MINUS",
                Type = KeycodeType.Basic,
                Alias = "_\n-",
                Code = new byte[] { 1, 0, 45, 8 },
            },
            new()
            {
                Name = "KC_EQUAL",
                Type = KeycodeType.Basic,
                Alias = "+\n=",
                Code = new byte[] { 1, 0, 46, 8 },
            },
            new()
            {
                Name = "KC_LEFT_BRACKET",
                Type = KeycodeType.Basic,
                Alias = "{\n[",
                Code = new byte[] { 1, 0, 47, 8 },
            },
            new()
            {
                Name = "KC_RIGHT_BRACKET",
                Type = KeycodeType.Basic,
                Alias = "}\n]",
                Code = new byte[] { 1, 0, 48, 8 },
            },
            new()
            {
                Name = "KC_BACKSLASH",
                Type = KeycodeType.Basic,
                Alias = "|\n\\",
                Code = new byte[] { 1, 0, 49, 8 },
            },
            new()
            {
                Name = "KC_NONUS_HASH",
                Type = KeycodeType.Basic,
                Alias = "~\n# (ISO)",
                Code = new byte[] { 1, 0, 50, 8 },
            },
            new()
            {
                Name = "KC_SEMICOLON",
                Type = KeycodeType.Basic,
                Alias = ":\n;",
                Code = new byte[] { 1, 0, 51, 8 },
            },
            new()
            {
                Name = "KC_QUOTE",
                Type = KeycodeType.Basic,
                Alias = "\"\n'",
                Code = new byte[] { 1, 0, 52, 8 },
            },
            new()
            {
                Name = "KC_GRAVE",
                Type = KeycodeType.Basic,
                Alias = "~\n`",
                Code = new byte[] { 1, 0, 53, 8 }
            },
            new()
            {
                Name = "KC_COMMA",
                Type = KeycodeType.Basic,
                Alias = "<\n,",
                Code = new byte[] { 1, 0, 54, 8 },
            },
            new()
            {
                Name = "KC_DOT",
                Type = KeycodeType.Basic,
                Alias = ">\n.",
                Code = new byte[] { 1, 0, 55, 8 },
            },
            new()
            {
                Name = "KC_SLASH",
                Type = KeycodeType.Basic,
                Alias = "?\n/",
                Code = new byte[] { 1, 0, 56, 8 },
            },
            new()
            {
                Name = "KC_NONUS_BACKSLASH",
                Type = KeycodeType.Basic,
                Alias = "|\n\\ (ISO)",
                Code = new byte[] { 1, 0, 100, 8 },
            },
            new()
            {
                Name = "KC_CAPS_LOCK",
                Type = KeycodeType.Basic,
                Alias = "Caps\nLock",
                Code = new byte[] { 1, 0, 57, 8 },
            },
            new()
            {
                Name = "KC_SCROLL_LOCK",
                Type = KeycodeType.Basic,
                Alias = "Screen\nLock",
                Alias2 = "Scr\nLock",
                Code = new byte[] { 1, 0, 71, 8 },
            },
            new()
            {
                Name = "KC_NUM_LOCK",
                Type = KeycodeType.Basic,
                Alias = "Number\nLock",
                Alias2 = "Num\nLock",
                Code = new byte[] { 1, 0, 83, 8 },
            },
            new()
            {
                Name = "KC_LEFT_CTRL",
                Type = KeycodeType.Basic,
                Alias = "Left Ctrl",
                Alias2 = "L Ctrl",
                Code = new byte[] { 1, 0, 224, 8 },
            },
            new()
            {
                Name = "KC_LEFT_SHIFT",
                Type = KeycodeType.Basic,
                Alias = "Left Shift",
                Alias2 = "L Shift",
                Code = new byte[] { 1, 0, 225, 8 }
            },
            new()
            {
                Name = "KC_LEFT_ALT",
                Type = KeycodeType.Basic,
                Alias = "Left Alt",
                Alias2 = "L Alt",
                Code = new byte[] { 1, 0, 226, 8 },
            },
            new()
            {
                Name = "KC_LEFT_GUI",
                Type = KeycodeType.Basic,
                Alias = "Left GUI",
                Alias2 = "L GUI",
                Code = new byte[] { 1, 0, 227, 8 }
            },
            new()
            {
                Name = "KC_RIGHT_CTRL",
                Type = KeycodeType.Basic,
                Alias = "Right Ctrl",
                Alias2 = "R Ctrl",
                Code = new byte[] { 1, 0, 228, 8 }
            },
            new()
            {
                Name = "KC_RIGHT_SHIFT",
                Type = KeycodeType.Basic,
                Alias = "Right Shift",
                Alias2 = "R Shift",
                Code = new byte[] { 1, 0, 229, 8 }
            },
            new()
            {
                Name = "KC_RIGHT_ALT",
                Type = KeycodeType.Basic,
                Alias = "Right Alt",
                Alias2 = "R Alt",
                Code = new byte[] { 1, 0, 230, 8 },
            },
            new()
            {
                Name = "KC_RIGHT_GUI",
                Type = KeycodeType.Basic,
                Alias = "Right GUI",
                Alias2 = "R GUI",
                Code = new byte[] { 1, 0, 231, 8 }
            },
            new()
            {
                Name = "KC_PRINT_SCREEN",
                Type = KeycodeType.Basic,
                Alias = "Print\nScreen",
                Alias2 = "Prt\nScr",
                Code = new byte[] { 1, 0, 70, 8 },
            },
            new()
            {
                Name = "KC_PAUSE",
                Type = KeycodeType.Basic,
                Alias = "Pause",
                Code = new byte[] { 1, 0, 72, 8 },
            },
            new()
            {
                Name = "KC_INSERT",
                Type = KeycodeType.Basic,
                Alias = "Insert",
                Code = new byte[] { 1, 0, 73, 8 },
            },
            new()
            {
                Name = "KC_HOME",
                Type = KeycodeType.Basic,
                Alias = "Home",
                Code = new byte[] { 1, 0, 74, 8 },
            },
            new()
            {
                Name = "KC_PAGE_UP",
                Type = KeycodeType.Basic,
                Alias = "Page\nUp",
                Code = new byte[] { 1, 0, 75, 8 },
            },
            new()
            {
                Name = "KC_DELETE",
                Type = KeycodeType.Basic,
                Alias = "Delete",
                Alias2 = "Del",
                Code = new byte[] { 1, 0, 76, 8 },
            },
            new()
            {
                Name = "KC_END",
                Type = KeycodeType.Basic,
                Alias = "End",
                Code = new byte[] { 1, 0, 77, 8 },
            },
            new()
            {
                Name = "KC_PAGE_DOWN",
                Type = KeycodeType.Basic,
                Alias = "Page\nDown",
                Code = new byte[] { 1, 0, 78, 8 },
            },
            new()
            {
                Name = "KC_RIGHT",
                Type = KeycodeType.Basic,
                Alias = "Right",
                Code = new byte[] { 1, 0, 79, 8 },
            },
            new()
            {
                Name = "KC_LEFT",
                Type = KeycodeType.Basic,
                Alias = "Left",
                Code = new byte[] { 1, 0, 80, 8 },
            },
            new()
            {
                Name = "KC_DOWN",
                Type = KeycodeType.Basic,
                Alias = "Down",
                Code = new byte[] { 1, 0, 81, 8 },
            },
            new()
            {
                Name = "KC_UP",
                Type = KeycodeType.Basic,
                Alias = "Up",
                Code = new byte[] { 1, 0, 82, 8 },
            },
            new()
            {
                Name = "KC_APPLICATION",
                Type = KeycodeType.Basic,
                Alias = "Application",
                Alias2 = "App",
                Code = new byte[] { 1, 0, 101, 8 }
            },
            new()
            {
                Name = "KC_KB_POWER",
                Type = KeycodeType.Basic,
                Alias = "System\nPower",
                Alias2 = "Sys.\nPower",
                Code = new byte[] { 1, 0, 102, 8 },
            },
            new()
            {
                Name = "KC_EXECUTE",
                Type = KeycodeType.Basic,
                Alias = "Execute",
                Alias2 = "Exec",
                Code = new byte[] { 1, 0, 116, 8 }
            },
            new()
            {
                Name = "KC_HELP",
                Type = KeycodeType.Basic,
                Alias = "Help",
                Code = new byte[] { 1, 0, 117, 8 }
            },
            new()
            {
                Name = "KC_MENU",
                Type = KeycodeType.Basic,
                Alias = "Menu",
                Code = new byte[] { 1, 0, 118, 8 }
            },
            new()
            {
                Name = "KC_SELECT",
                Type = KeycodeType.Basic,
                Alias = "Select",
                Code = new byte[] { 1, 0, 119, 8 }
            },
            new()
            {
                Name = "KC_STOP",
                Type = KeycodeType.Basic,
                Alias = "Stop",
                Code = new byte[] { 1, 0, 120, 8 }
            },
            new()
            {
                Name = "KC_AGAIN",
                Type = KeycodeType.Basic,
                Alias = "Again",
                Code = new byte[] { 1, 0, 121, 8 }
            },
            new()
            {
                Name = "KC_UNDO",
                Type = KeycodeType.Basic,
                Alias = "Undo",
                Code = new byte[] { 1, 0, 122, 8 }
            },
            new()
            {
                Name = "KC_CUT",
                Type = KeycodeType.Basic,
                Alias = "Cut",
                Code = new byte[] { 1, 0, 123, 8 }
            },
            new()
            {
                Name = "KC_COPY",
                Type = KeycodeType.Basic,
                Alias = "Copy",
                Code = new byte[] { 1, 0, 124, 8 }
            },
            new()
            {
                Name = "KC_PASTE",
                Type = KeycodeType.Basic,
                Alias = "Paste",
                Code = new byte[] { 1, 0, 125, 8 }
            },
            new()
            {
                Name = "KC_FIND",
                Type = KeycodeType.Basic,
                Alias = "Find",
                Code = new byte[] { 1, 0, 126, 8 }
            },
            new()
            {
                Name = "KC_KP_SLASH",
                Type = KeycodeType.Basic,
                Alias = "/",
                Code = new byte[] { 1, 0, 84, 8 },
            },
            new()
            {
                Name = "KC_KP_ASTERISK",
                Type = KeycodeType.Basic,
                Alias = "*",
                Code = new byte[] { 1, 0, 85, 8 },
            },
            new()
            {
                Name = "KC_KP_MINUS",
                Type = KeycodeType.Basic,
                Alias = "-",
                Code = new byte[] { 1, 0, 86, 8 },
            },
            new()
            {
                Name = "KC_KP_PLUS",
                Type = KeycodeType.Basic,
                Alias = "+",
                Code = new byte[] { 1, 0, 87, 8 },
            },
            new()
            {
                Name = "KC_KP_ENTER",
                Type = KeycodeType.Basic,
                Alias = "Num\nEnter",
                Code = new byte[] { 1, 0, 88, 8 },
            },
            new()
            {
                Name = "KC_KP_1",
                Type = KeycodeType.Basic,
                Alias = "1",
                Code = new byte[] { 1, 0, 89, 8 },
            },
            new()
            {
                Name = "KC_KP_2",
                Type = KeycodeType.Basic,
                Alias = "2",
                Code = new byte[] { 1, 0, 90, 8 },
            },
            new()
            {
                Name = "KC_KP_3",
                Type = KeycodeType.Basic,
                Alias = "3",
                Code = new byte[] { 1, 0, 91, 8 },
            },
            new()
            {
                Name = "KC_KP_4",
                Type = KeycodeType.Basic,
                Alias = "4",
                Code = new byte[] { 1, 0, 92, 8 },
            },
            new()
            {
                Name = "KC_KP_5",
                Type = KeycodeType.Basic,
                Alias = "5",
                Code = new byte[] { 1, 0, 93, 8 },
            },
            new()
            {
                Name = "KC_KP_6",
                Type = KeycodeType.Basic,
                Alias = "6",
                Code = new byte[] { 1, 0, 94, 8 },
            },
            new()
            {
                Name = "KC_KP_7",
                Type = KeycodeType.Basic,
                Alias = "7",
                Code = new byte[] { 1, 0, 95, 8 },
            },
            new()
            {
                Name = "KC_KP_8",
                Type = KeycodeType.Basic,
                Alias = "8",
                Code = new byte[] { 1, 0, 96, 8 },
            },
            new()
            {
                Name = "KC_KP_9",
                Type = KeycodeType.Basic,
                Alias = "9",
                Code = new byte[] { 1, 0, 97, 8 },
            },
            new()
            {
                Name = "KC_KP_0",
                Type = KeycodeType.Basic,
                Alias = "0",
                Code = new byte[] { 1, 0, 98, 8 },
            },
            new()
            {
                Name = "KC_KP_DOT",
                Type = KeycodeType.Basic,
                Alias = ".",
                Code = new byte[] { 1, 0, 99, 8 },
            },
            new()
            {
                Name = "KC_KP_EQUAL",
                Type = KeycodeType.Basic,
                Alias = "=",
                Code = new byte[] { 1, 0, 103, 8 },
            },
            new()
            {
                Name = "KC_KP_COMMA",
                Type = KeycodeType.Basic,
                Alias = ",",
                Code = new byte[] { 1, 0, 133, 8 },
            },
            new()
            {
                Name = "KC_INTERNATIONAL_1",
                Type = KeycodeType.Basic,
                Alias = "_\n\\ (JP)",
                Code = new byte[] { 1, 0, 135, 8 },
            },
            new()
            {
                Name = "KC_INTERNATIONAL_2",
                Type = KeycodeType.Basic,
                Alias = "カタカナ\nひらがな",
                Code = new byte[] { 1, 0, 136, 8 },
            },
            new()
            {
                Name = "KC_INTERNATIONAL_3",
                Type = KeycodeType.Basic,
                Alias = "|\n¥",
                Code = new byte[] { 1, 0, 137, 8 },
            },
            new()
            {
                Name = "KC_INTERNATIONAL_4",
                Type = KeycodeType.Basic,
                Alias = "変換",
                Code = new byte[] { 1, 0, 138, 8 },
            },
            new()
            {
                Name = "KC_INTERNATIONAL_5",
                Type = KeycodeType.Basic,
                Alias = "無変換",
                Code = new byte[] { 1, 0, 139, 8 },
            },
            new()
            {
                Name = "KC_INTERNATIONAL_6",
                Type = KeycodeType.Basic,
                Alias = ", (JP)",
                Code = new byte[] { 1, 0, 140, 8 }
            },
            new()
            {
                Name = "KC_LANGUAGE_1",
                Type = KeycodeType.Basic,
                Alias = "Hangul/English",
                Code = new byte[] { 1, 0, 144, 8 },
            },
            new()
            {
                Name = "KC_LANGUAGE_2",
                Type = KeycodeType.Basic,
                Alias = "Hanja",
                Code = new byte[] { 1, 0, 145, 8 },
            },
            new()
            {
                Name = "KC_LANGUAGE_3",
                Type = KeycodeType.Basic,
                Alias = "Katakana",
                Code = new byte[] { 1, 0, 146, 8 },
            },
            new()
            {
                Name = "KC_LANGUAGE_4",
                Type = KeycodeType.Basic,
                Alias = "Hiragana",
                Code = new byte[] { 1, 0, 147, 8 },
            },
            new()
            {
                Name = "KC_LANGUAGE_5",
                Type = KeycodeType.Basic,
                Alias = "Zenkaku/Hankaku",
                Code = new byte[] { 1, 0, 148, 8 },
            },
            new()
            {
                Name = "KC_AUDIO_MUTE",
                Type = KeycodeType.Extended,
                Alias = "Mute",
                Code = new byte[] { 1, 0, 226, 12 },
            },
            new()
            {
                Name = "KC_AUDIO_VOL_UP",
                Type = KeycodeType.Extended,
                Alias = "Vol +",
                Code = new byte[] { 1, 0, 233, 12 },
            },
            new()
            {
                Name = "KC_AUDIO_VOL_DOWN",
                Type = KeycodeType.Extended,
                Alias = "Vol -",
                Code = new byte[] { 1, 0, 234, 12 },
            },
            new()
            {
                Name = "KC_MEDIA_RECORD",
                Type = KeycodeType.Extended,
                Alias = "Record",
                Code = new byte[] { 1, 0, 178, 12 },
            },
            new()
            {
                Name = "KC_MEDIA_FAST_FORWARD",
                Type = KeycodeType.Extended,
                Alias = "Fast\nForward",
                Alias2 = "Fast\nForward",
                Code = new byte[] { 1, 0, 179, 12 },
            },
            new()
            {
                Name = "KC_MEDIA_REWIND",
                Type = KeycodeType.Extended,
                Alias = "Rewind",
                Code = new byte[] { 1, 0, 180, 12 },
            },
            new()
            {
                Name = "KC_MEDIA_NEXT_TRACK",
                Type = KeycodeType.Extended,
                Alias = "Next\nTrack",
                Code = new byte[] { 1, 0, 181, 12 },
            },
            new()
            {
                Name = "KC_MEDIA_PREV_TRACK",
                Type = KeycodeType.Extended,
                Alias = "Prev\nTrack",
                Code = new byte[] { 1, 0, 182, 12 },
            },
            new()
            {
                Name = "KC_MEDIA_STOP",
                Type = KeycodeType.Extended,
                Alias = "Stop",
                Code = new byte[] { 1, 0, 183, 12 },
            },
            new()
            {
                Name = "KC_MEDIA_RANDOM_PLAY",
                Type = KeycodeType.Extended,
                Alias = "Random\nPlay",
                Alias2 = "Rand.\nPlay",
                Code = new byte[] { 1, 0, 185, 12 },
            },
            new()
            {
                Name = "KC_MEDIA_EJECT",
                Type = KeycodeType.Extended,
                Alias = "Eject",
                Code = new byte[] { 1, 0, 204, 12 },
            },
            new()
            {
                Name = "KC_MEDIA_PLAY_PAUSE",
                Type = KeycodeType.Extended,
                Alias = "Play\nPause",
                Code = new byte[] { 1, 0, 205, 12 },
            },
            new()
            {
                Name = "KC_DISPLAY_BRI_UP",
                Type = KeycodeType.Extended,
                Alias = "Brightness\nUp",
                Alias2 = "Bright.\nUp",
                Code = new byte[] { 1, 0, 111, 12 },
            },
            new()
            {
                Name = "KC_DISPLAY_BRI_DOWN",
                Type = KeycodeType.Extended,
                Alias = "Brightness\nDown",
                Alias2 = "Bright.\nDown",
                Code = new byte[] { 1, 0, 112, 12 },
            },
            new()
            {
                Name = "KC_MEDIA_SELECT",
                Type = KeycodeType.Extended,
                Alias = "Media\nPlayer",
                Code = new byte[] { 1, 0, 131, 13 }
            },
            new()
            {
                Name = "KC_MAIL",
                Type = KeycodeType.Extended,
                Alias = "Mail",
                Code = new byte[] { 1, 0, 138, 13 }
            },
            new()
            {
                Name = "KC_CALCULATOR",
                Type = KeycodeType.Extended,
                Alias = "Calc",
                Code = new byte[] { 1, 0, 146, 13 }
            },
            new()
            {
                Name = "KC_MY_COMPUTER",
                Type = KeycodeType.Extended,
                Alias = "My\nPC",
                Code = new byte[] { 1, 0, 148, 13 }
            },
            new()
            {
                Name = "KC_CONTROL_PANEL",
                Type = KeycodeType.Extended,
                Alias = "Control\nPanel",
                Alias2 = "Ctrl.\nPanel",
                Code = new byte[] { 1, 0, 159, 13 }
            },
            new()
            {
                Name = "KC_ASSISTANT",
                Type = KeycodeType.Extended,
                Alias = "Assistant",
                Code = new byte[] { 1, 0, 203, 13 }
            },
            new()
            {
                Name = "KC_WWW_SEARCH",
                Type = KeycodeType.Extended,
                Alias = "Browser\nSearch",
                Alias2 = "Brs.\nSearch",
                Code = new byte[] { 1, 0, 33, 14 }
            },
            new()
            {
                Name = "KC_WWW_HOME",
                Type = KeycodeType.Extended,
                Alias = "Browser\nHome",
                Alias2 = "Brs.\nHome",
                Code = new byte[] { 1, 0, 35, 14 }
            },
            new()
            {
                Name = "KC_WWW_BACK",
                Type = KeycodeType.Extended,
                Alias = "Browser\nBack",
                Alias2 = "Brs.\nBack",
                Code = new byte[] { 1, 0, 36, 14 }
            },
            new()
            {
                Name = "KC_WWW_FORWARD",
                Type = KeycodeType.Extended,
                Alias = "Browser\nForward",
                Alias2 = "Brs.\nForward",
                Code = new byte[] { 1, 0, 37, 14 }
            },
            new()
            {
                Name = "KC_WWW_STOP",
                Type = KeycodeType.Extended,
                Alias = "Browser\nStop",
                Alias2 = "Brs.\nStop",
                Code = new byte[] { 1, 0, 38, 14 }
            },
            new()
            {
                Name = "KC_WWW_REFRESH",
                Type = KeycodeType.Extended,
                Alias = "Browser\nRefresh",
                Alias2 = "Brs.\nRefresh",
                Code = new byte[] { 1,  0, 39, 14 }
            },
            new()
            {
                Name = "KC_WWW_FAVORITES",
                Type = KeycodeType.Extended,
                Alias = "Browser\nFav",
                Alias2 = "Brs.\nFav",
                Code = new byte[] { 1,  0, 42, 14 }
            },
            new()
            {
                Name = "KC_MISSION_CONTROL",
                Type = KeycodeType.Extended,
                Alias = "Mission\nControl",
                Alias2 = "Miss.\nCtrl",
                Code = new byte[] { 1,  0, 159, 14 }
            },
            new()
            {
                Name = "KC_LAUNCHPAD",
                Type = KeycodeType.Extended,
                Alias = "LaunchPad",
                Code = new byte[] { 1, 0, 160, 14 }
            },
            
            new()
            {
                Name = "KC_OEM_G1",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915,
                Alias = "G1",
                Code = new byte[] { 10, 0, 0, 0 }
            },
            new()
            {
                Name = "KC_OEM_G2",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915,
                Alias = "G2",
                Code = new byte[] { 10, 0, 1, 0 }
            },
            new()
            {
                Name = "KC_OEM_G3",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915,
                Alias = "G3",
                Code = new byte[] { 10, 0, 2, 0 }
            },
            new()
            {
                Name = "KC_OEM_G4",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915,
                Alias = "G4",
                Code = new byte[] { 10, 0, 3, 0 }
            },
            new()
            {
                Name = "KC_OEM_G5",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915,
                Alias = "G5",
                Code = new byte[] { 10, 0, 4, 0 }
            },
            new()
            {
                Name = "KC_OEM_M1",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915,
                Alias = "M1",
                Code = new byte[] { 11, 0, 5, 0 }
            },
            new()
            {
                Name = "KC_OEM_M2",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915,
                Alias = "M2",
                Code = new byte[] { 11, 0, 6, 0 }
            },
            new()
            {
                Name = "KC_OEM_M3",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915,
                Alias = "M3",
                Code = new byte[] { 11, 0, 7, 0 }
            },
            new()
            {
                Name = "KC_OEM_MR",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915,
                Alias = "MR",
                Code = new byte[] { 12, 0, 0, 0 }
            },
            new()
            {
                Name = "KC_OEM_LIGHTSPEED",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915,
                Alias = "Light\nSpeed",
                Code = new byte[] { 9, 0, 0, 0 }
            },
            new()
            {
                Name = "KC_OEM_BLUETOOTH",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915,
                Alias = "Bluetooth",
                Code = new byte[] { 9, 0, 1, 0 }
            },
            new()
            {
                Name = "KC_OEM_GAMEMODE",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915,
                Alias = "Game\nMode",
                Code = new byte[] { 8, 0, 6, 0 }
            },
            new()
            {
                Name = "KC_OEM_DIMMING",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915,
                Alias = "Dimming",
                Code = new byte[] { 8, 0, 5, 0 }
            },
            new()
            {
                Name = "KC_OEM_RIGHT_WIN",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915,
                Alias = "Right GUI",
                Alias2 = "R GUI",
                Code = new byte[] { 13, 0, 0, 0 }
            },
            new()
            {
                Name = "KC_OEM_RIGHT_ALT",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915,
                Alias = "Right Alt",
                Alias2 = "R Alt",
                Code = new byte[] { 13, 0, 1, 0 }
            },
            
            
            new()
            {
                Name = "KC_OEM_G1",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "G1",
                Code = new byte[] { 10, 0, 0, 0 }
            },
            new()
            {
                Name = "KC_OEM_G1_M1",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "G1/M1",
                Code = new byte[] { 4, 0, 0, 0 },
                MaxLayer = 0
            },
            new()
            {
                Name = "KC_OEM_G2",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "G2",
                Code = new byte[] { 10, 0, 1, 0 }
            },
            new()
            {
                Name = "KC_OEM_G2_M2",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "G2/M2",
                Code = new byte[] { 4, 0, 1, 0 },
                MaxLayer = 0
            },
            new()
            {
                Name = "KC_OEM_G3",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "G3",
                Code = new byte[] { 10, 0, 2, 0 }
            },
            new()
            {
                Name = "KC_OEM_G3_M3",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "G3/M3",
                Code = new byte[] { 4, 0, 2, 0 },
                MaxLayer = 0
            },
            new()
            {
                Name = "KC_OEM_G4",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "G4",
                Code = new byte[] { 10, 0, 3, 0 }
            },
            new()
            {
                Name = "KC_OEM_G4_MR",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "G4/MR",
                Code = new byte[] { 4, 0, 3, 0 },
                MaxLayer = 0
            },
            new()
            {
                Name = "KC_OEM_G5",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "G5",
                Code = new byte[] { 10, 0, 4, 0 }
            },
            new()
            {
                Name = "KC_OEM_G6",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "G6",
                Code = new byte[] { 10, 0, 5, 0 }
            },
            new()
            {
                Name = "KC_OEM_G7",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "G7",
                Code = new byte[] { 10, 0, 6, 0 }
            },
            new()
            {
                Name = "KC_OEM_G8",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "G8",
                Code = new byte[] { 10, 0, 7, 0 }
            },
            new()
            {
                Name = "KC_OEM_G9",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "G9",
                Code = new byte[] { 10, 0, 8, 0 }
            },
            new()
            {
                Name = "KC_OEM_G10",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "G10",
                Code = new byte[] { 10, 0, 9, 0 }
            },
            new()
            {
                Name = "KC_OEM_G11",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "G11",
                Code = new byte[] { 10, 0, 10, 0 }
            },
            new()
            {
                Name = "KC_OEM_G12",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "G12",
                Code = new byte[] { 10, 0, 11, 0 }
            },
            new()
            {
                Name = "KC_OEM_M1",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "M1",
                Code = new byte[] { 11, 0, 12, 0 }
            },
            new()
            {
                Name = "KC_OEM_M2",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "M2",
                Code = new byte[] { 11, 0, 13, 0 }
            },
            new()
            {
                Name = "KC_OEM_M3",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "M3",
                Code = new byte[] { 11, 0, 14, 0 }
            },
            new()
            {
                Name = "KC_OEM_MR",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "MR",
                Code = new byte[] { 12, 0, 0, 0 }
            },
            new()
            {
                Name = "KC_OEM_LIGHTSPEED",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "Light\nSpeed",
                Code = new byte[] { 9, 0, 0, 0 },
                IndicatorType = RGBLeds.IndicatorType.LightSpeed
            },
            new()
            {
                Name = "KC_OEM_BLUETOOTH",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "Bluetooth",
                Code = new byte[] { 9, 0, 1, 0 },
                IndicatorType = RGBLeds.IndicatorType.Bluetooth
            },
            new()
            {
                Name = "KC_OEM_GAMEMODE",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "Game\nMode",
                Code = new byte[] { 8, 0, 6, 0 },
                IndicatorType = RGBLeds.IndicatorType.GameMode
            },
            new()
            {
                Name = "KC_OEM_DIMMING",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "Dimming",
                Code = new byte[] { 8, 0, 5, 0 }
            },
            new()
            {
                Name = "KC_OEM_RIGHT_ALT",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "Right Alt",
                Alias2 = "R Alt",
                Code = new byte[] { 13, 0, 0, 0 }
            },
            new()
            {
                Name = "KC_OEM_FUNCTION",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "Function",
                Alias2 = "Fn",
                Code = new byte[] { 3, 0, 0, 0 },
                MaxLayer = 0
            },
            new()
            {
                Name = "KC_OEM_ILLU_EFFECT_1",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "Illumination Effect 1",
                Alias2 = "Effect\n1",
                Code = new byte[] { 12, 0, 1, 0 }
            },
            new()
            {
                Name = "KC_OEM_ILLU_EFFECT_2",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "Illumination Effect 2",
                Alias2 = "Effect\n2",
                Code = new byte[] { 12, 0, 2, 0 }
            },
            new()
            {
                Name = "KC_OEM_ILLU_EFFECT_3",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "Illumination Effect 3",
                Alias2 = "Effect\n3",
                Code = new byte[] { 12, 0, 3, 0 }
            },
            new()
            {
                Name = "KC_OEM_ILLU_EFFECT_4",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "Illumination Effect 4",
                Alias2 = "Effect\n4",
                Code = new byte[] { 12, 0, 4, 0 }
            },
            new()
            {
                Name = "KC_OEM_ILLU_EFFECT_5",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "Illumination Effect 5",
                Alias2 = "Effect\n5",
                Code = new byte[] { 12, 0, 5, 0 }
            },
            new()
            {
                Name = "KC_OEM_ILLU_EFFECT_6",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "Illumination Effect 6",
                Alias2 = "Effect\n6",
                Code = new byte[] { 12, 0, 6, 0 }
            },
            new()
            {
                Name = "KC_OEM_ILLU_EFFECT_7",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "Illumination Effect 7",
                Alias2 = "Effect\n7",
                Code = new byte[] { 12, 0, 7, 0 }
            },
            new()
            {
                Name = "KC_OEM_ILLU_EFFECT_8",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "Illumination Effect 8",
                Alias2 = "Effect\n8",
                Code = new byte[] { 12, 0, 10, 0 }
            },
            new()
            {
                Name = "KC_OEM_ILLU_EFFECT_USER_1",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "Illumination Effect User 1",
                Alias2 = "Effect\nUser 1",
                Code = new byte[] { 12, 0, 8, 0 }
            },
            new()
            {
                Name = "KC_OEM_ILLU_EFFECT_USER_2",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "Illumination Effect User 2",
                Alias2 = "Effect\nUser 2",
                Code = new byte[] { 12, 0, 9, 0 }
            },
            new()
            {
                Name = "KC_OEM_ILLU_EFFECT_SPEED_DOWN",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "Illumination Effect\nSpeed Down",
                Alias2 = "Effect\nSpd Down",
                Code = new byte[] { 12, 0, 16, 0 }
            },
            new()
            {
                Name = "KC_OEM_ILLU_EFFECT_SPEED_UP",
                Type = KeycodeType.OEM,
                Usage = KeycodeUsage.G915TKL,
                Alias = "Illumination Effect\nSpeed Up",
                Alias2 = "Effect\nSpd Up",
                Code = new byte[] { 12, 0, 17, 0 }
            }
        };

        /// <summary>
        /// Entries chosen for the current usage, in the same relative order as _keycodes. Positions
        /// in this list are the values _keyMaps stores, so the list and the map must change
        /// together. SetUsage clears both on a usage change, and refills this list only when it is
        /// empty.
        /// </summary>
        private readonly List<Keycode> _keys = new();
        
        /// <summary>
        /// Hands out the live list, not a copy. A caller holding this reference sees it emptied and
        /// refilled in place by a later SetUsage call with another usage. It is empty before the
        /// first SetUsage call.
        /// </summary>
        public IReadOnlyList<Keycode> Keys
        {
            // Returns the field itself, viewed through the read-only interface.
            get { return _keys; }
        }

        /// <summary>
        /// Entries from the selected OEM block that SetUsage picks out by name. For the first OEM
        /// block it gets two entries, because that block defines no KC_OEM_FUNCTION. For the second
        /// block it gets three. Common entries never land here, because the name test runs only for
        /// entries whose Usage equals the selected one.
        /// </summary>
        private readonly List<Keycode> _requiredKeys = new();
        
        /// <summary>
        /// Shares Keys' live-list behaviour: SetUsage clears and refills it in place. It is empty
        /// before the first call, and for a usage that has none of the three names.
        /// </summary>
        public IReadOnlyList<Keycode> RequiredKeys
        {
            // Returns the field itself, viewed through the read-only interface.
            get { return _requiredKeys; }
        }

        /// <summary>
        /// Maps the packed uint of each selected code to that entry's index in _keys. It stays
        /// empty until the first GetKeycodeByCode after SetUsage. SetUsage empties it on a usage
        /// change, so the next lookup rebuilds it against the new list. Codes must be unique within
        /// the selected list, because Dictionary.Add throws on a repeated key. The two OEM blocks
        /// reuse {13, 0, 0, 0} (packed 13) for different names, but only one block is loaded at a
        /// time, so no repeat occurs.
        /// </summary>
        private Dictionary<uint, int> _keyMaps = new();

        /// <summary>
        /// The usage whose entries currently fill Keys. It starts at the enum's default value and
        /// only SetUsage changes it. SetUsage compares against it to decide whether to discard the
        /// cached lists and map.
        /// </summary>
        private KeycodeUsage _keycodeUsage;

        /// <summary>
        /// Chooses which entries Keys exposes. A call with the current usage and a filled list
        /// changes nothing. A call with a new usage clears Keys, RequiredKeys and the map, then
        /// refills both lists from the table. The map is rebuilt on the next lookup, not here.
        /// Example: switching from the first OEM usage to the second drops that block's fifteen OEM
        /// entries and adds the second block's thirty-eight. Entries marked Common return in the
        /// same order as before.
        /// </summary>
        public void SetUsage(KeycodeUsage usage)
        {
            // Only a different usage invalidates cached state. Passing the current usage keeps the
            // existing lists and map as they are.
            if (_keycodeUsage != usage)
            {
                // Stored before the fill below, which compares each table entry against this new
                // value.
                _keycodeUsage = usage;
                // Clearing in place keeps the same list object that Keys has already handed out,
                // so callers holding that reference see the new contents rather than a stale list.
                _keys.Clear();
                // Must be cleared together with _keys. Its values are indexes into the old list,
                // and once _keys is refilled they would point at the wrong entries or past the
                // end.
                _keyMaps.Clear();
                // Emptied here because the fill below only ever adds to it. Without this, required
                // entries from the previous usage would stay alongside the new ones.
                _requiredKeys.Clear();
            }

            // The fill is driven by emptiness, not by the usage check, so it also runs on the very
            // first call with the starting usage value. If the filter selects nothing, the list
            // stays empty and the next call tries the fill again.
            if (_keys.Count == 0)
            {
                // Walks the table from start to end, so Keys keeps table order. The index each
                // entry gets here is the value later stored for it in _keyMaps.
                foreach (Keycode keycode in _keycodes)
                {
                    // Entries tagged Common go into the list for every usage.
                    if (keycode.Usage == KeycodeUsage.Common)
                    {
                        // Added at its table position, interleaved with any usage-specific entries
                        // before and after it.
                        _keys.Add(keycode);
                    }

                    // Entries tagged with the selected usage are added in their table position.
                    // This is the only way entries from the two OEM blocks reach Keys.
                    if (keycode.Usage == _keycodeUsage)
                    {
                        // Added before the name test, so every entry in RequiredKeys is also in
                        // Keys.
                        _keys.Add(keycode);

                        // Ordinal, case-sensitive match against three fixed names. Because this
                        // test sits inside the usage test, a block lacking one of the names
                        // contributes fewer required entries. Each name appears at most once per
                        // block, so no entry is added twice.
                        if (keycode.Name.Equals("KC_OEM_LIGHTSPEED") || keycode.Name.Equals("KC_OEM_BLUETOOTH") || keycode.Name.Equals("KC_OEM_FUNCTION"))
                        {
                            // Keeps table order, so for the second block KC_OEM_FUNCTION comes
                            // last, after the two entries that precede it in that block.
                            _requiredKeys.Add(keycode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overload that converts the text with StringUtil.ToByteArray and passes the result to the
        /// byte-array lookup. The same four-byte packing and map rules then apply to whatever array
        /// that conversion yields.
        /// </summary>
        public Keycode GetKeycodeByCode(string code)
        {
            return GetKeycodeByCode(StringUtil.ToByteArray(code));
        }

        /// <summary>
        /// Returns the selected entry whose Code has the same first four bytes as code, or null.
        /// Only Keys is searched, so null comes back for a code that belongs to the other OEM block
        /// and for any code before SetUsage has run. Example: {1, 0, 4, 8} packs to 134479873 on
        /// little-endian hardware, the map gives that entry's position in Keys, and the entry with
        /// Alias "a" is returned.
        /// </summary>
        public Keycode GetKeycodeByCode(byte[] code)
        {
            // Builds the map lazily when it is empty, which is its state after construction and
            // after each usage change. With an empty Keys the loop adds nothing, so the rebuild is
            // attempted again on every call and each lookup returns null.
            if (_keyMaps.Count == 0)
            {
                // Replaces the empty dictionary with a fresh one, so the fill always starts from
                // zero entries.
                _keyMaps = new();
                // Loops in Keys order, so the value stored for each code is exactly the position
                // that the return below reads from _keys.
                for (int i = 0; i < _keys.Count; ++i)
                {
                    // Add throws ArgumentException if two selected entries pack to the same uint,
                    // so codes must stay distinct within any one usage's selection when the table
                    // is edited.
                    _keyMaps.Add(KeycodeToUInt32(_keys[i].Code), i);
                }
            }

            // The query is packed the same way as the stored codes, so a hit means the first four
            // bytes are equal, in the same order. A null array, or one shorter than four bytes,
            // makes BitConverter throw before any lookup.
            uint val = KeycodeToUInt32(code);
            // Checked first so that an unknown code falls through to the null return, instead of
            // the indexer throwing KeyNotFoundException.
            if (_keyMaps.ContainsKey(val))
            {
                // The stored index is valid because the map is only rebuilt from the current
                // _keys, and SetUsage clears the map whenever it changes that list.
                return _keys[_keyMaps[val]];
            }

            // Not-found is reported as null rather than an exception, so callers must check the
            // result before using its fields.
            return null;
        }

        /// <summary>
        /// Packs the first four bytes of a code into the uint used as the map key. BitConverter
        /// follows the machine's byte order. On little-endian hardware {1, 0, 4, 8} becomes 1 +
        /// 4×65536 + 8×16777216 = 134479873, and the OEM code {10, 0, 0, 0} becomes 10. Stored and
        /// queried codes are packed on the same machine, so the byte order never changes which
        /// entries match.
        /// </summary>
        public uint KeycodeToUInt32(byte[] code)
        {
            // Reads exactly four bytes starting at index 0 and ignores any bytes after the fourth.
            // A longer array therefore matches the entry whose code equals its first four bytes.
            return BitConverter.ToUInt32(code, 0);
        }

    }
}
