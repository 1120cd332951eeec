/*
 * Keeps one question's content and the learner's state on it as a bindable model with no logic of
 * its own. Every property stores into a private field through Caliburn.Micro's Set. Set compares
 * old and new values with the default equality comparer and raises PropertyChanged only when they
 * differ, so bound views refresh only on real changes. Most properties carry [JsonProperty] and
 * travel through Json.NET under their C# names, while a later group has no attribute. Content
 * values and the boolean flags that gate their display are independent, so callers must keep each
 * pair in step themselves.
 */
using Caliburn.Micro;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// No constructor runs, so every int starts at 0, every bool at false and every string, list
    /// and collection at null until a caller or Json.NET assigns it; readers must handle null
    /// collections before enumerating them.
    /// </summary>
    public class TestingTopicInfo : PropertyChangedBase
    {
        private int topicId;

        /// <summary>
        /// [JsonProperty] without a name keeps the JSON key equal to the property name, so this
        /// maps to "TopicId"; renaming the property changes the key, and payloads using the old key
        /// no longer fill it.
        /// </summary>
        [JsonProperty]
        public int TopicId
        {
            get { return topicId; }
            // Set returns early when the value is unchanged: assigning 5 when TopicId is already 5
            // raises nothing, while going from 5 to 6 stores 6 and raises one PropertyChanged for
            // TopicId. Every setter below follows this same pattern.
            set { Set(ref topicId, value); }
        }

        private int topicParentId;

        [JsonProperty]
        public int TopicParentId
        {
            get { return topicParentId; }
            set { Set(ref topicParentId, value); }
        }

        private string topicTitle;

        [JsonProperty]
        public string TopicTitle
        {
            get { return topicTitle; }
            set { Set(ref topicTitle, value); }
        }

        private string topicTitleDesc;

        [JsonProperty]
        public string TopicTitleDesc
        {
            get { return topicTitleDesc; }
            set { Set(ref topicTitleDesc, value); }
        }

        private bool isShowTitleDesc;

        [JsonProperty]
        public bool IsShowTitleDesc
        {
            get { return isShowTitleDesc; }
            set { Set(ref isShowTitleDesc, value); }
        }

        private int topicCategoryId;

        [JsonProperty]
        public int TopicCategoryId
        {
            get { return topicCategoryId; }
            set { Set(ref topicCategoryId, value); }
        }

        private string topicCategoryDesc;

        [JsonProperty]
        public string TopicCategoryDesc
        {
            get { return topicCategoryDesc; }
            set { Set(ref topicCategoryDesc, value); }
        }


        private bool isShowCategoryDesc;

        [JsonProperty]
        public bool IsShowCategoryDesc
        {
            get { return isShowCategoryDesc; }
            set { Set(ref isShowCategoryDesc, value); }
        }

        /// <summary>
        /// SubjectType, TopicType, OptioShowType and AttchmentProblemType are bare ints with no
        /// enum or range check here, so any int is stored, including 0 from a field never assigned.
        /// </summary>
        private int subjectType;

        [JsonProperty]
        public int SubjectType
        {
            get { return subjectType; }
            set { Set(ref subjectType, value); }
        }

        private int topicType;

        [JsonProperty]
        public int TopicType
        {
            get { return topicType; }
            set { Set(ref topicType, value); }
        }

        private int topicScore;

        [JsonProperty]
        public int TopicScore
        {
            get { return topicScore; }
            set { Set(ref topicScore, value); }
        }

        private int topicSubNum;

        [JsonProperty]
        public int TopicSubNum
        {
            get { return topicSubNum; }
            set { Set(ref topicSubNum, value); }
        }

        private string topicAudioUrl;

        [JsonProperty]
        public string TopicAudioUrl
        {
            get { return topicAudioUrl; }
            set { Set(ref topicAudioUrl, value); }
        }

        /// <summary>
        /// Nothing in this class relates TopicAudioStartTime to TopicAudioEndTime or to
        /// TopicAudioUrl; each is set and notified on its own, and any ordering or unit between
        /// them is left to the code that reads them.
        /// </summary>
        private int topicAudioStartTime;

        [JsonProperty]
        public int TopicAudioStartTime
        {
            get { return topicAudioStartTime; }
            set { Set(ref topicAudioStartTime, value); }
        }

        private int topicAudioEndTime;

        [JsonProperty]
        public int TopicAudioEndTime
        {
            get { return topicAudioEndTime; }
            set { Set(ref topicAudioEndTime, value); }
        }


        private string topicQuestion;

        [JsonProperty]
        public string TopicQuestion
        {
            get { return topicQuestion; }
            set { Set(ref topicQuestion, value); }
        }

        /// <summary>
        /// ReadText is a plain List, which raises no collection events, so items added or removed
        /// after a view binds are not shown; only assigning a different list instance raises
        /// PropertyChanged, because Set compares list references.
        /// </summary>
        private List<ChapterExplainInfo> readText;

        [JsonProperty]
        public List<ChapterExplainInfo> ReadText
        {
            get { return readText; }
            set { Set(ref readText, value); }
        }

        private string fillTopicQuestion;

        [JsonProperty]
        public string FillTopicQuestion
        {
            get { return fillTopicQuestion; }
            set { Set(ref fillTopicQuestion, value); }
        }

        /// <summary>
        /// TopicImageList and TopicExplainImageList hold the same item type but are separate lists,
        /// and nothing here shares or copies items between them.
        /// </summary>
        private List<TopicImageInfo> topicImageList;

        [JsonProperty]
        public List<TopicImageInfo> TopicImageList
        {
            get { return topicImageList; }
            set { Set(ref topicImageList, value); }
        }

        private bool isShowTopic;

        [JsonProperty]
        public bool IsShowTopic
        {
            get { return isShowTopic; }
            set { Set(ref isShowTopic, value); }
        }

        private string topicPictureUrl;

        [JsonProperty]
        public string TopicPictureUrl
        {
            get { return topicPictureUrl; }
            set { Set(ref topicPictureUrl, value); }
        }

        private bool isExistsPicture;

        [JsonProperty]
        public bool IsExistsPicture
        {
            get { return isExistsPicture; }
            set { Set(ref isExistsPicture, value); }
        }

        /// <summary>
        /// BindableCollection raises CollectionChanged when items are added, removed or replaced,
        /// so bound option lists update in place; swapping the whole collection instead goes
        /// through Set and raises PropertyChanged for TopicOptionList.
        /// </summary>
        private BindableCollection<PraciteOptionInfo> topicOptionList;

        [JsonProperty]
        public BindableCollection<PraciteOptionInfo> TopicOptionList
        {
            get { return topicOptionList; }
            set { Set(ref topicOptionList, value); }
        }

        private bool isPictureOp;

        [JsonProperty]
        public bool IsPictureOp
        {
            get { return isPictureOp; }
            set { Set(ref isPictureOp, value); }
        }

        private BindableCollection<string> optionWordList;

        [JsonProperty]
        public BindableCollection<string> OptionWordList
        {
            get { return optionWordList; }
            set { Set(ref optionWordList, value); }
        }

        private bool isExistsOpWord;

        [JsonProperty]
        public bool IsExistsOpWord
        {
            get { return isExistsOpWord; }
            set { Set(ref isExistsOpWord, value); }
        }

        private int optioShowType;

        [JsonProperty]
        public int OptioShowType
        {
            get { return optioShowType; }
            set { Set(ref optioShowType, value); }
        }
    
        /// <summary>
        /// LeftList and RightList are independent collections of the same item type; the class does
        /// not require equal lengths or aligned indexes, so any pairing between them is kept by
        /// callers.
        /// </summary>
        private BindableCollection<AttachmentProblemItemInfo> leftList;

        [JsonProperty]
        public BindableCollection<AttachmentProblemItemInfo> LeftList
        {
            get { return leftList; }
            set { Set(ref leftList, value); }
        }

        private BindableCollection<AttachmentProblemItemInfo> rightList;
        [JsonProperty]
        public BindableCollection<AttachmentProblemItemInfo> RightList
        {
            get { return rightList; }
            set { Set(ref rightList, value); }
        }

        private int attchmentProblemType;

        [JsonProperty]
        public int AttchmentProblemType
        {
            get { return attchmentProblemType; }
            set { Set(ref attchmentProblemType, value); }
        }

        private BindableCollection<ListenPictureSortInfo> pictureList;

        [JsonProperty]
        public BindableCollection<ListenPictureSortInfo> PictureList
        {
            get { return pictureList; }
            set { Set(ref pictureList, value); }
        }

        private bool isListenTopic;

        [JsonProperty]
        public bool IsListenTopic
        {
            get { return isListenTopic; }
            set { Set(ref isListenTopic, value); }
        }

        /// <summary>
        /// TopicAnswer and MyTopicAnswer are both plain strings and IsCorrect is a separate flag;
        /// nothing here compares them, so IsCorrect changes only when a caller assigns it.
        /// </summary>
        private string topicAnswer;

        [JsonProperty]
        public string TopicAnswer
        {
            get { return topicAnswer; }
            set { Set(ref topicAnswer, value); }
        }

        private string topicAnswerInfo;

        [JsonProperty]
        public string TopicAnswerInfo
        {
            get { return topicAnswerInfo; }
            set { Set(ref topicAnswerInfo, value); }
        }

        private bool isHideTopicAnswerInfo;

        [JsonProperty]
        public bool IsHideTopicAnswerInfo
        {
            get { return isHideTopicAnswerInfo; }
            set { Set(ref isHideTopicAnswerInfo, value); }
        }

        private string topicTranslate;

        [JsonProperty]
        public string TopicTranslate
        {
            get { return topicTranslate; }
            set { Set(ref topicTranslate, value); }
        }

        private string topicAnalyze;

        [JsonProperty]
        public string TopicAnalyze
        {
            get { return topicAnalyze; }
            set { Set(ref topicAnalyze, value); }
        }

        /// <summary>
        /// IsHasTranslate and IsHasAnalyze do not track TopicTranslate or TopicAnalyze: setting the
        /// text to null or empty leaves the flag as it was, so code that changes one must update
        /// the other.
        /// </summary>
        private bool isHasTranslate;

        [JsonProperty]
        public bool IsHasTranslate
        {
            get { return isHasTranslate; }
            set { Set(ref isHasTranslate, value); }
        }

        private bool isHasAnalyze;

        [JsonProperty]
        public bool IsHasAnalyze
        {
            get { return isHasAnalyze; }
            set { Set(ref isHasAnalyze, value); }
        }

        private string topicExplain;

        [JsonProperty]
        public string TopicExplain
        {
            get { return topicExplain; }
            set { Set(ref topicExplain, value); }
        }

        private List<TopicImageInfo> topicExplainImageList;

        [JsonProperty]
        public List<TopicImageInfo> TopicExplainImageList
        {
            get { return topicExplainImageList; }
            set { Set(ref topicExplainImageList, value); }
        }

        private bool isHasExplain;

        [JsonProperty]
        public bool IsHasExplain
        {
            get { return isHasExplain; }
            set { Set(ref isHasExplain, value); }
        }

        private string topicRemark;

        [JsonProperty]
        public string TopicRemark
        {
            get { return topicRemark; }
            set { Set(ref topicRemark, value); }
        }

        private bool isHasRemark;

        [JsonProperty]
        public bool IsHasRemark
        {
            get { return isHasRemark; }
            set { Set(ref isHasRemark, value); }
        }

        private bool isAnswerTopic;

        [JsonProperty]
        public bool IsAnswerTopic
        {
            get { return isAnswerTopic; }
            set { Set(ref isAnswerTopic, value); }
        }

        private bool isSelectedAnswer;

        [JsonProperty]
        public bool IsSelectedAnswer
        {
            get { return isSelectedAnswer; }
            set { Set(ref isSelectedAnswer, value); }
        }

        private bool isEnableSelected;

        [JsonProperty]
        public bool IsEnableSelected
        {
            get { return isEnableSelected; }
            set { Set(ref isEnableSelected, value); }
        }
  

        private string myTopicAnswer;

        [JsonProperty]
        public string MyTopicAnswer
        {
            get { return myTopicAnswer; }
            set { Set(ref myTopicAnswer, value); }
        }

        /// <summary>
        /// The order of elements in SortAnswer is part of its content; moving an element within the
        /// collection raises collection events, but not PropertyChanged for SortAnswer itself.
        /// </summary>
        private BindableCollection<string> sortAnswer;

        [JsonProperty]
        public BindableCollection<string> SortAnswer
        {
            get { return sortAnswer; }
            set { Set(ref sortAnswer, value); }
        }

        /// <summary>
        /// Each System.Tuple&lt;int,string&gt; is immutable, so changing one pair means replacing
        /// that element, which the collection reports as a replace. Json.NET writes each tuple as
        /// an object with Item1 and Item2 keys, e.g. {"Item1":2,"Item2":"b"}.
        /// </summary>
        private BindableCollection<System.Tuple<int,string>> matchAnswer;

        [JsonProperty]
        public BindableCollection<System.Tuple<int,string>> MatchAnswer
        {
            get { return matchAnswer; }
            set { Set(ref matchAnswer, value); }
        }

        private string recordPath;

        [JsonProperty]
        public string RecordPath
        {
            get { return recordPath; }
            set { Set(ref recordPath, value); }
        }


        private bool isCorrect;

        [JsonProperty]
        public bool IsCorrect
        {
            get { return isCorrect; }
            set { Set(ref isCorrect, value); }
        }

        private bool isShowCorrectAnswer;

        [JsonProperty]
        public bool IsShowCorrectAnswer
        {
            get { return isShowCorrectAnswer; }
            set { Set(ref isShowCorrectAnswer, value); }
        }

        private bool isShowMyAnswer;

        [JsonProperty]
        public bool IsShowMyAnswer
        {
            get { return isShowMyAnswer; }
            set { Set(ref isShowMyAnswer, value); }
        }


        private bool isShowSortAnswer;

        [JsonProperty]
        public bool IsShowSortAnswer
        {
            get { return isShowSortAnswer; }
            set { Set(ref isShowSortAnswer, value); }
        }

        private bool isShowMatchAnswer;

        [JsonProperty]
        public bool IsShowMatchAnswer
        {
            get { return isShowMatchAnswer; }
            set { Set(ref isShowMatchAnswer, value); }
        }

        /// <summary>
        /// RePraciteCount is a plain int with no bounds; this class neither increments nor resets
        /// it, so all counting is up to callers.
        /// </summary>
        private int rePraciteCount;

        [JsonProperty]
        public int RePraciteCount
        {
            get { return rePraciteCount; }
            set { Set(ref rePraciteCount, value); }
        }

        private bool isEnableNextTopic;

        [JsonProperty]
        public bool IsEnableNextTopic
        {
            get { return isEnableNextTopic; }
            set { Set(ref isEnableNextTopic, value); }
        }

        private bool isShowAudioIcon;

        [JsonProperty]
        public bool IsShowAudioIcon
        {
            get { return isShowAudioIcon; }
            set { Set(ref isShowAudioIcon, value); }
        }

        private bool isPlayAudio;

        [JsonProperty]
        public bool IsPlayAudio
        {
            get { return isPlayAudio; }
            set { Set(ref isPlayAudio, value); }
        }

        private bool isCloseAudio;

        [JsonProperty]
        public bool IsCloseAudio
        {
            get { return isCloseAudio; }
            set { Set(ref isCloseAudio, value); }
        }


        private bool isUpsetAttachment;

        [JsonProperty]
        public bool IsUpsetAttachment
        {
            get { return isUpsetAttachment; }
            set { Set(ref isUpsetAttachment, value); }
        }

        /// <summary>
        /// AttachmentAnswer is a plain List&lt;int&gt;, so in-place edits raise nothing; to refresh
        /// bindings, assign a new list, since Set treats the same reference as unchanged.
        /// </summary>
        private List<int> attachmentAnswer;

        [JsonProperty]
        public List<int> AttachmentAnswer
        {
            get { return attachmentAnswer; }
            set { Set(ref attachmentAnswer, value); }
        }

        private bool isFinishTopic;

        [JsonProperty]
        public bool IsFinishTopic
        {
            get { return isFinishTopic; }
            set { Set(ref isFinishTopic, value); }
        }

        private bool isSentenceFill;

        [JsonProperty]
        public bool IsSentenceFill
        {
            get { return isSentenceFill; }
            set { Set(ref isSentenceFill, value); }
        }


        /// <summary>
        /// IsFillCurrent is the first property without [JsonProperty], so whether Json.NET reads or
        /// writes it depends on the member-serialization mode applied to this type rather than on
        /// an explicit mark, unlike its neighbours.
        /// </summary>
        private bool isFillCurrent;

        public bool IsFillCurrent
        {
            get { return isFillCurrent; }
            set { Set(ref isFillCurrent, value); }
        }

        private bool isShowFillPrompt;

        [JsonProperty]
        public bool IsShowFillPrompt
        {
            get { return isShowFillPrompt; }
            set { Set(ref isShowFillPrompt, value); }
        }

        private bool isShowFillDesc;

        [JsonProperty]
        public bool IsShowFillDesc
        {
            get { return isShowFillDesc; }
            set { Set(ref isShowFillDesc, value); }
        }

        private bool isShowQuestion;

        [JsonProperty]
        public bool IsShowQuestion
        {
            get { return isShowQuestion; }
            set { Set(ref isShowQuestion, value); }
        }

        /// <summary>
        /// Apart from TopicWidth, no property from here to the end carries [JsonProperty], so the
        /// same dependence on the serializer's member-serialization mode applies to each of them;
        /// they still raise PropertyChanged like the rest.
        /// </summary>
        private bool isOnlyButton;

        public bool IsOnlyButton
        {
            get { return isOnlyButton; }
            set { Set(ref isOnlyButton, value); }
        }

        private string onlyButtonText;

        public string OnlyButtonText
        {
            get { return onlyButtonText; }
            set { Set(ref onlyButtonText, value); }
        }

        private bool isResetTopic;

        public bool IsResetTopic
        {
            get { return isResetTopic; }
            set { Set(ref isResetTopic, value); }
        }

        /// <summary>
        /// TopicWidth is a double compared with the default comparer, which treats NaN as equal to
        /// NaN, so assigning double.NaN twice raises PropertyChanged only on the first assignment.
        /// </summary>
        private double topicWidth;

        [JsonProperty]
        public double TopicWidth
        {
            get { return topicWidth; }
            set { Set(ref topicWidth, value); }
        }

        private bool isCancelInSwitch;

        public bool IsCancelInSwitch
        {
            get { return isCancelInSwitch; }
            set { Set(ref isCancelInSwitch, value); }
        }

        private bool isThreeCountNext;

        public bool IsThreeCountNext
        {
            get { return isThreeCountNext; }
            set { Set(ref isThreeCountNext, value); }
        }

        /// <summary>
        /// AnalyzeInfo has five properties named like TopicAnswerInfo, TopicTranslate,
        /// TopicAnalyze, IsHasTranslate and IsHasAnalyze here, but this class copies nothing
        /// between them, so the two sets can hold different values; edits inside AnalyzeInfo raise
        /// events on that object, not on this one.
        /// </summary>
        private TopicAnalyzeInfo analyzeInfo;

        public TopicAnalyzeInfo AnalyzeInfo
        {
            get { return analyzeInfo; }
            set { Set(ref analyzeInfo, value); }
        }

        private bool isShowAnswerInfo;

        public bool IsShowAnswerInfo
        {
            get { return isShowAnswerInfo; }
            set { Set(ref isShowAnswerInfo, value); }
        }

        private bool isErrorShow;

        public bool IsErrorShow
        {
            get { return isErrorShow; }
            set { Set(ref isErrorShow, value); }
        }

        /// <summary>
        /// IsErrorShow and IsCorrectShow are separate flags with no guard between them, so both can
        /// be true at once unless callers keep them exclusive.
        /// </summary>
        private bool isCorrectShow;

        public bool IsCorrectShow
        {
            get { return isCorrectShow; }
            set { Set(ref isCorrectShow, value); }
        }

        private bool isFillCancel;

        public bool IsFillCancel
        {
            get { return isFillCancel; }
            set { Set(ref isFillCancel, value); }
        }

        private string mathsLateXStr;

        public string MathsLateXStr
        {
            get { return mathsLateXStr; }
            set { Set(ref mathsLateXStr, value); }
        }

        /// <summary>
        /// Set compares byte arrays by reference: writing new bytes into the current array raises
        /// nothing, while assigning a new array raises PropertyChanged even when its bytes match
        /// the old ones.
        /// </summary>
        private byte[] inputImageBytes;

        public byte[] InputImageBytes
        {
            get { return inputImageBytes; }
            set { Set(ref inputImageBytes, value); }
        }


        /// <summary>
        /// TopicDetailList starts null like the other collections; once assigned, bindings see
        /// later item changes because BindableCollection reports them itself.
        /// </summary>
        private BindableCollection<TopicDetailDataInfo> topicDetailList;

        public BindableCollection<TopicDetailDataInfo> TopicDetailList
        {
            get { return topicDetailList; }
            set { Set(ref topicDetailList, value); }
        }
    }
}
