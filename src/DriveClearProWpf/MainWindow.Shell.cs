using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AtlasPlatform;

namespace DriveClearProWpf
{
    // The window itself: start, sidebar, header, status bar, page switching and the busy overlay.
    public partial class MainWindow : AtlasApp
    {
        // ---- Dashboard ----
        UIElement _dashCache;
        TextBlock _dashLastScanTb, _dashJunkFoundTb, _dashFilesScannedTb, _dashStorageTb, _dashHealthTb, _dashReclaimableTb;
        TextBlock _dashStep1Tb, _dashStep2Tb, _dashStep3Tb, _dashStep4Tb;
        StackPanel _dashDrivesSp, _dashFoldersSp, _dashActivitySp;
        List<StorageItem> _dashFolderCacheItems;
        DateTime _dashFolderCacheAt;
        bool _estimatingReclaimable;

        // ---- Deep Clean ----
        bool _deepScanning, _deepScanned;
        string _deepLastGroup = "";
        List<DeepRow> _deepRows = new List<DeepRow>();
        StackPanel _deepList, _deepHintHost;
        TextBlock _deepProgressTb, _deepSummaryTb;
        Button _deepCleanBtn;

        // ---- Space Map ----
        StackPanel _spaceList;
        TextBlock _spaceStatusTb;
        bool _spaceScanning;

        // ---- Auto Scan ----
        bool _schedEnabled;
        int _schedIntervalDays = 7;
        string _schedLastRun = "";
        readonly string SchedulePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DriveClearPro", "schedule.json");

        // ---- Shell ----
        static readonly string[][] Pages =
        {
            new[] { "Dashboard", "Dashboard", "แดชบอร์ด" },
            new[] { "Scan", "Junk Scan", "สแกนไฟล์ขยะ" },
            new[] { "LargeFiles", "Large Files", "ไฟล์ขนาดใหญ่" },
            new[] { "OldFiles", "Old & Duplicate Files", "ไฟล์เก่าและไฟล์ซ้ำ" },
            new[] { "Folders", "Folder Analysis", "วิเคราะห์โฟลเดอร์" },
            new[] { "SpaceMap", "Space Map", "พื้นที่หายไปไหน" },
            new[] { "DeepClear", "Deep Clean", "ล้างลึก" },
            new[] { "Recycle", "Recycle Bin", "ถังขยะ Windows" },
            new[] { "Scheduler", "Auto Scan", "สแกนอัตโนมัติ" },
            new[] { "AiAdvisor", "AI Advisor", "AI ที่ปรึกษา" },
            new[] { "License", "License", "ไลเซนส์" },
            new[] { "Settings", "Settings", "ตั้งค่า" },
            new[] { "Help", "Help & Guide", "คู่มือ" },
        };
        readonly Dictionary<string, Border> _navItems = new Dictionary<string, Border>();
        string _currentPage = "Dashboard";
        Border _pageHost;
        TextBlock _headerTitleTb, _topStatusTb, _bottomStatusTb;
        bool _busyOperation;
        string _busyMsg = "";
        Border _busyOverlay;
        TextBlock _busyTb;

        public MainWindow()
        {
            Title = "ATLAS Clear™";
            Width = 1360; Height = 880; MinWidth = 1100; MinHeight = 700;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Background = BgMain();
            LoadSchedule();
            LoadAtlasKey();
            BuildShell();
            NavigateTo("Dashboard");
            CheckAutoScanDue();
        }

        void BuildShell()
        {
            var root = new Grid();
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(232) });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var side = new DockPanel();
            // The sidebar stays dark in both themes: its drive rows are drawn for a dark fill.
            root.Children.Add(new Border { Background = B("#111827"), BorderBrush = BgBdr(), BorderThickness = new Thickness(0, 0, 1, 0), Child = side });

