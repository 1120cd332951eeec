/*
 * Wraps one sentence's dictation log with display state for a score report: per-word results, an
 * all-wrong flag and a background color. Each property raises change notifications through
 * Caliburn.Micro's PropertyChangedBase, so bound views update when a value is replaced.
 */
using System.Collections.Generic;
using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 听写成绩单中的单个句子扩展信息
    /// </summary>
    public class CourseSentenceDictateLogItemInfoEx : PropertyChangedBase
    {
        /// <summary>
        /// 句子听写日志
        /// </summary>
        private CourseSentenceDictateLogItemInfo logInfo;
        /// <summary>
        /// 句子听写日志
        /// </summary>
        public CourseSentenceDictateLogItemInfo LogInfo
        {
            get { return logInfo; }
            // Set raises PropertyChanged only when the new value differs from the stored one.
            set { Set(ref logInfo, value); }
        }

        /// <summary>
        /// 单词听写结果（单词，是否正确）
        /// </summary>
        private List<KeyValuePair<string, bool>> wordList;
        /// <summary>
        /// 单词听写结果（单词，是否正确）
        /// </summary>
        public List<KeyValuePair<string, bool>> WordList
        {
            get { return wordList; }
            // This is a plain List, so adding or editing entries in place raises no notification.
            // Only assigning a new list refreshes bindings.
            set { Set(ref wordList, value); }
        }

        /// <summary>
        /// 是否整句全错
        /// </summary>
        private bool senIsAllError;
        /// <summary>
        /// 是否整句全错
        /// </summary>
        public bool SenIsAllError
        {
            get { return senIsAllError; }
            set { Set(ref senIsAllError, value); }
        }

        /// <summary>
        /// 句子背景色
        /// </summary>
        private string sentenceBackground;
        /// <summary>
        /// 句子背景色
        /// </summary>
        public string SentenceBackground
        {
            get { return sentenceBackground; }
            set { Set(ref sentenceBackground, value); }
        }
    }
}
