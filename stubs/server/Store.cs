// Stand-in for the program's backend: its data, in memory, seeded from the one data file (data.json).
//
// The data file is a JSON object with one array per kind: "users" is read into typed User objects; every other
// kind stays a JArray reached by Kind("name") (add the kind to data.json, read and change it in a handler).
// Handlers run one at a time under Sync, so they read and change the store freely.

using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ValdaTor.Server
{
    /// <summary>
    /// 用户(种子数据中 "users" 的一项); 其余字段留在 Extra 中
    /// </summary>
    public class User
    {
        [JsonProperty("uid")]
        public int Uid { get; set; }

        [JsonProperty("username")]
        public string UserName { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("icon")]
        public string Icon { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("mobile")]
        public string Mobile { get; set; }

        [JsonProperty("sinaweibo")]
        public string SinaWeibo { get; set; }

        [JsonProperty("tencentqq")]
        public string TencentQQ { get; set; }

        [JsonProperty("tencentweixin")]
        public string TencentWeiXin { get; set; }

        /// <summary>
        /// 数据文件中用户的其他字段(VIP 等), 由各接口读写
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> Extra { get; set; } = new Dictionary<string, JToken>();

        /// <summary>
        /// 登录回复中的用户信息(客户端的 UserLoginInfo), key 为已编码的会话密钥
        /// </summary>
        public JObject LoginInfo(string encodedKey) => new JObject
        {
            ["uid"] = Uid,
            ["username"] = UserName,
            ["icon"] = Icon ?? "",
            ["email"] = Email ?? "",
            ["mobile"] = Mobile ?? "",
            ["sinaweibo"] = SinaWeibo ?? "",
            ["tencentqq"] = TencentQQ ?? "",
            ["tencentweixin"] = TencentWeiXin ?? "",
            ["key"] = encodedKey
        };
    }

    /// <summary>
    /// 服务的内存数据
    /// </summary>
    public class Store
    {
        #region 字段
        readonly JObject kinds;
        readonly Dictionary<int, (string Key, string Token)> sessions = new();
        readonly Dictionary<(string To, string Flag), string> codes = new();
        readonly Dictionary<(string To, string Flag), string> lastCodes = new();
        #endregion

        #region 构造
        Store(JObject data)
        {
            Users = (data["users"] as JArray)?.ToObject<List<User>>() ?? new List<User>();
            data.Remove("users");
            kinds = data;
        }

        /// <summary>
        /// 从数据文件读入
        /// </summary>
        public static Store Load(string dataFile) => new Store(JObject.Parse(File.ReadAllText(dataFile)));
        #endregion

        #region 数据
        /// <summary>
        /// 处理方法执行时所持的锁; 测试在服务运行时改数据也先取它
        /// </summary>
        public object Sync { get; } = new object();

        public List<User> Users { get; }

        /// <summary>
        /// 数据文件中名为 name 的一类数据(没有时为新的空数组)
        /// </summary>
        public JArray Kind(string name)
        {
            if (kinds[name] is not JArray array)
                kinds[name] = array = new JArray();
            return array;
        }
        #endregion

        #region 用户
        public User FindUser(int uid) => Users.FirstOrDefault(u => u.Uid == uid);

        public User FindByMobile(string mobile) => string.IsNullOrEmpty(mobile) ? null : Users.FirstOrDefault(u => u.Mobile == mobile);

        public User FindByEmail(string email) => string.IsNullOrEmpty(email) ? null : Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// 以登录名找用户: 用户名、手机号或邮箱
        /// </summary>
        public User FindByAccount(string account) => string.IsNullOrEmpty(account) ? null :
            Users.FirstOrDefault(u => string.Equals(u.UserName, account, StringComparison.OrdinalIgnoreCase)) ?? FindByMobile(account) ?? FindByEmail(account);

        /// <summary>
        /// 新用户, 编号接在最大的之后
        /// </summary>
        public User AddUser(string userName, string password, string mobile = null, string email = null)
        {
            lock (Sync)
            {
                var user = new User
                {
                    Uid = Users.Count == 0 ? 1001 : Users.Max(u => u.Uid) + 1,
                    UserName = userName,
                    Password = password,
                    Mobile = mobile ?? "",
                    Email = email ?? "",
                    Icon = "",
                    SinaWeibo = "",
                    TencentQQ = "",
                    TencentWeiXin = ""
                };
                Users.Add(user);
                return user;
            }
        }
        #endregion

        #region 会话
        /// <summary>
        /// 为用户开新会话(替换旧的), 返回明文的密钥与令牌
        /// </summary>
        public (string Key, string Token) NewSession(int uid)
        {
            lock (Sync)
            {
                var session = (Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant(),
                               Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant());
                sessions[uid] = session;
                return session;
            }
        }

        /// <summary>
        /// 请求头中的身份对应的用户; 不符时为 null
        /// </summary>
        public User SignedIn(int uid, string key, string token)
        {
            lock (Sync)
            {
                return sessions.TryGetValue(uid, out var s) && s.Key == key && s.Token == token ? FindUser(uid) : null;
            }
        }

        public void DropSession(int uid)
        {
            lock (Sync)
                sessions.Remove(uid);
        }
        #endregion

        #region 验证码
        /// <summary>
        /// 为手机号或邮箱生成某用途(register, login, forget, ...)的 6 位验证码, 替换未用的旧码
        /// </summary>
        public string NewCode(string to, string flag)
        {
            lock (Sync)
            {
                var code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
                codes[CodeKey(to, flag)] = code;
                lastCodes[CodeKey(to, flag)] = code;
                return code;
            }
        }

        /// <summary>
        /// 核对并用掉验证码(一码一用)
        /// </summary>
        public bool TakeCode(string to, string flag, string code)
        {
            lock (Sync)
            {
                if (string.IsNullOrEmpty(to) || string.IsNullOrEmpty(code) || !codes.TryGetValue(CodeKey(to, flag), out var c) || c != code)
                    return false;
                codes.Remove(CodeKey(to, flag));
                return true;
            }
        }

        /// <summary>
        /// 仅供测试(进程内): 最近发往该手机号或邮箱的某用途验证码, 即短信或邮件所带的码; 没有时为 null
        /// </summary>
        public string LastCode(string mobileOrEmail, string flag)
        {
            lock (Sync)
                return lastCodes.TryGetValue(CodeKey(mobileOrEmail, flag), out var c) ? c : null;
        }

        static (string, string) CodeKey(string to, string flag) => ((to ?? "").Trim().ToLowerInvariant(), flag ?? "");
        #endregion
    }
}
