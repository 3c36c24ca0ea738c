// The start's way to take two's chaos in a room: as take two in a room, the owner's rule dialog
// turned to take two's chaos; each client chooses the first chaos leader offered and drafts its
// deck of the leader's source classes and neutral, then the room's battle is played.
using System;
using System.Linq;
using UnityEngine;
using Wizard;
using Wizard.RoomMatch;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// Take two's chaos in a room between two clients of one server: the first (no ROOM_ID)
        /// taps the battle page's room creation and its take-two battle, the rule dialog's battle
        /// type, the drum's take two's chaos and its decide, then create, printing the room's id;
        /// the second, given the id in ROOM_ID, enters it. Each taps the room's draft button, the
        /// first chaos leader offered and its decide, the left pair of each pick until the deck is
        /// whole (the leaders offered, the one chosen and the classes of the deck's cards told);
        /// both get ready, the room's battle is played to its result, back in the room both leave.
        /// </summary>
        private void RoomTwoPickChaos(Player player)
        {
            RoomTwoPick(player, TwoPickFormat.Chaos, () => Add("the room's chaos draft", () => true, () =>
            {
                Wizard.Scripts.Network.Data.TableData.Arena.TwoPick.CandidateChaos chaos = Data.RoomTwoPickInfo.CandidateChaos;
                DeckData deck = RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck;
                Console.WriteLine("take two's chaos in the room (" + RoomBase.ConnectController.IsChaosFormat + "): leaders offered "
                    + string.Join("; ", chaos.CharaData.Select(c => "chaos " + c.ChaosId + " of class " + c.ClassId + ", leader " + c.CharaId + ", cards of classes " + string.Join("+", c.SourceClassIds)))
                    + "; chosen " + chaos.SelectedChaosId + " (leader " + chaos.SelectedCharaId + ", class " + chaos.SelectedClassId + "); the deck's cards of classes "
                    + string.Join(", ", deck.GetCardIdList().Select(id => (int)CardMaster.GetInstance().GetCardParameterFromId(id).Clan).Distinct().OrderBy(c => c)));
            }));
        }

        /// <summary>The room's rule dialog: its battle type's button, the drum turned to take two's chaos and decided; the dialog again, showing it.</summary>
        private void RoomRulesChaos(Player player)
        {
            RoomRuleSelectDialog rules = null;
            Add("the room's rules: tap on the battle type", () => (rules = RoomRulesDialog()) != null,
                () => player.Tap(rules, "_twoPickRuleChangeButton"));
            string wanted = null;
            DialogBase drum = null;
            Transform row = null;
            Add("the battle type's drum: tap on take two's chaos", () => (wanted = Data.SystemText.Get("Chaos_FormatName")) != null
                && (drum = WaitingDialog()) != null && drum.GetComponentInChildren<DrumrollDialog>() != null
                && (row = drum.GetComponentInChildren<DrumrollDialog>().GetComponentsInChildren<UILabel>().Where(l => l.text == wanted).Select(l => l.transform).FirstOrDefault()) != null,
                () => player.Tap(row));
            Add("the battle type's drum: decide", () => drum.GetComponentInChildren<DrumrollDialog>().CurrentIndex == row.GetSiblingIndex(),
                () => player.Tap(drum.transform.Find("ButtonBase/Button1")));
            Add(null, () => (rules = RoomRulesDialog()) != null && PrefabBuilder.Get<UILabel>(rules, "_twoPickLabel").text == wanted);
        }
    }
}
