// 代替品：厂商自有库 MyBasicLib 的 MyComparer（无包源提供）。
using System.Collections.Generic;
using System.Reflection;

namespace MyBasicLib
{
    /// <summary>
    /// 按指定属性比较两个对象是否相等
    /// </summary>
    public class MyComparer<T> : IEqualityComparer<T>
    {
        private readonly PropertyInfo property;

        public MyComparer(string propertyName)
        {
            property = typeof(T).GetProperty(propertyName);
        }

        public bool Equals(T x, T y)
        {
            return object.Equals(property.GetValue(x), property.GetValue(y));
        }

        public int GetHashCode(T obj)
        {
            object value = property.GetValue(obj);
            return value == null ? 0 : value.GetHashCode();
        }
    }
}
