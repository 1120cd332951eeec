/*
 * Holds one question's outcome for display: an id, a position number, a double score, a
 * correctness flag and the BGColor string, each raising PropertyChanged through Set when its value
 * changes. Nothing here derives BGColor from IsCorrect, so callers set both.
 */
using Caliburn.Micro;

namespace RenraVex
{
    public class TestingTopicResultInfo : PropertyChangedBase
    {
        private int topicId;

        public int TopicId
        {
            get { return topicId; }
            set { Set(ref topicId, value); }
        }

        private int topicNo;

        public int TopicNo
        {
            get { return topicNo; }
            set { Set(ref topicNo, value); }
        }

        private double score;

        public double Score
        {
            get { return score; }
            set { Set(ref score, value); }
        }


        private bool isCorrect;

        public bool IsCorrect
        {
            get { return isCorrect; }
            set { Set(ref isCorrect, value); }
        }


        private string bgColor;

        public string BGColor
        {
            get { return bgColor; }
            set { Set(ref bgColor, value); }
        }

    }
}
