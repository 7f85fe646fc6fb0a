// 代替品：厂商自有库 MyBasicLib 的 FileLogger（无包源提供），把错误追加到程序目录下的 error.log。
using System;
using System.IO;

namespace MyBasicLib.Utilities.Log
{
    /// <summary>
    /// 文件日志
    /// </summary>
    public class FileLogger
    {
        /// <summary>
        /// 记录错误
        /// </summary>
        public void Error(string message)
        {
            File.AppendAllText(Path.Combine(AppContext.BaseDirectory, "error.log"), string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, message, Environment.NewLine));
        }
    }
}
