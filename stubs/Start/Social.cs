// The start's social way: from my page's other page, the friends (another player found by id and
// asked to be friends, the sent requests' list showing them), the profile (an emblem and a degree
// chosen and saved) and the guild (its categories; a guild made and a chat message sent), each
// left back to my page.
using System;
using System.Linq;
using UnityEngine;
using Wizard;
using Wizard.UIFriend;

namespace Start
{
    public sealed partial class Route
    {
        private void Social(Player player)
        {
            Friends(player);
            Profile(player);
            Guild(player);
            Add("back on my page", () => IsAt(UIManager.ViewScene.MyPage));
        }

        /// <summary>
        /// The guild, from my page's home: a new player's categories (finding and making a guild)
        /// with the guild search; a guild made by its settings dialog (its name typed), the
        /// member's categories and chat shown, a message typed and sent and shown back in the
        /// chat's log; then back.
        /// </summary>
        private void Guild(Player player)
        {
            OpenScreen(player, Footer.Kind.Home, () => MyPageMenu.Instance.HomeMenu, "_guildButton", UIManager.ViewScene.Guild, false);
            GuildManager guild = null;
            Add(null, () => (guild = UnityEngine.Object.FindObjectOfType<GuildManager>()) != null && UnityEngine.Object.FindObjectOfType<GuildSearch>() != null,
                () => Console.WriteLine("the guild's categories: " + string.Join(", ", PrefabBuilder.Get<UILabel[]>(PrefabBuilder.Get<GuildCategoryMenu>(guild, "_categoryMenu"), "_labelArray")
                    .Where(label => label != null && label.gameObject.activeInHierarchy && label.text != "").Select(label => label.text))));
            GuildSearch search = null;
            Add("tap on making a guild", () => (search = UnityEngine.Object.FindObjectOfType<GuildSearch>()) != null && IsAt(UIManager.ViewScene.Guild),
                () => player.Tap(search, "_btnCreateGuild"));
            Add("type the guild's name " + GUILD_NAME, () => DialogTitled("Guild_Find_List_0011") != null,
                () => Type(PrefabBuilder.Get<UIInputWizard>(DialogTitled("Guild_Find_List_0011").GetComponentInChildren<GuildSettingDialog>(), "_inputGuildName"), GUILD_NAME));
            AnswerDialog(player, "Guild_Find_List_0011", 1);
            AnswerDialog(player, "Common_0004", 1);
            Add(null, () => IsAt(UIManager.ViewScene.Guild) && UIManager.GetInstance().NowOpenDialog == null && UnityEngine.Object.FindObjectOfType<GuildChat>() != null,
                () => Console.WriteLine("guild " + guild.GuildInfo.DetailInfo.GuildName + " made; its categories: " + GuildCategories(guild)));
            ChatSendTextUI send = null;
            Add("tap on the chat's text input", () => (send = PrefabBuilder.Get<ChatSendTextUI>(UnityEngine.Object.FindObjectOfType<Chat>(), "_chatSendTextUI")) != null,
                () => player.Tap(send, "_buttonStartInput"));
            Add("type the message \"" + CHAT_MESSAGE + "\"", () => send.IsOpen, () => Type(PrefabBuilder.Get<UIInputWizard>(send, "_uiInputPC"), CHAT_MESSAGE));
            Add("tap on send", () => true, () => player.Tap(send, "_buttonSendMessage"));
            Add(null, () => ChatTexts().Contains(CHAT_MESSAGE) && IsAt(UIManager.ViewScene.Guild),
                () => Console.WriteLine("the chat shows: " + string.Join(" | ", ChatTexts())));
            Add(null, () => IsAt(UIManager.ViewScene.Guild), () => Back(player, UIManager.GetInstance()._Footer));
        }

        private const string CHAT_MESSAGE = "Hello, guild";

