// 代替品：厂商自有库 MyBasicLib 的 MyExtension（无包源提供），只含本项目调用的成员。
using System;

namespace MyBasicLib
{
    /// <summary>
    /// 对象转换与判空扩展
    /// </summary>
    public static class MyExtension
    {
        /// <summary>
        /// 转为整数，无法转换时返回0
        /// </summary>
        public static int ObjectToInt(object obj)
        {
            int value;
            return obj != null && int.TryParse(obj.ToString(), out value) ? value : 0;
        }

        /// <summary>
        /// 转为Guid，无法转换时返回Guid.Empty
        /// </summary>
        public static Guid ObjectToGuid(this object obj)
        {
            Guid value;
            return obj != null && Guid.TryParse(obj.ToString(), out value) ? value : Guid.Empty;
        }

        /// <summary>
        /// 是否为空（null或空字符串）
        /// </summary>
        public static bool IsEmpty(this object obj)
        {
            return obj == null || obj.ToString().Length == 0;
        }

        /// <summary>
        /// 是否不为空
        /// </summary>
        public static bool IsNotEmpty(this object obj)
        {
            return !obj.IsEmpty();
        }
    }
}
