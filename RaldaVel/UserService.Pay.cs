/*
 * Payment queries on UserService: VIP price lists, order payment status, Alipay order data,
 * per-course purchase state and WeChat pay QR codes. Most methods pass a JObject or a parameter
 * object to GetDataResult under an action name. GetUserWeixinPayQrCode instead formats a URL from
 * ServiceReqInfo.PayOrderUrl and parses the raw response string itself. GetOrderPayIsSuccess
 * catches exceptions and returns false, and the QR code method catches them and returns null, so
 * neither lets an exception reach the caller.
 */
using QuaroDor;
using RenraVex;
using RalletraControl.Common;
using RalletraControl.HttpHelper;
using RalletraControl.Log;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

namespace RaldaVel
{
    /// <summary>
    /// 用户支付服务
    /// </summary>
    public partial class UserService
    {
        #region 获得VIP的支付条件列表
        /// <summary>
        /// 获得VIP的支付条件列表
        /// </summary>
        /// <returns></returns>
        public async Task<DataResponse<UserVIPPayConditionInfo>> GetVIPPayConditionList()
        {
            return await this.GetDataResult<UserVIPPayConditionInfo, JObject>(new JObject(), "customer_getvippricelist", false);
        }
        #endregion

        #region 获得对应订单是否充值
        /// <summary>
        /// 获得对应订单是否充值
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public async Task<bool> GetOrderPayIsSuccess(string orderId)
        {
            // Any exception from the request or from reading status is logged together with the
            // order id, and the method then returns false.
            try
            {
                var data = await this.GetDataResult<JObject, JObject>(new JObject
                {
                    ["order_id"] = orderId
                }, "customer_getorderstatus", false);

                // An order counts as paid only for Code "200" plus a status of 1. A "200" reply
                // without a status gives false, and any other code reaches the final return false.
                if (data?.Code == "200")
                    return data.Data?["status"]?.ToObject<int>() == 1;


            }
            catch (Exception ex)
            {
                RalletraLog.LogError($"获取订单是否支付成功出错，订单是{orderId}", ex, null);
            }
            return false;
        }
        #endregion

        #region 获得支付宝的数据信息
        /// <summary>
        /// 获得支付宝的数据信息
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        public async Task<DataResponse<UserAlipayDataInfo>> GetUserAlipayInfo(UserPayInfoPara para)
        {
            // The typed parameter object is sent as the request directly, and the reply is
            // returned unchecked.
            return await this.GetDataResult<UserAlipayDataInfo, UserPayInfoPara>(para, "customer_getalipayorderinfo", true);
        }
        #endregion
        #region 获得课本是否支付
        /// <summary>
        /// 获得课本是否支付
        /// </summary>
        /// <param name="bId"></param>
        /// <returns></returns>
        public async Task<bool> GetCourseBookIsPay(int bId)
        {
            var data = await this.GetDataResult<JObject, JObject>(new JObject {
                ["course_id"]=bId
            }, "text_read_isbookvip", false);

            // A playcost of -1 means the book is paid. Any other number, or no Data at all, gives
            // false.
            return  data?.Data!=null&& data.Data["playcost"].ToObject<int>() == -1;
        }
        #endregion


        #region 获得用户微信二维码
        /// <summary>
        /// 获得用户微信支付的二维码
        /// </summary>
        /// <param name="type"></param>
        /// <param name="pId"></param>
        /// <param name="uId"></param>
        /// <param name="isShowQrCode"></param>
        /// <returns></returns>
        public async Task<DataResponse<WeixinQrCodeInfo>> GetUserWeixinPayQrCode(int type, int pId, int uId, bool isShowQrCode = true)
        {
            try
            {
                // Types 2, 4 and 10 select the "vip" route segment; every other type uses the
                // plain wechat route.
                var isVIP = new int[] { 2, 4, 10 }.Contains(type);
                // Example: type 4, pId 12, uId 34 with isShowQrCode true gives PayOrderUrl +
                // "wechatvipdesktop/12/34/4?t=" followed by the current Unix time. With
                // isShowQrCode false, "desktop" becomes "uwp".
                string invokeName =string.Format(ServiceReqInfo.PayOrderUrl + "wechat{0}{1}/{2}/{3}/{4}?t={5}",
                        isVIP ? "vip" : "",
                        isShowQrCode ? "desktop" : "uwp",
                        pId,
                        uId,
                        type,
                    DateTime.Now.DateTimeToUnixTime());
                var res = await GetResponseString(invokeName,null);
                // The body is parsed straight into the response type here, bypassing
                // GetDataResult, so a non-JSON body throws into the catch.
                return JObject.Parse(res).ToObject<DataResponse<WeixinQrCodeInfo>>();
            }
            catch (Exception)
            {

            }
            // Reached only after an exception, which is discarded. A request or parse failure
            // therefore reaches the caller as null.
            return null;
        }
        #endregion
    }
}
