namespace Lorneren.Bikes
{
    /// <summary>
    /// Separate types from the Lorneren.Core delegates of the same name and signature; they are not
    /// assignable to each other.
    /// </summary>
    public delegate void BackButtonPressed();
    public delegate void HandleFrame();
}
