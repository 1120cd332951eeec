using SQLite;

namespace RenraVex.Tables
{
    /// <summary>
    /// 课程对象
    /// </summary>
    [Table("UserStudyCategory")]
    public class UserStudyCategoryTable : IUserTableMapping
    {
        /// <summary>
        /// The local Id is separate from CategoryId, so the same category can appear in more than
        /// one row.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// 学科ID
        /// </summary>
        public int CategoryId { get; set; }


        /// <summary>
        /// 学科名称
        /// </summary>
        public string CategoryName { get; set; }

        /// <summary>
        /// 分类级别
        /// </summary>
        public int CategoryLevel { get; set; }

        /// <summary>
        /// 是否有子集
        /// </summary>
        public bool IsHasChild { get; set; }
    }
}
