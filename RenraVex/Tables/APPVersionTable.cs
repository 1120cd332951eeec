/*
 * Maps the AppVersion SQLite table: each row stores a VersionNo and gets an auto-assigned Id.
 */
using SQLite;

namespace RenraVex.Tables
{
    /// <summary>
    /// 版本信息表
    /// </summary>
    [Table("AppVersion")]
    public class APPVersionTable : IAppTableMapping
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int VersionNo { get; set; }


    }
}
