/*
 * Builds three of the main window's pages in code: the license page, the settings page and the
 * help guide. Each builder creates a new ScrollViewer around a StackPanel on every call and
 * returns it, so a page shows the state of the fields it reads at the moment it is built. The
 * license page reads _atlasKey and _atlasResult and shows either an activated card or a key entry
 * form. Activation checks the key locally first and, only if that fails, asks the ATLAS server on
 * a pool thread before returning to the UI thread. After a license, language or theme change, the
 * handlers call RefreshLicense and NavigateTo("License"), or RebuildUi, so the pages are built
 * again from the new state.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AtlasPlatform;

namespace DriveClearProWpf
{
    public partial class MainWindow
    {
        // ── License page (ATLAS™ PRO wording + real activation) ────────────
        private UIElement BuildLicenseView()
        {
            // The ScrollViewer is the element returned to the caller. The StackPanel inside it
            // collects the title and the license card, and the same outer/root pattern is repeated
            // by the other two builders.
            var outer = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Padding = new Thickness(24, 20, 24, 20) };
            var root = new StackPanel();
            outer.Content = root;
            root.Children.Add(SectionTitle("ATLAS AI™ License"));

            var licCard = new Border { Background = AtlasApp.B("#111827"), BorderBrush = AtlasApp.B("#263244"),
                BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(10),
                Padding = new Thickness(24, 20, 24, 20), MaxWidth = 600 };
            var licStack = new StackPanel();

            // Both flags are read once, when the page is built. The page does not track later
            // license changes by itself, which is why every handler below rebuilds it by calling
            // NavigateTo("License").
            bool isPro = CanUseAiAdvisor();
            bool hasLive = HasLiveAiLicense();
            var statusRow = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 16) };
            statusRow.Children.Add(new Border { Width = 10, Height = 10, CornerRadius = new CornerRadius(5),
                Background = AtlasApp.B(isPro ? "#22c55e" : "#ef4444"), VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 8, 0) });
            // With a live license, the tier's first letter is upper-cased and the rest is kept,
            // with "pro" used when Tier is null. For example, Tier "enterprise" and AiLevel 3 give
            // "ATLAS Enterprise · AI Level 3". Pro without a live license, or no Pro at all, uses
            // fixed translated text instead.
            string statusText = isPro
                ? (hasLive ? "ATLAS " + (_atlasResult.Tier ?? "pro").Substring(0, 1).ToUpper() + (_atlasResult.Tier ?? "pro").Substring(1)
                      + " · AI Level " + _atlasResult.AiLevel
                    : AtlasApp.T("ATLAS Pro Advisor ready", "ATLAS Pro Advisor พร้อมใช้งาน"))
                : AtlasApp.T("Not activated", "ยังไม่ได้ Activate");
            statusRow.Children.Add(new TextBlock { Text = statusText, Foreground = AtlasApp.Wx(), FontSize = 14, FontWeight = FontWeights.Bold });
            licStack.Children.Add(statusRow);

            licStack.Children.Add(new TextBlock { Text = "Machine ID", Foreground = AtlasApp.B("#64748b"), FontSize = 11, Margin = new Thickness(0, 0, 0, 5) });
            var midGrid = new Grid();
            midGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            midGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // The machine ID is shown read-only so it can be selected or copied but not edited. It
            // is the same value that is sent to the server during online activation below.
            var midBox = new TextBox { Text = LicenseService.MachineId(), IsReadOnly = true,
                Background = AtlasApp.B("#0b1220"), Foreground = AtlasApp.B("#38bdf8"),
                BorderBrush = AtlasApp.B("#263244"), BorderThickness = new Thickness(1),
                Padding = new Thickness(10, 7, 10, 7), FontFamily = new FontFamily("Consolas"), FontSize = 12, Margin = new Thickness(0, 0, 0, 0) };
            midGrid.Children.Add(midBox);
            var copyBtn = RoundedBtn(AtlasApp.T("Copy", "คัดลอก"), "#1a2535", "#f1f5f9");
            copyBtn.Width = 72; copyBtn.Margin = new Thickness(8, 0, 0, 0);
            // Copies whatever the read-only box currently holds, which is the machine ID it was
            // filled with when the page was built.
            copyBtn.Click += (_, _) => { Clipboard.SetText(midBox.Text); SetBottomStatus(AtlasApp.T("Copied!", "คัดลอกแล้ว!")); };
            Grid.SetColumn(copyBtn, 1);
            midGrid.Children.Add(copyBtn);
            licStack.Children.Add(midGrid);

            // Two layouts share the card: activated users get a confirmation and actions, and
            // everyone else gets the key entry form.
            if (isPro)
            {
                var confirmBox = new Border { Background = AtlasApp.B("#052e16"), BorderBrush = AtlasApp.B("#16a34a"),
                    BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(8), Padding = new Thickness(14, 10, 14, 10), Margin = new Thickness(0, 0, 0, 14) };
                var confirmStack = new StackPanel { Orientation = Orientation.Horizontal };
                confirmStack.Children.Add(new TextBlock { Text = "✓", Foreground = AtlasApp.B("#22c55e"), FontSize = 16,
                    FontWeight = FontWeights.Black, Margin = new Thickness(0, 0, 10, 0) });
                confirmStack.Children.Add(new TextBlock { Text = hasLive
                    ? AtlasApp.T("Live AI license activated on this machine", "Live AI แอคทีเวทแล้วบนเครื่องนี้")
                    : AtlasApp.T("Program Pro license is active. AI Advisor can run in Pro Advisor mode.", "โปรแกรมเป็น Pro แล้ว AI Advisor ใช้งานได้ในโหมด Pro Advisor"),
                    Foreground = AtlasApp.B("#4ade80"), FontSize = 13, FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap });
                confirmBox.Child = confirmStack;
                licStack.Children.Add(confirmBox);

                // The stored key is shown when a live license exists, or when a key is kept even
                // though Pro comes from another source, so a non-empty _atlasKey is still visible.
                if (hasLive || !string.IsNullOrWhiteSpace(_atlasKey))
                {
                    licStack.Children.Add(new TextBlock { Text = AtlasApp.T("ATLAS License Key", "ATLAS License Key"),
                        Foreground = AtlasApp.B("#64748b"), FontSize = 11, Margin = new Thickness(0, 0, 0, 6) });
                    var keyBox = new TextBox { Height = 60, TextWrapping = TextWrapping.Wrap, IsReadOnly = true,
                        Background = AtlasApp.B("#0b1220"), Foreground = AtlasApp.B("#64748b"),
                        BorderBrush = AtlasApp.B("#1e3a1e"), BorderThickness = new Thickness(1),
                        Padding = new Thickness(10), FontFamily = new FontFamily("Consolas"), FontSize = 11,
                        Margin = new Thickness(0, 0, 0, 14), Text = _atlasKey ?? "" };
                    licStack.Children.Add(keyBox);
                }

                var activeBtns = new WrapPanel();
                var tryAiBtn = RoundedBtn(AtlasApp.T("Open AI Advisor", "เปิด AI Advisor"), "#0ea5e9", "#f1f5f9");
                // Opens the AI Advisor page; it is offered in both the live and the Pro Advisor
                // case.
                tryAiBtn.Click += (_, _) => NavigateTo("AiAdvisor");
                activeBtns.Children.Add(tryAiBtn);
                // Deactivation is offered only for a live license, since only that state is held
                // in _atlasKey, _atlasResult and the key file.
                if (hasLive)
                {
                    var removeBtn = RoundedBtn(AtlasApp.T("Deactivate License", "ยกเลิก License"), "#1a2535", "#f1f5f9");
                    removeBtn.Click += (_, _) =>
                    {
                        // The in-memory key and result are cleared first. Any exception from
                        // deleting the key file is swallowed, so the session still counts as
                        // deactivated even if the file stays on disk.
                        _atlasKey = ""; _atlasResult = null;
                        try { if (File.Exists(LicenseService.AtlasKeyPath)) File.Delete(LicenseService.AtlasKeyPath); } catch { }
                        // Refreshing and then navigating back rebuilds this page, so it switches
                        // to whichever branch the cleared state now selects.
                        RefreshLicense(); NavigateTo("License");
                        SetBottomStatus(AtlasApp.T("ATLAS License deactivated.", "ยกเลิก ATLAS License แล้ว"));
                    };
                    activeBtns.Children.Add(removeBtn);
                }
                licStack.Children.Add(activeBtns);
            }
            else
            {
                // Entry form for users without Pro. The label states the required "ATLAS-" prefix
                // that the Activate handler checks.
                licStack.Children.Add(new TextBlock { Text = AtlasApp.T("ATLAS License Key  (starts with ATLAS-)", "ATLAS License Key  (ขึ้นต้นด้วย ATLAS-)"), Foreground = AtlasApp.B("#64748b"), FontSize = 11, Margin = new Thickness(0, 16, 0, 6) });
                var keyBox = new TextBox { Height = 80, TextWrapping = TextWrapping.Wrap, AcceptsReturn = true,
                    Background = AtlasApp.B("#0b1220"), Foreground = AtlasApp.Wx(),
                    BorderBrush = AtlasApp.B("#263244"), BorderThickness = new Thickness(1),
                    Padding = new Thickness(10), FontFamily = new FontFamily("Consolas"), FontSize = 12,
                    Margin = new Thickness(0, 0, 0, 10) };
                // Prefills any key kept from before so the user can retry without pasting it
                // again.
                if (!string.IsNullOrEmpty(_atlasKey)) keyBox.Text = _atlasKey;
                licStack.Children.Add(keyBox);

                var validateBtn = RoundedBtn(AtlasApp.T("Activate ATLAS License", "Activate ATLAS License"), "#0ea5e9", "#f1f5f9");
                validateBtn.Click += (_, _) =>
                {
                    // Trimming removes the spaces and line breaks that pasting into this
                    // multi-line box (AcceptsReturn) can add, which would otherwise break the
                    // prefix check.
                    string key = keyBox.Text.Trim();
                    // Empty input or input without the exact, case-sensitive "ATLAS-" prefix is
                    // rejected here, with no local or server check. For example, "atlas-123"
                    // fails.
                    if (string.IsNullOrEmpty(key) || !key.StartsWith("ATLAS-"))
                    {
                        MessageBox.Show(AtlasApp.T("Please enter a valid ATLAS License Key (starts with ATLAS-).", "กรุณากรอก ATLAS License Key ที่ถูกต้อง (ขึ้นต้นด้วย ATLAS-)"), "ATLAS Clear™");
                        return;
                    }
                    // Local validation is tried twice, first without the prefix and then with it,
                    // and either non-null result counts as valid. For "ATLAS-ABC", "ABC" is
                    // checked first and then "ATLAS-ABC".
                    if (LicenseService.ValidateKey(key.Substring("ATLAS-".Length)) != null ||
                        LicenseService.ValidateKey(key) != null)
                    {
                        // The check above guarantees the prefix, so licKey2 is the key with
                        // "ATLAS-" removed. It is saved through LicenseService in that form, while
                        // _atlasKey keeps the full key.
                        string licKey2 = key.StartsWith("ATLAS-") ? key.Substring("ATLAS-".Length) : key;
                        LicenseService.SaveKey(licKey2);
                        _atlasKey = key;
                        // A successful local check builds its own result with fixed values (pro
                        // tier, AI level 2, machine allowed), and the server is never contacted.
                        _atlasResult = new AtlasValidateResult { Valid = true, Status = "active", Tier = "pro", AiLevel = 2, MachineAllowed = true };
                        // The full key is persisted by SaveAtlasKey and also stored in AtlasAI
                        // under "atlasKey", the same two steps the online path takes after a
                        // server success.
                        SaveAtlasKey();
                        AtlasAI.Remember("atlasKey", _atlasKey);
                        RefreshLicense();
                        NavigateTo("License");
                        SetBottomStatus(AtlasApp.T("Local license activated! ", "เปิดใช้งาน License สำเร็จ! ") + "PRO");
                        return;
                    }
                    // Reached only when both local checks fail; the key is then sent to the
                    // server.
                    SetBottomStatus(AtlasApp.T("Validating with ATLAS server...", "กำลังตรวจสอบกับ ATLAS server..."));
                    // The key and machine ID are captured on the UI thread before queuing, so the
                    // worker only uses these plain strings and never touches the TextBox.
                    string keySnap = key;
                    string midSnap = LicenseService.MachineId();
                    // The server call runs on a thread-pool thread, so the window stays responsive
                    // while it waits.
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        var res = AtlasApiService.ValidateLicense(midSnap, keySnap);
                        // Results are sent back to the UI thread with BeginInvoke, because message
                        // boxes, navigation and the page rebuild must run there.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // A null result is reported as the server being unreachable, and no
                            // state is changed.
                            if (res == null)
                            {
                                MessageBox.Show(AtlasApp.T("Cannot reach ATLAS server. Check internet.", "ติดต่อ ATLAS server ไม่ได้ ตรวจสอบอินเทอร์เน็ต"), "ATLAS Clear™");
                                return;
                            }
                            // Both Valid and MachineAllowed must be true. The error shows
                            // ErrorMessage, or Status when ErrorMessage is empty.
                            if (!res.Valid || !res.MachineAllowed)
                            {
                                MessageBox.Show(AtlasApp.T("License invalid: ", "License ไม่ถูกต้อง: ") +
                                    (string.IsNullOrEmpty(res.ErrorMessage) ? res.Status : res.ErrorMessage), "ATLAS Clear™");
                                return;
                            }
                            // On server success the full key, including the prefix, and the
                            // server's own result replace any earlier state before it is saved and
                            // the page is rebuilt.
                            _atlasKey = keySnap; _atlasResult = res;
                            SaveAtlasKey(); AtlasAI.Remember("atlasKey", _atlasKey);
                            RefreshLicense(); NavigateTo("License");
                            // The tier is shown in upper case with a "pro" fallback. For example,
                            // Tier "pro" and AiLevel 2 give "PRO · AI Level 2".
                            SetBottomStatus(AtlasApp.T("ATLAS License activated! ", "ATLAS License แอคทีเวทสำเร็จ! ") + (res.Tier ?? "pro").ToUpper() + " · AI Level " + res.AiLevel);
                        }));
                    });
                };
                licStack.Children.Add(validateBtn);
            }

            // The card is attached only after all of its content has been added, whichever branch
            // ran.
            licCard.Child = licStack;
            root.Children.Add(licCard);
            return outer;
        }

        // ── Settings page ───────────────────────────────────────────────────
        private UIElement BuildSettingsView()
        {
            var outer = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Padding = new Thickness(24, 20, 24, 20) };
            var root = new StackPanel();
            outer.Content = root;
            root.Children.Add(SectionTitle(AtlasApp.T("Settings", "ตั้งค่า")));

            var card = new Border { Background = AtlasApp.B("#111827"), BorderBrush = AtlasApp.B("#263244"),
                BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(10),
                Padding = new Thickness(24, 20, 24, 20), MaxWidth = 500 };
            var sp = new StackPanel();

            sp.Children.Add(new TextBlock { Text = AtlasApp.T("Language", "ภาษา"), Foreground = AtlasApp.B("#64748b"), FontSize = 11, Margin = new Thickness(0, 0, 0, 8) });
            var langRow = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 22) };
            // The button for the current language is drawn in the accent colour (#0ea5e9), and the
            // other is drawn in the neutral colour.
            var thBtn = RoundedBtn("ภาษาไทย", AtlasApp._lang == "TH" ? "#0ea5e9" : "#1a2535", "#f1f5f9");
            var enBtn = RoundedBtn("English", AtlasApp._lang == "EN" ? "#0ea5e9" : "#1a2535", "#f1f5f9");
            // Setting the language and then calling RebuildUi makes the UI build again, so the
            // text made with AtlasApp.T is created again in the new language.
            thBtn.Click += (_, _) => { AtlasApp._lang = "TH"; RebuildUi(); };
            enBtn.Click += (_, _) => { AtlasApp._lang = "EN"; RebuildUi(); };
            langRow.Children.Add(thBtn); langRow.Children.Add(enBtn);
            sp.Children.Add(langRow);

            sp.Children.Add(new TextBlock { Text = AtlasApp.T("Theme", "ธีม"), Foreground = AtlasApp.B("#64748b"), FontSize = 11, Margin = new Thickness(0, 0, 0, 8) });
            var themeRow = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 22) };
            // The colour test is inverted compared with lightBtn, so exactly one of the two
            // buttons is highlighted: dark when _isDark is true, light when it is false.
            var darkBtn = RoundedBtn(AtlasApp.T("Dark", "มืด"), !AtlasApp._isDark ? "#1a2535" : "#0ea5e9", "#f1f5f9");
            var lightBtn = RoundedBtn(AtlasApp.T("Light", "สว่าง"), AtlasApp._isDark ? "#1a2535" : "#0ea5e9", "#f1f5f9");
            // Theme changes follow the same pattern as language changes: set the static flag, then
            // rebuild the UI.
            darkBtn.Click += (_, _) => { AtlasApp._isDark = true; RebuildUi(); };
            lightBtn.Click += (_, _) => { AtlasApp._isDark = false; RebuildUi(); };
            themeRow.Children.Add(darkBtn); themeRow.Children.Add(lightBtn);
            sp.Children.Add(themeRow);

            sp.Children.Add(new TextBlock { Text = AtlasApp.T("Application", "แอปพลิเคชัน"), Foreground = AtlasApp.B("#64748b"), FontSize = 11, Margin = new Thickness(0, 0, 0, 6) });
            sp.Children.Add(new TextBlock { Text = "ATLAS Clear™ v2.2.3  by RenreTor ATLAS™", Foreground = AtlasApp.Wx(), FontSize = 13, FontWeight = FontWeights.SemiBold });

            card.Child = sp;
            root.Children.Add(card);
            return outer;
        }

        // ── Help & Guide page ───────────────────────────────────────────────
        private UIElement BuildHelpView()
        {
            var outer = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Padding = new Thickness(24, 20, 24, 20) };
            var root = new StackPanel();
            outer.Content = root;
            root.Children.Add(SectionTitle(AtlasApp.T("Help & Guide", "คู่มือและช่วยเหลือ")));

            // Each entry is a three-item array of the badge number as text, the title and the
            // body. Entries are shown in array order, so the numbers only match their position if
            // they are kept in sequence by hand.
            string[][] steps = {
                new[] { "1", AtlasApp.T("Dashboard Overview", "ดูภาพรวมจากแดชบอร์ด"), AtlasApp.T("Dashboard shows disk usage, health score, scan history, recent activity, largest folders, and Drive Health cards.", "แดชบอร์ดแสดงพื้นที่ดิสก์ คะแนนสุขภาพ ประวัติสแกน กิจกรรมล่าสุด โฟลเดอร์ใหญ่ และการ์ดสุขภาพ Drive") },
                new[] { "2", AtlasApp.T("Drive Health Status", "สถานะสุขภาพ Drive"), AtlasApp.T("Healthy, Warning, Nearly full, and Critical are based on used disk percentage. Critical is reserved for 95%+ used.", "สถานะเรียงจาก สุขภาพดี, ควรระวัง, ใกล้เต็ม, วิกฤต โดย วิกฤต ใช้เมื่อพื้นที่ถูกใช้ประมาณ 95% ขึ้นไป") },
                new[] { "3", AtlasApp.T("Scan from Dashboard", "สแกนจากแดชบอร์ด"), AtlasApp.T("Click Scan Now, Junk Found, Junk Scan, or Clean Now to open Junk Scan and start scanning immediately.", "กด สแกนทันที, ขยะที่พบ, สแกนขยะ หรือ ทำความสะอาด เพื่อเปิดหน้าสแกนไฟล์ขยะและเริ่มสแกนทันที") },
                new[] { "4", AtlasApp.T("Junk Scan Results", "ผลสแกนไฟล์ขยะ"), AtlasApp.T("Review selected items before cleaning. Safe junk such as temp files, thumbnails, and crash dumps can be deleted or moved to Recycle Bin.", "ตรวจสอบรายการก่อนล้าง ไฟล์ชั่วคราว แคชรูป และ crash dumps เป็นกลุ่มที่ลบหรือย้ายถังขยะได้ปลอดภัยกว่า") },
                new[] { "5", AtlasApp.T("App Cache Finder", "ค้นหาแคชแอป"), AtlasApp.T("Use Find App Cache to locate heavy cache from apps such as CapCut, browsers, Adobe, OBS, DaVinci, and Canva.", "ใช้ ค้นหาแคชแอป เพื่อหาแคชขนาดใหญ่จาก CapCut, เบราว์เซอร์, Adobe, OBS, DaVinci และ Canva") },
                new[] { "6", AtlasApp.T("Large Files", "ไฟล์ขนาดใหญ่"), AtlasApp.T("Use Large Files to find files over the selected MB threshold. Review project/data folders carefully before moving them.", "ใช้ ไฟล์ขนาดใหญ่ เพื่อหาไฟล์เกินขนาดที่ตั้งไว้ ตรวจสอบโฟลเดอร์ project/data ให้ดีก่อนย้าย") },
                new[] { "7", AtlasApp.T("Folder Analysis", "วิเคราะห์โฟลเดอร์"), AtlasApp.T("Analyze C: or User Folders to find space-heavy folders. Use Scan More for deeper passes and Drill Down to inspect a selected folder.", "ใช้ วิเคราะห์ C: หรือ โฟลเดอร์ผู้ใช้ เพื่อหาโฟลเดอร์ที่กินพื้นที่ กด กวาดต่อ เพื่อดูละเอียดขึ้น และ ขยายดู เพื่อเข้าโฟลเดอร์ที่เลือก") },
                new[] { "8", AtlasApp.T("Recycle First", "ย้ายถังขยะก่อน"), AtlasApp.T("Recycle is safer than permanent delete. Items moved to Recycle Bin can still be restored from Windows Recycle Bin.", "การย้ายถังขยะปลอดภัยกว่าการลบถาวร เพราะยังสามารถกู้คืนจากถังขยะ Windows ได้") },
                new[] { "9", AtlasApp.T("When Items Cannot Be Removed", "เมื่อลบไม่ได้"), AtlasApp.T("If an item is in use or needs administrator permission, DriveClear skips it and reports it as failed instead of forcing Windows dialogs.", "ถ้าไฟล์ถูกใช้งานอยู่หรือต้องใช้สิทธิ์แอดมิน โปรแกรมจะข้ามและรายงานว่าไม่สำเร็จ แทนการบังคับให้กดหน้าต่าง Windows") },
                new[] { "10", AtlasApp.T("AI Advisor", "AI ที่ปรึกษา"), AtlasApp.T("Ask ATLAS AI for cleanup suggestions based on your disk usage and current scan results.", "ถาม ATLAS AI เพื่อขอคำแนะนำการล้างพื้นที่จากสถานะดิสก์และผลสแกนปัจจุบัน") },
                new[] { "11", AtlasApp.T("Deep Clean", "ล้างลึก"), AtlasApp.T("Deep Clean checks every known junk pocket on the PC, tells you what each one is, and cleans the selected ones for real — including items that need administrator rights or a Windows command such as hibernation and the component store.", "ล้างลึก จะไล่ตรวจแหล่งขยะทุกจุดที่รู้จัก บอกว่าแต่ละอย่างคืออะไร แล้วล้างของที่เลือกให้จริง รวมถึงส่วนที่ต้องใช้สิทธิ์แอดมินหรือคำสั่ง Windows เช่น ไฟล์จำศีลและคลังไฟล์อะไหล่") },
                new[] { "12", AtlasApp.T("Colour code", "รหัสสี"), AtlasApp.T("Green = safe to delete. Amber = check first. Red = never delete, ATLAS locks the tick box. Purple = cannot be deleted directly, ATLAS runs the correct Windows command for you.", "เขียว = ลบได้ปลอดภัย · เหลือง = ลบได้ควรดูก่อน · แดง = ห้ามลบ ATLAS จะล็อกไม่ให้ติ๊ก · ม่วง = ลบตรงๆ ไม่ได้ ATLAS จะสั่งคำสั่ง Windows ที่ถูกต้องให้แทน") },
            };
            // Each step becomes its own bordered card with a numbered badge on the left and the
            // title and body stacked on the right.
            foreach (var step in steps)
            {
                var item = new Border { Background = AtlasApp.B("#111827"), BorderBrush = AtlasApp.B("#263244"),
                    BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(10),
                    Padding = new Thickness(16, 13, 16, 13), Margin = new Thickness(0, 0, 0, 10) };
                var g = new Grid();
                // The fixed 36-unit column holds the 26-wide circular badge plus a gap. The star
                // column gives the rest of the width to the wrapping text.
                g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(36) });
                g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var num = new Border { Width = 26, Height = 26, CornerRadius = new CornerRadius(13), Background = AtlasApp.B("#0e7490"),
                    VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(0, 2, 0, 0) };
                // The badge text is step[0], a string, so numbers such as "10" are shown exactly
                // as written.
                num.Child = new TextBlock { Text = step[0], Foreground = AtlasApp.Wx(), FontWeight = FontWeights.Bold, FontSize = 12,
                    HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
                g.Children.Add(num);

                var sp = new StackPanel();
                sp.Children.Add(new TextBlock { Text = step[1], Foreground = AtlasApp.Wx(), FontWeight = FontWeights.Bold, FontSize = 13 });
                sp.Children.Add(new TextBlock { Text = step[2], Foreground = AtlasApp.B("#64748b"), FontSize = 11, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 5, 0, 0), LineHeight = 18 });
                // Only the text stack needs a column assigned; the badge stays in column 0 by
                // default.
                Grid.SetColumn(sp, 1);
                g.Children.Add(sp);

                item.Child = g;
                root.Children.Add(item);
            }

            return outer;
        }
    }
}
