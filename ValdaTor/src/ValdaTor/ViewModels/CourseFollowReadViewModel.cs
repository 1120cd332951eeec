/*
 * Builds a follow-read exercise from chapter data: it resolves the media URL, turns each content
 * item into a display sentence with its start time, colours and recording path, and collects
 * per-sentence speech scores as recordings finish. Submitting joins every scored recording into
 * one WAV file, uploads it, averages the stored scores into one log entry and posts it.
 * OnInitialize must run first, since scoring and submission both rely on FollowReadSentenceList.
 * The sentenceScores dictionary links the scoring and submission steps.
 */
using QuaroDor;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ValdaTor.ViewModels
{
    public class CourseFollowReadViewModel : ViewModelBase
    {
        public string MediaName { get; set; }

        public int ProgramId { get; set; }

        public int MediaId { get; set; }

        private string mediaPlayUrl;
        public string MediaPlayUrl
        {
            get
            {
                return mediaPlayUrl;
            }
            set
            {
                Set(ref mediaPlayUrl, value);
            }
        }

        private List<SentenceInfo> followReadSentenceList;
        public List<SentenceInfo> FollowReadSentenceList
        {
            get
            {
                return followReadSentenceList;
            }
            set
            {
                Set(ref followReadSentenceList, value);
            }
        }

        /// <summary>
        /// 已评测句子的评测结果
        /// </summary>
        private readonly Dictionary<SentenceInfo, ReviewInfo.HivoiceReviewResultInfo> sentenceScores = new Dictionary<SentenceInfo, ReviewInfo.HivoiceReviewResultInfo>();

        /// <summary>
        /// 开始跟读时间
        /// </summary>
        private DateTime startTime = DateTime.Now;

        /// <summary>
        /// Runs the sentence load under the loading helper with a loading caption; if the chapter
        /// data comes back null, both the URL and the sentence list stay unset.
        /// </summary>
        protected override Task OnInitialize()
        {
            return LoadingDataOperateInfo(LoadCourseSentenceList(), "加载中");
        }

        private async Task LoadCourseSentenceList()
        {
            var cDataInfo = await GetChapterDataInfo(1, MediaId, ProgramId);
            if (cDataInfo != null)
            {
                var (host, _) = CourseService.ServiceInstance.GetRequestHost();
                // A relative path gets the host prefixed after its leading slashes are trimmed, so
                // "/v/a.mp4" joins as host + "v/a.mp4"; the host is expected to end with a slash.
                // The "http" test already covers "https".
                if (cDataInfo.VideoPlayUrl != null && !cDataInfo.VideoPlayUrl.StartsWith("http") && !cDataInfo.VideoPlayUrl.StartsWith("https"))
                    cDataInfo.VideoPlayUrl = host + cDataInfo.VideoPlayUrl?.TrimStart('/');
                MediaPlayUrl = cDataInfo.VideoPlayUrl;

                // The item index i names each sentence's recording file, so recordings are matched
                // to sentences by their position in ContentList.
                FollowReadSentenceList = cDataInfo.ContentList?.Select((p, i) =>
                {
                    // Only types 3 and 4 derive the start point from the text time, and only when
                    // no positive point was supplied; other types keep the value as given.
                    if ((new int[] { 3, 4 }).Contains(cDataInfo.Type) && p.SentenceStartPoint <= 0)
                    {
                        var timeSplits = p.SentenceStartTime?.Split('.');
                        if (timeSplits != null && timeSplits.Length > 1)
                        {
                            // Zero-pads the fraction to three digits so it reads as milliseconds:
                            // "1:02.5" becomes "1:02.005", not half a second.
                            timeSplits[1] = timeSplits[1].PadLeft(3, '0');
                            p.SentenceStartTime = string.Join(".", timeSplits);
                        }
                        // A null or empty time yields a start of 0 ms.
                        p.SentenceStartPoint = string.IsNullOrEmpty(p.SentenceStartTime) ? 0 : p.SentenceStartTime.ConvertMinSecMilTimeString().TotalMilliseconds;
                    }

                    return new SentenceInfo
                    {
                        SentenceEnglish = p.SentenceEnglish,
                        SentenceChinese = p.SentenceChinese,
                        SentenceStartPoint = p.SentenceStartPoint == 0 ? 0 : p.SentenceStartPoint,
                        SentenceFontSize = AppConfigDataInfo.AudioContentFontSize == 0 ? 18 : AppConfigDataInfo.AudioContentFontSize,
                        SentenceType = cDataInfo.Type == 3 ? (int)SentenceShowType.MP4Content : (cDataInfo.Type == 4 ? (int)SentenceShowType.MP3Content : (int)SentenceShowType.MP4_NoShowVideoContent),
                        OperateList = p.SentenceOperate?.Select(so => new TextOperateInfo
                        {
                            StartPosition = so.StartPosition,
                            OperateLength = so.OperateLength,
                            TextColor =  string.IsNullOrEmpty(so.TextColor) ? "#FF26292C" : (so.TextColor.First() == '#' ? (so.TextColor.Length == 7? so.TextColor.Replace("#","#FF") : so.TextColor) : "#" + (so.TextColor.Length == 6 ? "FF" : "") + so.TextColor),
                            IsBold = so.IsBold == 1
                        }).ToBindableCollection(),
                        ImageUrl = p.ImageInfo?.Url,
                        IsShowImg = !String.IsNullOrEmpty(p.ImageInfo?.Url),
                        IsShowChineseTranslation = !(AppConfigDataInfo.AudioContentShowType == 1),
                        IsShowEnglishTranslation = !(AppConfigDataInfo.AudioContentShowType == 2),
                        RecordFileName = Path.Combine(AppConfigDataInfo.GetSpokenTestRecordPath(), "CourseFollowRead", $"{MediaId}", $"{i}")
                    };
                })?.ToList();
            }
        }

        /// <summary>
        /// 句子录音完成: 评测该句录音并显示得分
        /// </summary>
        /// <param name="info">跟读的句子</param>
        public async Task SentenceRecordCompleted(SentenceInfo info)
        {
            try
            {
                // Scores the sentence's recorded WAV against its English text. A null result, or a
                // thrown error that is only logged, leaves any earlier score for that sentence in
                // place.
                var res = await CourseService.ServiceInstance.GetAudioScoreInfo(info.SentenceEnglish, AppConfigDataInfo.UnisoundKey, Environment.MachineName, info.RecordFileName + ".wav", 0);
                if (res?.ResultInfo != null)
                {
                    // Re-scoring the same sentence replaces its entry, so each sentence counts
                    // once when the work is submitted.
                    sentenceScores[info] = res.ResultInfo;
                    info.ScoreText = res.ResultInfo.Score.ChinaRound(0).ToString();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"{this}___{ex.Message}");
            }
        }

        /// <summary>
        /// 提交跟读
        /// </summary>
        public async Task SubmitFollowRead()
        {
            var res = await SubmitFollowReadLog();
            // A null result means no sentence has been scored, so the user is asked to read first;
            // otherwise the server's message is shown.
            NotifyInfo(res == null ? "请先跟读句子" : res.Msg);
        }

        /// <summary>
        /// 把已评测的句子作为一个跟读作品上传; 没有已评测的句子时不上传, 返回 null
        /// </summary>
        public async Task<DataResponse<List<CourseFollowReadResultDataInfo>>> SubmitFollowReadLog()
        {
            // Keeps list order and drops every sentence that has no stored score.
            var readList = FollowReadSentenceList?.Where(sentenceScores.ContainsKey).ToList();
            if (!(readList?.Count > 0))
            {
                return null;
            }
            // 各句录音(16 kHz 16 位单声道, 每毫秒 32 字节)接成一个 WAV 上传(类型 3: 录音), 记下各句在其中的起止毫秒
            var sentences = new List<CourseFollowReadLogSentenceInfo>();
            using var record = new MemoryStream();
            // The header is first written with a data length of 0 and rewritten once the total PCM
            // length is known.
            MediaOperate.WriteWaveHeader(record, 16000, 1, 16, 0);
            foreach (var p in readList)
            {
                // Skipping 44 bytes assumes each recording has a plain 44-byte WAV header.
                var pcm = File.ReadAllBytes(p.RecordFileName + ".wav").Skip(44).ToArray();
                // Offsets are taken before this sentence's PCM is appended, so if the first clip
                // has 64000 bytes it spans 0–2000 ms and the next clip starts at 2000.
                sentences.Add(new CourseFollowReadLogSentenceInfo { SentenceEnglish = p.SentenceEnglish, SentenceStart = (int)(record.Length - 44) / 32, SentenceEnd = (int)(record.Length - 44 + pcm.Length) / 32 });
                record.Write(pcm);
            }
            MediaOperate.WriteWaveHeader(record, 16000, 1, 16, record.Length - 44);
            // Rewinds the stream so the upload reads the whole file from its first byte.
            record.Position = 0;
            var audioUrl = await FileService.ServiceInstance.FileUpload(3, $"speaking/{ServiceReqInfo.RequestUID}/{MediaId}_{DateTime.Now:yyyyMMddHHmmssfff}.wav", record);
            // 准确度、流利度、完整度为评测的 [0,7] 分, 换算成百分制
            var lines = readList.SelectMany(p => sentenceScores[p].SentenceList).ToList();
            var log = new CourseFollowReadLogUpInfo
            {
                ArticleId = MediaId,
                ProgramId = ProgramId,
                ArticleTitle = MediaName,
                UsedTime = (int)(DateTime.Now - startTime).TotalSeconds,
                Point = (int)readList.Average(p => sentenceScores[p].Score).ChinaRound(0),
                Accuracy = (int)(lines.Average(p => p.Pronunciation) * 100 / 7).ChinaRound(0),
                Fluency = (int)(lines.Average(p => p.Fluency) * 100 / 7).ChinaRound(0),
                Integrity = (int)(lines.Average(p => p.Integrity) * 100 / 7).ChinaRound(0),
                AudioUrl = audioUrl,
                SentenceList = sentences
            };
            // Sends a single log entry, wrapped in a list, through DataHandle and returns its
            // response.
            return await DataHandle(() => CourseService.ServiceInstance.SetCourseFollowReadLogInfo(new List<CourseFollowReadLogUpInfo> { log }));
        }
    }
}
