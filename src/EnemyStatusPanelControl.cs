/*
 * Drives the opponent's battle status widgets: deck, graveyard, hand and PP counts, the
 * evolution-point pips, and an optional always-visible summary panel. Start records each panel's
 * resting local position in DefaultPosDict, parks the PP and EP panels above their rests and hides
 * them. ShowPpEp and StartPPPanelAnimation later slide them down with iTween, and HideUI slides
 * them back up. SetUp must supply the battle manager before SetEp reaches its pip branch. The
 * three Play...Ep methods wrap their changes in delegates handed to InstantVfx.Create and return
 * the resulting VfxBase.
 */
using System.Collections;
using System.Collections.Generic;
using static Cute.Toolbox;
using UnityEngine;
using Wizard;
using Wizard.Battle.UI;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

public class EnemyStatusPanelControl : MonoBehaviour, IStatusPanelControl
{
	private BattleManagerBase _battleMgr;

	[SerializeField]
	private GameObject StatusPanel;

	[SerializeField]
	private GameObject PPPanel;

	[SerializeField]
	private GameObject StatusPanelAllwaysDisp;

	[SerializeField]
	private UISprite EpPanel;

	[SerializeField]
	private UISprite DeckIconSprite;

	[SerializeField]
	private UILabel DeckLabelAlwaysDisp;

	[SerializeField]
	private UISprite GraveIconSprite;

	[SerializeField]
	private UILabel GraveLabelAlwaysDisp;

	[SerializeField]
	private UILabel DeckLabel;

	[SerializeField]
	private UILabel GraveLabel;

	[SerializeField]
	private UILabel PPLabel;

	[SerializeField]
	private UILabel PPLineLabel;

	[SerializeField]
	private UILabel PPMaxLabel;

	[SerializeField]
	private UILabel EpLabel;

	[SerializeField]
	private UISprite[] EpList;

	[SerializeField]
	private UISprite EpIcon;

	[SerializeField]
	private UILabel HandCountLabel;

	[SerializeField]
	private UILabel HandCountLabelAlwaysDisp;

	[SerializeField]
	private UISprite HandCountIconSpriteAlwaysDisp;

	[SerializeField]
	private UITexture TextureActivity;

	private const float ALWAYS_STATUS_PANEL_SHOW_ANIMATION_OFFSET = 350f;

	private const float ALWAYS_STATUS_PANEL_SHOW_ANIMATION_SECOND = 0.5f;

	/// <summary>
	/// Resting local position of the EP panel; the off-screen spot below adds 350 upward, giving
	/// (265, 350, 0).
	/// </summary>
	private readonly Vector3 EP_PANEL_POSITION = new Vector3(265f, 0f, 0f);

	private const float EP_PANEL_OFFSET = 350f;

	/// <summary>
	/// Height the PP panel is parked above its rest; Start, ChangePPPanelParent,
	/// StartPPPanelAnimation and HideUI use the literal 300 in step with it.
	/// </summary>
	private const float PP_PANEL_OFFSET = 300f;

	private ParticleSystem[] GaugeShiftEfcChild;

	private bool isPlayer;

	/// <summary>
	/// Resting local positions keyed by panel name, filled in Start; every slide targets or offsets
	/// from these entries, so methods that read them must run after Start.
	/// </summary>
	private IDictionary<string, Vector3> DefaultPosDict;

	private const float OFFSET = 0.001f;

	private const float ASPECT_4AND3 = 1.3343334f;

	private const float ASPECT_16AND9 = 1.7787778f;

	private const float ASPECT_16AND10 = 1.6010001f;

	public Vector3 EpPanelOffScreenPosition => EP_PANEL_POSITION + Vector3.up * 350f;

