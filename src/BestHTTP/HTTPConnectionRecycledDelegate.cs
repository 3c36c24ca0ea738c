/*
 * Internal callback signature that takes the ConnectionBase being recycled.
 */
namespace BestHTTP
{
	internal delegate void HTTPConnectionRecycledDelegate(ConnectionBase conn);
}
