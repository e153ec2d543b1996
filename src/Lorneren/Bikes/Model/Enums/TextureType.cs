/*
 * Five kinds; default(TextureType) is Logo, and Other has value 4.
 */
namespace Lorneren.Bikes.Model.Enums
{
    public enum TextureType
    {
        Logo,
        Swatch,
        Thumbnail,
        Category,
        Other
    };
}