	private void Start()
	{
		SavedataManager.GetString("LANG_SETTING", SystemDefine._languagePref);
		// The PP panel moves under the battle's 3D container, and its rest is then recorded with y
		// pinned to 460 rather than the height it had.
		PPPanel.transform.parent = BattleManagerBase.GetIns().Battle3DContainer.transform;
		DefaultPosDict = new Dictionary<string, Vector3>();
		DefaultPosDict["StatusPanel"] = StatusPanel.transform.localPosition;
		DefaultPosDict["PPPanel"] = new Vector3(PPPanel.transform.localPosition.x, 460f, PPPanel.transform.localPosition.z);
		DefaultPosDict["EpPanel"] = EP_PANEL_POSITION;
		DefaultPosDict["StatusPanelAllwaysDisp"] = StatusPanelAllwaysDisp.transform.localPosition;
		// Counters start at zero so the labels show numbers before the first update.
		SetPp(0, 0);
		SetDeck(0);
		SetGrave(0);
		// Both the PP and EP panels are parked off screen and disabled, so their first appearance
		// always starts from the parked spot.
		PPPanel.transform.localPosition = DefaultPosDict["PPPanel"] + Vector3.up * 300f;
		EpPanel.transform.localPosition = EpPanelOffScreenPosition;
		PPPanel.SetActive(value: false);
		EpPanel.gameObject.SetActive(value: false);
		PPPanel.SetActive(value: false);
		EpPanel.gameObject.SetActive(value: false);
		StatusPanelAllwaysDisp.gameObject.SetActive(value: false);
		// The PP panel is listed separately because after reparenting it no longer sits under this
		// object.
		List<GameObject> atlasTargets = new List<GameObject>();
		atlasTargets.Add(base.gameObject);
		atlasTargets.Add(PPPanel);
		atlasTargets.Add(EpPanel.gameObject);
		UIManager.GetInstance().AttachAtlas(atlasTargets, true);
		UISprite ppSprite = PPPanel.transform.Find("PPIcon/PPSprite").GetComponent<UISprite>();
		ppSprite.width = 50;
		ppSprite.height = 24;
		UIAnchor classInfoAnchor = GetClassInfoAnchor().GetComponent<UIAnchor>();
		classInfoAnchor.uiCamera = UIManager.GetInstance().MyPageUICameraObj.GetComponent<Camera>();
		classInfoAnchor.enabled = true;
		// On iPhone X the top-right anchor gets a fixed horizontal pixel offset; SetUp also sets
		// its relative offset.
		if (UIManager.IsIphoneX)
		{
			UIAnchor anchor = base.transform.Find("AnchorTR").GetComponent<UIAnchor>();
			anchor.uiCamera = UIManager.GetInstance().getCamera();
			anchor.enabled = true;
			anchor.pixelOffset = new Vector2(UIManager.IPHONEX_ENEMY_STATUST_PANEL, anchor.pixelOffset.y);
		}
		NtActivityManager instance = NtActivityManager.GetInstance();
		DataMgr.BattleType m_BattleType = GameMgr.GetIns().GetDataMgr().m_BattleType;
		// The activity texture is shown only in rank battles that have an enemy image name set;
		// otherwise it is hidden.
		if (!string.IsNullOrEmpty(instance.RankBattleEnemyImg) && m_BattleType == DataMgr.BattleType.RankBattle)
		{
			MonoUtils.SetActive(TextureActivity, active: true);
			TextureActivity.mainTexture = ResourcesManager.LoadObject(ResourcesManager.GetAssetTypePath(instance.RankBattleEnemyImg, Cute.ResourcesManager.AssetLoadPathType.NtActivity)) as Texture;
		}
		else
		{
			MonoUtils.SetActive(TextureActivity, active: false);
		}
	}

	/// <summary>
	/// Records position as the PP panel's new rest under parent. If an iTween component is present
	/// the slide-in restarts toward the new rest; otherwise the panel is just parked 300 units
	/// above it, ready for a later StartPPPanelAnimation.
	/// </summary>
	public void ChangePPPanelParent(Transform parent, Vector3 position)
	{
		PPPanel.transform.parent = parent;
		DefaultPosDict["PPPanel"] = position;
		if (PPPanel.GetComponent<iTween>() != null)
		{
			StartPPPanelAnimation();
		}
		else
		{
			PPPanel.transform.localPosition = DefaultPosDict["PPPanel"] + Vector3.up * 300f;
		}
	}

