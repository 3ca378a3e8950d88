/*
 * Builds the Recycle Bin and Deep Clean views, and runs the Deep Clean scan and the per-target
 * clean. StartDeepScan walks ClearKnowledge.Targets() on a thread-pool thread, resolving and
 * measuring each target's paths. It posts every target it keeps back to the UI thread, where
 * AddDeepRow draws a card and appends a DeepRow to _deepRows. _deepRows is the shared state: the
 * checkboxes, SelectDeepByLevel and UpdateDeepSummary read and write its Selected flags, and
 * BuildDeepCleanView redraws it when the view is rebuilt. CleanOneTarget takes one row, deletes
 * its files and reports the bytes actually freed, measured by remeasuring afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using AtlasPlatform;

namespace DriveClearProWpf
{
    // Recycle Bin and Deep Clean views. "Deep Clean" is the junk finder: it
    // scans the known targets and lets the user clear them in one pass.
    public partial class MainWindow : AtlasApp
    {
        /// <summary>
        /// Builds a static card whose only action opens the shell's Recycle Bin folder; it reads
        /// and writes none of the deep-scan fields.
        /// </summary>
        UIElement BuildRecycleView()
        {
            var p = new StackPanel { Margin = new Thickness(24, 20, 24, 20) };
            p.Children.Add(SectionTitle(T("Recycle Bin", "ถังขยะ Windows")));

            var card = new Border
            {
                Background = B("#111827"), BorderBrush = B("#263244"), BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(10), Padding = new Thickness(28, 22, 28, 22), MaxWidth = 560
            };
            var sp = new StackPanel();
            sp.Children.Add(new TextBlock {
                Text = "\uE74D", FontFamily = new FontFamily("Segoe MDL2 Assets"),
                FontSize = 36, Foreground = B("#f59e0b"), Margin = new Thickness(0, 0, 0, 14)
            });
            sp.Children.Add(new TextBlock {
                Text = T("Windows Recycle Bin", "ถังขยะ Windows"), Foreground = Wx(),
                FontSize = 16, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 8)
            });
            sp.Children.Add(new TextBlock {
                Text = T("Files moved to Recycle Bin during DriveClear operations.", "ไฟล์ที่ถูกย้ายไปถังขยะระหว่างการทำงานของ DriveClear"),
                Foreground = B("#64748b"), FontSize = 12, TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 0, 0, 18)
            });
            var openBtn = RoundedBtn(T("Open Recycle Bin", "เปิดถังขยะ"), "#f59e0b", "#f1f5f9");
            // The shell folder name is handed to Process.Start, and any launch failure is
            // swallowed, so a failed click simply does nothing.
            openBtn.Click += delegate { try { Process.Start("shell:RecycleBinFolder"); } catch { } };
            sp.Children.Add(openBtn);

            card.Child = sp;
            p.Children.Add(card);
            return p;
        }

        // Total bytes currently held by the Recycle Bins of all drives; 0 when unavailable.
        static long RecycleBinBytes()
        {
            try
            {
                var info = new SHQUERYRBINFO();
                // cbSize must hold the structure's size before the call. A null root asks for
                // every drive at once, and any nonzero result falls through to 0, so an empty bin
                // and a failed query look the same to callers.
                info.cbSize = Marshal.SizeOf(typeof(SHQUERYRBINFO));
                if (SHQueryRecycleBin(null, ref info) == 0)
                    return info.i64Size;
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// Checks the current Windows identity against the built-in Administrators role; any
        /// exception during the check yields false.
        /// </summary>
        static bool IsAdminNow()
        {
            try
            {
                var id = System.Security.Principal.WindowsIdentity.GetCurrent();
                var pr = new System.Security.Principal.WindowsPrincipal(id);
                return pr.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
            }
            catch { return false; }
        }

        /// <summary>
        /// Maps a target's group key to a localized heading; an unknown key is returned unchanged,
        /// so a group "games" would show as "games".
        /// </summary>
        string DeepGroupTitle(string group)
        {
            if (group == "windows") return T("Windows system junk", "ขยะของ Windows");
            if (group == "system-cmd") return T("Needs a Windows command", "ต้องสั่งด้วยคำสั่ง Windows");
            if (group == "browser") return T("Browsers", "เบราว์เซอร์");
            if (group == "app") return T("Apps", "แอปที่ใช้ประจำ");
            if (group == "dev") return T("Developer tools", "เครื่องมือนักพัฒนา");
            return group;
        }

        /// <summary>
        /// Text for a row's size column. The scan never measures winsxs or restore-points, so their
        /// Bytes stay 0 and they get fixed wording instead; any other zero-byte row, such as a kept
        /// level-3 command item, shows a dash.
        /// </summary>
        string DeepSizeText(DeepRow r)
        {
            if (r.Bytes > 0) return FmtBytes(r.Bytes);
            if (r.Target.Id == "winsxs") return T("~2-8 GB (estimate)", "ประมาณ 2-8 GB");
            if (r.Target.Id == "restore-points") return T("needs admin to measure", "ต้องสิทธิ์แอดมินจึงวัดได้");
            return "-";
        }

        /// <summary>
        /// Each call creates fresh controls and stores them in _deepSummaryTb, _deepProgressTb,
        /// _deepHintHost and _deepList; the scan callbacks and summary updates always write into
        /// whichever view was built last.
        /// </summary>
        UIElement BuildDeepCleanView()
        {
            var scroll = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Padding = new Thickness(22, 18, 22, 18)
            };
            var p = new StackPanel();
            scroll.Content = p;

            p.Children.Add(SectionTitle(T("Deep Clean", "ล้างลึก")));

            var explain = new Border
            {
                Background = BgCard(), BorderBrush = BgBdr(), BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(12), Padding = new Thickness(18, 15, 18, 15),
                Margin = new Thickness(0, 0, 0, 14)
            };
            var explainSp = new StackPanel();
            explainSp.Children.Add(new TextBlock {
                Text = T("ATLAS checks every item against its knowledge base and tells you exactly what it is and whether it can go.",
                         "ATLAS ตรวจทุกรายการกับฐานความรู้ แล้วบอกตรงๆ ว่ามันคืออะไร และลบได้หรือไม่"),
                Foreground = TxSub(), FontSize = 12, TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 0, 0, 12), LineHeight = 19
            });
            var leg = new WrapPanel();
            // One legend chip per verdict level, 0 through 3, using the same ClearKnowledge
            // colour, icon and label as the row badges.
            for (int v = 0; v <= 3; v++)
            {
                var chip = new Border
                {
                    Background = BD(ClearKnowledge.VerdictColor(v)), CornerRadius = new CornerRadius(8),
                    Padding = new Thickness(10, 4, 12, 5), Margin = new Thickness(0, 0, 8, 6)
                };
                var cs = new StackPanel { Orientation = Orientation.Horizontal };
                cs.Children.Add(new TextBlock {
                    Text = ClearKnowledge.VerdictIcon(v), FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    FontSize = 11, Foreground = Brushes.White, Margin = new Thickness(0, 1, 6, 0)
                });
                cs.Children.Add(new TextBlock {
                    Text = ClearKnowledge.VerdictLabel(v, _lang == "TH"), Foreground = Brushes.White,
                    FontSize = 11, FontWeight = FontWeights.SemiBold
                });
                chip.Child = cs;
                leg.Children.Add(chip);
            }
            explainSp.Children.Add(leg);
            explain.Child = explainSp;
            p.Children.Add(explain);

            var actions = new WrapPanel { Margin = new Thickness(0, 0, 0, 12) };
            var scanBtn = RoundedBtn(T("Scan whole PC", "สแกนทั้งเครื่อง"), "#7c3aed", "#f1f5f9");
            // Scanning runs in the background; StartDeepScan ignores clicks while a scan is still
            // in progress.
            scanBtn.Click += delegate { StartDeepScan(); };
            var safeBtn = RoundedBtn(T("Tick safe only", "เลือกเฉพาะที่ปลอดภัย"), "#0ea5e9", "#f1f5f9");
            safeBtn.Click += delegate { SelectDeepByLevel(0); };
            _deepCleanBtn = RoundedBtn(T("Clean selected", "ล้างที่เลือกทันที"), "#ef4444", "#f1f5f9");
            _deepCleanBtn.Click += delegate { RunDeepClean(); };
            actions.Children.Add(scanBtn);
            actions.Children.Add(safeBtn);
            actions.Children.Add(_deepCleanBtn);
            p.Children.Add(actions);

            _deepSummaryTb = new TextBlock
            {
                Foreground = B("#22c55e"), FontSize = 13, FontWeight = FontWeights.SemiBold,
                Margin = new Thickness(0, 0, 0, 4), TextWrapping = TextWrapping.Wrap
            };
            _deepProgressTb = new TextBlock
            {
                Foreground = TxSub(), FontSize = 11, Margin = new Thickness(0, 0, 0, 12),
                TextWrapping = TextWrapping.Wrap
            };
            p.Children.Add(_deepSummaryTb);
            p.Children.Add(_deepProgressTb);

            _deepHintHost = new StackPanel();
            p.Children.Add(_deepHintHost);

            _deepList = new StackPanel();
            p.Children.Add(_deepList);

            // Rebuild the rows a previous trip to another tab already found —
            // the scan is never redone just to switch views. The cache is
            // dropped after every rescan so fresh findings show up.
            if (_deepScanned && _deepRows.Count > 0)
            {
                // A copy is needed because AddDeepRow appends to _deepRows again. Clearing the
                // list and resetting _deepLastGroup makes the group headers reappear, and passing
                // the saved Selected flag keeps ticks, except on level-2 rows, which AddDeepRow
                // forces off.
                var prev = new List<DeepRow>(_deepRows);
                _deepRows.Clear();
                _deepLastGroup = "";
                foreach (var r in prev) AddDeepRow(r.Target, r.Paths, r.Bytes, r.Selected);
                UpdateDeepSummary();
            }
            else
            {
                // Nothing scanned yet, or the last scan found nothing, so only the prompt is
                // shown.
                _deepProgressTb.Text = T("Press Scan whole PC to find every junk pocket Windows hides.",
                                         "กด สแกนทั้งเครื่อง เพื่อค้นขยะทุกจุดที่ Windows ซ่อนไว้");
            }
            return scroll;
        }

        /// <summary>
        /// Selection is exclusive: rows of the given level are ticked and all others unticked.
        /// Changing IsChecked fires the row's Checked or Unchecked handler, which also sets
        /// Selected and refreshes the summary. The final call covers rows whose box did not change.
        /// </summary>
        void SelectDeepByLevel(int level)
        {
            foreach (var r in _deepRows)
            {
                bool on = (r.Target.Level == level);
                r.Selected = on;
                if (r.Box != null) r.Box.IsChecked = on;
            }
            UpdateDeepSummary();
        }

        /// <summary>
        /// Sums every row and the selected rows. For example, rows of 200 MB and 1.5 GB both ticked
        /// plus an unticked 300 MB row give "Found 2 GB · selected 2 group(s) = 1.7 GB". selGroups
        /// counts selected rows, including zero-byte ones.
        /// </summary>
        void UpdateDeepSummary()
        {
            if (_deepSummaryTb == null) return;
            long sel = 0;
            int selGroups = 0;
            long all = 0;
            foreach (var r in _deepRows)
            {
                all += r.Bytes;
                if (r.Selected) { sel += r.Bytes; selGroups++; }
            }
            _deepSummaryTb.Text = T("Found ", "พบขยะรวม ") + FmtBytes(all) +
                                  T(" · selected ", " · เลือกไว้ ") + selGroups + T(" group(s) = ", " กลุ่ม = ") + FmtBytes(sel);
            MaybeShowBackupHint(sel);
        }

        // Suggests a backup before a large clean when none was made in the last week.
        void MaybeShowBackupHint(long selectedBytes)
        {
            // At most one hint per host. The host is recreated with each view, so a rebuilt view
            // can show it again.
            if (_deepHintHost == null || _deepHintHost.Children.Count > 0) return;
            if (selectedBytes < 1024L * 1024 * 1024) return; // under 1 GB — not worth the interruption
            // -1 stands for no usable backup record: the value is missing, blank, unparsable, or
            // reading it threw.
            int days = -1;
            try
            {
                // Whole calendar days between the stored date and today. A backup two days ago
                // gives 2 and the hint is skipped, while nine days ago gives "last backup was 9
                // days ago". A future date gives a negative count and takes the no-record wording.
                string last = AtlasAI.RecallFrom("autobackup-pro", "lastBackup");
                DateTime dt;
                if (!string.IsNullOrWhiteSpace(last) && DateTime.TryParse(last, out dt))
                    days = (int)(DateTime.Now.Date - dt.Date).TotalDays;
            }
            catch { }
            if (days >= 0 && days <= 7) return; // a recent backup already exists

            var hint = BuildCompanionHint("clear.backup-before-clean",
                T("About to remove ", "กำลังจะลบ ") + FmtBytes(selectedBytes) +
                (days < 0
                    ? T(" with no backup on record", " โดยยังไม่พบประวัติการสำรองข้อมูล")
                    : T(" · last backup was ", " · สำรองข้อมูลล่าสุด ") + days + T(" days ago", " วันที่แล้ว")),
                T("Every item here is checked and reversible-labelled, but a recent backup is the only thing that brings a file back if you change your mind later.",
                  "ทุกบรรทัดที่นี่ตรวจแล้วและมีป้ายบอกความปลอดภัย แต่สิ่งเดียวที่เอาไฟล์กลับมาได้ถ้าเปลี่ยนใจทีหลัง คือ backup ล่าสุด"),
                "ATLAS Backup", "AutoBackupPro.exe", "https://downloads.example/backup", "#0ea5e9");
            // When BuildCompanionHint returns null, the host stays empty, so a later summary
            // update can try again.
            if (hint != null) _deepHintHost.Children.Add(hint);
        }

        // ===== Scan =====

        void StartDeepScan()
        {
            // Guards against overlapping scans; the flag is cleared only by the final UI-thread
            // callback below.
            if (_deepScanning) return;
            _deepScanning = true;
            // The old rows, group tracker and cards are reset before work is queued, so the list
            // only ever shows this scan's findings.
            _deepRows.Clear();
            _deepLastGroup = "";
            if (_deepList != null) _deepList.Children.Clear();
            if (_deepProgressTb != null) _deepProgressTb.Text = T("Scanning...", "กำลังสแกน...");

            // The target list is fetched on the UI thread, and the worker closure captures it.
            var targets = ClearKnowledge.Targets();
            System.Threading.ThreadPool.QueueUserWorkItem(delegate
            {
                foreach (var t in targets)
                {
                    var paths = new List<string>();
                    long total = 0;
                    try
                    {
                        foreach (var raw in t.Paths)
                        {
                            foreach (var resolved in ClearKnowledge.ResolvePaths(raw))
                            {
                                paths.Add(resolved);
                                // These three targets are not sized by walking their paths;
                                // recycle-bin gets its size from the shell query just below, and
                                // the other two stay at 0.
                                if (t.Id != "winsxs" && t.Id != "restore-points" && t.Id != "recycle-bin")
                                    total += ClearKnowledge.MeasureSize(resolved);
                            }
                        }
                        if (t.Id == "recycle-bin") total = RecycleBinBytes();
                    }
                    catch { }
                    // A target with no resolved path is dropped. One with a zero or failed size is
                    // dropped too, unless it is level 3, so command-based items are listed even at
                    // 0 bytes.
                    if (paths.Count == 0) continue;
                    if (total <= 0 && t.Level != 3) continue;

                    // Controls may only be touched on the dispatcher thread, so each finding is
                    // posted there. t, paths and total are fresh per iteration, so each post sees
                    // its own target. Level-0 items arrive already ticked.
                    Dispatcher.BeginInvoke(new Action(delegate {
                        if (_deepProgressTb != null)
                            _deepProgressTb.Text = T("Checking: ", "กำลังตรวจ: ") + (_lang == "TH" ? t.TitleTh : t.TitleEn);
                        AddDeepRow(t, paths, total, t.Level == 0);   // green preselects
                        UpdateDeepSummary();
                    }));
                }

                // Queued after every per-target post at the same priority, so it runs once all
                // rows have been added.
                Dispatcher.BeginInvoke(new Action(delegate {
                    _deepScanning = false;
                    _deepScanned = true;
                    if (_deepProgressTb != null)
                        _deepProgressTb.Text = _deepRows.Count == 0
                            ? T("No junk found — this PC is already clean.", "ไม่พบขยะที่ล้างได้ เครื่องนี้สะอาดอยู่แล้ว")
                            : T("Scan complete. Green items are ticked for you — press Clean selected.",
                                "สแกนเสร็จ · รายการสีเขียวถูกติ๊กให้แล้ว กด ล้างที่เลือกทันที ได้เลย");
                    UpdateDeepSummary();

                    // Findings for ATLAS chat, summed from the rows actually shown.
                    long all = 0;
                    // The remembered total is re-summed from the rows, so dropped targets do not
                    // count.
                    foreach (var r in _deepRows) all += r.Bytes;
                    try
                    {
                        // Records the total and scan time for other parts of the app; any failure
                        // to store them is ignored.
                        AtlasAI.Remember("lastDeepScanTotal", FmtBytes(all));
                        AtlasAI.Remember("lastDeepScanAt", DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
                    }
                    catch { }
                    _dashCache = null;   // force a fresh dashboard view
                    SetBottomStatus(T("Deep scan complete", "สแกนลึกเสร็จแล้ว") + " · " + FmtBytes(all));
                }));
            });
        }

        // ===== Rows =====

        void AddDeepRow(ClearTarget t, List<string> paths, long bytes, bool preselect)
        {
            // Without a list host, nothing is drawn and the row is not recorded either. Rows
            // arrive in target order.
            if (_deepList == null) return;
            bool th = _lang == "TH";

            // Group header — emitted once per consecutive group run.
            if (t.Group != _deepLastGroup)
            {
                // A header is emitted whenever the group differs from the previous row's group, so
                // a group whose targets are not adjacent gets a second header.
                _deepLastGroup = t.Group;
                _deepList.Children.Add(new TextBlock {
                    Text = DeepGroupTitle(t.Group), Foreground = TxSub(),
                    FontSize = 11, FontWeight = FontWeights.Bold, Margin = new Thickness(2, 14, 0, 8)
                });
            }

            // Level-2 targets are never selected, whatever preselect says.
            var row = new DeepRow { Target = t, Paths = paths, Bytes = bytes, Selected = preselect && t.Level != 2 };
            string color = ClearKnowledge.VerdictColor(t.Level);

            var brd = new Border
            {
                Background = BgCard(), BorderBrush = BgBdr(), BorderThickness = new Thickness(4, 1, 1, 1),
                CornerRadius = new CornerRadius(10), Padding = new Thickness(16, 13, 16, 13),
                Margin = new Thickness(0, 0, 0, 8)
            };
            // The thick left border carries the verdict colour, replacing the neutral brush set
            // above.
            brd.BorderBrush = BD(color);
            var grid = new Grid();
            // Three columns: a fixed 34-pixel checkbox, the stretching description, and the size
            // column sized to its text.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(34) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var cb = new CheckBox
            {
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, 3, 0, 0),
                IsChecked = row.Selected
            };
            // Level-2 boxes are disabled, so the user cannot tick them.
            if (t.Level == 2) { cb.IsEnabled = false; cb.IsChecked = false; row.Selected = false; }
            // The handlers capture this row, keeping Selected in step with the box and the summary
            // current on every change.
            cb.Checked += delegate { row.Selected = true; UpdateDeepSummary(); };
            cb.Unchecked += delegate { row.Selected = false; UpdateDeepSummary(); };
            row.Box = cb;
            Grid.SetColumn(cb, 0);
            grid.Children.Add(cb);

            var infoSp = new StackPanel();
            infoSp.Children.Add(new TextBlock {
                Text = th ? t.TitleTh : t.TitleEn, Foreground = TxMain(),
                FontSize = 14, FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap
            });

            // Verdict line: colour-coded icon + label, then caution/close-app tags
            var badgeLine = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 6, 0, 6) };
            badgeLine.Children.Add(new TextBlock {
                Text = ClearKnowledge.VerdictIcon(t.Level), FontFamily = new FontFamily("Segoe MDL2 Assets"),
                FontSize = 11, Foreground = BD(color), Margin = new Thickness(0, 1, 6, 0)
            });
            badgeLine.Children.Add(new TextBlock {
                Text = ClearKnowledge.VerdictLabel(t.Level, th), Foreground = BD(color),
                FontSize = 12, FontWeight = FontWeights.SemiBold
            });
            if (t.NeedsAdmin)
                badgeLine.Children.Add(new TextBlock {
                    Text = T("  · needs admin", "  · ต้องสิทธิ์แอดมิน"), Foreground = B("#f59e0b"),
                    FontSize = 11, Margin = new Thickness(4, 1, 0, 0)
                });
            if (!string.IsNullOrEmpty(t.CloseAppTh))
            {
                string closeTag = th ? "  · " + t.CloseAppTh : "";
                if (closeTag.Length > 0)
                    badgeLine.Children.Add(new TextBlock {
                        Text = closeTag, Foreground = B("#f59e0b"), FontSize = 11, Margin = new Thickness(4, 1, 0, 0)
                    });
            }
            infoSp.Children.Add(badgeLine);

            infoSp.Children.Add(new TextBlock {
                Text = T("What it is: ", "คืออะไร: ") + (th ? t.WhatTh : t.WhatEn), Foreground = TxSub(),
                FontSize = 12, TextWrapping = TextWrapping.Wrap, LineHeight = 18
            });
            infoSp.Children.Add(new TextBlock {
                Text = T("After cleaning: ", "ล้างแล้วเป็นยังไง: ") + (th ? t.EffectTh : t.EffectEn), Foreground = TxSub(),
                FontSize = 12, TextWrapping = TextWrapping.Wrap, LineHeight = 18, Margin = new Thickness(0, 4, 0, 0)
            });
            // Level-3 items show the exact command and its arguments, plus the undo command when
            // one is defined.
            if (t.Level == 3 && !string.IsNullOrEmpty(t.Cmd))
                infoSp.Children.Add(new TextBlock {
                    Text = T("Command: ", "คำสั่งที่ ATLAS จะสั่งให้: ") + t.Cmd + " " + t.CmdArgs +
                           (string.IsNullOrEmpty(t.CmdUndo) ? "" : T("   (undo: ", "   (ย้อนกลับ: ") + t.CmdUndo + ")"),
                    Foreground = B("#8b5cf6"), FontSize = 11, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 5, 0, 0)
                });
            // Shows the first path plus a count of the rest; four resolved paths show the first
            // followed by "(+3 more locations)".
            if (paths.Count > 0)
                infoSp.Children.Add(new TextBlock {
                    Text = paths[0] + (paths.Count > 1 ? T(" (+", " (+") + (paths.Count - 1) + T(" more locations)", " จุด)") : ""),
                    Foreground = B("#64748b"), FontSize = 10, TextTrimming = TextTrimming.CharacterEllipsis,
                    Margin = new Thickness(0, 5, 0, 0)
                });
            Grid.SetColumn(infoSp, 1);
            grid.Children.Add(infoSp);

            // The size block is kept on the row as SizeTb, so later code can update that row's
            // figure in place.
            row.SizeTb = new TextBlock
            {
                Text = DeepSizeText(row), Foreground = TxMain(), FontSize = 15, FontWeight = FontWeights.Bold,
                VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(12, 1, 0, 0)
            };
            Grid.SetColumn(row.SizeTb, 2);
            grid.Children.Add(row.SizeTb);

            brd.Child = grid;
            _deepList.Children.Add(brd);
            // The row joins _deepRows only after its card is in the list, so list and rows stay in
            // the same order.
            _deepRows.Add(row);
        }

        // ===== Cleaning =====

        long CleanOneTarget(DeepRow r)
        {
            // The starting figure is the scan-time size, so a level-3 or unmeasured row starts at
            // 0.
            long freed = r.Bytes;
            ClearTarget t = r.Target;

            if (t.Id == "recycle-bin")
            {
                // Any nonzero result or exception reports nothing freed. On success, the scan-time
                // size is returned without remeasuring.
                try { if (SHEmptyRecycleBin(IntPtr.Zero, null, 7) != 0) return 0; } catch { return 0; }
                return freed;
            }

            foreach (var path in r.Paths)
            {
                try
                {
                    // ContentsOnly empties the folder but leaves the folder itself in place; a
                    // folder that no longer exists is skipped.
                    if (t.ContentsOnly)
                    {
                        if (!Directory.Exists(path)) continue;
                        if (!string.IsNullOrEmpty(t.FileMask))
                        {
                            // Only files matching the mask — other folders are never touched
                            foreach (var f in Directory.GetFiles(path, t.FileMask))
                            {
                                // Attributes are reset first so read-only files can be deleted; a
                                // file that still fails is skipped and the rest continue.
                                try { File.SetAttributes(f, FileAttributes.Normal); File.Delete(f); } catch { }
                            }
                            continue;
                        }
                        foreach (var f in Directory.GetFiles(path))
                        {
                            try { File.SetAttributes(f, FileAttributes.Normal); File.Delete(f); } catch { }
                        }
                        // Subfolders that are reparse points are skipped, so a recursive delete
                        // never runs through a linked folder into its target.
                        foreach (var d in Directory.GetDirectories(path))
                        {
                            try
                            {
                                var attr = File.GetAttributes(d);
                                if ((attr & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint) continue;
                                Directory.Delete(d, true);
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        // Without ContentsOnly, the path itself is removed, whether it is a single
                        // file or a whole directory tree.
                        if (File.Exists(path))
                        {
                            try { File.SetAttributes(path, FileAttributes.Normal); } catch { }
                            File.Delete(path);
                        }
                        else if (Directory.Exists(path)) Directory.Delete(path, true);
                    }
                }
                catch { }
            }

            // Remeasures whatever is left and reports the difference. For a row scanned at 800 MB
            // with 150 MB of locked files remaining, the result is 650 MB; if the leftovers have
            // grown past the scan figure, the result is clamped to 0.
            long after = 0;
            foreach (var path in r.Paths) { try { after += ClearKnowledge.MeasureSize(path); } catch { } }
            long actualFreed = freed - after;
            return actualFreed > 0 ? actualFreed : 0;
        }
    }
}
