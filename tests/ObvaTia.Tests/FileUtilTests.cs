/*
 * Tests FileUtil's file and folder helpers inside a temporary folder named with a new Guid. xUnit
 * creates a new instance for each test, so each test gets its own folder, and Dispose deletes that
 * folder afterwards.
 */
using System;
using System.IO;
using ObvaTia.Data;
using Xunit;

namespace ObvaTia.Tests
{
    public class FileUtilTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "obvatia-tests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            FileUtil.DeleteDirectory(folder);
        }

        [Fact]
        public void WriteCreatesTheFolderAndAppendsWithoutOverwrite()
        {
            var path = Path.Combine(folder, "sub", "a.txt");
            // A missing file reads as false, with a null result.
            Assert.False(FileUtil.Read(path, out var missing));
            Assert.Null(missing);
            Assert.True(FileUtil.Write(path, "one"));
            // Passing false appends rather than overwrites, which gives "onetwo".
            Assert.True(FileUtil.Write(path, "two", false));
            Assert.True(FileUtil.Read(path, out var text));
            Assert.Equal("onetwo", text);
            Assert.True(FileUtil.Write(path, "three"));
            // The default call overwrites, leaving 5 bytes for "three" rather than 11 for
            // "onetwothree".
            Assert.Equal(5, FileUtil.GetFileSize(path));
        }

        [Fact]
        public void RelativePathsResolveOnceAgainstTheCurrentFolder()
        {
            var current = Directory.GetCurrentDirectory();
            FileUtil.CreateDirectory(folder);
            try
            {
                // The current folder is shared by the whole process, so the finally block restores
                // it even when an assert fails.
                Directory.SetCurrentDirectory(folder);
                Assert.True(FileUtil.Write("a.txt", "bare"));
                Assert.True(FileUtil.Write(Path.Combine("sub", "b.txt"), "nested"));
                // Only b.txt lies under sub, so exactly one FileInfo is listed, and that file must
                // really exist on disk.
                Assert.True(Assert.Single(FileUtil.GetFileInfos("sub")).Exists);
            }
            finally
            {
                Directory.SetCurrentDirectory(current);
            }
        }

        [Fact]
        public void MoveAndDeleteFollowTheirRules()
        {
            var src = Path.Combine(folder, "src.txt");
            var dst = Path.Combine(folder, "dst.txt");
            // Moving a path onto itself succeeds even though src does not exist yet.
            Assert.True(FileUtil.MoveFile(src, src));
            Assert.False(FileUtil.MoveFile(src, dst));
            FileUtil.Write(src, "new");
            FileUtil.Write(dst, "old");
            // With overwrite set to false and dst present, the move fails and dst keeps "old".
            Assert.False(FileUtil.MoveFile(src, dst, false));
            Assert.True(FileUtil.Read(dst, out var kept));
            Assert.Equal("old", kept);
            Assert.True(FileUtil.MoveFile(src, dst));
            Assert.False(FileUtil.FileExist(src));
            Assert.True(FileUtil.Read(dst, out var moved));
            Assert.Equal("new", moved);
            // Deleting succeeds a second time even when the file is already gone.
            Assert.True(FileUtil.DeleteFile(dst));
            Assert.True(FileUtil.DeleteFile(dst));
        }
    }
}
