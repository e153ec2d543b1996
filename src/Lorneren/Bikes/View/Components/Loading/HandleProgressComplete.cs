/*
 * Declares a parameterless void callback type for the loading components.
 */
namespace Lorneren.Bikes.View.Components.Loading
{
    public delegate void HandleProgressComplete();
}
