/*
 * Adds CRUD extension methods over any DBContextBase, each fetching its connection through
 * Connection, which throws when the context is null or its database is not open. Reads build a
 * lazy sqlite-net table query through Query and run it with one terminal call. Single-row writes
 * use the connection directly. Multi-row writes and the existence-checked insert run inside
 * RunInTransactionAsync, so an exception rolls the whole batch back. Null entities, null keys and
 * empty lists return false or 0 before the connection is touched.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace RalletraControl.DataBase
{
    /// <summary>
    /// 数据库增删改查扩展(作用于 DBContextBase 的各个单例)
    /// </summary>
    public static class DBExtension
    {
        #region 查询
        /// <summary>
        /// 按条件取第一条记录, 没有时为 null
        /// </summary>
        /// <typeparam name="T">表类型</typeparam>
        /// <param name="context">数据库</param>
        /// <param name="predicate">条件</param>
        /// <returns></returns>
        public static async Task<T> GetEntityByWhere<T>(this DBContextBase context, Expression<Func<T, bool>> predicate) where T : new()
        {
            // The first await yields the query; the predicate becomes a SQL WHERE clause that
            // SQLite runs, not an in-memory filter.
            return await (await Query(context, predicate).ConfigureAwait(false)).FirstOrDefaultAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// 按条件取记录列表, 没有时为空列表
        /// </summary>
        /// <typeparam name="T">表类型</typeparam>
        /// <param name="context">数据库</param>
        /// <param name="predicate">条件</param>
        /// <returns></returns>
        public static async Task<List<T>> GetEntityListByWhere<T>(this DBContextBase context, Expression<Func<T, bool>> predicate) where T : new()
        {
            return await (await Query(context, predicate).ConfigureAwait(false)).ToListAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// 取表中全部记录
        /// </summary>
        /// <typeparam name="T">表类型</typeparam>
        /// <param name="context">数据库</param>
        /// <returns></returns>
        public static async Task<List<T>> GetAllEntity<T>(this DBContextBase context) where T : new()
        {
            // The explicit <T> is needed because a null predicate gives the compiler nothing to
            // infer T from.
            return await (await Query<T>(context, null).ConfigureAwait(false)).ToListAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// 是否存在满足条件的记录
        /// </summary>
        /// <typeparam name="T">表类型</typeparam>
        /// <param name="context">数据库</param>
        /// <param name="predicate">条件</param>
        /// <returns></returns>
        public static async Task<bool> IsContainsEntity<T>(this DBContextBase context, Expression<Func<T, bool>> predicate) where T : new()
        {
            // Counts every matching row in SQL and compares with 0.
            return await (await Query(context, predicate).ConfigureAwait(false)).CountAsync().ConfigureAwait(false) > 0;
        }
        #endregion

        #region 添加
        /// <summary>
        /// 保存一条记录: 无论主键是否已存在, 结束后表中都是这条记录(自增主键为 0 时由数据库生成新主键)
        /// </summary>
        /// <typeparam name="T">表类型</typeparam>
        /// <param name="context">数据库</param>
        /// <param name="entity">记录</param>
        /// <param name="isCheckExist">true: 先按主键查找, 已有则更新该行, 没有则插入;
        /// false: 不查找, 直接 INSERT OR REPLACE(调用方已确认不存在, 或本就要整行覆盖, 如缓存)</param>
        /// <returns>写入了一行时为 true</returns>
        public static async Task<bool> AddEntity<T>(this DBContextBase context, T entity, bool isCheckExist = true) where T : new()
        {
            // Returning here means a null entity gives false even when the database is closed.
            if (entity == null)
            {
                return false;
            }
            var count = 0;
            // The runtime type of the entity, not T, chooses the table mapping, so a subclass
            // instance maps to its own table.
            var connection = await Connection(context, entity.GetType()).ConfigureAwait(false);
            // The lambda runs synchronously on the underlying connection inside one transaction,
            // so the existence check and the write commit together; count is written through the
            // closure.
            await connection.RunInTransactionAsync(conn =>
            {
                if (isCheckExist)
                {
                    var map = conn.GetMapping(entity.GetType());
                    var pk = map.PK?.GetValue(entity);
                    // No primary key, or an auto-increment key still 0/null, means a plain insert;
                    // sqlite-net writes the generated id back into the entity. Example: Id = 0
                    // (auto-inc) is inserted and Id becomes the new rowid.
                    if (map.PK == null || IsUnsetAutoIncKey(map, pk))
                    {
                        count = conn.Insert(entity, map.MappedType);
                    }
                    else
                    {
                        // Example: Id = 5 exists, so that row is updated; Id = 7 is absent, so a
                        // row is inserted keeping 7.
                        count = conn.Find(pk, map) != null ? conn.Update(entity, map.MappedType) : conn.Insert(entity, map.MappedType);
                    }
                }
                else
                {
                    // INSERT OR REPLACE without a lookup; a conflicting row is deleted and the new
                    // one is written in full.
                    count = WriteEntity(conn, entity);
                }
            }).ConfigureAwait(false);
            // Insert and Update return affected rows, so true means at least one row was written.
            return count > 0;
        }

        /// <summary>
        /// 在一个事务中保存多条记录, 主键已存在的行被覆盖(自增主键为 0 的由数据库生成新主键)
        /// </summary>
        /// <typeparam name="T">表类型</typeparam>
        /// <param name="context">数据库</param>
        /// <param name="entities">记录, 可为 null</param>
        /// <returns>写入的行数</returns>
        public static async Task<int> AddMultipleEntity<T>(this DBContextBase context, IEnumerable<T> entities) where T : new()
        {
            // Nulls are dropped and the result is materialised once, because the list is walked
            // twice (types, then writes).
            var list = entities?.Where(p => p != null).ToList();
            if (list == null || list.Count == 0)
            {
                return 0;
            }
            var count = 0;
            var connection = await Connection(context, list.Select(p => p.GetType()).ToArray()).ConfigureAwait(false);
            // One transaction for the whole batch; if any write throws, everything rolls back and
            // the exception propagates instead of a count. Example: two items with auto-inc Id 0
            // and one with Id 9 write 3 rows, giving 3.
            await connection.RunInTransactionAsync(conn =>
            {
                foreach (var item in list)
                {
                    count += WriteEntity(conn, item);
                }
            }).ConfigureAwait(false);
            return count;
        }
        #endregion

        #region 修改
        /// <summary>
        /// 按主键更新一条记录
        /// </summary>
        /// <typeparam name="T">表类型</typeparam>
        /// <param name="context">数据库</param>
        /// <param name="entity">记录</param>
        /// <returns>有行被更新时为 true(主键不存在时为 false)</returns>
        public static async Task<bool> UpdateEntity<T>(this DBContextBase context, T entity) where T : new()
        {
            if (entity == null)
            {
                return false;
            }
            var connection = await Connection(context, entity.GetType()).ConfigureAwait(false);
            // Matches on the primary key only and never inserts; an absent key gives 0 rows and
            // false.
            return await connection.UpdateAsync(entity).ConfigureAwait(false) > 0;
        }

        /// <summary>
        /// 在一个事务中按主键更新多条记录
        /// </summary>
        /// <typeparam name="T">表类型</typeparam>
        /// <param name="context">数据库</param>
        /// <param name="entities">记录, 可为 null</param>
        /// <returns>更新的行数</returns>
        public static async Task<int> UpdateMultipleEntity<T>(this DBContextBase context, IEnumerable<T> entities) where T : new()
        {
            var list = entities?.Where(p => p != null).ToList();
            if (list == null || list.Count == 0)
            {
                return 0;
            }
            var connection = await Connection(context, list.Select(p => p.GetType()).ToArray()).ConfigureAwait(false);
            // The true argument makes sqlite-net wrap all updates in one transaction; items whose
            // key is absent add 0 to the total.
            return await connection.UpdateAllAsync(list, true).ConfigureAwait(false);
        }
        #endregion

        #region 删除
        /// <summary>
        /// 按记录的主键删除
        /// </summary>
        /// <typeparam name="T">表类型</typeparam>
        /// <param name="context">数据库</param>
        /// <param name="entity">记录</param>
        /// <returns>删除了一行时为 true</returns>
        public static async Task<bool> DeleteEntity<T>(this DBContextBase context, T entity) where T : new()
        {
            if (entity == null)
            {
                return false;
            }
            var connection = await Connection(context, entity.GetType()).ConfigureAwait(false);
            return await connection.DeleteAsync(entity).ConfigureAwait(false) > 0;
        }

        /// <summary>
        /// 按主键值删除
        /// </summary>
        /// <typeparam name="T">表类型</typeparam>
        /// <typeparam name="TKey">主键类型</typeparam>
        /// <param name="context">数据库</param>
        /// <param name="primaryKey">主键值</param>
        /// <returns>删除了一行时为 true</returns>
        public static async Task<bool> DeleteEntity<T, TKey>(this DBContextBase context, TKey primaryKey) where T : new()
        {
            // For a non-nullable value-type TKey this comparison is never true, so a key of 0
            // still reaches the delete.
            if (primaryKey == null)
            {
                return false;
            }
            var connection = await Connection(context, typeof(T)).ConfigureAwait(false);
            return await connection.DeleteAsync<T>(primaryKey).ConfigureAwait(false) > 0;
        }

        /// <summary>
        /// 清空表
        /// </summary>
        /// <typeparam name="T">表类型</typeparam>
        /// <param name="context">数据库</param>
        /// <returns>删除的行数</returns>
        public static async Task<int> DeleteAllEntity<T>(this DBContextBase context) where T : new()
        {
            var connection = await Connection(context, typeof(T)).ConfigureAwait(false);
            // Removes every row but keeps the table, returning how many rows were removed.
            return await connection.DeleteAllAsync<T>().ConfigureAwait(false);
        }

        /// <summary>
        /// 在一个事务中按多个主键值删除
        /// </summary>
        /// <typeparam name="T">表类型</typeparam>
        /// <typeparam name="TKey">主键类型</typeparam>
        /// <param name="context">数据库</param>
        /// <param name="primaryKeys">主键值, 可为 null</param>
        /// <returns>删除的行数</returns>
        public static async Task<int> DeleteMutipleEntity<T, TKey>(this DBContextBase context, IEnumerable<TKey> primaryKeys) where T : new()
        {
            // Null keys are dropped but duplicates are kept. A repeated key deletes 0 the second
            // time, so [1, 1, 2] with both rows present gives 2.
            var keys = primaryKeys?.Where(p => p != null).ToList();
            if (keys == null || keys.Count == 0)
            {
                return 0;
            }
            var count = 0;
            var connection = await Connection(context, typeof(T)).ConfigureAwait(false);
            await connection.RunInTransactionAsync(conn =>
            {
                foreach (var key in keys)
                {
                    count += conn.Delete<T>(key);
                }
            }).ConfigureAwait(false);
            return count;
        }
        #endregion

        #region 内部方法
        /// <summary>
        /// 取已打开的连接
        /// </summary>
        private static Task<SQLiteAsyncConnection> Connection(DBContextBase context, params Type[] tableTypes)
        {
            // The callers are async methods, so this exception reaches them as a faulted task, not
            // a synchronous throw.
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }
            // An already-completed task, so awaiting it continues synchronously.
            return Task.FromResult(context.GetOpenedConnection());
        }

        /// <summary>
        /// 带条件的查询, 条件为 null 时为整表
        /// </summary>
        private static async Task<AsyncTableQuery<T>> Query<T>(DBContextBase context, Expression<Func<T, bool>> predicate) where T : new()
        {
            // Table<T>() only builds a query; nothing runs until ToListAsync, FirstOrDefaultAsync
            // or CountAsync.
            var query = (await Connection(context, typeof(T)).ConfigureAwait(false)).Table<T>();
            return predicate == null ? query : query.Where(predicate);
        }

        /// <summary>
        /// 写入一条记录: 自增主键未赋值时插入新行, 否则 INSERT OR REPLACE
        /// </summary>
        private static int WriteEntity(SQLiteConnection conn, object entity)
        {
            var map = conn.GetMapping(entity.GetType());
            // Example: an auto-inc Id of 0 gives a new row with a generated key; Id 12 replaces
            // row 12 or creates it.
            if (map.PK == null || IsUnsetAutoIncKey(map, map.PK.GetValue(entity)))
            {
                return conn.Insert(entity, map.MappedType);
            }
            return conn.InsertOrReplace(entity, map.MappedType);
        }

        /// <summary>
        /// 自增主键是否未赋值(为 0)
        /// </summary>
        private static bool IsUnsetAutoIncKey(TableMapping map, object pk)
        {
            // Keys that are not auto-increment never count as unset, so a non-auto-inc key of 0 or
            // a null string key goes to the replace or lookup path.
            if (map.PK == null || !map.PK.IsAutoInc)
            {
                return false;
            }
            // Convert.ToInt64 accepts any boxed integer width. Example: (int)0 gives true and 15
            // gives false.
            return pk == null || Convert.ToInt64(pk) == 0;
        }
        #endregion
    }
}
