/*
 * Observer that carries "yes" and "no" as the possible answers to a camera-use request.
 */
using PureMVC.Patterns;

namespace Lorneren.Bikes.Model.Requests
{
    public class UseCameraRequest : Observer
    {
        public const string RESULT_YES = "yes";
        public const string RESULT_NO = "no";

        public UseCameraRequest( string aNotifyMethod, object aNotifyContext ) 
            : base( aNotifyMethod, aNotifyContext )
        {
        }
    }
}
