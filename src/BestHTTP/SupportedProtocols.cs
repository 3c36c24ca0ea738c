/*
 * The protocols the library tells apart, with Unknown as the zero default.
 */
namespace BestHTTP
{
	public enum SupportedProtocols
	{
		Unknown,
		HTTP,
		WebSocket,
		ServerSentEvents
	}
}
