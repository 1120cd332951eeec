using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalletraControl.Common
{
    /// <summary>
    /// 集合扩展方法
    /// </summary>
    public static class EnumerableExtension
    {
        #region 遍历
        /// <summary>
        /// 对每一项执行方法(先取快照, 方法中可修改原集合); 集合为 null 时什么都不做
        /// </summary>
        /// <typeparam name="T">项类型</typeparam>
        /// <param name="source">集合</param>
        /// <param name="action">方法</param>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            if (source == null || action == null)
            {
                return;
            }
            foreach (var item in source.ToList())
            {
                action(item);
            }
        }

        /// <summary>
        /// 对每一项及其序号(从 0 起)执行方法; 集合为 null 时什么都不做
        /// </summary>
        /// <typeparam name="T">项类型</typeparam>
        /// <param name="source">集合</param>
        /// <param name="action">方法(项, 序号)</param>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T, int> action)
        {
            if (source == null || action == null)
            {
                return;
            }
            var index = 0;
            foreach (var item in source.ToList())
            {
                action(item, index++);
            }
        }
        #endregion

        #region 查找
        /// <summary>
        /// 第一个满足条件的项的序号
        /// </summary>
        /// <typeparam name="T">项类型</typeparam>
        /// <param name="source">集合</param>
        /// <param name="predicate">条件</param>
        /// <returns>序号(从 0 起); 没有或集合为 null 时为 -1</returns>
        public static int FindIndex<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            if (source == null || predicate == null)
            {
                return -1;
            }
            var index = 0;
            foreach (var item in source)
            {
                if (predicate(item))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
        #endregion

        #region 添加
        /// <summary>
        /// 添加多项; 可绑定集合(BindableCollection)一次添加只发一次变更通知. 任一参数为 null 时什么都不做
        /// </summary>
        /// <typeparam name="T">项类型</typeparam>
        /// <param name="target">目标集合</param>
        /// <param name="items">要添加的项</param>
        public static void AddRange<T>(this ICollection<T> target, IEnumerable<T> items)
        {
            if (target == null || items == null)
            {
                return;
            }
            switch (target)
            {
                case IObservableCollection<T> observable:
                    observable.AddRange(items.ToList());
                    break;
                case List<T> list:
                    list.AddRange(items);
                    break;
                default:
                    foreach (var item in items.ToList())
                    {
                        target.Add(item);
                    }
                    break;
            }
        }
        #endregion
    }
}
