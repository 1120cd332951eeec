/*
 * Shared request plumbing for the services. One static HttpClient is reused by every subclass. A
 * JSON POST helper sends the caller identity from ServiceReqInfo as headers and parses the reply
 * into DataResponse, and raw GET and multipart POST helpers return the body text. The helpers
 * return whatever body the server sends without inspecting the HTTP status, so callers judge
 * success from the content, such as DataResponse.Code.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace RaldaVel
{
    /// <summary>
    /// 服务基类
    /// </summary>
    public abstract class ServiceBase
    {
        /// <summary>
        /// 共用的请求客户端
        /// </summary>
        protected static HttpClient Client { get; } = new HttpClient();

        #region 接口请求
        /// <summary>
        /// 以接口名请求数据: 参数以 JSON 发往 ApiUrl + 接口名, 身份在请求头中;
        /// isEncode 为 true 时参数以 QuaroDor.Common.EncryptString(0, …) 编码后发送
        /// </summary>
        protected async Task<DataResponse<TRes>> GetDataResult<TRes, TPara>(TPara para, string apiName, bool isEncode = false)
        {
            var json = JsonConvert.SerializeObject(para, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii });
            using var request = new HttpRequestMessage(HttpMethod.Post, ServiceReqInfo.ApiUrl + apiName)
            {
                Content = new StringContent(isEncode ? QuaroDor.Common.EncryptString(0, json, false) : json, Encoding.UTF8, isEncode ? "text/plain" : "application/json")
            };
            // Identity travels in headers, not in the body. A null key or token is sent as an
            // empty string.
            request.Headers.Add("uid", ServiceReqInfo.RequestUID.ToString());
            request.Headers.Add("key", ServiceReqInfo.RequestKey ?? "");
            request.Headers.Add("token", ServiceReqInfo.RequestToken ?? "");
            // The encode header marks the body as encoded text, matching the text/plain content
            // type chosen above.
            if (isEncode)
                request.Headers.Add("encode", "1");

            using var response = await Client.SendAsync(request);
            return JsonConvert.DeserializeObject<DataResponse<TRes>>(await response.Content.ReadAsStringAsync());
        }
        #endregion

        #region HTTP
        /// <summary>
        /// GET 请求, 返回文本
        /// </summary>
        protected async Task<string> GetResponseString(string url, Dictionary<string, string> headers)
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, url);
            // A null dictionary counts as empty. TryAddWithoutValidation skips format checks and
            // returns false, rather than throwing, for a header it cannot add.
            foreach (var h in headers ?? new Dictionary<string, string>())
                request.Headers.TryAddWithoutValidation(h.Key, h.Value);
            using var response = await Client.SendAsync(request);
            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// GET 请求, 返回对象
        /// </summary>
        protected async Task<T> GetResponseObjectByGet<T>(string url, Dictionary<string, string> headers)
        {
            return JsonConvert.DeserializeObject<T>(await GetResponseString(url, headers));
        }

        /// <summary>
        /// 以 multipart 表单 POST, 返回文本
        /// </summary>
        protected async Task<string> GetResponseStringByPost(string url, Dictionary<string, object> form, Dictionary<string, string> headers, Dictionary<string, (Stream stream, string fileName)> files)
        {
            // Disposing this content when the method ends also disposes each StreamContent and the
            // stream it wraps, so a stream passed in files cannot be reused afterwards.
            using var content = new MultipartFormDataContent();
            // Each form value is sent as its ToString text, and a null value as an empty string.
            foreach (var f in form ?? new Dictionary<string, object>())
                content.Add(new StringContent(f.Value?.ToString() ?? ""), f.Key);
            // Only the last path segment of the given name is used as the part's file name.
            foreach (var f in files ?? new Dictionary<string, (Stream, string)>())
                content.Add(new StreamContent(f.Value.stream), f.Key, Path.GetFileName(f.Value.fileName));
            using var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
            foreach (var h in headers ?? new Dictionary<string, string>())
                request.Headers.TryAddWithoutValidation(h.Key, h.Value);
            using var response = await Client.SendAsync(request);
            return await response.Content.ReadAsStringAsync();
        }
        #endregion
    }
}
