// Stand-in for the program's backend: the speaking-test (follow-read work) API names and the speech-scoring service,
// written from the client's callers (RaldaVel/CourseService.cs: GetCourseDynamicInfoList,
// GetCourseFollowReadRankInfo, PraiseRecordRequestSubmit, GetRecordScoreDetailInfo, SetCourseFollowReadLogInfo,
// GetMyCourseWorkInfoList, GetAudioScoreInfo) and the reply classes in RenraVex and
// ReviewInfo/HivoiceVoiceReviewInfo.cs.
//
// Data: "speaking_works" in data.json, one work (a scored recording of a chapter) per item:
//   {id, uid, username, user_ico, catid (book), news_id (chapter), title (chapter), name (book), catname (unit), thumb,
//    point, accuracy, fluency, integrity, used_time (s), audio_url, sentences [{en, start, end} ms], play_num,
//    praise_num, dateline (unix s)}
// A seeded work's audio_url is a path under this server's /media/ route (the detail answers its full address); a
// submitted work keeps the address its log carries (the uploaded recording).
// Likes given are kept at run time in "speaking_praises" {uid, id, day}: one like per user, work and day.
//
// POST /eval/mp3 (multipart: text, mode "C" English / "E" Chinese, file part "voice" = PCM WAV; headers appkey,
// session-id, device-id, X-EngineType) answers a HivoiceVoiceReviewDataInfo computed from the text and the WAV:
//   units     English words (mode C) or Chinese characters (mode E) of the text; expected time 0.4 s a word, 0.3 s a character
//   frames    20 ms frames of the recording; a frame is voiced when its RMS is above 0.02 of full scale
//   integrity 7 * min(1, voiced time / expected time)
//   fluency   7 * (voiced frames / frames from the first to the last voiced one) * min(1, expected time / voiced time)
//   pronunciation 7 * min(1, RMS of the voiced frames / 0.1)
//   score     100 * (0.4 pronunciation + 0.3 fluency + 0.3 integrity) / 7, one decimal; words share the voiced span
//             evenly, each scored 7 * (its voiced fraction) * min(1, its RMS / 0.1)
// A recording without a voiced frame scores 0. No appkey, no text or no WAV: HTTP 400 with {"errcode", "error"}.

