using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 课程首页推荐分组扩展信息
    /// </summary>
    public class CourseRecommendDataInfoEx : PropertyChangedBase
    {
        /// <summary>
        /// 分组类型：1 听力，2 专辑，其它为视频
        /// </summary>
        private int type;
        /// <summary>
        /// 分组类型：1 听力，2 专辑，其它为视频
        /// </summary>
        public int Type
        {
            get { return type; }
            set { Set(ref type, value); }
        }

        /// <summary>
        /// 分组名称
        /// </summary>
        private string channel;
        /// <summary>
        /// 分组名称
        /// </summary>
        public string Channel
        {
            get { return channel; }
            set { Set(ref channel, value); }
        }

        /// <summary>
        /// 使用的数据模板
        /// </summary>
        private string usedDataTemplate;
        /// <summary>
        /// 使用的数据模板
        /// </summary>
        public string UsedDataTemplate
        {
            get { return usedDataTemplate; }
            set { Set(ref usedDataTemplate, value); }
        }

        /// <summary>
        /// 视频课程列表
        /// </summary>
        private BindableCollection<CourseVideoItemInfoEx> videoList;
        /// <summary>
        /// 视频课程列表
        /// </summary>
        public BindableCollection<CourseVideoItemInfoEx> VideoList
        {
            get { return videoList; }
            set { Set(ref videoList, value); }
        }

        /// <summary>
        /// 专辑列表
        /// </summary>
        private BindableCollection<CourseTopicItemInfoEx> topicList;
        /// <summary>
        /// 专辑列表
        /// </summary>
        public BindableCollection<CourseTopicItemInfoEx> TopicList
        {
            get { return topicList; }
            set { Set(ref topicList, value); }
        }

        /// <summary>
        /// 听力课程列表
        /// </summary>
        private BindableCollection<CourseListenItemInfoEx> listenList;
        /// <summary>
        /// 听力课程列表
        /// </summary>
        public BindableCollection<CourseListenItemInfoEx> ListenList
        {
            get { return listenList; }
            set { Set(ref listenList, value); }
        }
    }
}
