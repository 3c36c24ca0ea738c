/*
 * A logger that takes info, warning and error text, can be cleared, and can be enumerated as T.
 */
using System.Collections.Generic;

public interface INetworkLogger<out T> : IEnumerable<T>
{
	void LogInfo(string text);

	void LogWarning(string text);

	void LogError(string text);

	void ClearLog();
}
