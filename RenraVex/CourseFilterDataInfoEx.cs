using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 课程筛选分组扩展信息
    /// </summary>
    public class CourseFilterDataInfoEx : PropertyChangedBase
    {
        /// <summary>
        /// 筛选分组信息
        /// </summary>
        private CourseFilterDataInfo courseInfo;
        /// <summary>
        /// 筛选分组信息
        /// </summary>
        public CourseFilterDataInfo CourseInfo
        {
            get { return courseInfo; }
            set { Set(ref courseInfo, value); }
        }

        /// <summary>
        /// 选中的筛选项索引，-1 表示未选
        /// </summary>
        private int selectedItemIndex;
        /// <summary>
        /// 选中的筛选项索引，-1 表示未选
        /// </summary>
        public int SelectedItemIndex
        {
            get { return selectedItemIndex; }
            set { Set(ref selectedItemIndex, value); }
        }
    }
}
