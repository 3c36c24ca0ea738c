/*
 * Base class for room-creation tasks: after the base parse it copies data.battle_id as a string
 * into BattleID when the key is present, and it returns the base result unchanged.
 */
using LitJson;

namespace Wizard
{
    public class BaseRoomBattleCreateRoomTask : BaseTask
    {
        public string BattleID {get;set;}
        
        protected override int Parse()
        {
            int parseResult = base.Parse();
            
            if (JsonDataExtension.TryGetValue(ResponseData["data"], "battle_id", out var battleId))
            {
                BattleID = battleId.ToString();
            }
            
            return parseResult;
        }
    }
}
