using System.Linq;
using UnityEngine;

namespace Wizard.Battle.View
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// The card of the battle whose object this is, wherever the card is (null when the object
        /// is no card's).
        /// </summary>
        public static BattleCardBase GetBattleCard(this GameObject gameObject)
        {
            var battleMgr = BattleManagerBase.GetIns();
            if (battleMgr == null || gameObject == null)
            {
                return null;
            }
            foreach (var player in new BattlePlayerBase[] { battleMgr.BattlePlayer, battleMgr.BattleEnemy })
            {
                var card = player.HandCardList
                    .Concat(player.ClassAndInPlayCardList)
                    .Concat(player.DeckCardList)
                    .Concat(player.CemeteryList)
                    .Concat(player.BanishList)
                    .FirstOrDefault(c => c != null && c.BattleCardView.GameObject == gameObject);
                if (card != null)
                {
                    return card;
                }
            }
            return null;
        }
    }
}
