/*
 * Keeps items in two views at once: an ordered list, used for first and last access, popping and
 * iteration, and a map from string id to item, used for lookup by id. Every push adds to both
 * views and each removal takes the item out of both, so the two stay in step as long as callers
 * change them only through these methods. Ids are either given by the caller or generated as
 * numbers.
 */
using System;
using System.Collections.Generic;
using System.Threading;
namespace Javu2D {
    public delegate void CollectionOperation<T> ( T item );
    public class JavuCollection<T> where T : class {
        public List<T> Item = new List<T> ();
        public Dictionary<string, T> ItemMap = new Dictionary<string,T> ();
        /// <summary>
        /// Throws when the collection is empty, because the index becomes -1.
        /// </summary>
        public T Last {
            get {
                return Item [Item.Count - 1];
            }
        }
        public T First {
            get {
                return Item [0];
            }
        }
        public T Remove ( string id ) {
            T item = ItemMap [id];
            ItemMap.Remove ( id );
            Item.Remove ( item );
            return item;
        }
        /// <summary>
        /// Takes the item out of the list, then searches the map for an id whose value equals that
        /// item. It returns right after removing that map entry, so the key loop never goes on over
        /// a changed dictionary. If the same item was pushed under two ids, only one map entry is
        /// removed.
        /// </summary>
        public T Remove ( int index ) {
            T item = Item [index];
            Item.Remove ( item );
            foreach ( string id in ItemMap.Keys ) {
                if ( ItemMap [id].Equals ( item ) ) {
                    ItemMap.Remove ( id );
                    return item;
                }
            }
            return item;
        }
        public bool HasItems {
            get {
                return Item.Count > 0;
            }
        }
        public void ForEach ( CollectionOperation<T> op ) {
            Item.ForEach ( item => op ( item ) );
        }
        /// <summary>
        /// Starts one new thread per item, each running op on its item, and returns without
        /// waiting. op may therefore run concurrently and still be running after this call returns.
        /// </summary>
        public void ForEachMT ( CollectionOperation<T> op, ThreadPriority priority = ThreadPriority.BelowNormal ) {
            Item.ForEach ( item => {
                Thread t = new Thread ( () => op ( item ) );
                t.Priority = priority;
                t.Start ();
            }
                                                    );
        }
        public bool Contains ( T item ) {
            return ItemMap.ContainsValue ( item );
        }
        public bool Contains ( string id ) {
            return ItemMap.ContainsKey ( id );
        }
        /// <summary>
        /// Default ids count up from Count+1 after insertion to the first one not taken; a given id
        /// that is taken makes ItemMap.Add throw.
        /// </summary>
        public void PushFirst ( T item, string id = "none" ) {
            if ( Item.Count == 0 ) Item.Add ( item );
            else Item.Insert ( 0, item );
            if ( id == "none" ) id = DefaultId ();
            ItemMap.Add ( id, item );
        }
        public void PushLast ( T item, string id = "none" ) {
            Item.Add ( item );
            if ( id == "none" ) id = DefaultId ();
            ItemMap.Add ( id, item );
        }
        string DefaultId () {
            // Example: with items under ids 1 and 2 and a third just added, Count is 3, so the
            // search starts at 4; if 4 is taken it returns 5.
            int n = Item.Count + 1;
            while ( ItemMap.ContainsKey ( n.ToString () ) ) n++;
            return n.ToString ();
        }
        public T PopFirst () {
            return Remove ( 0 );
        }
        public T PopLast () {
            // On an empty collection the index is -1 and Remove throws.
            return Remove ( Item.Count - 1 );
        }
        public T PopID ( string id ) {
            T item = ItemMap [id];
            ItemMap.Remove ( id );
            Item.Remove ( item );
            return item;
        }
    }
}
