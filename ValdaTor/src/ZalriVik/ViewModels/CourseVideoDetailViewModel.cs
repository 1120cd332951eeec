/*
 * Runs a video lesson screen. It loads the lesson detail, fetching it from the service only while
 * the saved log is not yet marked IsTopicted and the network is up, then always reading it from
 * the local cache. It exposes the video, word list and sentence marks for binding, and runs a test
 * of choice questions followed by dictation sentences. Answers go into currentLogInfo, which is
 * saved per video under "VideoTopicLog_{id}"; once every question has a result, CalculateScore
 * scores, saves and submits the log. A test can start only after MediaPlayLoadInfo reports a load
 * and MediaPlayFinised marks the video as watched. Seek points are often reset to -1 before being
 * set, so that setting the same point again still seeks.
 */
using Caliburn.Micro;
using QuaroDor;
using ValdaTor;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RalriRel;
using Microsoft.Win32;
using RalletraControl.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ValdaTor.ViewModels;

namespace ZalriVik.ViewModels
{
    /// <summary>
    /// 视频课程明细模型
    /// </summary>
    public class CourseVideoDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// 课程首次关键词集合
        /// </summary>
        private Dictionary<string, bool> dictCourseFirst;

        /// <summary>
        /// 视频看完列表
        /// </summary>
        private Dictionary<int, bool> videoLookList;

        /// <summary>
        /// 日志列表
        /// </summary>
        private List<CourseVideoLogDataInfoEx> logList;

        /// <summary>
        /// 当前日志信息
        /// </summary>
        private CourseVideoLogDataInfoEx currentLogInfo;

        /// <summary>
        /// 课程句子集合
        /// </summary>
        private List<CourseVideoSentenceInfo> senList;

        /// <summary>
        /// 当前听写句子信息
        /// </summary>
        private CourseVideoWordInfoEx currentSen;

        /// <summary>
        /// 题库集合
        /// </summary>
        private List<CourseVideoExamInfoEx> examList;

        /// <summary>
        /// 视频是否加载成功
        /// </summary>
        private bool videoIsPlay;

        /// <summary>
        /// 是否VIP视频
        /// </summary>
        private bool isVIP;

        /// <summary>
        /// 提示类型[0-课程说明;1-听力理解;2-视频听写]
        /// </summary>
        private int promptType;

        /// <summary>
        /// 栏目编号
        /// </summary>
        private int catId;

        /// <summary>
        /// 是否记录题库
        /// </summary>
        private bool isLogAddTopic;

        /// <summary>
        /// 视频编号
        /// </summary>
        public int VideoId { get; set; }

        /// <summary>
        /// 错题列表
        /// </summary>
        private BindableCollection<CourseVideoWordResultInfo> errorWordList = null;
        /// <summary>
        /// 错题列表
        /// </summary>
        public BindableCollection<CourseVideoWordResultInfo> ErrorWordList
        {
            get { return this.errorWordList; }
            set
            {
                this.Set(ref this.errorWordList, value);
            }
        }


        /// <summary>
        /// 得分第三颗星星
        /// </summary>
        private string scoreStar3 = null;
        /// <summary>
        /// 得分第三颗星星
        /// </summary>
        public string ScoreStar3
        {
            get { return this.scoreStar3; }
            set
            {
                this.Set(ref this.scoreStar3, value);
            }
        }


        /// <summary>
        /// 得分第二颗星星
        /// </summary>
        private string scoreStar2 = null;
        /// <summary>
        /// 得分第二颗星星
        /// </summary>
        public string ScoreStar2
        {
            get { return this.scoreStar2; }
            set
            {
                this.Set(ref this.scoreStar2, value);
            }
        }


        /// <summary>
        /// 得分第一颗星星
        /// </summary>
        private string scoreStar1 = null;
        /// <summary>
        /// 得分第一颗星星
        /// </summary>
        public string ScoreStar1
        {
            get { return this.scoreStar1; }
            set
            {
                this.Set(ref this.scoreStar1, value);
            }
        }


        /// <summary>
        /// 总得分
        /// </summary>
        private double totalScore = 0;
        /// <summary>
        /// 总得分
        /// </summary>
        public double TotalScore
        {
            get { return this.totalScore; }
            set
            {
                this.Set(ref this.totalScore, value);
            }
        }


        /// <summary>
        /// 总用时
        /// </summary>
        private string useTime = "";
        /// <summary>
        /// 总用时
        /// </summary>
        public string UseTime
        {
            get { return this.useTime; }
            set
            {
                this.Set(ref this.useTime, value);
            }
        }


        /// <summary>
        /// 听写得分
        /// </summary>
        private double dictateScore = 0;
        /// <summary>
        /// 听写得分
        /// </summary>
        public double DictateScore
        {
            get { return this.dictateScore; }
            set
            {
                this.Set(ref this.dictateScore, value);
            }
        }


        /// <summary>
        /// 选择得分
        /// </summary>
        private double choiceScore = 0;
        /// <summary>
        /// 选择得分
        /// </summary>
        public double ChoiceScore
        {
            get { return this.choiceScore; }
            set
            {
                this.Set(ref this.choiceScore, value);
            }
        }


        /// <summary>
        /// 是否临时保存视频
        /// </summary>
        private bool isTempSaveVideo = false;
        /// <summary>
        /// 是否临时保存视频
        /// </summary>
        public bool IsTempSaveVideo
        {
            get { return this.isTempSaveVideo; }
            set
            {
                this.Set(ref this.isTempSaveVideo, value);
            }
        }


        /// <summary>
        /// 视频是否停止播放
        /// </summary>
        private bool isStop = false;
        /// <summary>
        /// 视频是否停止播放
        /// </summary>
        public bool IsStop
        {
            get { return this.isStop; }
            set
            {
                this.Set(ref this.isStop, value);
            }
        }


        /// <summary>
        /// 是否显示测验结果
        /// </summary>
        private bool isShowTestResult = false;
        /// <summary>
        /// 是否显示测验结果
        /// </summary>
        public bool IsShowTestResult
        {
            get { return this.isShowTestResult; }
            set
            {
                this.Set(ref this.isShowTestResult, value);
            }
        }


        /// <summary>
        /// 当前播放句子选择索引
        /// </summary>
        private int currentSentenceSelectedIndex = -1;
        /// <summary>
        /// 当前播放句子选择索引
        /// </summary>
        public int CurrentSentenceSelectedIndex
        {
            // Holds -1 when no sentence is selected; the full-text review sets it to 0 and moves
            // it forward, and back navigation resets it to -1.
            get { return this.currentSentenceSelectedIndex; }
            set
            {
                this.Set(ref this.currentSentenceSelectedIndex, value);
            }
        }


        /// <summary>
        /// 当前播放句子
        /// </summary>
        private SentenceInfo currentPlaySentence = null;
        /// <summary>
        /// 当前播放句子
        /// </summary>
        public SentenceInfo CurrentPlaySentence
        {
            get { return this.currentPlaySentence; }
            set
            {
                this.Set(ref this.currentPlaySentence, value);
            }
        }


        /// <summary>
        /// 是否显示字幕
        /// </summary>
        private bool isShowSubtitles = false;
        /// <summary>
        /// 是否显示字幕
        /// </summary>
        public bool IsShowSubtitles
        {
            get { return this.isShowSubtitles; }
            set
            {
                this.Set(ref this.isShowSubtitles, value);
            }
        }


        /// <summary>
        /// 视频句子对话集合
        /// </summary>
        private BindableCollection<SentenceInfo> sentenceList = null;
        /// <summary>
        /// 视频句子对话集合
        /// </summary>
        public BindableCollection<SentenceInfo> SentenceList
        {
            get { return this.sentenceList; }
            set
            {
                this.Set(ref this.sentenceList, value);
            }
        }


        /// <summary>
        /// 是否全文回顾
        /// </summary>
        private bool isFullText = false;
        /// <summary>
        /// 是否全文回顾
        /// </summary>
        public bool IsFullText
        {
            get { return this.isFullText; }
            set
            {
                this.Set(ref this.isFullText, value);
            }
        }


