using System.Windows;

namespace RenraVex
{
    /// <summary>
    /// 文章列表项信息（由 ModelExtension.Parse 从服务端数据转换而来）
    /// </summary>
    public class ArticleItemInfo
    {
        /// <summary>
        /// 文章ID
        /// </summary>
        public int ArticleId { get; set; }

        /// <summary>
        /// 文章标题
        /// </summary>
        public string ArticleTitle { get; set; }

        /// <summary>
        /// 文章图片
        /// </summary>
        public string ArticleImgUrl { get; set; }

        /// <summary>
        /// 文章类型
        /// </summary>
        public int ArticleType { get; set; }

        /// <summary>
        /// 文章开关
        /// </summary>
        public int ArticleSwitch { get; set; }

        /// <summary>
        /// 发布时间
        /// </summary>
        public string ArticlePubTime { get; set; }

        /// <summary>
        /// 收藏时间
        /// </summary>
        public string ArticleCollectTime { get; set; }

        /// <summary>
        /// 播放地址
        /// </summary>
        public string ArticlePlayUrl { get; set; }

        /// <summary>
        /// 下载地址
        /// </summary>
        public string ArticleDownloadUrl { get; set; }

        /// <summary>
        /// 点击量
        /// </summary>
        public int ArticleHits { get; set; }

        /// <summary>
        /// 难度
        /// </summary>
        public int ArticleRank { get; set; }

        /// <summary>
        /// 排序方式，0 为倒序
        /// </summary>
        public int ArticleSort { get; set; }

        /// <summary>
        /// 栏目目录类型，0 纯音频，2 文稿音频同步
        /// </summary>
        public int DirType { get; set; }

        /// <summary>
        /// 是否可以免费试看
        /// </summary>
        public bool IsFreeLook { get; set; }

        /// <summary>
        /// 是否需要付费
        /// </summary>
        public bool ArticleIsWantPay { get; set; }

        /// <summary>
        /// 付费显示文本
        /// </summary>
        public string PayShowText { get; set; }

        /// <summary>
        /// 付费标识模板
        /// </summary>
        public DataTemplate ShowImageControl { get; set; }

        /// <summary>
        /// 栏目ID
        /// </summary>
        public int ProgramId { get; set; }

        /// <summary>
        /// 栏目名称
        /// </summary>
        public string ProgramName { get; set; }

        /// <summary>
        /// 栏目图片
        /// </summary>
        public string ProgramImage { get; set; }

        /// <summary>
        /// 栏目期数
        /// </summary>
        public int ProgramNum { get; set; }

        /// <summary>
        /// 是否显示期数
        /// </summary>
        public bool IsShowNum { get; set; }

        /// <summary>
        /// 是否听说同款
        /// </summary>
        public bool IsTingSpeak { get; set; }

        /// <summary>
        /// 是否视频
        /// </summary>
        public bool IsVideo { get; set; }

        /// <summary>
        /// 是否显示该项（补位的空项为 false）
        /// </summary>
        public bool IsShowItem { get; set; }

        /// <summary>
        /// 文章模板类型
        /// </summary>
        public int ArticleTemplateCategory { get; set; }
    }
}
