/*
 * Groups the answer-info, translation and analysis strings with two flags for translation and
 * analysis, and is the type of TestingTopicInfo.AnalyzeInfo. Each property notifies through Set
 * when it changes. The flags are not derived from the strings: a null TopicTranslate with
 * IsHasTranslate set to true is stored as given.
 */
using Caliburn.Micro;

namespace RenraVex
{
    public class TopicAnalyzeInfo : PropertyChangedBase
    {
        private string topicAnswerInfo;

        public string TopicAnswerInfo
        {
            get { return topicAnswerInfo; }
            set { Set(ref topicAnswerInfo, value); }
        }

        private string topicTranslate;

        public string TopicTranslate
        {
            get { return topicTranslate; }
            set { Set(ref topicTranslate, value); }
        }

        private string topicAnalyze;

        public string TopicAnalyze
        {
            get { return topicAnalyze; }
            set { Set(ref topicAnalyze, value); }
        }

        private bool isHasTranslate;

        public bool IsHasTranslate
        {
            get { return isHasTranslate; }
            set { Set(ref isHasTranslate, value); }
        }

        private bool isHasAnalyze;

        public bool IsHasAnalyze
        {
            get { return isHasAnalyze; }
            set { Set(ref isHasAnalyze, value); }
        }

    }
}
