using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AtlasPlatform;

namespace DriveClearProWpf
{
    // Small building blocks shared by the dashboard and the tool pages.
    public partial class MainWindow : AtlasApp
    {
        TextBlock LinkText(string text, string color, Action onClick)
        {
            var tb = new TextBlock { Text = text, Foreground = BD(color), FontSize = 11, FontWeight = FontWeights.SemiBold, Cursor = Cursors.Hand };
            if (onClick != null) tb.MouseLeftButtonUp += delegate { onClick(); };
            return tb;
        }

        void AtlasHeroMetric(Grid g, int row, int col, string icon, string title, string value, string link, string color, out TextBlock valueTb, Action onClick)
        {
            var sp = new StackPanel { Margin = new Thickness(8, 4, 8, 4), VerticalAlignment = VerticalAlignment.Center };
            sp.Children.Add(new TextBlock { Text = (icon + " " + title).Trim(), Foreground = B("#94a3b8"), FontSize = 11 });
            valueTb = new TextBlock { Text = value, Foreground = Wx(), FontSize = 14, FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 3, 0, 3) };
            sp.Children.Add(valueTb);
            sp.Children.Add(LinkText(link, color, onClick));
            Grid.SetRow(sp, row);
            Grid.SetColumn(sp, col);
            g.Children.Add(sp);
        }

        Border AtlasStepCard(int n, string icon, string title, string sub, string value, string link, string color, out TextBlock valueTb, Action onClick)
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(36) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.Children.Add(new Border
            {
                Width = 26, Height = 26, CornerRadius = new CornerRadius(13), Background = B(color), VerticalAlignment = VerticalAlignment.Top,
                Child = new TextBlock { Text = n.ToString(), Foreground = B("#0b1220"), FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center }
            });
            var sp = new StackPanel();
            sp.Children.Add(new TextBlock { Text = (icon + " " + title).Trim(), Foreground = TxMain(), FontSize = 13, FontWeight = FontWeights.Bold });
            sp.Children.Add(new TextBlock { Text = sub, Foreground = TxSub(), FontSize = 10, TextTrimming = TextTrimming.CharacterEllipsis });
            valueTb = new TextBlock { Text = value, Foreground = BD(color), FontSize = 14, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 5, 0, 3), TextTrimming = TextTrimming.CharacterEllipsis };
            sp.Children.Add(valueTb);
            sp.Children.Add(LinkText(link, color, onClick));
            Grid.SetColumn(sp, 1);
            grid.Children.Add(sp);
            return new Border
            {
                Background = BgCard(), BorderBrush = BgBdr(), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(12),
                Padding = new Thickness(14, 12, 14, 12), Margin = new Thickness(3, 0, 3, 0), Effect = CardShadow(false), Child = grid
            };
        }

        UIElement AtlasQuickBtn(string title, string sub, Action onClick)
        {
            var content = new StackPanel { Margin = new Thickness(14, 4, 12, 4) };
            content.Children.Add(new TextBlock { Text = title, Foreground = Wx(), FontSize = 12, FontWeight = FontWeights.Bold });
            content.Children.Add(new TextBlock { Text = sub, Foreground = B("#94a3b8"), FontSize = 10 });
            var btn = new Button
            {
                Content = content, Height = 42, Margin = new Thickness(0, 0, 0, 5), Background = B("#1a2535"), BorderBrush = B("#263244"),
                BorderThickness = new Thickness(1), Template = BtnTemplate(), HorizontalContentAlignment = HorizontalAlignment.Left, Cursor = Cursors.Hand
            };
            btn.Click += delegate { onClick(); };
            return btn;
        }

        Border AtlasTableCard()
        {
            return new Border
            {
                Background = BgCard(), BorderBrush = BgBdr(), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(12),
                Padding = new Thickness(14, 12, 14, 12), Effect = CardShadow(false)
            };
        }

        UIElement AtlasTblHeader(string title, string link, Action onClick)
        {
            var g = new Grid { Margin = new Thickness(0, 0, 0, 8) };
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            g.Children.Add(new TextBlock { Text = title, Foreground = TxMain(), FontSize = 13, FontWeight = FontWeights.Bold });
            var l = LinkText(link, "#38bdf8", onClick);
            Grid.SetColumn(l, 1);
            g.Children.Add(l);
            DockPanel.SetDock(g, Dock.Top);
            return g;
        }

        TextBlock DLbl(string text, double width)
        {
            return new TextBlock { Text = text, Width = width, Foreground = B("#94a3b8"), FontSize = 12, VerticalAlignment = VerticalAlignment.Center };
        }

        TextBox DTxt(string text, double width)
        {
            return new TextBox
            {
                Text = text, Width = width, Height = 28, Background = BgMain(), Foreground = TxMain(), BorderBrush = BgBdr(),
                Padding = new Thickness(6, 0, 6, 0), VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 6, 0)
            };
        }

        CheckBox DChk(string text, bool on)
        {
            return new CheckBox { Content = text, IsChecked = on, Foreground = B("#e2e8f0"), FontSize = 12, Margin = new Thickness(0, 0, 14, 0), VerticalAlignment = VerticalAlignment.Center };
        }

        // A card that points to a companion ATLAS app: opens it where it is installed, else its download page.
        UIElement BuildCompanionHint(string id, string title, string body, string product, string exe, string url, string color)
        {
            if (AtlasAI.Recall("hint." + id) == "hidden") return null;
            string installed = null;
            foreach (var dir in new[] { Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Programs") })
            {
                string candidate = Path.Combine(dir, product, exe);
                if (File.Exists(candidate)) { installed = candidate; break; }
            }

            var card = new Border
            {
                Background = Ba(color, 28), BorderBrush = BD(color), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(10),
                Padding = new Thickness(16, 13, 16, 13), Margin = new Thickness(0, 0, 0, 12)
            };
            var sp = new StackPanel();
            sp.Children.Add(new TextBlock { Text = title, Foreground = TxMain(), FontSize = 13, FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap });
            sp.Children.Add(new TextBlock { Text = body, Foreground = TxSub(), FontSize = 12, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 10) });
            var row = new WrapPanel();
            var open = RoundedBtn(installed != null ? T("Open ", "เปิด ") + product : T("Get ", "ดาวน์โหลด ") + product, color, "#f1f5f9");
            open.Click += delegate { try { Process.Start(new ProcessStartInfo(installed ?? url) { UseShellExecute = true }); } catch { } };
            var hide = RoundedBtn(T("Don't show again", "ไม่ต้องแสดงอีก"), "#334155", "#f1f5f9");
            hide.Click += delegate
            {
                AtlasAI.Remember("hint." + id, "hidden");
                var host = card.Parent as Panel;
                if (host != null) host.Children.Remove(card);
            };
            row.Children.Add(open);
            row.Children.Add(hide);
            sp.Children.Add(row);
            card.Child = sp;
            return card;
        }
    }
}
