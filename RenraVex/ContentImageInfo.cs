/*
 * Holds an image's URL and size; Url has no JsonProperty, so by default it uses the key Url, and a
 * null width or height leaves 0.0.
 */
using Newtonsoft.Json;

namespace RenraVex
{
    public class ContentImageInfo
    {
        public string Url { get; set; }

        [JsonProperty(PropertyName = "width", NullValueHandling = NullValueHandling.Ignore)]
        public double Width { get; set; }

        [JsonProperty(PropertyName = "height", NullValueHandling = NullValueHandling.Ignore)]
        public double Height { get; set; }
    }
}
