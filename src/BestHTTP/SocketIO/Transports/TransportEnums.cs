/*
 * The states a Socket.IO transport can be in, and its two kinds, polling and WebSocket.
 */
namespace BestHTTP.SocketIO.Transports
{
	public enum TransportStates
	{
		Connecting,
		Opening,
		Open,
		Closed,
		Paused
	}

	public enum TransportTypes
	{
		Polling,
		WebSocket
	}
}
