/*
 * Builds the drive space cards, deletes whole-PC image backup sets, moves selected files off the
 * system drive, and builds the Folders page. AddSpaceCard shows how much of Windows' "used" figure
 * a scan could not count, then lists each hidden storage spot that exists. Its per-set buttons
 * call DeleteImageBackupSet, which runs an elevated PowerShell script and starts a new space scan
 * once the folder is gone. MoveSelectedToOtherDrive copies each file to the fixed drive with the
 * most free space, verifies the copy, deletes the original and appends a JSON record. The worker
 * thread hands its results back to the UI thread, which updates the shared items list,
 * resultSummaryTb and _dashCache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using AtlasPlatform;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace DriveClearProWpf
{
    public partial class MainWindow : AtlasApp
    {
        /// <summary>
        /// Appends one card per drive to _spaceList and does nothing while that panel is null.
        /// Worked example: used 200 GB and scanned 150 GB give notSeen 50 GB and pct 25, which is
        /// shown as "25%" in red.
        /// </summary>
        void AddSpaceCard(string root, long total, long used, long scanned, long files,
                          int denied, List<HiddenSpot> spots)
        {
            if (_spaceList == null) return;
            bool th = _lang == "TH";
            // If the scan counted more than Windows reports as used, the gap is shown as 0 instead
            // of a negative size.
            long notSeen = used - scanned; if (notSeen < 0) notSeen = 0;
            // When used is 0 the percentage is set to 0, which avoids dividing by zero.
            double pct = used > 0 ? (notSeen * 100.0) / used : 0;

            var card = new Border
            {
                Background = BgCard(), BorderBrush = BgBdr(), BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(12), Padding = new Thickness(18, 15, 18, 15),
                Margin = new Thickness(0, 0, 0, 12), Effect = CardShadow(false)
            };
            var sp = new StackPanel();
            card.Child = sp;

            sp.Children.Add(new TextBlock
            {
                Text = T("Drive ", "ไดรฟ์ ") + root, Foreground = TxMain(), FontSize = 16, FontWeight = FontWeights.Bold,
                Margin = new Thickness(0, 0, 0, 8)
            });

            // Each entry is a label/value pair, and the loop below renders it as a fixed 210-pixel
            // label column beside a star-sized value column.
            string[][] rows = new string[][] {
                new string[] { T("Capacity","ความจุ"), FmtBytes(total) },
                new string[] { T("Windows says used","Windows บอกว่าใช้ไป"), FmtBytes(used) },
                new string[] { T("ATLAS could count","ATLAS นับไฟล์ได้"), FmtBytes(scanned) + "  (" + files.ToString("N0") + T(" files"," ไฟล์") + ")" }
            };
            foreach (string[] rr in rows)
            {
                Grid g = new Grid { Margin = new Thickness(0, 0, 0, 3) };
                g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(210) });
                g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                var l = new TextBlock { Text = rr[0], Foreground = TxSub(), FontSize = 12 };
                var v = new TextBlock { Text = rr[1], Foreground = TxMain(), FontSize = 12, FontWeight = FontWeights.SemiBold };
                Grid.SetColumn(v, 1);
                g.Children.Add(l); g.Children.Add(v);
                sp.Children.Add(g);
            }

            // The thresholds apply to the unrounded pct: 20 and above is red, 5 up to 20 is amber,
            // and anything lower is green. For example, 4.6 stays green even though "F0" displays
            // it as "5%".
            string hcol = pct >= 20 ? "#ef4444" : (pct >= 5 ? "#f59e0b" : "#22c55e");
            Border hbar = new Border
            {
                Background = Ba(hcol, 28), BorderBrush = BD(hcol), BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(8), Padding = new Thickness(12, 9, 12, 9), Margin = new Thickness(0, 8, 0, 10)
            };
            StackPanel hs = new StackPanel();
            hs.Children.Add(new TextBlock
            {
                Text = T("Hidden from a normal scan: ", "พื้นที่ที่การสแกนปกติมองไม่เห็น: ") + FmtBytes(notSeen)
                     + "  (" + pct.ToString("F0") + "%)",
                Foreground = BD(hcol), FontSize = 14, FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap
            });
            // The permission-denied line appears only when at least one folder could not be
            // opened.
            if (denied > 0)
                hs.Children.Add(new TextBlock
                {
                    Text = T("Folders ATLAS was not allowed to open: ", "โฟลเดอร์ที่เปิดดูไม่ได้เพราะสิทธิ์: ") + denied,
                    Foreground = TxSub(), FontSize = 11, Margin = new Thickness(0, 4, 0, 0)
                });
            hbar.Child = hs;
            sp.Children.Add(hbar);

            // The card is added to _spaceList before this early return, so a drive with no
            // existing spots still gets its card with the single "none found" line.
            bool any = false;
            foreach (var s in spots) if (s.Exists) any = true;
            if (!any)
            {
                sp.Children.Add(new TextBlock
                {
                    Text = T("No known hidden storage areas on this drive.", "ไม่พบแหล่งซ่อนพื้นที่ที่รู้จักบนไดรฟ์นี้"),
                    Foreground = TxSub(), FontSize = 12
                });
                _spaceList.Children.Add(card);
                return;
            }
            foreach (var s in spots)
            {
                // Spots that do not exist on this drive are skipped, so they get neither a row nor
                // their backup sets.
                if (!s.Exists) continue;
                Border row = new Border
                {
                    BorderBrush = BgBdr(), BorderThickness = new Thickness(0, 0, 0, 1), Padding = new Thickness(0, 8, 0, 8)
                };
                Grid rg = new Grid();
                rg.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                rg.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                var left = new StackPanel();
                left.Children.Add(new TextBlock
                {
                    Text = th ? s.TitleTh : s.TitleEn, Foreground = TxMain(), FontSize = 13,
                    FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap
                });
                left.Children.Add(new TextBlock
                {
                    Text = th ? s.WhatTh : s.WhatEn, Foreground = TxSub(), FontSize = 11,
                    TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 3, 0, 0), LineHeight = 17
                });
                left.Children.Add(new TextBlock
                {
                    Text = T("What to do: ", "ทำยังไง: ") + (th ? s.HowTh : s.HowEn),
                    Foreground = B("#38bdf8"), FontSize = 11, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 3, 0, 0)
                });
                left.Children.Add(new TextBlock
                {
                    Text = s.Path, Foreground = B("#64748b"), FontSize = 10,
                    Margin = new Thickness(0, 3, 0, 0), TextTrimming = TextTrimming.CharacterEllipsis
                });
                rg.Children.Add(left);
                // A negative Bytes value is read as "size unknown without admin rights" and is
                // shown as an amber label instead of a size.
                var right = new TextBlock
                {
                    Text = s.Bytes < 0 ? T("admin only", "ต้องสิทธิ์แอดมิน") : FmtBytes(s.Bytes),
                    Foreground = s.Bytes < 0 ? B("#f59e0b") : TxMain(),
                    FontSize = 13, FontWeight = FontWeights.Bold, VerticalAlignment = VerticalAlignment.Top,
                    Margin = new Thickness(12,0,0,0)
                };
                Grid.SetColumn(right, 1);
                rg.Children.Add(right);
                row.Child = rg;
                sp.Children.Add(row);

                // Backup sets are listed only under image-backup spots that have at least one set.
                // Each set is a string array read as [0] name, [1] date and [2] folder path.
                if (s.IsImageBackup && s.Sets.Count > 0)
                {
                    sp.Children.Add(new TextBlock
                    {
                        Text = T("Backup sets stored here (", "ชุดสำรองที่เก็บอยู่ (") + s.Sets.Count + T(" set(s)):", " ชุด):"),
                        Foreground = TxSub(), FontSize = 11, Margin = new Thickness(14, 8, 0, 4)
                    });
                    foreach (string[] ss in s.Sets)
                    {
                        string setName = ss[0]; string setDate = ss[1]; string setPath = ss[2];
                        Grid setRow = new Grid { Margin = new Thickness(14, 0, 0, 5) };
                        setRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                        setRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                        TextBlock setLbl = new TextBlock
                        {
                            Foreground = TxMain(), FontSize = 12, VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap
                        };
                        setLbl.Inlines.Add(new Run(setName) { FontWeight = FontWeights.SemiBold });
                        setLbl.Inlines.Add(new Run("   " + setDate) { Foreground = B("#64748b") });
                        setRow.Children.Add(setLbl);
                        Button setDel = RoundedBtn(T("Delete this set","ลบชุดนี้"), "#ef4444", "#f1f5f9");
                        setDel.Height = 26; setDel.MinWidth = 90; setDel.FontSize = 11;
                        // setName, setDate and setPath are declared inside the loop body, so each
                        // button's lambda captures its own set and not the last one in the list.
                        setDel.Click += (_, __) => DeleteImageBackupSet(setName, setDate, setPath);
                        Grid.SetColumn(setDel, 1);
                        setRow.Children.Add(setDel);
                        sp.Children.Add(setRow);
                    }
                }
            }
            _spaceList.Children.Add(card);
        }

        /// <summary>
        /// Deletion runs only after a Yes in the confirmation box. The outcome is decided by
        /// whether the folder still exists afterwards, and the script's return value only
        /// distinguishes between the two failure messages.
        /// </summary>
        void DeleteImageBackupSet(string setName, string setDate, string setPath)
        {
            string msg = T("Delete this whole-PC backup set?", "ลบชุดสำรองทั้งเครื่องชุดนี้?") + "\n\n" +
                         T("Computer: ", "เครื่อง: ") + setName + "\n" + T("Made on: ", "สำรองเมื่อ: ") + setDate + "\n" +
                         setPath + "\n\n" +
                         T("This is a full image of that PC. After deleting it you can no longer restore that computer back to that date. " + "Your normal files on this drive are not affected.", "นี่คือสำเนาทั้งเครื่องของวันนั้น ลบแล้วจะย้อนเครื่องกลับไปวันนั้นไม่ได้อีก " + "ส่วนไฟล์งานปกติในไดรฟ์นี้ไม่ได้รับผลกระทบ") + "\n\n" +
                         T("Windows will ask for administrator permission.", "Windows จะขอสิทธิ์แอดมินก่อนลบ");
            if (MessageBox.Show(msg, T("Confirm delete backup set","ยืนยันลบชุดสำรอง"), MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                return;

            // Every embedded path has each ' doubled, because a quote inside a PowerShell
            // single-quoted string must be written as ''.
            StringBuilder sc = new StringBuilder();
            // With errors silenced, the script always reaches the final Test-Path line, which
            // reports whether the folder survived.
            sc.AppendLine("$ErrorActionPreference = 'SilentlyContinue'");
            sc.AppendLine("Write-Host 'ATLAS Clear - removing Windows image backup set' -ForegroundColor Cyan");
            sc.AppendLine("Write-Host '" + setPath.Replace("'", "''") + "'");
            // The steps run in order: take ownership recursively, grant full control to the
            // built-in Administrators SID, then delete. The ownership step comes first because the
            // owner can change the folder's ACL even when the existing entries deny access.
            sc.AppendLine("takeown /F '" + setPath.Replace("'", "''") + "' /R /D Y | Out-Null");
            sc.AppendLine("icacls '" + setPath.Replace("'", "''") + "' /grant *S-1-5-32-544:F /T /C | Out-Null");
            sc.AppendLine("Remove-Item -LiteralPath '" + setPath.Replace("'", "''") + "' -Recurse -Force");
            sc.AppendLine("if (Test-Path -LiteralPath '" + setPath.Replace("'", "''") + "') { Write-Host 'NOT fully removed' -ForegroundColor Red } else { Write-Host 'Removed.' -ForegroundColor Green }");
            sc.AppendLine("Start-Sleep -Seconds 4");

            // The busy state is cleared right after RunElevatedScript, because its bool result is
            // used on the next lines on this same thread.
            SetBusy(true, T("Removing backup set...","กำลังลบชุดสำรอง..."));
            bool ok = RunElevatedScript(sc.ToString());
            SetBusy(false, "");

            bool stillThere = false;
            // If the existence check itself throws, the set is treated as still present, so
            // neither the success message nor a rescan happens.
            try { stillThere = Directory.Exists(setPath); } catch { stillThere = true; }

            // Three outcomes: a missing folder means success; a surviving folder with ok true
            // means partial removal; a surviving folder with ok false means permission was
            // refused.
            string msg2 = stillThere
                ? (ok ? T("Some files could not be removed — try again or use Windows Backup manager.", "ลบได้ไม่หมด ลองอีกครั้งหรือใช้ตัวจัดการสำรองข้อมูลของ Windows")
                      : T("Administrator permission was not granted.", "ไม่ได้รับสิทธิ์แอดมิน"))
                : T("Backup set removed: ", "ลบชุดสำรองแล้ว: ") + setName + " (" + setDate + ")";
            SetTopStatus(msg2, true);
            SetBottomStatus(msg2);
            MessageBox.Show(msg2, "ATLAS Clear™");
            // The dashboard cache is dropped in every case, but the drive is rescanned only when
            // the set was actually removed.
            _dashCache = null;
            if (!stillThere) StartSpaceMapScan();
        }

        /// <summary>
        /// Resolves to LocalApplicationData\DriveClearPro\moved-files.json for the current user.
        /// </summary>
        static string MoveLogPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DriveClearPro", "moved-files.json");
        }
        /// <summary>
        /// Each call appends one serialized JSON object plus a newline. The file is therefore a
        /// sequence of JSON lines, not a single JSON array.
        /// </summary>
        void AppendMoveLog(string from, string to, long bytes)
        {
            // Any failure here is swallowed. The caller logs after the original has already been
            // deleted, so a logging error cannot turn a completed move into a counted failure.
            try
            {
                string p = MoveLogPath();
                Directory.CreateDirectory(Path.GetDirectoryName(p));
                var rec = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(new Dictionary<string, object>
                {
                    { "at", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") },
                    { "from", from },
                    { "to", to },
                    { "bytes", bytes }
                });
                File.AppendAllText(p, rec + Environment.NewLine, Encoding.UTF8);
            }
            catch { }
        }

        /// <summary>
        /// Checks b against the expected size passed in, not against a's actual length. Any
        /// exception returns false, which the caller treats as a bad copy.
        /// </summary>
        static bool SameFileContent(string a, string b, long size)
        {
            // Fast check (size only) for big files, full hash is too slow on terabytes
            try
            {
                FileInfo fb = new FileInfo(b);
                if (!fb.Exists || fb.Length != size) return false;
                // The limit is 536,870,912 bytes, and only sizes strictly above it skip the hash.
                // A file of exactly 512 MiB is still compared with FullHash.
                if (size > 512L * 1024 * 1024) return true;   // big file: size match is accepted
                return FullHash(a) == FullHash(b);
            }
            catch { return false; }
        }

        /// <summary>
        /// Picks the ready fixed drive whose root does not start with "C" and has the most free
        /// space. For example, with D: at 100 GB free and E: at 300 GB free, the result is
        /// E:\ATLAS-Moved. If no drive qualifies, or enumeration throws, it returns "".
        /// </summary>
        string PickMoveTargetDrive()
        {
            try
            {
                DriveInfo best = null;
                foreach (DriveInfo d in DriveInfo.GetDrives())
                {
                    if (d.IsReady && d.DriveType == DriveType.Fixed && !d.RootDirectory.FullName.StartsWith("C", StringComparison.OrdinalIgnoreCase))
                    {
                        if (best == null || d.AvailableFreeSpace > best.AvailableFreeSpace) best = d;
                    }
                }
                if (best != null) return Path.Combine(best.RootDirectory.FullName, "ATLAS-Moved");
            }
            catch { }
            return "";
        }

        /// <summary>
        /// Requires Pro and no running operation. It uses the ticked items, or the current item
        /// when nothing is ticked, then filters, confirms and hands the copying to a background
        /// thread.
        /// </summary>
        void MoveSelectedToOtherDrive()
        {
            if (!RequirePro()) return;
            if (_busyOperation) return;
            List<StorageItem> selected = new List<StorageItem>();
            foreach (StorageItem it in items) if (it.Selected) selected.Add(it);
            if (selected.Count == 0) { StorageItem cur = CurrentItem(); if (cur != null) selected.Add(cur); }
            if (selected.Count == 0)
            {
                MessageBox.Show(T("Tick the files you want to move first.", "ติ๊กเลือกไฟล์ที่ต้องการย้ายก่อน"), "ATLAS Clear™");
                return;
            }

            List<StorageItem> keep = new List<StorageItem>();
            List<StorageItem> work = new List<StorageItem>();
            foreach (StorageItem it in selected)
            {
                // Items with Risk 2 or higher, and protected paths, are set aside. They are only
                // counted in the confirmation text and are never touched.
                if (it.Risk >= 2 || IsProtected(it.Path)) keep.Add(it);
                else work.Add(it);
            }
            if (work.Count == 0)
            {
                MessageBox.Show(T("All selected items are system or application files — moving them would break Windows or the app.", "รายการที่เลือกเป็นไฟล์ระบบหรือไฟล์ตัวโปรแกรมทั้งหมด ย้ายไม่ได้เพราะโปรแกรมจะหาไฟล์ไม่เจอ"), "ATLAS Clear™");
                return;
            }

            string suggested = PickMoveTargetDrive();
            if (string.IsNullOrEmpty(suggested))
            {
                MessageBox.Show(T("No second fixed drive found on this PC.", "ไม่พบไดรฟ์อื่นในเครื่องนี้ที่จะย้ายไปเก็บ"), "ATLAS Clear™");
                return;
            }

            // The total covers only the items that will be moved, so the size shown in the
            // confirmation excludes skipped items.
            long total = 0;
            foreach (var x in work) total += x.SizeBytes;
            string msg = T("Move the selected files to another drive?", "ย้ายไฟล์ที่เลือกไปเก็บที่ไดรฟ์อื่น?") + "\n\n" +
                         T("Destination: ", "ปลายทาง: ") + suggested + "\n" +
                         T("Files: ", "จำนวน: ") + work.Count + T(" file(s)", " ไฟล์") + " · " + FmtBytes(total) + "\n\n" +
                         T("ATLAS copies first, checks the copy is identical, and only then removes the original. " +
                           "The folder structure is kept so you can find them again.", "ATLAS จะคัดลอกไปก่อน ตรวจว่าไฟล์ปลายทางเหมือนต้นฉบับจริง แล้วค่อยลบตัวเดิม " +
                           "โครงสร้างโฟลเดอร์เดิมถูกเก็บไว้ให้หาเจอ");
            if (keep.Count > 0)
                msg += "\n\n" + T("Skipped (system/app files): ", "ข้ามให้อัตโนมัติ (ไฟล์ระบบ/ตัวโปรแกรม): ") + keep.Count + T(" item(s)", " รายการ");

            if (MessageBox.Show(msg, T("Confirm move", "ยืนยันการย้าย"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;

            SetBusy(true, T("Moving files...", "กำลังย้ายไฟล์..."));

            // Each file is handled on its own, so one failure only increments failed and the loop
            // goes on. done collects the items to remove from the list once the loop ends.
            Thread th = new Thread(() =>
            {
                int moved = 0, failed = 0;
                long freed = 0;
                List<StorageItem> done = new List<StorageItem>();

                foreach (StorageItem it in work)
                {
                    try
                    {
                        // A file that no longer exists is counted as failed, not silently skipped.
                        if (!File.Exists(it.Path)) { failed++; continue; }
                        // The path root is stripped so the folder structure is kept under the
                        // target. C:\Users\a\x.iso becomes Users\a\x.iso, which gives
                        // E:\ATLAS-Moved\Users\a\x.iso.
                        string rel = it.Path;
                        try
                        {
                            string source = Path.GetPathRoot(it.Path);
                            if (!string.IsNullOrEmpty(source)) rel = it.Path.Substring(source.Length);
                        }
                        catch { }
                        string target = Path.Combine(suggested, rel);

                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        // Name clash handling: if x.iso exists, the code tries "x (2).iso", then
                        // "x (3).iso", and so on until a free name is found.
                        if (File.Exists(target))
                        {
                            string dir = Path.GetDirectoryName(target);
                            string baseName = Path.GetFileNameWithoutExtension(target);
                            string ext = Path.GetExtension(target);
                            int n = 2;
                            while (File.Exists(Path.Combine(dir, baseName + " (" + n + ")" + ext))) n++;
                            target = Path.Combine(dir, baseName + " (" + n + ")" + ext);
                        }

                        // Overwrite is off, so a target created between the check and the copy
                        // makes File.Copy throw, and the file counts as failed.
                        File.Copy(it.Path, target, false);
                        // On a mismatch only the new copy is deleted. The original stays where it
                        // was.
                        if (!SameFileContent(it.Path, target, it.SizeBytes))
                        {
                            try { File.Delete(target); } catch { }
                            failed++;
                            continue;
                        }
                        // Safe to remove the original now
                        try { File.SetAttributes(it.Path, FileAttributes.Normal); } catch { }
                        // If the original cannot be deleted, the copy is removed so the file does
                        // not end up on both drives. The rethrow lets the outer catch count the
                        // failure.
                        try { File.Delete(it.Path); }
                        catch { try { File.Delete(target); } catch { } throw; }
                        // Logging, freed bytes and done are updated only after the original is
                        // gone, so failed files never appear in the log or the totals.
                        AppendMoveLog(it.Path, target, it.SizeBytes);
                        freed += it.SizeBytes;
                        moved++;
                        done.Add(it);
                    }
                    catch { failed++; }
                }

                // items and the status controls belong to the UI thread, so all list and UI
                // updates go through the Dispatcher once the loop finishes. freed is the sum of
                // SizeBytes for the moved files only.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (StorageItem it in done) items.Remove(it);
                    SetBusy(false, "");
                    UpdateSummary();
                    string sum = T("Moved ", "ย้ายแล้ว ") + moved + T(" file(s)", " ไฟล์") + " · " + T("freed on C: ", "คืนพื้นที่ ") + FmtBytes(freed) +
                                 (failed > 0 ? T(" · failed ", " · ไม่สำเร็จ ") + failed : "");
                    // resultSummaryTb is set by BuildFoldersView, so it is null-checked in case
                    // that page has not been built.
                    if (resultSummaryTb != null) resultSummaryTb.Text = sum;
                    SetTopStatus(sum, true);
                    SetBottomStatus(sum);
                    _dashCache = null;
                    // Failures while storing these two remembered values are ignored, so they
                    // cannot stop the summary dialog.
                    try { AtlasAI.Remember("lastMove", moved + T(" files"," ไฟล์") + " · " + FmtBytes(freed)); AtlasAI.Remember("lastMoveAt", DateTime.Now.ToString("yyyy-MM-dd HH:mm")); } catch {}
                    MessageBox.Show(sum + "\n\n" +
                                    T("Destination: ", "ปลายทาง: ") + suggested + "\n" +
                                    T("A record of every move is kept in: ", "บันทึกรายการย้ายทั้งหมดอยู่ที่: ") + MoveLogPath(), "ATLAS Clear™");
                }));
            });
            // As a background thread, it does not keep the process running if the window closes
            // mid-move.
            th.IsBackground = true;
            th.Name = "ATLAS Clear Move Files";
            th.Start();
        }

        /// <summary>
        /// Lays out a two-row grid: an auto-height command strip above a star-height results grid.
        /// Each call replaces the shared resultSummaryTb and resultsGrid fields that other methods
        /// write into.
        /// </summary>
        UIElement BuildFoldersView()
        {
            Grid page = new Grid();
            page.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            page.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            Border cmdCard = new Border { Background = B("#111827"), BorderBrush = B("#263244"), BorderThickness = new Thickness(0,0,0,1) };
            StackPanel cmds = new StackPanel { Margin = new Thickness(20,14,20,14) };
            cmdCard.Child = cmds;
            Grid.SetRow(cmdCard, 0); page.Children.Add(cmdCard);

            StackPanel row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0,0,0,10) };
            Button analyzeCBtn = RoundedBtn(T("Analyze C:\\","วิเคราะห์ C:\\"), "#0891b2", "#f1f5f9");
            Button userFoldersBtn = RoundedBtn(T("User Folders","โฟลเดอร์ผู้ใช้"), "#0ea5e9", "#f1f5f9");
            Button scanMoreBtn = RoundedBtn(T("Scan More","กวาดต่อ"), "#8b5cf6", "#f1f5f9");
            Button drillDownBtn = RoundedBtn(T("Drill Down","ขยายดู"), "#475569", "#f1f5f9");
            Button openBtn = RoundedBtn(T("Open","เปิด"), "#22c55e", "#f1f5f9");
            Button recycleBtn = RoundedBtn(T("Recycle","ย้ายขยะ"), "#f59e0b", "#f1f5f9");
            Button backBtn = RoundedBtn(T("Back","ย้อนกลับ"), "#334155", "#f1f5f9");
            // "AnalyzeFolders" is the same key later passed to RestorePageResults, so results from
            // this scan are the ones restored when the page is rebuilt.
            analyzeCBtn.Click += (_, __) => StartFolderUsage("C:\\", "AnalyzeFolders", true);
            userFoldersBtn.Click += (_, __) => StartUserFolders();
            scanMoreBtn.Click += (_, __) => ContinueFolderUsage();
            drillDownBtn.Click += (_, __) => StartAnalyzeSelected();
            openBtn.Click += (_, __) => OpenSelected();
            recycleBtn.Click += (_, __) => RecycleSelected();
            backBtn.Click += (_, __) => GoBack();
            row.Children.Add(analyzeCBtn); row.Children.Add(userFoldersBtn); row.Children.Add(scanMoreBtn);
            row.Children.Add(drillDownBtn); row.Children.Add(openBtn); row.Children.Add(recycleBtn); row.Children.Add(backBtn);
            cmds.Children.Add(row);
            // This hint text stays until an analysis or a move writes its own summary into the
            // same TextBlock.
            resultSummaryTb = new TextBlock { Text = T("Choose analysis above. Select a folder row, then use Recycle to remove it safely.", "เลือกวิเคราะห์ด้านบน เลือกแถวโฟลเดอร์ แล้วกด ย้ายขยะ เพื่อลบแบบปลอดภัย"), Foreground = TxSub(), FontSize = 12 };
            cmds.Children.Add(resultSummaryTb);

            // The grid is created before RestorePageResults, so restored rows have a grid to fill.
            resultsGrid = BuildDarkGrid();
            Grid.SetRow(resultsGrid, 1);
            page.Children.Add(resultsGrid);

            // Restore the last results for this page
            RestorePageResults("Folders", "AnalyzeFolders", "");

            // The busy overlay is attached after all content has been added to the page.
            AttachBusyOverlay(page);
            return page;
        }
    }
}
