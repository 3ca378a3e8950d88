using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using AtlasPlatform;

namespace DriveClearProWpf
{
    // The result grid every scan page shows, and the actions on its rows.
    public partial class MainWindow : AtlasApp
    {
        ObservableCollection<StorageItem> items = new ObservableCollection<StorageItem>();
        DataGrid resultsGrid;
        TextBlock resultSummaryTb;
        TextBox _oldPathBox, _oldMonthsBox, _oldSizeBox;
        const int MaxJunkResults = 1000;

        // Last rows, mode and root of each grid page, shown again when the page is opened again.
        readonly Dictionary<string, Tuple<List<StorageItem>, string, string>> _pageResults = new Dictionary<string, Tuple<List<StorageItem>, string, string>>();
        string _pageMode = "", _pageRoot = "";

        DataGrid BuildDarkGrid()
        {
            var grid = new DataGrid
            {
                ItemsSource = items, AutoGenerateColumns = false, CanUserAddRows = false, CanUserDeleteRows = false,
                SelectionMode = DataGridSelectionMode.Single, HeadersVisibility = DataGridHeadersVisibility.Column,
                GridLinesVisibility = DataGridGridLinesVisibility.Horizontal, HorizontalGridLinesBrush = BgBdr(),
                Background = BgCard(), RowBackground = BgCard(), AlternatingRowBackground = BgMain(), Foreground = TxMain(),
                BorderThickness = new Thickness(0), RowHeight = 30, FontSize = 12, Margin = new Thickness(12, 8, 12, 8)
            };
            var header = new Style(typeof(DataGridColumnHeader));
            header.Setters.Add(new Setter(Control.BackgroundProperty, BgMain()));
            header.Setters.Add(new Setter(Control.ForegroundProperty, TxSub()));
            header.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(8, 6, 8, 6)));
            grid.ColumnHeaderStyle = header;

            var tick = new FrameworkElementFactory(typeof(CheckBox));
            tick.SetBinding(ToggleButton.IsCheckedProperty, new Binding("Selected") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            var tickStyle = new Style(typeof(CheckBox));
            var locked = new DataTrigger { Binding = new Binding("Locked"), Value = true };
            locked.Setters.Add(new Setter(UIElement.IsEnabledProperty, false));
            tickStyle.Triggers.Add(locked);
            tick.SetValue(FrameworkElement.StyleProperty, tickStyle);
            tick.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            tick.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            grid.Columns.Add(new DataGridTemplateColumn { Header = "✓", Width = 40, CellTemplate = new DataTemplate { VisualTree = tick } });

            var verdict = new FrameworkElementFactory(typeof(TextBlock));
            verdict.SetBinding(TextBlock.TextProperty, new Binding("Verdict"));
            verdict.SetBinding(TextBlock.ForegroundProperty, new Binding("VerdictBrush"));
            verdict.SetValue(TextBlock.FontWeightProperty, FontWeights.SemiBold);
            verdict.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            grid.Columns.Add(new DataGridTemplateColumn { Header = T("Verdict", "ผลตรวจ"), Width = 130, SortMemberPath = "Risk", CellTemplate = new DataTemplate { VisualTree = verdict } });

            grid.Columns.Add(new DataGridTextColumn { Header = T("Category", "ประเภท"), Binding = new Binding("Category"), Width = 170, IsReadOnly = true });
            grid.Columns.Add(new DataGridTextColumn { Header = T("Size", "ขนาด"), Binding = new Binding("SizeText"), SortMemberPath = "SizeBytes", Width = 90, IsReadOnly = true });
            grid.Columns.Add(new DataGridTextColumn { Header = T("Modified", "แก้ไขล่าสุด"), Binding = new Binding("Modified") { StringFormat = "yyyy-MM-dd HH:mm" }, Width = 125, IsReadOnly = true });
            grid.Columns.Add(new DataGridTextColumn { Header = T("Path", "ตำแหน่ง"), Binding = new Binding("Path"), Width = new DataGridLength(1, DataGridLengthUnitType.Star), MinWidth = 260, IsReadOnly = true });
            grid.Columns.Add(new DataGridTextColumn { Header = T("What it is", "คืออะไร"), Binding = new Binding("What"), Width = 260, IsReadOnly = true });
            grid.Columns.Add(new DataGridTextColumn { Header = T("If removed", "ลบแล้วเป็นยังไง"), Binding = new Binding("Effect"), Width = 260, IsReadOnly = true });

            // A tick changes the status line once the binding has written Selected.
            RoutedEventHandler ticked = (s, e) => Dispatcher.BeginInvoke(new Action(UpdateSummary));
            grid.AddHandler(ToggleButton.CheckedEvent, ticked);
            grid.AddHandler(ToggleButton.UncheckedEvent, ticked);
            return grid;
        }

