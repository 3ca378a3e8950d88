/*
 * Runs a confirmed deep clean of the selected groups and manages the scheduled auto scan.
 * RunDeepClean splits the ticked rows into in-process, elevated and command groups. It deletes the
 * in-process ones on a thread-pool thread through CleanOneTarget, then hands the rest to
 * BuildElevatedScript and RunElevatedScript behind a UAC prompt, and finally reports and rescans
 * on the UI thread. Schedule state is kept in _schedEnabled, _schedIntervalDays and _schedLastRun,
 * which LoadSchedule and SaveSchedule read from and write to a JSON file at SchedulePath.
 * CheckAutoScanDue starts a junk scan for Pro licenses once the interval has passed, and
 * BuildSchedulerView saves every toggle or interval change at once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Effects;

namespace DriveClearProWpf
{
    public partial class MainWindow : AtlasPlatform.AtlasApp
    {
        /// <summary>
        /// Produces the PowerShell text for the elevated run: deletions for adminRows first, then
        /// the commands of cmdRows. Paths and masks go inside single quotes with each embedded
        /// quote doubled, which is PowerShell's escape there, so a path a'b is written as 'a''b'.
        /// Cmd and CmdArgs are appended as they stand.
        /// </summary>
        private string BuildElevatedScript(List<DeepRow> adminRows, List<DeepRow> cmdRows)
        {
            StringBuilder sb = new StringBuilder();
            // With errors silenced, a locked or missing item is skipped and the script moves on to
            // the next line instead of stopping.
            sb.AppendLine("$ErrorActionPreference = 'SilentlyContinue'");
            sb.AppendLine("Write-Host 'ATLAS Clear - deep clean (administrator)' -ForegroundColor Cyan");
            // Only a wu-download or delivery-opt row among the admin rows causes the update
            // services to be stopped; command rows never do.
            bool stopWu = false;
            foreach (DeepRow r in adminRows)
                if (r.Target.Id == "wu-download" || r.Target.Id == "delivery-opt") stopWu = true;
            if (stopWu)
            {
                // wuauserv and bits are stopped before any deletion and started again only after
                // all deletions have run.
                sb.AppendLine("Write-Host 'Stopping Windows Update service...'");
                sb.AppendLine("Stop-Service -Name wuauserv -Force");
                sb.AppendLine("Stop-Service -Name bits -Force");
            }
            foreach (DeepRow r in adminRows)
            {
                sb.AppendLine("Write-Host '--- " + r.Target.Id + "'");
                foreach (string p in r.Paths)
                {
                    string esc = p.Replace("'", "''");
                    // ContentsOnly keeps the folder itself and removes what is inside it, narrowed
                    // by -Filter when a FileMask is set; otherwise the path itself is removed.
                    if (r.Target.ContentsOnly)
                    {
                        if (!string.IsNullOrEmpty(r.Target.FileMask))
                            sb.AppendLine("Get-ChildItem -LiteralPath '" + esc + "' -Filter '" + r.Target.FileMask.Replace("'", "''") + "' -Force | Remove-Item -Force -Recurse");
                        else
                            sb.AppendLine("Get-ChildItem -LiteralPath '" + esc + "' -Force | Remove-Item -Force -Recurse");
                    }
                    else sb.AppendLine("Remove-Item -LiteralPath '" + esc + "' -Force -Recurse");
                }
            }
            // Services restart before the command rows, so those commands run with Windows Update
            // back on.
            if (stopWu)
            {
                sb.AppendLine("Start-Service -Name wuauserv");
                sb.AppendLine("Start-Service -Name bits");
            }
            // A command row with an empty Cmd adds nothing to the script, not even its header
            // line.
            foreach (DeepRow r in cmdRows)
            {
                if (!string.IsNullOrEmpty(r.Target.Cmd))
                {
                    sb.AppendLine("Write-Host '--- " + r.Target.Id + " : " + r.Target.Cmd + " " + r.Target.CmdArgs + "' -ForegroundColor Yellow");
                    // The call operator runs Cmd with CmdArgs appended after a single space.
                    sb.AppendLine("& " + r.Target.Cmd + " " + r.Target.CmdArgs);
                }
            }
            // The pause lets the user read the output before the elevated console window closes.
            sb.AppendLine("Write-Host 'Done. This window closes in 5 seconds.' -ForegroundColor Green");
            sb.AppendLine("Start-Sleep -Seconds 5");
            return sb.ToString();
        }

        /// <summary>
        /// Writes the script to atlas-deep-clean.ps1 under LocalApplicationData\DriveClearPro and
        /// runs it through an elevated PowerShell. The call blocks until that process exits, so it
        /// has to run off the UI thread. It returns false on any exception, which includes a
        /// declined UAC prompt, and false when the file read back no longer matches.
        /// </summary>
        private bool RunElevatedScript(string scriptText)
        {
            try
            {
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DriveClearPro");
                Directory.CreateDirectory(dir);
                string ps1 = Path.Combine(dir, "atlas-deep-clean.ps1");
                // The UTF-8 byte-order mark lets Windows PowerShell read non-ASCII characters in
                // paths correctly instead of treating the file as the ANSI code page.
                File.WriteAllText(ps1, scriptText, new UTF8Encoding(true));
                // keep the script open with writers and deleters shut out until the elevated run has ended, and run it only if it is still ours
                using FileStream held = new FileStream(ps1, FileMode.Open, FileAccess.Read, FileShare.Read);
                // A mismatch returns false, so the caller reports the admin tasks as skipped.
                if (new StreamReader(held, Encoding.UTF8).ReadToEnd() != scriptText) return false;
                // -NoProfile skips user profile scripts, and -ExecutionPolicy Bypass lets the
                // unsigned script file run whatever the machine's policy is.
                ProcessStartInfo psi = new ProcessStartInfo("powershell.exe", "-NoProfile -ExecutionPolicy Bypass -File \"" + ps1 + "\"")
                {
                    UseShellExecute = true,
                    Verb = "runas",
                };
                Process p = Process.Start(psi);
                // Waiting here keeps the held stream open for the whole elevated run, because the
                // using declaration only disposes it when the method returns.
                if (p != null) p.WaitForExit();
                // The script's exit code is not examined; reaching this point counts as success.
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Asks for confirmation, then partitions the selected rows and cleans them off the UI
        /// thread. The worker thread re-enters the UI thread twice: synchronously for the admin
        /// notice and asynchronously for the result.
        /// </summary>
        private void RunDeepClean()
        {
            List<DeepRow> selected = new List<DeepRow>();
            foreach (DeepRow r in _deepRows) if (r.Selected) selected.Add(r);
            if (selected.Count == 0)
            {
                MessageBox.Show(T("Tick at least one group first.", "ติ๊กเลือกอย่างน้อย 1 กลุ่มก่อน"), "ATLAS Clear™");
                return;
            }
            bool th = _lang == "TH";
            long total = 0;
            StringBuilder list = new StringBuilder();
            int cautionCount = 0;
            foreach (DeepRow r in selected)
            {
                total += r.Bytes;
                // Any row with Level 1 or higher counts as a caution row, and even one of them
                // puts the "Check first" line at the top of the confirmation text.
                if (r.Target.Level >= 1) cautionCount++;
                list.AppendLine("• " + (th ? r.Target.TitleTh : r.Target.TitleEn) + "  (" + DeepSizeText(r) + ")");
            }
            string warn = T("Permanently clean the selected groups?\n\n", "ล้างกลุ่มที่เลือกแบบถาวร?\n\n")
                + list.ToString() + "\n"
                + T("Space to reclaim: ", "พื้นที่ที่จะได้คืน: ") + FmtBytes(total) + "\n\n"
                + T("Items are deleted permanently, not moved to the Recycle Bin — moving to the bin would not free any space.", "รายการเหล่านี้จะถูกลบถาวร ไม่ผ่านถังขยะ เพราะการย้ายลงถังขยะไม่ได้คืนพื้นที่จริง");
            if (cautionCount > 0) warn = T("Some selected groups are marked Check first.\n\n", "มีบางกลุ่มที่ติดป้าย ลบได้ ควรดูก่อน\n\n") + warn;
            if (MessageBox.Show(warn, T("Confirm deep clean", "ยืนยันการล้างลึก"), MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes) return;

            List<DeepRow> userRows = new List<DeepRow>();
            List<DeepRow> adminRows = new List<DeepRow>();
            List<DeepRow> cmdRows = new List<DeepRow>();
            // Level 3 rows always go to the command script. NeedsAdmin rows go to the elevated
            // script only when this process is not already elevated. For example, a Level 0
            // NeedsAdmin row while running as administrator is cleaned in-process with the user
            // rows.
            bool admin = IsAdminNow();
            foreach (DeepRow r in selected)
            {
                if (r.Target.Level == 3) cmdRows.Add(r);
                else if (r.Target.NeedsAdmin && !admin) adminRows.Add(r);
                else userRows.Add(r);
            }

            SetBusy(true, T("Cleaning...", "กำลังล้าง..."));
            ThreadPool.QueueUserWorkItem(delegate
            {
                long freed = 0;
                // A failure in one row is swallowed so the remaining rows still run. freed counts
                // only what CleanOneTarget returns, never space freed by the elevated script.
                foreach (DeepRow r in userRows) { try { freed += CleanOneTarget(r); } catch { } }
                bool elevatedRan = false;
                if (adminRows.Count > 0 || cmdRows.Count > 0)
                {
                    string script = BuildElevatedScript(adminRows, cmdRows);
                    // Invoke waits until the message box is dismissed, so the notice always
                    // appears before the UAC prompt and never on top of it.
                    Dispatcher.Invoke(new Action(delegate
                    {
                        MessageBox.Show(T("Windows will now ask for administrator permission to finish the remaining items.", "ขั้นตอนต่อไปต้องใช้สิทธิ์แอดมิน Windows จะถามยืนยันก่อนทำงาน"), "ATLAS Clear™");
                    }));
                    elevatedRan = RunElevatedScript(script);
                }
                Dispatcher.BeginInvoke(new Action(delegate
                {
                    SetBusy(false, "");
                    string msg = T("Cleaned: ", "ล้างแล้ว: ") + FmtBytes(freed);
                    // elevatedRan is false for a declined prompt and for every other failure, and
                    // all of these cases are shown as permission denied.
                    if (adminRows.Count > 0 || cmdRows.Count > 0)
                        msg += elevatedRan ? T(" · admin tasks finished", " · งานที่ต้องใช้แอดมินทำเสร็จแล้ว") : T(" · admin tasks skipped (permission denied)", " · ข้ามงานที่ต้องใช้แอดมิน (ไม่ได้อนุญาต)");
                    SetTopStatus(msg, true);
                    SetBottomStatus(msg);
                    try
                    {
                        // Saving these notes is best effort; if it fails, the result message and
                        // the rescan still happen.
                        AtlasAI.Remember("lastDeepClean", T("freed ", "คืนพื้นที่ ") + FmtBytes(freed));
                        AtlasAI.Remember("lastDeepCleanAt", DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
                    }
                    catch { }
                    _dashCache = null;
                    MessageBox.Show(msg + "\n\n" + T("Re-scanning to show the new numbers.", "กำลังสแกนใหม่เพื่ออัปเดตตัวเลข"), "ATLAS Clear™");
                    // MessageBox is modal, so the rescan only starts after the user closes the
                    // result message.
                    StartDeepScan();
                }));
            });
        }

        // ---- Scheduler (helpers) ----
        private void LoadSchedule()
        {
            // A missing file leaves the fields as they were. Missing keys fall back to disabled, 7
            // days and an empty last run. Because the fields are assigned one by one, a conversion
            // error part-way through leaves the earlier fields updated and the later ones
            // unchanged.
            try
            {
                if (!File.Exists(SchedulePath)) return;
                var ser = new System.Web.Script.Serialization.JavaScriptSerializer();
                var d = ser.Deserialize<Dictionary<string, object>>(File.ReadAllText(SchedulePath, Encoding.UTF8));
                _schedEnabled = d.ContainsKey("enabled") && Convert.ToBoolean(d["enabled"]);
                _schedIntervalDays = d.ContainsKey("intervalDays") ? Convert.ToInt32(d["intervalDays"]) : 7;
                _schedLastRun = d.ContainsKey("lastRun") ? Convert.ToString(d["lastRun"]) : "";
            }
            catch { }
        }

        /// <summary>
        /// Writes all three schedule fields as one JSON object and returns false on any failure, so
        /// callers can warn the user.
        /// </summary>
        private bool SaveSchedule()
        {
            try
            {
                // Creating the folder first lets the first save succeed on a machine where the
                // folder does not exist yet.
                Directory.CreateDirectory(Path.GetDirectoryName(SchedulePath));
                var ser = new System.Web.Script.Serialization.JavaScriptSerializer();
                var d = new Dictionary<string, object>();
                d["enabled"] = _schedEnabled;
                d["intervalDays"] = _schedIntervalDays;
                d["lastRun"] = _schedLastRun;
                File.WriteAllText(SchedulePath, ser.Serialize(d), Encoding.UTF8);
                return true;
            }
            catch { return false; }
        }

        private void CheckAutoScanDue()
        {
            // The scan needs both the toggle and a Pro license, so an expired license stops auto
            // scans even when the toggle is left on.
            if (!_schedEnabled) return;
            if (!GetLicense().IsPro) return;
            DateTime last;
            // An empty or unparseable last run becomes MinValue, which makes the scan due at once.
            if (!DateTime.TryParse(_schedLastRun, out last)) last = DateTime.MinValue;
            // Only whole days count: a last run 6 days ago with a 7-day interval gives 6 < 7 and
            // nothing happens, while 7 days ago starts the scan. An interval of 0 or less starts
            // it on every call.
            if ((DateTime.Today - last.Date).TotalDays < _schedIntervalDays) return;
            // Background priority runs the scan only after the dispatcher's higher-priority work,
            // such as layout and rendering, is done.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate
            {
                SetBottomStatus(T("Auto scan running...", "กำลังสแกนอัตโนมัติ..."));
                // The date is recorded and saved before the scan starts, so a scan that fails
                // still counts as the run for this interval. The yyyy-MM-dd format is what
                // TryParse reads back.
                _schedLastRun = DateTime.Today.ToString("yyyy-MM-dd");
                SaveSchedule();
                StartDashboardJunkScan();
            }));
        }

        /// <summary>
        /// The fields change before the save is attempted, so after a failed save the running app
        /// keeps the new choice while the file still holds the old one.
        /// </summary>
        private void SaveScheduleChoice(bool enabled, int days, TextBlock statusTb)
        {
            _schedEnabled = enabled; _schedIntervalDays = days;
            if (!SaveSchedule()) { MessageBox.Show(T("Could not save the Auto Scan settings.", "บันทึกการตั้งค่าสแกนอัตโนมัติไม่สำเร็จ"), "ATLAS Clear™"); return; }
            if (statusTb != null) statusTb.Text = T("Saved", "บันทึกแล้ว") + " ✓";
        }

        private UIElement BuildSchedulerView()
        {
            bool isPro = GetLicense().IsPro;
            ScrollViewer root = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Padding = new Thickness(22, 18, 22, 18) };
            StackPanel sp = new StackPanel { MaxWidth = 720 };
            root.Content = sp;

            sp.Children.Add(SectionTitle(T("Auto Scan", "สแกนอัตโนมัติ")));

            // Without Pro the page shows only the activation card and returns early, so none of
            // the schedule controls exist.
            if (!isPro)
            {
                Border overlay = new Border { Background = B("#111827"), BorderBrush = B("#f59e0b"), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(12), Padding = new Thickness(24, 20, 24, 20), Margin = new Thickness(0, 0, 0, 12) };
                StackPanel ov = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center };
                ov.Children.Add(new TextBlock { Text = T("Pro Feature", "ฟีเจอร์ Pro"), Foreground = B("#f59e0b"), FontSize = 13, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 6), HorizontalAlignment = HorizontalAlignment.Center });
                ov.Children.Add(new TextBlock { Text = T("Scheduled auto-scan keeps your drive clean without manual effort.", "สแกนอัตโนมัติตามกำหนด ทำให้ดิสก์สะอาดโดยไม่ต้องรันเอง"), Foreground = B("#94a3b8"), FontSize = 13, TextWrapping = TextWrapping.Wrap, TextAlignment = TextAlignment.Center, MaxWidth = 540, Margin = new Thickness(0, 0, 0, 16), LineHeight = 20 });
                Button actBtn = RoundedBtn(T("Activate License", "Activate License"), "#f59e0b", "#f1f5f9");
                actBtn.HorizontalAlignment = HorizontalAlignment.Center;
                actBtn.Click += delegate { NavigateTo("License"); };
                ov.Children.Add(actBtn);
                overlay.Child = ov;
                sp.Children.Add(overlay);
                return root;
            }

            Border schedCard = new Border { Background = B("#111827"), BorderBrush = B("#263244"), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(12), Padding = new Thickness(20, 18, 20, 18), Margin = new Thickness(0, 0, 0, 12) };
            StackPanel sc = new StackPanel();
            schedCard.Child = sc;

            TextBlock statusTb = new TextBlock { Foreground = B("#22c55e"), FontSize = 12, Margin = new Thickness(0, 6, 0, 0) };

            Grid togRow = new Grid { Margin = new Thickness(0, 0, 0, 14) };
            togRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            togRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            StackPanel togLbl = new StackPanel();
            togLbl.Children.Add(new TextBlock { Text = T("Enable Auto Scan", "เปิดสแกนอัตโนมัติ"), Foreground = Wx(), FontSize = 15, FontWeight = FontWeights.Bold });
            togLbl.Children.Add(new TextBlock { Text = T("Runs junk scan at startup when interval has passed.", "สแกนไฟล์ขยะอัตโนมัติทุกครั้งที่เปิดโปรแกรม"), Foreground = B("#64748b"), FontSize = 12, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0) });
            Grid.SetColumn(togLbl, 0);
            togRow.Children.Add(togLbl);
            // togOn is a local captured by the click handler and flipped on each click. Knob
            // offsets 3 and 23 are the two ends of the track: 48 wide minus a 22-wide knob minus
            // 3.
            bool togOn = _schedEnabled;
            Border togBorder = new Border { Width = 48, Height = 26, CornerRadius = new CornerRadius(13), Background = togOn ? B("#22c55e") : B("#334155"), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(16, 0, 0, 0), Cursor = Cursors.Hand };
            Border togKnob = new Border { Width = 22, Height = 22, CornerRadius = new CornerRadius(11), Background = B("#ffffff"), Margin = togOn ? new Thickness(23, 2, 0, 0) : new Thickness(3, 2, 0, 0), HorizontalAlignment = HorizontalAlignment.Left };
            togBorder.Child = togKnob;
            togBorder.MouseLeftButtonUp += delegate
            {
                togOn = !togOn;
                togBorder.Background = togOn ? B("#22c55e") : B("#334155");
                togKnob.Margin = togOn ? new Thickness(23, 2, 0, 0) : new Thickness(3, 2, 0, 0);
                // The current interval is passed along so that toggling does not reset it.
                SaveScheduleChoice(togOn, _schedIntervalDays, statusTb);
            };
            Grid.SetColumn(togBorder, 1);
            togRow.Children.Add(togBorder);
            sc.Children.Add(togRow);
            sc.Children.Add(new TextBlock { Text = T("Scan interval", "ความถี่การสแกน"), Foreground = Wx(), FontSize = 13, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 8) });
            WrapPanel ivPanel = new WrapPanel { Margin = new Thickness(0, 0, 0, 14) };
            // If the stored interval is not 7, 14 or 30, for example 10 read from the file, no
            // button starts highlighted until one is clicked.
            int[] ivDays = { 7, 14, 30 };
            string[] ivLabels = { T("Weekly", "ทุกสัปดาห์"), T("Every 2 weeks", "ทุก 2 สัปดาห์"), T("Monthly", "ทุกเดือน") };
            Button[] ivBtns = new Button[3];
            for (int i = 0; i < 3; i++)
            {
                bool sel = _schedIntervalDays == ivDays[i];
                Button b = new Button { Content = ivLabels[i], Background = sel ? B("#0ea5e9") : B("#1e293b"), Foreground = Wx(), BorderBrush = sel ? B("#0ea5e9") : B("#334155"), BorderThickness = new Thickness(1), Padding = new Thickness(16, 8, 16, 8), Margin = new Thickness(0, 0, 8, 0), Cursor = Cursors.Hand, Tag = ivDays[i] };
                Style ivSt = new Style(typeof(Button));
                ivSt.Setters.Add(new Setter(Button.TemplateProperty, BtnTemplate()));
                b.Style = ivSt;
                ivBtns[i] = b;
                ivPanel.Children.Add(b);
            }
            for (int i = 0; i < 3; i++)
            {
                // ivD is copied once per iteration so that each handler captures its own interval;
                // capturing the shared loop variable i would hand every handler the final value 3.
                Button b = ivBtns[i]; int ivD = ivDays[i];
                b.Click += delegate
                {
                    // Tag holds each button's day count, so only the clicked button is highlighted
                    // and the other two are reset.
                    foreach (Button oth in ivBtns) { bool s2 = (int)oth.Tag == ivD; oth.Background = s2 ? B("#0ea5e9") : B("#1e293b"); oth.BorderBrush = s2 ? B("#0ea5e9") : B("#334155"); }
                    _schedIntervalDays = ivD;
                    SaveScheduleChoice(_schedEnabled, ivD, statusTb);
                };
            }
            sc.Children.Add(ivPanel);

            // This text is fixed when the view is built, so an auto scan that runs later only
            // shows here once the view is built again.
            string lastScan = string.IsNullOrEmpty(_schedLastRun) ? T("Never", "ไม่เคยสแกน") : _schedLastRun;
            sc.Children.Add(new TextBlock { Text = T("Last auto scan: ", "สแกนล่าสุด: ") + lastScan, Foreground = B("#64748b"), FontSize = 12, Margin = new Thickness(0, 0, 0, 4) });
            sc.Children.Add(statusTb);
            sp.Children.Add(schedCard);

            Button manBtn = RoundedBtn(T("Run Junk Scan Now", "สแกนไฟล์ขยะทันที"), "#22c55e", "#f1f5f9");
            manBtn.HorizontalAlignment = HorizontalAlignment.Left;
            // A manual scan does not touch _schedLastRun, so it does not delay the next automatic
            // scan.
            manBtn.Click += delegate { StartDashboardJunkScan(); };
            sp.Children.Add(manBtn);

            return root;
        }
    }
}
