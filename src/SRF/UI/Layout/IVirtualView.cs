/*
 * Declares a contract for views that receive an untyped object as their data context.
 */
namespace SRF.UI.Layout
{
    public interface IVirtualView
    {
        void SetDataContext(object data);
    }
}
