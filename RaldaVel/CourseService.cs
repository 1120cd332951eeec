/*
 * Groups the course, article, testing, comment and speech-scoring requests of the program as async
 * methods on one shared service object. Most methods build a JObject of request fields, or take a
 * typed parameter object, and pass it with an action-name string to the inherited GetDataResult.
 * They return its DataResponse either unchanged or after light post-processing. That
 * post-processing prefixes media URLs with hosts held on ServiceReqInfo, reduces a Code of "200"
 * to a bool, int or tuple, or reshapes a JObject payload into a typed list. GetAudioScoreInfo and
 * GetRequestHost do not go through GetDataResult; the former posts an audio file and deserialises
 * the raw reply. The only instance is ServiceInstance, because the constructor is private.
 */
using RenraVex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.IO;
using System.Linq;

// ReSharper disable once CheckNamespace
namespace RaldaVel
{
    /// <summary>
    /// Most methods map to one fixed action name. In GetSynchroTestPracticeRankInfo,
    /// GetSyncLessonDetailDataInfo, DeleteTestingErrorTopic, the error-book methods and
    /// WriteCommentRequestSubmit, an argument picks the action name instead. The class declares no
    /// instance fields of its own.
    /// </summary>
    public class CourseService : ServiceBase
    {
        public async Task<DataResponse<List<CourseDynamicInfo>>> GetCourseDynamicInfoList(int cId, int pIndex, int pSize = 20)
        {
            // PageIndex and PageSize are the paging keys most list calls here share. Because pSize
            // defaults to 20, GetCourseDynamicInfoList(5, 2) asks for page 2, with 20 items, of
            // catid 5.
            var reqParam = new JObject { { "catid", cId }, { "PageIndex", pIndex }, { "PageSize", pSize } };
            // The first type argument of GetDataResult is the type the response's Data is returned
            // as, and the second is the type of the request object.
            return await GetDataResult<List<CourseDynamicInfo>, JObject>(reqParam, "text_read_articlefollowactionlist");
        }

        public async Task<DataResponse<SpeakRankDetailInfo>> GetCourseFollowReadRankInfo(int cId, int nId)
        {
            var reqParam = new JObject { { "catid", cId }, { "news_id", nId } };
            return await GetDataResult<SpeakRankDetailInfo, JObject>(reqParam, "text_read_articlefollowsort");
        }

        public async Task<bool> PraiseRecordRequestSubmit(int cId, string rId)
        {
            var info = await GetDataResult<JObject, JObject>(new JObject { { "catid", cId }, { "id", rId } }, "text_read_setarticlefollowpraise");
            // Only Code is checked and Data is ignored, so a null response or any code other than
            // "200" gives false.
            return info?.Code == "200";
        }

        public async Task<DataResponse<SpeakRecordDetailInfo>> GetRecordScoreDetailInfo(int cId, string rId)
        {
            var reqParam = new JObject { { "catid", cId }, { "id", rId } };
            return await GetDataResult<SpeakRecordDetailInfo, JObject>(reqParam, "text_read_getarticlefollowdetail");
        }

        public async Task<DataResponse<SearchDataRes>> GetSearchDataList(SearchDataPara para)
        {
            // The typed parameter object is passed as the request itself, with no JObject built
            // around it.
            return await GetDataResult<SearchDataRes, SearchDataPara>(para, "v9_news_search");
        }


        public async Task<DataResponse<CourseSentenceDictateLogInfo>> GetCourseExerciseLogInfo(int artId, int type)
        {
            // artId goes out under the key "newsid", not "id".
            return await GetDataResult<CourseSentenceDictateLogInfo, JObject>(new JObject { { "newsid", artId }, { "type", type } }, "course_getstudylog");
        }


        public async Task<int> SetCourseExerciseLogOperate(CourseSentenceDictateLogInfo req)
        {
            // The whole log object is turned into a JObject with JObject.FromObject and nested
            // under "logs", so its serialised property names become the field names sent.
            var info = await GetDataResult<JObject, JObject>(new JObject { { "logs", JObject.FromObject(req) } }, "course_setstudycourselog");
            // There are three outcomes: -1 when the response is null or its Code is not "200"; the
            // credit value when present; and 0 when credit is missing or JSON null. For example,
            // Data {"credit":5} gives 5 and Data {} gives 0.
            return info?.Code == "200" ? info.Data["credit"]?.ToObject<int?>() ?? 0 : -1;
        }

        public async Task<DataResponse<object>> AttentionOperate(int catId, int status)
        {
            var info = await GetDataResult<object, JObject>(new JObject { { "catid", catId }, { "status", status } }, "course_attentioncourse");
            // On "200", Data is swapped for a new empty object, so a success always carries
            // non-null Data whatever the server put there. Any other code comes back as received.
            if (info?.Code == "200")
            {
                info.Data = new object();
            }
            return info;
        }

        public async Task<DataResponse<ProgramDataInfo>> GetCourseArticleList(int catId, int pIndex, int pSize = 20)
        {
            var reqParam = new JObject { { "catid", catId }, { "PageIndex", pIndex }, { "PageSize", pSize } };
            return await GetDataResult<ProgramDataInfo, JObject>(reqParam, "course_getnewslist");
        }

        public async Task<DataResponse<BookRankDataInfo>> GetCourseVideoRankInfo(int vId)
        {
            return await GetDataResult<BookRankDataInfo, JObject>(new JObject { { "video_id", vId } }, "listen_video_getreadsort");
        }

