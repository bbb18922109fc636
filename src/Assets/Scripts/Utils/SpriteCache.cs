/*
 * A lazily created single instance holds up to 40 sprites in an LRU cache keyed by Resources path;
 * a miss loads through Resources.Load and is inserted before it is returned.
 */
using LRUCache.Implementation;
using UnityEngine;

namespace Assets.Scripts.Utils {
    public class SpriteCache {

        private static SpriteCache _instance;

        private SpriteCache() {
            _spritesCache = new LRUCache<string, Sprite>(40);
        }

        public static SpriteCache Instance() {
            return _instance ?? (_instance = new SpriteCache());
        }

        private LRUCache<string, Sprite> _spritesCache;


        public Sprite GetSprite(string key)
        {
            if (_spritesCache.ContainsKey(key)){
                return _spritesCache.GetItem(key).Data;
            }
            var tex = Resources.Load<Sprite>(key);
            _spritesCache.Insert(key, tex);
            return tex;
        }

    }


}
