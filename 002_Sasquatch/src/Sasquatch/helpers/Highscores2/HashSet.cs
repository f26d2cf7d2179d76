/*
 * Stores a set of reference-type objects by identity in a fixed array of bucket chains, for
 * membership tests and enumeration. An object's bucket is its hash code masked with the array
 * length minus one, so the capacity must be a power of two. Add and Member both compare the stored
 * hash and then the reference, so two distinct but equal objects are both kept. There is no
 * removal, and the array never grows.
 */
using System;
using System.Collections.Generic;

namespace Sasquatch.helpers.Highscores2 {
public class HashSet<T> : IEnumerable<T> where T : class {

    // Each object is stored in a linked list, that is used as a bucket
    // where all objects in that bucket "spills out"
    class Link {
        internal int hash;
        internal T t;
        internal Link next;
    }

    struct ValueEnumerator : IEnumerator<T> {
        Link[] ar;
        int n;
        Link l;

        internal ValueEnumerator(Link[] a) {
            this.ar = a;
            this.n = 0;
            this.l = null;
        }

        public T Current {
            // Valid only after MoveNext has returned true; before that l is null.
            get { return l.t; }
        }

        public void Dispose() { }

        object System.Collections.IEnumerator.Current {
            get { return l.t; }
        }

        public bool MoveNext() {
            if (l != null) l = l.next;
            // When a chain ends, this scans forward past empty buckets until it finds a non-empty
            // one or reaches the end of the array.
            while (l == null && n < ar.Length) {
                l = ar[n++];
            }
            return l != null;
        }

        public void Reset() { 
            l = null; 
            n = 0;
        }
     
    }

    private Link[] hashArray;

    public HashSet() : this(256) { }
    public HashSet(int cap) {
        if (cap <= 0 || (cap & (cap - 1)) != 0)
            throw new ArgumentException("Capacity must be a power of two");
        hashArray = new Link[cap];
    }

    public void Clear() {
        // Always allocates 256 buckets, whatever capacity the constructor was given.
        hashArray = new Link[256];
    }

    public bool Member(T t) {
        int hc = t.GetHashCode();
        // With 256 buckets, hash code 1000 masked with 255 gives bucket 232; negative hash codes
        // also land in 0 to 255 because the mask drops the sign bit.
        int bucket = hc & (hashArray.Length - 1);
        for (Link l = hashArray[bucket]; l != null; l = l.next) {
            // Note we use a reference equal here
            if (l.hash == hc && l.t == t)
                return true;
        }
        return false;
    }

    // Returns true if inserted
    public bool Add(T t) {
        int hc = t.GetHashCode();
        int bucket = hc & (hashArray.Length - 1);
        return MaybeInsert(ref hashArray[bucket], hc, t);
    }

    /// <summary>
    /// The ref parameter lets the new Link be written straight into an empty bucket slot or into
    /// the last next field, and the recursion goes as deep as the chain is long.
    /// </summary>
    static bool MaybeInsert(ref Link l, int hc, T t) {
        if (l == null) {
            l = new Link();
            l.hash = hc;
            l.t = t;
            return true;
        }

        if (l.hash == hc && l.t == t)
            return false;

        return MaybeInsert(ref l.next, hc, t);
    }

    public IEnumerator<T> GetEnumerator() {
        return new ValueEnumerator(hashArray);
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return new ValueEnumerator(hashArray);
    }
}
}
