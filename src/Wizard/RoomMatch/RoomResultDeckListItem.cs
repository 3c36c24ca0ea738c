/*
 * Fills one row of the two-pick deck result list with a 1-based number, class icon and name,
 * opponent class, a win or lose marker, the deck background and the local two-pick sleeve. Clicks
 * are reported back with the row's index. The textures are loaded synchronously from paths that
 * RoomResultDeckListDialog preloads before it creates the rows.
 */
namespace Wizard.RoomMatch
{
    using static Cute.Toolbox;
    using System;
    using UnityEngine;

    public class RoomResultDeckListItem : MonoBehaviour
    {
        /// <summary>
        /// Stays -1 until Initialize runs. The click delegate reads it at click time.
        /// </summary>
        private int _index = -1;
        [SerializeField]
        private FlexibleGrid _grid;
        [SerializeField]
        private UILabel _noLabel;
        [SerializeField]
        private UISprite _classIconSprite;
        [SerializeField]
        private UILabel _classNameLabel;
        [SerializeField]
        private UILabel _opponentClassLabel;
        [SerializeField]
        private GameObject _resultWinObj;
        [SerializeField]
        private GameObject _resultLoseObj;
        [SerializeField]
        private UIButton _deckButton;
        [SerializeField]
        private UITexture _deckBgTexture;
        [SerializeField]
        private UITexture _deckSleeveTexture;
        [SerializeField]
        private UILabel _deckNameLabel;

        public void Initialize(int index, RoomTwoPickMultiDeckInfo.DeckResultInfo resultInfo, Action<int> onClick)
        {
            this._index = index;
            // The index is 0-based, so index 0 shows as number 1 in the RoomBattle_0130 format.
            this._noLabel.text = string.Format(Data.SystemText.Get("RoomBattle_0130"), (index + 1));
            // A null result leaves the class, outcome and textures unchanged, but the number and
            // click handler are still set.
            if (resultInfo != null)
            {
                CardBasePrm.ClanType clan = (CardBasePrm.ClanType) resultInfo._classId;
                this._classIconSprite.spriteName = ClassCharaPrm.GetIconSpriteName(clan);
                string nameText = ClassCharaPrm.GetNameText(clan);
                this._classNameLabel.text = nameText;
                ClassCharaPrm.SetClassLabelSetting(this._classNameLabel, clan);
                // Repositions the grid after the icon and class name change, since their sizes may
                // differ.
                this._grid.Reposition();
                string str2 = ClassCharaPrm.GetNameText((CardBasePrm.ClanType) resultInfo._opponentClassId);
                this._opponentClassLabel.text = string.Format(Data.SystemText.Get("RoomBattle_0133"), str2);
                // Exactly one of the win and lose markers is active.
                this._resultWinObj.SetActive(resultInfo._isWin);
                this._resultLoseObj.SetActive(!resultInfo._isWin);
                this._deckNameLabel.text = nameText;
                string assetTypePath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(resultInfo._skinId.ToString(), Cute.ResourcesManager.AssetLoadPathType.DeckListTexture, true);
                this._deckBgTexture.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(assetTypePath, true, false);
                UIManager.GetInstance().getUIBase_CardManager().SetSleeveTextureWithoutPremium(this._deckSleeveTexture, RoomBase.GetInstance().SelfSleeveIdForTwoPick);
            }
            if (onClick != null)
            {
                // Clearing stops handlers from stacking when a scroll item is initialized again.
                // Without a callback, the existing handlers stay in place.
                this._deckButton.onClick.Clear();
                this._deckButton.onClick.Add(new EventDelegate(delegate {
                    onClick(this._index);
                }));
            }
        }
    }
}