        /// <summary>
        /// 是否退出测试
        /// </summary>
        private bool isQuitTest = false;
        /// <summary>
        /// 是否退出测试
        /// </summary>
        public bool IsQuitTest
        {
            get { return this.isQuitTest; }
            set
            {
                this.Set(ref this.isQuitTest, value);
            }
        }


        /// <summary>
        /// 是否显示退出提示
        /// </summary>
        private bool isShowQuitPrompt = false;
        /// <summary>
        /// 是否显示退出提示
        /// </summary>
        public bool IsShowQuitPrompt
        {
            get { return this.isShowQuitPrompt; }
            set
            {
                this.Set(ref this.isShowQuitPrompt, value);
            }
        }


        /// <summary>
        /// 是否回答题目
        /// </summary>
        private bool isAnswerTopic = false;
        /// <summary>
        /// 是否回答题目
        /// </summary>
        public bool IsAnswerTopic
        {
            get { return this.isAnswerTopic; }
            set
            {
                this.Set(ref this.isAnswerTopic, value);
            }
        }


        /// <summary>
        /// 是否显示填写描述提示
        /// </summary>
        private bool isShowFillDescPrompt = false;
        /// <summary>
        /// 是否显示填写描述提示
        /// </summary>
        public bool IsShowFillDescPrompt
        {
            get { return this.isShowFillDescPrompt; }
            set
            {
                this.Set(ref this.isShowFillDescPrompt, value);
            }
        }


        /// <summary>
        /// 英文句子
        /// </summary>
        private string englishText = "";
        /// <summary>
        /// 英文句子
        /// </summary>
        public string EnglishText
        {
            get { return this.englishText; }
            set
            {
                this.Set(ref this.englishText, value);
            }
        }


        /// <summary>
        /// 题目索引
        /// </summary>
        private int topicIndex = 0;
        /// <summary>
        /// 题目索引
        /// </summary>
        public int TopicIndex
        {
            get { return this.topicIndex; }
            set
            {
                this.Set(ref this.topicIndex, value);
            }
        }


        /// <summary>
        /// 题目总数
        /// </summary>
        private int topicTotalNum = 0;
        /// <summary>
        /// 题目总数
        /// </summary>
        public int TopicTotalNum
        {
            get { return this.topicTotalNum; }
            set
            {
                this.Set(ref this.topicTotalNum, value);
            }
        }


        /// <summary>
        /// 题目标题
        /// </summary>
        private string topicTitle = "";
        /// <summary>
        /// 题目标题
        /// </summary>
        public string TopicTitle
        {
            get { return this.topicTitle; }
            set
            {
                this.Set(ref this.topicTitle, value);
            }
        }


        /// <summary>
        /// 选择题目索引
        /// </summary>
        private int selectedTopicIndex = -1;
        /// <summary>
        /// 选择题目索引
        /// </summary>
        public int SelectedTopicIndex
        {
            // Indexes TopicList and examList alike. Both work because TopicList is filled from
            // examList in order, so position n in one is position n in the other.
            get { return this.selectedTopicIndex; }
            set
            {
                this.Set(ref this.selectedTopicIndex, value);
            }
        }


        /// <summary>
        /// 课程测验集合
        /// </summary>
        private BindableCollection<CourseVideoExamInfoEx> topicList = null;
        /// <summary>
        /// 课程测验集合
        /// </summary>
        public BindableCollection<CourseVideoExamInfoEx> TopicList
        {
            get { return this.topicList; }
            set
            {
                this.Set(ref this.topicList, value);
            }
        }


        /// <summary>
        /// 是否开始做题
        /// </summary>
        private bool isStartTest = false;
        /// <summary>
        /// 是否开始做题
        /// </summary>
        public bool IsStartTest
        {
            get { return this.isStartTest; }
            set
            {
                this.Set(ref this.isStartTest, value);
            }
        }


        /// <summary>
        /// 是否显示课程描述提示
        /// </summary>
        private bool isShowCourseDescPrompt = false;
        /// <summary>
        /// 是否显示课程描述提示
        /// </summary>
        public bool IsShowCourseDescPrompt
        {
            get { return this.isShowCourseDescPrompt; }
            set
            {
                this.Set(ref this.isShowCourseDescPrompt, value);
            }
        }


        /// <summary>
        /// 课程描述内容
        /// </summary>
        private string courseDescContent = null;
        /// <summary>
        /// 课程描述内容
        /// </summary>
        public string CourseDescContent
        {
            get { return this.courseDescContent; }
            set
            {
                this.Set(ref this.courseDescContent, value);
            }
        }


        /// <summary>
        /// 课程描述标题
        /// </summary>
        private string courseDescTitle = null;
        /// <summary>
        /// 课程描述标题
        /// </summary>
        public string CourseDescTitle
        {
            get { return this.courseDescTitle; }
            set
            {
                this.Set(ref this.courseDescTitle, value);
            }
        }


        /// <summary>
        /// 是否显示词汇列表
        /// </summary>
        private bool isShowWordList = false;
        /// <summary>
        /// 是否显示词汇列表
        /// </summary>
        public bool IsShowWordList
        {
            get { return this.isShowWordList; }
            set
            {
                this.Set(ref this.isShowWordList, value);
            }
        }


        /// <summary>
        /// 是否要暂停
        /// </summary>
        private bool isWantPause = false;
        /// <summary>
        /// 是否要暂停
        /// </summary>
        public bool IsWantPause
        {
            get { return this.isWantPause; }
            set
            {
                this.Set(ref this.isWantPause, value);
            }
        }


        /// <summary>
        /// 单词集合
        /// </summary>
        private BindableCollection<CourseVideoWordInfoEx> wordList = null;
        /// <summary>
        /// 单词集合
        /// </summary>
        public BindableCollection<CourseVideoWordInfoEx> WordList
        {
            get { return this.wordList; }
            set
            {
                this.Set(ref this.wordList, value);
            }
        }


        /// <summary>
        /// 句子选择结束点
        /// </summary>
        private double sentenceSelectedEndPoint = -1;
        /// <summary>
        /// 句子选择结束点
        /// </summary>
        public double SentenceSelectedEndPoint
        {
            // Holds the end of the clip to play, in the same milliseconds as
            // SentenceSelectedPoint; -1 means no end is set.
            get { return this.sentenceSelectedEndPoint; }
            set
            {
                this.Set(ref this.sentenceSelectedEndPoint, value);
            }
        }


        /// <summary>
        /// 句子选择索引
        /// </summary>
        private double sentenceSelectedPoint = -1;
        /// <summary>
        /// 句子选择索引
        /// </summary>
        public double SentenceSelectedPoint
        {
            // Holds the start to seek to, in milliseconds from ConvertMinSecMilTimeString. Methods
            // write -1 first and then the real value so that choosing the same point twice still
            // registers as a change.
            get { return this.sentenceSelectedPoint; }
            set
            {
                this.Set(ref this.sentenceSelectedPoint, value);
            }
        }


        /// <summary>
        /// 句子打点集合
        /// </summary>
        private BindableCollection<double> sentenceCodeList = null;
        /// <summary>
        /// 句子打点集合
        /// </summary>
        public BindableCollection<double> SentenceCodeList
        {
            // Holds one start time in milliseconds for each lesson sentence, built in
            // LoadVideoDetailInfo.
            get { return this.sentenceCodeList; }
            set
            {
                this.Set(ref this.sentenceCodeList, value);
            }
        }


        /// <summary>
        /// 右列宽度百分比
        /// </summary>
        private string rightWidthPer = null;
        /// <summary>
        /// 右列宽度百分比
        /// </summary>
        public string RightWidthPer
        {
            // Holds a grid width string: ".7*" normally and "0" in full screen, as set by
            // FullScreenOperate.
            get { return this.rightWidthPer; }
            set
            {
                this.Set(ref this.rightWidthPer, value);
            }
        }


        /// <summary>
        /// 视频来源切角
        /// </summary>
        private string videoSourceCorner = null;
        /// <summary>
        /// 视频来源切角
        /// </summary>
        public string VideoSourceCorner
        {
            get { return this.videoSourceCorner; }
            set
            {
                this.Set(ref this.videoSourceCorner, value);
            }
        }


