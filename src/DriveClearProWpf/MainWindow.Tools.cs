/*
 * Builds the WPF visuals for a disk-cleaning window: a usage row for each drive, a circular
 * percentage ring, and three toolbar-plus-results pages (junk scan, large items on C:, old files
 * under a chosen folder). Each page builder reassigns the shared fields resultSummaryTb and
 * resultsGrid before calling RestorePageResults and AttachBusyOverlay, so those fields point at
 * the page built most recently. Buttons only hook click handlers to the class's scan, delete,
 * recycle, move, open and export methods. The old-files inputs are read through OldRoot, OldMonths
 * and OldMinBytes, which fall back to defaults on bad input. EnumerateFilesSafe walks a folder
 * tree iteratively and keeps only files at or above a size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DriveClearProWpf;

public partial class MainWindow
{
    /// <summary>
    /// Lays out one row in three columns: a letter badge, a stack with the name, a usage bar and
    /// byte text, and a status pill above the rounded percentage, all coloured by one usage band.
    /// </summary>
    Border BuildDriveRow(DriveInfo drv)
    {
        // Percent used on a 0–100 scale; a zero TotalSize gives 0 instead of dividing by zero.
        // Example: total 500 GB with 100 GB free gives (500-100)*100/500 = 80.0.
        double used = drv.TotalSize > 0 ? (drv.TotalSize - drv.AvailableFreeSpace) * 100.0 / drv.TotalSize : 0;
        // Bands are below 70, 70 to under 86, 86 to under 95, and 95 or more; the status on the
        // next line uses the same cut points, so colour and label always match. For 80.0 the
        // second band is chosen, giving "#f59e0b" and the Warning text.
        string barColor = used < 70 ? "#22c55e" : used < 86 ? "#f59e0b" : used < 95 ? "#f97316" : "#ef4444";
        string status = used < 70 ? T("Healthy", "\u0e1b\u0e01\u0e15\u0e34") : used < 86 ? T("Warning", "\u0e40\u0e15\u0e37\u0e2d\u0e19") : used < 95 ? T("Nearly full", "\u0e43\u0e01\u0e25\u0e49\u0e40\u0e15\u0e47\u0e21") : T("Critical", "\u0e27\u0e34\u0e01\u0e24\u0e15");

        var card = new Border { Padding = new Thickness(0, 8, 0, 8), BorderBrush = B("#1e2d42"), BorderThickness = new Thickness(0, 0, 0, 1) };
        var grid = new Grid();
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var circle = new Border
        {
            Width = 32, Height = 32, CornerRadius = new CornerRadius(16), Background = B("#1a2535"), VerticalAlignment = VerticalAlignment.Center
        };
        // Takes the first character of the root name and upper-cases it, e.g. "d:\" becomes "D";
        // Substring would throw on an empty Name.
        string letter = drv.Name.Substring(0, 1).ToUpper();
        circle.Child = new TextBlock
        {
            Text = letter, Foreground = B(barColor), FontSize = 11, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center
        };
        grid.Children.Add(circle);

        var info = new StackPanel { Margin = new Thickness(8, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center };
        // With no volume label the root name without its trailing backslash is used, e.g. "D:\"
        // becomes "D:", and the next line appends " (D:)".
        string label = string.IsNullOrWhiteSpace(drv.VolumeLabel) ? drv.Name.TrimEnd('\\') : drv.VolumeLabel;
        info.Children.Add(new TextBlock { Text = label + " (" + letter + ":)", Foreground = Wx(), FontSize = 12, FontWeight = FontWeights.SemiBold });

        var barGrid = new Grid { Height = 5, Margin = new Thickness(0, 4, 0, 3) };
        // The two star columns split the bar in proportion used : 100-used. Math.Max(1, ...) keeps
        // each side at least one star, so 100% still gives 100*:1* and 0% gives 1*:100* rather
        // than a zero-width column.
        barGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Math.Max(1, used), GridUnitType.Star) });
        barGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Math.Max(1, 100 - used), GridUnitType.Star) });
        var barL = new Border { Background = B(barColor), CornerRadius = new CornerRadius(2, 0, 0, 2) };
        var barR = new Border { Background = B("#263244"), CornerRadius = new CornerRadius(0, 2, 2, 0) };
        Grid.SetColumn(barL, 0); Grid.SetColumn(barR, 1);
        barGrid.Children.Add(barL); barGrid.Children.Add(barR);
        info.Children.Add(barGrid);

        // Recomputed as a long so the byte text is exact instead of being derived from the rounded
        // percentage.
        long usedBytes = drv.TotalSize - drv.AvailableFreeSpace;
        info.Children.Add(new TextBlock { Text = FmtBytes(usedBytes) + " / " + FmtBytes(drv.TotalSize), Foreground = B("#64748b"), FontSize = 10 });
        Grid.SetColumn(info, 1);
        grid.Children.Add(info);

        var right = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
        var pill = new Border
        {
            Background = B("#1a2535"), CornerRadius = new CornerRadius(5), Padding = new Thickness(8, 3, 8, 3), Margin = new Thickness(0, 0, 0, 3)
        };
        pill.Child = new TextBlock { Text = status, Foreground = B(barColor), FontSize = 10, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center };
        right.Children.Add(pill);
        // "F0" rounds to a whole number, so 79.6 shows as "80%".
        right.Children.Add(new TextBlock { Text = used.ToString("F0") + "%", Foreground = B(barColor), FontSize = 11, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center });
        Grid.SetColumn(right, 2);
        grid.Children.Add(right);

        card.Child = grid;
        return card;
    }

    /// <summary>
    /// Draws a 110×110 ring: a background track circle of radius 42 centred at (55,55), plus a
    /// coloured arc covering pct percent that starts at twelve o'clock and runs clockwise.
    /// </summary>
    static UIElement BuildHealthRing(double pct, string colorHex)
    {
        var canvas = new Canvas { Width = 110, Height = 110 };
        const double cx = 55, cy = 55, r = 42.0;
        const int thick = 10;

        var track = new Ellipse { Width = r * 2, Height = r * 2, Stroke = B("#1e3a5f"), StrokeThickness = thick, Fill = Brushes.Transparent };
        // Canvas places an ellipse by its top-left corner, so offsetting by cx - r = 13 puts its
        // centre at (55,55).
        Canvas.SetLeft(track, cx - r); Canvas.SetTop(track, cy - r);
        canvas.Children.Add(track);

        // At 99.5% and above a whole ellipse is drawn, because an ArcSegment whose end point
        // equals its start point renders nothing and a full sweep would vanish. At 0.5% or less
        // only the track shows.
        if (pct >= 99.5)
        {
            var full = new Ellipse { Width = r * 2, Height = r * 2, Stroke = B(colorHex), StrokeThickness = thick, Fill = Brushes.Transparent };
            Canvas.SetLeft(full, cx - r); Canvas.SetTop(full, cy - r);
            canvas.Children.Add(full);
        }
        else if (pct > 0.5)
        {
            // Angle -π/2 is the top of the circle, since screen y grows downward. Example: pct 25
            // gives a sweep of π/2 and an end angle of 0, so the arc ends at (97,55) on the right
            // side.
            double startAngle = -Math.PI / 2;
            double sweepAngle = (pct / 100.0) * 2 * Math.PI;
            double endAngle = startAngle + sweepAngle;
            double sx = cx + r * Math.Cos(startAngle), sy = cy + r * Math.Sin(startAngle);
            double ex = cx + r * Math.Cos(endAngle), ey = cy + r * Math.Sin(endAngle);
            var arcPath = new System.Windows.Shapes.Path
            {
                Stroke = B(colorHex), StrokeThickness = thick, Fill = Brushes.Transparent,
                StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round
            };
            var pg = new PathGeometry();
            var pf = new PathFigure { StartPoint = new Point(sx, sy), IsClosed = false };
            // The large-arc flag is set above 50%, so longer sweeps take the long way between the
            // same two points. Example: 75% ends at (13,55), and the flag makes the arc cover
            // three quarters instead of one.
            pf.Segments.Add(new ArcSegment(new Point(ex, ey), new Size(r, r), 0, pct > 50, SweepDirection.Clockwise, true));
            pg.Figures.Add(pf);
            arcPath.Data = pg;
            canvas.Children.Add(arcPath);
        }

        return canvas;
    }

    // ======================================================================
    // PAGE BUILDERS
    // ======================================================================

    UIElement BuildScanView()
    {
        // Row 0 sizes to the toolbar and row 1 gives the rest of the height to the results grid.
        var root = new Grid();
        root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

        var toolbar = new Border { Background = B("#111827"), BorderBrush = B("#263244"), BorderThickness = new Thickness(0, 0, 0, 1) };
        var toolStack = new StackPanel { Margin = new Thickness(20, 14, 20, 14) };
        toolbar.Child = toolStack;
        Grid.SetRow(toolbar, 0);
        root.Children.Add(toolbar);

        var filterRow = new WrapPanel { Margin = new Thickness(0, 0, 0, 12) };
        filterRow.Children.Add(DLbl(T("Older than", "\u0e40\u0e01\u0e48\u0e32\u0e01\u0e27\u0e48\u0e32") + " ", 110));
        // The day box starts at "3" and is kept in a field rather than a local, like the four
        // checkboxes below.
        daysBox = DTxt("3", 52);
        filterRow.Children.Add(daysBox);
        filterRow.Children.Add(DLbl(T(" day(s)", "  \u0e27\u0e31\u0e19"), 60));
        filterRow.Children.Add(new Border { Width = 16 });
        chkUserTemp = DChk(T("User Temp", "\u0e44\u0e1f\u0e25\u0e4c\u0e0a\u0e31\u0e48\u0e27\u0e04\u0e23\u0e32\u0e27"), true);
        chkThumb = DChk(T("Thumbnails", "\u0e41\u0e04\u0e0a\u0e23\u0e39\u0e1b"), true);
        chkCrash = DChk(T("Crash Dumps", "\u0e02\u0e49\u0e2d\u0e1c\u0e34\u0e14\u0e1e\u0e25\u0e32\u0e14"), true);
        // Logs / TMP starts unticked while the other three categories start ticked.
        chkLogs = DChk(T("Logs / TMP", "\u0e1a\u0e31\u0e19\u0e17\u0e36\u0e01/TMP"), false);
        filterRow.Children.Add(chkUserTemp);
        filterRow.Children.Add(chkThumb);
        filterRow.Children.Add(chkCrash);
        filterRow.Children.Add(chkLogs);
        toolStack.Children.Add(filterRow);

        var btnRow = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 10) };
        var btnScan = RoundedBtn(T("Scan", "\u0e2a\u0e41\u0e01\u0e19"), "#0ea5e9", "#f1f5f9");
        var btnDelete = RoundedBtn(T("Delete Selected", "\u0e25\u0e1a\u0e17\u0e35\u0e48\u0e40\u0e25\u0e37\u0e2d\u0e01"), "#ef4444", "#f1f5f9");
        var btnRecycle = RoundedBtn(T("Recycle", "\u0e22\u0e49\u0e32\u0e22\u0e02\u0e22\u0e30"), "#f59e0b", "#f1f5f9");
        var btnExport = RoundedBtn(T("Export CSV", "\u0e2a\u0e48\u0e07\u0e2d\u0e2d\u0e01 CSV"), "#1e3a5f", "#f1f5f9");
        btnScan.Click += (_, _) => StartJunkScan();
        btnDelete.Click += (_, _) => DeleteSelected();
        btnRecycle.Click += (_, _) => RecycleSelected();
        btnExport.Click += (_, _) => ExportReport();
        btnRow.Children.Add(btnScan);
        btnRow.Children.Add(btnDelete);
        btnRow.Children.Add(btnRecycle);
        btnRow.Children.Add(btnExport);
        toolStack.Children.Add(btnRow);

        // Assigning the shared summary field here replaces whatever an earlier-built page stored
        // in it.
        resultSummaryTb = new TextBlock { Text = T("Click Scan to start", "\u0e04\u0e25\u0e34\u0e01 \u0e2a\u0e41\u0e01\u0e19 \u0e40\u0e1e\u0e37\u0e48\u0e2d\u0e40\u0e23\u0e34\u0e48\u0e21"), Foreground = B("#64748b"), FontSize = 12 };
        toolStack.Children.Add(resultSummaryTb);

        resultsGrid = BuildDarkGrid();
        Grid.SetRow(resultsGrid, 1);
        root.Children.Add(resultsGrid);

        // Runs after resultsGrid and resultSummaryTb are assigned, so it sees this page's controls
        // rather than those of a page built earlier.
        RestorePageResults("Scan", "Scan", "");
        // Attached last, after the toolbar and grid are already children of root.
        AttachBusyOverlay(root);
        return root;
    }

    UIElement BuildLargeFilesView()
    {
        var root = new Grid();
        root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

        var toolbar = new Border { Background = B("#111827"), BorderBrush = B("#263244"), BorderThickness = new Thickness(0, 0, 0, 1) };
        var toolStack = new StackPanel { Margin = new Thickness(20, 14, 20, 14) };
        toolbar.Child = toolStack;
        Grid.SetRow(toolbar, 0);
        root.Children.Add(toolbar);

        var filterRow = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 12) };
        filterRow.Children.Add(DLbl(T("Files larger than", "\u0e44\u0e1f\u0e25\u0e4c\u0e17\u0e35\u0e48\u0e43\u0e2b\u0e0d\u0e48\u0e01\u0e27\u0e48\u0e32") + " ", 110));
        sizeBox = DTxt("500", 70);
        filterRow.Children.Add(sizeBox);
        filterRow.Children.Add(DLbl(" MB", 40));
        toolStack.Children.Add(filterRow);

        var btnRow = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 10) };
        var btnFind = RoundedBtn(T("Find", "\u0e04\u0e49\u0e19\u0e2b\u0e32"), "#8b5cf6", "#f1f5f9");
        var btnAppCache = RoundedBtn(T("Find App Cache", "\u0e04\u0e49\u0e19\u0e2b\u0e32\u0e41\u0e04\u0e0a\u0e41\u0e2d\u0e1b"), "#0ea5e9", "#f1f5f9");
        var btnOpen = RoundedBtn(T("Open Folder", "\u0e40\u0e1b\u0e34\u0e14\u0e42\u0e1f\u0e25\u0e40\u0e14\u0e2d\u0e23\u0e4c"), "#0ea5e9", "#f1f5f9");
        var btnRecycle = RoundedBtn(T("Recycle", "\u0e22\u0e49\u0e32\u0e22\u0e02\u0e22\u0e30"), "#f59e0b", "#f1f5f9");
        var btnClean = RoundedBtn(T("Clean Junk", "\u0e25\u0e1a\u0e44\u0e1f\u0e25\u0e4c\u0e02\u0e22\u0e30"), "#ef4444", "#f1f5f9");
        var btnMove = RoundedBtn(T("Move to other drive", "\u0e22\u0e49\u0e32\u0e22\u0e44\u0e1b\u0e44\u0e14\u0e23\u0e1f\u0e4c\u0e2d\u0e37\u0e48\u0e19"), "#22c55e", "#f1f5f9");
        var btnExport = RoundedBtn(T("Export CSV", "\u0e2a\u0e48\u0e07\u0e2d\u0e2d\u0e01 CSV"), "#1e3a5f", "#f1f5f9");
        btnFind.Click += async (_, _) =>
        {
            // Reads the megabyte box; text that is not a number, or that is zero or negative,
            // falls back to 500. Example: "750" gives 750 * 1024 * 1024 = 786,432,000 bytes.
            long minFile = (long.TryParse(sizeBox.Text.Trim(), out var mb) && mb > 0 ? mb : 500) * 1024 * 1024;
            // Folders use a fixed 512 MiB (536,870,912 bytes) threshold that does not depend on
            // the box.
            const long minFolder = 512L * 1024 * 1024;
            // The job token is taken before the await so that, once collection finishes, OnJobPage
            // can decide whether the results may be shown; when it returns false, items and the
            // summary are left untouched.
            var job = JobPage();
            // Awaits the collection over C:\ with the file threshold, the folder threshold and
            // 300.
            var done = await RunBusyAsync(T("Finding largest files and folders on C...", "\u0e01\u0e33\u0e25\u0e31\u0e07\u0e2b\u0e32\u0e44\u0e1f\u0e25\u0e4c\u0e41\u0e25\u0e30\u0e42\u0e1f\u0e25\u0e40\u0e14\u0e2d\u0e23\u0e4c\u0e17\u0e35\u0e48\u0e43\u0e2b\u0e0d\u0e48\u0e42\u0e15\u0e43\u0e19 C..."),
                () => CollectLargeScanItems(@"C:\", minFile, minFolder, 300));
            // Started without awaiting and its task discarded, so ReportWindowsFloor runs
            // alongside the result handling below and its completion is never observed here.
            _ = RunBusyAsync(T("Reading C: state. Windows safety floor stays safe...", "\u0e2d\u0e48\u0e32\u0e19\u0e2a\u0e16\u0e32\u0e19\u0e30 C: \u0e0a\u0e31\u0e49\u0e19\u0e04\u0e27\u0e32\u0e21\u0e1b\u0e25\u0e2d\u0e14\u0e20\u0e31\u0e22 Windows \u0e22\u0e31\u0e07\u0e44\u0e21\u0e48\u0e2a\u0e31\u0e21\u0e1c\u0e31\u0e2a..."),
                () => ReportWindowsFloor());
            if (!OnJobPage(job, done)) return;
            // An empty result still clears the previous rows and refreshes the summary before
            // replacing the text with the "none found" message.
            if (done.Count == 0)
            {
                items.Clear();
                UpdateSummary();
                resultSummaryTb.Text = T("No large files found on C.", "\u0e14\u0e39\u0e44\u0e21\u0e48\u0e21\u0e35\u0e44\u0e1f\u0e25\u0e4c\u0e41\u0e25\u0e30\u0e42\u0e1f\u0e25\u0e40\u0e14\u0e2d\u0e23\u0e4c\u0e1e\u0e34\u0e40\u0e28\u0e29\u0e43\u0e19\u0e44\u0e14\u0e23\u0e1f\u0e4c C");
                return;
            }
            // The grid rows hold every collected item in order, while the summary below counts
            // only the filtered list, so the two numbers can differ.
            items.Clear(); foreach (var i in done) items.Add(i);
            // Passes the first item's Selected value; this line relies on done being non-empty,
            // which the check above ensures.
            SelectOnly(done[0].Selected);
            // Forces a layout pass on the grid before the summary is built.
            resultsGrid.UpdateLayout();
            var filtered = FilterTempJunkScanItems(done);
            // Sums SizeBytes of every item whose Kind is "Folder" (case-insensitive) and whose
            // path lies under C:\.
            var rootTotal = filtered.Where(i => string.Equals(i.Kind, "Folder", StringComparison.OrdinalIgnoreCase) && PathInside(@"C:\", i.Path)).Sum(i => i.SizeBytes);
            var breakdown = LargeScanBreakdown(filtered);
            resultSummaryTb.Text = T(
                $"{filtered.Count} large files/folders on C  \u2022  C:\\ total: {FmtBytes(rootTotal)}  \u2022  All OUTSIDE {HealthyWindowsMinFreeText()} stay in clean-mode  \u2022  {breakdown}",
                $"{filtered.Count} \u0e1e\u0e1a\u0e44\u0e1f\u0e25\u0e4c/\u0e42\u0e1f\u0e25\u0e40\u0e14\u0e2d\u0e23\u0e4c\u0e43\u0e2b\u0e0d\u0e48\u0e41\u0e25\u0e30\u0e40\u0e01\u0e48\u0e32\u0e1a\u0e19 C  \u2022  \u0e43\u0e19 C:\\ \u0e23\u0e27\u0e21 {FmtBytes(rootTotal)}  \u2022  \u0e02\u0e49\u0e32\u0e07\u0e19\u0e2d\u0e01\u0e17\u0e31\u0e49\u0e07\u0e2b\u0e21\u0e14 {HealthyWindowsMinFreeText()} \u0e15\u0e33\u0e2d\u0e22\u0e39\u0e48\u0e43\u0e19\u0e42\u0e2b\u0e21\u0e14 \u0e40\u0e04\u0e25\u0e35\u0e22\u0e23\u0e4c\u0e40\u0e15\u0e47\u0e21  \u2022  {breakdown}");
        };
        btnAppCache.Click += (_, _) => StartAppCacheScan();
        btnOpen.Click += (_, _) => OpenSelected();
        btnRecycle.Click += (_, _) => RecycleSelected();
        btnClean.Click += (_, _) => CleanSafeAppCache();
        btnMove.Click += (_, _) => MoveSelectedToOtherDrive();
        btnExport.Click += (_, _) => ExportReport();
        btnRow.Children.Add(btnFind);
        // Keeps a reference to the Find button in a field after hooking its handler.
        _largeFindBtn = btnFind;
        btnRow.Children.Add(btnAppCache);
        btnRow.Children.Add(btnOpen);
        btnRow.Children.Add(btnRecycle);
        btnRow.Children.Add(btnClean);
        btnRow.Children.Add(btnMove);
        btnRow.Children.Add(btnExport);
        toolStack.Children.Add(btnRow);

        resultSummaryTb = new TextBlock { Text = T("Click Find to search C:\\, or Find App Cache for heavy app caches/projects.", "\u0e04\u0e25\u0e34\u0e01 \u0e04\u0e49\u0e19\u0e2b\u0e32 \u0e40\u0e1e\u0e37\u0e48\u0e2d\u0e2a\u0e41\u0e01\u0e19 C:\\ \u0e2b\u0e23\u0e37\u0e2d \u0e04\u0e49\u0e19\u0e2b\u0e32\u0e41\u0e04\u0e0a\u0e41\u0e2d\u0e1b \u0e40\u0e1e\u0e37\u0e48\u0e2d\u0e2b\u0e32 cache/project \u0e02\u0e2d\u0e07\u0e42\u0e1b\u0e23\u0e41\u0e01\u0e23\u0e21\u0e17\u0e35\u0e48\u0e21\u0e31\u0e01\u0e01\u0e34\u0e19\u0e1e\u0e37\u0e49\u0e19\u0e17\u0e35\u0e48"), Foreground = B("#64748b"), FontSize = 12 };
        toolStack.Children.Add(resultSummaryTb);

        resultsGrid = BuildDarkGrid();
        Grid.SetRow(resultsGrid, 1);
        root.Children.Add(resultsGrid);
        // Restores this page's results with C:\ as the root, matching the drive that Find scans.
        RestorePageResults("LargeFiles", "LargeFiles", @"C:\");

        AttachBusyOverlay(root);
        return root;
    }

    /// <summary>Pick the first ready fixed drive whose root doesn't start with C as the first thing to scan on this page,
    /// falling back to the user profile folder.</summary>
    static string DefaultOldScanRoot()
    {
        // Any exception while listing drives is swallowed and leads to the user-profile fallback.
        // Only the first character is compared, case-insensitively, so for example "D:\" is
        // returned and "C:\" is skipped.
        try
        {
            foreach (var d in DriveInfo.GetDrives())
            {
                if (d.IsReady && d.DriveType == DriveType.Fixed && !d.RootDirectory.FullName.StartsWith("C", StringComparison.OrdinalIgnoreCase))
                    return d.RootDirectory.FullName;
            }
        }
        catch { }
        return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
    }

    UIElement BuildOldFilesView()
    {
        var root = new Grid();
        root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

        var toolbar = new Border { Background = B("#111827"), BorderBrush = B("#263244"), BorderThickness = new Thickness(0, 0, 0, 1) };
        var toolStack = new StackPanel { Margin = new Thickness(20, 14, 20, 14) };
        toolbar.Child = toolStack;
        Grid.SetRow(toolbar, 0);
        root.Children.Add(toolbar);

        // Path row: choose any drive (not just C) + file thresholds
        var filterRow = new WrapPanel { Margin = new Thickness(0, 0, 0, 12) };
        filterRow.Children.Add(DLbl(T("Drive / folder", "\u0e44\u0e14\u0e23\u0e1f\u0e4c / \u0e42\u0e1f\u0e25\u0e40\u0e14\u0e2d\u0e23\u0e4c"), 110));
        // The default root is computed once when the page is built and only changes when the user
        // edits or browses.
        _oldPathBox = DTxt(DefaultOldScanRoot(), 240);
        filterRow.Children.Add(_oldPathBox);
        var btnBrowse = RoundedBtn(T("Browse", "\u0e40\u0e25\u0e37\u0e2d\u0e01"), "#1e3a5f", "#f1f5f9");
        btnBrowse.Height = 28;
        btnBrowse.Click += (_, _) =>
        {
            // Uses the Windows Forms folder dialog; only an OK result replaces the text, so
            // cancelling keeps the current path.
            var dlg = new System.Windows.Forms.FolderBrowserDialog();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                _oldPathBox.Text = dlg.SelectedPath;
        };
        filterRow.Children.Add(btnBrowse);
        filterRow.Children.Add(new Border { Width = 14 });
        filterRow.Children.Add(DLbl(T("Untouched over", "\u0e44\u0e21\u0e48\u0e44\u0e14\u0e49\u0e41\u0e01\u0e49\u0e44\u0e02\u0e40\u0e01\u0e34\u0e19"), 110));
        _oldMonthsBox = DTxt("12", 46);
        filterRow.Children.Add(_oldMonthsBox);
        filterRow.Children.Add(DLbl(T("month(s)", "\u0e40\u0e14\u0e37\u0e2d\u0e19"), 52));
        filterRow.Children.Add(new Border { Width = 14 });
        filterRow.Children.Add(DLbl(T("Bigger than", "\u0e43\u0e2b\u0e0d\u0e48\u0e01\u0e27\u0e48\u0e32"), 74));
        _oldSizeBox = DTxt("100", 56);
        filterRow.Children.Add(_oldSizeBox);
        filterRow.Children.Add(DLbl("MB", 34));
        toolStack.Children.Add(filterRow);

        var btnRow = new WrapPanel { Margin = new Thickness(0, 0, 0, 10) };
        var btnFind = RoundedBtn(T("Find old files", "\u0e2b\u0e32\u0e44\u0e1f\u0e25\u0e4c\u0e40\u0e01\u0e48\u0e32"), "#8b5cf6", "#f1f5f9");
        var btnDup = RoundedBtn(T("Find duplicates", "\u0e2b\u0e32\u0e44\u0e1f\u0e25\u0e4c\u0e0b\u0e49\u0e33"), "#0ea5e9", "#f1f5f9");
        var btnMove = RoundedBtn(T("Move to other drive", "\u0e22\u0e49\u0e32\u0e22\u0e44\u0e1b\u0e44\u0e14\u0e23\u0e1f\u0e4c\u0e2d\u0e37\u0e48\u0e19"), "#22c55e", "#f1f5f9");
        var btnOpen = RoundedBtn(T("Open Folder", "\u0e40\u0e1b\u0e34\u0e14\u0e42\u0e1f\u0e25\u0e40\u0e14\u0e2d\u0e23\u0e4c"), "#1e3a5f", "#f1f5f9");
        var btnRecycle = RoundedBtn(T("Recycle", "\u0e22\u0e49\u0e32\u0e22\u0e16\u0e31\u0e07\u0e02\u0e22\u0e30"), "#f59e0b", "#f1f5f9");
        var btnExport = RoundedBtn(T("Export CSV", "\u0e2a\u0e48\u0e07\u0e2d\u0e2d\u0e01 CSV"), "#1e3a5f", "#f1f5f9");
        btnFind.Click += (_, _) => StartOldFilesScan();
        btnDup.Click += (_, _) => StartDuplicateScan();
        btnMove.Click += (_, _) => MoveSelectedToOtherDrive();
        btnOpen.Click += (_, _) => OpenSelected();
        btnRecycle.Click += (_, _) => RecycleSelected();
        btnExport.Click += (_, _) => ExportReport();
        btnRow.Children.Add(btnFind);
        btnRow.Children.Add(btnDup);
        btnRow.Children.Add(btnMove);
        btnRow.Children.Add(btnOpen);
        btnRow.Children.Add(btnRecycle);
        btnRow.Children.Add(btnExport);
        toolStack.Children.Add(btnRow);

        // Fixed warning text shown above the summary on this page only.
        toolStack.Children.Add(new TextBlock
        {
            Text = T("Files here are your own work — ATLAS never ticks them for you. Recycle Bin is used so you can undo.", "\u0e44\u0e1f\u0e25\u0e4c\u0e43\u0e19\u0e44\u0e14\u0e23\u0e1f\u0e4c\u0e19\u0e35\u0e49\u0e04\u0e37\u0e2d\u0e07\u0e32\u0e19\u0e02\u0e2d\u0e07\u0e04\u0e38\u0e13 ATLAS \u0e08\u0e30\u0e44\u0e21\u0e48\u0e15\u0e34\u0e4a\u0e01\u0e25\u0e1a\u0e43\u0e2b\u0e49\u0e40\u0e2d\u0e07 \u0e41\u0e25\u0e30\u0e43\u0e0a\u0e49\u0e27\u0e34\u0e18\u0e35\u0e22\u0e49\u0e32\u0e22\u0e25\u0e07\u0e16\u0e31\u0e07\u0e02\u0e22\u0e30\u0e40\u0e1e\u0e37\u0e48\u0e2d\u0e43\u0e2b\u0e49\u0e01\u0e39\u0e49\u0e04\u0e37\u0e19\u0e44\u0e14\u0e49"),
            Foreground = B("#f59e0b"), FontSize = 11, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8)
        });
        resultSummaryTb = new TextBlock { Text = T("Pick a drive then press Find old files or Find duplicates.", "\u0e40\u0e25\u0e37\u0e2d\u0e01\u0e44\u0e14\u0e23\u0e1f\u0e4c \u0e41\u0e25\u0e49\u0e27\u0e01\u0e14 \u0e2b\u0e32\u0e44\u0e1f\u0e25\u0e4c\u0e40\u0e01\u0e48\u0e32 \u0e2b\u0e23\u0e37\u0e2d \u0e2b\u0e32\u0e44\u0e1f\u0e25\u0e4c\u0e0b\u0e49\u0e33"), Foreground = B("#64748b"), FontSize = 12 };
        toolStack.Children.Add(resultSummaryTb);

        resultsGrid = BuildDarkGrid();
        Grid.SetRow(resultsGrid, 1);
        root.Children.Add(resultsGrid);
        // Computes DefaultOldScanRoot again instead of reading the path box, which holds the same
        // value unless the drives changed in between.
        RestorePageResults("OldFiles", "OldFiles", DefaultOldScanRoot());

        AttachBusyOverlay(root);
        return root;
    }

    /// <summary>
    /// A missing box, unparsable text, zero or a negative number all give 12; "6" gives 6.
    /// </summary>
    int OldMonths() => int.TryParse((_oldMonthsBox?.Text ?? "12").Trim(), out var v) && v > 0 ? v : 12;
    /// <summary>
    /// Megabytes to bytes with the same fallbacks: "250" gives 262,144,000, while "abc" or "-5"
    /// give 100 * 1024 * 1024 = 104,857,600.
    /// </summary>
    long OldMinBytes() => long.TryParse((_oldSizeBox?.Text ?? "100").Trim(), out var v) && v > 0 ? v * 1024L * 1024 : 100L * 1024 * 1024;
    /// <summary>
    /// A blank or non-existent path falls back to the default root, since Directory.Exists returns
    /// false for an empty string.
    /// </summary>
    string OldRoot() { var p = _oldPathBox?.Text.Trim() ?? ""; return Directory.Exists(p) ? p : DefaultOldScanRoot(); }

    /// <summary>Bounded recursive file enumerator — never throws on AccessDenied, skips protected paths and
    /// reparse points, and caps the total number of paths collected so a huge drive can't hang or OOM.</summary>
    List<string> EnumerateFilesSafe(string root, long minBytes, int maxFiles)
    {
        // An explicit stack replaces recursion, so a deep folder tree cannot overflow the call
        // stack, and pops in last-in order give a depth-first walk.
        var files = new List<string>();
        var stack = new Stack<string>();
        stack.Push(root);

        // Stops when no folders remain or the cap is reached, whichever comes first.
        while (stack.Count > 0 && files.Count < maxFiles)
        {
            var dir = stack.Pop();
            // A protected folder is skipped together with its whole subtree, because its
            // subfolders are never pushed.
            if (IsProtected(dir)) continue;
            try
            {
                // Reparse points such as junctions and symbolic links are checked before listing
                // so they are never followed, which avoids loops. A failure to read the attributes
                // skips the folder.
                var attr = File.GetAttributes(dir);
                if ((attr & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint) continue;
            }
            catch { continue; }

            try
            {
                foreach (var f in Directory.GetFiles(dir))
                {
                    try
                    {
                        var fi = new FileInfo(f);
                        // The comparison is inclusive, so a minBytes of 0 collects every readable
                        // file; a file whose size cannot be read is skipped.
                        if (fi.Length >= minBytes) files.Add(f);
                        // Stops listing the current folder at the cap; the while condition then
                        // ends the walk.
                        if (files.Count >= maxFiles) break;
                    }
                    catch { }
                }
            }
            catch { }

            try
            {
                // Subfolders are pushed even when listing the files failed, so an unreadable file
                // list does not hide deeper folders. The last one pushed is visited first.
                foreach (var sub in Directory.GetDirectories(dir)) stack.Push(sub);
            }
            catch { }
        }
        // Paths come back in discovery order, not sorted by size.
        return files;
    }
}
