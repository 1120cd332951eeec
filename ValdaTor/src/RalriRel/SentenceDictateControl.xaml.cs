/*
 * Shows a sentence's words, with a text box for each word marked for dictation and the other words
 * shown as they are, then grades the filled boxes when the user submits. WordList feeds the
 * ItemsControl icWords; changing it clears the submitted state and focuses the first box, and
 * IsReDictate turning true clears what was typed. Boxes are found by walking the generated item
 * containers and looking up "tbInput" in each template, so focus and read-only changes are queued
 * at Loaded priority, after the containers exist. SubmitDictate writes the grading onto each word
 * info and sets IsSubmitted, which disables the submit button and makes the boxes read-only. It
 * then raises FillResultFinished with one item per dictated word, in sentence order.
 */
using RenraVex;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace RalriRel
{
    /// <summary>
    /// 句子听写填空控件: 句中要听写的单词(IsSenDictate)显示为输入框, 其余单词照常显示;
    /// 回车或提交后逐词判对错, 以 FillResultFinished 送出结果
    /// </summary>
    public partial class SentenceDictateControl : UserControl
    {
        #region 事件
        /// <summary>
        /// 填写完成(每个听写单词一项结果)
        /// </summary>
        public event EventHandler<FillResultEventArgs> FillResultFinished;

        /// <summary>
        /// 点击单词的提示(StringValue 为该单词)
        /// </summary>
        public event EventHandler<SolnoroBaseEventArgs> FillPromptClick;
        #endregion

        #region 构造
        public SentenceDictateControl()
        {
            InitializeComponent();
        }
        #endregion

        #region 依赖属性
        /// <summary>
        /// 句子的单词(SentenceDictateWordInfo), 换句时重置控件
        /// </summary>
        public IEnumerable WordList
        {
            get { return (IEnumerable)GetValue(WordListProperty); }
            set { SetValue(WordListProperty, value); }
        }

        /// <summary>
        /// The callback runs only when the value actually changes, so assigning the same list
        /// instance again does not reset the control.
        /// </summary>
        public static readonly DependencyProperty WordListProperty =
            DependencyProperty.Register("WordList", typeof(IEnumerable), typeof(SentenceDictateControl), new PropertyMetadata(null, OnWordListChanged));

        /// <summary>
        /// 是否重新听写(变为 true 时清空所填内容, 重新开始)
        /// </summary>
        public bool IsReDictate
        {
            get { return (bool)GetValue(IsReDictateProperty); }
            set { SetValue(IsReDictateProperty, value); }
        }

        /// <summary>
        /// The callback acts only on a change to true, so the host must set this back to false
        /// before another true can trigger a reset.
        /// </summary>
        public static readonly DependencyProperty IsReDictateProperty =
            DependencyProperty.Register("IsReDictate", typeof(bool), typeof(SentenceDictateControl), new PropertyMetadata(false, OnIsReDictateChanged));

        /// <summary>
        /// 是否已提交(提交后输入框只读, 直到换句或重新听写)
        /// </summary>
        public bool IsSubmitted
        {
            get { return (bool)GetValue(IsSubmittedProperty); }
            set { SetValue(IsSubmittedProperty, value); }
        }

        public static readonly DependencyProperty IsSubmittedProperty =
            DependencyProperty.Register("IsSubmitted", typeof(bool), typeof(SentenceDictateControl), new PropertyMetadata(false, OnIsSubmittedChanged));

        static void OnWordListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as SentenceDictateControl;
            ctl.icWords.ItemsSource = e.NewValue as IEnumerable;
            // Clearing IsSubmitted re-enables the submit button and, through OnIsSubmittedChanged,
            // the boxes; if it was already false, no callback runs.
            ctl.IsSubmitted = false;
            // FocusInput queues its lookup, because the containers for the new list are not
            // generated yet at this point.
            ctl.FocusInput(0);
        }

        static void OnIsReDictateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool bol && bol)
            {
                (d as SentenceDictateControl).ResetDictate();
            }
        }

        static void OnIsSubmittedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as SentenceDictateControl;
            bool isSubmitted = (bool)e.NewValue;
            // The button updates at once, but the boxes may not exist yet, so the read-only change
            // is queued until layout has run.
            ctl.btnSubmit.IsEnabled = !isSubmitted;
            ctl.Dispatcher.BeginInvoke(new Action(() =>
            {
                // This reads ctl.IsSubmitted when the queued action runs rather than the captured
                // value, so if the property changes again before then, the latest value is used.
                ctl.GetInputBoxes().ForEach(p => p.box.IsReadOnly = ctl.IsSubmitted);
            }), DispatcherPriority.Loaded);
        }
        #endregion

        #region 操作
        /// <summary>
        /// 听写的单词
        /// </summary>
        private List<SentenceDictateWordInfo> DictateWords()
        {
            // A null WordList gives an empty list, so reset and submit then touch no words; items
            // that are not SentenceDictateWordInfo are skipped.
            return WordList?.OfType<SentenceDictateWordInfo>().Where(p => p.IsSenDictate).ToList() ?? new List<SentenceDictateWordInfo>();
        }

        /// <summary>
        /// 听写单词的输入框(按句中顺序)
        /// </summary>
        private List<(SentenceDictateWordInfo info, TextBox box)> GetInputBoxes()
        {
            var list = new List<(SentenceDictateWordInfo, TextBox)>();
            // Walking Items by index keeps the boxes in sentence order and lets the same index
            // fetch the matching container.
            for (int i = 0; i < icWords.Items.Count; i++)
            {
                // ContainerFromIndex returns null for items whose container is not generated yet,
                // so this list can be shorter than DictateWords().
                if (icWords.Items[i] is SentenceDictateWordInfo info && info.IsSenDictate
                    && icWords.ItemContainerGenerator.ContainerFromIndex(i) is ContentPresenter cp)
                {
                    // ApplyTemplate makes the content template exist before FindName searches it
                    // for tbInput.
                    cp.ApplyTemplate();
                    if (cp.ContentTemplate?.FindName("tbInput", cp) is TextBox box)
                    {
                        list.Add((info, box));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 聚焦第 index 个输入框(输入框生成后)
        /// </summary>
        private void FocusInput(int index)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var boxes = GetInputBoxes();
                // An out-of-range index, such as 0 when there are no boxes, is ignored.
                if (index >= 0 && index < boxes.Count)
                {
                    boxes[index].box.Focus();
                    // The caret is placed after any existing text, so typing continues at the end.
                    boxes[index].box.CaretIndex = boxes[index].box.Text?.Length ?? 0;
                }
            }), DispatcherPriority.Loaded);
        }

        /// <summary>
        /// 清空所填内容, 重新听写
        /// </summary>
        public void ResetDictate()
        {
            // ErrCount is not cleared here, so wrong answers keep counting across retries of the
            // same sentence.
            DictateWords().ForEach(p =>
            {
                p.InputText = "";
                p.WordIsRight = false;
                p.RightOpacity = 0;
                p.IsShowErrPanel = false;
                p.ErrPromptText = null;
                p.TestPromptText = null;
                p.IsUseWordPrompt = false;
            });
            IsSubmitted = false;
            FocusInput(0);
        }

        /// <summary>
        /// 提交: 逐词判对错(不分大小写, 忽略首尾空白), 显示结果并送出
        /// </summary>
        public void SubmitDictate()
        {
            var words = DictateWords();
            // Without this guard, a second submit would grade again and increase ErrCount twice;
            // an empty sentence raises no result.
            if (IsSubmitted || words.Count == 0)
            {
                return;
            }
            var results = new List<FillResultItem>();
            foreach (var p in words)
            {
                // Example: the input " Apple " against the Word "apple" trims to "Apple" and
                // matches under OrdinalIgnoreCase, so it is right. If Word is null, "" does not
                // equal null, so the word is marked wrong.
                string input = p.InputText?.Trim() ?? "";
                bool isRight = string.Equals(input, p.Word?.Trim(), StringComparison.OrdinalIgnoreCase);
                p.WordIsRight = isRight;
                p.RightOpacity = 1;
                p.IsShowErrPanel = !isRight;
                // The correct word is shown only for wrong answers.
                p.ErrPromptText = isRight ? null : p.Word;
                if (!isRight)
                {
                    p.ErrCount++;
                }
                // The result carries the trimmed input, not the raw box text.
                results.Add(new FillResultItem(p.Word, input, isRight));
            }
            // IsSubmitted is set before the event, so handlers see the submitted state and any
            // submit they trigger returns early.
            IsSubmitted = true;
            FillResultFinished?.Invoke(this, new FillResultEventArgs(results));
        }
        #endregion

        #region 界面事件
        /// <summary>
        /// 回车: 还有空着的输入框就跳到下一个空的, 否则提交; 空格跳到下一个输入框
        /// </summary>
        private void InputPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (IsSubmitted || !(sender is TextBox tb))
            {
                return;
            }
            if (e.Key == Key.Enter || e.Key == Key.Space)
            {
                // Marking the key handled keeps the space out of the box text.
                e.Handled = true;
                var boxes = GetInputBoxes();
                // cur is -1 if the box is not in the list; Space then moves to box 0, and the
                // Enter scan starts at box 0.
                int cur = boxes.FindIndex(p => p.box == tb);
                if (e.Key == Key.Space)
                {
                    // Space wraps from the last box back to the first.
                    FocusInput(cur + 1 < boxes.Count ? cur + 1 : 0);
                    return;
                }
                // 从当前框之后找第一个空的(绕回开头)
                for (int n = 1; n <= boxes.Count; n++)
                {
                    // Example with 3 boxes and cur = 1: the scan checks 2, then 0, then 1, so the
                    // current box is checked last.
                    int i = (cur + n) % boxes.Count;
                    if (string.IsNullOrWhiteSpace(boxes[i].info.InputText))
                    {
                        FocusInput(i);
                        return;
                    }
                }
                // Submit happens only when every found box's InputText holds non-whitespace text;
                // with no boxes, the loop is skipped and submit is tried at once.
                SubmitDictate();
            }
        }

        /// <summary>
        /// 提示: 显示该单词并通知宿主(用了提示的单词由宿主判错)
        /// </summary>
        private void PromptMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Prompts are ignored after submit, and the clicked element's DataContext must be a
            // word info.
            if ((sender as FrameworkElement)?.DataContext is SentenceDictateWordInfo info && !IsSubmitted)
            {
                e.Handled = true;
                info.TestPromptText = info.Word;
                // The host receives the prompted word and decides how to grade it.
                FillPromptClick?.Invoke(this, new SolnoroBaseEventArgs { StringValue = info.Word });
            }
        }

        /// <summary>
        /// 提交按钮
        /// </summary>
        private void SubmitClick(object sender, RoutedEventArgs e)
        {
            SubmitDictate();
        }
        #endregion
    }
}
