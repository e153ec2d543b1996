// Stand-in for the BestHTTP WebSocket client (BestHTTP.WebSocket.WebSocket): the RenderServer only names the type
// (WebSocketProxy's unused _webSocket field) and calls none of its members, so it has none.
namespace BestHTTP.WebSocket
{
    public class WebSocket
    {
    }
}
