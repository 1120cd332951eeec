/*
 * Searches WPF element trees by merging each element's logical children with its visual
 * (template-generated) children. Descendants walks breadth-first with an identity-based visited
 * set, so an element reachable through both trees is returned once, at the nearest level. The
 * public lookups filter that sequence by type and optional x:Name. GetParentByType walks upward,
 * taking the logical parent first and the visual parent when there is none. The namespace is
 * Windows.UI.Xaml.Media, so callers need that using directive although the types are WPF.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Windows.UI.Xaml.Media
{
    /// <summary>
    /// 元素树查找扩展: 沿逻辑树查找, 并进入模板生成的部分(视觉树), 
    /// 因此数据模板里的元素(如 ContentControl 模板中的 Path)与 ItemsPanel 的面板也能找到
    /// </summary>
    public static class LogicalTreeExtension
    {
        #region 子元素
        /// <summary>
        /// 取第一个指定类型(及名称)的子元素, 按层级由近到远查找
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="parent">父元素</param>
        /// <param name="recursive">true: 查找所有后代; false: 只查直接子元素</param>
        /// <param name="name">元素名称(x:Name), 为空时不限名称</param>
        /// <returns>没有时为 null</returns>
        public static T GetFirstLogicalChildByType<T>(this DependencyObject parent, bool recursive = false, string name = "") where T : DependencyObject
        {
            // The walk is lazy, so the search stops at the first match, and breadth-first order
            // makes the shallowest match win. Elements with no Name property yield null and never
            // match a non-empty name.
            return Descendants(parent, recursive).OfType<T>().FirstOrDefault(p => string.IsNullOrEmpty(name) || GetName(p) == name);
        }

        /// <summary>
        /// 取所有指定类型的子元素, 按层级由近到远排列
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="parent">父元素</param>
        /// <param name="recursive">true: 所有后代; false: 只取直接子元素</param>
        /// <returns>没有时为空集合</returns>
        public static IEnumerable<T> GetLogicalChildrenByType<T>(this DependencyObject parent, bool recursive) where T : DependencyObject
        {
            // ToList takes a snapshot, so tree changes after the call do not affect the result.
            return Descendants(parent, recursive).OfType<T>().ToList();
        }
        #endregion

        #region 父元素
        /// <summary>
        /// 取自身或最近的指定类型的上级元素(先逻辑父元素, 没有时视觉父元素)
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="child">元素</param>
        /// <returns>没有时为 null</returns>
        public static T GetParentByType<T>(this DependencyObject child) where T : DependencyObject
        {
            // The walk starts at child itself, so an element that is already a T returns itself.
            var current = child;
            while (current != null)
            {
                if (current is T result)
                {
                    return result;
                }
                current = GetParent(current);
            }
            return null;
        }
        #endregion

        #region 内部方法
        /// <summary>
        /// 按层级由近到远列出后代(逻辑子元素与视觉子元素合并去重)
        /// </summary>
        private static IEnumerable<DependencyObject> Descendants(DependencyObject parent, bool recursive)
        {
            // This iterator runs lazily, so a null parent yields nothing only when the result is
            // enumerated.
            if (parent == null)
            {
                yield break;
            }
            // Comparing by reference ignores any overridden Equals. Seeding with parent keeps a
            // child that points back to it from being returned.
            var visited = new HashSet<DependencyObject>(ReferenceEqualityComparer.Instance) { parent };
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(parent);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                foreach (var child in Children(current))
                {
                    // The second sighting of an element (for example via the visual tree after the
                    // logical one) is skipped, both from the output and from further descent.
                    if (!visited.Add(child))
                    {
                        continue;
                    }
                    yield return child;
                    // When not recursive, only parent is ever queued, so the loop runs once and
                    // yields just the direct children.
                    if (recursive)
                    {
                        queue.Enqueue(child);
                    }
                }
            }
        }

        /// <summary>
        /// 直接子元素: 逻辑子元素, 再加上模板生成的视觉子元素
        /// </summary>
        private static IEnumerable<DependencyObject> Children(DependencyObject parent)
        {
            // Logical children can include plain objects such as string content; OfType keeps only
            // DependencyObjects.
            foreach (var child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
            {
                yield return child;
            }
            // VisualTreeHelper accepts only Visual or Visual3D, so other elements such as
            // FrameworkContentElement get logical children only.
            if (parent is Visual || parent is Visual3D)
            {
                var count = VisualTreeHelper.GetChildrenCount(parent);
                for (var i = 0; i < count; i++)
                {
                    yield return VisualTreeHelper.GetChild(parent, i);
                }
            }
        }

        /// <summary>
        /// 父元素: 逻辑父元素, 没有时视觉父元素
        /// </summary>
        private static DependencyObject GetParent(DependencyObject child)
        {
            // Template parts often have no logical parent, so the visual parent is the fallback
            // that lets the upward walk continue out of a template.
            var parent = LogicalTreeHelper.GetParent(child);
            if (parent == null && (child is Visual || child is Visual3D))
            {
                parent = VisualTreeHelper.GetParent(child);
            }
            return parent;
        }

        /// <summary>
        /// 元素名称
        /// </summary>
        private static string GetName(DependencyObject element)
        {
            // Only FrameworkElement and FrameworkContentElement carry Name; everything else gives
            // null.
            return element switch
            {
                FrameworkElement fe => fe.Name,
                FrameworkContentElement fce => fce.Name,
                _ => null,
            };
        }
        #endregion
    }
}
