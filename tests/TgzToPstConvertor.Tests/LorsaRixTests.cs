/*
 * Checks the Util path and conversion helpers with xUnit facts that each run on their own. Only
 * the writability fact touches disk: it builds a fresh folder under the temp path holding one file
 * and deletes it at the end.
 */
using System;
using System.IO;
using LorsaRix.Licensing;
using Xunit;

namespace TgzToPstConvertor.Tests
{
    public class LorsaRixTests
    {
        private static readonly string Slash = Path.DirectorySeparatorChar.ToString();

        [Fact]
        public void GetCurrentDirectoryEndsInOneSeparator()
        {
            // Trimming and then adding one separator makes the expected value end in exactly one,
            // whether or not the base directory already had one.
            Assert.Equal(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Slash, Util.GetCurrentDirectory());
            Assert.Equal("a" + Slash, Util.PathSlash("a"));
            Assert.Equal("a" + Slash, Util.PathSlash("a" + Slash));
            // An empty path gets no separator added.
            Assert.Equal(string.Empty, Util.PathSlash(string.Empty));
        }

        [Fact]
        public void WritableTellsFoldersAndFilesFromMissingPaths()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "a.txt");
            File.WriteAllText(file, "a");

            Assert.True(Util.Writable(folder));
            Assert.True(Util.Writable(file));
            // After both checks the folder still holds only a.txt, so probing a folder leaves no
            // file behind.
            Assert.Single(Directory.GetFiles(folder));
            // A file whose parent folder does not exist counts as not writable.
            Assert.False(Util.Writable(Path.Combine(folder, "missing", "b.txt")));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ExtractPathKeepsTheFolderWithItsSeparator()
        {
            string folder = Path.Combine(Path.GetTempPath(), "out");
            Assert.Equal(folder + Slash, Util.ExtractPath(Path.Combine(folder, "a.pst")));
        }

        [Fact]
        public void CDateAndCIntTurnNullIntoDefaults()
        {
            Assert.Equal(DateTime.MinValue, Util.cDate(null));
            Assert.Equal(DateTime.MinValue, Util.cDate(DBNull.Value));
            Assert.Equal(new DateTime(2026, 1, 5), Util.cDate(new DateTime(2026, 1, 5)));
            Assert.Equal(0, Util.cInt(DBNull.Value));
            Assert.Equal(42, Util.cInt("42"));
        }
    }
}
