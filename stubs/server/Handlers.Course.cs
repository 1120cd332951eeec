// Stand-in for the program's backend: the video and listening course API names and the media files, written from the
// client's callers (RaldaVel/CourseService.cs: the listen_video_* and course_* methods; the view models in
// ValdaTor/src/ZalriVik/ViewModels/Course*.cs; ServiceReqInfo.PlayAudioHost/DownAudioHost for the media route).
//
// Kinds in data.json:
//   "course_video_categories" {id, catname, icon}; "course_video_topics" (albums) {id, catid, title, thumb, is_book,
//   is_vip, intro, hits}; "course_videos" (a video lesson in the shape of the client's CourseVideoDetailInfo, mp4url
//   relative to the media route, plus topicid); "course_sign_medals" {kind continue|total, need_day, pic};
//   "course_listen_types" (the listening courses' filter groups, as CourseFilterDataInfo); "course_listens"
//   (listening courses as CourseDataItemInfo, plus intro, grade and filters {operation_type: operation_value});
//   "course_listen_lessons" (a course's lessons as DefaultArticleItemInfoRes, plus content: the sentences as
//   ChapterContentInfo; download/playurl relative to the media route).
// Per-user state, each item carrying its uid: "course_video_logs" (finished video tests {log_id, uid, video_id, catid,
//   point, used_time ms, dateline s, test_result [{id, choose}], dictate_result [{id, result [{en, value, score}]}]};
//   seeded with other learners' logs), "course_topic_collects" {uid, topicid, time}, "course_listen_follows"
//   {uid, catid, time}, "course_study_logs" (listening dictation logs as CourseSentenceDictateLogInfo, plus uid,
//   credit, dateline) and "course_signs" {uid, date yyyy-MM-dd}. These are only appended to (the seeded logs in time
//   order), so "newest first" is the reverse of their order.
// The listening lessons' content (ChapterDataInfo) is CourseHandlers.LessonChapter, for v9_news_getcontent to answer.
//
// GET /media/{*path}: a generated file for a path ending .mp3 (an MPEG audio stream) or .mp4 (an MP4 with a movie
// header), its bytes and length computed from the path alone; 404 for anything else. A lesson's detail gives its video's
// protected address instead, the path ending .m3u8: an MP4 whose metadata carries a key (an iTunes-style "kei" tag), which
// the course player (RalriRel/CourseVideoPlayer) takes as the sign to load the whole file through HttpLoadStream and play
// it from that stream (the stream the word clips are saved from). HttpLoadStream decodes nothing: the bytes are the MP4.

