/*
 * Every public method here returns null: both createPlayer overloads, and the content-type and
 * protocol queries, which give null rather than an empty array, so callers must handle null.
 * playTone is private and does nothing.
 */
using System;
using java.io;

namespace javax.microedition.media
{
    public static class Manager
    {
        public static javax.microedition.media.Player createPlayer(InputStream stream, String type)
        {
            Player p = null;
            return p;
        }

        public static javax.microedition.media.Player createPlayer(String locator)
        {
            Player p = null;

            return p;
        }

        public static string[] getSupportedContentTypes(string protocol)
        {

            return null;
        }

        public static string[] getSupportedProtocols(string content_type)
        {

            return null;
        }

        private static void playTone(int note, int duration, int volume)
        {
        }


    }
}
