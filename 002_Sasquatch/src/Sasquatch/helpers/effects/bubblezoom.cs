/*
 * Produces a pair of zoom factors that move each time they are read, in one of three styles fixed
 * at construction. getFactor advances the chosen style and returns x and y. For FADINGZOOM it also
 * stores a fade value, which getFading returns. Step sizes depend on the real clock and on how
 * often getFactor is called.
 */
using java.lang;
using Microsoft.Xna.Framework;

namespace Sasquatch.helpers.effects
{
	public class bubblezoom
	{
		public const int BUBBLEZOOM = 0;
		public const int CYCLEZOOM = 1;
		public const int FADINGZOOM = 2;

		private long startTime;
		private long localTime;
		private float x;
		private float y;
		private float intensity;
		private int counter;
		private bool reverse;
		private int TYPE;
		/// <summary>
		/// Lets the procedural and fading styles start their clock at the first update instead of
		/// at construction.
		/// </summary>
		private bool firstrun;
		private float fade;

		private float [][] matrix = {new float[]{4, 8},
				new float[]{4, 8},
				new float[]{5, 7},
				new float[]{5, 8},
				new float[]{5, 7},
				new float[]{4, 8},
				new float[]{5, 8},
				new float[]{4, 8},
				new float[]{5, 8},
				new float[]{5, 8},		
				new float[]{5, 5},
				new float[]{5, 4},
				new float[]{5, 3},
				new float[]{5, 3},
				new float[]{5, 2},	
				new float[]{5, 1},
				
				new float[]{1, 5},
				new float[]{1, 5},
				new float[]{1, 5},
				new float[]{1, 5},
				new float[]{1, 5},
				new float[]{1, 5},
				new float[]{2, 5},
				new float[]{2, 5},
				new float[]{3, 5},
				new float[]{3, 5},		
				new float[]{3, 5},
				new float[]{3, 5},
				new float[]{3, 5}, //baseline
				new float[]{4, 8}	
		};
		
		public bubblezoom(int duration, float intensity, int type)
		{
			firstrun = true;
			TYPE = type;
			startTime = system.currentTimeMillis();
			localTime = startTime;
			x = 1;
			y = 1;
			counter = 0;
			reverse = false;
			this.intensity = intensity;
		}
		
		public Vector2 getFactor()
		{
			return getFactor(true);
		}
		
		/// <summary>
		/// Passing false returns the current factors without advancing them, and a type outside the
		/// three constants also leaves them unchanged. In the bubble and cycle styles, a factor
		/// that leaves the open range 0 to 2 snaps back to 1.
		/// </summary>
		public Vector2 getFactor(bool update)
		{
			if(update)
			switch(TYPE){
			case BUBBLEZOOM:
								
				proceduralZoom();
				
				if(x <= 0 || x >= 2)
					x = 1;
				if(y <= 0 || y >= 2)
					y = 1;			
				break;
			case CYCLEZOOM:
				
				cycleZoom();
				if(x <= 0 || x >= 2)
					x = 1;
				if(y <= 0 || y >= 2)
					y = 1;			
				break;
				
			case FADINGZOOM:
				fade = fadingZoom();
				break;
			}
			

			return new Vector2(x, y);
		}

		public float getFading()
		{
			return fade;
		}

		private float fadingZoom()
		{
			if(firstrun){
			startTime = system.currentTimeMillis();
			firstrun = false;}

			// Adding 1 keeps the divisor above zero on the first frame. At 99 ms the factor is
			// 1/100, which adds 0.001 * intensity to each axis.
			int elapsed = (int) (system.currentTimeMillis() - startTime) + 1;
			float factor = 1f / (elapsed);	
			x += factor * intensity / 10;
			y += factor * intensity / 10;
			// Reaches 0 after 3000 ms and is not clamped after that.
			return 1 - elapsed/3000f;
		}

		private void proceduralZoom()
		{
			if(firstrun){
			startTime = system.currentTimeMillis();
			firstrun = false;
				}

			int elapsed = (int) (system.currentTimeMillis() - startTime) + 1;
			// At elapsed 101 the factor is about 0.0198, so x grows by about 0.0099 * intensity
			// and y by about 0.0066 * intensity, with steps shrinking over time.
			float factor = 2f / (elapsed);	
			x += factor / 2 * intensity;
			y += factor / 3 * intensity;

		}
		
		private void cycleZoom()
		{
			int elapsed = (int) (system.currentTimeMillis() - localTime);
			// Time is counted from localTime, which starts at construction. The direction flips
			// once more than 300 ms have passed, and each call moves both axes a full intensity
			// step.
			if(elapsed > 300)
			{
				localTime = system.currentTimeMillis();
				reverse = !reverse;
			}
			
			if(!reverse){
				x += intensity;
				y += intensity;}
			else
			{
				x -= intensity;
				y -= intensity;
			}
		}
		
		/// <summary>
		/// Walks counter up through matrix adding each row / 100 * intensity, sets reverse at the
		/// last row, then walks back down subtracting, clearing reverse at row 0.
		/// </summary>
		private void matrixUpdate()
		{
			float [] point = matrix[counter];
			if(!reverse)
			{
				x += point[0]/100 * intensity;
				y += point[1]/100 * intensity;
			}
			else{
				x -= point[0]/100 * intensity;
				y -= point[1]/100 * intensity;
			}
			
			if(!reverse && counter < matrix.GetLength(0) - 1)
				counter++;
			
			if(counter == ((matrix.Length) - 1))
			{
				reverse = true;
			}
			
			if(reverse && counter > 0)
				counter--;
			
			if(counter == 0)
				reverse = false;
		}
	}
}
