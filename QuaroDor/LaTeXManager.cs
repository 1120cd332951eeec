/*
 * Finds formulas in question text with a delimiter regex, converts each one to display text with
 * Unicode symbols, draws that text as a frozen bitmap, and caches it as a PNG named by a hash of
 * the formula and its color. GetImageSource and ConvertToImageByWeb both draw through
 * RenderFormula inside RunOnSta, so either can be called from a non-STA thread. A failed cache
 * read or write only means the image is drawn again next time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace QuaroDor
{
    /// <summary>
    /// LaTeX 公式管理: 从题目文字中找出公式, 把公式画成图片并缓存到 Temp/LaTeX
    /// </summary>
    /// <remarks>
    /// 没有配置公式转图片的网络服务, 公式在本机以 WPF 文字画出: 去掉定界符, 常用命令换成对应的
    /// Unicode 符号(\frac{a}{b} 为 a/b, \sqrt{x} 为 √x, ^2 为上标), 其余按原文显示.
    /// </remarks>
    public class LaTeXManager
    {
        #region 构造函数
        private LaTeXManager()
        {
        }
        #endregion

        #region 单例
        /// <summary>
        /// 管理单例
        /// </summary>
        public static LaTeXManager ManagerInstance { get; } = new LaTeXManager();
        #endregion

        #region 常量
        /// <summary>
        /// 图片像素与显示高度之比的倒数: 调用方以 PixelHeight * 0.358 作显示高度
        /// </summary>
        private const double RenderScale = 1 / 0.358;

        /// <summary>
        /// 公式文字的字号(显示尺寸)
        /// </summary>
        private const double FormulaFontSize = 22;

        /// <summary>
        /// 未指定颜色时的公式颜色
        /// </summary>
        private const string DefaultColor = "#FF26292C";

        /// <summary>
        /// 一个公式: $$…$$, $…$, \(…\) 或 \[…\]. 不含捕获组, 调用方可以 "(" + Patten + ")" 拆分并保留公式
        /// </summary>
        private const string LaTeXPattern = @"\$\$[\s\S]+?\$\$|\$[^$]+?\$|\\\([\s\S]+?\\\)|\\\[[\s\S]+?\\\]";

        /// <summary>
        /// 换成 Unicode 的命令(长命令在前, 以免 \le 先替换了 \leq 的前缀)
        /// </summary>
        private static readonly (string Command, string Text)[] Symbols =
        {
            (@"\therefore", "∴"), (@"\because", "∵"), (@"\parallel", "∥"), (@"\triangle", "△"), (@"\subseteq", "⊆"),
            (@"\supseteq", "⊇"), (@"\emptyset", "∅"), (@"\approx", "≈"), (@"\times", "×"), (@"\infty", "∞"),
            (@"\angle", "∠"), (@"\alpha", "α"), (@"\beta", "β"), (@"\gamma", "γ"), (@"\delta", "δ"),
            (@"\theta", "θ"), (@"\lambda", "λ"), (@"\sigma", "σ"), (@"\omega", "ω"), (@"\Delta", "Δ"),
            (@"\degree", "°"), (@"\circ", "°"), (@"\cdots", "⋯"), (@"\ldots", "…"), (@"\dots", "…"),
            (@"\cdot", "·"), (@"\perp", "⊥"), (@"\cong", "≅"), (@"\sim", "∼"), (@"\div", "÷"),
            (@"\neq", "≠"), (@"\leq", "≤"), (@"\geq", "≥"), (@"\le", "≤"), (@"\ge", "≥"),
            (@"\pm", "±"), (@"\mp", "∓"), (@"\pi", "π"), (@"\mu", "μ"), (@"\in", "∈"),
            (@"\cup", "∪"), (@"\cap", "∩"), (@"\subset", "⊂"), (@"\supset", "⊃"), (@"\to", "→"),
            (@"\rightarrow", "→"), (@"\Rightarrow", "⇒"), (@"\left", ""), (@"\right", ""),
            (@"\quad", "  "), (@"\qquad", "    "), (@"\,", " "), (@"\;", " "), (@"\ ", " "),
            (@"\{", "\uE000"), (@"\}", "\uE001"), (@"\%", "%"),
        };

        /// <summary>
        /// Indexed by digit value: for '3', c - '0' is 3 and selects the fourth glyph.
        /// SubscriptDigits below is used the same way.
        /// </summary>
        private const string SuperscriptDigits = "⁰¹²³⁴⁵⁶⁷⁸⁹";

        private const string SubscriptDigits = "₀₁₂₃₄₅₆₇₈₉";
        #endregion

        #region 公式识别
        /// <summary>
        /// 公式的正则(用于拆分公式与非公式文字)
        /// </summary>
        public string Patten => LaTeXPattern;

        /// <summary>
        /// 文字中是否含有公式
        /// </summary>
        public bool IsLaTeXString(string text)
        {
            return !string.IsNullOrEmpty(text) && Regex.IsMatch(text, LaTeXPattern);
        }

        /// <summary>
        /// 取出文字中的各个公式(含定界符, 与按 Patten 拆分得到的公式片段相同), 依出现顺序
        /// </summary>
        /// <param name="text">题目文字, 可为 null</param>
        /// <returns>公式列表; 无公式时为空列表</returns>
        public List<string> LaTeXStringList(string text)
        {
            if (string.IsNullOrEmpty(text))
                return new List<string>();
            // Regex.Matches scans from left to right without overlapping matches, so the list
            // keeps the order in which the formulas appear.
            return Regex.Matches(text, LaTeXPattern).Cast<Match>().Select(m => m.Value).ToList();
        }
        #endregion

        #region 图片
        /// <summary>
        /// 公式的默认颜色图片是否已在本地缓存
        /// </summary>
        public bool IsLocalLaTeXImage(string latex)
        {
            // Only the default-color file is checked, so a formula cached only in another color
            // still counts as not cached.
            return !string.IsNullOrEmpty(latex) && File.Exists(GetImageFileName(latex, ""));
        }

        /// <summary>
        /// 把公式转换成默认颜色的图片并存入本地缓存(可在任意线程调用)
        /// </summary>
        public void ConvertToImageByWeb(string latex)
        {
            // Drawing and saving both run on the STA thread. An exception there is rethrown by
            // RunOnSta and dropped by the catch below.
            if (string.IsNullOrEmpty(latex) || IsLocalLaTeXImage(latex))
                return;
            try
            {
                RunOnSta(() =>
                {
                    var image = RenderFormula(latex, "");
                    if (image != null)
                        SaveImage(image, GetImageFileName(latex, ""));
                    return image;
                });
            }
            catch (Exception)
            {
                // 预先转换失败时不缓存, 显示时 GetImageSource 再画
            }
        }

        /// <summary>
        /// 取公式图片: 有缓存读缓存, 否则画出并缓存
        /// </summary>
        /// <param name="latex">公式(含定界符)</param>
        /// <param name="colorHex">颜色, 如 "#FF0BA95C"; 空为默认颜色</param>
        /// <returns>图片, 以及图片是否按本类的比例画出(true 时显示高度为 PixelHeight * 0.358; false 时为占位空图)</returns>
        public (BitmapSource, bool) GetImageSource(string latex, string colorHex)
        {
            try
            {
                // An empty colorHex and DefaultColor produce the same name, so images prepared by
                // ConvertToImageByWeb are found here when no color is given.
                var file = GetImageFileName(latex, colorHex);
                if (File.Exists(file))
                {
                    var cached = LoadImage(file);
                    // A cached file that fails to load gives null and falls through, so the
                    // formula is drawn again and the file is overwritten.
                    if (cached != null)
                        return (cached, true);
                }
                var image = RunOnSta(() => RenderFormula(latex, colorHex));
                // Null means the formula became blank text; that case, like any exception, ends
                // with the 1×1 placeholder and false.
                if (image != null)
                {
                    SaveImage(image, file);
                    return (image, true);
                }
            }
            catch (Exception)
            {
            }
            return (EmptyImage(), false);
        }

        /// <summary>
        /// 缓存文件名: Temp/LaTeX/(公式与颜色的 MD5).png
        /// </summary>
        private static string GetImageFileName(string latex, string colorHex)
        {
            // The color is uppercased before hashing, so "#ff0ba95c" and "#FF0BA95C" share one
            // file; a null formula is hashed as an empty one.
            var color = string.IsNullOrEmpty(colorHex) ? DefaultColor : colorHex.ToUpperInvariant();
            using var md5 = MD5.Create();
            var hash = md5.ComputeHash(Encoding.UTF8.GetBytes((latex ?? "") + "|" + color));
            var name = string.Concat(hash.Select(b => b.ToString("x2")));
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", "LaTeX", name + ".png");
        }

        /// <summary>
        /// 读缓存图片(读完即关闭文件)
        /// </summary>
        private static BitmapSource LoadImage(string file)
        {
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes the whole file during EndInit and then releases it, so SaveImage
                // can later replace it. Freeze lets other threads use the image.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(file, UriKind.Absolute);
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 存为 PNG: 先写临时文件再改名, 并发转换同一公式时不会读到半个文件
        /// </summary>
        private static void SaveImage(BitmapSource image, string file)
        {
            // Only IOException and UnauthorizedAccessException are swallowed; the caller still
            // gets the image, it just isn't cached.
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                // Each call gets its own temporary name, so two threads saving the same formula
                // never write into one file. The overwriting move then puts the complete PNG in
                // place.
                var temp = file + "." + Guid.NewGuid().ToString("N") + ".tmp";
                using (var stream = File.Create(temp))
                {
                    var encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(image));
                    encoder.Save(stream);
                }
                File.Move(temp, file, true);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// 把公式画成位图(已冻结, 可跨线程使用); 公式为空时返回 null
        /// </summary>
        private static BitmapSource RenderFormula(string latex, string colorHex)
        {
            var text = ToPlainText(latex);
            // A formula that is blank after conversion, such as "$\left\right$", gives null
            // instead of an image.
            if (string.IsNullOrWhiteSpace(text))
                return null;
            var brush = new SolidColorBrush(ParseColor(colorHex));
            brush.Freeze();
            // Text is measured at a pixelsPerDip of 1.0 in Cambria Math, with Times New Roman as
            // fallback, so the width and height are in device-independent units.
            var formatted = new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface(new FontFamily("Cambria Math, Times New Roman"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                FormulaFontSize, brush, 1.0);
            double width = Math.Max(1, Math.Ceiling(formatted.WidthIncludingTrailingWhitespace));
            double height = Math.Max(1, Math.Ceiling(formatted.Height));
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                dc.DrawText(formatted, new Point(0, 0));
            }
            // Pixel size and DPI are both scaled by about 2.793, so the bitmap keeps its logical
            // size with more pixels. For example, text 40 wide and 29 high becomes 112 × 82 pixels
            // at about 268 DPI, and 82 × 0.358 gives back about 29.
            var bitmap = new RenderTargetBitmap((int)Math.Ceiling(width * RenderScale), (int)Math.Ceiling(height * RenderScale),
                96 * RenderScale, 96 * RenderScale, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            bitmap.Freeze();
            return bitmap;
        }

        /// <summary>
        /// 1×1 透明占位图
        /// </summary>
        private static BitmapSource EmptyImage()
        {
            // Four zero bytes make one fully transparent Pbgra32 pixel with a stride of 4.
            var image = BitmapSource.Create(1, 1, 96, 96, PixelFormats.Pbgra32, null, new byte[4], 4);
            image.Freeze();
            return image;
        }

        private static Color ParseColor(string colorHex)
        {
            try
            {
                // Null, empty, or text that fails with FormatException falls through to
                // DefaultColor.
                if (!string.IsNullOrEmpty(colorHex) && ColorConverter.ConvertFromString(colorHex) is Color c)
                    return c;
            }
            catch (FormatException)
            {
            }
            return (Color)ColorConverter.ConvertFromString(DefaultColor);
        }

        /// <summary>
        /// WPF 绘制需在 STA 线程: 当前线程不是 STA 时另起一个 STA 线程执行并等待
        /// </summary>
        private static T RunOnSta<T>(Func<T> func)
        {
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
                return func();
            T result = default;
            Exception error = null;
            var thread = new Thread(() =>
            {
                try { result = func(); }
                catch (Exception e) { error = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the process alive; Join blocks the caller until
            // the drawing is done.
            thread.IsBackground = true;
            thread.Start();
            thread.Join();
            // An exception from the function is caught on the worker thread and thrown again on
            // the calling thread.
            if (error != null)
                throw error;
            return result;
        }
        #endregion

        #region 公式文字
        /// <summary>
        /// 公式的显示文字: 去掉定界符, 命令换成 Unicode 符号
        /// </summary>
        private static string ToPlainText(string latex)
        {
            if (string.IsNullOrEmpty(latex))
                return "";
            var s = latex.Trim();
            // "$$" is tried before "$", so "$$x$$" loses both pairs. The length check skips text
            // shorter than its two delimiters, such as a lone "$". Only the first matching pair is
            // removed.
            foreach (var (open, close) in new[] { ("$$", "$$"), ("$", "$"), (@"\(", @"\)"), (@"\[", @"\]") })
            {
                if (s.Length >= open.Length + close.Length && s.StartsWith(open) && s.EndsWith(close))
                {
                    s = s.Substring(open.Length, s.Length - open.Length - close.Length);
                    break;
                }
            }
            // \text{..}/\mathrm{..} 只留内容; \frac、\sqrt 由内向外反复展开
            s = Regex.Replace(s, @"\\(?:text|mathrm|mathbf|rm|operatorname)\s*\{([^{}]*)\}", "$1");
            string previous;
            // Each pass expands only innermost commands whose braces hold no further braces. So
            // "\frac{\sqrt{x+1}}{2}" becomes "\frac{√(x+1)}{2}" on the first pass and "(√(x+1))/2"
            // on the second, and the loop stops on a pass that changes nothing.
            do
            {
                previous = s;
                s = Regex.Replace(s, @"\\[dt]?frac\s*\{([^{}]*)\}\s*\{([^{}]*)\}", m => Wrap(m.Groups[1].Value) + "/" + Wrap(m.Groups[2].Value));
                s = Regex.Replace(s, @"\\sqrt\s*\[([^\]]*)\]\s*\{([^{}]*)\}", m => Superscript(m.Groups[1].Value) + "√" + Wrap(m.Groups[2].Value));
                s = Regex.Replace(s, @"\\sqrt\s*\{([^{}]*)\}", m => "√" + Wrap(m.Groups[1].Value));
            } while (s != previous);
            // Symbols are replaced after fractions and roots, so "\sqrt{\pi}" is "√\pi" at this
            // point and ends as "√π". "\{" and "\}" become private-use characters so the brace
            // removal below keeps them. A "$" would start a substitution in a replacement string,
            // so it is doubled.
            foreach (var (command, text) in Symbols)
            {
                // 命令后紧跟字母时不是同一命令(如 \in 与 \infty), 只替换完整的命令
                s = Regex.Replace(s, Regex.Escape(command) + (char.IsLetter(command[command.Length - 1]) ? "(?![A-Za-z])" : ""), text.Replace("$", "$$"));
            }
            // Braced groups go before single characters, so "x^{10}" becomes "x¹⁰". Symbols are
            // already Unicode here, so "90^\circ" has become "90^°" and ends as "90°".
            s = Regex.Replace(s, @"\^\{([^{}]*)\}", m => Superscript(m.Groups[1].Value));
            s = Regex.Replace(s, @"\^(\S)", m => Superscript(m.Groups[1].Value));
            // "a_{12}" gives "a₁₂", while "a_{n}" keeps "a_n", because only all-digit text has
            // subscript glyphs.
            s = Regex.Replace(s, @"_\{([^{}]*)\}", m => Subscript(m.Groups[1].Value));
            s = Regex.Replace(s, @"_(\S)", m => Subscript(m.Groups[1].Value));
            // Leftover grouping braces are dropped, then the private-use characters turn back into
            // literal braces.
            s = s.Replace("{", "").Replace("}", "").Replace('\uE000', '{').Replace('\uE001', '}');
            return Regex.Replace(s, @"\s+", " ").Trim();
        }

        /// <summary>
        /// 含运算符或空格的分子、分母、被开方数加括号
        /// </summary>
        private static string Wrap(string s)
        {
            s = s.Trim();
            // Text with an operator, a comma or a space is bracketed unless it already starts with
            // "(" and ends with ")". So "a+b" becomes "(a+b)", while "(a+b)" and "ab" stay
            // unchanged.
            return s.IndexOfAny("+-−×÷·/=<>≤≥≠±, ".ToCharArray()) >= 0 && !(s.StartsWith("(") && s.EndsWith(")")) ? "(" + s + ")" : s;
        }

        private static string Superscript(string s)
        {
            // A degree sign stays as it is; one or two apostrophes become a single prime.
            if (s == "°" || s == "′" || s == "''" || s == "'")
                return s == "°" ? s : "′";
            // All-digit text maps digit by digit, so "23" becomes "²³"; any other text, such as
            // "n", is written "^(n)", and empty text gives "^()".
            return s.Length > 0 && s.All(char.IsDigit) ? string.Concat(s.Select(c => SuperscriptDigits[c - '0'])) : "^(" + s + ")";
        }

        private static string Subscript(string s)
        {
            return s.Length > 0 && s.All(char.IsDigit) ? string.Concat(s.Select(c => SubscriptDigits[c - '0'])) : "_" + s;
        }
        #endregion
    }
}
