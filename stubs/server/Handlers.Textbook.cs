// Stand-in for the program's backend: the textbook API names, written from the client's callers
// (RaldaVel/CourseService.cs: textbooks, explain courses and their chapter tests, maths unit practice,
// Chinese sync tests, the error book, reading tests; UserService.Pay.cs GetCourseBookIsPay).
//
// Seed kinds (data.json): textbooks (subject 1 English, 2 Chinese, 3 maths), excellent_courses (the explain and
// boutique courses: units → lessons; a lesson's exam lists its question ids; a book's courses carry its book_id),
// test_questions (subject 1 English, 2 Chinese, 3 maths, as the error book counts them), maths_practice_units
// (levels → question ids), chinese_test_units, reading_tests. A course's price and beans are those of its entry in
// "paycourses" (Handlers.AccountVipPay.cs); a course not on sale is free. Once bought (HasBought) the course shows playcost -1
// and its lessons are free; until then a priced lesson's content is refused except to a VIP.
// Per-user kinds, each item keyed by uid: explain_test_logs, maths_practice_logs, chinese_test_logs,
// reading_test_logs and error_topics (a wrong answer in any uploaded test enters the error book of its subject).

using Newtonsoft.Json.Linq;

namespace ValdaTor.Server
{
    static partial class Handlers
    {
        #region 回复码
        const string TextbookMissing = "50101";
        const string ExplainCourseMissing = "50102";
        const string TestLogInvalid = "50103";
        const string ExplainNotTested = "50104";
        const string TestUnitMissing = "50105";
        const string ErrorTopicMissing = "50106";
        const string ErrorSearchTypeInvalid = "50107";
        const string ExplainNotBought = "50108";
        #endregion

        /// <summary>
        /// 及格分: 讲解课测试 70 分通过
        /// </summary>
        const int ExplainPassPoint = 70;

        #region 教材
        /// <summary>
        /// 语文教材: 一个出版社(编号最小的教材所在的)及其教材
        /// </summary>
        [Api("yuwen_getcourselist")]
        static ApiReply ChineseCourseList(ApiRequest r)
        {
            var press = Textbooks(r, 2).GroupBy(p => (string)p["press_name"]).FirstOrDefault();
            return ApiReply.Ok(new JObject
            {
                ["press_name"] = press?.Key ?? "",
                ["book_list"] = new JArray(press?.Select(BookItem) ?? Enumerable.Empty<JObject>())
            });
        }

        /// <summary>
        /// 数学教材: 按出版社分组
        /// </summary>
        [Api("math_getcourselist")]
        static ApiReply MathsCourseList(ApiRequest r)
        {
            return ApiReply.Ok(new JArray(Textbooks(r, 3).GroupBy(p => (string)p["press_name"]).Select(g => new JObject
            {
                ["press_name"] = g.Key,
                ["book_list"] = new JArray(g.Select(BookItem))
            })));
        }

        /// <summary>
        /// 一本数学教材的详情
        /// </summary>
        [Api("math_getbookdetailinfo")]
        static ApiReply MathsBookDetail(ApiRequest r)
        {
            var book = Textbooks(r, 3).FirstOrDefault(p => (int)p["book_id"] == r.Int("book_id"));
            return book == null ? ApiReply.Fail(TextbookMissing, "教材不存在") : ApiReply.Ok(BookItem(book));
        }

        static IEnumerable<JObject> Textbooks(ApiRequest r, int subject) =>
            r.Store.Kind("textbooks").OfType<JObject>().Where(p => (int)p["subject"] == subject).OrderBy(p => (int)p["book_id"]);

        static JObject BookItem(JToken book) => new JObject
        {
            ["book_id"] = book["book_id"],
            ["name"] = book["name"],
            ["ico"] = book["ico"],
            ["shortname"] = book["shortname"]
        };
        #endregion

        #region 同步讲解课程
        /// <summary>
        /// 一本教材的讲解课: 各课程的单元(按页)及其课时; 课时带本用户的最近测试成绩
        /// </summary>
        [Api("v9_news_getbabysynnewslist")]
        static ApiReply BookExplainLessons(ApiRequest r)
        {
            var book = r.Store.Kind("textbooks").FirstOrDefault(p => (int)p["book_id"] == r.Int("book_id"));
            if (book == null)
                return ApiReply.Fail(TextbookMissing, "教材不存在");
            var courses = ExcellentCourses(r).Where(p => (int?)p["book_id"] == (int)book["book_id"]).ToList();
            var units = courses.SelectMany(c => c["units"].Select(u => UnitItem(r, c, u))).ToList();
            var data = new JObject
            {
                ["catname"] = book["name"],
                ["videothumb"] = courses.FirstOrDefault()?["videothumb"],
                ["intro"] = courses.FirstOrDefault()?["intro"],
                ["exam_type"] = courses.Any(c => (int?)c["exam_type"] == 1) ? 1 : 0,
                ["num"] = units.Sum(u => u["child_arr"].Count()),
                ["menu_list"] = null
            };
            return PageInto(data, "menu_list", units, r);
        }

