/*
 * Normal login bonus screen: it builds only the shared layout and has no period display, so
 * ShowPeriod just waits one frame.
 */
using System.Collections;

namespace Wizard.UI.LoginBonus
{
  public class Normal : Base
  {
    public override void Build(LoginBonusUI mainScript, IBaseData data)
    {
      BuildCommon(mainScript, data);
    }

    protected override IEnumerator ShowPeriod()
    {
      yield return null;
    }
  }
}