        public async Task<DataResponse<T>> GetCoursesList<T>(int flag, int sortType, int pIndex, int pSize = 20) where T : class, new()
        {
            var reqData = new JObject();
            // sort_type is sent only when sortType is 0 or more; -1 or lower leaves the key out.
            if (sortType > -1)
            {
                reqData["sort_type"] = sortType;
            }

            // operation_flag is the one field that is always sent.
            reqData["operation_flag"] = flag;
            // PageIndex and PageSize are each left out when they are not positive. For example,
            // flag 2, sortType -1, pIndex 0 and pSize 20 send only operation_flag 2 and PageSize
            // 20.
            if (pIndex > 0)
            {
                reqData["PageIndex"] = pIndex;
            }

            if (pSize > 0)
            {
                reqData["PageSize"] = pSize;
            }

            // T is chosen by the caller, so the same action can be read into different result
            // shapes.
            return await GetDataResult<T, JObject>(reqData, "course_getstudymsg");
        }

        public async Task<DataResponse<List<CourseDynamicItemInfo>>> GetCourseDynamicList(int pIndex, int pSize = 20)
        {
            var reqParam = new JObject { { "PageIndex", pIndex }, { "PageSize", pSize } };
            return await GetDataResult<List<CourseDynamicItemInfo>, JObject>(reqParam, "course_getdynamiclist");
        }

        public async Task<DataResponse<CourseVideoFinisedLogDataInfo>> GetCourseVideoFinishedLogInfo(string logId)
        {
            return await GetDataResult<CourseVideoFinisedLogDataInfo, JObject>(new JObject { { "log_id", logId } }, "listen_video_getdetailexamlog");
        }

        public async Task<DataResponse<CourseVideoFinisedDataInfo>> GetCourseVideoFinishedList(int pIndex, int pSize = 20, int sort = -1)
        {
            // Sort is always sent, including its default of -1.
            var reqData = new JObject { { "PageIndex", pIndex }, { "PageSize", pSize }, { "Sort", sort } };
            return await GetDataResult<CourseVideoFinisedDataInfo, JObject>(reqData, "listen_video_getlistenexamlog");
        }

        public async Task<DataResponse<List<CourseTopicItemInfo>>> SyncCourseVideoInfo(List<CourseTopicSyncItemInfo> list)
        {
            // A null list is replaced with an empty one, so "listen" is always a JSON array,
            // possibly empty.
            return await GetDataResult<List<CourseTopicItemInfo>, JObject>(new JObject { { "listen", JArray.FromObject(list ?? new List<CourseTopicSyncItemInfo>()) } }, "course_synlistens");
        }

        public async Task<DataResponse<CourseTopicDetailInfo>> GetCourseTopicDetailInfo(int tId, bool isDesc, int pIndex, int pSize = 20)
        {
            // The Sort text is built from isDesc. For example, true gives "updatetime desc" and
            // false gives "updatetime asc".
            var reqParam = new JObject
            {
                {"topicid", tId},
                {"PageIndex", pIndex},
                {"PageSize", pSize},
                {"Sort", "updatetime " + (isDesc ? "desc" : "asc")}
            };
            return await GetDataResult<CourseTopicDetailInfo, JObject>(reqParam, "listen_video_getlistenlistbytopic");
        }

        public async Task<DataResponse<List<CourseVideoTopicResultInfo>>> CourseVideoTopicResultSubmit(List<CourseVideoLogDataInfo> list)
        {
            // Each log item is serialised with JArray.FromObject under "log_list".
            return await GetDataResult<List<CourseVideoTopicResultInfo>, JObject>(new JObject { { "log_list", JArray.FromObject(list) } }, "listen_video_addvideolistenexamgrade");
        }

        public async Task<DataResponse<CourseVideoDetailInfo>> GetCourseVideoDetailInfo(int vId)
        {
            return await GetDataResult<CourseVideoDetailInfo, JObject>(new JObject { { "videoid", vId } }, "listen_video_getvideoextensivelisten");
        }

        public async Task<DataResponse<List<CourseDataItemInfo>>> GetCourseFilterDataList(int opType, int filterType, int pIndex, int pSize = 20)
        {
            // Sort is the fixed field name "updatetime" with no direction appended. opType and
            // filterType go out as operation_type and operation_value.
            var reqData = new JObject
            {
                {"operation_type", opType},
                {"operation_value", filterType},
                {"Sort", "updatetime"},
                {"PageIndex", pIndex},
                {"PageSize", pSize}
            };
            return await GetDataResult<List<CourseDataItemInfo>, JObject>(reqData, "course_searchlist");
        }

        public async Task<DataResponse<List<CourseFilterDataInfo>>> GetCourseFilterTypeList()
        {
            // The action takes no fields, so an empty JObject is sent.
            return await GetDataResult<List<CourseFilterDataInfo>, JObject>(new JObject(), "course_getcoursetypelist");
        }

        public async Task<DataResponse<List<CourseTopicItemInfo>>> GetCourseTopicMoreList(int cId, int pIndex, int pSize = 20)
        {
            // Topics come back ordered by "id desc".
            var paRequst = new JObject
            {
                {"catid", cId},
                {"PageIndex", pIndex},
                {"PageSize", pSize},
                {"Sort", "id desc"}
            };
            return await GetDataResult<List<CourseTopicItemInfo>, JObject>(paRequst, "listen_video_getlistentopiclist");

        }

