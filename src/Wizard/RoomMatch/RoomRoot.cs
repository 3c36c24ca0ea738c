/*
 * Hosts a room screen by choosing one room prefab from the current connection's battle parameters
 * and creating it as a child object. Awake picks the prefab in this order: two-pick battles, then
 * best-of-three or best-of-five rules, then ban rules, then open-deck rooms, and otherwise the
 * single-deck room. The created RoomBase is linked back to this root, initialized on first start
 * after the base UI setup, and closed when the screen closes. Scene-change dialog requests are
 * passed on to it.
 */
using System;
using UnityEngine;

namespace Wizard.RoomMatch
{
    public class RoomRoot : UIBase
    {
        [SerializeField] GameObject _roomSingleDeckPrefab;
        [SerializeField] GameObject _roomBo1DeckOpenPrefab;
        [SerializeField] GameObject _roomTwoPickPrefab;
        [SerializeField] GameObject _roomTwoPickDraftPrefab;
        [SerializeField] GameObject _roomTwoPickMultiDeckPrefab;
        [SerializeField] GameObject _roomMultiDeckPrefab;
        [SerializeField] GameObject _roomMutliDeckBanPrefab;
        [SerializeField] GameObject _roomTournamentPrefab;
        [SerializeField] GameObject _guildInvitePrefab;
        [SerializeField] GameObject _guildAndFriendInvitePrefab;

        public GameObject GuildInvitePrefab { get { return _guildInvitePrefab; } }
        public GameObject GuildAndFriendInvitePrefab { get { return _guildAndFriendInvitePrefab; } }

        RoomBase _childRoom;

        void Awake()
        {
            // With no connection controller no room is built. An error dialog sends the player
            // back to MyPage, and _childRoom stays null, which the null checks in onFirstStart and
            // onClose allow for.
            if(RoomBase.ConnectController == null)
            {
                var dialog = ErrorDialog.Dialog.Create("1764");
                dialog.SetButtonText(Data.SystemText.Get("System_0010"));
                dialog.onPushButton1 = () => {
                    UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage);
                };
                return;
            }

            GameObject resource = null;
            var battleRule = RoomBase.ConnectController.BattleParameterInstance.Rule;

            if (RoomBase.ConnectController.BattleParameterInstance.BattleType == NetworkDefine.ServerBattleType.RoomTwoPick)
            {
                // Within two-pick, the multi-game rules are checked before the Backdraft format. A
                // Backdraft battle played as Bo3 therefore gets the multi-deck two-pick room.
                if (battleRule == RoomConnectController.BattleRule.Bo3 || battleRule == RoomConnectController.BattleRule.Bo5)
                {
                    resource = NGUITools.AddChild(gameObject, _roomTwoPickMultiDeckPrefab);
                }
                else if (RoomBase.ConnectController.BattleParameterInstance.TwoPickFormat == TwoPickFormat.Backdraft)
                {
                    resource = NGUITools.AddChild(gameObject, _roomTwoPickDraftPrefab);
                }
                else
                {
                    resource = NGUITools.AddChild(gameObject, _roomTwoPickPrefab);
                }
            }
            else if (battleRule == RoomConnectController.BattleRule.Bo3 || battleRule == RoomConnectController.BattleRule.Bo5)
            {
                // Convention and gathering matches with Bo3 or Bo5 use the tournament room instead
                // of the plain multi-deck room.
                if (RoomBase.ConnectController.IsConvention || RoomBase.ConnectController.IsGathering)
                {
                    resource = NGUITools.AddChild(gameObject, _roomTournamentPrefab);
                }
                else
                {
                    resource = NGUITools.AddChild(gameObject, _roomMultiDeckPrefab);
                }
            }
            else if (battleRule == RoomConnectController.BattleRule.Bo3Ban || battleRule == RoomConnectController.BattleRule.Bo5Ban)
            {
                resource = NGUITools.AddChild(gameObject, _roomMutliDeckBanPrefab);
            }
            else if (RoomBase.ConnectController.BattleParameterInstance.IsOpenDeckRoom)
            {
                resource = NGUITools.AddChild(gameObject, _roomBo1DeckOpenPrefab);
            }
            else
            {
                resource = NGUITools.AddChild(gameObject, _roomSingleDeckPrefab);
            }

            // The chosen prefab must carry a RoomBase component. InitializeRoot links it to this
            // root before Initialize is called from onFirstStart.
            _childRoom = resource.GetComponent<RoomBase>();
            _childRoom.InitializeRoot(this);
        }

        public override void onFirstStart()
        {
            // When watching a battle, the footer menu is hidden and the MyPage UI camera is turned
            // on. This setting is made before the base onFirstStart is called.
            if (OCFastCompetitionManager.GetInstance().IsWatchBattle)
            {
                IsShowFooterMenu = false;
                UIManager.GetInstance().MyPageUICameraObj.SetActive(true);
            }
            else
            {
                IsShowFooterMenu = true;
            }

            base.onFirstStart();

            if (_childRoom != null)
            {
                _childRoom.Initialize();
            }
        }

        protected override void onOpen()
        {
            base.onOpen();
        }

        protected override void onClose()
        {
            base.onClose();

            if (_childRoom != null)
            {
                // The child's onClose runs before its RoomBase component is destroyed. Only that
                // component is destroyed, not the child GameObject itself.
                _childRoom.onClose();
                GameObject.Destroy(_childRoom);
            }
        }

        public void CreateChangeSceneDialog(UIManager.ViewScene nextScene, UIManager.ChangeViewSceneParam param = null, Action moveCallBack = null)
        {
            // This relies on Awake having created a child room.
            _childRoom.CreateChangeSceneDialog(nextScene, param, moveCallBack);
        }
    }
}
