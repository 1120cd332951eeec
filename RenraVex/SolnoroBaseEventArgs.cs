using System;

namespace RenraVex
{
    /// <summary>
    /// Kk事件系统的参数对象
    /// </summary>
    public class SolnoroBaseEventArgs : EventArgs
    {
        /// <summary>
        /// Int类型数据存储
        /// </summary>
        public int IntValue { get; set; }

        /// <summary>
        /// String类型数据存储
        /// </summary>
        public string StringValue { get; set; }

        /// <summary>
        /// Double类型数据存储
        /// </summary>
        public double DoubleValue { get; set; }

        /// <summary>
        /// Bool类型数据存储
        /// </summary>
        public bool BoolValue { get; set; }
    }
}
