/*
 * Carries the settings an arena lobby is initialized with: class id, battle limits and per-battle
 * results, callbacks for the battle and reward buttons, and a maintenance type that is null when
 * unset.
 */
using System;

namespace Wizard
{
    public class ArenaCommonLobbyInitParam
    {
        public int ClassId { get; set; }
        public int BattleMaxNum { get; set; }
        public int BattleWinNum { get; set; }
        public Boolean[] BattleResultList { get; set; }
        public Action BattleButtonClickCallback { get; set; }
        public Action RewardReceiveButtonClickCallback { get; set; }
        public NetworkDefine.MAINTENANCE_TYPE? BattleMaintenanceType{ get; set; }
    }
}
