/*
 * Callback signatures for WebSocket events, each taking the WebSocket first, plus the byte-sized
 * WebSocketStates enum.
 */
using System;
using BestHTTP.WebSocket.Frames;

namespace BestHTTP.WebSocket
{
	public delegate void OnWebSocketBinaryDelegate(WebSocket webSocket, byte[] data);

	/// <summary>
	/// code is a ushort, which matches the two-byte status code that a WebSocket close frame
	/// carries.
	/// </summary>
	public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, ushort code, string message);

	public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);

	public delegate void OnWebSocketErrorDescriptionDelegate(WebSocket webSocket, string reason);

	/// <summary>
	/// Gets a WebSocketFrameReader rather than a decoded payload, so the handler sees the raw
	/// partial frame.
	/// </summary>
	public delegate void OnWebSocketIncompleteFrameDelegate(WebSocket webSocket, WebSocketFrameReader frame);

	public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);

	public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);

	/// <summary>
	/// Stored as a byte. Unknown comes after Closed, at 4.
	/// </summary>
	public enum WebSocketStates : byte
	{
		Connecting,
		Open,
		Closing,
		Closed,
		Unknown
	}
}