        StorageItem MakeItem(string kind, string path, long size, DateTime modified, bool selected)
        {
            bool th = _lang == "TH";
            var v = ClearKnowledge.Explain(path, th);
            bool locked = v.Level == 2;
            return new StorageItem
            {
                Kind = kind, Path = path, SizeBytes = size, Modified = modified,
                Risk = v.Level, Locked = locked, Category = v.Title,
                Verdict = ClearKnowledge.VerdictLabel(v.Level, th), VerdictBrush = ClearKnowledge.VerdictBrush(v.Level),
                What = v.What, Effect = v.Effect, Protection = v.How,
                Selected = selected && !locked
            };
        }

        static bool PathInside(string root, string path)
        {
            return ClearKnowledge.Under(path, root);
        }

        bool IsProtected(string path)
        {
            if (string.IsNullOrEmpty(path)) return false;
            foreach (var folder in new[] { Environment.SpecialFolder.Windows, Environment.SpecialFolder.ProgramFiles,
                                           Environment.SpecialFolder.ProgramFilesX86, Environment.SpecialFolder.CommonApplicationData })
                if (PathInside(Environment.GetFolderPath(folder), path)) return true;
            string[] seg = path.Split('\\');
            return seg.Length > 1 && new[] { "System Volume Information", "$Recycle.Bin", "Recovery" }
                .Any(n => n.Equals(seg[1], StringComparison.OrdinalIgnoreCase));
        }

        StorageItem CurrentItem()
        {
            return resultsGrid == null ? null : resultsGrid.SelectedItem as StorageItem;
        }

        void SelectOnly(bool on)
        {
            foreach (var it in items) if (!it.Locked) it.Selected = on;
            UpdateSummary();
        }

        void UpdateSummary()
        {
            long total = 0, tickedBytes = 0;
            int ticked = 0;
            foreach (var it in items)
            {
                total += it.SizeBytes;
                if (it.Selected) { ticked++; tickedBytes += it.SizeBytes; }
            }
            SetBottomStatus(items.Count + T(" item(s) · ", " รายการ · ") + FmtBytes(total) +
                            T(" · ticked ", " · เลือกไว้ ") + ticked + " · " + FmtBytes(tickedBytes));
            _pageResults[_currentPage] = Tuple.Create(items.ToList(), _pageMode, _pageRoot);
        }

        void RestorePageResults(string page, string mode, string root)
        {
            _pageMode = mode;
            _pageRoot = root;
            items.Clear();
            Tuple<List<StorageItem>, string, string> saved;
            if (!_pageResults.TryGetValue(page, out saved)) return;
            foreach (var it in saved.Item1) items.Add(it);
            _pageMode = saved.Item2;
            _pageRoot = saved.Item3;
            if (items.Count > 0 && resultSummaryTb != null)
                resultSummaryTb.Text = T("Last results: ", "ผลครั้งล่าสุด: ") + items.Count + T(" item(s) · ", " รายการ · ") + FmtBytes(items.Sum(i => i.SizeBytes));
        }

        // The page a job on a worker thread starts on, with that page's mode and root.
        Tuple<string, string, string> JobPage()
        {
            return Tuple.Create(_currentPage, _pageMode, _pageRoot);
        }

        // True when the job's page is on screen (its mode and root become current again); otherwise the job's
        // rows, mode and root are kept for its page, shown by RestorePageResults, and the page on screen is left alone.
        bool OnJobPage(Tuple<string, string, string> job, List<StorageItem> rows)
        {
            if (job.Item1 == _currentPage) { _pageMode = job.Item2; _pageRoot = job.Item3; return true; }
            _pageResults[job.Item1] = Tuple.Create(rows, job.Item2, job.Item3);
            return false;
        }

