// Stand-in for the program's backend: the home, category, programme, media, word look-up, subscription, search,
// excellent-course and comment API names, written from the client's callers (RaldaVel/CourseService.cs:
// GetHomeCategoryArticleList, GetTodayVideoDataItemList, GetTodayDataItemList, GetCategoryInfoList,
// GetCategorySubDataItemList, GetCategoryDataItemList, GetResourceDetailListInfo, ProgramSyncDataOperate,
// GetArticleContentInfo, GetArticleContentWordsList, GetArticleContentRowingWordsInfo, GetSearchDataList,
// GetBoutiqueCourseHomeInfo, GetBoutiqueCategoryCourseList, GetBoutiqueTopicCourseList, the programme comments
// (GetProgramCommentList, WriteCommentContent, PointPraiseInfo) and the course comments (GetCourseCommentList,
// WriteCommentRequestSubmit, ReplyCommentRequestSubmit, PraiseCommentRequestSubmit, DeleteCommentInfo,
// GetCourseCommentDetailInfo); UserService.cs GetHotKeywordsList; FileService.cs GetWordsVoiceFileInfo).
//
// Kinds in data.json:
//   program_categories  {catid, catname, parentid (0 for a channel), is_child, catpic}: channels → categories →
//                       subcategories; a programme belongs to a leaf.
//   programs            {catid, catname, category, type, dir_type 0, is_book, lmpic, intro, price (yuan), playcost
//                       (beans), guanzhu, hits, sort, rank, ting, total, is_finish}: the general programmes.
//   program_articles    {id, catid, title, type, thumb, playurl, download (paths under the /media/ host), url (type 6,
//                       outside link), mp3len, hits, inputtime, is_free, playcost, ting, content [{en, cn, time}],
//                       words [{word, spell, mean}], teach}: a programme's articles. Type 3/4 audio, 5/7 video, 6 link.
//   boutique_courses    {catid, kind_id, topic_ids, dir_type, is_book, rank, guanzhu, ting, updatetime}: the excellent
//                       courses; name, price, lessons come from the excellent_courses of the same catid
//                       (Handlers.Textbook.cs). excellent_kinds {kind_id, kind_name, parent, image},
//                       excellent_topics {topic_id, topic_name}.
//   program_subscriptions {uid, catid, row_num, time}: a user's subscribed programmes.
//   comments            {id, scope "program", catid, uid, username, message, dateline, praises [uid], reply_id} or
//                       {id, scope "course", type_flag, cid, vid, uid, username, message, image, dateline, praises,
//                       replies [{id, uid, username, tousername, message, dateline}]}.
//   search_keywords     {name, count}: every search counts its keyword; /hotkeywords lists them by count.
// A priced programme or course is bought when its catid is in the user's "paid_courses" (as Handlers.AccountVipPay.cs
// records a paid order): its playcost reads -1 and its priced articles open.
//
// Routes: GET /voice/en/{word}, /voice/us/{word}: a WAV computed from the word (a tone a letter, the US voice a
// little higher); GET /hotkeywords: [{name, count}], the most searched first.

