/*
 * Holds one moving point, drawn as an image, that turns inactive once TTL milliseconds have passed
 * since it was created or last initialised. The particle never moves itself: a caller reads {x, y,
 * speedX, speedY} with getParameters, computes new values and writes them back with update. init
 * resets a used particle to the same state the full constructor gives, so instances can be reused.
 */
using java.lang;
using javax.microedition.lcdui;


namespace Sasquatch.fx
{
    public class particle
    {

        double x, y, speedX, speedY;
        int TTL, color;
        long created;
        bool active;

        public particle() 
        {
            active = true;
            created = system.currentTimeMillis();
        }

        public particle(double startX, double startY, double speedX, double speedY, int ttl, int color)
        {
            active = true;
            this.x = startX;
            this.y = startY;
            this.speedX = speedX;
            this.speedY = speedY;
            this.TTL = ttl;
            this.color = color;
            this.created = system.currentTimeMillis();
        }

        public void init(double startX, double startY, double speedX, double speedY, int ttl, int color)
        {
            active = true;
            this.x = startX;
            this.y = startY;
            this.speedX = speedX;
            this.speedY = speedY;
            this.TTL = ttl;
            this.color = color;
            this.created = system.currentTimeMillis();
        }

        /*
         * returns {x,y,speedX,speedY}
         */

        public double[] getParameters()
        {
            return new double[] { x, y, speedX, speedY };
        }
        /*
         * given parameters {x,y,speedX,speedY}, update
         */
        public void update(double[] parameters)
        {
            this.x = parameters[0];
            this.y = parameters[1];
            this.speedX = parameters[2];
            this.speedY = parameters[3];

			// Expiry is checked only here, so a particle that is never updated stays active
			// however old it is.
			if(system.currentTimeMillis()-created>=TTL)
				{
				active=false;
				}
        }

        public bool isActive()
        {
            return this.active;
        }

        public void paint(Graphics g, Image[] pics)
        {
				 // color is an index into pics, not a colour value, and the image's top-left
				 // corner is placed at x and y truncated toward zero.
				 g.drawImage(pics[color], (int)x, (int)y, Graphics.TOP | Graphics.LEFT);
				
			


        }
    }
}
