/*
 * Three ranges; default(BikeRange) is CITY, the zero value.
 */
namespace Lorneren.Bikes.Model.Enums
{
    public enum BikeRange
    {
        CITY,
        RACING,
        ADVENTURE
    };
}
