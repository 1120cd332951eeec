/*
 * Renders a string as a series of styled runs, either in a selectable rich text presenter (rtbText
 * with paragraph pagr) or in a plain TextBlock (tbText), chosen by IsCanRowingWord when the
 * control loads. The content comes from one of several inputs: a list of TextOperateInfo spans
 * (offsets into Text, or standalone pieces when Text is empty), a FocusWord whose occurrences are
 * coloured, plain Text, or HighLightText with inline markers. The Loaded handler binds presenter
 * appearance to the control's own properties, clears both inline collections and renders from the
 * first non-empty input. The TextOperate and FocusWord callbacks re-render only after that first
 * load, which isFirst tracks. Most output goes through helpers that build a Run and append it to
 * pagr or tbText depending on IsCanRowingWord.
 */
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using Serilog;
using RalletraControl.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using CommonHelper = RalletraControl.Common.CommonHelper;
using CommonExtension = RalletraControl.Common.CommonExtension;

namespace RalriRel
{
    /// <summary>
    /// SolnoRoSpecialTextBlock.xaml 的交互逻辑
    /// </summary>
    public partial class SolnoRoSpecialTextBlock : UserControl
    {

        /// <summary>
        /// Has no change callback, so changing Text after load does not re-render by itself; it is
        /// read when Loaded runs and when TextOperate or FocusWord change.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(SolnoRoSpecialTextBlock), new PropertyMetadata(null));


        /// <summary>
        /// Raised only in the selectable mode, from the mouse-up handler, with the trimmed selected
        /// text.
        /// </summary>
        public event EventHandler<SolnoroBaseEventArgs> SelectionTextChanged;

        /// <summary>
        /// Stays true until the first Loaded; until then the TextOperate and FocusWord callbacks
        /// skip rendering, because Loaded renders from whatever values are current at that point.
        /// </summary>
        private bool isFirst = true;

        //解决 属性标有是在oldvalue传递空值 但添加属性才有的问题 
        public static readonly DependencyProperty TextOperateProperty =
           DependencyProperty.Register("TextOperate", typeof(IEnumerable<TextOperateInfo>), typeof(SolnoRoSpecialTextBlock), new PropertyMetadata(null, OnTextOperateChanged));

        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(SolnoRoSpecialTextBlock), new PropertyMetadata(TextAlignment.Left));

        /// <summary>
        /// NaN is the WPF value for automatic line height on both TextBlock and Paragraph, so by
        /// default the bound presenter keeps its normal spacing.
        /// </summary>
        public static readonly DependencyProperty LineHeightProperty =
           DependencyProperty.Register("LineHeight", typeof(double), typeof(SolnoRoSpecialTextBlock), new PropertyMetadata(double.NaN));

        /// <summary>
        /// Unlike TextOperate and FocusWord, its callback renders at once without checking isFirst.
        /// </summary>
        public static readonly DependencyProperty HighLightTextProperty =
          DependencyProperty.Register("HighLightText", typeof(string), typeof(SolnoRoSpecialTextBlock), new PropertyMetadata(null, OnHighLightTextChanged));

        /// <summary>
        /// Read by Loaded to pick the visible presenter and by every run-adding helper to pick the
        /// target collection; it has no callback, so a change after load does not switch the
        /// visible presenter.
        /// </summary>
        public static readonly DependencyProperty IsCanRowingWordProperty =
          DependencyProperty.Register("IsCanRowingWord", typeof(bool), typeof(SolnoRoSpecialTextBlock), new PropertyMetadata(false));

        //FocusWord 类型变化通知 高亮需要该值已传 故 在值变化 在处理文字
        public static readonly DependencyProperty FocusWordProperty =
         DependencyProperty.Register("FocusWord", typeof(string), typeof(SolnoRoSpecialTextBlock), new PropertyMetadata(null, OnFocusWordChanged));

