/*
 * Shows one wrong answer at a time from the list handed in by the opening page; previous and next
 * move through the list, and removal deletes the current answer from the error book. currentIndex
 * ties the list to the displayed fields: ShowTopic sets it and refills every bound property, and
 * navigation and removal both go through it. After a successful removal the item leaves the local
 * list and a change message is published. The nearest remaining item is then shown, or the page
 * goes back when none remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using RaldaVel;

namespace ValdaTor.ViewModels
{
    /// <summary>
    /// 一道错题的详情：上一题、下一题，以及移出错题本
    /// </summary>
    public class TestingErrorDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// -1 until ShowTopic first runs; it stays -1 when the list is empty, so neither button
        /// moves.
        /// </summary>
        int currentIndex = -1;

        /// <summary>
        /// Blocks a second removal while the first is still awaiting the service.
        /// </summary>
        bool isDeleting;

        #region 属性

        /// <summary>
        /// 知识点或章节Id（来自最新错题时为 -1）
        /// </summary>
        public int CategoryId { get; set; }

        /// <summary>
        /// 先显示的错题Id
        /// </summary>
        public int TopicId { get; set; }

        /// <summary>
        /// 可前后翻看的错题
        /// </summary>
        public List<SynchroTestingErrorBookTopicInfoEx> ErrorTopicList { get; set; }

        /// <summary>
        /// 来源（1 错题本最新错题，2 知识点或章节错题）
        /// </summary>
        public int SourceType { get; set; }

        /// <summary>
        /// 当前错题
        /// </summary>
        private SynchroTestingErrorBookTopicInfoEx currentTopic;
        public SynchroTestingErrorBookTopicInfoEx CurrentTopic
        {
            get => currentTopic;
            set => Set(ref currentTopic, value);
        }

        /// <summary>
        /// 当前错题的题干（只有一项；每题换一个新集合，题干控件随之重建）
        /// </summary>
        private BindableCollection<string> questionList;
        public BindableCollection<string> QuestionList
        {
            get => questionList;
            set => Set(ref questionList, value);
        }

        /// <summary>
        /// 阅读材料（讲解句连成的文本或原文）
        /// </summary>
        private string readText;
        public string ReadText
        {
            get => readText;
            set => Set(ref readText, value);
        }

        /// <summary>
        /// 选项（带字母）
        /// </summary>
        private BindableCollection<string> optionList;
        public BindableCollection<string> OptionList
        {
            get => optionList;
            set => Set(ref optionList, value);
        }

        /// <summary>
        /// 正确答案
        /// </summary>
        private string answerText;
        public string AnswerText
        {
            get => answerText;
            set => Set(ref answerText, value);
        }

        /// <summary>
        /// 解析
        /// </summary>
        private string analyzeText;
        public string AnalyzeText
        {
            get => analyzeText;
            set => Set(ref analyzeText, value);
        }

        /// <summary>
        /// 序号，如"3/10"
        /// </summary>
        private string topicIndexText;
        public string TopicIndexText
        {
            get => topicIndexText;
            set => Set(ref topicIndexText, value);
        }

        /// <summary>
        /// 是否有上一题
        /// </summary>
        private bool isEnablePrevious;
        public bool IsEnablePrevious
        {
            get => isEnablePrevious;
            set => Set(ref isEnablePrevious, value);
        }

        /// <summary>
        /// 是否有下一题
        /// </summary>
        private bool isEnableNext;
        public bool IsEnableNext
        {
            get => isEnableNext;
            set => Set(ref isEnableNext, value);
        }

        #endregion

        #region 操作

        /// <summary>
        /// 上一题
        /// </summary>
        public void PreviousTopic()
        {
            if (currentIndex > 0)
            {
                ShowTopic(currentIndex - 1);
            }
        }

        /// <summary>
        /// 下一题
        /// </summary>
        public void NextTopic()
        {
            // A null list counts as empty, so the bound becomes -1 and nothing happens.
            if (currentIndex < (ErrorTopicList?.Count ?? 0) - 1)
            {
                ShowTopic(currentIndex + 1);
            }
        }

        /// <summary>
        /// 移出错题本：成功后通知错题列表刷新，显示下一题；没有错题了就返回
        /// </summary>
        public async Task DeleteErrorTopic()
        {
            if (CurrentTopic == null || isDeleting)
            {
                return;
            }
            isDeleting = true;
            // The indicator is cleared and the guard reset before the result is checked, so both
            // happen on success and failure alike.
            LoadingOperate("正在处理");
            var isSuccess = await RemoveCurrentTopic();
            LoadingOperate();
            isDeleting = false;
            if (!isSuccess)
            {
                NotifyInfo("移除失败，请稍后再试", false);
                return;
            }
            NotifyInfo("已移出错题本", false);
            // Reached only on success; RemoveCurrentTopic has already shown the next item when any
            // remain.
            if (ErrorTopicList.Count == 0)
            {
                await BackPageOperate();
            }
        }

        /// <summary>
        /// 从错题本移除当前错题：成功后从列表去掉、通知错题列表刷新，并显示下一题
        /// </summary>
        /// <returns>是否移除成功</returns>
        public async Task<bool> RemoveCurrentTopic()
        {
            try
            {
                // A false result and an exception both report failure and leave the list and the
                // index unchanged.
                if (!await CourseService.ServiceInstance.DeleteTestingErrorTopic(CurrentTopic.TopicCourse, CurrentTopic.ErrorTopicInfo.QuestionId))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"{this}___{ex.Message}");
                return false;
            }
            ErrorTopicList.RemoveAt(currentIndex);
            // The message carries ListType 1; the category list reloads on any non-null message
            // when it is shown again.
            await EventAggregator.PublishOnUIThreadAsync(new TestingErrorTopicMessageTran { ListType = 1 });
            if (ErrorTopicList.Count > 0)
            {
                // Shows the item that moved into the removed slot, or the new last one. With 3
                // items, removing index 2 shows index 1, and removing index 0 shows the former
                // second item at index 0.
                ShowTopic(Math.Min(currentIndex, ErrorTopicList.Count - 1));
            }
            return true;
        }

        #endregion

        #region 初始化

        protected override Task OnInitialize()
        {
            ErrorTopicList ??= new List<SynchroTestingErrorBookTopicInfoEx>();
            // TopicId is looked up in the list. If it is absent the first item is shown; an empty
            // or null list shows nothing and leaves CurrentTopic null.
            var index = ErrorTopicList.FindIndex(p => p.ErrorTopicInfo?.QuestionId == TopicId);
            if (ErrorTopicList.Count > 0)
            {
                ShowTopic(index < 0 ? 0 : index);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// 显示第 index 道错题
        /// </summary>
        void ShowTopic(int index)
        {
            currentIndex = index;
            CurrentTopic = ErrorTopicList[index];
            var info = CurrentTopic.ErrorTopicInfo;
            // The stem falls back to the reading text when QuestionText is empty.
            var question = string.IsNullOrEmpty(info.QuestionText) ? info.QuestionReadText : info.QuestionText;
            QuestionList = new BindableCollection<string> { question ?? "" };
            // Explanation sentences are joined one per line. Without them, the reading text is
            // shown only when the stem came from QuestionText, so it is not repeated under a stem
            // that already is the reading text.
            ReadText = info.QuestionReadList?.Count > 0
                ? string.Join("\n", info.QuestionReadList.Select(p => p.ExplainSentence))
                : info.QuestionText == question ? info.QuestionReadText : null;
            // Options are lettered A, B, C, ... in their order; empty ones are left out.
            OptionList = info.Option?.Where(p => !string.IsNullOrEmpty(p)).Select((p, i) => $"{(char)('A' + i)}. {p}").ToBindableCollection();
            // Multiple answers separated by | are shown with spaces, so "A|C" becomes "A C".
            AnswerText = info.Answer?.Replace("|", " ");
            AnalyzeText = info.Analyze;
            // One-based position over the current list size, so index 2 of 10 shows 3/10; the
            // total shrinks after removals.
            TopicIndexText = $"{index + 1}/{ErrorTopicList.Count}";
            IsEnablePrevious = index > 0;
            IsEnableNext = index < ErrorTopicList.Count - 1;
        }

        #endregion
    }
}
