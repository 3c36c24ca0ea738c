/*
 * Plays a timed ending title sequence on a panel that stays hidden until PlayEnding is called.
 * PlayEnding resets the sprites and label and starts the RunEnding coroutine. That coroutine steps
 * through effects, a scale-in of the logo backing, a fill reveal of the logo, a text effect and a
 * fade-out. It then hides the panel and raises m_onAllEnd.
 */
using UnityEngine;
using System.Collections;

using Vector3 = UnityEngine.Vector3;

public class EndingTitleUI : MonoBehaviour 
{
	[SerializeField]
	private UIPanel MainPanel;

	[SerializeField]
	private UISprite TitleBack;
	[SerializeField]
	private UISprite TitleFront;
	[SerializeField]
	private UILabel TobeLabel;

	[SerializeField]
	private TypewriterEffect TobeTypewriter;

	public System.Action m_onAllEnd;

	// Use this for initialization
	void Start () 
	{
		// Keeps the panel invisible from scene start until PlayEnding shows it.
		MainPanel.alpha = 0.0f;
	}

	public void PlayEnding()
	{
		MainPanel.alpha = 1.0f;

		TitleBack.alpha 	= 0.0f;
		TitleFront.alpha 	= 1.0f;
		// A fill amount of zero lets the later value tween reveal the logo from nothing.
		TitleFront.fillAmount = 0.0f;
		TobeLabel.alpha 	= 0.0f;

		StartCoroutine( RunEnding() );
	}

	/// <summary>
	/// The waits add up to 9.3 seconds (3 + 0.5 + 0.5 + 1 + 2 + 0.3 + 2) between the first effect
	/// and m_onAllEnd.
	/// </summary>
	IEnumerator RunEnding()
	{
		// 背景が黒→白になる演出再生
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_ENDING_IN_1, Vector3.zero, null);

		yield return new WaitForSeconds(3.0f);

		// パーティクル
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_ENDING_LOGO_1, Vector3.zero, null);

		yield return new WaitForSeconds(0.5f);

		// ロゴ背景表示
		TweenAlpha.Begin(TitleBack.gameObject, 0.5f, 1.0f);
		// Starting at double size and scaling to one over 0.5 s with easeOutExpo gives a fast
		// zoom-in that settles.
		TitleBack.transform.localScale = Vector3.one * 2.0f;
		iTween.ScaleTo(TitleBack.gameObject, iTween.Hash(
			"scale", Vector3.one,
			"time", 0.5f,
			"easetype", iTween.EaseType.easeOutExpo
		));

		yield return new WaitForSeconds(0.5f);

		// フィルでロゴ表示
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from", 0.0f,
			"to", 1.0f,
			"time", 0.7f,
			"onupdate", "UpdateTitleAmount",
			"easetype", iTween.EaseType.easeInQuad
		));

		yield return new WaitForSeconds(1.0f);

		// 続きはこちらから
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_ENDING_TEXT_1, TobeTypewriter.transform.position, null);
		TobeLabel.alpha = 1.0f;
		TobeTypewriter.ResetToBeginning();

		// 演出終わるまで待機
		yield return new WaitForSeconds(2.0f);

		// アニメーションでフェードアウト
		TweenAlpha.Begin(TitleFront.gameObject, 0.5f, 0.0f);
		TweenAlpha.Begin(TobeTypewriter.gameObject, 0.5f, 0.0f);

		yield return new WaitForSeconds(0.3f);

		// 後ろの演出一瞬表示
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_ENDING_LOGO_2, Vector3.zero, null);
		// The backing is cut to zero at once rather than tweened, so only the effect started above
		// stays visible for the last 2 s.
		TitleBack.alpha = 0.0f;
		yield return new WaitForSeconds(2.0f);

		// ロゴ消す
		MainPanel.alpha = 0.0f;

		// イベント通知
		if(null != m_onAllEnd)
		{
			m_onAllEnd();
		}
	}

	/// <summary>
	/// Receives each value from the iTween ValueTo tween through its onupdate message name, so
	/// renaming this method stops the logo fill. The 0.7 s tween finishes inside the following 1 s
	/// wait.
	/// </summary>
	void UpdateTitleAmount(float value)
	{
		TitleFront.fillAmount = value;
	}
}
