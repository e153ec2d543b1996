/*
 * Struct pairing an easing function with a duration; in a default instance Ease is null.
 */
namespace Lorneren.Bikes.View.Components.ModelsPanel
{
    public struct ScrollAnimParams
    {
        public EasingHandler Ease;
        public float Duration;
    }
}
