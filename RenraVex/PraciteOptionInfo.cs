/*
 * Holds one choice option for display. It inherits from Caliburn.Micro's PropertyChangedBase, so
 * each setter goes through Set and bound views update when a value changes. Five members carry
 * JsonProperty and use their property names as keys. The two selection-style strings carry no
 * attribute.
 */
using Caliburn.Micro;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 选择题的一个选项（A、B、C、D），文字或网络图片
    /// </summary>
    public class PraciteOptionInfo : PropertyChangedBase
    {
        private string letter;

        /// <summary>
        /// 选项字母
        /// </summary>
        [JsonProperty]
        public string Letter
        {
            get { return letter; }
            // Set assigns the value and raises PropertyChanged only when it differs from the
            // current one, so assigning the same letter again sends no notification.
            set { Set(ref letter, value); }
        }

        private string content;

        /// <summary>
        /// 选项内容（图片选项里是图片地址）
        /// </summary>
        [JsonProperty]
        public string Content
        {
            get { return content; }
            set { Set(ref content, value); }
        }

        private string topicPictureUrl;

        /// <summary>
        /// 图片链接
        /// </summary>
        [JsonProperty]
        public string TopicPictureUrl
        {
            get { return topicPictureUrl; }
            // Kept apart from Content, which already holds the picture's address in picture
            // options.
            set { Set(ref topicPictureUrl, value); }
        }

        private bool isNetImage;

        /// <summary>
        /// 是否是网络图片
        /// </summary>
        [JsonProperty]
        public bool IsNetImage
        {
            get { return isNetImage; }
            set { Set(ref isNetImage, value); }
        }

        private bool isUniform;

        /// <summary>
        /// 图片是否等比缩放
        /// </summary>
        [JsonProperty]
        public bool IsUniform
        {
            get { return isUniform; }
            set { Set(ref isUniform, value); }
        }

        /// <summary>
        /// 以下两项没有 JsonProperty，是选中状态的界面样式，以字符串交给视图转换
        /// </summary>
        private string selectedBackground;

        /// <summary>
        /// Setting it raises PropertyChanged for SelectedBackground, so changing the selection
        /// restyles the option without rebuilding it.
        /// </summary>
        public string SelectedBackground
        {
            get { return selectedBackground; }
            set { Set(ref selectedBackground, value); }
        }

        private string selectedBorderThickness;

        /// <summary>
        /// Like SelectedBackground, this stays text; a null value reaches the view unchanged.
        /// </summary>
        public string SelectedBorderThickness
        {
            get { return selectedBorderThickness; }
            set { Set(ref selectedBorderThickness, value); }
        }
    }
}
