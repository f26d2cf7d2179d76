// Stand-in for the XNA Framework 3.1 (Xbox 360 .NET Compact Framework): Thread.SetProcessorAffinity, which does nothing here.
namespace System.Threading
{
    public static class ThreadProcessorAffinity
    {
        public static void SetProcessorAffinity(this Thread thread, params int[] hardwareThreads) { }
    }
}
