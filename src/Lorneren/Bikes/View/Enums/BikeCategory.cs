/*
 * None is 0, so an unset BikeCategory reads as None.
 */
namespace Lorneren.Bikes.View.Enums
{
    public enum BikeCategory
    {
        None,
        SuperSport,
        Adventure,
        Street,
        Scooters,
        Touring
    }
}
