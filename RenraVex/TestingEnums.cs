namespace RenraVex
{
    /// <summary>
    /// 测试题目的科目（同步讲解测试按它选择题库）；数学为 2，与同步讲解课程传给讲解内容的
    /// SubjectType 一致
    /// </summary>
    public enum KnowledgeType
    {
        CHINESE = 1,
        MATHS = 2
    }

    /// <summary>
    /// 讲解课程类型：基础为 1，拔高为 2（数学菜单的基础题目、拔高题目）
    /// </summary>
    public enum CurriculumType
    {
        BaseClass = 1,
        FocusClass = 2
    }

    /// <summary>
    /// 语文连线题的打乱方式：打乱左侧、右侧或两侧（打乱的一侧显示图片）
    /// </summary>
    public enum ChineseLigatureType
    {
        LeftUpset = 1,
        RightUpset = 2,
        LeftToRightUpset = 3
    }
}
