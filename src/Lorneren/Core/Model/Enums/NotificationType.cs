namespace Lorneren.Core.Model.Enums
{
	/// <summary>
	/// The different notification types. Each will use a different view component.
	/// </summary>
	public enum NotificationType
	{
		/// <summary>
		/// Members are numbered from 0 in declaration order, so inserting or reordering one shifts
		/// every later value.
		/// </summary>
		LowDiskSpace,
		RemoveBike,
		RemoveKitItem,
		RemoveChildren,
		AddDependency,
		AddLinkage,
		RemoveLinkage,
		AddPackConflict,
		RemoveAccessoryPackConflict,
		RemovePackConflict,
		Conflict,
		NetworkError,
	}

}
