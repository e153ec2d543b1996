namespace Lorneren.Assets.Source.LornerenBikes.Model.Enums
{
    /// <summary>
    /// Declared in Lorneren.Assets.Source.LornerenBikes.Model.Enums; default(BikeItemType) is PACK,
    /// not DEFAULT.
    /// </summary>
    public enum BikeItemType
    {
        PACK,
        KIT,
        KITITEM,
        DEFAULT,
        INTERVAL,
        SERVICE,
        PAINT,
        XKIT
    };
}
