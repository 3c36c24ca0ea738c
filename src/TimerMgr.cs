/*
 * Holds timers and updates each one per frame, removing those whose IsEnd is true afterwards; a
 * RepeatTimer resets IsEnd and so stays in the list.
 */
using System.Collections.Generic;

public class TimerMgr
{
	/// <summary>
	/// 解放時
	/// </summary>
	/// Timerが入ったリストを全削除します
	public void Dispose ()
	{
		this.timerList.Clear ();
	}

	public void Update ()
	{
		//削除対象になったものはここで消す
		for (var i = this.timerList.Count - 1; 0 <= i; i--) {
			var timer = this.timerList [i];
			timer.Update ();
			if (timer.IsEnd) {
				// Walking backwards means removing index i never shifts a timer that is still to
				// be visited.
				this.timerList.RemoveAt (i);
			}
		}
	}

	public void Add (Timer timer)
	{
		this.timerList.Add (timer);
	}

	public void Remove (Timer timer)
	{
		this.timerList.Remove (timer);
	}

	IList<Timer> timerList = new List<Timer> ();
}
