/*
 * Guild screen view. On open it builds a top bar titled from system text, then hands setup to the
 * serialized GuildManager, whose callback marks the view scene ready. On close it closes the
 * manager before the base close runs.
 */
using UnityEngine;

namespace Wizard
{
  public class Guild : UIBase
  {
    [SerializeField]
    private GuildManager _guildManager;

    public override void onFirstStart()
    {
      IsShowFooterMenu = true;

      base.onFirstStart();
    }

    protected override void onOpen()
    {
      base.onOpen();

      // トップバー生成

      string title = Data.SystemText.Get("Guild_0001");

      TopBar topBar = UIManager.GetInstance().CreateTopBar(
          gameObject,
          title,
          UIManager.ViewScene.MyPage,
          true,
          null);

      // Puts the top bar on the "MyPage" layer, matching the MyPage scene it was created for.
      topBar.gameObject.layer = LayerMask.NameToLayer("MyPage");

      _guildManager.Init(() =>
      {
        UIManager.GetInstance().OnReadyViewScene(true);
      });
    }

    public override bool IsUseCommonBackground()
    {
      return true;
    }

    protected override void onClose()
    {
      _guildManager.Close();
      base.onClose();
    }
  }
}
