// The start's way through take two's chaos in the colosseum: the server stand-in holds a chaos
// take-two colosseum; its free entry, the three chaos leaders offered, the first one chosen, the
// draft's pairs picked until the deck is whole, and the colosseum's page with the deck.
using System;
using System.Linq;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// From my page: the server holds a colosseum of take two's chaos; the arena page's
        /// colosseum card and its format, the free entry; the chaos leaders offered (each one's
        /// deck, class, leader and source classes), the first one chosen and decided; its pairs
        /// of cards picked until the deck is whole; the colosseum's page with the deck and the
        /// chaos leader; its matching cancelled, the run retired for its reward box, my page's home.
        /// </summary>
        private void ColosseumChaos(Player player)
        {
            GameServer.Apis.HeldColosseumFormat = GameServer.Apis.COLOSSEUM_FORMAT_TWO_PICK_CHAOS;
            ColosseumOfKind(player, GameServer.Apis.COLOSSEUM_FORMAT_TWO_PICK_CHAOS, (route, p, page) =>
            {
                route.Add(null, () => true, () =>
                {
                    ArenaColosseum colosseum = Wizard.Data.ArenaData.ColosseumData;
                    Wizard.Scripts.Network.Data.TableData.Arena.TwoPick.CandidateChaos chaos = colosseum.TwoPickData.CandidateChaos;
                    Console.WriteLine("colosseum's page of chaos " + chaos.SelectedChaosId + " (leader " + chaos.SelectedCharaId + ", class " + chaos.SelectedClassId + "): the deck's cards of classes "
                        + string.Join(", ", colosseum.DeckList[0].GetCardIdList().Select(id => (int)CardMaster.GetInstance().GetCardParameterFromId(id).Clan).Distinct().OrderBy(c => c)));
                });
                ColosseumPlay(route, p, page);
            });
            Add(null, () => IsAt(UIManager.ViewScene.MyPage) && MyPageMenu.Instance != null && MyPageMenu.Instance.IsSetupComplete
                && UIManager.GetInstance().NowOpenDialog == null,
                () => player.TapFooter(UIManager.GetInstance()._Footer, Footer.Kind.Home));
            Add("my page's home", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance()._Footer.CurrentIndex == (int)Footer.Kind.Home);
        }

        /// <summary>The chaos leaders offered on the colosseum's page, as the server gave them and as their panels show them.</summary>
        private static void ColosseumChaosOffered(ColosseumUI colosseum)
        {
            Console.WriteLine("take two's chaos leaders: " + string.Join("; ", Wizard.Data.ArenaData.ColosseumData.TwoPickData.CandidateChaos.CharaData.Select((c, i) =>
                "chaos " + c.ChaosId + " of class " + c.ClassId + ", leader " + c.CharaId + ", cards of classes " + string.Join("+", c.SourceClassIds)
                + " (" + PrefabBuilder.Get<UILabel>(ClassView(colosseum).ClassObjs[i].GetComponent<TwoPickClassSelectCharaPanel>(), "_chaosDeckNameLabel").text + ")"))
                + "; tap on the first");
        }
    }
}
