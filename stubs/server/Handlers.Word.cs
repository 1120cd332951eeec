// Stand-in for the program's backend: the word book API names, written from the client's callers
// (RaldaVel/UserService.WordsVipAndLevel.cs: GetWordAllInfo, WordSyncInfo, DeleteWordCategory, WordCategoryOperate,
// GetWordCategoryList; ValdaTor/src/ValdaTor/ViewModelBase.cs: WordSyncDataOperate, SetWordOperateLog).
//
// Kinds in data.json: "word_dictionary" (a word's full entry, in the shape of the client's WordAllInfo),
// "word_categories" ({uid, id, catname}: a user's own categories; category 0, "默认分类", is the client's and is
// never listed) and "user_words" ({uid, word, level, cid, created_time}: a user's word book; spelling and meaning
// come from the dictionary). Levels: 1 陌生, 3 模糊, 5 掌握.

using Newtonsoft.Json.Linq;

namespace ValdaTor.Server
{
    static partial class Handlers
    {
        #region 回复码
        const string NoSuchWord = "50020";
        const string NoSuchCategory = "50021";
        const string CategoryNameTaken = "50022";
        #endregion

        #region 单词详情
        /// <summary>
        /// 单词详情: 词典中该词的全部释义(不分大小写)
        /// </summary>
        [Api("word_searchword")]
        static ApiReply SearchWord(ApiRequest r)
        {
            var word = r.Str("word");
            if (string.IsNullOrEmpty(word))
                return ApiReply.Fail(EmptyOrMalformed, "单词不能为空");
            var entry = DictionaryEntry(r.Store, word);
            if (entry == null)
                return ApiReply.Fail(NoSuchWord, "未找到该单词");
            return ApiReply.Ok(entry.DeepClone());
        }
        #endregion

        #region 单词分类
        /// <summary>
        /// 用户自建的单词分类
        /// </summary>
        [Api("word_getcategorys")]
        static ApiReply GetWordCategories(ApiRequest r) =>
            ApiReply.Ok(Categories(r).OrderBy(p => (int)p["id"]).Select(CategoryInfo).ToList());

        /// <summary>
        /// 新建分类: 名称不能为空, 也不能与用户已有的分类(含默认分类)同名
        /// </summary>
        [Api("word_addcategory")]
        static ApiReply AddWordCategory(ApiRequest r)
        {
            var name = r.Str("catname");
            var fail = CheckCategoryName(r, name, 0);
            if (fail != null)
                return fail;
            var all = r.Store.Kind("word_categories");
            var category = new JObject
            {
                ["uid"] = r.User.Uid,
                ["id"] = all.Select(p => (int)p["id"]).DefaultIfEmpty(0).Max() + 1,
                ["catname"] = name
            };
            all.Add(category);
            return ApiReply.Ok(CategoryInfo(category), "添加成功");
        }

        /// <summary>
        /// 修改分类名称
        /// </summary>
        [Api("word_updatecategory")]
        static ApiReply UpdateWordCategory(ApiRequest r)
        {
            var category = FindCategory(r, r.Int("catid"));
            if (category == null)
                return ApiReply.Fail(NoSuchCategory, "分类不存在");
            var name = r.Str("catname");
            var fail = CheckCategoryName(r, name, (int)category["id"]);
            if (fail != null)
                return fail;
            category["catname"] = name;
            return ApiReply.Ok(CategoryInfo(category), "修改成功");
        }

        /// <summary>
        /// 删除分类: actionflag 1 连同其中的单词删除, 0 将其中的单词移到默认分类(0)
        /// </summary>
        [Api("word_deletecategory")]
        static ApiReply DeleteWordCategory(ApiRequest r)
        {
            var category = FindCategory(r, r.Int("catid"));
            if (category == null)
                return ApiReply.Fail(NoSuchCategory, "分类不存在");
            var id = (int)category["id"];
            foreach (var w in Book(r).Where(p => (int)p["cid"] == id).ToList())
            {
                if (r.Int("actionflag") == 1)
                    w.Remove();
                else
                    w["cid"] = 0;
            }
            category.Remove();
            return ApiReply.Ok(msg: "删除成功");
        }
        #endregion