        /// <summary>
        /// Used only by SetOperateList when Text is empty, to turn each piece into a text cell with
        /// an optional overlay.
        /// </summary>
        public static readonly DependencyProperty IsWantMaskProperty =
        DependencyProperty.Register("IsWantMask", typeof(bool), typeof(SolnoRoSpecialTextBlock), new PropertyMetadata(false));

        public SolnoRoSpecialTextBlock()
        {
            InitializeComponent();
            // Loaded does the actual setup and first render, since the template parts and bindings
            // are wired there.
            this.Loaded += SpecialTextBlockLoaded;
        }
        public bool IsWantMask
        {
            get { return (bool)GetValue(IsWantMaskProperty); }
            set { SetValue(IsWantMaskProperty, value); }
        }
        public string FocusWord
        {
            get { return (string)GetValue(FocusWordProperty); }
            set { SetValue(FocusWordProperty, value); }
        }
        public bool IsCanRowingWord
        {
            get { return (bool)GetValue(IsCanRowingWordProperty); }
            set { SetValue(IsCanRowingWordProperty, value); }
        }
        public string HighLightText
        {
            get { return (string)GetValue(HighLightTextProperty); }
            set { SetValue(HighLightTextProperty, value); }
        }

        public double LineHeight
        {
            get { return (double)GetValue(LineHeightProperty); }
            set { SetValue(LineHeightProperty, value); }
        }

        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        public IEnumerable<TextOperateInfo> TextOperate
        {
            get { return (IEnumerable<TextOperateInfo>)GetValue(TextOperateProperty); }
            set { SetValue(TextOperateProperty, value); }
        }
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// 聚焦词汇变化
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnFocusWordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Null is ignored here, so clearing FocusWord leaves the current runs in place.
            if (e.NewValue is string)
            {
                var kekespecialtextblock = d as SolnoRoSpecialTextBlock;
                if (!kekespecialtextblock.isFirst)
                {
                    kekespecialtextblock.SetFocusWordText();
                }
            }
        }

          /// <summary>
        /// 高亮文本变化
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnHighLightTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Runs are appended without clearing the existing inlines, so each new value adds to
            // what is already shown.
            string highlighttext = e.NewValue as string;
            if (highlighttext != null && !string.IsNullOrEmpty(highlighttext))
            {
                var kekespecialtextblock = d as SolnoRoSpecialTextBlock;
                //regex 对{}匹配 特殊处理 那么我们简单点先处理输出 菜单就用{} 注意匹配是回车不然会所有得匹配会出错
                string format1 = @"(\{.*?\})";
                string format2 = @"(<B>.*?<B>)";
                string format3 = @"(<BU>.*?<BU>)";

                // The three patterns are joined as alternatives; each piece the split returns is
                // then tested against them one by one, so for a split of "Press {Enter} now" into
                // "Press ", "{Enter}", " now", only "Enter" is underlined.
                var strRegEx = string.Join("|", new string[] { format1, format2, format3 });
                var result = highlighttext.SplitString(strRegEx).ToList();
                foreach (var item in result)
                {
                    if (item.IsMatchString(format1))
                    {
                        // Curly braces mark underlined text; the markers are removed before the
                        // run is created.
                        kekespecialtextblock.SetTextBlockText(item.Replace("{", "").Replace("}", ""), true, false, false);
                    }
                    else if (item.IsMatchString(format2))
                    {
                        // A pair of <B> markers marks bold text and a pair of <BU> markers (below)
                        // marks bold underlined text; all marker occurrences are stripped from the
                        // piece.
                        kekespecialtextblock.SetTextBlockText(item.Replace("<B>", ""), false, true, false);
                    }
                    else if (item.IsMatchString(format3))
                    {
                        kekespecialtextblock.SetTextBlockText(item.Replace("<BU>", ""), false, false, true);
                    }
                    else
                    {
                        kekespecialtextblock.SetTextBlockText(item);
                    }
                }
            }


          
        }

        /// <summary>
        /// TextOperate 类型变化通知
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnTextOperateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a non-null list triggers a re-render, and only after the first load.
            if (e.NewValue is IEnumerable<TextOperateInfo> checkinfos)
            {
                var kekespecialtextblock = d as SolnoRoSpecialTextBlock;
                if (!kekespecialtextblock.isFirst)
                {
                    kekespecialtextblock.SetOperateList();
                }
            }
        }

        private void SelectableTextPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!string.IsNullOrEmpty(rtbText.Selection.Text))
            {
                // The event is raised only when the trimmed selection passes the English-letter
                // check; otherwise the selection is just cleared.
                if (CommonHelper.ValidateEnglishLetter(rtbText.Selection.Text.Trim()))
                {
                    SelectionTextChanged?.Invoke(this, new SolnoroBaseEventArgs() { StringValue = rtbText.Selection.Text.Trim() });
                }
                // Collapses the selection to its end so the highlight disappears after each mouse
                // release, whether or not the event fired.
                rtbText.Selection.Select(rtbText.Selection.End, rtbText.Selection.End);
            }
        }

        private void SpecialTextBlockLoaded(object sender, RoutedEventArgs e)
        {
            // From here on the FocusWord and TextOperate callbacks render immediately.
            isFirst = false;

            // The chosen presenter is made visible and bound to this control's FontSize,
            // Foreground, TextAlignment and LineHeight, so later changes to those properties reach
            // the text.
            if (IsCanRowingWord)
            {
                rtbText.Visibility = Visibility.Visible;
                rtbText.SetBinding(FontSizeProperty, new Binding() { Source = this, Path = new PropertyPath("FontSize") });
                rtbText.SetBinding(ForegroundProperty, new Binding() { Source = this, Path = new PropertyPath("Foreground") });
                pagr.SetBinding(Paragraph.TextAlignmentProperty, new Binding() { Source = this, Path = new PropertyPath("TextAlignment") });
                pagr.SetBinding(Paragraph.LineHeightProperty, new Binding() { Source = this, Path = new PropertyPath("LineHeight") });
                // Loaded can fire more than once in WPF (each time the control re-enters the
                // tree), so the handler is removed before being added to keep a single
                // subscription.
                rtbText.PreviewMouseLeftButtonUp -= SelectableTextPreviewMouseLeftButtonUp;
                rtbText.PreviewMouseLeftButtonUp += SelectableTextPreviewMouseLeftButtonUp;
            }
            else
            {
                tbText.Visibility = Visibility.Visible;
                tbText.SetBinding(TextBlock.FontSizeProperty, new Binding() { Source = this, Path = new PropertyPath("FontSize") });
                tbText.SetBinding(TextBlock.ForegroundProperty, new Binding() { Source = this, Path = new PropertyPath("Foreground") });
                tbText.SetBinding(TextBlock.TextAlignmentProperty, new Binding() { Source = this, Path = new PropertyPath("TextAlignment") });
                tbText.SetBinding(TextBlock.LineHeightProperty, new Binding() { Source = this, Path = new PropertyPath("LineHeight") });
            }


            // Both collections are cleared so a repeated Loaded does not duplicate content;
            // rendering then uses TextOperate first, then FocusWord, then Text.
            pagr.Inlines.Clear();
            tbText.Inlines.Clear();
            if (TextOperate?.Count() > 0)
            {
                this.SetOperateList();
            }
            else if (!string.IsNullOrEmpty(FocusWord))
            {
                this.SetFocusWordText();
            }
            else if (!string.IsNullOrEmpty(Text))
            {
                this.SetTextBlockText(Text);
            }
        }

        //先分词 再对比
        private void SetFocusWordText()
        {
            if (!string.IsNullOrEmpty(FocusWord))
            {
                pagr.Inlines.Clear();
                tbText.Inlines.Clear();
                // Matches the word as given, in title case and in upper case; the three forms are
                // joined into one alternation pattern used to split Text.
                var focusWords = new string[] { FocusWord ?? "", FocusWord.ToTitleCase() ?? "", FocusWord.ToUpper() ?? "" };
                var words = Text.SplitString("(" + string.Join("|", focusWords) + ")");
                if (words != null && words.Count() > 0)
                {
                    foreach (var item in words)
                    {
                        // A piece equal to any of the three forms is coloured with SetBlockText's
                        // default colour; for "run" in "Run and run", both "Run" and "run" are
                        // coloured and " and " is plain.
                        if (focusWords.Contains(item))
                        {
                            SetBlockText(item, 0, item.Length, false, "");
                        }
                        else
                        {
                            SetTextBlockText(item);
                        }
                    }
                }
                else
                {
                    // If the split gives nothing, Text is shown unchanged as a single run.
                    SetTextBlockText(Text);
                }
            }
        }

        /// <summary>
        /// 按操作列表设置文本
        /// </summary>
        private void SetOperateList()
        {

            pagr.Inlines.Clear();
            tbText.Inlines.Clear();
            // With no Text, each TextOperateInfo supplies its own text and the pieces are shown in
            // order; otherwise the items are spans inside Text.
            if (string.IsNullOrEmpty(Text))
            {
                TextOperate.ForEach((p, i) =>
                {
                    if (IsWantMask)
                    {

                        // Masked pieces get an 8-pixel left margin in addition to the overlay.
                        var grid = new Grid() { Margin = new Thickness(p.IsMask ? 8 : 0, 0, 0, 0) };

                        // Pieces after the first (index i above zero) get a leading space when
                        // their text, after ReplaceAssignFormatString, passes the English-letter
                        // check, so adjacent words stay separated.
                        var contenttxt = new TextBlock() { Text = i !=0 && CommonHelper.ValidateEnglishLetter(CommonHelper.ReplaceAssignFormatString(p.Text, false).Trim()) ? " " + p.Text : p.Text };

                        if (!string.IsNullOrEmpty(p.TextColor))
                        {
                        
                            contenttxt.Foreground = new SolidColorBrush(p.TextColor.StringToHexStringToColor());
                        }

                        // The grey rounded border is added after the text in the same grid cell,
                        // so when visible it is drawn over the text; its negative margins extend
                        // it 2 pixels sideways and 4 pixels vertically past the text.
                        var maksbox = new Border() { Background = new SolidColorBrush("#FFD7DEE5".StringToHexStringToColor()), CornerRadius = new CornerRadius(4), Margin = new Thickness(-2, -4, -2, -4), Visibility = p.IsMask ? Visibility.Visible : Visibility.Collapsed };


                        grid.Children.Add(contenttxt);
                        grid.Children.Add(maksbox);
                        // Grid cells always go to tbText, even when IsCanRowingWord is true;
                        // adding an element to an inline collection wraps it in an
                        // InlineUIContainer.
                        tbText.Inlines.Add(grid);
                    }
                    else
                    {
                        // Without masking, each piece becomes a run in its own TextColor, with the
                        // same leading-space rule applied to the raw text.
                        SetTextBlockText(i !=0&& CommonHelper.ValidateEnglishLetter(p.Text) ? " " + p.Text : p.Text, p.TextColor);
                    }


                });

            }
            else
            {
                // start is the index in Text up to which runs have been emitted; spans are
                // expected in ascending order without overlap.
                int start = 0;
                TextOperate.ForEach(p =>
                {
                    try
                    {

                        // A StartPosition beyond the end is clamped to Text.Length.
                        var pos = p.StartPosition < Text.Length ? p.StartPosition : Text.Length;
                        

                        // length counts characters from start through the end of this span; with
                        // Text "Hello brave world", start 0, StartPosition 6 and OperateLength 5,
                        // length is 11.
                        var length = pos + p.OperateLength - start;

                        // If the span passes the end of Text, the rest of Text is added as one
                        // unstyled run.
                        if (length > Text.Length)
                        {
                            //超出文字
                            var run = new Run { Text = Text.Substring(start) };
                            if (IsCanRowingWord)
                            {
                                pagr.Inlines.Add(run);
                            }
                            else
                            {
                                tbText.Inlines.Add(run);
                            }
                            start = Text.Length;

                        }
                        else
                        {
                            // A span that ends at or before start gives length zero or less and is
                            // skipped, leaving start unchanged.
                            if (length > 0)
                            {
                                // Passes the plain gap plus the span; in the example the substring
                                // is "Hello brave", the gap length is 11 - 5 = 6, so "Hello "
                                // stays plain, "brave" is styled and start becomes 11.
                                SetBlockText(Text.Substring(start, length), length - p.OperateLength, p.OperateLength, p.IsBold, p.TextColor);
                                start = pos + p.OperateLength;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure in one item is logged through the container-resolved Serilog
                        // logger and the loop continues with the next item.
                        IoC.Get<ILogger>().Error(ex, $"{this}___{ex.Message}");
                    }

                });

                // Whatever follows the last span, " world" in the example, is added as one plain
                // run.
                var text = Text.Substring(start);
                if (!string.IsNullOrEmpty(text))
                {
                    SetTextBlockText(text);
                }
            }
        }
        /// <summary>
        /// 设置高亮文本
        /// </summary>
        /// <param name="text">原始文本</param>
        /// <param name="pos">开始处</param>
        /// <param name="length">开始长度</param>
        /// <param name="isBold">是否加粗</param>
        private void SetBlockText(string text, int pos, int length, bool isBold, string color)
        {
            // Colour used when the caller passes no colour, as SetFocusWordText does.
            string defaultColor = "#FF0088FF";
            var run = new Run();
            run.Foreground = new SolidColorBrush(string.IsNullOrEmpty(color) ? defaultColor.StringToHexStringToColor() : color.StringToHexStringToColor());
            // pos is the length of an unstyled prefix; with pos zero or less, the first length
            // characters of text form the styled run.
            if (pos <= 0)
            {
                run.Text = text.Substring(0, length);
            }
            else
            {
                // The prefix is added as its own plain run first so it appears before the styled
                // run.
                SetTextBlockText(text.Substring(0, pos));
                run.Text = text.Substring(pos, length);
            }

            if (isBold)
            {
                run.FontWeight = FontWeights.Bold;
            }
            if (IsCanRowingWord)
            {
                pagr.Inlines.Add(run);
            }
            else
            {
                tbText.Inlines.Add(run);
            }
        }

        private void SetTextBlockText(string text, bool isUnder, bool isBold, bool isUnderBold)
        {
            var run = new Run { Text = text };
            if (isUnder)
            {
                run.TextDecorations = TextDecorations.Underline;
            }
            if (isBold)
            {
                run.FontWeight = FontWeights.Bold;
            }
            // This flag sets underline and bold together; the other flags can be combined with it
            // or each other.
            if (isUnderBold)
            {
                run.TextDecorations = TextDecorations.Underline;
                run.FontWeight = FontWeights.Bold;
            }

            if (IsCanRowingWord)
            {
                pagr.Inlines.Add(run);
            }
            else
            {
                tbText.Inlines.Add(run);
            }
            ;
        }

        /// <summary>
        /// With an empty colour the run's Foreground is left unset, so it inherits the presenter's
        /// foreground, which Loaded binds to this control's Foreground.
        /// </summary>
        private void SetTextBlockText(string text, string color = "")
        {
            var run = new Run { Text = text };
            if (!string.IsNullOrEmpty(color))
            {
                run.Foreground = new SolidColorBrush(color.StringToHexStringToColor());
            }
            if (IsCanRowingWord)
            {
                pagr.Inlines.Add(run);
            }
            else
            {
                tbText.Inlines.Add(run);
            }
            ;
        }
    }
}
