namespace Lorneren.Bikes.View.Enums
{
    /// <summary>
    /// None is the last member (5); default(InteractionMode) is Explore, not None.
    /// </summary>
    public enum InteractionMode
    {
        Explore,
        Feature,
        ARMarker,
        ARGyro,
        Configuration,
        None
    };
}