        public async Task<DataResponse<List<CourseVideoItemInfo>>> GetCourseVideoMoreList(int cId, int level, int pIndex, int pSize = 20)
        {
            // Videos are filtered by catid and level and ordered by "updatetime desc".
            var reqParam = new JObject
            {
                { "catid", cId},
                { "level", level},
                { "PageIndex", pIndex},
                { "PageSize", pSize},
                { "Sort", "updatetime desc" }
            };
            return await GetDataResult<List<CourseVideoItemInfo>, JObject>(reqParam, "listen_video_getvideolistenlist");
        }


        public async Task<DataResponse<List<CourseVideoCategoryInfo>>> GetCourseCategoryList()
        {
            return await GetDataResult<List<CourseVideoCategoryInfo>, JObject>(new JObject(), "listen_video_gettoplist");
        }

        public async Task<DataResponse<List<CourseRecommendDataInfo>>> GetRecommendCourseHomeData(int level, int vCount = 4, int vpCount = 4, int lCount = 3)
        {
            // The parameter names differ from the keys: vCount goes to count, vpCount to topic_num
            // and lCount to recom_num, with defaults of 4, 4 and 3.
            return await GetDataResult<List<CourseRecommendDataInfo>, JObject>(new JObject { { "level", level }, { "count", vCount }, { "topic_num", vpCount }, { "recom_num", lCount } }, "listen_video_getindexmenulistnew");
        }

        public async Task<DataResponse<CourseClockInDataInfo>> CourseClockIn()
        {
            // Clocking in sends an empty body.
            return await GetDataResult<CourseClockInDataInfo, JObject>(new JObject(), "listen_video_addlistensign");
        }

        public async Task<DataResponse<CourseClockInDataInfo>> GetCourseClockInDataInfo(int type)
        {
            // type is sent under the key "flag".
            return await GetDataResult<CourseClockInDataInfo, JObject>(new JObject { { "flag", type } }, "listen_video_getuserlistensigncount");
        }

        public async Task<DataResponse<List<BoutiqueCourseItemInfo>>> GetBoutiqueTopicCourseList(int id, int pIndex, int pSize = 20)
        {
            // topic_id selects the topic, and results are ordered by "sort desc".
            var reqParam = new JObject { { "topic_id", id }, { "Sort", "sort desc" }, { "PageIndex", pIndex }, { "PageSize", pSize } };
            return await GetDataResult<List<BoutiqueCourseItemInfo>, JObject>(reqParam, "v9_news_getexcellentmenulistbytopic");
        }

        public async Task<DataResponse<BoutiqueCourseCategoryDataInfo>> GetBoutiqueCategoryCourseList(int catId, int pIndex, int pSize = 20)
        {
            // catId goes out as kind_id, and flag is always 1.
            var reqParam = new JObject { { "kind_id", catId }, { "Sort", "sort desc" }, { "PageIndex", pIndex }, { "PageSize", pSize }, { "flag", 1 } };
            return await GetDataResult<BoutiqueCourseCategoryDataInfo, JObject>(reqParam, "v9_news_getexcellentmenulist");
        }

        public async Task<DataResponse<BoutiqueCourseHomeDataInfo>> GetBoutiqueCourseHomeInfo(int topicNum = 4, int hotNum = 6)
        {
            // topicNum and hotNum default to 4 and 6.
            return await GetDataResult<BoutiqueCourseHomeDataInfo, JObject>(new JObject
            {
                {"topic_num", topicNum},
                {"hot_num", hotNum}
            }, "v9_news_getexcellentindex");
        }

        public async Task<DataResponse<List<CategorySubDataItemRes>>> GetCategorySubDataItemList(int cId)
        {
            // Paging is fixed at page 1 with 100 items, and Num is fixed at 3. Callers cannot page
            // this list.
            var reqParam = new JObject
            {
                { "catid",cId},
                { "PageIndex",1},
                { "PageSize",100},
                { "Num",3},
                { "Sort","sort desc"},
            };
            return await GetDataResult<List<CategorySubDataItemRes>, JObject>(reqParam, "v9_news_getsubcategorystwo");
        }

        public async Task<DataResponse<List<CategoryArticleItemInfoRes>>> GetCategoryDataItemList(ProgramDataItemPara para)
        {
            // The typed parameter object is the request as is.
            return await GetDataResult<List<CategoryArticleItemInfoRes>, ProgramDataItemPara>(para, "v9_news_getsubcategorys");
        }

        public async Task<DataResponse<List<CategoryDataItemRes>>> GetCategoryInfoList()
        {
            // type is fixed at 1.
            var reqParam = new JObject { { "type", 1 } };
            return await GetDataResult<List<CategoryDataItemRes>, JObject>(reqParam, "v9_news_getchannellist");
        }

        public async Task<DataResponse<List<DefaultArticleItemInfoRes>>> GetTodayVideoDataItemList(int pIndex, int pSize = 20)
        {
            var reqParam = new JObject
            {
                { "PageIndex",pIndex},
                { "PageSize", pSize}
            };
            // Only paging fields are sent.
            return await GetDataResult<List<DefaultArticleItemInfoRes>, JObject>(reqParam, "v9_news_getindexvideolist");
        }

        public async Task<DataResponse<List<T>>> GetTodayDataItemList<T>(List<int> catList, int type, int level, int pIndex, int pSize = 20)
        {
            // catList is turned into a JSON array under "catidlist"; searchtype and level are sent
            // alongside it.
            var reqData = new JObject
            {
                { "catidlist" ,JArray.FromObject(catList)},
                { "searchtype",type },
                { "level" ,level},
                { "PageIndex",pIndex},
                { "pSize" ,pSize},
            };
            return await GetDataResult<List<T>, JObject>(reqData, "v9_news_getindexarticlelistnew");
        }

