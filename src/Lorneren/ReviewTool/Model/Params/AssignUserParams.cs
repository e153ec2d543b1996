/*
 * Carries the session id, role and user that RequestAssignUserToSessionCommand passes to the
 * proxy's role assignment.
 */
using Lorneren.ReviewTool.Model.VO;

namespace Lorneren.ReviewTool.Model.Params
{
	public class AssignUserParams
	{
		public string sessionId;
		public string userRole;
		public UserVO user;

		public AssignUserParams(string aSessionId, string aRole, UserVO aUser)
		{
			sessionId		= aSessionId;
			userRole 		= aRole;
			user			= aUser;
		}
	}
}
