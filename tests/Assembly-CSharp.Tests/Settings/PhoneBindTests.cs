/*
 * Binds a phone number through the other page's binding dialog against the server session,
 * checking the server's user and the NtPhoneBindingData singleton after each step. The singleton
 * outlives the session, so its times and number are cleared in finally. Later runs then start
 * unbound and with no resend countdown.
 */
using System;
using UnityEngine;
using Wizard.Tests.Screens;
using Xunit;
using Zenvalor;

namespace Wizard.Tests.Settings
{
    /// <summary>
    /// The other page's phone binding, through its dialog against the server: a code asked for the
    /// number typed (the resend held back), a wrong code refused, the code sent accepted and the number bound.
    /// </summary>
    public sealed class PhoneBindTests
    {
        private const string NUMBER = "13912345678";

        [Fact]
        public void AWrongCodeIsRefusedAndTheCodeSentBindsTheNumber()
        {
            NtPhoneBindingData binding = NtPhoneBindingData.GetInstance();
            using (var game = new GameAtMyPage())
            {
                try
                {
                    // The other page is built from the my page prefab's _pagePrefabOther field, so
                    // its button can be tapped without opening the page.
                    GameObject otherPage = PrefabBuilder.Get<GameObject>(
                        Resources.Load<GameObject>(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.MyPage).GetComponent<MyPageMenu>(), "_pagePrefabOther");
                    MyPageOtherButtons buttons = UnityEngine.Object.Instantiate(otherPage).GetComponentInChildren<MyPageOtherButtons>(true);
                    DialogBase dialog = TapForDialog(game, PrefabBuilder.Get<UIButton>(buttons, "_btnConnectPhone").gameObject);
                    Assert.Equal("NtBinding_002", dialog.GetTitleLabelStr());
                    NtPhoneBindingDialog body = dialog.GetComponentInChildren<NtPhoneBindingDialog>();

                    PrefabBuilder.Get<UIInput>(body, "m_NumberInput").value = NUMBER;
                    // The NtBinding_014 notice appears once the code is requested. The server's
                    // user then holds the code, and SmsSentTo confirms it is the one sent to the
                    // number.
                    Assert.Contains("NtBinding_014", GameAtMyPage.Texts(TapForDialog(game, PrefabBuilder.Get<UIButton>(body, "btnGetValiCode").gameObject)));
                    string code = game.User.PhoneBind.Code;
                    Assert.Equal(code, GameServer.Apis.SmsSentTo(NUMBER));
                    // another code waits for the resend's countdown
                    Assert.False(PrefabBuilder.Get<UIButton>(body, "btnGetValiCode").isEnabled);

                    // The wrong code always differs from the sent one: if the sent code is 000000
                    // the test types 000001, otherwise it types 000000.
                    PrefabBuilder.Get<UIInput>(body, "m_ValicodeInput").value = code == "000000" ? "000001" : "000000";
                    DialogBase refusal = TapForDialog(game, PrefabBuilder.Get<UIButton>(body, "btnBinding").gameObject);
                    Assert.Equal("NtBinding_017", refusal.GetTitleLabelStr());
                    Assert.False(binding.IsBindingPhone());
                    // The refusal binds nothing on either side: the client is not bound and the
                    // server's Mobile stays empty.
                    Assert.Equal("", game.User.PhoneBind.Mobile);

                    PrefabBuilder.Get<UIInput>(body, "m_ValicodeInput").value = code;
                    // The same button with the right code now shows the NtBinding_003 notice
                    // instead of a refusal.
                    Assert.Contains("NtBinding_003", GameAtMyPage.Texts(TapForDialog(game, PrefabBuilder.Get<UIButton>(body, "btnBinding").gameObject)));
                    Assert.True(binding.IsBindingPhone());
                    Assert.Equal(NUMBER, game.User.PhoneBind.Mobile);
                    // The other page's label shows the binding once it is made.
                    Assert.Equal("Nt_Setting_014(NtBinding_005)", PrefabBuilder.Get<UILabel>(buttons, "_txtPhoneBinding").text);
                    UIManager.GetInstance().dialogAllClear();
                }
                finally
                {
                    // These setters put the singleton back to unbound with no countdown, whatever
                    // the test reached.
                    binding.SetLastBindingPhoneTime(DateTime.MinValue);
                    binding.SetBindingPhoneNum("");
                    binding.SetLastValidateCodeTime(DateTime.MinValue);
                }
            }
        }

        /// <summary>Taps the button and waits for a new dialog waiting for input.</summary>
        private static DialogBase TapForDialog(GameAtMyPage game, GameObject target)
        {
            UIManager ui = UIManager.GetInstance();
            DialogBase before = ui.NowOpenDialog;
            UICamera.Notify(target, "OnClick", null);
            game.Settle(() => ui.NowOpenDialog != null && ui.NowOpenDialog != before && ui.NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT);
            return ui.NowOpenDialog;
        }
    }
}
