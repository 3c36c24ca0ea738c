using UnityEngine;

/// <summary>
/// The log of the share and capture helpers.
/// </summary>
public static class LogHelper
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}

	public static void Error(string message)
	{
		Debug.LogError(message);
	}
}
