using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 课程单元列表中的单篇文稿
    /// </summary>
    public class CourseProgramItemInfo : PropertyChangedBase
    {
        /// <summary>
        /// 文稿信息
        /// </summary>
        private DefaultArticleItemInfoRes courseArticleInfo;
        /// <summary>
        /// 文稿信息
        /// </summary>
        public DefaultArticleItemInfoRes CourseArticleInfo
        {
            get { return courseArticleInfo; }
            set { Set(ref courseArticleInfo, value); }
        }

        /// <summary>
        /// 显示的文稿名称
        /// </summary>
        private string courseArticleName;
        /// <summary>
        /// 显示的文稿名称
        /// </summary>
        public string CourseArticleName
        {
            get { return courseArticleName; }
            set { Set(ref courseArticleName, value); }
        }

        /// <summary>
        /// 音频是否已下载
        /// </summary>
        private bool isDownloadAudio;
        /// <summary>
        /// 音频是否已下载
        /// </summary>
        public bool IsDownloadAudio
        {
            get { return isDownloadAudio; }
            // Turned on in place when the background download finishes.
            set { Set(ref isDownloadAudio, value); }
        }
    }
}
