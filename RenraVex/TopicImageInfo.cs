/*
 * Holds one image's URL, width and height for Json.NET and for binding, with each property raising
 * PropertyChanged through Set when it changes. Width and height are doubles that default to 0 and
 * are not checked against the image itself.
 */
using Caliburn.Micro;
using Newtonsoft.Json;

namespace RenraVex
{
    public class TopicImageInfo : PropertyChangedBase
    {
        private string imgUrl;

        [JsonProperty]
        public string ImgUrl
        {
            get { return imgUrl; }
            set { Set(ref imgUrl, value); }
        }

        private double imgWidth;

        [JsonProperty]
        public double ImgWidth
        {
            get { return imgWidth; }
            set { Set(ref imgWidth, value); }
        }

        private double imgHeight;

        [JsonProperty]
        public double ImgHeight
        {
            get { return imgHeight; }
            set { Set(ref imgHeight, value); }
        }
    }
}
