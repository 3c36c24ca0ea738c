/*
 * Shows the player's random-element alert on the battle view; Create is only a factory for the
 * constructor.
 */
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx
{
  public class ForecastRandomSkillUseMessageVfx : SequentialVfxPlayer
  {
    public ForecastRandomSkillUseMessageVfx(IBattleResourceMgr resourceMgr)
    {
      // The alert is shown as the object is built, before any player plays it.
      BattleManagerBase.GetIns().BattlePlayer.PlayerBattleView.ShowAlert(PanelMgr.BattleAlertType.ContainRandomElement);
    }

    public static ForecastRandomSkillUseMessageVfx Create(IBattleResourceMgr resourceMgr)
    {
      return new ForecastRandomSkillUseMessageVfx(resourceMgr);
    }
  }
}
