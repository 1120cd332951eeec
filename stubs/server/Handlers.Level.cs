// Stand-in for the program's backend: the study level (grade) API names, written from the client's callers
// (RaldaVel/UserService.WordsVipAndLevel.cs: GetLevelDataInfo, SetUserLevelInfo; UserService.cs: GetStudyCategoryByLevel,
// SetStudyDifficultLevel). The levels ("levels" in data.json) are the program's nine study stages (0 启蒙英语 … 8 职场英语,
// as PersonalCenterViewModel.LoadStudyLevelList names them), each with its study categories; the grade screen and the
// personal centre read and write the one user level (GetUserStudyDifficulty in Handlers.AccountVipPay.cs reads it too).

using Newtonsoft.Json.Linq;

namespace ValdaTor.Server
{
    static partial class Handlers
    {
        #region 学习等级
        /// <summary>
        /// 等级(年级)列表与用户当前等级; list_flag 为 1 时带列表
        /// </summary>
        [Api("customer_getuserstudylevel")]
        static ApiReply GetUserStudyLevel(ApiRequest r)
        {
            var data = new JObject();
            if (r.Int("list_flag") == 1)
                data["list"] = new JArray(r.Store.Kind("levels").Select(p => new JObject { ["level"] = p["level"], ["name"] = p["name"] }));
            if (r.User.Extra.TryGetValue("level", out var level))
                data["user_level"] = new JObject { ["level"] = level };
            return ApiReply.Ok(data);
        }

        /// <summary>
        /// 设置用户等级: 只接受列表中的等级
        /// </summary>
        [Api("customer_setuserstudylevel")]
        [Api("v9_news_setuserstudylevel")]
        static ApiReply SetUserStudyLevel(ApiRequest r)
        {
            var level = r.Int("level", -1);
            if (!r.Store.Kind("levels").Any(p => (int)p["level"] == level))
                return ApiReply.Fail("50010", "年级不存在");
            r.User.Extra["level"] = level;
            return ApiReply.Ok(new JObject { ["user_level"] = new JObject { ["level"] = level } }, "设置成功");
        }

        /// <summary>
        /// 等级对应的学习分类
        /// </summary>
        [Api("v9_news_getstudycatidlist")]
        static ApiReply GetStudyCategoryList(ApiRequest r)
        {
            var level = r.Store.Kind("levels").FirstOrDefault(p => (int)p["level"] == r.Int("level", -1));
            if (level == null)
                return ApiReply.Fail("50010", "年级不存在");
            return ApiReply.Ok(new JObject
            {
                ["level"] = level["level"],
                ["name"] = level["name"],
                ["description"] = level["description"],
                ["list"] = level["categories"]
            });
        }
        #endregion
    }
}
