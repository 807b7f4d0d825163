// Stand-in for the Facebook SDK for Unity's examples (Facebook.Unity.Example): only there so that a file's "using Facebook.Unity.Example;" finds the namespace.
namespace Facebook.Unity.Example
{
    public class LogView
    {
    }
}
