/*
 * Enemy-side class leader view. It creates its own EnemyClassCharacter and forwards motion queries
 * and Spine cleanup to it. StartOutFrame and StartIntoFrame do nothing for the enemy, and the
 * forecast icon sits at a y offset of -1.8.
 */
using UnityEngine;
using Wizard.Battle.Player.ClassCharacter;

namespace Wizard.Battle.View
{
  public class EnemyClassBattleCardView : ClassBattleCardViewBase
  {
    private static readonly Vector3 ENEMY_FORECASTICON_POS = new Vector3(0, -1.8f, 0);
    private readonly EnemyClassCharacter m_classCharacter;

    public override IClassCharacter ClassCharacter
    {
      get { return m_classCharacter; }
    }

    public override float OriginalRootYPosition {
      // The root height comes from the enemy's class battle position, not from the object's
      // current transform.
      get { return Global.CLASS_BATTLE_POSITION_ENEMY.y; }
    }

    public EnemyClassBattleCardView(BuildInfo buildInfo) : base(buildInfo, ENEMY_FORECASTICON_POS)
    {
      m_classCharacter = new EnemyClassCharacter();
    }

    public override void StartOutFrame(){}

    public override void StartIntoFrame(){}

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
