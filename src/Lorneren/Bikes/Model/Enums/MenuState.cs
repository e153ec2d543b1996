/*
 * Two states; default(MenuState) is Open, not Close.
 */
namespace Lorneren.Bikes.Model.Enums
{
    public enum MenuState
    {
        Open,
        Close
    };
}
