/*
 * Maps the Word SQLite table, keyed by the word text itself. Each row stores the spelling,
 * meaning, audio URL, level, creation and operation times and CategoryId.
 */
using SQLite;

namespace RenraVex.Tables
{
    /// <summary>
    /// 单词信息表
    /// </summary>
    [Table("Word")]
    public class UserWordTable : IUserTableMapping
    {
        [PrimaryKey]
        public string WordName { get; set; }
        public string WordSpell { get; set; }
        public string WordMeaning { get; set; }
        public string PlayUrl { get; set; }

        public int WordLevel { get; set; }
        public long CreateTime { get; set; }
        public long OperateTime { get; set; }
        public int CategoryId { get; set; }
    }
}
