/*
 * Represents one picture in a question where pictures are put in order after listening, reading or
 * looking. It holds the picture's number, option and answer sequence strings, its image as bytes
 * or a URL, and the learner's selection and result flags. Each property stores through
 * Caliburn.Micro's Set, raising PropertyChanged only on change. Each also carries JsonProperty, so
 * Json.NET writes and reads it under its property name. Nothing here compares SelectedNo with
 * AnswerNo or sets IsCorrect.
 */
using Caliburn.Micro;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 通过听，读，看图片来排序的题型数据信息
    /// </summary>
    public class ListenPictureSortInfo : PropertyChangedBase
    {
        private int imgNo;

        /// <summary>
        /// 剧照编号（因为题型特殊，把图片编号定给IMG的Tag）
        /// </summary>
        [JsonProperty]
        public int ImgNo
        {
            get { return imgNo; }
            set { this.Set(ref imgNo, value); }
        }      

        /// <summary>
        /// Kept as a string, so a digit sequence such as 123 keeps its order and any leading zero.
        /// </summary>
        private string optionNo;

        /// <summary>
        /// 选项序号（如：123）参考答案里的GroupNum数据
        /// </summary>
        [JsonProperty]
        public string OptionNo
        {
            get { return optionNo; }
            set { this.Set(ref optionNo, value); }
        }

        private string answerNo;
        /// <summary>
        /// 解析序号（如：231）参考答案里的GroupNum数据
        /// </summary>
        [JsonProperty]
        public string AnswerNo
        {
            get { return answerNo; }
            set { this.Set(ref answerNo, value); }
        }

        private int imgId;

        /// <summary>
        /// 图片Id
        /// </summary>
        [JsonProperty]
        public int ImgId
        {
            get { return imgId; }
            set { this.Set(ref imgId, value); }
        }

        /// <summary>
        /// Json.NET writes a byte array as a base64 string, so three bytes become four characters
        /// in the JSON. Set compares arrays by reference: replacing the array with a new one of
        /// equal content still notifies, but editing bytes in place does not.
        /// </summary>
        private byte[] imgBytes;

        /// <summary>
        /// 图片数据内容
        /// </summary>
        [JsonProperty]
        public byte[] ImgBytes
        {
            get { return imgBytes; }
            set { this.Set(ref imgBytes, value); }
        }

        private string topicPictureUrl;

        /// <summary>
        /// 图片链接
        /// </summary>
        [JsonProperty]
        public string TopicPictureUrl
        {
            get { return topicPictureUrl; }
            set { this.Set(ref topicPictureUrl, value); }
        }

        /// <summary>
        /// Not derived from whether TopicPictureUrl or ImgBytes is filled; the caller sets it to
        /// match.
        /// </summary>
        private bool isNetImage;

        /// <summary>
        /// 是否是网路图片
        /// </summary>
        [JsonProperty]
        public bool IsNetImage
        {
            get { return isNetImage; }
            set { this.Set(ref isNetImage, value); }
        }

        private string selectedNo;

        /// <summary>
        /// 被选中的选项
        /// </summary>
        [JsonProperty]
        public string SelectedNo
        {
            get { return selectedNo; }
            set { this.Set(ref selectedNo, value); }
        }

        private bool isPoint;

        /// <summary>
        /// 是否带句点
        /// </summary>
        [JsonProperty]
        public bool IsPoint
        {
            get { return isPoint; }
            set { this.Set(ref isPoint, value); }
        }

        private bool isResult;

        /// <summary>
        /// 是否加载出的选择结果
        /// </summary>
        [JsonProperty]
        public bool IsResult
        {
            get { return isResult; }
            set { this.Set(ref isResult, value); }
        }

        private bool isSelected;

        /// <summary>
        /// 是否已经选择
        /// </summary>
        [JsonProperty]
        public bool IsSelected
        {
            get { return isSelected; }
            set { this.Set(ref isSelected, value); }
        }

        private bool isCorrect;

        /// <summary>
        /// 是否选中正确的
        /// </summary>
        [JsonProperty]
        public bool IsCorrect
        {
            get { return isCorrect; }
            set { this.Set(ref isCorrect, value); }
        }
    }
}
