using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard.Battle.UI
{
    /// <summary>
    /// The battle log: an entry for each thing that happens (a card played, a skill's gain, a list
    /// of destroyed cards cleared), kept in order and shown in the log window, and the log button
    /// that opens it.
    /// </summary>
    public class BattleLogManager
    {
        /// <summary>The prefab of one log entry.</summary>
        public const string LOG_ITEM_PREFAB_PATH = "Prefab/UI/Battle/BattleLogItem";

        private static BattleLogManager _instance;

        private readonly List<BattleLogItem> _logItems = new List<BattleLogItem>();
        private readonly List<BattleCardBase> _enemyFusionCards = new List<BattleCardBase>();
        private readonly Dictionary<bool, List<int>> _destroyedCardIds = new Dictionary<bool, List<int>> { { true, new List<int>() }, { false, new List<int>() } };
        // The cards each side played and lost, one list a turn of the side, for the card log tabs
        // and the result's statistics.
        private readonly Dictionary<bool, List<TurnCardIds>> _playCardLog = new Dictionary<bool, List<TurnCardIds>> { { true, new List<TurnCardIds>() }, { false, new List<TurnCardIds>() } };
        private readonly Dictionary<bool, List<TurnCardIds>> _destructionLog = new Dictionary<bool, List<TurnCardIds>> { { true, new List<TurnCardIds>() }, { false, new List<TurnCardIds>() } };

        private class TurnCardIds
        {
            public int Turn;
            public readonly List<int> CardIds = new List<int>();
        }
        private int _buttonDisableCount;

        /// <summary>The window the log is shown in; set when the battle's UI is built.</summary>
        public BattleLogWindow _logWindow;
        /// <summary>The log button.</summary>
        public UIButton _logButton;
        /// <summary>The entry (and sub entry) last touched, so touching another lets go of it.</summary>
        public BattleLogItem _clickLogItem;
        public BattleLogItem _clickSubLogItem;

        public static BattleLogManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new BattleLogManager();
            }
            return _instance;
        }

        public bool IsOpen { get; private set; }

        public IList<BattleLogItem> LogItems { get { return _logItems; } }

        /// <summary>The opponent's cards in hand known to have been fused, in the order they were.</summary>
        public IEnumerable<BattleCardBase> EnemyFusionCard { get { return _enemyFusionCards; } }

        public void AddEnemyFusionCard(BattleCardBase card)
        {
            _enemyFusionCards.Remove(card);
            _enemyFusionCards.Add(card);
        }

        /// <summary>Fused cards in the order they were fused.</summary>
        public int GetFusionOrder(BattleCardBase a, BattleCardBase b)
        {
            return _enemyFusionCards.IndexOf(a) - _enemyFusionCards.IndexOf(b);
        }

        #region window and button

        public void ShowLog(BattleLogWindow.BattleLogType logType, bool isPlayer)
        {
            if (_logWindow != null)
            {
                _logWindow.Show(logType, isPlayer);
            }
            IsOpen = true;
        }

        public void HideLog()
        {
            if (_logWindow != null)
            {
                _logWindow.Hide();
            }
            IsOpen = false;
        }

        /// <summary>
        /// The log button can't be pressed while something is chosen. Every DisableButton must be
        /// matched by an EnableButton before it can be pressed again.
        /// </summary>
        public void DisableButton()
        {
            _buttonDisableCount++;
            SetButtonEnabled(false);
        }

        public void EnableButton()
        {
            if (_buttonDisableCount > 0)
            {
                _buttonDisableCount--;
            }
            if (_buttonDisableCount == 0)
            {
                SetButtonEnabled(true);
            }
        }

        private void SetButtonEnabled(bool isEnabled)
        {
            if (_logButton != null)
            {
                _logButton.isEnabled = isEnabled;
            }
        }

        #endregion

        #region entries

        /// <summary>Adds an entry for the card, made ready to show.</summary>
        private BattleLogItem AddLogItem(BattleCardBase card)
        {
            var item = CreateLogItem();
            var battleMgr = BattleManagerBase.GetIns();
            item.Setup(card, battleMgr.BattlePlayer, battleMgr, this, card.IsPlayer);
            item.SetTurn(card.IsSelfTurn);
            _logItems.Add(item);
            return item;
        }

        /// <summary>One entry per card that gained something from the skill.</summary>
        public void AddLogSkillGain(List<BattleCardBase> targetCards, SkillBase skill, SkillGainType gainType)
        {
            foreach (var card in targetCards)
            {
                AddLogItem(card).SetGain(gainType, skill.SkillPrm.ownerCard, 0, skill);
            }
        }

        /// <summary>One entry per card the skill opened to view (as the opponent's hand cards it chose).</summary>
        public void AddLogOpenCard(List<BattleCardBase> openedCards, SkillBase skill)
        {
            foreach (var card in openedCards)
            {
                var item = AddLogItem(card);
                item.SetOpenCard();
                item.SetLogSkill(skill);
            }
        }

        /// <summary>An entry telling that the skill forgot the side's destroyed cards.</summary>
        public void AddLogSkillClearDestroyedCardList(SkillBase skill, BattlePlayerBase player)
        {
            AddLogItem(skill.SkillPrm.ownerCard).SetClearDestroyedCardList(skill);
        }

        /// <summary>
        /// Records a destroyed card of a side, in the turn of its side it was destroyed in, for the
        /// destruction tab.
        /// </summary>
        public void AddDestroyedCard(BattleCardBase card, int turn)
        {
            _destroyedCardIds[card.IsPlayer].Add(card.CardId);
            AddToTurn(_destructionLog[card.IsPlayer], turn, card.CardId);
            AddToTab(BattleLogWindow.BattleLogType.Destruction, card);
        }

        /// <summary>Records a card a side played, in that side's turn, for the play tab.</summary>
        public void AddPlayCard(BattleCardBase card, int turn)
        {
            AddToTurn(_playCardLog[card.IsPlayer], turn, card.CardId);
            AddToTab(BattleLogWindow.BattleLogType.PlayCardLog, card);
        }

        /// <summary>
        /// The ids of the cards a side played (the play log) or lost (the destruction log), one
        /// list a turn in which there were any, in the order they came. Other logs have none.
        /// </summary>
        public List<List<int>> GetCardIdListList(BattleLogWindow.BattleLogType logType, bool isPlayer)
        {
            List<TurnCardIds> log;
            switch (logType)
            {
                case BattleLogWindow.BattleLogType.PlayCardLog:
                    log = _playCardLog[isPlayer];
                    break;
                case BattleLogWindow.BattleLogType.Destruction:
                    log = _destructionLog[isPlayer];
                    break;
                default:
                    return new List<List<int>>();
            }
            return log.Select(t => new List<int>(t.CardIds)).ToList();
        }

        /// <summary>
        /// The window's object of a log: a side's play or destruction tab, the battle tab or the
        /// information tab. Null while there is no window.
        /// </summary>
        public GameObject GetLogObject(BattleLogWindow.BattleLogType logType, bool isPlayer)
        {
            if (_logWindow == null)
            {
                return null;
            }
            switch (logType)
            {
                case BattleLogWindow.BattleLogType.PlayCardLog:
                    return isPlayer ? _logWindow._pPlayCardLog : _logWindow._ePlayCardLog;
                case BattleLogWindow.BattleLogType.Destruction:
                    return isPlayer ? _logWindow._pDestLog : _logWindow._eDestLog;
                case BattleLogWindow.BattleLogType.Battle:
                    return _logWindow._battleTab;
                default:
                    return _logWindow._informationTab != null ? _logWindow._informationTab.gameObject : null;
            }
        }

        private static void AddToTurn(List<TurnCardIds> log, int turn, int cardId)
        {
            TurnCardIds last = log.Count > 0 ? log[log.Count - 1] : null;
            if (last == null || last.Turn != turn)
            {
                last = new TurnCardIds { Turn = turn };
                log.Add(last);
            }
            last.CardIds.Add(cardId);
        }

        private void AddToTab(BattleLogWindow.BattleLogType logType, BattleCardBase card)
        {
            GameObject tabObject = GetLogObject(logType, card.IsPlayer);
            BattleLogTabCardLog tab = tabObject != null ? tabObject.GetComponent<BattleLogTabCardLog>() : null;
            if (tab != null)
            {
                tab.OnAddItem(card);
            }
        }

        public IList<int> GetDestroyedCardIds(bool isPlayer)
        {
            return _destroyedCardIds[isPlayer];
        }

        public void ClearDestroyedCardList(bool isPlayer)
        {
            _destroyedCardIds[isPlayer].Clear();
        }

        /// <summary>Forgets the whole log, as the battle ends.</summary>
        public void Clear()
        {
            foreach (var item in _logItems)
            {
                DestroyLogItem(item);
            }
            _logItems.Clear();
            _enemyFusionCards.Clear();
            _destroyedCardIds[true].Clear();
            _destroyedCardIds[false].Clear();
            foreach (bool isPlayer in new[] { true, false })
            {
                _playCardLog[isPlayer].Clear();
                _destructionLog[isPlayer].Clear();
            }
            _clickLogItem = null;
            _clickSubLogItem = null;
            _buttonDisableCount = 0;
            IsOpen = false;
            if (_logWindow != null)
            {
                _logWindow.Clear();
            }
        }

        #endregion

        #region entry objects

        public static BattleLogItem CreateLogItem()
        {
            var prefab = Cute.Toolbox.ResourcesManager.LoadObject<GameObject>(LOG_ITEM_PREFAB_PATH);
            var itemObject = prefab != null ? Object.Instantiate(prefab) : new GameObject("BattleLogItem");
            return itemObject.GetComponent<BattleLogItem>() ?? itemObject.AddComponent<BattleLogItem>();
        }

        public static void DestroyLogItem(BattleLogItem item)
        {
            if (item != null)
            {
                Object.Destroy(item.gameObject);
            }
        }

        /// <summary>An entry for a buff on the card, as the detail panel lists them.</summary>
        public static BattleLogItem CreateBuffLogItem(BattleCardBase card, BattleCardBase detailCard, bool isRobBuff, bool? isPlayer, bool isReserveTokenDraw, BattleLogItem.CardTextureOption textureOption)
        {
            var item = CreateLogItem();
            var battleMgr = BattleManagerBase.GetIns();
            item.Setup(card, battleMgr.BattlePlayer, battleMgr, GetInstance(), card.IsPlayer, textureOption, detailCard, isPlayer, isRobBuff);
            return item;
        }

        /// <summary>The normal card of a premium one; a normal card is itself.</summary>
        public static int ConvertPremiumIdToNormalId(int cardId)
        {
            var parameter = CardMaster.GetInstanceForBattle().GetCardParameterFromId(cardId);
            return parameter != null ? parameter.NormalCardId : cardId;
        }

        /// <summary>Cards in the play log by their normal card's id.</summary>
        public static int CompareIdInPlayCardLog(int a, int b)
        {
            return ConvertPremiumIdToNormalId(a).CompareTo(ConvertPremiumIdToNormalId(b));
        }

        #endregion
    }
}
