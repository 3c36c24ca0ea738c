/*
 * Looks up a token card by id and side; only for the ally side is the token processed into a card
 * and added to the hand.
 */
namespace Wizard
{
    public static class AITokenDrawUtility
    {
        public static void ExecuteTokenDraw(AIVirtualField field,int tokenId, bool isAlly)
        {
            BattleCardBase token = field.AI.tokenManager.GetTokenFromId(tokenId, isAlly);
            
            if(isAlly)
            {
                var cardBase = field.ParamQuery.processToken(token,field, null);
                cardBase.AddToHand();
            }
        }
    }
}
