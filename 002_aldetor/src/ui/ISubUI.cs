/*
 * Lets sub-panels react when they are shown or hidden.
 */
namespace aldetor.ui
{
    /// <summary>
    /// Interface that can be used by tools
    /// </summary>
    public interface ISubUI
    {
        void OnShow();
        void OnHide();
    }
}
