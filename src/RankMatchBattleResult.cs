/*
 * Runs the rank-match part of the battle result screen: rank icon, point gauge, promotion-series
 * orbs and the rank-up, rank-down and tier-up overlays. Init stores rest positions and wires the
 * background button, and ResultSetupEnd moves panels off-screen. GetServerData takes the pre-match
 * rank, writes the server's post-match rank and points into the loaded user rank data, and builds
 * the per-level point list. Value tweens started by SettingAddRankExpTextAnimation and
 * AddRankExpBonus call back each frame to recompute level, progress and gauge from the shared
 * before-points, list and master offset. The Run coroutines end by setting resultState, and a
 * background tap then starts the matching End coroutine, so GetServerData must run before any
 * gauge or overlay animation.
 */
using Cute;
using System;
using System.Collections;
using System.Collections.Generic;
using Wizard;
using Wizard.Net;
using UnityEngine;

/// <summary>
/// Its serialized fields are UI widgets assigned in the scene. The only data it writes is the user
/// rank entry for the current format in Data.Load.data, plus the promotion flag on
/// PlayerStaticData.
/// </summary>
public class RankMatchBattleResult : MonoBehaviour
{
	/// <summary>
	/// Promotion-series flag after the match, read from the loaded user rank data in GetServerData;
	/// false until that call.
	/// </summary>
	public bool IsPromoNow { get; private set; }

	/// <summary>
	/// True when the current format had recorded promotion matches (match_count above zero) before
	/// the server result was applied.
	/// </summary>
	public bool IsPromoPrev { get; private set; }

	/// <summary>
	/// Rank level before the server result; the overlays load icons for this level, the next one
	/// and the previous one from it.
	/// </summary>
	public int BeforeRankLv { get; private set; }

	/// <summary>
	/// Copied from the result reporter in GetServerData and shown in the first wins label.
	/// </summary>
	public int WinCount { get; private set; }

	/// <summary>
	/// Bonus share of the match points, animated on its own by AddRankExpBonus and taken out of
	/// AddRankExp.
	/// </summary>
	public int RankExpBonus { get; private set; }

	/// <summary>
	/// Must run before ResultSetupEnd and RunMatchUI, which read the DefaultPosDict entries stored
	/// here as rest positions for their slide tweens.
	/// </summary>
	public void Init()
	{
		this.TitleFailed.alpha = 0f;
		this._wizardText = Wizard.Data.SystemText;
		// Positions are captured before anything moves the widgets, so every later offset is
		// relative to the layout as placed in the scene.
		this._battleResultNewControl.DefaultPosDict["RankInfo"] = this.RankInfo.transform.localPosition;
		this._battleResultNewControl.DefaultPosDict["TierUpFrontImg"] = this.TierUpFrontImg.transform.localPosition;
		this._battleResultNewControl.DefaultPosDict["PromoTitle"] = this.PromoTitle.transform.localPosition;
		this._battleResultNewControl.DefaultPosDict["PromoRankIcon"] = this.PromoRankIcon.transform.localPosition;
		this._battleResultNewControl.DefaultPosDict["PromoPanel"] = this.PromoPanel.transform.localPosition;
		// Only Format.Rotation selects Common_0154; every other format, PreRotation included, gets
		// Common_0155.
		this._formatLabel.text = (((Format)Wizard.Data.CurrentFormat != Format.Rotation) ? Wizard.Data.SystemText.Get("Common_0155") : Wizard.Data.SystemText.Get("Common_0154"));
		this.DivRankIcon.alpha = 0f;
		this.TierRankIcon.alpha = 0f;
		this.TierUpFrontImg.alpha = 0f;
		this.BlackBg.alpha = 0f;
		// Cleared before adding so that calling Init again does not stack a second click handler.
		this.BgBtn.onClick.Clear();
		this.BgBtn.onClick.Add(new EventDelegate(delegate()
		{
			this.OnClickBgBtn();
		}));
		// The button stays hidden until ResultSetupEnd, so taps cannot reach OnClickBgBtn while
		// the screen is being set up.
		this.BgBtn.gameObject.SetActive(false);
	}

	/// <summary>
	/// Places the promotion title 500 units up, the promotion panel 600 down and the rank block
	/// 2000 left of their rest positions, so later tweens can slide them in. Also makes transparent
	/// the labels that the point animations later fade in.
	/// </summary>
	public void ResultSetupEnd(Wizard.Format format)
	{
		this.PromoTitle.transform.localPosition = this._battleResultNewControl.DefaultPosDict["PromoTitle"] + Vector3.up * 500f;
		this.PromoPanel.transform.localPosition = this._battleResultNewControl.DefaultPosDict["PromoPanel"] + Vector3.down * 600f;
		this.RankInfo.transform.localPosition = this._battleResultNewControl.DefaultPosDict["RankInfo"] + Vector3.left * 2000f;
		this.RankInfo.gameObject.SetActive(true);
		this.BgBtn.gameObject.SetActive(true);
		this.DivPanel.SetActive(false);
		this.RankExpAddLabel.alpha = 0f;
		this.RankExpBonusTitle.alpha = 0f;
		this.RankExpBonusLabel.alpha = 0f;
		this.RankExpBonusInfo.alpha = 0f;
		// Label 0 holds the win count and label 1 its caption; both start transparent.
		this.WinsObj.labels[0].alpha = 0f;
		this.WinsObj.labels[1].alpha = 0f;
		this.BlackBg.alpha = 0f;
		this.PromoRankIcon.alpha = 0f;
		// With grand master available, the top is max rank; otherwise master rank already counts
		// as the top, so from master upward the next-rank labels are hidden.
		bool isBelowTopRank = !PlayerStaticData.IsMaxRank(format);
		if (!UserRank.IsGrandMasterAvailability)
		{
			isBelowTopRank = !PlayerStaticData.IsMasterRank(format);
		}
		this.RankExpNextTitle.text = Wizard.Data.SystemText.Get("Battle_0206");
		this.RankExpBonusTitle.text = Wizard.Data.SystemText.Get("Battle_0208");
		this.WinsObj.labels[1].text = Wizard.Data.SystemText.Get("Battle_0466");
		this.RankExpBonusInfo.text = Wizard.Data.SystemText.Get("Battle_0465");
		this.RankExpTitle.text = Wizard.Data.SystemText.Get((!PlayerStaticData.IsMasterRank(format)) ? "Common_0047" : "Common_0048");
		// The gauge also hides at grand master even below max rank, while the next-rank title and
		// value follow isBelowTopRank alone.
		this.RankGaugeParent.SetActive(isBelowTopRank && !PlayerStaticData.IsGrandMasterRank(format));
		this.RankExpNextTitle.gameObject.SetActive(isBelowTopRank);
		this.RankExpNextLabel.gameObject.SetActive(isBelowTopRank);
	}

