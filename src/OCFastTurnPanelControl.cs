/*
 * Plays the turn-start banner. A turn panel and a ring panel zoom in over a dimmed background, an
 * evolution counter may pop in, and everything zooms back out before the object hides itself.
 * Initialize attaches the atlas, stores the per-side evolution flags and zeroes the panels' alpha.
 * LoadResource must finish before a run reaches the evolution effect, because it creates the
 * effect object that RunUI shows and later destroys. StartUI sets side-specific sprites and
 * colours and restarts RunUI, the coroutine that drives the whole timeline and clears m_IsRunning
 * at its end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cute;
using Wizard;

public class OCFastTurnPanelControl : MonoBehaviour
{
    [SerializeField] UIPanel  TurnPanel;
	[SerializeField] UISprite TurnTitle;
	[SerializeField] UISprite SubTurnTitle;
	[SerializeField] UILabel  SubTurnLabel;
	[SerializeField] UITable  SubEvoTable;
	[SerializeField] UISprite SubEvoTitle;
	[SerializeField] UISprite SubEvoTurn;
	[SerializeField] UILabel  SubEvoLabel;
	[SerializeField] UIPanel  EvoPanel;
	[SerializeField] UISprite EvoText;
	[SerializeField] UIPanel  ArcanePanel;
	[SerializeField] UISprite ArcaneOut;
	[SerializeField] UISprite ArcaneIn;
	[SerializeField] UISprite Bg;

	int   evoCnt;
	bool  isPlayer;
	/// <summary>
	/// isEvoEnableP applies when isPlayer is true and isEvoEnableE otherwise. Each chooses between
	/// the evolution table and the plain sub-title, and gates the evolution effect.
	/// </summary>
	[HideInInspector] public bool isEvoEnableP;
	[HideInInspector] public bool isEvoEnableE;
	GameObject m_effectGameObject;

	private IEnumerator _turnStartSequenceEnumerator;

	public void Initialize(
		bool  isEvoEnableP = true,
		bool  isEvoEnableE = true)
	{
		UIManager.GetInstance().AttachAtlas(this.gameObject, true);
		this.isEvoEnableP  = isEvoEnableP;
		this.isEvoEnableE  = isEvoEnableE;
		TurnPanel.alpha  = 0;
		EvoPanel.alpha   = 0;
		ArcanePanel.alpha= 0;
		Bg.alpha         = 0;

		// The enumerator is only created here, not started, so the first StartUI has one to pass
		// to StopCoroutine.
		_turnStartSequenceEnumerator = RunUI();
	}

	private bool m_IsRunning;
	/// <summary>
	/// True from StartUI until RunUI reaches its last line, so callers can poll it to wait for the
	/// banner to finish.
	/// </summary>
	public bool isRunning()
	{
		return m_IsRunning;
	}

	/// <summary>
	/// Both waits below use a counter that is raised before each async request and lowered by its
	/// completion callback. The coroutine yields one frame at a time until the counter is back to
	/// zero.
	/// </summary>
	public IEnumerator LoadResource()
	{
		ResourcesManager res = Toolbox.ResourcesManager;

		int _lockCnt = 0;
		List<string> assetList = new List<string>();
		assetList.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_oc_cmn_ui_yourturn_3", ResourcesManager.AssetLoadPathType.Effect2D, false));

		_lockCnt++;
		res.StartCoroutine_LoadAssetGroupAsync(assetList, delegate ()
		{
			_lockCnt--;
		}, true);

		while (_lockCnt > 0)
		{
			yield return null;
		}

		// Instantiated only after the first wait, once the asset group has loaded; RunUI later
		// uses this copy.
		m_effectGameObject = GameObject.Instantiate(Toolbox.ResourcesManager.LoadObject(Toolbox.ResourcesManager.GetAssetTypePath("nt_oc_cmn_ui_yourturn_3", ResourcesManager.AssetLoadPathType.Effect2D, true), true, false) as GameObject);

		_lockCnt++;
		// Second wait: the particle shader setup on the new copy reports completion through its
		// callback.
		assetList.AddRange(GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(m_effectGameObject, delegate ()
		{
			_lockCnt--;
		}, false, false));

		while (_lockCnt > 0)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Runs the banner with evolution count 0 and the non-player side, so the evolution effect
	/// plays only if isEvoEnableE is set.
	/// </summary>
	public void PlayTurnEffect()
	{
		StartUI(0, 0, false);
	}
	
	public void StartUI(int turn, int evo, bool isP)
	{
		m_IsRunning = true;
		this.gameObject.SetActive(true);
		TurnPanel.gameObject.SetActive(true);
		ArcanePanel.gameObject.SetActive(true);
		EvoPanel.gameObject.SetActive(true);
		evoCnt = evo;
		isPlayer = isP;

		// The player side uses the arcane_01 ring and a blue label outline; the other side uses
		// arcane_02 and a red one.
		if (isPlayer)
		{
			ArcaneIn.spriteName = "arcane_01_ring";
			ArcaneOut.spriteName = "arcane_01_ring";
			SubTurnLabel.effectColor = new Color(0,0.5f,0.9f,0.5f);
			SubEvoLabel.effectColor  = new Color(0,0.5f,0.9f,0.5f);
			
			// SubEvoTable shows when the evolution flag is enabled; otherwise SubTurnTitle shows
			// instead.
			if (isEvoEnableP)
			{
				SubTurnTitle.gameObject.SetActive(false);
				SubEvoTable.gameObject.SetActive(true);
			}
			else
			{
				SubTurnTitle.gameObject.SetActive(true);
				SubEvoTable.gameObject.SetActive(false);
			}
		}
		else
		{
			ArcaneIn.spriteName = "arcane_02_ring";
			ArcaneOut.spriteName = "arcane_02_ring";
            SubTurnLabel.effectColor = new Color(0.75f,0,0.25f,0.5f);
			SubEvoLabel.effectColor  = new Color(0.75f,0,0.25f,0.5f);
			
			if (isEvoEnableE)
			{
				SubTurnTitle.gameObject.SetActive(false);
				SubEvoTable.gameObject.SetActive(true);
			}
			else
			{
				SubTurnTitle.gameObject.SetActive(true);
				SubEvoTable.gameObject.SetActive(false);
			}
		}

		// After the visibility changes above, sprites are snapped to pixel size and the table is
		// re-laid out. All panels are then zeroed so every run fades in from nothing.
		SnapSprites();
		TurnPanel.alpha = 0;
		EvoPanel.alpha  = 0;
		ArcanePanel.alpha   = 0;
		Bg.alpha        = 0;

		// Stopping the previous enumerator first means a StartUI call mid-sequence cannot leave
		// two runs tweening the same panels.
		StopCoroutine(_turnStartSequenceEnumerator);
		_turnStartSequenceEnumerator = RunUI();
		StartCoroutine(_turnStartSequenceEnumerator);
	}

	/// <summary>
	/// Waits add up to 1.5 s, or 3.1 s when the evolution effect plays: 0.2 + 0.5 + 0.5, plus 1.6
	/// for the effect, plus 0.3.
	/// </summary>
	IEnumerator RunUI()
	{
		TweenAlpha.Begin(Bg.gameObject, 0.2f, 0.5f);

		TweenAlpha.Begin(TurnPanel.gameObject,   0.2f, 1.0f);
		// The turn panel starts at 1% size and the ring at ten times size, so they converge on
		// full size from opposite directions.
		TurnPanel.gameObject.transform.localScale = Vector3.one * 0.01f;
		iTween.ScaleTo(TurnPanel.gameObject, iTween.Hash
		(
			 "scale",   Vector3.one * 0.95f,
			 "time",    0.2f,
			 "islocal",true,
			 "easetype",iTween.EaseType.easeOutQuad
		));
		
		TweenAlpha.Begin(ArcanePanel.gameObject, 0.2f, 1.0f);
		ArcanePanel.gameObject.transform.localScale = Vector3.one * 10f;
		iTween.ScaleTo(ArcanePanel.gameObject, iTween.Hash
		(
			"scale",   Vector3.one * 1.05f,
			"time",    0.2f,
			"islocal", true,
			"easetype",iTween.EaseType.easeOutQuad
		));

		yield return new WaitForSeconds(0.2f);
		// Scales are set to the first tweens' end values before the slow settle, so the settle
		// starts from a known size even if those tweens have not quite landed.
		TurnPanel.gameObject.transform.localScale = Vector3.one * 0.95f;
		iTween.ScaleTo(TurnPanel.gameObject, iTween.Hash
		(
			"scale",   Vector3.one,
			"time",    1.0f,
			"islocal", true,
			"easetype",iTween.EaseType.easeOutQuad
		));

		ArcanePanel.gameObject.transform.localScale = Vector3.one * 1.05f;
		iTween.ScaleTo(ArcanePanel.gameObject, iTween.Hash
		(
			"scale",   Vector3.one,
			"time",    1.0f,
			"islocal", true,
			"easetype",iTween.EaseType.easeOutQuad
		));

		yield return new WaitForSeconds(0.5f);
		// This is the same condition StartUI used to show SubEvoTable, so the counter animates
		// only when that table is visible.
		if((isPlayer && isEvoEnableP) || (!isPlayer && isEvoEnableE))
		{
			SubEvoLabel.gameObject.transform.localScale  = Vector3.one;
			
			if(isPlayer)
			{
				// Suffix _1 is used only when evoCnt is exactly 1; any other count, 0 included,
				// gets _2.
				if(evoCnt == 1)
					SubEvoTurn.spriteName = "text_battle_evo_right_01_1";
				else                                        
					SubEvoTurn.spriteName = "text_battle_evo_right_01_2";
			}
			else
			{
				if(evoCnt == 1)                                            
					SubEvoTurn.spriteName = "text_battle_evo_right_02_1";
				else                                            
					SubEvoTurn.spriteName = "text_battle_evo_right_02_2";
			}
			SnapSprites();
			
			// After a 0.05 s gap the number is written and the label pops from 1.5 to 1. The 0.05
			// + 0.45 s here matches the 0.5 s of the other branch.
			yield return new WaitForSeconds(0.05f);
			SubEvoLabel.text = evoCnt.ToString();
			SubEvoLabel.gameObject.transform.localScale = Vector3.one * 1.5f;
			iTween.ScaleTo(SubEvoLabel.gameObject, iTween.Hash
			(
				"scale",   Vector3.one,
				"time",     0.2f,
				"islocal",  true,
				"easetype", iTween.EaseType.easeOutQuad
			));

            yield return new WaitForSeconds(0.45f);
		}
		else
		{
			yield return new WaitForSeconds(0.5f);
		}

		iTween.ScaleTo(TurnPanel.gameObject, iTween.Hash
		(
			"scale",    Vector3.one * 0.01f,
			"time",     0.4f,
			"islocal",  true,
			"easetype", iTween.EaseType.easeInQuad
		));

		iTween.ScaleTo(ArcanePanel.gameObject, iTween.Hash
		(
			"scale",    Vector3.one * 10f,
			"time",     0.4f,
			"islocal",  true,
			"easetype", iTween.EaseType.easeInExpo
		));

		TweenAlpha.Begin(TurnPanel.gameObject,   0.4f, 0);
        TweenAlpha.Begin(ArcanePanel.gameObject, 0.4f, 0);
		// The evolution effect plays only when the count is 0 and the current side has evolution
		// enabled. It relies on m_effectGameObject having been created by LoadResource.
		if(evoCnt == 0)
		{
			if((isPlayer && isEvoEnableP) || (!isPlayer && isEvoEnableE))
			{
				yield return new WaitForSeconds(0.2f);

				// Reparented under the UI root, with its scale reset so the new parent does not
				// change its size.
				m_effectGameObject.transform.parent = UIManager.GetInstance().UIManagerRoot.transform;
				m_effectGameObject.transform.localScale    = Vector3.one;

				m_effectGameObject.SetActive(true);

				yield return new WaitForSeconds(0.2f);

				EvoPanel.alpha = 1;
				EvoPanel.transform.localScale = Vector3.one * 1.05f;
				iTween.ScaleTo(EvoPanel.gameObject, iTween.Hash
				(
					 "scale",    Vector3.one,
					 "time",     1.5f,
					 "islocal",  true,
					 "easetype", iTween.EaseType.linear
				));
				yield return new WaitForSeconds(1.2f);

				TweenAlpha.Begin(EvoPanel.gameObject, 0.3f, 0);
			}
		}
		
		TweenAlpha.Begin(Bg.gameObject, 0.2f, 0);

		yield return new WaitForSeconds(0.3f);
		// The effect copy is destroyed at the end of each run, whether or not it was shown.
		Destroy(m_effectGameObject);
		this.gameObject.SetActive(false);
		m_IsRunning = false;
	}

	void SnapSprites()
	{
		TurnTitle.MakePixelPerfect();
		SubEvoTitle.MakePixelPerfect();
		SubEvoTurn.MakePixelPerfect();
		SubEvoTable.Reposition();
	}

	public void HideTurnPanel()
	{
		this.gameObject.SetActive(false);
	}
}
