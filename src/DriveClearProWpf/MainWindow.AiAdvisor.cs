using System;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AtlasPlatform;

namespace DriveClearProWpf
{
    // The AI Advisor chat window.
    public partial class MainWindow : AtlasApp
    {
        void OpenAiAdvisor()
        {
            var win = new Window
            {
                Title = "ATLAS AI Advisor", Owner = this, Width = 760, Height = 660,
                WindowStartupLocation = WindowStartupLocation.CenterOwner, Background = BgMain()
            };
            var root = new DockPanel { Margin = new Thickness(16) };
            var prompts = new WrapPanel { Margin = new Thickness(0, 0, 0, 8) };
            DockPanel.SetDock(prompts, Dock.Top);
            root.Children.Add(prompts);
            var inputRow = new DockPanel { Margin = new Thickness(0, 10, 0, 0) };
            DockPanel.SetDock(inputRow, Dock.Bottom);
            root.Children.Add(inputRow);
            var send = RoundedBtn(T("Send", "ส่ง"), "#0ea5e9", "#f1f5f9");
            send.Margin = new Thickness(8, 0, 0, 0);
            DockPanel.SetDock(send, Dock.Right);
            inputRow.Children.Add(send);
            var input = new TextBox
            {
                MinHeight = 34, Background = BgCard(), Foreground = TxMain(), BorderBrush = BgBdr(), Padding = new Thickness(8, 4, 8, 4),
                VerticalContentAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap
            };
            inputRow.Children.Add(input);
            var log = new StackPanel();
            var scroll = new ScrollViewer { Content = log, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            root.Children.Add(scroll);
            win.Content = root;

            Func<string, bool, TextBlock> bubble = (text, mine) =>
            {
                var tb = new TextBlock { Text = text, Foreground = TxMain(), FontSize = 13, TextWrapping = TextWrapping.Wrap, LineHeight = 20 };
                log.Children.Add(new Border
                {
                    Background = mine ? Ba("#0ea5e9", 40) : BgCard(), BorderBrush = BgBdr(), BorderThickness = new Thickness(1),
                    CornerRadius = new CornerRadius(10), Padding = new Thickness(12, 9, 12, 9), Margin = new Thickness(mine ? 80 : 0, 0, mine ? 0 : 80, 8),
                    HorizontalAlignment = mine ? HorizontalAlignment.Right : HorizontalAlignment.Left, Child = tb
                });
                scroll.ScrollToEnd();
                return tb;
            };
            Action<string> ask = message =>
            {
                if (string.IsNullOrWhiteSpace(message)) return;
                input.Text = "";
                bubble(message.Trim(), true);
                if (!HasLiveAiLicense())
                {
                    bubble(BuildLocalAiAdvisorReply(message), false);
                    return;
                }
                var answer = bubble(T("ATLAS AI is thinking...", "ATLAS AI กำลังวิเคราะห์..."), false);
                string key = _atlasKey, context = BuildAiContext();
                ThreadPool.QueueUserWorkItem(delegate
                {
                    var res = AtlasAI.Ask(key, message, context);
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        answer.Text = res.Success
                            ? res.Reply + "\n\n" + T("Credits left: ", "เครดิตคงเหลือ: ") + res.CreditsLeft
                            : T("ATLAS AI could not answer: ", "ATLAS AI ตอบไม่ได้: ") + res.Error;
                        scroll.ScrollToEnd();
                    }));
                });
            };

            foreach (var p in BuildAiQuickPrompts())
            {
                string message = p[1];
                var b = RoundedBtn(p[0], "#1a2535", "#f1f5f9");
                b.Click += delegate { ask(message); };
                prompts.Children.Add(b);
            }
            send.Click += delegate { ask(input.Text); };
            input.KeyDown += (s, e) => { if (e.Key == Key.Enter) ask(input.Text); };
            bubble(HasLiveAiLicense()
                ? T("Live ATLAS AI is ready. Ask about the current scan results or pick a quick prompt.", "ATLAS AI แบบสดพร้อมแล้ว ถามเรื่องผลสแกนปัจจุบัน หรือเลือกคำถามด่วนด้านบน")
                : T("Pro Advisor mode: answers come from the scan results on this PC.", "โหมด Pro Advisor: คำตอบมาจากผลสแกนในเครื่องนี้"), false);
            win.Show();
            input.Focus();
        }

        // Recent actions from ATLAS memory, for the AI context.
        string GetActionsContext()
        {
            var sb = new StringBuilder();
            foreach (var a in new[] { new[] { "lastDeepClean", "ล้างลึกล่าสุด" }, new[] { "lastMove", "ย้ายไฟล์ไปไดรฟ์อื่นล่าสุด" },
                                      new[] { "lastOldScan", "หาไฟล์เก่าล่าสุด" }, new[] { "lastDupScan", "หาไฟล์ซ้ำล่าสุด" } })
            {
                string v = AtlasAI.Recall(a[0]);
                if (!string.IsNullOrEmpty(v)) sb.AppendLine(a[1] + ": " + v + " (" + AtlasAI.Recall(a[0] + "At") + ")");
            }
            return sb.Length == 0 ? "" : "การกระทำล่าสุดของผู้ใช้:\n" + sb.ToString().TrimEnd();
        }
    }
}
