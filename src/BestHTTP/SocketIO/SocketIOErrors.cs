/*
 * Names Socket.IO error kinds, from UnknownTransport at zero to Custom at six.
 */
namespace BestHTTP.SocketIO
{
	public enum SocketIOErrors
	{
		UnknownTransport,
		UnknownSid,
		BadHandshakeMethod,
		BadRequest,
		Internal,
		User,
		Custom
	}
}