        /// <summary>
        /// 是否显示视频来源
        /// </summary>
        private bool isShowVideoSource = false;
        /// <summary>
        /// 是否显示视频来源
        /// </summary>
        public bool IsShowVideoSource
        {
            get { return this.isShowVideoSource; }
            set
            {
                this.Set(ref this.isShowVideoSource, value);
            }
        }


        /// <summary>
        /// 视频来源
        /// </summary>
        private string videoSource = null;
        /// <summary>
        /// 视频来源
        /// </summary>
        public string VideoSource
        {
            get { return this.videoSource; }
            set
            {
                this.Set(ref this.videoSource, value);
            }
        }


        /// <summary>
        /// 视频缩略图
        /// </summary>
        private string videoImage = "";
        /// <summary>
        /// 视频缩略图
        /// </summary>
        public string VideoImage
        {
            get { return this.videoImage; }
            set
            {
                this.Set(ref this.videoImage, value);
            }
        }


        /// <summary>
        /// 视频播放地址
        /// </summary>
        private string videoUrl = "";
        /// <summary>
        /// 视频播放地址
        /// </summary>
        public string VideoUrl
        {
            get { return this.videoUrl; }
            set
            {
                this.Set(ref this.videoUrl, value);
            }
        }


        /// <summary>
        /// 视频名称
        /// </summary>
        private string videoName = "";
        /// <summary>
        /// 视频名称
        /// </summary>
        public string VideoName
        {
            get { return this.videoName; }
            set
            {
                this.Set(ref this.videoName, value);
            }
        }


        /// <summary>
        /// 跳转评论
        /// </summary>
        public async Task ToComment()
        {
            // Takes the comment target from currentLogInfo, which is set only once a saved log has
            // loaded or StartTest has created one. The window opens maximised when the current
            // window is wider than 920.
            await this.NavigationToWindow(new OtherContentViewModel
            {
                ShowViewModel = new CommentViewModel
                {
                    CommentId = this.currentLogInfo.LogInfo.VideoId,
                    ProgramId = this.currentLogInfo.LogInfo.CatId,
                    CommentTitle = "课程评论",
                    CommentType = 2,
                    WatermarkText = "说点什么吧......",
                    ShowUploadImage = true,
                    IsNewWindow = true,
                },
                IsMaximize = Window.GetWindow(this.CurrentView).ActualWidth > 920
            }, true);
        }

        /// <summary>
        /// 回顾全文
        /// </summary>
        public async Task ReviewFullText()
        {
            // Hides the score panel first so the review takes over the same area.
            this.IsShowTestResult = false;
            await this.SetReviewFullTextInfo();
        }

        /// <summary>
        /// 重学课程
        /// </summary>
        public async Task ReStudyCourse()
        {
            // Deletes the saved log and announces the course with only its id, leaving IsFinished
            // at its default. It then rebuilds examList from the cached detail. With
            // currentLogInfo now null, every rebuilt choice gets an empty UserAnswer, and
            // StartTest creates a fresh log. StartTest's checks for a loaded and watched video
            // still apply.
            await this.DeleteContentData(string.Format("VideoTopicLog_{0}", this.currentLogInfo.LogInfo.VideoId));
            await this.EventAggregator.PublishOnUIThreadAsync(new CoursesFinishedTran { CourseId = this.currentLogInfo.LogInfo.VideoId });
            this.currentLogInfo = null;
            this.IsShowTestResult = false;
            this.TopicList?.Clear();
            this.examList?.Clear();
            this.SetExamListInfo(await this.GetContentInfo<CourseVideoDetailInfo>($"VideoTopicDetail{this.VideoId}"));
            await this.StartTest();
        }

        /// <summary>
        /// 选中单词结果信息
        /// </summary>
        public async Task SelectedResultWordInfo(CourseVideoWordResultInfo info, MouseButtonEventArgs e)
        {
            // Marks the mouse event handled so the click does not also bubble to the parent
            // elements of the word row.
            if (e != null)
            {
                e.Handled = true;
            }

            if (info != null)
            {
                // Opens the word in its own window with the clip bounds of its sentence. The video
                // file name is the last part of VideoUrl without its extension.
                await this.NavigationToWindow(new OtherContentViewModel
                {
                    ShowViewModel = new CourseVideoResultWordViewModel
                    {
                        Word = info.Word,
                        Phonetic = info.Spell,
                        Explain = info.Meaning,
                        VideoFileName = Path.GetFileNameWithoutExtension(this.VideoUrl),
                        SentenceEn = info.SentenceEn,
                        SentenceCn = info.SentenceCn,
                        StartTime = info.Start,
                        EndTime = info.End,
                        IsNewWindow = true,
                    },
                    IsMaximize = Window.GetWindow(this.CurrentView).ActualWidth > 920
                }, true);
            }
        }

        /// <summary>
        /// 视频作业成绩排行
        /// </summary>
        public async Task VideoScoreRank()
        {
            // Opens the score ranking for this video in a new window, maximised on the same 920
            // width rule as the other windows.
            await this.NavigationToWindow(new OtherContentViewModel
            {
                ShowViewModel = new CourseVideoRankViewModel
                {
                    VideoId = this.VideoId,
                    IsNewWindow = true,
                },
                IsMaximize = Window.GetWindow(this.CurrentView).ActualWidth > 920
            }, true);
        }

        /// <summary>
        /// 查看成绩
        /// </summary>
        public async Task ViewScore()
        {
            // Setting IsStop and IsTempSaveVideo to true and straight back to false sends one
            // change of each to the view without leaving the flag set.
            this.IsStop = true;
            this.IsStop = false;
            this.IsTempSaveVideo = true;
            this.IsTempSaveVideo = false;
            this.IsShowTestResult = true;
            this.IsFullText = false;
            // Shows a loading text, waits 200 ms, fills the scores from the saved log and then
            // clears the loading text.
            this.LoadingOperate("计算中");
            await Task.Delay(200);
            await this.ShowScoreInfo();
            this.LoadingOperate(string.Empty);
        }

        /// <summary>
        /// 选中句子
        /// </summary>
        public void SelectedSentence(SentenceInfo info)
        {
            // Writes -1 before the start point so that picking the sentence that is already
            // selected still seeks back to its start.
            if (info != null)
            {
                this.SentenceSelectedPoint = -1;
                this.SentenceSelectedPoint = info.SentenceStartPoint;
            }
        }

        /// <summary>
        /// 保存题目内容
        /// </summary>
        public async Task SaveTopicContent()
        {
            // Leaves a test midway. It restores the plain video layout, clears the shown topics
            // and resets the seek and sentence state. After 200 ms it seeks to 0.
            this.TopicList?.Clear();
            this.IsQuitTest = true;
            this.IsShowVideoSource = true;
            this.IsWantPause = false;
            this.IsStartTest = false;
            this.IsShowWordList = true;
            this.SentenceSelectedEndPoint = this.SentenceSelectedPoint = -1;
            this.CurrentPlaySentence = null;
            this.CurrentSentenceSelectedIndex = -1;
            await Task.Delay(200);
            this.SentenceSelectedPoint = 0;
            this.CancelTopicContent();
            // Nothing is saved when no test log exists, for example when the test never got past
            // its checks.
            if (this.currentLogInfo is null)
            {
                return;
            }
            // Adds the time since StartTest stamped Timestamp to UsedTime. Because the log is
            // marked IsTopicted, the next LoadVideoDetailInfo skips the service and uses the
            // cached detail.
            this.currentLogInfo.LogInfo.UsedTime += DateTime.Now.DateTimeToUnixTime(true) - this.currentLogInfo.LogInfo.Timestamp;
            this.currentLogInfo.IsTopicted = true;
            await this.SaveContentInfo(this.currentLogInfo, $"VideoTopicLog_{this.currentLogInfo.LogInfo.VideoId}");
        }

        /// <summary>
        /// 取消题目内容
        /// </summary>
        public void CancelTopicContent()
        {
            this.IsShowQuitPrompt = false;
        }