        public async Task<DataResponse<List<ChapterContentWordInfo>>> GetArticleContentWordsList(int id)
        {
            var reqParam = new JObject { { "id", id } };
            var info = await GetDataResult<List<ChapterContentWordInfo>, JObject>(reqParam, "word_getnewswordlist");
            // Each word's PlayUrl is set to ENPronunciationUrl followed directly by Word, with no
            // separator or encoding added. A null response or null Data skips this and is returned
            // as is.
            info?.Data?.ForEach(p => { p.PlayUrl = ServiceReqInfo.ENPronunciationUrl + p.Word; });
            return info;
        }

        public async Task<DataResponse<List<HomeArticleDataInfoRes>>> GetHomeCategoryArticleList(HomeCategoryDataPara para)
        {
            // The typed parameter object is the request as is.
            return await GetDataResult<List<HomeArticleDataInfoRes>, HomeCategoryDataPara>(para, "v9_news_getindexmenulistrenew");
        }

        public async Task<DataResponse<List<ProgramSyncItemInfo>>> ProgramSyncDataOperate(List<ProgramSyncPara> list)
        {
            // A null list becomes an empty array under "operation_logs", and flag is always 1.
            return await GetDataResult<List<ProgramSyncItemInfo>, JObject>(new JObject { { "operation_logs", JArray.FromObject(list ?? new List<ProgramSyncPara>()) }, { "flag", 1 } }, "favorites_syncmenus");
        }

        public async Task<DataResponse<ChapterDataInfo>> GetArticleContentInfo(int id)
        {
            var info = await GetDataResult<ChapterDataInfo, JObject>(new JObject { { "id", id } }, "v9_news_getcontent");
            // When the response or its Data is null, the method returns null instead of the
            // response, so the caller does not see Code or Msg.
            if (info?.Data == null)
                return null;
            // Content of Type 1 or 6 keeps its URLs as received; every other Type has its URLs
            // prefixed with a host.
            if (!new[] { 1, 6 }.Contains(info.Data.Type))
            {
                info.Data.AudioPlayUrl = ServiceReqInfo.PlayAudioHost.Replace("https:", "http:") + (info.Data.AudioPlayUrl?.TrimStart('/'));
                info.Data.VideoPlayUrl = ServiceReqInfo.PlayAudioHost.Replace("https:", "http:") + (info.Data.VideoPlayUrl?.TrimStart('/'));
                // The download URL uses DownAudioHost instead of PlayAudioHost, with the same
                // "http:" rewrite and slash trimming.
                info.Data.DownloadUrl = ServiceReqInfo.DownAudioHost.Replace("https:", "http:") + (info.Data.DownloadUrl?.TrimStart('/'));
            }


            return info;
        }

        public async Task<DataResponse<SyncLessonDetailDataInfo>> GetSyncLessonDetailDataInfo(int cId, bool isDesc, bool isDouble, int pIndex, int pSize = 20)
        {
            // Sort is "inputtime desc" or "inputtime asc" depending on isDesc.
            var reqData = new JObject
            {
                {"catid", cId},
                {"Sort", "inputtime " + (isDesc ? "desc" : "asc")},
                {"PageIndex", pIndex},
                {"PageSize", pSize}
            };
            // isDouble picks between two actions that take the same request body.
            return await GetDataResult<SyncLessonDetailDataInfo, JObject>(reqData, isDouble ? "v9_news_getexcellentnewslisttwo" : "v9_news_getexcellentnewslist");
        }

        public async Task<DataResponse<ResourceDataInfo>> GetResourceDetailListInfo(int catId, string sort, int pIndex, int pSize = 20)
        {
            // sort is sent exactly as the caller passes it.
            var payment = new JObject
            {
                { "catid", catId},
                { "PageIndex", pIndex},
                { "PageSize", pSize},
                { "Sort", sort}
            };
            return await GetDataResult<ResourceDataInfo, JObject>(payment, "v9_news_getnewslist");
        }

        public async Task<DataResponse<List<ChineseTestingTopicInfo>>> GetChineseCourseTestTopicDataInfo(int cId)
        {
            var reqParam = new JObject { { "news_id", cId } };
            // cId goes out under the key "news_id", not "catid".
            return await GetDataResult<List<ChineseTestingTopicInfo>, JObject>(reqParam, "text_read_getexcellentsynexamyuwen");
        }

        public async Task<DataResponse<BookRankDataInfo>> GetSynchroTestPracticeRankInfo(int rType, int uId, int bId, int level)
        {
            // uId goes out as two_unit_id and rType as rank_type.
            var reqData = new JObject { { "book_id", bId }, { "two_unit_id", uId }, { "level", level }, { "rank_type", rType } };
            // level 0 picks the yuwen ranking action; any other level picks the math one, with the
            // same body.
            return await GetDataResult<BookRankDataInfo, JObject>(reqData, level == 0 ? "yuwen_getsynexamsort" : "math_getsynexamsort");
        }

        /// <summary>
        /// A null or empty sequence returns null without sending anything. A non-empty one is
        /// enumerated once by Count() and again by JArray.FromObject.
        /// </summary>
        public async Task<DataResponse<List<TestingUpResultInfo>>> SetChineseSynchroTestLogInfo(IEnumerable<ChineseSynchroTestLogItemInfo> list) =>
            list?.Count() > 0 ? await GetDataResult<List<TestingUpResultInfo>, JObject>(new JObject { { "log_list", JArray.FromObject(list) } }, "yuwen_setsyntestlog") : null;