        /// <summary>
        /// 课程详情: 课程信息加一页课时(单列表 list) 或一页单元(分组 menu_list)
        /// </summary>
        [Api("v9_news_getexcellentnewslist")]
        [Api("v9_news_getexcellentnewslisttwo")]
        static ApiReply CourseLessons(ApiRequest r)
        {
            var course = ExcellentCourses(r).FirstOrDefault(p => (int)p["catid"] == r.Int("catid"));
            if (course == null)
                return ApiReply.Fail(ExplainCourseMissing, "课程不存在");
            var units = course["units"].Select(u => UnitItem(r, course, u)).ToList();
            var data = new JObject
            {
                ["catname"] = course["catname"],
                ["videothumb"] = course["videothumb"],
                ["intro"] = course["intro"],
                ["price"] = CourseSale(r.Store, (int)course["catid"])?["price"] ?? 0,
                ["playcost"] = CoursePlayCost(r, (int)course["catid"]),
                ["num"] = units.Sum(u => u["child_arr"].Count()),
                ["total"] = course["total"],
                ["is_finish"] = course["is_finish"],
                ["hits"] = course["hits"],
                ["exam_type"] = course["exam_type"]
            };
            return r.Name.EndsWith("two")
                ? PageInto(data, "menu_list", units, r)
                : PageInto(data, "list", units.SelectMany(u => u["child_arr"]).ToList(), r);
        }

        /// <summary>
        /// 一节讲解课的内容; catid 为它所在的课程
        /// </summary>
        [Api("v9_news_getexcellentcontent")]
        static ApiReply ExplainLessonContent(ApiRequest r)
        {
            var (course, lesson) = FindLesson(r, r.Int("news_id"));
            if (lesson == null || (r.Int("catid") > 0 && (int)course["catid"] != r.Int("catid")))
                return ApiReply.Fail(ExplainCourseMissing, "课程中没有这节课");
            if (LessonPlayCost(r, course, lesson) > 0)
                return ApiReply.Fail(ExplainNotBought, "购买课程后才能学习");
            var isVideo = (int)lesson["type"] > 4;
            return ApiReply.Ok(new JObject
            {
                ["title"] = lesson["title"],
                [isVideo ? "playurl" : "mp3"] = lesson["playurl"],
                ["download"] = lesson["download"],
                ["ismp4srt"] = isVideo ? 1 : 0,
                ["type"] = lesson["type"],
                ["catid"] = course["catid"],
                ["catname"] = course["catname"],
                ["lmpic"] = course["videothumb"],
                ["commentcount"] = 0,
                ["content"] = new JArray(),
                ["teach"] = lesson["teach"] ?? new JArray()
            });
        }

        /// <summary>
        /// 课程是否已买: 买过的 playcost 为 -1, 否则为课程的可可豆价格(不卖的课程为 0)
        /// </summary>
        [Api("text_read_isbookvip")]
        static ApiReply CourseIsPaid(ApiRequest r)
        {
            var course = ExcellentCourses(r).FirstOrDefault(p => (int)p["catid"] == r.Int("course_id"));
            if (course == null)
                return ApiReply.Fail(ExplainCourseMissing, "课程不存在");
            return ApiReply.Ok(new JObject
            {
                ["playcost"] = CoursePlayCost(r, (int)course["catid"])
            });
        }

        /// <summary>
        /// 本用户看课程的可可豆价格: 买过的为 -1, 不卖的为 0
        /// </summary>
        static int CoursePlayCost(ApiRequest r, int catId) => HasBought(r.Store, r.User.Uid, catId) ? -1 : (int?)CourseSale(r.Store, catId)?["beans"] ?? 0;

        /// <summary>
        /// 本用户看一节课的价格: 免费的课、买过的课程或会员为 0
        /// </summary>
        static int LessonPlayCost(ApiRequest r, JToken course, JToken lesson) =>
            (int)lesson["is_free"] == 1 || IsVip((long)Wallet(r.Store, r.User.Uid)["vip_end"]) ? 0 : Math.Max(0, CoursePlayCost(r, (int)course["catid"]));

        static IEnumerable<JObject> ExcellentCourses(ApiRequest r) => r.Store.Kind("excellent_courses").OfType<JObject>();

        /// <summary>
        /// 课时所在的课程与课时本身; 没有时为 null
        /// </summary>
        static (JObject Course, JObject Lesson) FindLesson(ApiRequest r, int lessonId)
        {
            foreach (var course in ExcellentCourses(r))
                foreach (var lesson in course["units"].SelectMany(u => u["lessons"]).OfType<JObject>())
                    if ((int)lesson["id"] == lessonId)
                        return (course, lesson);
            return (null, null);
        }

        /// <summary>
        /// 一个单元(分组)及其课时, 课时按 Sort("inputtime asc|desc") 排序
        /// </summary>
        static JObject UnitItem(ApiRequest r, JToken course, JToken unit)
        {
            var lessons = unit["lessons"].OrderBy(p => (long)p["inputtime"]).ToList();
            if (r.Str("Sort")?.EndsWith("desc") == true)
                lessons.Reverse();
            return new JObject
            {
                ["fid"] = unit["fid"],
                ["title"] = unit["title"],
                ["child_arr"] = new JArray(lessons.Select(p => LessonItem(r, course, p)))
            };
        }

