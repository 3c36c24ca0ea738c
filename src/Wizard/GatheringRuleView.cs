/*
 * Fills a set of labels and the owner's plate from one gathering's data, and is used inside
 * several dialogs. SetGatheringInfo writes the rule text through SetRule, then each optional
 * label. It then starts loading those of the owner's assets that this view has not loaded yet. The
 * owner plate is initialized only after that load. Loaded paths are recorded so OnDestroy can
 * release them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.RoomMatch;

namespace Wizard
{
	public class GatheringRuleView : MonoBehaviour
	{
		[SerializeField]
		private UILabel _baseType;

		[SerializeField]
		private UILabel _baseRule;

		[SerializeField]
		private UILabel _memberCount;

		[SerializeField]
		private UILabel _ownerName;

		[SerializeField]
		private UILabel _ownerIsEntryBattle;

		[SerializeField]
		private UILabel _ownerWatchBattle;

		[SerializeField]
		private UILabel _timeTitle;

		[SerializeField]
		private UILabel _startTime;

		[SerializeField]
		private UILabel _endTime;

		[SerializeField]
		private UILabel _battlePeriodLabel;

		[SerializeField]
		private UILabel _battlePeriodLabelSingleLine;

		[SerializeField]
		private UILabel _isDeckEntryLabel;

		[SerializeField]
		private GameObject _isDeckEntryRoot;

		[SerializeField]
		private UILabel _id;

		[SerializeField]
		private UserPlateBase _ownerPlate;

		/// <summary>
		/// Owner asset paths loaded by this view. It is filled in the load callback and released in
		/// OnDestroy.
		/// </summary>
		private List<string> _loadResourcePath = new List<string>();

		public void SetGatheringInfo(GatheringInfo info)
		{
			SystemText systemText = Data.SystemText;
			this.SetRule(info.Rule, info.CurrentMemberCount);
			// Each label here is null-checked, so a prefab may leave it unassigned. Only _baseRule
			// and _memberCount, written in SetRule without a check, must be set.
			if (this._baseType != null)
			{
				this._baseType.text = GatheringUtility.GetGatheringTypeString(info);
			}
			if (this._id != null)
			{
				this._id.text = info.Id;
			}
			if (this._ownerName != null)
			{
				this._ownerName.text = info.OwnerInfo.Name;
			}
			if (this._timeTitle != null)
			{
				this._timeTitle.text = (info.Rule.IsTournament ? systemText.Get("Gathering_0009") : systemText.Get("Gathering_0012"));
			}
			if (this._startTime != null)
			{
				this._startTime.text = info.BattleStartTime;
			}
			if (this._endTime != null)
			{
				this._endTime.text = info.FinishTime;
			}
			// Battle period labels are written only for non-tournament gatherings; for tournaments
			// they keep their previous text.
			if (this._battlePeriodLabel != null && !info.Rule.IsTournament)
			{
				this._battlePeriodLabel.text = systemText.Get("Gathering_Information_0005", new string[]
				{
					info.BattleStartTime,
					info.FinishTime
				});
			}
			if (this._battlePeriodLabelSingleLine != null && !info.Rule.IsTournament)
			{
				this._battlePeriodLabelSingleLine.text = systemText.Get("Gathering_Information_0014", new string[]
				{
					info.BattleStartTime,
					info.FinishTime
				});
			}
			if (this._ownerWatchBattle != null)
			{
				// A watch setting outside these three cases leaves the label unchanged.
				switch (info.Rule.WatchSetting)
				{
				case GatheringRule.eWatchSetting.ALL_MEMBER:
					this._ownerWatchBattle.text = systemText.Get("Gathering_0016");
					break;
				case GatheringRule.eWatchSetting.OWNER_ONLY:
					this._ownerWatchBattle.text = systemText.Get("Gathering_0015");
					break;
				case GatheringRule.eWatchSetting.NONE:
					this._ownerWatchBattle.text = systemText.Get("Gathering_0017");
					break;
				}
			}
			// Only paths not already in _loadResourcePath are requested; for example, owner paths
			// [a, b] with a already loaded give [b].
			List<string> loadResourceList = info.OwnerInfo.GetUserAssetPathList().Except(this._loadResourcePath).ToList<string>();
			// The coroutine runs on UIManager, so deactivating this view's object does not stop
			// it.
			UIManager.GetInstance().StartCoroutine(this.LoadResource(info, loadResourceList));
		}

		private void OnDestroy()
		{
			Cute.Toolbox.ResourcesManager.RemoveAssetGroup(this._loadResourcePath);
			this._loadResourcePath.Clear();
		}

		private IEnumerator LoadResource(GatheringInfo info, List<string> loadResourceList)
		{
			// The callback appends this batch to _loadResourcePath. The owner plate is set up only
			// after the load coroutine has finished.
			yield return UIManager.GetInstance().StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(loadResourceList, delegate
			{
				this._loadResourcePath.AddRange(loadResourceList);
			}, true));
			if (this._ownerPlate != null)
			{
				this._ownerPlate.InitializeSimplePlate(info.OwnerInfo);
			}
			yield break;
		}

		private void SetRule(GatheringRule rule, int memberCount)
		{
			SystemText systemText = Data.SystemText;
			// Two spaces separate the win-type text from the deck format name.
			this._baseRule.text = RoomRuleSetting.GetWinTypeString(rule.BattleParameterInstance.Rule) + "  " + FormatBehaviorManager.GetFormatName(rule.BattleParameterInstance.DeckFormat);
			// The template receives the current member count first and the cap second, for example
			// "3" and "64".
			this._memberCount.text = systemText.Get("Gathering_Information_0003", new string[]
			{
				memberCount.ToString(),
				rule.MaxMember.ToString()
			});
			if (this._ownerIsEntryBattle != null)
			{
				this._ownerIsEntryBattle.text = (rule.IsOwnerEntryBattle ? systemText.Get("Gathering_Information_0008") : systemText.Get("Gathering_Information_0009"));
			}
			if (this._isDeckEntryRoot != null)
			{
				// The deck-entry row is hidden for tournaments, although its label below is still
				// written.
				this._isDeckEntryRoot.SetActive(!rule.IsTournament);
			}
			if (this._isDeckEntryLabel != null)
			{
				this._isDeckEntryLabel.text = (rule.IsEntryDeckOnly ? systemText.Get("Gathering_Information_0022") : systemText.Get("Gathering_Information_0023"));
			}
		}
	}
}
