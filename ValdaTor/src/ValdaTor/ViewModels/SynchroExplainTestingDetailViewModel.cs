/*
 * Runs one chapter's test as a Caliburn.Micro view model. OnInitialize fetches the chapter's
 * Chinese or maths topics from the course service, reads the cached test logs, picks or creates
 * the log for this ProgramId and ChapterId, builds TopicList, and resumes at the index equal to
 * the number of results already logged. The log object testingExamCurrent is the shared state:
 * SetTopicLogInfo appends results to it, QuitSave stores it, and TestingFinished hands it to
 * ScoreAndUpload, which scores it, uploads it if not yet uploaded, and stores it. Maths topic
 * details and LaTeX images are filled in a topic or two ahead of the current one, while Chinese
 * topics are built in full up front. BackPageOperate, CloseShow, NextTesting, RePracite and
 * SelectedTopicNo move between the quit prompt, the result panel, the report page and a fresh
 * attempt.
 */
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using RalletraControl;
using RalletraControl.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ValdaTor.ViewModels
{
    public class SynchroExplainTestingDetailViewModel : ViewModelBase
    {
        #region 属性
        /// <summary>
        /// Maths topics from the service. TopicList is projected from this list in order, so
        /// SetTopicInfo and SetTopicLogInfo read mathsExamList[i] for TopicList[i].
        /// </summary>
        List<MathsTestingTopicInfo> mathsExamList;
        /// <summary>
        /// Chinese topics from the service. TopicList is built from it in the same order, one item
        /// per topic.
        /// </summary>
        List<ChineseTestingTopicInfo> chsExamList;
        /// <summary>
        /// Every cached test log whose key starts with this course type's log prefix, as read by
        /// LoadTestTopicDetailInfo. SetTestingExamLog picks or adds the entry for this chapter.
        /// </summary>
        List<SynchroExplainTestingExamLogItemInfo> testingExamLogList;
        /// <summary>
        /// The log for this ProgramId and ChapterId, shared by the answer, quit, score and upload
        /// steps. Its TestResultList gets at most one added entry per question id, and its count
        /// decides where a resumed test starts.
        /// </summary>
        SynchroExplainTestingExamLogItemInfo testingExamCurrent;
        bool isShowQuitPrompt;
        string nextTitle;
        string rePraceTitle;
        BindableCollection<TestingTopicResultInfo> topicResultList;
        string headerDesc;
        int testingScore;
        bool isShowResult;
        int useTime;
        int topicCurrentIndex;
        BindableCollection<TestingTopicInfo> topicList;
        string chapterName;
        /// <summary>
        /// 章节Id
        /// </summary>
        public int ChapterId { get; set; }
        /// <summary>
        /// 课程Id
        /// </summary>
        public int ProgramId { get; set; }
        /// <summary>
        /// 章节标题
        /// </summary>
        public string ChapterTitle { get; set; }
        /// <summary>
        /// 课程类型
        /// </summary>
        public int CourseType { get; set; }
        /// <summary>
        /// 科目类型
        /// </summary>
        public int SubjectType { get; set; }
        /// <summary>
        /// 显示退出提示
        /// </summary>
        public bool IsShowQuitPrompt
        {
            set { Set(ref isShowQuitPrompt, value); }
            get => isShowQuitPrompt;
        }
        /// <summary>
        /// 下一步
        /// </summary>
        public string NextTitle
        {
            set { Set(ref nextTitle, value); }
            get => nextTitle;
        }
        /// <summary>
        /// 重测
        /// </summary>
        public string RePraceTitle
        {
            set { Set(ref rePraceTitle, value); }
            get => rePraceTitle;
        }
        /// <summary>
        /// 题目结果列表
        /// </summary>
        public BindableCollection<TestingTopicResultInfo> TopicResultList
        {
            set { Set(ref topicResultList, value); }
            get => topicResultList;
        }
        /// <summary>
        /// 头部描述
        /// </summary>
        public string HeaderDesc
        {
            set { Set(ref headerDesc, value); }
            get => headerDesc;
        }
        /// <summary>
        /// 测试得分
        /// </summary>
        public int TestingScore
        {
            set { Set(ref testingScore, value); }
            get => testingScore;
        }
        /// <summary>
        /// 显示结果
        /// </summary>
        public bool IsShowResult
        {
            set { Set(ref isShowResult, value); }
            get => isShowResult;
        }
        /// <summary>
        /// 用户花费时长
        /// </summary>
        public int UseTime
        {
            set { Set(ref useTime, value); }
            get => useTime;
        }
        /// <summary>
        /// 当前题目索引
        /// </summary>
        public int TopicCurrentIndex
        {
            set { Set(ref topicCurrentIndex, value); }
            get => topicCurrentIndex;
        }
        /// <summary>
        /// 题目列表
        /// </summary>
        public BindableCollection<TestingTopicInfo> TopicList
        {
            set { Set(ref topicList, value); }
            get => topicList;
        }
        /// <summary>
        /// 章节名称
        /// </summary>
        public string ChapterName
        {
            set { Set(ref chapterName, value); }
            get => chapterName;
        }
        #endregion

        /// <summary>
        /// Start of the time measured for the current topic. It is set when the view model is
        /// created and reset each time SetTopicLogInfo logs a new result, so each logged UsedTime
        /// is the seconds since the previous log or since creation.
        /// </summary>
        DateTime dtStart = DateTime.Now;

        /// <summary>
        /// 退出并保存记录
        /// </summary>
        public async Task QuitSave()
        {
            //记录当前题目信息
            if (TopicList?.Count > 0 && TopicCurrentIndex > -1)
            {
                // An answered current topic is logged through SetTopicLogInfo, which adds a result
                // only when none exists yet for its id.
                if (TopicList[TopicCurrentIndex].IsAnswerTopic)
                {
                    SetTopicLogInfo();
                }
                else if (testingExamCurrent.TestResultList.SingleOrDefault(p => p.QuestionId == TopicList[TopicCurrentIndex].TopicId) != null)
                {
                    // The current topic is unanswered but already has a logged result. That entry
                    // is looked up by the current topic's id and removed.
                    testingExamCurrent.TestResultList.Remove(testingExamCurrent.TestResultList.SingleOrDefault(p => p.QuestionId == TopicList[TopicCurrentIndex].TopicId));
                }
                //保存日志
                string logStr = $"LogSynchroExplainTesting{(CourseType == (int)CurriculumType.FocusClass ? "Raise" : "")}Exam_{ProgramId}{ChapterId}";
                // The key is the prefix, "Raise" for focus-class courses, "Exam_", then ProgramId
                // and ChapterId written back to back. For example, ProgramId 12 and ChapterId 3
                // give "LogSynchroExplainTestingExam_123". ScoreAndUpload and RePracite use the
                // same key.
                await SaveContentInfo(testingExamCurrent, logStr);
            }
            // Runs even when TopicList is empty, so the page can be left without saving. With the
            // quit prompt already shown and the exam unfinished, BackPageOperate goes straight on
            // to the base navigation.
            await BackPageOperate();
        }

        /// <summary>
        /// 关闭提示
        /// </summary>
        public void CloseShow()
        {
            // Hides the quit prompt; BackPageOperate also calls this before leaving.
            IsShowQuitPrompt = false;
        }

        /// <summary>
        /// 下一步
        /// </summary>
        /// <returns></returns>
        public async Task NextTesting()
        {
            // NextTitle is set by ScoreAndUpload. A score below 70 gives the review-video title,
            // which goes back to the previous page; 70 or more gives the course-report title.
            if (NextTitle == "回顾视频")
            {
                await BackPageOperate();
            }
            else if (NextTitle == "课程报告")
            {
                // Opens the chapter report in a new window, maximized when the window hosting
                // CurrentView is wider than 920 units; for example, 1024 maximizes and 900 does
                // not.
                await NavigationToWindow(new OtherContentViewModel
                {
                    ShowViewModel = new SynchroExplainTestingReportViewModel
                    {
                        ChapterId = ChapterId,
                        ProgramId = ProgramId,
                        ChapterName = ChapterName,
                        IsNewWindow = true
                    },
                    IsMaximize = (Window.GetWindow(CurrentView) as FrameworkElement).ActualWidth > 920
                }, true);
            }
        }

        /// <summary>
        /// 重新练习
        /// </summary>
        /// <returns></returns>
        public async Task RePracite()
        {
            //删除测试日志
            await DeleteContentData($"LogSynchroExplainTesting{(CourseType == (int)CurriculumType.FocusClass ? "Raise" : "")}Exam_{ProgramId}{ChapterId}");
            //清空题目列表
            TopicList?.Clear();
            // If the stored log is gone after the delete, the reload finds no entry for this
            // chapter. SetTestingExamLog then makes a new log with an empty result list, and the
            // test restarts at index 0.
            IsShowResult = false;
            //重新加载题目详情
            LoadingOperate("加载中");
            await Task.Delay(100);
            // Reuses the initial load path: it fetches topics, rereads the logs and rebuilds
            // TopicList. If the fetch returns no topics, the earlier topic list field is kept.
            await LoadTestTopicDetailInfo();
            LoadingOperate("");
        }

        /// <summary>
        /// 选择当前题目索引
        /// </summary>
        public async void SelectedTopicNo(SolnoroBaseEventArgs args)
        {
            // A null argument does nothing.
            if (args != null)
            {
                IsShowResult = false;
                await Task.Delay(100);
                // Going through -1 makes the index change twice, so picking the topic that is
                // already current still produces a change of TopicCurrentIndex; for example, at
                // index 4, choosing 4 gives 4, then -1, then 4.
                TopicCurrentIndex = -1;
                TopicCurrentIndex = args.IntValue;
            }
        }

        /// <summary>
        /// 测试完成
        /// </summary>
        /// <returns></returns>
        public async Task TestingFinished()
        {
            // Also called from SetTestingTopicList and SetChineseTestingTopicList when the log
            // already covers every topic. It shows the result panel and marks each topic finished
            // before scoring.
            IsShowResult = true;
            TopicList?.ForEach(p =>
            {
                p.IsFinishTopic = true;
            });
            LoadingOperate("计算中");
            await ScoreAndUpload();
            LoadingOperate("");
        }

        /// <summary>
        /// 计算加权得分、显示结果，上传成绩(只传一次)并保存考试信息
        /// </summary>
        /// <returns></returns>
        public async Task ScoreAndUpload()
        {
            // The score weights each result by its sub-count: actual is the sum of point ×
            // sub-count, and total is 100 × the sum of sub-counts. With results (100, 2) and (50,
            // 1), actual is 250 and total is 300, so the value is 83.33 before ChinaRound with 0
            // digits and the int cast.
            double actualScore = testingExamCurrent.TestResultList.Sum(p => p.QuestionPoint * p.QuestionSubCount);
            double totalScore = testingExamCurrent.TestResultList.Sum(p => p.QuestionSubCount * 100);
            TestingScore = (int)CommonExtension.ChinaRound((actualScore / totalScore) * 100, 0);
            // 70 is the pass mark here. It picks both the header text and, below, which NextTitle
            // NextTesting acts on.
            HeaderDesc = TestingScore >= 70 ? $"恭喜您完成本次课程的强化习题" : $"很遗憾，您没有通过本课程的测试";
            // Result rows follow TestResultList order, which is the order topics were logged,
            // numbered from 1. A row is correct only when its point is 100 or more.
            TopicResultList = testingExamCurrent.TestResultList?.Select((r, i) => new TestingTopicResultInfo
            {
                TopicNo = i + 1,
                TopicId = r.QuestionId,
                IsCorrect = r.QuestionPoint >= 100
            }).ToBindableCollection();
            RePraceTitle = "重新练习";
            NextTitle = TestingScore >= 70 ? "课程报告" : "回顾视频";
            // The score, time stamp and finished flag are set on the log before the upload check,
            // so they are part of what is uploaded and saved.
            testingExamCurrent.Point = TestingScore;
            testingExamCurrent.Timestamp = DateTime.Now.DateTimeToUnixTime(true);
            testingExamCurrent.IsFinishExam = true;
            #region 上传考试成绩
            //无需上传记录
            if (testingExamCurrent.IsFinishExam && testingExamCurrent.IsUpScore)
            {
                // IsFinishExam was just set, so this test comes down to IsUpScore. Once an upload
                // has succeeded, later calls return here and skip the event and the save below.
                return;
            }
            //上传记录
            if ((await DataHandle(() =>
                RaldaVel.CourseService.ServiceInstance.SetSynchroExplainTestingDataInfo(new List<SynchroExplainTestingExamLogItemInfo>
                {
                    new SynchroExplainTestingExamLogItemInfo
                    {
                        ChapterId = testingExamCurrent.ChapterId,
                        ProgramId = testingExamCurrent.ProgramId,
                        Point = testingExamCurrent.Point,
                        Timestamp = testingExamCurrent.Timestamp,
                        UsedTime = testingExamCurrent.UsedTime,
                        TestResultList = SubjectType == (int)KnowledgeType.CHINESE ? testingExamCurrent.TestResultList.Where(r => !new int[] { 1, 16, 17 }.Contains(r.QuestionType)).ToList() : testingExamCurrent.TestResultList
                    }
                }), true))?.Data?.Count > 0)
            {
                testingExamCurrent.IsUpScore = true;
            }
            #endregion
            // Publishes the subject flags and score on the UI thread whether or not the upload
            // succeeded. It then stores the log under the same key QuitSave uses, now with
            // IsFinishExam and possibly IsUpScore set.
            await EventAggregator.PublishOnUIThreadAsync(new SynchroExplainTestInfoTran
            {
                IsMaths = SubjectType == (int)KnowledgeType.MATHS,
                IsChinese = SubjectType == (int)KnowledgeType.CHINESE,
                SyncTestingScore = TestingScore
            });
            //保存考试信息
            await SaveContentInfo(testingExamCurrent, $"LogSynchroExplainTesting{(CourseType == (int)CurriculumType.FocusClass ? "Raise" : "")}Exam_{ProgramId}{ChapterId}");
        }

        /// <summary>
        /// 设置记录题目日志信息
        /// </summary>
        public override void SetTopicLogInfo()
        {
            // Needs a non-empty TopicList and a current index of 0 or more, so the -1 that
            // SelectedTopicNo passes through makes this a no-op.
            if (TopicList?.Count > 0 && TopicCurrentIndex > -1)
            {
                // The topic is marked finished even when it was already logged.
                TopicList[TopicCurrentIndex].IsFinishTopic = true;
                //记录日志
                if (testingExamCurrent.TestResultList?.SingleOrDefault(p => p.QuestionId == TopicList[TopicCurrentIndex]?.TopicId) == null)
                {
                    // Whole seconds since dtStart, truncated; for example, 95.8 s logs 95.
                    int usedTime = (int)(DateTime.Now - dtStart).TotalSeconds;
                    // The answer string is split into AnswerList with empty parts dropped. Maths
                    // splits by spaces ("3 5" gives 3 and 5); Chinese splits by '|' for type 14
                    // and by spaces otherwise. A null answer, or any other subject, gives an empty
                    // list.
                    testingExamCurrent.TestResultList.Add(new SynchroExplainTestingExamLogTestInfo
                    {
                        QuestionId = TopicList[TopicCurrentIndex].TopicId,
                        QuestionType = TopicList[TopicCurrentIndex].TopicType,
                        QuestionPoint = TopicList[TopicCurrentIndex].TopicScore,
                        KnowledgeId = TopicList[TopicCurrentIndex].TopicCategoryId,
                        QuestionSubCount = TopicList[TopicCurrentIndex].TopicSubNum,
                        UsedTime = usedTime,
                        AnswerList = SubjectType switch
                        {
                            (int)KnowledgeType.MATHS => new List<string>(TopicList[TopicCurrentIndex].MyTopicAnswer?.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries) ?? new string[] { }),
                            (int)KnowledgeType.CHINESE => new List<string>(TopicList[TopicCurrentIndex].MyTopicAnswer?.Split(new string[] { TopicList[TopicCurrentIndex].TopicType == 14 ? "|" : " " }, StringSplitOptions.RemoveEmptyEntries) ?? new string[] { }),
                            _ => new List<string>()
                        }
                    });
                    // The exam total grows only with newly logged topics, and dtStart restarts so
                    // the next topic's time begins now.
                    testingExamCurrent.UsedTime += usedTime;
                    //重置开始时间
                    dtStart = DateTime.Now;
                }
                //初始化下两题题目详情
                if (SubjectType == (int)KnowledgeType.MATHS)
                {
                    // For maths, LaTeX images of the topic two ahead are converted and the next
                    // topic's details filled in, each only when that topic is neither answered nor
                    // finished; the bounds checks keep both inside TopicList. With 10 topics at
                    // index 7, index 9 is converted and index 8 filled; at index 8, only index 9
                    // is filled.
                    if (TopicCurrentIndex + 2 <= TopicList.Count - 1 && !TopicList[TopicCurrentIndex + 2].IsAnswerTopic && !TopicList[TopicCurrentIndex + 2].IsFinishTopic)
                    {
                        // SetConvertImageTask returns a lazy sequence, and Task.WhenAll enumerates
                        // it, which is what starts the conversions.
                        CrossUIThreadShow(async () => await Task.WhenAll(SetConvertImageTask(mathsExamList[TopicCurrentIndex + 2])));
                    }

                    if (TopicCurrentIndex + 1 <= TopicList.Count - 1 && !TopicList[TopicCurrentIndex + 1].IsAnswerTopic && !TopicList[TopicCurrentIndex + 1].IsFinishTopic)
                    {
                        SetTopicInfo(TopicCurrentIndex + 1);
                    }
                }
            }
        }

        protected override async Task BackPageOperate()
        {
            // Back is a two-step action while the exam is unfinished. The first call only shows
            // the quit prompt, and the next call, made with the prompt up as from QuitSave, passes
            // on.
            if (!IsShowQuitPrompt && testingExamCurrent != null && !testingExamCurrent.IsFinishExam)
            {
                IsShowQuitPrompt = true;
                return;
            }
            // A finished exam whose result panel is hidden shows the panel instead of leaving;
            // only a call with the panel visible goes on to leave.
            if (testingExamCurrent.IsFinishExam && !IsShowResult)
            {
                IsShowResult = true;
                return;
            }
            CloseShow();
            await base.BackPageOperate();
        }

        /// <summary>
        /// Runs LoadTestTopicDetailInfo through LoadingDataOperateInfo with the loading text.
        /// </summary>
        protected override Task OnInitialize()
        {
            return LoadingDataOperateInfo(LoadTestTopicDetailInfo(), "加载中");
        }

        #region 方法
        /// <summary>
        /// 获取汉语拼音填空答案
        /// </summary>
        /// <param name="topicText"></param>
        /// <param name="ans"></param>
        /// <returns></returns>
        private string GetChineseSpellFillAnswer(string topicText, string ans)
        {
            // Finds each run of Latin letters, with the inline i flag accepting either case, plus
            // characters in the range à to ǜ, which covers toned pinyin vowels.
            var matchs = System.Text.RegularExpressions.Regex.Matches(topicText, @"(?is)[a-zà-ǜ]+", System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace);//匹配所有拼音
            // Answers are '|'-separated, and the i-th answer is joined to the i-th pinyin match.
            // The text therefore needs at least as many matches as answers, or the MatchCollection
            // indexer throws.
            string[] ansList = ans.Split('|', StringSplitOptions.RemoveEmptyEntries);
            string fillAns = "";
            for (int i = 0; i < ansList.Length; i++)
            {
                // For example, pinyin "hǎo" and "rén" in the text with answer "好|人" give "好hǎo
                // 人rén".
                fillAns += ansList[i] + matchs[i]?.ToString() + " ";
            }
            return fillAns.Trim();
        }
        /// <summary>
        /// 获取语文题目答案
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private string GetChineseTopicAnswer(ChineseTestingTopicInfo info)
        {
            if (info != null)
            {
                // Builds the displayed answer by type. Types 1 and 16 pair characters with pinyin,
                // type 2 shows the chosen reading, type 17 fills blanks in each pinyin part, and
                // any other type uses the stored answer as is.
                string answer = info.Type switch
                {
                    1 => string.Join(' ', info.DetailList.Select(p => GetChineseSpellFillAnswer(p.Title, p.Result))),//拼音题
                    2 => string.Join(' ', info.DetailList.Select(p =>
                    {
                        var options = p.PinYin?.Split('|', StringSplitOptions.RemoveEmptyEntries);
                        // Result "A" or "B" picks the first or second '|' option; for example,
                        // title "行", options "xíng|háng" and result "B" give "行(háng)". Any other
                        // result gives empty parentheses, and no options gives an empty string.
                        return options.Length == 0 ? "" : p.Title + "(" + (p.Result == "A" ? options[0] : p.Result == "B" ? options[1] : "") + ")";
                    })),//多音选择
                    16 => GetChineseSpellFillAnswer(info.Question, info.Answer),//拼写填空
                    17 => string.Join(' ', info.DetailList.Select(p =>
                    {
                        string[] pys = p.PinYin?.Split('|', StringSplitOptions.RemoveEmptyEntries);
                        string[] ans = p.Result?.Split('|', StringSplitOptions.RemoveEmptyEntries);
                        // Each '|' part of PinYin has its "(_____)" blank replaced by the answer
                        // part with the same index; for example, "(_____)ān" with answer "sh"
                        // gives "shān". PinYin and Result need matching part counts.
                        return string.Join(' ', pys.Select((py, i) => py.Replace("(_____)", ans[i])));
                    })),//汉语拼写填空
                    _ => info.Answer
                };
                return answer;
            }
            // Null input gives null.
            return null;
        }
        /// <summary>
        /// 获取题目附件列表
        /// </summary>
        /// <param name="type">附件类型（1:题干 2:选项）</param>
        /// <param name="text"></param>
        /// <returns></returns>
        private BindableCollection<AttachmentProblemItemInfo> GetTopicAttachmentProblemList(int type, string text)
        {
            // Splits the '|'-separated text into items numbered from 1. Type 1 treats each part as
            // an image URL and type 2 as text, so "a|b" with type 2 gives items 1:a and 2:b. A
            // null text or any other type gives null.
            return type switch
            {
                1 => text?.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries)?.Select((p, i) => new AttachmentProblemItemInfo
                {
                    Id = i + 1,
                    ImageUrl = p,
                    IsImage = true
                }).ToBindableCollection(),
                2 => text?.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries)?.Select((p, i) => new AttachmentProblemItemInfo
                {
                    Id = i + 1,
                    Text = p
                }).ToBindableCollection(),
                _ => null
            };
        }
        /// <summary>
        /// 获取语文题目选项列表
        /// </summary>
        /// <param name="type"></param>
        /// <param name="cList"></param>
        /// <returns></returns>
        private BindableCollection<PraciteOptionInfo> GetChineseTopicOptionList(int type, List<string> cList)
        {
            //ABCD四个文字选项
            if (new int[] { 5, 6, 8 }.Contains(type))
            {
                // Types 5, 6 and 8 give text options. Empty entries are dropped before lettering,
                // so ["x", "", "y"] becomes A:x and B:y, and the fourth and any later kept entries
                // are all lettered D.
                if (cList == null)
                {
                    return null;
                }
                return cList?.Where(p => !string.IsNullOrEmpty(p))?.Select((p, i) => new PraciteOptionInfo
                {
                    Letter = i switch
                    {
                        2 => "C",
                        1 => "B",
                        0 => "A",
                        _ => "D",
                    },
                    Content = p,
                    SelectedBackground = "Transparent",
                    SelectedBorderThickness = "0"
                })?.ToBindableCollection();
            }//ABCD四个带图片选项
            else if (new int[] { 15 }.Contains(type))
            {
                // Type 15 gives image options lettered the same way, with each entry used as both
                // content and picture URL. Any other type gives null.
                List<PraciteOptionInfo> optList = new List<PraciteOptionInfo>();
                int j = 0;
                foreach (var item in cList?.Where(p => !string.IsNullOrEmpty(p)))
                {
                    optList.Add(new PraciteOptionInfo
                    {
                        Letter = j switch
                        {
                            2 => "C",
                            1 => "B",
                            0 => "A",
                            _ => "D",
                        },
                        Content = item,
                        TopicPictureUrl = string.IsNullOrEmpty(item) ? null : item,
                        IsNetImage = true,
                        SelectedBackground = "Transparent",
                        SelectedBorderThickness = "0"
                    });
                    j++;
                }
                return optList.ToBindableCollection();
            }
            return null;
        }

        /// <summary>
        /// 获取语文题目详细列表
        /// </summary>
        /// <param name="list"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private BindableCollection<TopicDetailDataInfo> GetDetailList(List<ChineseTestingTopicDetailInfo> list, int type)
        {
            // Builds the per-item rows of a Chinese topic. Type 17 puts PinYin in the title slot
            // and Title in the pinyin slot. Types other than 1, 2, 3 and 17 give null, as does a
            // null list.
            return type switch
            {
                1 => list?.Select(p => new TopicDetailDataInfo//双音选择
                {
                    TitleInfo = new TopicTitleInfo
                    {
                        Title = p.Title
                    },
                    Answer = p.Result
                }).ToBindableCollection(),
                2 => list?.Select((p, index) =>
                {
                    // The title is cut at bracketed parts, and a segment c is flagged IsTopic when
                    // the title's first [..] match equals "[c]". Each '|' pinyin part becomes
                    // option A or B with its own margin, and DetailIndex ties it to this row.
                    TopicDetailDataInfo data = new TopicDetailDataInfo
                    {
                        TitleList = p.Title.SplitString(@"\[(.*?)\]")?.Select(c => new TopicTitleInfo //题目标题
                        {
                            Title = c,
                            IsTopic = System.Text.RegularExpressions.Regex.Match(p.Title, @"\[(.*?)\]").Value == $"[{c}]"
                        }).ToBindableCollection(),
                        PinYinList = p.PinYin?.Split('|', StringSplitOptions.RemoveEmptyEntries)?.Select((c, i) => new TopicPinYinInfo//AB音标选择
                        {
                            DetailIndex = index,
                            Letter = i == 0 ? "A" : i == 1 ? "B" : "",
                            PinYin = c,
                            PinYinMargin = i == 0 ? "6,3,8,5.5" : "6,5.5,8,3"
                        }).ToBindableCollection(),
                        Answer = p.Result,
                        ErrorBorderLineColor = "White"
                    };
                    return data;
                }).ToBindableCollection(),
                3 => list?.Select(p => new TopicDetailDataInfo//看拼音写汉字
                {
                    TitleInfo = new TopicTitleInfo
                    {
                        Title = p.Title
                    }
                }).ToBindableCollection(),
                17 => list?.Select(p => new TopicDetailDataInfo//汉语写出正确读音
                {
                    TitleInfo = new TopicTitleInfo
                    {
                        Title = p.PinYin
                    },
                    PinYinInfo = new TopicPinYinInfo
                    {
                        PinYin = p.Title
                    },
                    Answer = p.Result,
                    KindType = 1
                }).ToBindableCollection(),
                _ => null
            };
        }



        /// <summary>
        /// 获取数学题目选项列表
        /// </summary>
        /// <param name="type"></param>
        /// <param name="cList"></param>
        /// <returns></returns>
        private BindableCollection<PraciteOptionInfo> GetTopicOptionList(int type, List<string> cList)
        {
            //ABCD四个文字选项
            if (new int[]
            {
                        1,
                        4,
                        12,
                        13,
                        22
            }.Contains(type))
            {
                // Types 1, 4, 12, 13 and 22 give lettered text options; a null list gives null.
                if (cList == null)
                {
                    return null;
                }
                return cList?.Where(p => !string.IsNullOrEmpty(p))?.Select((p, i) => new PraciteOptionInfo
                {
                    Letter = i switch
                    {
                        2 => "C",
                        1 => "B",
                        0 => "A",
                        _ => "D",
                    },
                    Content = p,
                    SelectedBackground = "Transparent",
                    SelectedBorderThickness = "0"
                })?.ToBindableCollection();
            }//AB两个文字选项
            else if (new int[] { 17, 18, 43, 55 }.Contains(type))
            {
                if (cList == null)
                {
                    return null;
                }
                // Types 17, 18, 43 and 55 give two options: A for the first kept entry and B for
                // each later one. An entry "T" is shown as one fixed label and any other entry as
                // the other, in place of the raw text.
                return cList?.Where(p => !string.IsNullOrEmpty(p))?.Select((p, i) => new PraciteOptionInfo
                {
                    Letter = i == 0 ? "A" : "B",
                    Content = (new int[] { 39 }.Contains(type) ? p == "T" ? "正确" : "错误" : p == "T" ? "相符" : "不相符"),
                    SelectedBackground = "Transparent",
                    SelectedBorderThickness = "0"
                })?.ToBindableCollection();
            }//ABCD四个文字选项(3)
            else if (type == 7)
            {
                if (cList == null)
                {
                    return null;
                }
                // Type 7 letters text options like the first branch but leaves the selection
                // background and border unset.
                return cList?.Where(p => !string.IsNullOrEmpty(p))?.Select((p, i) => new PraciteOptionInfo
                {
                    Letter = i switch
                    {
                        2 => "C",
                        1 => "B",
                        0 => "A",
                        _ => "D",
                    },
                    Content = p,
                })?.ToBindableCollection();
            }//ABCD四个带图片选项
            else if (new int[] { 14, 21, 37, 39, 52, 53 }.Contains(type))
            {
                // Image types 14, 21, 37, 39, 52 and 53 use each non-empty entry as a picture URL,
                // and types 39 and 53 also set IsUniform. Any other type gives null.
                List<PraciteOptionInfo> optList = new List<PraciteOptionInfo>();
                int j = 0;
                foreach (var item in cList?.Where(p => !string.IsNullOrEmpty(p)))
                {
                    optList.Add(new PraciteOptionInfo
                    {
                        Letter = j switch
                        {
                            2 => "C",
                            1 => "B",
                            0 => "A",
                            _ => "D",
                        },
                        Content = item,
                        TopicPictureUrl = string.IsNullOrEmpty(item) ? null : item,
                        IsNetImage = true,
                        IsUniform = new int[] { 39, 53 }.Contains(type),
                        SelectedBackground = "Transparent",
                        SelectedBorderThickness = "0"
                    });
                    j++;
                }
                return optList.ToBindableCollection();
            }
            return null;
        }
        /// <summary>
        /// 设置题目信息
        /// </summary>
        private void SetTopicInfo(int index)
        {
            // Fills the display details of one maths topic from mathsExamList and its logged
            // result. It does nothing for Chinese, whose topics are built whole in
            // SetChineseTestingTopicList.
            if (index > -1 && SubjectType == (int)KnowledgeType.MATHS)
            {
                if (mathsExamList?.Count > 0)
                {
                    var tTopic = mathsExamList[index];//当前测试题目
                    // Types 3, 4, 7, 11, 25, 28 and 29 show QuestionRead instead of Question;
                    // SetConvertImageTask makes the same choice when converting LaTeX.
                    bool isF = new int[] { 3, 4, 7, 11, 25, 28, 29 }.Contains(tTopic.Type);
                    string topic = isF ? tTopic.QuestionRead : tTopic.Question;
                    // Makes sure the recording folder for this course exists under the spoken-test
                    // path.
                    string spokenTestPath = Path.Combine(AppConfigDataInfo.GetSpokenTestRecordPath(), "SynchroTestingRecord", $"{AppConfigDataInfo.CourseId}");
                    if (!Directory.Exists(spokenTestPath))
                    {
                        Directory.CreateDirectory(spokenTestPath);
                    }
                    #region 赋值
                    // The logged result, if any, restores the answered state further down: a log
                    // entry marks the topic answered, and its answer parts, joined with spaces,
                    // become MyTopicAnswer.
                    var log = testingExamCurrent.TestResultList.SingleOrDefault(p => p.QuestionId == tTopic.Id);//记录日志
                    // Each line break is doubled in the shown text.
                    TopicList[index].TopicQuestion = topic.Replace("\n", "\n\n");
                    TopicList[index].FillTopicQuestion = topic.Replace("\n", "\n\n");
                    TopicList[index].IsShowTopic = !new int[] { 13, 18 }.Contains(tTopic.Type);
                    TopicList[index].TopicOptionList = GetTopicOptionList(tTopic.Type, tTopic.Option);
                    TopicList[index].TopicImageList = tTopic.QuestionImgList?.Select(p => new TopicImageInfo
                    {
                        ImgUrl = p.Url,
                        ImgWidth = p.Width,
                        ImgHeight = p.Height
                    }).ToList();
                    // For types 2, 8, 9, 20, 40 and 54, the '|'-separated answer is shown with
                    // spaces; for example, "3|7" becomes "3 7".
                    TopicList[index].TopicAnswer = new int[] { 2, 8, 9, 20, 40, 54 }.Contains(tTopic.Type) ? tTopic.Answer.Replace("|", " ") : tTopic.Answer;
                    TopicList[index].TopicTranslate = tTopic.Translate;
                    TopicList[index].TopicAnalyze = tTopic.Analyze;
                    TopicList[index].TopicExplain = tTopic.Explain;
                    TopicList[index].TopicExplainImageList = tTopic.ExplainImageList?.Select(p => new TopicImageInfo
                    {
                        ImgUrl = p.Url,
                        ImgWidth = p.Width,
                        ImgHeight = p.Height
                    }).ToList();
                    TopicList[index].TopicRemark = tTopic.Remark;
                    TopicList[index].TopicAnswerInfo = tTopic.Info;
                    TopicList[index].IsHasAnalyze = !string.IsNullOrEmpty(tTopic.Analyze);
                    TopicList[index].IsHasTranslate = !string.IsNullOrEmpty(tTopic.Translate);
                    TopicList[index].IsHasExplain = !string.IsNullOrEmpty(tTopic.Explain);
                    TopicList[index].IsHasRemark = !string.IsNullOrEmpty(tTopic.Remark);
                    TopicList[index].IsEnableSelected = true;
                    TopicList[index].TopicWidth = 700;
                    TopicList[index].IsShowAnswerInfo = true;
                    TopicList[index].IsOnlyButton = true;
                    // IsFinishTopic needs a non-empty answer list, so a log entry without answers
                    // counts as answered but not finished.
                    TopicList[index].IsAnswerTopic = log != null;
                    TopicList[index].MyTopicAnswer = log?.AnswerList?.Count > 0 ? string.Join(" ", log.AnswerList) : null;
                    TopicList[index].IsFinishTopic = log?.AnswerList?.Count > 0;
                    #endregion
                }
            }
        }

        /// <summary>
        /// 批量转换题目latex图片
        /// </summary>
        /// <returns></returns>
        private IEnumerable<Task> SetConvertImageTask(List<string> strList)
        {
            // Plans one web conversion per LaTeX string that has no local image yet. The Select is
            // lazy, so no task starts until the caller enumerates the result. Null or empty input
            // gives an empty list.
            if (strList?.Count > 0)
            {
                return strList.Where(p => !LaTeXManager.ManagerInstance.IsLocalLaTeXImage(p)).Select(p =>
                {
                    return Task.Run(() =>
                    {
                        LaTeXManager.ManagerInstance.ConvertToImageByWeb(p);
                    });
                });
            }
            return new List<Task>();
        }
        /// <summary>
        /// 预先转换图片
        /// </summary>
        /// <param name="info"></param>
        private IEnumerable<Task> SetConvertImageTask(MathsTestingTopicInfo info)
        {
            // Collects conversions for the question text, analysis, explanation, remark, the four
            // options and the answer. AddRange enumerates each lazy sequence, so the tasks start
            // here. Null info gives an empty list.
            var taskList = new List<Task>();
            if (info != null)
            {
                bool isF = new int[] { 3, 4, 7, 11, 25, 28, 29 }.Contains(info.Type);
                string topic = isF ? info.QuestionRead : info.Question;
                //拆分题干显示latex公式
                taskList.AddRange(SetConvertImageTask(LaTeXManager.ManagerInstance.LaTeXStringList(topic)));
                //解析
                taskList.AddRange(SetConvertImageTask(LaTeXManager.ManagerInstance.LaTeXStringList(info.Analyze)));
                //讲解
                taskList.AddRange(SetConvertImageTask(LaTeXManager.ManagerInstance.LaTeXStringList(info.Explain)));
                //备注
                taskList.AddRange(SetConvertImageTask(LaTeXManager.ManagerInstance.LaTeXStringList(info.Remark)));
                //选项1
                taskList.AddRange(SetConvertImageTask(LaTeXManager.ManagerInstance.LaTeXStringList(info.Option1)));
                //选项2
                taskList.AddRange(SetConvertImageTask(LaTeXManager.ManagerInstance.LaTeXStringList(info.Option2)));
                //选项3
                taskList.AddRange(SetConvertImageTask(LaTeXManager.ManagerInstance.LaTeXStringList(info.Option3)));
                //选项4
                taskList.AddRange(SetConvertImageTask(LaTeXManager.ManagerInstance.LaTeXStringList(info.Option4)));
                //答案
                taskList.AddRange(SetConvertImageTask(LaTeXManager.ManagerInstance.LaTeXStringList(info.Answer)));
            }
            return taskList;
        }
        /// <summary>
        /// 设置测试题目列表
        /// </summary>
        /// <returns></returns>
        private async Task SetTestingTopicList()
        {
            // Only the Chinese and maths subjects build a topic list; for any other SubjectType,
            // TopicList stays as it is.
            switch (SubjectType)
            {
                #region 语文
                case (int)KnowledgeType.CHINESE:
                    {
                        // The Chinese topics are built in a method of their own; only they use the
                        // matching-topic items.
                        await SetChineseTestingTopicList();
                        break;
                    }
                #endregion
                #region 数学
                case (int)KnowledgeType.MATHS:
                    {
                        // With no maths topics, nothing is built and the current index is not set.
                        if (mathsExamList?.Count > 0)
                        {
                            //成绩日志
                            int currentIndex = testingExamCurrent.TestResultList.Count;
                            //预先转换题干latex图片
                            List<Task> taskList = new List<Task>();
                            // Conversion for every maths topic is started and awaited before
                            // TopicList is built.
                            mathsExamList.ForEach(p => taskList.AddRange(SetConvertImageTask(p)));
                            await Task.WhenAll(taskList);
                            // Only summary fields are set here; SetTopicInfo fills in the rest of
                            // a topic when it is near the current one. Picture options are flagged
                            // for types 14, 21, 39 and 53.
                            TopicList = mathsExamList.Select(p => new TestingTopicInfo
                            {
                                TopicId = p.Id,
                                TopicParentId = p.ParentQId,
                                TopicCategoryId = p.KnowledgeId,
                                TopicCategoryDesc = p.KnowledgeName,
                                TopicTitle = ChapterTitle,
                                TopicTitleDesc = p.QuestionDesc,
                                SubjectType = (int)KnowledgeType.MATHS,
                                TopicType = p.Type,
                                TopicSubNum = p.Grade,
                                IsPictureOp = new int[] { 14, 21, 39, 53 }.Contains(p.Type),
                                OptioShowType = p.OptionShowType
                            }).ToBindableCollection();
                            //初始化题目详情
                            for (int i = 0; i < (currentIndex + 2 >= TopicList.Count ? TopicList.Count : currentIndex + 2); i++)
                            {
                                // Details are filled for topics up to two past the resume point,
                                // where currentIndex, the number of results already logged, is
                                // taken as the next topic's index. With 10 topics and 3 results,
                                // indexes 0 to 4 are filled and the test resumes at 3; with 9 or
                                // 10 results, all 10 are filled.
                                SetTopicInfo(i);
                            }
                            // If the log already holds as many results as there are topics, the
                            // test finishes at once and shows its score.
                            if (currentIndex >= TopicList.Count)
                            {
                                await TestingFinished();
                            }
                            else
                            {
                                TopicCurrentIndex = currentIndex;
                            }
                        }
                        break;
                    }
                    #endregion
            }
        }
        /// <summary>
        /// 设置语文测试题目列表
        /// </summary>
        /// <returns></returns>
        private async Task SetChineseTestingTopicList()
        {
            // Builds every Chinese topic in full, restoring answer, score and finished state from
            // the log entry with the same question id.
            if (chsExamList?.Count > 0)
            {
                //成绩日志
                int currentIndex = testingExamCurrent.TestResultList.Count;
                List<TestingTopicInfo> topicInfoList = new List<TestingTopicInfo>();
                foreach (var p in chsExamList)
                {
                    TestingTopicInfo tTopic = new TestingTopicInfo();
                    var log = testingExamCurrent.TestResultList.SingleOrDefault(t => t.QuestionId == p.Id);//记录日志
                    #region 赋值
                    tTopic.TopicId = p.Id;
                    tTopic.TopicParentId = p.ParentQId;
                    tTopic.TopicCategoryId = p.KnowledgeId;
                    tTopic.TopicCategoryDesc = p.KnowledgeName;
                    tTopic.TopicTitle = ChapterTitle;
                    tTopic.TopicTitleDesc = p.QuestionDesc;
                    tTopic.IsShowTitleDesc = true;
                    tTopic.IsShowTopic = true;
                    // Type 3 shows the detail titles joined with '/' as its question text.
                    tTopic.TopicQuestion = p.Type == 3 ? string.Join('/', p.DetailList.Select(d => d.Title)) : p.Question;
                    tTopic.FillTopicQuestion = p.Question;
                    tTopic.TopicDetailList = GetDetailList(p.DetailList, p.Type);
                    tTopic.ReadText = p.QuestionRead;
                    tTopic.SubjectType = (int)KnowledgeType.CHINESE;
                    tTopic.TopicType = p.Type;
                    tTopic.TopicSubNum = p.Grade;
                    tTopic.OptionWordList = p.Option?.ToBindableCollection();
                    tTopic.TopicOptionList = GetChineseTopicOptionList(p.Type, p.Option);
                    tTopic.AttchmentProblemType = p.LigatureType;
                    // Type 4 is the only type with left and right item lists, taken from Question
                    // and Answer. The left side is images (1) when the ligature type is LeftUpset
                    // or LeftToRightUpset, the right side when it is RightUpset or
                    // LeftToRightUpset, and text (2) otherwise.
                    tTopic.LeftList = !new int[] { 4 }.Contains(p.Type) ? null : GetTopicAttachmentProblemList(new int[] { (int)ChineseLigatureType.LeftUpset, (int)ChineseLigatureType.LeftToRightUpset }.Contains(p.LigatureType) ? 1 : 2, p.Question);
                    tTopic.RightList = !new int[] { 4 }.Contains(p.Type) ? null : GetTopicAttachmentProblemList(new int[] { (int)ChineseLigatureType.RightUpset, (int)ChineseLigatureType.LeftToRightUpset }.Contains(p.LigatureType) ? 1 : 2, p.Answer);
                    tTopic.IsUpsetAttachment = true;
                    tTopic.IsPictureOp = new int[] { 15 }.Contains(p.Type);
                    tTopic.TopicPictureUrl = string.IsNullOrEmpty(p.Picture) ? null : p.Picture;
                    tTopic.IsExistsPicture = !string.IsNullOrEmpty(p.Picture);
                    tTopic.TopicAnswer = GetChineseTopicAnswer(p);
                    // For type 4, the stored string under "CNAttachmentTopic" plus the topic id is
                    // split on spaces into numbers; for example, "2 0 1" gives 2, 0, 1. A null
                    // value gives null, and a non-numeric part makes Convert.ToInt32 throw.
                    tTopic.AttachmentAnswer = new int[] { 4 }.Contains(p.Type) ? (await GetContentInfo<string>($"CNAttachmentTopic{p.Id}"))?.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries).Select(s => Convert.ToInt32(s)).ToList() : null;
                    tTopic.TopicAnalyze = p.Analyze;
                    tTopic.IsHasAnalyze = !string.IsNullOrEmpty(p.Analyze);
                    tTopic.TopicAnswerInfo = p.Info;
                    tTopic.TopicWidth = 720;
                    tTopic.IsOnlyButton = true;
                    tTopic.IsAnswerTopic = log != null;
                    // The topic's score comes from the log, or 0 when it was never answered;
                    // SetTopicLogInfo later logs this same value as QuestionPoint.
                    tTopic.TopicScore = log?.QuestionPoint ?? 0;
                    // Type 14 answers are rejoined with '|' and the rest with spaces, matching how
                    // SetTopicLogInfo split them.
                    tTopic.MyTopicAnswer = log?.AnswerList?.Count > 0 ? string.Join(p.Type == 14 ? "|" : " ", log.AnswerList) : null;
                    //语文选择、填空类型题目清空问题视为已答
                    tTopic.IsFinishTopic = log?.AnswerList?.Count > 0 || new int[] { 4 }.Contains(p.Type);
                    #endregion
                    topicInfoList.Add(tTopic);
                }
                TopicList = topicInfoList?.ToBindableCollection();
                // SetTopicInfo does nothing for Chinese, so this loop leaves the topics as built
                // above; the resume and finish logic below matches the maths branch.
                for (int i = 0; i < (currentIndex + 2 >= TopicList.Count ? TopicList.Count : currentIndex + 2); i++)
                {
                    SetTopicInfo(i);
                }
                if (currentIndex >= TopicList.Count)
                {
                    await TestingFinished();
                }
                else
                {
                    TopicCurrentIndex = currentIndex;
                }
            }
        }
        /// <summary>
        /// 设置测试考试日志
        /// </summary>
        /// <returns></returns>
        private async Task SetTestingExamLog()
        {
            // Takes the log for this program and chapter from the cached logs; SingleOrDefault
            // throws if two cached logs match.
            testingExamCurrent = testingExamLogList?.SingleOrDefault(p => p.ProgramId == ProgramId && p.ChapterId == ChapterId);
            //没有观看记录时创建日志对象
            if (testingExamCurrent == null)
            {
                testingExamLogList ??= new List<SynchroExplainTestingExamLogItemInfo>();
                testingExamCurrent = new SynchroExplainTestingExamLogItemInfo
                {
                    ChapterId = ChapterId,
                    ProgramId = ProgramId,
                    TestResultList = new List<SynchroExplainTestingExamLogTestInfo>()
                };
                testingExamLogList.Add(testingExamCurrent);
            }
            else if (!(testingExamCurrent.TestResultList?.Count > 0))
            {
                // A log with a null or empty result list gets a new empty list, so later steps can
                // add to it and count it.
                testingExamCurrent.TestResultList = new List<SynchroExplainTestingExamLogTestInfo>();
            }
            #region 初始化题目详细信息
            // Topics are built only after testingExamCurrent is set, because both builders read
            // its results.
            await SetTestingTopicList();
            #endregion
        }
        /// <summary>
        /// 加载测试题目详情
        /// </summary>
        /// <returns></returns>
        private async Task LoadTestTopicDetailInfo()
        {
            // Fetches the chapter's topics for the subject; a response without data leaves the
            // earlier list in place.
            switch (SubjectType)
            {
                #region 语文
                case (int)KnowledgeType.CHINESE:
                    {
                        var resultData = await DataHandle(() => RaldaVel.CourseService.ServiceInstance.GetChineseCourseTestTopicDataInfo(ChapterId), true);
                        if (resultData?.Data?.Count > 0)
                        {
                            chsExamList = resultData.Data;
                        }
                        break;
                    }
                #endregion

                #region 数学
                case (int)KnowledgeType.MATHS:
                    {
                        var resultData = await DataHandle(() => RaldaVel.CourseService.ServiceInstance.GetCourseTestTopicDataInfo(ChapterId), true);
                        if (resultData?.Data?.Count > 0)
                        {
                            // Maths topics come only from the first item's ExamList.
                            mathsExamList = resultData.Data[0].ExamList;
                        }
                        break;
                    }
                    #endregion
            }

            #region 观看日志
            // The prefix ends at "Exam_", so all logs of this course type are read, not only this
            // chapter's; SetTestingExamLog then picks the one for ProgramId and ChapterId.
            string logStr = $"LogSynchroExplainTesting{(CourseType == (int)CurriculumType.FocusClass ? "Raise" : "")}Exam_";
            testingExamLogList = await GetContentInfo<SynchroExplainTestingExamLogItemInfo>(p => p.CacheName.StartsWith(logStr));
            await SetTestingExamLog();
            #endregion
        }
        #endregion
    }
}