        void OpenSelected()
        {
            var it = CurrentItem() ?? items.FirstOrDefault(i => i.Selected);
            if (it == null)
            {
                MessageBox.Show(T("Select or tick a row first.", "เลือกหรือติ๊กรายการก่อน"), "ATLAS Clear™");
                return;
            }
            try
            {
                if (Directory.Exists(it.Path)) Process.Start("explorer.exe", "\"" + it.Path + "\"");
                else Process.Start("explorer.exe", "/select,\"" + it.Path + "\"");
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "ATLAS Clear™"); }
        }

        void RecycleSelected()
        {
            var rows = items.Where(i => i.Selected).ToList();
            if (rows.Count == 0 && CurrentItem() != null) rows.Add(CurrentItem());
            RemoveRows(rows.Where(i => !i.Locked && !IsProtected(i.Path)).ToList(), true);
        }

        void DeleteSelected()
        {
            RemoveRows(items.Where(i => i.Selected && !i.Locked).ToList(), false);
        }

        // Recycles or permanently deletes the rows on a worker thread, then drops the rows that are gone.
        void RemoveRows(List<StorageItem> rows, bool recycle)
        {
            if (_busyOperation) return;
            if (rows.Count == 0)
            {
                MessageBox.Show(T("Tick or select a row that can be removed first. System and locked items are never touched.",
                                  "ติ๊กหรือเลือกรายการที่ลบได้ก่อน รายการระบบและรายการที่ล็อกไว้จะไม่ถูกแตะต้อง"), "ATLAS Clear™");
                return;
            }
            string ask = (recycle ? T("Move these items to the Recycle Bin?", "ย้ายรายการเหล่านี้ลงถังขยะ?")
                                  : T("Delete these items permanently? They cannot be restored.", "ลบรายการเหล่านี้ถาวร? กู้คืนไม่ได้"))
                         + "\n\n" + rows.Count + T(" item(s) · ", " รายการ · ") + FmtBytes(rows.Sum(i => i.SizeBytes));
            if (MessageBox.Show(ask, "ATLAS Clear™", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes) return;

            var job = JobPage();
            var pageRows = items.ToList();
            SetBusy(true, recycle ? T("Moving to the Recycle Bin...", "กำลังย้ายลงถังขยะ...") : T("Deleting...", "กำลังลบ..."));
            RunInBackground(recycle ? "ATLAS Clear Recycle" : "ATLAS Clear Delete", () =>
            {
                var done = new List<StorageItem>();
                long freed = 0;
                foreach (var it in rows)
                {
                    if (!(recycle ? SendToRecycleBin(it.Path) : DeleteForever(it.Path))) continue;
                    done.Add(it);
                    freed += it.SizeBytes;
                }
                int failed = rows.Count - done.Count;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    string sum = (recycle ? T("Moved to Recycle Bin: ", "ย้ายลงถังขยะแล้ว: ") : T("Deleted: ", "ลบแล้ว: ")) + done.Count
                                 + T(" item(s) · freed ", " รายการ · คืนพื้นที่ ") + FmtBytes(freed)
                                 + (failed > 0 ? T(" · failed ", " · ไม่สำเร็จ ") + failed + T(" (in use or needs admin)", " (ถูกใช้งานอยู่หรือต้องใช้สิทธิ์แอดมิน)") : "");
                    if (OnJobPage(job, pageRows.Except(done).ToList()))
                    {
                        foreach (var it in done) items.Remove(it);
                        UpdateSummary();
                        if (resultSummaryTb != null) resultSummaryTb.Text = sum;
                    }
                    SetBusy(false, "");
                    SetTopStatus(sum, failed == 0);
                    SetBottomStatus(sum);
                    _dashCache = null;
                }));
            });
        }

        static bool DeleteForever(string path)
        {
            try
            {
                if (Directory.Exists(path)) Directory.Delete(path, true);
                else { File.SetAttributes(path, FileAttributes.Normal); File.Delete(path); }
                return true;
            }
            catch { return false; }
        }

        void ExportReport()
        {
            if (items.Count == 0)
            {
                MessageBox.Show(T("There are no rows to export yet. Run a scan first.", "ยังไม่มีรายการให้ส่งออก สแกนก่อน"), "ATLAS Clear™");
                return;
            }
            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                Filter = "CSV (*.csv)|*.csv",
                FileName = "atlas-clear-" + _currentPage + "-" + DateTime.Now.ToString("yyyyMMdd-HHmm") + ".csv"
            };
            if (dlg.ShowDialog(this) != true) return;
            var sb = new StringBuilder("Kind,Category,Path,Bytes,Size,Modified,Verdict,What,Effect\r\n");
            foreach (var it in items)
                sb.Append(string.Join(",", new[] { it.Kind, it.Category, it.Path, it.SizeBytes.ToString(), it.SizeText,
                    it.Modified.ToString("yyyy-MM-dd HH:mm"), it.Verdict, it.What, it.Effect }
                    .Select(v => "\"" + (v ?? "").Replace("\"", "\"\"") + "\""))).Append("\r\n");
            try { File.WriteAllText(dlg.FileName, sb.ToString(), new UTF8Encoding(true)); }
            catch (Exception ex) { MessageBox.Show(ex.Message, "ATLAS Clear™"); return; }
            string msg = T("Exported ", "ส่งออกแล้ว ") + items.Count + T(" row(s) to ", " รายการ ไปที่ ") + dlg.FileName;
            if (resultSummaryTb != null) resultSummaryTb.Text = msg;
            SetBottomStatus(msg);
        }
    }
}