        public async Task<DataResponse<List<ChineseTestingTopicInfo>>> GetChineseSynchroTestTopicList(int chpId)
        {
            // chpId goes out as two_unit_id.
            return await GetDataResult<List<ChineseTestingTopicInfo>, JObject>(new JObject { { "two_unit_id", chpId } }, "yuwen_getsynquestionbyunit");
        }

        public async Task<DataResponse<ChineseSynchroTestUnitDataInfo>> GetChineseSynchroTestUnitDataInfo(int bId)
        {
            // PageSize 10000 on page 1 asks for all units of the book in one response.
            return await GetDataResult<ChineseSynchroTestUnitDataInfo, JObject>(new JObject { { "book_id", bId }, { "PageIndex", 1 }, { "PageSize", 10000 } }, "yuwen_getsyncunitlist");
        }

        public async Task<DataResponse<ChineseCoursePressInfo>> GetChineseCourseDataInfo()
        {
            return await GetDataResult<ChineseCoursePressInfo, JObject>(new JObject(), "yuwen_getcourselist");
        }

        /// <summary>
        /// This works like the Chinese log upload, but adds flag 1 and uses the math action. A null
        /// or empty sequence returns null with no request.
        /// </summary>
        public async Task<DataResponse<List<TestingUpResultInfo>>> SetMathsSynchroPracticeLogInfo(IEnumerable<MathsSynchroPracticeLogItemInfo> list) =>
            list?.Count() > 0 ? await GetDataResult<List<TestingUpResultInfo>, JObject>(new JObject { { "flag", 1 }, { "log_list", JArray.FromObject(list) } }, "math_setsyntestlog") : null;

        public async Task<DataResponse<List<MathsTestingTopicInfo>>> GetMathsSynchroPracticeTopicList(int fId, int uId, int level)
        {
            // uId goes out as two_unit_id and fId as fromid.
            var reqParam = new JObject { { "two_unit_id", uId }, { "fromid", fId }, { "level", level } };
            return await GetDataResult<List<MathsTestingTopicInfo>, JObject>(reqParam, "math_getsynexamtikudata");
        }

        public async Task<DataResponse<MathsSynchroPracticeUnitDetailDataInfo>> GetMathsSynchroPracticeLevelDataInfo(int fId, int uId)
        {
            var param = new JObject { { "two_unit_id", uId }, { "fromid", fId } };
            return await GetDataResult<MathsSynchroPracticeUnitDetailDataInfo, JObject>(param, "math_getunitsynexampeoplecount");
        }

        public async Task<(int cId, int pId)> GetMathsSynchroPracticePersons(int bId)
        {
            // The response is read as a raw JObject so that two counts can be picked out of Data.
            var info = await GetDataResult<JObject, JObject>(new JObject { { "book_id", bId } }, "math_getbookrepeatcnt");
            // The result is (user_cnt, comment_cnt) when Code is "200" and Data is present, and
            // (0, 0) otherwise. So (0, 0) also stands for a failed request.
            return info?.Code == "200"
                ? info?.Data != null ? (info.Data["user_cnt"].ToObject<int>(), info.Data["comment_cnt"].ToObject<int>()) : (0, 0)
                : (0, 0);
        }

        public async Task<DataResponse<List<MathSynchroPracticeUnitDataInfo>>> GetMathsSynchroPracticeUnitList(int bId)
        {
            // PageSize 1000 on page 1 asks for all units of the book at once.
            return await GetDataResult<List<MathSynchroPracticeUnitDataInfo>, JObject>(new JObject { { "book_id", bId }, { "PageIndex", 1 }, { "PageSize", 1000 } }, "math_getsynexamunitlist");
        }

        public async Task<DataResponse<MathsCourseInfo>> GetSingleMathsCourseDataInfo(int bId)
        {
            var paRequest = new JObject { { "book_id", bId } };
            return await GetDataResult<MathsCourseInfo, JObject>(paRequest, "math_getbookdetailinfo");
        }

        public async Task<DataResponse<List<MathsCoursePressInfo>>> GetMathsCourseDataInfo()
        {
            return await GetDataResult<List<MathsCoursePressInfo>, JObject>(new JObject(), "math_getcourselist");
        }

        public async Task<DataResponse<List<CourseFollowReadResultDataInfo>>> SetCourseFollowReadLogInfo(List<CourseFollowReadLogUpInfo> list)
        {
            // The follow-read logs are serialised as a JSON array under "logs".
            return await GetDataResult<List<CourseFollowReadResultDataInfo>, JObject>(new JObject { { "logs", JArray.FromObject(list) } }, "text_read_setarticlefollownewlog");
        }

        public async Task<DataResponse<List<CourseMyWorkInfo>>> GetMyCourseWorkInfoList(int pIndex, int pSize = 20)
        {
            var reqParam = new JObject { { "PageIndex", pIndex }, { "PageSize", pSize } };
            return await GetDataResult<List<CourseMyWorkInfo>, JObject>(reqParam, "text_read_articlefollowhistory");
        }

        public async Task<DataResponse<ContentRowingWordsInfo>> GetArticleContentRowingWordsInfo(string word)
        {
            var param = new JObject { { "word", word } };
            // The word is sent as given, under "word".
            return await GetDataResult<ContentRowingWordsInfo, JObject>(param, "word_movesearch");
        }

