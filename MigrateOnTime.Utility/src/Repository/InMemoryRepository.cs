/*
 * Keeps saved objects in one static dictionary, so every instance shares the same data for the
 * life of the process.
 */
using System.Collections.Generic;

namespace MigrateOnTime.Utility.Repository
{
    public class InMemoryRepository : IRepository
    {
        /// <summary>
        /// T is not part of the key, so saving a value of a different type under an existing key
        /// replaces the stored value.
        /// </summary>
        private static Dictionary<string, object> dataSet = new Dictionary<string, object>();

        #region IRepository Implementation

        public T Get<T>(string key)
        {
            var dataResult = Exists<T>(key) ? dataSet[key] : null;
            // The stored object is cast to T, so reading it as an incompatible type throws
            // InvalidCastException.
            return dataResult == null ? default(T) : (T)dataResult;
        }

        public T Save<T>(string key, T data)
        {
            // Indexer assignment inserts a new key or overwrites an existing one without throwing.
            dataSet[key] = data;
            return data;
        }

        public bool Delete<T>(string key)
        {
            if (!Exists<T>(key))
                return false;

            return dataSet.Remove(key);
        }

        public bool Exists<T>(string key)
        {
            return dataSet.ContainsKey(key);
        }

        #endregion
    }
}
