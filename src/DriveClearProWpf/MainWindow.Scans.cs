using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using AtlasPlatform;

namespace DriveClearProWpf
{
    // Junk Scan, Large Files Find and the App Cache Finder.
    public partial class MainWindow : AtlasApp
    {
        TextBox daysBox, sizeBox;
        CheckBox chkUserTemp, chkThumb, chkCrash, chkLogs;
        Button _largeFindBtn;

        // Free space C: should keep so Windows can update, page and stay responsive.
        const double WindowsFloorPercent = 15;

        void RunInBackground(string name, ThreadStart work)
        {
            new Thread(work) { IsBackground = true, Name = name }.Start();
        }

        // Every file under root that matches mask; reparse points are skipped and unreadable
        // folders passed over. Stops as soon as visit returns false.
        static void ForEachFile(string root, string mask, Func<FileInfo, bool> visit)
        {
            var stack = new Stack<string>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                string dir = stack.Pop();
                try
                {
                    if ((File.GetAttributes(dir) & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint) continue;
                }
                catch { continue; }
                try
                {
                    foreach (var f in Directory.GetFiles(dir, mask))
                    {
                        try { if (!visit(new FileInfo(f))) return; } catch { }
                    }
                }
                catch { }
                try { foreach (var d in Directory.GetDirectories(dir)) stack.Push(d); } catch { }
            }
        }

        // Rows for the files directly in dir of at least minBytes.
        List<StorageItem> LargeFilesIn(string dir, long minBytes)
        {
            var rows = new List<StorageItem>();
            try
            {
                foreach (var f in Directory.GetFiles(dir))
                {
                    try
                    {
                        var fi = new FileInfo(f);
                        if (fi.Length >= minBytes) rows.Add(MakeItem("File", f, fi.Length, fi.LastWriteTime, false));
                    }
                    catch { }
                }
            }
            catch { }
            return rows;
        }

        // A row for a whole folder, dated by the folder's last write.
        StorageItem FolderRow(string kind, string path, long size)
        {
            DateTime mod = DateTime.Now;
            try { mod = Directory.GetLastWriteTime(path); } catch { }
            return MakeItem(kind, path, size, mod, false);
        }

        // Shows a finished scan's rows on the page it started on (or keeps them for that page) and remembers
        // the result for the dashboard and the AI.
        void ShowScanRows(Tuple<string, string, string> job, List<StorageItem> rows, string summary, string memoryKey, string memoryValue)
        {
            if (OnJobPage(job, rows))
            {
                items.Clear();
                foreach (var it in rows) items.Add(it);
                if (resultSummaryTb != null) resultSummaryTb.Text = summary;
                UpdateSummary();
            }
            else SetBottomStatus(summary);
            SetBusy(false, "");
            SetTopStatus(summary, true);
            _dashCache = null;
            if (memoryKey == null) return;
            try
            {
                AtlasAI.Remember(memoryKey, memoryValue);
                AtlasAI.Remember(memoryKey + "At", DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
            }
            catch { }
        }

        // ---- Junk Scan ----

        void StartJunkScan()
        {
            if (_busyOperation) return;
            int days;
            if (daysBox == null || !int.TryParse(daysBox.Text.Trim(), out days) || days < 0) days = 3;
            var ids = new List<string>();
            if (chkUserTemp != null && chkUserTemp.IsChecked == true) ids.Add("user-temp");
            if (chkThumb != null && chkThumb.IsChecked == true) ids.Add("thumbcache");
            if (chkCrash != null && chkCrash.IsChecked == true) ids.AddRange(new[] { "crashdumps", "wer" });
            if (chkLogs != null && chkLogs.IsChecked == true) ids.AddRange(new[] { "win-logs", "windows-temp" });
            var targets = ClearKnowledge.Targets().Where(t => ids.Contains(t.Id)).ToList();
            DateTime cutoff = DateTime.Now.AddDays(-days);

            var job = JobPage();
            SetBusy(true, T("Scanning junk files...", "กำลังสแกนไฟล์ขยะ..."));
            items.Clear();
            RunInBackground("ATLAS Clear Junk Scan", () =>
            {
                var found = new List<StorageItem>();
                int scanned = 0;
                foreach (var t in targets)
                    foreach (var raw in t.Paths)
                        foreach (var dir in ClearKnowledge.ResolvePaths(raw))
                            ForEachFile(dir, string.IsNullOrEmpty(t.FileMask) ? "*" : t.FileMask, fi =>
                            {
                                scanned++;
                                if (fi.LastWriteTime > cutoff) return true;
                                var si = MakeItem("Junk", fi.FullName, fi.Length, fi.LastWriteTime, false);
                                si.Selected = si.Risk == 0;
                                found.Add(si);
                                return true;
                            });
                long total = found.Sum(i => i.SizeBytes);
                var top = found.OrderByDescending(i => i.SizeBytes).Take(MaxJunkResults).ToList();

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    string summary = T("Scanned ", "สแกน ") + scanned + T(" file(s) · junk ", " ไฟล์ · พบขยะ ") + found.Count + T(" file(s) · ", " ไฟล์ · ") + FmtBytes(total)
                                   + T(" · older than ", " · เก่ากว่า ") + days + T(" day(s)", " วัน")
                                   + (found.Count > top.Count ? T(" · showing the biggest ", " · แสดงเฉพาะ ") + top.Count : "");
                    ShowScanRows(job, top, summary, null, null);
                    int runs;
                    int.TryParse(AtlasAI.Recall("scanRunCount"), out runs);
                    AtlasAI.Remember("lastScan", DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
                    AtlasAI.Remember("lastScanFound", FmtBytes(total));
                    AtlasAI.Remember("lastScanFiles", scanned.ToString());
                    AtlasAI.Remember("scanRunCount", (runs + 1).ToString());
                }));
            });
        }