        public async Task<DataResponse<BookRankDataInfo>> GetReadTestingRankInfo(int lId, int type)
        {
            // lId goes out as lessonid and type as searchtype.
            var reqParam = new JObject { { "lessonid", lId }, { "searchtype", type } };
            return await GetDataResult<BookRankDataInfo, JObject>(reqParam, "xueba_readexamsort");
        }

        public async Task<bool> SubmitReadTestingLog(List<ReadTestingLogItemInfo> list)
        {
            var reqData = new JObject { { "log_list", JArray.FromObject(list) } };
            var dataInfo = await GetDataResult<object, JObject>(reqData, "xueba_setreadtestlog");
            // Only the Code is used: "200" gives true, and anything else, including a null
            // response, gives false.
            return dataInfo?.Code == "200";
        }

        public async Task<bool> DeleteTestingErrorTopic(int cType, int id)
        {
            var reqData = new JObject { { "qid", id } };
            // cType 1 picks the text_read action, 2 the yuwen one and any other value the math
            // one. This call also passes false as an extra argument to GetDataResult.
            var info = await GetDataResult<JObject, JObject>(reqData, cType == 1 ? "text_read_deletesynerror" : cType == 2 ? "yuwen_deletesynerror" : "math_deletesynerror", false);
            // Success needs both Code "200" and a Data status of exactly 1.
            return info?.Code == "200" && info.Data["status"].ToObject<int>() == 1;
        }

        public async Task<DataResponse<List<SynchroTestingErrorCategoryInfo>>> GetSynchroTestingErrorCategoryList(int cType)
        {
            // The action name follows the same cType mapping as in DeleteTestingErrorTopic, and
            // the body is empty.
            return await GetDataResult<List<SynchroTestingErrorCategoryInfo>, JObject>(new JObject(), cType == 1 ? "text_read_geterrorcatidlist" : cType == 2 ? "yuwen_geterrorcatidlist" : "math_geterrorcatidlist");
        }

        public async Task<DataResponse<List<SynchroTestingErrorBookTopicInfo>>> GetSynchroTestingErrorTopicList(int cType, int cId, int type, int pIndex, int pSize = 20)
        {
            var reqParam = new JObject { { "catid", cId }, { "type", type }, { "PageIndex", pIndex }, { "PageSize", pSize } };
            // The action name follows the same cType mapping; catid, type and paging go in the
            // body.
            return await GetDataResult<List<SynchroTestingErrorBookTopicInfo>, JObject>(reqParam, cType == 1 ? "text_read_geterrorquestionlist" : cType == 2 ? "yuwen_geterrorquestionlist" : "math_geterrorquestionlist");
        }

        public async Task<DataResponse<ReadTestingContentDataInfo>> GetReadTestingDetailDataInfo(int chpId)
        {
            // chpId goes out as lessonid.
            return await GetDataResult<ReadTestingContentDataInfo, JObject>(new JObject { { "lessonid", chpId } }, "xueba_getoutsidereadexaminfo");
        }

        public async Task<DataResponse<ReadTestingUnitDataInfo>> GetReadTestingUnitGradeList(int term, int level)
        {
            var req = new JObject { { "term", term }, { "level", level } };
            // term and level are sent as given.
            return await GetDataResult<ReadTestingUnitDataInfo, JObject>(req, "xueba_getoutsidereadlist");
        }

        public async Task<DataResponse<CourseReportInfo>> GetCourseReportDataInfo(int chpId, int pId)
        {
            // The keys are filled in the opposite order to the parameters: pId goes to catid and
            // chpId to news_id.
            var reqParam = new JObject { { "catid", pId }, { "news_id", chpId } };
            return await GetDataResult<CourseReportInfo, JObject>(reqParam, "text_read_getexcellcoursereport");
        }

        /// <summary>
        /// A null or empty sequence returns null without a request; otherwise the items go under
        /// "log_list".
        /// </summary>
        public async Task<DataResponse<List<SynchroExplainTestingUpResultInfo>>> SetSynchroExplainTestingDataInfo(IEnumerable<SynchroExplainTestingExamLogItemInfo> list) =>
            list?.Count() > 0 ?
                await GetDataResult<List<SynchroExplainTestingUpResultInfo>, JObject>(new JObject
                {
                    {
                        "log_list", JArray.FromObject(list)
                    }
                }, "text_read_setexcellentsyntestlog") : null;


        public async Task<DataResponse<List<SynchroExplainTestingTopicDataInfo>>> GetCourseTestTopicDataInfo(int cId)
        {
            // cId goes out as news_id.
            var reqParam = new JObject { { "news_id", cId } };
            return await GetDataResult<List<SynchroExplainTestingTopicDataInfo>, JObject>(reqParam, "text_read_getexcellentsynexammath");
        }

        public async Task<DataResponse<CourseTestScoreProgressInfo>> GetCourseTestScoreDataInfo(int cId, int bId)
        {
            // cId goes to catid and bId to news_id.
            var reqParam = new JObject { { "catid", cId }, { "news_id", bId } };
            return await GetDataResult<CourseTestScoreProgressInfo, JObject>(reqParam, "text_read_getexcellrateprogress");
        }