	/// <summary>
	/// Stores the battle manager; SetEp's pip branch reads BattleEnemy from it, so this must run
	/// before that branch is reached.
	/// </summary>
	public void SetUp(BattleManagerBase battleMgr)
	{
		_battleMgr = battleMgr;
		if (UIManager.IsIphoneX)
		{
			UIAnchor anchor = base.transform.Find("AnchorTR").GetComponent<UIAnchor>();
			if (anchor != null)
			{
				anchor.relativeOffset = new Vector2(-0.21f, 0f);
				anchor.enabled = true;
			}
		}
	}

	/// <summary>
	/// Uses the sliding always-visible panel when that option is on; otherwise it only activates
	/// the normal status panel.
	/// </summary>
	public void ShowStatus()
	{
		if (BattlePlayerViewBase.AlwaysShowStatusPanel)
		{
			ShowStatusPanelAlways();
		}
		else
		{
			StatusPanel.SetActive(value: true);
		}
	}

	/// <summary>
	/// Matches the always-visible panel's active state to the option, without animation.
	/// </summary>
	public void ShowStatusPanelOnBattle()
	{
		StatusPanelAllwaysDisp.gameObject.SetActive(BattlePlayerViewBase.AlwaysShowStatusPanel);
	}

	public void ShowStatusPanelAlways()
	{
		if (BattlePlayerViewBase.AlwaysShowStatusPanel)
		{
			StatusPanelAllwaysDisp.gameObject.SetActive(value: true);
			// Starts 350 units above its rest and eases down over half a second.
			Vector3 position = DefaultPosDict["StatusPanelAllwaysDisp"] + Vector3.up * 350f;
			StatusPanelAllwaysDisp.transform.localPosition = position;
			iTween.MoveTo(StatusPanelAllwaysDisp, iTween.Hash("position", DefaultPosDict["StatusPanelAllwaysDisp"], "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
		}
	}

	/// <summary>
	/// Deactivates at once, with no slide-out.
	/// </summary>
	public void HideStatusPanelAlways()
	{
		if (BattlePlayerViewBase.AlwaysShowStatusPanel)
		{
			StatusPanelAllwaysDisp.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// isNotEPMax3 true gives the two-pip layout with the third pip hidden; false gives the
	/// three-pip layout. fixDirection forces the three-pip layout.
	/// </summary>
	public void ShowPpEp(bool isNotEPMax3, bool fixDirection = false)
	{
		if (fixDirection)
		{
			isNotEPMax3 = false;
		}
		if (isNotEPMax3)
		{
			EpIcon.transform.localPosition = new Vector3(-10.5f, -3.6f, 0f);
			EpPanel.spriteName = "battle_evo_base_02";
			EpList[0].spriteName = "battle_icon_evo_off_mini";
			EpList[1].spriteName = "battle_icon_evo_off_mini";
			EpList[2].spriteName = "battle_icon_evo_off_mini";
			EpList[0].transform.localPosition = new Vector3(8.1f, -59.2f, 0f);
			EpList[1].transform.localPosition = new Vector3(26.8f, -59.2f, 0f);
			EpList[2].gameObject.SetActive(value: false);
		}
		else
		{
			EpIcon.transform.localPosition = new Vector3(10f, -3.6f, 0f);
			EpPanel.spriteName = "battle_evo_base_01";
			EpList[0].spriteName = "battle_icon_evo_off_mini";
			EpList[1].spriteName = "battle_icon_evo_off_mini";
			EpList[2].spriteName = "battle_icon_evo_off_mini";
			EpList[0].transform.localPosition = new Vector3(15.1f, -59.2f, 0f);
			EpList[1].transform.localPosition = new Vector3(-3.6f, -59.2f, 0f);
			EpList[2].transform.localPosition = new Vector3(-22.2f, -59.2f, 0f);
			// The three-pip layout mirrors the panel and icon by negating their x scale. Without
			// fixDirection each call flips the current sign, so two calls in a row restore the
			// first facing; with fixDirection the scale becomes minus its absolute value, the same
			// result on every call.
			float panelScaleX = ((!fixDirection) ? (0f - EpPanel.transform.localScale.x) : (0f - Mathf.Abs(EpPanel.transform.localScale.x)));
			EpPanel.transform.localScale = new Vector3(panelScaleX, EpPanel.transform.localScale.y, EpPanel.transform.localScale.z);
			float iconScaleX = ((!fixDirection) ? (0f - EpIcon.transform.localScale.x) : (0f - Mathf.Abs(EpIcon.transform.localScale.x)));
			EpIcon.transform.localScale = new Vector3(iconScaleX, EpIcon.transform.localScale.y, EpIcon.transform.localScale.z);
		}
		// The PP panel slides in at once and the EP panel follows after a 0.1 second delay, both
		// over 0.5 seconds from their parked spots.
		StartPPPanelAnimation();
		EpPanel.transform.localPosition = EpPanelOffScreenPosition;
		iTween.MoveTo(EpPanel.gameObject, iTween.Hash("position", EP_PANEL_POSITION, "time", 0.5f, "delay", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
		EpPanel.gameObject.SetActive(value: true);
	}

	private void StartPPPanelAnimation()
	{
		PPPanel.transform.localPosition = DefaultPosDict["PPPanel"] + Vector3.up * 300f;
		iTween.MoveTo(PPPanel, iTween.Hash("position", DefaultPosDict["PPPanel"], "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
		PPPanel.SetActive(value: true);
	}

	/// <summary>
	/// Slides both panels back to their parked spots without deactivating them.
	/// </summary>
	public void HideUI()
	{
		iTween.MoveTo(PPPanel, iTween.Hash("position", DefaultPosDict["PPPanel"] + Vector3.up * 300f, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
		iTween.MoveTo(EpPanel.gameObject, iTween.Hash("position", EpPanelOffScreenPosition, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
	}

	public void SetDeck(int num)
	{
		DeckLabel.text = num.ToString();
		DeckLabelAlwaysDisp.text = num.ToString();
	}

	public void SetGrave(int num)
	{
		GraveLabel.text = num.ToString();
		GraveLabelAlwaysDisp.text = num.ToString();
	}

	public void SetHandCount(int num)
	{
		HandCountLabelAlwaysDisp.text = num.ToString();
		// Label and icon share one colour chosen from the count by
		// ClassInfomationUIBase.GetHandCardCountColor.
		HandCountIconSpriteAlwaysDisp.color = (HandCountLabelAlwaysDisp.color = ClassInfomationUIBase.GetHandCardCountColor(num));
	}

	public void SetPp(int num, int max)
	{
		PPLabel.text = num.ToString();
		PPMaxLabel.text = max.ToString();
	}

	public void PlayIncreasePpAnimation(int oldPp, int newPp)
	{
	}

	/// <summary>
	/// A positive evo shows that number on the label and returns without touching the pips.
	/// Otherwise the large icon is lit only when the enemy's NowTurnEvol is set and cnt is above
	/// zero, and each active pip with index below cnt is lit: cnt 2 with three active pips gives
	/// on, on, off, and a hidden third pip is skipped.
	/// </summary>
	public void SetEp(int evo, int cnt)
	{
		if (evo > 0)
		{
			EpIcon.spriteName = "battle_icon_evo_off";
			EpLabel.gameObject.SetActive(value: true);
			EpLabel.text = evo.ToString();
			return;
		}
		if (_battleMgr.BattleEnemy.NowTurnEvol)
		{
			EpIcon.spriteName = "battle_icon_evo_on";
			EpLabel.gameObject.SetActive(value: false);
		}
		else
		{
			EpIcon.spriteName = "battle_icon_evo_off";
			EpLabel.gameObject.SetActive(value: false);
		}
		for (int i = 0; i < 3; i++)
		{
			if (EpList[i] != null && EpList[i].gameObject.activeSelf)
			{
				if (i < cnt)
				{
					EpList[i].spriteName = "battle_icon_evo_on_mini";
				}
				else
				{
					EpList[i].spriteName = "battle_icon_evo_off_mini";
				}
			}
		}
		if (cnt <= 0)
		{
			EpIcon.spriteName = "battle_icon_evo_off";
		}
	}

	/// <summary>
	/// Switches to the three-pip layout, shows the third pip again and mirrors the panel and icon
	/// by negating their x scale, all inside the delegate given to InstantVfx.Create.
	/// </summary>
	public VfxBase PlayIncreaseMaxEpAnimation(int oldMaxEp, int newMaxEp)
	{
		return InstantVfx.Create(delegate
		{
			EpPanel.spriteName = "battle_evo_base_01";
			EpIcon.transform.localPosition = new Vector3(10f, -3.6f, 0f);
			EpList[0].transform.localPosition = new Vector3(15.1f, -59.2f, 0f);
			EpList[1].transform.localPosition = new Vector3(-3.6f, -59.2f, 0f);
			EpList[2].transform.localPosition = new Vector3(-22.2f, -59.2f, 0f);
			EpList[2].gameObject.SetActive(value: true);
			EpPanel.transform.localScale = new Vector3(0f - EpPanel.transform.localScale.x, EpPanel.transform.localScale.y, EpPanel.transform.localScale.z);
			EpIcon.transform.localScale = new Vector3(0f - EpIcon.transform.localScale.x, EpIcon.transform.localScale.y, EpIcon.transform.localScale.z);
		});
	}

	/// <summary>
	/// Plays one effect at each newly usable pip, from index oldUsableEpAmount up to one below old
	/// plus gained: old 1 and gained 2 hit pips 1 and 2. The sum must stay within EpList's length.
	/// </summary>
	public VfxBase PlayIncreaseUsableEpAnimation(int oldUsableEpAmount, int amountOfUsableEpGained, int maxEp)
	{
		return InstantVfx.Create(delegate
		{
			for (int k = oldUsableEpAmount; k < oldUsableEpAmount + amountOfUsableEpGained; k++)
			{
				GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_UI_EP_5, EpList[k].transform.position);
			}
		});
	}

	public VfxBase PlayDecreaseUsableEpAnimation(int oldUsableEpAmount, int usedEp)
	{
		return InstantVfx.Create(delegate
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CMN_UI_EP_6);
			// Clamped at zero so using more than is held starts at the first pip: old 3 and used 1
			// hit pip 2 only; old 1 and used 3 hit pip 0. The sound plays once, not per pip.
			int startIndex = Mathf.Max(oldUsableEpAmount - usedEp, 0);
			EffectMgr ins = GameMgr.GetIns().GetEffectMgr();
			for (int j = startIndex; j < oldUsableEpAmount; j++)
			{
				ins.Start(EffectMgr.EffectType.CMN_UI_EP_6, EpList[j].transform.position);
			}
		});
	}

	/// <summary>
	/// Tweens the normal panel and the deck and graveyard labels and icons to the colour over time
	/// seconds; the always-visible, PP and EP panels are left as they are.
	/// </summary>
	public void ChangeColor(Color color, float time)
	{
		TweenColor.Begin(StatusPanel, time, color);
		TweenColor.Begin(DeckLabel.gameObject, time, color);
		TweenColor.Begin(GraveLabel.gameObject, time, color);
		TweenColor.Begin(DeckIconSprite.gameObject, time, color);
		TweenColor.Begin(GraveIconSprite.gameObject, time, color);
	}

	/// <summary>
	/// Looks up the AnchorTR child by name on each call; Start, SetUp and SetAnchorParamByRatio
	/// find the same child.
	/// </summary>
	public Transform GetClassInfoAnchor()
	{
		return base.gameObject.transform.Find("AnchorTR");
	}

	public GameObject GetPPPanel()
	{
		return PPPanel;
	}

	public GameObject GetEPIcon()
	{
		return EpIcon.gameObject;
	}

	/// <summary>
	/// Binds the top-right anchor to the UI camera and enables it.
	/// </summary>
	public void SetAnchorParamByRatio(float aspectRatio)
	{
		UIAnchor anchor = base.transform.Find("AnchorTR").GetComponent<UIAnchor>();
		anchor.uiCamera = UIManager.GetInstance().getCamera();
		anchor.enabled = true;
	}
}
