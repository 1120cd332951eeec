/*
 * Pairs a study record with a downloaded flag for binding. Both setters use Caliburn.Micro's Set,
 * so PropertyChanged fires only when the value changes.
 */
using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 已学听力课程扩展信息
    /// </summary>
    public class CourseStudyItemInfoEx : PropertyChangedBase
    {
        /// <summary>
        /// 学习记录
        /// </summary>
        private CourseStudyItemInfo studyItemInfo;
        /// <summary>
        /// 学习记录
        /// </summary>
        public CourseStudyItemInfo StudyItemInfo
        {
            get { return studyItemInfo; }
            set { Set(ref studyItemInfo, value); }
        }

        /// <summary>
        /// 音频是否已下载
        /// </summary>
        private bool isDownloadArticle;
        /// <summary>
        /// 音频是否已下载
        /// </summary>
        public bool IsDownloadArticle
        {
            get { return isDownloadArticle; }
            // Because this setter notifies, flipping the flag on an existing item updates the
            // bound view.
            set { Set(ref isDownloadArticle, value); }
        }
    }
}
