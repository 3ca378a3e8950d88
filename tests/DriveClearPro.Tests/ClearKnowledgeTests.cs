using System;
using System.IO;
using DriveClearProWpf;
using Xunit;

namespace DriveClearPro.Tests
{
    // The tests run under Mono on Linux. A Windows path rooted at "/" keeps its backslashes there,
    // so ClearKnowledge reads it exactly as it reads the same path on Windows.
    public class ClearKnowledgeTests
    {
        const string Local = "/C:\\Users\\ann\\AppData\\Local";

        [Fact]
        public void KnownDeepCleanFolderVerdictWinsOverTheFileRules()
        {
            Environment.SetEnvironmentVariable("LOCALAPPDATA", Local);
            ClearKnowledge.ResetIndex();

            // A .sys file would be "never delete" anywhere else.
            var v = ClearKnowledge.Explain(Local + "\\CrashDumps\\driver.sys", false);

            Assert.Equal(0, v.Level);
            Assert.Equal("Crash dumps", v.Title);
            Assert.True(v.Known);
        }

        [Fact]
        public void ProtectedSystemFilesAreNeverDelete()
        {
            Assert.Equal("User profile registry", ClearKnowledge.Explain("/home/ann/ntuser.dat", false).Title);
            Assert.Equal(2, ClearKnowledge.Explain("/home/ann/ntuser.dat", false).Level);
            Assert.Equal(2, ClearKnowledge.Explain("/D:\\Drivers\\nvlddmkm.sys", false).Level);
        }

        [Fact]
        public void TempCacheAndLogRulesAreSafeToDelete()
        {
            var temp = ClearKnowledge.Explain("/D:\\Work\\temp\\render.bin", false);
            var cache = ClearKnowledge.Explain("/D:\\Apps\\Foo\\Cache\\data_1", false);
            var log = ClearKnowledge.Explain("/D:\\Apps\\Foo\\trace.log", true);

            Assert.Equal(new[] { 0, 0, 0 }, new[] { temp.Level, cache.Level, log.Level });
            Assert.Equal("Temporary file", temp.Title);
            Assert.Equal("Application cache", cache.Title);
            Assert.Equal("ไฟล์บันทึกการทำงาน (Log)", log.Title);

            // A document whose name only begins with "logs" is not a log.
            var sheet = ClearKnowledge.Explain("/D:\\Work\\logsheet.xlsx", false);
            Assert.Equal(1, sheet.Level);
            Assert.Equal("Your document", sheet.Title);
        }

        [Fact]
        public void UnknownFileGetsTheConservativeAnswer()
        {
            var v = ClearKnowledge.Explain("/D:\\Games\\save.xyz", false);

            Assert.Equal(1, v.Level);
            Assert.False(v.Known);
            Assert.Equal("Check first", ClearKnowledge.VerdictLabel(v.Level, false));
        }

        [Fact]
        public void MeasureSizeCountsEveryFileOfATreeAndZeroForAMissingPath()
        {
            string root = Path.Combine(Path.GetTempPath(), "atlas-measure-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "sub", "deeper"));
            File.WriteAllBytes(Path.Combine(root, "a.bin"), new byte[100]);
            File.WriteAllBytes(Path.Combine(root, "sub", "b.bin"), new byte[20]);
            File.WriteAllBytes(Path.Combine(root, "sub", "deeper", "c.bin"), new byte[3]);
            try
            {
                Assert.Equal(123, ClearKnowledge.MeasureSize(root));
                Assert.Equal(20, ClearKnowledge.MeasureSize(Path.Combine(root, "sub", "b.bin")));
                Assert.Equal(0, ClearKnowledge.MeasureSize(Path.Combine(root, "missing")));
            }
            finally { Directory.Delete(root, true); }
        }
    }
}
