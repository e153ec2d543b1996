/*
 * Nine endpoints, Accessories through OnBoarding, valued 0 to 8 in declaration order.
 */
namespace Lorneren.Core.Model.Enums
{
    public enum ApiEndpoint
    {
        Accessories,
        Bike,
        Categories,
        Ranges,
        Copy,
        Regions,
        Media,
        AccessoryCatalogue,
        OnBoarding
    }
}