        /// <summary>
        /// 课程明确明白
        /// </summary>
        public async Task CourseDescRoger()
        {
            // promptType picks which first-time flag to clear. It is 0 for the lesson note shown
            // in OnInitialize, 1 for the choice note set in StartTest and 2 for the dictation note
            // set in SelectedTopic.
            this.IsShowCourseDescPrompt = false;
            if (this.promptType == 0)
            {
                this.dictCourseFirst["IsFirstCourse"] = false;
            }
            else if (this.promptType == 1)
            {
                this.dictCourseFirst["IsFirstChoice"] = false;
            }
            else if (this.promptType == 2)
            {
                this.dictCourseFirst["IsFirstDictate"] = false;
            }
            // Saves all three flags under "FirstVideoCourse", which OnInitialize reads back, so
            // each note is shown only until it has been acknowledged once.
            await this.SaveContentInfo(this.dictCourseFirst, "FirstVideoCourse");
        }

        /// <summary>
        /// 填写描述关闭
        /// </summary>
        public void FillDescCloseClick()
        {
            // Hides the fill-in help prompt that FillDescClick shows.
            this.IsShowFillDescPrompt = false;
        }

        /// <summary>
        /// 填写描述有点显示
        /// </summary>
        public void FillDescClick()
        {
            // Shows the fill-in help prompt; FillDescCloseClick hides it.
            this.IsShowFillDescPrompt = true;
        }

