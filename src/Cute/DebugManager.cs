/*
 * Offers logging entry points for general, text, sound and battle logs, with levels and error and
 * exception variants, and every body is empty. Calls to the methods marked
 * Conditional("USE_DBGSYS") are left out at compile time unless the calling code defines that
 * symbol.
 */
using UnityEngine;
using System;
using System.Diagnostics;

namespace Cute
{
public class DebugManager : MonoBehaviour {

	/// <summary>
	/// Values run upward from NORMAL at 0 in declaration order.
	/// </summary>
	public enum LOG_LEVEL
	{
		NORMAL = 0,
		HIGH,
		VERY_HIGH,
		VERY_HIGH2,
		VERY_HIGH3,
		VERY_HIGH4,
	}

	[Conditional("USE_DBGSYS")]
	public void Log(string text) {}

	[Conditional("USE_DBGSYS")]
	public void LogWarning(string text) {}

	[Conditional("USE_DBGSYS")]
	public void LogAppendWarning(string text) {}

	/// <summary>
	/// Not conditional, so calls to it always compile in, but the method does nothing.
	/// </summary>
	public void ClearLog() {}

	[Conditional("USE_DBGSYS")]
	public void TextLog(string text) {}

	[Conditional("USE_DBGSYS")]
	public void SoundLog(string text) {}

	[Conditional("USE_DBGSYS")]
	public void SoundLogWarning(string text) {}

	[Conditional("USE_DBGSYS")]
	public void SoundLogAppend(string text) {}

	[Conditional("USE_DBGSYS")]
	public void SoundLogAppendWarning(string text) {}

	[Conditional("USE_DBGSYS")]
	public void ClearSoundLog() {}

	[Conditional("USE_DBGSYS")]
	public void BattleLogAppend(string text) {}

	[Conditional("USE_DBGSYS")]
	public void BattleLogAppendWarning(string text) {}

	[Conditional("USE_DBGSYS")]
	public void ClearBattleLog() {}

	[Conditional("USE_DBGSYS")]
	public void Log(object log, LOG_LEVEL level) {
	}

	[Conditional("USE_DBGSYS")]
	public void LogError(object log){
	}

	[Conditional("USE_DBGSYS")]
	public void LogException(Exception e){
	}

} 

}
