namespace RenraVex
{
    /// <summary>
    /// 切换页面传递的消息
    /// </summary>
    public class HomeMessageTran
    {
        /// <summary>
        /// 页面类型
        /// </summary>
        public HomeMessageType MessageType { get; set; }

        /// <summary>
        /// 传递页面的ID信息
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 题目信息
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// NickName, Phone and IsPlayAudio are only set for some message types; the rest leave them
        /// at their defaults.
        /// </summary>
        public string NickName { get; set; }

        public string Phone { get; set; }

        public bool IsPlayAudio { get; set; }
    }

    /// <summary>
    /// 切换页面传递的消息类型
    /// </summary>
    public enum HomeMessageType
    {
        //课程单元相关
        UnitViewIndex,
        UnitViewDetail,

        //听读互动相关
        InterReadViewIndex,
        InterReadViewDetail,

        //题库相关
        TopicLibIndex,
        TopicLibDetail,
        TopicLibSection,

        //错题本相关
        ErrorBookIndex,

        //考点练习相关
        ExaminationIndex,
        ExaminationDetail,

        //配音
        ProgramDub,

        //古诗精读相关
        ReadPoemIndexView,
        ReadPoemDetailView,

        //注意：由于此功能相似度高，我们对切换页面传递的消息类型进行区分，但是数据仍然使用共用的数据对象
        SelfCourseView,
        SelfCourseDetail,

        //语文课相关
        ChineseCourseIndex,

        //同步接口
        SyncInterface,

        //发现
        Discover,

        /// <summary>
        /// 字词听写
        /// </summary>
        WordDictation,

        /// <summary>
        /// 生字抄写
        /// </summary>
        CopyWordSpell,

        //首页页面相关
        /// <summary>
        /// 返回首页上一页
        /// </summary>
        Back,

        /// <summary>
        /// 节目订阅
        /// </summary>
        ProgramSubscribe,

        /// <summary>
        /// 播放音频动画(IsPlayAudio)
        /// </summary>
        IsPlayAudioStoryboard,

        /// <summary>
        /// 修改昵称(NickName)
        /// </summary>
        ModifyNickName,

        /// <summary>
        /// 修改手机号(Phone)
        /// </summary>
        ModifyMobile,

        /// <summary>
        /// 修改密码
        /// </summary>
        ModifyPassword,

        /// <summary>
        /// 下载管理
        /// </summary>
        DownloadManger
    }
}
