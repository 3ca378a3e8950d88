/*
 * Builds the AI advisor page of the main window and the text used by the advisor chat.
 * BuildAiAdvisorView assembles a scrollable panel: a status banner whose colour, message and
 * buttons depend on two licence flags, then four guidance cards made by AiGuideCard, then a row of
 * scan shortcuts. BuildLocalAiAdvisorReply and BuildAiContext both read the shared items
 * collection. The first composes a fixed-format reply from local scan rows. The second composes a
 * prompt from fixed rules, fixed-drive usage, recalled scan summaries, listed items and recent
 * actions. BuildAiQuickPrompts returns the label and prompt pairs for preset questions.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using AtlasPlatform;

namespace DriveClearProWpf
{
    public partial class MainWindow : AtlasApp
    {
        #region ── AI Advisor ──
        private UIElement BuildAiAdvisorView() {
            // Both flags are read once, when the view is built; the banner text, colours and click
            // handlers below keep these values until the view is built again.
            var aiActive = CanUseAiAdvisor();
            var hasLiveAi = HasLiveAiLicense();
            var scroll = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Padding = new Thickness(22, 18, 22, 18) };
            var stack = new StackPanel();
            scroll.Content = stack;
            stack.Children.Add(SectionTitle(T("AI Advisor", "AI ที่ปรึกษา")));

            // The border is cyan when the advisor can be used and amber otherwise, matching the
            // main button colour chosen further down.
            var status = new Border {
                Background = B("#111827"),
                BorderBrush = B(aiActive ? "#0e7490" : "#f59e0b"),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(12),
                Padding = new Thickness(20, 18, 20, 18),
                Margin = new Thickness(0, 0, 0, 12)
            };
            // The star column gives the descriptive text all leftover width, and the auto column
            // sizes to the buttons, so the buttons stay at the right edge.
            var statusGrid = new Grid();
            statusGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            statusGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var copy = new StackPanel();
            copy.Children.Add(new TextBlock { Text = T("Cleanup decision helper", "ผู้ช่วยตัดสินใจก่อนล้างไฟล์"), Foreground = Wx(), FontSize = 22, FontWeight = FontWeights.Bold });
            // This picks one of three messages: advisor not usable, advisor usable with a live
            // licence, or advisor usable without one (local advisor mode).
            copy.Children.Add(new TextBlock {
                Text = aiActive
                    ? (hasLiveAi
                        ? T("Live AI chat is ready. Ask it to explain selected files, rate delete risk, and suggest the safest cleanup order.", "AI Chat แบบสดพร้อมใช้งานแล้ว ใช้ช่วยอธิบายไฟล์ที่เลือก ประเมินความเสี่ยง และแนะนำลำดับการล้างที่ปลอดภัย")
                        : T("Pro Advisor mode is ready. It can explain cleanup risk from local scan results while the ATLAS server check is unavailable.", "โหมด Pro Advisor พร้อมใช้งานแล้ว ช่วยอธิบายความเสี่ยงจากผลสแกนในเครื่องได้ แม้การตรวจสอบกับ ATLAS server ยังไม่สำเร็จ"))
                    : T("Basic guidance is available now. Activate ATLAS License when you want live AI analysis from your current scan results.", "ตอนนี้ใช้คำแนะนำพื้นฐานได้ทันที หากต้องการให้ AI วิเคราะห์ผลสแกนแบบสด ให้ Activate ATLAS License"),
                Foreground = B("#94a3b8"),
                FontSize = 13,
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 7, 0, 0),
                MaxWidth = 760,
                LineHeight = 20
            });
            statusGrid.Children.Add(copy);
            var actions = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            var openBtn = RoundedBtn(aiActive ? T("Open AI Advisor", "เปิด AI Advisor") : T("Activate License", "Activate License"), aiActive ? "#0ea5e9" : "#f59e0b", "#f1f5f9");
            // The lambda captures aiActive, so a licence change after the build does not alter
            // where this button goes until the view is rebuilt.
            openBtn.Click += (s, e) => { if (aiActive) OpenAiAdvisor(); else NavigateTo("License"); };
            actions.Children.Add(openBtn);
            // The extra scan button appears only in the inactive state, giving the user something
            // to do before activating.
            if (!aiActive) {
                var scanBtn = RoundedBtn(T("Scan First", "สแกนก่อน"), "#0ea5e9", "#f1f5f9");
                scanBtn.Click += (s, e) => StartDashboardJunkScan();
                actions.Children.Add(scanBtn);
            }
            // Only the actions panel is set to column 1; the copy panel keeps the default column
            // 0.
            Grid.SetColumn(actions, 1);
            statusGrid.Children.Add(actions);
            status.Child = statusGrid;
            stack.Children.Add(status);

            // With two columns and four cards, UniformGrid lays them out as a 2×2 grid of equal
            // cells.
            var cards = new UniformGrid { Columns = 2, Margin = new Thickness(0, 0, 0, 10) };
            cards.Children.Add(AiGuideCard(T("What AI should do", "AI ควรช่วยอะไร"), T("Explain scan results in plain language, identify low-risk cleanup targets, and warn before touching app data or system folders.", "อธิบายผลสแกนเป็นภาษาคน ชี้จุดที่ล้างได้เสี่ยงต่ำ และเตือนก่อนยุ่งกับข้อมูลแอปหรือโฟลเดอร์ระบบ"), "#0ea5e9"));
            cards.Children.Add(AiGuideCard(T("What AI should not do", "AI ไม่ควรทำอะไร"), T("AI should not delete files automatically or tell users to force-delete protected folders. The user must confirm every cleanup action.", "AI ไม่ควรลบไฟล์อัตโนมัติหรือบอกให้บังคับลบโฟลเดอร์ที่ป้องกัน ผู้ใช้ต้องยืนยันเองทุกครั้ง"), "#ef4444"));
            cards.Children.Add(AiGuideCard(T("Safe first step", "เริ่มแบบปลอดภัย"), T("Start with app cache, temp files, logs, and crash dumps. Recycle first when you are unsure.", "เริ่มจากแคชแอป ไฟล์ temp log และ crash dump ถ้าไม่แน่ใจให้ย้ายถังขยะก่อน"), "#22c55e"));
            cards.Children.Add(AiGuideCard(T("When delete fails", "เมื่อลบไม่ได้"), T("If Windows says the folder is in use or needs administrator permission, close the related app, restart, or skip it.", "ถ้า Windows แจ้งว่าไฟล์ถูกใช้งานอยู่หรือต้องใช้สิทธิ์แอดมิน ให้ปิดแอปที่เกี่ยวข้อง รีสตาร์ท หรือข้ามรายการนั้น"), "#f59e0b"));
            stack.Children.Add(cards);

            var quick = new Border {
                Background = B("#111827"), BorderBrush = B("#263244"), BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(10), Padding = new Thickness(16, 14, 16, 14)
            };
            var quickStack = new StackPanel();
            quickStack.Children.Add(new TextBlock { Text = T("Quick cleanup checks", "เครื่องมือตรวจจุดเสี่ยงเร็ว"), Foreground = Wx(), FontSize = 15, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 8) });
            var quickButtons = new WrapPanel();
            var cacheBtn = RoundedBtn(T("Find App Cache", "ค้นหาแคชแอป"), "#0ea5e9", "#f1f5f9");
            // Navigation runs before the scan starts, so the cache results are shown on the
            // LargeFiles page.
            cacheBtn.Click += (s, e) => { NavigateTo("LargeFiles"); StartAppCacheScan(); };
            var largeBtn = RoundedBtn(T("Large Files", "ไฟล์ขนาดใหญ่"), "#8b5cf6", "#f1f5f9");
            largeBtn.Click += (s, e) => StartDashboardLargeFiles();
            var folderBtn = RoundedBtn(T("Folder Analysis", "วิเคราะห์โฟลเดอร์"), "#22c55e", "#f1f5f9");
            folderBtn.Click += (s, e) => StartDashboardFolderAnalysis();
            var scanAiBtn = RoundedBtn(T("Junk Scan", "สแกนไฟล์ขยะ"), "#f59e0b", "#f1f5f9");
            scanAiBtn.Click += (s, e) => StartDashboardJunkScan();
            quickButtons.Children.Add(cacheBtn);
            quickButtons.Children.Add(largeBtn);
            quickButtons.Children.Add(folderBtn);
            quickButtons.Children.Add(scanAiBtn);
            quickStack.Children.Add(quickButtons);
            quick.Child = quickStack;
            stack.Children.Add(quick);
            return scroll;
        }

        /// <summary>
        /// Builds one guidance tile; the colour is applied only to the title line, while the border
        /// and body text use fixed colours so all cards match.
        /// </summary>
        private Border AiGuideCard(string title, string body, string color) {
            var card = new Border {
                Background = B("#111827"), BorderBrush = B("#263244"), BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(10), Padding = new Thickness(15, 13, 15, 13), Margin = new Thickness(0, 0, 10, 10)
            };
            var stack = new StackPanel();
            // A bullet glyph is put in front of the title, and it takes the accent colour along
            // with the title text.
            stack.Children.Add(new TextBlock { Text = "● " + title, Foreground = B(color), FontSize = 13, FontWeight = FontWeights.Bold });
            stack.Children.Add(new TextBlock { Text = body, Foreground = B("#94a3b8"), FontSize = 12, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 6, 0, 0), LineHeight = 18 });
            card.Child = stack;
            return card;
        }

        /// <summary>
        /// Builds a reply from local data only, with no remote call. Totals cover all items, but
        /// the listed rows are the selection when anything is selected, otherwise every item. For
        /// example, with 8 items and 3 selected, top holds those 3; with none selected, top holds
        /// the 5 largest of the 8.
        /// </summary>
        private string BuildLocalAiAdvisorReply(string message) {
            var total = items.Sum(x => x.SizeBytes);
            var selectedCount = items.Count(x => x.Selected);
            var rows = selectedCount > 0 ? items.Where(x => x.Selected) : items;
            var top = rows.OrderByDescending(x => x.SizeBytes).Take(5).ToList();
            var sb = new StringBuilder();
            sb.AppendLine("โหมด Pro Advisor");
            sb.AppendLine("ตอนนี้ผมใช้ผลสแกนในเครื่องเพื่อช่วยประเมินความเสี่ยง ยังไม่ใช่คำตอบจาก ATLAS server แบบสด");
            // The count line appears only when there are items, and the selected clause is added
            // only when the selected count is above zero.
            if (items.Count > 0)
                sb.AppendLine("หน้าปัจจุบันมี " + items.Count + " รายการ รวมประมาณ " + FmtBytes(total) + (selectedCount > 0 ? " และเลือกไว้ " + selectedCount + " รายการ" : ""));
            // When items is empty, top is empty too, so the reply is just the header lines plus
            // the fixed advice below.
            if (top.Count > 0) {
                sb.AppendLine();
                sb.AppendLine("รายการที่ควรดูเป็นอันดับแรก:");
                foreach (var item in top)
                    sb.AppendLine("• " + item.Category + " | " + item.SizeText + " | " + item.Protection);
            }
            // The fixed guidance block is always appended, whatever the scan state.
            sb.AppendLine();
            sb.AppendLine("คำแนะนำปลอดภัย:");
            sb.AppendLine("• ถ้าเป็น cache/temp/log/crash dump มักล้างได้ แต่ควรปิดแอปที่เกี่ยวข้องก่อน");
            sb.AppendLine("• ถ้าเป็น AppData หรือโฟลเดอร์โปรเจกต์ ให้ย้ายถังขยะก่อน หรือสำรองไว้ก่อนลบถาวร");
            sb.AppendLine("• ถ้า Windows แจ้งว่าไฟล์ถูกใช้งานอยู่ ให้ปิดโปรแกรม/รีสตาร์ท/ข้ามรายการนั้น");
            sb.AppendLine("• หลีกเลี่ยงการลบ Windows, Program Files, ProgramData แบบทั้งโฟลเดอร์");
            return sb.ToString();
        }

        /// <summary>
        /// Builds the context text for the chat: behaviour rules first, then machine state, then
        /// the current results, then recent actions.
        /// </summary>
        private string BuildAiContext() {
            var sb = new StringBuilder();
            sb.AppendLine("คุณคือ ATLAS AI ที่ปรึกษาสำหรับ ATLAS Clear™ โปรแกรมดูแลพื้นที่และไฟล์สะสมบน Windows");
            sb.AppendLine("ตอบภาษาไทยแบบผู้ช่วยเทคนิคที่ระมัดระวัง สั้น กระชับ และทำตามได้จริง");
            sb.AppendLine("หน้าที่หลัก: อธิบายผลสแกน, ประเมินความเสี่ยง, แนะนำลำดับการล้างพื้นที่");
            sb.AppendLine("ห้ามบอกให้ผู้ใช้ลบไฟล์ระบบแบบถาวรโดยไม่เตือน ให้แนะนำย้ายถังขยะก่อนเมื่อไม่มั่นใจ");
            sb.AppendLine("ถ้าเป็น cache/temp/log/crash dump ให้บอกว่ามักลบได้ แต่ควรปิดแอปที่เกี่ยวข้องก่อน");
            sb.AppendLine("ถ้าเจอ AppData, ProgramData, Windows, Program Files ให้แยกให้ชัดว่าอะไรคือ cache กับอะไรคือไฟล์โปรแกรม/ข้อมูลงาน");
            sb.AppendLine("ถ้าไฟล์ถูกใช้งานอยู่หรือต้องใช้สิทธิ์ administrator ให้แนะนำปิดแอป/รีสตาร์ท/ข้ามรายการนั้น แทนการบังคับลบ");
            foreach (var d in DriveInfo.GetDrives()) {
                // Only ready, fixed drives are reported. Skipping drives that are not ready
                // matters because reading their size properties throws an IOException.
                if (!d.IsReady || d.DriveType != DriveType.Fixed) continue;
                // Used percentage is (total − free) × 100 / total. For example, 500 GB total with
                // 125 GB free gives 375 × 100 / 500 = 75, printed as "75". A zero total yields 0
                // instead of dividing by zero. Multiplying by 100.0 turns the long into a double
                // before scaling.
                double usedPct = d.TotalSize > 0 ? (d.TotalSize - d.AvailableFreeSpace) * 100.0 / d.TotalSize : 0;
                // TrimEnd turns a root such as "C:\" into "C:"; the colon after it then separates
                // the drive label from the figures.
                sb.AppendLine("  " + d.Name.TrimEnd('\\') + ": ใช้ " + usedPct.ToString("F0") + "% ว่าง " + FmtBytes(d.AvailableFreeSpace) + " / " + FmtBytes(d.TotalSize));
            }
            // Each recalled summary is added only when it is non-null and non-empty, so scans that
            // never ran leave no line behind.
            string lf = AtlasAI.Recall("lastScanFound");
            if (!string.IsNullOrEmpty(lf)) sb.AppendLine("ผลสแกนล่าสุด: " + lf);
            string lLarge = AtlasAI.Recall("lastLargeScan");
            if (!string.IsNullOrEmpty(lLarge)) sb.AppendLine("ผลไฟล์ขนาดใหญ่ล่าสุด: " + lLarge);
            string lCache = AtlasAI.Recall("lastAppCacheScan");
            if (!string.IsNullOrEmpty(lCache)) sb.AppendLine("ผลค้นหาแคชแอปล่าสุด: " + lCache);
            string lFolder = AtlasAI.Recall("lastFolderScan");
            if (!string.IsNullOrEmpty(lFolder)) sb.AppendLine("ผลวิเคราะห์โฟลเดอร์ล่าสุด: " + lFolder);
            // The total here covers every item on the current page, whether selected or not.
            if (items.Count > 0)
                sb.AppendLine("รายการในหน้าปัจจุบัน: " + items.Count + " รายการ รวม " + FmtBytes(items.Sum(x => x.SizeBytes)));
            // Up to 12 selected rows, largest first, are listed with their full paths. When
            // nothing is selected, the 12 largest of all items are listed instead, and when there
            // are no items no list appears at all.
            var selectedItems = items.Where(x => x.Selected).OrderByDescending(x => x.SizeBytes).Take(12).ToList();
            if (selectedItems.Count > 0) {
                sb.AppendLine("รายการที่ผู้ใช้เลือก:");
                foreach (var item in selectedItems)
                    sb.AppendLine("- " + item.Category + " | " + item.SizeText + " | " + item.Protection + " | " + item.Path);
            } else if (items.Count > 0) {
                sb.AppendLine("รายการขนาดใหญ่ที่สุดในหน้าปัจจุบัน:");
                foreach (var item in items.OrderByDescending(x => x.SizeBytes).Take(12))
                    sb.AppendLine("- " + item.Category + " | " + item.SizeText + " | " + item.Protection + " | " + item.Path);
            }
            // The recent-actions text goes last and only when non-empty, after the scan data.
            string recentActions = GetActionsContext();
            if (!string.IsNullOrEmpty(recentActions)) sb.AppendLine(recentActions);
            return sb.ToString();
        }

        /// <summary>
        /// Returns four pairs: index 0 is the button label and index 1 is the prompt text. Both
        /// pass through T, so label and prompt use the same language.
        /// </summary>
        private string[][] BuildAiQuickPrompts() {
            return new string[][] {
                new string[] { T("Analyze selected", "วิเคราะห์ที่เลือก"), T("Analyze the selected items. Tell me which ones are safe to clean, which ones should be recycled first, and which ones I should avoid deleting.", "ช่วยวิเคราะห์รายการที่เลือก บอกว่าอะไรลบได้ค่อนข้างปลอดภัย อะไรควรย้ายถังขยะก่อน และอะไรไม่ควรลบ") },
                new string[] { T("Can I delete this?", "ลบได้ไหม"), T("From the current scan results, explain whether these files are safe to delete and what could go wrong.", "จากผลสแกนในหน้าปัจจุบัน ช่วยอธิบายว่าไฟล์เหล่านี้ลบได้ไหม และมีความเสี่ยงอะไรบ้าง") },
                new string[] { T("Where to start", "เริ่มล้างตรงไหน"), T("Based on disk usage and scan results, recommend the first 3 cleanup steps that recover the most space with the lowest risk.", "จากพื้นที่ดิสก์และผลสแกน ช่วยแนะนำ 3 ขั้นตอนแรกที่ควรล้างเพื่อได้พื้นที่คืนมากที่สุดและเสี่ยงน้อยที่สุด") },
                new string[] { T("Why drive is full", "ทำไม Drive เต็ม"), T("Explain the likely reason this drive is full. Point out suspicious apps, cache folders, or large folders from the current results.", "ช่วยอธิบายสาเหตุที่ Drive เต็ม โดยชี้แอป แคช หรือโฟลเดอร์ขนาดใหญ่ที่น่าสงสัยจากผลลัพธ์ปัจจุบัน") }
            };
        }
        #endregion
    }
}
