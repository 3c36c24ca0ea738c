/*
 * Callback signatures for an EventSource, each taking the source as its first argument, plus the
 * six States the source can be in.
 */
namespace BestHTTP.ServerSentEvents
{
	public delegate void OnErrorDelegate(EventSource eventSource, string error);

	public delegate void OnEventDelegate(EventSource eventSource, Message message);

	public delegate void OnGeneralEventDelegate(EventSource eventSource);

	public delegate void OnMessageDelegate(EventSource eventSource, Message message);

	public delegate bool OnRetryDelegate(EventSource eventSource);

	/// <summary>
	/// Gets both the old and the new state, so a handler can act on the exact transition.
	/// </summary>
	public delegate void OnStateChangedDelegate(EventSource eventSource, States oldState, States newState);

	public enum States
	{
		Initial,
		Connecting,
		Open,
		Retrying,
		Closing,
		Closed
	}
}
