using Newtonsoft.Json;

namespace RaldaVel
{
    /// <summary>
    /// 接口返回数据
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class DataResponse<T>
    {
        /// <summary>
        /// 状态码("200" 成功, "401" 未登录)
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 提示信息
        /// </summary>
        public string Msg { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public T Data { get; set; }

        /// <summary>
        /// 令牌
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// 数据密钥
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 数据是否编码
        /// </summary>
        public bool IsDecode { get; set; }

        #region 分页
        public int PageIndex { get; set; }

        public int PageSize { get; set; }

        public int PageCount { get; set; }
        #endregion

        #region 时间
        public long ServerTimestamp { get; set; }

        public long TimeDifference { get; set; }

        public long ApTime { get; set; }
        #endregion
    }
}
