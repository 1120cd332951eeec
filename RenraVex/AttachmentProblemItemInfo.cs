using System.Windows;

namespace RenraVex
{
    /// <summary>
    /// 附件搀题的问题信息
    /// </summary>
    public class AttachmentProblemItemInfo
    {
        /// <summary>
        /// 信息序号
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 文本内容（图片显示文本）
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// 图片字节内容
        /// </summary>
        public byte[] ImageBytes { get; set; }
        /// <summary>
        /// 图片链接
        /// </summary>
        public string ImageUrl { get; set; }
        /// <summary>
        /// 是否是图片
        /// </summary>
        public bool IsImage { get; set; }
        /// <summary>
        /// 带有的线点坐标
        /// </summary>
        public Point LinePoint { get; set; }
        /// <summary>
        /// 正确的序号（有带出现序号为正确）
        /// </summary>
        public int CorrectNo { get; set; }
        /// <summary>
        /// 被选中的序号
        /// </summary>
        public int SelectedNo { get; set; }
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected { get; set; }
        /// <summary>
        /// 是否连线
        /// </summary>
        public bool IsLine { get; set; }
    }
}
