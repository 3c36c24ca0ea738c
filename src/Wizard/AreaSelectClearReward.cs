/*
 * Shows one area-clear reward in one of three layouts: a card object borrowed from the list given
 * to Init, a sprite for the two currency types, or a texture for item-like goods. ShowReward hides
 * every layout, then activates one chosen by goods type. It also records that type so
 * GetRewardTransform can later return the widget that draws the reward. A card object is moved
 * under this view while shown, and is parked under the evacuation root when the next card replaces
 * it. Acquired rewards are greyed, and acquired cards are also covered by a mask whose depth is
 * set from the card frame's depth.
 */
using System.Collections.Generic;

namespace Wizard
{
    using UnityEngine;
    using static Cute.Toolbox;
    using Cute;

    // 区域选择报酬クリア表示
    internal class AreaSelectClearReward : MonoBehaviour
    {
        // 表示中の報酬獲得物TransformからMask,FrameのDepth計算用オフセット値
        private const int MASK_DEPTHOFFSET_FROM_FRAME = -1;
        /// <summary>
        /// Both offsets are added to the depth of the card template's frame sprite, so the card
        /// texture always ends up one step below the acquired mask.
        /// </summary>
        private const int CARD_DEPTHOFFSET_FROM_FRAME = -2;

        // QuatanionのRx値
        private readonly Quaternion CARDOBJECT_ROTATION_QUATERNION = new Quaternion(0f, 0f, 0f, 0f);

        // 獲得済みログインボーナス表示時のグレーアウトカラー
        private readonly Color32 ACQUIRED_GRAY_COLOR = new Color32(144, 144, 144, 255);

        // /録テクスチャ獲得物カードViewの数量表示座標
        private readonly Vector3 DEFAULT_NUM_POSITION = new Vector3(48f, -25f, 0f);
        /// <summary>
        /// Cards put the count label 18 units further right than the sprite and Item layouts, which
        /// use DEFAULT_NUM_POSITION. The label is shared, so each Show method rewrites its
        /// position.
        /// </summary>
        private readonly Vector3 CARD_NUM_POSITION = new Vector3(66f, -25f, 0f);

        [SerializeField] private GameObject _objLayoutCard;     // カードテンプレート用オブジェクト
        /// <summary>
        /// The displayed card object is reparented under this transform, and GetRewardTransform
        /// returns it for card rewards.
        /// </summary>
        [SerializeField] private GameObject _objAttachCard;     // カードテンプレート設定用子オブジェクト
        /// <summary>
        /// Shown only for acquired cards, and its depth is recomputed from the card frame each time
        /// an acquired card is shown.
        /// </summary>
        [SerializeField] private UISprite _spriteCardAcquiredMask;  // 獲得済みカード報酬用マスク

        [SerializeField] private GameObject _objLayoutSprite;   // 画像獲得物表示用オブジェクト
        /// <summary>
        /// Its transform is what GetRewardTransform returns for RedEther and Rupy.
        /// </summary>
        [SerializeField] private UISprite _spriteGoods;         // 画像で提供される獲得物

        [SerializeField] private GameObject _objLayoutTexture;  // テクスチャ獲得物表示用オブジェクト
        /// <summary>
        /// Its transform is returned for the six texture types; for Honour its texture or material
        /// is set by the honour master instead of being loaded by GetGoodsTexture.
        /// </summary>
        [SerializeField] private UITexture _textureGoods;       // テクスチャでの獲得物
        /// <summary>
        /// Shared by all three layouts: card and sprite rewards always show it, texture rewards
        /// only for Item.
        /// </summary>
        [SerializeField] private UILabel _labelNum;             // テクスチャでの獲得物の個数

        /// <summary>
        /// Written at the end of ShowReward for every type, including Crystal and CrystalFree,
        /// which show no layout and make GetRewardTransform return null.
        /// </summary>
        public UserGoods.Type RewardGoodsType { get; private set; }

        // OriginalCardObjListの参照と現在表示し…
        private List<UIBase_CardManager.CardObjData> _cardObjList;

        // 戻す時の親がない時の領域
        private GameObject _cardObjEvacuationRoot;

        // 現在の報酬獲得物プレハブ
        private GameObject _displayedCardObj;

