// The start's way to the colosseum's final, played by two clients of the same server: the first
// and the second rounds' runs until both have gone through each (the server's client first, then
// the other on its second, paid entry), the server then holding the final, whose card, details,
// one free entry, deck and run go on to its result (the champion, and the one put out) and
// reward box; the colosseum card once more with each one's place in it.
using System;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// Two clients through the colosseum's rounds to its final: the server holds the first
        /// round, then the second, each played as the colosseum-rounds way plays the first (a
        /// run of each whose wins the server's client takes, then one whose wins the other
        /// takes), so that both go through to the final's group A. The server then holds the
        /// final: its card and details, its one entry free, the deck, and its battles, the
        /// server's client winning them to the final's end (the champion) and the other put out;
        /// the final's reward box of each, and the colosseum card with the place of each.
        /// </summary>
        private void ColosseumFinal(Player player)
        {
            bool host = Environment.GetEnvironmentVariable(Wizard.LocalServerSetting.ENV_NAME) == null;
            if (host)
            {
                GameServer.Apis.HeldColosseumFormat = GameServer.Apis.COLOSSEUM_DECK_FORMAT;
                GameServer.Apis.HeldColosseumRound = 1;
            }
            for (int stage = 1; stage <= 2; stage++)
            {
                ColosseumRound(player, stage, host, false);
                ColosseumRound(player, stage, !host, false, stage + 1);
                // (both wait, so that they come to the next round's battles together)
                float since = -1f;
                Add(null, () => Time.time - (since < 0f ? since = Time.time : since) >= ROUND_CHANGE_WAIT);
            }
            ColosseumRound(player, 3, host, true);
            ColosseumAfterFinal(player);
            OtherClientsEnd();
        }

        /// <summary>From my page to the colosseum card after the final: the player's place in it (the champion, or its entry made), its entry closed.</summary>
        private void ColosseumAfterFinal(Player player)
        {
            Func<MyPageItemArena> arena = ColosseumCard(player);
            ColosseumEntry entry = null;
            Add("the colosseum shows", () => (entry = PrefabBuilder.Get<GameObject>(arena(), "_colosseumEntryRoot").GetComponent<ColosseumEntry>()) != null
                && Shows(entry) && !Cute.Toolbox.NetworkManager.isConnect,
                () =>
                {
                    ArenaColosseum colosseum = Wizard.Data.ArenaData.ColosseumData;
                    UIButton button = PrefabBuilder.Get<UIButton>(entry, "_entryButton");
                    Console.WriteLine("colosseum after the final: round " + colosseum.Round + (colosseum.IsClear ? ", the champion of " + colosseum.Name : "")
                        + (colosseum.IsFinalRoundTry ? ", its entry made" : "") + "; " + PrefabBuilder.Get<UILabel>(entry, "_ownStatusLabel").text.Replace("\n", " ")
                        + "; " + PrefabBuilder.Get<UILabel>(entry, "_entryStatusLabel").text.Replace("\n", " ") + "; the entry button " + (button.GetComponent<Collider>() != null && !button.GetComponent<Collider>().enabled ? "greyed" : "open"));
                    if (colosseum.IsFinalRound() == false || !colosseum.IsFinalRoundTry || colosseum.IsClear != (Environment.GetEnvironmentVariable(Wizard.LocalServerSetting.ENV_NAME) == null))
                    {
                        throw new InvalidOperationException("the final's places are not as played");
                    }
                });
            Add(null, () => true, () => player.TapFooter(UIManager.GetInstance()._Footer, Footer.Kind.Home));
            Add("my page's home", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance()._Footer.CurrentIndex == (int)Footer.Kind.Home);
        }
    }
}
