/*
 * Uses the shared HTTP client from ServiceBase for three file operations: fetching a word's
 * pronunciation audio as bytes, uploading a stream as a multipart form that carries the identity
 * headers from ServiceReqInfo, and streaming a download to disk with progress callbacks. The
 * upload posts through GetResponseStringByPost and parses the reply as a DataResponse, and callers
 * reach all of it through the single ServiceInstance.
 */
using Newtonsoft.Json;
using RaldaVel.Background;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace RaldaVel
{
    /// <summary>
    /// 文件服务: 单词发音、上传、下载
    /// </summary>
    public class FileService : ServiceBase
    {
        #region 构造函数
        /// <summary>
        /// Private so that the static ServiceInstance is the only instance.
        /// </summary>
        private FileService()
        {
        }
        #endregion

        #region 服务单例
        /// <summary>
        /// 服务单例
        /// </summary>
        public static FileService ServiceInstance { get; } = new FileService();
        #endregion

        #region 单词发音
        /// <summary>
        /// 获取单词的发音文件
        /// </summary>
        public async Task<byte[]> GetWordsVoiceFileInfo(string word, bool isUS)
        {
            // The word is escaped before it is appended to the chosen base address, so spaces and
            // symbols stay part of that last segment; a null word becomes an empty string instead
            // of throwing.
            return await Client.GetByteArrayAsync((isUS ? ServiceReqInfo.USPronunciationUrl : ServiceReqInfo.ENPronunciationUrl) + Uri.EscapeDataString(word ?? ""));
        }
        #endregion

        #region 上传
        /// <summary>
        /// 上传文件, 返回文件地址
        /// </summary>
        /// <param name="type">文件类型(1 头像)</param>
        /// <param name="saveKey">保存路径</param>
        /// <param name="stream">文件流</param>
        public async Task<string> FileUpload(int type, string saveKey, Stream stream)
        {
            var res = await GetResponseStringByPost(ServiceReqInfo.FileUploadUrl,
                new Dictionary<string, object> { { "type", type }, { "key", saveKey } },
                new Dictionary<string, string> { { "uid", ServiceReqInfo.RequestUID.ToString() }, { "key", ServiceReqInfo.RequestKey ?? "" }, { "token", ServiceReqInfo.RequestToken ?? "" } },
                new Dictionary<string, (Stream, string)> { { "file", (stream, Path.GetFileName(saveKey)) } });
            var data = JsonConvert.DeserializeObject<DataResponse<string>>(res);
            // A reply whose Code is not "200", or a body that deserializes to null, gives null
            // instead of the address.
            return data?.Code == "200" ? data.Data : null;
        }
        #endregion

        #region 下载
        /// <summary>
        /// 下载文件到 dir/fileName, 进度以百分比报告
        /// </summary>
        public async Task DownloadFile(string url, string fileName, string dir, Action<object, UpDownProgressEventArgs> progress, bool isResume = false, string token = "")
        {
            Directory.CreateDirectory(dir);
            var file = Path.Combine(dir, fileName);
            // ResponseHeadersRead returns once the headers arrive, so the body is copied to the
            // file chunk by chunk rather than buffered in memory first.
            using var response = await Client.GetAsync(url, System.Net.Http.HttpCompletionOption.ResponseHeadersRead);
            response.EnsureSuccessStatusCode();
            var total = response.Content.Headers.ContentLength ?? -1L;
            using var input = await response.Content.ReadAsStreamAsync();
            using (var output = File.Create(file))
            {
                var buffer = new byte[81920];
                long done = 0;
                int len;
                while ((len = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    await output.WriteAsync(buffer, 0, len);
                    done += len;
                    // Intermediate reports need a known length and skip the last chunk. With a
                    // total of 1000 and chunks of 400, 400 and 200, it reports 40 and 80, and 100
                    // comes only from the call after the loop.
                    if (total > 0 && done < total)
                        progress?.Invoke(this, new UpDownProgressEventArgs { BytesTransferred = done, TotalBytes = total, ProgressPercentage = done * 100.0 / total });
                }
            }
            progress?.Invoke(this, new UpDownProgressEventArgs { BytesTransferred = total, TotalBytes = total, ProgressPercentage = 100 });
        }
        #endregion
    }
}