        // Texture形式での表示を行なう際のパラメーター
        // ~ここのWidth, Height, Position, Rotationはプロパティ上で特定の値が固定だった為、値が変わった場合ここを変更する~
        private readonly Dictionary<UserGoods.Type, TextureTransformParam> USERGOODS_TEXTURE_LAYOUT_DICT =
            new Dictionary<UserGoods.Type, TextureTransformParam>
            {
                {UserGoods.Type.Item,   new TextureTransformParam(80, 80,  Vector3.zero,               Quaternion.identity)},
                {UserGoods.Type.Sleeve, new TextureTransformParam(80, 108, new Vector3(12f, 12f, 0f),   Quaternion.Euler(0f, 0f, -15f))},
                {UserGoods.Type.Emblem, new TextureTransformParam(80, 80,  Vector3.zero,               Quaternion.identity)},
                {UserGoods.Type.Degree, new TextureTransformParam(169, 43, new Vector3(44f, -10f, 0f),  Quaternion.identity)},
                {UserGoods.Type.Skin,   new TextureTransformParam(100, 80, Vector3.zero,                Quaternion.identity)},
                {UserGoods.Type.Honour, new TextureTransformParam(50, 50, Vector3.zero,                 Quaternion.identity)},
            };

        /// <summary>
        /// Must run before ShowReward is called with a card, because the card lookup walks the
        /// stored list. The list is kept by reference, so later changes to it are seen by lookups.
        /// </summary>
        public void Init(List<UIBase_CardManager.CardObjData> cardObjList, GameObject cardObjEvacuationRoot)
        {
            _cardObjList = cardObjList;
            _cardObjEvacuationRoot = cardObjEvacuationRoot;

            // Starts with all three layouts hidden, so nothing shows until a reward is chosen.
            HideAllLayout();
        }

        public void ShowReward(UserGoods.Type goodsType, long goodsId, int goodsCount, bool isAcquired)
        {
            // Clearing every layout first leaves only the branch below visible; a type with no
            // case, or the empty Crystal cases, ends up with nothing shown.
            HideAllLayout();
            switch (goodsType)
            {
                case UserGoods.Type.Card:
                    // The id is narrowed to int because card objects are matched against an int
                    // id.
                    ShowCard((int)goodsId, goodsCount, isAcquired);
                    break;
                case UserGoods.Type.RedEther:
                case UserGoods.Type.Rupy:
                    ShowSprite(goodsType, goodsCount, isAcquired);
                    break;

                case UserGoods.Type.Item:
                case UserGoods.Type.Sleeve:
                case UserGoods.Type.Emblem:
                case UserGoods.Type.Degree:
                case UserGoods.Type.Skin:
                case UserGoods.Type.Honour:
                    ShowTexture(goodsType, goodsId, goodsCount, isAcquired);
                    break;
                case UserGoods.Type.Crystal:
                case UserGoods.Type.CrystalFree:
                    
                    break;
            }
            RewardGoodsType = goodsType;
        }

        /// <summary>
        /// Returns the widget that currently draws the reward, or null for any type ShowReward does
        /// not lay out. It reads only RewardGoodsType, so it reflects the last ShowReward call.
        /// </summary>
        public Transform GetRewardTransform()
        {
            switch (RewardGoodsType)
            {
                case UserGoods.Type.Card:
                    return _objAttachCard.transform;
                case UserGoods.Type.RedEther:
                case UserGoods.Type.Rupy:
                    return _spriteGoods.transform;
                case UserGoods.Type.Item:
                case UserGoods.Type.Sleeve:
                case UserGoods.Type.Emblem:
                case UserGoods.Type.Degree:
                case UserGoods.Type.Skin:
                case UserGoods.Type.Honour:
                    return _textureGoods.transform;
                default:
                    return null;
            }
        }

        private void HideAllLayout()
        {
            _objLayoutCard.SetActive(false);
            _objLayoutSprite.SetActive(false);
            _objLayoutTexture.SetActive(false);
        }