        /// <summary>
        /// 课时列表项; avg_point 为本用户最近一次测试的成绩, 没测过为 -1
        /// </summary>
        static JObject LessonItem(ApiRequest r, JToken course, JToken lesson)
        {
            var last = MyLogs(r, "explain_test_logs").Where(p => (int)p["news_id"] == (int)lesson["id"]).OrderBy(p => (long)p["time"]).LastOrDefault();
            var point = last == null ? -1 : (int)last["point"];
            return new JObject
            {
                ["id"] = lesson["id"],
                ["news_id"] = lesson["id"],
                ["title"] = lesson["title"],
                ["thumb"] = lesson["thumb"],
                ["playurl"] = lesson["playurl"],
                ["mini_playurl"] = "",
                ["download"] = lesson["download"],
                ["mp3len"] = lesson["mp3len"],
                ["is_free"] = lesson["is_free"],
                ["type"] = lesson["type"],
                ["playcost"] = LessonPlayCost(r, course, lesson),
                ["hits"] = lesson["hits"],
                ["updatetime"] = DateTimeOffset.FromUnixTimeSeconds((long)lesson["inputtime"]).ToLocalTime().ToString("yyyy-MM-dd"),
                ["catid"] = course["catid"],
                ["catname"] = course["catname"],
                ["avg_point"] = point,
                ["news_sign"] = point >= ExplainPassPoint ? 1 : 0
            };
        }

        /// <summary>
        /// data 中 key 放 items 的第 PageIndex 页(每页 PageSize), 并填好分页字段
        /// </summary>
        static ApiReply PageInto(JObject data, string key, IEnumerable<JToken> items, ApiRequest r)
        {
            var page = ApiReply.Page(items, r.Int("PageIndex", 1), r.Int("PageSize", 20));
            data[key] = new JArray(page.Data as List<JToken>);
            page.Data = data;
            return page;
        }

        static IEnumerable<JObject> MyLogs(ApiRequest r, string kind) =>
            r.Store.Kind(kind).OfType<JObject>().Where(p => (int)p["uid"] == r.User.Uid);
        #endregion

        #region 讲解课测试
        /// <summary>
        /// 数学讲解课的测试题(一套)
        /// </summary>
        [Api("text_read_getexcellentsynexammath")]
        static ApiReply ExplainMathsExam(ApiRequest r)
        {
            var (_, lesson) = FindLesson(r, r.Int("news_id"));
            if (lesson == null)
                return ApiReply.Fail(ExplainCourseMissing, "课程中没有这节课");
            var exam = FindQuestions(r, lesson["exam"]).Select(MathsQuestion).ToList();
            return ApiReply.Ok(exam.Count == 0 ? new JArray() : new JArray(new JObject { ["exam_list"] = new JArray(exam) }));
        }

        /// <summary>
        /// 语文讲解课的测试题
        /// </summary>
        [Api("text_read_getexcellentsynexamyuwen")]
        static ApiReply ExplainChineseExam(ApiRequest r)
        {
            var (_, lesson) = FindLesson(r, r.Int("news_id"));
            if (lesson == null)
                return ApiReply.Fail(ExplainCourseMissing, "课程中没有这节课");
            return ApiReply.Ok(new JArray(FindQuestions(r, lesson["exam"]).Select(ChineseQuestion)));
        }

        /// <summary>
        /// 上传讲解课测试成绩: 记下每份成绩, 答错的题进错题本(章节为这节课)
        /// </summary>
        [Api("text_read_setexcellentsyntestlog")]
        static ApiReply SetExplainTestLog(ApiRequest r)
        {
            var saved = new JArray();
            foreach (var log in (r.Body["log_list"] as JArray ?? new JArray()).OfType<JObject>())
            {
                var (course, lesson) = FindLesson(r, (int?)log["news_id"] ?? 0);
                if (lesson == null || (int)course["catid"] != ((int?)log["catid"] ?? 0) || !IsHundredPoint(log["point"]))
                    continue;
                var time = LogTime(log);
                r.Store.Kind("explain_test_logs").Add(new JObject
                {
                    ["uid"] = r.User.Uid,
                    ["catid"] = course["catid"],
                    ["news_id"] = lesson["id"],
                    ["point"] = log["point"],
                    ["used_time"] = (int?)log["used_time"] ?? 0,
                    ["time"] = time
                });
                AddErrorTopics(r, log["test_result"], (int)lesson["id"], (string)lesson["title"], time);
                saved.Add(new JObject { ["catid"] = course["catid"], ["news_id"] = lesson["id"], ["point"] = log["point"] });
            }
            return saved.Count == 0 ? ApiReply.Fail(TestLogInvalid, "没有有效的测试成绩") : ApiReply.Ok(saved, "提交成功");
        }

