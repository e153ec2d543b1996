/*
 * Initial equals Focused (0), so ToString may return either name.
 */
namespace Lorneren.Bikes.View.Components.ModelsPanel
{
    public enum CarouselState
    {
        Focused,
        Initial = Focused,
        PreDrag,
        Dragging,
        Selected
    } 
}
