/*
 * Two menu states; Open is the zero default, so an unset field reads as open.
 */
namespace Lorneren.ReviewTool.Model.Enums
{
    public enum MenuState
    {
        Open,
        Close
    }
}
