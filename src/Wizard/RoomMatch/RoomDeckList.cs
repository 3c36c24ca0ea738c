/*
 * Fetches the deck lists a player may pick from on entering a room, and looks decks up by ID
 * afterwards. SetupDeckList picks one source from the connection state: convention info, the
 * gathering deck list, the Format.Hof or Format.Windfall APIs, or a DeckInfoTask for any other
 * format. Each source fills DisplayDeckListParamData. Watchers and TwoPick rooms leave it as a
 * new, unfilled instance. GetDeckByDeckId reads whichever lists were filled, so it depends on
 * SetupDeckList having finished.
 */
using Cute;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Wizard.RoomMatch
{
    public class RoomDeckList
    {
        public DisplayDeckListParamData DisplayDeckListParamData { get; private set; }

        /// <summary>
        /// Set true by the DeckInfoTask path, and by a gathering whose rule is not IsEntryDeckOnly;
        /// the convention, Format.Hof and Format.Windfall paths set it false.
        /// </summary>
        public bool EnableFirstViewLastUseDeck { get; private set; }

        /// <summary>
        /// Set when the gathering deck list request reports any Cute error, including the skipped
        /// code 5304.
        /// </summary>
        public bool _isRecoveryGatheringDeckListGetError { get; private set; }

        public List<DeckData> HoFDeckList { get; private set; }
        public List<DeckData> WindFallDeckList { get; private set; }

        public ConventionDeckList ConventionDeckList { get; private set; }

        private RoomConnectController ConnectController { get { return RoomBase.ConnectController; } }

        /// <summary>
        /// The lookup order matters. A convention room indexes ConventionDeckList.DeckList
        /// directly. Otherwise a non-null HoFDeckList or WindFallDeckList answers alone and returns
        /// null on a miss, without falling through. Only after that are the format list, trial
        /// decks and default decks searched in turn.
        /// </summary>
        public DeckData GetDeckByDeckId(RoomBase parent, int deckId)
        {
            if (parent.IsConvention)
            {
                return ConventionDeckList.DeckList[deckId]; 
            }
            if (HoFDeckList != null)
            {
                return HoFDeckList.Find(deck => deck.GetDeckID() == deckId);
            }
            if (WindFallDeckList != null)
            {
                return WindFallDeckList.Find(deck => deck.GetDeckID() == deckId);
            }

            DeckData selectDeck = DisplayDeckListParamData.GetDeckListByFormat(
                parent.BattleParameterInstance.DeckFormat).FirstOrDefault(deck => deck.GetDeckID() == deckId);

            if (selectDeck == null)
            {
                // トライアルデッキからの取得
                selectDeck = DisplayDeckListParamData.GetDeckListByAttribute(DeckAttributeType.TrialDeck)
                    .FirstOrDefault(deck => deck.GetDeckID() == deckId);
            }
            if (selectDeck == null)
            {
                // プレマ用デッキ・チュートリアル用デッキからの取得
                selectDeck = DisplayDeckListParamData.GetDeckListByAttribute(DeckAttributeType.DefaultDeck)
                                    .FirstOrDefault(deckData => deckData.GetDeckID() == deckId);
            }

            return selectDeck;
        }

        public IEnumerator SetupDeckList(RoomBase parent, GatheringGetSelfInfoTask gatheringGetSelfInfoTask)
        {
            DisplayDeckListParamData = new DisplayDeckListParamData();
            if (ConnectController.ConventionInfo != null)
            {
                yield return parent.StartCoroutine(SetupConventionDeckList(parent));
                EnableFirstViewLastUseDeck = false;
            }
            else if (ConnectController.IsGathering)
            {
                yield return parent.StartCoroutine(SetupGatheringDeckList(parent, gatheringGetSelfInfoTask));
            }
            else
            {
                // TwoPickのみ独立したデッキ一覧を保持するのでここはスルー
                if (parent.OwnRole != RoomConnectController.PositionMode.WATCHER && !ConnectController.IsTwoPick)
                {
                    // Format.Hof and Format.Windfall each fetch their own list through the
                    // own-player controller's ConnectAPI, then poll a flag until the callback
                    // fires. If OwnCtrl is not a PlayerControllerForOwn, nothing is fetched.
                    if (ConnectController.BattleParameterInstance.DeckFormat == Format.Hof)
                    {
                        var ownCtrl = ConnectController.OwnCtrl as PlayerControllerForOwn;
                        if (ownCtrl != null)
                        {
                            var task = new OpenRoomGetHoFDeck();
                            bool finish = false;
                            ownCtrl.ConnectAPI(task, () => finish = true);
                            while (!finish)
                            {
                                yield return null;
                            }

                            HoFDeckList = task.DeckList;
                            DisplayDeckListParamData.AddDeckList(HoFDeckList);
                            EnableFirstViewLastUseDeck = false;
                        }
                    }
                    else if (ConnectController.BattleParameterInstance.DeckFormat == Format.Windfall)
                    {
                        var ownCtrl = ConnectController.OwnCtrl as PlayerControllerForOwn;

                        if (ownCtrl != null)
                        {
                            OpenRoomGetWindFallDeck task = new OpenRoomGetWindFallDeck();
                            bool finish = false;
                            ownCtrl.ConnectAPI(task, () => finish = true);
                            while (!finish)
                            {
                                yield return null;
                            }

                            WindFallDeckList = task.DeckList;
                            DisplayDeckListParamData.AddDeckList(WindFallDeckList);
                            EnableFirstViewLastUseDeck = false;
                        }
                    }
                    else
                    {
                        DeckInfoTask task = new DeckInfoTask();
                        task.SetParameter(ConnectController.BattleParameterInstance.DeckFormat);
                        // The callback replaces DisplayDeckListParamData entirely. After Connect
                        // returns, the coroutine still waits until the task reports success.
                        yield return parent.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (result)=>
                        {
                            DisplayDeckListParamData = task.DisplayDeckListParamData;
                        }, null, null, true));

                        while (!task.IsResultSuccess)
                        {
                            yield return null;
                        }
                        EnableFirstViewLastUseDeck = true;
                    }
                }
            }
        }

        private IEnumerator SetupConventionDeckList(RoomBase parent)
        {
            if (parent.OwnRole == RoomConnectController.PositionMode.WATCHER)
            {
                yield break;
            }

            bool deckListReceiveSuccess = false;

            // Only the success callback sets the wait flag; the Cute error callback switches off
            // Convention.Offline.IsConventionMode.
            Action<NetworkTask.ResultCode> resultFunc = resultCode =>
            {
                deckListReceiveSuccess = true;
            };

            Action<NetworkTask.ResultCode> errFunc = errorCode =>
            {
            };

            Action<int> cuteErrFunc = errorCode =>
            {
                Convention.Offline.IsConventionMode = false;
            };

            var task = new DeckConventionInfoTask();
            task.SetParameter(0, ConnectController.ConventionInfo);

            yield return parent.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, resultFunc, errFunc, cuteErrFunc, true));

            while (!deckListReceiveSuccess)
            {
                yield return null;
            }

            // The display list receives the values of task.DeckList.DeckList, while the whole
            // object is kept for GetDeckByDeckId to index.
            DisplayDeckListParamData.AddDeckList(task.DeckList.DeckList.Values.ToList());
            ConventionDeckList = task.DeckList;
        }

        private IEnumerator SetupGatheringDeckList(RoomBase parent, GatheringGetSelfInfoTask gatheringGetSelfInfoTask)
	    {
            if (parent.OwnRole == RoomConnectController.PositionMode.WATCHER)
            {
                yield break;
            }

            var task = new GatheringDeckListTask();
            // Result code 5304 is left out of Cute's own result check. When it arrives as a Cute
            // error, isThrough ends the wait below without a deck list.
            task.AddSkipCuteCheckResultCode(5304);
            bool isSuccess = false;
            bool isThrough = false;
		
            yield return parent.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (code) =>
            {
                DisplayDeckListParamData = task.DisplayDeckListParamData;
                isSuccess = true;
                // Preselecting the last used deck is allowed only when the rule's IsEntryDeckOnly
                // is false.
                EnableFirstViewLastUseDeck = !gatheringGetSelfInfoTask.Info.Rule.IsEntryDeckOnly;
            }, null, cuteErrFunc: (code) =>
            {
                _isRecoveryGatheringDeckListGetError = true;
                if (code == 5304)
                {
                    isThrough = true;
                }
            }, isLockNetworkState: false));
		
            // Only success or code 5304 ends this loop.
            while (!isSuccess && !isThrough)
            {
                yield return null;
            }
	    }
    }
}
