/*
 * Declares a contract exposing one read-only flag that reports whether something is enabled.
 */
namespace SRDebugger.UI.Other
{
    public interface IEnableTab
    {
        bool IsEnabled { get; }
    }
}
