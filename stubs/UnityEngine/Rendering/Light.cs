// Stand-in for Unity's UnityEngine.Light: holds its intensity; it lights nothing.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }
}
