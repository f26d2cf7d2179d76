namespace java.io
{
    /// <summary>
    /// Java's byte input stream; only a parameter type of Manager.createPlayer.
    /// </summary>
    public abstract class InputStream
    {
    }
}