using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace ValdaTor.Server
{
    /// <summary>
    /// 首页、分类、节目、播放内容、搜索、精品课与评论的接口处理方法
    /// </summary>
    static class HomeHandlers
    {
        #region 回复码
        const string NoSuchCategory = "50501";
        const string NoSuchProgram = "50502";
        const string NotBought = "50503";
        const string NoSuchArticle = "50504";
        const string NoStudyCategory = "50505";
        const string UnknownListType = "50506";
        const string EmptyKeyword = "50507";
        const string NoSuchKind = "50508";
        const string NoSuchTopic = "50509";
        const string EmptyComment = "50510";
        const string NoSuchComment = "50511";
        const string PraisedAlready = "50512";
        const string NotOwnComment = "50513";
        const string NoRowingWord = "50514";
        #endregion

        #region 首页
        /// <summary>
        /// 首页推荐: 今日更新与今日视频(type 0, article_list)、最新上架(type 1, catid 1)、每个学习分类一行(type 1,
        /// 该分类下点击最多的 count 个节目)
        /// </summary>
        [Api("v9_news_getindexmenulistrenew")]
        static ApiReply HomeRecommend(ApiRequest r)
        {
            var studyCats = (r.Body["catidlist"] as JArray)?.OfType<JObject>().ToList() ?? new List<JObject>();
            if (studyCats.Count == 0)
                return ApiReply.Fail(NoStudyCategory, "请先选择学习阶段");
            var catIds = studyCats.Select(p => (int)p["catid"]).ToList();
            var newest = Math.Max(1, r.Int("newest_num", 3));
            var articles = Articles(r).Where(p => InCategories(r, Program(r, (int)p["catid"]), catIds))
                .OrderByDescending(p => (long)p["inputtime"]).ToList();
            var rows = new JArray
            {
                new JObject
                {
                    ["catid"] = 0, ["channel"] = "今日更新", ["type"] = 0, ["is_video"] = 0, ["is_reader"] = 0,
                    ["article_list"] = new JArray(articles.Where(p => !IsVideo(p)).Take(newest).Select(p => ArticleItem(r, p)))
                },
                new JObject
                {
                    ["catid"] = 0, ["channel"] = "今日视频", ["type"] = 0, ["is_video"] = 1, ["is_reader"] = 0,
                    ["article_list"] = new JArray(Articles(r).Where(IsVideo).OrderByDescending(p => (long)p["inputtime"]).Take(newest).Select(p => ArticleItem(r, p)))
                },
                new JObject
                {
                    ["catid"] = 1, ["channel"] = "最新上架", ["type"] = 1,
                    ["menu_list"] = new JArray(NewestPrograms(r, catIds).Take(Math.Max(1, r.Int("recom_num", 3))).Select(p => ProgramItem(r, p)))
                }
            };
            foreach (var cat in studyCats)
            {
                var catId = (int)cat["catid"];
                var count = (int?)cat["count"] ?? r.Int("articlecount", 3);
                rows.Add(new JObject
                {
                    ["catid"] = catId,
                    ["channel"] = (string)Category(r, catId)?["catname"] ?? (string)cat["catname"],
                    ["type"] = 1,
                    ["menu_list"] = new JArray(Programs(r).Where(p => InCategories(r, p, new[] { catId }))
                        .OrderByDescending(p => (int)p["hits"]).Take(count).Select(p => ProgramItem(r, p)))
                });
            }
            return ApiReply.Ok(rows);
        }

        /// <summary>
        /// 今日视频: 全部视频文章, 新的在前
        /// </summary>
        [Api("v9_news_getindexvideolist")]
        static ApiReply TodayVideos(ApiRequest r)
        {
            var videos = Articles(r).Where(IsVideo).OrderByDescending(p => (long)p["inputtime"]).Select(p => ArticleItem(r, p));
            return ApiReply.Page(videos, r.Int("PageIndex", 1), r.Int("PageSize", 20));
        }

        /// <summary>
        /// searchtype 0 今日更新: 学习分类下的文章, 新的在前; searchtype 1 最新上架: 学习分类下的节目, 最近更新的在前
        /// </summary>
        [Api("v9_news_getindexarticlelistnew")]
        static ApiReply TodayList(ApiRequest r)
        {
            var catIds = (r.Body["catidlist"] as JArray)?.Select(p => (int)p).ToList() ?? new List<int>();
            if (catIds.Count == 0)
                return ApiReply.Fail(NoStudyCategory, "请先选择学习阶段");
            var pageIndex = r.Int("PageIndex", 1);
            var pageSize = r.Int("pSize", 20);
            switch (r.Int("searchtype", -1))
            {
                case 0:
                    return ApiReply.Page(Articles(r).Where(p => InCategories(r, Program(r, (int)p["catid"]), catIds))
                        .OrderByDescending(p => (long)p["inputtime"]).Select(p => ArticleItem(r, p)), pageIndex, pageSize);
                case 1:
                    return ApiReply.Page(NewestPrograms(r, catIds).Select(p => ProgramItem(r, p)), pageIndex, pageSize);
                default:
                    return ApiReply.Fail(UnknownListType, "不支持的列表类型");
            }
        }
        #endregion

        #region 分类
        /// <summary>
        /// 频道及其分类(cmenu)
        /// </summary>
        [Api("v9_news_getchannellist")]
        static ApiReply Channels(ApiRequest r)
        {
            return ApiReply.Ok(new JArray(Categories(r).Where(p => (int)p["parentid"] == 0).Select(c => new JObject
            {
                ["catid"] = c["catid"],
                ["catname"] = c["catname"],
                ["catpic"] = c["catpic"] ?? "",
                ["catpic_wp"] = c["catpic"] ?? "",
                ["cmenu"] = new JArray(SubCategories(r, (int)c["catid"]).Select(s => new JObject
                {
                    ["catid"] = s["catid"],
                    ["catname"] = s["catname"],
                    ["is_child"] = s["is_child"]
                }))
            })));
        }

        /// <summary>
        /// 一个分类的子分类, 各带前 Num 个节目(按 sort 从大到小)
        /// </summary>
        [Api("v9_news_getsubcategorystwo")]
        static ApiReply SubCategoryPreviews(ApiRequest r)
        {
            var category = Category(r, r.Int("catid"));
            if (category == null)
                return ApiReply.Fail(NoSuchCategory, "分类不存在");
            var num = Math.Max(1, r.Int("Num", 3));
            var subs = SubCategories(r, (int)category["catid"]).Select(s =>
            {
                var programs = SortPrograms(r, Programs(r).Where(p => InCategories(r, p, new[] { (int)s["catid"] })), "sort desc").ToList();
                return new JObject
                {
                    ["catid"] = s["catid"],
                    ["channel"] = s["catname"],
                    ["type"] = programs.Select(p => (int)p["type"]).FirstOrDefault(),
                    ["menu_list"] = new JArray(programs.Take(num).Select(p => new JObject
                    {
                        ["catid"] = p["catid"],
                        ["catname"] = p["catname"],
                        ["lmpic"] = p["lmpic"],
                        ["thumb_big"] = p["lmpic"],
                        ["type"] = p["type"],
                        ["is_book"] = p["is_book"],
                        ["playcost"] = UserPlayCost(r, p),
                        ["dir_type"] = p["dir_type"]
                    }))
                };
            });
            return ApiReply.Page(subs, r.Int("PageIndex", 1), r.Int("PageSize", 100));
        }

        /// <summary>
        /// 一个分类(含子分类)的节目, 按 Sort 排序分页
        /// </summary>
        [Api("v9_news_getsubcategorys")]
        static ApiReply CategoryPrograms(ApiRequest r)
        {
            var category = Category(r, r.Int("catid"));
            if (category == null)
                return ApiReply.Fail(NoSuchCategory, "分类不存在");
            var programs = Programs(r).Where(p => InCategories(r, p, new[] { (int)category["catid"] }));
            return ApiReply.Page(SortPrograms(r, programs, r.Str("Sort")).Select(p => ProgramItem(r, p)), r.Int("PageIndex", 1), r.Int("PageSize", 20));
        }
        #endregion

        #region 节目
        /// <summary>
        /// 节目详情: 节目信息加一页文章(Sort 为 "inputtime asc|desc"); 买过的节目 playcost 为 -1
        /// </summary>
        [Api("v9_news_getnewslist")]
        static ApiReply ProgramArticles(ApiRequest r)
        {
            var program = Program(r, r.Int("catid"));
            if (program == null)
                return ApiReply.Fail(NoSuchProgram, "节目不存在");
            var articles = ProgramArticleList(r, program).OrderBy(p => (long)p["inputtime"]).ToList();
            if (r.Str("Sort")?.EndsWith("desc") == true)
                articles.Reverse();
            var page = ApiReply.Page(articles.Select(p => new JObject
            {
                ["id"] = p["id"],
                ["title"] = p["title"],
                ["thumb"] = p["thumb"],
                ["playurl"] = PlayUrl(p),
                ["download"] = p["download"],
                ["type"] = p["type"],
                ["hits"] = p["hits"],
                ["mp3len"] = p["mp3len"],
                ["updatetime"] = Date((long)p["inputtime"]),
                ["playcost"] = UserArticleCost(r, p),
                ["is_free"] = p["is_free"]
            }), r.Int("PageIndex", 1), r.Int("PageSize", 20));
            var category = Category(r, (int)program["category"]);
            page.Data = new JObject
            {
                ["channel"] = program["catname"],
                ["lmname"] = category?["catname"],
                ["lmpic"] = program["lmpic"],
                ["intro"] = program["intro"],
                ["guanzhu"] = Subscribers(r, program),
                ["num"] = articles.Count,
                ["total"] = program["total"],
                ["hits"] = program["hits"],
                ["price"] = program["price"],
                ["playcost"] = UserPlayCost(r, program),
                ["last_people"] = new JArray(r.Store.Kind("speaking_works").Where(p => (int?)p["catid"] == (int)program["catid"])
                    .OrderByDescending(p => (long?)p["dateline"] ?? 0).Select(p => (string)p["username"]).Distinct().Take(3)),
                ["list"] = new JArray(page.Data as List<JObject>)
            };
            return page;
        }

        /// <summary>
        /// 订阅同步: 先按 operation_logs 更新本用户的订阅(status 2 取消, 其余订阅并记下 row_num), 再答全部订阅
        /// </summary>
        [Api("favorites_syncmenus")]
        static ApiReply SyncSubscriptions(ApiRequest r)
        {
            var subs = r.Store.Kind("program_subscriptions");
            foreach (var log in (r.Body["operation_logs"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
            {
                var catId = (int?)log["catid"] ?? 0;
                if (ProgramInfo(r, catId) == null)
                    continue;
                var sub = subs.OfType<JObject>().FirstOrDefault(p => (int)p["uid"] == r.User.Uid && (int)p["catid"] == catId);
                if ((int?)log["status"] == 2)
                    sub?.Remove();
                else if (sub == null)
                    subs.Add(new JObject { ["uid"] = r.User.Uid, ["catid"] = catId, ["row_num"] = (int?)log["row_num"] ?? 0, ["time"] = Now });
                else
                    sub["row_num"] = (int?)log["row_num"] ?? 0;
            }
            return ApiReply.Ok(new JArray(subs.Where(p => (int)p["uid"] == r.User.Uid)
                .OrderByDescending(p => (int)p["row_num"]).ThenByDescending(p => (long)p["time"])
                .Select(p => (Sub: p, Info: ProgramInfo(r, (int)p["catid"]))).Where(p => p.Info != null)
                .Select(p => new JObject
                {
                    ["catid"] = p.Info["catid"],
                    ["catname"] = p.Info["catname"],
                    ["lmpic"] = p.Info["lmpic"],
                    ["type"] = p.Info["type"],
                    ["num"] = p.Info["num"],
                    ["row_num"] = p.Sub["row_num"],
                    ["is_book"] = p.Info["is_book"],
                    ["gid"] = 0,
                    ["dir_type"] = p.Info["dir_type"]
                })));
        }
        #endregion

        #region 播放内容
        /// <summary>
        /// 文章内容: 句子、讲解与媒体地址(相对 /media/ 的路径); 收费节目中不免费的文章要先买节目
        /// </summary>
        [Api("v9_news_getcontent")]
        static ApiReply ArticleContent(ApiRequest r)
        {
            var article = Article(r, r.Int("id"));
            if (article == null)
                return CourseHandlers.LessonChapter(r.Store, r.Int("id")) is JObject lesson ? ApiReply.Ok(lesson) : ApiReply.Fail(NoSuchArticle, "文章不存在");
            var program = Program(r, (int)article["catid"]);
            if (UserArticleCost(r, article) > 0)
                return ApiReply.Fail(NotBought, "购买课程后才能学习");
            var data = new JObject
            {
                ["title"] = article["title"],
                ["lrc"] = "",
                ["page"] = 1,
                ["mp3"] = PlayUrl(article),
                ["playurl"] = PlayUrl(article),
                ["download"] = article["download"],
                ["ismp4srt"] = IsVideo(article) ? 1 : 0,
                ["type"] = article["type"],
                ["switch"] = 1,
                ["catid"] = program["catid"],
                ["catname"] = program["catname"],
                ["lmpic"] = program["lmpic"],
                ["ting"] = article["ting"] ?? 0,
                ["commentcount"] = ProgramComments(r, (int)program["catid"]).Count(),
                ["shareurl"] = "",
                ["content"] = new JArray(article["content"].Select(p => new JObject
                {
                    ["en"] = p["en"],
                    ["cn"] = p["cn"],
                    ["time"] = p["time"],
                    ["millisecond"] = 0
                }))
            };
            if (article["teach"] != null)
                data["teach"] = article["teach"].DeepClone();
            return ApiReply.Ok(data);
        }

        /// <summary>
        /// 文章的单词
        /// </summary>
        [Api("word_getnewswordlist")]
        static ApiReply ArticleWords(ApiRequest r)
        {
            var article = Article(r, r.Int("id"));
            if (article == null)
                return ApiReply.Fail(NoSuchArticle, "文章不存在");
            return ApiReply.Ok(new JArray(article["words"]?.Select(p => new JObject
            {
                ["word"] = p["word"],
                ["spell"] = p["spell"],
                ["mean"] = p["mean"],
                ["root"] = ""
            }) ?? Enumerable.Empty<JObject>()));
        }

        /// <summary>
        /// 划词: 先查词典(word_dictionary), 再查文章的单词; 不分大小写, 去掉词两边的标点, 复数词找不到时查单数
        /// </summary>
        [Api("word_movesearch")]
        static ApiReply RowingWord(ApiRequest r)
        {
            var word = Regex.Replace(r.Str("word") ?? "", @"^[^A-Za-z]+|[^A-Za-z]+$", "");
            if (word.Length == 0)
                return ApiReply.Fail(NoRowingWord, "请选择一个英文单词");
            foreach (var w in word.Length > 2 && word.EndsWith("s", StringComparison.OrdinalIgnoreCase) ? new[] { word, word[..^1] } : new[] { word })
            {
                var entries = r.Store.Kind("word_dictionary").Select(p => p["word"]).ToList();
                var index = entries.FindIndex(p => string.Equals((string)p?["Word"], w, StringComparison.OrdinalIgnoreCase));
                if (index >= 0)
                    return ApiReply.Ok(new JObject
                    {
                        ["id"] = index + 1,
                        ["word"] = entries[index]["Word"],
                        ["spell"] = entries[index]["spell"],
                        ["american_spell"] = entries[index]["american_spell"],
                        ["meaning"] = entries[index]["meaning"],
                        ["meaning_analyse"] = entries[index]["meaning_analyse"] ?? ""
                    });
                var known = Articles(r).SelectMany(p => p["words"] ?? new JArray()).FirstOrDefault(p => string.Equals((string)p["word"], w, StringComparison.OrdinalIgnoreCase));
                if (known != null)
                    return ApiReply.Ok(new JObject
                    {
                        ["id"] = 0,
                        ["word"] = known["word"],
                        ["spell"] = known["spell"],
                        ["american_spell"] = known["spell"],
                        ["meaning"] = known["mean"],
                        ["meaning_analyse"] = ""
                    });
            }
            return ApiReply.Fail(NoRowingWord, $"没有找到单词 {word}");
        }
        #endregion

        #region 搜索
        /// <summary>
        /// 搜索: 标题含关键字的文章、名称或简介含关键字的节目与精品课; 关键字计入热搜
        /// </summary>
        [Api("v9_news_search")]
        static ApiReply Search(ApiRequest r)
        {
            var keyword = r.Str("KeyWord");
            if (string.IsNullOrEmpty(keyword))
                return ApiReply.Fail(EmptyKeyword, "请输入关键字");
            var hot = r.Store.Kind("search_keywords").FirstOrDefault(p => string.Equals((string)p["name"], keyword, StringComparison.OrdinalIgnoreCase));
            if (hot == null)
                r.Store.Kind("search_keywords").Add(new JObject { ["name"] = keyword, ["count"] = 1 });
            else
                hot["count"] = (int)hot["count"] + 1;

            bool Has(JToken text) => ((string)text)?.Contains(keyword, StringComparison.OrdinalIgnoreCase) == true;
            var size = r.Int("PageSize", 20) > 0 ? r.Int("PageSize", 20) : 20;
            return ApiReply.Ok(new JObject
            {
                ["articlelist"] = new JArray(Articles(r).Where(p => Has(p["title"])).OrderByDescending(p => (long)p["inputtime"]).Take(size).Select(p => ArticleItem(r, p))),
                ["categorylist"] = new JArray(Programs(r).Where(p => Has(p["catname"]) || Has(p["intro"])).OrderByDescending(p => (int)p["hits"]).Take(size).Select(p => ProgramItem(r, p))),
                ["classlist"] = new JArray(BoutiqueCourses(r).Where(p => Has(p.Course["catname"]) || Has(p.Course["intro"])).Take(size).Select(p => BoutiqueItem(r, p)))
            });
        }
        #endregion

        #region 精品课
        /// <summary>
        /// 精品课首页: 顶级分类、专题(topic_num 个)、热门课程(hot_num 个, 点击最多的)
        /// </summary>
        [Api("v9_news_getexcellentindex")]
        static ApiReply BoutiqueHome(ApiRequest r)
        {
            return ApiReply.Ok(new JObject
            {
                ["cate_list"] = new JArray(r.Store.Kind("excellent_kinds").Where(p => (int)p["parent"] == 0).Select(p => new JObject
                {
                    ["kind_id"] = p["kind_id"],
                    ["kind_name"] = p["kind_name"],
                    ["image"] = p["image"] ?? ""
                })),
                ["banner_list"] = new JArray(),
                ["topic_list"] = new JArray(r.Store.Kind("excellent_topics").Take(Math.Max(0, r.Int("topic_num", 4))).Select(p => p.DeepClone())),
                ["hot_list"] = new JArray(BoutiqueCourses(r).OrderByDescending(p => (int)p.Course["hits"]).Take(Math.Max(0, r.Int("hot_num", 6))).Select(p => BoutiqueItem(r, p)))
            });
        }

        /// <summary>
        /// 一个分类的精品课: kind_list 为所在顶级分类的筛选(首项"全部"即顶级分类本身), menu_list 为一页课程
        /// </summary>
        [Api("v9_news_getexcellentmenulist")]
        static ApiReply BoutiqueKindCourses(ApiRequest r)
        {
            var kinds = r.Store.Kind("excellent_kinds");
            var kind = kinds.FirstOrDefault(p => (int)p["kind_id"] == r.Int("kind_id"));
            if (kind == null)
                return ApiReply.Fail(NoSuchKind, "分类不存在");
            var top = (int)kind["parent"] == 0 ? kind : kinds.First(p => (int)p["kind_id"] == (int)kind["parent"]);
            var filters = new[] { new JObject { ["id"] = top["kind_id"], ["kind_id"] = top["kind_id"], ["top_kind_id"] = top["kind_id"], ["kind_name"] = "全部" } }
                .Concat(kinds.Where(p => (int)p["parent"] == (int)top["kind_id"]).Select(p => new JObject
                {
                    ["id"] = p["kind_id"],
                    ["kind_id"] = p["kind_id"],
                    ["top_kind_id"] = top["kind_id"],
                    ["kind_name"] = p["kind_name"]
                }));
            var kindIds = kind == top ? kinds.Where(p => (int)p["parent"] == (int)top["kind_id"]).Select(p => (int)p["kind_id"]).Append((int)top["kind_id"]).ToList()
                                      : new List<int> { (int)kind["kind_id"] };
            var page = ApiReply.Page(BoutiqueCourses(r).Where(p => kindIds.Contains((int)p.Info["kind_id"]))
                .OrderByDescending(p => (long)p.Info["updatetime"]).Select(p => BoutiqueItem(r, p)), r.Int("PageIndex", 1), r.Int("PageSize", 20));
            page.Data = new JObject { ["kind_list"] = new JArray(filters), ["menu_list"] = new JArray(page.Data as List<JObject>) };
            return page;
        }

        /// <summary>
        /// 一个专题的精品课
        /// </summary>
        [Api("v9_news_getexcellentmenulistbytopic")]
        static ApiReply BoutiqueTopicCourses(ApiRequest r)
        {
            var topicId = r.Int("topic_id");
            if (!r.Store.Kind("excellent_topics").Any(p => (int)p["topic_id"] == topicId))
                return ApiReply.Fail(NoSuchTopic, "专题不存在");
            return ApiReply.Page(BoutiqueCourses(r).Where(p => p.Info["topic_ids"]?.Any(t => (int)t == topicId) == true)
                .OrderByDescending(p => (long)p.Info["updatetime"]).Select(p => BoutiqueItem(r, p)), r.Int("PageIndex", 1), r.Int("PageSize", 20));
        }
        #endregion

        #region 节目评论
        /// <summary>
        /// 节目评论, 新的在前; reply 为所回复的评论
        /// </summary>
        [Api("v9_news_categorycommentlist")]
        static ApiReply ProgramCommentList(ApiRequest r)
        {
            var comments = ProgramComments(r, r.Int("catid")).OrderByDescending(p => (long)p["dateline"]).ThenByDescending(p => (int)p["id"]);
            return ApiReply.Page(comments.Select(p => ProgramCommentItem(r, p)), r.Int("PageIndex", 1), r.Int("PageSize", 20));
        }

        /// <summary>
        /// 发表节目评论; type 1 为回复 reply_id 那条评论
        /// </summary>
        [Api("v9_news_categorycomment")]
        static ApiReply WriteProgramComment(ApiRequest r)
        {
            var message = r.Str("message");
            if (string.IsNullOrEmpty(message))
                return ApiReply.Fail(EmptyComment, "请输入评论信息");
            var catId = r.Int("catid");
            if (ProgramInfo(r, catId) == null)
                return ApiReply.Fail(NoSuchProgram, "节目不存在");
            var replyId = 0;
            if (r.Int("type") == 1)
            {
                replyId = r.Int("reply_id");
                if (!ProgramComments(r, catId).Any(p => (int)p["id"] == replyId))
                    return ApiReply.Fail(NoSuchComment, "回复的评论不存在");
            }
            var comment = new JObject
            {
                ["id"] = NextCommentId(r),
                ["scope"] = "program",
                ["catid"] = catId,
                ["uid"] = r.User.Uid,
                ["username"] = string.IsNullOrEmpty(r.Str("username")) ? r.User.UserName : r.Str("username"),
                ["message"] = message,
                ["dateline"] = Now,
                ["praises"] = new JArray(),
                ["reply_id"] = replyId
            };
            r.Store.Kind("comments").Add(comment);
            return ApiReply.Ok(ProgramCommentItem(r, comment), "评论成功");
        }

        /// <summary>
        /// 点赞: type 1 为节目评论, 一人一条只赞一次
        /// </summary>
        [Api("v9_news_commentpraise")]
        static ApiReply PraiseProgramComment(ApiRequest r)
        {
            if (r.Int("type") != 1)
                return ApiReply.Fail(UnknownListType, "不支持的点赞类型");
            var comment = Comments(r, "program").FirstOrDefault(p => (int)p["id"] == r.Int("id"));
            if (comment == null)
                return ApiReply.Fail(NoSuchComment, "评论不存在");
            if (!Praise(comment, r.User.Uid))
                return ApiReply.Fail(PraisedAlready, "您已经赞过了");
            return ApiReply.Ok(msg: "点赞成功");
        }
        #endregion

        #region 课程评论
        /// <summary>
        /// 课程评论(type_flag 与 cid、vid 所指的课程), 新的在前; Data 为 {list, count}
        /// </summary>
        [Api("course_categroycommentlistnum")]
        static ApiReply CourseCommentList(ApiRequest r)
        {
            var comments = CourseComments(r, r.Int("type_flag"), r.Int("cid"), r.Str("vid")).ToList();
            var page = ApiReply.Page(comments.Select(p => CourseCommentItem(r, p, 2)), r.Int("PageIndex", 1), r.Int("PageSize", 20));
            page.Data = new JObject { ["count"] = comments.Count, ["list"] = new JArray(page.Data as List<JObject>) };
            return page;
        }

        /// <summary>
        /// 通用评论(type_flag 33, from_id 所指的对象), 新的在前
        /// </summary>
        [Api("comment_commentlist")]
        static ApiReply GeneralCommentList(ApiRequest r)
        {
            var comments = CourseComments(r, r.Int("type_flag"), 0, r.Str("from_id"));
            return ApiReply.Page(comments.Select(p => CourseCommentItem(r, p, 2)), r.Int("PageIndex", 1), r.Int("PageSize", 20));
        }

        /// <summary>
        /// 发表课程评论(可带图片地址)
        /// </summary>
        [Api("course_addcategroycommentoss")]
        [Api("comment_addcommentoss")]
        static ApiReply WriteCourseComment(ApiRequest r)
        {
            var message = r.Str("message");
            if (string.IsNullOrEmpty(message))
                return ApiReply.Fail(EmptyComment, "请输入评论信息");
            var typeFlag = r.Int("type_flag");
            var comment = new JObject
            {
                ["id"] = NextCommentId(r),
                ["scope"] = "course",
                ["type_flag"] = typeFlag,
                ["cid"] = typeFlag == 33 ? 0 : r.Int("cid"),
                ["vid"] = r.Str("vid") ?? "",
                ["uid"] = r.User.Uid,
                ["username"] = string.IsNullOrEmpty(r.Str("username")) ? r.User.UserName : r.Str("username"),
                ["message"] = message,
                ["image"] = r.Str("image") ?? "",
                ["dateline"] = Now,
                ["praises"] = new JArray(),
                ["replies"] = new JArray()
            };
            r.Store.Kind("comments").Add(comment);
            return ApiReply.Ok(CourseCommentItem(r, comment, 2), "评论成功");
        }

        /// <summary>
        /// 回复一条课程评论
        /// </summary>
        [Api("course_replyhost")]
        static ApiReply ReplyCourseComment(ApiRequest r)
        {
            var comment = Comments(r, "course").FirstOrDefault(p => (int)p["id"] == r.Int("comment_id"));
            if (comment == null)
                return ApiReply.Fail(NoSuchComment, "评论不存在");
            var message = r.Str("message");
            if (string.IsNullOrEmpty(message))
                return ApiReply.Fail(EmptyComment, "请输入回复内容");
            var replies = (JArray)comment["replies"];
            var reply = new JObject
            {
                ["id"] = replies.Select(p => (int)p["id"]).DefaultIfEmpty(0).Max() + 1,
                ["uid"] = r.User.Uid,
                ["username"] = string.IsNullOrEmpty(r.Str("username")) ? r.User.UserName : r.Str("username"),
                ["tousername"] = comment["username"],
                ["message"] = message,
                ["dateline"] = Now
            };
            replies.Add(reply);
            return ApiReply.Ok(ReplyItem(reply), "回复成功");
        }

        /// <summary>
        /// 课程评论点赞: status 1 赞上了, 0 已经赞过
        /// </summary>
        [Api("course_categroycommentpraise")]
        static ApiReply PraiseCourseComment(ApiRequest r)
        {
            var comment = Comments(r, "course").FirstOrDefault(p => (int)p["id"] == r.Int("comment_id"));
            if (comment == null)
                return ApiReply.Fail(NoSuchComment, "评论不存在");
            var praised = Praise(comment, r.User.Uid);
            return ApiReply.Ok(new JObject { ["status"] = praised ? 1 : 0, ["praise_num"] = comment["praises"].Count() }, praised ? "点赞成功" : "您已经赞过了");
        }

        /// <summary>
        /// 删除自己的课程评论; 成功时 Msg 为空(客户端以此判断)
        /// </summary>
        [Api("course_deletecategroycomment")]
        static ApiReply DeleteCourseComment(ApiRequest r)
        {
            var comment = Comments(r, "course").FirstOrDefault(p => (int)p["id"] == r.Int("comment_id"));
            if (comment == null)
                return ApiReply.Fail(NoSuchComment, "评论不存在");
            if ((int)comment["uid"] != r.User.Uid)
                return ApiReply.Fail(NotOwnComment, "只能删除自己的评论");
            comment.Remove();
            return ApiReply.Ok(msg: "");
        }

        /// <summary>
        /// 一条课程评论及其全部回复
        /// </summary>
        [Api("course_getcommentmsg")]
        static ApiReply CourseCommentDetail(ApiRequest r)
        {
            var comment = Comments(r, "course").FirstOrDefault(p => (int)p["id"] == r.Int("comment_id"));
            return comment == null ? ApiReply.Fail(NoSuchComment, "评论不存在") : ApiReply.Ok(CourseCommentItem(r, comment, int.MaxValue));
        }
        #endregion

        #region 发音与热搜
        /// <summary>
        /// 单词发音(WAV)与热搜关键字
        /// </summary>
        [Routes]
        static void MapHomeRoutes(WebApplication app)
        {
            app.MapGet("/voice/{accent}/{word}", (string accent, string word) =>
            {
                var wav = accent == "en" || accent == "us" ? WordVoice(word, accent == "us") : null;
                return wav == null ? Results.NotFound() : Results.Bytes(wav, "audio/wav");
            });
            app.MapGet("/hotkeywords", (Store store) =>
            {
                lock (store.Sync)
                    return Results.Text(new JArray(store.Kind("search_keywords").OrderByDescending(p => (int)p["count"]).Take(10)
                        .Select(p => new JObject { ["name"] = p["name"], ["count"] = p["count"] })).ToString(), "application/json", Encoding.UTF8);
            });
        }

        /// <summary>
        /// 单词的发音: 8 kHz 16 位单声道 WAV, 每个字母一个 90 ms 的音(音高随字母), 美音整体高一些; 不是单词时为 null
        /// </summary>
        static byte[] WordVoice(string word, bool isUS)
        {
            word = word?.Trim();
            if (string.IsNullOrEmpty(word) || word.Length > 40 || !Regex.IsMatch(word, @"^[A-Za-z][A-Za-z' \-]*$"))
                return null;
            const int rate = 8000, toneSamples = rate * 90 / 1000;
            var letters = word.ToLowerInvariant().Where(char.IsLetter).ToList();
            var samples = new short[letters.Count * toneSamples + rate / 20];
            for (int i = 0; i < letters.Count; i++)
            {
                var freq = (isUS ? 260.0 : 220.0) * Math.Pow(2, (letters[i] - 'a') / 12.0);
                for (int s = 0; s < toneSamples; s++)
                {
                    var envelope = Math.Min(1.0, Math.Min(s, toneSamples - s) / 80.0);
                    samples[i * toneSamples + s] = (short)(8000 * envelope * Math.Sin(2 * Math.PI * freq * s / rate));
                }
            }
            using var ms = new MemoryStream();
            using (var w = new BinaryWriter(ms, Encoding.ASCII, true))
            {
                w.Write(Encoding.ASCII.GetBytes("RIFF"));
                w.Write(36 + samples.Length * 2);
                w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                w.Write(16);
                w.Write((short)1);
                w.Write((short)1);
                w.Write(rate);
                w.Write(rate * 2);
                w.Write((short)2);
                w.Write((short)16);
                w.Write(Encoding.ASCII.GetBytes("data"));
                w.Write(samples.Length * 2);
                foreach (var s in samples)
                    w.Write(s);
            }
            return ms.ToArray();
        }
        #endregion

        #region 数据
        static IEnumerable<JObject> Categories(ApiRequest r) => r.Store.Kind("program_categories").OfType<JObject>();

        static JObject Category(ApiRequest r, int catId) => Categories(r).FirstOrDefault(p => (int)p["catid"] == catId);

        static IEnumerable<JObject> SubCategories(ApiRequest r, int catId) => Categories(r).Where(p => (int)p["parentid"] == catId);

        static IEnumerable<JObject> Programs(ApiRequest r) => r.Store.Kind("programs").OfType<JObject>();

        static JObject Program(ApiRequest r, int catId) => Programs(r).FirstOrDefault(p => (int)p["catid"] == catId);

        static IEnumerable<JObject> Articles(ApiRequest r) => r.Store.Kind("program_articles").OfType<JObject>();

        static JObject Article(ApiRequest r, int id) => Articles(r).FirstOrDefault(p => (int)p["id"] == id);

        static IEnumerable<JObject> ProgramArticleList(ApiRequest r, JObject program) => Articles(r).Where(p => (int)p["catid"] == (int)program["catid"]);

        static bool IsVideo(JObject article) => (int)article["type"] is 5 or 7;

        /// <summary>
        /// 外链文章(type 6)的地址为外链, 其余为 /media/ 下的路径
        /// </summary>
        static string PlayUrl(JObject article) => (int)article["type"] == 6 ? (string)article["url"] : (string)article["playurl"] ?? "";

        static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        static string Date(long unixTime) => DateTimeOffset.FromUnixTimeSeconds(unixTime).ToLocalTime().ToString("yyyy-MM-dd");

        /// <summary>
        /// 节目是否在这些分类(或其子分类)中
        /// </summary>
        static bool InCategories(ApiRequest r, JObject program, IEnumerable<int> catIds)
        {
            var ids = catIds.ToList();
            for (var cat = program == null ? null : Category(r, (int)program["category"]); cat != null; cat = Category(r, (int)cat["parentid"]))
                if (ids.Contains((int)cat["catid"]))
                    return true;
            return false;
        }

        /// <summary>
        /// Sort 为 "字段 asc|desc", 字段 sort、hits、updatetime(最新文章时间); 默认 sort desc
        /// </summary>
        static IEnumerable<JObject> SortPrograms(ApiRequest r, IEnumerable<JObject> programs, string sort)
        {
            var parts = (sort ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            Func<JObject, long> key = parts.FirstOrDefault() switch
            {
                "hits" => p => (long)p["hits"],
                "updatetime" or "inputtime" => p => (long?)LastArticle(r, p)?["inputtime"] ?? 0,
                _ => p => (long)p["sort"]
            };
            return parts.ElementAtOrDefault(1) == "asc" ? programs.OrderBy(key) : programs.OrderByDescending(key);
        }

        /// <summary>
        /// 分类中的节目, 最近更新(最新文章)的在前
        /// </summary>
        static IEnumerable<JObject> NewestPrograms(ApiRequest r, List<int> catIds) =>
            Programs(r).Where(p => InCategories(r, p, catIds)).OrderByDescending(p => (long?)LastArticle(r, p)?["inputtime"] ?? 0);

        static JObject LastArticle(ApiRequest r, JObject program) => ProgramArticleList(r, program).OrderByDescending(p => (long)p["inputtime"]).FirstOrDefault();

        static int Subscribers(ApiRequest r, JObject program) =>
            (int)program["guanzhu"] + r.Store.Kind("program_subscriptions").Count(p => (int)p["catid"] == (int)program["catid"]);

        /// <summary>
        /// 本用户看节目的价格: 买过为 -1
        /// </summary>
        static int UserPlayCost(ApiRequest r, JToken course) => Handlers.HasBought(r.Store, r.User.Uid, (int)course["catid"]) ? -1 : (int?)course["playcost"] ?? 0;

        /// <summary>
        /// 本用户看文章的价格: 免费文章或买过的节目为 0
        /// </summary>
        static int UserArticleCost(ApiRequest r, JObject article) =>
            (int)article["is_free"] == 1 || Handlers.HasBought(r.Store, r.User.Uid, (int)article["catid"]) ? 0 : (int)article["playcost"];

        /// <summary>
        /// 节目(或精品课)的订阅信息; 都不是时为 null
        /// </summary>
        static JObject ProgramInfo(ApiRequest r, int catId)
        {
            var program = Program(r, catId);
            if (program != null)
                return new JObject
                {
                    ["catid"] = catId, ["catname"] = program["catname"], ["lmpic"] = program["lmpic"], ["type"] = program["type"],
                    ["num"] = ProgramArticleList(r, program).Count(), ["is_book"] = program["is_book"], ["dir_type"] = program["dir_type"]
                };
            var course = r.Store.Kind("excellent_courses").OfType<JObject>().FirstOrDefault(p => (int)p["catid"] == catId);
            if (course == null)
                return null;
            var info = r.Store.Kind("boutique_courses").FirstOrDefault(p => (int)p["catid"] == catId);
            var lessons = course["units"]?.SelectMany(u => u["lessons"]).ToList() ?? new List<JToken>();
            return new JObject
            {
                ["catid"] = catId, ["catname"] = course["catname"], ["lmpic"] = course["videothumb"], ["type"] = (int?)lessons.FirstOrDefault()?["type"] ?? 0,
                ["num"] = lessons.Count, ["is_book"] = (int?)info?["is_book"] ?? 1, ["dir_type"] = (int?)info?["dir_type"] ?? 2
            };
        }

        /// <summary>
        /// 文章列表项(DefaultArticleItemInfoRes)
        /// </summary>
        static JObject ArticleItem(ApiRequest r, JObject article)
        {
            var program = Program(r, (int)article["catid"]);
            return new JObject
            {
                ["id"] = article["id"],
                ["news_id"] = article["id"],
                ["title"] = article["title"],
                ["thumb"] = article["thumb"],
                ["videothumb"] = article["thumb"],
                ["download"] = article["download"],
                ["playurl"] = PlayUrl(article),
                ["islrc"] = article["content"]?.Any() == true ? 1 : 0,
                ["type"] = article["type"],
                ["switch"] = 1,
                ["updatetime"] = Date((long)article["inputtime"]),
                ["hits"] = article["hits"],
                ["rank"] = program["rank"],
                ["playcost"] = UserArticleCost(r, article),
                ["downloadcost"] = 0,
                ["ismp4srt"] = IsVideo(article) ? 1 : 0,
                ["is_free"] = article["is_free"],
                ["total"] = (double)(int)program["price"],
                ["mp3len"] = article["mp3len"],
                ["catid"] = program["catid"],
                ["catname"] = program["catname"],
                ["lmpic"] = program["lmpic"],
                ["dir_type"] = program["dir_type"]
            };
        }

        /// <summary>
        /// 节目列表项(CategoryArticleItemInfoRes)
        /// </summary>
        static JObject ProgramItem(ApiRequest r, JObject program)
        {
            var last = LastArticle(r, program);
            var category = Category(r, (int)program["category"]);
            var top = category;
            while (top != null && (int)top["parentid"] != 0)
                top = Category(r, (int)top["parentid"]);
            var isLink = (int)program["type"] == 6;
            return new JObject
            {
                ["article_title"] = last?["title"] ?? "",
                ["is_book"] = program["is_book"],
                ["rank"] = program["rank"],
                ["num"] = ProgramArticleList(r, program).Count(),
                ["guanzhu"] = Subscribers(r, program),
                ["linkcount"] = program["hits"],
                ["playcost"] = UserPlayCost(r, program),
                ["price"] = program["price"],
                ["downloadcost"] = 0,
                ["videothumb"] = last?["thumb"] is JValue v && !string.IsNullOrEmpty((string)v) ? v : program["lmpic"],
                ["catid"] = program["catid"],
                ["catname"] = program["catname"],
                ["lmpic"] = program["lmpic"],
                ["timestamp"] = last?["inputtime"] ?? 0,
                ["updatetime"] = last == null ? "" : Date((long)last["inputtime"]),
                ["close"] = Handlers.HasBought(r.Store, r.User.Uid, (int)program["catid"]) ? 1 : 0,
                ["ting"] = program["ting"],
                ["type"] = program["type"],
                ["topid"] = top?["catid"] ?? 0,
                ["topname"] = top?["catname"] ?? "",
                ["play"] = 0,
                ["is_web"] = isLink ? 1 : 0,
                ["url"] = isLink ? (string)last?["url"] ?? "" : "",
                ["dir_type"] = program["dir_type"]
            };
        }

        /// <summary>
        /// 精品课: boutique_courses 的一项与同 catid 的 excellent_courses
        /// </summary>
        static IEnumerable<(JObject Info, JObject Course)> BoutiqueCourses(ApiRequest r)
        {
            var courses = r.Store.Kind("excellent_courses").OfType<JObject>().ToList();
            return r.Store.Kind("boutique_courses").OfType<JObject>()
                .Select(p => (Info: p, Course: courses.FirstOrDefault(c => (int)c["catid"] == (int)p["catid"])))
                .Where(p => p.Course != null);
        }

        /// <summary>
        /// 精品课列表项(BoutiqueCourseItemInfo); price 为元
        /// </summary>
        static JObject BoutiqueItem(ApiRequest r, (JObject Info, JObject Course) c)
        {
            var lessons = c.Course["units"]?.SelectMany(u => u["lessons"]).OrderBy(p => (long?)p["inputtime"] ?? 0).ToList() ?? new List<JToken>();
            var kind = r.Store.Kind("excellent_kinds").FirstOrDefault(p => (int)p["kind_id"] == (int)c.Info["kind_id"]);
            return new JObject
            {
                ["is_book"] = c.Info["is_book"],
                ["rank"] = c.Info["rank"],
                ["catid"] = c.Course["catid"],
                ["catname"] = c.Course["catname"],
                ["price"] = (int?)c.Course["price"] ?? 0,
                ["exam_type"] = c.Course["exam_type"] ?? 0,
                ["playcost"] = UserPlayCost(r, c.Course),
                ["guanzhu"] = c.Info["guanzhu"],
                ["lmpic"] = c.Course["videothumb"],
                ["thumb_big"] = c.Course["videothumb"],
                ["linkcount"] = c.Course["hits"],
                ["videothumb"] = c.Course["videothumb"],
                ["num"] = lessons.Count,
                ["updatetime"] = Date((long)c.Info["updatetime"]),
                ["timestamp"] = c.Info["updatetime"],
                ["ting"] = c.Info["ting"],
                ["article_title"] = lessons.LastOrDefault()?["title"] ?? "",
                ["type"] = (int?)lessons.FirstOrDefault()?["type"] ?? 0,
                ["dir_type"] = c.Info["dir_type"],
                ["kind_id"] = c.Info["kind_id"],
                ["kind_name"] = kind?["kind_name"] ?? "",
                ["is_finish"] = c.Course["is_finish"] ?? 0
            };
        }

        static IEnumerable<JObject> Comments(ApiRequest r, string scope) =>
            r.Store.Kind("comments").OfType<JObject>().Where(p => (string)p["scope"] == scope);

        static IEnumerable<JObject> ProgramComments(ApiRequest r, int catId) => Comments(r, "program").Where(p => (int)p["catid"] == catId);

        /// <summary>
        /// 课程评论: type_flag 33 按对象 vid, 其余按课程 cid 与对象 vid
        /// </summary>
        static IEnumerable<JObject> CourseComments(ApiRequest r, int typeFlag, int cid, string vid) =>
            Comments(r, "course").Where(p => (int)p["type_flag"] == typeFlag && (string)p["vid"] == (vid ?? "") && (typeFlag == 33 || (int)p["cid"] == cid))
                .OrderByDescending(p => (long)p["dateline"]).ThenByDescending(p => (int)p["id"]);

        static int NextCommentId(ApiRequest r) => r.Store.Kind("comments").Select(p => (int)p["id"]).DefaultIfEmpty(0).Max() + 1;

        /// <summary>
        /// 记一次赞; 赞过时为 false
        /// </summary>
        static bool Praise(JObject comment, int uid)
        {
            var praises = (JArray)comment["praises"];
            if (praises.Any(p => (int)p == uid))
                return false;
            praises.Add(uid);
            return true;
        }

        /// <summary>
        /// 节目评论项(ProgramCommentInfo)
        /// </summary>
        static JObject ProgramCommentItem(ApiRequest r, JObject comment)
        {
            var replyTo = (int?)comment["reply_id"] > 0 ? ProgramComments(r, (int)comment["catid"]).FirstOrDefault(p => (int)p["id"] == (int)comment["reply_id"]) : null;
            return new JObject
            {
                ["id"] = comment["id"],
                ["username"] = comment["username"],
                ["message"] = comment["message"],
                ["dateline"] = comment["dateline"],
                ["is_praise"] = comment["praises"].Any(p => (int)p == r.User.Uid) ? 1 : 0,
                ["praise_num"] = comment["praises"].Count(),
                ["reply"] = replyTo == null ? null : new JObject
                {
                    ["id"] = replyTo["id"],
                    ["username"] = replyTo["username"],
                    ["message"] = replyTo["message"],
                    ["dateline"] = replyTo["dateline"],
                    ["is_praise"] = replyTo["praises"].Any(p => (int)p == r.User.Uid) ? 1 : 0,
                    ["praise_num"] = replyTo["praises"].Count()
                }
            };
        }

        /// <summary>
        /// 课程评论项(CommentItemInfo), 带前 replies 条回复
        /// </summary>
        static JObject CourseCommentItem(ApiRequest r, JObject comment, int replies) => new JObject
        {
            ["id"] = comment["id"],
            ["uid"] = comment["uid"],
            ["username"] = comment["username"],
            ["usericon"] = r.Store.FindUser((int)comment["uid"])?.Icon ?? "",
            ["message"] = comment["message"],
            ["image"] = comment["image"] ?? "",
            ["dateline"] = comment["dateline"],
            ["is_praise"] = comment["praises"].Any(p => (int)p == r.User.Uid) ? 1 : 0,
            ["praise_num"] = comment["praises"].Count(),
            ["reply_num"] = comment["replies"].Count(),
            ["reply"] = new JArray(comment["replies"].Take(replies).Select(p => ReplyItem((JObject)p)))
        };

        static JObject ReplyItem(JObject reply) => new JObject
        {
            ["id"] = reply["id"],
            ["username"] = reply["username"],
            ["tousername"] = reply["tousername"],
            ["message"] = reply["message"],
            ["dateline"] = reply["dateline"]
        };
        #endregion
    }
}
