/*
 * Declares a WebSocket extension's hooks: adding negotiation to a request, parsing the reply,
 * setting frame header bits, and encoding and decoding frame data.
 */
using BestHTTP.WebSocket.Frames;

namespace BestHTTP.WebSocket.Extensions
{
	public interface IExtension
	{
		void AddNegotiation(HTTPRequest request);

		bool ParseNegotiation(WebSocketResponse resp);

		byte GetFrameHeader(WebSocketFrame writer, byte inFlag);

		byte[] Encode(WebSocketFrame writer);

		byte[] Decode(byte header, byte[] data);
	}
}
