/*
 * Drives a full-screen sprite fade as a per-frame state machine. setFadeClose and setFadeOpen only
 * set the starting alpha, state and callback; Update then moves alpha toward black or clear and
 * switches state when it arrives. The sprite's BoxCollider is on in every state except NONE.
 * UIManager's touch blocker is opened when a fade starts and turned off when a fade-in ends or
 * Close is called.
 */
using UnityEngine;
/// <summary>
/// Transition manager.
/// </summary>
public class FadeManager : MonoBehaviour {
	
	public enum FadeScene : int{
		NONE,
		FEAD_IN,
		FEAD_OUT,
		BLACK

	}

	/// <summary>
	/// Alpha units per second, so a full fade takes about 0.5 s; at 60 fps each frame moves alpha
	/// by about 0.033.
	/// </summary>
	private const float FADE_SPEED = 2.0f;

	[SerializeField]
	private UISprite	feadSprite;			// フェイドさせるスプライト

	private BoxCollider feadBox;			// フェイド用Boxコライダー

	private FadeScene FadeNowScene;			// 現在の処理中のフェイド

	private System.Action OnFinishFadeoutCallback;	// フェードアウト時コールバック
	private System.Action OnFinishFadeinCallback;	// フェードイン時コールバック


	void Start () {
	
	}
	
	void Update () {

		switch (FadeNowScene) {

		case FadeScene.NONE:
			feadSprite.alpha = 0.0f;

			// フラグオフ
			feadBoxOnOff (false);
			break;
			
		case FadeScene.FEAD_OUT:

			feadSprite.alpha += (FADE_SPEED * UnityEngine.Time.deltaTime);

			// フラグオン
			feadBoxOnOff (true);

			if (feadSprite.alpha >= 1.0f) 
			{
				feadSprite.alpha = 1.0f;
				// The state moves to BLACK before the callback, so a setFadeOpen called inside it
				// is not overwritten.
				FadeNowScene = FadeScene.BLACK;

				if(OnFinishFadeoutCallback != null)
				{
					OnFinishFadeoutCallback();
				}
			}			

			break;
		case FadeScene.FEAD_IN:

			feadSprite.alpha -= (FADE_SPEED * UnityEngine.Time.deltaTime);

			// フラグオン
			feadBoxOnOff (true);

			if(feadSprite.alpha <= 0.0f)
			{
				feadSprite.alpha = 0.0f;

				// フラグオフ　
				feadBoxOnOff (false);

				// 表示オフ
				UIManager.GetInstance ().offNotTouch ();

				// NONE is set before the callback for the same reason: a fade started inside it
				// takes effect.
				FadeNowScene = FadeScene.NONE;

				if(OnFinishFadeinCallback != null)
				{
					OnFinishFadeinCallback();
				}

			}

			break;
		case FadeScene.BLACK:
			feadSprite.alpha = 1.0f;
			feadBoxOnOff(true);

			break;
		}
	}

	/// <summary>
	/// フェイドインさせる
	/// </summary>
    /// <param name="onFinishCallback">フェードイン完了時コールバック</param>
    public void setFadeOpen(System.Action onFinishCallback = null)
	{
		// 表示オン
		UIManager.GetInstance ().OpenNotTouch ();

		// フェードイン開始
		this.FadeNowScene = FadeScene.FEAD_IN;

		// フラグオン
		feadBoxOnOff (true);

		// 透明度初期化
		this.feadSprite.alpha = 1.0f;

        // コールバックを登録
        this.OnFinishFadeinCallback = onFinishCallback;
    }
	
	/// <summary>
	/// Starts from alpha 0 whatever the current alpha is, and Update enables the collider on the
	/// next frame. The callback stays stored until the next call replaces it, and omitting it
	/// stores null.
	/// </summary>
	public void setFadeClose(System.Action onFinishCallback = null)	// フェードを消す
	{
		// 表示オン
		UIManager.GetInstance ().OpenNotTouch ();

		// フェードアウト開始
		this.FadeNowScene = FadeScene.FEAD_OUT;

		// スプライトの透明度を0にする
		this.feadSprite.alpha = 0.0f;

        // コールバックを登録
        this.OnFinishFadeoutCallback = onFinishCallback;
    }

	/// <summary>
	/// フェードを解除する
	/// </summary>
	public void Close()
	{
		this.FadeNowScene = FadeScene.NONE;
		this.feadSprite.alpha = 0.0f;
		this.feadBoxOnOff(false);
		UIManager.GetInstance().offNotTouch();
	}

	/// <summary>
	/// 黒くする
	/// </summary>
	public void setBlack()
	{
		this.FadeNowScene = FadeScene.BLACK;
		this.feadSprite.alpha = 1.0f;
		this.feadBoxOnOff (true);
	}

	private void feadBoxOnOff( bool flag )
	{
		if(this.feadBox == null){
			// Looked up once and cached; the sprite must carry a BoxCollider or the next line
			// throws.
			this.feadBox = this.feadSprite.GetComponent<BoxCollider>();
		}
		feadBox.enabled = flag;
	}

	public FadeManager.FadeScene getFadeScene(){
		return this.FadeNowScene;
	}

}
