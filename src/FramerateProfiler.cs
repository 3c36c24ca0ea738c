using UnityEngine;

/// <summary>
/// Samples the frame rate over five-second windows; until the first window closes Fps returns null.
/// </summary>
internal class FramerateProfiler
{
	public float? Fps	// 計測したフレームレート（値が無い時はnullが返る）
	{
		get
		{
			if (this._hasValue) return this._fps;
			return null;
		}
	}
	
	public void Init()
	{
		this._lastTime = Time.realtimeSinceStartup;
		this._lastFrame = Time.frameCount;
		//計測用値リセット
		_fps = FPS_GOOD;
	}
	
	public void Update()
	{
		float now = Time.realtimeSinceStartup;
		float span = now - _lastTime;
		if (span >= MEASURE_RANGE)
		{
			int frames = Time.frameCount - _lastFrame;
			// Average over the window, e.g. 150 frames in 5.0 s gives 30 fps.
			this._fps = frames / span;
			this._lastTime = now;
			this._lastFrame = Time.frameCount;
			this._hasValue = true;
		}
	}

	float _lastTime = 0.0f;
	int   _lastFrame = 0;
	float _fps = 0.0f;
	bool  _hasValue = false;

	const float MEASURE_RANGE = 5.0f;   // この時間毎にFPSを算出・更新
	public const int FPS_GOOD = 30;
	public const int FPS_BAD = 20;
}
