/*
 * Drives a fixed pool of particle objects as a sprite-hosted effect. The constructor picks tuning
 * values by effect type and allocates the pool, and initSystem arms the system and seeds the pool.
 * Each paint call then advances, draws and counts the live particles. Particle state travels as a
 * double array read through getParameters and written back through update, with slots 0 and 1 as
 * position and 2 and 3 as velocity. When a paint pass finds no active particle, the system marks
 * itself exhausted and draws nothing until initSystem runs again. The rain type reuses the smoke
 * seeding and motion, with its own lifetime and speed.
 */
using System;

using javax.microedition.lcdui;
using javax.microedition.lcdui.game;

using Microsoft.Xna.Framework.Graphics;

using Sasquatch.helpers;

namespace Sasquatch.fx
{
    public class Particles : Sprite
    {
        /// <summary>
        /// Effect selectors passed to the constructor. Each one picks the pool size, lifetime,
        /// speed, damping and gravity there, and TYPE then chooses the seeding and motion branch.
        /// </summary>
        public const byte PARTICLE_TYPE_SPARKSRAINING = 0;
        public const byte PARTICLE_TYPE_SPARKSEXPLODE = 1;
        public const byte PARTICLE_TYPE_CHAOS1 = 2;
        public const byte PARTICLE_TYPE_SMOKE = 3;
        public const byte PARTICLE_TYPE_RAIN = 4;
        public const byte PARTICLE_TYPE_DISINTEGRATIONSPARKS = 5;
        public const byte PARTICLE_TYPE_HALFSPHERE_UP = 6;

        /// <summary>
        /// Pool size, set per type in the constructor. It is used as the array length and as the
        /// loop bound in seeding and painting, so parts holds exactly maxpart particles.
        /// </summary>
        private int maxpart;

        /// <summary>
        /// Upper bound of the random particle lifetime drawn at seeding, in [0, maxttl). The
        /// half-sphere type divides it by six for most of its particles.
        /// </summary>
        private long maxttl;

        /// <summary>
        /// Bound for each velocity component at seeding: 1 - 2 * NextDouble() lies in (-1, 1], so
        /// with 10 a component lands in (-10, 10]. The chaos type also uses it as the size of its
        /// per-frame random jitter.
        /// </summary>
        private double maxinitialspeed;

        /// <summary>
        /// Only the chaos type sets and reads this: each frame its velocity components are clamped
        /// to [-maxspeed, maxspeed].
        /// </summary>
        private double maxspeed;

        /// <summary>
        /// Fraction of velocity removed each frame by the spark and half-sphere types: with 0.1, a
        /// speed of 10 becomes 9, then 8.1.
        /// </summary>
        private float decadence;

        /// <summary>
        /// Set by initSystem; paint draws nothing while it is false.
        /// </summary>
        private bool inited;

        /// <summary>
        /// Set when a paint pass finds no active particle; paint then returns early until
        /// initSystem clears it.
        /// </summary>
        private bool exausted;

        /// <summary>
        /// Added to the vertical velocity after damping: with decadence 0.1 and gravity 0.2, a
        /// vertical speed of 0 becomes 0.2, then 0.38.
        /// </summary>
        private float gravity;

        /// <summary>
        /// Half the side of the square around the sprite position where seeded particles start; the
        /// half-sphere type uses it as the horizontal half-width and the vertical depth.
        /// </summary>
        private int startradius = 5;

        /// <summary>
        /// True until the first paint after initSystem, which then records startTime.
        /// </summary>
        private bool firsttimerun = true;

        private particle[] parts;

        private Random R;

        private int color;

        /// <summary>
        /// paint sets this to true when a particle turns inactive during its update and never sets
        /// it back; it is public so callers can read and clear it.
        /// </summary>
        public bool particleDied;

        /// <summary>
        /// Effect branch used by createParticles and paint. It can differ from the constructor
        /// argument, because rain is stored as smoke.
        /// </summary>
        private byte TYPE;

