// The start's way through a battle: the player keeps its opening hand (against the computer it puts
// its dear cards back); on each of its turns against the computer it plays the cards that spend the
// most of its play points (as a card dragged past the play line is played, by the battle's touch
// processors; a skill's target chosen), evolves a follower when it may, and attacks with its
// followers (trading with the enemy's where that pays), then ends the turn, until the battle has a
// result; then from the result to my page. On a turn a way names, the battle's own screens: the log
// and the menu's settings, the menu's retire, or an emote.
using System.Linq;
using Wizard.Battle.Phase;
using Wizard.Battle.Touch;
using Wizard.Battle.Tutorial;
using Wizard.Battle.UI;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// The battle shown: the mulligan submitted, each of the player's turns played and ended (on
        /// the turn of the number given, first what onTurn adds), then the result played to its
        /// end (first what result adds), its missions opened and closed, and from its home button my page again (or the
        /// view the battle goes back to; with retry, by the result's retry button, which leads an
        /// arena's battle back to its run).
        /// </summary>
        private void PlayBattle(Player player, UIManager.ViewScene back = UIManager.ViewScene.MyPage, bool retry = false, int turn = 0, System.Action<Player> onTurn = null, System.Action<Player> result = null)
        {
            Add("mulligan", () => IsIdle() && (Battle.GetCurrentPhase() is MulliganPhase || Battle.GetCurrentPhase() is NetworkMulliganPhase), () =>
            {
                // against the computer the opening hand's cards of more than 3 play points are put
                // back, each marked as a drag to the put-back side marks it; else the hand is kept
                if (Battle.SingleMulliganMgr != null)
                {
                    foreach (BattleCardBase card in Battle.SingleMulliganMgr.PlayerMlgCtrl.GetFirstDrawList().Where(c => c.Cost > 3).ToList())
                    {
                        System.Console.WriteLine("mulligan: put back " + card.CardId + " (cost " + card.Cost + ")");
                        Battle.SingleMulliganMgr.PlayerMlgCtrl.RegisterAbandonCard(card);
                    }
                }
                Battle.MulliganSubmit();
            });
            if (onTurn != null)
            {
                Add("turns played until the player's turn " + turn, () => PlayTurns(() => Battle.BattlePlayer.Turn >= turn));
                onTurn(player);
            }
            Add("turns played until the battle has a result", () => PlayTurns(() => false));
            Add("battle result", () => true, () => System.Console.WriteLine("battle over: " + (Battle.IsPlayerWin ? "won" : "lost")));
            result?.Invoke(player);
            // the result's animations played: its buttons have risen to their place; its missions
            // button opens the list of missions (the player closes it), then its home button leaves
            // (where the result hides it, as a story's won battle does, its next button)
            UIButton missions = null;
            // (the rewards of missions the battle achieved show first, in a dialog its button closes)
            Add("tap on the result's missions button", () =>
            {
                DialogBase rewards = UIManager.GetInstance().NowOpenDialog;
                if (rewards != null && rewards.GetComponentInChildren<Wizard.RewardBase>() != null && rewards.GetNowScene() == DialogBase.DialogScene.WAIT)
                {
                    System.Console.WriteLine("the result's rewards: close");
                    player.Tap(rewards.transform.Find("ButtonBase/Button1"));
                    return false;
                }
                return IsResultShown() && (missions = Battle.BattleResultControl.MissionBtnObj.buttons[0]).onClick.Count > 0 && rewards == null;
            }, () => player.Tap(missions));
            DialogBase missionList = null;
            Add("the result's missions: close", () => (missionList = Battle.BattleResultControl._missionDialog) != null && missionList.GetNowScene() == DialogBase.DialogScene.WAIT,
                () => player.Tap(missionList.transform.Find("ButtonBase/Button1")));
            UIButton home = null;
            Add(retry ? "tap on the result's retry button" : "tap on the result's home button", () => IsResultShown() && Battle.BattleResultControl._missionDialog == null
                && (home = (retry || !Battle.BattleResultControl.HomeBtnObj.gameObject.activeSelf ? Battle.BattleResultControl.RetryBtnObj : Battle.BattleResultControl.HomeBtnObj).buttons[0]) != null && home.gameObject.activeInHierarchy && home.onClick.Count > 0, () => player.Tap(home));
            Add(back == UIManager.ViewScene.MyPage ? "my page" : back + " again", () => UIManager.GetInstance().GetCurrentScene() == back);
        }

        /// <summary>
        /// Each of the player's turns: against the computer its cards played and its followers'
        /// attacks made, one at a time, then the turn ended; true once the battle has a result, or
        /// once stop holds as the player may act.
        /// </summary>
        private static bool PlayTurns(System.Func<bool> stop)
        {
            if (!Battle.IsBattleEnd && Battle.BattlePlayer.IsSelfTurn && ChooseTarget())
            {
                return false;
            }
            if (!Battle.IsBattleEnd && IsIdle() && Battle.BattlePlayer.IsSelfTurn && !Battle.TouchControl.HasTouchProcessor && !Battle.IsStopOperate)
            {
                if (stop())
                {
                    return true;
                }
                if (!(Battle is NetworkBattleManagerBase) && (PlayCard() || Evolve() || Attack()))
                {
                    return false;
                }
                System.Console.WriteLine("turn " + Battle.BattlePlayer.Turn + ": end (leaders' life " + Battle.BattlePlayer.Class.Life + " : " + Battle.BattleEnemy.Class.Life
                    + ", followers " + Battle.BattlePlayer.InPlayCards.Count(c => c.IsUnit) + " : " + Battle.BattleEnemy.InPlayCards.Count(c => c.IsUnit)
                    + ", hand " + string.Join(",", Battle.BattlePlayer.HandCardList.Select(c => c.Cost)) + ")");
                Battle.VfxMgr.RegisterSequentialVfx(Battle.OperateMgr.TurnEndOperation(true));
            }
            return Battle.IsBattleEnd;
        }

        /// <summary>
        /// The battle's log from its button: its play tab (the arrow's next page) and its
        /// destruction tab, each side's cards printed, the opponent's by the tab's button; the
        /// log closed. Then the menu from its button: its settings, closed (the menu again), and
        /// its back button; the battle goes on.
        /// </summary>
        private void LogAndSettings(Player player)
        {
            BattleLogWindow window = null;
            Add("tap on the log button", () => IsIdle(), () => player.Tap(Battle.BattleUIContainer.GetComponentInChildren<BattleLogButton>(), "_button"));
            foreach (BattleLogWindow.BattleLogType tab in new[] { BattleLogWindow.BattleLogType.PlayCardLog, BattleLogWindow.BattleLogType.Destruction })
            {
                Add("the log: tap on the right arrow", () => BattleLogManager.GetInstance().IsOpen && (window = BattleLogManager.GetInstance()._logWindow) != null,
                    () => player.Tap(window._rightArrow));
                Add("the log's " + tab + " tab: tap on the opponent's button", () => true, () =>
                {
                    System.Console.WriteLine("the log's " + tab + " tab, yours: " + LogCards(tab, true));
                    player.Tap((tab == BattleLogWindow.BattleLogType.PlayCardLog ? window.PlayCardLog : window.LogDestruction), "_enemyButton");
                    System.Console.WriteLine("the log's " + tab + " tab, the opponent's: " + LogCards(tab, false));
                });
            }
            Add("the log: close", () => true, () => player.Tap(window._closeButton));
            Add("tap on the menu button", () => !BattleLogManager.GetInstance().IsOpen && IsIdle(), () => player.Tap(Battle.MenuButtonObject.transform));
            BattleMenuMgr menu = null;
            Add("the menu: tap on the settings", () => (menu = UnityEngine.Object.FindObjectOfType<BattleMenuMgr>()) != null, () => player.Tap(menu, "_settingButton"));
            DialogBase settings = null;
            Add("the settings: OK", () => (settings = Battle.BattleUIContainer.ButtonControl.SettingMenu) != null && settings.GetNowScene() == DialogBase.DialogScene.WAIT,
                () => player.Tap(settings.transform.Find("ButtonBase/Button1")));
            Add("the menu again: tap on back", () => !Battle.BattleUIContainer.ButtonControl.IsSettingMenuOpen && (menu = UnityEngine.Object.FindObjectOfType<BattleMenuMgr>()) != null,
                () => player.Tap(menu, "_backButton"));
            Add("the battle goes on", () => !Battle.BattlePlayer.PlayerBattleView.IsMenuOpen);
        }

        /// <summary>A side's cards the log's tab shows, in their order.</summary>
        private static string LogCards(BattleLogWindow.BattleLogType tab, bool isPlayer)
        {
            return string.Join(",", BattleLogManager.GetInstance().GetLogObject(tab, isPlayer).GetComponent<BattleLogTabCardLog>().LogGrid.GetChildList()
                .Select(t => t.GetComponent<BattleLogItem>()).Where(item => item != null).Select(item => item.GetCard().CardId));
        }

        /// <summary>
        /// The battle given up from its menu: the menu button, the menu's retire and its
        /// confirmation; the battle ends lost.
        /// </summary>
        private void RetireFromMenu(Player player)
        {
            Add("tap on the menu button", () => IsIdle(), () => player.Tap(Battle.MenuButtonObject.transform));
            BattleMenuMgr menu = null;
            Add("the menu: tap on retire", () => (menu = UnityEngine.Object.FindObjectOfType<BattleMenuMgr>()) != null, () => player.Tap(menu, "_retireButton"));
            DialogBase confirm = null;
            Add("the retire's confirmation: retire", () => (confirm = Battle.BattleUIContainer.ButtonControl.RetireMenu) != null && confirm.GetNowScene() == DialogBase.DialogScene.WAIT,
                () => player.Tap(confirm.transform.Find("ButtonBase/Button1")));
            Add("retired", () => Battle.IsBattleEnd, () => System.Console.WriteLine("retired: " + (Battle.IsPlayerWin ? "won" : "lost")));
        }

        /// <summary>
        /// An emote: the player's leader held until its emote icons open (the touch on it hands on
        /// to the emotes'), let go, the greeting chosen and shown (against another player, sent to
        /// it); then the turns played until the opponent's emote has shown too.
        /// </summary>
        private void SendEmote(Player player)
        {
            Add("press on your leader", () => IsIdle() && !Battle.TouchControl.HasTouchProcessor, () =>
            {
                UnityEngine.Input.SetMouseButton(0, true);
                Battle.TouchControl.RegisterTouchProcessor(TouchProcessorFor(Battle.BattlePlayer.Class));
            });
            Wizard.Battle.Player.Emotion.IPlayerEmotion emotion = null;
            Add("the emotes open: let go", () => (emotion = Battle.BattlePlayer.PlayerEmotion).IsShowing(), () => UnityEngine.Input.SetMouseButton(0, false));
            Add("tap on the greeting", () => !Battle.TouchControl.HasTouchProcessor, () =>
            {
                // what the emotes' touch does as it lets go over an icon (the icons have no place on
                // a drawn field here to hit-test): the icon's emote played, the icons hidden
                UnityEngine.GameObject icon = emotion.IconObjects[0];
                emotion.CancelShowButtons();
                Battle.VfxMgr.RegisterImmediateVfx(Wizard.Battle.View.Vfx.ParallelVfxPlayer.Create(emotion.PlayEmotionFromIconObject(icon), emotion.HideButtons(icon)));
            });
            Add("your emote shown", () => EmoteText(true).gameObject.activeSelf, () => System.Console.WriteLine("emote shown: " + EmoteText(true).labels[0].text));
            Add("turns played until the opponent's emote", () => PlayTurns(() => EmoteText(false).labels[0].text != ""));
            Add("the opponent's emote", () => true, () => System.Console.WriteLine("emote received: " + EmoteText(false).labels[0].text));
        }

        /// <summary>A side's text on the battle's emote panel.</summary>
        private static NguiObjs EmoteText(bool isPlayer)
        {
            Wizard.EmoteUI panel = Battle.BattleUIContainer.GetComponentInChildren<Wizard.EmoteUI>();
            return isPlayer ? panel.EmoteTextP : panel.EmoteTextE;
        }

        /// <summary>The processor the touch control starts for a touch on the card.</summary>
        private static ITouchProcessor TouchProcessorFor(BattleCardBase card)
        {
            return (ITouchProcessor)typeof(TouchControl).GetMethod("CreateTouchProcessor", FIELDS).Invoke(Battle.TouchControl, new object[] { card, GameMgr.GetIns().GetInputMgr() });
        }

        /// <summary>
        /// A class's tutorial battle, played as its manager directs: the mulligan kept, each pop-up
        /// closed by its button, and on each of the player's turns the tutorial's current action
        /// done through the game's own touch paths (the card played, the attack made, the target
        /// chosen, the card evolved), the turn ended when the script leaves it free; then its
        /// result, which goes back to the chapter's scenario.
        /// </summary>
        private void PlayTutorialBattle(Player player)
        {
            Add("mulligan: keep the hand", () => IsIdle() && Battle is TutorialBattleMgrBase && (Battle.GetCurrentPhase() is MulliganPhase || Battle.BattlePlayer.Turn > 0),
                () => { if (Battle.GetCurrentPhase() is MulliganPhase) { Battle.MulliganSubmit(); } });
            string last = null;
            float tappedAt = -1f;
            Add("the tutorial's actions followed until the battle has a result", () =>
            {
                DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
                TutorialAction action = CurrentTutorialAction();
                string now = action == null ? "none" : action.actionType + " " + action.targetCardID1 + " " + action.targetCardID2;
                if (now != last)
                {
                    System.Console.WriteLine("tutorial: turn " + Battle.BattlePlayer.Turn + ", action " + now + " (hand " + string.Join(",", Battle.BattlePlayer.HandCardList.Select(c => c.CardId)) + "; field " + string.Join(",", Battle.BattlePlayer.InPlayCards.Select(c => c.CardId + (c.IsEvolution ? " (evolved)" : "")))
                        + "; enemy's hand " + string.Join(",", Battle.BattleEnemy.HandCardList.Select(c => c.CardId)) + "; enemy's field " + string.Join(",", Battle.BattleEnemy.InPlayCards.Select(c => c.CardId)) + "; pp " + Battle.BattlePlayer.Pp + "/" + Battle.BattleEnemy.Pp + ")");
                    last = now;
                }
                if (Battle.IsBattleEnd)
                {
                    return true;
                }
                if (dialog != null)
                {
                    if (dialog.GetNowScene() == DialogBase.DialogScene.WAIT)
                    {
                        System.Console.WriteLine("tutorial: pop-up closed");
                        player.Tap(dialog.transform.Find("ButtonBase/Button1"));
                    }
                    return false;
                }
                if (action != null && (action.actionType == TutorialAction.ActionType.SELECT_ENEMY || action.actionType == TutorialAction.ActionType.SELECT_SELF))
                {
                    SelectTarget(action);
                    return false;
                }
                // the evolve from the detail panel (the cards are not touched until it is done):
                // the panel's evolve button tapped once the panel shows the card; its confirmation
                // is a dialog, whose button evolves the card
                DetailPanelControl detail = Battle.DetailMgr.DetailPanelControl;
                if (action != null && action.actionType == TutorialAction.ActionType.EVOLVE_OPEN_DIALOGUE)
                {
                    if (detail.IsShow && detail.EvolveButton.gameObject.activeInHierarchy && detail.EvolveButton.isEnabled && UnityEngine.Time.time - tappedAt > PACE)
                    {
                        tappedAt = UnityEngine.Time.time;
                        System.Console.WriteLine("turn " + Battle.BattlePlayer.Turn + ": tap on the detail panel's evolve button (" + detail._card.CardId + ")");
                        player.Tap(detail.EvolveButton);
                    }
                    return false;
                }
                if (!IsIdle() || !Battle.BattlePlayer.IsSelfTurn || Battle.TouchControl.HasTouchProcessor)
                {
                    return false;
                }
                if (action == null)
                {
                    System.Console.WriteLine("turn " + Battle.BattlePlayer.Turn + ": end (leaders' life " + Battle.BattlePlayer.Class.Life + " : " + Battle.BattleEnemy.Class.Life + ")");
                    Battle.VfxMgr.RegisterSequentialVfx(Battle.OperateMgr.TurnEndOperation(true));
                    return false;
                }
                TutorialAct(action);
                return false;
            });
            Add("battle result", () => true, () => System.Console.WriteLine("battle over: " + (Battle.IsPlayerWin ? "won" : "lost")));
        }

        /// <summary>The target the tutorial names chosen in the skill's target selection, once the selection waits for a touch.</summary>
        private static void SelectTarget(TutorialAction action)
        {
            SkillTargetSelectTouchProcessor select = WaitingSelection();
            BattleCardBase target = (action.actionType == TutorialAction.ActionType.SELECT_ENEMY ? Battle.BattleEnemy.ClassAndInPlayCardList : Battle.BattlePlayer.ClassAndInPlayCardList)
                .FirstOrDefault(c => c.BaseParameter.BaseCardId == action.targetCardID1 && c.AreCanBeSelectedConditionsFulfilled);
            if (select != null && target != null)
            {
                Choose(select, target);
            }
        }

        /// <summary>
        /// A played card's skill that asks for a target, once its selection waits for a touch: of
        /// the cards the skill may choose, the enemy's follower of the most attack, else the first.
        /// False when no selection waits.
        /// </summary>
        private static bool ChooseTarget()
        {
            SkillTargetSelectTouchProcessor select = WaitingSelection();
            if (select == null)
            {
                return false;
            }
            SkillBase skill = (SkillBase)Field(select, typeof(SkillTargetSelectTouchProcessor), "_selectSkill");
            System.Collections.Generic.List<BattleCardBase> cards = skill.GetSelectableCards(Battle.GetBattlePlayerPair(true), new SkillConditionCheckerOption(), false).ToList();
            BattleCardBase target = cards.Where(c => !c.IsPlayer && c.IsUnit).OrderByDescending(c => c.Atk).FirstOrDefault() ?? cards.FirstOrDefault();
            if (target == null)
            {
                return false;
            }
            Choose(select, target);
            return true;
        }

        /// <summary>The skill's target selection when it waits for a touch; null when none does.</summary>
        private static SkillTargetSelectTouchProcessor WaitingSelection()
        {
            SkillTargetSelectTouchProcessor select = Field(Battle.TouchControl, typeof(TouchControl), "_touchProcessor") as SkillTargetSelectTouchProcessor;
            return select != null && (bool)Field(select, typeof(SkillTargetSelectTouchProcessor), "_isSelectNow") ? select : null;
        }

        /// <summary>
        /// The target chosen: what the touch control does when the selection's processor has hit
        /// the target under a touch let go (the cards have no objects here to hit-test): the
        /// processor, its target recorded, ends and plays the card on it, and the processor it
        /// hands on runs.
        /// </summary>
        private static void Choose(SkillTargetSelectTouchProcessor select, BattleCardBase target)
        {
            System.Console.WriteLine("turn " + Battle.BattlePlayer.Turn + ": choose " + target.CardId);
            // the card hit, the selection complete and the target taken once for each skill it answers
            typeof(SkillTargetSelectTouchProcessor).GetField("_selectedCard", FIELDS).SetValue(select, target);
            typeof(SkillTargetSelectTouchProcessor).GetField("_selectCompleteFlag", FIELDS).SetValue(select, true);
            for (int i = 0; i < (int)Field(select, typeof(SkillTargetSelectTouchProcessor), "_extractionSelectSkillCount"); i++)
            {
                ((System.Collections.Generic.List<BattleCardBase>)Field(select, typeof(SkillTargetSelectTouchProcessor), "_selectedCards")).Add(target);
            }
            Wizard.Battle.View.Vfx.VfxWith<ITouchProcessor> next = select.End();
            typeof(TouchControl).GetField("_touchProcessor", FIELDS).SetValue(Battle.TouchControl, null);
            Battle.VfxMgr.RegisterImmediateVfx(next.Vfx);
            if (next.Value != null)
            {
                Battle.TouchControl.RegisterTouchProcessor(next.Value);
            }
        }

        private const System.Reflection.BindingFlags FIELDS = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;

        private static object Field(object owner, System.Type type, string name)
        {
            return type.GetField(name, FIELDS).GetValue(owner);
        }

        /// <summary>The tutorial battle's current action (the manager keeps it to itself), null when the script leaves the player free.</summary>
        private static TutorialAction CurrentTutorialAction()
        {
            return Field(Battle, typeof(TutorialBattleMgrBase), "currentAction") as TutorialAction;
        }

        /// <summary>The tutorial's current action done as the player's touches do it (a wait or a pop-up's turn is waited for).</summary>
        private static void TutorialAct(TutorialAction action)
        {
            BattlePlayer player = Battle.BattlePlayer;
            switch (action.actionType)
            {
                case TutorialAction.ActionType.PLAY:
                    BattleCardBase card = player.HandCardList.FirstOrDefault(c => c.BaseParameter.BaseCardId == action.targetCardID1);
                    if (card != null)
                    {
                        System.Console.WriteLine("turn " + player.Turn + ": play " + card.CardId);
                        Battle.TouchControl.RegisterTouchProcessor(Battle.TouchControl.CreateSetCardProcessor(card));
                    }
                    break;
                case TutorialAction.ActionType.ATTACK:
                    BattleCardBase attacker = player.InPlayCards.FirstOrDefault(c => c.BaseParameter.BaseCardId == action.targetCardID1 && TouchControl.CanInPlayCardBeDragged(c, player));
                    BattleCardBase target = Battle.BattleEnemy.ClassAndInPlayCardList.FirstOrDefault(t => t.BaseParameter.BaseCardId == action.targetCardID2);
                    if (attacker != null && target != null && Battle.OperateMgr.CanAttack(attacker, target))
                    {
                        System.Console.WriteLine("turn " + player.Turn + ": attack with " + attacker.CardId + " on " + (target.IsClass ? "the leader" : target.CardId.ToString()));
                        Battle.TouchControl.GetPrediction().Clear();
                        Battle.VfxMgr.RegisterSequentialVfx(Battle.OperateMgr.Attack(attacker, target, true));
                    }
                    break;
                case TutorialAction.ActionType.EVOLVE_DRAG:
                    TutorialEvolveDrag(action);
                    break;
                case TutorialAction.ActionType.OPEN_DETAIL:
                    // a tap on the card in play: the touch control's processor for a touch on it
                    // opens its detail panel as the touch is let go
                    BattleCardBase shown = player.InPlayCards.FirstOrDefault(c => c.BaseParameter.BaseCardId == action.targetCardID1);
                    if (shown != null)
                    {
                        System.Console.WriteLine("turn " + player.Turn + ": tap on " + shown.CardId + " for its detail");
                        Battle.TouchControl.RegisterTouchProcessor(TouchProcessorFor(shown));
                    }
                    break;
            }
        }

        /// <summary>
        /// A card of the hand the player can pay for (one whose skill asks for a target too, when
        /// it has one, which ChooseTarget answers; none that asks for a choice or a fusion): of the
        /// cards that together spend the most of its play points and fit the field, the dearest;
        /// played as a card dragged past the play line is: the set card's processor, then the
        /// play's. False when there is none.
        /// </summary>
        private static bool PlayCard()
        {
            BattlePlayer player = Battle.BattlePlayer;
            System.Collections.Generic.List<BattleCardBase> cards = player.HandCardList.Where(c => c.Movable(true, false) && c.AreCanPlayConditionsFulfilled
                && c.GetSelectTypeSkill().All(s => !s.IsChoiceType && s.GetSelectableCards(Battle.GetBattlePlayerPair(true), new SkillConditionCheckerOption(), false).Any())
                && c.GetAccelerateOrCrystallizeTransformSkill() == null && !c.IsFusionable).Take(10).ToList();
            int room = BattlePlayer.MAX_INPLAY - player.InPlayCards.Count;
            BattleCardBase card = Enumerable.Range(1, (1 << cards.Count) - 1)
                .Select(set => cards.Where((c, i) => (set >> i & 1) == 1).ToList())
                .Where(set => set.Sum(c => c.Cost) <= player.Pp && set.Count(c => !c.IsSpell) <= room)
                .OrderByDescending(set => set.Sum(c => c.Cost)).Select(set => set.OrderByDescending(c => c.Cost).First()).FirstOrDefault();
            if (card == null)
            {
                return false;
            }
            System.Console.WriteLine("turn " + player.Turn + ": play " + card.CardId + " (cost " + card.Cost + ", pp " + player.Pp + ")");
            Battle.TouchControl.RegisterTouchProcessor(Battle.TouchControl.CreateSetCardProcessor(card));
            return true;
        }

        /// <summary>
        /// While the player may evolve this turn, a follower evolves (as the detail panel's evolve
        /// button does it; its skill's target, if it asks for one, chosen by ChooseTarget): one
        /// that, evolved, kills an enemy follower and survives, or, with no enemy follower, the
        /// strongest that may attack the leader. False when none may.
        /// </summary>
        private static bool Evolve()
        {
            System.Collections.Generic.List<BattleCardBase> cards = Battle.BattlePlayer.CanEvolveThisTurn ? Battle.BattlePlayer.InPlayCards.Where(c => c.CanEvolution(false, true)
                && !c.GetSelectTypeSkill(true).Any(s => s.IsChoiceType)).OrderByDescending(c => c.Atk).ToList() : new System.Collections.Generic.List<BattleCardBase>();
            BattleCardBase card = cards.FirstOrDefault(c => Battle.BattleEnemy.InPlayCards.Any(t => t.IsUnit && c.Atk + c.BaseParameter.EvoAtk - c.BaseParameter.Atk >= t.Life
                && t.Atk < c.Life + c.BaseParameter.EvoLife - c.BaseParameter.Life))
                ?? cards.FirstOrDefault(c => !Battle.BattleEnemy.InPlayCards.Any(t => t.IsUnit) && !c.IsCantAttackClass && TouchControl.CanInPlayCardBeDragged(c, Battle.BattlePlayer));
            if (card == null)
            {
                return false;
            }
            System.Console.WriteLine("turn " + Battle.BattlePlayer.Turn + ": evolve " + card.CardId);
            Battle.TouchControl.RegisterTouchProcessor(Battle.TouchControl.CreateEvolutionSimpleProcessor(card));
            return true;
        }

        /// <summary>
        /// An attack, as the attack selection's processor makes it when its arrow is let go on the
        /// target (the cards' views have no colliders here to hit-test the drop): the leader when
        /// the followers that may attack it can bring it down; else an enemy follower (the
        /// strongest first, one with ward before any other) that the weakest follower able to kill
        /// it survives, or kills in a trade for no less attack and life (while the enemy's
        /// followers threaten the player's leader: in any trade, or striking one that the
        /// followers together bring down); else the leader. False when no follower may attack.
        /// </summary>
        private static bool Attack()
        {
            BattlePlayer player = Battle.BattlePlayer;
            BattleCardBase leader = Battle.BattleEnemy.Class;
            System.Collections.Generic.List<BattleCardBase> attackers = player.InPlayCards.Where(c => c.Atk > 0 && TouchControl.CanInPlayCardBeDragged(c, player)).OrderBy(c => c.Atk).ToList();
            System.Collections.Generic.List<BattleCardBase> faces = attackers.Where(a => !HasGuard() && !a.IsCantAttackClass && Battle.OperateMgr.CanAttack(a, leader)).ToList();
            if (faces.Count > 0 && faces.Sum(a => a.Atk) >= leader.Life)
            {
                return Attack(faces.Last(), leader);
            }
            System.Collections.Generic.List<BattleCardBase> targets = Battle.BattleEnemy.InPlayCards.Where(t => t.IsUnit && (!HasGuard() || t.SkillApplyInformation.IsGuard)).OrderByDescending(t => t.Atk).ToList();
            // the enemy's followers (one of them evolved) could bring the player's leader down next turn
            bool threatened = Battle.BattleEnemy.InPlayCards.Where(t => t.IsUnit).Sum(t => t.Atk) + 2 >= player.Class.Life;
            foreach (System.Func<BattleCardBase, BattleCardBase, bool> pays in new System.Func<BattleCardBase, BattleCardBase, bool>[]
            {
                (a, t) => a.Atk >= t.Life && t.Atk < a.Life,
                (a, t) => a.Atk >= t.Life && (t.Atk + t.Life >= a.Atk + a.Life || threatened),
                (a, t) => threatened && attackers.Where(o => Battle.OperateMgr.CanAttack(o, t)).Sum(o => o.Atk) >= t.Life,
            })
            {
                foreach (BattleCardBase target in targets)
                {
                    BattleCardBase attacker = attackers.FirstOrDefault(a => Battle.OperateMgr.CanAttack(a, target) && pays(a, target));
                    if (attacker != null)
                    {
                        return Attack(attacker, target);
                    }
                }
            }
            if (faces.Count > 0)
            {
                return Attack(faces.Last(), leader);
            }
            // a ward still stands: the strongest follower that may strikes it
            BattleCardBase hitter = targets.Count == 0 || !HasGuard() ? null : attackers.LastOrDefault(a => Battle.OperateMgr.CanAttack(a, targets[0]));
            return hitter != null && Attack(hitter, targets[0]);
        }

        private static bool Attack(BattleCardBase attacker, BattleCardBase target)
        {
            System.Console.WriteLine("turn " + Battle.BattlePlayer.Turn + ": attack with " + attacker.CardId + " (" + attacker.Atk + "/" + attacker.Life + ") on "
                + (target.IsClass ? "the leader (" + target.Life + ")" : target.CardId + " (" + target.Atk + "/" + target.Life + ")"));
            Battle.TouchControl.GetPrediction().Clear();
            Battle.VfxMgr.RegisterSequentialVfx(Battle.OperateMgr.Attack(attacker, target, true));
            return true;
        }

        /// <summary>The enemy has a follower with ward on the field, which must be attacked first.</summary>
        private static bool HasGuard()
        {
            return Battle.BattleEnemy.InPlayCards.Any(c => c.IsUnit && c.SkillApplyInformation.IsGuard);
        }

        private static BattleManagerBase Battle
        {
            get { return BattleManagerBase.GetIns(); }
        }

        /// <summary>The result screen has played its animations: its buttons have risen to their place.</summary>
        private static bool IsResultShown()
        {
            BattleResultUIController result = Battle != null ? Battle.BattleResultControl : null;
            return result != null && result.ButtonGrid.gameObject.activeInHierarchy && result.DefaultPosDict.ContainsKey("ButtonGrid")
                && result.ButtonGrid.transform.localPosition == result.DefaultPosDict["ButtonGrid"];
        }

        /// <summary>The battle waits for the player: its effects have played and no answer of the opponent is awaited.</summary>
        private static bool IsIdle()
        {
            NetworkBattleManagerBase network = Battle as NetworkBattleManagerBase;
            return Battle != null && Battle.VfxMgr != null && Battle.VfxMgr.IsEnd && (network == null || !network.IsEchoWait());
        }
    }
}
