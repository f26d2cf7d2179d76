namespace javax.microedition.media
{
    /// <summary>
    /// The J2ME media player, as PlayerX implements it.
    /// </summary>
    public interface Player
    {
        void addPlayerListener(PlayerListener playerListener);
        void close();
        void deallocate();
        string getContentType();
        long getDuration();
        long getMediaTime();
        int getState();
        void prefetch();
        void realize();
        void removePlayerListener(PlayerListener playerListener);
        void setLoopCount(int count);
        long setMediaTime(long now);
        void start();
    }

    /// <summary>
    /// Receives the events of a Player.
    /// </summary>
    public interface PlayerListener
    {
        void playerUpdate(Player player, string evt, object eventData);
    }
}
