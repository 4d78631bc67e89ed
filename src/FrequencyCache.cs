/*
 * Keeps up to a fixed number of named objects in a list ordered from least to most recently looked
 * up. A hit in TryGetObject moves its entry to the end. When AddObject finds the list full, it
 * evicts the first entry and passes that object to the optional destroy callback; Clear calls the
 * same callback for every entry.
 */
using System;
using System.Collections.Generic;
public class FrequencyCache<T> {

    private List<FrequencyCache<T>.DataBlock> cache;

    private int cacheSize = 0;

    private Action<T> destoryFunc;

    public FrequencyCache(int size, Action<T> func = null) {
        cache = new List<FrequencyCache<T>.DataBlock>(size);
        cacheSize = size;
        destoryFunc = func;
    }

    public bool TryGetObject(string name, out T obj) {
        if(name == null) {
            throw new System.ArgumentNullException("name");
        }
        for (int i = 0; i < cache.Count; i++)
        {
            if (name == cache[i].name)
            {
                obj = cache[i].obj;

                var block = cache[i];
                // Moving the hit to the end keeps index 0 as the least recently read entry. For
                // example, with size 2 holding a then b, reading a leaves b first, so adding c
                // evicts b.
                cache.RemoveAt(i);
                cache.Add(block);

                return true;
            }
        }
        obj = default(T);
        return false;
    }

    public void AddObject(string name, T obj ) {
        if(name == null) {
            throw new System.ArgumentNullException("name");
        }

        // If the name is already present, the new object is ignored and the existing entry keeps
        // its position.
        if( cache.Find(delegate(FrequencyCache<T>.DataBlock b) {
            return b.name == name;
        }) != null ) {
            return;
        }

        if (cacheSize == cache.Count) {
            if (destoryFunc != null)
            {
                destoryFunc(cache[0].obj);
            }
            cache.RemoveAt(0);
        }
        
        var dataBlock = new FrequencyCache<T>.DataBlock(  name , obj );
        cache.Add( dataBlock );
    }

    public void Clear() {
        if (destoryFunc != null)
        {
            for (int i = 0; i < cache.Count; i++)
            {
                destoryFunc(cache[i].obj);
            }
        }
        cache.Clear();
    }
        
    public class DataBlock {
        public string name;
        public T obj;
        public DataBlock(string name , T obj) {
            this.name = name;
            this.obj = obj;
        }
    }

}
