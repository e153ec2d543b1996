/*
 * Role names as lowercase strings in a class named Roles; any check must match them exactly.
 */
namespace Lorneren.ReviewTool.Model.Enums
{
    public static class Roles {
        public const string ADMIN       = "admin";
        public const string ARTIST      = "artist";
        public const string MANAGER     = "manager";
        public const string APPROVER    = "approver";
        public const string REVIEWER    = "reviewer";
    }
}
