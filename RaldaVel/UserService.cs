/*
 * Core of UserService, a singleton built on ServiceBase that covers login, registration,
 * verification codes, password reset, and study-level and news calls. A successful login or
 * registration runs SaveLoginUserInfo. That method decrypts the returned key and token and
 * deactivates every active config in the app database. It then stores UID, key and token in the
 * static ServiceReqInfo fields, opens or rebuilds the per-user database, and writes a
 * UserInfoTable row plus an active AppConfigTable row. Because those request values are static,
 * the most recent login or SetRequestCorrelationParamter call decides them for the whole process.
 * SetRequestCorrelationParamter sets the same three values without touching any database.
 */
using Caliburn.Micro;
using Newtonsoft.Json.Linq;
using RalletraControl.Common;
using RalletraControl.DataBase;
using RalletraControl.HttpHelper;
using RalletraControl.Log;
using RalletraControl.Operate;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;

using QuaroDor;

using RenraVex;
using RenraVex.Tables;

namespace RaldaVel
{
    /// <summary>
    /// 服务层
    /// </summary>
    public partial class UserService : ServiceBase
    {
        #region 构造函数
        /// <summary>
        /// The constructor is private, so ServiceInstance is the only instance and every partial
        /// file works on that one object.
        /// </summary>
        private UserService()
        {

        }
        #endregion

        #region 服务单例
        /// <summary>
        /// 服务单例
        /// </summary>
        public static UserService ServiceInstance
        {
            // Created once when the type is initialized; it has no setter, so it is never
            // replaced.
            get;
        } = new UserService();
        #endregion

        #region 加载用户本地数据
        /// <summary>
        /// 加载用户数据
        /// </summary>
        /// <returns></returns>
        private async Task LoadUserDB(int userId)
        {
            // Each user gets a folder named by the numeric id under AllUser in the application
            // directory, created on first use. Example: id 1024 gives BaseDirectory\AllUser\1024.
            var rootPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AllUser", $"{userId}");
            if (!Directory.Exists(rootPath))
            {
                Directory.CreateDirectory(rootPath);
            }
            var dbPath = "";

            // The database file sits in that folder under a fixed name with no extension.
            dbPath = Path.Combine(rootPath, "EnglishUserData");
            try
            {
                // The first attempt opens or creates the database, then maps every
                // IUserTableMapping the IoC container returns.
                UserDBContext.Instance.CreateDataBase(dbPath);
                await UserDBContext.Instance.InitTableMapping(IoC.GetAll<IUserTableMapping>());
            }
            catch (Exception ex)
            {
                // On any failure the exception is discarded. The database is then dropped, the
                // file deleted, and both steps rerun on a fresh file, so that user's local data is
                // lost. A second failure is not caught and propagates to the caller.
                _ = ex;
                await UserDBContext.Instance.DropDataBase();
                if (File.Exists(dbPath))
                    File.Delete(dbPath);

                UserDBContext.Instance.CreateDataBase(dbPath);
                await UserDBContext.Instance.InitTableMapping(IoC.GetAll<IUserTableMapping>());
            }
        }
        #endregion

