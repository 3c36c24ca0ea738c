/*
 * Builds the information tab: a table of battle values for the side chosen by _isPlayer. Build
 * clears the table and rebuilds it in a fixed order. First comes one row for each
 * Data.Master.BattleInfo entry whose condition passes, then the deck self-summon cards (own side
 * only, and not while watching), then a block for each fusion card with its detail rows. Every row
 * is a prefab instantiated under _content by CreateInfoItem and wired to the shared scroll view
 * and the log window's drag handlers. SetUp must come before Show, and the side buttons rebuild
 * everything through ChangePlayer. Card costs used for sorting are cached in a static dictionary
 * shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard.Battle.UI
{
    public class BattleLogTabInformation : MonoBehaviour
    {
        [SerializeField]
        private UIButton _playerButton;
        [SerializeField]
        private UIButton _enemyButton;
        [SerializeField]
        private UILabel _playerLabel;
        [SerializeField]
        private UILabel _enemyLabel;
        [SerializeField]
        private UITable _content;
        [SerializeField]
        private UIPanel _panel;
        [SerializeField]
        private UIScrollView _scrollview;
	
        /// <summary>
        /// Selects the side whose battle data fills the rows. It is set to true by each SetUp and
        /// changed only by ChangePlayer.
        /// </summary>
        private bool _isPlayer = true;
        private UISprite _playerSprite;
        private UISprite _enemySprite;
        private BattleLogWindow _logWindow;
        private const string ITEM_PREFAB = "Prefab/UI/Log/BattleLogInfoItem";
        private const string FUSION_INFO_PREFAB = "Prefab/UI/Log/BattleLogFusionInfoItem";
        private const string SEPARATOR_PREFAB = "Prefab/UI/Log/BattleLogInfoSeparatorItem";

        public UIPanel Panel
        {
            get { return _panel; }
        }

        public void SetUp(BattleLogWindow logWindow)
        {
            _isPlayer = true;
            _logWindow = logWindow;
            
            var gameMgr = GameMgr.GetIns();
            // Watching a live battle (watching and not a replay) uses a different pair of side
            // labels.
            _playerLabel.text = gameMgr.IsWatchBattle && !gameMgr.IsReplayBattle
                ? Data.SystemText.Get("RoomBattle_0031")
                : Data.SystemText.Get("BattleLog_0140");
            _enemyLabel.text = gameMgr.IsWatchBattle && !gameMgr.IsReplayBattle
                ? Data.SystemText.Get("RoomBattle_0032")
                : Data.SystemText.Get("BattleLog_0137");

            // The sound manager is fetched once and captured by both click handlers.
            var soundMgr = gameMgr.GetSoundMgr();
            _playerSprite = _playerButton.GetComponent<UISprite>();
            _playerButton.onClick.Clear();
            // The handlers themselves reject a click on the current side, because ChangePlayer has
            // no such check.
            _playerButton.onClick.Add(new EventDelegate(() =>
            {
                if (_isPlayer) return;
                soundMgr.PlaySe(Se.TYPE.SYS_TOGGLE_ON);
                ChangePlayer(true);
            }));

            _enemySprite = _enemyButton.GetComponent<UISprite>();
            _enemyButton.onClick.Clear();
            _enemyButton.onClick.Add(new EventDelegate(() =>
            {
                if (!_isPlayer) return;
                soundMgr.PlaySe(Se.TYPE.SYS_TOGGLE_ON);
                ChangePlayer(false);
            }));

            // The initial sprites mark the player side as selected, matching _isPlayer being reset
            // to true above.
            _playerSprite.spriteName = _playerButton.pressedSprite;
            _playerButton.normalSprite = _playerSprite.spriteName;
            _enemySprite.spriteName = _enemyButton.disabledSprite;
            _enemyButton.normalSprite = _enemySprite.spriteName;
        }

        public void Show()
        {
            _logWindow.SetSwipeEvent();
            // The title is written to the log window's shared title label, not to a label owned by
            // this tab.
            _logWindow._mainPanelTitle.text = Data.SystemText.Get("BattleInfo_Title");

            var battleMgr = BattleManagerBase.GetIns();
            // This step always uses BattleEnemy's class card, whichever side is selected.
            BattleCardBase enemy = battleMgr.BattleEnemy.Class;

            DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
            // If the enemy chara id held by the data manager differs from that card's clan,
            // CreateParameter is run on the card before the rows are built.
            if (dataMgr.GetEnemyCharaId() != (int) enemy.BaseParameter.Clan)
            {
                enemy.CreateParameter();
            }

            Build();
        }

        private void Build()
        {
            // Rows from earlier builds are destroyed, so each build starts from an empty table.
            NGUITools.DestroyChildren(_content.transform);
            _scrollview.ResetPosition();

            var systemText = Data.SystemText;
            // Rows follow the master table's order, and each desc key is resolved through
            // SystemText before use.
            foreach (var row in Data.Master.BattleInfo)
            {
                var desc = systemText.Get(row.Desc);
                AddItem(row.Condition, row.Value, desc);
            }

            AddDeckSummonCards();

            // The table is laid out and the scroll reset after the first two sections, and again
            // after the fusion rows are added.
            _content.Reposition();
            _scrollview.ResetPosition();

            AddFusionInfo();

            _content.Reposition();
            _scrollview.ResetPosition();
        }

        private void AddItem(string conditionText, string valueText, string desc)
        {
            // Conditions and values are evaluated against the chosen side's info pair. The local
            // named enemy is the class card of the side picked by _isPlayer, not necessarily the
            // opponent.
            BattleManagerBase battleMgr = BattleManagerBase.GetIns();
            BattlePlayerReadOnlyInfoPair playerInfoPair = battleMgr.GetBattlePlayerInfoPair(_isPlayer);
            BattleCardBase enemy = battleMgr.GetBattlePlayer(_isPlayer).Class;

            // 条件を満たしているか判定
            if (string.IsNullOrEmpty(conditionText) == false)
            {
                List<SkillFilterCreator.ContentInfo> conditionList = new List<SkillFilterCreator.ContentInfo>();
                List<string> argsList = new List<string>();
                // ParseCondition fills argsList, and each entry becomes one condition filter built
                // against that class card.
                SkillCreator.ParseCondition(conditionText, ref conditionList, ref argsList);

                ConditionSkillFilterCollection filterCollection = new ConditionSkillFilterCollection();

                foreach (var args in argsList)
                {
                    SkillFilterCreator.SetupCondition(filterCollection, args, enemy, null);
                }

                var conditionValue = new SkillOptionValue("");
                conditionValue.SetupFilterVariable(playerInfoPair, null, enemy, false, null, null);
                var conditionSkillOption = new SkillConditionCheckerOption();
                // If the combined filters reject the class card, the method returns before any row
                // is created, so the entry is simply absent.
                if (filterCollection.Filtering(playerInfoPair, null, enemy, conditionSkillOption, conditionValue, false,
                    null) == false)
                {
                    return;
                }
            }

            // 表示用の値取得
            var cardValue = new SkillOptionValue("v=" + valueText);
            cardValue.SetupFilterVariable(playerInfoPair, null, enemy, false, null, null);
            var value = cardValue.GetInt(SkillFilterCreator.ContentKeyword.v);

            BattleLogInfoItem item = CreateInfoItem(ITEM_PREFAB);
            item.SetDescValue(desc, value.ToString());
        }

        /// <summary>
        /// 融合情報の詳細情報を追加する
        /// </summary>
        /// <param name="card">融合先のユニットカード</param>
        /// <param name="parent">追加先の親オブジェクト</param>
        /// <param name="conditionText">表示条件</param>
        /// <param name="valueText">表示テキスト</param>
        /// <param name="desc">表示するdesc</param>
        private void AddFusionDetailInfo(BattleCardBase card, Transform parent, string conditionText, string valueText,
            string desc)
        {
            // This follows AddItem, but the filters and the value run against the fusion card,
            // with the private card check skipped.
            var battleMgr = BattleManagerBase.GetIns();
            BattlePlayerReadOnlyInfoPair playerInfoPair = battleMgr.GetBattlePlayerInfoPair(_isPlayer);
            BattleCardBase enemy = battleMgr.GetBattlePlayer(_isPlayer).Class;

            // 条件を満たしているか判定
            if (string.IsNullOrEmpty(conditionText) == false)
            {
                // A row is created only inside this branch, so an entry with an empty condition
                // adds nothing here, unlike AddItem.
                List<SkillFilterCreator.ContentInfo> conditionList = new List<SkillFilterCreator.ContentInfo>();
                List<string> argsList = new List<string>();
                SkillCreator.ParseCondition(conditionText, ref conditionList, ref argsList);

                var filterCollection = new ConditionSkillFilterCollection();

                foreach (string args in argsList)
                {
                    SkillFilterCreator.SetupCondition(filterCollection, args, enemy, null);
                }

                var conditionCardValue = new SkillOptionValue("");
                conditionCardValue.SetupFilterVariable(playerInfoPair, null, enemy, false, null, null);
                var conditionSkillOption = new SkillConditionCheckerOption();
                // The same option object that carries this flag is passed to the value evaluation
                // below.
                conditionSkillOption.IsSkipPrivateCardCheck = true;
                if (filterCollection.Filtering(playerInfoPair, null, card, conditionSkillOption, conditionCardValue,
                    false,
                    null) == false)
                {
                    return;
                }

                // 表示用の値取得
                var cardValue = new SkillOptionValue("v=" + valueText);
                cardValue.SetupFilterVariable(playerInfoPair, null, card, false, null, conditionSkillOption);
                var value = cardValue.GetInt(SkillFilterCreator.ContentKeyword.v);

                BattleLogInfoItem item = CreateInfoItem(FUSION_INFO_PREFAB);
                item.SetDescValue(desc, value.ToString());
                // Detail rows hide their own separator.
                item.SetActiveSepatator(false);

                // The row is first created under _content by CreateInfoItem and then moved to
                // parent.
                item.transform.SetParent(parent);
            }
        }

        /// <summary>
        /// 詳細テキストを作成
        /// </summary>
        /// <param name="path">プレハブのpath</param>
        private BattleLogInfoItem CreateInfoItem(string path = ITEM_PREFAB)
        {
            // The prefab is loaded from Resources by path and instantiated; a load that yields no
            // GameObject would make obj null.
            GameObject obj = Instantiate(Resources.Load(path)) as GameObject;
            BattleLogInfoItem info = obj.GetComponent<BattleLogInfoItem>();

            // 生成したオブジェクトを子オブジェクト化
            var itemTransform = obj.transform;
            // Scale is reset to one and position to zero under the table, so the table's
            // Reposition alone decides where the row sits.
            itemTransform.parent = _content.gameObject.transform;
            itemTransform.localScale = Vector3.one;
            itemTransform.localPosition = Vector3.zero;

            // ドラッグを親のScrollViewで使えるようにする
            info._widget.GetComponent<UIDragScrollView>().scrollView = _scrollview;
            // Besides scrolling, the widget's drag start, drag and drag end go to the log window's
            // handlers, so swipes over rows reach the window.
            var logEvent = UIEventListener.Get(info._widget);
            logEvent.onDragStart = _logWindow.LogOnDragStart;
            logEvent.onDrag = _logWindow.LogOnDrag;
            logEvent.onDragEnd = _logWindow.LogOnDragEnd;

            return info;
        }

        private void ChangePlayer(bool isPlayer)
        {
            // Nothing checks for an unchanged side here, so every call rebuilds the whole table;
            // the button handlers do that filtering.
            _isPlayer = isPlayer;
            if (isPlayer)
            {
                _playerSprite.spriteName = _playerButton.pressedSprite;
                _playerButton.normalSprite = _playerSprite.spriteName;
                _enemySprite.spriteName = _enemyButton.disabledSprite;
                _enemyButton.normalSprite = _enemySprite.spriteName;
            }
            else
            {
                _enemySprite.spriteName = _enemyButton.pressedSprite;
                _enemyButton.normalSprite = _enemySprite.spriteName;
                _playerSprite.spriteName = _playerButton.disabledSprite;
                _playerButton.normalSprite = _playerSprite.spriteName;
            }

            // A selected log item is deselected before the rebuild destroys and replaces the rows.
            var logMgr = BattleLogManager.GetInstance();
            if (logMgr._clickLogItem != null)
            {
                logMgr._clickLogItem.OnUnClickLog();
            }

            // All three sections are rebuilt for the new side.
            Build();
        }

        public void AddDeckSummonCards()
        {
            // 霊戦のプレイヤー以外、敵プレイヤー・リプレイ・観戦では表示しない
            if (!_isPlayer || GameMgr.GetIns().IsWatchBattle) return;

            var battleMgr = BattleManagerBase.GetIns();
            var player = battleMgr.BattlePlayer;

            // The list holds every deck skill card with a deck self-summon skill, and the same
            // card id can appear more than once.
            var summonCards = player.DeckSkillCardList.Where(c => c.Skills.Any(s =>
                s is Skill_summon_card && ((Skill_summon_card) s).IsDeckSelfSummon)).ToList();
            if (summonCards.Count == 0) return;

            // カードIDとバトルカードのディクショナリを作成
            //key = カードMID ,value = バトルカード
            Dictionary<int, BattleCardBase> summonCardsDictionary = new Dictionary<int, BattleCardBase>();
            // Only the first card found for each normalized id is kept, and later duplicates are
            // ignored.
            for (int i = 0; i < summonCards.Count; i++)
            {
                var card = summonCards[i];
                // プレミアの場合は設計書の処理に従い登場在庫に通常IDで加算するため、プレミアパターンも通常IDで扱う
                int cardMidNormalType = BattleLogManager.ConvertPremiumIdToNormalId(card.CardId);
                if (!summonCardsDictionary.ContainsKey(cardMidNormalType))
                {
                    summonCardsDictionary.Add(cardMidNormalType, card);
                }
            }

            // オブジェクトを追加
            BattleLogInfoItem item = CreateInfoItem();
            // This header row has an empty value text and shows the summon area. Its inner UITable
            // receives the card items below.
            item.SetDescValue(Data.SystemText.Get("Battle_0504"), "");
            item._summon.SetActive(true);
            item._normalSeparator.SetActive(false);
            var table = item.GetComponentInChildren<UITable>(); ;

            // Counts are taken per normalized id. For example, a normal copy of card X, a premium
            // copy of X and one card Y give X = 2 and Y = 1.
            Dictionary<int, int> summonCardCount = new Dictionary<int, int>();
            foreach (var showCard in summonCards)
            {
                // プレミアの場合は設計書の処理に従い登場在庫に通常IDで加算するため、プレミアパターンも通常IDで扱う
                int cardMidNormalType = BattleLogManager.ConvertPremiumIdToNormalId(showCard.CardId);
                if (summonCardCount.ContainsKey(cardMidNormalType))
                {
                    ++summonCardCount[cardMidNormalType];
                }
                else
                {
                    summonCardCount[cardMidNormalType] = 1;
                }
            }

            // ソートする（このあとoffsetを使って値を取得するため、ソートを外部に持たせる）
            var summonKeyList = new List<int>(summonCardCount.Keys);
            // Ids are ordered by ascending cost, and ties fall back to CompareIdInPlayCardLog.
            summonKeyList.Sort(CompareIdByCost);

            BattleLogManager logMgr = BattleLogManager.GetInstance();
            List<BattleLogItem> summonCardList = new List<BattleLogItem>();

            // offset is the card's position in the sorted order and becomes the item's object
            // name.
            int offset = 0;
            foreach (var summonKey in summonKeyList)
            {
                // An item in summonCardList whose card has the same normalized id is updated in
                // place; otherwise a new item is created.
                int objectIndex = GetDeckSummonCardObjectIndex(summonCardList, summonKey);
                int count = summonCardCount[summonKey];
                var summonCard = summonCardsDictionary[summonKey];

                if (objectIndex != -1)
                {
                    var object_ = summonCardList[objectIndex];
                    // オプションの表示IDがプレミアかどうかを取り出す
                    object_.ReplaceDeckSummonLogCard(summonCard);
                    object_.gameObject.name = offset.ToString();
                    object_.UpdateBattleLogCardCount(count);
                }
                else
                {
                    // ログアイテムの用紙を作成する
                    BattleLogItem object_ = BattleLogManager.CreateLogItem();
                    // If no item could be created, that id is skipped and offset is not advanced.
                    if (object_ == null) continue;

                    // New items drop the dummy frame, grey the card texture and force the normal
                    // texture; SetDeckSummonCardList then receives the copy count.
                    object_.SetActiveDammyFrame(false);
                    object_.SetCardTextureColorToGrey();
                    object_.Setup(summonCard, player, battleMgr, logMgr, false,
                        BattleLogItem.CardTextureOption.ForceNormal);
                    // オプションの表示IDがプレミアかどうかを取り出す
                    object_.ReplaceDeckSummonLogCard(summonCard);
                    object_.gameObject.name = offset.ToString();
                    object_.SetDeckSummonCardList(count);

                    summonCardList.Add(object_);

                    // Items go under the header row's inner table with scale and position reset,
                    // so that table lays them out.
                    object_.transform.parent = table.transform;
                    object_.transform.localScale = Vector3.one;
                    object_.transform.localPosition = Vector3.zero;
                    object_.gameObject.SetActive(true);
                }

                offset++;
            }

            // The inner table is laid out once, after all the card items exist.
            table.Reposition();

            // セパレーターを追加
            CreateInfoItem(SEPARATOR_PREFAB);
        }

        /// <summary>
        /// コストによるソート
        /// </summary>
        /// <returns>0未満:xが前, 0:変化なし, 0より大きい:yが前</returns>
        private static int CompareIdByCost(int a, int b)
        {
            // For example, costs 2 and 5 return -3, which puts the cheaper card first.
            int costA = GetCardCost(a);
            int costB = GetCardCost(b);

            if (costA != costB)
            {
                return costA - costB;
            }

            // Equal costs fall back to CompareIdInPlayCardLog for the order.
            return BattleLogManager.CompareIdInPlayCardLog(a, b);
        }

        public void AddFusionInfo()
        {
            var battleMgr = BattleManagerBase.GetIns();

            //融合情報のカードのリスト
            List<BattleCardBase> sortedFusionCards = _isPlayer
                ? battleMgr.BattlePlayer.HandCardList.Where(c => c.SkillApplyInformation.FusionIngredients.Count > 0).ToList()
                : BattleLogManager.GetInstance().EnemyFusionCard.ToList();
            if (sortedFusionCards.Count == 0) return;

            // Cards are sorted by cost, then by id, then by the log manager's fusion order.
            sortedFusionCards.Sort(CompareFusionCard);

            // オブジェクトを追加
            BattleLogManager logMgr = BattleLogManager.GetInstance();
            foreach (var card in sortedFusionCards)
            {
                // Each fusion card gets a header row with the fusion ailment element shown. Its
                // detail rows and a separator follow it in _content.
                BattleLogInfoItem item = CreateInfoItem();
                item.SetDescValue(Data.SystemText.Get("Battle_0509"), "");
                item._summon.SetActive(true);
                item._normalSeparator.SetActive(false);
                item.FusionAliment.SetActive(true);

                var table = item.GetComponentInChildren<UITable>(); ;

                BattleLogItem object_ = BattleLogManager.CreateLogItem();
                // If no item could be created, that card's detail rows and separator are skipped,
                // but its header row stays.
                if (object_ == null) continue;

                object_.SetActiveDammyFrame(false);
                object_.SetCardTextureColorToGrey();
                object_.Setup(card, battleMgr.BattlePlayer, battleMgr, logMgr, false,
                    BattleLogItem.CardTextureOption.ForceNormal);
                // Each block holds a single card, so every card item gets the fixed name "0".
                object_.gameObject.name = "0";
                object_.SetFusionInfoList();

                object_.transform.parent = table.transform;
                object_.transform.localScale = Vector3.one;
                object_.transform.localPosition = Vector3.zero;
                object_.gameObject.SetActive(true);

                // Every FusionBattleInfo row is checked against this card, and only passing rows
                // are added.
                foreach (var row in Data.Master.FusionBattleInfo)
                {
                    AddFusionDetailInfo(card, _content.transform, row.Condition, row.Value,
                        Data.SystemText.Get(row.Desc));
                }

                table.Reposition();
                _content.Reposition();
                // セパレーターを追加
                CreateInfoItem(SEPARATOR_PREFAB);
            }
        }

        private static int CompareFusionCard(BattleCardBase a, BattleCardBase b)
        {
            // Cost and id decide the order first; GetFusionOrder breaks ties, such as two copies
            // of the same card.
            int cost = CompareIdByCost(a.CardId, b.CardId);
            if (cost != 0)
                return cost;
            return BattleLogManager.GetInstance().GetFusionOrder(a, b);
        }

        /// <summary>
        /// Maps card id to cost for the lifetime of the class. It is filled on the first lookup of
        /// each id through CardMaster, and premium and normal ids are cached separately.
        /// </summary>
        private static Dictionary<int, int> _costCache = new Dictionary<int, int>();

        private static int GetCardCost(int id)
        {
            if (!_costCache.Keys.Contains(id))
            {
                var cost = CardMaster.GetInstanceForBattle().GetCardParameterFromId(id).Cost;
                _costCache.Add(id, cost);
            }

            return _costCache[id];
        }

        private static int GetDeckSummonCardObjectIndex(List<BattleLogItem> list, int id)
        {
            // Returns the first index whose card's id, normalized from premium, equals id, or -1
            // if there is none.
            for (int i = 0; i < list.Count; i++)
            {
                // プレミアは通常IDに変換する
                if (BattleLogManager.ConvertPremiumIdToNormalId(list[i].GetCard().CardId) == id)
                    return i;
            }

            return -1;
        }

        private static int GetFusionCardObjectIndex(List<BattleLogItem> list, int index)
        {
            // Returns the first index whose card has the given Index, or -1 if there is none.
            for (int i = 0; i < list.Count; i++)
            {
                if (index == list[i].GetCard().Index)
                    return i;
            }

            return -1;
        }
    }
}
