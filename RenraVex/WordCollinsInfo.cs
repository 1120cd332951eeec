using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 柯林斯 例句
    /// </summary>
    public class WordCollinsInfo : WordExampleInfo
    {
        /// <summary>
        /// This type inherits the en, cn and SerialNo members; Type and DefaultExample have no JSON
        /// key and bind by property name.
        /// </summary>
        public WordCollinsInfo() { }

        /// <summary>
        /// 词性
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 释义集
        /// </summary>
        [JsonProperty("example")]
        public List<WordExampleInfo> ExampleList { get; set; }

        /// <summary>
        /// 默认例句
        /// </summary>
        public WordExampleInfo DefaultExample { get; set; }
    }
}
