// The start's way to the friend recruit page: my page's banner opens it; the player's side (new
// or old), the rewards shown, the players to recruit and the relations made are told; closed.
using System;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>From my page: the friend recruit's banner; its page and its lists; closed, back to my page.</summary>
        private void FriendRecruit(Player player)
        {
            Add(null, () => IsAt(UIManager.ViewScene.MyPage), () =>
            {
                Footer footer = UIManager.GetInstance()._Footer;
                if (footer.CurrentIndex != (int)Footer.Kind.Home)
                {
                    player.TapFooter(footer, Footer.Kind.Home);
                }
            });
            GameObject banner = null;
            Add("tap on the friend recruit's banner", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null
                && (banner = MyPageBannerOf("nt_friendrecruit_activity")) != null, () => player.Tap(banner.transform));
            NtFriendRecruitActivity page = null;
            Add("the friend recruit page shows: close", () => IsAt(UIManager.ViewScene.NtFriendRecruitActivity) && !Cute.Toolbox.NetworkManager.isConnect
                && (page = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.NtFriendRecruitActivity) as NtFriendRecruitActivity) != null
                && Wizard.Data.NtFriendRecruitActivityInfo.SelfType != -1, () =>
            {
                NtFriendRecruitActivityInfo info = Wizard.Data.NtFriendRecruitActivityInfo;
                Console.WriteLine("  " + Text(page, "_activityTimeLabel") + "; " + Text(page, "_popText") + "; the player's type " + info.SelfType
                    + ", recruited " + info.InviteNum + "/" + info.MaxInviteNum + "; rewards shown " + info.RewardPreviewList.Count
                    + ", missions " + info.MissionInfoList.Count + ", relations " + info.SurePlayerDataInfoListForActiver.Count + ", friends to recruit " + info.RecruitFriendList.Count
                    + "; the gift " + info.recruitGiftData.Cost + " crystals, bought " + info.recruitGiftData.PurchaseCount + "/" + info.recruitGiftData.PurchaseLimit);
                player.Tap(PrefabBuilder.Get<GameObject>(page, "_closeBt").transform);
            });
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null);
        }
    }
}
