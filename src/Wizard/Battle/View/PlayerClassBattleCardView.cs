/*
 * Player-side class leader view. It owns a PlayerClassCharacter and forwards frame-out, frame-in,
 * motion queries and Spine cleanup to it. Unlike the enemy view, StartOutFrame and StartIntoFrame
 * hand off to the character's OutFrame and IntoFrame. The forecast icon sits at a y offset of 2.0
 * rather than a negative one.
 */
using UnityEngine;
using Wizard.Battle.Player.ClassCharacter;

namespace Wizard.Battle.View
{
  public class PlayerClassBattleCardView : ClassBattleCardViewBase
  {
    private static readonly Vector3 PLAYER_FORECASTICON_POS = new Vector3(0, 2.0f, 0);
    private readonly PlayerClassCharacter m_classCharacter;

    public override IClassCharacter ClassCharacter
    {
      get { return m_classCharacter; }
    }

    public override float OriginalRootYPosition {
      // The root height comes from the player's class battle position.
      get { return Global.CLASS_BATTLE_POSITION_PLAYER.y; }
    }

    public PlayerClassBattleCardView(BuildInfo buildInfo) : base(buildInfo, PLAYER_FORECASTICON_POS)
    {
      m_classCharacter = new PlayerClassCharacter();
    }

    public override void StartOutFrame()
    {
      m_classCharacter.OutFrame();
    }

    public override void StartIntoFrame()
    {
      m_classCharacter.IntoFrame();
    }

    public override float GetCurrentClipTime()
    {
      return m_classCharacter.GetCurrentClipTime();
    }

    public override bool GetCurrentClipIsName(ClassCharaPrm.MotionType motionType)
    {
      return m_classCharacter.GetCurrentClipIsName(motionType);
    }

    public override void ClearSpineObject()
    {
      m_classCharacter.ClearSpineObject();
    }
  }
}
