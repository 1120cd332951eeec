/*
 * A generic selectable list entry with an id, a name and icon text, raising PropertyChanged
 * through Set on each real change.
 */
using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 列表里面通用的只有Name属性与ID属性的
    /// </summary>
    public class CommonIdNameInfo : PropertyChangedBase
    {
        private int id;

        public int Id
        {
            get { return id; }
            set { this.Set(ref id, value); }
        }

        private string name;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { this.Set(ref name, value); }
        }

        private string ico;

        public string Ico
        {
            get { return ico; }
            set { this.Set(ref ico, value); }
        }

        /// <summary>
        /// Selection is per item; nothing here clears IsSelected on other entries, so single
        /// selection is up to the caller.
        /// </summary>
        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set { this.Set(ref isSelected, value); }
        }
    }
}