        public async Task<DataResponse<SyncLessonDetailDataInfo>> GetSyncLessonBookDataInfo(int bId, bool isDesc, int pIndex, int pSize = 20)
        {
            // The request is built like GetSyncLessonDetailDataInfo's, but is keyed by book_id
            // instead of catid.
            var reqData = new JObject
            {
                {"book_id",bId},
                {"Sort", "inputtime " + (isDesc ? "desc" : "asc")},
                {"PageIndex", pIndex},
                {"PageSize", pSize}
            };
            return await GetDataResult<SyncLessonDetailDataInfo, JObject>(reqData, "v9_news_getbabysynnewslist");
        }

        public async Task<DataResponse<ChapterDataInfo>> GetBoutiqueCourseDetailInfo(int id, int cId)
        {
            var info = await GetDataResult<ChapterDataInfo, JObject>(new JObject { { "news_id", id }, { "catid", cId } }, "v9_news_getexcellentcontent");
            // Unlike GetArticleContentInfo, a non-"200" response comes back untouched instead of
            // as null.
            if (info?.Code == "200")
            {
                // A "200" with no Data gets an empty ChapterDataInfo, so callers on the success
                // path can read Data without a null check.
                if (info.Data == null)
                {
                    info.Data = new ChapterDataInfo();
                }
                else
                {
                    // When IsVideo is 1, only the video URL is rewritten; otherwise the audio and
                    // download URLs are.
                    if (info.Data?.IsVideo == 1)
                    {
                        info.Data.VideoPlayUrl = ServiceReqInfo.PlayAudioHost.Replace("https:", "http:") + (info.Data.VideoPlayUrl?.TrimStart('/'));
                    }
                    else
                    {
                        info.Data.AudioPlayUrl = ServiceReqInfo.PlayAudioHost.Replace("https:", "http:") + (info.Data.AudioPlayUrl?.TrimStart('/'));
                        // An empty DownloadUrl takes the audio URL already rewritten on the line
                        // above, so this step must follow it. A non-empty one gets the
                        // DownAudioHost prefix.
                        info.Data.DownloadUrl = string.IsNullOrEmpty(info.Data?.DownloadUrl) ? info.Data?.AudioPlayUrl : ServiceReqInfo.DownAudioHost.Replace("https:", "http:") + (info.Data.DownloadUrl?.TrimStart('/'));
                    }

                }
            }
            return info;
        }

        public async Task<string> PointPraiseInfo(int type, int id)
        {
            var paRequest = new JObject { { "type", type }, { "id", id } };
            var info = await GetDataResult<object, JObject>(paRequest, "v9_news_commentpraise");
            // On failure, this returns the server's Msg, or Error when Msg is empty. On success it
            // returns Data's text when Msg is empty. A null info passes the first test and then
            // gives null. A 200 with null Data and empty Msg throws on Data.ToString().
            return info?.Code == "200" ?
                string.IsNullOrEmpty(info.Msg) ? info.Data.ToString() : info.Msg
                : string.IsNullOrEmpty(info?.Msg) ? info?.Error : info?.Msg;

        }

        public async Task<DataResponse<ProgramCommentInfo>> WriteCommentContent(ProgramCommentContentPara para)
        {
            // The typed comment object is the request as is.
            return await GetDataResult<ProgramCommentInfo, ProgramCommentContentPara>(para, "v9_news_categorycomment");
        }

        public async Task<DataResponse<List<ProgramCommentInfo>>> GetProgramCommentList(int cId, int pIndex, int pSize = 20)
        {
            var reqData = new JObject { { "catid", cId }, { "PageIndex", pIndex }, { "PageSize", pSize } };
            // Comments are paged by catid.
            return await GetDataResult<List<ProgramCommentInfo>, JObject>(reqData, "v9_news_categorycommentlist");
        }

        public async Task<bool> DeleteCommentInfo(int cmtId)
        {
            var param = new JObject { { "comment_id", cmtId } };
            var res = await GetDataResult<JObject, JObject>(param, "course_deletecategroycomment");
            // Success is judged by an empty Msg, not by Code, so a null response also gives true.
            return string.IsNullOrEmpty(res?.Msg);
        }

        public async Task<int> PraiseCommentRequestSubmit(int cmtId)
        {
            var info = await GetDataResult<JObject, JObject>(new JObject {
                { "comment_id", cmtId }
                }, "course_categroycommentpraise");
            // status is read from Data; a null response or null Data gives 0.
            return info?.Data != null ? info.Data["status"].ToObject<int>() : 0;
        }

        public async Task<DataResponse<CommentReplyInfo>> ReplyCommentRequestSubmit(int cmtId, string nickName, string content, int rUid = 0, bool isTop = true)
        {
            // contentflag is always 0. nickName, cmtId and content map to username, comment_id and
            // message.
            var reqData = new JObject
                {
                    {"username", nickName},
                    {"comment_id",cmtId},
                    {"message", content},
                    {"contentflag",0}
                };
            return await GetDataResult<CommentReplyInfo, JObject>(reqData, "course_replyhost");
        }

        public async Task<DataResponse<CommentItemInfo>> WriteCommentRequestSubmit(CommentRequestInfo para)
        {
            // A CommentType of 33 picks comment_addcommentoss; every other type picks
            // course_addcategroycommentoss.
            return await GetDataResult<CommentItemInfo, CommentRequestInfo>(para, para.CommentType == 33 ? "comment_addcommentoss" : "course_addcategroycommentoss");
        }


        public async Task<DataResponse<CommentItemInfo>> GetCourseCommentDetailInfo(int cmtId)
        {
            var param = new JObject { { "comment_id", cmtId } };
            // cmtId goes out as comment_id.
            return await GetDataResult<CommentItemInfo, JObject>(param, "course_getcommentmsg");
        }

