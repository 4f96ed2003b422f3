using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Matrix.Common.Db
{
    /// <summary>The helpers by which the caches read a field that may be Null.</summary>
    public abstract class DBCacheBase
    {
        protected DBCacheBase(IDatabase database)
        {
            Database = database;
        }

        protected IDatabase Database { get; }

        protected static string GetString(object value) => value == null || value is DBNull ? null : Convert.ToString(value, CultureInfo.InvariantCulture);

        protected static int? GetInt(object value) => value == null || value is DBNull ? (int?)null : Convert.ToInt32(value, CultureInfo.InvariantCulture);

        protected static double? GetDouble(object value) => value == null || value is DBNull ? (double?)null : Convert.ToDouble(value, CultureInfo.InvariantCulture);

        /// <summary>Null reads as false.</summary>
        protected static bool GetBool(object value) => value != null && !(value is DBNull) && Convert.ToBoolean(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The rows of one table, read once when the cache is made and kept by key. Link runs at the
    /// first use, so it may need what the derived constructor or the owner sets up afterwards.
    /// </summary>
    public abstract class DBCache<T, TKey> : DBCacheBase, IEnumerable<T>
    {
        private readonly Dictionary<TKey, T> items = new Dictionary<TKey, T>();
        private readonly List<T> list = new List<T>();
        private bool isLinked;

        protected DBCache(IDatabase database)
            : base(database)
        {
            foreach (var item in ReadFromDB())
            {
                // A key read twice keeps its first row.
                if (!items.ContainsKey(GetKey(item)))
                    items.Add(GetKey(item), item);
                list.Add(item);
            }
        }

        /// <summary>The item with the key, or default when there is none.</summary>
        public T Get(TKey key)
        {
            EnsureLinked();
            return key != null && items.TryGetValue(key, out var item) ? item : default(T);
        }

        public IEnumerator<T> GetEnumerator()
        {
            EnsureLinked();
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        protected abstract IEnumerable<T> ReadFromDB();

        protected abstract TKey GetKey(T item);

        /// <summary>Joins the rows read to other caches; runs once, at the first use.</summary>
        protected virtual void Link()
        {
        }

        private void EnsureLinked()
        {
            if (isLinked)
                return;
            // Set first: Link enumerates this cache itself.
            isLinked = true;
            Link();
        }
    }

    /// <summary>A table of which one row is kept, read when the cache is made.</summary>
    public abstract class SingleRecordDBCache<T> : DBCacheBase
    {
        private readonly T item;

        protected SingleRecordDBCache(IDatabase database)
            : base(database)
        {
            item = ReadFromDB();
        }

        public T Get() => item;

        protected abstract T ReadFromDB();
    }
}
