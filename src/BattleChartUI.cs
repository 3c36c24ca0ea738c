/*
 * Builds a horizontal chart of match markers by cloning a template match object along the width of
 * a line sprite, then lets callers mark each match's result and move a cursor to the current
 * match. Create must run first, from Start when m_isCreateOnStart is set or by an explicit call.
 * SetMatch and SetCurrent do nothing until Create has set m_isCreated. Create calls Destroy first,
 * so creating again replaces the clones instead of stacking them.
 */
using UnityEngine;

/// <summary>
/// バトル進行チャート制御
/// </summary>
public class BattleChartUI : MonoBehaviour
{
	/// <summary>
	/// 勝敗名
	/// </summary>
	public enum eRESULT
	{
		EMPTY,
		WIN,
		LOSE,
	}

	/// <summary>
	/// 試合情報
	/// </summary>
	[System.Serializable]
	private class MatchStruct
	{
		/// <summary>
		/// 親オブジェクト
		/// </summary>
		[SerializeField]
		public GameObject Parent;

		/// <summary>
		/// 試合番号ラベル
		/// </summary>
		[SerializeField]
		public UILabel    MatchCount;
		/// <summary>
		/// 試合結果スプライト
		/// </summary>
		[SerializeField]
		public UISprite   Orb;
		/// <summary>
		/// 勝った時のラベル
		/// </summary>
		[SerializeField]
		public UILabel    WinLabel;
		/// <summary>
		/// 負けた時のラベル
		/// </summary>
		[SerializeField]
		public UILabel    LoseLabel;
	}

	/// <summary>
	/// 現在どこまで試合しているかを指し示すカーソルのクラス
	/// </summary>
	[System.Serializable]
	private class SelecterStruct
	{
		/// <summary>
		/// 親オブジェクト
		/// </summary>
		[SerializeField]
		public GameObject Parent;
	}

	private const string SPRITE_NAME_ORB_WIN    = "orb_win";
	private const string SPRITE_NAME_ORB_LOSE   = "orb_lose";
	private const string SPRITE_NAME_ORB_EMPTY  = "orb_empty";
	private const string SPRITE_NAME_RESULT_WIN = "result_win";
	private const string SPRITE_NAME_RESULT_LOSE= "result_lose";

	/// <summary>
	/// 読み込み時生成ON/OFF
	/// </summary>
	[SerializeField]
	private bool m_isCreateOnStart = true;

	/// <summary>
	/// 試合通算回数
	/// </summary>
	[SerializeField]
	private int m_matchCount = 3;
	/// <summary>
	/// オリジナルの試合情報
	/// </summary>
	[SerializeField]
	private MatchStruct m_matchOriginal;
	/// <summary>
	/// オリジナルの現在いる試合を表すカーソルの情報
	/// </summary>
	[SerializeField]
	private SelecterStruct m_selecterOriginal;
	/// <summary>
	/// 線の画像
	/// </summary>
	[SerializeField]
	private UISprite m_line;

	/// <summary>
	/// 試合情報を管理している配列
	/// </summary>
	private MatchStruct[] m_matchArray   = null;
	/// <summary>
	/// 生成されているか
	/// </summary>
	private bool          m_isCreated    = false;

	/// <summary>
	/// ゲッター、セッター
	/// </summary>
	public int MatchCount
	{
		// Changing this only matters on the next Create, since the array and clones are sized when
		// Create runs.
		get { return m_matchCount; }
		set { m_matchCount = value; }
	}

	/// <summary>
	/// 生成する
	/// </summary>
	public void Create()
	{
		//まず削除してから作る
		Destroy();

		//試合情報を管理する配列のサイズを設定
		m_matchArray = new MatchStruct[MatchCount];

		//試合の基準となる座標を作る
		Vector3 parentStartPos = m_line.transform.localPosition;
		
		//試合と試合の間隔を作る
		int offset = m_line.width / (MatchCount - 1);

		//仕方がないので複製するためにオブジェクトを有効にする
		m_matchOriginal.Parent.SetActive(true);

		//試合数分で回す
		for (int i = 0; i < m_matchArray.Length; i++)
		{
			//試合を作る
			MatchStruct matchParent   = m_matchArray[i] = new MatchStruct();
			GameObject  matchOriginal = m_matchOriginal.Parent;

			//複製を作って情報をコピーしていく
			matchParent.Parent = GameObject.Instantiate(matchOriginal) as GameObject;
			// Each clone takes the template's parent, rotation and scale so it sits beside the
			// template; only the x of its position differs between clones.
			matchParent.Parent.transform.parent        = matchOriginal.transform.parent;
			// The first clone starts at the line's local position and each later one moves right
			// by the integer offset: a line width of 400 with three matches gives an offset of
			// 200, so the clones sit at x, x+200 and x+400.
			matchParent.Parent.transform.localPosition = parentStartPos;
			matchParent.Parent.transform.localRotation = matchOriginal.transform.localRotation;
			matchParent.Parent.transform.localScale    = matchOriginal.transform.localScale;

			// Children are looked up by the template's child names, so these four references point
			// into the new clone rather than into the template.
			matchParent.MatchCount = FindChildFromName<UILabel>(matchParent.Parent, m_matchOriginal.MatchCount.name);
			matchParent.Orb        = FindChildFromName<UISprite>(matchParent.Parent, m_matchOriginal.Orb.name);
			matchParent.WinLabel   = FindChildFromName<UILabel>(matchParent.Parent, m_matchOriginal.WinLabel.name);
			matchParent.LoseLabel  = FindChildFromName<UILabel>(matchParent.Parent, m_matchOriginal.LoseLabel.name);

			// Labels count from one while the array index starts at zero, so the first match shows
			// 1 but is addressed as index 0 by SetMatch and SetCurrent.
			matchParent.MatchCount.text = Wizard.Data.SystemText.Get("Battle_0209", new string[]{(i+1).ToString()});

			//ループに合わせて座標を調整する
			parentStartPos.x += offset;
		}

		//オリジナルを進行チャートから見えなくする
		m_matchOriginal.Parent.SetActive(false);
		m_selecterOriginal.Parent.SetActive(false);

		m_isCreated = true;
	}

