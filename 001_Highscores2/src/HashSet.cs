/*
 * Stores class-typed items in an array of singly linked bucket chains, picking a bucket by masking
 * the item's hash code with the array length minus one. Add and Member hash the same way, and an
 * item matches only when its hash code agrees and it is the same reference. Enumeration walks
 * buckets in index order, then each chain front to back. The array never grows, so chains lengthen
 * as items are added.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Highscores2
{
    public class HashSet<T> : IEnumerable<T> where T: class
    {
        Link[] hashArray;
        private class Link
        {
            internal int hash;
            internal T t;
            internal Link next;
        }
        public HashSet()
            : this(256)
        {
        }
        public HashSet(int cap) // must be power of two
        {
            // A power of two has one bit set, so cap & (cap - 1) is zero; the mask then covers
            // every bucket, e.g. 256 gives mask 255.
            if (cap <= 0 || (cap & (cap - 1)) != 0)
                throw new ArgumentException("Capacity must be a power of two");
            hashArray = new Link[cap];
        }
        public void Clear()
        {
            hashArray = new Link[256];
        }
        public bool Member(T t)
        {
            int hc = t.GetHashCode();
            // Masking also keeps negative hash codes in range: hash 1000 with 256 buckets lands in
            // bucket 232.
            int i = hc & (hashArray.Length - 1);
            for (Link l = hashArray[i]; l != null; l = l.next)
                if (l.hash == hc && l.t == t)
                    return true;
            return false;
        }
        public bool Add(T t)
        {
            int hc = t.GetHashCode();
            int i = hc & (hashArray.Length - 1);
            return MaybeInsert(ref hashArray[i], hc, t);
        }
        /// <summary>
        /// Recurses down the chain through ref slots and appends at its tail; returns false if the
        /// same reference is already there.
        /// </summary>
        static bool MaybeInsert(ref Link l, int hc, T t)
        {
            if (l == null)
            {
                l = new Link();
                l.hash = hc;
                l.t = t;
                return true;
            }
            if (l.hash == hc && l.t == t)
                return false;
            return MaybeInsert(ref l.next, hc, t);
        }
        public IEnumerator<T> GetEnumerator() { return new ValueEnumerator(hashArray); }
        IEnumerator IEnumerable.GetEnumerator() { return new ValueEnumerator(hashArray); }
        struct ValueEnumerator : IEnumerator<T>
        {
            Link[] ar;
            int n;
            Link l;
            internal ValueEnumerator(Link[] a) { ar = a; n = 0; l = null; }
            public T Current { get { return l.t; } }
            public void Dispose() { }
            object IEnumerator.Current { get { return l.t; } }
            /// <summary>
            /// n is the next bucket to load; the loop skips empty buckets until it finds a link or
            /// runs out of buckets.
            /// </summary>
            public bool MoveNext()
            {
                if (l != null)
                    l = l.next;
                while (l == null && n < ar.Length)
                {
                    l = ar[n];
                    ++n;
                }
                return l != null;
            }
            public void Reset()
            {
                l = null;
                n = 0;
            }
        }

    }
}