        /// <summary>
        /// 本课测试进度: 最近一次成绩、是否通过、测试次数(本课没有口语部分, kouyu 为 0)
        /// </summary>
        [Api("text_read_getexcellrateprogress")]
        static ApiReply ExplainTestProgress(ApiRequest r)
        {
            var (course, lesson) = FindLesson(r, r.Int("news_id"));
            if (lesson == null || (int)course["catid"] != r.Int("catid"))
                return ApiReply.Fail(ExplainCourseMissing, "课程中没有这节课");
            var logs = LessonLogs(r, (int)lesson["id"]).Where(p => (int)p["uid"] == r.User.Uid).OrderBy(p => (long)p["time"]).ToList();
            var point = logs.Count == 0 ? 0 : (int)logs.Last()["point"];
            return ApiReply.Ok(new JObject
            {
                ["syn_point"] = point,
                ["syn_pass"] = point >= ExplainPassPoint ? 1 : 0,
                ["syn_exam_num"] = logs.Count,
                ["kouyu_point"] = 0,
                ["kouyu_pass"] = 0,
                ["kouyu_exam_num"] = 0
            });
        }

        /// <summary>
        /// 课程报告: 我的最好成绩与总用时, 全部学员最好成绩的平均分与我的名次; 没测过的课没有报告
        /// </summary>
        [Api("text_read_getexcellcoursereport")]
        static ApiReply ExplainCourseReport(ApiRequest r)
        {
            var (course, lesson) = FindLesson(r, r.Int("news_id"));
            if (lesson == null || (int)course["catid"] != r.Int("catid"))
                return ApiReply.Fail(ExplainCourseMissing, "课程中没有这节课");
            var best = LessonLogs(r, (int)lesson["id"]).GroupBy(p => (int)p["uid"]).ToDictionary(g => g.Key, g => g.Max(p => (int)p["point"]));
            if (!best.TryGetValue(r.User.Uid, out var mine))
                return ApiReply.Fail(ExplainNotTested, "还没有完成本课测试");
            var myLogs = LessonLogs(r, (int)lesson["id"]).Where(p => (int)p["uid"] == r.User.Uid).ToList();
            return ApiReply.Ok(new JObject
            {
                ["syn_point"] = mine,
                ["syn_pass"] = mine >= ExplainPassPoint ? 1 : 0,
                ["syn_exam_num"] = myLogs.Count,
                ["kouyu_point"] = 0,
                ["kouyu_pass"] = 0,
                ["kouyu_exam_num"] = 0,
                ["used_time_all"] = myLogs.Sum(p => (int)p["used_time"]),
                ["avg_point"] = (int)Math.Round(best.Values.Average(), MidpointRounding.AwayFromZero),
                ["rank"] = 1 + best.Values.Count(p => p > mine),
                ["news_sign"] = mine >= ExplainPassPoint ? 1 : 0,
                ["news_sign_con"] = ExplainPassPoint
            });
        }

        static IEnumerable<JObject> LessonLogs(ApiRequest r, int lessonId) =>
            r.Store.Kind("explain_test_logs").OfType<JObject>().Where(p => (int)p["news_id"] == lessonId);
        #endregion

        #region 题目
        /// <summary>
        /// 题库中编号在 ids 中的题, 依 ids 的顺序
        /// </summary>
        static IEnumerable<JObject> FindQuestions(ApiRequest r, JToken ids) =>
            (ids ?? new JArray()).Select(id => FindQuestion(r, (int)id)).Where(p => p != null);

        static JObject FindQuestion(ApiRequest r, int id) =>
            r.Store.Kind("test_questions").OfType<JObject>().FirstOrDefault(p => (int)p["id"] == id);

        /// <summary>
        /// 数学题(MathsTestingTopicInfo): option1..option4 为各选项原文
        /// </summary>
        static JObject MathsQuestion(JObject q)
        {
            var item = QuestionCommon(q);
            foreach (var key in new[] { "question_read", "question_img", "translate", "explain", "explain_img", "remark", "option_show_type" })
                item[key] = q[key];
            var options = q["option"] as JArray;
            for (var i = 0; i < 4; i++)
                item["option" + (i + 1)] = options != null && i < options.Count ? options[i] : "";
            return item;
        }

        /// <summary>
        /// 语文题(ChineseTestingTopicInfo)
        /// </summary>
        static JObject ChineseQuestion(JObject q)
        {
            var item = QuestionCommon(q);
            foreach (var key in new[] { "question_read", "question_detail", "picture", "ligature_type" })
                item[key] = q[key];
            return item;
        }

        /// <summary>
        /// 各科题目共有的字段; 没有小题数的题算 1 小题
        /// </summary>
        static JObject QuestionCommon(JObject q) => new JObject
        {
            ["id"] = q["id"],
            ["parent_qid"] = q["parent_qid"] ?? 0,
            ["catid"] = q["catid"],
            ["knowledge_name"] = q["knowledge_name"],
            ["type"] = q["type"],
            ["grade"] = q["grade"] ?? 1,
            ["question_desc"] = q["question_desc"],
            ["question"] = q["question"],
            ["option"] = q["option"],
            ["answer"] = q["answer"],
            ["analyze"] = q["analyze"],
            ["info"] = q["info"]
        };
        #endregion

