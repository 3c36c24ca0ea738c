/*
 * Runs the room version of two-pick card selection. The class and skin come from
 * RoomTwoPickUIClass, and the deck and candidate cards come from Data.RoomTwoPickInfo. ConnectTask
 * advances to the next pick: a player first sends the pick and then triggers returnPost. A watcher
 * triggers returnPost directly, or ends selection once FinishDeckCreateForWatch is set. CardLoad
 * loads only card files not already in _loadCardList; OnDestroy releases that list, and
 * _isCardLoad holds back destruction until a running load ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;
using Wizard.Scripts.Network.Data.TaskData.Arena.TwoPick;
using UnityEngine;


namespace Wizard.RoomMatch
{
	public class RoomCardSelect : TwoPickCardSelectBase
	{
		protected override void Awake()
		{
			base.Awake();
			this._loadCardList = new List<string>();
		}

		/// <summary>
		/// Every card asset group loaded by this picker is released, and the list is cleared.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			Cute.Toolbox.ResourcesManager.RemoveAssetGroup(this._loadCardList);
			this._loadCardList.Clear();
			this.RemoveData();
		}

		public bool isWatch { get; set; }

		public RoomTwoPickDeckSelect RoomTwoPickUIClass { get; set; }

		public bool FinishDeckCreateForWatch { get; set; }

		protected override CardBasePrm.ClanType GetSelectedClassId()
		{
			return (CardBasePrm.ClanType)this.RoomTwoPickUIClass.SelectClassId;
		}

		protected override int GetSelectedSkinId()
		{
			return this.RoomTwoPickUIClass.SelectSkinId;
		}

		protected override global::Wizard.Scripts.Network.Data.TableData.Arena.TwoPick.Deck GetDeckInfo()
		{
			return Data.RoomTwoPickInfo.deckData;
		}

		protected override CandidateCardInfo GetCardInfo()
		{
			return Data.RoomTwoPickInfo.candidateCardInfo;
		}

		/// <summary>
		/// Fades the picker to alpha 0 over 0.5 seconds, drops its data and reports that the deck
		/// is complete.
		/// </summary>
		protected override void CardSelectEndAction()
		{
			TweenAlpha.Begin(base.gameObject, 0.5f, 0f);
			this.RemoveData();
			this.RoomTwoPickUIClass.DeckSelectComplete();
		}

		/// <summary>
		/// Without an active connection, the loading indicator is simply closed. The callback
		/// checks this against null because the picker may have been destroyed before the send
		/// finishes.
		/// </summary>
		protected override void ConnectTask(int selectedCardId)
		{
			if (RoomBase.IsConnectControllerActive())
			{
				if (!this.isWatch)
				{
					(RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn).Send2PickSelectCardAPIAfterEmit(selectedCardId, delegate()
					{
						if (this == null)
						{
							return;
						}
						base.gameObject.SendMessage("returnPost");
					});
					return;
				}
				if (!this.FinishDeckCreateForWatch)
				{
					base.gameObject.SendMessage("returnPost");
					return;
				}
				UIManager.GetInstance().closeInSceneCenterLoading(true, false);
				this.CardSelectEndAction();
				return;
			}
			else
			{
				UIManager.GetInstance().closeInSceneCenterLoading(true, false);
			}
		}

		public override void StartDestory()
		{
			// A picker its last pick put away runs no coroutine (nor loads any more): it goes at once.
			if (!base.gameObject.activeInHierarchy)
			{
				UnityEngine.Object.Destroy(base.gameObject);
				return;
			}
			base.StartCoroutine(this.CoroutineCheckToDestroy());
		}

		/// <summary>
		/// Polls once per frame until no load is running, then destroys the object.
		/// </summary>
		private IEnumerator CoroutineCheckToDestroy()
		{
			while (this._isCardLoad)
			{
				yield return null;
			}
			UnityEngine.Object.Destroy(base.gameObject);
			yield break;
		}

		/// <summary>
		/// For example, if the ids map to files [a, b] and a is already loaded, only b is loaded
		/// and then appended to the list. When no new files are found, nothing is loaded. The
		/// loading indicator stays up for the whole call, and the UI card list is filled only when
		/// isUiCardSet is true.
		/// </summary>
		public IEnumerator CardLoad(List<int> inLoadCardIdList, bool isUiCardSet)
		{
			this._isCardLoad = true;
			UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);
			List<string> list = UiCardList.GetLoadFileList(inLoadCardIdList);
			List<string> newFileList = new List<string>();
			for (int i = 0; i < list.Count; i++)
			{
				if (!this._loadCardList.Contains(list[i]))
				{
					newFileList.Add(list[i]);
				}
			}
			if (newFileList.Count > 0)
			{
				yield return base.StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(newFileList, null, true));
				this._loadCardList.AddRange(newFileList);
			}
			if (isUiCardSet)
			{
				this.SetUiCardList();
			}
			this._isCardLoad = false;
			UIManager.GetInstance().closeInSceneCenterLoading(true, false);
			yield break;
		}

		protected List<string> _loadCardList;

		private bool _isCardLoad;
	}
}
