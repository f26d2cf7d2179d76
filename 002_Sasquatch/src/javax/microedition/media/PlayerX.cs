/*
 * Plays sounds and music through a static XACT sound bank behind the MIDP Player interface. Most
 * instance methods are empty, and the instance start plays whatever cue name setSound2Play last
 * stored. setPlayer must run before start, startTheme or the volume setters, which read the bank
 * and categories it stores. Effects go through start(name, mode), which keeps one cached Cue per
 * name for the FORCE and WAIT modes. Music runs on a single separate theme cue, handled by
 * startTheme, pauseMusic, resumeMusic and stop().
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace javax.microedition.media
{
    public class PlayerX : Player
    {
        /** This constant signifies the closed state. */
        public const int CLOSED = -1;

        /** This constant signifies the prefetched state. */
        public const int PREFETCHED = 0;

        public const int REALIZED = 1;

        public const int STARTED = 2;

        public const long TIME_UNKNOWN = 3L;

        public const int UNREALIZED = 4;

        /// <summary>
        /// Modes for start(name, mode): OVERLAP fires a new independent cue on each call, FORCE
        /// restarts the name's cached cue, and WAIT plays it only if it is not already playing.
        /// </summary>
        public const int OVERLAP = 0;
        public const int FORCE = 1;
        public const int WAIT = 2;


        private static AudioEngine engine;
        private static SoundBank theplayer;
        private static AudioCategory musicCategory;
        private static AudioCategory soundCategory;

        /// <summary>
        /// One cached cue per name for FORCE and WAIT; OVERLAP cues never enter it.
        /// </summary>
        private static Dictionary<string, Cue> cues= new Dictionary<string, Cue>();


        /// <summary>
        /// Fetches the XACT categories named Music and Default, whose volumes musicVolume and
        /// soundsVolume later set.
        /// </summary>
        public static void setPlayer(SoundBank sb, AudioEngine e)
        {
            theplayer = sb; engine = e;


            musicCategory = engine.GetCategory("Music");
            soundCategory = engine.GetCategory("Default");
        }
        
        private static String sound2play;

        public static void setSound2Play(String res)
        {
            sound2play = res;
        }

        public static void musicVolume(float v)
        {
            musicCategory.SetVolume(v);
        }

        /// <summary>
        /// Pause and resume act only on the theme cue and only in the matching state, so resuming a
        /// stopped theme does nothing.
        /// </summary>
        public static void pauseMusic()
        {
            if (ThemeCue != null && ThemeCue.IsPlaying)
            {
                ThemeCue.Pause();
            }
        }

        public static void resumeMusic()
        {
            if (ThemeCue != null && ThemeCue.IsPaused)
            {
                ThemeCue.Resume();
            }
        }

        public static void soundsVolume(float v)
        {
            soundCategory.SetVolume(v);
        }
        /// <summary>
        /// Not Implemented
        /// </summary>
        public void addPlayerListener(PlayerListener playerListener) { }

        /// <summary>
        /// Not Implemented
        /// </summary>
        public void close() { }

        /// <summary>
        /// Not Implemented
        /// </summary>
        public void deallocate() { }

        /// <summary>
        /// Not Implemented
        /// </summary>
        public string getContentType(){ return null;}

        /// <summary>
        /// Not Implemented
        /// </summary>
        public long getDuration() { return 0; }

        /// <summary>
        /// Not Implemented
        /// </summary>
        public long getMediaTime() { return 0; }

        /// <summary>
        /// Not Implemented
        /// </summary>
        public int getState() { return 0; }

        /// <summary>
        /// Not Implemented
        /// </summary>
        public void prefetch() { }

        /// <summary>
        /// Not Implemented
        /// </summary>
        public void realize() { }

        /// <summary>
        /// Not Implemented
        /// </summary>
        public void removePlayerListener(PlayerListener playerListener) { }

        /// <summary>
        /// Not Implemented
        /// </summary>
        public void setLoopCount(int count) { }


        /// <summary>
        /// Not Implemented
        /// </summary>
        public long setMediaTime(long now) { return 0; }

          
        /// <summary>
        /// Starts the player
        /// </summary>
        public void start() {
            // Plays the cue named by the last setSound2Play call; the name is static, so all
            // instances share it.
            theplayer.PlayCue(sound2play);
        }



        /// <summary>
        /// Errors, including a call before setPlayer, are caught and only written to the console. A
        /// mode other than the three constants caches the cue without playing it.
        /// </summary>
        public static void start(string sd, int MODE)
        {
           
            try{
            if(MODE == OVERLAP)
            {
                theplayer.PlayCue(sd);
                return;
            }

            Cue c;
            if(!cues.ContainsKey(sd))
            {
                cues.Add(sd, theplayer.GetCue(sd));
            }

            cues.TryGetValue(sd, out c);

            //recycle your SAME dead body and give him SAME LIVE RIGHT THE FUCK NOW

            if(c.IsStopped || c.IsStopping)
            {
                // A cached cue that finished or is finishing cannot be played again, so a fresh
                // cue from the bank replaces it before the mode is applied.
                Cue temp = theplayer.GetCue(sd);
                c.Dispose();
                cues.Remove(sd);
                cues.Add(sd, temp);
                cues.TryGetValue(sd, out c);
            }
            if(c != null) {

            if(MODE == FORCE)
            {
                if(c.IsPlaying)
                {
                    c.Stop(AudioStopOptions.AsAuthored);
                    c.Dispose();
                    // A stopped cue cannot play again, so a fresh one takes its place.
                    c = theplayer.GetCue(sd);
                    cues[sd] = c;
                }
                c.Play();
            }

            if(MODE == WAIT)
            {
                // A freshly fetched cue is neither playing nor stopped, so WAIT plays it; repeated
                // WAIT calls while it sounds do nothing.
                if(!c.IsPlaying)
                {
                    c.Play();
                }
            }

            }


            
            }catch(Exception e) {

              Console.Out.WriteLine("AUDIO ERROR: "+ e.StackTrace);
            }
           
        }

         /// <summary>
         /// The single-argument form always overlaps.
         /// </summary>
         public static void start(string sd)
        {
            start(sd,OVERLAP);          
        }
        private static Cue ThemeCue;
         /// <summary>
         /// Replaces the theme: the previous cue is stopped if playing and disposed before a new
         /// one starts, so only one theme sounds at a time.
         /// </summary>
         public static void startTheme(string sd)
         {
             if (ThemeCue != null && ThemeCue.IsPlaying)
                 ThemeCue.Stop(AudioStopOptions.AsAuthored);
             if (ThemeCue != null) ThemeCue.Dispose();
             ThemeCue = theplayer.GetCue(sd);
             ThemeCue.Play();
         }



        /// <summary>
        /// Stops, disposes and uncaches a name's cue, so the next start fetches a new one. Names
        /// never cached, including OVERLAP sounds, are left alone.
        /// </summary>
        public static void stop(string sd)
        {
            if (!cues.ContainsKey(sd))
            {
                return;
            }

            Cue c;
            cues.TryGetValue(sd, out c);

            if (c != null)
            {
                if (!c.IsStopped || !c.IsStopping)
                {
                    c.Stop(AudioStopOptions.AsAuthored);
                    c.Dispose();
                    cues.Remove(sd);
                }
            }
      

        }

        /// <summary>
        /// Stops only the theme and does not dispose it; the next startTheme disposes it.
        /// </summary>
        public static void stop()
        {
            if (ThemeCue != null && ThemeCue.IsPlaying)
                ThemeCue.Stop(AudioStopOptions.AsAuthored);
        }

    }
}
