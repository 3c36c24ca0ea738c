/*
 * Counts a time in seconds down by Time.deltaTime from TimerMgr or a subclass; when it reaches
 * zero it sets IsEnd and fires onEndEvent once. Cancel ends it without firing. DelayMethod is a
 * coroutine that waits, then runs an action.
 */
using System;
using System.Collections;
using UnityEngine;

public class Timer
{
	protected float fRemain;
	
	/// <summary>
	/// 時間が経過した時のイベント
	/// 繰り返しが必要なものはOnFinish内でEventを自分でセットする必要がある
	/// </summary>
	public event OnEndDelegate onEndEvent;

	public delegate void OnEndDelegate ();

	public bool IsEnd {
		get;
		protected set;
	}

	public Timer (float time, OnEndDelegate onEndEvent)
	{
		this.fRemain = time;

		this.onEndEvent = onEndEvent;
		this.IsEnd = false;
	}

	public virtual void Update ()
	{
		//終わってたら終了
		if (this.IsEnd)
			return;
		
		// Any overshoot is dropped: 0.01 left with a 0.016 frame gives -0.006 and the timer ends
		// on that frame.
		this.fRemain -= Time.deltaTime;
		
		//まだ終わりじゃない
		if (0.0f < this.fRemain)
			return;

		//時間終了
		this.IsEnd = true;
		this.CallEvent ();
	}

	protected void CallEvent ()
	{
		this.onEndEvent ();
	}

	public void Cancel ()
	{
		this.IsEnd = true;
	}

	/// <summary>
	/// 時間差付き実行してくれるメソッド
	/// </summary>
	/// <returns>The method.</returns>
	/// <param name="waitTime">Wait time.</param>
	/// <param name="process">Process.</param>
	public static IEnumerator DelayMethod(float waitTime, System.Action process){
		yield return new WaitForSeconds(waitTime);
		
		if (process != null) {
			process();
		}
	}
}
