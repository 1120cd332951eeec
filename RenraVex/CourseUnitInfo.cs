/*
 * Holds only a unit id, read from unit_id and left 0 on a JSON null.
 */
using Newtonsoft.Json;

namespace RenraVex
{
    public class CourseUnitInfo
    {
        [JsonProperty(PropertyName = "unit_id", NullValueHandling = NullValueHandling.Ignore)]
        public int UnitId { get; set; }
    }
}