        public async Task<DataResponse<List<CommentItemInfo>>> GetCourseCommentList(int cId, object vId, int flag, int pIndex, int pSize = 20)
        {
            // A flag of 33 hands vId over as from_id to the other overload and ignores cId.
            if (flag == 33)
                return await GetCourseCommentList(vId, flag, pIndex, pSize);

            // In this branch vId must hold a boxed int, because the unboxing cast throws for a
            // boxed long or string.
            var reqParam = new JObject {
                {"cid", cId},
                {"vid", (int)vId},
                {"type_flag", flag},
                {"PageIndex", pIndex},
                {"PageSize", pSize}
            };
            // The response is read as a raw JObject, because the list sits under Data["list"], not
            // directly in Data.
            var dataInfo = await GetDataResult<JObject, JObject>(reqParam, "course_categroycommentlistnum");
            // This returns null when Code is not "200" or Data is null. Otherwise it builds a new
            // typed response holding the list and copies every envelope field of the raw one.
            return dataInfo?.Code != "200" || dataInfo.Data == null
                ? null
                : new DataResponse<List<CommentItemInfo>>
                {
                    ApTime = dataInfo.ApTime,
                    Code = dataInfo.Code,
                    Data = dataInfo.Data["list"].ToObject<List<CommentItemInfo>>(),
                    Error = dataInfo.Error,
                    IsDecode = dataInfo.IsDecode,
                    Key = dataInfo.Key,
                    Msg = dataInfo.Msg,
                    PageCount = dataInfo.PageCount,
                    PageIndex = dataInfo.PageIndex,
                    PageSize = dataInfo.PageSize,
                    ServerTimestamp = dataInfo.ServerTimestamp,
                    TimeDifference = dataInfo.TimeDifference,
                    Token = dataInfo.Token
                };
        }

        public async Task<DataResponse<List<CommentItemInfo>>> GetCourseCommentList(object id, int type, int pIndex, int pSize = 20)
        {
            // id is sent as text through ToString, so 12 and "12" send the same value, and a null
            // id sends a null from_id.
            var reqData = new JObject { { "from_id", id?.ToString() }, { "type_flag", type }, { "PageIndex", pIndex }, { "PageSize", pSize } };
            return await GetDataResult<List<CommentItemInfo>, JObject>(reqData, "comment_commentlist");
        }

        /// <param name="rType">0 英文 1 中文</param>
        public async Task<ReviewInfo.HivoiceVoiceReviewDataInfo> GetAudioScoreInfo(string content, string key, string dId, string aFileName, int rType)
        {
            // The file is opened before the try block, so a bad path throws its own exception
            // rather than the fixed one below. The finally disposes the stream after the post.
            var fs = new FileStream(aFileName, FileMode.Open);
            try
            {
                if (fs != null)
                {
                    // A new GUID is generated as session-id on each call, and score-coefficient is
                    // always "1.5".
                    var dictHeader = new System.Collections.Generic.Dictionary<string, string>
                    {
                        { "appkey",key},
                        { "score-coefficient","1.5"},
                        { "session-id",Guid.NewGuid().ToString()},
                        { "device-id",dId},
                        { "Wrap-Create-Time"  ,"true"}
                    };
                    // Only rType 1 (Chinese) sets an engine type; any other value sends no
                    // engine header.
                    if (rType == 1) dictHeader["X-EngineType"] = "oral.zh_CH";
                    // Every scoring call waits a fixed 250 ms before posting.
                    await Task.Delay(250);
                    // rType 1 gets mode "E"; every other value uses mode "C". The open stream and
                    // its path go in the "voice" form part.
                    var responseData = await GetResponseStringByPost(
                        ServiceReqInfo.SpeechScoreUrl,
                                new Dictionary<string, object>
                                {
                                    {"text",content},
                                    {"mode",rType == 1 ? "E" : "C"}
                                },
                                dictHeader,
                                new Dictionary<string, (Stream, string)>
                                {
                                    { "voice",(fs,aFileName)}
                                });
                    
                    // A null or empty reply falls through to the null return below.
                    if (!String.IsNullOrEmpty(responseData))
                    {
                        // The reply text is deserialised directly, without the DataResponse
                        // envelope the other methods use.
                        return JsonConvert.DeserializeObject<ReviewInfo.HivoiceVoiceReviewDataInfo>(responseData);
                    }
                }

                return null;
            }
            catch (Exception)
            {
                // Any exception from the post or from deserialisation is replaced by one with a
                // fixed message, and the original is not attached as its inner exception.
                throw new Exception("Voice Review DataError");
            }
            finally
            {
                fs?.Dispose();
            }
        }

        /// <summary>
        /// 获取课程的请求域名
        /// </summary>
        /// <returns></returns>
        public (string playHost, string downHost) GetRequestHost()
        {
            // The hosts are returned as stored, without the "https:" to "http:" rewrite that the
            // content methods apply.
            return (ServiceReqInfo.PlayAudioHost, ServiceReqInfo.DownAudioHost);
        }

        #region ==Init==
        /// <summary>
        /// The instance is created once, by the static property initialiser.
        /// </summary>
        public static CourseService ServiceInstance { get; } = new CourseService();

        /// <summary>
        /// A private constructor means ServiceInstance is the only way to get a CourseService.
        /// </summary>
        private CourseService() { }
        #endregion

    }

}