        #region 数学单元练习
        /// <summary>
        /// 一本数学教材的练习单元
        /// </summary>
        [Api("math_getsynexamunitlist")]
        static ApiReply MathsPracticeUnits(ApiRequest r)
        {
            var units = r.Store.Kind("maths_practice_units").Where(p => (int)p["book_id"] == r.Int("book_id"))
                .Select(p => new JObject { ["two_unit_id"] = p["two_unit_id"], ["fromid"] = p["fromid"], ["title"] = p["title"] });
            return ApiReply.Page(units, r.Int("PageIndex", 1), r.Int("PageSize", 20));
        }

        /// <summary>
        /// 一个练习单元的关卡: 练习人数与我的最好成绩
        /// </summary>
        [Api("math_getunitsynexampeoplecount")]
        static ApiReply MathsPracticeLevels(ApiRequest r)
        {
            var unit = PracticeUnit(r);
            if (unit == null)
                return ApiReply.Fail(TestUnitMissing, "单元不存在");
            var logs = PracticeLogs(r, unit).ToList();
            return ApiReply.Ok(new JObject
            {
                ["level_list"] = new JArray(unit["levels"].Select(l =>
                {
                    var levelLogs = logs.Where(p => (int)p["level"] == (int)l["level"]).ToList();
                    return new JObject
                    {
                        ["level"] = l["level"],
                        ["user_cnt"] = levelLogs.Select(p => (int)p["uid"]).Distinct().Count(),
                        ["point"] = levelLogs.Where(p => (int)p["uid"] == r.User.Uid).Select(p => (int)p["point"]).DefaultIfEmpty(0).Max()
                    };
                }))
            });
        }

        /// <summary>
        /// 一个关卡的题目
        /// </summary>
        [Api("math_getsynexamtikudata")]
        static ApiReply MathsPracticeQuestions(ApiRequest r)
        {
            var level = PracticeUnit(r)?["levels"].FirstOrDefault(p => (int)p["level"] == r.Int("level"));
            if (level == null)
                return ApiReply.Fail(TestUnitMissing, "关卡不存在");
            return ApiReply.Ok(new JArray(FindQuestions(r, level["questions"]).Select(MathsQuestion)));
        }

        /// <summary>
        /// 上传单元练习成绩: 答错的题进错题本(章节为练习单元)
        /// </summary>
        [Api("math_setsyntestlog")]
        static ApiReply SetMathsPracticeLog(ApiRequest r)
        {
            var saved = new JArray();
            foreach (var log in (r.Body["log_list"] as JArray ?? new JArray()).OfType<JObject>())
            {
                var unit = r.Store.Kind("maths_practice_units").FirstOrDefault(p => (int)p["two_unit_id"] == ((int?)log["two_unit_id"] ?? 0));
                if (unit == null || !unit["levels"].Any(p => (int)p["level"] == ((int?)log["level"] ?? 0)) || !IsHundredPoint(log["point"]))
                    continue;
                var time = LogTime(log);
                r.Store.Kind("maths_practice_logs").Add(new JObject
                {
                    ["uid"] = r.User.Uid,
                    ["two_unit_id"] = unit["two_unit_id"],
                    ["book_id"] = unit["book_id"],
                    ["level"] = log["level"],
                    ["point"] = log["point"],
                    ["used_time"] = (int?)log["used_time"] ?? 0,
                    ["time"] = time
                });
                AddErrorTopics(r, log["test_result"], (int)unit["two_unit_id"], (string)unit["title"], time);
                saved.Add(new JObject { ["two_unit_id"] = unit["two_unit_id"], ["level"] = log["level"], ["point"] = log["point"] });
            }
            return saved.Count == 0 ? ApiReply.Fail(TestLogInvalid, "没有有效的练习成绩") : ApiReply.Ok(saved, "提交成功");
        }

        /// <summary>
        /// 一本教材的练习人数(user_cnt)与练习次数(comment_cnt)
        /// </summary>
        [Api("math_getbookrepeatcnt")]
        static ApiReply MathsPracticePersons(ApiRequest r)
        {
            var logs = r.Store.Kind("maths_practice_logs").Where(p => (int)p["book_id"] == r.Int("book_id")).ToList();
            return ApiReply.Ok(new JObject { ["user_cnt"] = logs.Select(p => (int)p["uid"]).Distinct().Count(), ["comment_cnt"] = logs.Count });
        }

        /// <summary>
        /// 单元练习排行: rank_type 1 为本单元本关, 其他为整本教材
        /// </summary>
        [Api("math_getsynexamsort")]
        static ApiReply MathsPracticeRank(ApiRequest r)
        {
            var logs = r.Store.Kind("maths_practice_logs").OfType<JObject>().Where(p => r.Int("rank_type") == 1
                ? (int)p["two_unit_id"] == r.Int("two_unit_id") && (int)p["level"] == r.Int("level")
                : (int)p["book_id"] == r.Int("book_id"));
            return ApiReply.Ok(ScoreRank(r, logs));
        }

        static JToken PracticeUnit(ApiRequest r) => r.Store.Kind("maths_practice_units")
            .FirstOrDefault(p => (int)p["two_unit_id"] == r.Int("two_unit_id") && (int)p["fromid"] == r.Int("fromid"));

        static IEnumerable<JObject> PracticeLogs(ApiRequest r, JToken unit) =>
            r.Store.Kind("maths_practice_logs").OfType<JObject>().Where(p => (int)p["two_unit_id"] == (int)unit["two_unit_id"]);
        #endregion

