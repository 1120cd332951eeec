/*
 * Plain auto-properties with no change notification or validation; any int values are accepted,
 * including equal CategoryId and NewCategoryId.
 */
namespace RenraVex
{
    /// <summary>
    /// 移至修改分类时，传输的参数
    /// </summary>
    public class WordManagerTran
    {
        public int CategoryId { get; set; }

        public int NewCategoryId { get; set; }

        public int WordNum { get; set; }

        public int MoveNum { get; set; }

    }
}
