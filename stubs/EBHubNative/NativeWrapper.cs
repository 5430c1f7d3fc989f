// Stand-in for the native process helper of the keyboard's access layer: starts the file with
// System.Diagnostics.Process.
using System;
using System.Diagnostics;

namespace EBHubNative
{
    public struct StartupInfo
    {
    }

    public struct ProcessInfo
    {
        public int ProcessId;
    }

    public static class NativeWrapper
    {
        /// <summary>
        /// Starts fileName with the arguments in workingDirectory; the creation flags and
        /// inheritance have no equivalent here.
        /// </summary>
        public static bool Win32CreateProcess(string fileName, string arguments, bool inheritHandles, uint creationFlags, string workingDirectory, ref StartupInfo startupInfo, ref ProcessInfo processInfo)
        {
            try
            {
                var process = Process.Start(new ProcessStartInfo(fileName, arguments ?? string.Empty)
                {
                    WorkingDirectory = workingDirectory ?? string.Empty,
                    UseShellExecute = false
                });
                processInfo.ProcessId = process?.Id ?? 0;
                return process != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
