/*
 * Internal reasons for retrying a request: none, a reconnect, or authentication.
 */
namespace BestHTTP
{
	internal enum RetryCauses
	{
		None,
		Reconnect,
		Authenticate
	}
}
