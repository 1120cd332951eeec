/*
 * Models for a complete-the-sentence question. TopicDetailDataInfo holds the stem either as lists
 * of TopicTitleInfo and TopicPinYinInfo, or as a single title and pinyin pair for the free-answer
 * form. It also holds the reference answer, the learner's answer and the result display state.
 * TopicPinYinInfo carries one character's pinyin with opacity, index and margin for placement, and
 * TopicTitleInfo marks whether a text piece is a stem. Every setter goes through Caliburn.Micro's
 * Set and notifies only on change.
 */
using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 完成句型里的数据详细信息
    /// </summary>
    public class TopicDetailDataInfo : PropertyChangedBase
    {
        /// <summary>
        /// The title and pinyin lists are separate collections; nothing here keeps their counts or
        /// order aligned.
        /// </summary>
        private BindableCollection<TopicTitleInfo> titleList;
        /// <summary>
        /// 题目列表
        /// </summary>
        public BindableCollection<TopicTitleInfo> TitleList
        {
            get { return titleList; }
            set { this.Set(ref titleList, value); }
        }

        private BindableCollection<TopicPinYinInfo> pinyinList;
        /// <summary>
        /// 上面提示拼音的列表【当Position为0时，拼音应该和题目在第一行，故用此列表依附题目列表排在后面】
        /// </summary>
        public BindableCollection<TopicPinYinInfo> PinYinList
        {
            get { return pinyinList; }
            set { this.Set(ref pinyinList, value); }
        }

        private TopicTitleInfo titleInfo;
        /// <summary>
        /// 自由发挥的题干标题
        /// </summary>
        public TopicTitleInfo TitleInfo
        {
            get { return titleInfo; }
            set { this.Set(ref titleInfo, value); }
        }

        private TopicPinYinInfo pinyinInfo;
        /// <summary>
        /// 自由发挥的题干拼音
        /// </summary>
        public TopicPinYinInfo PinYinInfo
        {
            get { return pinyinInfo; }
            set { this.Set(ref pinyinInfo, value); }
        }

        private string answer;
        /// <summary>
        /// 参考答案
        /// </summary>
        public string Answer
        {
            get { return answer; }
            set { this.Set(ref answer, value); }
        }

        /// <summary>
        /// IsCorrect is not worked out here from MyAnswer and Answer; the checking code sets it,
        /// and ErrorBorderLineColor, itself.
        /// </summary>
        private string myAnswer;
        /// <summary>
        /// 完成答案
        /// </summary>
        public string MyAnswer
        {
            get { return myAnswer; }
            set { this.Set(ref myAnswer, value); }
        }

        private bool isCorrect;
        /// <summary>
        /// 回答是否正确
        /// </summary>
        public bool IsCorrect
        {
            get { return isCorrect; }
            set { this.Set(ref isCorrect, value); }
        }

        private string errorBorderLineColor;
        /// <summary>
        /// 错误的边框颜色
        /// </summary>
        public string ErrorBorderLineColor
        {
            get { return errorBorderLineColor; }
            set { this.Set(ref errorBorderLineColor, value); }
        }

        /// <summary>
        /// Set stores any int, so values outside the three listed kinds are kept as given.
        /// </summary>
        private int kindType;
        /// <summary>
        /// 类型（0 单行 1 长格+单行 2 长格）
        /// </summary>
        public int KindType
        {
            get { return kindType; }
            set { this.Set(ref kindType, value); }
        }
    }

    /// <summary>
    /// 顶部拼音显示的数据
    /// </summary>
    public class TopicPinYinInfo : PropertyChangedBase
    {
        private string letter;

        public string Letter
        {
            get { return letter; }
            set { this.Set(ref letter, value); }
        }

        private string pinyin;

        public string PinYin
        {
            get { return pinyin; }
            set { this.Set(ref pinyin, value); }
        }

        /// <summary>
        /// Held as an int, so only whole values such as 0 and 1 fit; a fraction like 0.5 cannot be
        /// stored.
        /// </summary>
        private int selectedOpacity;

        public int SelectedOpacity
        {
            get { return selectedOpacity; }
            set { this.Set(ref selectedOpacity, value); }
        }

        private int detailIndex;

        public int DetailIndex
        {
            get { return detailIndex; }
            set { this.Set(ref detailIndex, value); }
        }

        /// <summary>
        /// The margin is stored as text rather than as a Thickness; nothing here validates its
        /// format.
        /// </summary>
        private string pinyinMargin;

        public string PinYinMargin
        {
            get { return pinyinMargin; }
            set { this.Set(ref pinyinMargin, value); }
        }
    }

    /// <summary>
    /// 题干部分显示数据
    /// </summary>
    public class TopicTitleInfo : PropertyChangedBase
    {
        private string title;
        /// <summary>
        /// 题干标题
        /// </summary>
        public string Title
        {
            get { return title; }
            set { this.Set(ref title, value); }
        }

        /// <summary>
        /// Separates stem pieces from other text pieces in TitleList; it is only stored, not
        /// derived from Title.
        /// </summary>
        private bool isTopic;

        /// <summary>
        /// 题干（一定要用模型)
        /// </summary>
        public bool IsTopic
        {
            get { return isTopic; }
            set { this.Set(ref isTopic, value); }
        }


    }
}
