/*
 * Shows the score details of one recorded speaking work and plays it back sentence by sentence. On
 * initialization it loads the record's scores, chapter, counters and sentence timings by
 * CategoryId and RecordId. It also works out from a locally saved time whether the work can be
 * liked again. The view hands its MediaElement in through MediaLoaded. PlayStopAudio and
 * MediaEndHandle drive that element, while a timer from PlaySentenceKeepTimer moves the
 * highlighted sentence forward once playback passes each sentence's end point. Navigating away to
 * the rank or follow-read windows, or going back, closes the audio first.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;

namespace ValdaTor.ViewModels
{
    public class SpeakingWorkResultViewModel : ViewModelBase
    {
        /// <summary>
        /// Null until the view calls MediaLoaded; every Play and Stop call uses ?. so playback does
        /// nothing before then.
        /// </summary>
        private MediaElement media;
        /// <summary>
        /// The single sentence-tracking timer; PlaySentenceKeepTimer creates it and discards it on
        /// pause.
        /// </summary>
        private DispatcherTimer pTimer;

        public string RecordId { get; set; }
        public int CategoryId { get; set; }


        /// <summary>
        /// chapterId and bookId are filled by LoadDetailInfo and stay 0 if the load returns no
        /// data; the rank and follow-read windows are opened with them.
        /// </summary>
        private int chapterId;
        private int unitId;
        private int bookId;
        private bool isWordResult;
        private int scorePercent;
        private bool isCanPraiseRecord;
        private bool isShowComment;
        private SentenceInfo currentPlaySentence;
        private int currentSentenceSelectedIndex;
        private BindableCollection<SentenceInfo> sentenceList;
        private bool isPlayAudio;
        private string synthesisForeground;
        private int synthesis;
        private string integrityForeground;
        private int integrity;
        private string fluencyForeground;
        private int fluency;
        private string accuracyForeground;
        private int accuracy;
        private int praiseCount;
        private int playCount;
        private string chapterName;
        private string headImage;
        private bool isMyWork;
        private bool isSubmit;
        private string nickName;
        private string mediaPlayUrl;
        private int commentType;

        public bool IsWordResult
        {
            get => isWordResult;
            set => Set(ref isWordResult, value);
        }

        /// <summary>
        /// 得分百分比
        /// </summary>
        public int ScorePercent
        {
            get => scorePercent;
            set => Set(ref scorePercent, value);
        }

        /// <summary>
        /// 是否可点赞录音
        /// </summary>
        public bool IsCanPraiseRecord
        {
            get => isCanPraiseRecord;
            set => Set(ref isCanPraiseRecord, value);
        }

        /// <summary>
        /// 是否显示评论输入
        /// </summary>
        public bool IsShowComment
        {
            get => isShowComment;
            set => Set(ref isShowComment, value);
        }

        /// <summary>
        /// 正在播放的句子
        /// </summary>
        public SentenceInfo CurrentPlaySentence
        {
            get => currentPlaySentence;
            set => Set(ref currentPlaySentence, value);
        }

        /// <summary>
        /// 当前句子索引
        /// </summary>
        public int CurrentSentenceSelectedIndex
        {
            get => currentSentenceSelectedIndex;
            set => Set(ref currentSentenceSelectedIndex, value);
        }


        /// <summary>
        /// 句子列表
        /// </summary>
        public BindableCollection<SentenceInfo> SentenceList
        {
            get => sentenceList;
            set => Set(ref sentenceList, value);
        }

        public bool IsPlayAudio
        {
            get => isPlayAudio;
            set => Set(ref isPlayAudio, value);
        }

        public string SynthesisForeground
        {
            get => synthesisForeground;
            set => Set(ref synthesisForeground, value);
        }

        public int Synthesis
        {
            get => synthesis;
            set => Set(ref synthesis, value);
        }

        public string IntegrityForeground
        {
            get => integrityForeground;
            set => Set(ref integrityForeground, value);
        }

        public int Integrity
        {
            get => integrity;
            set => Set(ref integrity, value);
        }

        public string FluencyForeground
        {
            get => fluencyForeground;
            set => Set(ref fluencyForeground, value);
        }

        public int Fluency
        {
            get => fluency;
            set => Set(ref fluency, value);
        }

        public string AccuracyForeground
        {
            get => accuracyForeground;
            set => Set(ref accuracyForeground, value);
        }

        public int Accuracy
        {
            get => accuracy;
            set => Set(ref accuracy, value);
        }

        /// <summary>
        /// 点赞次数
        /// </summary>
        public int PraiseCount
        {
            get => praiseCount;
            set => Set(ref praiseCount, value);
        }

        /// <summary>
        /// 播放次数
        /// </summary>
        public int PlayCount
        {
            get => playCount;
            set => Set(ref playCount, value);
        }

        /// <summary>
        /// 章节名称
        /// </summary>
        public string ChapterName
        {
            get => chapterName;
            set => Set(ref chapterName, value);
        }

        /// <summary>
        /// 头像
        /// </summary>
        public string HeadImage
        {
            get => headImage;
            set => Set(ref headImage, value);
        }

        /// <summary>
        /// 是否是我的作品
        /// </summary>
        public bool IsMyWork
        {
            get => isMyWork;
            set => Set(ref isMyWork, value);
        }

        /// <summary>
        /// 是否已提交
        /// </summary>
        public bool IsSubmit
        {
            get => isSubmit;
            set => Set(ref isSubmit, value);
        }

        /// <summary>
        /// 昵称
        /// </summary>
        public string NickName
        {
            get => nickName;
            set => Set(ref nickName, value);
        }

        /// <summary>
        /// 句子音频播放Url
        /// </summary>
        public string MediaPlayUrl
        {
            get => mediaPlayUrl;
            set => Set(ref mediaPlayUrl, value);
        }

        /// <summary>
        /// 评论类型
        /// </summary>
        public int CommentType
        {
            get => commentType;
            set => Set(ref commentType, value);
        }

        /// <summary>
        /// 进入作品详细排行
        /// </summary>
        /// <returns></returns>
        public async Task EnterRankDetail()
        {
            // Clears the playing flag and the audio URL before the rank window opens.
            CloseAudio();
            await NavigationToWindow(new OtherContentViewModel
            {
                ShowViewModel= new SpeakingTestRankViewModel
                {
                    BookId = bookId,
                    ChapterId = chapterId,
                    IsNewWindow=true
                },
                IsMaximize = Window.GetWindow((DependencyObject)CurrentView).ActualWidth > 920
            }, true);
        }

        /// <summary>
        /// 进入跟读准备界面
        /// </summary>
        /// <returns></returns>
        public async Task EnterWorkPrepare()
        {
            //获取新的跟读题目
            CloseAudio();
            // The follow-read window gets this work's chapter as its media id and CategoryId as
            // its program id.
            await NavigationToWindow(new OtherContentViewModel
            {
                ShowViewModel = new CourseFollowReadViewModel
                {
                    MediaId = chapterId,
                    ProgramId=CategoryId,
                    MediaName=ChapterName,
                    IsNewWindow=true
                },
                IsMaximize = Window.GetWindow((DependencyObject)CurrentView).ActualWidth > 920
            }, true);
        }

        /// <summary>
        /// 作品点赞
        /// </summary>
        /// <returns></returns>
        public async Task WorksPraise()
        {
            // The like time is saved under a key made from RecordId alone, which LoadDetailInfo
            // reads back; it is a different key from the rank page's, so likes made there and here
            // are tracked separately.
            if (await CourseService.ServiceInstance.PraiseRecordRequestSubmit(CategoryId, RecordId))
            {
                IsCanPraiseRecord = false;
                await SaveContentInfo(DateTime.Now.DateTimeToUnixTime(), $"PraiseRecordTime_{RecordId}");
                NotifyInfo("点赞成功");
            }
            else
            {
                NotifyInfo("点赞失败,请重试");
            }
        }

        /// <summary>
        /// 发表作品评论
        /// </summary>
        /// <returns></returns>
        public void WriteComment()
        {
            // The flag is raised and then lowered at once, so whatever reacts to it turning true
            // sees one change per call and the flag is false afterwards.
            IsShowComment = true;
            IsShowComment = false;
        }

        /// <summary>
        /// 播放停止音频
        /// </summary>
        public void PlayStopAudio()
        {
            // Does nothing when there are no sentences.
            if (SentenceList?.Count > 0)
            {
                IsPlayAudio = !IsPlayAudio;
                if (IsPlayAudio)
                {
                    // Starting always restarts from the first sentence and starts the tracking
                    // timer before the media is played.
                    CurrentSentenceSelectedIndex = 0;
                    CurrentPlaySentence = SentenceList[0];
                    PlaySentenceKeepTimer();
                    MediaPlayUrl = SentenceList[0].SentencePlayUrl;
                    media?.Play();
                }
                else
                {
                    // Stopping also ends the timer, and through CloseAudio clears IsPlayAudio and
                    // the URL.
                    media?.Stop();
                    PlaySentenceKeepTimer(true);
                }
            }
        }

        /// <summary>
        /// 当前播放结束,下一个
        /// </summary>
        public void MediaEndHandle()
        {
            // After the last sentence ends, playback stops along with the timer and the audio is
            // closed.
            if (CurrentSentenceSelectedIndex >= SentenceList.Count - 1)
            {
                PlaySentenceKeepTimer(true);
                return;
            }

            CurrentSentenceSelectedIndex++;
            CurrentPlaySentence = SentenceList[CurrentSentenceSelectedIndex];
            // Every sentence gets the same AudioUrl in LoadDetailInfo, so the URL is cleared first
            // to make the next assignment a real change.
            MediaPlayUrl = null;
            MediaPlayUrl = CurrentPlaySentence.SentencePlayUrl;
            media?.Play();
        }

        /// <summary>
        /// 媒体加载完成
        /// </summary>
        /// <param name="m"></param>
        public void MediaLoaded(MediaElement m)
        {
            media = m;
        }

        /// <summary>
        /// base.BackPageOperate runs only after playback and the timer have been stopped.
        /// </summary>
        protected override Task BackPageOperate()
        {
            // Stops playback and its timer before going back so neither outlives the page.
            media?.Stop();
            PlaySentenceKeepTimer(true);
            return base.BackPageOperate();
        }

        protected override Task OnInitialize()
        {
            return LoadingDataOperateInfo(LoadDetailInfo(), "加载中");
        }

        private void PlaySentenceKeepTimer(bool isPause = false)
        {
            // Pausing closes the audio and throws the timer away, so the next start creates a new
            // one.
            if (isPause)
            {
                CloseAudio();
                pTimer?.Stop();
                pTimer = null;
                return;
            }

            if (pTimer == null)
            {
                pTimer = CommonHelper.CreateTimeKeeping(delegate
                {
                    // If the media or the current sentence is gone, the timer stops itself instead
                    // of reading from them.
                    if (media == null || CurrentPlaySentence == null)
                    {
                        PlaySentenceKeepTimer(true);
                        return;
                    }

                    // Position is compared in milliseconds with the sentence end point; with an
                    // end point of 4200 and a position of 4250 the index moves from 0 to 1, and it
                    // never moves past the last sentence.
                    if (media.Position.TotalMilliseconds >= CurrentPlaySentence.SentenceEndPoint &&
                        CurrentSentenceSelectedIndex < SentenceList.Count - 1)
                    {
                        CurrentSentenceSelectedIndex = CurrentSentenceSelectedIndex + 1;
                        CurrentPlaySentence = SentenceList[CurrentSentenceSelectedIndex];
                    }
                }, 0.2);
            }
        }

        private void CloseAudio()
        {
            IsPlayAudio = false;
            MediaPlayUrl = null;
        }

        private async Task LoadDetailInfo()
        {
            CommentType = 33;
            var res = await DataHandle(() =>
                CourseService.ServiceInstance.GetRecordScoreDetailInfo(CategoryId, RecordId));
            if (res.Data != null)
            {
                // The rank window's book id is taken from CategoryId.
                bookId = CategoryId;
                chapterId = res.Data.ChapterId;
                HeadImage = res.Data.UserIcon;
                ChapterName = res.Data.ChapterName;
                PlayCount = res.Data.PlayNum;
                PraiseCount = res.Data.PraiseNum;
                Synthesis = res.Data.Point;
                // Each score uses one colour when it is 60 or more and the other when it is 59 or
                // less.
                SynthesisForeground = res.Data.Point > 59 ? "#FF00D47A" : "#FFFF3300";
                Accuracy = res.Data.Accuracy;
                AccuracyForeground = res.Data.Accuracy > 59 ? "#FF00D47A" : "#FFFF3300";
                Fluency = res.Data.Fluency;
                FluencyForeground = res.Data.Fluency > 59 ? "#FF00D47A" : "#FFFF3300";
                Integrity = res.Data.Integrity;
                IntegrityForeground = res.Data.Integrity > 59 ? "#FF00D47A" : "#FFFF3300";
                // Each sentence keeps its own start and end points but shares the one record audio
                // URL; a null sentence list from the service leaves SentenceList null, and
                // PlayStopAudio then does nothing.
                SentenceList = res.Data.SentenceList
                    ?.Select(p => new SentenceInfo
                        {SentenceEnglish = p.SentenceEnglish, SentencePlayUrl = res.Data.AudioUrl,SentenceStartPoint=p.SentenceStart,SentenceEndPoint=p.SentenceEnd })
                    .ToBindableCollection();
                var saveTime = await GetContentInfo<long>($"PraiseRecordTime_{RecordId}");
                // Same rule as on the rank page: liking is allowed when no time is saved or more
                // than a full day has passed since the saved like.
                IsCanPraiseRecord = saveTime == 0 || (DateTime.Now - saveTime.UnixTimeToDataTime()).TotalDays > 1;
            }
        }
    }
}