        void StartDashboardJunkScan()
        {
            NavigateTo("Scan");
            StartJunkScan();
        }

        // ---- Large Files ----

        List<StorageItem> CollectLargeScanItems(string root, long minFile, long minFolder, int max)
        {
            var rows = LargeFilesIn(root, minFile);
            string[] dirs = new string[0];
            try { dirs = Directory.GetDirectories(root); } catch { }
            foreach (var d in dirs)
            {
                if (IsProtected(d)) continue;
                long size = 0;
                ForEachFile(d, "*", fi =>
                {
                    size += fi.Length;
                    if (fi.Length >= minFile) rows.Add(MakeItem("File", fi.FullName, fi.Length, fi.LastWriteTime, false));
                    return true;
                });
                if (size >= minFolder) rows.Add(FolderRow("Folder", d, size));
            }
            var top = rows.OrderByDescending(i => i.SizeBytes).Take(max).ToList();
            try
            {
                AtlasAI.Remember("lastLargeScan", top.Count + T(" items · ", " รายการ · ") + FmtBytes(top.Where(i => i.Kind == "File").Sum(i => i.SizeBytes)));
                AtlasAI.Remember("lastLargeScanAt", DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
            }
            catch { }
            _dashCache = null;
            return top;
        }

        // Junk Scan already covers the user and Windows temp folders.
        List<StorageItem> FilterTempJunkScanItems(List<StorageItem> rows)
        {
            string userTemp = Path.GetTempPath();
            string winTemp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Temp");
            return rows.Where(i => !PathInside(userTemp, i.Path) && !PathInside(winTemp, i.Path)).ToList();
        }

        string LargeScanBreakdown(List<StorageItem> rows)
        {
            var files = rows.Where(i => i.Kind != "Folder").ToList();
            var folders = rows.Where(i => i.Kind == "Folder").ToList();
            return files.Count + T(" files · ", " ไฟล์ · ") + FmtBytes(files.Sum(i => i.SizeBytes)) + "  •  "
                 + folders.Count + T(" folders · ", " โฟลเดอร์ · ") + FmtBytes(folders.Sum(i => i.SizeBytes));
        }

        string HealthyWindowsMinFreeText()
        {
            long total = 0;
            try { total = new DriveInfo("C").TotalSize; } catch { }
            return WindowsFloorPercent + "% " + T("free", "ว่าง") + (total > 0 ? " (" + FmtBytes((long)(total * WindowsFloorPercent / 100)) + ")" : "");
        }

        // Runs on a worker thread: C:'s free percentage against the Windows floor, shown in the status bar.
        double ReportWindowsFloor()
        {
            double pct = 0;
            try { var c = new DriveInfo("C"); pct = c.AvailableFreeSpace * 100.0 / c.TotalSize; } catch { }
            bool ok = pct >= WindowsFloorPercent;
            string msg = (ok ? T("C: has ", "C: ว่าง ") : T("C: has only ", "C: ว่างเหลือเพียง ")) + pct.ToString("F0")
                       + (ok ? T("% free, above the Windows floor of ", "% สูงกว่าขั้นต่ำที่ Windows ต้องการ ") : T("% free, below the Windows floor of ", "% ต่ำกว่าขั้นต่ำที่ Windows ต้องการ "))
                       + HealthyWindowsMinFreeText();
            Dispatcher.BeginInvoke(new Action(() => { SetTopStatus(msg, ok); SetBottomStatus(msg); }));
            return pct;
        }

        void StartDashboardLargeFiles()
        {
            if (_busyOperation) return;
            NavigateTo("LargeFiles");
            _largeFindBtn.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }

        // ---- App Cache Finder ----

        void StartAppCacheScan()
        {
            if (_busyOperation) return;
            var targets = ClearKnowledge.Targets().Where(t => t.Group == "browser" || t.Group == "app").ToList();
            var job = JobPage();
            SetBusy(true, T("Finding app caches...", "กำลังค้นหาแคชแอป..."));
            items.Clear();
            RunInBackground("ATLAS Clear App Cache", () =>
            {
                var rows = new List<StorageItem>();
                foreach (var t in targets)
                    foreach (var raw in t.Paths)
                        foreach (var p in ClearKnowledge.ResolvePaths(raw))
                        {
                            long size = ClearKnowledge.MeasureSize(p);
                            if (size <= 0) continue;
                            var si = FolderRow("AppCache", p, size);
                            si.Selected = si.Risk == 0;
                            rows.Add(si);
                        }
                rows = rows.OrderByDescending(i => i.SizeBytes).ToList();
                long total = rows.Sum(i => i.SizeBytes);
                long safe = rows.Where(i => i.Selected).Sum(i => i.SizeBytes);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    string summary = T("App cache: ", "แคชแอป: ") + rows.Count + T(" location(s) · ", " ตำแหน่ง · ") + FmtBytes(total)
                                   + T(" · safe to clean (ticked) ", " · ล้างได้ปลอดภัย (ติ๊กไว้) ") + FmtBytes(safe);
                    ShowScanRows(job, rows, summary, "lastAppCacheScan", rows.Count + T(" locations · ", " ตำแหน่ง · ") + FmtBytes(total));
                }));
            });
        }

        void CleanSafeAppCache()
        {
            if (_busyOperation) return;
            var rows = items.Where(i => i.Selected && i.Risk == 0 && i.Kind == "AppCache").ToList();
            if (rows.Count == 0)
            {
                MessageBox.Show(T("Press Find App Cache, then tick the green (safe) rows to clean.", "กด ค้นหาแคชแอป แล้วติ๊กรายการสีเขียว (ปลอดภัย) ที่จะล้างก่อน"), "ATLAS Clear™");
                return;
            }
            string ask = T("Empty these cache folders?", "ล้างโฟลเดอร์แคชเหล่านี้?") + "\n\n"
                       + string.Join("\n", rows.Take(12).Select(r => "• " + r.Path + "  (" + r.SizeText + ")")) + (rows.Count > 12 ? "\n…" : "") + "\n\n"
                       + T("The folders stay; only what is inside them is deleted. Close the apps first.", "โฟลเดอร์ยังอยู่ ลบเฉพาะของข้างใน ควรปิดแอปเหล่านั้นก่อน");
            if (MessageBox.Show(ask, "ATLAS Clear™", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes) return;

            SetBusy(true, T("Cleaning app caches...", "กำลังล้างแคชแอป..."));
            RunInBackground("ATLAS Clear Clean App Cache", () =>
            {
                long freed = 0;
                var contentsOnly = new ClearTarget { ContentsOnly = true };
                foreach (var r in rows)
                {
                    try { freed += CleanOneTarget(new DeepRow { Target = contentsOnly, Paths = new List<string> { r.Path }, Bytes = r.SizeBytes }); }
                    catch { }
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    SetBusy(false, "");
                    string msg = T("App cache cleaned: freed ", "ล้างแคชแอปแล้ว: คืนพื้นที่ ") + FmtBytes(freed);
                    SetTopStatus(msg, true);
                    SetBottomStatus(msg);
                    _dashCache = null;
                    MessageBox.Show(msg, "ATLAS Clear™");
                    if (_currentPage == "LargeFiles") StartAppCacheScan();
                }));
            });
        }
    }
}