	/// <summary>
	/// 指定した試合の見た目を試合結果に変える
	/// </summary>
	/// <param name="matchNum">試合番号</param>
	/// <param name="result">試合結果</param>
	public void SetMatch(int matchNum, eRESULT result)
	{
		//まだ存在しなかったら書き換えしない
		if (!m_isCreated)
			return;

		//指定した試合番号の試合情報を取ってくる
		MatchStruct match = m_matchArray[matchNum];

		//勝敗ラベルの表示を切り替える
		match.WinLabel .gameObject.SetActive(result == eRESULT.WIN );
		match.LoseLabel.gameObject.SetActive(result == eRESULT.LOSE);

		switch (result)
		{
			case eRESULT.EMPTY: match.Orb.spriteName = SPRITE_NAME_ORB_EMPTY;
				break;
			case eRESULT.WIN  : match.Orb.spriteName = SPRITE_NAME_ORB_WIN;
				break;
			case eRESULT.LOSE : match.Orb.spriteName = SPRITE_NAME_ORB_LOSE;
				break;
		}
	}
	
	/// <summary>
	/// 現在の試合をスポットライトする
	/// </summary>
	/// <param name="matchNum">試合番号</param>
	public void SetCurrent(int matchNum)
	{
		//作成されていないなら使用しない
		if (!m_isCreated)
			return;

		//いったんカーソルを隠しておく
		m_selecterOriginal.Parent.SetActive(false);

		//試合分回す
		for (int i = 0; i < m_matchArray.Length; i++)
		{
			//指定した試合情報を取ってくる
			MatchStruct match = m_matchArray[i];

			//今回の試合を指しているのならカーソルを表示して現在の試合へ移動する
			if (i == matchNum)
			{
				// The cursor is the template object itself, moved in world space; only its x is
				// replaced, so it keeps its own height above the chart.
				m_selecterOriginal.Parent.SetActive(true);
				
				Vector3 pos = m_selecterOriginal.Parent.transform.position;
				pos.x = match.Parent.transform.position.x;
				m_selecterOriginal.Parent.transform.position = pos;
			}

			//現在の試合以降は空にし、それより後の試合は小さく表示する
			if (i >= matchNum)
			{
				// Worked case: with three matches and matchNum 1, the cursor moves to match 1,
				// matches 1 and 2 are reset to EMPTY, and match 2's orb shrinks to 0.32 scale,
				// while match 0 keeps whatever result was set earlier.
				SetMatch(i, eRESULT.EMPTY);
				if(i > matchNum)
				{
					match.Orb.transform.localScale = Vector3.one * 0.32f;
				}
			}
		}
	}

	/// <summary>
	/// Removes the cloned match objects and clears the array, after which SetMatch and SetCurrent
	/// return without effect until Create runs again.
	/// </summary>
	public void Destroy()
	{
		//配列が存在しているならオブジェクトを削除する
		if (m_matchArray != null)
		{
			for (int i = 0; i < m_matchArray.Length; i++)
			{
				// This Destroy call is the Unity Object overload taking the clone, not this
				// method; the null check skips clones already destroyed.
				if (m_matchArray[i].Parent != null)
					Destroy(m_matchArray[i].Parent);
			}
		}

		//配列をnullにして、
		m_matchArray   = null;
		m_isCreated    = false;
	}

	private T FindChildFromName<T>(GameObject parent, string name)
	{
		return parent.transform.Find(name).GetComponent<T>();
	}

	private void Start()
	{
		if (m_isCreateOnStart)
			Create();
	}
}
