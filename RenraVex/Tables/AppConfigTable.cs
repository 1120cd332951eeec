/*
 * Maps the AppConfig SQLite table, which holds settings for each UserId: an auto-login flag, a
 * file save path and an activation flag.
 */
using SQLite;

namespace RenraVex.Tables
{
    /// <summary>
    /// App配置信息表
    /// </summary>
    [Table("AppConfig")]
    public class AppConfigTable : IAppTableMapping
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int UserId { get; set; }

        public bool IsAutoLogin { get; set; }

        public string FileSavePath { get; set; }

        public bool IsActivate { get; set; }
    }
}
