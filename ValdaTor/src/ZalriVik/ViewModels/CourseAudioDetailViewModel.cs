/*
 * Runs a sentence-by-sentence listening dictation test for one article. MediaLoaded decrypts the
 * article's audio into a temp file, and LoadArticleStentenceList builds the dictatable sentences
 * and their playback windows from the locally stored chapter; SetSentenceTopic then plays them one
 * at a time. FillResultFinished records each answered sentence into dictateLogs and saves it under
 * fileName, so a reopened test resumes at the first unanswered sentence. After the last sentence,
 * NextSentenceClick totals the log into a report and submits it unless an earlier submission
 * succeeded; ViewScoreList reloads the server log for review, and SelectedSentenceInfo replays
 * single sentences from it. MediaPositionKeepTime owns the polling timer that pauses playback at
 * the end of the current window, and OnInitialize must run before MediaLoaded because it creates
 * senDictateList and fileName.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using Caliburn.Micro;
using QuaroDor;
using ValdaTor;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RalriRel;
using RalletraControl.Common;
using RalletraControl.DataBase;

namespace ZalriVik.ViewModels
{
    /// <summary>
    /// 听力课程详情
    /// </summary>
    public class CourseAudioDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// 媒体对象
        /// </summary>
        private MediaElement media;

        /// <summary>
        /// 课程句子听写集合
        /// </summary>
        private List<CourseSentenceDictateInfo> senDictateList;

        /// <summary>
        /// 听写日志
        /// </summary>
        private CourseLogsInfo dictateLogs;

        private List<CourseSentenceDictateLogWordInfo> wordDicList;

        /// <summary>
        /// 课程Id
        /// </summary>
        private int programId;

        /// <summary>
        /// 课程文件id
        /// </summary>
        private string fileName;

        /// <summary>
        /// 当前时间
        /// </summary>
        private DateTime dtCurrent;

        /// <summary>
        /// 媒体计时器
        /// </summary>
        private DispatcherTimer mediaTiemr;

        /// <summary>
        /// 开始评分的段落时间
        /// </summary>
        private double scoreSenETime;

        /// <summary>
        ///  文章
        /// </summary>
        public DefaultArticleItemInfoRes ArticleInfo { get; set; }

        /// <summary>
        /// 是否存在文字稿
        /// </summary>
        private bool isExistsTranscript;
        /// <summary>
        /// 是否存在文字稿
        /// </summary>
        public bool IsExistsTranscript
        {
            get
            {
                return isExistsTranscript;
            }
            set
            {
                Set(ref isExistsTranscript, value);
            }
        }

        /// <summary>
        /// 句子列表
        /// </summary>
        private BindableCollection<CourseSentenceDictateLogItemInfoEx> sentenceList;
        /// <summary>
        /// 句子列表
        /// </summary>
        public BindableCollection<CourseSentenceDictateLogItemInfoEx> SentenceList
        {
            get
            {
                return sentenceList;
            }
            set
            {
                Set(ref sentenceList, value);
            }
        }

        /// <summary>
        /// 是否显示成绩单
        /// </summary>
        private bool isShowScoreList;
        /// <summary>
        /// 是否显示成绩单
        /// </summary>
        public bool IsShowScoreList
        {
            get
            {
                return isShowScoreList;
            }
            set
            {
                Set(ref isShowScoreList, value);
            }
        }

        /// <summary>
        /// 课课豆
        /// </summary>
        private int solnoroBeans;
        /// <summary>
        /// 课课豆
        /// </summary>
        public int SolnoRoBeans
        {
            get
            {
                return solnoroBeans;
            }
            set
            {
                Set(ref solnoroBeans, value);
            }
        }

        /// <summary>
        /// 测试耗时
        /// </summary>
        private string elapsedTime;
        /// <summary>
        /// 测试耗时
        /// </summary>
        public string ElapsedTime
        {
            get
            {
                return elapsedTime;
            }
            set
            {
                Set(ref elapsedTime, value);
            }
        }

        /// <summary>
        /// 进度
        /// </summary>
        private double progressShowValue;
        /// <summary>
        /// 进度
        /// </summary>
        public double ProgressShowValue
        {
            get
            {
                return progressShowValue;
            }
            set
            {
                Set(ref progressShowValue, value);
            }
        }


        /// <summary>
        /// 听写正确率
        /// </summary>
        private int dictateAccuracyRate;
        /// <summary>
        /// 听写正确率
        /// </summary>
        public int DictateAccuracyRate
        {
            get
            {
                return dictateAccuracyRate;
            }
            set
            {
                Set(ref dictateAccuracyRate, value);
            }
        }

        /// <summary>
        /// 完成了测试
        /// </summary>
        private bool isFinishTest;
        /// <summary>
        /// 完成了测试
        /// </summary>
        public bool IsFinishTest
        {
            get
            {
                return isFinishTest;
            }
            set
            {
                Set(ref isFinishTest, value);
            }
        }

        /// <summary>
        /// 是否播放句子中
        /// </summary>
        private bool isPlayAudio;
        /// <summary>
        /// 是否播放句子中
        /// </summary>
        public bool IsPlayAudio
        {
            get
            {
                return isPlayAudio;
            }
            set
            {
                Set(ref isPlayAudio, value);
            }
        }

        /// <summary>
        /// 显示填写提示框
        /// </summary>
        private bool isShowFillDescPrompt;
        /// <summary>
        /// 显示填写提示框
        /// </summary>
        public bool IsShowFillDescPrompt
        {
            get
            {
                return isShowFillDescPrompt;
            }
            set
            {
                Set(ref isShowFillDescPrompt, value);
            }
        }

        /// <summary>
        /// 是否当前
        /// </summary>
        private bool isCurrent;
        /// <summary>
        /// 是否当前
        /// </summary>
        public bool IsCurrent
        {
            get
            {
                return isCurrent;
            }
            set
            {
                Set(ref isCurrent, value);
            }
        }


        /// <summary>
        /// 当前听写句子
        /// </summary>
        private CourseSentenceDictateInfo currentDictateSentence;
        /// <summary>
        /// 当前听写句子
        /// </summary>
        public CourseSentenceDictateInfo CurrentDictateSentence
        {
            get
            {
                return currentDictateSentence;
            }
            set
            {
                Set(ref currentDictateSentence, value);
            }
        }


        /// <summary>
        /// 当前听写索引
        /// </summary>
        private int currentDictateIndex;
        /// <summary>
        /// 当前听写索引
        /// </summary>
        public int CurrentDictateIndex
        {
            get
            {
                return currentDictateIndex;
            }
            set
            {
                Set(ref currentDictateIndex, value);
            }
        }

        /// <summary>
        /// 听写数量
        /// </summary>
        private int dictateCount;
        /// <summary>
        /// 听写数量
        /// </summary>
        public int DictateCount
        {
            // Set from senDictateList.Count after loading; 0 means the article has nothing to
            // dictate.
            get
            {
                return dictateCount;
            }
            set
            {
                Set(ref dictateCount, value);
            }
        }


        /// <summary>
        /// 标题
        /// </summary>
        private string titleText;
        /// <summary>
        /// 标题
        /// </summary>
        public string TitleText
        {
            get
            {
                return titleText;
            }
            set
            {
                Set(ref titleText, value);
            }
        }


        /// <summary>
        /// 下一步
        /// </summary>
        public async Task NextClick()
        {
            // Back goes through BackPageOperate, so from the score list this returns to the
            // report; otherwise it stops the timer and leaves the page.
            await BackPageOperate();
        }

        /// <summary>
        /// 再次测试
        /// </summary>
        /// <returns></returns>
        public async Task ReTestClick()
        {
            // The saved log is deleted first, so reloading the page starts from sentence one
            // instead of resuming or reopening the old report.
            await DeleteContentData(fileName);
            dictateLogs = null;
            // Clearing IsFinish and setting CurrentDictateSentence to null lets
            // SetSentenceTopic(true) restart at index 0.
            senDictateList.ForEach(s => s.IsFinish = false);
            IsFinishTest = false;
            TitleText = "听力训练测试";
            CurrentDictateIndex = 0;
            CurrentDictateSentence = null;
            // This restarts the clock that FillResultFinished uses to time the first sentence.
            dtCurrent = DateTime.Now;
            await SetSentenceTopic(true);
        }

        /// <summary>
        /// 选中句子
        /// </summary>
        /// <param name="info"></param>
        public void SelectedSentenceInfo(CourseSentenceDictateLogItemInfoEx info)
        {
            if (info != null)
            {
                // Any running playback is paused and the timer dropped before the chosen sentence
                // starts.
                MediaPositionKeepTime(true);
                SentenceList.ForEach(p => p.SentenceBackground = "Transparent");
                info.SentenceBackground = "#FFFFE0C9";
                // Review rows are matched back to the playback sentences by their English text,
                // and the matching sentence supplies the start and end times to play.
                var currentDictate = senDictateList.SingleOrDefault(p => p.SentenceEnglish == info.LogInfo.SentenceEn);
                if (currentDictate != null)
                {
                    // The timer checks scoreSenETime while the score list is shown; a value of 0,
                    // as the last sentence has, means play to the end of the audio.
                    scoreSenETime = currentDictate.SenEndTime;
                    media.Play();
                    media.Position = TimeSpan.FromMilliseconds(currentDictate.SenStartTime);
                    // The timer is started last; MediaPositionKeepTime(false) leaves an existing
                    // timer alone, which is why the close call above drops it first.
                    MediaPositionKeepTime(false);
                }
            }
        }

        /// <summary>
        /// 听写原文加载
        /// </summary>
        /// <param name="tb"></param>
        /// <param name="info"></param>
        public void SentenceEnLoaded(TextBlock tb, CourseSentenceDictateLogItemInfoEx info)
        {
            if (tb != null && info != null)
            {
                // The sentence is split the same way as in LoadArticleStentenceList, and each
                // token becomes its own Run followed by a space.
                var words = CommonHelper.ReplaceAssignFormatString(info.LogInfo.SentenceEn).Split(" ", StringSplitOptions.RemoveEmptyEntries);
                words.ForEach(p =>
                {
                    // A token with no entry yields a default KeyValuePair whose Key is null, so it
                    // keeps the default color; a repeated word always takes the result of its
                    // first entry.
                    var matchResult = info.WordList.FirstOrDefault(w => w.Key == p);
                    var run = new Run { Text = p + " " };
                    if (!string.IsNullOrEmpty(matchResult.Key))
                    {
                        // Correct words get the green color and wrong ones the red.
                        run.Foreground = new SolidColorBrush(CommonExtension.StringToHexStringToColor(matchResult.Value ? "#FF00D47A" : "#FFFF3300"));
                    }
                    tb.Inlines.Add(run);
                });
            }
        }

        /// <summary>
        /// 查看成绩单
        /// </summary>
        /// <returns></returns>
        public async Task ViewScoreList()
        {
            // IsShowScoreList is set first so BackPageOperate and the playback timer switch to
            // their review behavior.
            IsShowScoreList = true;
            LoadingOperate("加载中");
            var score = 0;
            // 3 is the same course type that FillResultFinished writes into new logs.
            var recordResult = await DataHandle<CourseSentenceDictateLogInfo>(() => CourseService.ServiceInstance.GetCourseExerciseLogInfo(ArticleInfo.ArticleId, 3), true);
            if (recordResult.Data != null)
            {
                score = recordResult.Data.SentenceScore;
                // Each word passes when Score != 0, matching the 0 or 100 that FillResultFinished
                // writes; a sentence scoring 0 is flagged as all wrong.
                SentenceList = recordResult.Data.SentenceList?.Select(p => new CourseSentenceDictateLogItemInfoEx
                {
                    LogInfo = p,
                    WordList = p.WordResultList.Select(w => new KeyValuePair<string, bool>(w.Word, w.Score != 0)).ToList(),
                    SenIsAllError = p.Score == 0,
                    SentenceBackground = "Transparent"
                })
                    .ToBindableCollection();
            }
            // When no log comes back, the title shows a score of 0 and SentenceList keeps whatever
            // it held.
            TitleText = $"听写成绩单(得分 {score}分)";
            // With ?., a null list compares as false, which hides the transcript.
            IsExistsTranscript = SentenceList?.Count > 0;
            LoadingOperate();
        }

        /// <summary>
        /// 下一个句子
        /// </summary>
        /// <returns></returns>
        public async Task NextSentenceClick()
        {
            // Past the last sentence and the one on screen (if any) was submitted, so the log is
            // complete; the report is built from it.
            if (CurrentDictateIndex >= senDictateList.Count && CurrentDictateSentence?.IsFinish != false)
            {
                MediaPositionKeepTime(true);
                TitleText = "测试报告";
                IsFinishTest = true;
                // 统计日志记录
                var sentenceList = dictateLogs.LogInfo.SentenceList;
                dictateLogs.LogInfo.SentenceWordCorrectNum = sentenceList.Sum(p => p.CorrectNum);
                dictateLogs.LogInfo.SentenceWordNum = sentenceList.Sum(p => p.WordResultList.Count);
                // The test score is correct words over all logged words, truncated: 17 correct of
                // 20 gives 85.
                dictateLogs.LogInfo.SentenceScore = (int)((double)dictateLogs.LogInfo.SentenceWordCorrectNum / (double)dictateLogs.LogInfo.SentenceWordNum * 100);
                // EndTime of each sentence is the milliseconds spent on it, so 40000 + 85000 ms
                // gives 125 seconds.
                dictateLogs.LogInfo.SentenceSeconds = (int)TimeSpan.FromMilliseconds((double)sentenceList.Sum(p => p.EndTime)).TotalSeconds;
                DictateAccuracyRate = dictateLogs.LogInfo.SentenceScore;
                var ts = TimeSpan.FromSeconds(dictateLogs.LogInfo.SentenceSeconds);
                // Only Minutes and Seconds are shown, so 125 seconds reads 2' 5".
                ElapsedTime = $"{ts.Minutes}' {ts.Seconds}\"";
                // IsRequestLog keeps a submitted log from being sent again when the report is
                // reopened from the saved log.
                if (!dictateLogs.IsRequestLog)
                {
                    var answerResult = await CourseService.ServiceInstance.SetCourseExerciseLogOperate(dictateLogs.LogInfo);
                    // On -1 the log stays unsubmitted and is not saved here, so it is sent again
                    // the next time the report is reached.
                    if (answerResult == -1)
                    {
                        // 课课豆设为0
                        answerResult = 0;
                    }
                    else
                    {
                        // After a successful submit, the returned beans and the submitted flag are
                        // saved locally with the log.
                        dictateLogs.IsRequestLog = true;
                        dictateLogs.Beans = answerResult;
                        await SaveContentInfo(dictateLogs, fileName);
                    }
                }
                // The beans come from the log, so a resumed finished test shows the beans it
                // earned earlier.
                SolnoRoBeans = dictateLogs.Beans;
            }
            else
            {
                // SetSentenceTopic(false) advances only when the current sentence has been
                // submitted; otherwise this click does nothing.
                await SetSentenceTopic(false);
            }
        }

        /// <summary>
        /// 播放录音内容
        /// </summary>
        public void PlayVoiceContent()
        {
            // Play is called before Position moves to the sentence start; the timer started below
            // pauses playback at SenEndTime.
            media.Play();
            media.Position = TimeSpan.FromMilliseconds(CurrentDictateSentence.SenStartTime);
            IsPlayAudio = true;
            MediaPositionKeepTime(false);
        }

        /// <summary>
        /// 填写提示点击
        /// </summary>
        /// <param name="args"></param>
        public void FillPromptClick(SolnoroBaseEventArgs args)
        {
            if (!string.IsNullOrEmpty(args.StringValue))
            {
                // This marks the first word in the current sentence with that text as hinted, and
                // FillResultFinished then counts it as wrong even if it was typed correctly.
                var dictateWord = CurrentDictateSentence.WordList?.FirstOrDefault(p => p.Word == args.StringValue);
                if (dictateWord != null)
                {
                    dictateWord.IsUseWordPrompt = true;
                }
            }
        }

        /// <summary>
        /// 填写提示关闭
        /// </summary>
        public void FillDescCloseClick()
        {
            IsShowFillDescPrompt = false;
        }

        /// <summary>
        /// 填写提示点击
        /// </summary>
        public void FillDescClick()
        {
            IsShowFillDescPrompt = true;
        }

        /// <summary>
        /// 填写完成
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public async Task FillResultFinished(FillResultEventArgs args)
        {
            // An empty or missing result list records nothing and leaves the sentence unfinished,
            // so Next cannot advance past it.
            if (args?.ResultList?.Count > 0)
            {
                // 初始化听写日志
                if (dictateLogs?.LogInfo == null)
                {
                    dictateLogs = new CourseLogsInfo
                    {
                        IsRequestLog = false,
                        LogInfo = new CourseSentenceDictateLogInfo
                        {
                            CourseId = programId,
                            CourseArticleId = ArticleInfo.ArticleId,
                            CourseType = 3
                        }
                    };
                }
                if (dictateLogs.LogInfo.SentenceList == null || dictateLogs.LogInfo.SentenceList.Count <= 0)
                {
                    dictateLogs.LogInfo.SentenceList = new List<CourseSentenceDictateLogItemInfo>();
                }
                // 记录句子情况 结束时间
                var currentTime = DateTime.Now;
                // Time on this sentence runs from the previous submission, or from load or retest;
                // the clock then moves to now for the next sentence.
                var totalMileSec = (currentTime - dtCurrent).TotalMilliseconds;
                dtCurrent = currentTime;
                var tmpWordList = new List<(string word, string fillDesc, bool correct)>();
                args.ResultList.ForEach(item =>
                {
                    var matchWord = CurrentDictateSentence.WordList.FirstOrDefault(p => p.Word == item.word);
                    // A hinted word is stored as incorrect whatever the control reported, and a
                    // word repeated in the sentence uses the hint flag of its first occurrence.
                    tmpWordList.Add((item.word, item.fillDesc, matchWord?.IsUseWordPrompt == true ? false : item.correct));
                });
                var sentenceCorrectNum = tmpWordList.Count(p => p.correct);
                var sentenceWordNum = tmpWordList.Count;
                // CurrentDictateIndex was already incremented when this sentence was shown, so
                // index - 1 is the sentence being answered and RowNum is zero-based; the sentence
                // score is its share of correct words, e.g. 3 of 4 gives 75.
                dictateLogs.LogInfo.SentenceList.Add(new CourseSentenceDictateLogItemInfo
                {
                    SentenceEn = senDictateList[CurrentDictateIndex - 1].SentenceEnglish,
                    SentenceCn = senDictateList[CurrentDictateIndex - 1].SentenceChinese,
                    StartTime = CurrentDictateIndex == 1 ? 0 : totalMileSec,
                    EndTime = totalMileSec,
                    RowNum = CurrentDictateIndex - 1,
                    CorrectNum = sentenceCorrectNum,
                    Score = (int)((double)sentenceCorrectNum / (double)sentenceWordNum * 100),
                    WordResultList = tmpWordList.Select(p => new CourseSentenceDictateLogWordInfo
                    {
                        Word = p.word,
                        IsJoin = true,
                        Score = p.correct ? 100 : 0,
                        StartPos = senDictateList[CurrentDictateIndex - 1].SentenceEnglish.IndexOf(p.word),
                        EndPos = senDictateList[CurrentDictateIndex - 1].SentenceEnglish.IndexOf(p.word) + p.word.Length
                    })?.ToList()
                });
                // The log is saved before IsFinish is set, so a reopened test resumes after this
                // sentence.
                await SaveContentInfo(dictateLogs, fileName);
                CurrentDictateSentence.IsFinish = true;
            }
        }

        /// <summary>
        /// 媒体加载完成
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        public async Task MediaLoaded(MediaElement m)
        {
            // The MediaElement comes from the view; a null one skips loading and leaves the
            // loading indicator up.
            media = m;
            if (media != null)
            {
                var soundFile = Path.Combine(AppConfigDataInfo.DownloadDirectory, "Audio", $"{ArticleInfo.ArticleId}.mp3");
                var tPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", $"t{ArticleInfo.ArticleId}.mp3");
                // The downloaded audio is decrypted into a per-article file under Temp, and that
                // copy is what the media plays.
                await Common.DecryptFile(soundFile, tPath);
                media.Source = new Uri(tPath);
                await LoadArticleStentenceList();
                if (DictateCount > 0)
                {
                    // When the saved log already covers every sentence, the page goes straight to
                    // the report; otherwise playback starts at the first unanswered sentence.
                    if (CurrentDictateIndex >= DictateCount)
                    {
                        await NextSentenceClick();
                    }
                    else
                    {
                        await SetSentenceTopic(true);
                    }
                }
                LoadingOperate();
            }
        }

        /// <summary>
        /// 读取课程句子列表
        /// </summary>
        /// <returns></returns>
        private async Task LoadArticleStentenceList()
        {
            if (ArticleInfo != null)
            {
                // 读取文章内容
                var resultArticle = await UserDBContext.Instance.GetEntityByWhere<UserAritcleTable>(p => p.ArticleId == ArticleInfo.ArticleId);
                if (resultArticle != null)
                {
                    // The stored article text is converted into the chapter structure that holds
                    // each sentence's English, Chinese and timing.
                    var chapter = this.ConvertToObject<ChapterDataInfo>(resultArticle.AritcleContent, true, true);
                    for (var i = 0; i < (chapter.ContentList?.Count ?? 0); i++)
                    {
                        var sentenceEn = chapter.ContentList[i].SentenceEnglish;
                        var sentenceCh = chapter.ContentList[i].SentenceChinese;
                        // 排除单字句子听写
                        var words = CommonHelper.ReplaceAssignFormatString(sentenceEn).Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                        // Only sentences with more than three tokens and at least one word passing
                        // ValidateWord are dictated, so senDictateList indices can differ from
                        // chapter indices.
                        if (words.Count() > 3)
                        {
                            var result = words.Where(w => w.ValidateWord())?.Count() > 0;
                            if (result)
                            {
                                // A later sentence without a start point gets one parsed from
                                // SentenceStartTime, with the part after the dot left-padded to
                                // three digits, so .5 becomes .005.
                                if (i > 0 && chapter.ContentList[i].SentenceStartPoint <= 0)
                                {
                                    // 开始时间点为0 提前400毫秒 补0
                                    var tSpans = chapter.ContentList[i].SentenceStartTime.Split('.');
                                    tSpans[1] = tSpans[1].PadLeft(3, '0');
                                    chapter.ContentList[i].SentenceStartTime = string.Join(".", tSpans);
                                    chapter.ContentList[i].SentenceStartPoint = string.IsNullOrEmpty(chapter.ContentList[i].SentenceStartTime) ?
                                        0 : CommonExtension.ConvertMinSecMilTimeString(chapter.ContentList[i].SentenceStartTime).TotalMilliseconds;
                                }
                                // Every token is kept with its position, but only words passing
                                // ValidateWord are flagged for dictation and joined into
                                // DictateWordText.
                                senDictateList.Add(new CourseSentenceDictateInfo()
                                {
                                    WordList = words.Select((w, index) => new SentenceDictateWordInfo { WordNo = index, Word = w, IsSenDictate = w.ValidateWord() }).ToBindableCollection(),
                                    DictateWordText = string.Join(" ", words.Where(w => w.ValidateWord())),
                                    SenStartTime = i == 0 ? chapter.ContentList[i].SentenceStartPoint : chapter.ContentList[i].SentenceStartPoint + 401,
                                    SenEndTime = i < chapter.ContentList.Count - 1 ? chapter.ContentList[i + 1].SentenceStartPoint + 400 : 0,
                                    SentenceEnglish = sentenceEn,
                                    SentenceChinese = sentenceCh
                                });
                            }
                        }
                    }
                    programId = chapter.ProgramId;
                    DictateCount = senDictateList.Count;
                    if (DictateCount > 0)
                    {
                        // 课程日志
                        dictateLogs = await GetContentInfo<CourseLogsInfo>(fileName);
                        // The test resumes at the number of sentences already in the saved log;
                        // with no log or no list it starts at 0.
                        CurrentDictateIndex = dictateLogs?.LogInfo == null || dictateLogs.LogInfo.SentenceList == null ? 0 : dictateLogs.LogInfo.SentenceList.Count;
                        // dtCurrent is left unset for an already complete test, because that test
                        // goes straight to the report.
                        if (CurrentDictateIndex < DictateCount)
                        {
                            // 当前时间
                            dtCurrent = DateTime.Now;
                        }
                    }
                    else
                    {
                        // With nothing to dictate, the page shows a notice and navigates back.
                        NotifyInfo("本课句子不适合听写练习,请更换一篇", true);
                        await BackPageOperate();
                    }
                }
            }
        }

        protected override async Task BackPageOperate()
        {
            // In review mode, Back only stops playback, closes the score list and returns to the
            // report view.
            if (IsShowScoreList)
            {
                MediaPositionKeepTime(true);
                TitleText = "测试报告";
                IsShowScoreList = false;
            }
            else
            {
                // Leaving the page stops the timer so its callback no longer touches the media.
                mediaTiemr?.Stop();
                mediaTiemr = null;
                await base.BackPageOperate();
            }
        }

        protected override Task OnInitialize()
        {
            TitleText = "听力训练测试";
            senDictateList = new List<CourseSentenceDictateInfo>();
            // fileName keys this article's saved log, so ArticleInfo must be set before
            // initialization.
            fileName = $"{ArticleInfo.ArticleId}log";
            // The loading indicator opened here is closed at the end of MediaLoaded.
            LoadingOperate("加载中");
            return base.OnInitialize();
        }

        /// <summary>
        /// With isClose true this pauses the audio and discards the timer; with false it starts a
        /// polling timer only if none exists, so repeated plays reuse the running one.
        /// </summary>
        private void MediaPositionKeepTime(bool isClose = false)
        {
            if (isClose)
            {
                media.Pause();
                IsPlayAudio = false;
                mediaTiemr?.Stop();
                mediaTiemr = null;
                // In review mode, the highlighted row is cleared when playback stops.
                if (IsShowScoreList)
                {
                    SentenceList?.ForEach(p => p.SentenceBackground = "Transparent");
                }
            }
            else if (mediaTiemr == null)
            {
                // CreateTimeKeeping gets 0.2 as its interval argument; each tick compares the
                // media position with the end of the current window and closes playback once it is
                // reached.
                mediaTiemr = CommonHelper.CreateTimeKeeping(() =>
                {
                    // With no explicit end time the full duration is needed, so ticks do nothing
                    // until the media reports it.
                    if (!media.NaturalDuration.HasTimeSpan && (IsShowScoreList ? scoreSenETime : CurrentDictateSentence.SenEndTime) <= 0) { return; }
                    var endMilSec = 0d;
                    if (IsShowScoreList)
                    {
                        // The end is the review sentence's end in score mode and the dictation
                        // sentence's end otherwise; 0 in either case falls back to the full
                        // duration.
                        endMilSec = scoreSenETime <= 0 ? media.NaturalDuration.TimeSpan.TotalMilliseconds : scoreSenETime;
                    }
                    else
                    {
                        endMilSec = CurrentDictateSentence.SenEndTime <= 0 ? media.NaturalDuration.TimeSpan.TotalMilliseconds : CurrentDictateSentence.SenEndTime;
                    }
                    if (media.Position.TotalMilliseconds >= endMilSec)
                    {
                        MediaPositionKeepTime(true);
                    }
                }, 0.2, false);
            }
        }

        /// <summary>
        /// 设置下一个句子
        /// </summary>
        /// <returns></returns>
        private async Task SetSentenceTopic(bool isInit)
        {
            // isInit forces a sentence to be shown; otherwise the current one must already be
            // finished.
            if (isInit || CurrentDictateSentence?.IsFinish == true)
            {
                MediaPositionKeepTime(true);
                // CurrentDictateIndex indexes the sentence to show and is incremented afterwards,
                // so it then equals the one-based position of the current sentence.
                CurrentDictateSentence = senDictateList[CurrentDictateIndex];
                // IsCurrent is set to false and then to true so it goes through a change even when
                // it was already true.
                IsCurrent = false;
                IsCurrent = true;
                // Playback starts after a 200 ms pause.
                await Task.Delay(200);
                PlayVoiceContent();
                CurrentDictateIndex++;
            }
        }
    }
}
