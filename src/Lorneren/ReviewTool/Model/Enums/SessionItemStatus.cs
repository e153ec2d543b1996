/*
 * Review status labels stored as display text with capitals and spaces, so a comparison must match
 * the exact string.
 */
namespace Lorneren.ReviewTool.Model.Enums
{
    public static class SessionItemStatus {
        public const string APPROVED             = "Approved";
        public const string APPROVED_W_CHANGES   = "Approved With Changes";
        public const string REJECTED             = "Rejected";
        public const string NEW                  = "New";
        public const string UPDATED              = "Updated";
    }
}
