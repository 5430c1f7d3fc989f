/*
 * Wraps common file, directory and resource operations so that failures come back as false, null,
 * zero or an empty value instead of exceptions. OpenFile is the shared way streams are opened:
 * ReadBytes, WriteBytes and GetFileSize all open through it with read, write and delete sharing,
 * and treat a null stream as failure. Read and Write add UTF-8 text on top of the byte methods.
 * Copy, move and delete check existence first, so a missing source fails and a missing delete
 * target counts as done. The remaining helpers strip invalid characters from names, split paths,
 * read WPF or manifest resources and call the Windows short and long path functions.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows;
using System.Reflection;
using System.Collections.Generic;

namespace ObvaTia.Data {
    public class FileUtil {
        /// <summary>
        /// Size, in characters, of the buffers passed to the two path functions below; the same
        /// value goes in as the buffer length, so the API knows how far it may write.
        /// </summary>
        private const int MAX_PATH = 255;
        /// <summary>
        /// CharSet.Auto with LPTStr marshals the strings as UTF-16 on current Windows, and the
        /// StringBuilder acts as the output buffer that the function fills in.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern int GetShortPathName(
            [MarshalAs(UnmanagedType.LPTStr)]
            string path, [MarshalAs(UnmanagedType.LPTStr)]
            StringBuilder shortPath, int shortPathLength
        );
        /// <summary>
        /// Same calling pattern as GetShortPathName, but it expands a path to its long form.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern int GetLongPathName(
            [MarshalAs(UnmanagedType.LPTStr)]
            string path, [MarshalAs(UnmanagedType.LPTStr)]
            StringBuilder longPath, int longPathLength
        );

        /// <summary>
        /// Returns true with the whole file in data when the file exists and opens, otherwise false
        /// with data left null. The buffer is sized from stream.Length, so an empty file gives true
        /// and a zero-length array.
        /// </summary>
        public static bool ReadBytes(string path, out byte[] data) {
            data = null;
            bool result = false;

            if (FileExist(path)) {
                // Asking for read, write and delete sharing means this open does not itself block
                // other handles that write to or delete the file.
                using (var stream = OpenFile(path,
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.Read | FileShare.Write | FileShare.Delete
                )) {
                    if (stream != null) {
                        result = true;
                        data = new byte[stream.Length];
                        stream.Read(data, 0, data.Length);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Decodes the bytes from ReadBytes as UTF-8. A byte order mark at the start stays in the
        /// string as U+FEFF, and invalid byte sequences become replacement characters rather than
        /// making the call fail.
        /// </summary>
        public static bool Read(string path, out string data) {
            byte[] bytes;
            bool result = ReadBytes(path, out bytes);
            if (result) {
                data = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                return result;
            }
            data = null;
            return result;
        }

        /// <summary>
        /// With overwrite true the file is created or truncated to hold just data; with false the
        /// bytes go after any existing content. Returns false when the parent directory can't be
        /// created, the file can't be opened or the write throws.
        /// </summary>
        public static bool WriteBytes(string path, byte[] data, bool overwrite = true) {
            // create directory; a bare file name has none and goes to the current one
            var directory = Path.GetDirectoryName(path);
            // The directory is only created for a file that is not there yet, since an existing
            // file already has one.
            if (!FileExist(path) && !string.IsNullOrEmpty(directory) && !CreateDirectory(directory)) {
                return false;
            }

            var result = false;
            var mode = overwrite ? FileMode.Create : FileMode.Append;

            using (var stream = OpenFile(path,
                mode,
                FileAccess.Write,
                FileShare.Read | FileShare.Write | FileShare.Delete
            )) {
                if (stream != null) {
                    try {
                        if (!overwrite) {
                            stream.Seek(0, SeekOrigin.End);
                        }

                        stream.Write(data, 0, data.Length);
                        result = true;
                    }
                    catch (Exception) {
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// GetBytes never emits a byte order mark, so well-formed text written here reads back
        /// unchanged through Read. A null string throws from GetBytes before any file is touched.
        /// </summary>
        public static bool Write(string path, string data, bool overwrite = true) {
            var bytes = Encoding.UTF8.GetBytes(data);
            return WriteBytes(path, bytes, overwrite);
        }

        /// <summary>
        /// File.Exists gives false for a directory, for null and for a malformed path, so this
        /// answers only whether a regular file is present.
        /// </summary>
        public static bool FileExist(string path) {
            var result = false;

            try {
                result = File.Exists(path);
            }
            catch (Exception) {
            }

            return result;
        }

        /// <summary>
        /// Returns 0 when the file is missing or can't be opened, which callers can't tell apart
        /// from an empty file.
        /// </summary>
        public static long GetFileSize(string path) {
            long result = 0;
            if (FileExist(path)) {
                try {
                    using (var stream = OpenFile(path,
                        FileMode.Open,
                        FileAccess.Read,
                        FileShare.Read | FileShare.Write | FileShare.Delete
                    )) {
                        if (stream != null) {
                            result = stream.Length;
                        }
                    }
                }
                catch (Exception) {
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null instead of throwing on any failure, such as a missing file under
        /// FileMode.Open, missing rights, a sharing conflict or an invalid path, so every caller
        /// has to test for null. The caller owns a returned stream and disposes it.
        /// </summary>
        public static FileStream OpenFile(
            string path,
            FileMode mode,
            FileAccess access,
            FileShare share = FileShare.Read | FileShare.Write | FileShare.Delete) {
            FileStream stream = null;
            try {
                stream = File.Open(path, mode, access, share);
            }
            catch (Exception) {
            }

            return stream;
        }

        /// <summary>
        /// With overwrite false, an existing dst makes File.Copy throw, and that becomes a false
        /// result.
        /// </summary>
        public static bool CopyFile(string src, string dst, bool overwrite = true) {
            bool result = true;

            if (!FileExist(src)) {
                return false;
            }

            try {
                File.Copy(src, dst, overwrite);
            }
            catch (Exception) {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// A file that is not there counts as deleted and returns true; only a failing File.Delete
        /// returns false.
        /// </summary>
        public static bool DeleteFile(string path) {
            bool result = true;

            if (!FileExist(path)) {
                return true;
            }

            try {
                File.Delete(path);
            }
            catch (Exception) {
                result = false;
            }

            return result;
        }

        public static bool MoveFile(string src, string dst, bool overwrite = true) {
            var result = true;

            // Identical strings count as success without touching the disk.
            if (src == dst) {
                return result;
            }
            if (!FileExist(src)) {
                return false;
            }

            // The two-argument File.Move throws when dst exists, so an existing target is deleted
            // first when overwrite allows it, and a failed delete stops the move.
            if (FileExist(dst)) {
                if (!overwrite) {
                    return false;
                }
                if (!DeleteFile(dst)) {
                    return false;
                }
            }

            try {
                File.Move(src, dst);
            }
            catch (Exception) {
                result = false;
            }

            return result;
        }

        public static bool DirectoryExist(string path) {
            return Directory.Exists(path);
        }

        /// <summary>
        /// Directory.CreateDirectory also creates any missing parent folders, so one call is enough
        /// for a nested path.
        /// </summary>
        public static bool CreateDirectory(string path) {
            if (Directory.Exists(path)) {
                return true;
            }

            var result = true;

            try {
                Directory.CreateDirectory(path);
            }
            catch (Exception) {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// A missing directory counts as deleted. With recursive false, a directory that still has
        /// entries makes Delete throw, and the result is false.
        /// </summary>
        public static bool DeleteDirectory(string path, bool recursive = true) {
            if (!Directory.Exists(path)) {
                return true;
            }

            var result = true;

            try {
                Directory.Delete(path, recursive);
            }
            catch (Exception) {
                result = false;
            }

            return result;
        }

        public static bool RenameDirectory(string src, string dst) {
            // Fails up front when the source is missing or the target already exists, so an
            // existing folder is never merged into or replaced.
            if (!Directory.Exists(src) || Directory.Exists(dst)) {
                return false;
            }

            var result = true;

            try {
                Directory.Move(src, dst);
            }
            catch (Exception) {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// FileInfo only parses the path and does not touch the disk, so a result comes back even
        /// for files that don't exist. Null means the path itself was rejected, for example null or
        /// containing invalid characters.
        /// </summary>
        public static FileInfo GetFileInfo(string path) {
            try {
                return new FileInfo(path);
            }
            catch (Exception) {
            }

            return null;
        }

        /// <summary>
        /// Directory.GetFiles already returns each entry's path joined to the given one, so it is
        /// used as it is. An error part way through returns the entries collected so far.
        /// </summary>
        public static List<FileInfo> GetFileInfos(string path) {
            var result = new List<FileInfo>();
            if (Directory.Exists(path)) {
                try {
                    var files = Directory.GetFiles(path);
                    if (files != null && files.Length > 0) {
                        foreach (var i in files) {
                            result.Add(GetFileInfo(i));
                        }
                    }
                }
                catch (Exception) {
                }
            }

            return result;
        }

        /// <summary>
        /// Lists only the top level, not subfolders. Null means the folder is missing or listing
        /// failed, while an empty folder gives an empty array.
        /// </summary>
        public static string[] GetFiles(string path) {
            if (Directory.Exists(path)) {
                try {
                    return Directory.GetFiles(path);
                }
                catch (Exception) {
                }
            }

            return null;
        }

        /// <summary>
        /// Loads the whole resource into memory through the Stream overload and disposes that
        /// stream afterwards.
        /// </summary>
        public static bool ReadApplicationResource(string path, out byte[] data) {
            data = null;

            try {
                Stream stream;
                if (ReadApplicationResource(path, out stream)) {
                    using (stream) {
                        data = new byte[stream.Length];
                        stream.Read(data, 0, (int)stream.Length);
                    }
                }
            }
            catch (Exception) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Looks the path up as a relative WPF resource URI such as "/Resources/a.json". The caller
        /// owns the returned stream and must dispose it, and a path that can't form a relative URI
        /// lands in the catch and returns false.
        /// </summary>
        public static bool ReadApplicationResource(string path, out Stream stream) {
            stream = null;

            try {
                var rs = Application.GetResourceStream(new Uri(path, UriKind.Relative));
                if (rs == null || rs.Stream == null) {
                    return false;
                }
                stream = rs.Stream;
            }
            catch (Exception) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the manifest name from the executing assembly's name plus the path with each '/'
        /// turned into '.', so "/Resources/a.json" in assembly "App" becomes
        /// "App.Resources.a.json". The leading slash supplies the dot after the assembly name, and
        /// an unknown name yields null.
        /// </summary>
        public static Stream GetStreamFromEmbeddedResource(string path) {
            if (string.IsNullOrEmpty(path)) {
                return null;
            }

            path = Assembly.GetExecutingAssembly().GetName().Name + path.Replace("/", ".");
            try {
                return Assembly.GetExecutingAssembly().GetManifestResourceStream(path);
            }
            catch (Exception) {
            }

            return null;
        }

        /// <summary>
        /// StreamReader picks the encoding from a byte order mark and otherwise reads UTF-8, and
        /// disposing it also closes the resource stream. A missing resource or a read error gives
        /// an empty string, not null.
        /// </summary>
        public static string GetStringFromEmbeddedResource(string path) {
            var stream = GetStreamFromEmbeddedResource(path);
            if (stream != null) {
                try {
                    using (StreamReader reader = new StreamReader(stream)) {
                        return reader.ReadToEnd();
                    }
                }
                catch (Exception) { }
            }
            return string.Empty;
        }

        /// <summary>
        /// Copies through a MemoryStream rather than sizing a buffer from Length. Unlike the string
        /// variant, it returns null when the resource is missing or reading fails.
        /// </summary>
        public static byte[] GetByteArrayFromEmbeddedResource(string path) {
            var stream = GetStreamFromEmbeddedResource(path);
            if (stream != null) {
                try {
                    using (stream)
                    using (var ms = new MemoryStream()) {
                        stream.CopyTo(ms);
                        return ms.ToArray();
                    }
                }
                catch (Exception) { }
            }

            return null;
        }

        /// <summary>
        /// Keeps the root, removes invalid file-name characters from each segment between
        /// separators, then joins the segments again: "C:\a&lt;b\c?.txt" has root "C:\" and
        /// segments "a&lt;b" and "c?.txt", and comes back as "C:\ab\c.txt". Only the primary
        /// separator splits segments, so a '/' is among the removed characters and "x/y" becomes
        /// "xy".
        /// </summary>
        public static string GetIllegalPath(string path) {
            var invalid = new string(Path.GetInvalidFileNameChars());
            string destFileName = path;
            string root = Path.GetPathRoot(path);
            if (!string.IsNullOrEmpty(root)) {
                destFileName = destFileName.Substring(root.Length);
            }
            string[] array = destFileName.Split(Path.DirectorySeparatorChar);
            if (array != null && array.Length > 0) {
                for (int i = 0; i < array.Length; i++) {
                    foreach (var c in invalid) {
                        array[i] = array[i].Replace(c.ToString(), "");
                    }
                }
                destFileName = Path.Combine(array);
            }
            else {
                foreach (var c in invalid) {
                    destFileName = destFileName.Replace(c.ToString(), "");
                }
            }
            return Path.Combine(root, destFileName);
        }

        /// <summary>
        /// Removes each invalid character rather than replacing it, so "a:b?.txt" becomes "ab.txt".
        /// Path separators are removed too, since they are invalid in a file name.
        /// </summary>
        public static string GetIllegalFileName(string filename) {
            var invalid = new string(Path.GetInvalidFileNameChars());
            string destFileName = filename;
            foreach (var c in invalid) {
                destFileName = destFileName.Replace(c.ToString(), "");
            }
            return destFileName;
        }

        /// <summary>
        /// Returns the extension lower-cased and without its dot, so "Photo.JPG" gives "jpg". A
        /// name with no extension, or one ending in a dot, gives null.
        /// </summary>
        public static string GetIllegalFileExtension(string filename) {
            string result = null;
            var extension = Path.GetExtension(GetIllegalFileName(filename));
            if (!string.IsNullOrEmpty(extension)) {
                result = extension.Replace(".", "").ToLower();
            }
            return result;
        }

        /// <summary>
        /// Accepts '/' and ignores trailing separators: "C:/dir/file.txt/" becomes
        /// "C:\dir\file.txt" and then "C:\dir". Returns null for null, for empty input or for a
        /// bare root such as "C:\" (trimmed to "C:", which equals its own root), and an empty
        /// string for a name with no separator.
        /// </summary>
        public static string GetDirectoryName(string path) {
            if (string.IsNullOrEmpty(path)) {
                return null;
            }

            path = ConvertForwardSlashsToBackSlashs(path).TrimEnd(Path.DirectorySeparatorChar);
            if (string.Equals(path, Path.GetPathRoot(path), StringComparison.OrdinalIgnoreCase)) {
                return null;
            }

            var index = path.LastIndexOf(Path.DirectorySeparatorChar);
            if (index < 0) {
                return string.Empty;
            }

            var dn = path.Substring(0, index);
            // If the last path separator  is at the end of a drive name, then we should add it to the directory name so that it is
            // considered a fully qualified path
            if (dn.EndsWith(Path.VolumeSeparatorChar.ToString())) {
                dn += Path.DirectorySeparatorChar;
            }
            return dn;
        }

        /// <summary>
        /// Leaves null and empty input as it is; otherwise every alternate separator becomes the
        /// primary one, '/' to '\' on Windows.
        /// </summary>
        public static string ConvertForwardSlashsToBackSlashs(string text) {
            if (!string.IsNullOrEmpty(text)) {
                return text.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            }
            return text;
        }

        /// <summary>
        /// Returns the 8.3 form that GetShortPathName writes into the MAX_PATH-sized buffer.
        /// </summary>
        public static string GetShortPath(string path) {
            StringBuilder shortPath = new StringBuilder(MAX_PATH);
            GetShortPathName(path, shortPath, MAX_PATH);
            return shortPath.ToString();
        }

        /// <summary>
        /// Returns the expanded form that GetLongPathName writes into a buffer of the same size.
        /// </summary>
        public static string GetLongPath(string path) {
            StringBuilder longPath = new StringBuilder(MAX_PATH);
            GetLongPathName(path, longPath, MAX_PATH);
            return longPath.ToString();
        }
    }
}