        #region 操作用户信息
        /// <summary>
        /// 保存用户信息
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private async Task<bool> SaveLoginUserInfo(UserLoginInfo info, string token, bool isAutoLogin)
        {
            // The key and the token both arrive encrypted and are decrypted here. The plain values
            // go to ServiceReqInfo, and re-encrypted copies are stored in the user table.
            var key = QuaroDor.Common.DecryptString(0, info.DecryptKey, false);
            token = QuaroDor.Common.DecryptString(0, token, false);

            #region 更改当前登录的配置信息为非激活状态
            // Every active config is deactivated and loses auto-login before the new user's config
            // is activated below, so a completed login leaves one active config.
            var cList = await AppDBContext.Instance.GetEntityListByWhere<AppConfigTable>(p => p.IsActivate);
            cList?.ForEach(p =>
            {
                p.IsActivate = false;
                p.IsAutoLogin = false;
            });
            await AppDBContext.Instance.UpdateMultipleEntity(cList);

            #endregion

            #region 设置服务
            // The request identity is set before any database work, so it stays in place even if a
            // later step fails or the method returns false.
            ServiceReqInfo.RequestUID = info.UID;
            ServiceReqInfo.RequestKey = key;
            ServiceReqInfo.RequestToken = token;
            await LoadUserDB(info.UID);
            // The previous row for this user, if one exists, supplies the book selections and VIP
            // fields; without it they default to 0, null or false. UserGradeId is always reset to
            // -1.
            var oInfo = await UserDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == info.UID);
            if (await UserDBContext.Instance.AddEntity(new UserInfoTable
            {
                UserId = info.UID,
                UserName = info.UserName,
                UserHeadImage = info.IconUrl,
                UserGradeId = -1,

                UserEmail = QuaroDor.Common.EncryptString(0, info.Email, false),
                UserMobile = QuaroDor.Common.EncryptString(0, info.Mobile, false),
                UserWeibo = QuaroDor.Common.EncryptString(0, info.SinaWeibo, false),
                UserQQ = QuaroDor.Common.EncryptString(0, info.TencentQQ, false),
                UserWeiXin = QuaroDor.Common.EncryptString(0, info.TencentWeiXin, false),

                UserKey = QuaroDor.Common.EncryptString(0, key, false),
                UserToken = QuaroDor.Common.EncryptString(0, token, false),

                PracticeBookId = oInfo?.PracticeBookId ?? 0,
                PracticeBookName = oInfo?.PracticeBookName,
                PracticeBookImage = oInfo?.PracticeBookImage,

                MathsBookId = oInfo?.MathsBookId ?? 0,
                MathsBookName = oInfo?.MathsBookName,
                MathsBookImage = oInfo?.MathsBookImage,
                MathsPressName = oInfo?.MathsPressName,

                ChineseBookId = oInfo?.ChineseBookId ?? 0,
                ChineseBookName = oInfo?.ChineseBookName,
                ChineseBookImage = oInfo?.ChineseBookImage,
                ChinesePressName = oInfo?.ChinesePressName,

                UserIsVIP = oInfo?.UserIsVIP ?? false,
                VIPTime = oInfo?.VIPTime ?? 0L
            }))
            {
                // An existing config for this UID is reactivated with the new auto-login choice;
                // otherwise a new active config is added. The result of that write becomes the
                // method's result.
                var id = await AppDBContext.Instance.GetEntityByWhere<AppConfigTable>(p => p.UserId == info.UID);
                if (id != null)
                {
                    id.IsAutoLogin = isAutoLogin;
                    id.IsActivate = true;
                    return await AppDBContext.Instance.UpdateEntity(id);
                }
                else
                {
                    return await AppDBContext.Instance.AddEntity(new AppConfigTable
                    {
                        UserId = info.UID,
                        IsAutoLogin = isAutoLogin,
                        IsActivate = true
                    });
                }
            }
            #endregion

            // Reached only when adding the user row fails; the request identity set above remains.
            return false;
        }
        #endregion

        #region 获取验证FLAG
        /// <summary>
        /// 获取验证FLAG
        /// </summary>
        /// <param name="flag"></param>
        /// <returns></returns>
        private string GetValidateFlag(int flag)
        {
            // Maps the numeric flag to the server's text flag, for example 2 gives "login". Values
            // outside 1 to 5 give an empty string, which is still sent.
            switch (flag)
            {
                case 1:
                    return "register";
                case 2:
                    return "login";
                case 3:
                    return "forget";
                case 4:
                    return "bind";//绑定手机
                case 5:
                    return "login_bind";
                default:
                    return "";
            }
        }
        #endregion

