namespace Lorneren.Core
{
    /// <summary>
    /// Code inside namespace Lorneren.Bikes binds to the Bikes delegates of these names instead.
    /// </summary>
    public delegate void BackButtonPressed();
    public delegate void HandleFrame();
}
