using System;
using System.IO;

namespace ObvaTia.Data
{
    /// <summary>
    /// Where the application keeps its files: under the user's local application data folder.
    /// </summary>
    public static class DataStorage
    {
        public static string Root => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ObvaTia");

        /// <summary>
        /// Folder of the per-device keymap cache.
        /// </summary>
        public static string Data => Path.Combine(Root, "Data");

        public static string CrashLog => Path.Combine(Root, "crash.log");
    }
}