	/// <summary>
	/// Order matters: the pre-match rank is read before the cached rank is overwritten with the
	/// server's value, and the before/after comparisons below depend on that. It fills _rankExpList
	/// and _beforeRankExp, which SetRankExp and both gauge tweens read.
	/// </summary>
	public void GetServerData(IBattleResultReporter resultReporter)
	{
		DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
		Vector3 localPosition;
		// Both fields keep the pre-match level before the rank is replaced just below.
		this._rankLvPrev = (this.BeforeRankLv = PlayerStaticData.UserRankCurrentFormat());
		this.IsPromoPrev = (Data.Load.data._userRank[(int)Data.CurrentFormat].user_promotion_match.match_count > 0);
		Data.Load.data._userRank[(int)Data.CurrentFormat].rank = Data.RankMatchFinish.data.user_rank;
		PlayerStaticData.UserPromotionFlag = Data.Load.data._userRank[(int)Data.CurrentFormat].user_promotion_match.is_promotion;
		this.IsPromoNow = PlayerStaticData.UserPromotionFlag;
		// _isRankFix makes GetRankLv return the pre-match level. It is set when a series starts or
		// continues, or when one ends with a loss. It is cleared when a series ends with a win or
		// there was none, so only then can the gauge cross level boundaries. Example: IsPromoPrev
		// true, IsPromoNow false, IsWin true gives false.
		if (!this.IsPromoPrev && this.IsPromoNow)
		{
			this._isRankFix = true;
		}
		else if (this.IsPromoPrev && this.IsPromoNow)
		{
			this._isRankFix = true;
		}
		else if (this.IsPromoPrev && !this.IsPromoNow)
		{
			if (this._battleResultNewControl.IsWin)
			{
				this._isRankFix = false;
			}
			else
			{
				this._isRankFix = true;
			}
		}
		else
		{
			this._isRankFix = false;
		}
		// Rank textures are reloaded only when the server changed the level.
		if (this.BeforeRankLv != PlayerStaticData.UserRankCurrentFormat())
		{
			PlayerStaticData.LoadUserRankTexture(Data.CurrentFormat);
		}
		// AddRankExp is the non-bonus share of RankExp. During a series Max keeps the larger
		// value: RankExp 100 with bonus 20 gives 100, not 80, while bonus -20 gives 120.
		if (this.IsPromoNow)
		{
			this.AddRankExp = Mathf.Max(resultReporter.RankExp - resultReporter.RankExpBonus, resultReporter.RankExp);
		}
		else
		{
			this.AddRankExp = resultReporter.RankExp - resultReporter.RankExpBonus;
		}

		this.WinCount = resultReporter.WinCount;

		this.WinsObj.labels[0].text = this.WinCount.ToString();
		// Repositions the table so its layout follows the new width of the count text.
		this.WinsObj.GetComponent<UITable>().Reposition();
		this.RankExpBonus = resultReporter.RankExpBonus;
		// Set after the reposition, so the caption's y stays at WIN_LABEL_POSITION_Y whatever the
		// table computed.
		localPosition = this.WinsObj.labels[1].transform.localPosition;
		localPosition.y = RankMatchBattleResult.WIN_LABEL_POSITION_Y;
		this.WinsObj.labels[1].transform.localPosition = localPosition;

		// Before-points are read for the high-rank format when the data manager asks to display
		// it, and PreRotation is read as Rotation.
		Wizard.Format format = Data.CurrentFormat;
		if (dataMgr.IsDipslayHighRankFormat())
		{
			format = PlayerStaticData.HighRankFormat();
		}

		if (format == Format.PreRotation)
			format = Format.Rotation;


		// Master points are used at master rank, battle points below it.
		this._beforeRankExp = ((!PlayerStaticData.IsMasterRank(format)) ? PlayerStaticData.UserBattlePoint(format) : PlayerStaticData.UserMasterPoint(format));
		// With grand master available and the player at master but below max rank, this match's
		// RankExp is subtracted from the per-rank battle point value instead.
		if (dataMgr.IsFormatEnableBattleType() && UserRank.IsGrandMasterAvailability && PlayerStaticData.IsMasterRank(format) && !PlayerStaticData.IsMaxRank(format))
		{
			this._beforeRankExp = PlayerStaticData.UserBattlePointEachRankCurrentFormat() - resultReporter.RankExp;
		}

		// Cleared on each call so that a repeat call does not append duplicates. Indexes below 24
		// take necessary_point and later ones take _necessaryMasterPoint. The list stays empty
		// when the format does not enable the battle type, and SetRankExp then returns before
		// indexing it.
		this._rankExpList.Clear();
		if (dataMgr.IsFormatEnableBattleType())
		{
			for (int i = 0; i < Data.Load.data.RankInfoList.Count; i++)
			{
				if (i >= 24)
				{
					this._rankExpList.Add(Data.Load.data.RankInfoList[i]._necessaryMasterPoint);
				}
				else
				{
					this._rankExpList.Add(Data.Load.data.RankInfoList[i].necessary_point);
				}
			}
		}

		// GetRankLv never returns more than this level count.
		this._rankLvMax = this._rankExpList.Count;
		// At master rank the first 24 requirements are summed so master points can sit on the
		// list's cumulative scale; for example, 24 entries of 100 give 2400. The list must then
		// hold at least 24 entries.
		if (dataMgr.IsFormatEnableBattleType() && PlayerStaticData.IsMasterRankCurrentFormat())
		{
			this._cumulativeBattlePointToMaster = 0;
			for (int i = 0; i < 24; i++)
			{
				this._cumulativeBattlePointToMaster += this._rankExpList[i];
			}
			this._rankExp += this._cumulativeBattlePointToMaster;
		}

		// Draws the starting state with nothing added; isLvUpCheck false keeps the level-up effect
		// from firing here.
		this.SetRankExp(0, false);
		// Only ranked battles write the after-points into the cached rank data, and this happens
		// after _beforeRankExp was read and the first frame drawn.
		if (dataMgr.m_BattleType == DataMgr.BattleType.RankBattle)
		{
			if (PlayerStaticData.IsMasterRankCurrentFormat())
			{
				Data.Load.data._userRank[(int)Data.CurrentFormat].master_point = Data.RankMatchFinish.data.after_master_point;
			}
			else
			{
				Data.Load.data._userRank[(int)Data.CurrentFormat].battle_point = Data.RankMatchFinish.data.after_battle_point;
			}
			// The main icon shows the pre-match level; the End coroutines swap it later.
			this.RankIcon.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(Toolbox.ResourcesManager.GetAssetTypePath(this.BeforeRankLv.ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_L, true), true, false);
		}
	}

