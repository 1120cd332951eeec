/*
 * Maps the UserDataCache SQLite table, a string key-value store keyed by CacheName.
 */
using SQLite;

namespace RenraVex.Tables
{
    /// <summary>
    /// 用户缓存表
    /// </summary>
    [Table("UserDataCache")]
    public class UserDataCacheTable : IUserTableMapping
    {
        [PrimaryKey]
        public string CacheName { get; set; }
        public string CacheContent { get; set; }
    }
}
