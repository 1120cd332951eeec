using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 栏目详情中的一组内容（分组显示时的一个单元）
    /// </summary>
    public class ProgramDetailDataInfo
    {
        /// <summary>
        /// 分组ID
        /// </summary>
        public int DataId { get; set; }

        /// <summary>
        /// 分组标题
        /// </summary>
        public string DataTitle { get; set; }

        /// <summary>
        /// 分组内容列表
        /// </summary>
        public BindableCollection<ProgramDetailItemInfo> ItemList { get; set; }
    }
}
