/*
 * Builds the dashboard page as a WPF element tree, from live totals of the ready fixed drives and
 * from earlier results read back with AtlasAI.Recall. One used-space percentage, summed across all
 * those drives, sets the gauge arc, its color, the health label and the health score. The page has
 * four rows: a banner with the gauge, six metrics and quick buttons; four step cards; five tool
 * cards; and three table cards. Each metric and step text block is handed out through an out
 * parameter into a _dash field, and the three table bodies are kept in _dashDrivesSp,
 * _dashFoldersSp and _dashActivitySp. After the tree is built, the largest-folders and
 * reclaimable-space loaders run, and the finished Grid is returned to the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using AtlasPlatform;
using Shell = System.Windows.Shell;

namespace DriveClearProWpf
{
    public partial class MainWindow : AtlasApp
    {
        // ───────────────────────────────
        //  DASHBOARD
        // ───────────────────────────────

        UIElement BuildDashboard()
        {
            // Only drives that are ready and of the Fixed type are counted, so removable, network
            // and optical drives never reach the totals below.
            var drives = DriveInfo.GetDrives().Where(d => d.IsReady && d.DriveType == DriveType.Fixed).ToList();
            long totalBytes = drives.Count > 0 ? drives.Sum(d => d.TotalSize) : 0L;
            // AvailableFreeSpace is the free space open to the current user, which can be less
            // than the drive's total free space under disk quotas. Any such gap is counted as used
            // below.
            long freeBytes = drives.Count > 0 ? drives.Sum(d => d.AvailableFreeSpace) : 0L;
            long usedBytes = totalBytes - freeBytes;
            // The percentage spans all listed drives together. With no drives, totalBytes is 0 and
            // usedPct stays 0 instead of dividing by zero. For example, 600 GB used of 1000 GB
            // gives 60.
            double usedPct = totalBytes > 0 ? usedBytes * 100d / totalBytes : 0;
            // Thresholds: below 70 is green, 70 up to 86 is amber, 86 up to 95 is orange, and 95
            // or more is red. For example, 90% falls in the third band. healthText below uses the
            // same cut-offs, so color and label always match.
            string healthColor = usedPct < 70 ? "#22c55e" : usedPct < 86 ? "#f59e0b" : usedPct < 95 ? "#f97316" : "#ef4444";
            string healthText = usedPct < 70 ? T("Healthy", "สุขภาพดี")
                : usedPct < 86 ? T("Warning", "ควรระวัง")
                : usedPct < 95 ? T("Nearly full", "ใกล้เต็ม")
                : T("Critical", "วิกฤต");
            // Each Recall result is tested with IsNullOrEmpty before display, so a key with no
            // stored value falls back to a dash or to placeholder text.
            string lastScanTime = AtlasAI.Recall("lastScan");
            string lastJunkCount = AtlasAI.Recall("lastScanFound");
            string lastFilesScanned = AtlasAI.Recall("lastScanFiles");
            string lastLargeScan = AtlasAI.Recall("lastLargeScan");
            string lastDeepClean = AtlasAI.Recall("lastDeepClean");
            string lastDeepScanTotal = AtlasAI.Recall("lastDeepScanTotal");
            // Keeps at most the first 10 characters of the stored last-scan value. A shorter value
            // is shown whole, and a missing one shows the "Never" text.
            string bannerScanTime = string.IsNullOrEmpty(lastScanTime) ? T("Never", "ยังไม่เคย") : (lastScanTime.Length > 10 ? lastScanTime.Substring(0, 10) : lastScanTime);
            // With no stored scan this reads "0" plus the scans word. Otherwise it is the same
            // trimmed text as bannerScanTime.
            string bannerScanRuns = string.IsNullOrEmpty(lastScanTime) ? "0 " + T("scans", "ครั้ง") : bannerScanTime;

            var shell = new Grid { Margin = new Thickness(14, 6, 14, 4) };
            shell.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            shell.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            shell.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The first three rows size to their content. The table row takes all remaining height
            // but never drops below 180.
            shell.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star), MinHeight = 180 });

            Border banner = new Border { Background = B("#111827"), BorderBrush = B("#263244"), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(16), Padding = new Thickness(16, 14, 16, 14), Margin = new Thickness(0, 0, 0, 8), Effect = CardShadow(false) };
            Grid.SetRow(banner, 0);
            shell.Children.Add(banner);

            Grid bannerGrid = new Grid();
            // Fixed 154 px for the gauge column and 220 px for the button column. The metrics
            // column between them takes the rest.
            bannerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(154) });
            bannerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) });
            bannerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(220) });
            banner.Child = bannerGrid;

            StackPanel gaugePanel = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            Grid gaugeHost = new Grid { Width = 128, Height = 128 };
            // Background track ring. The colored arc below sits on top of it in the same 128 px
            // cell.
            gaugeHost.Children.Add(new System.Windows.Shapes.Ellipse { Stroke = B("#0d2236"), StrokeThickness = 12 });
            // The -90 degree rotation about the center turns the arc's starting point a quarter
            // turn counterclockwise.
            System.Windows.Shapes.Ellipse gaugeArc = new System.Windows.Shapes.Ellipse { Stroke = B(healthColor), StrokeThickness = 12, RenderTransformOrigin = new Point(0.5, 0.5), RenderTransform = new System.Windows.Media.RotateTransform(-90) };
            // The stroke is centered on an outline inset by half its 12 px thickness, so the
            // ring's centerline diameter is 128 - 12 = 116 and its length is about 364.4.
            double circumference = Math.PI * (128 - 12);
            double arcLen = (usedPct / 100.0) * circumference;
            // WPF measures StrokeDashArray in multiples of StrokeThickness, so the pixel length is
            // divided by 12. At 50% used, arcLen is about 182.2 px and dash about 15.18 units.
            double dash = arcLen / 12.0;
            // The 999-unit gap is far longer than the ring, so the dash pattern draws only one arc
            // and does not repeat.
            gaugeArc.StrokeDashArray = new DoubleCollection { dash, 999 };
            gaugeHost.Children.Add(gaugeArc);
            StackPanel gaugeCenter = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            // F0 rounds the percentage for display, so 72.9 shows as 73%.
            gaugeCenter.Children.Add(new TextBlock { Text = usedPct.ToString("F0") + "%", Foreground = Wx(), FontSize = 24, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center });
            gaugeCenter.Children.Add(new TextBlock { Text = T("Used", "ใช้งาน"), Foreground = B(healthColor), FontWeight = FontWeights.Bold, FontSize = 12, HorizontalAlignment = HorizontalAlignment.Center });
            gaugeHost.Children.Add(gaugeCenter);
            gaugePanel.Children.Add(gaugeHost);
            gaugePanel.Children.Add(new TextBlock { Text = "● " + healthText, Foreground = B(healthColor), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 6, 0, 0) });
            // The time is stamped once, when the page is built, and changes only when the
            // dashboard is built again.
            gaugePanel.Children.Add(new TextBlock { Text = T("updated ", "อัปเดต ") + DateTime.Now.ToString("HH:mm:ss"), Foreground = B("#64748b"), FontSize = 9, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 3, 0, 0) });
            Button btnRefresh = new Button { Content = T("Refresh", "รีเฟรชข้อมูล"), Height = 24, Margin = new Thickness(0, 6, 0, 0), FontSize = 10, FontWeight = FontWeights.SemiBold, Background = B("#0d2236"), Foreground = B("#38bdf8"), BorderBrush = B("#1e3a5f"), BorderThickness = new Thickness(1), Template = BtnTemplate(), Cursor = System.Windows.Input.Cursors.Hand, Padding = new Thickness(10, 0, 10, 0) };
            // This and the table-header Refresh buttons call RefreshDashboard instead of updating
            // single values here.
            btnRefresh.Click += (s, e) => RefreshDashboard();
            gaugePanel.Children.Add(btnRefresh);
            bannerGrid.Children.Add(gaugePanel);

            Grid statsGrid = new Grid { Margin = new Thickness(10, 0, 10, 0) };
            statsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) });
            statsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) });
            // Two star rows by three star columns give six equal cells. The AtlasHeroMetric calls
            // place one metric in each cell by row and column.
            for (int c = 0; c < 3; c++) statsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) });
            // Each metric writes its value TextBlock into a _dash field through the out parameter,
            // so the block stays reachable after this method returns.
            AtlasHeroMetric(statsGrid, 0, 0, "", T("Last Scan", "สแกนล่าสุด"), bannerScanTime + "\n" + T("Completed", "เสร็จสิ้น"), T("View results >", "ดูผลสแกน >"), "#38bdf8", out _dashLastScanTb, () => NavigateTo("Scan"));
            AtlasHeroMetric(statsGrid, 0, 1, "", T("Junk Found", "ขยะที่พบ"), (string.IsNullOrEmpty(lastJunkCount) ? "—" : lastJunkCount) + "\n" + T("last scan", "ล่าสุด"), T("Clean >", "ทำความสะอาด >"), "#f59e0b", out _dashJunkFoundTb, StartDashboardJunkScan);
            AtlasHeroMetric(statsGrid, 0, 2, "", T("Files Scanned", "ไฟล์สแกน"), (string.IsNullOrEmpty(lastFilesScanned) ? "—" : lastFilesScanned) + "\n" + T("files", "ไฟล์"), T("View all >", "ดูทั้งหมด >"), "#38bdf8", out _dashFilesScannedTb, () => NavigateTo("Scan"));
            AtlasHeroMetric(statsGrid, 1, 0, "", T("Storage Used", "พื้นที่ใช้"), FmtBytes(usedBytes) + "\nof " + FmtBytes(totalBytes), T("Analyze >", "วิเคราะห์ >"), "#a78bfa", out _dashStorageTb, StartDashboardFolderAnalysis);
            // The cast truncates before subtracting, so 72.9% used gives 100 - 72 = 28/100, while
            // the gauge shows 73%.
            AtlasHeroMetric(statsGrid, 1, 1, "", T("Health Score", "คะแนนสุขภาพ"), (100 - (int)usedPct).ToString() + "/100\n" + healthText, T("Analyze >", "วิเคราะห์ >"), "#22c55e", out _dashHealthTb, StartDashboardFolderAnalysis);
            // This metric shows stored deep-scan total text as it is. Until one exists, it shows a
            // prompt to scan.
            AtlasHeroMetric(statsGrid, 1, 2, "", T("Reclaimable", "ล้างได้อีก"), (string.IsNullOrEmpty(lastDeepScanTotal) ? T("Scan to see", "กดสแกนเพื่อดู") : lastDeepScanTotal) + "\n" + T("from deep scan", "จากการสแกนลึก"), T("Deep Clean >", "ล้างลึก >"), "#2dd4bf", out _dashReclaimableTb, () => NavigateTo("DeepClear"));
            Grid.SetColumn(statsGrid, 1);
            bannerGrid.Children.Add(statsGrid);

            StackPanel veryRightStack = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            // Left content alignment puts the two-line title and subtitle stack flush left inside
            // the wide button.
            Button topScanBtn = new Button { Height = 50, Margin = new Thickness(0, 0, 0, 5), Background = B("#0d9488"), BorderBrush = B("#2dd4bf"), BorderThickness = new Thickness(1), Template = BtnTemplate(), HorizontalContentAlignment = HorizontalAlignment.Left, Cursor = System.Windows.Input.Cursors.Hand };
            StackPanel topScanContent = new StackPanel { Margin = new Thickness(14, 6, 12, 6) };
            topScanContent.Children.Add(new TextBlock { Text = T("Scan Now", "สแกนทันที"), Foreground = Wx(), FontWeight = FontWeights.Bold, FontSize = 14 });
            topScanContent.Children.Add(new TextBlock { Text = T("Run junk scan immediately", "เริ่มสแกนไฟล์ขยะทันที"), Foreground = B("#99f6e4"), FontSize = 10 });
            topScanBtn.Content = topScanContent;
            // Runs the same junk scan as the Junk Found metric and the first step card.
            topScanBtn.Click += (s, e) => StartDashboardJunkScan();
            veryRightStack.Children.Add(topScanBtn);
            veryRightStack.Children.Add(AtlasQuickBtn(T("Deep Clean", "ล้างลึก"), T("Clean 30+ junk sources", "ล้างขยะ 30+ แหล่งทั้งเครื่อง"), () => NavigateTo("DeepClear")));
            veryRightStack.Children.Add(AtlasQuickBtn(T("Large Files", "ไฟล์ขนาดใหญ่"), T("Find files over 500 MB", "ไฟล์ > 500 MB"), StartDashboardLargeFiles));
            veryRightStack.Children.Add(AtlasQuickBtn(T("AI Advisor", "AI ที่ปรึกษา"), T("Get smart tips from AI", "รับคำแนะนำจาก AI"), () => NavigateTo("AiAdvisor")));
            Grid.SetColumn(veryRightStack, 2);
            bannerGrid.Children.Add(veryRightStack);

            Grid stepShell = new Grid { Margin = new Thickness(0, 0, 0, 8) };
            // Four equal star columns, one for each step card placed below.
            for (int c = 0; c < 4; c++) stepShell.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) });
            Grid.SetRow(stepShell, 1);
            shell.Children.Add(stepShell);

            // Step cards 1 to 3 show the stored junk, large-file and deep-clean texts with their
            // own fallbacks. Card 4 reuses bannerScanRuns.
            Border c1 = AtlasStepCard(1, "", T("Junk Scan", "สแกนขยะ"), T("Temp, cache & logs", "Temp, cache, logs"), string.IsNullOrEmpty(lastJunkCount) ? "0 MB" : lastJunkCount, T("Scan >", "สแกน >"), "#38bdf8", out _dashStep1Tb, StartDashboardJunkScan);
            Border c2 = AtlasStepCard(2, "", T("Large Files", "ไฟล์ใหญ่"), T("Find files over 500 MB", "ไฟล์ > 500 MB"), string.IsNullOrEmpty(lastLargeScan) ? "—" : lastLargeScan, T("Find >", "ค้นหา >"), "#a78bfa", out _dashStep2Tb, StartDashboardLargeFiles);
            Border c3 = AtlasStepCard(3, "", T("Deep Clean", "ล้างลึก"), T("Clean junk for real", "ล้างขยะให้จริงทั้งเครื่อง"), string.IsNullOrEmpty(lastDeepClean) ? T("Not run yet", "ยังไม่เคยล้าง") : lastDeepClean, T("Open >", "เปิด >"), "#2dd4bf", out _dashStep3Tb, () => NavigateTo("DeepClear"));
            Border c4 = AtlasStepCard(4, "", T("Scan History", "ประวัติสแกน"), T("Latest scan result", "ผลสแกนล่าสุด"), bannerScanRuns, T("View latest >", "ดูล่าสุด >"), "#f59e0b", out _dashStep4Tb, () => NavigateTo("Scan"));
            Grid.SetColumn(c1, 0); stepShell.Children.Add(c1);
            Grid.SetColumn(c2, 1); stepShell.Children.Add(c2);
            Grid.SetColumn(c3, 2); stepShell.Children.Add(c3);
            Grid.SetColumn(c4, 3); stepShell.Children.Add(c4);

            Grid toolsGrid = new Grid { Margin = new Thickness(0, 0, 0, 8) };
            // Five equal star columns, one for each tool card t1 to t5.
            for (int c = 0; c < 5; c++) toolsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) });
            Grid.SetRow(toolsGrid, 2);
            shell.Children.Add(toolsGrid);

            Border t1 = DashboardToolCard(T("Deep Clean", "ล้างลึก"), T("Scan 30+ junk sources and clean for real", "สแกนขยะ 30+ แหล่ง แล้วล้างให้จริง"), "#2dd4bf", () => NavigateTo("DeepClear"));
            // Navigates to the LargeFiles page first, then starts the app cache scan.
            Border t2 = DashboardToolCard(T("App Cache Finder", "ค้นหาแคชแอป"), T("Find CapCut, browser, editor cache", "หาแคช CapCut/เบราว์เซอร์/โปรแกรมตัดต่อ"), "#0ea5e9", () => { NavigateTo("LargeFiles"); StartAppCacheScan(); });
            // Opens the Folders page, then starts a folder usage run rooted at C:\ with the
            // AnalyzeFolders argument and true.
            Border t3 = DashboardToolCard(T("Deep Folder Map", "แผนที่โฟลเดอร์ใหญ่"), T("Analyze C: and scan deeper step by step", "วิเคราะห์ C: แล้วกวาดต่อเป็นรอบ"), "#8b5cf6", () => { NavigateTo("Folders"); StartFolderUsage("C:\\", "AnalyzeFolders", true); });
            Border t4 = DashboardToolCard(T("Recycle Bin", "ถังขยะ Windows"), T("Open items moved by ATLAS Clear", "เปิดรายการที่ย้ายลงถังขยะ"), "#f59e0b", () => NavigateTo("Recycle"));
            Border t5 = DashboardToolCard(T("Safe Settings", "ตั้งค่าปลอดภัย"), T("Theme, language, license status", "ธีม ภาษา และสถานะไลเซนส์"), "#22c55e", () => NavigateTo("Settings"));
            Grid.SetColumn(t1, 0); toolsGrid.Children.Add(t1);
            Grid.SetColumn(t2, 1); toolsGrid.Children.Add(t2);
            Grid.SetColumn(t3, 2); toolsGrid.Children.Add(t3);
            Grid.SetColumn(t4, 3); toolsGrid.Children.Add(t4);
            Grid.SetColumn(t5, 4); toolsGrid.Children.Add(t5);

            Grid tablesGrid = new Grid { Margin = new Thickness(0, 0, 0, 4) };
            // Columns 1 and 3 are fixed 8 px gutters, so the three tables sit in columns 0, 2 and
            // 4. The first table is 1.25 times as wide as each of the others, within the minimum
            // widths.
            tablesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.25, GridUnitType.Star), MinWidth = 300 });
            tablesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8) });
            tablesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star), MinWidth = 230 });
            tablesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8) });
            tablesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star), MinWidth = 230 });
            Grid.SetRow(tablesGrid, 3);
            shell.Children.Add(tablesGrid);

            Border tbl1 = AtlasTableCard();
            Grid.SetColumn(tbl1, 0);
            tablesGrid.Children.Add(tbl1);
            DockPanel drivePanel = new DockPanel();
            tbl1.Child = drivePanel;
            drivePanel.Children.Add(AtlasTblHeader(T("Drive Health", "สุขภาพ Drive"), T("Refresh", "รีเฟรช"), () => RefreshDashboard()));
            _dashDrivesSp = new StackPanel();
            // Drive cards are built right away from the same drive list used for the totals, so
            // the table and gauge agree at build time.
            foreach (DriveInfo d in drives) _dashDrivesSp.Children.Add(BuildDriveCard(d));
            // Without this message, an empty drive list would leave a blank table body.
            if (drives.Count == 0)
            {
                _dashDrivesSp.Children.Add(new TextBlock { Text = T("No fixed drives found.", "ไม่พบ Drive"), Foreground = B("#475569"), FontSize = 12 });
            }
            // The scrollbar is hidden, yet the content can still scroll inside the bounded table
            // row.
            drivePanel.Children.Add(new ScrollViewer { Content = _dashDrivesSp, VerticalScrollBarVisibility = ScrollBarVisibility.Hidden });

            Border tbl2 = AtlasTableCard();
            Grid.SetColumn(tbl2, 2);
            tablesGrid.Children.Add(tbl2);
            DockPanel foldersPanel = new DockPanel();
            tbl2.Child = foldersPanel;
            foldersPanel.Children.Add(AtlasTblHeader(T("Largest Folders", "โฟลเดอร์ใหญ่สุด"), T("Analyze >", "วิเคราะห์ >"), () => NavigateTo("Folders")));
            _dashFoldersSp = new StackPanel();
            // Placeholder text that stays in the panel until it is changed, such as by the
            // largest-folders load started at the end of this method.
            _dashFoldersSp.Children.Add(new TextBlock { Text = "Loading…", Foreground = B("#475569"), FontSize = 12, Margin = new Thickness(0, 4, 0, 0) });
            foldersPanel.Children.Add(new ScrollViewer { Content = _dashFoldersSp, VerticalScrollBarVisibility = ScrollBarVisibility.Hidden });

            Border tbl3 = AtlasTableCard();
            Grid.SetColumn(tbl3, 4);
            tablesGrid.Children.Add(tbl3);
            DockPanel actPanel = new DockPanel();
            tbl3.Child = actPanel;
            // Refills the activity list and writes an update note with the current time to the
            // bottom status.
            actPanel.Children.Add(AtlasTblHeader(T("Recent Activity", "กิจกรรมล่าสุด"), T("Refresh", "รีเฟรช"), () => { FillDashboardActivity(); SetBottomStatus(T("Activity updated", "อัปเดตกิจกรรมล่าสุดแล้ว") + " · " + DateTime.Now.ToString("HH:mm:ss")); }));
            _dashActivitySp = new StackPanel();
            // Called only after _dashActivitySp is assigned just above, before the panel is
            // wrapped in its ScrollViewer.
            FillDashboardActivity();
            actPanel.Children.Add(new ScrollViewer { Content = _dashActivitySp, VerticalScrollBarVisibility = ScrollBarVisibility.Hidden });

            // Both loaders are called last, after every _dash field and panel in the tree has been
            // created and assigned.
            LoadDashboardLargestFolders();
            AutoEstimateReclaimable();
            return shell;
        }
    }
}
