/*
 * Hides the player's random-element alert that ForecastRandomSkillUseMessageVfx shows; like that
 * class, it acts as the object is built, not when played.
 */
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx
{
  public class HideForecastRandomSkillUseMessageVfx : SequentialVfxPlayer
  {
    public HideForecastRandomSkillUseMessageVfx()
    {
      BattleManagerBase.GetIns().BattlePlayer.PlayerBattleView.HideAlertDialogue(PanelMgr.BattleAlertType.ContainRandomElement);
    }

    public static HideForecastRandomSkillUseMessageVfx Create()
    {
      return new HideForecastRandomSkillUseMessageVfx();
    }
  }
}
