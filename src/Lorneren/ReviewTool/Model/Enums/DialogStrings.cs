namespace Lorneren.ReviewTool.Model.Enums
{
	/// <summary>
	/// Dialog titles.
	/// </summary>
	public static class TitleStrings
	{
		public const string CHANGE_TO_OTHER_DECISION	= "Change decision";
		public const string CLOSE_SESSION				= "Finish session";
		public const string EXIT						= "Exit";
		public const string LOGOUT						= "Log out";
		public const string FEEDBACK					= "Feedback";
	}

	/// <summary>
	/// Dialog texts. CHANGE_CURRENT_DECISION and CHANGE_CURRENT_DECISION2 frame the old and the
	/// new decision.
	/// </summary>
	public static class BodyStrings
	{
		public const string CHANGE_CURRENT_DECISION		= "The current decision is";
		public const string CHANGE_CURRENT_DECISION2	= "Do you want to change it to";
		public const string CLOSE_SESSION				= "Do you want to finish this session?";
		public const string EXIT						= "Do you want to exit the review tool?";
		public const string LOGOUT						= "Do you want to log out?";
		public const string EMPTY_COMMENT				= "Please enter a comment.";
	}

	/// <summary>
	/// Dialog button labels.
	/// </summary>
	public static class ButtonStrings
	{
		public const string YES		= "Yes";
		public const string NO		= "No";
		public const string OK		= "OK";
		public const string CANCEL	= "Cancel";
	}
}