        /// <summary>The texts the chat's log shows.</summary>
        private static string[] ChatTexts()
        {
            ChatLogUI log = UnityEngine.Object.FindObjectOfType<ChatLogUI>();
            return log == null ? new string[0] : log.GetComponentsInChildren<UILabel>().Where(label => label.gameObject.activeInHierarchy && label.text != "").Select(label => label.text).ToArray();
        }

        private const string GUILD_NAME = "Guild1";

        private static string GuildCategories(GuildManager guild)
        {
            return string.Join(", ", PrefabBuilder.Get<UILabel[]>(PrefabBuilder.Get<GuildCategoryMenu>(guild, "_categoryMenu"), "_labelArray")
                .Where(label => label != null && label.gameObject.activeInHierarchy && label.text != "").Select(label => label.text));
        }

        /// <summary>The choice's item of that key, shown on its page.</summary>
        private static Transform ChoiceItem(FilteringImageSelection choice, string key)
        {
            return choice.GetComponentsInChildren<FilteringImageSelectionItem>()
                .Where(item => item.name == key && item.gameObject.activeInHierarchy).Select(item => item.transform).FirstOrDefault();
        }

        /// <summary>
        /// The profile: the emblem's choice (the glowing emblems asked for first) with the other
        /// emblem tapped and decided, the dialog closed; the degree's choice with the other degree
        /// tapped and decided; then back.
        /// </summary>
        private void Profile(Player player)
        {
            OpenScreen(player, Footer.Kind.Other, OtherButtons, "_btnProfile", UIManager.ViewScene.Profile, false);
            Wizard.UI.Profile.NtProfileUI page = null;
            FilteringImageSelection emblems = null;
            string emblem = null;
            Add("tap on the emblem", () => (page = UnityEngine.Object.FindObjectOfType<Wizard.UI.Profile.NtProfileUI>()) != null && IsAt(UIManager.ViewScene.Profile),
                () => player.Tap((page.BtnChangeHead.activeInHierarchy ? page.BtnChangeHead : page.BtnChangeHeadNew).transform));
            Add(null, () => DialogTitled("Profile_0004") != null && (emblems = DialogTitled("Profile_0004").GetComponentInChildren<FilteringImageSelection>()) != null
                    && ChoiceItem(emblems, emblem = OtherKey(PlayerStaticData.UserEmblemID.ToString())) != null,
                () => { Console.WriteLine("tap on emblem " + emblem); player.Tap(ChoiceItem(emblems, emblem)); });
            Add("tap on the emblem's change", () => emblems.GetSelectedItemKey() == emblem, () => player.Tap(emblems.changeBtn.transform));
            Add(null, () => PlayerStaticData.UserEmblemID.ToString() == emblem && !UIManager.GetInstance().IsLocked(),
                () => { Console.WriteLine("emblem " + emblem + " saved; close"); player.Tap(DialogTitled("Profile_0004").transform.Find("CloseButton")); });
            FilteringImageSelection degrees = null;
            string degree = null;
            Add("tap on the degree", () => UIManager.GetInstance().NowOpenDialog == null && page.BtnEditDegree.activeInHierarchy,
                () => player.Tap(page.BtnEditDegree.transform));
            Add(null, () => DialogTitled("Profile_0006") != null && (degrees = DialogTitled("Profile_0006").GetComponentInChildren<FilteringImageSelection>()) != null
                    && ChoiceItem(degrees, degree = OtherKey(PlayerStaticData.UserDegreeID.ToString())) != null,
                () => { Console.WriteLine("the degrees listed: " + string.Join(", ", degrees.GetComponentsInChildren<FilteringImageSelectionItem>().Where(i => i.gameObject.activeInHierarchy).Select(i => i.name)) + "; tap on degree " + degree); player.Tap(ChoiceItem(degrees, degree)); });
            Add("tap on the degree's decision", () => degrees.GetSelectedItemKey() == degree, () => player.Tap(DialogTitled("Profile_0006").transform.Find("ButtonBase/Button1")));
            Add(null, () => PlayerStaticData.UserDegreeID.ToString() == degree && IsAt(UIManager.ViewScene.Profile) && UIManager.GetInstance().NowOpenDialog == null,
                () => { Console.WriteLine("degree " + degree + " saved"); Back(player, UIManager.GetInstance()._Footer); });
        }

