/*
 * Account operations on the shared UserService. Each method builds a JObject of request fields and
 * sends it through GetDataResult under a named action. The reply is then reduced to a bool, to a
 * message string, or returned as received. A reply counts as success only when Code is the string
 * "200". String-returning methods prefer the server's Msg and fall back to Error; a successful
 * password change falls back to Data instead. ModifyUserPassword encrypts both passwords with
 * QuaroDor.Common.EncryptString before sending, while BindUserInfo sends its password as given.
 */
using RenraVex.Tables;
using RaldaVel;
using RalletraControl.Common;
using RalletraControl.DataBase;
using RalletraControl.HttpHelper;
using System;
using System.Threading.Tasks;
using System.Windows;

using QuaroDor;
using RenraVex;
using Newtonsoft.Json.Linq;

namespace RaldaVel
{
    /// <summary>
    /// 用户服务
    /// </summary>
    public partial class UserService
    {
        #region 获得图片服务器token

        /// <summary>
        /// 获得图片服务器token
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public async Task<DataResponse<ImageServerTokenInfo>> GetImageServerToken(int type)
        {
            var para = new JObject();
            para["type"] = type;
            // The type argument goes out unchanged under "type". The typed response is returned
            // without its Code being checked, so the caller must inspect it.
            return await this.GetDataResult<ImageServerTokenInfo, JObject>(para, "customer_getststoken", false);
        }
        #endregion
        #region 退出登录
        /// <summary>
        /// 退出登录
        /// </summary>
        /// <returns></returns>
        public async Task<bool> QuitLogoutLogin()
        {
            // The only field is the current Unix time, taken from DateTimeToUnixTime when the call
            // is made.
            var para = new JObject
            {
                ["time"] = DateTime.Now.DateTimeToUnixTime(),
            };
            var data = await this.GetDataResult<object, JObject>(para, "customer_logout", true);
            // A missing reply, or any code other than "200", yields false.
            return data?.Code == "200";
        }
        #endregion

        #region 修改用户密码
        /// <summary>
        /// 修改当前的用户的密码
        /// </summary>
        /// <param name="sPwd">当前的密码</param>
        /// <param name="nPwd">新密码</param>
        /// <returns></returns>
        public async Task<string> ModifyUserPassword(string sPwd, string nPwd)
        {
            // Both passwords go through the same EncryptString call, so neither is sent in the
            // form the caller passed.
            var para = new JObject
            {
                ["password"] = QuaroDor.Common.EncryptString(0,sPwd,false),
                ["newpassword"] = QuaroDor.Common.EncryptString(0,nPwd,false),
            };
            var data = await this.GetDataResult<object, JObject>(para, "updatepassword", false);
            if(data?.Code == "200")
            {
                // On success the server message is preferred; when it is empty, the Data payload's
                // string form is returned instead.
                return  string.IsNullOrEmpty(data.Msg)? data.Data.ToString():data.Msg ;
            }
            // data may be null here.
            return string.IsNullOrEmpty(data?.Msg)?data?.Error : data.Msg; 
        }
        #endregion

        #region 绑定用户手机或邮箱
        /// <summary>
        /// 绑定账号信息
        /// </summary>
        /// <param name="account">手机或账号</param>
        /// <param name="code">验证码</param>
        /// <param name="pwd">登陆密码</param>
        /// <param name="type">绑定类型 1=email 2 = mobile</param>
        /// <returns></returns>
        public async Task<string> BindUserInfo(string account,string pwd,string code,int type, bool isReBind = false)
        {
            var para = new JObject
            {
                ["password"] = pwd,
                ["flag"] = type
            };

            // Type 1 sends the account and code as email fields. Every other value, not only 2,
            // takes the mobile branch.
            if (type == 1)
            {
                para["email"] = account;
                para["emailcode"] = code;
            }
            else
            {
                para["mobile"] = account;
                para["mobilecode"] = code;
            }
            // isReBind picks both the action name and the third GetDataResult argument, so a
            // rebind differs from a first bind in two places.
            var data = await this.GetDataResult<JObject, JObject>(para, isReBind ? "customer_reuserbind" : "customer_userbind", isReBind);
            return string.IsNullOrEmpty(data?.Msg)?data?.Error:data.Msg;
        }

        /// <summary>
        /// 是否绑定用户手机
        /// </summary>
        /// <returns></returns>
        public async Task<bool> IsBindUserMobile()
        {
            var para = new JObject();
            var data = await this.GetDataResult<JObject, JObject>(para, "customer_isbindmobile", false);
            // True only for Code "200" with a Data status equal to 1. A missing Data or a missing
            // status gives false through the null-conditional reads.
            return data?.Code == "200" && data.Data?["status"]?.ToObject<int>() == 1;
        }

        #endregion

        #region 修改用户昵称
        /// <summary>
        /// 修改用户昵称
        /// </summary>
        /// <param name="uName"></param>
        /// <returns></returns>
        public async Task<string> ModifyUserName(string uName)
        {
            // The new nickname is the only request field.
            var para = new JObject
            {
                ["newsusername"]= uName
            };
            var data = await this.GetDataResult<JObject,JObject>(para, "customer_setprofile", false);
            // data may be null. The error text is returned when the server sends no message.
            return  string.IsNullOrEmpty(data?.Msg)?data?.Error:data.Msg;
        }
        #endregion
    }
}
