using System;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.UI
{
    /// <summary>A first guide, as the solo play page opens it for a new player: its page from the master's table, closed by a tap and then seen.</summary>
    public sealed class FirstTipsTests : IDisposable
    {
        public FirstTipsTests()
        {
            UIGame.Start();
            FirstTips.ClearTipsFlag();
        }

        public void Dispose()
        {
            FirstTips.ClearTipsFlag();
            UIGame.End();
        }

        [Fact]
        public void AGuideShowsItsPageAndIsSeenOnceTappedThrough()
        {
            bool finished = false;
            Assert.True(FirstTips.IsFirstTipsOpen(FirstTips.TipsType.SoroPlay));
            FirstTips tips = UIManager.GetInstance().StartFirstTips(FirstTips.TipsType.SoroPlay, () => finished = true);
            Assert.NotNull(tips);
            UILabel text = PrefabBuilder.Get<UILabel>(tips, "m_WindowLabel");
            Assert.True(PlayerLoop.RunUntil(() => text.text != "", 2f));
            Assert.Equal("FirstTips_3_1", text.text.Replace("\n", ""));
            // the solo play guide masks the page behind it
            Assert.True(PrefabBuilder.Get<GameObject>(tips, "m_MaskObject").activeSelf);

            UICamera.Notify(tips.transform.Find("TapArea").gameObject, "OnClick", null);
            Assert.True(PlayerLoop.RunUntil(() => tips == null, 2f));
            Assert.True(finished);
            Assert.False(FirstTips.IsFirstTipsOpen(FirstTips.TipsType.SoroPlay));
            Assert.True(FirstTips.IsFirstTipsOpen(FirstTips.TipsType.Battle));
        }
    }
}
