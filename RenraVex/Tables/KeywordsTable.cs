/*
 * Maps the Keywords SQLite table: each stored keyword string gets an auto-assigned KeywordsId.
 */
using SQLite;

namespace RenraVex.Tables
{
    /// <summary>
    /// 热词记忆表
    /// </summary>
    [Table("Keywords")]
    public class KeywordsTable : IUserTableMapping
    {
        [PrimaryKey, AutoIncrement]
        public int KeywordsId { get; set; }

        public string KeywordsName { get; set; }
    }
}
