// The start's way to the offline fast tournament: two clients of one server, the first makes a
// tournament from the battle page and invites the second, who joins it from its invitations.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>Seconds a join list without the invitation stays open before it is opened again.</summary>
        private const float INVITE_LOOK_AGAIN = 3f;

        /// <summary>
        /// The offline fast tournament between two clients of one server. The first (the owner,
        /// given in OPPONENT_ID_FILE the file the second's viewer id is written to) taps the
        /// battle page's room match and its offline create button; on the creation screen it goes
        /// to the friends' step, searches the second's id, checks its row and creates: its room
        /// shows it in the first seat and the second invited. The second (JOIN set) prints its
        /// viewer id, taps the battle page's offline join button until the join list has the
        /// invitation, and joins: its hall shows both. The owner starts the tournament (with
        /// seats empty: yes); both see the draw's first table, the two of them. The table's
        /// battle room opens over the draw; each chooses its deck and is ready; the battle is
        /// played to its result; back on the draw, the tournament's result shows the rankings, and
        /// the other player's place its info.
        /// The second leaves by the draw's back button, the owner (the server's client) once it
        /// has gone; both back to my page.
        /// </summary>
        private void OfflineTournament(Player player)
        {
            string opponentFile = Environment.GetEnvironmentVariable("OPPONENT_ID_FILE");
            bool owner = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("JOIN"));
            if (owner)
            {
                TournamentCreate(player, opponentFile);
                OCFastCompetitionRoomUI room = null;
                Add("tap on the room's start button", () => IsAt(UIManager.ViewScene.OCFastCompetitionRoom) && UIManager.GetInstance().NowOpenDialog == null
                    && (room = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.OCFastCompetitionRoom) as OCFastCompetitionRoomUI) != null,
                    () => player.Tap(room.BtnStart.transform));
                DialogBase start = null;
                Add("start with seats empty: yes", () => (start = UIManager.GetInstance().NowOpenDialog) != null && start.GetNowScene() == DialogBase.DialogScene.WAIT,
                    () => player.Tap(start.transform.Find("ButtonBase/Button1")));
                TournamentDraw();
                TournamentBattle(player);
                TournamentResult(player, owner, true);
            }
            else
            {
                Add(null, () => IsAt(UIManager.ViewScene.MyPage), () => Console.WriteLine("viewer id: " + Wizard.PlayerStaticData.UserViewerID));
                TournamentJoin(player);
                TournamentDraw();
                TournamentBattle(player);
                TournamentResult(player, owner, true);
            }
        }

        /// <summary>The battle page's room match, then its offline button of that field.</summary>
        private void TournamentButton(Player player, string button)
        {
            MyPageItemBattle battle = null;
            Add("tap on the room match", () => (battle = MyPageMenu.Instance.BattleMenu as MyPageItemBattle) != null && IsAt(UIManager.ViewScene.MyPage)
                && !PrefabBuilder.Get<MyPageCardPanelAnimation>(battle, "_cardMove").IsCardMoving,
                () => player.Tap(battle, "_roomMatchButton"));
            Add("tap on the " + button, () => Shows(PrefabBuilder.Get<GameObject>(battle, button)) && UIManager.GetInstance().NowOpenDialog == null,
                () => player.Tap(PrefabBuilder.Get<GameObject>(battle, button).transform));
        }

        /// <summary>
        /// The creation: its next step, the opponent's id (once written to the file) searched, its
        /// row checked, the tournament created; the room shows its seats.
        /// </summary>
        private void TournamentCreate(Player player, string opponentFile)
        {
            TournamentButton(player, "_offlineCreateButton");
            OCFastCompetitionCreate create = null;
            Add("the tournament's creation", () => IsAt(UIManager.ViewScene.OCFastCompetitionCreate) && (create = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.OCFastCompetitionCreate) as OCFastCompetitionCreate) != null,
                () => Console.WriteLine("the tournament's creation: " + create.txtNumDes.text + "; rule " + create.txtRule.text + "; watch " + create.txtWatchMode.text));
            Add("tap on the creation's next step", () => true, () => player.Tap(create.btnNextStep.transform));
            string opponent = null;
            Add("the opponent's id", () => opponentFile != null && File.Exists(opponentFile) && (opponent = File.ReadAllText(opponentFile).Trim()).Length > 0,
                () =>
                {
                    Console.WriteLine("the opponent's id: " + opponent);
                    create.inputSearch.value = opponent;
                    player.Tap(create.btnSearch.transform);
                });
            OCFastCompetitionFriendItem row = null;
            Add("check the opponent's row", () => (row = create.Grid.GetComponentsInChildren<OCFastCompetitionFriendItem>().FirstOrDefault(r => r.myFriend != null && r.myFriend.viewerId.ToString() == opponent)) != null,
                () => player.Tap(row.BtnInviteTick.transform));
            Add("tap on the create button", () => row.isCheck, () => Console.WriteLine("invited: " + create.txtCurInivte.text));
            Add(null, () => true, () => player.Tap(create.btnCreate.transform));
            TournamentRoomShows(UIManager.ViewScene.OCFastCompetitionRoom);
            Add("the opponent in the room", () => OCFastCompetitionManager.GetInstance().GetCompetitor(int.Parse(opponent)) != null,
                () => Console.WriteLine("the room's players: " + TournamentPlayers()));
        }

        /// <summary>
        /// The join button, looked at again until the join list shows the invitation; its join
        /// button; the hall shows its seats.
        /// </summary>
        private void TournamentJoin(Player player)
        {
            MyPageItemBattle battle = null;
            Add("tap on the room match", () => (battle = MyPageMenu.Instance.BattleMenu as MyPageItemBattle) != null && IsAt(UIManager.ViewScene.MyPage)
                && !PrefabBuilder.Get<MyPageCardPanelAnimation>(battle, "_cardMove").IsCardMoving,
                () => player.Tap(battle, "_roomMatchButton"));
            OCFastCompetitionJoinItem invitation = null;
            float openedAt = -1f;
            Add("the invitation in the join list", () =>
            {
                DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
                OCFastCompetitionJoin join = dialog != null ? dialog.GetComponentInChildren<OCFastCompetitionJoin>() : null;
                if (join == null)
                {
                    if (dialog == null && Shows(PrefabBuilder.Get<GameObject>(battle, "_offlineJoinButton")) && !UIManager.GetInstance().IsLocked())
                    {
                        player.Tap(PrefabBuilder.Get<GameObject>(battle, "_offlineJoinButton").transform);
                        openedAt = Time.time;
                    }
                    return false;
                }
                invitation = join.GetComponentsInChildren<OCFastCompetitionJoinItem>().FirstOrDefault(i => i.gameObject.activeInHierarchy);
                if (invitation == null && dialog.GetNowScene() == DialogBase.DialogScene.WAIT && Time.time - openedAt > INVITE_LOOK_AGAIN)
                {
                    player.Tap(dialog.transform.Find("CloseButton"));
                }
                return invitation != null;
            }, () =>
            {
                Console.WriteLine("the invitation: " + invitation.TxtName.text + " (" + invitation.TxtUserID.text + ")");
                player.Tap(invitation.BtnJoin.transform);
            });
            // the join list stays open over the hall: closed
            DialogBase list = null;
            Add("close the join list", () => IsAt(UIManager.ViewScene.OCFastCompetitionRoomHall) && (list = UIManager.GetInstance().NowOpenDialog) != null
                && list.GetComponentInChildren<OCFastCompetitionJoin>() != null && list.GetNowScene() == DialogBase.DialogScene.WAIT,
                () => player.Tap(list.transform.Find("CloseButton")));
            TournamentRoomShows(UIManager.ViewScene.OCFastCompetitionRoomHall);
            Add(null, () => true, () => Console.WriteLine("the room's players: " + TournamentPlayers()));
        }

        /// <summary>The tournament's room (or hall) shown, its room info had: its id, name and players.</summary>
        private void TournamentRoomShows(UIManager.ViewScene scene)
        {
            OCFastCompetitionManager manager = null;
            Add("the tournament's " + (scene == UIManager.ViewScene.OCFastCompetitionRoom ? "room" : "hall"), () => IsAt(scene) && (manager = OCFastCompetitionManager.GetInstance()).InitedRoomInfo && UIManager.GetInstance().NowOpenDialog == null,
                () => Console.WriteLine("tournament id: " + manager.OCFastRoomId + "; " + manager.OCFastRoomName + "; up to " + manager.MaxCompetitor + " players; owner " + manager.OwnerViewID));
        }

        /// <summary>The tournament started: the draw shows the first round's tables.</summary>
        private void TournamentDraw()
        {
            OCFastCompetitionManager manager = null;
            Add("the tournament's draw", () => IsAt(UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus) && (manager = OCFastCompetitionManager.GetInstance()).RoomState == (int)OCFastCompetitionManager.RoomStateType.ROOM_STATE_FIGHTING
                && manager.OCFastCompetitonTableDic.Count > 0,
                () => Console.WriteLine("the draw: " + string.Join("; ", manager.OCFastCompetitonTableDic.Values.OrderBy(t => t.TableID)
                    .Select(t => "table " + t.TableID + ": " + t.CompetitorLeftViewId + " against " + t.CompetitorRightViewId))));
        }

        /// <summary>
        /// The table's battle: its battle room (made by the left player, entered by the right one)
        /// shown over the draw; its deck button, the first deck that may be played (then, given
        /// readyAfter, that many seconds in the room, for its watchers to come), the ready button;
        /// the battle played to its result (given turnPace, a turn ended no sooner than that many
        /// seconds after the last, for its watchers to keep up).
        /// </summary>
        private void TournamentBattle(Player player, float readyAfter = 0f, float turnPace = 0f)
        {
            Wizard.RoomMatch.OCFastRoomReadyDeckUI ready = null;
            Add("tap on the battle room's deck button", () => IsAt(UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus) && UIManager.GetInstance().NowOpenDialog == null
                && (ready = TournamentReadyRoom()) != null && ready.IsInitializeDone && ready.IsExistOppo,
                () => player.Tap(PrefabBuilder.Get<GameObject>(ready, "_deckButton").transform));
            Wizard.DeckListMenuUI decks = null;
            float chosenAt = 0f;
            Add("tap on the first deck that may be played", () => (decks = UnityEngine.Object.FindObjectOfType<Wizard.DeckListMenuUI>()) != null && FirstDeck(decks) != null,
                () =>
                {
                    player.Tap(FirstDeck(decks));
                    chosenAt = Time.time;
                });
            if (readyAfter > 0f)
            {
                Add("a while in the battle room", () => Time.time - chosenAt > readyAfter);
            }
            UISprite readyButton = null;
            Add("tap on the battle room's ready button", () => UIManager.GetInstance().NowOpenDialog == null && Wizard.RoomMatch.RoomBase.ConnectController != null
                && Wizard.RoomMatch.RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck != null
                && (readyButton = PrefabBuilder.Get<UISprite>(ready, "m_btnReady")).gameObject.activeInHierarchy && readyButton.GetComponent<UIButton>().isEnabled,
                () =>
                {
                    Console.WriteLine("the battle room's deck: " + Wizard.RoomMatch.RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck.GetDeckName());
                    player.Tap(readyButton.transform);
                });
            Add("battle", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle);
            if (turnPace > 0f)
            {
                TournamentPacedBattlePlay(turnPace);
            }
            else
            {
                RoomBattlePlay();
            }
        }

        /// <summary>The draw's battle room of one deck as the draw holds it now (not one of an earlier round's, still going).</summary>
        private static Wizard.RoomMatch.OCFastRoomReadyDeckUI TournamentReadyRoom()
        {
            UIBase draw = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus);
            return draw != null ? PrefabBuilder.Get<Wizard.RoomMatch.OCFastRoomReadyDeckUI>(draw, "_readySingleDeckUI") : null;
        }

        /// <summary>
        /// Back on the draw after the battle, the tournament over: its result shows the players'
        /// rankings (and, when asked, the other player's info from its place); the draw's back
        /// button, back to my page.
        /// </summary>
        private void TournamentResult(Player player, bool owner, bool competitorInfo = false)
        {
            OCFastCompetitionManager manager = null;
            OCFastCompetitionResult result = null;
            Add("the tournament's result", () => IsAt(UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus)
                && (manager = OCFastCompetitionManager.GetInstance()).RoomState == (int)OCFastCompetitionManager.RoomStateType.ROOM_STATE_FINISH
                && (result = UnityEngine.Object.FindObjectOfType<OCFastCompetitionResult>()) != null && result.gameObject.activeInHierarchy,
                () => Console.WriteLine("the result: " + string.Join(", ", manager.OCFastCompetitorFinishDic.Values.OrderBy(c => c.OCRanking)
                    .Select(c => c.OCRanking + ". " + c.UserName + " (" + c.ViewerId + ")"))));
            if (competitorInfo)
            {
                CompetitorInfo(player, () => result);
            }
            if (owner)
            {
                // the server's client stays until the other has left
                Add("the opponent left the tournament", () => manager.OCFastCompetitorDic.Values.All(c => c.ViewerId == Wizard.PlayerStaticData.UserViewerID || !c.IsOnline));
            }
            UIBase draw = null;
            Add("tap on the draw's back button", () => IsAt(UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus) && UIManager.GetInstance().NowOpenDialog == null
                && (draw = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus)) != null,
                () => player.Tap(PrefabBuilder.Get<GameObject>(draw, "BtnBack").transform));
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && OCFastCompetitionManager.GetInstance().OCFastRoomId == 0);
        }

        /// <summary>The room's (hall's, draw's) back button and its question: out of the tournament, back to my page.</summary>
        private void TournamentLeave(Player player, UIManager.ViewScene scene)
        {
            UIBase room = null;
            Add("tap on the back button", () => IsAt(scene) && UIManager.GetInstance().NowOpenDialog == null && (room = UIManager.GetInstance().GetUIBase(scene)) != null,
                () => player.Tap(PrefabBuilder.Get<GameObject>(room, "BtnBack").transform));
            DialogBase leave = null;
            Add("leave the tournament", () => (leave = UIManager.GetInstance().NowOpenDialog) != null && leave.GetNowScene() == DialogBase.DialogScene.WAIT,
                () => player.Tap(leave.transform.Find("ButtonBase/Button1")));
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && OCFastCompetitionManager.GetInstance().OCFastRoomId == 0);
        }

        /// <summary>The tournament's players as the client has them: each one's seat (tree number) and name, invited ones marked.</summary>
        private static string TournamentPlayers()
        {
            OCFastCompetitionManager manager = OCFastCompetitionManager.GetInstance();
            return string.Join(", ", manager.GetAllCompetitorDic().Values.OrderBy(c => c.TreeNO)
                .Select(c => c.TreeNO + ": " + c.UserName + (manager.isPlayerInviting(c.ViewerId) ? " (invited)" : "")));
        }
    }
}