        #region 语文同步测试
        /// <summary>
        /// 一本语文教材的同步测试单元(按页), 课带我的最好成绩; kind_list 为同出版社的教材
        /// </summary>
        [Api("yuwen_getsyncunitlist")]
        static ApiReply ChineseTestUnits(ApiRequest r)
        {
            var book = Textbooks(r, 2).FirstOrDefault(p => (int)p["book_id"] == r.Int("book_id"));
            if (book == null)
                return ApiReply.Fail(TextbookMissing, "教材不存在");
            var units = r.Store.Kind("chinese_test_units").Where(p => (int)p["book_id"] == (int)book["book_id"]).ToList();
            var logs = MyLogs(r, "chinese_test_logs").ToList();
            var data = new JObject
            {
                ["kind_list"] = new JArray(Textbooks(r, 2).Where(p => (string)p["press_name"] == (string)book["press_name"]).Select(p => new JObject
                {
                    ["book_id"] = p["book_id"],
                    ["book_name"] = p["name"],
                    ["select"] = p == book ? 1 : 0,
                    ["length"] = r.Store.Kind("chinese_test_units").Count(u => (int)u["book_id"] == (int)p["book_id"])
                }))
            };
            return PageInto(data, "menu_list", units.Select(u => (JToken)new JObject
            {
                ["book_id"] = u["book_id"],
                ["unit_id"] = u["unit_id"],
                ["title"] = u["title"],
                ["child"] = new JArray(u["child"].Select(c => new JObject
                {
                    ["book_id"] = u["book_id"],
                    ["unit_id"] = u["unit_id"],
                    ["two_unit_id"] = c["two_unit_id"],
                    ["two_unit_name"] = c["two_unit_name"],
                    ["point"] = logs.Where(p => (int)p["two_unit_id"] == (int)c["two_unit_id"]).Select(p => (int)p["point"]).DefaultIfEmpty(0).Max()
                }))
            }).ToList(), r);
        }

        /// <summary>
        /// 一课的同步测试题
        /// </summary>
        [Api("yuwen_getsynquestionbyunit")]
        static ApiReply ChineseTestQuestions(ApiRequest r)
        {
            var lesson = ChineseTestLesson(r, r.Int("two_unit_id"));
            if (lesson == null)
                return ApiReply.Fail(TestUnitMissing, "课文不存在");
            return ApiReply.Ok(new JArray(FindQuestions(r, lesson["questions"]).Select(ChineseQuestion)));
        }

        /// <summary>
        /// 上传语文同步测试成绩: 答错的题进错题本(章节为这一课)
        /// </summary>
        [Api("yuwen_setsyntestlog")]
        static ApiReply SetChineseTestLog(ApiRequest r)
        {
            var saved = new JArray();
            foreach (var log in (r.Body["log_list"] as JArray ?? new JArray()).OfType<JObject>())
            {
                var lesson = ChineseTestLesson(r, (int?)log["two_unit_id"] ?? 0);
                if (lesson == null || !IsHundredPoint(log["point"]))
                    continue;
                var time = LogTime(log);
                r.Store.Kind("chinese_test_logs").Add(new JObject
                {
                    ["uid"] = r.User.Uid,
                    ["book_id"] = lesson.Parent.Parent.Parent["book_id"],
                    ["two_unit_id"] = lesson["two_unit_id"],
                    ["point"] = log["point"],
                    ["used_time"] = (int?)log["used_time"] ?? 0,
                    ["time"] = time
                });
                AddErrorTopics(r, log["test_result"], (int)lesson["two_unit_id"], (string)lesson["two_unit_name"], time);
                saved.Add(new JObject { ["two_unit_id"] = lesson["two_unit_id"], ["point"] = log["point"] });
            }
            return saved.Count == 0 ? ApiReply.Fail(TestLogInvalid, "没有有效的测试成绩") : ApiReply.Ok(saved, "提交成功");
        }

        /// <summary>
        /// 语文同步测试排行: rank_type 1 为这一课, 其他为整本教材
        /// </summary>
        [Api("yuwen_getsynexamsort")]
        static ApiReply ChineseTestRank(ApiRequest r)
        {
            var logs = r.Store.Kind("chinese_test_logs").OfType<JObject>().Where(p => r.Int("rank_type") == 1
                ? (int)p["two_unit_id"] == r.Int("two_unit_id")
                : (int)p["book_id"] == r.Int("book_id"));
            return ApiReply.Ok(ScoreRank(r, logs));
        }

        static JObject ChineseTestLesson(ApiRequest r, int id) => r.Store.Kind("chinese_test_units")
            .SelectMany(u => u["child"]).OfType<JObject>().FirstOrDefault(p => (int)p["two_unit_id"] == id);
        #endregion

