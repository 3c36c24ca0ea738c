/*
 * Shared base for player panels that show several decks at once. CreateDeckButton must run first:
 * it clones one template deck display into a vertical column of buttons, hides the template, and
 * stores the buttons in _deckButtonList, which every other method reads. SetupDeck then fills the
 * buttons from a deck list of exactly the same length. The remaining methods toggle selection
 * frames, win marks, the overall winner mark and clickability on those buttons, or read back the
 * selected deck and the deck list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard.RoomMatch
{
    public class RoomMultiDeckPlayerDisplayBase : RoomPlayerDisplayBase
    {
        /// <summary>
        /// Vertical step between the cloned deck buttons.
        /// </summary>
        private static readonly Vector3 DECK_DISPLAY_OFFSET = new Vector3(0, -125.0f);

        [SerializeField] private GameObject _deckSelectRoot;
        [SerializeField] private GameObject _deckNotSelectRoot;
        [SerializeField] private RoomDeckDisplay _deckDisplayOriginal; //複数に複製してデッキを表示する
        [SerializeField] private GameObject _winner;

        protected List<RoomDeckDisplay> _deckButtonList;

        protected virtual void Start()
        {
            // The selected-deck view starts hidden until SetDeckSelectedDisplay turns it on.
            if (_deckSelectRoot != null) _deckSelectRoot.SetActive(false);
        }

        #region 初期化
        protected void CreateDeckButton(int count, Action<int> onClickSelectedDeck, Action onClickDeckSelectButton, RoomBase ui)
        {
            _deckButtonList = new List<RoomDeckDisplay>();

            Vector3 deckLocalPos = _deckDisplayOriginal.transform.localPosition;
            GameObject parent = _deckDisplayOriginal.transform.parent.gameObject;

            for (int i = 0; i < count; i++)
            {
                // Each clone is added as a child of the template's parent, so it shares the
                // template's layout container.
                var deck = NGUITools.AddChild(parent, _deckDisplayOriginal.gameObject).GetComponent<RoomDeckDisplay>();
                deck.transform.localPosition = deckLocalPos;
                deck.gameObject.name = "Deck" + (i + 1);
                deck.OnDeckSelect = onClickSelectedDeck; //デッキ決定のHandlerを注入
                deck.OnDeckChangeButton = onClickDeckSelectButton; //マッチングが始まった場合に、「デッキを選び直す」ボタンとして機能
                deck.SetDeckIndexLabel(i + 1); //デッキ1, デッキ2
                deck.SetEmpty();

				// Each clone sits 125 units below the previous one. For example, with three decks
				// the third is at the template's y minus 250.
				deckLocalPos += DECK_DISPLAY_OFFSET;
                deck.Initialize(ui, i);
				_deckButtonList.Add(deck);
            }
            _deckDisplayOriginal.gameObject.SetActive(false); //複製元は非表示に戻す
		}
        #endregion

        /// <summary>
        /// 上書き
        /// </summary>
        /// <param name="player"></param>
        public override void SetInviteDisplay(Player player)
        {
            base.SetInviteDisplay(player);
            SetDeckSelectedDisplay(false);
        }

        protected void SetDeckSelectedDisplay(bool isSelected)
        {
            // The two roots are mutually exclusive: one is active and the other inactive.
            if (_deckSelectRoot != null) _deckSelectRoot.SetActive(isSelected);
            if (_deckNotSelectRoot != null) _deckNotSelectRoot.SetActive(!isSelected);

            //子要素へ命令する場合、例：選択したデッキの表示（カーソルが来たように見せる）などはこのメソッドの後で子に命令すべき
        }

        public void SetSelectDeck(DeckData deck)
        {
            for (int i = 0; i < _deckButtonList.Count; i++)
            {
                var displayObject = _deckButtonList[i];
                // The frame is shown only on slots whose deck ID matches, and every other slot's
                // frame is turned off.
                displayObject.SetDeckSelectFrameVisible(displayObject.DeckData.GetDeckID() == deck.GetDeckID());
            }
        }

        protected DeckData ChoiceDefaultDeck()
        {
            // Frames and returns the first enabled slot in list order. Returns null if banned or
            // won slots leave none enabled.
            foreach (var deckButton in _deckButtonList)
            {
                if (deckButton.BattleDeckSelectEnable)
                {
                    SetSelectDeck(deckButton.DeckData);
                    return deckButton.DeckData;
                }
            }
            return null;
        }

        /// <summary>
        /// 個別のWinマークではなく、全勝したか！というWinマーク
        /// </summary>
        /// <param name="visible"></param>
        protected void SetWinnerMarkVisible(bool visible)
        {
            _winner.SetActive(visible);
        }

        #region API:ラウンド終了時用
        /// <summary>
        /// 選択枠をすべて非表示にする
        /// </summary>
        public void HideSelectFrame()
        {
            foreach (var component in _deckButtonList)
            {
                component.SetDeckSelectFrameVisible(false);
            }
        }

        /// <summary>
        /// 勝ち越し報告をすべて0に戻す
        /// </summary>
        protected virtual void ClearWinDisplay()
        {
            if (_winner != null) _winner.SetActive(false);
            if (_deckButtonList != null)
            {
                foreach (var component in _deckButtonList)
                {
                    component.ClearWin();
                }
            }
        }

        protected void UpdateWinClass(List<int> winClassList)
        {
            foreach (var deckButton in _deckButtonList)
            {
                var deck = deckButton.DeckData;
                // Matching is by class ID, so every deck of a class that has already won is marked
                // and locked.
                if (winClassList.Contains(deck.GetDeckClassID()))
                {
                    deckButton.WinVisible = true;

                    //クリックできないようにしてしまう（ボタンが緑緑のままになってしまうため）
                    deckButton.BattleDeckSelectEnable = false;
                    deckButton.ButtonColliderEnable = false;
                }
                else
                {
                    deckButton.WinVisible = false;
                }
            }
        }
        #endregion

        /// <summary>
        /// 選択枠が表示されているデッキを返す
        /// </summary>
        public DeckData GetSelectedDeck()
        {
            foreach (var unit in _deckButtonList)
            {
                // The first slot with a visible frame is returned, or null if none is framed.
                if (unit.IsSelectFrameVisible)
                    return unit.DeckData;
            }
            return null;
        }

        public void SetAllButtonColliderEnable(bool enable)
        {
            foreach (var button in _deckButtonList)
            {
                button.ButtonColliderEnable = enable;
            }
        }

        public override List<string> GetResourcePathList(Player player)
        {
            var pathList = base.GetResourcePathList(player); //UIPlayerDisplayにさらに追加していく
            // Invalid players, and players without a deck list, add no deck textures.
            if (!player.IsValid || player.DeckList == null)
                return pathList;

            foreach (var deck in player.DeckList)
            {
                // The second argument tells the texture lookup whether the deck belongs to the
                // local side.
                pathList.AddRange(RoomDeckDisplay.GetDeckTexturePath(deck, !IsEnemy));
            }
            return pathList;
        }

        /// <summary>
        /// 表示しているデッキのリストを返す
        /// </summary>
        /// <returns></returns>
        public List<DeckData> GetDeckList()
        {
            List<DeckData> deckList = new List<DeckData>();
            foreach (var deckButton in _deckButtonList)
            {
                deckList.Add(deckButton.DeckData);
            }
            return deckList;
        }

        /// <summary>
        /// デッキリストを設定する
        /// </summary>
        /// <param name="deckList"></param>
        protected virtual void SetupDeck(List<DeckData> deckList)
        {
            // A count mismatch logs an error and returns, leaving every button as it was.
            if (deckList.Count != _deckButtonList.Count)
            {
                Debug.LogError($"エラー！ 引数のdeckList.Count={deckList.Count}, 想定している数={_deckButtonList.Count}");
                return;
            }

            //デッキの表示物にデータをセット
            for (int i = 0; i < _deckButtonList.Count; i++)
            {
                // Re-enabling each slot here undoes locks from earlier ban or win marks, so those
                // marks must be applied after SetupDeck.
                _deckButtonList[i].BattleDeckSelectEnable = true; //初期状態にして空の状態にすることで、クリックした際に通知を受け取らない
                _deckButtonList[i].ButtonColliderEnable = true;
                var deck = deckList[i];
                _deckButtonList[i].SetupWithoutLoad(deck, !IsEnemy); //デッキ書き込み
                _deckButtonList[i].IsLocalPlayersDeck = !IsEnemy; //一度も対戦せずに確定状態になったときに、IsLocalPlayersDeckがtrueにならないケースがあったため
                // The deck view button appears only when the deck has at least one card ID.
                _deckButtonList[i].DeckViewButtonVisible = deck.GetCardIdList() != null && deck.GetCardIdList().Count > 0; //カードリストがあれば表示
            }
        }
    }
}