        #region 单词同步
        /// <summary>
        /// 同步单词本: 按时间先后执行设备上传的操作记录(status 0 添加, 2 删除, 3 改等级或分类; 等级 0 为不改,
        /// 不存在的分类为默认分类 0), 回复执行了的记录; is_sync 为 1 时另回复用户的全部单词
        /// </summary>
        [Api("word_syncwordsnew")]
        static ApiReply SyncWords(ApiRequest r)
        {
            var applied = new JArray();
            var logs = (r.Body["operation_logs"] as JArray)?.OfType<JObject>().OrderBy(p => (long?)p["created_time"] ?? 0) ?? Enumerable.Empty<JObject>();
            foreach (var op in logs)
            {
                var word = op["word"]?.ToString().Trim();
                if (string.IsNullOrEmpty(word))
                    continue;
                var status = (int?)op["status"] ?? -1;
                var time = (long?)op["created_time"] ?? 0;
                var level = (int?)op["level"] ?? 0;
                var cid = (int?)op["cid"] ?? 0;
                cid = cid != 0 && FindCategory(r, cid) == null ? 0 : cid;
                var item = Book(r).FirstOrDefault(p => string.Equals((string)p["word"], word, StringComparison.OrdinalIgnoreCase));
                switch (status)
                {
                    case 0:
                    case 3:
                        if (item == null)
                        {
                            item = new JObject
                            {
                                ["uid"] = r.User.Uid,
                                ["word"] = word,
                                ["level"] = level > 0 ? level : 1,
                                ["cid"] = cid,
                                ["created_time"] = time > 0 ? time : DateTimeOffset.Now.ToUnixTimeSeconds()
                            };
                            r.Store.Kind("user_words").Add(item);
                        }
                        else
                        {
                            if (level > 0)
                                item["level"] = level;
                            item["cid"] = cid;
                        }
                        applied.Add(SyncInfo(r.Store, item, status));
                        break;
                    case 2:
                        if (item != null)
                        {
                            item.Remove();
                            applied.Add(SyncInfo(r.Store, item, status));
                        }
                        break;
                }
            }
            return ApiReply.Ok(new JObject
            {
                ["operation_logs"] = applied,
                ["words"] = r.Int("is_sync") == 1 ? new JArray(Book(r).Select(p => SyncInfo(r.Store, p, 0))) : new JArray()
            }, "同步成功");
        }
        #endregion

        #region 单词本数据
        /// <summary>
        /// 词典中的单词(不分大小写), 没有时为 null
        /// </summary>
        static JObject DictionaryEntry(Store store, string word) => store.Kind("word_dictionary").OfType<JObject>()
            .FirstOrDefault(p => string.Equals((string)p["word"]?["Word"], word, StringComparison.OrdinalIgnoreCase));

        static IEnumerable<JObject> Categories(ApiRequest r) =>
            r.Store.Kind("word_categories").OfType<JObject>().Where(p => (int)p["uid"] == r.User.Uid);

        static JObject FindCategory(ApiRequest r, int id) => Categories(r).FirstOrDefault(p => (int)p["id"] == id);

        static IEnumerable<JObject> Book(ApiRequest r) =>
            r.Store.Kind("user_words").OfType<JObject>().Where(p => (int)p["uid"] == r.User.Uid);

        /// <summary>
        /// 分类(客户端的 WordCategoryInfo)
        /// </summary>
        static JObject CategoryInfo(JObject category) => new JObject { ["id"] = category["id"], ["catname"] = category["catname"] };

        /// <summary>
        /// 分类名称不能为空, 也不能与默认分类或用户的其他分类同名; 可用时为 null
        /// </summary>
        static ApiReply CheckCategoryName(ApiRequest r, string name, int id)
        {
            if (string.IsNullOrEmpty(name))
                return ApiReply.Fail(EmptyOrMalformed, "分类名称不能为空");
            if (name == "默认分类" || Categories(r).Any(p => (int)p["id"] != id && (string)p["catname"] == name))
                return ApiReply.Fail(CategoryNameTaken, "分类名称已存在");
            return null;
        }

        /// <summary>
        /// 单词本中的一个词(客户端的 WordSyncInfo), 音标与释义取自词典
        /// </summary>
        static JObject SyncInfo(Store store, JObject item, int status)
        {
            var detail = DictionaryEntry(store, (string)item["word"])?["word"];
            return new JObject
            {
                ["word"] = item["word"],
                ["level"] = item["level"],
                ["spell"] = detail?["spell"] ?? "",
                ["american_spell"] = detail?["american_spell"] ?? "",
                ["status"] = status,
                ["cid"] = item["cid"],
                ["created_time"] = item["created_time"],
                ["meaning"] = detail?["meaning"] ?? ""
            };
        }
        #endregion
    }
}
