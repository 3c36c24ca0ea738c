/*
 * Draws one cell of the reward track: its level label, separator line, lock overlay, count and
 * received marker, and one visual chosen by goods type. SetRewardItemInfo must supply the view
 * info and card pool before Initialize reads them. Cards are built by the shared pool; other goods
 * load a texture. Inactive rewards are greyed out and get the alternate count colour.
 */
using static Cute.Toolbox;
using UnityEngine;

namespace Wizard
{
    public class BattlePassRewardItem : MonoBehaviour
    {
        [SerializeField]
        private GameObject _rewadRootObject;

        [SerializeField]
        private GameObject _parentCardObject;

        [SerializeField]
        private UITexture _thumbnailTexture;

        [SerializeField]
        private UITexture _sleeveTexture;

        [SerializeField]
        private UITexture _emblemTexture;

        [SerializeField]
        private UILabel _labelCount;

        [SerializeField]
        private UILabel _labelObtained;

        [SerializeField]
        private Color _colorCountOnObtained;

        [SerializeField]
        private UILabel _rewadLevel;

        [SerializeField]
        private GameObject _lineObject;

        [SerializeField]
        private GameObject _lockObject;

        private Color _color_count;

        private BattlePassRewardItemViewInfo _battlePassRewardItemViewInfo;

        private BattlePassCardPool _cardPool;
        #region 初期化処理

        /// <summary>
        /// This only stores its inputs; nothing is drawn until Initialize is called.
        /// </summary>
        public void SetRewardItemInfo(BattlePassRewardItemViewInfo battlePassRewardItemViewInfo, BattlePassCardPool cardPool)
        {
            _battlePassRewardItemViewInfo = battlePassRewardItemViewInfo;
            _cardPool = cardPool;
        }

        public void Initialize()
        {
            // レベルラベル
            if (this._rewadLevel != null)
            {
                this._rewadLevel.gameObject.SetActive(_battlePassRewardItemViewInfo.IsVisibleLevel);
                this._rewadLevel.text = _battlePassRewardItemViewInfo.Level.ToString();
            }

            // ライン画像
            this._lineObject.SetActive(_battlePassRewardItemViewInfo.IsVisibleLine);

            // 報酬情報が無い場合
            if (_battlePassRewardItemViewInfo.BattlePassReward == null)
            {
                // Levels without a reward keep only the level label and line; the early return
                // leaves the count, received label and lock untouched.
                this._rewadRootObject.SetActive(false);
                return;
            }

            // 報酬アイテム表示
            this.SetViewRewardImage(_battlePassRewardItemViewInfo.BattlePassReward);

            // 報酬アイテム個数
            this._labelCount.text = "×" + _battlePassRewardItemViewInfo.BattlePassReward.RewardNumber.ToString();
            // The prefab's count colour is cached here, before the colour is replaced below.
            this._color_count = this._labelCount.color;

            // 報酬アイテム取得済み
            var isObtained = _battlePassRewardItemViewInfo.BattlePassReward.IsReceived;

            this._labelObtained.gameObject.SetActive(isObtained);
            this._labelObtained.text = Data.SystemText.Get("LoginBonus_0001");

            // ロック画像
            if (this._lockObject != null)
            {
                this._lockObject.SetActive(_battlePassRewardItemViewInfo.IsLock);
            }

            // Active rewards keep the original count colour; inactive ones use
            // _colorCountOnObtained.
            _labelCount.color = _battlePassRewardItemViewInfo.IsActive ? _color_count : _colorCountOnObtained;
        }
        #endregion

        #region 委譲処理

        /// <summary>
        /// アイテムの見た目を切り替えます。
        /// </summary>
        private void SetViewRewardImage(BattlePassReward reward)
        {            
            // All four visuals are hidden first, so only the one picked by the switch ends up
            // visible.
            this._sleeveTexture.gameObject.SetActive(false);
            this._emblemTexture.gameObject.SetActive(false);
            this._thumbnailTexture.gameObject.SetActive(false);
            this._parentCardObject.gameObject.SetActive(false);

            UserGoods goods = reward.UserGoodsData;
            
            switch (goods.GoodsType)
            {
                case UserGoods.Type.Card:
                    // Cards are built by the shared pool under _parentCardObject and are not
                    // greyed out here; the IsActive flag is passed to the pool instead.
                    _cardPool.SetViewCard(reward, _parentCardObject.transform, _battlePassRewardItemViewInfo.IsActive);
                    _parentCardObject.SetActive(true);
                    break;
                case UserGoods.Type.Sleeve:
                    SetRewardTexture(goods, this._sleeveTexture);
                    // Greyed out when the reward is not active.
                    UIManager.SetObjectToGrey(_sleeveTexture.gameObject, !_battlePassRewardItemViewInfo.IsActive, true);
                    break;
                case UserGoods.Type.Emblem:
                    SetRewardTexture(goods, this._emblemTexture);
                    UIManager.SetObjectToGrey(_emblemTexture.gameObject, !_battlePassRewardItemViewInfo.IsActive, true);
                    break;
                // Any goods type other than card, sleeve or emblem uses the generic thumbnail
                // texture.
                default:
                    SetRewardTexture(goods, this._thumbnailTexture);
                    UIManager.SetObjectToGrey(_thumbnailTexture.gameObject, !_battlePassRewardItemViewInfo.IsActive, true);
                    break;
            }
        }

        /// <summary>
        /// 報酬アイテム画像を設定します。
        /// </summary>
        private void SetRewardTexture(UserGoods rewardUserGoods, UITexture uiTexture)
        {
            // The texture path comes from the goods data; the texture is then assigned directly to
            // the UITexture.
            Texture texture = ResourcesManager.LoadObject<Texture>(BattlePass.GetRewardResourcePath(rewardUserGoods, true), true, false);
            uiTexture.gameObject.SetActive(true);
            uiTexture.mainTexture = texture;
            uiTexture.material = null;
        }
        #endregion
    }
}
