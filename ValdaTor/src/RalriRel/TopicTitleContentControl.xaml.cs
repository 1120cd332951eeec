/*
 * Renders a question stem into the tbContent TextBlock as a row of inline boxes, images and line
 * breaks, choosing the layout from TopicSubject, TopicType and whether TopicImageList has entries.
 * Setting TopicText is the only trigger for a redraw: its change callback starts SetTopicTextShow,
 * which waits briefly, clears the old inlines and then runs one of three paths. For the Prep
 * subject, a switch on TopicType picks a per-type layout; otherwise "[img]" markers are swapped
 * for images when a list is present, or the plain path is used. SetSymbolAndText is the shared
 * text renderer that several paths fall back to; it turns newlines into line breaks and LaTeX
 * pieces into images. The other dependency properties are only read during a rebuild, so they
 * should hold their final values before TopicText is set.
 */
using QuaroDor;
using RenraVex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using RalletraControl.Common;
using RalletraControl.Controls;

namespace RalriRel
{
    /// <summary>
    /// Interaction logic for TopicTitleContentControl.xaml
    /// </summary>
    public partial class TopicTitleContentControl : UserControl
    {
        /// <summary>
        /// 文本的对齐方式
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(TopicTitleContentControl), new PropertyMetadata(TextAlignment.Center));

        /// <summary>
        /// 题干显示
        /// </summary>
        public static readonly DependencyProperty TopicTextProperty =
            DependencyProperty.Register("TopicText", typeof(string), typeof(TopicTitleContentControl), new PropertyMetadata(null, OnTopicTextChanged));
        /// <summary>
        /// 图片列表
        /// </summary>
        public static readonly DependencyProperty TopicImageListProperty =
            DependencyProperty.Register("TopicImageList", typeof(IEnumerable<TopicImageInfo>), typeof(TopicTitleContentControl), new PropertyMetadata(null));
        /// <summary>
        /// 题干附属描述
        /// </summary>
        public static readonly DependencyProperty PremiseDescProperty =
            DependencyProperty.Register("PremiseDesc", typeof(string), typeof(TopicTitleContentControl), new PropertyMetadata(null));
        /// <summary>
        /// 题干附属描述字体颜色
        /// </summary>
        public static readonly DependencyProperty PremiseDescForegroundProperty =
            DependencyProperty.Register("PremiseDescForeground", typeof(Brush), typeof(TopicTitleContentControl), new PropertyMetadata(null));
        /// <summary>
        /// 选择题（第三方连词成句）用到的附件题干
        /// </summary>
        public static readonly DependencyProperty QuestionTextProperty =
            DependencyProperty.Register("QuestionText", typeof(string), typeof(TopicTitleContentControl), new PropertyMetadata(null));
        /// <summary>
        /// 科目
        /// </summary>
        public static readonly DependencyProperty TopicSubjectProperty =
            DependencyProperty.Register("TopicSubject", typeof(int), typeof(TopicTitleContentControl), new PropertyMetadata(0));
        /// <summary>
        /// 题型
        /// </summary>
        public static readonly DependencyProperty TopicTypeProperty =
            DependencyProperty.Register("TopicType", typeof(int), typeof(TopicTitleContentControl), new PropertyMetadata(0));

        /// <summary>
        /// Only the Loaded handler is hooked here; tbContent's font size, foreground and alignment
        /// are bound to this control once it has loaded.
        /// </summary>
        public TopicTitleContentControl()
        {
            InitializeComponent();
            Loaded += TopicTitleContentControlLoaded;
        }