        #region 登录

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="para"></param>
        /// <param name="isAutoLogin"></param>
        /// <returns></returns>
        public async Task<(bool, string)> UserLogin(UserLoginPara para, bool isAutoLogin)
        {

            if (para != null)
            {
                // Type 0 (user name and password) and type 3 (mobile and login code) encrypt their
                // credentials in place, which changes the caller's para object. All other types
                // are sent as given.
                switch (para.Type)
                {
                    case 0:
                        para.UserName = QuaroDor.Common.EncryptString(0, para.UserName, false).Trim();
                        para.Password = QuaroDor.Common.EncryptString(0, para.Password, false).Trim();
                        break;
                    case 3:
                        para.Mobile = QuaroDor.Common.EncryptString(0, para.Mobile, false).Trim();
                        para.LoginCode = QuaroDor.Common.EncryptString(0, para.LoginCode, false).Trim();
                        break;
                }

                var data = await this.GetDataResult<UserLoginInfo, UserLoginPara>(para, "login", false);
                if (data?.Data != null)
                {
                    // The bool returned by the save is not read, so any reply carrying Data is
                    // reported as a successful login.
                    await SaveLoginUserInfo(data.Data, data.Token, isAutoLogin);
                    return (true, "登录成功");
                }
                else if (!string.IsNullOrEmpty(data?.Msg))
                {
                    return (false, data.Msg);
                }
            }
            // A null para, or a reply with neither Data nor Msg, yields false with a null message.
            return (false, null);
        }
        #endregion

        #region 快速注册
        /// <summary>
        /// 快速注册
        /// </summary>
        /// <returns></returns>
        public async Task<(bool, string)> UserRegister(string mobile, string code, string password)
        {
            var para = new JObject
            {
                ["mobile"] = mobile,
                ["password"] = password,
                ["mobilecode"] = code
            };

            // The fast-register reply uses the same UserLoginInfo shape as login, so it can be
            // saved the same way.
            var data = await this.GetDataResult<UserLoginInfo, JObject>(para, "customer_fastregister", true);
            // data is read null-safely here, so a null reply falls through to the failure message.
            if (data?.Code == "200")
            {
                // Success needs both Code "200" and Data. A "200" reply without Data falls through
                // to Msg or the default failure text.
                if (data?.Data != null)
                {
                    // Registration always saves the account with auto-login enabled.
                    await SaveLoginUserInfo(data.Data, data.Token, true);
                    return (true, "注册成功");
                }
            }
            if (!string.IsNullOrEmpty(data?.Msg))
                return (false, data.Msg);

            return (false, "注册失败");
        }
        #endregion

        #region 发送验证码
        /// <summary>
        /// 发送验证码
        /// </summary>
        /// <returns></returns>
        public async Task<(string, string)> SendValidateCode(string mobile, int flag)
        {
            // flag is translated by GetValidateFlag, and isnew is always 1.
            var para = new JObject
            {
                ["mobile"] = mobile,
                ["isnew"] = 1,
                ["flag"] = GetValidateFlag(flag)
            };
            var data = await this.GetDataResult<JObject, JObject>(para, "customer_sendmsg", true);

            // The raw code and message are returned; both are null when there is no reply.
            return (data?.Code, data?.Msg);
        }

        /// <summary>
        /// 发送验证码
        /// </summary>
        /// <param name="para"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public async Task<string> SendValidateCode(ValidateCodePara para, int type)
        {
            // Type 1 requests an SMS code through customer_sendmsg with true as the last argument.
            // Any other type requests an email code with false.
            var data = await this.GetDataResult<JObject, ValidateCodePara>(para, type == 1 ? "customer_sendmsg" : "customer_sendemailcode", type == 1);
            return data?.Msg;
        }
        #endregion

        #region 设置服务请求参数
        /// <summary>
        /// 设置请求网络的参数
        /// </summary>
        /// <param name="uId"></param>
        /// <param name="key"></param>
        /// <param name="token"></param>
        public void SetRequestCorrelationParamter(int uId, string key, string token)
        {
            // Overwrites the same static values that SaveLoginUserInfo sets, but without
            // decrypting them. Callers therefore pass the key and token in the form that method
            // stores after decryption.
            ServiceReqInfo.RequestUID = uId;
            ServiceReqInfo.RequestKey = key;
            ServiceReqInfo.RequestToken = token;
        }
        #endregion

