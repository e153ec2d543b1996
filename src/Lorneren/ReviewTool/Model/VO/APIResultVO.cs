using System;

namespace Lorneren.ReviewTool.Model.VO
{
	/// <summary>
	/// Base of every API result; message is the server's note on the call.
	/// </summary>
	[Serializable]
	public class APIResultVO
	{
		public string message;
	}

	/// <summary>
	/// The envelope of every API reply: status is the code as a string ("200", "403"), result the
	/// payload of type T.
	/// </summary>
	[Serializable]
	public class APIResponseVO<T>
	{
		public string status;
		public T result;
	}

	/// <summary>
	/// Result of a login or a token check: the signed-in user.
	/// </summary>
	[Serializable]
	public class LoginResultVO : APIResultVO
	{
		public UserVO user;
	}

	/// <summary>
	/// Body of the login request.
	/// </summary>
	[Serializable]
	public class APIRequestLogin
	{
		public string email;
		public string password;
	}

	/// <summary>
	/// Body of the session item edit request.
	/// </summary>
	[Serializable]
	public class APIRequestSessionItemEdit
	{
		public string _id;
		public string title;
		public SessionItemDataVO data;
	}
}
