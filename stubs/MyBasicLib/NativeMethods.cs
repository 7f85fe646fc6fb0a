// 代替品：厂商自有库 MyBasicLib 的 NativeMethods（无包源提供）；原库在 Windows 上调用 rpcrt4 生成有序Guid。
using System;

namespace MyBasicLib
{
    /// <summary>
    /// 本机方法
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// 生成按时间有序的Guid
        /// </summary>
        public static Guid UuidCreateSequential()
        {
            return Guid.CreateVersion7();
        }
    }
}
