/*
 * Lets any delegate sit as one step inside sequential or parallel effect players.
 */
using System;

namespace Wizard.Battle.View.Vfx
{
  /// <summary>
  /// 処理を一瞬行うVFX
  /// </summary>
  public class InstantVfx : VfxBase
  {
    private readonly Action _action;

    private InstantVfx(Action action)
    {
      _action = action;
    }

    public override void Play()
    {
      // Runs synchronously; if the action throws, IsEnd is never set.
      _action();
      IsEnd = true;
    }

    public static InstantVfx Create(Action action)
    {
      return new InstantVfx(action);
    }
  }
}