	/// <summary>
	/// The main icon takes the new level's texture at once, while TierRankIcon spins in from 5%
	/// scale showing the old level. It then switches to the next level with an effect, and the
	/// front image rises 60 units into place. It ends in TIER_UP_END and waits for a background tap
	/// to run EndTierUp.
	/// </summary>
	public IEnumerator RunTierUp()
	{
		this.RankIcon.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(Toolbox.ResourcesManager.GetAssetTypePath(PlayerStaticData.UserRankCurrentFormat().ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_L, true), true, false);
		this.TierRankIcon.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(Toolbox.ResourcesManager.GetAssetTypePath(this.BeforeRankLv.ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_L, true), true, false);
		// When the pre-match level is 25, the gauge and next-rank labels are hidden.
		if (this.BeforeRankLv == 25)
		{
			this.RankGaugeParent.SetActive(false);
			this.RankExpNextTitle.gameObject.SetActive(false);
			this.RankExpNextLabel.gameObject.SetActive(false);
		}
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RANK_UP_MACH_SUCCES_2);
		TweenAlpha.Begin(this.TierRankIcon.gameObject, 0.5f, 1f);
		this.TierRankIcon.transform.localScale = Vector3.one * 0.05f;
		iTween.ScaleTo(this.TierRankIcon.gameObject, iTween.Hash(new object[]
		{
			"scale",
			Vector3.one,
			"time",
			1f,
			"easetype",
			iTween.EaseType.easeInExpo
		}));
		iTween.RotateBy(this.TierRankIcon.gameObject, iTween.Hash(new object[]
		{
			"y",
			360f,
			"time",
			1f,
			"easetype",
			iTween.EaseType.linear
		}));
		// Waits out the one-second scale and spin before swapping the texture.
		yield return new WaitForSeconds(1f);
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_TIERUP_1, Vector3.back, null);
		this.TierRankIcon.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(Toolbox.ResourcesManager.GetAssetTypePath((this.BeforeRankLv + 1).ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_L, true), true, false);
		TweenAlpha.Begin(this.TierUpFrontImg.gameObject, 0.5f, 1f);
		this.TierUpFrontImg.transform.localPosition = this._battleResultNewControl.DefaultPosDict["TierUpFrontImg"] + Vector3.down * 60f;
		iTween.MoveTo(this.TierUpFrontImg.gameObject, iTween.Hash(new object[]
		{
			"position",
			this._battleResultNewControl.DefaultPosDict["TierUpFrontImg"],
			"time",
			0.5f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeOutQuad
		}));
		yield return new WaitForSeconds(1f);
		this.resultState = RankMatchBattleResult.RankMatchResultState.TIER_UP_END;
		yield break;
	}

	/// <summary>
	/// Shows the promotion series: one orb per required match with earlier results filled in, then
	/// animates the current match's orb to a win or a loss and slides the panel back off-screen.
	/// Reads the series length from RankInfoList at BeforeRankLv - 1, so BeforeRankLv must be at
	/// least 1 and PromoOrbList must hold at least that many orbs.
	/// </summary>
	public IEnumerator RunMatchUI()
	{
		this.PromoRankIcon.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(Toolbox.ResourcesManager.GetAssetTypePath((this.BeforeRankLv + 1).ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_L, true), true, false);
		int matchCount = Data.Load.data.RankInfoList[this.BeforeRankLv - 1].match_count;
		for (int i = 0; i < this.PromoOrbList.Length; i++)
		{
			if (i < matchCount)
			{
				this.PromoOrbList[i].gameObject.SetActive(true);
				// Orbs before the current match show their recorded result, with label 1 as the
				// win mark and label 2 as the loss mark. Example: UserPromotionMatchCount 3 fills
				// orbs 0 and 1 and leaves orb 2 for this match.
				if (i < PlayerStaticData.UserPromotionMatchCount - 1)
				{
					if (PlayerStaticData.UserPromotionIsWin(i))
					{
						this.PromoOrbList[i].sprites[0].spriteName = "orb_win";
						this.PromoOrbList[i].labels[1].gameObject.SetActive(true);
						this.PromoOrbList[i].labels[2].gameObject.SetActive(false);
					}
					else
					{
						this.PromoOrbList[i].sprites[0].spriteName = "orb_lose";
						this.PromoOrbList[i].labels[1].gameObject.SetActive(false);
						this.PromoOrbList[i].labels[2].gameObject.SetActive(true);
					}
				}
				else
				{
					// Later orbs, but not the current one, are narrowed to width 38; every
					// unplayed orb starts empty.
					if (i != PlayerStaticData.UserPromotionMatchCount - 1)
					{
						this.PromoOrbList[i].sprites[0].width = 38;
					}
					this.PromoOrbList[i].sprites[0].spriteName = "orb_empty";
					this.PromoOrbList[i].labels[1].gameObject.SetActive(false);
					this.PromoOrbList[i].labels[2].gameObject.SetActive(false);
				}
				// Label 0 shows the 1-based match number.
				this.PromoOrbList[i].labels[0].text = this._wizardText.Get("Battle_0209", new string[]
				{
					(i + 1).ToString()
				});
			}
			else
			{
				this.PromoOrbList[i].gameObject.SetActive(false);
			}
			// Cells split 500 units evenly, so 3 matches give about 166.7 each; this is recomputed
			// on every pass of the loop.
			this.PromoOrbGrid.cellWidth = 500f / (float)matchCount;
			this.PromoOrbGrid.Reposition();
		}
		// The line's right end is anchored to the last visible orb.
		this.PromoOrbLine.rightAnchor.target = this.PromoOrbList[matchCount - 1].transform;
		this.PromoOrbLine.ResetAnchors();
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RANK_UP_MACH_WINDOW_MOVE);
		TweenAlpha.Begin(this.BlackBg.gameObject, 0.5f, 0.5f);
		iTween.MoveTo(this.PromoTitle.gameObject, iTween.Hash(new object[]
		{
			"position",
			this._battleResultNewControl.DefaultPosDict["PromoTitle"],
			"time",
			0.5f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeOutExpo
		}));
		TweenAlpha.Begin(this.PromoRankIcon.gameObject, 0.5f, 1f);
		this.PromoRankIcon.transform.localPosition = this._battleResultNewControl.DefaultPosDict["PromoRankIcon"] + Vector3.down * 40f;
		iTween.MoveTo(this.PromoRankIcon.gameObject, iTween.Hash(new object[]
		{
			"position",
			this._battleResultNewControl.DefaultPosDict["PromoRankIcon"],
			"time",
			0.5f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeOutQuad
		}));
		iTween.MoveTo(this.PromoPanel, iTween.Hash(new object[]
		{
			"position",
			this._battleResultNewControl.DefaultPosDict["PromoPanel"],
			"time",
			0.5f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeOutExpo
		}));
		// Waits for the 0.5 s slide-ins plus a pause before showing the result.
		yield return new WaitForSeconds(1f);
		if (this._battleResultNewControl.IsWin)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RANK_UP_MACH_WIN);
			GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_ORB_1, this.PromoOrbList[PlayerStaticData.UserPromotionMatchCount - 1].sprites[0].transform.position, null);
		}
		else
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RANK_UP_MACH_LOSE);
			GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_ORB_2, this.PromoOrbList[PlayerStaticData.UserPromotionMatchCount - 1].sprites[0].transform.position, null);
		}
		yield return new WaitForSeconds(0.5f);
		// The current orb changes sprite and its mark fades in: the win mark rises from 10 units
		// below, the loss mark drops from 10 above.
		if (this._battleResultNewControl.IsWin)
		{
			this.PromoOrbList[PlayerStaticData.UserPromotionMatchCount - 1].sprites[0].spriteName = "orb_win";
			this.PromoOrbList[PlayerStaticData.UserPromotionMatchCount - 1].labels[1].gameObject.SetActive(true);
			this.PromoOrbList[PlayerStaticData.UserPromotionMatchCount - 1].labels[1].alpha = 0f;
			iTween.MoveFrom(this.PromoOrbList[PlayerStaticData.UserPromotionMatchCount - 1].labels[1].gameObject, iTween.Hash(new object[]
			{
				"y",
				this.PromoOrbList[PlayerStaticData.UserPromotionMatchCount - 1].labels[1].transform.localPosition.y - 10f,
				"time",
				0.5f,
				"islocal",
				true,
				"easetype",
				iTween.EaseType.easeOutQuad
			}));
			TweenAlpha.Begin(this.PromoOrbList[PlayerStaticData.UserPromotionMatchCount - 1].labels[1].gameObject, 0.5f, 1f);
		}
		else
		{
			this.PromoOrbList[PlayerStaticData.UserPromotionMatchCount - 1].sprites[0].spriteName = "orb_lose";
			this.PromoOrbList[PlayerStaticData.UserPromotionMatchCount - 1].labels[2].gameObject.SetActive(true);
			iTween.MoveFrom(this.PromoOrbList[PlayerStaticData.UserPromotionMatchCount - 1].labels[2].gameObject, iTween.Hash(new object[]
			{
				"y",
				this.PromoOrbList[PlayerStaticData.UserPromotionMatchCount - 1].labels[2].transform.localPosition.y + 10f,
				"time",
				0.5f,
				"islocal",
				true,
				"easetype",
				iTween.EaseType.easeOutQuad
			}));
			TweenAlpha.Begin(this.PromoOrbList[PlayerStaticData.UserPromotionMatchCount - 1].labels[2].gameObject, 0.5f, 1f);
		}
		// The title and panel then return to the same off-screen offsets ResultSetupEnd uses, so
		// the series view can open again.
		yield return new WaitForSeconds(1.5f);
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RANK_UP_MACH_WINDOW_MOVE);
		TweenAlpha.Begin(this.BlackBg.gameObject, 0.5f, 0f);
		TweenAlpha.Begin(this.PromoRankIcon.gameObject, 0.5f, 0f);
		iTween.MoveTo(this.PromoTitle.gameObject, iTween.Hash(new object[]
		{
			"position",
			this._battleResultNewControl.DefaultPosDict["PromoTitle"] + Vector3.up * 500f,
			"time",
			0.5f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeInExpo
		}));
		iTween.MoveTo(this.PromoPanel, iTween.Hash(new object[]
		{
			"position",
			this._battleResultNewControl.DefaultPosDict["PromoPanel"] + Vector3.down * 600f,
			"time",
			0.5f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeInExpo
		}));
		yield return new WaitForSeconds(1f);
		yield break;
	}

	/// <summary>
	/// Opens the division panel by growing its background from 1% height and floats the old-level
	/// icon up from y 60 to 80. It then plays the rank-up effect and swaps the icon to the next
	/// level as the rank-up image rises into place. It ends in RANK_UP_END so that a tap starts
	/// EndRankUp.
	/// </summary>
	public IEnumerator RunRankUp()
	{
		this.DivRankIcon.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(Toolbox.ResourcesManager.GetAssetTypePath(this.BeforeRankLv.ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_L, true), true, false);
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RANK_UP_MACH_WINDOW_MOVE);
		this.DivPanel.SetActive(true);
		// Both result images start transparent because the same panel also serves the rank-down
		// sequence.
		this.RankUpImg.alpha = 0f;
		this.RankDownImg.alpha = 0f;
		TweenAlpha.Begin(this.BlackBg.gameObject, 0.5f, 0.5f);
		this.DivPanelBg.transform.localScale = new Vector3(1f, 0.01f, 1f);
		iTween.ScaleTo(this.DivPanelBg.gameObject, iTween.Hash(new object[]
		{
			"y",
			1f,
			"time",
			0.5f,
			"easetype",
			iTween.EaseType.easeInOutExpo
		}));
		yield return new WaitForSeconds(0.2f);
		TweenAlpha.Begin(this.DivRankIcon.gameObject, 0.5f, 1f);
		this.DivRankIcon.transform.localPosition = new Vector3(0f, 60f, -200f);
		iTween.MoveTo(this.DivRankIcon.gameObject, iTween.Hash(new object[]
		{
			"y",
			80f,
			"time",
			0.5f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeOutQuad
		}));
		yield return new WaitForSeconds(0.5f);
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RANK_UP_MACH_SUCCESS);
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_RANKUP_1, this.DivRankIcon.transform.position, null);
		yield return new WaitForSeconds(0.5f);
		this.DivRankIcon.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(Toolbox.ResourcesManager.GetAssetTypePath((this.BeforeRankLv + 1).ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_L, true), true, false);
		TweenAlpha.Begin(this.RankUpImg.gameObject, 0.5f, 1f);
		this.RankUpImg.transform.localPosition = new Vector3(0f, -140f, 0f);
		iTween.MoveTo(this.RankUpImg.gameObject, iTween.Hash(new object[]
		{
			"y",
			-120f,
			"time",
			0.5f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeOutQuad
		}));
		yield return new WaitForSeconds(0.5f);
		this.resultState = RankMatchBattleResult.RankMatchResultState.RANK_UP_END;
		yield break;
	}

	/// <summary>
	/// Resets resultState first so further taps are ignored while the panel closes. The main icon
	/// gets the next level's texture only here and pops from half scale. IsRunUIStop is cleared
	/// last, after the panel is hidden.
	/// </summary>
	private IEnumerator EndRankUp()
	{
		this.resultState = RankMatchBattleResult.RankMatchResultState.NONE;
		GameMgr.GetIns().GetEffectMgr().FadeStop(EffectMgr.EffectType.CMN_RESULT_RANKUP_1);
		TweenAlpha.Begin(this.DivRankIcon.gameObject, 0.5f, 0f);
		TweenAlpha.Begin(this.RankUpImg.gameObject, 0.5f, 0f);
		yield return new WaitForSeconds(0.2f);
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RANK_UP_MACH_WINDOW_MOVE);
		TweenAlpha.Begin(this.BlackBg.gameObject, 0.5f, 0f);
		iTween.ScaleTo(this.DivPanelBg.gameObject, iTween.Hash(new object[]
		{
			"y",
			0.01f,
			"time",
			0.5f,
			"easetype",
			iTween.EaseType.easeInOutExpo
		}));
		yield return new WaitForSeconds(0.5f);
		this.RankIcon.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(Toolbox.ResourcesManager.GetAssetTypePath((this.BeforeRankLv + 1).ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_L, true), true, false);
		this.RankIcon.transform.localScale = Vector3.one * 0.5f;
		iTween.ScaleTo(this.RankIcon.gameObject, iTween.Hash(new object[]
		{
			"scale",
			Vector3.one,
			"time",
			0.5f,
			"easetype",
			iTween.EaseType.easeOutBack
		}));
		this.DivPanel.SetActive(false);
		this.IsRunUIStop = false;
		yield break;
	}

	/// <summary>
	/// Same sequence as RunRankUp with the rank-down sound, effect and image; it lands on the
	/// previous level's icon and ends in RANK_DOWN_END.
	/// </summary>
	public IEnumerator RunRankDown()
	{
		this.DivRankIcon.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(Toolbox.ResourcesManager.GetAssetTypePath(this.BeforeRankLv.ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_L, true), true, false);
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RANK_UP_MACH_WINDOW_MOVE);
		this.DivPanel.SetActive(true);
		this.RankUpImg.alpha = 0f;
		this.RankDownImg.alpha = 0f;
		TweenAlpha.Begin(this.BlackBg.gameObject, 0.5f, 0.5f);
		this.DivPanelBg.transform.localScale = new Vector3(1f, 0.01f, 1f);
		iTween.ScaleTo(this.DivPanelBg.gameObject, iTween.Hash(new object[]
		{
			"y",
			1f,
			"time",
			0.5f,
			"easetype",
			iTween.EaseType.easeInOutExpo
		}));
		yield return new WaitForSeconds(0.2f);
		TweenAlpha.Begin(this.DivRankIcon.gameObject, 0.5f, 1f);
		this.DivRankIcon.transform.localPosition = new Vector3(0f, 60f, -200f);
		iTween.MoveTo(this.DivRankIcon.gameObject, iTween.Hash(new object[]
		{
			"y",
			80f,
			"time",
			0.5f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeOutQuad
		}));
		yield return new WaitForSeconds(0.5f);
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RANK_UP_MACH_RANK_DOWN);
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_RANKDOWN_1, this.DivRankIcon.transform.position, null);
		yield return new WaitForSeconds(0.5f);
		this.DivRankIcon.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(Toolbox.ResourcesManager.GetAssetTypePath((this.BeforeRankLv - 1).ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_L, true), true, false);
		TweenAlpha.Begin(this.RankDownImg.gameObject, 0.5f, 1f);
		// The rank-down image drops from y -100 to -120, the mirror of the rank-up image rising
		// from -140.
		this.RankDownImg.transform.localPosition = new Vector3(0f, -100f, 0f);
		iTween.MoveTo(this.RankDownImg.gameObject, iTween.Hash(new object[]
		{
			"y",
			-120f,
			"time",
			0.5f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeOutQuad
		}));
		yield return new WaitForSeconds(0.5f);
		this.resultState = RankMatchBattleResult.RankMatchResultState.RANK_DOWN_END;
		yield break;
	}

	/// <summary>
	/// Mirrors EndRankUp: stops the rank-down effect and leaves the main icon on the previous
	/// level.
	/// </summary>
	private IEnumerator EndRankDown()
	{
		this.resultState = RankMatchBattleResult.RankMatchResultState.NONE;
		GameMgr.GetIns().GetEffectMgr().FadeStop(EffectMgr.EffectType.CMN_RESULT_RANKDOWN_1);
		TweenAlpha.Begin(this.DivRankIcon.gameObject, 0.5f, 0f);
		TweenAlpha.Begin(this.RankDownImg.gameObject, 0.5f, 0f);
		yield return new WaitForSeconds(0.2f);
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RANK_UP_MACH_WINDOW_MOVE);
		TweenAlpha.Begin(this.BlackBg.gameObject, 0.5f, 0f);
		iTween.ScaleTo(this.DivPanelBg.gameObject, iTween.Hash(new object[]
		{
			"y",
			0.01f,
			"time",
			0.5f,
			"easetype",
			iTween.EaseType.easeInOutExpo
		}));
		yield return new WaitForSeconds(0.5f);
		this.RankIcon.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(Toolbox.ResourcesManager.GetAssetTypePath((this.BeforeRankLv - 1).ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_L, true), true, false);
		this.RankIcon.transform.localScale = Vector3.one * 0.5f;
		iTween.ScaleTo(this.RankIcon.gameObject, iTween.Hash(new object[]
		{
			"scale",
			Vector3.one,
			"time",
			0.5f,
			"easetype",
			iTween.EaseType.easeOutBack
		}));
		this.DivPanel.SetActive(false);
		this.IsRunUIStop = false;
		yield break;
	}

	/// <summary>
	/// Only fades the tier overlay, because RunTierUp already gave the main icon the new texture.
	/// </summary>
	private IEnumerator EndTierUp()
	{
		this.resultState = RankMatchBattleResult.RankMatchResultState.NONE;
		GameMgr.GetIns().GetEffectMgr().FadeStop(EffectMgr.EffectType.CMN_RESULT_TIERUP_1);
		TweenAlpha.Begin(this.TierRankIcon.gameObject, 0.5f, 0f);
		TweenAlpha.Begin(this.TierUpFrontImg.gameObject, 0.5f, 0f);
		yield return new WaitForSeconds(0.5f);
		this.IsRunUIStop = false;
		yield break;
	}

	/// <summary>
	/// The failed title starts 50 units up, reusing the bonus slide distance, and eases down over 3
	/// s. The 0.5 s fade-out that starts at 2.5 s ends with the move, so the coroutine lasts 3 s.
	/// </summary>
	public IEnumerator RunFailed()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RANK_UP_MACH_FAILED);
		TweenAlpha.Begin(this.TitleFailed.gameObject, 0.5f, 1f);
		this.TitleFailed.transform.localPosition = new Vector3(0f, RankMatchBattleResult.RANK_EXP_BONUS_LABEL_MOVE_DISTANCE, 0f);
		iTween.MoveTo(this.TitleFailed.gameObject, iTween.Hash(new object[]
		{
			"y",
			0f,
			"time",
			3f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeOutExpo
		}));
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_FAILED_1, Vector3.back, null);
		yield return new WaitForSeconds(2.5f);
		TweenAlpha.Begin(this.TitleFailed.gameObject, 0.5f, 0f);
		yield return new WaitForSeconds(0.5f);
		yield break;
	}

	/// <summary>
	/// Redraws points, next-level requirement, the added-points label and the gauge for num points
	/// animated so far. GetRankLv must run before GetRankExpNow, which reads the _rankLv it sets.
	/// Returns at once when the format does not enable the battle type, where _rankExpList is
	/// empty.
	/// </summary>
	public void SetRankExp(int num, bool isLvUpCheck)
	{
		if (!GameMgr.GetIns().GetDataMgr().IsFormatEnableBattleType())
		{
			return;
		}
		this._rankExp = this._beforeRankExp + num;
		// Master points are counted from the end of the first 24 levels, so the summed offset puts
		// them on the list's scale.
		if (UserRank.IsGrandMasterAvailability && PlayerStaticData.IsMasterRankCurrentFormat())
		{
			this._rankExp += this._cumulativeBattlePointToMaster;
		}
		this._rankLv = this.GetRankLv(this._rankExp);
		this._nowRankExp = this.GetRankExpNow(this._rankExp);
		this.CorrectGrandMasterRankLvAndExpNow();
		// _rankLv is at least 1, so _rankLv - 1 indexes the current level's requirement. Example:
		// requirement 500 with progress 320 gives 180, and progress past the requirement floors at
		// 0.
		this._nextRankExp = Mathf.Max(0, this._rankExpList[this._rankLv - 1] - this._nowRankExp);
		// At master rank the label shows raw points without the cumulative offset.
		if (PlayerStaticData.IsMasterRankCurrentFormat())
		{
			this.RankExpLabel.text = (this._beforeRankExp + num).ToString();
		}
		else
		{
			this.RankExpLabel.text = this._rankExp.ToString();
		}
		// Shows "-" once the level reaches the RankInfoList count.
		this.RankExpNextLabel.text = ((!this.IsMaxRank(this._rankLv)) ? this._nextRankExp.ToString() : "-");
		// The added label counts down what is still to animate: AddRankExp 30 at num 12 shows +18,
		// and AddRankExp -30 at num -12 shows -18.
		if (this.AddRankExp >= 0)
		{
			this.RankExpAddLabel.text = (((this.AddRankExp - num < 0) ? string.Empty : "+") + (this.AddRankExp - num));
		}
		else
		{
			this.RankExpAddLabel.text = (this.AddRankExp - num).ToString();
		}
		// Fill is progress over requirement, capped at 1; 320 of 500 gives 0.64.
		this.RankGaugeBar.Value = Mathf.Min((float)this._nowRankExp / (float)this._rankExpList[this._rankLv - 1], 1f);
		// Effects fire only during the animation and only above the highest level reached so far,
		// since _rankLvPrev then moves up; each level fires once.
		if (isLvUpCheck && this._rankLv > this._rankLvPrev)
		{
			UnisdkMgr.GetInstance().OnLevelUp();
			this.PlayRankUpGaugeEffect();
			this._rankLvPrev = this._rankLv;
		}
	}


	/// <summary>
	/// True at or beyond the RankInfoList count, which is also _rankExpList's length once
	/// GetServerData filled it.
	/// </summary>
	private bool IsMaxRank(int rank)
	{
		return rank >= Data.Load.data.RankInfoList.Count;
	}

	/// <summary>
	/// Bonus counterpart of SetRankExp. It counts from before-points plus the whole AddRankExp,
	/// adds num bonus points and caps at the reporter's AfterRankExp. The label is written before
	/// the master offset is added, so it shows raw points. The level-up check always runs here.
	/// </summary>
	private void SetRankExpBonus(int num)
	{
		this._rankExp = Mathf.Min(this._beforeRankExp + this.AddRankExp + num, this._battleResultNewControl.resultReporter.AfterRankExp);
		this.RankExpLabel.text = this._rankExp.ToString();
		if (UserRank.IsGrandMasterAvailability && PlayerStaticData.IsMasterRankCurrentFormat())
		{
			this._rankExp += this._cumulativeBattlePointToMaster;
		}
		this._rankLv = this.GetRankLv(this._rankExp);
		this._nowRankExp = this.GetRankExpNow(this._rankExp);
		this.CorrectGrandMasterRankLvAndExpNow();
		this._nextRankExp = Mathf.Max(0, this._rankExpList[this._rankLv - 1] - this._nowRankExp);
		// Uses the format's max-rank check rather than the list-length check that SetRankExp uses.
		this.RankExpNextLabel.text = ((!PlayerStaticData.IsMaxRank(Data.CurrentFormat)) ? this._nextRankExp.ToString() : "-");
		// Counts down like the added label: bonus 20 at num 5 shows +15.
		this.RankExpBonusLabel.text = (((this.RankExpBonus - num < 0) ? string.Empty : "+") + (this.RankExpBonus - num));
		this.RankGaugeBar.Value = Mathf.Min((float)this._nowRankExp / (float)this._rankExpList[this._rankLv - 1], 1f);
		if (this._rankLv > this._rankLvPrev)
		{
			UnisdkMgr.GetInstance().OnLevelUp();
			this.PlayRankUpGaugeEffect();
			this._rankLvPrev = this._rankLv;
		}
	}

	/// <summary>
	/// At grand master it keeps the level from falling below _rankLvPrev during the animation. For
	/// each i from _rankLvPrev down to just above the computed level, it subtracts _rankExpList[i -
	/// 1] from the progress, then restores the level.
	/// </summary>
	private void CorrectGrandMasterRankLvAndExpNow()
	{
		if (UserRank.IsGrandMasterAvailability && PlayerStaticData.IsGrandMasterRankCurrentFormat() && this._rankLv < this._rankLvPrev)
		{
			for (int i = this._rankLvPrev; i > this._rankLv; i--)
			{
				this._nowRankExp -= this._rankExpList[i - 1];
			}
			this._rankLv = this._rankLvPrev;
		}
	}

	/// <summary>
	/// Plays no sound or effect at grand master; otherwise the effect appears at the gauge's start
	/// edge.
	/// </summary>
	private void PlayRankUpGaugeEffect()
	{
		if (PlayerStaticData.IsGrandMasterRankCurrentFormat())
		{
			return;
		}
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_LEVELUP);
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_GAUGE_2, this.RankGaugeBar.GetTransformGaugeStartEdge().position, null);
	}

	/// <summary>
	/// Starts a tween from 0 to AddRankExp over 0.5 s after a 0.5 s delay. iTween reaches
	/// StartRankExp, UpdateRankExp and CompleteRankExp by name on this GameObject, so renaming them
	/// silently stops the callbacks. The label shows the full amount first and then counts down
	/// through UpdateRankExp.
	/// </summary>
	public void SettingAddRankExpTextAnimation()
	{
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"from",
			0,
			"to",
			this.AddRankExp,
			"time",
			0.5f,
			"delay",
			0.5f,
			"onstart",
			"StartRankExp",
			"onupdate",
			"UpdateRankExp",
			"oncomplete",
			"CompleteRankExp",
			"easetype",
			iTween.EaseType.easeOutQuad
		}));
		bool isPlus = this.AddRankExp >= 0;
		this.RankExpAddLabel.text = ((!isPlus) ? string.Empty : "+") + this.AddRankExp;
		// The colour follows the sign, using the plus or minus start colour from
		// BattleResultUIController.
		this.RankExpAddLabel.color = ((!isPlus) ? BattleResultUIController.MINUS_START_COLOR : BattleResultUIController.PLUS_START_COLOR);
		TweenAlpha.Begin(this.RankExpAddLabel.gameObject, 0.3f, 1f);
		iTween.MoveFrom(this.RankExpAddLabel.gameObject, iTween.Hash(new object[]
		{
			"y",
			this.RankExpAddLabel.transform.localPosition.y - 10f,
			"time",
			0.3f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeOutExpo
		}));
	}

	/// <summary>
	/// Reuses the bonus info label to show the protect trigger and setting values from the finish
	/// data. It slides the label in from 50 units left after a 0.1 s delay.
	/// </summary>
	public void RankProtect()
	{
		this.RankExpBonusInfo.text = Wizard.Data.SystemText.Get("Nt_rankprotect_001", new string[]
		{
			Data.RankMatchFinish.data.rank_protect_trigger.ToString(),
			Data.RankMatchFinish.data.rank_protect_setting.ToString()
		});
		TweenAlpha.Begin(this.RankExpBonusInfo.gameObject, 0.3f, 1f).delay = RankMatchBattleResult.RANK_EXP_BONUS_LABEL_DELAY;
		iTween.MoveFrom(this.RankExpBonusInfo.gameObject, iTween.Hash(new object[]
		{
			"x",
			this.RankExpBonusInfo.transform.localPosition.x - RankMatchBattleResult.RANK_EXP_BONUS_LABEL_MOVE_DISTANCE,
			"time",
			RankMatchBattleResult.RANK_EXP_BONUS_LABEL_DURATION,
			"delay",
			RankMatchBattleResult.RANK_EXP_BONUS_LABEL_DELAY,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeOutExpo
		}));
	}

	/// <summary>
	/// Same pattern as the added-points animation, for RankExpBonus, with the ...RankExpBonus
	/// callbacks reached by name. The title slides in at once, and the info label follows after
	/// RANK_EXP_BONUS_LABEL_DELAY.
	/// </summary>
	public void AddRankExpBonus()
	{
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"from",
			0,
			"to",
			this.RankExpBonus,
			"time",
			0.5f,
			"delay",
			0.5f,
			"onstart",
			"StartRankExpBonus",
			"onupdate",
			"UpdateRankExpBonus",
			"oncomplete",
			"CompleteRankExpBonus",
			"easetype",
			iTween.EaseType.easeOutQuad
		}));
		this.RankExpBonusTitle.alpha = 1f;
		this.RankExpBonusLabel.text = (((this.RankExpBonus < 0) ? string.Empty : "+") + this.RankExpBonus);
		this.RankExpBonusLabel.color = BattleResultUIController.PLUS_END_COLOR;
		iTween.MoveFrom(this.RankExpBonusTitle.gameObject, iTween.Hash(new object[]
		{
			"x",
			this.RankExpBonusTitle.transform.localPosition.x - RankMatchBattleResult.RANK_EXP_BONUS_LABEL_MOVE_DISTANCE,
			"time",
			RankMatchBattleResult.RANK_EXP_BONUS_LABEL_DURATION,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeOutExpo
		}));
		TweenAlpha.Begin(this.RankExpBonusInfo.gameObject, 0.3f, 1f).delay = RankMatchBattleResult.RANK_EXP_BONUS_LABEL_DELAY;
		iTween.MoveFrom(this.RankExpBonusInfo.gameObject, iTween.Hash(new object[]
		{
			"x",
			this.RankExpBonusInfo.transform.localPosition.x - RankMatchBattleResult.RANK_EXP_BONUS_LABEL_MOVE_DISTANCE,
			"time",
			RankMatchBattleResult.RANK_EXP_BONUS_LABEL_DURATION,
			"delay",
			RankMatchBattleResult.RANK_EXP_BONUS_LABEL_DELAY,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeOutExpo
		}));
	}

	/// <summary>
	/// Gauge particles run while the tween is active; the Complete callback stops them.
	/// </summary>
	private void StartRankExp()
	{
		this.RankGaugeEfc.gameObject.SetActive(true);
		this.RankGaugeEfc.Play();
	}

	private void StartRankExpBonus()
	{
		this.RankGaugeEfc.gameObject.SetActive(true);
		this.RankGaugeEfc.Play();
	}

	/// <summary>
	/// iTween passes the tweened int; true turns on level-up effects.
	/// </summary>
	private void UpdateRankExp(int num)
	{
		this.SetRankExp(num, true);
	}

	private void UpdateRankExpBonus(int num)
	{
		this.SetRankExpBonus(num);
	}

	/// <summary>
	/// The added label fades after a further 0.5 s.
	/// </summary>
	private void CompleteRankExp()
	{
		this.RankGaugeEfc.Stop();
		TweenAlpha.Begin(this.RankExpAddLabel.gameObject, 0.5f, 0f).delay = 0.5f;
	}

	/// <summary>
	/// Both bonus labels fade together after 0.5 s.
	/// </summary>
	private void CompleteRankExpBonus()
	{
		this.RankGaugeEfc.Stop();
		TweenAlpha.Begin(this.RankExpBonusTitle.gameObject, 0.5f, 0f).delay = 0.5f;
		TweenAlpha.Begin(this.RankExpBonusLabel.gameObject, 0.5f, 0f).delay = 0.5f;
	}

	/// <summary>
	/// Maps a cumulative total to a 1-based level by walking running sums, adding one level for
	/// each sum the total reaches. Example: list 100, 200, 300 and num 250 passes 100 but not 300,
	/// giving 2; num 700 passes all three, giving 4, and the cap at _rankLvMax returns 3. Under
	/// _isRankFix it returns _rankLvPrev instead.
	/// </summary>
	private int GetRankLv(int num)
	{
		int rankLv = 1;
		int cumulativeExp = 0;
		if (this._isRankFix)
		{
			rankLv = this._rankLvPrev;
		}
		else
		{
			for (int i = 0; i < this._rankExpList.Count; i++)
			{
				cumulativeExp += this._rankExpList[i];
				if (num < cumulativeExp)
				{
					break;
				}
				rankLv++;
			}
		}
		return Mathf.Min(rankLv, this._rankLvMax);
	}

	/// <summary>
	/// Progress within the current level. Under _isRankFix it subtracts the requirements of every
	/// level below _rankLv and caps at the current one, so the gauge stays full rather than
	/// overflowing. Otherwise it subtracts requirements in order until the remainder is smaller
	/// than the next one. Example: list 100, 200, 300 and num 550 leaves 250 at level 3.
	/// </summary>
	private int GetRankExpNow(int num)
	{
		int result;
		if (this._isRankFix)
		{
			result = num;
			for (int i = 0; i < this._rankLv - 1; i++)
			{
				result -= this._rankExpList[i];
			}
			result = Mathf.Min(result, this._rankExpList[this._rankLv - 1]);
		}
		else
		{
			result = num;
			for (int j = 0; j < this._rankExpList.Count; j++)
			{
				if (result < this._rankExpList[j])
				{
					break;
				}
				result -= this._rankExpList[j];
			}
		}
		return result;
	}

	/// <summary>
	/// Only the three END states react to a tap; NONE ignores it. Each End coroutine sets NONE
	/// before anything else, so a second tap cannot start it twice.
	/// </summary>
	private void OnClickBgBtn()
	{
		switch (this.resultState)
		{
		case RankMatchBattleResult.RankMatchResultState.RANK_UP_END:
			base.StartCoroutine(this.EndRankUp());
			break;
		case RankMatchBattleResult.RankMatchResultState.RANK_DOWN_END:
			base.StartCoroutine(this.EndRankDown());
			break;
		case RankMatchBattleResult.RankMatchResultState.TIER_UP_END:
			base.StartCoroutine(this.EndTierUp());
			break;
		}
	}

	/// <summary>
	/// Supplies DefaultPosDict rest positions, IsWin and the resultReporter used throughout.
	/// </summary>
	[SerializeField]
	private BattleResultUIController _battleResultNewControl;

	[SerializeField]
	[HeaderAttribute("ランク情報")]
	public GameObject RankInfo;

	[SerializeField]
	protected UITexture RankIcon;

	[SerializeField]
	protected GameObject RankGaugeParent;

	[SerializeField]
	protected Wizard.UIGauge RankGaugeBar;

	[SerializeField]
	public ParticleSystem RankGaugeEfc;

	[SerializeField]
	protected UILabel RankExpTitle;

	[SerializeField]
	protected UILabel RankExpLabel;

	[SerializeField]
	public UILabel RankExpAddLabel;

	[SerializeField]
	protected UILabel RankExpNextTitle;

	[SerializeField]
	protected UILabel RankExpNextLabel;

	[SerializeField]
	public UILabel RankExpBonusTitle;

	[SerializeField]
	public UILabel RankExpBonusLabel;

	[SerializeField]
	public UILabel RankExpBonusInfo;

	[SerializeField]
	public UIButton BgBtn;

	[SerializeField]
	public UISprite TitleFailed;

	/// <summary>
	/// labels[0] holds the win count and labels[1] its caption.
	/// </summary>
	[SerializeField]
	public NguiObjs WinsObj;

	[SerializeField]
	protected UILabel _formatLabel;

	[SerializeField]
	[HeaderAttribute("ランク昇格降格")]
	protected UITexture DivRankIcon;

	[SerializeField]
	protected UITexture TierRankIcon;

	[SerializeField]
	protected UISprite TierUpFrontImg;

	[SerializeField]
	public UISprite BlackBg;

	[SerializeField]
	public GameObject DivPanel;

	[SerializeField]
	protected UISprite DivPanelBg;

	[SerializeField]
	protected UISprite RankUpImg;

	[SerializeField]
	protected UISprite RankDownImg;

	[SerializeField]
	public UISprite PromoTitle;

	[SerializeField]
	public UITexture PromoRankIcon;

	[SerializeField]
	public GameObject PromoPanel;

	[SerializeField]
	protected UIGrid PromoOrbGrid;

	/// <summary>
	/// Each entry uses sprites[0] as the orb and labels 0, 1 and 2 as match number, win mark and
	/// loss mark.
	/// </summary>
	[SerializeField]
	protected NguiObjs[] PromoOrbList;

	[SerializeField]
	protected UISprite PromoOrbLine;

	/// <summary>
	/// The Run coroutines set an END value and the End coroutines reset it to NONE; OnClickBgBtn
	/// branches on it.
	/// </summary>
	protected RankMatchBattleResult.RankMatchResultState resultState;

	/// <summary>
	/// 1-based level the gauge currently draws.
	/// </summary>
	public int _rankLv;

	/// <summary>
	/// Starts as the pre-match level and rises with each level-up during the animation.
	/// </summary>
	private int _rankLvPrev;

	private int _rankLvMax;

	/// <summary>
	/// Cumulative total on the list's scale, including the master offset where it applies.
	/// </summary>
	private int _rankExp;

	private int _nowRankExp;

	private int _nextRankExp;

	/// <summary>
	/// Starting points that the animated num is added to.
	/// </summary>
	private int _beforeRankExp;

	/// <summary>
	/// Non-bonus points from this match; it may be negative, which switches the label sign and
	/// colour.
	/// </summary>
	[NonSerialized]
	public int AddRankExp;

	/// <summary>
	/// Set only at master rank with the battle type enabled, and never reset between calls.
	/// </summary>
	private int _cumulativeBattlePointToMaster;

	private bool _isRankFix;

	/// <summary>
	/// Requirement per level: index i holds level i + 1.
	/// </summary>
	private IList<int> _rankExpList = new List<int>();

	private Wizard.SystemText _wizardText;

	/// <summary>
	/// Local y the win caption is pinned to.
	/// </summary>
	private const float WIN_LABEL_POSITION_Y = -11f;

	/// <summary>
	/// Cleared by each End coroutine when its closing animation finishes.
	/// </summary>
	[NonSerialized]
	public bool IsRunUIStop;

	private const float RANK_EXP_BONUS_LABEL_DURATION = 0.5f;

	private const float RANK_EXP_BONUS_LABEL_DELAY = 0.1f;

	/// <summary>
	/// Slide offset in local units, also used as the failed title's starting height.
	/// </summary>
	private const float RANK_EXP_BONUS_LABEL_MOVE_DISTANCE = 50f;

	/// <summary>
	/// NONE means no overlay is waiting for a tap.
	/// </summary>
	protected enum RankMatchResultState
	{
		NONE,
		RANK_UP_END,
		RANK_DOWN_END,
		TIER_UP_END
	}
}
