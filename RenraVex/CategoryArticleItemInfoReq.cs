/*
 * Describes the course video data read and written through Newtonsoft.Json, from a video's full
 * detail down to each scored word. CourseVideoDetailInfo nests sentences (each with its fill-in
 * words), vocabulary words and exam questions; CourseVideoFinisedLogDataInfo reuses the exam and
 * sentence types under the same examInfo and sentenceInfo keys. A study session's results are
 * grouped in CourseVideoLogDataInfo, which holds choice results and dictation results, and each
 * dictation result holds per-word scores. CourseSentenceDictateLogItemInfo and its word list carry
 * one sentence's dictation log. None of the classes contain logic, so every total or count is only
 * what the server or caller put into it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

namespace RenraVex
{
    /// <summary>
    /// One sentence's dictation record. All of its numbers are marked Ignore, so a null from the
    /// server leaves StartTime, EndTime, RowNum, CorrectNum and Score at 0.
    /// </summary>
    public class CourseSentenceDictateLogItemInfo
    {
        /// <summary>
        /// 英文
        /// </summary>
        [JsonProperty("en")]
        public string SentenceEn
        {
            get;
            set;
        }

        /// <summary>
        /// 中文
        /// </summary>
        [JsonProperty("cn")]
        public string SentenceCn
        {
            get;
            set;
        }

        /// <summary>
        /// 音频起始播放时间戳
        /// </summary>
        [JsonProperty("start_time", NullValueHandling = NullValueHandling.Ignore)]
        public double StartTime
        {
            // A double, so fractional timestamps keep their precision; the video sentence and word
            // types keep start and end as strings instead.
            get;
            set;
        }

        /// <summary>
        /// 音频停止播放时间戳
        /// </summary>
        [JsonProperty("end_time", NullValueHandling = NullValueHandling.Ignore)]
        public double EndTime
        {
            get;
            set;
        }

        /// <summary>
        /// 句子排序值
        /// </summary>
        [JsonProperty("rownum", NullValueHandling = NullValueHandling.Ignore)]
        public int RowNum
        {
            get;
            set;
        }

        /// <summary>
        /// 正确数
        /// </summary>
        [JsonProperty("correct", NullValueHandling = NullValueHandling.Ignore)]
        public int CorrectNum
        {
            get;
            set;
        }

        /// <summary>
        /// 得分
        /// </summary>
        [JsonProperty("score", NullValueHandling = NullValueHandling.Ignore)]
        public int Score
        {
            get;
            set;
        }

        /// <summary>
        /// Per-word results under the result key; null when the key is absent, so check before
        /// iterating.
        /// </summary>
        [JsonProperty("result")]
        public List<CourseSentenceDictateLogWordInfo> WordResultList
        {
            get;
            set;
        }
    }

    /// <summary>
    /// One scored word inside a sentence's dictation log; its positions are ints read from start
    /// and end.
    /// </summary>
    public class CourseSentenceDictateLogWordInfo
    {
        /// <summary>
        /// 单词值
        /// </summary>
        [JsonProperty("value")]
        public string Word
        {
            get;
            set;
        }

        /// <summary>
        /// A bool marked Ignore, so a JSON null leaves it false.
        /// </summary>
        [JsonProperty("is_join", NullValueHandling = NullValueHandling.Ignore)]
        public bool IsJoin
        {
            get;
            set;
        }

        [JsonProperty("score", NullValueHandling = NullValueHandling.Ignore)]
        public int Score
        {
            get;
            set;
        }

        [JsonProperty("start", NullValueHandling = NullValueHandling.Ignore)]
        public int StartPos
        {
            get;
            set;
        }

        [JsonProperty("end", NullValueHandling = NullValueHandling.Ignore)]
        public int EndPos
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Full detail of one course video. Its three lists hold the sentences, words and exam
    /// questions, and each list stays null when the server omits its key.
    /// </summary>
    public class CourseVideoDetailInfo
    {
        /// <summary>
        /// 文章的id
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public int Id
        {
            get;
            set;
        }

        /// <summary>
        /// mp4局域网链接
        /// </summary>
        [JsonProperty("mp4url")]
        public string Mp4Url
        {
            get;
            set;
        }

        /// <summary>
        /// 课程标题
        /// </summary>
        [JsonProperty("title")]
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// 类型
        /// </summary>
        [JsonProperty("catid", NullValueHandling = NullValueHandling.Ignore)]
        public int CatId
        {
            get;
            set;
        }

        /// <summary>
        /// 分级
        /// </summary>
        [JsonProperty("level", NullValueHandling = NullValueHandling.Ignore)]
        public int Level
        {
            get;
            set;
        }

        /// <summary>
        /// 课程时长
        /// </summary>
        [JsonProperty("length")]
        public string Duration
        {
            get;
            set;
        }

        /// <summary>
        /// 课程图片
        /// </summary>
        [JsonProperty("thumb")]
        public string Thumb
        {
            get;
            set;
        }

        /// <summary>
        /// 课程来源，用于显示学习页脚
        /// </summary>
        [JsonProperty("source")]
        public string VideoSource
        {
            get;
            set;
        }

        /// <summary>
        /// 课程更新时间
        /// </summary>
        [JsonProperty("updatetime", NullValueHandling = NullValueHandling.Ignore)]
        public int UpdateTime
        {
            // An int marked Ignore here, while the article and study record types keep updatetime
            // as a string; a null reads as 0.
            get;
            set;
        }

        /// <summary>
        /// 分享标题
        /// </summary>
        [JsonProperty("sharetitle")]
        public string ShareTitle
        {
            get;
            set;
        }

        /// <summary>
        /// 分享简介
        /// </summary>
        [JsonProperty("sharesort")]
        public string ShareSort
        {
            get;
            set;
        }

        /// <summary>
        /// 是否有权限使用本课
        /// </summary>
        [JsonProperty("is_vip", NullValueHandling = NullValueHandling.Ignore)]
        public int IsVIP
        {
            // An int, not a bool; it is 0 both for a null and for a missing key.
            get;
            set;
        }

        /// <summary>
        /// Same key and element type as SentenceLogList in CourseVideoFinisedLogDataInfo, so
        /// sentences from either source can go through the same code.
        /// </summary>
        [JsonProperty("sentenceInfo")]
        public List<CourseVideoSentenceInfo> SentenceList
        {
            get;
            set;
        }

        [JsonProperty("words")]
        public List<CourseVideoWordInfo> WordList
        {
            get;
            set;
        }

        [JsonProperty("examInfo")]
        public List<CourseVideoExamInfo> ExamList
        {
            get;
            set;
        }
    }

    /// <summary>
    /// One exam question. Start and End are strings here, so comparing them with playback time
    /// needs parsing first.
    /// </summary>
    public class CourseVideoExamInfo
    {
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public int Id
        {
            get;
            set;
        }

        [JsonProperty("vid", NullValueHandling = NullValueHandling.Ignore)]
        public int Vid
        {
            get;
            set;
        }

        [JsonProperty("start")]
        public string Start
        {
            get;
            set;
        }

        [JsonProperty("end")]
        public string End
        {
            get;
            set;
        }

        [JsonProperty("description")]
        public string Description
        {
            get;
            set;
        }

        [JsonProperty("question")]
        public string Question
        {
            get;
            set;
        }

        [JsonProperty("answer")]
        public string Answer
        {
            get;
            set;
        }

        [JsonProperty("analyze")]
        public string Analyze
        {
            get;
            set;
        }

        /// <summary>
        /// 0 single and 1 multi
        /// </summary>
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public int Type
        {
            get;
            set;
        }

        /// <summary>
        /// statistics
        /// </summary>
        [JsonProperty("statistics")]
        public string Statistics
        {
            get;
            set;
        }

        /// <summary>
        /// Answer options in the order the server sent them; null when the key is absent.
        /// </summary>
        [JsonProperty("option")]
        public List<string> Option
        {
            get;
            set;
        }

        /// <summary>
        /// Read from point with no Ignore setting, unlike Id, Vid and Type, so a JSON null here is
        /// not skipped and cannot convert into an int.
        /// </summary>
        [JsonProperty("point")]
        public int Score
        {
            get;
            set;
        }

        /// <summary>
        /// 用户选择的选择题
        /// </summary>
        [JsonProperty("choose")]
        public string Choice
        {
            // Uses the choose key, as CourseVideoTopicChoiceResultInfo.Choose does; both are
            // strings.
            get;
            set;
        }
    }

    /// <summary>
    /// One subtitle sentence of a video, linked to its video by VideoId from vid; start and end
    /// stay strings.
    /// </summary>
    public class CourseVideoSentenceInfo
    {
        /// <summary>
        /// 句子id
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public int Id
        {
            get;
            set;
        }

        [JsonProperty("vid", NullValueHandling = NullValueHandling.Ignore)]
        public int VideoId
        {
            get;
            set;
        }

        [JsonProperty("start")]
        public string Start
        {
            get;
            set;
        }

        [JsonProperty("end")]
        public string End
        {
            get;
            set;
        }

        [JsonProperty("en")]
        public string ENSentence
        {
            get;
            set;
        }

        [JsonProperty("cn")]
        public string CNSentence
        {
            get;
            set;
        }

        /// <summary>
        /// Fill-in words of this sentence; null when filling_word is absent.
        /// </summary>
        [JsonProperty("filling_word")]
        public List<CourseVideoSentenceFillWordInfo> FillWordList
        {
            get;
            set;
        }
    }

    /// <summary>
    /// One blank in a sentence. Score, Start and End have no Ignore setting, so a JSON null in any
    /// of them is not skipped the way it is for the ints marked Ignore.
    /// </summary>
    public class CourseVideoSentenceFillWordInfo
    {
        /// <summary>
        /// 英文答案
        /// </summary>
        [JsonProperty("en")]
        public string Word
        {
            get;
            set;
        }

        /// <summary>
        /// 中文释义
        /// </summary>                                
        [JsonProperty("cn")]
        public string CNWord
        {
            get;
            set;
        }

        /// <summary>
        /// 用户输入
        /// </summary>
        [JsonProperty("value")]
        public string UserWord
        {
            get;
            set;
        }

        /// <summary>
        /// 得分
        /// </summary>
        [JsonProperty("score")]
        public int Score
        {
            get;
            set;
        }

        /// <summary>
        /// 起始位置
        /// </summary>
        [JsonProperty("start")]
        public int Start
        {
            get;
            set;
        }

        /// <summary>
        /// 结束位置
        /// </summary>
        [JsonProperty("end")]
        public int End
        {
            get;
            set;
        }
    }

    /// <summary>
    /// One vocabulary word of a video, with its start and end kept as strings.
    /// </summary>
    public class CourseVideoWordInfo
    {
        /// <summary>
        /// 单词id
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public int Id
        {
            get;
            set;
        }

        [JsonProperty("start")]
        public string Start
        {
            get;
            set;
        }

        [JsonProperty("end")]
        public string End
        {
            get;
            set;
        }

        [JsonProperty("en")]
        public string Word
        {
            get;
            set;
        }

        [JsonProperty("cn")]
        public string CNWord
        {
            get;
            set;
        }
    }

    /// <summary>
    /// A user's answer to one choice question, keyed by the question's id; Point is a double, while
    /// CourseVideoExamInfo keeps point as an int.
    /// </summary>
    public class CourseVideoTopicChoiceResultInfo
    {
        /// <summary>
        /// 选择题id 
        /// </summary>
        [JsonProperty("id")]
        public int Id
        {
            get;
            set;
        }

        /// <summary>
        /// 分数
        /// </summary>
        [JsonProperty("point")]
        public double Point
        {
            get;
            set;
        }

        /// <summary>
        /// 用户选择
        /// </summary>
        [JsonProperty("choose")]
        public string Choose
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Result for one dictated word or sentence; DictateWordList breaks it down word by word under
    /// the result key.
    /// </summary>
    public class CourseVideoTopicDictateResultInfo
    {
        /// <summary>
        /// 单词id、句子id                                   
        /// </summary>
        [JsonProperty("id")]
        public int Id
        {
            get;
            set;
        }

        /// <summary>
        /// 分数
        /// </summary>
        [JsonProperty("point")]
        public double Point
        {
            get;
            set;
        }

        [JsonProperty("result")]
        public List<CourseVideoTopicDictateWordInfo> DictateWordList
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Per-word dictation outcome; Start and End are ints, like the positions in
    /// CourseSentenceDictateLogWordInfo and CourseVideoSentenceFillWordInfo.
    /// </summary>
    public class CourseVideoTopicDictateWordInfo
    {
        /// <summary>
        /// 用户拼写
        /// </summary>
        [JsonProperty("value")]
        public string UserWord
        {
            get;
            set;
        }

        /// <summary>
        /// 得分 0 或 1
        /// </summary>
        [JsonProperty("score")]
        public double Score
        {
            get;
            set;
        }

        /// <summary>
        /// 原文
        /// </summary>
        [JsonProperty("en")]
        public string Word
        {
            get;
            set;
        }

        /// <summary>
        /// 起始位置
        /// </summary>
        [JsonProperty("start")]
        public int Start
        {
            get;
            set;
        }

        /// <summary>
        /// 结束位置
        /// </summary>
        [JsonProperty("end")]
        public int End
        {
            get;
            set;
        }

        /// <summary>
        /// 出错次数
        /// </summary>
        public int ErrorCount
        {
            // Has no JsonProperty, so with the default contract resolver Newtonsoft maps it to a
            // key named ErrorCount instead of a lower-case server key.
            get;
            set;
        }
    }

    /// <summary>
    /// Practice summary for one course. None of its ints are marked Ignore, so all three keys are
    /// written on serialization even when 0.
    /// </summary>
    public class CourseVideoTopicResultInfo
    {
        /// <summary>
        /// 课程id
        /// </summary>
        [JsonProperty("video_id")]
        public int VideoId
        {
            get;
            set;
        }

        /// <summary>
        /// 课程类型
        /// </summary>
        [JsonProperty("catid")]
        public int CatId
        {
            get;
            set;
        }

        /// <summary>
        /// 课程口语练习次数
        /// </summary>
        [JsonProperty("practice_num")]
        public int PracticeNum
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Reuses CourseVideoExamInfo and CourseVideoSentenceInfo under the same keys as
    /// CourseVideoDetailInfo.
    /// </summary>
    public class CourseVideoFinisedLogDataInfo
    {
        [JsonProperty("examInfo")]
        public List<CourseVideoExamInfo> ExamLogList
        {
            get;
            set;
        }

        [JsonProperty("sentenceInfo")]
        public List<CourseVideoSentenceInfo> SentenceLogList
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Results of one study session. DictateScore, ChoiceScore and TotalScore are stored fields,
    /// not computed from the two lists, and nothing here recomputes them when the lists change.
    /// </summary>
    public class CourseVideoLogDataInfo
    {
        /// <summary>
        /// 选择题列表
        /// </summary>
        [JsonProperty("test_result")]
        public List<CourseVideoTopicChoiceResultInfo> ChoiceResultList
        {
            get;
            set;
        }

        /// <summary>
        /// 听写题列表
        /// </summary>
        [JsonProperty("dictate_result")]
        public List<CourseVideoTopicDictateResultInfo> DictateResultList
        {
            get;
            set;
        }

        /// <summary>
        /// 听写题总分
        /// </summary>
        [JsonProperty("dictate_score")]
        public double DictateScore
        {
            get;
            set;
        }

        /// <summary>
        /// A plain bool without Ignore, so serialization always writes it as true or false.
        /// </summary>
        [JsonProperty("isSync")]
        public bool IsSync
        {
            get;
            set;
        }

        /// <summary>
        /// 总分
        /// </summary>
        [JsonProperty("point")]
        public double TotalScore
        {
            get;
            set;
        }

        /// <summary>
        /// 听读次数
        /// </summary>
        [JsonProperty("repeat_num")]
        public int RepeatNum
        {
            get;
            set;
        }

        /// <summary>
        /// 文章类型
        /// </summary>
        [JsonProperty("catid")]
        public int CatId
        {
            get;
            set;
        }

        /// <summary>
        /// 选择题总分
        /// </summary>
        [JsonProperty("test_score")]
        public double ChoiceScore
        {
            get;
            set;
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        [JsonProperty("time")]
        public long Timestamp
        {
            // A long, so values above 2,147,483,647, the int limit, still fit; UsedTime is a long
            // as well.
            get;
            set;
        }

        /// <summary>
        /// 使用时间
        /// </summary>
        [JsonProperty("used_time")]
        public long UsedTime
        {
            get;
            set;
        }

        /// <summary>
        /// 课程id
        /// </summary>
        [JsonProperty("video_id")]
        public int VideoId
        {
            // video_id and catid use the same keys here as in CourseVideoTopicResultInfo.
            get;
            set;
        }
    }
}
