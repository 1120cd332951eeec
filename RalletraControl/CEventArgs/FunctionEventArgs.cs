using System.Windows;

namespace RalletraControl.CEventArgs
{
    /// <summary>
    /// 带一个值的路由事件参数
    /// </summary>
    /// <typeparam name="T">值类型</typeparam>
    public class FunctionEventArgs<T> : RoutedEventArgs
    {
        #region 构造函数
        /// <summary>
        /// 只带值
        /// </summary>
        /// <param name="info">值</param>
        public FunctionEventArgs(T info)
        {
            Info = info;
        }

        /// <summary>
        /// 带路由事件与事件源
        /// </summary>
        /// <param name="routedEvent">路由事件</param>
        /// <param name="source">事件源</param>
        /// <param name="info">值</param>
        public FunctionEventArgs(RoutedEvent routedEvent, object source, T info) : base(routedEvent, source)
        {
            Info = info;
        }
        #endregion

        #region 属性
        /// <summary>
        /// 事件携带的值
        /// </summary>
        public T Info
        {
            get;
            set;
        }
        #endregion
    }
}
