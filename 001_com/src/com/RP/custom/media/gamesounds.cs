/*
 * Turns sound and theme indices into cue names and passes them to PlayerX for playback. The static
 * MUSICSTATE and SOUNDSTATE flags, set through managesounds, decide whether each request is played
 * or ignored.
 */
using System;
using javax.microedition.media;
using javax.microedition.lcdui;


namespace com.RP.custom.media
{
    public class gamesounds
    {
     
        public static bool MUSICSTATE = true;
        public static bool SOUNDSTATE = true;
        /// <summary>
        /// playTheme uses these as one-based indices: 1 is "intro1" and 3 is "youwin".
        /// </summary>
        private static String[] Themes ={ "intro1", "game1", "youwin" };
        private static String[] FXfile = {"menu", "touch","pad rebounce","rebounce",
                                     "new ball","bonus","ball lost",
                                     "metalrebounce","crackling","whoosh","bionic","lasersound","recordbroken"};



        public gamesounds(String Path, BRICKS4EVER.gamecanvas c)
        {
        }
        
        public void playSoundFX(int fx)
        {
            if (!SOUNDSTATE)
                return;
            // fx is a zero-based index into FXfile, so valid values are 0 to 12; anything outside
            // that range throws.
            PlayerX.start(FXfile[fx]);
        }
        public void playTheme(int theme)
        {
            if (!MUSICSTATE)
                return;
            // theme - 1 makes the index one-based, so 0 or anything above 3 throws.
            PlayerX.startTheme( Themes[theme - 1]);

        }
        public void stopCurrentSoundFX()
        {
            PlayerX.stop();
        }
        public void pushMediaTime()
        {

        }
        public void popMediaTime()
        {

        }
        public void destroyTheme()
        {
            PlayerX.stop();
        }
        public bool getThemeState()
        {
            return MUSICSTATE;
        }
        public bool getSoundState()
        {
            return SOUNDSTATE;
        }

        public static void setSoundState(bool soundsstate)
        {

        }

        public void bgm(int theme)
        {
        
        }

        /// <summary>
        /// Switching music off also stops whatever PlayerX is playing. Switching sounds off only
        /// blocks later playSoundFX calls.
        /// </summary>
        public static void managesounds(bool aMusicstate, bool aSoundsstate)
        {
            MUSICSTATE = aMusicstate;
            SOUNDSTATE = aSoundsstate;

            if (!aMusicstate)
                PlayerX.stop();

        }
        public void preload()
        {
            
        }
       

        public bool createPlayer(int i, int ttp, String type, String mime)
        {
            return true;
        }

    }


}
