/*
 * Three groups; an unset field reads as Colour, the zero value.
 */
namespace Lorneren.Bikes.Model.Enums
{
    public enum ConfigurationGroup
    {
        Colour,
        Pack,
        Other
    };
}
