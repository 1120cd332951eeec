/*
 * Grade chip model for a filter view, with an id, a name, a width and a selection flag. Each is
 * stored through Set, so bound controls refresh only when a value changes.
 */
using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 筛选年级的界面年级数据信息模型
    /// </summary>
    public class FilterGradeInfo : PropertyChangedBase
    {
        private int gradeId;

        public int GradeId
        {
            get { return gradeId; }
            set { this.Set(ref gradeId, value); }
        }

        private string gradeName;

        public string GradeName
        {
            get { return gradeName; }
            set { this.Set(ref gradeName, value); }
        }

        /// <summary>
        /// Defaults to 0.0, not NaN, so a Width bound to it before assignment is zero rather than
        /// automatic.
        /// </summary>
        private double gradeWidth;

        public double GradeWidth
        {
            get { return gradeWidth; }
            set { this.Set(ref gradeWidth, value); }
        }

        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set { this.Set(ref isSelected, value); }
        }
    }
}