        /// <summary>
        /// 题型
        /// </summary>
        public int TopicType
        {
            // Read only inside SetTopicTextShow and compared against PrepType members there;
            // changing it alone does not redraw the content.
            get { return (int)GetValue(TopicTypeProperty); }
            set { SetValue(TopicTypeProperty, value); }
        }
        /// <summary>
        /// 科目
        /// </summary>
        public int TopicSubject
        {
            // Only Subject.Prep selects the per-type switch; any other value goes to the image or
            // plain path, and a change alone does not redraw.
            get { return (int)GetValue(TopicSubjectProperty); }
            set { SetValue(TopicSubjectProperty, value); }
        }
        /// <summary>
        /// 选择题（第三方连词成句）用到的附件题干
        /// </summary>
        public string QuestionText
        {
            // Read only by the Available and Digital layouts, and only when it is non-empty; those
            // layouts add nothing when it is null or empty.
            get { return (string)GetValue(QuestionTextProperty); }
            set { SetValue(QuestionTextProperty, value); }
        }
        /// <summary>
        /// 题干附属描述字体颜色
        /// </summary>
        public System.Windows.Media.Brush PremiseDescForeground
        {
            get { return (System.Windows.Media.Brush)GetValue(PremiseDescForegroundProperty); }
            set { SetValue(PremiseDescForegroundProperty, value); }
        }
        /// <summary>
        /// 题干附属描述
        /// </summary>
        public string PremiseDesc
        {
            // When non-empty it is shown as a bold header above the stem, and SetSymbolAndText
            // also uses it to choose the formula colour and the text box padding.
            get { return (string)GetValue(PremiseDescProperty); }
            set { SetValue(PremiseDescProperty, value); }
        }
        /// <summary>
        /// 图片列表
        /// </summary>
        public IEnumerable<TopicImageInfo> TopicImageList
        {
            // Consulted only outside the Prep subject, and only when it has at least one entry;
            // the n-th "[img]" marker in TopicText takes its n-th item.
            get { return (IEnumerable<TopicImageInfo>)GetValue(TopicImageListProperty); }
            set { SetValue(TopicImageListProperty, value); }
        }
        /// <summary>
        /// 题干显示
        /// </summary>
        public string TopicText
        {
            // Every change to this property goes through OnTopicTextChanged, which is the only
            // path that rebuilds the displayed content.
            get { return (string)GetValue(TopicTextProperty); }
            set { SetValue(TopicTextProperty, value); }
        }
        /// <summary>
        /// 文本对齐
        /// </summary>
        public TextAlignment TextAlignment
        {
            // Defaults to Center; it reaches the inner TextBlock through the binding made in the
            // Loaded handler.
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }
        /// <summary>
        /// Registered as the change callback of TopicTextProperty only, so TopicText is the only
        /// property whose change rebuilds the display.
        /// </summary>
        private static void OnTopicTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only string values trigger a rebuild; setting TopicText to null leaves the current
            // content in place.
            if (e.NewValue is string)
            {
                (d as TopicTitleContentControl).SetTopicTextShow();
            }
        }

        /// <summary>
        /// The bindings use this control as Source, so later changes to FontSize, Foreground or
        /// TextAlignment on the control reach tbContent without a rebuild.
        /// </summary>
        void TopicTitleContentControlLoaded(object sender, RoutedEventArgs e)
        {
            // Bindings are made on Loaded so the inner TextBlock follows this control's font size,
            // foreground and alignment.
            tbContent.SetBinding(TextBlock.FontSizeProperty, new Binding() { Source = this, Path = new PropertyPath("FontSize") });
            tbContent.SetBinding(TextBlock.ForegroundProperty, new Binding() { Source = this, Path = new PropertyPath("Foreground") });
            tbContent.SetBinding(TextBlock.TextAlignmentProperty, new Binding() { Source = this, Path = new PropertyPath("TextAlignment") });
        }
        /// <summary>
        /// Appends the text to tbContent without clearing it, putting a Run "\n" at each newline.
        /// If the text contains a LaTeX pattern or \neq, formulas become images and other text is
        /// chunked; otherwise each line becomes one box with "|" widened to four spaces.
        /// </summary>
        void SetSymbolAndText(string str)
        {
            // The LaTeX branch is taken when the text matches the manager's LaTeX test or holds
            // \neq, which is checked separately because of its "\n" prefix.
            if (LaTeXManager.ManagerInstance.IsLaTeXString(str) || str.Contains(@"\neq"))
            {
                // The \neq token is swapped for \beq before splitting so that its "\n" prefix is
                // not taken for a line break; the LaTeX branch below swaps it back before
                // rendering.
                var strSplitNs = str.Replace(@"\neq", @"\beq").Replace("\n", @"\n").SplitString(@"(\\n)");
                // The manager's pattern is used below, wrapped in a capture group, to separate
                // formula pieces from ordinary text within each line.
                string s = LaTeXManager.ManagerInstance.Patten;
                foreach (var item in strSplitNs)
                {
                    // A line separator becomes a Run holding a real newline, which breaks the
                    // TextBlock's line between the boxes around it.
                    if (item == @"\n")
                    {
                        tbContent.Inlines.Add(new Run() { Text = "\n" });
                        continue;
                    }
                    // The pattern is placed in parentheses so that, as with the line split above,
                    // the formula matches are kept in the result beside the text around them.
                    var str1 = item.SplitString("(" + s + ")");
                    foreach (string item1 in str1)//拆分latex公式 & 非公式的字符
                    {
                        // Each piece is tested again, because the split result holds both formula
                        // matches and the ordinary text between them.
                        if (LaTeXManager.ManagerInstance.IsLaTeXString(item1))
                        {
                            string item2 = item1;
                            // Restores the \neq that was masked as \beq before splitting, so the
                            // renderer gets the original formula.
                            if (item2.Contains(@"\beq"))
                            {
                                item2 = item1.Replace(@"\beq", @"\neq");
                            }
                            // A colour is passed only when PremiseDesc is set; an empty string is
                            // passed otherwise.
                            var latexResult = LaTeXManager.ManagerInstance.GetImageSource(item2, string.IsNullOrEmpty(PremiseDesc) ? "" : "#FF0BA95C");
                            // Item1 is the rendered image source and Item2 is a flag that decides
                            // whether that image's pixel height is trusted for sizing.
                            var imageSource = latexResult.Item1;
                            var versionOk = latexResult.Item2;
                            // When the renderer reports a usable image, height is scaled from
                            // pixel height; e.g. a 100-pixel image shows at 35. Otherwise a fixed
                            // 48 is used.
                            int imgH = versionOk == true ? (int)(imageSource.PixelHeight * 0.358) : 48;
                            // Uniform stretch with only Height set keeps the formula's aspect
                            // ratio, so its width follows from the computed height.
                            Image img = new Image()
                            {
                                Source = imageSource,
                                Stretch = Stretch.Uniform,
                                Height = imgH
                            };
                            // Top and bottom padding depend on the image height band (up to 20, up
                            // to 36, above 36) so formulas of different sizes line up with the
                            // surrounding text boxes.
                            tbContent.Inlines.Add(new Border() { Child = img, Padding = new Thickness(4, imgH <= 20 ? 0 : imgH <= 36 ? 4 : 16
                                , 4, imgH <= 20 ? 16 : imgH <= 36 ? 12 : 2) });
                        }
                        else
                        {
                            // Plain text is cut into five-character pieces so each piece is its
                            // own inline box and the TextBlock can wrap between them. Example: 12
                            // characters give count 3, pieces of 5, 5 and 2; an empty string gives
                            // count 1 and one empty piece.
                            int count = item1.Length / 5 + 1;
                            // Example for "abcdefg": count is 2, giving pieces "abcde" and "fg";
                            // only the last piece gets a horizontal padding of 4, so the pieces
                            // sit flush against each other.
                            for (int i = 0; i < count; i++)
                            {
                                // Vertical padding is 12 when the whole item is one character or
                                // PremiseDesc is set, otherwise 16; the test uses the full item
                                // length, not the piece length.
                                tbContent.Inlines.Add(new Border()
                                {
                                    Child = new TextBlock() { Text = item1.Substring(i * 5, (i == count - 1 ? (item1.Length - (i * 5)) : 5)), TextWrapping = TextWrapping.Wrap },
                                    VerticalAlignment = VerticalAlignment.Center
                                    ,
                                    Padding = new Thickness(i == count - 1 ? 4 : 0, item1.Count() == 1 || !string.IsNullOrEmpty(PremiseDesc) ? 12 : 16,
                                    i == count - 1 ? 4 : 0 , item1.Count() == 1 || !string.IsNullOrEmpty(PremiseDesc) ? 12 : 16)
                                });
                            }
                        }
                    }
                }
            }
            else
            {
                // Newlines are turned into the literal two-character "\n" and split with a
                // capturing group so the separators stay in the result and can be emitted as line
                // breaks.
                var strSplitNs = str.Replace("\n", @"\n").SplitString(@"(\\n)");
                // In this branch a line is never broken into smaller pieces, so each line becomes
                // exactly one box.
                foreach (var item in strSplitNs)
                {
                    if (item == @"\n")
                    {
                        tbContent.Inlines.Add(new Run() { Text = "\n" });
                        continue;
                    }
                    // Each "|" becomes four spaces and the box gets a fixed padding of 4 by 12,
                    // unlike the variable padding used in the LaTeX branch.
                    tbContent.Inlines.Add(new Border()
                    {
                        Child = new TextBlock() { Text = item.Replace("|", "    "), TextWrapping = TextWrapping.Wrap },
                        VerticalAlignment = VerticalAlignment.Center
                        ,
                        Padding = new Thickness(4, 12, 4, 12)
                    });
                }
            }
        }
        /// <summary>
        /// Rebuilds the display from TopicText. The 100 ms delay lets sibling properties such as
        /// TopicSubject, TopicType, PremiseDesc, QuestionText and TopicImageList be set before they
        /// are read. Inlines are cleared after the delay so only the latest content is shown.
        /// </summary>
        async void SetTopicTextShow()
        {
            // A null or empty TopicText returns at once without clearing, so whatever was shown
            // before stays on screen.
            if (!string.IsNullOrEmpty(TopicText))
            {
                await Task.Delay(100);
                tbContent.Inlines.Clear();
                // Only the Prep subject reaches the per-type switch; for other subjects the layout
                // depends on whether TopicImageList has entries.
                if (TopicSubject == (int)Subject.Prep)
                {
                    // The header is followed by a LineBreak here, so every Prep layout starts on
                    // the line below PremiseDesc.
                    if (!string.IsNullOrEmpty(PremiseDesc))
                    {
                        tbContent.Inlines.Add(new Border
                        {
                            Child = new TextBlock()
                            {
                                Text = PremiseDesc,
                                Foreground = PremiseDescForeground,
                                FontWeight = FontWeights.SemiBold,
                                TextWrapping = TextWrapping.Wrap
                            },
                            VerticalAlignment = VerticalAlignment.Center,
                            Padding = new Thickness(0, 12, 0, 12)
                        });
                        tbContent.Inlines.Add(new LineBreak());
                    }
                    // Cases that match no PrepType member fall through to default, which renders
                    // the text through SetSymbolAndText.
                    switch (TopicType)
                    {
                        case (int)PrepType.ComponentA:
                            // Tokens are separated by single spaces, and empty entries are
                            // dropped, so runs of spaces do not produce empty boxes.
                            string[] strPhons = TopicText.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                            for (int i = 0; i < strPhons.Length; i++)
                            {
                                // Each token becomes a vertical stack: a small letter line on top
                                // and the remaining text in a tile below it.
                                var stackPanel = new StackPanel();
                                // The split keeps the letter run as a captured group, so index 0
                                // is the leading text and index 1 the letters; the letters are
                                // shown above it. A token without a letter run shows no
                                // letters.
                                string[] strKv = strPhons[i].SplitString("((?is)[a-zà-ǜ]+)").ToArray();
                                // ElementAtOrDefault with the ?? fallback keeps a token that has
                                // no letter run from throwing; its top line is left empty.
                                stackPanel.Children.Add(new TextBlock()
                                {
                                    Text = strKv.ElementAtOrDefault(1) ?? "",
                                    FontSize = 16,
                                    Foreground = new SolidColorBrush("#FF26292C".StringToHexStringToColor()),
                                    TextAlignment = TextAlignment.Center
                                });
                                // The lower tile shows index 0 at size 20 in the green brush on a
                                // light rounded background.
                                stackPanel.Children.Add(new Border
                                {
                                    Child = new TextBlock()
                                    {
                                        Text = strKv[0],
                                        FontSize = 20,
                                        Foreground = new SolidColorBrush("#FF00CC66".StringToHexStringToColor())
                                    },
                                    Background = new SolidColorBrush("#FFF7F8FB".StringToHexStringToColor()),
                                    Padding = new Thickness(10, 7, 10, 7),
                                    CornerRadius = new CornerRadius(2)
                                });
                                // The outer Border holds the stack and places it in the text flow
                                // with 10 by 12 padding between neighbouring tokens.
                                tbContent.Inlines.Add(new Border
                                {
                                    Child = stackPanel,
                                    VerticalAlignment = VerticalAlignment.Center,
                                    Padding = new Thickness(10, 12, 10, 12)
                                });
                            }
                            break;
                        case (int)PrepType.Math:
                            string strP = @"\[(.*?)\]";
                            // When the text holds no bracketed part, nothing is added for this
                            // type, so only the PremiseDesc header (if any) remains.
                            if (TopicText.IsMatchString(strP))
                            {
                                var strSplitRecs = TopicText.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                                strSplitRecs?.ForEach(s =>
                                {
                                    // Each token is split on the bracket pattern, and every piece
                                    // produced gets its own stack of text above a small dot.
                                    s.SplitString(strP).ForEach(c =>
                                    {
                                        var stackPanel = new StackPanel();
                                        stackPanel.Children.Add(new TextBlock()
                                        {
                                            Text = c,
                                            Foreground = new SolidColorBrush("#FF5E676E".StringToHexStringToColor()),
                                            Margin = new Thickness(0, 4, 0, 4)
                                        });
                                        // Regex.Match returns only the first bracketed match of
                                        // the token, so only the piece equal to its contents shows
                                        // the dot; for "a[b]c" a piece "b" has opacity 1 and other
                                        // pieces 0.
                                        stackPanel.Children.Add(new Ellipse
                                        {
                                            Fill = new SolidColorBrush("#FF5E676E".StringToHexStringToColor()),
                                            Width = 6,
                                            Height = 6,
                                            Opacity = Regex.Match(s, strP).Value == $"[{c}]" ? 1 : 0
                                        });
                                        // Zero horizontal padding keeps the pieces of one token
                                        // together; the tokens themselves are separated by the
                                        // four-space Run below.
                                        tbContent.Inlines.Add(new Border
                                        {
                                            Child = stackPanel,
                                            VerticalAlignment = VerticalAlignment.Center,
                                            Padding = new Thickness(0, 12, 0, 12)
                                        });
                                    });
                                    // Four spaces separate the rendered tokens.
                                    tbContent.Inlines.Add(new Run { Text = "    " });
                                });
                            }
                            break;
                        case (int)PrepType.Available:
                            if (!string.IsNullOrEmpty(QuestionText))
                            {
                                string strTextAnl = TopicText;
                                // The answers are split on "|" with empty entries dropped, so an
                                // empty answer between two bars shifts every later answer forward
                                // by one.
                                string[] ansAnlList = strTextAnl.Split('|', StringSplitOptions.RemoveEmptyEntries);
                                int index = 0;
                                // Each "/" segment must hold two "|" parts. The answer index is i
                                // + index, and both grow by one per segment, so segment n uses
                                // answers 2n and 2n+1; TopicText needs at least 2n+2 "|"-separated
                                // answers.
                                QuestionText.Split('/', StringSplitOptions.RemoveEmptyEntries).ForEach((w, i) =>
                                {
                                    // Example: QuestionText "x(_____)|y(_____)/p(_____)|q(_____)"
                                    // with TopicText "A|B|C|D" renders "xA - yB" and then "pC -
                                    // qD", each blank filled from the list.
                                    string[] kv = w.Split('|', StringSplitOptions.RemoveEmptyEntries);
                                    tbContent.Inlines.Add(new Border
                                    {
                                        Child = new TextBlock()
                                        {
                                            Text = kv[0].Replace("(_____)", ansAnlList[i + index]) + " - " + kv[1].Replace("(_____)", ansAnlList[i + index + 1]),
                                            FontSize = 16,
                                            TextWrapping = TextWrapping.Wrap,
                                        },
                                        VerticalAlignment = VerticalAlignment.Center,
                                        Padding = new Thickness(8, 2, 8, 2),
                                    });
                                    // The counter grows alongside i, so each segment advances two
                                    // places in the answer list.
                                    index++;
                                });
                            }
                            break;
                        case (int)PrepType.Clear:
                            // This case also clears the PremiseDesc header added above.
                            tbContent.Inlines.Clear();
                            break;
                        case (int)PrepType.ComponentATwo:
                        case (int)PrepType.ComponentBTwo:
                        case (int)PrepType.ComponentBThree:
                            // Parts are numbered from 1 in order; for example "cat|dog" renders as
                            // "1. cat" and "2. dog".
                            TopicText.Split('|', StringSplitOptions.RemoveEmptyEntries).ForEach((p, i) =>
                            {
                                tbContent.Inlines.Add(new Border
                                {
                                    Child = new TextBlock()
                                    {
                                        Text = $"{i + 1}. {p}",
                                        TextWrapping = TextWrapping.Wrap
                                    },
                                    VerticalAlignment = VerticalAlignment.Center,
                                    Padding = new Thickness(8, 12, 8, 12),
                                });
                            });
                            break;
                        case (int)PrepType.Digital:
                            if (!string.IsNullOrEmpty(QuestionText))
                            {
                                // The labels come from QuestionText split on blanks, newlines,
                                // spaces and the enumeration comma; the i-th label is paired with
                                // the i-th TopicText part.
                                string[] strOpCTList = QuestionText.Split(new string[] { "_____", "\n", " ", "、" }, StringSplitOptions.RemoveEmptyEntries);
                                // Every part is kept in order. Split never returns null, so the
                                // check below never breaks.
                                var strParts = TopicText.Split('|', StringSplitOptions.RemoveEmptyEntries);
                                if (strParts == null)
                                {
                                    break;
                                }
                                // Example: QuestionText "1._____ 2._____" gives labels "1." and
                                // "2."; TopicText "a/b|c" renders "1. a    b" and "2. c", with
                                // each "/" becoming four spaces.
                                strParts.ForEach((p, i) =>
                                {
                                    tbContent.Inlines.Add(new Border
                                    {
                                        Child = new TextBlock()
                                        {
                                            Text = $"{strOpCTList[i] + " " + string.Join("    ", p.Split('/', StringSplitOptions.None))}",
                                            FontSize = 16,
                                            TextWrapping = TextWrapping.Wrap
                                        },
                                        VerticalAlignment = VerticalAlignment.Center,
                                        Padding = new Thickness(4, 2, 4, 2),
                                    });
                                    // A LineBreak after each part puts every labelled answer on
                                    // its own line.
                                    tbContent.Inlines.Add(new LineBreak());
                                });
                            }
                            break;
                        case (int)PrepType.EngStroke:
                            // Same token split and letter extraction as the ComponentA case, but
                            // with the inherited font and colours instead of fixed ones.
                            string[] strSplitAnss = TopicText.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                            for (int i = 0; i < strSplitAnss.Length; i++)
                            {
                                var stackPanel = new StackPanel();
                                string[] strKv = strSplitAnss[i].SplitString("((?is)[a-zà-ǜ]+)").ToArray();
                                stackPanel.Children.Add(new TextBlock()
                                {
                                    Text = strKv.ElementAtOrDefault(1) ?? "",
                                    TextAlignment = TextAlignment.Center
                                });
                                // Both lines are centred, so the letter line and the leading text
                                // line up over each other within the stack.
                                stackPanel.Children.Add(new TextBlock()
                                {
                                    Text = strKv[0],
                                    TextAlignment = TextAlignment.Center
                                });
                                tbContent.Inlines.Add(new Border
                                {
                                    Child = stackPanel,
                                    VerticalAlignment = VerticalAlignment.Center,
                                    Padding = new Thickness(4, 12, 4, 12)
                                });
                            }
                            break;
                        // Spaces are widened before SetSymbolAndText runs, so they are widened in
                        // both its LaTeX and plain branches.
                        default:
                            // Single spaces are widened to four before the generic rendering.
                            SetSymbolAndText(TopicText.Replace(" ", "    "));
                            break;
                    }
                }
                else if (TopicImageList?.Count() > 0)
                {
                    // In this path PremiseDesc is not shown; only text pieces and images are
                    // added.
                    tbContent.Inlines.Clear();
                    // The counter tracks how many markers have been met so far and serves as the
                    // index into TopicImageList.
                    int imgLabel = 0;
                    // The split keeps each "[img]" marker; the n-th marker takes the n-th entry of
                    // TopicImageList, so the list must have at least as many entries as markers.
                    TopicText.SplitString(@"(\[img\])").ForEach(c =>
                    {
                        // The split keeps each "[img]" marker as its own piece, so an exact match
                        // marks where an image goes.
                        if (c == "[img]")
                        {
                            // Each image is hosted in an InlineUIContainer named img0, img1 and so
                            // on, with a placeholder poster; width is capped at 350 and height at
                            // 202, so 500 by 150 shows as 350 by 150.
                            tbContent.Inlines.Add(new InlineUIContainer()
                            {
                                Child = new Border
                                {
                                    Child = new SCImage()
                                    {
                                        Name = String.Format("img{0}", imgLabel),
                                        PosterSource = new BitmapImage(new Uri("pack://application:,,,/Images/imgdefault175.png", UriKind.RelativeOrAbsolute)),
                                        Source = TopicImageList.ElementAt(imgLabel).ImgUrl,
                                        Width = TopicImageList.ElementAt(imgLabel).ImgWidth > 350 ? 350 : TopicImageList.ElementAt(imgLabel).ImgWidth,
                                        Height = TopicImageList.ElementAt(imgLabel).ImgHeight > 202 ? 202 : TopicImageList.ElementAt(imgLabel).ImgHeight
                                    }
                                }
                            });
                            // Advances to the next list entry only after an image is placed,
                            // keeping markers and entries paired in order.
                            imgLabel++;
                        }
                        else
                        {
                            // Text between markers goes through the shared renderer, so newlines
                            // and LaTeX inside each piece are handled as in the plain path.
                            SetSymbolAndText(c);
                        }
                    });
                }
                else
                {
                    // Unlike the Prep header, no LineBreak follows here, so the stem may continue
                    // on the same line as PremiseDesc.
                    if (!string.IsNullOrEmpty(PremiseDesc))
                    {
                        tbContent.Inlines.Add(new Border
                        {
                            Child = new TextBlock()
                            {
                                Text = PremiseDesc,
                                Foreground = PremiseDescForeground,
                                FontWeight = FontWeights.SemiBold,
                                TextWrapping = TextWrapping.Wrap
                            },
                            VerticalAlignment = VerticalAlignment.Center,
                            Padding = new Thickness(0, 12, 0, 12)
                        });
                    }
                    // The whole stem goes through the shared renderer, which appends after the
                    // header added above.
                    SetSymbolAndText(TopicText);
                    // When the whole content is one inline container, its padding is removed.
                    if (tbContent.Inlines.Count == 1)
                    {
                        // The shared renderer adds Border and Run inlines, so this padding reset
                        // applies only when the single inline is an InlineUIContainer.
                        if (tbContent.Inlines.FirstInline is InlineUIContainer container)
                        {
                            // Only a Border child has its padding reset to zero; any other kind of
                            // child is left unchanged.
                            if (container.Child is Border border)
                            {
                                border.Padding = new Thickness(0);
                            }
                        }
                    }
                }
            }
        }
    }
}
