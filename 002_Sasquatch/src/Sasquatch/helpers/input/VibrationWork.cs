/*
 * Holds one timed vibration request: strengths for motorSx and motorDx, a start time and a
 * duration.
 */
using java.lang;

namespace Sasquatch.helpers.input
{
	struct vibrationwork
	{

		public float motorSx;

		public float motorDx;

		public long startTime;

		public long duration;
				
		public vibrationwork(float sx, float dx, long start, long durat)
		{
			motorSx = sx;
			motorDx = dx;
			startTime = start;
			duration = durat;
		}
	}
}
