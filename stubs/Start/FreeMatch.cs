// The start's way to a free or ranked match: from the battle page to the matching against another
// client of the same server, and the battle.
using UnityEngine;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// A free (or ranked) match from the battle page: its panel, the unlimited format, a deck;
        /// then the matching against another player of the same server, and the battle.
        /// </summary>
        private void FreeMatch(Player player, bool ranked = false)
        {
            string match = ranked ? "RankMatch" : "FreeMatch";
            MyPageItemBattle page = null;
            Add(ranked ? "tap on the rank match" : "tap on the free match", () => (page = MyPageMenu.Instance.BattleMenu as MyPageItemBattle) != null,
                () => player.Tap(page, ranked ? "_rankMatchButton" : "_freeMatchButton"));
            Add("tap on the unlimited format", () => PrefabBuilder.Get<GameObject>(page, "_formatSelectRoot" + match).activeInHierarchy,
                () => player.Tap(page, "_unlimitedButton" + match));
            Wizard.DeckListMenuUI decks = null;
            Add("tap on the first deck that may be played", () => (decks = UnityEngine.Object.FindObjectOfType<Wizard.DeckListMenuUI>()) != null && FirstDeck(decks) != null,
                () => player.Tap(FirstDeck(decks)));
            Add("matching", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.RankMatch);
            Add("battle", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle);
            PlayBattle(player, turn: 1, onTurn: SendEmote, result: ranked ? RankResult : (System.Action<Player>)null);
        }
    }
}
