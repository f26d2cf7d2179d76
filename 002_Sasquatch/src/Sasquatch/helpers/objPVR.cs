/*
 * Records objects under increasing frame keys and keeps at most TTL of the newest ones. The latest
 * one can be read with peek or taken off with pop. Keys come from a counter that only grows, so
 * they stay unique even after pops.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sasquatch.helpers {
    public class objPVR {
        private SortedDictionary<long, object> rec;
        private long TTL;
        private long frames;

        public objPVR(long ttl) {
            rec = new SortedDictionary<long, object>();
            TTL = ttl;
            frames = 0;
        }

        public void setTTL(long ttl) {
            TTL = ttl;
            // Lowering TTL drops the oldest keys until the count fits; a TTL of zero or less
            // removes everything.
            while (rec.Count > TTL) {
                rec.Remove(rec.First().Key);
            }
        }

        public void add(object data) {
            if (rec.Count > 0) {

                if (frames < rec.First().Key) { rec.Clear(); }

            }
            // Each add takes the next frame number, even after pops: add, add, pop, add uses keys
            // 0, 1 and 2.
            rec.Add(frames++, data);



            if (rec.Count > TTL) {
                // Removes the oldest key, the one that left the window: with TTL 3, adding key 5
                // removes key 2.
                rec.Remove(rec.First().Key);
            }
        }

        public object pop() {
            if (rec.Count == 0) {
                return null;
            }

            // The first key in descending order is the largest one, which belongs to the newest
            // record.
            IOrderedEnumerable<long> sorted = rec.Keys.OrderByDescending(k => k);
            long newestKey = sorted.ElementAt(0);
            object r = rec[newestKey];
            rec.Remove(newestKey);
            return r;
        }

        public object peek() {

            if (rec.Count == 0) {

                return null;
            }

            IOrderedEnumerable<long> sorted = rec.Keys.OrderByDescending(k => k);


            return rec[sorted.ElementAt(0)];
        }

        public long getLenght() {
            return rec.Count();
        }

        /// <summary>
        /// Returns -1 when empty; otherwise returns the largest key, the id of the newest record.
        /// </summary>
        public long getLastId() {

            if (rec.Count == 0) {
                return -1;
            }

            return rec.Last().Key;
            
        }

    }

}
