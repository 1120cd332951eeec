/*
 * Holds one SQLite async connection together with the full path of its file. CreateDataBase opens
 * the file or switches to another one, InitTableMapping creates tables, and DropDataBase closes
 * the connection. GetOpenedConnection is the gate DBExtension goes through, so the order is:
 * CreateDataBase, then InitTableMapping, then reads and writes; after DropDataBase, CreateDataBase
 * is needed again.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace RalletraControl.DataBase
{
    /// <summary>
    /// 数据库上下文基类: 持有一个 SQLite 异步连接, 负责创建、建表与关闭
    /// </summary>
    public abstract class DBContextBase
    {
        #region 字段
        /// <summary>
        /// 当前打开的数据库文件(完整路径), 未打开时为 null
        /// </summary>
        private string dataBasePath;

        #endregion

        #region 构造函数
        /// <summary>
        /// 子类以单例提供实例
        /// </summary>
        protected DBContextBase()
        {
        }
        #endregion

        #region 属性
        /// <summary>
        /// 数据库连接; CreateDataBase 之前与 DropDataBase 之后为 null
        /// </summary>
        public SQLiteAsyncConnection DbContext
        {
            get;
            private set;
        }
        #endregion

        #region 创建数据库
        /// <summary>
        /// 打开数据库文件, 文件或其目录不存在时创建; 已打开另一个文件时先关闭它
        /// </summary>
        /// <param name="path">数据库文件路径</param>
        public void CreateDataBase(string path)
        {
            // Empty or whitespace paths are rejected with a clear message before GetFullPath sees
            // them.
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentException("数据库路径不能为空", nameof(path));
            }
            // Normalising to a full path makes "a.db" and "./a.db" compare equal in the same-file
            // check below.
            var fullPath = Path.GetFullPath(path);
            if (DbContext != null)
            {
                // An ordinal, case-sensitive match: the same file opened with different letter
                // case counts as a different file and is closed and reopened.
                if (string.Equals(dataBasePath, fullPath, StringComparison.Ordinal))
                {
                    return;
                }
                // 换库(例如换了用户): 旧连接在连接池里, 不关闭就一直占着旧文件
                DbContext.CloseAsync().GetAwaiter().GetResult();
                DbContext = null;
                dataBasePath = null;
            }

            // GetDirectoryName returns null for a root path, so the guard skips directory creation
            // then.
            var dir = Path.GetDirectoryName(fullPath);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            // FullMutex makes SQLite serialise use of this connection across threads.
            var connection = new SQLiteAsyncConnection(fullPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
            // SQLiteAsyncConnection 在第一次使用时才打开文件; 这里立即打开, 让打不开的文件在此处报错
            connection.GetConnection();
            // Assigned only after the open succeeded, so a failed open leaves DbContext null
            // rather than holding a broken connection.
            DbContext = connection;
            dataBasePath = fullPath;
        }
        #endregion

        #region 初始化表
        /// <summary>
        /// 按各表实例的类型建表(已存在的表按类型补列)
        /// </summary>
        /// <param name="tables">表实例, 例如 IoC.GetAll&lt;IUserTableMapping&gt;()</param>
        /// <returns></returns>
        public async Task InitTableMapping(IEnumerable<object> tables)
        {
            // Fetched first, so the call throws when the database is not open even if tables is
            // empty.
            var connection = GetOpenedConnection();
            // Null entries are skipped and types de-duplicated. Example: [new A(), new A(), null,
            // new B()] gives {A, B}.
            var types = tables?.Where(p => p != null).Select(p => p.GetType()).Distinct().ToArray();
            if (types == null || types.Length == 0)
            {
                return;
            }
            await connection.CreateTablesAsync(CreateFlags.None, types).ConfigureAwait(false);
        }
        #endregion

        #region 关闭数据库
        /// <summary>
        /// 关闭数据库连接并释放文件(文件本身保留); 之后需再次 CreateDataBase 才能使用
        /// </summary>
        /// <returns></returns>
        public async Task DropDataBase()
        {
            // The fields are cleared before awaiting the close, so later callers see the closed
            // state at once and a second call does nothing.
            var connection = DbContext;
            DbContext = null;
            dataBasePath = null;
            if (connection != null)
            {
                await connection.CloseAsync().ConfigureAwait(false);
            }
        }
        #endregion

        #region 内部方法
        /// <summary>
        /// 取已打开的连接, 未打开时报错
        /// </summary>
        /// <returns></returns>
        internal SQLiteAsyncConnection GetOpenedConnection()
        {
            // The exception names the concrete subclass, such as AppDBContext, to show which
            // database is closed.
            return DbContext ?? throw new InvalidOperationException($"{GetType().Name} 的数据库尚未打开, 请先调用 CreateDataBase");
        }

        #endregion
    }
}
