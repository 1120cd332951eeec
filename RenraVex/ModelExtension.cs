/*
 * Turns server responses and locally stored article rows into ArticleItemInfo view items, and
 * turns relative resource paths into absolute URLs. Each URL-building path asks
 * CourseService.ServiceInstance.GetRequestHost for a request host and a download host. It prefixes
 * one of them unless the address is already absolute or the article type marks it as keeping its
 * own host. Every converter returns null for null input, and the table converter also reads the
 * program row from the user database.
 */
namespace RenraVex
{
    using RenraVex.Tables;
    using RaldaVel;
    using RalletraControl.DataBase;
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;

    /// <summary>
    /// 模型扩展
    /// </summary>
    public static class ModelExtension
    {
        /// <summary>
        /// 处理URL地址
        /// </summary>
        /// <returns></returns>
        public static string ParseUrl(this string url, bool download = false)
        {
            // Null or empty input yields an empty string rather than null, so callers can bind the
            // result directly.
            if (!string.IsNullOrEmpty(url))
            {
                var (requestHost, downloadHost) = CourseService.ServiceInstance.GetRequestHost();

                // The download flag picks the download host instead of the request host.
                var playHost = download ? downloadHost : requestHost;
                // Any address starting with http, https included, is returned unchanged.
                if (url.StartsWith("http") || url.StartsWith("https"))
                {
                    return url;
                }
                // Leading slashes are stripped and the host is prepended with no separator added,
                // e.g. "/a/b.mp3" becomes host + "a/b.mp3".
                return playHost + url.TrimStart('/');
            }
            return "";
        }
        /// <summary>
        /// 转换为文章列表项信息
        /// </summary>
        /// <returns></returns>
        public static ArticleItemInfo Parse(this DefaultArticleItemInfoRes info)
        {
            if (info != null)
            {
                var (playHost, downloadHost) = CourseService.ServiceInstance.GetRequestHost();
                // This is decided from the original type before the rewrite below. Absolute URLs,
                // type 6, and type 1 with switch 0 keep their URLs as given, and this one flag
                // governs both the play and the download URL.
                bool isContainHost = info.PlayUrl?.StartsWith("http") == true || info.PlayUrl?.StartsWith("https") == true
                                  || info.ArticleType == 6 || (info.ArticleType == 1 && info.ArticleSwitch == 0);
                //添加类型处理
                if (!string.IsNullOrEmpty(info.PlayUrl) && !Path.HasExtension(info.PlayUrl) && info.ArticleType == 1)
                {
                    // A type-1 item whose play URL has no file extension is reported as type 6,
                    // but isContainHost still reflects type 1.
                    info.ArticleType = 6;
                }
                // With a null PlayUrl or DownloadUrl and the flag unset, the ?. yields null and
                // the result is the bare host. The pay template is looked up in application
                // resources by PlayScore, and a resource that is not a DataTemplate becomes null
                // through as.
                return new ArticleItemInfo()
                {
                    ArticleId = info.ArticleId,
                    ArticleTitle = info.ArticleTitle,
                    ArticleImgUrl = info.ArticleImg,
                    ArticleType = info.ArticleType,
                    ArticleSwitch = info.ArticleSwitch,
                    ArticlePubTime = info.UpDateTime,
                    ArticlePlayUrl = isContainHost ? info.PlayUrl : playHost + info.PlayUrl?.TrimStart('/'),
                    ArticleDownloadUrl = isContainHost ? info.DownloadUrl : downloadHost + info.DownloadUrl?.TrimStart('/'),
                    ArticleHits = info.Hits,
                    ArticleRank = info.Rank,
                    DirType = info.DirType,
                    IsFreeLook = info.IsFree == 1,
                    ArticleIsWantPay = info.PlayScore > 0,
                    ShowImageControl = (info.PlayScore > 0 ? Application.Current.Resources["ArticleWantPayContentDataTemplate"]
                                                           : Application.Current.Resources["ArticlePayFreeContentDataTemplate"]) as DataTemplate,
                    ProgramId = info.CatId,
                    ProgramName = info.CatName,
                    ProgramImage = info.CatImage,
                };
            }
            return null;
        }
        /// <summary>
        /// 转换为文章列表项信息
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static ArticleItemInfo Parse(this CategoryArticleItemInfoRes info, bool isVideo = false)
        {
            if (info != null)
            {
                // No host prefixing is done here, and isVideo chooses the video thumbnail over the
                // category image. The price check comes first, so an item with Price 0 shows 免费
                // even when PlayScore is -1, and a price of 12.5 shows ￥12.5.
                return new ArticleItemInfo
                {
                    ArticleTitle = info.ArticleTitle,
                    ArticleImgUrl = isVideo ? info.VideoThumbUrl : info.CatImage,
                    ArticleType = info.ArticleType,
                    ArticlePubTime = info.UpDatetime,
                    ArticleHits = info.Hits,
                    ArticleRank = info.Rank,
                    ProgramId = info.CatId,
                    ProgramName = info.CatName,
                    ProgramNum = info.ArticleNum,
                    ArticleSort = info.IsBank,
                    DirType = info.DirType,
                    IsShowNum = true,
                    IsTingSpeak = info.Ting == 1,
                    IsVideo = new int[] { 5, 6, 7 }.Contains(info.ArticleType),
                    ArticleIsWantPay = info.PlayScore > 0,
                    PayShowText = info.Price == 0 ? "免费" : (info.PlayScore == -1 ? "已购" : $"￥{info.Price:N1}"),
                };
            }
            return null;
        }
        /// <summary>
        /// 转换为用户文章表内容
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static async Task<ArticleItemInfo> Parse(this UserAritcleTable info)
        {
            if (info != null)
            {
                var (PlayHost, DownloadHost) = CourseService.ServiceInstance.GetRequestHost();
                // The host check uses the stored PlayUrl before decryption, while the prefixed URL
                // uses the decrypted value; when the check passes, the stored value is returned as
                // is.
                var isContainHost = info.PlayUrl.StartsWith("http") || info.PlayUrl.StartsWith("https")
                                  || info.ArticleType == 6 || (info.ArticleType == 1 && info.ArticleSwitch == 0);
                // A missing program row leaves ProgramName and ProgramImage null through the ?.
                // accesses below.
                var catInfo = await UserDBContext.Instance.GetEntityByWhere<ProgramInfoTable>(p => p.ProgramId == info.ProgramId);
                var playUrl = QuaroDor.Common.DecryptString(0, info.PlayUrl, true);
                // An empty collect time falls back to the publish time.
                return new ArticleItemInfo()
                {
                    ArticleId = info.ArticleId,
                    ArticleTitle = info.AritcleName,
                    ArticleImgUrl = info.ArticleImgUrl,
                    ArticleType = info.ArticleType,
                    ArticleSwitch = info.ArticleSwitch,
                    ArticlePubTime = info.ArticlePubTime,
                    ArticleCollectTime = string.IsNullOrEmpty(info.ArticleCollectTime) ? info.ArticlePubTime : info.ArticleCollectTime,
                    ArticlePlayUrl = isContainHost ? info.PlayUrl : PlayHost + playUrl?.TrimStart('/'),
                    ProgramId = info.ProgramId,
                    ProgramName = catInfo?.ProgramName,
                    ProgramImage = catInfo?.ProgramImgUrl,
                };
            }
            return null;
        }
    }
}
