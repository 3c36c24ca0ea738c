/*
 * Two signatures of identical shape, for acks and for events, taking socket, packet and params
 * arguments.
 */
namespace BestHTTP.SocketIO.Events
{
	public delegate void SocketIOAckCallback(Socket socket, Packet packet, params object[] args);

	public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
}
