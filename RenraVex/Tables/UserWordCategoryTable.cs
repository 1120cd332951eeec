/*
 * Maps the WordCategory SQLite table. Each row is keyed by a caller-supplied CategoryId and holds
 * a name, a default flag and a creation time.
 */
using SQLite;

namespace RenraVex.Tables
{
    /// <summary>
    /// 单词分类表
    /// </summary>
    [Table("WordCategory")]
    public class UserWordCategoryTable : IUserTableMapping
    {
        [PrimaryKey]
        public int CategoryId { get; set; }
        public string CategoryName { get; set; }

        public bool IsDefault { get; set; }
        public long CreateTime { get; set; }
    }
}
