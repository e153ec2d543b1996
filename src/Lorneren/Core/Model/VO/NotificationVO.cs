/*
 * Plain data for a titled message box with optional Yes and No button labels and a handler for the
 * user's answer.
 */
namespace Lorneren.Core.Model.VO
{
    public class NotificationVO
    {
        public string Title = null;
        public string Body = null;

        //Message-Box Choices
        public string NoText = null;
        public string YesText = null;
        public bool showNoText = true;
        public NotificationResponseHandler ResponseHandler = null;

        public NotificationVO()
        {
        }

    }
}
