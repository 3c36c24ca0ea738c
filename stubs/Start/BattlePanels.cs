// The start's look at a card's panels in a battle: the card of the hand whose text names a keyword
// opened on the detail panel (as the hand's detail shortcut opens it), its text tapped on the
// keyword: the keyword information, each keyword with what it means, closed by its close button.
// Where the battle keeps its log's window (the detail panel's entries of the cards a buff comes from
// are bound to it), the panel is closed, the card played and its attack made, and the card tapped
// on the field for its detail panel, whose skill lines tell what its buffs give it.
using System.Linq;
using Wizard.Battle.Touch;
using Wizard.Battle.UI;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// On the player's turn: the card of the hand whose text names a keyword on the detail
        /// panel, its text tapped, the keyword information shown and closed; with the battle's log
        /// window, the card played and its attack made, tapped on the field: its detail panel's
        /// skill lines.
        /// </summary>
        private void CardPanels(Player player)
        {
            BattleCardBase card = null;
            Add("open the detail of the card of the hand whose text names a keyword", () => IsIdle() && Battle.BattlePlayer.IsSelfTurn && !Battle.TouchControl.HasTouchProcessor
                && (card = Battle.BattlePlayer.HandCardList.FirstOrDefault(c => Wizard.Battle.View.BattlePlayerView.HasKeyword(c.BaseParameter))) != null,
                () => Battle.TouchControl.StartOpenHandDetail(card, false));
            DetailPanelControl detail = null;
            Add("tap on its text's keyword", () => (detail = Battle.DetailMgr.DetailPanelControl).IsShow && detail._card == card, () =>
            {
                UILabel text = PrefabBuilder.Get<CardDetailBase.DetailPanelInfo>(detail, "_followerPanel")._detailLabel;
                System.Console.WriteLine("the detail panel of " + card.CardId + ": " + text.text);
                player.Tap(text.transform);
            });
            DialogBase dialog = null;
            Add("the keyword information: close", () => (dialog = UIManager.GetInstance().NowOpenDialog) != null && dialog.GetNowScene() == DialogBase.DialogScene.WAIT
                && dialog.GetComponentInChildren<BattleKeywordInfoListMgr>() != null, () =>
                {
                    System.Console.WriteLine("the keyword information: " + string.Join("; ", dialog.GetComponentInChildren<BattleKeywordInfoListMgr>().GetSkillInfoList()
                        .Select(i => i.labels[0].text + ": " + i.labels[1].text.Replace("\n", " "))));
                    player.Tap(dialog, "CloseButton");
                });
            Add("the keyword information closed", () => UIManager.GetInstance().NowOpenDialog == null);
            When(() => BattleLogManager.GetInstance()._logWindow != null, () =>
            {
                // a touch away from the panel closes it; the card is played and makes its attack (on
                // a ward first), so that a touch on it no longer starts an attack
                Add("close the detail panel; play the card", () => IsIdle() && !Battle.TouchControl.HasTouchProcessor, () =>
                {
                    Battle.DetailMgr.HideDetailPanel(card);
                    System.Console.WriteLine("turn " + Battle.BattlePlayer.Turn + ": play " + card.CardId);
                    Battle.TouchControl.RegisterTouchProcessor(Battle.TouchControl.CreateSetCardProcessor(card));
                });
                Add("attack with it", () => IsIdle() && Battle.BattlePlayer.InPlayCards.Contains(card) && !Battle.TouchControl.HasTouchProcessor,
                    () => Attack(card, Battle.BattleEnemy.ClassAndInPlayCardList.First(t => Battle.OperateMgr.CanAttack(card, t))));
                // a tap on the card in play: the touch control's processor for a touch on it opens
                // its detail panel as the touch is let go
                Add("tap on it for its detail panel", () => IsIdle() && !Battle.TouchControl.HasTouchProcessor,
                    () => Battle.TouchControl.RegisterTouchProcessor((ITouchProcessor)typeof(TouchControl).GetMethod("CreateTouchProcessor", FIELDS)
                        .Invoke(Battle.TouchControl, new object[] { card, GameMgr.GetIns().GetInputMgr() })));
                BuffDetailInfoUI lines = null;
                Add("the detail panel's skill lines", () => detail.IsShow && detail._card == card && (lines = detail.GetComponentInChildren<BuffDetailInfoUI>()) != null,
                    () => System.Console.WriteLine("the detail panel of " + card.CardId + " in play: its skill lines: " + PrefabBuilder.Get<UILabel>(lines, "_titleLabel").text
                        + ": " + PrefabBuilder.Get<UILabel>(lines, "_buffLabel").text));
            });
        }
    }
}
