/*
 * Four states; default(ModelState) is Loaded, the zero member.
 */
namespace Lorneren.Bikes.Model.Enums
{
    public enum ModelState
    {
        Loaded,
        NotLoaded,
        Downloading,
        CanUpdate
    };
}
