// The start's steps through my page's vote banner: the vote's choices, one voted for and confirmed,
// then the banner again showing the vote cast.
using System;
using System.Linq;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// From my page's home: the vote's banner; its dialog with the vote's text and a button a
        /// player; the first one tapped, its confirmation's OK, the vote's thanks closed; the banner
        /// again, its dialog telling the player voted for, closed.
        /// </summary>
        private void Vote(Player player)
        {
            GameObject banner = null;
            Add("tap on the vote's banner", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null && (banner = MyPageBannerOf("dialog")) != null,
                () => player.Tap(banner.transform));
            NguiObjs post = null;
            NguiObjs[] choices = null;
            Add("tap on the first player to vote for", () => Waiting() != null && (post = Waiting().GetComponentsInChildren<NguiObjs>().FirstOrDefault(o => o.name.StartsWith("DialogWinnerPost"))) != null
                && (choices = post.objs[0].GetComponentsInChildren<NguiObjs>()).Length > 0, () =>
            {
                Console.WriteLine("dialog \"" + Waiting().GetTitleLabelStr() + "\": " + post.labels[0].text.Replace("\n", " ") + "; " + string.Join(", ", choices.Select(c => c.labels[0].text)));
                player.Tap(choices[0].buttons[0]);
            });
            DialogBase confirm = null;
            Add("the vote's confirmation: OK", () => (confirm = Waiting()) != null && confirm.GetComponentInChildren<NguiObjs>() == null, () =>
            {
                Console.WriteLine("dialog \"" + confirm.GetTitleLabelStr() + "\": " + Text(confirm));
                player.Tap(confirm.transform.Find("ButtonBase/Button1"));
            });
            DialogBase thanks = null;
            Add("the vote taken: OK", () => (thanks = Waiting()) != null && thanks != confirm && Data.SystemText.Get("Dia_Vote_002") == Text(thanks), () =>
            {
                Console.WriteLine("dialog \"" + thanks.GetTitleLabelStr() + "\": " + Text(thanks));
                player.Tap(thanks.transform.Find("ButtonBase/Button1"));
            });
            Add("tap on the vote's banner again", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null && (banner = MyPageBannerOf("dialog")) != null,
                () => player.Tap(banner.transform));
            DialogBase voted = null;
            Add("the vote cast shown, closed", () => (voted = Waiting()) != null && voted.GetComponentInChildren<NguiObjs>() == null, () =>
            {
                Console.WriteLine("dialog \"" + voted.GetTitleLabelStr() + "\": " + Text(voted));
                player.Tap(DialogButton(voted) ?? voted.transform.Find("CloseButton"));
            });
        }
    }
}
