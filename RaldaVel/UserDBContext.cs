/*
 * Exposes one shared database context through Instance, and the private constructor prevents any
 * other instance.
 */
using RalletraControl.DataBase;

namespace RaldaVel
{
    /// <summary>
    /// 当前登录用户的数据库(AllUser/&lt;uid&gt;/EnglishUserData)
    /// </summary>
    public class UserDBContext : DBContextBase
    {
        private UserDBContext()
        {
        }

        /// <summary>
        /// 单例
        /// </summary>
        public static UserDBContext Instance { get; } = new UserDBContext();
    }
}
