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
        private readonly List<BattleLogEntry> _entries = new List<BattleLogEntry>();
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

        /// <summary>
        /// Keeps an entry of the log and, while the log window is there, adds its item made ready
        /// to show (null without the window: nothing is shown then).
        /// </summary>
        private BattleLogItem AddEntry(LogType logType, BattleCardBase card, SkillBase skill, int value)
        {
            _entries.Add(new BattleLogEntry(logType, card, skill, value, card.IsSelfTurn));
            if (_logWindow == null)
            {
                return null;
            }
            var item = CreateLogItem();
            var battleMgr = BattleManagerBase.GetIns();
            item.Setup(card, battleMgr.BattlePlayer, battleMgr, this, card.IsPlayer);
            item.SetTurn(card.IsSelfTurn);
            _logItems.Add(item);
            return item;
        }

        /// <summary>The entries of the log, in the order they came.</summary>
        public IList<BattleLogEntry> Entries { get { return _entries; } }

        /// <summary>One entry per card that gained something from the skill.</summary>
        public void AddLogSkillGain(List<BattleCardBase> targetCards, SkillBase skill, SkillGainType gainType)
        {
            foreach (var card in targetCards)
            {
                var item = AddEntry(LogType.Gain, card, skill, (int)gainType);
                if (item != null)
                {
                    item.SetGain(gainType, skill.SkillPrm.ownerCard, 0, skill);
                }
            }
        }

        /// <summary>One entry per card the skill opened to view (as the opponent's hand cards it chose).</summary>
        public void AddLogOpenCard(List<BattleCardBase> openedCards, SkillBase skill)
        {
            foreach (var card in openedCards)
            {
                var item = AddEntry(LogType.OtherEffect, card, skill, 0);
                if (item != null)
                {
                    item.SetOpenCard();
                    item.SetLogSkill(skill);
                }
            }
        }

        /// <summary>An entry telling that the skill forgot the side's destroyed cards.</summary>
        public void AddLogSkillClearDestroyedCardList(SkillBase skill, BattlePlayerBase player)
        {
            var item = AddEntry(LogType.ClearDestroyedCardList, skill.SkillPrm.ownerCard, skill, 0);
            if (item != null)
            {
                item.SetClearDestroyedCardList(skill);
            }
        }

        /// <summary>A card played from hand.</summary>
        public void AddLogPlay(BattleCardBase card)
        {
            var item = AddEntry(LogType.Play, card, null, card.Cost);
            if (item != null)
            {
                item.SetPlay();
            }
        }

        /// <summary>An attack: the damage the target took and what the attacker took back.</summary>
        public void AddLogAttack(BattleCardBase attacker, BattleCardBase target, int damageToTarget, int damageToAttacker)
        {
            var item = AddEntry(LogType.Attack, target, null, damageToTarget);
            if (item != null)
            {
                item.SetDamageAmount(LogType.Attack, damageToTarget, null);
            }
            if (!target.IsClass)
            {
                item = AddEntry(LogType.AttackCounter, attacker, null, damageToAttacker);
                if (item != null)
                {
                    item.SetDamageAmount(LogType.AttackCounter, damageToAttacker, null);
                }
            }
        }

        /// <summary>A follower evolved, by its side's choice or by a skill.</summary>
        public void AddLogEvolve(BattleCardBase card, SkillBase skill)
        {
            var item = AddEntry(skill == null ? LogType.Evolution : LogType.EvolutionSkill, card, skill, 0);
            if (item == null)
            {
                return;
            }
            if (skill == null)
            {
                item.SetEvolution();
            }
            else
            {
                item.SetEvolutionBySkill(skill);
            }
        }

        /// <summary>The damage a skill dealt to a card.</summary>
        public void AddLogSkillDamage(BattleCardBase card, int damage, SkillBase skill)
        {
            var item = AddEntry(LogType.DamageSkill, card, skill, damage);
            if (item != null)
            {
                item.SetDamageAmount(LogType.DamageSkill, damage, skill);
            }
        }

        /// <summary>Life a card got back, by a skill or without one (drain).</summary>
        public void AddLogHeal(BattleCardBase card, int amount, SkillBase skill)
        {
            var item = AddEntry(skill == null ? LogType.Heal : LogType.HealSkill, card, skill, amount);
            if (item == null)
            {
                return;
            }
            if (skill == null)
            {
                item.SetHeal(amount);
            }
            else
            {
                item.SetHealSkill(skill, amount);
            }
        }

        /// <summary>A card a skill destroyed.</summary>
        public void AddLogDestroy(BattleCardBase card, SkillBase skill)
        {
            var item = AddEntry(LogType.Destroy, card, skill, 0);
            if (item != null)
            {
                item.SetLogSkill(skill);
                item.SetDestroy();
            }
        }

        /// <summary>A card a skill banished.</summary>
        public void AddLogBanish(BattleCardBase card, SkillBase skill)
        {
            var item = AddEntry(LogType.Banish, card, skill, 0);
            if (item != null)
            {
                item.SetLogSkill(skill);
                item.SetBanish();
            }
        }

        /// <summary>Cards a skill summoned, one entry a card.</summary>
        public void AddLogSummon(IEnumerable<BattleCardBase> cards, SkillBase skill)
        {
            foreach (var card in cards)
            {
                var item = AddEntry(LogType.Summon, card, skill, 1);
                if (item != null)
                {
                    item.SetSummon(1, skill);
                }
            }
        }

        /// <summary>Cards a side drew by a skill: one entry, of the side's leader, with their count.</summary>
        public void AddLogDraw(BattlePlayerBase player, List<BattleCardBase> drawCards, SkillBase skill)
        {
            if (player.Class == null || drawCards.Count == 0)
            {
                return;
            }
            var item = AddEntry(LogType.DrawCard, player.Class, skill, drawCards.Count);
            if (item != null)
            {
                item.SetLogSkill(skill);
                item.SetDrawCard(drawCards);
            }
        }

        /// <summary>Cards a skill made and put in a side's hand: one entry, of the side's leader.</summary>
        public void AddLogTokenDraw(BattlePlayerBase player, int count, SkillBase skill)
        {
            if (player.Class == null || count == 0)
            {
                return;
            }
            var item = AddEntry(LogType.DrawToken, player.Class, skill, count);
            if (item != null)
            {
                item.SetLogSkill(skill);
                item.SetDrawToken(count);
            }
        }

        /// <summary>Attack and life a skill added to a card (or took from it, as negative).</summary>
        public void AddLogBuff(BattleCardBase card, int addAttack, int addLife, SkillBase skill)
        {
            var item = AddEntry(LogType.BuffAdd, card, skill, addAttack);
            if (item != null)
            {
                item.SetBuffAdd(addAttack, addLife, false, false, skill, card.IsDead);
            }
        }

        /// <summary>A card a skill returned to its owner's hand.</summary>
        public void AddLogReturnCard(BattleCardBase card, SkillBase skill)
        {
            var item = AddEntry(LogType.ReturnCard, card, skill, 0);
            if (item != null)
            {
                item.SetReturnCard(skill);
            }
        }

        /// <summary>A card a skill discarded from hand.</summary>
        public void AddLogDiscard(BattleCardBase card, SkillBase skill)
        {
            var item = AddEntry(LogType.Discard, card, skill, 0);
            if (item != null)
            {
                item.SetDiscardCard(skill);
            }
        }

        /// <summary>A card a skill changed into another (the new card; the old one given).</summary>
        public void AddLogMetamorphose(BattleCardBase newCard, BattleCardBase oldCard, SkillBase skill)
        {
            var item = AddEntry(LogType.Metamorphose, newCard, skill, oldCard.CardId);
            if (item != null)
            {
                item.SetMetamorphose(oldCard, skill);
            }
        }

        /// <summary>A side's play points (or, when total, its most play points) a skill changed.</summary>
        public void AddLogPp(BattlePlayerBase player, int num, bool isTotal, SkillBase skill)
        {
            if (player.Class == null)
            {
                return;
            }
            var item = AddEntry(isTotal ? LogType.PPMax : LogType.PP, player.Class, skill, num);
            if (item != null)
            {
                item.SetChangePP(num, isTotal, skill);
            }
        }

        /// <summary>A side's evolution points a skill changed.</summary>
        public void AddLogEp(BattlePlayerBase player, int num, SkillBase skill)
        {
            if (player.Class == null)
            {
                return;
            }
            var item = AddEntry(LogType.EP, player.Class, skill, num);
            if (item != null)
            {
                item.SetEP(num, skill);
            }
        }

        /// <summary>A card's cost a skill changed by the number.</summary>
        public void AddLogCostChange(BattleCardBase card, int num, SkillBase skill)
        {
            var item = AddEntry(LogType.AddCost, card, skill, num);
            if (item != null)
            {
                item.SetCostChangeCalculate(num, skill);
            }
        }

        /// <summary>A skill a card got from another skill.</summary>
        public void AddLogAttachSkill(BattleCardBase card, SkillBase attachedSkill, SkillBase skill)
        {
            var item = AddEntry(LogType.AttachSkill, card, skill, 0);
            if (item != null)
            {
                item.SetAttachSkill(attachedSkill, skill);
            }
        }

        /// <summary>A card a skill took its skills from.</summary>
        public void AddLogLose(BattleCardBase card, SkillBase skill)
        {
            var item = AddEntry(LogType.Lose, card, skill, 0);
            if (item != null)
            {
                item.SetLose(skill);
            }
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
            AddLogPlay(card);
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

        /// <summary>Forgets the whole log and its window, as the battle ends.</summary>
        public void Clear()
        {
            foreach (var item in _logItems)
            {
                DestroyLogItem(item);
            }
            _logItems.Clear();
            _entries.Clear();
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
                // the window was the battle's own: it goes with it
                Object.Destroy(_logWindow.gameObject);
                _logWindow = null;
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
