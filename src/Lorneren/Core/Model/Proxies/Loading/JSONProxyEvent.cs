/*
 * Holds three strings describing a file event: the file id, a type and a message.
 */
namespace Lorneren.Core.Model.Proxies.Loading
{
    public class JSONProxyEvent
    {
        public string   FileId;  
        public string   Type; 
        public string   Message;  
    }
}
