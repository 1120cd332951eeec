// Stands in for Unosquare.FFME's media information, written from the program's callers
// (MediaOpening handlers read Metadata — ContainsKey("kei"), Values — and Duration).
using System;
using System.Collections.Generic;

namespace Unosquare.FFME.Common
{
    /// <summary>
    /// What is known about media being opened.
    /// </summary>
    public class MediaInfo
    {
        static readonly IReadOnlyDictionary<string, string> NoMetadata = new Dictionary<string, string>();

        public MediaInfo(IReadOnlyDictionary<string, string> metadata, TimeSpan duration)
        {
            Metadata = metadata ?? NoMetadata;
            Duration = duration;
        }

        /// <summary>The container's metadata tags (this stand-in reads those of MP4 media).</summary>
        public IReadOnlyDictionary<string, string> Metadata { get; }

        /// <summary>The length of the media, or zero when it is not known.</summary>
        public TimeSpan Duration { get; }
    }
}
