using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// UserPayAction接口请求参数
    /// </summary>
    public class UserPayInfoPara
    {
        /// <summary>
        /// Price is a double, so amounts like 0.1 are carried as binary approximations in the JSON
        /// body.
        /// </summary>
        public UserPayInfoPara() { }

        /// <summary>
        /// 订单价格
        /// </summary>
        [JsonProperty("price")]
        public double OrderPrice { get; set; }

        /// <summary>
        /// 权限ID（0-全部课程口语免费;1-复听;2-手动并排;3-自动并排(次数有限);4-打卡记录并排;5-初中语音课程模糊搜索(次数有限);6-中高考语音课程模糊匹配;7-新概念语音课程模糊匹配;8-真人外教语音课（次数有限）;9-口语（包含所有外语课程）;10-科目试卷保存;11-中考评测;12-双师指导）
        /// </summary>
        [JsonProperty("privilege_id")]
        public int Privilege { get; set; }

        /// <summary>
        /// 商品ID（中考评测时是subject）
        /// </summary>
        [JsonProperty("from_id")]
        public int ProductId { get; set; }

        /// <summary>
        /// 订单类型（1 年度VIP无权限；2 习题权限（5 元两月）；3 单词权限（5 元一月）；4 学科课程权限（15 元两月）；5 地方课程权限（15 元两月）；6 题库权限；7 中考评测；9 双师指导权限）
        /// </summary>
        [JsonProperty("order_type")]
        public int OrderType { get; set; }
    }
}
