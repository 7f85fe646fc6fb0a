// 代替品：厂商自有库 Lanrafen.Cache（无包源提供），进程内缓存。
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Lanrafen.Cache
{
    /// <summary>
    /// [单例模式]进程内缓存
    /// </summary>
    public sealed class CacheHelper
    {
        private static readonly CacheHelper instance = new CacheHelper();
        private readonly ConcurrentDictionary<string, object> items = new ConcurrentDictionary<string, object>();

        private CacheHelper()
        {
        }

        public static CacheHelper GetInstance()
        {
            return instance;
        }

        public void Set<T>(string key, T value)
        {
            items[key] = value;
        }

        /// <summary>
        /// 取缓存，不存在时返回默认值
        /// </summary>
        public T Get<T>(string key)
        {
            object value;
            return items.TryGetValue(key, out value) && value is T ? (T)value : default(T);
        }

        public void Remove(string key)
        {
            object value;
            items.TryRemove(key, out value);
        }

        public List<string> GetAllKeys()
        {
            return items.Keys.ToList();
        }
    }
}
