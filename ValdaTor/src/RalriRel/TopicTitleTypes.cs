using RenraVex;

namespace RalriRel
{
    /// <summary>
    /// 题目的科目(TopicTitleContentControl.TopicSubject); Prep 即语文(拼音、加点字等题型), 同 KnowledgeType.CHINESE
    /// </summary>
    public enum Subject
    {
        /// <summary>
        /// 语文: 题干按 PrepType 的题型显示
        /// </summary>
        Prep = KnowledgeType.CHINESE
    }

    /// <summary>
    /// 语文题型(TopicTitleContentControl.TopicType, 即服务端语文题的 Type), 决定题干或答案的显示方式
    /// </summary>
    /// <remarks>
    /// 1、2、3、14、16 按同步讲解测试(SynchroExplainTestingDetailViewModel)对这些题型的处理对应;
    /// Clear、ComponentBTwo、ComponentBThree、Digital 在代码中找不到对应的题型号, 取不会与服务端题型相同的值,
    /// 这些题型的题目按默认方式显示.
    /// </remarks>
    public enum PrepType
    {
        /// <summary>
        /// 拼音题: 每段 "字pinyin", 拼音在上、字在框中
        /// </summary>
        ComponentA = 1,
        /// <summary>
        /// 多音选择: 每段中 [ ] 括起的字下加点
        /// </summary>
        Math = 2,
        /// <summary>
        /// 看拼音写汉字: QuestionText 以 / 分段, 每段两半以 | 分开, (_____) 处填入答案
        /// </summary>
        Available = 3,
        /// <summary>
        /// 多个答案(以 | 分开)逐条编号显示
        /// </summary>
        ComponentATwo = 14,
        /// <summary>
        /// 拼写填空: 每段 "字pinyin", 拼音在上、字在下
        /// </summary>
        EngStroke = 16,
        /// <summary>
        /// 清空题干
        /// </summary>
        Clear = 101,
        /// <summary>
        /// 多个答案(以 | 分开)逐条编号显示
        /// </summary>
        ComponentBTwo = 102,
        /// <summary>
        /// 多个答案(以 | 分开)逐条编号显示
        /// </summary>
        ComponentBThree = 103,
        /// <summary>
        /// 按 QuestionText 的空分段, 每段接 TopicText 中对应的答案
        /// </summary>
        Digital = 104
    }
}