        #region 找回密码
        /// <summary>
        /// 找回密码
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        public async Task<string> RetrievePasswordResetting(RetrievePasswordPara para)
        {
            // Only the server message is returned, and a missing reply gives null.
            var data = await this.GetDataResult<object, RetrievePasswordPara>(para, "customer_forgetpassword", true);
            return data?.Msg;
        }
        #endregion

        #region 获取用户的学习难度信息
        /// <summary>
        /// 获取用户的学习难度信息
        /// </summary>
        /// <returns></returns>
        public async Task<DataResponse<StudyLevelInfo>> GetUserStudyDifficultyList()
        {
            // The difficulty list is returned as received, with no Code check.
            return await this.GetDataResult<StudyLevelInfo, JObject>(new JObject(), "v9_news_getuserstudylevel", false);
        }
        #endregion

        #region 设置学习难度信息
        /// <summary>
        /// 设置学习难度信息
        /// </summary>
        /// <param name="level"></param>
        /// <param name="levelName"></param>
        /// <returns></returns>
        public async Task SetStudyDifficultLevel(int level, string levelName)
        {
            var jo = new JObject
            {
                ["level"] = level,
                ["name"] = levelName
            };
            // The reply is awaited and discarded, so the caller receives no success signal.
            await this.GetDataResult<object, JObject>(jo, "v9_news_setuserstudylevel", false);
        }
        #endregion

        #region 通过难度等级获取分类对应的信息
        /// <summary>
        /// 通过难度等级获取分类对应的信息
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public async Task<DataResponse<StudyDifficultyRes>> GetStudyCategoryByLevel(int level)
        {
            // flag is fixed at 1 for every call; only the level varies.
            var jo = new JObject
            {
                ["level"] = level,
                ["flag"] = 1
            };

            return await this.GetDataResult<StudyDifficultyRes, JObject>(jo, "v9_news_getstudycatidlist", false);
        }
        #endregion

        #region 上传用户新闻数据
        /// <summary>
        /// 上传用户新闻数据
        /// </summary>
        /// <param name="type">类型 1视频 2 音频 3 阅读</param>
        /// <param name="idList">分类Id列表</param>
        /// <returns></returns>
        public async Task<DataResponse<List<UserSolnoRoBeansDataInfo>>> SolnoRoBeansPayInfo(int type, List<int> idList)
        {
            // The id list is serialized into a JSON array under catids, alongside the numeric
            // search type.
            var temp = new JObject
            {
                ["searchtype"] = type,
                ["catids"] = JArray.FromObject(idList)
            };
            return await this.GetDataResult<List<UserSolnoRoBeansDataInfo>, JObject>(temp, "v9_news_setplaylog", true);
        }
        #endregion

        #region 获得可可豆支付VIP的详情
        /// <summary>
        /// 获得VIP和签到VIP的信息
        /// </summary>
        /// <param name="vType"></param>
        /// <returns></returns>
        public async Task<DataResponse<UserVIPSolnoRoInfo>> SolnoRoBeansPayVIPInfo(int vType)
        {
            // vType is sent as vip_id, and the purchase reply is returned unchecked.
            var para = new JObject
            {
                ["vip_id"] = vType
            };
            return await this.GetDataResult<UserVIPSolnoRoInfo, JObject>(para, "customer_buyvipservice", true);
        }
        #endregion

        #region 获得用户的热搜单词列表
        /// <summary>
        /// 获得用户的热搜单词列表
        /// </summary>
        /// <returns></returns>
        public async Task<List<string>> GetHotKeywordsList()
        {
            // Fetched with a GET from a fixed URL outside the action-name scheme. Each item's name
            // becomes one keyword, and a null list gives null.
            var wList = await this.GetResponseObjectByGet<List<JObject>>(ServiceReqInfo.HotSearchKeywordsUrl, null);
            return wList?.Select(p => p["name"].ToString()).ToList();
        }
        #endregion
    }
}
