/*
 * Stores a key-value memory shared across programs in one JSON file under the user's application
 * data folder, and forwards questions to the Atlas API with that memory added to the context.
 * Every write reloads the whole file, changes one entry and rewrites it. Keys carry the app id set
 * by Initialize, or "atlas" before it is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using AtlasPlatform;

namespace DriveClearProWpf
{
    /// <summary>
    /// ATLAS AI Client
    /// </summary>
    public static class AtlasAI
    {
        public static void Initialize(string appId)
        {
            // Every later key prefix uses this id, including the lastSeen entry written below.
            _appId = appId;
            // Sets the process-wide protocol list to TLS 1.2 only.
            System.Net.ServicePointManager.SecurityProtocol =
                System.Net.SecurityProtocolType.Tls12;
            EnsureDir();
            Remember("lastSeen", DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
        }

        public static void SetLicense(string key)
        {
            _licKey = key ?? "";
        }

        public static AtlasAiResult Ask(string licKey, string message, string appContext)
        {
            // A null context counts as empty; with no non-event memory the context passes through
            // unchanged.
            string fullContext = appContext ?? "";
            // เพิ่ม Memory ข้ามโปรแกรมอัตโนมัติ
            string memSummary = CrossAppSummary();
            if (!string.IsNullOrEmpty(memSummary))
                fullContext += "\n\n[ATLAS Memory — ข้อมูลจากทุกโปรแกรม]\n" + memSummary;
            return AtlasApiService.AskAtlasAi(licKey, message, fullContext);
        }

        // ─── Memory ────────────────────────────────────────────────────────
        public static void Remember(string key, string value)
        {
            // Entries of other programs survive the rewrite; an existing key is overwritten.
            var mem = Load(); mem[_appId + "." + key] = value; Save(mem);
        }

        public static string Recall(string key)
        {
            var mem = Load(); string k = _appId + "." + key;
            // A missing key and a stored empty value both give "".
            return mem.ContainsKey(k) ? mem[k] : "";
        }

        public static string RecallFrom(string appId, string key)
        {
            // For example RecallFrom("x", "k") reads key "x.k", whatever this program's own id is.
            var mem = Load(); string k = appId + "." + key;
            return mem.ContainsKey(k) ? mem[k] : "";
        }

        public static void Forget(string key)
        {
            var mem = Load(); mem.Remove(_appId + "." + key); Save(mem);
        }

        public static Dictionary<string, string> GetAllMemory()
        {
            return Load();
        }

        public static string CrossAppSummary()
        {
            var mem = Load();
            if (mem.Count == 0) return "";
            var sb = new StringBuilder();
            foreach (var kv in mem)
            {
                // LogEvent keys contain ".evt." and are skipped; Trim then drops the final line
                // break.
                if (!kv.Key.Contains(".evt."))
                    sb.AppendLine(kv.Key + ": " + kv.Value);
            }
            return sb.ToString().Trim();
        }

        public static void LogEvent(string name, string detail)
        {
            string ts = DateTime.Now.ToString("yyyyMMddHHmm");
            // Null becomes ""; a 100-character detail keeps its first 80.
            string val = (detail == null || detail.Length <= 80) ? (detail ?? "") : detail.Substring(0, 80);
            // Timestamps have minute precision, so the same event name logged twice in one minute
            // keeps only the later detail.
            Remember("evt." + ts + "." + name, val);
        }

        // Memory storage
        private static readonly string MemDir = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "RenreTor", "Atlas");
        private static string _appId = "atlas";
        private static string _licKey = "";
        // set when this thread's last Load could not read the file: Save then leaves the file as it is
        [ThreadStatic] private static bool _unreadable;

        private static void EnsureDir()
        {
            if (!Directory.Exists(MemDir)) Directory.CreateDirectory(MemDir);
        }

        private static string MemFile { get { return Path.Combine(MemDir, "memory.json"); } }

        private static Dictionary<string, string> Load()
        {
            try
            {
                _unreadable = false;
                // A missing file is normal empty memory and leaves the flag clear; read or parse
                // failures set it.
                if (!File.Exists(MemFile)) return new Dictionary<string, string>();
                string json = File.ReadAllText(MemFile, Encoding.UTF8);
                return new System.Web.Script.Serialization.JavaScriptSerializer()
                    .Deserialize<Dictionary<string, string>>(json) ?? new Dictionary<string, string>();
            }
            catch { _unreadable = true; return new Dictionary<string, string>(); }
        }

        private static void Save(Dictionary<string, string> mem)
        {
            if (_unreadable) return;
            // Write failures are swallowed, so the caller gets no sign that a change was lost.
            try
            {
                EnsureDir();
                string json = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(mem);
                File.WriteAllText(MemFile, json, Encoding.UTF8);
            }
            catch { }
        }
    }
}
