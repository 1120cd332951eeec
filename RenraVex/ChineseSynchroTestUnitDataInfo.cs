/*
 * Deserializes a unit's data: kind_list fills CourseReadKindList and menu_list fills
 * DoubleDataList, each left null when its key is absent.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    public class ChineseSynchroTestUnitDataInfo
    {
        [JsonProperty(PropertyName = "kind_list")]
        public IList<ChineseCourseKindItemInfo> CourseReadKindList { get; set; }

        [JsonProperty(PropertyName = "menu_list")]
        public IList<ChineseSynchroTestDataItemInfo> DoubleDataList { get; set; }
    }
}
