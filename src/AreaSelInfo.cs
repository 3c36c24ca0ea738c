/*
 * Shows the clear rewards of an area-select chapter in a fixed set of reward slots, along with a
 * card detail view that opens when a reward card is tapped. LoadClearPresent must run first. It
 * rebuilds the slots, collects every distinct card id and asset path from all chapters, and starts
 * LoadClearPresentInner. That coroutine waits for cards and assets, prepares the card objects and
 * hands them to the slots, while _isLoadEnd guards the whole load. SetClearPresent then fills the
 * slots for one chapter and lays out the tables, the background width and the acquired label.
 * ReleaseClearPresent frees the card detail, the card objects and the loaded asset group.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Wizard;
using Cute;
using static Cute.Toolbox;

public class AreaSelInfo : MonoBehaviour {
    /// <summary>
    /// When not empty, the card detail is initialised on this named layer and moved to it again on
    /// each card tap; when empty, the detail keeps its prefab layer.
    /// </summary>
    public string layerNameCN = "";
    /// <summary>
    /// Local x of the panel when on screen (MoveToScreen with isIn, ResetInfoPosition); the OUT
    /// value is used when sliding it away.
    /// </summary>
    private const float LEFTSTAGEINFO_X_IN = 120f;
    private const float LEFTSTAGEINFO_X_OUT = -1000f;

    /// <summary>
    /// Index into _tableRewardsCategory, with MAX sizing that array; RepositionRewards sends Card
    /// rewards to CARD, Sleeve rewards to SLEEVE and every other type to OTHER.
    /// </summary>
    private enum eTableCategory : int {
        CARD = 0,
        SLEEVE,

        OTHER,

        MAX
    }

    /// <summary>
    /// Number of slots LoadClearPresent creates; SetClearPresent shows at most this many rewards of
    /// a chapter because it stops at the end of the slot list.
    /// </summary>
    private const int CLEARPRESENT_MAX = 3;
    /// <summary>
    /// Size of the BoxCollider added to each reward card object so that taps reach
    /// OnPushCardDetailOnCn.
    /// </summary>
    private readonly Vector3 CLEARPRESENT_CARD_COLLISIONSIZE = new Vector3(175, 230, 1);
    /// <summary>
    /// Added to the depth of every NGUI texture, label and sprite in a reward card, so the card
    /// draws above widgets of lower depth.
    /// </summary>
    private const int CLEARPRESENT_CARD_DEPTHOFFSET = 50;

    /// <summary>
    /// 繍尓証暗の利紗匝崔勸議伏撞
    /// </summary>
    private const int CLEARPRESENT_RESOURCELIST_CAPACITY = 2;

    /// <summary>
    /// 繍尓証暗の利紗匝崔勸議据峰兆方
    /// </summary>
    private static readonly string[] CLEARPRESENT_NAME =
    { "",
      "Common_0205",//忖強
      "",
      "Common_0201",//疽繍
      "",
      "",
      "",
      "",
      "",
      "Common_0115" };

    /// <summary>
    /// 繍尓証暗の利紗匝崔勸議兆方
    /// </summary>
    private static readonly string[] CLEARPRESENT_THUMBNAIL_SPRITENAME =
    { "",
      "thumbnail_liquid",//忖強
      "",
      "thumbnail_crystal",//疽繍
      "",
      "",
      "thumbnail_card",
      "thumbnail_emblem",
      "thumbnail_title",
      "thumbnail_rupy",
      };

    /// <summary>
    /// Instantiated CLEARPRESENT_MAX times under _tableRoot; the prefab must carry an
    /// AreaSelectClearReward component.
    /// </summary>
    [SerializeField] private GameObject _clearRewardPrefab;
    /// <summary>
    /// Slot i shows reward i of the chapter passed to SetClearPresent.
    /// </summary>
    private List<AreaSelectClearReward> _clearRewardList = new List<AreaSelectClearReward>();

    [SerializeField]
    //斤含触械阻壅鞠函触阻
    private UITable _tableRoot = null;
    [SerializeField]
    //繍尓証暗のカ会議忖強中岻
    private UITable[] _tableRewardsCategory = new UITable[(int)eTableCategory.MAX];
    [SerializeField]
    //繍尓証暗カ会の頁含
    private GameObject _cardObjEvacuationRoot = null;
    [SerializeField]
    //繍尓証暗カ会の恕繁
    private UISprite _spriteRewardBackground = null;
    [SerializeField]
    private UILabel _labelAcquired = null;

    [SerializeField]
    private GameObject CardDetailRoot;
    [SerializeField]
    private CardDetailUI CardDetailPrefab;
    private CardDetailUI _cardDetail;
    /// <summary>
    /// Card objects built by the UI manager for every card of every chapter; all slots share them
    /// through Init, and ReleaseClearPresent destroys them.
    /// </summary>
    private List<UIBase_CardManager.CardObjData> _cardObjList = new List<UIBase_CardManager.CardObjData>();
    /// <summary>
    /// Asset paths from the last completed load, kept so that ReleaseClearPresent removes the same
    /// group.
    /// </summary>
    private List<string> _loadFileList = new List<string>();
    /// <summary>
    /// False while a load is running; LoadClearPresent returns at once while it is false, so two
    /// loads do not overlap.
    /// </summary>
    private bool _isLoadEnd = true;

    /// <summary>
    /// 繍尓証暗の利紗匝崔勸の佩房座
    /// </summary>
    private readonly Vector3 REWARD_TABLE_DEFAULT_POSITION = new Vector3(94.0f - 49.0f, 84.0f - 169.3f, 0);
    /// <summary>
    /// 犢藻暦綜帖の繍尓証暗の利紗匝崔勸の佩房座
    /// </summary>
    private readonly Vector3 REWARD_TABLE_CARD_POSITION = new Vector3(94.0f - 65.5f, 84.0f - 169.3f, 0);

    /// <summary>
    /// Extra x shift added to each non-card category table when a card reward is shown.
    /// </summary>
    private const float TABLE_CONTAINS_CARD_REWARD_OFFSET_X = -16;

    /// <summary>
    /// 繍尓証暗の利紗こ譜銘の恕繁兜兵強こ
    /// </summary>
    private const int REWARD_BG_BASIC_WIDTH = 250;

    /// <summary>
    /// Width added per active reward before the per-type factor from REWARD_BG_OFFSET_MAGNIFICATION
    /// is applied.
    /// </summary>
    private const int REWARD_BG_OFFSET_WIDTH_PER_GOODS = 90;
    /// <summary>
    /// 繍尓利紗曳のごとの恕繁兜兵強の恕繁ん謹為岻
    /// </summary>
    private readonly Dictionary<UserGoods.Type, float> REWARD_BG_OFFSET_MAGNIFICATION =
                                            new Dictionary<UserGoods.Type, float>()
    { { UserGoods.Type.Degree, 2.0f }, { UserGoods.Type.Card, 1.2f}, { UserGoods.Type.Sleeve, 1.2f},
      { UserGoods.Type.Skin, 1.2f}, { UserGoods.Type.RedEther, 1.0f}, { UserGoods.Type.Rupy, 1.0f},{ UserGoods.Type.Item, 1.0f},
      {UserGoods.Type.Emblem, 1.0f },{UserGoods.Type.Honour, 1.0f }, };

    /// <summary>
    /// Y shift of the acquired label, applied only when every active reward is a Degree.
    /// </summary>
    private const float LABEL_ONLY_DEGREE_OFFSET_Y = -10;


    /// <summary>
    /// 利紗曳繍尓証暗の編繁涙方岻
    /// </summary>
    private void RepositionRewards()
    {
        // 忖カ会 鯉カ会 伏吭のカ会
        for (int i = 0; i < _tableRewardsCategory.Length; ++i)
        {
            // Hide every category table first; only tables that receive an active reward are
            // turned on again, so empty categories take no space in the root table.
            _tableRewardsCategory[i].gameObject.SetActive(false);
        }
        UITable table = null;
        for (int i = 0; i < _clearRewardList.Count; ++i)
        {
            // Hidden slots stay under whatever table they were in before and are not counted.
            if (!_clearRewardList[i].gameObject.activeSelf)
            {
                continue;
            }

            switch (_clearRewardList[i].RewardGoodsType)
            {
                case UserGoods.Type.Card:
                    // 鯉カ会
                    table = _tableRewardsCategory[(int)eTableCategory.CARD];
                    break;
                case UserGoods.Type.Sleeve:
                    // 忖カ会
                    table = _tableRewardsCategory[(int)eTableCategory.SLEEVE];
                    break;

                default:
                    // 伏吭のカ会
                    table = _tableRewardsCategory[(int)eTableCategory.OTHER];
                    break;
            }

            // SetAsLastSibling appends each reward after those already moved, so rewards inside a
            // category keep their slot order.
            var child = _clearRewardList[i].gameObject.transform;
            child.SetParent(table.transform);
            child.SetAsLastSibling();
            table.gameObject.SetActive(true);
        }

        // カ会の分崙
        for (int i = 0; i < _tableRewardsCategory.Length; ++i)
        {
            // Inner tables are laid out before the root, so the root sees their final sizes.
            if (!_tableRewardsCategory[i].gameObject.activeInHierarchy)
            {
                continue;
            }
            _tableRewardsCategory[i].Reposition();
        }

        _tableRoot.Reposition();
        // 魁のカテゴリが犢誓唹崎涙頁會嗤
        if (_tableRewardsCategory[(int)eTableCategory.CARD].gameObject.activeInHierarchy)
        {
            // With a card reward, the root moves to the card position, which is 16.5 further left
            // than the default (28.5 against 45). Every other category table is also shifted by
            // TABLE_CONTAINS_CARD_REWARD_OFFSET_X.
            _tableRoot.transform.localPosition = REWARD_TABLE_CARD_POSITION;

            // 協議阻　涙会
            for (int i = 0; i < _tableRewardsCategory.Length; ++i)
            {
                if (i == (int)eTableCategory.CARD)
                {
                    continue;
                }
                // The shift is added to the table's current local x.
                var localPos = _tableRewardsCategory[i].transform.localPosition;
                localPos.x += TABLE_CONTAINS_CARD_REWARD_OFFSET_X;
                _tableRewardsCategory[i].transform.localPosition = localPos;
            }
        }
        else
        {
            // Without a card reward, only the root position changes.
            _tableRoot.transform.localPosition = REWARD_TABLE_DEFAULT_POSITION;
        }
    }
    /// <summary>
    /// 繍尓利紗曳の恕繁兜兵強の恕繁
    /// </summary>
    private void SetRewardBackgroundWidth()
    {
        // Sums the per-type factors over active rewards; types absent from the dictionary add
        // nothing. Example: a Degree and a Rupy give 2.0 + 1.0 = 3.0, so the width is 250 +
        // (int)(90 * 3.0) = 520. With no active reward, the width stays 250.
        float totalMagnification = 0.0f;
        for (int i = 0; i < _clearRewardList.Count; ++i)
        {
            if (_clearRewardList[i].gameObject.activeInHierarchy)
            {
                var type = _clearRewardList[i].RewardGoodsType;
                float magnification;
                if (REWARD_BG_OFFSET_MAGNIFICATION.TryGetValue(type, out magnification))
                {
                    totalMagnification += magnification;
                }
            }
        }

        // 兜兵強の恕繁匯議扮寂盾鷹孔。
        int width = REWARD_BG_BASIC_WIDTH +
                    (int)(REWARD_BG_OFFSET_WIDTH_PER_GOODS * totalMagnification);

        // 協議阻弌議恷宥匚兵 窟業裏雫互欺
        _spriteRewardBackground.width = width;
    }

    /// <param name="isAcquired">trueの翌 繍朝を盾てる</param>
    private void SetAcquiredLabel(bool isAcquired)
    {
        // The label shows only for a cleared chapter; it is then centred over the rewards and
        // aligned to the reward table's height.
        _labelAcquired.gameObject.SetActive(isAcquired);
        if (!isAcquired)
        {
            // 繍朝を麗盾てない払 
            return;
        }

        // Start values that any real x replaces, so min and max end as the leftmost and rightmost
        // world x of the active rewards.
        float minX = float.MaxValue;
        float maxX = float.MinValue;
        // カテゴリがみな阻壅鞠冷秤の じ亀壅
        // 壅南佚歌撹匯
        bool isOtherCategory = true;
        for (int i = 0; i < _clearRewardList.Count; ++i)
        {
            if (!_clearRewardList[i].gameObject.activeInHierarchy)
            {
                continue;
            }
            Transform t = _clearRewardList[i].GetRewardTransform();
            minX = Mathf.Min(minX, t.position.x);
            maxX = Mathf.Max(maxX, t.position.x);
            // カテゴリがみな阻壅
            if (_clearRewardList[i].RewardGoodsType != UserGoods.Type.Degree)
            {
                // Any non-Degree reward clears the flag, so the Degree-only offset applies only
                // when all active rewards are Degree.
                isOtherCategory = false;
            }
        }
        // 匯裁のx坪岫
        Vector3 pos = _labelAcquired.transform.position;
        // Midpoint in world x: rewards at x = -1 and x = 1 put the label at 0, and a single reward
        // puts it directly above that reward.
        pos.x = Mathf.Lerp(minX, maxX, 0.5f);
        _labelAcquired.transform.position = pos;

        // y坪岫今来は銘幻議丼恷涙匚侃尖繍尓証暗秤曝─勸強阻     
        {
            var localPos = _labelAcquired.transform.localPosition;
            // The y is copied from the root table's local y, so RepositionRewards must run first
            // to place that table.
            localPos.y = _tableRoot.transform.localPosition.y + (isOtherCategory ? LABEL_ONLY_DEGREE_OFFSET_Y : 0);
            _labelAcquired.transform.localPosition = localPos;
        }
    }
    /// <summary>
    /// 繍尓証暗の協譜訓狩撹孔
    /// </summary>
    /// <param name="chapterData">AreaSelectUI.ChapterData</param>
    /// 繍尓証暗の協譜訓狩撹孔
    public void SetClearPresent(AreaSelectUI.ChapterData chapterData)
    {
        // Null data, a null Reward array or an empty one leaves the slots as they were; an empty
        // array also hides the WakuBack frame.
        if (chapterData == null)
        {
            return;
        }

        /*我利階Reward.length気0の繁繁われ兆画忽nullに為る払 Reward.length贋壅誠嗤嗤*/
        if (chapterData.Reward == null)
        {
            return;
        }
        if (chapterData.Reward.Length != 0)
        {
            // WakuBack is found by name as a direct child of this object.
            transform.Find("WakuBack").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("WakuBack").gameObject.SetActive(false);
            return;
        }

        bool isCleared = chapterData.IsCleared;

        // リセット
        for (int i = 0; i < _clearRewardList.Count; ++i)
        {
            // Hide every slot so that rewards of a chapter shown earlier do not remain.
            _clearRewardList[i].gameObject.SetActive(false);
        }

        // 鯉繍利紗匝崔勸噴噸
        List<long> cardIdList = new List<long>();
        // Slot i shows reward i. A null or repeated card reward leaves its slot hidden rather than
        // moving later rewards forward, and rewards past the last slot are dropped. Example:
        // rewards [card 5, card 5, rupy] show card 5 in slot 0 and the rupy in slot 2, while slot
        // 1 stays hidden.
        for (int i = 0; i < chapterData.Reward.Length; ++i)
        {
            StoryInfoData.StoryReward reward = chapterData.Reward[i];
            if (reward == null)
            {
                continue;
            }
            if( i >= _clearRewardList.Count )
            {
                break;
            }

            if (reward.reward_type == (int)UserGoods.Type.Card)
            {
                // Only card rewards are checked for repeats, and only by user goods id.
                if (cardIdList.Contains(reward.RewardUserGoodsId))
                {
                    // 噸
                    continue;
                }
                cardIdList.Add(reward.RewardUserGoodsId);
            }
            _clearRewardList[i].gameObject.SetActive(true);

            _clearRewardList[i].ShowReward((UserGoods.Type)reward.reward_type, reward.RewardUserGoodsId, reward.reward_number, isCleared);
        }

        // Order matters: tables are placed first, the background width counts the now active
        // slots, and the acquired label reads the root position set by the layout.
        RepositionRewards();
        SetRewardBackgroundWidth();
        SetAcquiredLabel(isCleared);
    }

    /// <summary>
    /// 繍尓証暗の利紗匝崔勸幹秀践
    /// </summary>
    /// 繍尓証暗の利紗匝崔勸幹秀践
    public void LoadClearPresent(List<AreaSelectUI.ChapterData> stageDataList)
    {
        // Ignored while an earlier load is still running; callers can poll GetLoadEnd.
        if (!_isLoadEnd)
        {
            return;
        }

        _isLoadEnd = false;

        // Frees the previous card detail, card objects and asset group before anything new is
        // created.
        ReleaseClearPresent();
        // カ会
        if (CardDetailPrefab != null)
        {
            // One card detail view serves all reward cards; it starts hidden and
            // OnPushCardDetailOnCn shows it.
            _cardDetail = Instantiate(CardDetailPrefab) as CardDetailUI;
            _cardDetail.transform.parent = CardDetailRoot.transform;
            _cardDetail.transform.localPosition = Vector3.zero;
            _cardDetail.transform.localScale = Vector3.one;
            _cardDetail.OnClose = OnCardDetailClose;
            _cardDetail.gameObject.SetActive(false);

            if (string.IsNullOrEmpty(layerNameCN))
            {
                _cardDetail.Initialize(_cardDetail.gameObject.layer);
            } else
            {
                _cardDetail.Initialize(LayerMask.NameToLayer(layerNameCN));
            }

            _cardDetail.IsShowFlavorTextButton = true;
            _cardDetail.IsShowVoiceButton = true;
            _cardDetail.IsShowEvolutionButton = true;
        }

        // Old slots are destroyed and CLEARPRESENT_MAX new ones are created under _tableRoot, so
        // the slot count is fixed whatever the number of rewards.
        for (int i = 0; i < _clearRewardList.Count; ++i)
        {
            if (_clearRewardList[i] != null)
            {
                Destroy(_clearRewardList[i].gameObject);
            }
        }
        _clearRewardList.Clear();
        for (int i = 0; i < CLEARPRESENT_MAX; i++)
        {
            var rewardObj = NGUITools.AddChild(_tableRoot.gameObject, _clearRewardPrefab);
            AreaSelectClearReward reward = rewardObj.GetComponent<AreaSelectClearReward>();
            _clearRewardList.Add(reward);
        }

        // 猟周利紗曳のlist
        List<int> cardidlist = new List<int>(CLEARPRESENT_RESOURCELIST_CAPACITY);
        // Card ids and asset paths are gathered across all chapters so that one load covers them
        // all; both lists skip repeats.
        List<string> rewardPathList = new List<string>();

        AreaSelectUI.ChapterData stageData = null;
        StoryInfoData.StoryReward reward2 = null;
        for (int i = 0; i < stageDataList.Count; i++)
        {
            stageData = stageDataList[i];
            if (stageData.Reward == null)
            {
                continue;
            }
            for (int j = 0; j < stageData.Reward.Length; j++)
            {
                // Types with no branch below, such as Rupy or RedEther, leave the path empty and
                // add nothing to load.
                string rewardPath = string.Empty;
                reward2 = stageData.Reward[j];

                if (reward2 == null)
                {
                    continue;
                }

                if (reward2.reward_type == (int)UserGoods.Type.Card)
                {
                    // Cards are loaded as objects through the UI manager rather than as asset
                    // paths.
                    if (!cardidlist.Contains((int)reward2.RewardUserGoodsId))
                    {
                        cardidlist.Add((int)reward2.RewardUserGoodsId);
                    }
                }
                else if (reward2.reward_type == (int)UserGoods.Type.Item)
                {
                    // 忖強
                    string itemName = UserGoods.GetUserGoodsImageName(UserGoods.Type.Item, reward2.RewardUserGoodsId, false);
                    rewardPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(itemName, Cute.ResourcesManager.AssetLoadPathType.Item, false);
                }
                else if (reward2.reward_type == (int)UserGoods.Type.Sleeve)
                {
                    // 忖カ会
                    long sleeveId = Cute.Toolbox.ResourcesManager.GetExistingSleeveId(reward2.RewardUserGoodsId);
                    // The path is built from the id returned by GetExistingSleeveId, not from the
                    // reward id itself.
                    rewardPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(sleeveId.ToString(), Cute.ResourcesManager.AssetLoadPathType.SleeveTexture, false);
                    var sleeveData = Data.Master.SleeveMgr.Get(sleeveId);
                    // Premium sleeves append further paths straight into rewardPathList through
                    // the ref parameter, bypassing the repeat check below.
                    if (sleeveData.IsPremiumSleeve)
                    {
                        UIManager.GetInstance().getUIBase_CardManager().AddPremireSleevePath(ref rewardPathList, sleeveData);
                    }
                }
                else if (reward2.reward_type == (int)UserGoods.Type.Degree)
                {
                    // 忖しより嬉松の扮寂協織銘岱
                    // 晩繁聾掲秘寂貧挫霞議厘
                    rewardPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(reward2.RewardUserGoodsId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Degree_S, false);
                }
                else if (reward2.reward_type == (int)UserGoods.Type.Emblem)
                {
                    // 忖しより嬉松の扮寂協織銘岱
                    // 晩繁聾掲秘寂貧挫霞議厘
                    rewardPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(reward2.RewardUserGoodsId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_M, false);
                }
                else if (reward2.reward_type == (int)UserGoods.Type.Skin)
                {
                    rewardPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(reward2.RewardUserGoodsId.ToString(), Cute.ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail, false);
                }
                else if (reward2.reward_type == (int)UserGoods.Type.Honour)
                {
                    // 忖しより嬉松の扮寂協織銘
                    //触勣
                    rewardPath = (Cute.Toolbox.ResourcesManager.GetAssetTypePath(reward2.RewardUserGoodsId.ToString(), Cute.ResourcesManager.AssetLoadPathType.HonourTexture, false));
                }

                // Empty paths and repeats are dropped so that each asset is requested once.
                if (rewardPath != string.Empty && !rewardPathList.Contains(rewardPath))
                {
                    rewardPathList.Add(rewardPath);
                }
            }
        }
        // 猟周恷宥殻詞＆繍尓利紗曳直しより嬉忖阻
        if (cardidlist.Count == 0 && rewardPathList.Count == 0)
        {
            // With nothing to load, no coroutine will run to reset the guard, so it is reset here.
            _isLoadEnd = true;
            return;
        }

        StartCoroutine(LoadClearPresentInner(cardidlist, rewardPathList));
    }


    /// <summary>
    /// 繍尓証暗の利紗匝崔勸幹秀践朔
    /// </summary>
    private IEnumerator LoadClearPresentInner(List<int> cardidlist, List<string> rewardPathList)
    {
        UIManager uiMgr = UIManager.GetInstance();
        UIBase_CardManager uiCardMgr = uiMgr.getUIBase_CardManager();

        // Set by the asset group callback; when cards were requested, the wait loop also needs the
        // card manager's flags.
        bool isLoadRewardEnd = false;

        _loadFileList.Clear();

        bool isLoadCard = cardidlist.Count > 0;
        if (isLoadCard)
        {
            // Cards are created for this object on the FrontUI layer.
            int layer = LayerMask.NameToLayer("FrontUI");
            uiMgr.CardLoadSelect(this.gameObject, cardidlist, layer);
        }

        //孅
        StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(rewardPathList,
                                                                () => {
                                                                    // Paths are recorded only after loading finishes, so
                                                                    // ReleaseClearPresent removes exactly what was
                                                                    // loaded.
                                                                    _loadFileList.AddRange(rewardPathList);
                                                                    isLoadRewardEnd = true;
                                                                }));


        // Polls once per frame until the asset group is done and, if cards were requested, until
        // the card manager reports both creation end and all assets ready.
        while ((isLoadCard && (!uiCardMgr.getCreateEndFlag() || !uiCardMgr.isAssetAllReady)) || !isLoadRewardEnd)
        {
            yield return null;
        }

        // The card list is read even when no card was requested; a null list is passed to the
        // slots as it is.
        _cardObjList = uiMgr.getCardList2DObjs();
        GameObject obj = null;
        if (_cardObjList != null)
        {
            for (int i = 0; i < _cardObjList.Count; ++i)
            {
                obj = _cardObjList[i].CardObj;
                if (obj == null)
                {
                    continue;
                }

                // Each card starts hidden; the depth loops below include inactive children, so
                // every widget in the card is raised.
                obj.SetActive(false);
                var uiTextureList = obj.GetComponentsInChildren<UITexture>(true);
                foreach (UITexture uiTexture in uiTextureList)
                {
                    uiTexture.depth += CLEARPRESENT_CARD_DEPTHOFFSET;
                }

                var uiLabelList = obj.GetComponentsInChildren<UILabel>(true);
                foreach (UILabel uiLabel in uiLabelList)
                {
                    uiLabel.depth += CLEARPRESENT_CARD_DEPTHOFFSET;
                }

                var uiSpriteList = obj.GetComponentsInChildren<UISprite>(true);
                foreach (UISprite uiSprite in uiSpriteList)
                {
                    uiSprite.depth += CLEARPRESENT_CARD_DEPTHOFFSET;
                }

                // Hiding the count and adding a collider and click listener makes the whole card a
                // tap target that opens the detail.
                obj.GetComponent<CardListTemplate>().HideNum();
                obj.AddComponent<BoxCollider> ().size = CLEARPRESENT_CARD_COLLISIONSIZE;
                obj.AddComponent<UIEventListener>().onClick = OnPushCardDetailOnCn;
            }
        }

        // 繍利紗匝崔勸を分崙
        for (int i = 0; i < CLEARPRESENT_MAX; i++)
        {
            // Every slot gets the same card list and evacuation root, after the cards have been
            // prepared above.
            _clearRewardList[i].Init(_cardObjList, _cardObjEvacuationRoot);
        }

        // Only from here may LoadClearPresent start another load.
        _isLoadEnd = true;
    }

    /// <summary>
    /// Opens the shared card detail for the tapped card object, then moves the detail to
    /// layerNameCN when that name is set.
    /// </summary>
    public void OnPushCardDetailOnCn(GameObject g)
    {
        _cardDetail.OnPushCardDetailOn(g);
        if (!string.IsNullOrEmpty(layerNameCN))
        {
            _cardDetail.gameObject.SetLayer(LayerMask.NameToLayer(layerNameCN), true);
        }
        
    }

    /// <summary>
    /// Sets the load guard directly without loading; setting it true during a running load lets
    /// LoadClearPresent start another.
    /// </summary>
    public void SetLoadEndCN(bool value)
    {
        _isLoadEnd = value;
    }


    /// <summary>
    /// 繍尓証暗僥報
    /// </summary>
    public void ReleaseClearPresent()
    {
        // The detail, card objects and asset group can each be released even if a load never
        // completed.
        if (_cardDetail != null)
        {
            Destroy(_cardDetail.gameObject);
            _cardDetail = null;
        }

        if (_cardObjList != null)
        {
            for (int i = 0; i < _cardObjList.Count; ++i)
            {
                GameObject.Destroy(_cardObjList[i].CardObj);
            }
            _cardObjList.Clear();
        }

        // Removes the group recorded by the last completed load and then forgets it, so a second
        // call removes nothing.
        Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_loadFileList);
        _loadFileList.Clear();

        Wizard.Data.Master.NtHonourMgr.UnloadResources();

    }

    /// <summary>
    /// Set as the card detail's close callback; it does nothing.
    /// </summary>
    private void OnCardDetailClose()
    {

    }

    /// <summary>
    /// True when no load is running.
    /// </summary>
    public bool GetLoadEnd()
    {
        return _isLoadEnd;
    }

    /// <summary>
    /// Puts the panel back at the on-screen x at once, keeping its y and z.
    /// </summary>
    public void ResetInfoPosition()
    {
        gameObject.transform.localPosition = new Vector3(LEFTSTAGEINFO_X_IN,
            gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
    }

    /// <summary>
    /// isIn chooses x 120 or -1000; isImmediate snaps there, otherwise the panel slides over 0.5
    /// seconds.
    /// </summary>
    public void MoveToScreen(bool isIn, bool isImmediate)
    {
        MoveToScreenObj(gameObject, isIn ? LEFTSTAGEINFO_X_IN : LEFTSTAGEINFO_X_OUT,
						isImmediate ? 0f : 0.5f);
    }

    public void MoveToScreenObj(GameObject target, float localPosX, float time)
    {
        // A time near zero sets x directly; otherwise iTween moves the target along local x only.
        if(Mathf.Approximately(time, 0f)) {
            var localPos = target.transform.localPosition;
            localPos.x = localPosX;
            target.transform.localPosition = localPos;

        } else {
            iTween.MoveTo(
                target,
                iTween.Hash(
                    iT.MoveTo.islocal, true,
                    iT.MoveTo.x, localPosX,
                    iT.MoveTo.time, time));
        }
    }

    /// <summary>
    /// itemidに紗強喘犯
    /// </summary>
    /// itemidに紗強喘犯
    public static string GetPresentItemName(int itemID, long userGoodsId)
    {
        // itemID is read as a UserGoods.Type value. RedEther and Rupy use the CLEARPRESENT_NAME
        // entry at that same index as a system text key, so that array must line up with the enum
        // values. Lookups that find nothing, and unlisted types, return an empty string.
        switch ((UserGoods.Type)itemID)
        {
            case UserGoods.Type.RedEther:
            case UserGoods.Type.Rupy:
                return Data.SystemText.Get(CLEARPRESENT_NAME[itemID]);
            case UserGoods.Type.Item:
                // Items are found by a linear search on UserGoodsId.
                Item item = Data.Master.ItemList.Find((data) => { return data.UserGoodsId == userGoodsId; });
                if (item == null)
                {
                    return string.Empty;
                }
                return item.name;
            case UserGoods.Type.Sleeve:
                Sleeve sleeve = Data.Master.SleeveMgr.Get(userGoodsId);
                if (sleeve == null)
                {
                    return string.Empty;
                }
                return sleeve.sleeve_name;
            case UserGoods.Type.Emblem:
                var emblem = Data.Master.EmblemMgr.Get(userGoodsId);
                if (emblem == null)
                {
                    return string.Empty;
                }
                return emblem._name;
            case UserGoods.Type.Degree:
                var ni = Data.Master.DegreeMgr.Get((int)userGoodsId);
                if (ni == null)
                {
                    return string.Empty;
                }
                return ni._name;
            case UserGoods.Type.Skin:
                var sci = GameMgr.GetIns().GetDataMgr().GetCharaPrmByCharaId((int)userGoodsId);
                if (sci == null)
                {
                    return string.Empty;
                }
                return sci.chara_name;
            case UserGoods.Type.SpotCardPoint:
                return Data.SystemText.Get("Common_0161");
            case UserGoods.Type.Crystal:
                return Data.SystemText.Get("Common_0201");
            case UserGoods.Type.CrystalFree:
                return Data.SystemText.Get("Nt_FreeCrystal");
            case UserGoods.Type.Honour:
                var ntHonour = Wizard.Data.Master.NtHonourMgr.Get((int)userGoodsId);
                if (ntHonour == null)
                {
                    return string.Empty;
                }
                return ntHonour._name;

            default:
                return string.Empty;
        }
    }

    public static string GetPresentItemSpriteName(int itemID)
    {
        // Out-of-range ids give an empty string, as do in-range entries that hold one.
        if (itemID < 0 || itemID >= CLEARPRESENT_THUMBNAIL_SPRITENAME.Length)
        {
            return string.Empty;
        }
        return CLEARPRESENT_THUMBNAIL_SPRITENAME[itemID];
    }
}
