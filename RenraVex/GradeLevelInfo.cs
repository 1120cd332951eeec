/*
 * Grade entry for the main view, with an id, a name, an image link and a selection flag. Each
 * raises PropertyChanged through Set only when its value changes.
 */
using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 主界面年级数据信息模型
    /// </summary>
    public class GradeLevelInfo : PropertyChangedBase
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

        private string imageUrl;

        public string ImageUrl
        {
            get { return imageUrl; }
            set { this.Set(ref imageUrl, value); }
        }

        /// <summary>
        /// Selecting one grade does not clear the flag on the others; the owning list must do that.
        /// </summary>
        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set { this.Set(ref isSelected, value); }
        }
    }
}