        #region 错题本
        /// <summary>
        /// 错题的章节树: 章节(最近做错的在前)下按知识点计数
        /// </summary>
        [Api("text_read_geterrorcatidlist")]
        [Api("yuwen_geterrorcatidlist")]
        [Api("math_geterrorcatidlist")]
        static ApiReply ErrorCategories(ApiRequest r)
        {
            var topics = ErrorTopics(r).Select(p => (Topic: p, Question: FindQuestion(r, (int)p["qid"]))).Where(p => p.Question != null).ToList();
            return ApiReply.Ok(new JArray(topics.GroupBy(p => (int)p.Topic["chapter_id"])
                .OrderByDescending(g => g.Max(p => (long)p.Topic["time"]))
                .Select(g => new JObject
                {
                    ["catid"] = g.Key,
                    ["catname"] = g.First().Topic["chapter_name"],
                    ["count"] = g.Count(),
                    ["child"] = new JArray(g.GroupBy(p => (int)p.Question["catid"]).Select(k => new JObject
                    {
                        ["catid"] = k.Key,
                        ["catname"] = k.First().Question["knowledge_name"],
                        ["count"] = k.Count()
                    }))
                })));
        }

        /// <summary>
        /// 一页错题(最近做错的在前): type 3 全部, 1 一个章节, 2 一个知识点
        /// </summary>
        [Api("text_read_geterrorquestionlist")]
        [Api("yuwen_geterrorquestionlist")]
        [Api("math_geterrorquestionlist")]
        static ApiReply ErrorQuestions(ApiRequest r)
        {
            var type = r.Int("type");
            if (type < 1 || type > 3)
                return ApiReply.Fail(ErrorSearchTypeInvalid, "查询类型不正确");
            var catId = r.Int("catid");
            var items = ErrorTopics(r).OrderByDescending(p => (long)p["time"])
                .Select(p => (Topic: p, Question: FindQuestion(r, (int)p["qid"])))
                .Where(p => p.Question != null && (type == 3 || (type == 1 ? (int)p.Topic["chapter_id"] : (int)p.Question["catid"]) == catId))
                .Select(p => new JObject
                {
                    ["qid"] = p.Question["id"],
                    ["type"] = p.Question["type"],
                    ["question_desc"] = p.Question["question_desc"],
                    ["question"] = p.Question["question"],
                    ["question_read"] = p.Question["question_read"],
                    ["option"] = p.Question["option"],
                    ["answer"] = p.Question["answer"],
                    ["analyze"] = p.Question["analyze"],
                    ["time"] = p.Topic["time"]
                });
            return ApiReply.Page(items, r.Int("PageIndex", 1), r.Int("PageSize", 20));
        }

        /// <summary>
        /// 移出错题本
        /// </summary>
        [Api("text_read_deletesynerror")]
        [Api("yuwen_deletesynerror")]
        [Api("math_deletesynerror")]
        static ApiReply DeleteErrorTopic(ApiRequest r)
        {
            var topic = ErrorTopics(r).FirstOrDefault(p => (int)p["qid"] == r.Int("qid"));
            if (topic == null)
                return ApiReply.Fail(ErrorTopicMissing, "错题本中没有这道题");
            topic.Remove();
            return ApiReply.Ok(new JObject { ["status"] = 1 }, "移除成功");
        }

        /// <summary>
        /// 本用户在接口所属科目(text_read 英语 1, yuwen 语文 2, math 数学 3)的错题
        /// </summary>
        static IEnumerable<JObject> ErrorTopics(ApiRequest r)
        {
            var subject = r.Name.StartsWith("text_read_") ? 1 : r.Name.StartsWith("yuwen_") ? 2 : 3;
            return MyLogs(r, "error_topics").Where(p => (int)p["subject"] == subject).ToList();
        }

        /// <summary>
        /// 答题结果中没得满分的题记入错题本(已在本中的题换成这次的章节与时间)
        /// </summary>
        static void AddErrorTopics(ApiRequest r, JToken results, int chapterId, string chapterName, long time)
        {
            var book = r.Store.Kind("error_topics");
            foreach (var result in (results as JArray ?? new JArray()).OfType<JObject>())
            {
                var question = FindQuestion(r, (int?)result["id"] ?? 0);
                if (question == null || ((int?)result["point"] ?? 0) >= 100)
                    continue;
                var topic = book.OfType<JObject>().FirstOrDefault(p => (int)p["uid"] == r.User.Uid && (int)p["qid"] == (int)question["id"]);
                if (topic == null)
                    book.Add(topic = new JObject { ["uid"] = r.User.Uid, ["subject"] = question["subject"], ["qid"] = question["id"] });
                topic["chapter_id"] = chapterId;
                topic["chapter_name"] = chapterName;
                topic["time"] = time;
            }
        }
        #endregion

        #region 课外阅读
        /// <summary>
        /// 一个学期、年级的阅读测试, 带我的最好成绩
        /// </summary>
        [Api("xueba_getoutsidereadlist")]
        static ApiReply ReadingTests(ApiRequest r)
        {
            var logs = MyLogs(r, "reading_test_logs").ToList();
            return ApiReply.Ok(new JObject
            {
                ["list"] = new JArray(r.Store.Kind("reading_tests").Where(p => (int)p["term"] == r.Int("term") && (int)p["level"] == r.Int("level")).Select(p => new JObject
                {
                    ["lessonid"] = p["lessonid"],
                    ["title"] = p["title"],
                    ["point"] = logs.Where(l => (int)l["lessonid"] == (int)p["lessonid"]).Select(l => (int)l["point"]).DefaultIfEmpty(0).Max()
                }))
            });
        }