using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ValdaTor.Server
{
    static partial class Handlers
    {
        #region 回复码
        const string SpeakingLogInvalid = "50701";
        const string SpeakingWorkMissing = "50702";
        const string SpeakingPraisedToday = "50703";
        #endregion

        #region 作品
        /// <summary>
        /// 口语作品动态: 某教材(catid 为 0 时全部)的作品, 新的在前
        /// </summary>
        [Api("text_read_articlefollowactionlist")]
        static ApiReply SpeakingDynamicList(ApiRequest r)
        {
            var catId = r.Int("catid");
            var works = SpeakingWorks(r).Where(p => catId <= 0 || (int)p["catid"] == catId)
                .OrderByDescending(p => (long)p["dateline"])
                .Select(p => SpeakingFields(p, "uid", "name", "play_num", "dateline", "news_id", "title", "thumb", "catid", "id", "point", "username", "user_ico"));
            return ApiReply.Page(works, r.Int("PageIndex", 1), r.Int("PageSize", 20));
        }

        /// <summary>
        /// 我的口语作品, 新的在前
        /// </summary>
        [Api("text_read_articlefollowhistory")]
        static ApiReply SpeakingMyWorks(ApiRequest r)
        {
            var works = SpeakingWorks(r).Where(p => (int)p["uid"] == r.User.Uid)
                .OrderByDescending(p => (long)p["dateline"])
                .Select(p => SpeakingFields(p, "name", "dateline", "id", "uid", "catid", "news_id", "point", "title", "catname", "used_time", "username", "user_ico"));
            return ApiReply.Page(works, r.Int("PageIndex", 1), r.Int("PageSize", 20));
        }

        /// <summary>
        /// 作品详情; 每看一次播放数加一
        /// </summary>
        [Api("text_read_getarticlefollowdetail")]
        static ApiReply SpeakingWorkDetail(ApiRequest r)
        {
            var work = FindSpeakingWork(r);
            if (work == null)
                return ApiReply.Fail(SpeakingWorkMissing, "作品不存在");
            work["play_num"] = (int)work["play_num"] + 1;
            var detail = SpeakingFields(work, "news_id", "title", "user_ico", "play_num", "praise_num", "point", "accuracy", "fluency", "integrity", "audio_url", "sentences");
            if ((string)work["audio_url"] is { Length: > 0 } audio && !Uri.IsWellFormedUriString(audio, UriKind.Absolute))
                detail["audio_url"] = PayStore.BaseAddressOf(r.Store) + "/media/" + audio;
            return ApiReply.Ok(detail);
        }

        /// <summary>
        /// 作品点赞: 每人每天对一个作品一次
        /// </summary>
        [Api("text_read_setarticlefollowpraise")]
        static ApiReply SpeakingWorkPraise(ApiRequest r)
        {
            var work = FindSpeakingWork(r);
            if (work == null)
                return ApiReply.Fail(SpeakingWorkMissing, "作品不存在");
            var day = DateTime.Now.ToString("yyyy-MM-dd");
            var praises = r.Store.Kind("speaking_praises");
            if (praises.Any(p => (int)p["uid"] == r.User.Uid && (string)p["id"] == (string)work["id"] && (string)p["day"] == day))
                return ApiReply.Fail(SpeakingPraisedToday, "今天已经赞过了");
            praises.Add(new JObject { ["uid"] = r.User.Uid, ["id"] = work["id"], ["day"] = day });
            work["praise_num"] = (int)work["praise_num"] + 1;
            return ApiReply.Ok(new JObject { ["praise_num"] = work["praise_num"] }, "点赞成功");
        }

        /// <summary>
        /// 章节排行: 每人取最好的作品(分高在前, 同分用时少、先交的在前), 列前 50; 我的名次总要答(没有作品时 rank 为 0)
        /// </summary>
        [Api("text_read_articlefollowsort")]
        static ApiReply SpeakingRank(ApiRequest r)
        {
            var catId = r.Int("catid");
            var newsId = r.Int("news_id");
            var works = SpeakingWorks(r).Where(p => (int)p["catid"] == catId && (int)p["news_id"] == newsId).ToList();
            var best = works.GroupBy(p => (int)p["uid"])
                .Select(g => g.OrderByDescending(p => (int)p["point"]).ThenBy(p => (int)p["used_time"]).ThenBy(p => (long)p["dateline"]).First())
                .OrderByDescending(p => (int)p["point"]).ThenBy(p => (int)p["used_time"]).ThenBy(p => (long)p["dateline"])
                .ToList();
            JObject RankItem(JToken p, int rank) => new JObject
            {
                ["id"] = p["id"],
                ["uid"] = p["uid"],
                ["username"] = p["username"],
                ["catid"] = p["catid"],
                ["rank"] = rank,
                ["praise_num"] = p["praise_num"]
            };
            var mine = best.FindIndex(p => (int)p["uid"] == r.User.Uid);
            return ApiReply.Ok(new JObject
            {
                ["title"] = works.FirstOrDefault()?["title"] ?? "",
                ["peoplecount"] = best.Count,
                ["point"] = best.Count == 0 ? 0 : (int)Math.Round(best.Average(p => (int)p["point"])),
                ["used_time"] = best.Count == 0 ? 0 : (int)Math.Round(best.Average(p => (int)p["used_time"])),
                ["my_sort"] = mine < 0
                    ? new JObject { ["id"] = null, ["uid"] = r.User.Uid, ["username"] = r.User.UserName, ["catid"] = catId, ["rank"] = 0, ["praise_num"] = 0 }
                    : RankItem(best[mine], mine + 1),
                ["list"] = new JArray(best.Take(50).Select((p, i) => RankItem(p, i + 1)))
            });
        }

        /// <summary>
        /// 上传跟读记录: 每条成为我的一个作品; 回复作品 id 与打败的人数百分比(同章节其他人最好成绩低于本次的占比)
        /// </summary>
        [Api("text_read_setarticlefollownewlog")]
        static ApiReply SpeakingSetLog(ApiRequest r)
        {
            if (r.Body["logs"] is not JArray logs || logs.Count == 0)
                return ApiReply.Fail(SpeakingLogInvalid, "没有跟读记录");
            foreach (var log in logs)
            {
                if ((int?)log["news_id"] is not > 0 || (int?)log["catid"] is not > 0)
                    return ApiReply.Fail(SpeakingLogInvalid, "跟读记录缺少章节");
                foreach (var key in new[] { "point", "accuracy", "fluency", "integrity" })
                    if ((int?)log[key] is not (>= 0 and <= 100))
                        return ApiReply.Fail(SpeakingLogInvalid, "跟读记录的分数应在 0 到 100 之间");
            }

            var works = r.Store.Kind("speaking_works");
            var result = new JArray();
            foreach (var log in logs)
            {
                int catId = (int)log["catid"], newsId = (int)log["news_id"], point = (int)log["point"];
                var same = works.Where(p => (int)p["catid"] == catId && (int)p["news_id"] == newsId).ToList();
                var work = new JObject
                {
                    ["id"] = (works.Select(p => long.TryParse((string)p["id"], out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1).ToString(CultureInfo.InvariantCulture),
                    ["uid"] = r.User.Uid,
                    ["username"] = r.User.UserName,
                    ["user_ico"] = r.User.Icon ?? "",
                    ["catid"] = catId,
                    ["news_id"] = newsId,
                    ["title"] = (string)log["title"] ?? (string)same.FirstOrDefault()?["title"] ?? "",
                    ["name"] = (string)same.FirstOrDefault()?["name"] ?? "",
                    ["catname"] = (string)same.FirstOrDefault()?["catname"] ?? "",
                    ["thumb"] = (string)same.FirstOrDefault()?["thumb"] ?? "",
                    ["point"] = point,
                    ["accuracy"] = log["accuracy"],
                    ["fluency"] = log["fluency"],
                    ["integrity"] = log["integrity"],
                    ["used_time"] = Math.Max(0, (int?)log["used_time"] ?? 0),
                    ["audio_url"] = (string)log["audio_url"] ?? "",
                    ["sentences"] = log["sentences"] is JArray s ? s : new JArray(),
                    ["play_num"] = 0,
                    ["praise_num"] = 0,
                    ["dateline"] = DateTimeOffset.Now.ToUnixTimeSeconds()
                };
                var others = same.Where(p => (int)p["uid"] != r.User.Uid).GroupBy(p => (int)p["uid"]).Select(g => g.Max(p => (int)p["point"])).ToList();
                works.Add(work);
                result.Add(new JObject
                {
                    ["id"] = work["id"],
                    ["per"] = others.Count == 0 ? 100 : others.Count(p => p < point) * 100 / others.Count,
                    ["recom_list"] = new JArray()
                });
            }
            return ApiReply.Ok(result, "提交成功");
        }

        static IEnumerable<JToken> SpeakingWorks(ApiRequest r) => r.Store.Kind("speaking_works");

        /// <summary>
        /// 参数 id 的作品; catid 给出时须是作品的教材
        /// </summary>
        static JToken FindSpeakingWork(ApiRequest r)
        {
            var catId = r.Int("catid");
            return SpeakingWorks(r).FirstOrDefault(p => (string)p["id"] == r.Str("id") && (catId <= 0 || (int)p["catid"] == catId));
        }

        /// <summary>
        /// 只取给出的字段
        /// </summary>
        static JObject SpeakingFields(JToken item, params string[] keys)
        {
            var o = new JObject();
            foreach (var k in keys)
                o[k] = item[k]?.DeepClone();
            return o;
        }
        #endregion

        #region 语音评测
        /// <summary>
        /// 语音评测: POST /eval/mp3
        /// </summary>
        [Routes]
        static void MapSpeechScoring(WebApplication app)
        {
            app.MapPost("/eval/mp3", async (HttpRequest request) =>
            {
                string Header(string h) => request.Headers.TryGetValue(h, out var v) ? v.ToString() : null;
                IResult Error(string code, string msg) =>
                    Results.Text(JsonConvert.SerializeObject(new { errcode = code, error = msg }), "application/json", Encoding.UTF8, 400);

                if (!request.HasFormContentType)
                    return Error("40001", "需要 multipart 表单");
                var form = await request.ReadFormAsync();
                if (string.IsNullOrEmpty(Header("appkey")))
                    return Error("40002", "缺少 appkey");
                var text = form["text"].ToString();
                var voice = form.Files["voice"];
                if (string.IsNullOrWhiteSpace(text))
                    return Error("40003", "缺少评测文本");
                if (voice == null)
                    return Error("40004", "缺少录音");
                byte[] wav;
                using (var ms = new MemoryStream())
                {
                    await voice.CopyToAsync(ms);
                    wav = ms.ToArray();
                }
                var samples = ReadWaveSamples(wav, out var sampleRate);
                if (samples == null)
                    return Error("40005", "录音不是 PCM WAV");

                var mode = form["mode"].ToString();
                var result = ScoreRecording(text, mode == "E", samples, sampleRate);
                result["EvalType"] = Header("X-EngineType") ?? "oral.en";
                var reply = new JObject
                {
                    ["CreateTime"] = DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                    ["Area"] = mode == "E" ? "cn" : "",
                    ["SessionId"] = Header("session-id") ?? "",
                    ["EngineResult"] = result
                };
                return Results.Text(reply.ToString(Formatting.None), "application/json", Encoding.UTF8);
            });
        }

        /// <summary>
        /// 按文件头读 PCM WAV(8 或 16 位), 各声道平均成 [-1, 1] 的单声道采样; 不是 PCM WAV 时为 null
        /// </summary>
        static float[] ReadWaveSamples(byte[] wav, out int sampleRate)
        {
            sampleRate = 0;
            if (wav.Length < 12 || Encoding.ASCII.GetString(wav, 0, 4) != "RIFF" || Encoding.ASCII.GetString(wav, 8, 4) != "WAVE")
                return null;
            int channels = 0, bits = 0, pos = 12;
            while (pos + 8 <= wav.Length)
            {
                var id = Encoding.ASCII.GetString(wav, pos, 4);
                var size = (int)Math.Min(BitConverter.ToUInt32(wav, pos + 4), (uint)(wav.Length - pos - 8));
                if (id == "fmt " && size >= 16)
                {
                    if (BitConverter.ToInt16(wav, pos + 8) != 1)
                        return null;
                    channels = BitConverter.ToInt16(wav, pos + 10);
                    sampleRate = BitConverter.ToInt32(wav, pos + 12);
                    bits = BitConverter.ToInt16(wav, pos + 22);
                }
                else if (id == "data")
                {
                    if (channels <= 0 || sampleRate <= 0 || (bits != 8 && bits != 16))
                        return null;
                    // A header written before the recording ended says 0: the data then runs to the end of the file.
                    if (size == 0)
                        size = wav.Length - pos - 8;
                    int frame = channels * bits / 8, count = size / frame;
                    var samples = new float[count];
                    for (int i = 0; i < count; i++)
                    {
                        float sum = 0;
                        for (int c = 0; c < channels; c++)
                        {
                            var at = pos + 8 + i * frame + c * bits / 8;
                            sum += bits == 16 ? BitConverter.ToInt16(wav, at) / 32768f : (wav[at] - 128) / 128f;
                        }
                        samples[i] = sum / channels;
                    }
                    return samples;
                }
                pos += 8 + size + (size & 1);
            }
            return null;
        }

        /// <summary>
        /// 以文本与录音计算评测结果(HivoiceReviewResultInfo 的形状, 见文件头的规则)
        /// </summary>
        static JObject ScoreRecording(string text, bool chinese, float[] samples, int sampleRate)
        {
            var units = (chinese ? Regex.Matches(text, @"\p{IsCJKUnifiedIdeographs}") : Regex.Matches(text, @"[A-Za-z]+(?:'[A-Za-z]+)*"))
                .Select(m => m.Value).ToList();
            if (units.Count == 0)
                units = Regex.Matches(text, @"\S+").Select(m => m.Value).ToList();
            double expected = units.Count * (chinese ? 0.3 : 0.4);

            const double frameSeconds = 0.02, voicedRms = 0.02, fullRms = 0.1;
            int frameLength = Math.Max(1, (int)(sampleRate * frameSeconds));
            var rms = new double[samples.Length / frameLength];
            for (int f = 0; f < rms.Length; f++)
            {
                double sum = 0;
                for (int i = f * frameLength; i < (f + 1) * frameLength; i++)
                    sum += samples[i] * samples[i];
                rms[f] = Math.Sqrt(sum / frameLength);
            }
            var voiced = Enumerable.Range(0, rms.Length).Where(f => rms[f] > voicedRms).ToList();

            double integrity = 0, fluency = 0, pronunciation = 0, begin = 0, end = 0;
            var words = new JArray();
            if (voiced.Count > 0)
            {
                int first = voiced[0], last = voiced[^1];
                double voicedTime = voiced.Count * frameSeconds;
                integrity = 7 * Math.Min(1, voicedTime / expected);
                fluency = 7 * ((double)voiced.Count / (last - first + 1)) * Math.Min(1, expected / voicedTime);
                pronunciation = 7 * Math.Min(1, Math.Sqrt(voiced.Average(f => rms[f] * rms[f])) / fullRms);
                begin = first * frameSeconds;
                end = (last + 1) * frameSeconds;
            }
            double span = (end - begin) / units.Count;
            for (int w = 0; w < units.Count; w++)
            {
                double wBegin = begin + w * span, wEnd = wBegin + span, wScore = 0, wRms = 0;
                var frames = Enumerable.Range(0, rms.Length).Where(f => (f + 0.5) * frameSeconds >= wBegin && (f + 0.5) * frameSeconds < wEnd).ToList();
                if (frames.Count > 0)
                {
                    wRms = Math.Sqrt(frames.Average(f => rms[f] * rms[f]));
                    wScore = 7 * ((double)frames.Count(f => rms[f] > voicedRms) / frames.Count) * Math.Min(1, wRms / fullRms);
                }
                words.Add(new JObject
                {
                    ["begin"] = Math.Round(wBegin, 2),
                    ["end"] = Math.Round(wEnd, 2),
                    ["score"] = Math.Round(wScore, 2),
                    ["text"] = units[w],
                    ["type"] = 1,
                    ["volume"] = Math.Round(Math.Min(1, wRms / fullRms), 2),
                    ["StressOfWord"] = 1,
                    ["phonetic"] = ""
                });
            }
            double score = Math.Round(100 * (0.4 * pronunciation + 0.3 * fluency + 0.3 * integrity) / 7, 1);
            return new JObject
            {
                ["lines"] = new JArray(new JObject
                {
                    ["begin"] = Math.Round(begin, 2),
                    ["end"] = Math.Round(end, 2),
                    ["fluency"] = Math.Round(fluency, 2),
                    ["integrity"] = Math.Round(integrity, 2),
                    ["pronunciation"] = Math.Round(pronunciation, 2),
                    ["sample"] = text,
                    ["score"] = score,
                    ["usertext"] = text,
                    ["words"] = words
                }),
                ["score"] = score,
                ["version"] = "stand-in 1"
            };
        }
        #endregion
    }
}
