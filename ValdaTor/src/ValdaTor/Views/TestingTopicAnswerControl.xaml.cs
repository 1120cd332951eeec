/*
 * Lets a learner answer the test topic held in the DataContext and check it. SubmitClick grades an
 * unanswered topic, marks it answered, reveals both answers, then asks the nearest ancestor view
 * model to log it. Once the topic is answered, the same button instead advances the enclosing list
 * to the next item. Walks up the visual tree locate both that list and the view model.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using RenraVex;
using RalriRel;

namespace ValdaTor.Views
{
    /// <summary>
    /// 作答一道题（DataContext 为 TestingTopicInfo）。提交时判对错、记分，再交给所在页面的
    /// 视图模型 SetTopicLogInfo 记录；已提交时按钮换到所在列表的下一题
    /// </summary>
    public partial class TestingTopicAnswerControl : UserControl
    {
        public TestingTopicAnswerControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 公式键盘确认：公式即我的答案
        /// </summary>
        private void MathsLateXValueChanged(object sender, MathsEquationEventArgs e)
        {
            // Ignored once the topic is answered, so a submitted answer cannot be overwritten. The
            // LaTeX string also becomes the text graded on submit.
            if (DataContext is TestingTopicInfo topic && !topic.IsAnswerTopic && e != null)
            {
                topic.MathsLateXStr = e.LateXString;
                topic.InputImageBytes = e.InputEquationImg;
                topic.MyTopicAnswer = e.LateXString;
            }
        }

        private void SubmitClick(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is TestingTopicInfo topic))
            {
                return;
            }
            if (topic.IsAnswerTopic)
            {
                // Already answered: move the list that holds this topic on to the next one.
                var container = FindParent<ListBoxItem>(this);
                // The owning Selector is found from this control's ListBoxItem. With no container,
                // or an owner that is not a Selector, nothing moves.
                var selector = container == null ? null : ItemsControl.ItemsControlFromItemContainer(container) as Selector;
                // The last item stays selected; for example, with 5 items, index 4 does not
                // advance.
                if (selector != null && selector.SelectedIndex < selector.Items.Count - 1)
                {
                    selector.SelectedIndex++;
                }
                return;
            }
            var vm = FindHostViewModel();
            // Blank or whitespace-only answers are rejected before grading, and the topic stays
            // unanswered.
            if (string.IsNullOrWhiteSpace(topic.MyTopicAnswer))
            {
                vm?.NotifyInfo("请先作答", false);
                return;
            }
            // Scoring is all or nothing: 100 on a normalized match, otherwise 0. IsAnswerTopic is
            // set after grading, so the next click navigates instead.
            topic.IsCorrect = IsRightAnswer(topic);
            topic.TopicScore = topic.IsCorrect ? 100 : 0;
            topic.IsAnswerTopic = true;
            topic.IsShowMyAnswer = true;
            topic.IsShowCorrectAnswer = true;
            // Logging runs last so the view model sees the final score and flags. With no host
            // view model it is skipped.
            vm?.SetTopicLogInfo();
        }

        /// <summary>
        /// 比较答案：去掉空白、"|"与花括号后不分大小写相同即为正确（选择题比字母）
        /// </summary>
        private static bool IsRightAnswer(TestingTopicInfo topic)
        {
            // Example: "{A} | b" and "ab" both normalize to "ab". A null string becomes empty.
            static string Normalize(string s) => new string((s ?? "").Where(c => !char.IsWhiteSpace(c) && c != '|' && c != '{' && c != '}').ToArray()).ToLowerInvariant();
            // A topic without a stored answer is never graded correct.
            return !string.IsNullOrEmpty(topic.TopicAnswer) && Normalize(topic.MyTopicAnswer) == Normalize(topic.TopicAnswer);
        }

        /// <summary>
        /// 所在页面的视图模型：向上第一个 DataContext 为 ViewModelBase 的元素
        /// </summary>
        private ViewModelBase FindHostViewModel()
        {
            DependencyObject current = this;
            // Starts at this control, so its own DataContext is checked first. Returns null if the
            // root is reached without a match.
            while (current != null)
            {
                if (current is FrameworkElement fe && fe.DataContext is ViewModelBase vm)
                {
                    return vm;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            return null;
        }

        private static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            // Starts from the parent, so the child itself never matches. A null child or no
            // matching ancestor yields null.
            var current = child == null ? null : VisualTreeHelper.GetParent(child);
            while (current != null && !(current is T))
            {
                current = VisualTreeHelper.GetParent(current);
            }
            return current as T;
        }
    }
}
