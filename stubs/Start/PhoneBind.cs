// The start's way through the other page's phone binding: the server stand-in opens it and makes
// the new player one of rank D0; the binding dialog's number typed and a code asked for, a wrong
// code refused, the code the SMS brought (the stand-in's outbox) bound; the button and the dialog
// again show the number bound.
using System;
using UnityEngine;
using Wizard;
using Zenvalor;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>The rank the binding asks for in Rotation or Unlimited (D0).</summary>
        private const int PHONE_BIND_RANK = 5;

        /// <summary>The player's phone number.</summary>
        private const string PHONE_NUMBER = "13800138000";

        /// <summary>
        /// The other page's phone button: its dialog, the number typed and a code asked for (the
        /// game's notice closed), a wrong code typed and refused, the code sent typed and bound (the
        /// game's notice closed); the button tells the number is bound, and tapped again shows the
        /// number bound, hidden in part; back to my page.
        /// </summary>
        private void PhoneBind(Player player)
        {
            GameServer.Apis.PhoneBindOpen = true;
            GameServer.Apis.NewUserRank = PHONE_BIND_RANK;
            Add(null, () => IsAt(UIManager.ViewScene.MyPage) && OtherButtons() != null, () => Console.WriteLine("ranks: rotation " + PlayerStaticData.UserRank(Format.Rotation)
                + ", unlimited " + PlayerStaticData.UserRank(Format.Unlimited) + "; the phone button: " + PhoneBindLabel().text));

            OtherButton(player, "_btnConnectPhone", "NtBinding_002");
            DialogBase binding = null;
            NtPhoneBindingDialog body = null;
            Add("type the phone number, ask for a code", () => (binding = OpenDialog()) != null && (body = binding.GetComponentInChildren<NtPhoneBindingDialog>()) != null, () =>
            {
                PrefabBuilder.Get<UIInput>(body, "m_NumberInput").value = PHONE_NUMBER;
                player.Tap(body, "btnGetValiCode");
            });
            string code = null;
            Add("the code sent: close the notice", () => OpenDialog() != null && OpenDialog() != binding && (code = GameServer.Apis.SmsSentTo(PHONE_NUMBER)) != null, () =>
            {
                Console.WriteLine("code asked for: " + DialogText(OpenDialog()) + "; the SMS to " + PHONE_NUMBER + " brought " + code);
                TapDialogButton(player, 1);
            });

            // a code mistyped: the server's refusal, the dialog kept
            Add("type a wrong code, bind", () => OpenDialog() == binding, () =>
            {
                PrefabBuilder.Get<UIInput>(body, "m_ValicodeInput").value = ((int.Parse(code) + 1) % 1000000).ToString("D6");
                player.Tap(body, "btnBinding");
            });
            Add("the wrong code refused: close", () => OpenDialog() != null && OpenDialog().GetTitleLabelStr() == Data.SystemText.Get("NtBinding_017"), () =>
            {
                Console.WriteLine("wrong code refused: " + DialogText(OpenDialog()) + "; bound: " + NtPhoneBindingData.GetInstance().IsBindingPhone());
                TapDialogButton(player, 1);
            });

            // the code sent: bound, the dialog closed and the game's notice
            Add("type the code sent, bind", () => OpenDialog() == binding, () =>
            {
                PrefabBuilder.Get<UIInput>(body, "m_ValicodeInput").value = code;
                player.Tap(body, "btnBinding");
            });
            Add("bound: close the notice", () => OpenDialog() != null && OpenDialog() != binding && DialogText(OpenDialog()) == Data.SystemText.Get("NtBinding_003"), () =>
            {
                Console.WriteLine("bound: " + DialogText(OpenDialog()) + "; the phone button: " + PhoneBindLabel().text);
                TapDialogButton(player, 1);
            });

            // the button again: the number bound, as the server tells it
            OtherButton(player, "_btnConnectPhone", "NtBinding_020");
            Add("the number bound shows: close", () => OpenDialog() != null && DialogText(OpenDialog()).Contains(NtPhoneBindingData.GetInstance().GetShieldPhoneNum()), () =>
            {
                Console.WriteLine("the number bound: " + DialogText(OpenDialog()).Replace("\n", " "));
                TapDialogButton(player, 1);
            });
            Add("back to my page", () => IsAt(UIManager.ViewScene.MyPage) && OpenDialog() == null,
                () => player.TapFooter(UIManager.GetInstance()._Footer, Footer.Kind.Home));
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance()._Footer.CurrentIndex == (int)Footer.Kind.Home && OpenDialog() == null);
        }

        private static UILabel PhoneBindLabel()
        {
            return PrefabBuilder.Get<UILabel>(OtherButtons(), "_txtPhoneBinding");
        }
    }
}
