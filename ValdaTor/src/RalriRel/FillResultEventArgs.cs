using System;
using System.Collections.Generic;

namespace RalriRel
{
    /// <summary>
    /// 听写填空完成的参数: 每个要填的单词一项, 按句中的顺序
    /// </summary>
    public class FillResultEventArgs : EventArgs
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="resultList">填写结果</param>
        public FillResultEventArgs(List<FillResultItem> resultList)
        {
            ResultList = resultList ?? new List<FillResultItem>();
        }

        /// <summary>
        /// 填写结果
        /// </summary>
        public List<FillResultItem> ResultList { get; }
    }

    /// <summary>
    /// 一个单词的填写结果
    /// </summary>
    /// <remarks>
    /// 两处接收方读它时用了不同的名字: 听力课程读 (word, fillDesc, correct), 视频课程读 (word, userWord, isRight)
    /// 并用 foreach ((string word, string userWord, bool isRight) item in ...) 遍历. 所以它是一个值类型(缺项时
    /// SingleOrDefault 得到全空的默认值, 同元组), 两组名字读同一份数据, 并能转换为元组.
    /// </remarks>
    public readonly struct FillResultItem
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="word">正确的单词</param>
        /// <param name="userWord">填写的内容</param>
        /// <param name="isRight">是否填对</param>
        public FillResultItem(string word, string userWord, bool isRight)
        {
            this.word = word;
            this.userWord = userWord;
            this.isRight = isRight;
        }

        /// <summary>
        /// 正确的单词
        /// </summary>
        public readonly string word;

        /// <summary>
        /// 填写的内容
        /// </summary>
        public readonly string userWord;

        /// <summary>
        /// 是否填对
        /// </summary>
        public readonly bool isRight;

        /// <summary>
        /// 填写的内容(同 userWord)
        /// </summary>
        public string fillDesc => userWord;

        /// <summary>
        /// 是否填对(同 isRight)
        /// </summary>
        public bool correct => isRight;

        /// <summary>
        /// 转为 (word, userWord, isRight) 元组
        /// </summary>
        public static implicit operator (string word, string userWord, bool isRight)(FillResultItem item)
        {
            return (item.word, item.userWord, item.isRight);
        }
    }
}
