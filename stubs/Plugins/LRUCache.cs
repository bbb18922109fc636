// Stand-in for the LRUCache library (LRUCache.Implementation): a small least-recently-used cache.
using System.Collections.Generic;

namespace LRUCache.Implementation
{
    /// <summary>An entry of the cache: its key and its data (which may be null).</summary>
    public class LRUCacheItem<K, V>
    {
        public K Key { get; private set; }
        public V Data { get; internal set; }

        internal LRUCacheItem(K key, V data)
        {
            Key = key;
            Data = data;
        }
    }

    /// <summary>Holds at most Capacity entries; inserting into a full cache drops the one used longest ago.</summary>
    public class LRUCache<K, V>
    {
        private readonly Dictionary<K, LinkedListNode<LRUCacheItem<K, V>>> map = new Dictionary<K, LinkedListNode<LRUCacheItem<K, V>>>();
        private readonly LinkedList<LRUCacheItem<K, V>> order = new LinkedList<LRUCacheItem<K, V>>();

        public LRUCache(int capacity)
        {
            Capacity = capacity;
        }

        public int Capacity { get; private set; }
        public int Count { get { return map.Count; } }

        public bool ContainsKey(K key)
        {
            return map.ContainsKey(key);
        }

        /// <summary>The entry for the key, now the most recently used; null when absent.</summary>
        public LRUCacheItem<K, V> GetItem(K key)
        {
            LinkedListNode<LRUCacheItem<K, V>> node;
            if (!map.TryGetValue(key, out node)) return null;
            order.Remove(node);
            order.AddFirst(node);
            return node.Value;
        }

        /// <summary>Adds or replaces the key's data, making it the most recently used.</summary>
        public void Insert(K key, V data)
        {
            LinkedListNode<LRUCacheItem<K, V>> node;
            if (map.TryGetValue(key, out node))
            {
                node.Value.Data = data;
                order.Remove(node);
                order.AddFirst(node);
                return;
            }
            if (map.Count >= Capacity && order.Last != null)
            {
                map.Remove(order.Last.Value.Key);
                order.RemoveLast();
            }
            map[key] = order.AddFirst(new LRUCacheItem<K, V>(key, data));
        }
    }
}
