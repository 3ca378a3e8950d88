/*
 * Runs three disk scans for the main window: files not written for a chosen number of months,
 * duplicate files, and a per-drive space map that compares what Windows reports as used with what
 * a directory walk can count, plus known system locations. Each scan checks a busy flag, does its
 * file work on a background thread, and then posts the results to the UI thread with
 * Dispatcher.BeginInvoke. Old-file and duplicate results go into the shared items collection,
 * while space-map cards go into _spaceList. Duplicates are narrowed in stages: equal size, then
 * QuickFingerprint, then FullHash for groups of up to 512 MB. AddDuplicateGroup turns each group
 * into rows.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Security.Cryptography;
using AtlasPlatform;


namespace DriveClearProWpf
{
    public partial class MainWindow : AtlasApp
    {
        /// <summary>
        /// Lists files under the chosen root that were last written on or before the cutoff, keeps
        /// the largest MaxJunkResults of them, and shows them with a count and byte total.
        /// </summary>
        void StartOldFilesScan()
        {
            // Checks only _busyOperation, so this scan can run alongside a space-map scan, which
            // uses its own flag.
            if (_busyOperation) return;
            // Root, month count and minimum size are read into locals before the thread starts, so
            // the worker uses these values for the whole run.
            string root = OldRoot();
            int months = OldMonths();
            long minB = OldMinBytes();
            // With months = 6 and today being the 15th of a month, the cutoff is the 15th six
            // months earlier at the same time of day.
            DateTime cutoff = DateTime.Now.AddMonths(-months);

            SetBusy(true, T("Scanning old files...", "กำลังหาไฟล์เก่า..."));
            // Clears the previous results at once so stale rows are not shown while the worker
            // runs.
            items.Clear();

            var th = new System.Threading.Thread(() =>
            {
                var found = new List<StorageItem>();
                // If the enumeration itself throws, the outer catch ends the walk, but the files
                // collected so far are still reported.
                try
                {
                    // The root, minimum size and 200000 are passed through unchanged; the date
                    // filter below is applied to whatever this yields.
                    foreach (string f in EnumerateFilesSafe(root, minB, 200000))
                    {
                        // A file that cannot be read is skipped on its own, and the rest of the
                        // walk continues.
                        try
                        {
                            var fi = new FileInfo(f);
                            // Strictly newer than the cutoff is skipped, so a file written exactly
                            // at the cutoff is kept.
                            if (fi.LastWriteTime > cutoff) continue;
                            var si = MakeItem("OldFile", f, fi.Length, fi.LastWriteTime, false);
                            // Months are approximated as whole 30-day blocks and truncated, so a
                            // file untouched for 400 days reads as 13 months.
                            int mo = (int)((DateTime.Now - fi.LastWriteTime).TotalDays / 30);
                            si.What = T("Untouched for ", "ไม่ได้แก้ไขมา ") + mo + T(" months", "  เดือน") + " · " + si.What;
                            found.Add(si);
                        }
                        catch { }
                    }
                }
                catch { }

                // Sorts by size, largest first, so the cap drops the smallest old files rather
                // than arbitrary ones.
                List<StorageItem> top = found.OrderByDescending(x => x.SizeBytes).Take(MaxJunkResults).ToList();

                // Everything that touches items or status controls runs on the dispatcher thread,
                // after the worker has finished building top.
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    items.Clear();
                    foreach (var it in top) items.Add(it);
                    long total = 0;
                    // The total covers only the rows shown, not every old file found before the
                    // cap.
                    foreach (var it in top) total += it.SizeBytes;

                    SetBusy(false, "");
                    string summary = T("Old files: ", "ไฟล์เก่า: ") + top.Count + T(" file(s)", " ไฟล์") + " · " + AtlasApp.FmtBytes(total)
                                   + T(" · untouched over ", " · ไม่ได้แก้ไขเกิน ") + months + T(" months", " เดือน");
                    if (resultSummaryTb != null) resultSummaryTb.Text = summary;
                    SetTopStatus(summary, true);
                    SetBottomStatus(summary);
                    UpdateSummary();
                    // Failures while saving the last-scan note are swallowed, so they cannot stop
                    // the UI update above.
                    try { AtlasAI.Remember("lastOldScan", top.Count + T(" files", " ไฟล์") + " · " + AtlasApp.FmtBytes(total)); AtlasAI.Remember("lastOldScanAt", DateTime.Now.ToString("yyyy-MM-dd HH:mm")); } catch { }
                }));
            });
            // A background thread does not keep the process alive if the window closes mid-scan.
            th.IsBackground = true;
            th.Name = "ATLAS Clear Old Files";
            th.Start();
        }


        /// <summary>
        /// Hashes up to 64 KB from the start and up to 64 KB from the end as one MD5 stream. With
        /// length 100000, head is bytes 0..65535 and tail is the last 65536 bytes, which overlap.
        /// With length 1000, head is the whole file and tail stays 1000 zero bytes. Returns null on
        /// any I/O error, and callers drop that file.
        /// </summary>
        static string QuickFingerprint(string path, long length)
        {
            // First 64 KB plus last 64 KB plus the exact length.
            try
            {
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // n never exceeds 65536, so the cast to int cannot overflow.
                    int n = (int)Math.Min(65536L, length);
                    var head = new byte[n];
                    fs.Read(head, 0, n);
                    var tail = new byte[n];
                    // For files no longer than n, the head already holds the whole file, so no
                    // seek is made.
                    if (length > n)
                    {
                        fs.Seek(-n, SeekOrigin.End);
                        fs.Read(tail, 0, n);
                    }
                    using (var md = MD5.Create())
                    {
                        // Head and tail are fed into one MD5 state; md.Hash is only available
                        // after TransformFinalBlock.
                        md.TransformBlock(head, 0, head.Length, null, 0);
                        md.TransformFinalBlock(tail, 0, tail.Length);
                        // The length prefix keeps files of different sizes in separate buckets,
                        // since byFp is shared across all size groups.
                        return length + "-" + BitConverter.ToString(md.Hash);
                    }
                }
            }
            catch { return null; }
        }


        /// <summary>
        /// MD5 of the whole file as hyphenated hex, or null if it cannot be opened or read.
        /// FileShare.ReadWrite allows files that another process has open for writing.
        /// </summary>
        static string FullHash(string path)
        {
            try
            {
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var md = MD5.Create())
                    return BitConverter.ToString(md.ComputeHash(fs));
            }
            catch { return null; }
        }

        /// <summary>
        /// Finds duplicate files under the same root and minimum size used by the old-file scan,
        /// then posts the grouped rows and the wasted-space total to the UI.
        /// </summary>
        void StartDuplicateScan()
        {
            if (_busyOperation) return;
            string root = OldRoot();
            long minB = OldMinBytes();

            SetBusy(true, T("Looking for duplicates...", "กำลังหาไฟล์ซ้ำ..."));
            items.Clear();

            var th = new System.Threading.Thread(() =>
            {
                var rows = new List<StorageItem>();
                // Incremented by AddDuplicateGroup through ref, once for each spare copy.
                long wasted = 0;
                int groups = 0;

                try
                {
                    // Pass 1: group by size. A size that occurs once cannot have a duplicate.
                    var bySize = new Dictionary<long, List<string>>();
                    foreach (string f in EnumerateFilesSafe(root, minB, 200000))
                    {
                        try
                        {
                            // Files whose length cannot be read are left out of every later pass.
                            long len = new FileInfo(f).Length;
                            List<string> lst;
                            if (!bySize.TryGetValue(len, out lst)) { lst = new List<string>(); bySize[len] = lst; }
                            lst.Add(f);
                        }
                        catch { }
                    }

                    // Pass 2: within a size group, fingerprint to split further.
                    var byFp = new Dictionary<string, List<string>>();
                    foreach (var kv in bySize)
                    {
                        // Skips a size bucket with one file before any file content is read, which
                        // keeps most files from ever being opened.
                        if (kv.Value.Count < 2) continue;
                        foreach (string f in kv.Value)
                        {
                            // kv.Key is the length recorded in pass 1 and is also the length
                            // QuickFingerprint uses.
                            string fp = QuickFingerprint(f, kv.Key);
                            if (fp == null) continue;
                            List<string> lst;
                            if (!byFp.TryGetValue(fp, out lst)) { lst = new List<string>(); byFp[fp] = lst; }
                            lst.Add(f);
                        }
                    }

                    // Pass 3: hash candidates of up to 512 MB in full; larger groups stay unverified.
                    foreach (var kv in byFp)
                    {
                        List<string> candidates = kv.Value;
                        // A fingerprint held by one file has no candidate duplicate.
                        if (candidates.Count < 2) continue;

                        long size = 0;
                        // The group size is read again from the first file; if that read fails,
                        // size stays 0 and the group counts as within the limit.
                        try { size = new FileInfo(candidates[0]).Length; } catch { }

                        // The limit is 536,870,912 bytes, and a group exactly at that size is
                        // still hashed in full.
                        bool verified = size <= 512L * 1024 * 1024;

                        if (verified)
                        {
                            var byHash = new Dictionary<string, List<string>>();
                            foreach (string f in candidates)
                            {
                                string h = FullHash(f);
                                // Files that fail to hash drop out of the group, which can leave a
                                // bucket below two entries.
                                if (h == null) continue;
                                List<string> lst;
                                if (!byHash.TryGetValue(h, out lst)) { lst = new List<string>(); byHash[h] = lst; }
                                lst.Add(f);
                            }
                            foreach (var h in byHash)
                            {
                                if (h.Value.Count < 2) continue;
                                // One fingerprint group can split into several hash groups, and
                                // each one with two or more files gets its own group number.
                                groups++;
                                AddDuplicateGroup(rows, h.Value, size, true, groups, ref wasted);
                            }
                        }
                        else
                        {
                            // Groups over the limit are reported whole with verified false, so
                            // their rows say the match is likely rather than confirmed.
                            groups++;
                            AddDuplicateGroup(rows, candidates, size, false, groups, ref wasted);
                        }
                    }
                }
                catch { }

                Dispatcher.BeginInvoke((Action)(() =>
                {
                    items.Clear();
                    foreach (var it in rows) items.Add(it);

                    SetBusy(false, "");
                    // When groups is zero, the wasted figure is left out of the summary entirely.
                    string summary = groups == 0
                        ? T("No duplicates found.", "ไม่พบไฟล์ซ้ำ")
                        : T("Duplicate groups: ", "กลุ่มไฟล์ซ้ำ: ") + groups + T(" · space wasted ", " · เสียพื้นที่ไปเปล่าๆ ") + AtlasApp.FmtBytes(wasted);
                    if (resultSummaryTb != null) resultSummaryTb.Text = summary;
                    SetTopStatus(summary, true);
                    SetBottomStatus(summary);
                    UpdateSummary();
                    try { AtlasAI.Remember("lastDupScan", groups + T(" groups", " กลุ่ม") + " · " + AtlasApp.FmtBytes(wasted)); AtlasAI.Remember("lastDupScanAt", DateTime.Now.ToString("yyyy-MM-dd HH:mm")); } catch { }
                }));
            });
            th.IsBackground = true;
            th.Name = "ATLAS Clear Duplicates";
            th.Start();
        }


        /// <summary>
        /// Sorts the paths by last write time, oldest first, and keeps the first one. Paths whose
        /// time cannot be read sort last as DateTime.MaxValue. Every other path adds size to
        /// wasted, so three copies of a 10 MB file add 20 MB. The group count shown comes from
        /// paths, so it includes the kept copy.
        /// </summary>
        void AddDuplicateGroup(List<StorageItem> rows, List<string> paths, long size, bool verified, int groupNo, ref long wasted)
        {
            // Oldest copy is treated as the original and kept; the rest are the spares.
            var ordered = new List<string>(paths);
            // Sorts a copy, so the caller's list keeps its order.
            ordered.Sort(delegate(string a, string b)
            {
                DateTime da = DateTime.MaxValue, db = DateTime.MaxValue;
                try { da = new FileInfo(a).LastWriteTime; } catch { }
                try { db = new FileInfo(b).LastWriteTime; } catch { }
                return da.CompareTo(db);
            });

            for (int i = 0; i < ordered.Count; i++)
            {
                string f = ordered[i];
                // If the time cannot be read now, the row shows the current time.
                DateTime lw = DateTime.Now;
                try { lw = new FileInfo(f).LastWriteTime; } catch { }

                bool keep = (i == 0);
                // The kept row always passes false as MakeItem's last argument; the spares pass
                // the group's verified flag.
                StorageItem s = MakeItem("Duplicate", f, size, lw, keep ? false : verified);
                // The kept copy adds nothing to the wasted total.
                if (!keep) wasted += size;

                s.Risk  = 1;
                s.Locked = false;
                s.Verdict = keep ? T("Keep this one", "เก็บตัวนี้ไว้")
                          : (verified ? T("Duplicate — can go", "ตัวซ้ำ ลบได้") : T("Likely duplicate", "น่าจะซ้ำ ตรวจก่อน"));

                // One brush per verdict: kept, verified spare, or unverified spare.
                s.VerdictBrush = B(keep ? "#38bdf8" : (verified ? "#22c55e" : "#f59e0b"));
                s.What = T("Group ", "กลุ่มที่ ") + groupNo + " · " + ordered.Count + T(" identical files", " ไฟล์เหมือนกัน") + " · "
                       + (keep ? T("oldest copy, kept as the original", "ตัวเก่าสุด ถือเป็นต้นฉบับ")
                       : (verified ? T("byte-for-byte identical to the original", "เนื้อไฟล์ตรงกับต้นฉบับทุกไบต์")
                                   : T("same size and edges — open both before deleting", "ขนาดและหัวท้ายตรงกัน ควรเปิดดูก่อนลบ")));
                // Only spare rows describe a Recycle Bin move, and the kept row says nothing
                // happens to it.
                s.Effect = keep ? T("Nothing to do.", "ไม่ต้องทำอะไรกับไฟล์นี้")
                         : T("The original stays on disk; this copy goes to the Recycle Bin.", "ต้นฉบับยังอยู่ ตัวนี้จะถูกย้ายลงถังขยะ กู้คืนได้");

                rows.Add(s);
            }
        }


        // Documented places. Path is built from the chosen root, so nothing is hardcoded to C:.
        static List<HiddenSpot> HiddenSpotsFor(string root)
        {
            // Builds a new list of seven entries on each call, so the space scan can fill Exists,
            // Bytes and Sets for one drive without affecting another drive's entries.
            return new List<HiddenSpot>
            {
                new HiddenSpot
                {
                    // Only this entry is flagged, and for it the space scan also lists each backup
                    // set folder.
                    IsImageBackup = true,
                    Path = Path.Combine(root, "WindowsImageBackup"),
                    TitleTh = "ไฟล์สำรองทั้งเครื่องของ Windows",
                    TitleEn = "Windows system image backup",
                    WhatTh = "สำเนาทั้งไดรฟ์ C: ที่ Windows เคยสำรองไว้ ชุดละหลายร้อย GB และล็อกสิทธิ์ไว้จนโปรแกรมทั่วไปมองไม่เห็น เก็บได้หลายชุดจากหลายเครื่อง",
                    WhatEn = "Full images of your C: drive, hundreds of GB each, ACL-locked so ordinary tools cannot see them",
                    HowTh = "เปิด ตัวจัดการสำรองข้อมูลของ Windows แล้วลบชุดเก่าที่ไม่ใช้ เก็บชุดล่าสุดของเครื่องปัจจุบันไว้พอ",
                    HowEn = "Open Windows Backup and delete old sets, keeping the newest for this PC"
                },
                new HiddenSpot
                {
                    Path = Path.Combine(root, "System Volume Information"),
                    TitleTh = "จุดคืนค่าระบบ / ข้อมูลระบบของไดรฟ์",
                    TitleEn = "System Volume Information",
                    WhatTh = "ที่ Windows เก็บจุดคืนค่าและดัชนีของไดรฟ์นี้ เข้าถึงได้เฉพาะระบบเท่านั้น",
                    WhatEn = "Restore points and volume metadata, accessible only to the system account",
                    HowTh = "ลดขนาดหรือปิดการป้องกันระบบของไดรฟ์นี้ได้จาก System Protection",
                    HowEn = "Shrink or turn off System Protection for this drive"
                },
                new HiddenSpot
                {
                    Path = Path.Combine(root, "$RECYCLE.BIN"),
                    TitleTh = "ถังขยะของไดรฟ์นี้",
                    TitleEn = "Recycle Bin on this drive",
                    WhatTh = "ไฟล์ที่ลบจากไดรฟ์นี้ยังกินพื้นที่เต็มๆ อยู่ ถังขยะแยกกันคนละไดรฟ์",
                    WhatEn = "Files deleted from this drive still take up full space; each drive has its own bin",
                    HowTh = "ล้างถังขยะจากหน้า ล้างลึก",
                    HowEn = "Empty it from the Deep Clean page"
                },
                new HiddenSpot
                {
                    Path = Path.Combine(root, "FileHistory"),
                    TitleTh = "ประวัติไฟล์ (File History)",
                    TitleEn = "File History",
                    WhatTh = "สำเนาไฟล์ส่วนตัวย้อนหลังหลายเวอร์ชันที่ Windows เก็บอัตโนมัติ โตขึ้นทุกวัน",
                    WhatEn = "Automatic versioned copies of your personal files; grows every day",
                    HowTh = "ตั้งค่าให้เก็บสั้นลงหรือล้างเวอร์ชันเก่าได้จาก File History",
                    HowEn = "Shorten retention or clean old versions in File History"
                },
                new HiddenSpot
                {
                    Path = Path.Combine(root, "Recovery"),
                    TitleTh = "ไฟล์กู้คืนระบบ",
                    TitleEn = "Recovery files",
                    WhatTh = "ชุดไฟล์สำหรับกู้ Windows เมื่อบูตไม่ขึ้น",
                    WhatEn = "Files Windows needs to repair itself when it cannot boot",
                    HowTh = "ห้ามลบ ปล่อยไว้ตามเดิม",
                    HowEn = "Leave it alone"
                },
                new HiddenSpot
                {
                    Path = Path.Combine(root, "pagefile.sys"),
                    TitleTh = "หน่วยความจำสำรอง (pagefile)",
                    TitleEn = "Page file",
                    WhatTh = "พื้นที่ที่ Windows ใช้แทนแรมเมื่อแรมเต็ม",
                    WhatEn = "Disk space Windows uses when RAM runs out",
                    HowTh = "ห้ามลบ ปรับขนาดได้จาก Advanced system settings",
                    HowEn = "Do not delete; resize it in Advanced system settings"
                },
                new HiddenSpot
                {
                    Path = Path.Combine(root, "hiberfil.sys"),
                    TitleTh = "ไฟล์จำศีล",
                    TitleEn = "Hibernation file",
                    WhatTh = "ที่เก็บหน่วยความจำตอนจำศีล ขนาดราว 40% ของแรม",
                    WhatEn = "Stores RAM contents when hibernating, about 40% of RAM",
                    HowTh = "ปิดได้จากหน้า ล้างลึก",
                    HowEn = "Turn it off from the Deep Clean page"
                }
            };
        }


        // Walk one drive and count everything under it. Reparse points are skipped, so the
        // same file is not counted twice when reached again through a link.
        static void WalkDrive(string root, out long bytes, out long files, out int deniedDirs)
        {
            // Walks depth-first with an explicit stack instead of recursion, so very deep trees
            // cannot overflow the call stack. If root itself is missing or is a reparse point, all
            // three outputs stay 0, with deniedDirs at 1 for a missing root.
            bytes = 0L;
            files = 0L;
            deniedDirs = 0;

            var stack = new Stack<string>();
            stack.Push(root);

            while (stack.Count > 0)
            {
                string dir = stack.Pop();

                // One GetAttributes call answers "exists" and "is a reparse point" together.
                try
                {
                    // A path that has vanished or cannot be queried lands in the catch and counts
                    // as denied.
                    FileAttributes a = File.GetAttributes(dir);
                    // Only directories are checked for reparse points; files inside a readable
                    // directory are counted as listed.
                    if ((a & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
                        continue;
                }
                catch { deniedDirs++; continue; }

                try
                {
                    // A directory whose files cannot be listed still has its subdirectories tried
                    // below, so one directory can add up to 2 to deniedDirs.
                    foreach (string f in Directory.GetFiles(dir))
                    {
                        // A file that cannot be measured is skipped without counting as denied.
                        try { bytes += new FileInfo(f).Length; files++; }
                        catch { }
                    }
                }
                catch { deniedDirs++; }

                try
                {
                    foreach (string d in Directory.GetDirectories(dir))
                        stack.Push(d);
                }
                catch { deniedDirs++; }
            }
        }

        /// <summary>
        /// Builds the space-map page and stores _spaceStatusTb and _spaceList in fields, which
        /// StartSpaceMapScan and its callbacks later write. Building the view again replaces these
        /// fields with new controls.
        /// </summary>
        UIElement BuildSpaceMapView()
        {
            var sv = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Padding = new Thickness(22, 18, 22, 18) };
            var outer = new StackPanel();
            sv.Content = outer;

            outer.Children.Add(SectionTitle(T("Where did the space go", "พื้นที่หายไปไหน")));

            var intro = new Border
            {
                Background = AtlasApp.BgCard(), BorderBrush = AtlasApp.BgBdr(), BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(12), Padding = new Thickness(18, 15, 18, 15), Margin = new Thickness(0, 0, 0, 14)
            };
            intro.Child = new TextBlock
            {
                Text = T("If a drive says it is full but you cannot find the files, the space is usually locked away where File Explorer will not show it. ATLAS compares what Windows reports as used against what it can actually walk, and names the difference.",
                         "ถ้าไดรฟ์บอกว่าเต็มแต่หาไฟล์ไม่เจอ แปลว่าพื้นที่ถูกซ่อนอยู่ในที่ที่ File Explorer ไม่แสดง ATLAS จะเทียบ 'ที่ Windows บอกว่าใช้ไป' กับ 'ที่เดินไล่ไฟล์นับได้จริง' แล้วชี้ว่าส่วนต่างไปอยู่ตรงไหน"),
                Foreground = AtlasApp.TxSub(), FontSize = 12, TextWrapping = TextWrapping.Wrap, LineHeight = 19
            };
            outer.Children.Add(intro);

            var row = new WrapPanel { Margin = new Thickness(0, 0, 0, 12) };
            Button scan = RoundedBtn(T("Scan every drive", "สแกนทุกไดรฟ์"), "#7c3aed", "#f1f5f9");
            scan.Click += delegate { StartSpaceMapScan(); };
            Button backups = RoundedBtn(T("Windows Backup manager", "ตัวจัดการสำรองข้อมูล Windows"), "#0ea5e9", "#f1f5f9");
            // If both launches fail, the click does nothing visible.
            backups.Click += delegate
            {
                // Open the backup manager through sdclt.exe; if that fails, fall back to
                // the control panel applet.
                try { Process.Start(new ProcessStartInfo("sdclt.exe", "/configure") { UseShellExecute = true }); }
                catch
                {
                    // Fallback used only when the first launch throws.
                    try { Process.Start(new ProcessStartInfo("control.exe", "/name Microsoft.BackupAndRestoreCenter") { UseShellExecute = true }); }
                    catch { }
                }
            };
            row.Children.Add(scan);
            row.Children.Add(backups);
            outer.Children.Add(row);

            _spaceStatusTb = new TextBlock
            {
                Text = T("Press Scan every drive.", "กด สแกนทุกไดรฟ์ เพื่อเริ่ม"),
                Foreground = AtlasApp.TxSub(), FontSize = 12, Margin = new Thickness(0, 0, 0, 12),
                TextWrapping = TextWrapping.Wrap
            };
            outer.Children.Add(_spaceStatusTb);

            _spaceList = new StackPanel();
            outer.Children.Add(_spaceList);

            return sv;
        }

        /// <summary>
        /// Walks every ready fixed drive on a background thread. For each drive it posts one card
        /// comparing reported use with walked bytes and listing the hidden spots found.
        /// _spaceScanning is set here on the UI thread and cleared only in the final posted
        /// callback, so a second click during a scan is ignored.
        /// </summary>
        void StartSpaceMapScan()
        {
            if (_spaceScanning) return;
            _spaceScanning = true;
            // Each guarded control write allows this to run before BuildSpaceMapView has created
            // the controls.
            if (_spaceList != null) _spaceList.Children.Clear();
            if (_spaceStatusTb != null) _spaceStatusTb.Text = T("Walking every drive, this can take a few minutes on a hard disk...", "กำลังเดินไล่ไฟล์ทุกไดรฟ์ ถ้าเป็นฮาร์ดดิสก์อาจใช้เวลาหลายนาที...");

            var drives = new List<DriveInfo>();
            try
            {
                // The drive list is taken once before the thread starts; removable and not-ready
                // drives are excluded.
                foreach (DriveInfo d in DriveInfo.GetDrives())
                    if (d.IsReady && d.DriveType == DriveType.Fixed) drives.Add(d);
            }
            catch { }

            var th = new System.Threading.Thread(() =>
            {
                foreach (DriveInfo d in drives)
                {
                    string root = d.RootDirectory.FullName;
                    long total = 0, free = 0;
                    try { total = d.TotalSize; free = d.AvailableFreeSpace; } catch { }
                    // If the size query fails, both values stay 0 and inUse is 0.
                    long inUse = total - free;

                    // Posts the drive name before the walk, which can take minutes, so the status
                    // shows which drive is in progress.
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        if (_spaceStatusTb != null) _spaceStatusTb.Text = T("Scanning ", "กำลังสแกน ") + root + "...";
                    }));

                    long walked; long files; int denied;
                    WalkDrive(root, out walked, out files, out denied);

                    // Fresh spot objects for this drive; the walk above has already counted any of
                    // them it could read.
                    var spots = HiddenSpotsFor(root);
                    foreach (HiddenSpot sp in spots)
                    {
                        try
                        {
                            // The file check comes first because pagefile.sys and hiberfil.sys are
                            // files, not folders.
                            if (File.Exists(sp.Path))
                            {
                                sp.Exists = true;
                                sp.Bytes = new FileInfo(sp.Path).Length;
                            }
                            else if (Directory.Exists(sp.Path))
                            {
                                sp.Exists = true;
                                // A locked folder yields denied entries and a count of 0; mark it
                                // as unreadable (-1) so it is not mistaken for an empty folder.
                                long b; long f2; int dn;
                                WalkDrive(sp.Path, out b, out f2, out dn);
                                // With dn = 1 and b = 0, Bytes becomes -1 (unreadable). With dn =
                                // 2 and b = 5 GB, the partial 5 GB is kept.
                                sp.Bytes = (dn > 0 && b == 0) ? -1 : b;
                                if (sp.IsImageBackup)
                                {
                                    try
                                    {
                                        // Each subfolder becomes one set entry: folder name,
                                        // last-write date or "-", and full path.
                                        foreach (string setDir in Directory.GetDirectories(sp.Path))
                                        {
                                            DateTime ts = DateTime.MinValue;
                                            try { ts = Directory.GetLastWriteTime(setDir); } catch { }
                                            sp.Sets.Add(new string[] { Path.GetFileName(setDir),
                                                ts == DateTime.MinValue ? "-" : ts.ToString("yyyy-MM-dd"), setDir });
                                        }
                                    }
                                    catch { }
                                }
                            }
                        }
                        catch
                        {
                            // Found the path but could not read it, it is real.
                            sp.Exists = true;
                            // Also reached when the existence checks themselves throw, so -1 marks
                            // a spot that may not have been confirmed.
                            sp.Bytes = -1;
                        }
                    }

                    // The values are locals declared inside the loop, so each posted card gets
                    // this drive's numbers and not the last drive's.
                    Dispatcher.BeginInvoke((Action)(() => AddSpaceCard(root, total, inUse, walked, files, denied, spots)));
                }

                // Posted after all the card callbacks at the same priority, so the completion
                // message appears after the last card.
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    _spaceScanning = false;
                    if (_spaceStatusTb != null) _spaceStatusTb.Text = T("Scan complete.", "สแกนครบทุกไดรฟ์แล้ว");
                    SetBottomStatus(T("Space map complete", "วิเคราะห์พื้นที่ครบแล้ว"));
                }));
            });
            th.IsBackground = true;
            th.Name = "ATLAS Clear Space Map";
            th.Start();
        }
    }
}
