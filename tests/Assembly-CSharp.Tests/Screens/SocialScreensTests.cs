using System.Linq;
using UnityEngine;
using Wizard.UI.Profile;
using Wizard.UIFriend;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>
    /// The social screens my page opens, used by their own buttons from a booted game against the
    /// server stand-in: the friends' id search, the profile's emblem choice, a new player's guild
    /// screen, and a guild's chat through the game's tasks.
    /// </summary>
    public sealed class SocialScreensTests
    {
        private static void Tap(GameObject target)
        {
            UICamera.Notify(target, "OnClick", null);
        }

        /// <summary>The dialog on top, once it waits for input.</summary>
        private static DialogBase WaitingDialog(GameAtMyPage game)
        {
            UIManager ui = UIManager.GetInstance();
            game.Settle(() => ui.NowOpenDialog != null && ui.NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT);
            return ui.NowOpenDialog;
        }

        [Fact]
        public void TheIdSearchFindsTheOtherPlayerAndItsDialogSendsTheRequest()
        {
            using (var game = new GameAtMyPage())
            {
                Friend friend = game.Open<Friend>(UIManager.ViewScene.Friend);
                FriendCategoryMenu menu = PrefabBuilder.Get<FriendCategoryMenu>(friend, "CategoryMenu");
                Tap(PrefabBuilder.Get<GameObject[]>(menu, "ButtonObject")[(int)Friend.CATEGORY.SEARCH]);
                UIInput input = PrefabBuilder.Get<UIInput>(friend, "UIInputObject");
                Assert.True(input.gameObject.activeInHierarchy);
                input.isSelected = true;
                input.Insert(GameServer.Apis.OtherPlayerViewerId.ToString());
                input.isSelected = false;
                Tap(PrefabBuilder.Get<UIButton>(friend, "PlayerSearchButton").gameObject);

                DialogBase found = WaitingDialog(game);
                Assert.Equal("OtherFriend_0031", found.GetTitleLabelStr());
                Assert.Contains(GameServer.Apis.OTHER_PLAYER_NAME, GameAtMyPage.Texts(found));
                Tap(found.transform.Find("ButtonBase/Button1").gameObject);

                Assert.Equal("Dia_Friend_011_Title", WaitingDialog(game).GetTitleLabelStr());
                GameServer.User other = game.Session.Server.Users.Find(GameServer.Apis.OtherPlayerViewerId);
                Assert.Equal(game.User.ViewerId, Assert.Single(other.ReceivedApplies).ViewerId);
            }
        }

        [Fact]
        public void TheProfilesEmblemChoiceListsTheOwnedEmblemsAndSavesTheOneChosen()
        {
            using (var game = new GameAtMyPage())
            {
                // the title asks for them after the deck list, and my page for its data
                game.Session.ConnectOk(new EmblemInfoTask());
                var myPage = new MyPageTask();
                myPage.SetParameter();
                game.Session.ConnectOk(myPage);
                ProfileUI profile = game.Open<ProfileUI>(UIManager.ViewScene.Profile);
                NtProfileUI page = PrefabBuilder.Get<NtProfileUI>(profile, "_profileUI");
                // the emblem's button, or its kind beside the honours where they are open
                Tap(page.BtnChangeHead.activeInHierarchy ? page.BtnChangeHead : page.BtnChangeHeadNew);

                DialogBase dialog = WaitingDialog(game);
                Assert.Equal("Profile_0004", dialog.GetTitleLabelStr());
                FilteringImageSelection emblems = dialog.GetComponentInChildren<FilteringImageSelection>();
                game.Settle(() => emblems.GetComponentsInChildren<FilteringImageSelectionItem>().Any(i => i.name == "2"));
                Assert.Equal(new[] { "1", "2" }, emblems.GetComponentsInChildren<FilteringImageSelectionItem>().Select(i => i.name).OrderBy(n => n));
                Tap(emblems.GetComponentsInChildren<FilteringImageSelectionItem>().First(i => i.name == "2").gameObject);
                Tap(emblems.changeBtn);
                game.Settle(() => PlayerStaticData.UserEmblemID == 2);

                Assert.Equal(2, game.Session.Server.Users.Find(game.User.ViewerId).EmblemId);
            }
        }

        [Fact]
        public void AFriendsChatShowsTheChatCharacterAtItsDefaultScale()
        {
            using (var game = new GameAtMyPage())
            {
                // the chat skin's model, as its asset would hold it
                string spine = Cute.Toolbox.ResourcesManager.GetAssetTypePath(Wizard.Data.Load.data._friendChatSkinID.ToString(),
                    Cute.ResourcesManager.AssetLoadPathType.ClassCharaSpine, true);
                Resources.Provide(spine, () =>
                {
                    GameObject model = new GameObject("spine");
                    GameObject skeleton = PrefabBuilder.Child(model, "skeleton");
                    skeleton.AddComponent<MeshRenderer>();
                    skeleton.AddComponent<Spine.Unity.SkeletonMecanim>();
                    skeleton.AddComponent<Animator>();
                    return model;
                });
                try
                {
                    Friend friend = game.Open<Friend>(UIManager.ViewScene.Friend);
                    NtFriendMailView mail = PrefabBuilder.Get<NtFriendMailView>(friend, "friendMailView");
                    // as the friend list's row does once the chat's messages are answered
                    mail.ShowFriendMailView(new Friend.PlayerData { ViewerId = GameServer.Apis.OtherPlayerViewerId, Name = GameServer.Apis.OTHER_PLAYER_NAME, Rank = 1 }, friend);
                    Transform panel = PrefabBuilder.Get<GameObject>(mail, "topLeftPanel").transform;
                    game.Settle(() => panel.GetComponentInChildren<Spine.Unity.SkeletonMecanim>() != null);

                    Assert.Equal(new Vector3(6.4f, 6.4f, 20.48f), panel.GetComponentInChildren<Spine.Unity.SkeletonMecanim>().transform.parent.localScale);
                }
                finally
                {
                    Resources.Provide(spine, () => null);
                }
            }
        }

        [Fact]
        public void ANewPlayersGuildScreenShowsTheSearchAndTheCategoriesToFindAGuild()
        {
            using (var game = new GameAtMyPage())
            {
                Guild guild = game.Open<Guild>(UIManager.ViewScene.Guild);
                GuildManager manager = guild.GetComponentInChildren<GuildManager>();

                Assert.Equal(Wizard.Scripts.Network.Data.TaskData.Guild.GuildInfo.eGUILD_STATUS.NOT_JOINING, manager.GuildInfo.GuildStatus);
                Assert.NotNull(guild.GetComponentInChildren<GuildSearch>());
                Assert.Equal(new[] { "Guild_Menu_0001", "Guild_Menu_0002", "Guild_Menu_0003", "Guild_Menu_0004" },
                    PrefabBuilder.Get<UILabel[]>(PrefabBuilder.Get<GuildCategoryMenu>(manager, "_categoryMenu"), "_labelArray")
                        .Where(label => label.gameObject.activeInHierarchy && label.text != "").Select(label => label.text));
            }
        }

        [Fact]
        public void AGuildMadeByItsLeaderKeepsItsChatsMessagesForItsMembers()
        {
            using (var game = new GameAtMyPage())
            {
                var create = new Wizard.Scripts.Network.Data.TaskData.Guild.GuildCreateTask();
                create.SetParameter("Guild1", (int)Wizard.Scripts.Network.Data.TaskData.Guild.GuildDetailInfo.ActivityType.ALL,
                    (int)Wizard.Scripts.Network.Data.TaskData.Guild.GuildDetailInfo.JoinConditionType.FREE);
                game.Session.ConnectOk(create);
                var info = new Wizard.Scripts.Network.Data.TaskData.Guild.GuildInfoTask();
                game.Session.ConnectOk(info);
                Assert.Equal(Wizard.Scripts.Network.Data.TaskData.Guild.GuildInfo.eGUILD_STATUS.JOINING, info.GuildInfoData.GuildStatus);
                Assert.Equal("Guild1", info.GuildInfoData.DetailInfo.GuildName);
                Assert.Equal(Wizard.Scripts.Network.Data.TaskData.Guild.GuildMemberInfo.RoleType.LEADER, Assert.Single(info.GuildInfoData.MemberList).Role);

                var post = new ChatPostTask(ApiType.Type.GuildChatPost);
                post.SetParameter(ChatPostTask.eMessageType.TEXT, "Hello, guild");
                game.Session.ConnectOk(post);
                var messages = new ChatGetMessagesTask(ApiType.Type.GuildChatMessages);
                messages.SetParameterLatestLog(0);
                game.Session.ConnectOk(messages);

                ChatMessageInfo message = Assert.Single(messages.ChatInfo.MessageList);
                Assert.Equal("Hello, guild", message.Message);
                Assert.Equal(game.User.ViewerId, message.UserInfo.ViewerId);
            }
        }
    }
}