        /// <summary>
        /// 填写结果完成
        /// </summary>
        public void FillResultFinished(FillResultEventArgs e, CourseVideoExamInfoEx info)
        {
            // ResultList holds one (word, userWord, isRight) tuple for each blank. The retry
            // option appears when fewer blanks are right than exist; for example, 2 right out of 3
            // shows it.
            if (e?.ResultList?.Count > 0 && info != null)
            {
                info.IsShowAnswer = true;
                info.IsShowReDictate = e.ResultList.Count(p => p.isRight) < e.ResultList.Count;
                // Records nothing while StartTest replays a saved log (isLogAddTopic) or when this
                // item was restored from the log as already answered (IsAnswerTopic).
                if (this.isLogAddTopic == false && info.IsAnswerTopic == false)
                {
                    this.IsAnswerTopic = true;
                    // Results are keyed by sentence id. The first attempt creates the entry, and
                    // later attempts only update it.
                    var curData = this.currentLogInfo.LogInfo.DictateResultList.SingleOrDefault(p => p.Id == info.SentenceInfo.Id);
                    if (curData == null)
                    {
                        curData = new CourseVideoTopicDictateResultInfo
                        {
                            Id = info.SentenceInfo.Id,
                            DictateWordList = info.SentenceInfo.FillWordList.Select(p =>
                            {
                                // Takes the first result for the fill word; if it is missing,
                                // sItem is the default tuple.
                                var sItem = e.ResultList.FirstOrDefault(w => w.word == p.Word);
                                // Start and End both take the first position of the word in the
                                // English sentence, or -1 when it is absent. A right blank scores
                                // 100 with ErrorCount 0; a wrong blank scores 0 with ErrorCount 1.
                                return new CourseVideoTopicDictateWordInfo
                                {
                                    Word = sItem.word,
                                    UserWord = sItem.userWord,
                                    Score = sItem.isRight ? 100 : 0,
                                    Start = info.SentenceInfo.ENSentence.IndexOf(p.Word),
                                    End = info.SentenceInfo.ENSentence.IndexOf(p.Word),
                                    ErrorCount = sItem.isRight ? 0 : 1,
                                };
                            }).ToList()
                        };
                        // Each right blank adds 100 / word count after ChinaRound(0), capped at
                        // 100. For example, 4 blanks with 3 right gives 25 * 3 = 75, and no right
                        // blanks gives 0.
                        int rCount = curData.DictateWordList.Count(p => p.Score >= 100);
                        curData.Point = rCount <= 0 ? 0 : Math.Min(100, (100.0 / curData.DictateWordList.Count).ChinaRound(0) * rCount);
                        this.currentLogInfo.LogInfo.DictateResultList.Add(curData);
                    }
                    else
                    {
                        // A retry updates the word scores but not Point; CalculateScore works from
                        // the word scores.
                        foreach ((string word, string userWord, bool isRight) item in e.ResultList)
                        {
                            var curWData = curData.DictateWordList.FirstOrDefault(w => w.Word == item.word);
                            if (curWData != null)
                            {
                                // Score reads ErrorCount before this attempt increments it. Trace:
                                // wrong once gives ErrorCount 1; right on the retry gives 1 <= 1,
                                // so Score 100. Wrong twice gives ErrorCount 2, so a later right
                                // answer still scores 0.
                                curWData.Score = item.isRight && curWData.ErrorCount <= 1 ? 100 : 0;
                                curWData.ErrorCount = item.isRight ? curWData.ErrorCount : curWData.ErrorCount + 1;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 选择选项信息
        /// </summary>
        /// <param name="info"></param>
        public void SelectedOptionInfo(int index, CourseVideoExamInfoEx info)
        {
            // The index comes from the view or from StartTest's replay. A replayed choice that
            // matches no option gives -1 and is skipped.
            if (index > -1 && info != null)
            {
                var result = info.OptionList[index];
                info.IsShowAnswer = true;
                info.UserAnswer = result.OptionNo;
                result.OptionStroke = 0;
                // The chosen option turns green when it is right. When it is wrong it turns red,
                // and the correct option is found by its letter and turned green.
                if (result.OptionNo == info.ExamInfo.Answer)
                {
                    result.OptionBackground = "#FF00D47A";
                    result.OptionForeground = "#FFFFFFFF";
                    info.AnswerColor = "#FF00D47A";
                }
                else
                {
                    result.OptionBackground = "#FFFF3300";
                    result.OptionForeground = "#FFFFFFFF";
                    var fItem = info.OptionList.SingleOrDefault(p => p.OptionNo == info.ExamInfo.Answer);
                    if (fItem != null)
                    {
                        fItem.OptionStroke = 0;
                        fItem.OptionBackground = "#FF00D47A";
                        fItem.OptionForeground = "#FFFFFFFF";
                    }
                    info.AnswerColor = "#FFFF3300";
                }
                // Stores only the first answer for each question id, with 100 for right and 0 for
                // wrong. Choosing again later changes the colours but not the saved result.
                if (this.isLogAddTopic == false)
                {
                    this.IsAnswerTopic = true;
                    if (this.currentLogInfo.LogInfo.ChoiceResultList.SingleOrDefault(p => p.Id == info.ExamInfo.Id) == null)
                    {
                        this.currentLogInfo.LogInfo.ChoiceResultList.Add(new CourseVideoTopicChoiceResultInfo
                        {
                            Id = info.ExamInfo.Id,
                            Choose = info.UserAnswer,
                            Point = info.UserAnswer == info.ExamInfo.Answer ? 100 : 0,
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 监听根据题目选择更改
        /// </summary>
        public void SelectedTopic()
        {
            // Does nothing while a saved log is being replayed, because NextTopic clears
            // isLogAddTopic before it moves the selection. The header shows the question's number
            // within its group and the group size.
            if (this.SelectedTopicIndex > -1 && this.isLogAddTopic == false)
            {
                this.TopicTitle = this.examList[this.SelectedTopicIndex].TopicHeadText;
                this.TopicIndex = this.examList[this.SelectedTopicIndex].ExamNo;
                this.TopicTotalNum = this.examList[this.SelectedTopicIndex].ExamTotal;
                this.SentenceSelectedEndPoint = this.SentenceSelectedPoint = -1;
                this.EnglishText = "";
                // For dictation, shows the dictation first-time note when its flag is still set
                // and sets the seek range to the sentence's start and end. A choice question uses
                // the range stored on the question instead.
                if (this.TopicList[this.SelectedTopicIndex].IsDictate)
                {
                    this.promptType = 2;
                    this.CourseDescTitle = "测试题型2:视频听写";
                    this.CourseDescContent = "仔细听视频中的对话和内容，输入句子中空缺的单词。";
                    this.IsShowCourseDescPrompt = this.dictCourseFirst["IsFirstDictate"];
                    this.SentenceSelectedPoint = this.examList[this.SelectedTopicIndex].SentenceInfo.Start.ConvertMinSecMilTimeString().TotalMilliseconds;
                    this.SentenceSelectedEndPoint = this.examList[this.SelectedTopicIndex].SentenceInfo.End.ConvertMinSecMilTimeString().TotalMilliseconds;
                }
                else
                {
                    this.SentenceSelectedPoint = this.examList[this.SelectedTopicIndex].ExamInfo.Start.ConvertMinSecMilTimeString().TotalMilliseconds;
                    this.SentenceSelectedEndPoint = this.examList[this.SelectedTopicIndex].ExamInfo.End.ConvertMinSecMilTimeString().TotalMilliseconds;
                }
            }
        }

        /// <summary>
        /// 下一题目
        /// </summary>
        public async Task NextTopic()
        {
            // Once TopicList holds every exam, it opens the full-text review and then scores.
            // Otherwise it either moves to the next topic already shown or appends the next exam.
            // For example, with 5 exams, 2 shown and index 1 selected, it appends examList[2] and
            // selects index 2. Appending also sets IsWantPause.
            this.IsAnswerTopic = false;
            if (this.TopicList.Count >= this.examList.Count)
            {
                await this.SetReviewFullTextInfo();
                await this.CalculateScore();
            }
            else
            {
                this.isLogAddTopic = false;
                if (this.SelectedTopicIndex < this.TopicList.Count - 1)
                {
                    this.SelectedTopicIndex++;
                }
                else
                {
                    this.TopicList.Add(this.examList[this.TopicList.Count]);
                    this.SelectedTopicIndex = this.TopicList.Count - 1;
                    this.IsWantPause = true;
                }
            }
        }

        /// <summary>
        /// 重新听写题目
        /// </summary>
        public void ReDictateTopic(CourseVideoExamInfoEx info)
        {
            // Turns IsReDictate off and on so the view sees a change even when it was already
            // true. It hides the answer and seeks again to the same start through the -1 reset.
            if (info != null)
            {
                info.IsReDictate = false;
                info.IsReDictate = true;
                info.IsShowAnswer = false;
                this.IsAnswerTopic = false;
                var lPoint = this.SentenceSelectedPoint;
                this.SentenceSelectedPoint = -1;
                this.SentenceSelectedPoint = lPoint;
            }
        }

        /// <summary>
        /// 开始测试
        /// </summary>
        public async Task StartTest()
        {
            // Three guards run in order: the video must have loaded, a VIP lesson needs a VIP
            // user, and the video must be marked as watched.
            if (this.videoIsPlay == false)
            {
                this.NotifyInfo("视频未加载完成", false);
                return;
            }

            if (this.isVIP && AppConfigDataInfo.UserIsVIP == false)
            {
                this.ShowVIPPrompt();
                return;
            }

            // A missing key makes SingleOrDefault return the default pair, whose Value is false.
            // LoadVideoLookList adds the key, so the usual case here is an explicit false.
            if (this.videoLookList?.SingleOrDefault(p => p.Key == this.VideoId).Value != true)
            {
                this.NotifyInfo("请看完视频,再开始测试", false);
                return;
            }

            this.promptType = 1;
            this.CourseDescTitle = "测试题型1:听力理解";
            this.CourseDescContent = "仔细听视频内容,根据大意,在下面问题中选择正确选项。";
            this.IsShowCourseDescPrompt = this.dictCourseFirst["IsFirstChoice"];
            this.IsShowVideoSource = false;
            this.IsStartTest = true;
            this.IsShowWordList = false;

            // With no exams the layout switches to test mode but no questions are added.
            if (this.examList?.Count > 0)
            {
                if (this.currentLogInfo is null)
                {
                    this.currentLogInfo = new CourseVideoLogDataInfoEx
                    {
                        LogInfo = new CourseVideoLogDataInfo
                        {
                            ChoiceResultList = new List<CourseVideoTopicChoiceResultInfo>(),
                            DictateResultList = new List<CourseVideoTopicDictateResultInfo>(),
                            VideoId = this.VideoId,
                            CatId = this.catId,
                        }
                    };
                }
                // Marks the start of this session. SaveTopicContent and CalculateScore add the
                // time elapsed since this stamp to UsedTime.
                this.currentLogInfo.LogInfo.Timestamp = DateTime.Now.DateTimeToUnixTime(true);
                // When every exam already has a stored result, the test is finished, so it goes
                // straight to scoring and the score view.
                if ((this.currentLogInfo.LogInfo.ChoiceResultList.Count + this.currentLogInfo.LogInfo.DictateResultList.Count) >= this.examList.Count)
                {
                    this.IsStartTest = false;
                    await this.CalculateScore();
                    await this.ViewScore();
                }
                else
                {
                    if (this.TopicList is null)
                    {
                        this.TopicList = new BindableCollection<CourseVideoExamInfoEx>();
                    }

                    // Replays the saved choices in order by appending examList[TopicList.Count].
                    // This relies on SetExamListInfo placing all choice exams before the dictation
                    // exams. isLogAddTopic stops SelectedOptionInfo from recording them again.
                    if (this.currentLogInfo?.LogInfo?.ChoiceResultList?.Count > 0)
                    {
                        foreach (var item in this.currentLogInfo.LogInfo.ChoiceResultList)
                        {
                            this.isLogAddTopic = true;
                            var choiceIndex = this.examList[this.TopicList.Count].OptionList.FindIndex(p => p.OptionNo == item.Choose);
                            this.TopicList.Add(this.examList[this.TopicList.Count]);
                            await Task.Delay(100);
                            this.SelectedOptionInfo(choiceIndex, this.TopicList.Last());
                        }
                    }
                    // Replayed dictation items show the saved user words and error counts joined
                    // by spaces. They are marked as answered so FillResultFinished will not log
                    // them again.
                    if (this.currentLogInfo?.LogInfo?.DictateResultList?.Count > 0)
                    {
                        foreach (var item in this.currentLogInfo.LogInfo.DictateResultList)
                        {
                            this.isLogAddTopic = true;
                            var curResult = this.examList[this.TopicList.Count];
                            curResult.UserAnswer = string.Join(" ", item.DictateWordList.Select(p => p.UserWord));
                            curResult.ErrorCountText = string.Join(" ", item.DictateWordList.Select(p => p.ErrorCount));
                            curResult.IsAnswerTopic = true;
                            this.TopicList.Add(curResult);
                            await Task.Delay(100);
                        }
                    }
                    // Selects the last replayed topic, or -1 when none was replayed, and lets
                    // NextTopic append the first unanswered exam. For example, with 3 choices, 2
                    // dictations and 2 saved choices, exams 0 and 1 are replayed and NextTopic
                    // appends exam 2.
                    this.SelectedTopicIndex = this.TopicList.Count - 1;
                    await this.NextTopic();
                }
            }
        }

        /// <summary>
        /// 播放句子
        /// </summary>
        public void PlayWordSentence(SolnoroBaseEventArgs args)
        {
            // DoubleValue is the playback position, compared against the millisecond times. A word
            // clip started by SelectedWordInfo takes priority: its progress follows the position
            // and the clip is cleared once the position reaches EndTime.
            if (args != null)
            {
                if (this.currentSen?.IsStartPlay ?? false)
                {
                    this.currentSen.PlayProgress = args.DoubleValue;
                    if (this.currentSen.PlayProgress >= this.currentSen.EndTime)
                    {
                        this.currentSen.PlayProgress = 0;
                        this.currentSen.IsStartPlay = false;
                        this.IsWantPause = false;
                        this.currentSen = null;
                        this.SentenceSelectedEndPoint = this.SentenceSelectedPoint = -1;
                    }
                }
                else
                {
                    if (this.IsStartTest)
                    {
                        // During a test, once a choice question shows its answer, the subtitle
                        // follows playback. It picks the first lesson sentence whose end is after
                        // the current position, and the full-text step below is then skipped.
                        if (this.TopicList?.Count > 0 && this.SelectedTopicIndex > -1 && this.TopicList[this.SelectedTopicIndex].IsShowAnswer && this.TopicList[this.SelectedTopicIndex].IsDictate == false)
                        {
                            var curSen = this.senList?.FirstOrDefault(p => args.DoubleValue < p.End.ConvertMinSecMilTimeString().TotalMilliseconds);
                            if (curSen != null)
                            {
                                this.EnglishText = curSen.ENSentence;
                            }
                            return;
                        }
                    }

                    // In the review, passing the current sentence's end moves the selection one
                    // sentence forward per call and stops at the last sentence.
                    if (this.IsFullText)
                    {
                        var nIndex = this.CurrentSentenceSelectedIndex + 1;
                        if (nIndex < this.SentenceList.Count)
                        {
                            if (args.DoubleValue > this.CurrentPlaySentence?.SentenceEndPoint)
                            {
                                this.CurrentSentenceSelectedIndex = nIndex;
                                this.CurrentPlaySentence = this.SentenceList[this.CurrentSentenceSelectedIndex];
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 选中单词信息
        /// </summary>
        public void SelectedWordInfo(CourseVideoWordInfoEx info)
        {
            // Clicking the word that is playing stops it and clears the clip range. Clicking
            // another word stops every word and plays this one between its start and end times.
            if (this.videoIsPlay == false)
            {
                this.NotifyInfo("视频未加载完成", false);
                return;
            }

            if (info != null)
            {
                if (info.IsStartPlay)
                {
                    info.IsStartPlay = false;
                    info.PlayProgress = 0;
                    this.SentenceSelectedEndPoint = this.SentenceSelectedPoint = -1;
                    this.IsWantPause = false;
                    this.currentSen = null;
                    return;
                }
                this.WordList.ForEach(p =>
                {
                    p.IsStartPlay = false;
                    p.PlayProgress = 0;
                });
                // IsStartPlay was false when reaching here, because playing words return above and
                // the loop reset the others, so this always starts playback. It also sets
                // IsWantPause.
                info.IsStartPlay = !info.IsStartPlay;
                this.IsWantPause = info.IsStartPlay;
                this.SentenceSelectedPoint = info.StartTime;
                this.SentenceSelectedEndPoint = info.EndTime;
                this.currentSen = info;
            }
        }

        /// <summary>
        /// 全屏操作
        /// </summary>
        public void FullScreenOperate(SolnoroBaseEventArgs args)
        {
            // BoolValue true means full screen: the right column width becomes "0", the bottom
            // corner loses its radius and the source label is hidden. False restores the
            // OnInitialize values.
            if (args != null)
            {
                this.RightWidthPer = args.BoolValue ? "0" : ".7*";
                this.VideoSourceCorner = args.BoolValue ? "0,0,0,0" : "0,0,0,8";
                this.IsShowVideoSource = !args.BoolValue;
            }
        }

        /// <summary>
        /// 句子翻译操作
        /// </summary>
        public void SentenceSrtOperate(int srtType)
        {
            // srtType 1 shows both languages, 2 only English and 3 only Chinese. Subtitles are
            // hidden only for 4; any other value hides both languages but leaves subtitles on.
            this.SentenceList.ForEach(p =>
            {
                p.IsShowEnglishTranslation = new int[] { 1, 2 }.Contains(srtType);
                p.IsShowChineseTranslation = new int[] { 1, 3 }.Contains(srtType);
            });
            this.IsShowSubtitles = srtType != 4;
        }

        /// <summary>
        /// 句子操作
        /// </summary>
        public void SentenceOperate(int method, int index = 0)
        {
            // Applies only in the full-text review. method 1 moves to the previous sentence, 2 to
            // the next and 3 jumps to index, which is used unchecked. Any other value just
            // reapplies the current sentence.
            if (this.IsFullText)
            {
                switch (method)
                {
                    case 1:
                        if (this.CurrentSentenceSelectedIndex > 0)
                        {
                            this.CurrentSentenceSelectedIndex--;
                        }
                        break;
                    case 2:
                        if (this.CurrentSentenceSelectedIndex < this.SentenceList.Count - 1)
                        {
                            this.CurrentSentenceSelectedIndex++;
                        }
                        break;
                    case 3:
                        this.CurrentSentenceSelectedIndex = index;
                        break;
                }
                // Previous and next stop at the first and last sentence.
                this.CurrentPlaySentence = this.SentenceList[this.CurrentSentenceSelectedIndex];
            }
        }

        /// <summary>
        /// 媒体播放完成
        /// </summary>
        public async Task MediaPlayFinised()
        {
            // Marks the video as watched and saves the map under "VideoLookList", which StartTest
            // checks before allowing a test.
            if (this.videoLookList != null)
            {
                this.videoLookList[this.VideoId] = true;
                await this.SaveContentInfo(this.videoLookList, "VideoLookList");
            }
        }

        /// <summary>
        /// 媒体播放加载信息
        /// </summary>
        public void MediaPlayLoadInfo(bool play)
        {
            // Records whether the video loaded; SelectedWordInfo and StartTest refuse to run while
            // this is false. In the review, a reload restarts at the first sentence, which
            // requires SentenceList to be non-empty.
            this.videoIsPlay = play;
            if (this.IsFullText)
            {
                this.CurrentSentenceSelectedIndex = 0;
                this.CurrentPlaySentence = this.SentenceList[0];
            }
        }

        /// <summary>
        /// 返回页面方法
        /// </summary>
        protected override async Task BackPageOperate()
        {
            // Back goes one level at a time. During a test it only asks for confirmation
            // (SaveTopicContent or CancelTopicContent follow). From the review or the score panel
            // it returns to the plain video view. Only from the plain view does it leave the page.
            if (this.IsStartTest)
            {
                this.IsShowQuitPrompt = true;
            }
            else if (this.IsFullText || this.IsShowTestResult)
            {
                if (this.IsShowTestResult)
                {
                    this.IsShowTestResult = false;
                }
                this.TopicList?.Clear();
                this.IsFullText = false;
                this.IsShowVideoSource = true;
                this.IsStartTest = false;
                this.IsShowWordList = true;
                this.SentenceSelectedEndPoint = this.SentenceSelectedPoint = -1;
                // After clearing both points, it seeks to 0 so the video returns to its start.
                this.SentenceSelectedPoint = 0;
                this.CurrentPlaySentence = null;
                this.CurrentSentenceSelectedIndex = -1;
            }
            else
            {
                await base.BackPageOperate();
            }
        }

        /// <summary>
        /// 重写基类初始化操作
        /// </summary>
        /// <remarks>
        /// 主要用于处理启动界面时的一些初始化操作
        /// </remarks>
        protected override async Task OnInitialize()
        {
            // The layout defaults match FullScreenOperate's non-full-screen values.
            this.RightWidthPer = ".7*";
            this.VideoSourceCorner = "0,0,0,8";
            this.IsShowVideoSource = true;
            this.IsShowWordList = true;
            // The first-time flags are read from the cache. On first use all three start true, so
            // each note is shown once.
            this.dictCourseFirst = await this.GetContentInfo<Dictionary<string, bool>>("FirstVideoCourse");
            if (this.dictCourseFirst is null)
            {
                this.dictCourseFirst = new Dictionary<string, bool>
                {
                    ["IsFirstCourse"] = true,
                    ["IsFirstChoice"] = true,
                    ["IsFirstDictate"] = true,
                };
            }
            this.CourseDescTitle = "课程说明";
            this.CourseDescContent = "为了更好的训练课程,建议您先仔细泛听了解大意,再进行测试。";
            this.IsShowCourseDescPrompt = this.dictCourseFirst["IsFirstCourse"];
            // The watched map is loaded before the detail, so StartTest always has an entry for
            // this video to check.
            await this.LoadVideoLookList();
            await this.LoadingDataOperateInfo(this.LoadVideoDetailInfo(), "加载中");
        }

        /// <summary>
        /// 取得听写单词列表
        /// </summary>
        private async Task<List<CourseVideoWordResultInfo>> GetDictateWordList()
        {
            // Returns an awaitable list. It gives one entry for each dictated word whose sentence
            // has the same id and contains that word as a blank; words with no such sentence are
            // left out.
            await Task.Delay(1);
            var ddwList = new List<CourseVideoWordResultInfo>();
            foreach (var item in this.currentLogInfo.LogInfo.DictateResultList)
            {
                if (item?.DictateWordList?.Count > 0)
                {
                    foreach (var dItem in item.DictateWordList)
                    {
                        // SingleOrDefault expects at most one sentence for each id among the
                        // sentences that have blanks.
                        var sen = this.senList?.Where(s => s.FillWordList?.Count > 0)?
                            .SingleOrDefault(s => s.Id == item.Id && s.FillWordList?.FirstOrDefault(w => w.Word == dItem.Word) != null);
                        if (sen != null)
                        {
                            // IsError marks any word that scored under 100; the meaning comes from
                            // the matching blank's CNWord.
                            ddwList.Add(new CourseVideoWordResultInfo
                            {
                                Word = dItem.Word,
                                Meaning = sen.FillWordList?.FirstOrDefault(w => w.Word == dItem.Word)?.CNWord,
                                IsError = dItem.Score < 100,
                                SentenceId = sen.Id,
                                SentenceEn = sen.ENSentence,
                                SentenceCn = sen.CNSentence,
                                Start = sen.Start.ConvertMinSecMilTimeString().TotalMilliseconds,
                                End = sen.End.ConvertMinSecMilTimeString().TotalMilliseconds,
                                IsCanAddBook = false,
                            });
                        }
                    }
                }
            }
            return ddwList;
        }

        /// <summary>
        /// 显示得分信息
        /// </summary>
        private async Task ShowScoreInfo()
        {
            // UsedTime is already brought up to date by CalculateScore, which runs before every
            // ViewScore, so the time shown is the time saved.
            this.ChoiceScore = this.currentLogInfo.LogInfo.ChoiceScore;
            // UseTime is minutes and seconds with two digits each. For example, 125000 ms gives
            // "02:05".
            this.DictateScore = this.currentLogInfo.LogInfo.DictateScore;
            var timeSpan = TimeSpan.FromMilliseconds(this.currentLogInfo.LogInfo.UsedTime);
            this.UseTime = $"{(timeSpan.Hours > 0 ? timeSpan.Hours.ToString("D2") : "")}{timeSpan.Minutes:D2}:{timeSpan.Seconds:D2}";
            this.TotalScore = this.currentLogInfo.LogInfo.TotalScore;
            //分数>=60(*)  分数>=80(**)   分数>=95(***)
            this.ScoreStar1 = $"/Images/course{(this.TotalScore >= 60 ? "" : "d")}star.png";
            // For example, a total of 85 lights the first and second stars, while the third takes
            // the "d" image.
            this.ScoreStar2 = $"/Images/course{(this.TotalScore >= 80 ? "" : "d")}star.png";
            this.ScoreStar3 = $"/Images/course{(this.TotalScore >= 95 ? "" : "d")}star.png";
            // The error list holds every dictated word, with IsError marking the ones that were
            // wrong.
            var wrList = await this.GetDictateWordList();
            this.ErrorWordList = wrList.ToBindableCollection();
        }

        /// <summary>
        /// 设置全文回顾信息
        /// </summary>
        private async Task SetReviewFullTextInfo()
        {
            // Leaves the test and builds the review list from senList with both languages shown at
            // font size 18. After 200 ms it selects the first sentence and seeks to its start,
            // which needs at least one sentence.
            this.IsStartTest = false;
            this.IsFullText = true;
            this.IsShowVideoSource = true;
            this.IsWantPause = false;
            this.IsShowSubtitles = true;
            this.SentenceSelectedEndPoint = this.SentenceSelectedPoint = -1;
            this.SentenceList = this.senList?.Select(p => new SentenceInfo
            {
                SentenceId = p.Id,
                SentenceEnglish = p.ENSentence,
                SentenceChinese = p.CNSentence,
                SentenceStartPoint = p.Start.ConvertMinSecMilTimeString().TotalMilliseconds,
                SentenceEndPoint = p.End.ConvertMinSecMilTimeString().TotalMilliseconds,
                SentenceFontSize = 18,
                IsShowEnglishTranslation = true,
                IsShowChineseTranslation = true,
                SentenceType = 1,
            }).ToBindableCollection();
            await Task.Delay(200);
            this.CurrentSentenceSelectedIndex = 0;
            this.CurrentPlaySentence = this.SentenceList?.FirstOrDefault();
            this.SentenceSelectedPoint = this.CurrentPlaySentence.SentenceStartPoint;
        }

        /// <summary>
        /// 计算成绩
        /// </summary>
        private async Task CalculateScore()
        {
            // Counts only choices with Point 100 as right; with none right the choice score is 0.
            int cRSCount = this.currentLogInfo.LogInfo.ChoiceResultList.Count(p => p.Point >= 100);
            // Every correct choice is worth 100 divided by the number of answered choices, rounded
            // to a whole number, e.g. 3 answered with 2 right gives 33 * 2 = 66. So all right can
            // give 99 instead of exactly 100; the score is capped at 100.
            this.currentLogInfo.LogInfo.ChoiceScore = cRSCount > 0 ? Math.Min(100, (100.0 / this.currentLogInfo.LogInfo.ChoiceResultList.Count).ChinaRound(0) * cRSCount) : 0;
            // Each dictated sentence is worth 100 / sentence count after ChinaRound(1), split
            // evenly over its blanks. For example, with 4 sentences each is worth 25, so a
            // sentence with 2 of 4 blanks right adds 12.5.
            var dFScore = (this.currentLogInfo.LogInfo.DictateResultList?.Count ?? 0) > 0 ? (100.0 / this.currentLogInfo.LogInfo.DictateResultList.Count).ChinaRound(1) : 0;
            var dScore = this.currentLogInfo.LogInfo.DictateResultList?.Sum(p =>
            {
                int rSCount = p.DictateWordList.Count(w => w.Score >= 100);
                if (rSCount <= 0)
                {
                    return 0;
                }

                return dFScore / p.DictateWordList.Count * rSCount;
            }) ?? 0;
            // Sums above 100 become 100, sums above 99 go through ChinaRound(0), and anything
            // lower is truncated. For example, 87.5 becomes 87.
            this.currentLogInfo.LogInfo.DictateScore = dScore > 100 ? 100 : (dScore > 99 ? dScore.ChinaRound(0) : (int)dScore);
            // The sum is cast to int before the integer division, so an odd sum drops the half.
            // For example, 66 + 87 = 153 gives 76.
            this.currentLogInfo.LogInfo.TotalScore = (int)(this.currentLogInfo.LogInfo.ChoiceScore + this.currentLogInfo.LogInfo.DictateScore) / 2;
            this.currentLogInfo.IsFinishedAllTopic = true;
            // Adds the time since the last StartTest stamp, then saves the log as finished and
            // announces the result.
            this.currentLogInfo.LogInfo.UsedTime += DateTime.Now.DateTimeToUnixTime(true) - this.currentLogInfo.LogInfo.Timestamp;
            this.currentLogInfo.IsTopicted = true;
            await this.SaveContentInfo(this.currentLogInfo, $"VideoTopicLog_{this.currentLogInfo.LogInfo.VideoId}");
            // IsSixtyScore takes 60 or more, as the first star in ShowScoreInfo and the clock-in do.
            await this.EventAggregator.PublishOnUIThreadAsync(new CoursesFinishedTran { CourseId = this.currentLogInfo.LogInfo.VideoId, IsFinished = true, IsSixtyScore = this.currentLogInfo.LogInfo.TotalScore >= 60 });

            // Submits every cached test log not yet sent, from any video, in one call with fresh
            // timestamps. Only logs whose VideoId comes back in the response are marked IsRequest
            // and saved again; the rest stay unsent and go out with the next finished test.
            this.CrossUIThreadShow(async () =>
            {
                var nrlogList = (await this.GetContentInfo<CourseVideoLogDataInfoEx>(p => p.CacheName.StartsWith("VideoTopicLog_")))?.Where(p => p.IsRequest == false);
                if (nrlogList?.Count() > 0)
                {
                    nrlogList.ForEach(p =>
                    {
                        p.LogInfo.Timestamp = DateTime.Now.DateTimeToUnixTime(true);
                    });

                    var result = await CourseService.ServiceInstance.CourseVideoTopicResultSubmit(nrlogList.Select(p => p.LogInfo).ToList());
                    foreach (var item in result?.Data ?? new List<CourseVideoTopicResultInfo>())
                    {
                        var curItem = nrlogList.SingleOrDefault(l => l.LogInfo.VideoId == item.VideoId);
                        if (curItem != null)
                        {
                            curItem.IsRequest = true;
                            await this.SaveContentInfo(curItem, $"VideoTopicLog_{curItem.LogInfo.VideoId}");
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 创建听写句子
        /// </summary>
        /// <param name="sen"></param>
        /// <returns></returns>
        private IEnumerable<SentenceDictateWordInfo> CreateDictateSentence(string sen, List<CourseVideoSentenceFillWordInfo> wList)
        {
            // Returns null when the sentence is empty or has no blanks. Tabs are removed.
            if (string.IsNullOrEmpty(sen) == false)
            {
                if (wList?.Count > 0)
                {
                    string strSen = "";
                    sen.Replace("\t", "").ForEach(p => strSen += !p.ToString().ValidateEnglishLetter() && p != ' ' && p != '\'' ? $" {p} " : p.ToString());
                    // WordNo is the token's position. Tokens that match a blank carry its CNWord
                    // and are flagged IsSenDictate; all others get an empty meaning.
                    return strSen.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries)?.Select((p, i) =>
                    {
                        // Fill words are matched without regard to case; the first match is used.
                        var f = wList.FirstOrDefault(q => q.Word.ToLower() == p.ToLower());
                        return new SentenceDictateWordInfo
                        {
                            WordNo = i,
                            Word = p,
                            CNWord = f?.CNWord ?? "",
                            IsSenDictate = f?.Word.ToLower() == p.ToLower()
                        };
                    });
                }
            }
            return null;
        }

        /// <summary>
        /// 加载上一次日志信息
        /// </summary>
        private async Task<CourseVideoLogDataInfoEx> LoadTopicLogInfo()
        {
            // Keeps every cached test log in logList and returns the one for this video.
            // SingleOrDefault assumes the per-video cache names leave at most one match.
            this.logList = await this.GetContentInfo<CourseVideoLogDataInfoEx>(p => p.CacheName.StartsWith("VideoTopicLog_"));
            return this.logList?.SingleOrDefault(p => p.LogInfo.VideoId == this.VideoId);
        }

        /// <summary>
        /// 设置题库集合信息
        /// </summary>
        private void SetExamListInfo(CourseVideoDetailInfo detailInfo)
        {
            // Appends to examList without clearing it; ReStudyCourse clears it before rebuilding.
            // Choice exams are added first and dictation exams after, an order StartTest's replay
            // depends on.
            if (detailInfo != null)
            {
                if (this.examList is null)
                {
                    this.examList = new List<CourseVideoExamInfoEx>();
                }

                if (detailInfo.ExamList?.Count > 0)
                {
                    // Option letters follow position: 0, 1 and 2 map to A, B and C, and every
                    // later position maps to D. UserAnswer is taken from the saved choice at the
                    // same position, or is empty.
                    this.examList.AddRange(detailInfo.ExamList?.Select((p, sIndex) => new CourseVideoExamInfoEx
                    {
                        ExamInfo = p,
                        OptionList = p.Option?.Select((q, i) => new CourseVideoExamOptionInfo
                        {
                            Id = p.Id,
                            OptionNo = i switch
                            {
                                2 => "C",
                                1 => "B",
                                0 => "A",
                                _ => "D",
                            },
                            OptionText = q,
                            OptionStroke = 1,
                            OptionBackground = "#FFFFFFFF",
                            OptionForeground = "#FF26292C"
                        })?.ToBindableCollection(),
                        UserAnswer = sIndex < this.currentLogInfo?.LogInfo?.ChoiceResultList?.Count ? this.currentLogInfo.LogInfo.ChoiceResultList[sIndex].Choose : "",
                        IsShowStatistic = string.IsNullOrEmpty(p.Statistics) == false,
                        ExamNo = sIndex + 1,
                        ExamTotal = detailInfo.ExamList?.Count ?? 0,
                        TopicHeadText = "请根据视频内容选择正确答案"
                    }));
                }

                // Only sentences with blanks become dictation exams. ExamNo restarts at 1 in each
                // group and ExamTotal is the group size. For example, 3 choices and 2 dictations
                // number 1-3 and 1-2, and only the last dictation shows the review label.
                var tList = detailInfo.SentenceList?.Where(p => p.FillWordList?.Count > 0);
                if (tList?.Count() > 0)
                {
                    this.examList.AddRange(tList.Select((p, sIndex) => new CourseVideoExamInfoEx
                    {
                        SentenceInfo = p,
                        FillWordText = string.Join(" ", p.FillWordList?.Select(w => w.Word)),
                        FillWordCNText = string.Join(" ", p.FillWordList?.Select(w => w.CNWord)),
                        WordList = CreateDictateSentence(p.ENSentence, p.FillWordList)?.ToBindableCollection(),
                        IsDictate = true,
                        DictateOpText = sIndex < tList.Count() - 1 ? "下一句" : "回顾全文",
                        ExamNo = sIndex + 1,
                        ExamTotal = tList.Count(),
                        TopicHeadText = "请根据视频内容填写空缺单词",
                    }));
                }
            }
        }

        /// <summary>
        /// 加载视频详情集合
        /// </summary>
        private async Task LoadVideoDetailInfo()
        {
            // The saved log must load first, because IsTopicted decides whether the service is
            // called. SetExamListInfo also reads it for prefilled answers.
            this.currentLogInfo = await this.LoadTopicLogInfo();

            if (this.currentLogInfo?.IsTopicted != true && QuaroDor.Common.CheckNetWorkConnection())
            {
                var result = await this.DataHandle(() => CourseService.ServiceInstance.GetCourseVideoDetailInfo(this.VideoId), true);
                if (result?.Data != null)
                {
                    await this.SaveContentInfo(result.Data, $"VideoTopicDetail{this.VideoId}");
                }
            }
            // Always reads the detail back from the cache, so a detail cached earlier still works
            // offline or after a completed test. With no cached detail the page stays empty.
            var detailInfo = await this.GetContentInfo<CourseVideoDetailInfo>($"VideoTopicDetail{this.VideoId}");
            if (detailInfo != null)
            {
                this.catId = detailInfo.CatId;
                this.VideoImage = detailInfo.Thumb;
                this.VideoName = detailInfo.Title;
                this.VideoUrl = detailInfo.Mp4Url;
                this.VideoSource = detailInfo.VideoSource;
                this.senList = detailInfo.SentenceList;
                // isVIP is true only when the detail's IsVIP equals 1.
                this.SentenceCodeList = this.senList?.Select(p => p.Start.ConvertMinSecMilTimeString().TotalMilliseconds).ToBindableCollection();
                this.isVIP = detailInfo.IsVIP == 1;
                // WordStratTime keeps the part of the start string before the first '.'. StartTime
                // and EndTime are in milliseconds for seeking and for PlayWordSentence.
                this.WordList = detailInfo.WordList?.Select(p => new CourseVideoWordInfoEx
                {
                    WordInfo = p,
                    PlayProgress = 0,
                    WordStratTime = p.Start.Split('.')?[0],
                    PlayBackground = "#FF9CA4AB",
                    StartTime = p.Start.ConvertMinSecMilTimeString().TotalMilliseconds,
                    EndTime = p.End.ConvertMinSecMilTimeString().TotalMilliseconds
                }).ToBindableCollection();
                this.SetExamListInfo(detailInfo);
            }
        }

        /// <summary>
        /// 加载视频看完列表
        /// </summary>
        private async Task LoadVideoLookList()
        {
            // Loads the watched map from the cache, creating it when absent, and adds a false
            // entry for this video so StartTest's check finds a value.
            this.videoLookList = await this.GetContentInfo<Dictionary<int, bool>>("VideoLookList");
            if (this.videoLookList == null)
            {
                this.videoLookList = new Dictionary<int, bool>();
            }
            if (this.videoLookList.ContainsKey(this.VideoId) == false)
            {
                this.videoLookList[this.VideoId] = false;
            }
        }
    }
}
