/*
 * Callback signatures for a future's completion, error and value, plus the four FutureState stages
 * from Pending to Error.
 */
using System;

namespace BestHTTP.Futures
{
	public delegate void FutureCallback<T>(IFuture<T> future);

	public delegate void FutureErrorCallback(Exception error);

	public enum FutureState
	{
		Pending,
		Processing,
		Success,
		Error
	}

	public delegate void FutureValueCallback<T>(T value);
}
