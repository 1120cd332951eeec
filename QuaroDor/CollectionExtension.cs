using Caliburn.Micro;
using System.Collections.Generic;

namespace QuaroDor
{
    /// <summary>
    /// 集合扩展
    /// </summary>
    public static class CollectionExtension
    {
        #region 转换
        /// <summary>
        /// 转为可绑定集合(源为 null 时得到空集合)
        /// </summary>
        /// <typeparam name="T">元素类型</typeparam>
        /// <param name="source">源序列</param>
        /// <returns>按源顺序包含各元素的新集合</returns>
        public static BindableCollection<T> ToBindableCollection<T>(this IEnumerable<T> source)
        {
            return source == null ? new BindableCollection<T>() : new BindableCollection<T>(source);
        }
        #endregion
    }
}
