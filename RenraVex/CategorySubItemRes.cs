/*
 * Describes one course inside the menu_list of a second-level category. Each integer key is
 * null-tolerant and reads 0 when the server sends null. PlayCost is a double, so fractional costs
 * survive.
 */
using System;

namespace RenraVex
{
    /// <summary>
    /// 课程分类下的子课程数据
    /// </summary>
    public class CategorySubItemRes
    {
        /// <summary>
        /// 课程编号
        /// </summary>
        [Newtonsoft.Json.JsonProperty("catid",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int CategoryId
        {
            // Bound to catid, the key other classes expose as CatId or CourseId.
            get;
            set;
        }

        /// <summary>
        /// 课程名称
        /// </summary>
        [Newtonsoft.Json.JsonProperty("catname")]
        public string CategoryName
        {
            get;
            set;
        }

        /// <summary>
        /// 课程图标
        /// </summary>
        [Newtonsoft.Json.JsonProperty("lmpic")]
        public string CategoryImg
        {
            // The two image keys are read independently, and either may be null when the server
            // omits it.
            get;
            set;
        }

        /// <summary>
        /// 课程大图片
        /// </summary>
        [Newtonsoft.Json.JsonProperty("thumb_big")]
        public string CategoryBigImg
        {
            get;
            set;
        }

        /// <summary>
        /// 课程类型，1=二级
        /// </summary>
        [Newtonsoft.Json.JsonProperty("type",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Type
        {
            // Only 1 is documented, and an absent or null value reads 0.
            get;
            set;
        }

        /// <summary>
        /// 是否精品课，1是
        /// </summary>
        [Newtonsoft.Json.JsonProperty("is_book",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int IsBook
        {
            get;
            set;
        }

        /// <summary>
        /// 消费积分
        /// </summary>
        [Newtonsoft.Json.JsonProperty("playcost",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double PlayCost
        {
            // A JSON integer such as 2 also deserializes here, becoming 2.0.
            get;
            set;
        }


        /// <summary>
        /// Bound to dir_type, with the same null handling as the other integers.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("dir_type",
                NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int DirType
        {
            get;
            set;
        }


    }
}
