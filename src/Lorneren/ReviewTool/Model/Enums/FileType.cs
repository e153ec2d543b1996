/*
 * String constants naming two file kinds, screenshot and reference image, matched as exact
 * strings.
 */
namespace Lorneren.ReviewTool.Model.Enums
{
    public static class FileType {
        public const string SCREENSHOT   = "screenshot";
        public const string REFERENCE_IMAGE = "referenceImage";
    }
}
