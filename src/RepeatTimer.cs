using UnityEngine;

// ----------------------------------------------
// 繰り返しTimer
// タイムアップで何かする時に使う
// ----------------------------------------------
public class RepeatTimer : Timer
{
	private float interval;//リピート用の管理時間
	/// <summary>
	/// コンストラクター
	/// </summary>
	/// <param name="time">時間秒単位で指定してね。float型ね。</param>
	/// <param name="onEndEvent">終わったら実行するイベントを指定してくれ</param>
	public RepeatTimer(float time, OnEndDelegate onEndEvent) : base(time, onEndEvent)
	{
		// Kept so every cycle restarts at the full length.
		interval = time;
	}
	
	public override void Update()
	{
		//終わってたら終了
		if (IsEnd)
			return;
		
		fRemain -= Time.deltaTime;
		
		//まだ終わりじゃない
		if (0.0f < fRemain)
			return;

		//時間終了
		IsEnd = true;
		OnFinish();
	}

	/// <summary>
	/// 終了(基本Repeatなのでループさせる)
	/// </summary>
	void OnFinish()
	{
		CallEvent ();
		// Overshoot is discarded. With interval 1 and fRemain at -0.2, the next fire is 1.0 later,
		// not 0.8, so the timer fires at most once per frame.
		fRemain = interval;
		IsEnd = false;
	}
}