        /// <summary>
        /// Milliseconds from currentTimeMillis at the first paint after each initSystem.
        /// </summary>
        private long startTime;

        /// <summary>
        /// Rotation, zoom and alpha change only through the paired methods below: the capitalised
        /// ones add to the current value, and the set ones replace it. The byte sum in Alpha wraps
        /// modulo 256 under the default unchecked arithmetic.
        /// </summary>
        private int rotation;

        private float ZoomFactor;

        private byte AlphaFactor;

        private SpriteBatch spriteBatch;

        /// <summary>
        /// Picks tuning values for the type, then allocates maxpart particles. A type outside the
        /// seven constants leaves maxpart at 0, so the pool is empty and the first paint after
        /// initSystem marks the system exhausted.
        /// </summary>
        public Particles(Image image, int w, int h, byte type):base( image)
        {
            setImage( image, w, h);
            this.R = new Random( );
            this.firsttimerun = true;
            this.exausted = false;
            this.TYPE = type;
            int i;
            switch (type)
            {
                case PARTICLE_TYPE_SPARKSRAINING:  //fireworks @ logo animation
                   
                    maxpart = 64;
                    maxttl = 1100;
                    maxinitialspeed = 10;
                    decadence = 0.1f;
                    gravity = 0.2f;
                    break;
                case PARTICLE_TYPE_SPARKSEXPLODE:

                    maxpart = 64;
                    maxttl = 1600;
                    maxinitialspeed = 6;
                    decadence = 0.05f;
                    gravity = 0;
                    break;
                case PARTICLE_TYPE_CHAOS1:  //particles available at menu screen.

                    maxpart = 64;
                    // maxttl is not read for this type: createParticles gives each particle a
                    // ttl of 1 ms. Bouncing at the edges turns them back into view.
                    maxttl = 0;
                    maxinitialspeed = 0.1;
                    maxspeed = 0.5f;
                    decadence = 0;
                    gravity = 0;
                    break;
                case PARTICLE_TYPE_SMOKE:   //Smoke available at menu screen.

                    maxpart =64;
                    maxttl = 12000;
                    maxinitialspeed = 1;
                    decadence = 0;
                    gravity = 0;
                    break;
                case PARTICLE_TYPE_RAIN:    //rain with smoke effect.

                    maxpart = 64;
                    // Rain keeps its own lifetime and falling speed, but once TYPE is changed
                    // below, createParticles and paint handle it as smoke with these values.
                    maxttl = 20000;
                    maxinitialspeed = 5;
                    decadence = 0;
                    gravity = 0;
                    TYPE = PARTICLE_TYPE_SMOKE;// i want the same smoke effect on raining.
                    break;

                case PARTICLE_TYPE_DISINTEGRATIONSPARKS:

                    maxpart = 128;
                    maxttl = 1200;
                    maxinitialspeed =14;
                    decadence = 0.1f;
                    gravity = 0.15f;
                    // Wider start square: particles begin up to 22 units from the sprite position
                    // on each axis.
                    startradius=22;
                    break;

                case PARTICLE_TYPE_HALFSPHERE_UP:

                    maxpart = 12;
                    maxttl = 1200;
                    maxinitialspeed = 2.5f;
                    decadence = 0.075f;
                    gravity = 0;
                    startradius=4;
                    break;

            }
            // Created once here; initSystem only re-initialises these objects, so repeated bursts
            // allocate no new particles.
            this.parts = new particle[maxpart];
            for (i = 0; i < maxpart; i++)
            {
                this.parts[i] = new particle();
            }
        }

        /// <summary>
        /// Arms the system and reseeds the pool. The spark and half-sphere types read the sprite's
        /// position at this moment, so the sprite should be placed first. Only the raining-sparks
        /// type uses the color argument.
        /// </summary>
        public void initSystem(int color)
        {
            this.exausted = false;
            this.inited = true;
            this.firsttimerun = true;

            this.createParticles(color);
        }

