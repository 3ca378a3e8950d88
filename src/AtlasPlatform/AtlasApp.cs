using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace AtlasPlatform
{
    /// <summary>
    /// Base window of the ATLAS desktop apps: language, theme and the small
    /// brush / text / button helpers every page is built from.
    /// </summary>
    public class AtlasApp : Window
    {
        public static string _lang = "TH";
        public static bool _isDark = true;

        public static string T(string en, string th)
        {
            return _lang == "TH" ? th : en;
        }

        public static SolidColorBrush B(string hex)
        {
            return Frozen((Color)ColorConverter.ConvertFromString(hex));
        }

        // Verdict and health colours are light tints made for the dark theme;
        // on the light theme they are deepened so the text stays readable.
        public static SolidColorBrush BD(string hex)
        {
            var c = (Color)ColorConverter.ConvertFromString(hex);
            if (_isDark) return Frozen(c);
            return Frozen(Color.FromRgb((byte)(c.R * 0.7), (byte)(c.G * 0.7), (byte)(c.B * 0.7)));
        }

        public static SolidColorBrush Ba(string hex, byte alpha)
        {
            var c = (Color)ColorConverter.ConvertFromString(hex);
            return Frozen(Color.FromArgb(alpha, c.R, c.G, c.B));
        }

        static SolidColorBrush Frozen(Color c)
        {
            var b = new SolidColorBrush(c);
            b.Freeze();
            return b;
        }

        public static string FmtBytes(long bytes)
        {
            double v = bytes;
            if (Math.Abs(v) < 1024) return bytes + " B";
            if (Math.Abs(v /= 1024) < 1024) return v.ToString("0.#") + " KB";
            if (Math.Abs(v /= 1024) < 1024) return v.ToString("0.#") + " MB";
            if (Math.Abs(v /= 1024) < 1024) return v.ToString("0.##") + " GB";
            return (v / 1024).ToString("0.#") + " TB";
        }

        // Light text of the fixed dark cards and fills: the same in both themes.
        public static Brush Wx() { return B("#f8fafc"); }
        public static Brush TxMain() { return B(_isDark ? "#e2e8f0" : "#1e293b"); }
        public static Brush TxSub() { return B(_isDark ? "#94a3b8" : "#475569"); }
        public static Brush BgCard() { return B(_isDark ? "#111827" : "#ffffff"); }
        public static Brush BgBdr() { return B(_isDark ? "#263244" : "#e2e8f0"); }
        public static Brush BgMain() { return B(_isDark ? "#0b1220" : "#f1f5f9"); }

        public static Effect CardShadow(bool strong)
        {
            return new DropShadowEffect
            {
                Color = Colors.Black, Direction = 270, ShadowDepth = strong ? 4 : 2,
                BlurRadius = strong ? 18 : 10, Opacity = _isDark ? (strong ? 0.45 : 0.3) : (strong ? 0.18 : 0.1)
            };
        }

        public static ControlTemplate BtnTemplate()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.CornerRadiusProperty, new CornerRadius(8));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(Control.BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(Control.BorderThicknessProperty));
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(FrameworkElement.MarginProperty, new TemplateBindingExtension(Control.PaddingProperty));
            content.SetValue(FrameworkElement.HorizontalAlignmentProperty, new TemplateBindingExtension(Control.HorizontalContentAlignmentProperty));
            content.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            border.AppendChild(content);

            var template = new ControlTemplate(typeof(Button)) { VisualTree = border };
            var hover = new Trigger { Property = UIElement.IsMouseOverProperty, Value = true };
            hover.Setters.Add(new Setter(UIElement.OpacityProperty, 0.85));
            var disabled = new Trigger { Property = UIElement.IsEnabledProperty, Value = false };
            disabled.Setters.Add(new Setter(UIElement.OpacityProperty, 0.45));
            template.Triggers.Add(hover);
            template.Triggers.Add(disabled);
            return template;
        }

        public static Button RoundedBtn(string text, string bgHex, string fgHex)
        {
            return new Button
            {
                Content = text, Background = B(bgHex), Foreground = B(fgHex), BorderBrush = B(bgHex),
                BorderThickness = new Thickness(1), Padding = new Thickness(14, 6, 14, 6), Height = 32,
                Margin = new Thickness(0, 0, 8, 6), FontSize = 12, FontWeight = FontWeights.SemiBold,
                Template = BtnTemplate(), Cursor = Cursors.Hand
            };
        }

        public static TextBlock SectionTitle(string text)
        {
            return new TextBlock
            {
                Text = text, Foreground = TxMain(), FontSize = 22, FontWeight = FontWeights.Bold,
                Margin = new Thickness(0, 0, 0, 14)
            };
        }
    }
}
