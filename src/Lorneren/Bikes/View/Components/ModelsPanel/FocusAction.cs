/*
 * Four actions; None is 0 and is the default value.
 */
namespace Lorneren.Bikes.View.Components.ModelsPanel
{
    public enum FocusAction
    {
        None,
        Tap,
        Swipe,
        Release
    }
}
