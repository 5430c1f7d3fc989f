/*
 * Checks that CrashHelper.ExceptionLog appends one framed entry to the crash log without changing
 * what was already there, and that logging a null exception does not throw.
 */
using System;
using ObvaTia.Data;
using ObvaTia.Helpers;
using Xunit;

namespace ObvaTia.Tests
{
    public class CrashHelperTests
    {
        [Fact]
        public void ExceptionLogAppendsToTheCrashLog()
        {
            // A fresh Guid makes the message unique, so the Contains check can only match the
            // entry written by this run.
            var message = "test " + Guid.NewGuid();
            FileUtil.Read(DataStorage.CrashLog, out var before);
            CrashHelper.Instance.ExceptionLog(new InvalidOperationException(message, new ArgumentException("inner cause")));
            CrashHelper.Instance.ExceptionLog(null);
            Assert.True(FileUtil.Read(DataStorage.CrashLog, out var after));
            // before is null when no log existed yet; the empty string then makes the whole file
            // count as the new entry.
            Assert.StartsWith(before ?? string.Empty, after);
            var entry = after.Substring((before ?? string.Empty).Length);
            Assert.StartsWith("--------------------\nexception on: ", entry);
            Assert.Contains($"Message: {message}\n", entry);
            Assert.Contains("InnerException Message: inner cause\n", entry);
            Assert.EndsWith("--------------------\n\n", entry);
        }
    }
}
