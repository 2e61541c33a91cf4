/*
 * Holds images by string key in one dictionary that everyone reaches through the static Instance,
 * so all callers share the same entries. Callers test ContainsKey before reading, because the
 * indexer throws KeyNotFoundException for a missing key; setting an existing key replaces its
 * item.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace WpfPdfReader
{
    /// <summary>
    /// 缓存滚动时合并的两页图片
    /// </summary>
    public class CacheMapManager : IDisposable
    {
        public static readonly CacheMapManager Instance = new CacheMapManager();

        private readonly Dictionary<string, CacheItem> items = new Dictionary<string, CacheItem>();

        public bool ContainsKey(string key)
        {
            return items.ContainsKey(key);
        }

        public CacheItem this[string key]
        {
            get { return items[key]; }
            set { items[key] = value; }
        }

        /// <summary>
        /// Only empties the dictionary; Instance stays usable afterwards and can be filled again.
        /// </summary>
        public void Dispose()
        {
            items.Clear();
        }

        public class CacheItem
        {
            public string Key { get; set; }

            public BitmapImage BitmapImage { get; set; }
        }
    }
}