        private void ShowCard(int cardId, int cardCount, bool isAcquired)
        {
            // 既に表示しているものはCardObjectリストに片付ける
            if (_displayedCardObj != null)
            {
                _displayedCardObj.SetActive(false);
                // With no owner to return to, the card object goes under the evacuation root from
                // Init, so it no longer renders inside this view.
                _displayedCardObj.transform.SetParent(_cardObjEvacuationRoot.transform);
            }

            _objLayoutCard.SetActive(true);
            var cardObjData = GetCardObjData(cardId);
            // If no card object has the id, the card layout is hidden again and the previously
            // shown card stays parked, so the view shows nothing.
            if (cardObjData == null)
            {
                _objLayoutCard.SetActive(false);
                return;
            }

            _displayedCardObj = cardObjData.CardObj;
            // Local position and scale are reset so the card sits at the attach point at template
            // size, wherever it came from.
            _displayedCardObj.transform.SetParent(_objAttachCard.transform);
            _displayedCardObj.transform.localPosition = Vector3.zero;
            _displayedCardObj.transform.localScale = Vector3.one;
            _displayedCardObj.transform.rotation = CARDOBJECT_ROTATION_QUATERNION;
            _displayedCardObj.SetActive(true);

            var cardListTemplate = _displayedCardObj.GetComponent<CardListTemplate>();

            // NEWを非表示に
            cardListTemplate._newLabel.gameObject.SetActive(false);

            // カード枚数を表示
            _labelNum.text = Data.SystemText.Get("Common_0040", new[] { cardCount.ToString() });
            _labelNum.transform.localPosition = CARD_NUM_POSITION;
            _labelNum.gameObject.SetActive(true);

            // 獲得済みカードはグレーアウトし、Mask/Frameよりも前面に表示
            _spriteCardAcquiredMask.gameObject.SetActive(isAcquired);
            UIManager.SetObjectToGrey(_displayedCardObj, isAcquired);
            if (isAcquired)
            {
                // Example: a frame depth of 10 puts the mask at 9 and the card texture at 8.
                _spriteCardAcquiredMask.depth = cardListTemplate._frameSprite.depth + MASK_DEPTHOFFSET_FROM_FRAME;
                cardListTemplate._cardTexture.depth = cardListTemplate._frameSprite.depth + CARD_DEPTHOFFSET_FROM_FRAME;

                // The collider is switched on only for acquired cards; for unacquired ones its
                // state is left as it was.
                _displayedCardObj.GetComponent<BoxCollider>().enabled = true;
            }
        }

        /// <summary>
        /// Linear search that returns the first non-null entry whose ids equals the card id, or
        /// null when none matches.
        /// </summary>
        private UIBase_CardManager.CardObjData GetCardObjData(int cardId)
        {
            for (int i = 0; i < _cardObjList.Count; i++)
            {
                var cardObjData = _cardObjList[i];
                if (cardObjData != null && cardObjData.ids == cardId)
                {
                    return cardObjData;
                }
            }
            return null;
        }

        private void ShowSprite(UserGoods.Type goodsType, int goodsCount, bool isAcquired)
        {
            _objLayoutSprite.SetActive(true);
            // The sprite name depends only on the goods type, since goodsId is not passed.
            _spriteGoods.spriteName = AreaSelInfo.GetPresentItemSpriteName((int)goodsType);            
            _spriteGoods.gameObject.SetActive(true);

            // 所持数量表示
            _labelNum.text = Data.SystemText.Get("Common_0040", new[] { goodsCount.ToString() });
            _labelNum.transform.localPosition = DEFAULT_NUM_POSITION;
            _labelNum.gameObject.SetActive(true);

            // 色変更
            _spriteGoods.color = GetAcquiredColor(isAcquired);
        }

