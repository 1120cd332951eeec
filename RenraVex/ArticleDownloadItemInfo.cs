/*
 * Holds one downloadable article's identity, link, size, progress and download state for data
 * binding. Every property stores into its backing field through Caliburn.Micro's Set, which raises
 * PropertyChanged only when the new value differs from the stored one, so a bound view refreshes
 * only on real changes. No property is computed from another: callers must keep DownloadProgress,
 * DownloadStatus and IsPauseDownload consistent themselves.
 */
namespace RenraVex
{
    public class ArticleDownloadItemInfo : Caliburn.Micro.PropertyChangedBase
    {
        /// <summary>
        /// The empty constructor leaves every field at its default, so a new item has
        /// DownloadStatus 0, DownloadProgress 0, a null name and URL and false flags until
        /// assigned.
        /// </summary>
        public ArticleDownloadItemInfo()
        {
        }
        private int articleId;

        public int ArticleId
        {
            get { return articleId; }
            set { this.Set(ref articleId, value); }
        }

        private string articleName;

        public string ArticleName
        {
            get { return articleName; }
            set { this.Set(ref articleName, value); }
        }

        private string articleDownloadUrl;

        public string ArticleDownloadUrl
        {
            get { return articleDownloadUrl; }
            set { this.Set(ref articleDownloadUrl, value); }
        }

        private int studyNum;

        public int StudyNum
        {
            get { return studyNum; }
            set { this.Set(ref studyNum, value); }
        }

        private int articleType;

        public int ArticleType
        {
            get { return articleType; }
            set { this.Set(ref articleType, value); }
        }

        /// <summary>
        /// Held as a long so byte totals above int.MaxValue (about 2.1 GB) fit without overflow.
        /// </summary>
        private long articleTotalBytes;

        public long ArticleTotalBytes
        {
            get { return articleTotalBytes; }
            set { this.Set(ref articleTotalBytes, value); }
        }

        /// <summary>
        /// Set stores any int without clamping, so only callers keep the value in the range the
        /// note gives.
        /// </summary>
        private int downloadProgress; //0-100的整数

        public int DownloadProgress
        {
            get { return downloadProgress; }
            set { this.Set(ref downloadProgress, value); }
        }

        /// <summary>
        /// Set does not check this value against the listed states; an unlisted int is stored and
        /// raised like any other.
        /// </summary>
        private int downloadStatus; //状态：-1-已下载 0-未下载 1-继续 2-暂停 3-下载中

        public int DownloadStatus
        {
            get { return downloadStatus; }
            set { this.Set(ref downloadStatus, value); }
        }

        private bool isPauseDownload;

        public bool IsPauseDownload
        {
            get { return isPauseDownload; }
            set { this.Set(ref isPauseDownload, value); }
        }

        //资源类型(1 视频动漫2 互动听读3 图片歌谣)
        //注意：对于PPT类型的是没有相关字符串信息的。只有视频和互动听读才用到了总内存大小的
        private int resourceType;

        public int ResourceType
        {
            get { return resourceType; }
            set { this.Set(ref resourceType, value); }
        }

        private bool articleIsHasTestTopic;

        public bool ArticleIsHasTestTopic
        {
            get { return articleIsHasTestTopic; }
            set { this.Set(ref articleIsHasTestTopic, value); }
        }

        private int testUnitId;

        public int TestUnitId
        {
            get { return testUnitId; }
            set { this.Set(ref testUnitId, value); }
        }

        private string testThumbUrl;

        public string TestThumbUrl
        {
            get { return testThumbUrl; }
            set { this.Set(ref testThumbUrl, value); }
        }

        private int testSubject;

        public int TestSubject
        {
            get { return testSubject; }
            set { this.Set(ref testSubject, value); }
        }
    }
}
