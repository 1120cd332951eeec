/*
 * Provides the one shared application database context: the private constructor leaves the static
 * Instance, created once, as the only object. CreateDataBase must still be called before use.
 */
namespace RalletraControl.DataBase
{
    /// <summary>
    /// 应用数据库(与用户无关的配置等), 程序启动时打开
    /// </summary>
    public class AppDBContext : DBContextBase
    {
        #region 构造函数
        private AppDBContext()
        {
        }
        #endregion

        #region 单例
        /// <summary>
        /// 应用数据库单例
        /// </summary>
        public static AppDBContext Instance
        {
            get;
        } = new AppDBContext();
        #endregion
    }
}