        /// <summary>
        /// 一篇阅读测试: 短文与题目
        /// </summary>
        [Api("xueba_getoutsidereadexaminfo")]
        static ApiReply ReadingTest(ApiRequest r)
        {
            var test = ReadingTestOf(r, r.Int("lessonid"));
            if (test == null)
                return ApiReply.Fail(TestUnitMissing, "阅读不存在");
            return ApiReply.Ok(new JObject
            {
                ["lessonid"] = test["lessonid"],
                ["title"] = test["title"],
                ["content"] = test["content"],
                ["question_list"] = new JArray(FindQuestions(r, test["questions"]).Select(QuestionCommon))
            });
        }

        /// <summary>
        /// 上传阅读测试成绩: 答错的题进英语错题本(章节为这篇阅读)
        /// </summary>
        [Api("xueba_setreadtestlog")]
        static ApiReply SetReadingTestLog(ApiRequest r)
        {
            var count = 0;
            foreach (var log in (r.Body["log_list"] as JArray ?? new JArray()).OfType<JObject>())
            {
                var test = ReadingTestOf(r, (int?)log["lessonid"] ?? 0);
                if (test == null || !IsHundredPoint(log["point"]))
                    continue;
                var time = LogTime(log);
                r.Store.Kind("reading_test_logs").Add(new JObject
                {
                    ["uid"] = r.User.Uid,
                    ["lessonid"] = test["lessonid"],
                    ["point"] = log["point"],
                    ["used_time"] = (int?)log["used_time"] ?? 0,
                    ["time"] = time
                });
                AddErrorTopics(r, log["test_result"], (int)test["lessonid"], (string)test["title"], time);
                count++;
            }
            return count == 0 ? ApiReply.Fail(TestLogInvalid, "没有有效的测试成绩") : ApiReply.Ok(msg: "提交成功");
        }

        /// <summary>
        /// 阅读测试排行: searchtype 1 为这篇阅读, 其他为同年级的全部阅读
        /// </summary>
        [Api("xueba_readexamsort")]
        static ApiReply ReadingTestRank(ApiRequest r)
        {
            var test = ReadingTestOf(r, r.Int("lessonid"));
            if (test == null)
                return ApiReply.Fail(TestUnitMissing, "阅读不存在");
            var lessons = r.Int("searchtype") == 1
                ? new[] { (int)test["lessonid"] }
                : r.Store.Kind("reading_tests").Where(p => (int)p["level"] == (int)test["level"]).Select(p => (int)p["lessonid"]).ToArray();
            return ApiReply.Ok(ScoreRank(r, r.Store.Kind("reading_test_logs").OfType<JObject>().Where(p => lessons.Contains((int)p["lessonid"]))));
        }

        static JToken ReadingTestOf(ApiRequest r, int id) => r.Store.Kind("reading_tests").FirstOrDefault(p => (int)p["lessonid"] == id);
        #endregion

        #region 成绩
        /// <summary>
        /// 排行: 每人的最好成绩(同分用时少的在前), 以及我的名次项(没参加时 flag 为 0)
        /// </summary>
        static JObject ScoreRank(ApiRequest r, IEnumerable<JObject> logs)
        {
            var best = logs.GroupBy(p => (int)p["uid"])
                .Select(g => g.OrderByDescending(p => (int)p["point"]).ThenBy(p => (int)p["used_time"]).First())
                .OrderByDescending(p => (int)p["point"]).ThenBy(p => (int)p["used_time"])
                .ToList();
            JObject Item(int uid, JObject log)
            {
                var user = r.Store.FindUser(uid);
                return new JObject
                {
                    ["user_id"] = uid,
                    ["user_name"] = user?.UserName ?? "",
                    ["icon"] = user?.Icon ?? "",
                    ["level"] = user != null && user.Extra.TryGetValue("level", out var level) ? level : 0,
                    ["flag"] = log == null ? 0 : 1,
                    ["point"] = log?["point"] ?? 0,
                    ["used_time"] = log?["used_time"] ?? 0,
                    ["time"] = log == null ? "" : DateTimeOffset.FromUnixTimeSeconds((long)log["time"]).ToLocalTime().ToString("yyyy-MM-dd HH:mm"),
                    ["practice_num"] = logs.Count(p => (int)p["uid"] == uid)
                };
            }
            return new JObject
            {
                ["list"] = new JArray(best.Select(p => Item((int)p["uid"], p))),
                ["my_sort"] = Item(r.User.Uid, best.FirstOrDefault(p => (int)p["uid"] == r.User.Uid))
            };
        }

        /// <summary>
        /// 百分制成绩
        /// </summary>
        static bool IsHundredPoint(JToken point) => point?.Type == JTokenType.Integer && (int)point >= 0 && (int)point <= 100;

        /// <summary>
        /// 日志的完成时间(Unix 秒; 客户端以毫秒发来的折成秒); 没有时为现在
        /// </summary>
        static long LogTime(JObject log) => (long?)log["time"] is long t && t > 0 ? (t > 100_000_000_000 ? t / 1000 : t) : DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        #endregion
    }
}
