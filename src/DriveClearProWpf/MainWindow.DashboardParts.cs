/*
 * Builds the dashboard's live pieces for the main window: a background estimate of reclaimable
 * space, a recent-activity list, a cached preview of the largest user folders, and per-drive usage
 * cards, along with the small card and row builders they share. Slow measuring runs on background
 * threads, and the results are posted back to the UI thread with Dispatcher.BeginInvoke. Before
 * touching a panel, each callback compares the captured element with the current dashboard field,
 * so a rebuilt dashboard never receives stale rows. Values stored through AtlasAI.Remember are
 * read back with AtlasAI.Recall; the deep-scan total and time written by the estimate also feed
 * the activity list and the six-hour freshness check.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Threading;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using Forms = System.Windows.Forms;
using AtlasPlatform;

namespace DriveClearProWpf
{
    public partial class MainWindow : AtlasApp
    {
        /// <summary>
        /// Recomputes the reclaimable-space figure only when no usable earlier result exists. If
        /// lastDeepScanTotal is set and lastDeepScanAt parses to 5 hours ago, the method returns
        /// and the card keeps its current text. At 7 hours old, or with an empty total, it starts a
        /// fresh background measurement.
        /// </summary>
        private void AutoEstimateReclaimable()
        {
            // The _estimatingReclaimable flag stops a second estimate thread from starting while
            // one is still running; it is cleared only in the dispatched callback below.
            if (_deepScanning || _estimatingReclaimable) return;
            // Captures the TextBlock that exists right now, so the result is written only if the
            // dashboard still shows this same element when the thread finishes.
            var target = _dashReclaimableTb;
            if (target == null) return;

            DateTime lastDeep;
            string lastDeepAtStr = AtlasAI.Recall("lastDeepScanAt");
            bool hasRecent = !string.IsNullOrEmpty(AtlasAI.Recall("lastDeepScanTotal")) &&
                             DateTime.TryParse(lastDeepAtStr, out lastDeep) &&
                             (DateTime.Now - lastDeep).TotalHours < 6;
            if (hasRecent) return; // Card already has it
            // Set on the UI thread before the worker starts. The worker's catch lets the callback
            // always run, so the flag is always reset even if measuring throws.
            _estimatingReclaimable = true;
            target.Text = T("checking...", "กำลังตรวจ...") + "\n" + T("from deep scan", "จากการสแกนลึก");

            var th = new Thread(() =>
            {
                // If a path throws, the loop stops early and whatever was summed so far is still
                // reported as the total.
                long total = 0;
                try
                {
                    foreach (var t in ClearKnowledge.Targets())
                    {
                        // Level 2 targets, and the two ids on the next line, are left out of the
                        // sum.
                        if (t.Level == 2) continue;
                        if (t.Id == "winsxs" || t.Id == "restore-points") continue;
                        // The recycle bin is sized through RecycleBinBytes instead of the target's
                        // own paths.
                        if (t.Id == "recycle-bin") { total += RecycleBinBytes(); continue; }
                        // Each listed path can resolve to several concrete paths, and the size of
                        // each one is added.
                        foreach (var p in t.Paths)
                            foreach (var rp in ClearKnowledge.ResolvePaths(p))
                                total += ClearKnowledge.MeasureSize(rp);
                    }
                }
                catch { }

                // WPF elements and the flag belong to the UI thread, so all result handling is
                // marshalled back through the Dispatcher.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    _estimatingReclaimable = false;
                    // Stores the formatted total and a "yyyy-MM-dd HH:mm" stamp. DateTime.TryParse
                    // reads that stamp back in the freshness check and in ActivityTime. A failed
                    // Remember is ignored so the UI still updates.
                    try { AtlasAI.Remember("lastDeepScanTotal", FmtBytes(total)); AtlasAI.Remember("lastDeepScanAt", DateTime.Now.ToString("yyyy-MM-dd HH:mm")); } catch { }
                    // If the dashboard was rebuilt, the old TextBlock is not updated. The bottom
                    // status line below is updated either way.
                    if (_dashReclaimableTb == target)
                    {
                        target.Text = FmtBytes(total) + "\n" + T("from deep scan", "จากการสแกนลึก");
                    }
                    SetBottomStatus(T("Reclaimable space: ", "พื้นที่ที่ล้างได้: ") + FmtBytes(total));
                }));
            });
            // A background thread does not keep the process alive if the window closes
            // mid-measurement.
            th.IsBackground = true;
            th.Name = "ATLAS Clear Reclaimable Estimate";
            th.Start();
        }

        /* ============================ small UI / utility helpers ============================ */

        private Border DashboardToolCard(string title, string sub, string colorHex, Action action)
        {
            // Builds a clickable tool card tinted from one accent colour. For #38bdf8 in dark
            // mode, the background is ARGB(24, 0x38, 0xbd, 0xf8) and the border uses alpha 130, so
            // the fill stays faint while the outline stays clearly visible.
            var accent = B(colorHex).Color;
            var card = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb((byte)(_isDark ? 24 : 18),
                    accent.R, accent.G, accent.B)),
                BorderBrush = new SolidColorBrush(Color.FromArgb(130, accent.R, accent.G, accent.B)),
                BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(10),
                Padding = new Thickness(14, 11, 14, 11), Margin = new Thickness(3, 0, 3, 0),
                Cursor = Cursors.Hand, Effect = CardShadow(false)
            };
            var grid = new Grid();
            // The star column lets the title and subtitle take all remaining width; the auto
            // column holds the arrow glyph at its natural size.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var leftSp = new StackPanel();
            leftSp.Children.Add(new TextBlock
            {
                Text = title, Foreground = TxMain(), FontSize = 13.0,
                FontWeight = FontWeights.Bold, TextTrimming = TextTrimming.CharacterEllipsis
            });
            leftSp.Children.Add(new TextBlock
            {
                Text = sub, Foreground = TxSub(), FontSize = 10.0,
                Margin = new Thickness(0, 3, 0, 0), TextWrapping = TextWrapping.Wrap, MaxHeight = 32
            });
            grid.Children.Add(leftSp);
            var arrowTb = new TextBlock
            {
                Text = "\uE76C", FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                Foreground = B(colorHex), FontSize = 13.0,
                VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(10, 0, 0, 0)
            };
            Grid.SetColumn(arrowTb, 1);
            grid.Children.Add(arrowTb);
            card.Child = grid;
            // With a null action the card still shows a hand cursor but has no click handler.
            if (action != null)
                card.MouseLeftButtonUp += delegate { action(); };
            return card;
        }

        /// <summary>
        /// Rebuilds the activity list from recalled values. A row is added only when its summary
        /// value is non-empty. Rows are then ordered newest first by parsed time, and at most 5 are
        /// shown. The placeholder row appears only when none of the six kinds has anything stored.
        /// </summary>
        private void FillDashboardActivity()
        {
            if (_dashActivitySp == null) return;
            _dashActivitySp.Children.Clear();

            string lastScan = AtlasAI.Recall("lastScan");
            string lastScanFound = AtlasAI.Recall("lastScanFound");
            string lastLargeScan = AtlasAI.Recall("lastLargeScan");
            string lastAppCacheScan = AtlasAI.Recall("lastAppCacheScan");
            string lastFolderScan = AtlasAI.Recall("lastFolderScan");
            var entries = new List<Tuple<DateTime, Border>>();

            // For the junk scan, the lastScan value serves both as the presence check and as the
            // timestamp shown and sorted on.
            if (!string.IsNullOrEmpty(lastScan))
                entries.Add(Tuple.Create(ActivityTime(lastScan),
                    DashboardActivityRow(T("Junk scan", "สแกนขยะ"), lastScanFound, lastScan, "#38bdf8",
                        delegate { NavigateTo("Scan"); })));
            if (!string.IsNullOrEmpty(lastAppCacheScan))
            {
                // The summary and its timestamp are stored under separate keys; a missing or
                // unparseable time still shows the row but sorts it last.
                string when = AtlasAI.Recall("lastAppCacheScanAt");
                entries.Add(Tuple.Create(ActivityTime(when),
                    DashboardActivityRow(T("App cache scan", "ค้นหาแคชแอป"), lastAppCacheScan, when, "#0ea5e9",
                        delegate { NavigateTo("LargeFiles"); })));
            }
            if (!string.IsNullOrEmpty(lastLargeScan))
            {
                string when = AtlasAI.Recall("lastLargeScanAt");
                entries.Add(Tuple.Create(ActivityTime(when),
                    DashboardActivityRow(T("Large files", "ไฟล์ขนาดใหญ่"), lastLargeScan, when, "#8b5cf6",
                        delegate { NavigateTo("LargeFiles"); })));
            }
            if (!string.IsNullOrEmpty(lastFolderScan))
            {
                string when = AtlasAI.Recall("lastFolderScanAt");
                entries.Add(Tuple.Create(ActivityTime(when),
                    DashboardActivityRow(T("Folder analysis", "วิเคราะห์โฟลเดอร์"), lastFolderScan, when, "#22c55e",
                        delegate { NavigateTo("Folders"); })));
            }
            string lastDeepClean = AtlasAI.Recall("lastDeepClean");
            string lastDeepScan = AtlasAI.Recall("lastDeepScanTotal");
            if (!string.IsNullOrEmpty(lastDeepClean))
                entries.Add(Tuple.Create(ActivityTime(AtlasAI.Recall("lastDeepCleanAt")),
                    DashboardActivityRow(T("Deep clean", "ล้างลึก"), lastDeepClean,
                        AtlasAI.Recall("lastDeepCleanAt"), "#2dd4bf",
                        delegate { NavigateTo("DeepClear"); })));
            // This row shows the total written by AutoEstimateReclaimable as well as by any other
            // writer of lastDeepScanTotal.
            if (!string.IsNullOrEmpty(lastDeepScan))
                entries.Add(Tuple.Create(ActivityTime(AtlasAI.Recall("lastDeepScanAt")),
                    DashboardActivityRow(T("Deep scan", "สแกนลึก"),
                        T("found ", "พบขยะ ") + lastDeepScan,
                        AtlasAI.Recall("lastDeepScanAt"), "#8b5cf6",
                        delegate { NavigateTo("DeepClear"); })));

            // Ties and DateTime.MinValue entries fall to the end. For example, with six stored
            // entries, one of which has an unreadable time, that entry is the one cut by Take(5).
            foreach (var pick in entries.OrderByDescending(x => x.Item1).Take(5))
                _dashActivitySp.Children.Add(pick.Item2);
            if (entries.Count == 0)
                _dashActivitySp.Children.Add(DashboardActivityRow(T("Ready", "พร้อมใช้งาน"),
                    T("Start with Scan Now or App Cache Finder", "เริ่มจาก สแกนทันที หรือ ค้นหาแคชแอป"),
                    "", "#64748b", delegate { NavigateTo("Scan"); }));
        }

        /// <summary>
        /// Turns a stored time string into a sort key. Null, empty or unparseable input returns
        /// DateTime.MinValue, so those rows sort after every dated row.
        /// </summary>
        private DateTime ActivityTime(string value)
        {
            DateTime when;
            return DateTime.TryParse(value, out when) ? when : DateTime.MinValue;
        }

        /// <summary>
        /// Builds one activity row: a title, a coloured detail line, and an optional muted sub
        /// line, with a bottom rule separating rows.
        /// </summary>
        private Border DashboardActivityRow(string title, string detail, string sub, string colorHex, Action action)
        {
            var border = new Border
            {
                Padding = new Thickness(0, 8, 0, 8),
                BorderBrush = BgBdr(),
                BorderThickness = new Thickness(0, 0, 0, 1),
                Cursor = action != null ? Cursors.Hand : Cursors.Arrow
            };
            var sp = new StackPanel();
            sp.Children.Add(new TextBlock
            {
                Text = title, Foreground = TxMain(), FontSize = 12.0,
                FontWeight = FontWeights.SemiBold, TextTrimming = TextTrimming.CharacterEllipsis
            });
            // A blank or whitespace detail is shown as "-" so the coloured line keeps its height.
            sp.Children.Add(new TextBlock
            {
                Text = string.IsNullOrWhiteSpace(detail) ? "-" : detail,
                Foreground = B(colorHex), FontSize = 11.0, FontWeight = FontWeights.Bold,
                Margin = new Thickness(0, 2, 0, 0), TextTrimming = TextTrimming.CharacterEllipsis
            });
            // The sub line is left out entirely when blank; the placeholder row passes "" and so
            // has only two lines.
            if (!string.IsNullOrWhiteSpace(sub))
                sp.Children.Add(new TextBlock
                {
                    Text = sub, Foreground = TxSub(), FontSize = 10.0,
                    Margin = new Thickness(0, 1, 0, 0)
                });
            border.Child = sp;
            if (action != null)
                border.MouseLeftButtonUp += delegate { action(); };
            return border;
        }

        /// <summary>
        /// Shows up to 6 of the largest user folders. Within 5 minutes of the last measurement, the
        /// cached list is redrawn at once without starting a thread. For example, a cache made 3
        /// minutes ago is reused, while one made 6 minutes ago triggers a new scan.
        /// </summary>
        private void LoadDashboardLargestFolders()
        {
            var panel = _dashFoldersSp;
            if (panel == null) return;
            // The cached branch draws only the stored rows; if the cached list is empty it adds
            // nothing, not even the hint text.
            if (_dashFolderCacheItems != null && (DateTime.Now - _dashFolderCacheAt).TotalMinutes < 5)
            {
                panel.Children.Clear();
                foreach (var item in _dashFolderCacheItems)
                    panel.Children.Add(DashboardFolderRow(item));
                return;
            }
            var th = new Thread(delegate()
            {
                var found = new List<StorageItem>();
                try
                {
                    // At most the first 8 roots from UserRoots are measured, each through
                    // FolderItem with the argument 6000. Null results are skipped.
                    foreach (string root in UserRoots().Take(8))
                    {
                        var item = FolderItem(root, 6000);
                        if (item != null) found.Add(item);
                    }
                    // Sorts by size descending and keeps 6. For example, 8 measured roots become
                    // the 6 largest.
                    found = found.OrderByDescending(delegate(StorageItem x) { return x.SizeBytes; }).Take(6).ToList();
                }
                catch { }
                Dispatcher.BeginInvoke(new Action(delegate()
                {
                    // The cache and its timestamp are stored before the panel check, so the result
                    // is reused even if the dashboard changed while measuring.
                    _dashFolderCacheItems = found;
                    _dashFolderCacheAt = DateTime.Now;
                    if (_dashFoldersSp != panel) return; // navigated away
                    panel.Children.Clear();
                    if (found.Count == 0)
                    {
                        panel.Children.Add(new TextBlock
                        {
                            Text = T("Click Analyze to scan folders.", "กด วิเคราะห์ เพื่อสแกนโฟลเดอร์"),
                            Foreground = TxSub(), FontSize = 12.0, Margin = new Thickness(0, 4, 0, 0)
                        });
                        return;
                    }
                    foreach (var item in found)
                        panel.Children.Add(DashboardFolderRow(item));
                }));
            }) { IsBackground = true, Name = "DriveClear Dashboard Folder Preview" };
            th.Start();
        }

        /// <summary>
        /// Builds a folder row showing the folder's short name, its full path, and its size text.
        /// Clicking it switches to the Folders page and then starts a folder-usage run on that
        /// path.
        /// </summary>
        private Border DashboardFolderRow(StorageItem item)
        {
            var bdr = new Border { Padding = new Thickness(0, 8, 0, 8), BorderBrush = BgBdr(),
                BorderThickness = new Thickness(0, 0, 0, 1), Cursor = Cursors.Hand };
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // Starts from the full path, so if DirectoryInfo throws, the row still shows the path
            // as its name.
            string folderName = item.Path;
            try
            {
                folderName = new DirectoryInfo(item.Path).Name;
                // A blank name falls back to the path with trailing backslashes removed.
                if (string.IsNullOrWhiteSpace(folderName)) folderName = item.Path.TrimEnd('\\');
            }
            catch { }
            var left = new StackPanel();
            left.Children.Add(new TextBlock { Text = folderName, Foreground = TxMain(), FontSize = 12.0, FontWeight = FontWeights.SemiBold, TextTrimming = TextTrimming.CharacterEllipsis });
            left.Children.Add(new TextBlock { Text = item.Path, Foreground = TxSub(), FontSize = 10.0, TextTrimming = TextTrimming.CharacterEllipsis });
            grid.Children.Add(left);
            var size = new TextBlock { Text = item.SizeText, Foreground = B("#f97316"), FontSize = 11.0, FontWeight = FontWeights.Bold, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(10, 0, 0, 0) };
            Grid.SetColumn(size, 1);
            grid.Children.Add(size);
            bdr.Child = grid;
            bdr.MouseLeftButtonUp += delegate { NavigateTo("Folders"); StartFolderUsage(item.Path, "AnalyzeFolders", true); };
            return bdr;
        }

        /// <summary>
        /// Builds a usage card for one drive. The percentage used picks both the colour and the
        /// label: below 70 is Healthy (green), below 86 is Warning (amber), below 95 is Nearly full
        /// (orange), and anything else is Critical (red). For example, 430 GB used of 500 GB gives
        /// 86%, which fails the 86 test and shows "Nearly full" in orange.
        /// </summary>
        private Border BuildDriveCard(System.IO.DriveInfo drv)
        {
            // The subtraction is done in long before scaling by 100.0, and a zero TotalSize gives
            // 0% instead of a division by zero.
            double pct = drv.TotalSize > 0 ? (drv.TotalSize - drv.AvailableFreeSpace) * 100.0 / drv.TotalSize : 0;
            // Used is defined as total minus AvailableFreeSpace, so the used and free figures
            // always add up to TotalSize.
            long used = drv.TotalSize - drv.AvailableFreeSpace;
            long free = drv.AvailableFreeSpace;

            string healthColor = pct < 70 ? "#22c55e" : pct < 86 ? "#f59e0b" : pct < 95 ? "#f97316" : "#ef4444";
            string status = pct < 70 ? T("Healthy", "ปกติ") :
                            pct < 86 ? T("Warning", "เตือน") :
                            pct < 95 ? T("Nearly full", "ใกล้เต็ม") : T("Critical", "วิกฤต");
            // The first character of the drive name, upper-cased, serves as the drive letter in
            // the circle and in the title.
            string letter = drv.Name.Substring(0, 1).ToUpper();
            // Without a volume label, the name with its trailing backslash removed is used, so
            // "D:\" becomes "D:".
            string label = string.IsNullOrWhiteSpace(drv.VolumeLabel) ? drv.Name.TrimEnd('\\') : drv.VolumeLabel;

            var card = new Border
            {
                Padding = new Thickness(14, 12, 14, 12),
                Margin = new Thickness(0, 0, 0, 10),
                Background = BgMain(),
                BorderBrush = B(healthColor), BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(10)
            };

            var sp = new StackPanel();

            var topGrid = new Grid();
            topGrid.Margin = new Thickness(0, 0, 0, 10);
            topGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            topGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            topGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var circle = new Border
            {
                Width = 38, Height = 38, CornerRadius = new CornerRadius(19),
                Background = B("#1a2535"), VerticalAlignment = VerticalAlignment.Center
            };
            circle.Child = new TextBlock
            {
                Text = letter, Foreground = B(healthColor), FontSize = 14.0,
                FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            topGrid.Children.Add(circle);

            var nameSp = new StackPanel { Margin = new Thickness(10, 0, 10, 0), VerticalAlignment = VerticalAlignment.Center };
            nameSp.Children.Add(new TextBlock
            {
                Text = label + " (" + letter + ":)", Foreground = TxMain(), FontSize = 14.0,
                FontWeight = FontWeights.Bold, TextTrimming = TextTrimming.CharacterEllipsis
            });
            nameSp.Children.Add(new TextBlock
            {
                Text = drv.DriveFormat + "  -  " + drv.DriveType, Foreground = TxSub(),
                FontSize = 10.0, Margin = new Thickness(0, 2, 0, 0)
            });
            Grid.SetColumn(nameSp, 1);
            topGrid.Children.Add(nameSp);

            var badge = new Border
            {
                Background = B("#1a2535"), CornerRadius = new CornerRadius(8),
                Padding = new Thickness(9, 4, 9, 4), VerticalAlignment = VerticalAlignment.Center
            };
            badge.Child = new TextBlock
            {
                Text = status, Foreground = B(healthColor), FontSize = 11.0, FontWeight = FontWeights.Bold
            };
            Grid.SetColumn(badge, 2);
            topGrid.Children.Add(badge);
            sp.Children.Add(topGrid);

            var barGrid = new Grid();
            barGrid.Height = 16;
            barGrid.Margin = new Thickness(0, 0, 0, 8);
            // The two star widths split the bar by percentage. Math.Max(1, …) keeps each side at
            // least 1 star, so at 0% the ratio is 1:100 and at 100% a thin free segment still
            // shows.
            barGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Math.Max(1, pct), GridUnitType.Star) });
            barGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Math.Max(1, 100 - pct), GridUnitType.Star) });

            var usedBar = new Border { Background = B(healthColor), CornerRadius = new CornerRadius(8, 0, 0, 8) };
            var freeBar = new Border { Background = B("#263244"), CornerRadius = new CornerRadius(0, 8, 8, 0) };
            Grid.SetColumn(usedBar, 0);
            Grid.SetColumn(freeBar, 1);
            barGrid.Children.Add(usedBar);
            barGrid.Children.Add(freeBar);
            sp.Children.Add(barGrid);

            var labelGrid = new Grid();
            labelGrid.Margin = new Thickness(0, 0, 0, 10);
            labelGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            labelGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            labelGrid.Children.Add(new TextBlock
            {
                Text = T("Used", "ใช้ไป") + " " + pct.ToString("F0") + "%", Foreground = B(healthColor),
                FontSize = 12.0, FontWeight = FontWeights.Bold
            });
            // Taken directly from free space rather than computed as 100 - pct. Both values are
            // rounded with F0, so the two labels can differ from an exact 100% split by one.
            double freePct = drv.TotalSize > 0 ? free * 100.0 / drv.TotalSize : 0;
            var freeLabel = new TextBlock
            {
                Text = T("Free", "เหลือ") + " " + freePct.ToString("F0") + "%", Foreground = TxSub(),
                FontSize = 12.0, FontWeight = FontWeights.SemiBold
            };
            Grid.SetColumn(freeLabel, 1);
            labelGrid.Children.Add(freeLabel);
            sp.Children.Add(labelGrid);

            var statsGrid = new Grid();
            statsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // The fixed 6 px columns act as gutters between three equal star columns; the stat
            // boxes go into columns 0, 2 and 4.
            statsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6) });
            statsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            statsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6) });
            statsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var totalBox = DriveStatBox(T("Total", "ทั้งหมด"), FmtBytes(drv.TotalSize), "#38bdf8");
            var usedBox = DriveStatBox(T("Used", "ใช้ไป"), FmtBytes(used), healthColor);
            var freeBox = DriveStatBox(T("Free", "เหลือ"), FmtBytes(free), "#22c55e");

            Grid.SetColumn(totalBox, 0); statsGrid.Children.Add(totalBox);
            Grid.SetColumn(usedBox, 2); statsGrid.Children.Add(usedBox);
            Grid.SetColumn(freeBox, 4); statsGrid.Children.Add(freeBox);
            sp.Children.Add(statsGrid);

            card.Child = sp;
            return card;
        }

        /// <summary>
        /// Builds a small stat tile on a fixed dark background: a muted label above a bold value in
        /// the given colour, both centred and trimmed with an ellipsis.
        /// </summary>
        private Border DriveStatBox(string label, string value, string colorHex)
        {
            var bdr = new Border
            {
                Background = B("#111827"), BorderBrush = BgBdr(), BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(8), Padding = new Thickness(8, 7, 8, 7)
            };
            var sp = new StackPanel();
            sp.Children.Add(new TextBlock { Text = label, Foreground = TxSub(), FontSize = 10.0, HorizontalAlignment = HorizontalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis });
            sp.Children.Add(new TextBlock { Text = value, Foreground = B(colorHex), FontSize = 12.0, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 2, 0, 0), TextTrimming = TextTrimming.CharacterEllipsis });
            bdr.Child = sp;
            return bdr;
        }
    }
}
