using System;
using System.IO;
using System.Linq;
using DriveClearProWpf;
using Xunit;

namespace DriveClearPro.Tests
{
    public class AtlasAiMemoryTests
    {
        // Under Mono the memory file lives below XDG_CONFIG_HOME; point it at a fresh folder
        // before AtlasAI is first touched, so the user's real memory is never read or written.
        static AtlasAiMemoryTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME",
                Path.Combine(Path.GetTempPath(), "atlas-memory-" + Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public void RememberAndRecallArePerAppAndRecallFromReadsAnotherApp()
        {
            AtlasAI.Initialize("clear-a");
            AtlasAI.Remember("lastScan", "2026-12-01 10:00");
            AtlasAI.Initialize("clear-b");

            Assert.Equal("", AtlasAI.Recall("lastScan"));
            Assert.Equal("2026-12-01 10:00", AtlasAI.RecallFrom("clear-a", "lastScan"));
        }

        [Fact]
        public void ForgetRemovesOnlyThisAppsKey()
        {
            AtlasAI.Initialize("forget-a");
            AtlasAI.Remember("lastMove", "3 files");
            AtlasAI.Initialize("forget-b");
            AtlasAI.Remember("lastMove", "5 files");

            AtlasAI.Forget("lastMove");

            Assert.Equal("", AtlasAI.Recall("lastMove"));
            Assert.Equal("3 files", AtlasAI.RecallFrom("forget-a", "lastMove"));
        }

        [Fact]
        public void CrossAppSummaryLeavesOutEvents()
        {
            AtlasAI.Initialize("summary");
            AtlasAI.Remember("lastDeepClean", "freed 2 GB");
            AtlasAI.LogEvent("cleaned", "freed 2 GB");

            string summary = AtlasAI.CrossAppSummary();

            Assert.Contains("summary.lastDeepClean: freed 2 GB", summary);
            Assert.DoesNotContain(".evt.", summary);
        }

        [Fact]
        public void RememberLeavesAMemoryFileItCannotReadAsItIs()
        {
            AtlasAI.Initialize("unreadable");
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RenreTor", "Atlas", "memory.json");
            string saved = File.ReadAllText(file);
            const string cutOff = "{\"other.lastScan\":\"2026-12-01\",\"other.la";
            File.WriteAllText(file, cutOff);
            try
            {
                AtlasAI.Remember("lastScan", "2026-12-02 09:00");

                Assert.Equal(cutOff, File.ReadAllText(file));
            }
            finally { File.WriteAllText(file, saved); }
        }

        [Fact]
        public void LogEventCutsItsDetailAt80Characters()
        {
            AtlasAI.Initialize("events");
            AtlasAI.LogEvent("long", new string('x', 120));

            var logged = AtlasAI.GetAllMemory().Single(kv => kv.Key.StartsWith("events.evt.") && kv.Key.EndsWith(".long"));
            Assert.Equal(new string('x', 80), logged.Value);
        }
    }
}
