/*
 * Keeps a case-insensitive registry of objects grouped under string keys, plus a response event
 * through which callers ask a handler for a value by key. AddObject accepts only ToolStripItem
 * instances, while removal and lookup work on plain objects. Every key is lowercased before use,
 * so "File" and "file" share one list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Library
{
    public class UI
    {
        Dictionary<String, List<Object>> objects { get; set; }        

        public UI()
        {
            this.objects = new Dictionary<String, List<object>>();
        }


        public void AddObject(String key, ToolStripItem item)
        {
            if (!objects.ContainsKey(key.ToLower()))
            {
                objects.Add(key.ToLower(), new List<object>());
            }

            objects[key.ToLower()].Add(item);
        }

        public void RemoveObject(String key, object item)
        {
            if (objects.ContainsKey(key.ToLower()))
            {
                // The key's list stays even when it is emptied, which is why HasObjects also
                // checks Count.
                objects[key.ToLower()].Remove(item);
            }
        }

        public Boolean HasObjects(String key)
        {
            if (objects.ContainsKey(key.ToLower()) && objects[key.ToLower()].Count > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Returns null for a key that was never added, but an empty list when the key exists with
        /// no items of type T.
        /// </summary>
        public List<T> GetObjects<T>(String key)
        {
            if (objects.ContainsKey(key.ToLower()))
            {
                List<T> tmp = new List<T>();

                foreach (Object o in objects[key.ToLower()])
                {
                    if (o is T)
                    {
                        tmp.Add((T)o);
                    }
                }

                return tmp;
            }
            else
            {
                return null;
            }
        }


        public delegate Object ResponseEventHandler(String key);
        private event ResponseEventHandler responseEvent;

        public event ResponseEventHandler ResponseEvent
        {
            add { responseEvent += value; }
            remove { responseEvent -= value; }
        }

        public T GetResponse<T>(String key)
        {
            // With several handlers, the invocation returns the last handler's result; the key
            // reaches handlers in lower case.
            if (responseEvent != null)
                return (T)responseEvent.Invoke(key.ToLower());
            else
                return default(T);
        }
    }
}
