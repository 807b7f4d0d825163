// Stand-in for Unity's UnityEngine.SystemInfo: the device's answers, as plain values the host may set.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static bool supportsRenderTextures { get; set; } = true;
        /// <summary>Memory in megabytes.</summary>
        public static int systemMemorySize { get; set; } = 2048;
    }
}