        /// <summary>The other of the two emblems or degrees a new player has (1 and 2).</summary>
        private static string OtherKey(string key)
        {
            return key == "1" ? "2" : "1";
        }

        /// <summary>The dialog on top with that title, waiting for input.</summary>
        private static DialogBase DialogTitled(string title)
        {
            DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
            return dialog != null && dialog.GetNowScene() == DialogBase.DialogScene.WAIT && dialog.GetTitleLabelStr() == title ? dialog : null;
        }

        /// <summary>Answers the dialog of that title with its button (1: the first).</summary>
        private void AnswerDialog(Player player, string title, int button)
        {
            Add("dialog \"" + title + "\": button " + button, () => DialogTitled(title) != null,
                () => player.Tap(DialogTitled(title).transform.Find("ButtonBase/Button" + button)));
        }

        /// <summary>Types the text into the input, as a player's keys give it.</summary>
        private static void Type(UIInput input, string text)
        {
            input.isSelected = true;
            input.value = "";
            input.Insert(text);
            input.isSelected = false;
        }

        /// <summary>
        /// The friends: the id search's category, the other player's id typed and searched, the
        /// player found shown by a dialog that sends the request, and the sent requests' list
        /// showing them in a row.
        /// </summary>
        private void Friends(Player player)
        {
            OpenScreen(player, Footer.Kind.Other, OtherButtons, "_btnFriend", UIManager.ViewScene.Friend, false);
            Friend friend = null;
            Add("tap on the id search", () => (friend = UIManager.GetInstance().GetUiBaseOfCurrentScene() as Friend) != null,
                () => player.Tap(FriendCategory(friend, Friend.CATEGORY.SEARCH).transform));
            UIInput input = null;
            string otherId = GameServer.Apis.OtherPlayerViewerId.ToString();
            Add("type the other player's id " + otherId, () => (input = PrefabBuilder.Get<UIInput>(friend, "UIInputObject")).gameObject.activeInHierarchy,
                () => Type(input, otherId));
            Add("tap on the search", () => PrefabBuilder.Get<UIButton>(friend, "PlayerSearchButton").isEnabled,
                () => player.Tap(friend, "PlayerSearchButton"));
            AnswerDialog(player, "OtherFriend_0031", 1);
            AnswerDialog(player, "Dia_Friend_011_Title", 1);
            Add("tap on the sent requests", () => UIManager.GetInstance().NowOpenDialog == null,
                () => player.Tap(FriendCategory(friend, Friend.CATEGORY.APPLY_OUT).transform));
            Add(null, () => FriendRows(friend).Contains(GameServer.Apis.OTHER_PLAYER_NAME),
                () => Console.WriteLine("the sent requests' list shows " + string.Join(", ", FriendRows(friend))));
            Add(null, () => IsAt(UIManager.ViewScene.Friend), () => Back(player, UIManager.GetInstance()._Footer));
        }

        private static GameObject FriendCategory(Friend friend, Friend.CATEGORY category)
        {
            return PrefabBuilder.Get<GameObject[]>(PrefabBuilder.Get<FriendCategoryMenu>(friend, "CategoryMenu"), "ButtonObject")[(int)category];
        }

        /// <summary>The names the friends' list shows in its rows.</summary>
        private static string[] FriendRows(Friend friend)
        {
            return friend.GetComponentsInChildren<FriendData>().Where(row => row.gameObject.activeInHierarchy).Select(row => PrefabBuilder.Get<UILabel>(row, "FriendName").text).Where(name => name != "").ToArray();
        }
    }
}
