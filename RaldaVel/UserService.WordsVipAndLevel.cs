/*
 * Word lookup, word category management, VIP content and study-level calls on UserService. Each
 * method sends a request through GetDataResult under an action name. The word lookup and word sync
 * methods then fill pronunciation links on the returned data by appending each word to the
 * ServiceReqInfo pronunciation base URLs: EN only for sync, EN and US for lookup. The remaining
 * methods either return the response as received or reduce it to a bool, an int or a message,
 * using the Code "200" check.
 */
using RenraVex;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;

using Newtonsoft.Json.Linq;
using RalletraControl.Log;
using RalletraControl.Common;

using QuaroDor;

namespace RaldaVel
{
    /// <summary>
    /// 用户单词操作服务
    /// </summary>
    public partial class UserService
    {
        #region 获得单词详细信息
        /// <summary>
        /// 获得单词详细信息
        /// </summary>
        /// <param name="word"></param>
        /// <returns></returns>
        public async Task<DataResponse<WordAllInfo>> GetWordAllInfo(string word)
        {
            // The same word string is sent to the server and reused below for the voice links, so
            // both use identical spelling.
            var data = await this.GetDataResult<WordAllInfo, JObject>(new JObject { ["word"] = word }, "word_searchword", false);
            // Links are added only when the lookup returns detail info; otherwise the response
            // passes through untouched.
            if (data?.Data?.DetailInfo != null)
            {
                // Example: for "apple", EnVoice becomes ENPronunciationUrl followed by "apple".
                // The word is appended as given, with no URL encoding.
                data.Data.DetailInfo.EnVoice = ServiceReqInfo.ENPronunciationUrl + word;
                data.Data.DetailInfo.USVoice = ServiceReqInfo.USPronunciationUrl + word;
            }
            return data;
        }
        #endregion

        #region 单词同步信息
        /// <summary>
        /// 单词同步信息
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        public async Task<DataResponse<WordOperationDataInfoRes>> WordSyncInfo(WordOperationDataInfoPara para)
        {
            var info = await this.GetDataResult<WordOperationDataInfoRes, WordOperationDataInfoPara>(para, "word_syncwordsnew", false);
            // Either list may be absent and is patched only if present. Every entry's PlayUrl uses
            // the EN base URL plus that entry's own word.
            if(info?.Data != null)
            {
                // The entries are modified in place inside the response object, so the caller
                // receives the already-patched lists.
                info.Data.OperateLogList?.ForEach(p => p.PlayUrl = ServiceReqInfo.ENPronunciationUrl + p.Word);
                info.Data.AllWordList?.ForEach(p => p.PlayUrl = ServiceReqInfo.ENPronunciationUrl + p.Word);
            }
            return info;
        }
        #endregion
        #region 删除单词分类
        /// <summary>
        /// 删除单词分类
        /// </summary>
        /// <param name="cId"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public async Task<string> DeleteWordCategory(int cId, int flag)
        {
            var para = new JObject
            {
                ["catid"] = cId,
                ["actionflag"] = flag
            };
            // flag goes out as actionflag beside the category id; the typed Data of the reply is
            // ignored.
            var data = await this.GetDataResult<object, JObject>(para, "word_deletecategory", false);
            if (data?.Code == "200")
            {
                // Success returns this fixed text rather than any message the server sent.
                return "删除分类成功";
            }
            // data may be null on this path. If the server sends no message, its error text is
            // returned instead.
            return string.IsNullOrEmpty(data?.Msg)? data?.Error :data.Msg;
        }
        #endregion

        #region 操作单词分类
        /// <summary>
        /// 添加单词分类
        /// </summary>
        /// <param name="cId"></param>
        /// <param name="cName"></param>
        /// <returns></returns>
        public async Task<DataResponse<WordCategoryInfo>> WordCategoryOperate(int cId, string cName)
        {
            var para = new JObject
            {
                ["catname"] = cName,
            };

            // cId acts as the mode switch. A positive id sends catid and calls
            // word_updatecategory; zero or a negative id omits catid and adds a new category named
            // cName.
            if (cId > 0)
                para["catid"] = cId;

            var info = await this.GetDataResult<WordCategoryInfo,JObject>(para, cId>0?"word_updatecategory":"word_addcategory",false);
            return info;
        }
        #endregion

