/*
 * Bundles lists of UserProgramTable, UserAritcleTable and UserDataCacheTable rows into one object.
 * The properties have no JSON attributes, so each list is serialized under its own property name.
 */
using System.Collections.Generic;
namespace RenraVex
{
    /// <summary>
    /// 本地备份数据实体对象
    /// </summary>
    public class BackupDataInfo
    {
        public System.Collections.Generic.List<RenraVex.Tables.UserProgramTable> ProgramList { get; set; }
        public System.Collections.Generic.List<RenraVex.Tables.UserAritcleTable> AritcleList { get; set; }
        public System.Collections.Generic.List<RenraVex.Tables.UserDataCacheTable> CacheList { get; set; }
    }
}