using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ValdaTor.Server
{
    /// <summary>
    /// 视频与听力课程的接口处理方法(自成一类, 名字不与其他 Handlers 文件相冲)
    /// </summary>
    public static class CourseHandlers
    {
        #region 回复码
        const string CourseNotFound = "50060";
        const string CourseBadPara = "50061";
        const string CourseClockInRefused = "50062";
        #endregion

        #region 视频课程首页
        /// <summary>
        /// 视频课程首页: 最新的 count 个视频、topic_num 个专辑, 以及 recom_num 个听力课程(与用户年级 level 相同的在前)
        /// </summary>
        [Api("listen_video_getindexmenulistnew")]
        static ApiReply CourseHome(ApiRequest r)
        {
            var level = r.Int("level");
            var videos = r.Store.Kind("course_videos").OrderByDescending(p => (long)p["updatetime"]).Take(r.Int("count", 4));
            var topics = r.Store.Kind("course_video_topics").OrderByDescending(p => (int)p["id"]).Take(r.Int("topic_num", 4));
            var listens = r.Store.Kind("course_listens").OrderByDescending(p => (int)p["grade"] == level).ThenBy(p => (int)p["catid"]).Take(r.Int("recom_num", 3));
            return ApiReply.Ok(new JArray
            {
                new JObject { ["type"] = 0, ["channel"] = "精选视频", ["menu_list"] = new JArray(videos.Select(p => CourseVideoItem(r, p))) },
                new JObject { ["type"] = 2, ["channel"] = "视频专辑", ["topic_list"] = new JArray(topics.Select(p => CourseTopicItem(r, p))) },
                new JObject
                {
                    ["type"] = 1,
                    ["channel"] = "听力课程",
                    ["recommend_list"] = new JArray(listens.Select((p, i) => new JObject
                    {
                        ["id"] = i + 1,
                        ["level"] = p["grade"],
                        ["catid"] = p["catid"],
                        ["catname"] = p["catname"],
                        ["lmpic"] = p["lmpic"],
                        ["rank"] = int.Parse((string)p["rank"])
                    }))
                }
            });
        }

        /// <summary>
        /// 视频分类
        /// </summary>
        [Api("listen_video_gettoplist")]
        static ApiReply CourseVideoCategories(ApiRequest r) => ApiReply.Ok(r.Store.Kind("course_video_categories").DeepClone());

        /// <summary>
        /// 视频列表: catid -1 为全部分类, level 0 为全部难度, 按更新时间排序(Sort 以 asc 结尾时升序)
        /// </summary>
        [Api("listen_video_getvideolistenlist")]
        static ApiReply CourseVideoList(ApiRequest r)
        {
            var catId = r.Int("catid", -1);
            var level = r.Int("level");
            var videos = r.Store.Kind("course_videos").Where(p => (catId == -1 || (int)p["catid"] == catId) && (level == 0 || (int)p["level"] == level));
            videos = CourseIsAsc(r) ? videos.OrderBy(p => (long)p["updatetime"]) : videos.OrderByDescending(p => (long)p["updatetime"]);
            return ApiReply.Page(videos.Select(p => CourseVideoItem(r, p)), r.Int("PageIndex", 1), r.Int("PageSize", 20));
        }

        /// <summary>
        /// 专辑列表: catid -1 为全部分类, 新的在前
        /// </summary>
        [Api("listen_video_getlistentopiclist")]
        static ApiReply CourseTopicList(ApiRequest r)
        {
            var catId = r.Int("catid", -1);
            var topics = r.Store.Kind("course_video_topics").Where(p => catId == -1 || (int)p["catid"] == catId).OrderByDescending(p => (int)p["id"]);
            return ApiReply.Page(topics.Select(p => CourseTopicItem(r, p)), r.Int("PageIndex", 1), r.Int("PageSize", 20));
        }

        /// <summary>
        /// 专辑详情与其中的一页视频(按更新时间, Sort 以 asc 结尾时升序)
        /// </summary>
        [Api("listen_video_getlistenlistbytopic")]
        static ApiReply CourseTopicDetail(ApiRequest r)
        {
            var topic = CourseFind(r, "course_video_topics", "id", r.Int("topicid"));
            if (topic == null)
                return ApiReply.Fail(CourseNotFound, "专辑不存在");
            var videos = CourseTopicVideos(r, (int)topic["id"]);
            videos = CourseIsAsc(r) ? videos.OrderBy(p => (long)p["updatetime"]) : videos.OrderByDescending(p => (long)p["updatetime"]);
            var page = ApiReply.Page(videos.Select(p => CourseVideoItem(r, p)), r.Int("PageIndex", 1), r.Int("PageSize", 20));
            var item = CourseTopicItem(r, topic);
            page.Data = new JObject
            {
                ["list"] = new JArray(page.Data as IEnumerable<JObject>),
                ["count"] = item["count"],
                ["hits"] = (int)topic["hits"] + CourseLogs(r).Count(l => videos.Any(v => (int)v["id"] == (int)l["video_id"])),
                ["catname"] = CourseFind(r, "course_video_categories", "id", (int)topic["catid"])?["catname"],
                ["title"] = topic["title"],
                ["thumb"] = topic["thumb"],
                ["intro"] = topic["intro"],
                ["is_vip"] = topic["is_vip"]
            };
            return page;
        }

        /// <summary>
        /// 同步收藏的专辑: listen 中 status 0 为收藏, 2 为取消; 回复用户收藏的全部专辑
        /// </summary>
        [Api("course_synlistens")]
        static ApiReply CourseSyncTopics(ApiRequest r)
        {
            var collects = r.Store.Kind("course_topic_collects");
            foreach (var op in (r.Body["listen"] as JArray ?? new JArray()).OfType<JObject>())
            {
                var topicId = (int?)op["topicid"] ?? 0;
                if (CourseFind(r, "course_video_topics", "id", topicId) == null)
                    continue;
                var mine = collects.Where(p => (int)p["uid"] == r.User.Uid && (int)p["topicid"] == topicId).ToList();
                if ((int?)op["status"] == 0 && mine.Count == 0)
                    collects.Add(new JObject { ["uid"] = r.User.Uid, ["topicid"] = topicId, ["time"] = DateTimeOffset.Now.ToUnixTimeSeconds() });
                else if ((int?)op["status"] == 2)
                    mine.ForEach(p => p.Remove());
            }
            return ApiReply.Ok(collects.Where(p => (int)p["uid"] == r.User.Uid).Reverse()
                .Select(p => CourseTopicItem(r, CourseFind(r, "course_video_topics", "id", (int)p["topicid"]))).ToList());
        }
        #endregion

        #region 视频课程学习
        /// <summary>
        /// 视频课程详情: 字幕句子(含听写的空)、重点单词、选择题
        /// </summary>
        [Api("listen_video_getvideoextensivelisten")]
        static ApiReply CourseVideoDetail(ApiRequest r)
        {
            var video = CourseFind(r, "course_videos", "id", r.Int("videoid"));
            if (video == null)
                return ApiReply.Fail(CourseNotFound, "视频不存在");
            var detail = (JObject)video.DeepClone();
            detail["mp4url"] = CourseMediaUrl(r, Path.ChangeExtension((string)video["mp4url"], ".m3u8"));
            return ApiReply.Ok(detail);
        }

        /// <summary>
        /// 提交视频测试成绩: 每条记下一次练习; 回复收下的视频及该用户练习该视频的次数(未知的视频不收)
        /// </summary>
        [Api("listen_video_addvideolistenexamgrade")]
        static ApiReply CourseVideoSubmit(ApiRequest r)
        {
            var list = (r.Body["log_list"] as JArray)?.OfType<JObject>().ToList();
            if (list == null || list.Count == 0)
                return ApiReply.Fail(CourseBadPara, "没有要提交的成绩");
            var logs = r.Store.Kind("course_video_logs");
            var result = new JArray();
            foreach (var item in list)
            {
                var video = CourseFind(r, "course_videos", "id", (int?)item["video_id"] ?? 0);
                if (video == null)
                    continue;
                var videoId = (int)video["id"];
                var count = CourseLogs(r).Count(p => (int)p["uid"] == r.User.Uid && (int)p["video_id"] == videoId) + 1;
                logs.Add(new JObject
                {
                    ["log_id"] = $"{r.User.Uid}-{videoId}-{count}",
                    ["uid"] = r.User.Uid,
                    ["video_id"] = videoId,
                    ["catid"] = video["catid"],
                    ["point"] = (int)Math.Round((double?)item["point"] ?? 0),
                    ["used_time"] = (long?)item["used_time"] ?? 0,
                    ["dateline"] = DateTimeOffset.Now.ToUnixTimeSeconds(),
                    ["test_result"] = new JArray((item["test_result"] as JArray ?? new JArray()).Select(p => new JObject { ["id"] = p["id"], ["choose"] = p["choose"] })),
                    ["dictate_result"] = new JArray((item["dictate_result"] as JArray ?? new JArray()).Select(p => new JObject
                    {
                        ["id"] = p["id"],
                        ["result"] = new JArray((p["result"] as JArray ?? new JArray()).Select(w => new JObject { ["en"] = w["en"], ["value"] = w["value"], ["score"] = w["score"] }))
                    }))
                });
                result.Add(new JObject { ["video_id"] = videoId, ["catid"] = video["catid"], ["practice_num"] = count });
            }
            return ApiReply.Ok(result, "提交成功");
        }

        /// <summary>
        /// 视频成绩排行: 每人最好的一次(分高在前, 同分用时少在前); my_sort 为自己的那次, 未上榜时 flag 为 0
        /// </summary>
        [Api("listen_video_getreadsort")]
        static ApiReply CourseVideoRank(ApiRequest r)
        {
            var video = CourseFind(r, "course_videos", "id", r.Int("video_id"));
            if (video == null)
                return ApiReply.Fail(CourseNotFound, "视频不存在");
            var best = CourseLogs(r).Where(p => (int)p["video_id"] == (int)video["id"])
                .GroupBy(p => (int)p["uid"])
                .Select(g => (Log: g.OrderByDescending(p => (int)p["point"]).ThenBy(p => (long)p["used_time"]).First(), Count: g.Count()))
                .OrderByDescending(p => (int)p.Log["point"]).ThenBy(p => (long)p.Log["used_time"])
                .Select(p => CourseRankItem(r, (int)p.Log["uid"], p.Log, p.Count))
                .ToList();
            return ApiReply.Ok(new JObject
            {
                ["list"] = new JArray(best),
                ["my_sort"] = best.FirstOrDefault(p => (int)p["user_id"] == r.User.Uid)?.DeepClone() ?? CourseRankItem(r, r.User.Uid, null, 0)
            });
        }

        /// <summary>
        /// 已完成的视频课程: 每个视频最近的一次, 新的在前
        /// </summary>
        [Api("listen_video_getlistenexamlog")]
        static ApiReply CourseVideoFinishedList(ApiRequest r)
        {
            var latest = CourseLogs(r).Where(p => (int)p["uid"] == r.User.Uid).Reverse()
                .GroupBy(p => (int)p["video_id"])
                .Select(g => (Log: g.First(), Count: g.Count()))
                .Select(p =>
                {
                    var video = CourseFind(r, "course_videos", "id", (int)p.Log["video_id"]);
                    return new JObject
                    {
                        ["dateline"] = DateTimeOffset.FromUnixTimeSeconds((long)p.Log["dateline"]).LocalDateTime.ToString("yyyy-MM-dd HH:mm"),
                        ["point"] = p.Log["point"],
                        ["video_id"] = p.Log["video_id"],
                        ["log_id"] = p.Log["log_id"],
                        ["title"] = video["title"],
                        ["mp4url"] = CourseMediaUrl(r, (string)video["mp4url"]),
                        ["thumb"] = video["thumb"],
                        ["num"] = p.Count
                    };
                }).ToList();
            var page = ApiReply.Page(latest, r.Int("PageIndex", 1), r.Int("PageSize", 20));
            page.Data = new JObject { ["list"] = new JArray(page.Data as IEnumerable<JObject>), ["total"] = latest.Count };
            return page;
        }

        /// <summary>
        /// 一次视频测试的详情: 选择题带用户的选项(choose)与得分, 听写句子的空带用户填的词(value)与得分
        /// </summary>
        [Api("listen_video_getdetailexamlog")]
        static ApiReply CourseVideoFinishedLog(ApiRequest r)
        {
            var logId = r.Str("log_id");
            var log = CourseLogs(r).FirstOrDefault(p => (int)p["uid"] == r.User.Uid && (string)p["log_id"] == logId);
            if (log == null)
                return ApiReply.Fail(CourseNotFound, "记录不存在");
            var video = CourseFind(r, "course_videos", "id", (int)log["video_id"]);
            var exams = new JArray(video["examInfo"].Select(e =>
            {
                var exam = (JObject)e.DeepClone();
                var choose = (string)log["test_result"].FirstOrDefault(p => (int)p["id"] == (int)e["id"])?["choose"] ?? "";
                exam["choose"] = choose;
                exam["point"] = choose == (string)e["answer"] ? 100 : 0;
                return exam;
            }));
            var sentences = new JArray(video["sentenceInfo"].Select(s =>
            {
                var sentence = (JObject)s.DeepClone();
                var words = log["dictate_result"].FirstOrDefault(p => (int)p["id"] == (int)s["id"])?["result"] as JArray ?? new JArray();
                foreach (var fill in sentence["filling_word"].OfType<JObject>())
                {
                    var word = words.FirstOrDefault(w => (string)w["en"] == (string)fill["en"]);
                    fill["value"] = (string)word?["value"] ?? "";
                    fill["score"] = (int?)word?["score"] ?? 0;
                }
                return sentence;
            }));
            return ApiReply.Ok(new JObject { ["examInfo"] = exams, ["sentenceInfo"] = sentences });
        }

        /// <summary>
        /// 课程动态: 其他学员完成视频课程的记录, 新的在前
        /// </summary>
        [Api("course_getdynamiclist")]
        static ApiReply CourseDynamics(ApiRequest r)
        {
            var items = CourseLogs(r).Where(p => (int)p["uid"] != r.User.Uid).Reverse().Select(p =>
            {
                var video = CourseFind(r, "course_videos", "id", (int)p["video_id"]);
                var topic = CourseFind(r, "course_video_topics", "id", (int)video["topicid"]);
                var user = r.Store.FindUser((int)p["uid"]);
                return new JObject
                {
                    ["id"] = CourseLogs(r).IndexOf(p) + 1,
                    ["catid"] = p["catid"],
                    ["vid"] = p["video_id"],
                    ["uid"] = p["uid"],
                    ["username"] = user?.UserName ?? "",
                    ["dateline"] = p["dateline"],
                    ["message"] = $"完成了视频课程《{video["title"]}》，得分{p["point"]}",
                    ["type_flag"] = "1",
                    ["icon"] = user?.Icon ?? "",
                    ["title"] = video["title"],
                    ["level"] = video["level"],
                    ["thumb"] = video["thumb"],
                    ["topicid"] = video["topicid"],
                    ["topicname"] = topic?["title"],
                    ["hits"] = CourseLogs(r).Count(l => (int)l["video_id"] == (int)video["id"])
                };
            });
            return ApiReply.Page(items, r.Int("PageIndex", 1), r.Int("PageSize", 20));
        }
        #endregion

        #region 打卡
        /// <summary>
        /// 打卡统计: 累计、连续与最长连续天数, 今天是否已打卡, 完成的视频课数与最高分; flag 为 1 时带连续与累计勋章
        /// </summary>
        [Api("listen_video_getuserlistensigncount")]
        static ApiReply CourseClockInInfo(ApiRequest r) => ApiReply.Ok(CourseClockInData(r, r.Int("flag") == 1));

        /// <summary>
        /// 打卡: 每天一次, 且当天须有一次 60 分以上的视频测试
        /// </summary>
        [Api("listen_video_addlistensign")]
        static ApiReply CourseClockIn(ApiRequest r)
        {
            var today = DateTime.Now.ToString("yyyy-MM-dd");
            var signs = r.Store.Kind("course_signs");
            if (signs.Any(p => (int)p["uid"] == r.User.Uid && (string)p["date"] == today))
                return ApiReply.Fail(CourseClockInRefused, "今天已经打过卡了");
            if (!CourseLogs(r).Any(p => (int)p["uid"] == r.User.Uid && (int)p["point"] >= 60 &&
                                        DateTimeOffset.FromUnixTimeSeconds((long)p["dateline"]).LocalDateTime.ToString("yyyy-MM-dd") == today))
                return ApiReply.Fail(CourseClockInRefused, "今天还没有完成60分以上的视频课程");
            signs.Add(new JObject { ["uid"] = r.User.Uid, ["date"] = today });
            return ApiReply.Ok(CourseClockInData(r, true), "打卡成功");
        }
        #endregion

        #region 听力课程
        /// <summary>
        /// 听力课程的筛选分组
        /// </summary>
        [Api("course_getcoursetypelist")]
        static ApiReply CourseFilterTypes(ApiRequest r) => ApiReply.Ok(r.Store.Kind("course_listen_types").DeepClone());

        /// <summary>
        /// 按筛选找听力课程: operation_type 分组中取值为 operation_value 的课程(-1 为全部), 按更新时间新的在前
        /// </summary>
        [Api("course_searchlist")]
        static ApiReply CourseFilterList(ApiRequest r)
        {
            var type = r.Str("operation_type") ?? "-1";
            var value = r.Int("operation_value", -1);
            var courses = r.Store.Kind("course_listens")
                .Where(p => type == "-1" || value == -1 || (int?)p["filters"]?[type] == value)
                .OrderByDescending(p => (string)p["updatetime"]);
            return ApiReply.Page(courses.Select(p => CourseListenItem(r, p)), r.Int("PageIndex", 1), r.Int("PageSize", 20));
        }

        /// <summary>
        /// 关注(status 1)或取消关注(status 0)听力课程
        /// </summary>
        [Api("course_attentioncourse")]
        static ApiReply CourseFollow(ApiRequest r)
        {
            var course = CourseFind(r, "course_listens", "catid", r.Int("catid"));
            if (course == null)
                return ApiReply.Fail(CourseNotFound, "课程不存在");
            var status = r.Int("status", -1);
            if (status != 0 && status != 1)
                return ApiReply.Fail(CourseBadPara, "参数错误");
            var follows = r.Store.Kind("course_listen_follows");
            var mine = follows.Where(p => (int)p["uid"] == r.User.Uid && (int)p["catid"] == (int)course["catid"]).ToList();
            if (status == 1 && mine.Count == 0)
                follows.Add(new JObject { ["uid"] = r.User.Uid, ["catid"] = course["catid"], ["time"] = DateTimeOffset.Now.ToUnixTimeMilliseconds() });
            else if (status == 0)
                mine.ForEach(p => p.Remove());
            return ApiReply.Ok(new JObject { ["catid"] = course["catid"], ["status"] = status }, status == 1 ? "关注成功" : "取消关注成功");
        }

        /// <summary>
        /// 听力课程的简介与一页课文
        /// </summary>
        [Api("course_getnewslist")]
        static ApiReply CourseLessons(ApiRequest r)
        {
            var course = CourseFind(r, "course_listens", "catid", r.Int("catid"));
            if (course == null)
                return ApiReply.Fail(CourseNotFound, "课程不存在");
            var lessons = CourseLessonsOf(r, (int)course["catid"]).ToList();
            var page = ApiReply.Page(lessons.Select(p => CourseLessonItem(course, p)), r.Int("PageIndex", 1), r.Int("PageSize", 20));
            page.Data = new JObject
            {
                ["channel"] = course["catname"],
                ["lmname"] = course["topname"],
                ["intro"] = course["intro"],
                ["lmpic"] = course["lmpic"],
                ["rank"] = int.Parse((string)course["rank"]),
                ["guanzhu"] = CourseListenItem(r, course)["guanzhu"],
                ["num"] = lessons.Count,
                ["total"] = lessons.Count,
                ["list"] = new JArray(page.Data as IEnumerable<JObject>)
            };
            return page;
        }

        /// <summary>
        /// 听力课程一篇课文的内容(ChapterDataInfo); 没有该课文时为 null
        /// </summary>
        public static JObject LessonChapter(Store store, int id)
        {
            var lesson = store.Kind("course_listen_lessons").OfType<JObject>().FirstOrDefault(p => (int?)p["id"] == id);
            if (lesson == null)
                return null;
            var course = store.Kind("course_listens").OfType<JObject>().First(p => (int)p["catid"] == (int)lesson["catid"]);
            var host = courseMediaHosts.TryGetValue(store, out var h) ? h : "/media/";
            return new JObject
            {
                ["lrc"] = "",
                ["page"] = 1,
                ["title"] = lesson["title"],
                ["mp3"] = host + (string)lesson["playurl"],
                ["playurl"] = host + (string)lesson["playurl"],
                ["download"] = host + (string)lesson["download"],
                ["ismp4srt"] = 0,
                ["type"] = lesson["type"],
                ["switch"] = lesson["switch"],
                ["catid"] = course["catid"],
                ["catname"] = course["catname"],
                ["lmpic"] = course["lmpic"],
                ["ting"] = int.Parse((string)course["ting"]),
                ["commentcount"] = 0,
                ["shareurl"] = "",
                ["content"] = lesson["content"].DeepClone()
            };
        }

        /// <summary>
        /// 我的听力课程: operation_flag 0 为关注的课程; 1 为学过的课文(每篇最近的一次)及学习统计
        /// </summary>
        [Api("course_getstudymsg")]
        static ApiReply CourseStudyMessage(ApiRequest r)
        {
            int pageIndex = r.Int("PageIndex", 1), pageSize = r.Int("PageSize", 20);
            switch (r.Int("operation_flag", -1))
            {
                case 0:
                    var followed = r.Store.Kind("course_listen_follows").Where(p => (int)p["uid"] == r.User.Uid).Reverse()
                        .Select(p => CourseListenItem(r, CourseFind(r, "course_listens", "catid", (int)p["catid"])));
                    return ApiReply.Page(followed, pageIndex, pageSize);
                case 1:
                    var logs = CourseStudyLogs(r).ToList();
                    var latest = Enumerable.Reverse(logs).GroupBy(p => (int)p["newsid"]).Select(g => CourseStudyItem(r, g.First(), logs)).ToList();
                    var page = ApiReply.Page(latest, pageIndex, pageSize);
                    page.Data = new JObject
                    {
                        ["mystudylog"] = new JObject
                        {
                            ["studycount"] = latest.Count,
                            ["seconds"] = logs.Sum(p => (int)p["seconds"]),
                            ["credits"] = logs.Sum(p => (int)p["credit"])
                        },
                        ["list"] = new JArray(page.Data as IEnumerable<JObject>)
                    };
                    return page;
                default:
                    return ApiReply.Fail(CourseBadPara, "参数错误");
            }
        }

        /// <summary>
        /// 一篇课文最近一次的听写记录(type 为练习类型); 没有时 Data 为空
        /// </summary>
        [Api("course_getstudylog")]
        static ApiReply CourseStudyLog(ApiRequest r)
        {
            int newsId = r.Int("newsid"), type = r.Int("type");
            var log = CourseStudyLogs(r).Where(p => (int)p["newsid"] == newsId && (int)p["type"] == type).LastOrDefault();
            if (log == null)
                return ApiReply.Ok(null, "暂无记录");
            var data = (JObject)log.DeepClone();
            data.Remove("uid");
            data.Remove("credit");
            data.Remove("dateline");
            return ApiReply.Ok(data);
        }

        /// <summary>
        /// 提交听写记录: 得分以各句单词的对错重算; 课课豆为比此前最好成绩多出的整十分数(每十分一颗), 加入用户的可可豆
        /// </summary>
        [Api("course_setstudycourselog")]
        static ApiReply CourseSetStudyLog(ApiRequest r)
        {
            var log = r.Body["logs"] as JObject;
            var lesson = CourseFind(r, "course_listen_lessons", "id", (int?)log?["newsid"] ?? 0);
            if (lesson == null)
                return ApiReply.Fail(CourseNotFound, "课文不存在");
            var sentences = log["sentenceinfoes"] as JArray;
            if (sentences == null || sentences.Count == 0 || (int?)log["catid"] != (int)lesson["catid"])
                return ApiReply.Fail(CourseBadPara, "听写记录不完整");
            var words = sentences.SelectMany(s => s["result"] as JArray ?? new JArray()).ToList();
            var correct = words.Count(w => (int?)w["score"] >= 100);
            var point = words.Count == 0 ? 0 : correct * 100 / words.Count;
            var type = (int?)log["type"] ?? 0;
            var best = CourseStudyLogs(r).Where(p => (int)p["newsid"] == (int)lesson["id"] && (int)p["type"] == type).Select(p => (int)p["point"]).DefaultIfEmpty(0).Max();
            var credit = Math.Max(0, point / 10 - best / 10);
            var wallet = Handlers.Wallet(r.Store, r.User.Uid);
            wallet["beans"] = (int)wallet["beans"] + credit;
            r.Store.Kind("course_study_logs").Add(new JObject
            {
                ["uid"] = r.User.Uid,
                ["catid"] = lesson["catid"],
                ["newsid"] = lesson["id"],
                ["type"] = type,
                ["point"] = point,
                ["seconds"] = Math.Max(0, (int?)log["seconds"] ?? 0),
                ["total_word_num"] = words.Count,
                ["total_correct"] = correct,
                ["sentenceinfoes"] = sentences.DeepClone(),
                ["credit"] = credit,
                ["dateline"] = DateTimeOffset.Now.ToUnixTimeMilliseconds()
            });
            return ApiReply.Ok(new JObject { ["credit"] = credit, ["point"] = point }, "提交成功");
        }
        #endregion

        #region 媒体文件
        /// <summary>
        /// 媒体地址的主机, 每个服务一个(服务启动后才知道端口)
        /// </summary>
        static readonly ConditionalWeakTable<Store, string> courseMediaHosts = new();

        /// <summary>
        /// 媒体文件: GET /media/{*path}(PlayAudioHost 与 DownAudioHost)
        /// </summary>
        [Routes]
        static void MapCourseMedia(WebApplication app)
        {
            var store = StandInServer.StoreOf(app);
            app.Lifetime.ApplicationStarted.Register(() => courseMediaHosts.AddOrUpdate(store, app.BaseAddress().TrimEnd('/') + "/media/"));
            app.MapGet("/media/{*path}", (string path) =>
            {
                var bytes = CourseMediaBytes(path ?? "");
                return bytes == null ? Results.NotFound() : Results.Bytes(bytes, path.EndsWith(".mp3", StringComparison.OrdinalIgnoreCase) ? "audio/mpeg" : "video/mp4");
            });
        }

        /// <summary>
        /// 由路径算出的媒体文件: .mp3 为 32 kbps 单声道 MPEG-1 Layer III 帧(前有空的 ID3v2 标签), .mp4 为 ftyp、moov(mvhd 记时长)
        /// 与 mdat, .m3u8(受保护的课程视频)为 moov 中另有 udta/meta/ilst 的 "kei" 标签(密钥)的 mp4; 时长 40–59 秒, 帧内容、时长与密钥
        /// 都由路径的 SHA-256 决定. 其他路径为 null
        /// </summary>
        static byte[] CourseMediaBytes(string path)
        {
            var isAudio = path.EndsWith(".mp3", StringComparison.OrdinalIgnoreCase);
            var isKeyed = path.EndsWith(".m3u8", StringComparison.OrdinalIgnoreCase);
            if (!isAudio && !isKeyed && !path.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase))
                return null;
            var seed = SHA256.HashData(Encoding.UTF8.GetBytes(path));
            var seconds = 40 + seed[0] % 20;
            var state = BitConverter.ToUInt32(seed, 4);
            byte Next() => (byte)((state = state * 1664525u + 1013904223u) >> 24);

            using var ms = new MemoryStream();
            void Write(params byte[] b) => ms.Write(b, 0, b.Length);
            void Big32(uint v) => Write((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            if (isAudio)
            {
                Write((byte)'I', (byte)'D', (byte)'3', 3, 0, 0, 0, 0, 0, 0);
                // 144 bytes a frame of 1152 samples at 32000 Hz: 36 ms
                for (var frame = 0; frame < seconds * 1000 / 36; frame++)
                {
                    Write(0xFF, 0xFB, 0x18, 0xC4);
                    for (var i = 0; i < 140; i++)
                        ms.WriteByte(Next());
                }
            }
            else
            {
                // udta/meta(hdlr mdir)/ilst/----(mean, name "kei", data: UTF-8 text)
                byte[] Box(string type, params byte[][] parts)
                {
                    var size = 8 + parts.Sum(p => p.Length);
                    return new[] { (byte)(size >> 24), (byte)(size >> 16), (byte)(size >> 8), (byte)size }
                        .Concat(Encoding.ASCII.GetBytes(type)).Concat(parts.SelectMany(p => p)).ToArray();
                }
                var key = isKeyed ? Box("udta", Box("meta", new byte[4],
                    Box("hdlr", new byte[8], Encoding.ASCII.GetBytes("mdir"), new byte[13]),
                    Box("ilst", Box("----",
                        Box("mean", new byte[4], Encoding.ASCII.GetBytes("com.apple.iTunes")),
                        Box("name", new byte[4], Encoding.ASCII.GetBytes("kei")),
                        Box("data", new byte[] { 0, 0, 0, 1, 0, 0, 0, 0 }, Encoding.ASCII.GetBytes(Convert.ToHexString(seed, 8, 16))))))) : Array.Empty<byte>();
                Big32(20); Write(Encoding.ASCII.GetBytes("ftypisom")); Big32(0x200); Write(Encoding.ASCII.GetBytes("isom"));
                Big32((uint)(8 + 108 + key.Length)); Write(Encoding.ASCII.GetBytes("moov"));
                Big32(108); Write(Encoding.ASCII.GetBytes("mvhd"));
                Big32(0); Big32(0); Big32(0); Big32(1000); Big32((uint)seconds * 1000);
                Big32(0x00010000); Write(0x01, 0x00); Write(new byte[10]);
                foreach (var m in new uint[] { 0x00010000, 0, 0, 0, 0x00010000, 0, 0, 0, 0x40000000 })
                    Big32(m);
                Write(new byte[24]); Big32(2);
                Write(key);
                var body = seconds * 1024;
                Big32((uint)(8 + body)); Write(Encoding.ASCII.GetBytes("mdat"));
                for (var i = 0; i < body; i++)
                    ms.WriteByte(Next());
            }
            return ms.ToArray();
        }

        /// <summary>
        /// 相对路径在本服务媒体路由下的地址
        /// </summary>
        static string CourseMediaUrl(ApiRequest r, string path) =>
            (courseMediaHosts.TryGetValue(r.Store, out var host) ? host : "/media/") + (path ?? "").TrimStart('/');
        #endregion

        #region 课程数据
        static JObject CourseFind(ApiRequest r, string kind, string key, int id) =>
            r.Store.Kind(kind).OfType<JObject>().FirstOrDefault(p => (int?)p[key] == id);

        static bool CourseIsAsc(ApiRequest r) => (r.Str("Sort") ?? "").EndsWith("asc", StringComparison.OrdinalIgnoreCase);

        static List<JObject> CourseLogs(ApiRequest r) => r.Store.Kind("course_video_logs").OfType<JObject>().ToList();

        static IEnumerable<JObject> CourseStudyLogs(ApiRequest r) => r.Store.Kind("course_study_logs").OfType<JObject>().Where(p => (int)p["uid"] == r.User.Uid);

        static IEnumerable<JObject> CourseTopicVideos(ApiRequest r, int topicId) => r.Store.Kind("course_videos").OfType<JObject>().Where(p => (int)p["topicid"] == topicId);

        static IEnumerable<JObject> CourseLessonsOf(ApiRequest r, int catId) => r.Store.Kind("course_listen_lessons").OfType<JObject>().Where(p => (int)p["catid"] == catId).OrderBy(p => (int)p["id"]);

        /// <summary>
        /// 视频列表项(CourseVideoItemInfo)
        /// </summary>
        static JObject CourseVideoItem(ApiRequest r, JToken v) => new JObject
        {
            ["id"] = v["id"],
            ["mp4url"] = CourseMediaUrl(r, (string)v["mp4url"]),
            ["title"] = v["title"],
            ["catid"] = v["catid"],
            ["level"] = v["level"],
            ["length"] = v["length"],
            ["thumb"] = v["thumb"],
            ["source"] = v["source"],
            ["topicid"] = v["topicid"],
            ["is_vip"] = v["is_vip"]
        };

        /// <summary>
        /// 专辑列表项(CourseTopicItemInfo), count 为专辑中的视频数
        /// </summary>
        static JObject CourseTopicItem(ApiRequest r, JToken t) => new JObject
        {
            ["id"] = t["id"],
            ["catid"] = t["catid"],
            ["title"] = t["title"],
            ["thumb"] = t["thumb"],
            ["is_book"] = t["is_book"],
            ["count"] = CourseTopicVideos(r, (int)t["id"]).Count(),
            ["is_vip"] = t["is_vip"]
        };

        /// <summary>
        /// 听力课程列表项(CourseDataItemInfo): 关注人数、是否已关注、课文数与用户学过的课文数
        /// </summary>
        static JObject CourseListenItem(ApiRequest r, JToken c)
        {
            var catId = (int)c["catid"];
            var follows = r.Store.Kind("course_listen_follows").Where(p => (int)p["catid"] == catId).ToList();
            var item = new JObject();
            foreach (var key in new[] { "catid", "catname", "is_book", "rank", "lmpic", "classtype", "type", "updatetime", "close", "ting", "topid", "topname" })
                item[key] = c[key];
            item["guanzhu"] = (int)c["guanzhu"] + follows.Count;
            item["isattention"] = follows.Any(p => (int)p["uid"] == r.User.Uid) ? "1" : "0";
            item["num"] = CourseLessonsOf(r, catId).Count();
            item["finishcount"] = CourseStudyLogs(r).Where(p => (int)p["catid"] == catId).Select(p => (int)p["newsid"]).Distinct().Count();
            return item;
        }

        /// <summary>
        /// 课文列表项(DefaultArticleItemInfoRes)
        /// </summary>
        static JObject CourseLessonItem(JToken course, JToken l)
        {
            var item = new JObject();
            foreach (var key in new[] { "id", "title", "thumb", "download", "playurl", "type", "switch", "updatetime", "hits", "mp3len", "catid" })
                item[key] = l[key];
            item["catname"] = course["catname"];
            item["lmpic"] = course["lmpic"];
            return item;
        }

        /// <summary>
        /// 学过的课文项(CourseStudyItemInfo): 该篇的学习时长与课课豆为各次之和
        /// </summary>
        static JObject CourseStudyItem(ApiRequest r, JObject log, List<JObject> logs)
        {
            var lesson = CourseFind(r, "course_listen_lessons", "id", (int)log["newsid"]);
            var course = CourseFind(r, "course_listens", "catid", (int)lesson["catid"]);
            var ofLesson = logs.Where(p => (int)p["newsid"] == (int)lesson["id"]).ToList();
            return new JObject
            {
                ["newsid"] = lesson["id"],
                ["title"] = lesson["title"],
                ["dateline"] = ((long)log["dateline"] / 1000).ToString(),
                ["catid"] = course["catid"],
                ["catname"] = course["catname"],
                ["classtype"] = course["classtype"],
                ["lmpic"] = course["lmpic"],
                ["download"] = lesson["download"],
                ["type"] = lesson["type"],
                ["switch"] = lesson["switch"],
                ["updatetime"] = lesson["updatetime"],
                ["start_level"] = log["point"],
                ["peoplecount"] = r.Store.Kind("course_study_logs").Where(p => (int)p["newsid"] == (int)lesson["id"]).Select(p => (int)p["uid"]).Distinct().Count(),
                ["seconds"] = ofLesson.Sum(p => (int)p["seconds"]),
                ["credit"] = ofLesson.Sum(p => (int)p["credit"]),
                ["news_id"] = lesson["id"],
                ["thumb"] = lesson["thumb"]
            };
        }

        /// <summary>
        /// 排行项(BookRankSortInfo); log 为空时为未上榜的自己
        /// </summary>
        static JObject CourseRankItem(ApiRequest r, int uid, JObject log, int count)
        {
            var user = r.Store.FindUser(uid);
            return new JObject
            {
                ["user_id"] = uid,
                ["user_name"] = user?.UserName ?? "",
                ["level"] = user != null && user.Extra.TryGetValue("level", out var level) ? level : 0,
                ["icon"] = user?.Icon ?? "",
                ["flag"] = log == null ? 0 : 1,
                ["point"] = (int?)log?["point"] ?? 0,
                ["used_time"] = (int)(((long?)log?["used_time"] ?? 0) / 1000),
                ["time"] = log == null ? "" : DateTimeOffset.FromUnixTimeSeconds((long)log["dateline"]).LocalDateTime.ToString("yyyy-MM-dd HH:mm"),
                ["practice_num"] = count
            };
        }

        /// <summary>
        /// 打卡统计(CourseClockInDataInfo)
        /// </summary>
        static JObject CourseClockInData(ApiRequest r, bool withMedals)
        {
            var days = r.Store.Kind("course_signs").Where(p => (int)p["uid"] == r.User.Uid)
                .Select(p => DateTime.ParseExact((string)p["date"], "yyyy-MM-dd", null)).Distinct().OrderBy(p => p).ToList();
            int longest = 0, run = 0;
            for (var i = 0; i < days.Count; i++)
            {
                run = i > 0 && days[i - 1].AddDays(1) == days[i] ? run + 1 : 1;
                longest = Math.Max(longest, run);
            }
            var today = DateTime.Today;
            var current = days.Count > 0 && (days[^1] == today || days[^1] == today.AddDays(-1)) ? run : 0;
            var mine = CourseLogs(r).Where(p => (int)p["uid"] == r.User.Uid).ToList();
            var data = new JObject
            {
                ["continue_day"] = current,
                ["max_continue"] = longest,
                ["total_day"] = days.Count,
                ["listen_num"] = mine.Select(p => (int)p["video_id"]).Distinct().Count(),
                ["max_point"] = mine.Select(p => (int)p["point"]).DefaultIfEmpty(0).Max(),
                ["today_sgin"] = days.Contains(today) ? 1 : 0
            };
            if (withMedals)
            {
                JArray Medals(string kind, int reached) => new JArray(r.Store.Kind("course_sign_medals").Where(p => (string)p["kind"] == kind).OrderBy(p => (int)p["need_day"])
                    .Select(p => new JObject { ["need_day"] = p["need_day"], ["pic"] = p["pic"], ["is_get"] = reached >= (int)p["need_day"] ? 1 : 0 }));
                data["continue_medal"] = Medals("continue", longest);
                data["total_medal"] = Medals("total", days.Count);
            }
            return data;
        }
        #endregion
    }
}
