using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using AtlasPlatform;

namespace DriveClearProWpf
{
    // Folder analysis: the sizes of the folders under a root, measured deeper step by step.
    public partial class MainWindow : AtlasApp
    {
        const int FolderFileCap = 20000;                       // files counted per folder on the first pass
        const long FolderLargeFileBytes = 100L * 1024 * 1024;  // a file of the root itself worth its own row
        int _folderCap = FolderFileCap;
        readonly Stack<string> _folderBack = new Stack<string>();   // previous roots; "" = the user folders list

        void StartFolderUsage(string root, string mode, bool reset)
        {
            if (_busyOperation) return;
            if (reset)
            {
                _folderBack.Clear();
                _folderCap = FolderFileCap;
            }
            else _folderBack.Push(_pageRoot);
            MeasureFolders(root, mode);
        }

        // Sizes each subfolder and large file of root (the user's folders in "UserFolders" mode) on a worker thread.
        void MeasureFolders(string root, string mode)
        {
            _pageMode = mode;
            _pageRoot = root;
            var job = JobPage();
            int cap = _folderCap;
            bool user = mode == "UserFolders";
            string where = user ? T("User folders", "โฟลเดอร์ผู้ใช้") : root;
            SetBusy(true, T("Measuring ", "กำลังวัดขนาด ") + where + "...");
            items.Clear();
            RunInBackground("ATLAS Clear Folder Analysis", () =>
            {
                var rows = new List<StorageItem>();
                string[] dirs = new string[0];
                try { dirs = user ? UserRoots().ToArray() : Directory.GetDirectories(root); } catch { }
                foreach (var d in dirs)
                {
                    var it = FolderItem(d, cap);
                    if (it != null) rows.Add(it);
                }
                if (!user) rows.AddRange(LargeFilesIn(root, FolderLargeFileBytes));
                rows = rows.OrderByDescending(i => i.SizeBytes).ToList();
                long total = rows.Where(i => !rows.Any(o => o != i && PathInside(o.Path, i.Path))).Sum(i => i.SizeBytes);
                int folders = rows.Count(i => i.Kind == "Folder");

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    string found = where + " · " + folders + T(" folders · ", " โฟลเดอร์ · ") + FmtBytes(total);
                    ShowScanRows(job, rows, found + T(" · counted up to ", " · นับสูงสุด ") + cap.ToString("N0")
                                     + T(" files per folder, Scan More counts deeper", " ไฟล์ต่อโฟลเดอร์ กด กวาดต่อ เพื่อนับลึกขึ้น"),
                                 "lastFolderScan", found);
                }));
            });
        }

        void ContinueFolderUsage()
        {
            if (_busyOperation) return;
            _folderCap = (int)Math.Min(int.MaxValue, _folderCap * 4L);
            string root = _pageRoot == "" && _pageMode != "UserFolders" ? "C:\\" : _pageRoot;
            MeasureFolders(root, _pageMode);
        }

        void StartAnalyzeSelected()
        {
            var it = CurrentItem() ?? items.FirstOrDefault(i => i.Selected);
            if (it == null || it.Kind != "Folder")
            {
                MessageBox.Show(T("Select or tick a folder row first.", "เลือกหรือติ๊กแถวโฟลเดอร์ก่อน"), "ATLAS Clear™");
                return;
            }
            StartFolderUsage(it.Path, "AnalyzeFolders", false);
        }

        void GoBack()
        {
            if (_busyOperation) return;
            if (_folderBack.Count == 0)
            {
                MessageBox.Show(T("There is no previous folder to go back to.", "ไม่มีโฟลเดอร์ก่อนหน้าให้ย้อนกลับ"), "ATLAS Clear™");
                return;
            }
            string prev = _folderBack.Pop();
            MeasureFolders(prev, prev == "" ? "UserFolders" : "AnalyzeFolders");
        }

        void StartUserFolders()
        {
            StartFolderUsage("", "UserFolders", true);
        }

        IEnumerable<string> UserRoots()
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            var roots = new[]
            {
                Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                Path.Combine(home, "Downloads"),
                Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
                Environment.GetFolderPath(Environment.SpecialFolder.MyVideos),
                Environment.GetFolderPath(Environment.SpecialFolder.MyMusic),
                Environment.GetEnvironmentVariable("OneDrive") ?? Path.Combine(home, "OneDrive"),
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            };
            return roots.Where(r => !string.IsNullOrEmpty(r) && Directory.Exists(r)).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        // One folder's row, sized over at most maxFiles files; null when it is missing or holds nothing.
        StorageItem FolderItem(string path, int maxFiles)
        {
            if (!Directory.Exists(path)) return null;
            long size = 0;
            int count = 0;
            ForEachFile(path, "*", fi => { size += fi.Length; return ++count < maxFiles; });
            if (size == 0) return null;
            var it = FolderRow("Folder", path, size);
            if (count >= maxFiles)
                it.What = T("Only the first ", "นับเพียง ") + count.ToString("N0") + T(" files counted, Scan More counts the rest · ", " ไฟล์แรก กด กวาดต่อ เพื่อนับส่วนที่เหลือ · ") + it.What;
            return it;
        }

        void StartDashboardFolderAnalysis()
        {
            NavigateTo("Folders");
            StartFolderUsage("C:\\", "AnalyzeFolders", true);
        }
    }
}