        /// <summary>
        /// Each particle gets its position, velocity, lifetime and color through init; the branch
        /// is chosen by TYPE, not by the constructor argument.
        /// </summary>
        private void createParticles(int color)
        {
            switch (this.TYPE)
            {
                case PARTICLE_TYPE_SPARKSRAINING:   //fireworks @ logo animation

                    this.color = color;
                    for (int i = 0; i < maxpart; i++)
                    {
                       
                            double[] parms = new double[7];
                            // Start position is uniform in a square of side 2 * startradius
                            // centred on the sprite: with startradius 5 and NextDouble 0.3, x =
                            // getX() - 5 + 3 = getX() - 2.
                            parms[0] = this.getX() - this.startradius + this.R.NextDouble() * this.startradius * 2;
                            parms[1] = this.getY() - this.startradius + this.R.NextDouble() * this.startradius * 2;
                            parms[2] = (1 - 2 * this.R.NextDouble()) * this.maxinitialspeed;
                            parms[3] = (1 - 2 * this.R.NextDouble()) * this.maxinitialspeed;
                            // Lifetime is uniform in [0, maxttl) and truncated to an int when
                            // passed to init.
                            parms[4] = this.maxttl * this.R.NextDouble();
                            parms[5] = color;
                            parms[6] = 0;
                            this.parts[i].init(parms[0], parms[1], parms[2], parms[3], (int)parms[4], (int)parms[5]);
                        
                    }
                    break;


                    case PARTICLE_TYPE_CHAOS1:  //particles available at menu screen.

                    for (int i = 0; i < maxpart; i++)
                    {
                        double[] parms = new double[7];
                        // Chaos particles spread across a 1280 by 720 area shifted left and up by
                        // half the sprite size. Their lifetime argument, 1 + NextDouble(),
                        // truncates to 1.
                        parms[0] = -getWidth() / 2 + R.NextDouble() * 1280;
                        parms[1] = -getHeight() / 2 + R.NextDouble() * 720;
                        parms[2] = (1 - 2 * R.NextDouble()) * maxinitialspeed;
                        parms[3] = (1 - 2 * R.NextDouble()) * maxinitialspeed;
                        parms[4] = 1 + R.NextDouble();
                        parms[5] = 0;
                        parms[6] = 0;
                        this.parts[i].init(parms[0], parms[1], parms[2], parms[3], (int)parms[4], (int)parms[5]);
                    }
                    break;


                    case PARTICLE_TYPE_SMOKE:   //Smoke available at menu screen.

                    for (int i = 0; i < maxpart; i++)
                    {
                        double[] parms = new double[7];
                        // Smoke starts along the line y = -getHeight() / 2 at a random x. It falls
                        // with a speed in [0, maxinitialspeed) and has no sideways drift.
                        parms[0] = -getWidth() / 2 + R.NextDouble() * 1280;
                        parms[1] = -getHeight() / 2;
                        parms[2] = 0;
                        parms[3] = R.NextDouble() * maxinitialspeed;
                        parms[4] = maxttl * R.NextDouble();
                        parms[5] = 0;
                        parms[6] = 0;
                        this.parts[i].init(parms[0], parms[1], parms[2], parms[3], (int)parms[4], (int)parms[5]);
                    }
                    break;

                case PARTICLE_TYPE_DISINTEGRATIONSPARKS:

                    for (int i = 0; i < maxpart; i++)
                    {
                            // This type ignores the color argument and always uses 5.
                            int col = 5;
                            double[] parms = new double[7];
                            parms[0] = getX() - startradius + R.NextDouble() * startradius * 2;
                            parms[1] = getY() - startradius + R.NextDouble() * startradius * 2;
                            // Adding the sprite's own speed makes the burst carry the host's
                            // motion.
                            parms[2] = (1 - 2 * R.NextDouble()) * maxinitialspeed + getXspeed();
                            parms[3] = (1 - 2 * R.NextDouble()) * maxinitialspeed + getYspeed();
                            parms[4] = maxttl * R.NextDouble();
                            parms[5] = col;
                            parms[6] = 0;
                            this.parts[i].init(parms[0], parms[1], parms[2], parms[3], (int)parms[4], (int)parms[5]);
                    }

                    break;
					
					  case PARTICLE_TYPE_HALFSPHERE_UP:
                    
                    // With maxpart 12, integer division gives 12 / 4 * 3 = 9. These nine particles
                    // live at most a sixth of maxttl (under 200), and the remaining three live up
                    // to maxttl.
                    for (int i = 0; i < maxpart / 4 * 3; i++)
                    {
                            double[] parms = new double[7];
                            parms[0] = getX() + (R.NextDouble() - 0.5) * startradius * 2;
                            // Absolute values keep starts on one side of the centre: with
                            // startradius 4 the y offset lies in [0, 4], and the vertical speed is
                            // at most 0, so every particle moves toward smaller y.
                            parms[1] = getY() + Math.Abs(R.NextDouble() - 0.5) * startradius * 2;
                            parms[2] = (1 - 2 * R.NextDouble()) * maxinitialspeed;
                            parms[3] = -Math.Abs(1 - 2 * R.NextDouble()) * maxinitialspeed;
                            parms[4] = (maxttl * R.NextDouble())/6;
                            parms[5] = 5;
                            parms[6] = 0;
                            this.parts[i].init( (float)parms[0], (float) parms[1],(float) parms[2], (float) parms[3],(int) parms[4],(int)parms[5]);
                    }
                    
                    for (int i =  maxpart / 4 * 3; i < maxpart; i++)
                    {
                            double[] parms = new double[7];
                            parms[0] = getX() + (R.NextDouble() - 0.5) * startradius * 2;
                            parms[1] = getY() + Math.Abs(R.NextDouble() - 0.5) * startradius * 2;
                            parms[2] = (1 - 2 * R.NextDouble()) * maxinitialspeed;
                            parms[3] = -Math.Abs(1 - 2 * R.NextDouble()) * maxinitialspeed;
                            parms[4] = maxttl * R.NextDouble();
                            parms[5] = 5;
                            parms[6] = 0;
                            this.parts[i].init( (float)parms[0], (float) parms[1],(float) parms[2], (float) parms[3],(int) parms[4],(int)parms[5]);
                    }

                    
                    break;
            }
        }

