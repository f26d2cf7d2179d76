using System.Collections.Generic;
using System.Linq;

namespace Sasquatch.helpers
{
    /// <summary>
    /// Keeps at most TTL frames keyed by frame number; pop returns the newest first.
    /// </summary>
    class PVR
    {
        /**
         * Pathological Video Recorder
         * 
         * Pathological Video Recorder stores values in a ringbuffer.
         * 
         * int TTL has to be bigger than one. It's the number of cycles. The higher TTL, the deeper
         * the history.
         * 
        */

        private double[] data2rec;
        SortedDictionary<long, double[]> rec;
        long TTL;

        public PVR(double[] dataformat, long ttl)
        {
            rec = new SortedDictionary<long, double[]>();
            data2rec = dataformat;
            TTL = ttl;
        }

        public void setTTL(long ttl)
        {
            TTL = ttl;
            while (rec.Count > TTL)
            {

                rec.Remove(rec.First().Key);
            }
        }

        public void add(long frame, double[] data)
        {
            if (rec.Count > 0)
            {
                // A frame older than the oldest stored one means time went backwards, so the whole
                // history is dropped.
                if (frame < rec.ElementAt(0).Key)
                {
                    rec.Clear();
                }
            }
            // Adding a frame number already present throws ArgumentException.
            rec.Add(frame, data);
            // Evicts from the oldest end until the count fits TTL.
            while (rec.Count > TTL)
            {
                rec.Remove(rec.First().Key);
            }

        }

        public double[] pop()
        {
            if (rec.Count == 0)
            {
                return null;
            }

            KeyValuePair<long, double[]> last = rec.ElementAt(rec.Count - 1);

            rec.Remove(last.Key);
            return last.Value;
        }
    }
}
