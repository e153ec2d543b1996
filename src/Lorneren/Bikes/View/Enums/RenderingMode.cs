/*
 * Two modes; default(RenderingMode) is Explore, the zero value.
 */
namespace Lorneren.Bikes.View.Enums
{
    public enum RenderingMode
    {
        Explore,
        AR
    };
}