        /// <summary>
        /// Sets the texture, then applies size, local position and rotation from the per-type
        /// layout table. The table has entries for exactly the six types that ShowReward routes
        /// here, so the lookup succeeds for each of them.
        /// </summary>
        private void ShowTexture(UserGoods.Type goodsType, long goodsId, int goodsCount, bool isAcquired)
        {
            _objLayoutTexture.SetActive(true);
            // テクスチャ取得！
            // 排除称号外，其他数据模型都使用这套System.职称需要特殊化处理.
            if (goodsType == UserGoods.Type.Honour)
            {
                Data.Master.NtHonourMgr.SetTextureOrMaterial(_textureGoods, (int)goodsId);
            }
            else
            {
               // Other types load their texture by path, and clearing the material drops any
               // material an earlier call set on this shared widget.
               _textureGoods.mainTexture = GetGoodsTexture(goodsType, goodsId);
                _textureGoods.material = null;
            }            
            _textureGoods.gameObject.SetActive(true);

            // Width/Heightを特定の固定値に固定する
            TextureTransformParam textureTransformParam;
            // 袖章の場合は専用テクスチャを使用
            if (goodsType == UserGoods.Type.Sleeve)
            {
                // 今の袖章は、idにより、必要な情報が変えて行けない。。。。。。しょうがない、ここで取るしかない
                long sleeveId = Toolbox.ResourcesManager.GetExistingSleeveId(goodsId);
                // The master sleeve entry is fetched here because the premium check needs it.
                Sleeve sleeve = Data.Master.SleeveMgr.Get(sleeveId);
                if (sleeve.IsPremiumSleeve)
                {
                    // For premium sleeves, the card manager sets the texture, replacing the one
                    // GetGoodsTexture just loaded.
                    UIManager.GetInstance().getUIBase_CardManager().SetSleeveTexture(_textureGoods, (int)sleeve.sleeve_id);
                }
            }

            // Example: a Sleeve gets 80x108, shifted by (12, 12) and tilted -15 degrees about Z;
            // Item and Emblem keep 80x80 at the origin.
            textureTransformParam = USERGOODS_TEXTURE_LAYOUT_DICT[goodsType];

            _textureGoods.width = textureTransformParam.Width;
            _textureGoods.height = textureTransformParam.Height;
            _textureGoods.transform.localPosition = textureTransformParam.Position;
            _textureGoods.transform.localRotation = textureTransformParam.Rotation;

            // 単独で獲得できる場合は所持数量を表示する
            if (goodsType == UserGoods.Type.Item)
            {
                _labelNum.text = Data.SystemText.Get("Common_0040", new[] { goodsCount.ToString() });
                _labelNum.transform.localPosition = DEFAULT_NUM_POSITION;
                _labelNum.gameObject.SetActive(true);
            }
            else
            {
                // Hidden for the other texture types so a count left over from a previous card or
                // sprite reward does not stay on screen.
                _labelNum.gameObject.SetActive(false);
            }

            _textureGoods.color = GetAcquiredColor(isAcquired);
        }

        /// <summary>
        /// Maps each type to an asset path and loads it. Item is resolved through the item master
        /// by UserGoodsId and returns null when no entry matches; types without a case return null
        /// without loading anything.
        /// </summary>
        private Texture GetGoodsTexture(UserGoods.Type goodsType, long goodsId)
        {
            string path = string.Empty;
            switch (goodsType)
            {
                case UserGoods.Type.Sleeve:
                    // Sleeves build the path from the resolved existing sleeve id, not from
                    // goodsId directly.
                    long sleeveId = Toolbox.ResourcesManager.GetExistingSleeveId(goodsId);
                    path = Toolbox.ResourcesManager.GetAssetTypePath(sleeveId.ToString(), Cute.ResourcesManager.AssetLoadPathType.SleeveTexture);
                    break;
                case UserGoods.Type.Emblem:
                    path = Toolbox.ResourcesManager.GetAssetTypePath(goodsId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_M);
                    break;
                case UserGoods.Type.Degree:
                    path = Toolbox.ResourcesManager.GetAssetTypePath(goodsId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Degree_S);
                    break;
                case UserGoods.Type.Skin:
                    path = Toolbox.ResourcesManager.GetAssetTypePath(goodsId.ToString(), Cute.ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail);
                    break;
                case UserGoods.Type.Item:
                    // UserGoodsIDからアイテムマスタを探す
                    Item item = Data.Master.ItemList.Find((data) => data.UserGoodsId == goodsId);
                    if (item == null)
                    {
                        return null;
                    }
                    path = Toolbox.ResourcesManager.GetAssetTypePath(item.thumbnail, Cute.ResourcesManager.AssetLoadPathType.Item);
                    break;
				case UserGoods.Type.Honour:
                    path = Toolbox.ResourcesManager.GetAssetTypePath(goodsId.ToString(), Cute.ResourcesManager.AssetLoadPathType.HonourTexture);
                    break;
                default:
                    return null;
            }

            return Toolbox.ResourcesManager.LoadObject<Texture>(path);
        }

        private Color32 GetAcquiredColor(bool isAcquired)
        {
            // 144 of 255 on each colour channel at full alpha greys the reward, while unacquired
            // rewards keep a white tint.
            return isAcquired ? ACQUIRED_GRAY_COLOR : Color.white;
        }

        // Texture形式で表示を行なう際の調整用データクラス
        private class TextureTransformParam
        {
            public int Width { get; private set; }
            public int Height { get; private set; }
            public Vector3 Position { get; private set; }
            public Quaternion Rotation { get; private set; }

            /// <summary>
            /// Values are fixed at construction; the private setters keep the shared table entries
            /// from being changed outside this class.
            /// </summary>
            public TextureTransformParam(int width, int height, Vector3 position, Quaternion rotation)
            {
                Width = width;
                Height = height;
                Position = position;
                Rotation = rotation;
            }
        }
    }
}
