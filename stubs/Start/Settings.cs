// The start's way through the other page's remaining buttons: the settings (the sound turned off,
// kept when they open again), the replays, the item history, a serial code, the real name's
// registration and the data link.
using System;
using UnityEngine;
using Wizard;
using Wizard.Dialog.Setting;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>The other page's buttons that open the game's own dialogs, each doing its job and closed in turn.</summary>
        private void Settings(Player player)
        {
            // the settings: the sound turned off, then the settings again show it off
            SettingBase setting = null;
            OtherButton(player, "_btnSetting", "OtherTop_0003");
            Add("tap on the sound's toggle", () => (setting = OpenDialog().GetComponentInChildren<SettingBase>()) != null,
                () => player.Tap(setting.FindItem(SettingBase.ID.SOUND), "_toggle"));
            Add("settings: OK", () => PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SOUND_MUTE), () => TapDialogButton(player, 1));
            OtherButton(player, "_btnSetting", "OtherTop_0003");
            Add("settings again: the sound is kept off", () => (setting = OpenDialog().GetComponentInChildren<SettingBase>()) != null
                && !((ItemToggle)setting.FindItem(SettingBase.ID.SOUND)).GetValue(), () => TapDialogButton(player, 1));

            // the replays: none kept, the list says so
            OtherButton(player, "_btnReplay", "OtherTop_0033");
            Add("replays: none", () => PrefabBuilder.Get<GameObject>(OpenDialog().GetComponentInChildren<ReplayDialog>(), "_noReplayLabel").activeSelf,
                () => TapDialogButton(player, 1));

            // the items got: the history's list
            OtherButton(player, "_btnItemsHistory", "Mail_0050");
            Add("item history shows", () => OpenDialog().GetComponentInChildren<DialogRewardScroll>() != null,
                () => { Console.WriteLine("items got: " + Data.ItemAcquireHistoryInfo.Histories.Count); TapDialogButton(player, 1); });

            // a serial code typed and sent (the input closes): the server's refusal
            OtherButton(player, "_btnCodeInput", "Nt_Serialcode_001");
            DialogBase codeInput = null;
            Add("type a serial code, then send it", () => (codeInput = OpenDialog()) != null,
                () => { codeInput.GetComponentInChildren<UIInput>().value = "abc123"; TapDialogButton(player, 1); });
            DialogBase answer = null;
            Add("the code's answer", () => (answer = OpenDialog()) != null && answer != codeInput && answer.GetTitleLabelStr() == Data.SystemText.Get("Nt_Serialcode_006"),
                () => { Console.WriteLine("serial code refused: " + DialogText(answer)); TapDialogButton(player, 1); });

            // the real name's registration: shown, closed unsent (the restart it ends in belongs to the title)
            OtherButton(player, "_btnRegistName", "Nt_RealName_003");
            Add(null, () => true, () => OpenDialog().Close());

            // the data link: the game's notice of the transfer, then its page of the ways to transfer
            OtherButton(player, "_btnData", "Account_0001");
            DialogBase notice = null;
            Add("data link: go on", () => (notice = OpenDialog()) != null, () => { Console.WriteLine("data link: " + DialogText(notice)); TapDialogButton(player, 1); });
            Add("data link: its page, closed", () => OpenDialog() != null && OpenDialog() != notice && OpenDialog().GetComponentInChildren<AccountBase>() != null,
                () => { Console.WriteLine("data link page: " + OpenDialog().GetComponentInChildren<AccountBase>().BtnTransferCode.labels[0].text); TapDialogButton(player, 1); });

            // the game guide: the deck introduction, the first class with decks chosen and its decks listed, closed
            OtherButton(player, "_btnGameGuide", null);
            DeckIntroduction guide = null;
            Add("the guide lists its decks", () => OpenDialog() != null && (guide = MyPageMenu.Instance.OtherMenu.GetComponentInChildren<DeckIntroduction>()) != null
                    && GuideItems(guide).Length > 0,
                () =>
                {
                    DeckIntroductionItem[] items = GuideItems(guide);
                    Console.WriteLine("game guide: " + PrefabBuilder.Get<UILabel>(guide, "_className").text + ", " + items.Length + " deck(s): "
                        + string.Join(", ", Array.ConvertAll(items, item => PrefabBuilder.Get<UILabel>(item, "_deckName").text + " by " + PrefabBuilder.Get<UILabel>(item, "_playerName").text)));
                    TapDialogButton(player, 2);
                });
            Add("my page", () => OpenDialog() == null && IsAt(UIManager.ViewScene.MyPage));
        }

        /// <summary>The other page's button, its dialog shown with its title (when one is given).</summary>
        private void OtherButton(Player player, string name, string titleKey)
        {
            Add(null, () => IsAt(UIManager.ViewScene.MyPage) && OpenDialog() == null,
                () => { Footer footer = UIManager.GetInstance()._Footer; if (footer.CurrentIndex != (int)Footer.Kind.Other) { player.TapFooter(footer, Footer.Kind.Other); } });
            Add("tap on " + name, () => OtherButtons() != null && OtherButtons().gameObject.activeInHierarchy && PrefabBuilder.Get<Component>(OtherButtons(), name).gameObject.activeInHierarchy,
                () => player.Tap(OtherButtons(), name));
            if (titleKey == null)
            {
                return;
            }
            Add(titleKey + " shows", () => OpenDialog() != null && OpenDialog().GetTitleLabelStr() == Data.SystemText.Get(titleKey));
        }

        /// <summary>The deck introduction's rows shown.</summary>
        private static DeckIntroductionItem[] GuideItems(DeckIntroduction guide)
        {
            return Array.FindAll(PrefabBuilder.Get<UIGrid>(guide, "_deckListGrid").GetComponentsInChildren<DeckIntroductionItem>(), item => item.gameObject.activeInHierarchy);
        }

        /// <summary>The dialog on top, once it waits for input.</summary>
        private static DialogBase OpenDialog()
        {
            DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
            return dialog != null && dialog.GetNowScene() == DialogBase.DialogScene.WAIT ? dialog : null;
        }

        /// <summary>The dialog's button (1 is the first), or its close button where it shows no buttons.</summary>
        private static void TapDialogButton(Player player, int button)
        {
            Transform target = OpenDialog().transform.Find("ButtonBase/Button" + button);
            player.Tap(target.gameObject.activeInHierarchy ? target : OpenDialog().transform.Find("CloseButton"));
        }

        private static string DialogText(DialogBase dialog)
        {
            return dialog.transform.Find("ScrollView/DetailMsg").GetComponent<UILabel>().text;
        }
    }
}
