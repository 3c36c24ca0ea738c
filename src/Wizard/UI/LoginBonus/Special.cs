/*
 * Special login bonus screen. Besides the shared build, it writes the period text from the data's
 * start and end dates and picks a one-row or two-row panel. ShowPeriod drops the period sprite
 * into place as it fades in.
 */
using System.Collections;
using UnityEngine;

namespace Wizard.UI.LoginBonus
{
  public class Special : Base
  {
    [SerializeField]
    private UILabel _label_period;

    [SerializeField]
    private UISprite _sprite_period;

    [SerializeField]
    private UISprite _1RowPanelSprite;

    [SerializeField]
    private UISprite _2RowPanelSprite;

    public override void Build(LoginBonusUI mainScript, IBaseData data)
    {
      BuildCommon(mainScript, data);

      _label_period.text = Data.SystemText.Get("LoginBonus_0003", new string[] { ConvertTime.ToLocal(data.StartDate, data.EndDate, ConvertTime.FORMAT.TIME_DATE_LONG) });
      // Kept hidden until ShowPeriod fades it in.
      _sprite_period.alpha = 0f;

      // Exactly one grid row shows the one-row panel; any other count, zero included, shows the
      // two-row panel.
      var isOneRow = (_gridRowList.Count == 1);
      _1RowPanelSprite.gameObject.SetActive(isOneRow);
      _2RowPanelSprite.gameObject.SetActive(!isOneRow);
    }

    /// <summary>
    /// Example with a rest y of 0: the sprite starts at 100, fades in over TIME_0 while easing to
    /// 10, is snapped to 10, then eases to 0 over TIME_1.
    /// </summary>
    protected override IEnumerator ShowPeriod()
    {
      var pos = _sprite_period.transform.localPosition;
      _sprite_period.transform.localPosition = pos + Vector3.up * 100f;

      TweenAlpha.Begin(_sprite_period.gameObject, TIME_0, 1f);

      iTween.MoveTo(_sprite_period.gameObject, iTween.Hash(
        "y", pos.y + 10f,
        "time", TIME_0,
        "islocal", true,
        "easetype", iTween.EaseType.easeOutQuad));

      yield return new WaitForSeconds(TIME_0);

      _sprite_period.transform.localPosition = pos + Vector3.up * 10f;

      iTween.MoveTo(_sprite_period.gameObject, iTween.Hash(
        "y", pos.y,
        "time", TIME_1,
        "islocal", true,
        "easetype", iTween.EaseType.easeOutQuad));
    }
  }
}
