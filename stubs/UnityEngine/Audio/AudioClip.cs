// Stand-in for Unity's UnityEngine.AudioClip: a sound's name and length; it holds no samples.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Length in seconds. Settable by the host (Unity's is read-only), as the sound file sets it.</summary>
        public float length { get; set; }

        /// <summary>Samples a second, for AudioSource.timeSamples.</summary>
        internal const int frequency = 44100;
    }
}