        #region 获得单词的分类
        /// <summary>
        /// 获得单词的分类
        /// </summary>
        /// <returns></returns>
        public async Task<DataResponse<List<WordCategoryInfo>>> GetWordCategoryList()
        {
            // The category list is returned without processing, so an empty or failed reply is for
            // the caller to detect.
            var info =await this.GetDataResult<List<WordCategoryInfo>, JObject>(new JObject(), "word_getcategorys", false);
            return info;
        }
        #endregion

        #region 获得对应等级VIP商品
        /// <summary>
        /// 获得对应等级VIP商品
        /// </summary>
        /// <param name="gId"></param>
        /// <returns></returns>
        public async Task<DataResponse<List<VIPContentInfo>>> GetUserVIPDetailInfo(int gId)
        {
            var sDetail = "xueba_viprecommendlist";
            var para = new JObject();
            // The grade id is the only parameter, and the recommended list comes back unprocessed.
            para["grade"] = gId; 
            return await this.GetDataResult<List<VIPContentInfo>, JObject>(para, sDetail, false);
        }
        #endregion


        #region 获得用户可可豆
        /// <summary>
        /// 获得用户可可豆
        /// </summary>
        /// <returns></returns>
        public async Task<int>GetUserSolnoRoBeans()
        {
            var data = await this.GetDataResult<JObject, JObject>(new JObject(), "customer_getbroadsideinfo", false);
            if (data?.Code == "200")
            {
                // Reads Data.levelinfo.total, with each step null-conditional. Any missing level
                // yields 0, the same value returned for a non-"200" reply.
                return data.Data?["levelinfo"]?["total"]?.ToObject<int>()??0;
            }
            return 0;
        }
        #endregion

        #region 获得VIP信息
        /// <summary>
        /// 获得VIP信息
        /// </summary>
        /// <returns></returns>
        public async Task<DataResponse<UserVIPInfo>> GetVIPInfo()
        {
            var para = new JObject();
            // The VIP details are returned as received, with no Code check.
            var data = await this.GetDataResult<UserVIPInfo, JObject>(para, "customer_getvipmsg", false);
            return data;
        }
        #endregion

        #region 判断是否VIP会员
        /// <summary>
        /// 判断是否VIP会员
        /// </summary>
        /// <returns></returns>
        public async Task<DataResponse<JObject>> CheckIsVIP()
        {
            // The raw JObject reply is handed back, so callers decide how to read the VIP state
            // from it.
            return await this.GetDataResult<JObject, JObject>(new JObject(), "customer_isvip",false);
        }
        #endregion

        #region 设置用户难度等级信息
        /// <summary>
        /// 设置用户难度等级信息
        /// </summary>
        /// <param name="levelId"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public async Task<bool> SetUserLevelInfo(int levelId, int flag)
        {
            var para = new JObject();
            para["level"] = levelId;
            para["appflag"] = flag;
             // The typed Data is ignored; only Code "200" counts as success.
             var info=await this.GetDataResult<StudyLevelDataInfo, JObject>(para, "customer_setuserstudylevel", false);
            return info?.Code == "200";
        }
        #endregion

        #region 获得课本的难度信息
        /// <summary>
        /// 获得课本的难度信息
        /// </summary>
        /// <param name="flag">操作类型 1：单词 2：课文 3：词组</param>
        /// <param name="isList">是否获得列表</param>
        /// <returns></returns>
        public async Task<DataResponse<StudyLevelDataInfo>> GetLevelDataInfo(int flag,bool isList=false)
        {
            var para = new JObject();
            // isList is sent as 1 or 0, and flag is passed through unchanged as appflag.
            para["list_flag"] = isList ? 1 : 0;
            para["appflag"] = flag;
            // The same action name is used for both the single-item and list forms; only list_flag
            // tells them apart.
            return await this.GetDataResult<StudyLevelDataInfo, JObject>(para, "customer_getuserstudylevel", false);
        }
        #endregion
    }
}
