/*
 * Plain carrier for whether a textbook was chosen and its subject type.
 */
namespace RenraVex
{
    public class BookMessageTran
    {
        //是否选择的教材
        public bool IsSelectBook { get; set; }
        /// <summary>
        /// 教材的科目类型
        /// </summary>
        public int BookSubjectType { get; set; }
    }
}
