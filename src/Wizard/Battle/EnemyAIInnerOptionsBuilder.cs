using Wizard.Battle.Card.InnerOptions;
using Wizard.Battle.Player.Emotion;
using Wizard.Battle.View;

namespace Wizard.Battle
{
    /// <summary>
    /// What the sides of a battle against the computer carry: the user's leader with its emote
    /// buttons, the computer's leader with its emotes, and the user's cards, which may be moved only
    /// when nothing else holds them.
    /// </summary>
    public class EnemyAIInnerOptionsBuilder : IInnerOptionsBuilder
    {
        public IPlayerEmotion CreatePlayerEmotion(IClassBattleCardView classCardView)
        {
            return new PlayerLeaderEmotion(classCardView);
        }

        public IEmotion CreateEnemyEmotion(IClassBattleCardView classCardView)
        {
            return new LeaderEmotion(classCardView);
        }

        public CardInnerOptionsBase CreateCardOptions()
        {
            return new PlayerCardInnerOptions();
        }
    }
}