        public void Rotate(int degree) {
            rotation += degree;
        }
        public void setRotation(int degree) {
            rotation = degree;
        }

        public void Zoom(float zoom) {
            this.ZoomFactor += zoom;
        }
        public void setZoom(float zoom) {
            this.ZoomFactor = zoom;
        }

        public void Alpha(byte alpha) {
            AlphaFactor += alpha;
        }

        public void setAlpha(byte alpha) {
            AlphaFactor = alpha;
        }

        /// <summary>
        /// Advances each active particle by one step and draws it. Motion is per call, so the
        /// effect's speed follows how often paint runs.
        /// </summary>
        public override void paint(Graphics g)
        {
            getFrame();

            
            // Nothing is drawn or advanced while the sprite is hidden, before initSystem, or after
            // the pool ran dry.
            if (!this.isVisible() || this.exausted || !this.inited)
            {
                return;
            }
            if (firsttimerun)
            {
                firsttimerun = false;
                startTime = java.lang.system.currentTimeMillis();
            }

            // Counts particles that were active when the pass reached them, including ones that
            // expire during this update. Only a pass that finds none sets exausted.
            int active = 0;
            particle p;
            for (int i = 0; i < maxpart; i++)
            {
                p = parts[i];
                if (p.isActive())
                {

                  
                    switch (TYPE) {
                        		case PARTICLE_TYPE_SPARKSRAINING://fireworks @ logo animation
						double[] paramsf = p.getParameters();
						// Spark step: move by the current velocity, then damp it and add gravity,
						// so the new velocity takes effect from the next frame.
						paramsf[0] += (paramsf[2]);
						paramsf[1] += (paramsf[3]);
						paramsf[2] = paramsf[2] - paramsf[2] * decadence;
						paramsf[3] = paramsf[3] - paramsf[3] * decadence
								+ gravity;
						p.update(paramsf);

                        p.paint(g, this.pics);

						active++;
						if (!p.isActive())
							this.particleDied = true;
                        break;


                    		case PARTICLE_TYPE_DISINTEGRATIONSPARKS:

						double[] paramst = p.getParameters();
						paramst[0] += (paramst[2]);
						paramst[1] += (paramst[3]);
						paramst[2] = paramst[2] - paramst[2] * decadence;
						paramst[3] = paramst[3] - paramst[3] * decadence
								+ gravity;
						p.update(paramst);
						p.paint(g, this.pics);
						if (!p.isActive())
							this.particleDied = true;

						active++;


                    		break;


                    		case PARTICLE_TYPE_HALFSPHERE_UP:

						double[] paramsa = p.getParameters();
						paramsa[0] += (paramsa[2]);
						paramsa[1] += (paramsa[3]);
						paramsa[2] = paramsa[2] - paramsa[2] * decadence;
						paramsa[3] = paramsa[3] - paramsa[3] * decadence
								+ gravity;
						p.update(paramsa);
						p.paint(g, this.pics);
						if (!p.isActive())
							this.particleDied = true;

						active++;


                    	break;
                    		case PARTICLE_TYPE_CHAOS1:  //particles available at menu screen.

						double[] params1c = p.getParameters();
						params1c[0] += (params1c[2]);
						params1c[1] += (params1c[3]);
						// Chaos step: a random jitter of up to maxinitialspeed per component, then
						// a clamp to maxspeed. For example, vx 0.48 pushed up by 0.05 gives 0.53,
						// which is clamped to 0.5.
						params1c[2] -= ((1 - 2 * R.NextDouble()) * maxinitialspeed);
						params1c[3] -= ((1 - 2 * R.NextDouble()) * maxinitialspeed);
						if (params1c[2] > maxspeed)
							params1c[2] = maxspeed;
						if (params1c[2] < -maxspeed)
							params1c[2] = -maxspeed;
						if (params1c[3] > maxspeed)
							params1c[3] = maxspeed;
						if (params1c[3] < -maxspeed)
							params1c[3] = -maxspeed;
						// Outside the box from (-getWidth(), -getHeight()) to (1280, 720), both
						// components flip sign, so the particle heads back even if only one axis
						// crossed.
						if ((params1c[0]) > 1280
								|| (params1c[0]) < -getWidth()
								|| (params1c[1]) > 720
								|| (params1c[1]) < -getHeight()) {
							params1c[2] = -params1c[2];
							params1c[3] = -params1c[3];
						}

						p.update(params1c);
						p.paint(g, this.pics);
						active++;

						if (!p.isActive())
							this.particleDied = true;
						break;
					case PARTICLE_TYPE_SMOKE:   //Smoke available at menu screen.
						double[] paramsRain = p.getParameters();
						// Particles above y 720 keep moving by their velocity; smoke is seeded
						// with no sideways speed, so it drops straight down.
						if (paramsRain[1] < 720)
						{
							paramsRain[0] += (paramsRain[2]);
							paramsRain[1] += (paramsRain[3]);
							p.update(paramsRain);
							p.paint(g, this.pics);
						} else {
							// Past the bottom edge the particle starts again at the top.
							double[] newRain = new double[7];
							newRain[0] = -getWidth() / 2
                                        + R.NextDouble()* 1280;
							newRain[1] = -getHeight() / 2;
							newRain[2] = 0;
							newRain[3] = R.NextDouble() * maxinitialspeed;
							newRain[4] = maxttl * R.NextDouble();
							p.init(newRain[0], newRain[1], newRain[2], newRain[3], (int)newRain[4], 0);
							paramsRain = newRain;
						}

						p.update(paramsRain);
						p.paint(g, this.pics);

						if (!p.isActive())
							this.particleDied = true;
						active++;

						break;
                    }
                }
            }

            // exausted is cleared only by initSystem, so after this nothing is drawn until the
            // effect is seeded again.
            if (active == 0)
            {
                this.exausted = true;
            }
        }

    }
}
