namespace RenraVex
{
    using Caliburn.Micro;

    /// <summary>
    /// 栏目选书单项信息
    /// </summary>
    public class ProgramSubscribeInfo : PropertyChangedBase
    {
        /// <summary>
        /// 栏目标识
        /// </summary>
        private int programId;
        /// <summary>
        /// 栏目标识
        /// </summary>
        public int ProgramId
        {
            get { return programId; }
            // Set notifies only on a real change, so list views update just the rows that changed.
            set { Set(ref programId, value); }
        }
        /// <summary>
        /// 栏目名称
        /// </summary>
        private string programName;
        /// <summary>
        /// 栏目名称
        /// </summary>
        public string ProgramName
        {
            get { return programName; }
            set { Set(ref programName, value); }
        }
        /// <summary>
        /// 栏目图片
        /// </summary>
        private string programImgUrl;
        /// <summary>
        /// 栏目图片
        /// </summary>
        public string ProgramImgUrl
        {
            get { return programImgUrl; }
            set { Set(ref programImgUrl, value); }
        }
        /// <summary>
        /// 栏目类型
        /// </summary>
        private int programType;
        /// <summary>
        /// 栏目类型
        /// </summary>
        public int ProgramType
        {
            get { return programType; }
            set { Set(ref programType, value); }
        }
        /// <summary>
        /// 栏目时长
        /// </summary>
        private string programTime;
        /// <summary>
        /// 栏目时长
        /// </summary>
        public string ProgramTime
        {
            get { return programTime; }
            set { Set(ref programTime, value); }
        }
        /// <summary>
        /// 是否已加入書架
        /// </summary>
        private bool isBook;
        /// <summary>
        /// 是否已加入書架
        /// </summary>
        public bool IsBook
        {
            get { return isBook; }
            // Marks a column already on the shelf, so the view can show it as added.
            set { Set(ref isBook, value); }
        }
        /// <summary>
        /// 栏目类型标识
        /// </summary>
        private int dirType;
        /// <summary>
        /// 栏目类型标识
        /// </summary>
        public int DirType
        {
            get { return dirType; }
            set { Set(ref dirType, value); }
        }
        /// <summary>
        /// 是否展示选择框
        /// </summary>
        private bool isShowCheckBox;
        /// <summary>
        /// 是否展示选择框
        /// </summary>
        public bool IsShowCheckBox
        {
            get { return isShowCheckBox; }
            // IsShowCheckBox controls whether IsChecked can be seen or changed in the view;
            // IsChecked keeps its value while hidden.
            set { Set(ref isShowCheckBox, value); }
        }
        /// <summary>
        /// 是否选中
        /// </summary>
        private bool isChecked;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return isChecked; }
            set { Set(ref isChecked, value); }
        }
    }
}
