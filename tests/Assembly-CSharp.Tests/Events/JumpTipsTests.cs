using System.Linq;
using UnityEngine;
using Wizard.Tests.Screens;
using Xunit;
using Zenvalor;

namespace Wizard.Tests.Events
{
    /// <summary>The ways to get red ether a card's craft offers the player who lacks it, as the jump tips master lists them.</summary>
    public sealed class JumpTipsTests
    {
        [Fact]
        public void TheWaysToGetRedEtherAreListedAndTheMissionsWayLeadsToTheMissions()
        {
            using (var game = new GameAtMyPage())
            {
                UIManager ui = UIManager.GetInstance();
                // as the card detail's craft does when the red ether is short
                NtJumpTipsMgr.GetInstance().OpenJumpTips(ui.NtJumpTipsObj, NtJumpTipsMgr.JumpType.YiTai, -1, -1, null, null);
                game.Settle(() => ui.NowOpenDialog != null && ui.NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT);
                NtJumpItem[] ways = ui.NowOpenDialog.GetComponentsInChildren<NtJumpItem>().Where(item => item.gameObject.activeInHierarchy).ToArray();

                Assert.Equal(3, ways.Length);
                // a way the game has no jump for tells what is missing, with no button
                NtJumpItem noJump = ways.Single(item => !PrefabBuilder.Get<UIButton>(item, "_forwardButton").gameObject.activeSelf);
                Assert.Equal("No event is on now", PrefabBuilder.Get<UILabel>(noJump, "_titleLabel").text);

                NtJumpItem missions = ways.Single(item => PrefabBuilder.Get<UILabel>(item, "_titleLabel").text.StartsWith("Missions"));
                UICamera.Notify(PrefabBuilder.Get<UIButton>(missions, "_forwardButton").gameObject, "OnClick", null);
                game.Settle(() => ui.GetCurrentScene() == UIManager.ViewScene.Mission);
                Assert.Null(ui.NowOpenDialog);
            }
        }
    }
}
