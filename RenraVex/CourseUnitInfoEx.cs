//功能：课程单元列表页面所需的数据信息模型

using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 课程单元章节信息
    /// </summary>
    public class CourseUnitChapterInfoEx : PropertyChangedBase
    {
        /// <summary>
        /// Chapter fields all store through Caliburn.Micro's Set, which raises PropertyChanged only
        /// when the value differs, so views bound to a chapter row update only on real changes.
        /// </summary>
        private int chapterId;

        public int ChapterId
        {
            get { return chapterId; }
            set { this.Set(ref chapterId, value); }
        }

        private string chapterName;

        public string ChapterName
        {
            get { return chapterName; }
            set { this.Set(ref chapterName, value); }
        }

        /// <summary>
        /// SourceId is kept separate from ChapterId; nothing in this class relates the two.
        /// </summary>
        private int sourceId;

        public int SourceId
        {
            get { return sourceId; }
            set { this.Set(ref sourceId, value); }
        }

        /// <summary>
        /// Bindings refer to the property name IsDeepenBackgroun, not to this field's name.
        /// </summary>
        private bool isDeepenBackground;

        public bool IsDeepenBackgroun
        {
            get { return isDeepenBackground; }
            set { this.Set(ref isDeepenBackground, value); }
        }

        /// <summary>
        /// Score1 to Score3 are independent ints. This class enforces no range on them and does not
        /// derive ImgFlower1 to ImgFlower3 or IsShowScore from them.
        /// </summary>
        private int score1;

        public int Score1
        {
            get { return score1; }
            set { this.Set(ref score1, value); }
        }

        private int score2;

        public int Score2
        {
            get { return score2; }
            set { this.Set(ref score2, value); }
        }

        private int score3;

        public int Score3
        {
            get { return score3; }
            set { this.Set(ref score3, value); }
        }

        private bool isShowScore;

        public bool IsShowScore
        {
            get { return isShowScore; }
            set { this.Set(ref isShowScore, value); }
        }

        /// <summary>
        /// Image paths are stored as given; this class does not pick an image to match a score.
        /// </summary>
        private string imgFlower1;

        public string ImgFlower1
        {
            get { return imgFlower1; }
            set { this.Set(ref imgFlower1, value); }
        }

        private string imgFlower2;

        public string ImgFlower2
        {
            get { return imgFlower2; }
            set { this.Set(ref imgFlower2, value); }
        }

        private string imgFlower3;

        public string ImgFlower3
        {
            get { return imgFlower3; }
            set { this.Set(ref imgFlower3, value); }
        }

        //是否启用
        private bool isEnablePracite;

        public bool IsEnablePracite
        {
            get { return isEnablePracite; }
            set { this.Set(ref isEnablePracite, value); }
        }

        //是否练习完成
        private bool isPraciteFinish;

        public bool IsPraciteFinish
        {
            get { return isPraciteFinish; }
            set { this.Set(ref isPraciteFinish, value); }
        }

        /// <summary>
        /// The chapter repeats its owner's UnitId; nothing here keeps it in step with the
        /// CourseUnitInfoEx that lists it.
        /// </summary>
        private int unitId;

        public int UnitId
        {
            get { return unitId; }
            set { this.Set(ref unitId, value); }
        }
    }

    /// <summary>
    /// 课程单元的单元信息
    /// </summary>
    public class CourseUnitInfoEx : PropertyChangedBase
    {
        /// <summary>
        /// 单元Id
        /// </summary>
        private int unitId;

        public int UnitId
        {
            get { return unitId; }
            set { this.Set(ref unitId, value); }
        }
        /// <summary>
        /// 单元名
        /// </summary>
        private string unitName;

        public string UnitName
        {
            get { return unitName; }
            set { this.Set(ref unitName, value); }
        }

        /// <summary>
        /// 章节
        /// </summary>
        BindableCollection<CourseUnitChapterInfoEx> chapterList;

        /// <summary>
        /// Null until assigned. Adding chapters to the collection raises collection events, not
        /// PropertyChanged on ChapterList, while assigning a new collection does raise it.
        /// </summary>
        public BindableCollection<CourseUnitChapterInfoEx> ChapterList
        {
            get { return chapterList; }
            set { this.Set(ref chapterList, value); }
        }
    }
}
