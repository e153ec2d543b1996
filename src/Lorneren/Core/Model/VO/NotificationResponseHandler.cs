/*
 * Delegate type for callbacks that receive one boolean answer.
 */
namespace Lorneren.Core.Model.VO
{
	public delegate void NotificationResponseHandler(bool yesNo);
}
