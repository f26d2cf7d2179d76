namespace java.lang
{
    /// <summary>
    /// Java's System, as the ported code calls it.
    /// </summary>
    public static class system
    {
        /// <summary>
        /// Milliseconds since 1 January 1970 (UTC), like Java's System.currentTimeMillis.
        /// </summary>
        public static long currentTimeMillis()
        {
            return System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