            var logo = new StackPanel { Margin = new Thickness(20, 20, 20, 16) };
            logo.Children.Add(new TextBlock { Text = "ATLAS Clear™", Foreground = Wx(), FontSize = 20, FontWeight = FontWeights.Bold });
            logo.Children.Add(new TextBlock { Text = "v" + AtlasApiService.AppVersion + " · DriveClear Pro", Foreground = B("#94a3b8"), FontSize = 11 });
            DockPanel.SetDock(logo, Dock.Top);
            side.Children.Add(logo);

            var drives = new StackPanel { Margin = new Thickness(16, 8, 16, 14) };
            DockPanel.SetDock(drives, Dock.Bottom);
            side.Children.Add(drives);
            var fixedDrives = new List<DriveInfo>();
            try { fixedDrives = DriveInfo.GetDrives().Where(d => d.IsReady && d.DriveType == DriveType.Fixed).ToList(); } catch { }
            var sys = fixedDrives.FirstOrDefault(d => d.Name.StartsWith("C", StringComparison.OrdinalIgnoreCase)) ?? fixedDrives.FirstOrDefault();
            if (sys != null && sys.TotalSize > 0)
            {
                double pct = (sys.TotalSize - sys.AvailableFreeSpace) * 100.0 / sys.TotalSize;
                string color = pct < 70 ? "#22c55e" : pct < 86 ? "#f59e0b" : pct < 95 ? "#f97316" : "#ef4444";
                var ring = new Grid { HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 0, 0, 6) };
                ring.Children.Add(BuildHealthRing(pct, color));
                var ringText = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
                ringText.Children.Add(new TextBlock { Text = pct.ToString("F0") + "%", Foreground = Wx(), FontSize = 18, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center });
                ringText.Children.Add(new TextBlock { Text = sys.Name.TrimEnd('\\') + " " + T("used", "ใช้ไป"), Foreground = B(color), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center });
                ring.Children.Add(ringText);
                drives.Children.Add(ring);
            }
            foreach (var d in fixedDrives) drives.Children.Add(BuildDriveRow(d));

            var nav = new StackPanel { Margin = new Thickness(10, 0, 10, 0) };
            _navItems.Clear();
            foreach (var p in Pages)
            {
                string page = p[0];
                var item = new Border
                {
                    CornerRadius = new CornerRadius(8), Padding = new Thickness(12, 8, 12, 8), Margin = new Thickness(0, 0, 0, 2),
                    Cursor = Cursors.Hand, Background = Brushes.Transparent,
                    Child = new TextBlock { Text = T(p[1], p[2]), Foreground = B("#e2e8f0"), FontSize = 13 }
                };
                item.MouseLeftButtonUp += delegate { NavigateTo(page); };
                _navItems[page] = item;
                nav.Children.Add(item);
            }
            side.Children.Add(new ScrollViewer { Content = nav, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });

            var main = new DockPanel();
            Grid.SetColumn(main, 1);
            root.Children.Add(main);

            var header = new Grid();
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _headerTitleTb = new TextBlock { Foreground = TxMain(), FontSize = 18, FontWeight = FontWeights.Bold, VerticalAlignment = VerticalAlignment.Center };
            _topStatusTb = new TextBlock { Foreground = TxSub(), FontSize = 12, VerticalAlignment = VerticalAlignment.Center, MaxWidth = 620, TextTrimming = TextTrimming.CharacterEllipsis };
            Grid.SetColumn(_topStatusTb, 1);
            header.Children.Add(_headerTitleTb);
            header.Children.Add(_topStatusTb);
            var headerBar = new Border { Background = BgCard(), BorderBrush = BgBdr(), BorderThickness = new Thickness(0, 0, 0, 1), Padding = new Thickness(22, 12, 22, 12), Child = header };
            DockPanel.SetDock(headerBar, Dock.Top);
            main.Children.Add(headerBar);

            _bottomStatusTb = new TextBlock { Text = T("Ready", "พร้อมใช้งาน"), Foreground = TxSub(), FontSize = 11, TextTrimming = TextTrimming.CharacterEllipsis };
            var statusBar = new Border { Background = BgCard(), BorderBrush = BgBdr(), BorderThickness = new Thickness(0, 1, 0, 0), Padding = new Thickness(22, 6, 22, 6), Child = _bottomStatusTb };
            DockPanel.SetDock(statusBar, Dock.Bottom);
            main.Children.Add(statusBar);

            _pageHost = new Border();
            main.Children.Add(_pageHost);
            Content = root;
        }

        void NavigateTo(string page)
        {
            var entry = Pages.FirstOrDefault(p => p[0] == page);
            if (entry == null || _pageHost == null) return;
            _currentPage = page;
            _busyOverlay = null;
            UIElement view;
            switch (page)
            {
                case "Dashboard": view = _dashCache ?? (_dashCache = BuildDashboard()); break;
                case "Scan": view = BuildScanView(); break;
                case "LargeFiles": view = BuildLargeFilesView(); break;
                case "OldFiles": view = BuildOldFilesView(); break;
                case "Folders": view = BuildFoldersView(); break;
                case "SpaceMap": view = BuildSpaceMapView(); break;
                case "DeepClear": view = BuildDeepCleanView(); break;
                case "Recycle": view = BuildRecycleView(); break;
                case "Scheduler": view = BuildSchedulerView(); break;
                case "AiAdvisor": view = BuildAiAdvisorView(); break;
                case "License": view = BuildLicenseView(); break;
                case "Settings": view = BuildSettingsView(); break;
                default: view = BuildHelpView(); break;
            }
            _pageHost.Child = view;
            _headerTitleTb.Text = T(entry[1], entry[2]);
            foreach (var kv in _navItems)
                kv.Value.Background = kv.Key == page ? B("#0e7490") : Brushes.Transparent;
            if (_busyOperation) SetBusy(true, _busyMsg);
        }

        void RebuildUi()
        {
            _dashCache = null;
            Background = BgMain();
            BuildShell();
            NavigateTo(_currentPage);
        }

        void RefreshDashboard()
        {
            _dashCache = null;
            NavigateTo("Dashboard");
        }

        void SetTopStatus(string msg, bool ok)
        {
            if (_topStatusTb == null) return;
            _topStatusTb.Text = msg;
            _topStatusTb.Foreground = ok ? BD("#22c55e") : BD("#f59e0b");
        }

        void SetBottomStatus(string msg)
        {
            if (_bottomStatusTb != null) _bottomStatusTb.Text = msg;
        }

        // ---- Busy overlay ----

        void AttachBusyOverlay(Panel root)
        {
            _busyTb = new TextBlock { Foreground = TxMain(), FontSize = 14, FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap, TextAlignment = TextAlignment.Center, MaxWidth = 480 };
            var box = new StackPanel();
            box.Children.Add(new ProgressBar { IsIndeterminate = true, Height = 4, Width = 260, Margin = new Thickness(0, 0, 0, 14) });
            box.Children.Add(_busyTb);
            _busyOverlay = new Border
            {
                Background = Ba("#020617", 160), Visibility = Visibility.Collapsed,
                Child = new Border
                {
                    Background = BgCard(), BorderBrush = BgBdr(), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(12),
                    Padding = new Thickness(28, 22, 28, 22), HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center, Effect = CardShadow(true), Child = box
                }
            };
            Grid.SetRowSpan(_busyOverlay, 99);
            Grid.SetColumnSpan(_busyOverlay, 99);
            root.Children.Add(_busyOverlay);
        }

        void SetBusy(bool on, string msg)
        {
            _busyOperation = on;
            _busyMsg = msg;
            if (_busyOverlay != null)
            {
                _busyOverlay.Visibility = on ? Visibility.Visible : Visibility.Collapsed;
                _busyTb.Text = msg;
            }
            if (on && !string.IsNullOrEmpty(msg)) SetBottomStatus(msg);
            Cursor = on ? Cursors.AppStarting : null;
        }

        async Task<T> RunBusyAsync<T>(string msg, Func<T> work)
        {
            SetBusy(true, msg);
            try { return await Task.Run(work); }
            finally { SetBusy(false, ""); }
        }
    }
}
