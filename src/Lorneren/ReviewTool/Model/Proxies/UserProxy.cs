using Lorneren.ReviewTool.Model.Enums;

namespace Lorneren.ReviewTool.Model.Proxies
{
    /// <summary>
    /// The roles a user can be assigned to a session with; each name is also the JSON key of the
    /// session edit request.
    /// </summary>
    public static class UserProxy
    {
        public const string ROLE_APPROVER   = Roles.APPROVER;
        public const string ROLE_REVIEWER   = Roles.REVIEWER;
        public const string ROLE_ARTIST     = Roles.ARTIST;
    }
}
