/*
 * Class leader view without a figure. It extends the null card view and reports no motion: clip
 * time is 0 and no clip name matches. Its class character is an emote-panel one, chosen by whether
 * the card belongs to the player.
 */
using UnityEngine;
using Wizard.Battle.Player.ClassCharacter;

namespace Wizard.Battle.View {
  public class NullClassBattleCardView : NullBattleCardView, IClassBattleCardView
  {
    public IClassCharacter ClassCharacter { get; private set; }

    public NullClassBattleCardView( BuildInfo buildInfo) : base( buildInfo)
    {
      // without its figure, the leader speaks on the battle's emote panel
      ClassCharacter = new EmoteUIClassCharacter(buildInfo.cardInfo.IsPlayer);
    }

    public void StartOutFrame(){}

    public void StartIntoFrame(){}

    public float GetCurrentClipTime()
    {
      return 0.0f;
    }

    public bool GetCurrentClipIsName(ClassCharaPrm.MotionType motionType)
    {
      return false;
    }

    public void ClearSpineObject(){}
  }
}
