/*
 * Drives one player slot in a room-match lobby, showing either an empty placeholder or the
 * player's name, emblem, degree, country, rank, win count, emote and ready state, and routing the
 * slot's buttons to the owning room's shared event handler. InitializeBase has to run first: it
 * stores the room, attaches click handlers and records the original colours of the widgets that
 * are greyed out during an invite. After that, subclasses call UpdateDisplayBase and
 * UpdateReadyLabelBase when room state changes. SetInviteDisplay shows a pending invitee greyed
 * out until OnInviteFriendCancel empties the slot again. Enemy slots mask the name, show friend
 * and guild marks and offer either friend-add or a guild-and-friend invite chooser, and watch mode
 * hides the interactive buttons.
 */
namespace Wizard.RoomMatch
{
    using Cute;
    using static Cute.NetworkTask;
    using static Cute.Toolbox;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Base MonoBehaviour for a slot that shows either the local player or the opponent, chosen by
    /// the serialized _isEnemy flag. Most UI references are null-checked before use, so a prefab
    /// may leave several of them unassigned.
    /// </summary>
    public class RoomPlayerDisplayBase : MonoBehaviour
    {
        [SerializeField]
        private GameObject _emptyRoot;
        [SerializeField]
        private GameObject _activeRoot;
        [SerializeField]
        private UILabel _playerName;
        [SerializeField]
        private bool _isEnemy;
        [SerializeField]
        private UISprite _friendMark;
        [SerializeField]
        private UISprite _sameGuildIcon;
        [SerializeField]
        private UITexture _emblem;
        [SerializeField]
        private UITexture _degree;
        [SerializeField]
        private UITexture _rank;
        [SerializeField]
        private UITexture _country;
        [SerializeField]
        private GameObject _aliveObject;
        [SerializeField]
        private UILabel _emoteMessage;
        [SerializeField]
        private UIButton _emoteButton;
        [SerializeField]
        private UIButton _enemyKickButton;
        [SerializeField]
        private UIButton _friendInviteButton;
        [SerializeField]
        private UIButton _friendAddButton;
        [SerializeField]
        private UILabel _ownerOrGuestLabel;
        [SerializeField]
        private UILabel _winCount;
        [SerializeField]
        protected UILabel _readyLabel;
        [SerializeField]
        private GameObject _readyLine;
        [SerializeField]
        private UIButton _friendInviteCancelButton;
        [SerializeField]
        private UIButton _stageButton;
        [SerializeField]
        private UIButton _stageButton2;
        [SerializeField]
        private GameObject _inviteGreyRoot;
        /// <summary>
        /// Parallel arrays of the same length, filled once in InitializeBase from every UIWidget
        /// under _inviteGreyRoot. They stay null when no grey root is assigned, and then greying
        /// does nothing.
        /// </summary>
        private UIWidget[] _inviteGreyList;
        private Color[] _inviteGreyOriginalColor;
        [SerializeField]
        private UIButton _inviteGuildAndFriendButton;
        /// <summary>
        /// Set in InitializeBase. The kick refresh, enemy button setup and all click handlers
        /// dereference it, so they expect initialization to have happened.
        /// </summary>
        protected RoomBase parent;
        [SerializeField]
        private UITexture _honour;
        /// <summary>
        /// Same factor as the 0.33f literal that SetInviteListToGrey multiplies into each colour
        /// channel.
        /// </summary>
        private const float GLAY_SCALE = 0.33f;

        public bool IsEnemy
        {
            get
            {
                return this._isEnemy;
            }
        }

        public Player AttachPlayer { get; private set; }

        /// <summary>
        /// Write-only property. False greys the kick button through UIManager instead of hiding it,
        /// true restores it, and nothing happens when no kick button is assigned.
        /// </summary>
        public bool KickButtonEnable
        {
            set
            {
                if (this._enemyKickButton != null)
                {
                    UIManager.SetObjectToGrey(this._enemyKickButton.gameObject, !value, true);
                }
            }
        }

        public void HideKickButton()
        {
            if (this._enemyKickButton != null)
            {
                this._enemyKickButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the kick button only while the local connection is in OWNER position. Gathering
        /// and convention rooms return early, which keeps the button hidden as InitializeBase left
        /// it.
        /// </summary>
        public void RefreshKickButtonGameObjectActive()
        {
            if (this._enemyKickButton == null)
            {
                return;
            }
            if (this.parent.IsGathering || this.parent.IsConvention)
            {
                return;
            }
            this._enemyKickButton.gameObject.SetActive(RoomBase.ConnectController.PositionModeValue == RoomConnectController.PositionMode.OWNER);
        }

        /// <summary>
        /// Toggles the two roots in opposite directions, so exactly one of the active and empty
        /// views is visible when both are assigned.
        /// </summary>
        public void SetExist(bool exist)
        {
            if (this._activeRoot != null)
            {
                this._activeRoot.SetActive(exist);
            }
            if (this._emptyRoot != null)
            {
                this._emptyRoot.SetActive(!exist);
            }
        }

        /// <summary>
        /// The player is stored and the roots toggled before the validity check. Watch-mode hiding
        /// also runs first, so an empty slot still loses its buttons. An invalid player returns
        /// early and leaves the previous labels untouched under the now-hidden active root.
        /// </summary>
        protected void UpdateDisplayBase(Player player)
        {
            AttachPlayer = player;
            this.SetExist(player.IsValid);
            this.UpdateForWatch();
            if (!player.IsValid)
            {
                return;
            }
            // The kick button stays usable only until the local side has sent ready. Once
            // IsReadySend is true it is greyed out.
            this.KickButtonEnable = !RoomBase.ConnectController.OwnCtrl.Target.IsReadySend;
            this.SetPlayerData(player);
            this.SetWinCount(player.WinCount);
            // A LastEmoteId of -1 clears the emote text. Any other value is looked up in the
            // comment table.
            this.ChangeComment(player.LastEmoteId);
        }

        /// <summary>
        /// Only hides buttons and never re-shows them, so the buttons it turns off stay off for as
        /// long as the slot is used in watch mode.
        /// </summary>
        private void UpdateForWatch()
        {
            if (RoomBase.ConnectController.IsWatch)
            {
                if (this._emoteButton != null)
                {
                    this._emoteButton.gameObject.SetActive(false);
                }
                if (this._friendInviteButton != null)
                {
                    this._friendInviteButton.gameObject.SetActive(false);
                }
                if (this._friendAddButton != null)
                {
                    this._friendAddButton.gameObject.SetActive(false);
                }
                if (this._inviteGuildAndFriendButton != null)
                {
                    this._inviteGuildAndFriendButton.gameObject.SetActive(false);
                }
                this.HideKickButton();
            }
        }

        protected void SetPlayerData(Player player)
        {
            // The plain name is written first and then replaced with the masked form for enemy
            // slots only.
            this._playerName.text = player.Name;
            bool isWatch = RoomBase.ConnectController.IsWatch;
            if (this._isEnemy)
            {
                this._playerName.text = VideoHostingUtil.GetUserNameHidden(player.Name);
                this._friendMark.gameObject.SetActive(player.IsFriend);
                if (this._sameGuildIcon != null)
                {
                    this._sameGuildIcon.gameObject.SetActive(player.IsSameGuildMember);
                }
                // In normal rooms, an enemy slot shows at most one of friend-add and the
                // guild-and-friend chooser. If guild invites are enabled and the player is in no
                // guild, the chooser is shown unless watching. Otherwise friend-add is shown only
                // for a non-friend while not watching.
                if (((this._inviteGuildAndFriendButton != null) && !this.parent.IsGathering) && !this.parent.IsConvention)
                {
                    if (RoomBase.ConnectController.IsEnableGuildInviteButton && !player.IsJoinGuild)
                    {
                        this._friendAddButton.gameObject.SetActive(false);
                        this._inviteGuildAndFriendButton.gameObject.SetActive(!isWatch);
                    }
                    else
                    {
                        this._friendAddButton.gameObject.SetActive(!player.IsFriend && !isWatch);
                        this._inviteGuildAndFriendButton.gameObject.SetActive(false);
                    }
                    // Clearing before adding stops handlers from piling up across repeated
                    // updates. The new delegate captures this call's player, so a click always
                    // acts on the latest data.
                    this._inviteGuildAndFriendButton.onClick.Clear();
                    this._inviteGuildAndFriendButton.onClick.Add(new EventDelegate(delegate {
                        this.OnClickGuildAndFriendInvite(player);
                    }));
                }
            }
            Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(this._emblem, player.Emblem, PlayerStaticData.EmblemTexSize.M, null);
            Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(this._degree, player.Degree, PlayerStaticData.DegreeTexSize.S, null);
            // An empty country string hides the flag instead of loading a texture.
            if (player.Country != "")
            {
                string assetTypePath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(player.Country, Cute.ResourcesManager.AssetLoadPathType.Country_S, true);
                this._country.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(assetTypePath, true, false);
                this._country.gameObject.SetActive(true);
            }
            else
            {
                this._country.gameObject.SetActive(false);
            }
            if (this._rank != null)
            {
                // Rank is zero-padded to two digits, so rank 7 becomes "07", the same key
                // GetResourcePathList builds for preloading.
                string rankIconPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(player.Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S, true);
                this._rank.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(rankIconPath, true, false);
            }
            // Resets the invite greying and hides the cancel button. SetInviteDisplay calls this
            // method first and then reapplies both, so the order there matters.
            this.SetInviteListToGrey(false);
            if (this._friendInviteCancelButton != null)
            {
                this._friendInviteCancelButton.gameObject.SetActive(false);
            }
            this.RefreshKickButtonGameObjectActive();
        }

        /// <summary>
        /// Lists the asset paths for this player's emblem, degree, country, rank icon and honour
        /// texture, in that order, for preloading. An invalid player gets an empty list. The IDs
        /// are zero-padded, so emblem 123 gives "000123" and degree 45 gives "0045". The method is
        /// virtual so derived slots can add their own paths.
        /// </summary>
        public virtual List<string> GetResourcePathList(Player player)
        {
            if (!player.IsValid)
            {
                return new List<string>();
            }
            string emblemId = player.Emblem.ToString("000000");
            string degreeId = player.Degree.ToString("0000");
            string country = player.Country;
            string rank = player.Rank.ToString("00");
            string honourId = player.NtHonour.ToString();
            return new List<string>() { 
                Cute.Toolbox.ResourcesManager.GetAssetTypePath(emblemId, Cute.ResourcesManager.AssetLoadPathType.Emblem_M, false),
                Cute.Toolbox.ResourcesManager.GetAssetTypePath(degreeId, Cute.ResourcesManager.AssetLoadPathType.Degree_S, false),
                Cute.Toolbox.ResourcesManager.GetAssetTypePath(country, Cute.ResourcesManager.AssetLoadPathType.Country_S, false),
                Cute.Toolbox.ResourcesManager.GetAssetTypePath(rank, Cute.ResourcesManager.AssetLoadPathType.RankIcon_S, false),
                Cute.Toolbox.ResourcesManager.GetAssetTypePath(honourId, Cute.ResourcesManager.AssetLoadPathType.HonourTexture, false)
            };
        }

        /// <summary>
        /// Shows an invited player who has not joined yet. SetPlayerData must come before the
        /// greying and the cancel button, because it resets both. After it, the win count is forced
        /// to 0, kicking and both friend buttons are turned off, and the emote is cleared through
        /// id -1.
        /// </summary>
        public virtual void SetInviteDisplay(Player player)
        {
            this.SetExist(true);
            this.SetPlayerData(player);
            this.SetReadyLabel(Data.SystemText.Get("RoomBattle_0062"));
            this.SetInviteListToGrey(true);
            this.SetWinCount(0);
            if (this._friendInviteCancelButton != null)
            {
                this._friendInviteCancelButton.gameObject.SetActive(true);
            }
            this.KickButtonEnable = false;
            if (this._friendAddButton != null)
            {
                this._friendAddButton.gameObject.SetActive(false);
            }
            if (this._inviteGuildAndFriendButton != null)
            {
                this._inviteGuildAndFriendButton.gameObject.SetActive(false);
            }
            this.ChangeComment(-1);
        }

        /// <summary>
        /// Reverts an invite display: hides the active root, restores the original widget colours
        /// and hides the cancel button.
        /// </summary>
        public void OnInviteFriendCancel()
        {
            this.SetExist(false);
            this.SetInviteListToGrey(false);
            if (this._friendInviteCancelButton != null)
            {
                this._friendInviteCancelButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The virtual hook runs first, whether or not grey widgets exist. Greying always scales
        /// the stored original colour and never the current one, so repeated calls do not compound.
        /// For example, an original of (0.9, 0.6, 0.3) becomes about (0.297, 0.198, 0.099).
        /// Restoring copies the stored colour back exactly.
        /// </summary>
        private void SetInviteListToGrey(bool grey)
        {
            this.SetInvitingDisplay(grey);
            if (this._inviteGreyList != null)
            {
                if (grey)
                {
                    for (int i = 0; i < this._inviteGreyList.Length; i++)
                    {
                        Color originalColor = this._inviteGreyOriginalColor[i];
                        this._inviteGreyList[i].color = new Color(originalColor.r * 0.33f, originalColor.g * 0.33f, originalColor.b * 0.33f, 255f);
                    }
                }
                else
                {
                    for (int j = 0; j < this._inviteGreyList.Length; j++)
                    {
                        Color originalColor = this._inviteGreyOriginalColor[j];
                        this._inviteGreyList[j].color = originalColor;
                    }
                }
            }
        }

        /// <summary>
        /// Empty by default. Derived slots override it to change extra visuals while an invite is
        /// pending.
        /// </summary>
        protected virtual void SetInvitingDisplay(bool inviting)
        {
        }

        /// <summary>
        /// Each push handler here only forwards to the room's CommonEventHandler and keeps no state
        /// of its own.
        /// </summary>
        private void OnPushEmoteButton()
        {
            this.parent.CommonEventHandler.OnBtnShowComments(null);
        }

        private void OnPushEnemyKickButton()
        {
            this.parent.CommonEventHandler.KickButtonCallBack();
        }

        private void OnPushFriendInviteButton()
        {
            this.parent.CommonEventHandler.OnPushInviteFriend();
        }

        private void OnPushInviteCancelButton()
        {
            this.parent.CommonEventHandler.FriendInviteCancel();
        }

        private void OnPushFriendAddButton()
        {
            this.parent.CommonEventHandler.FriendApplyButtonCallBack();
        }

        /// <summary>
        /// Handlers are appended rather than replaced, so every call adds another set of click
        /// listeners to each button.
        /// </summary>
        protected void InitializeBase(RoomBase room, Player player)
        {
            this.parent = room;
            AttachPlayer = player;
            if (this._friendInviteCancelButton != null)
            {
                this._friendInviteCancelButton.gameObject.SetActive(false);
                this._friendInviteCancelButton.onClick.Add(new EventDelegate(delegate {
                    this.OnPushInviteCancelButton();
                }));
            }
            if (this._inviteGreyRoot != null)
            {
                // The true argument includes inactive children. The colours captured here are the
                // baseline that later greying scales and restoring copies back.
                this._inviteGreyList = this._inviteGreyRoot.transform.GetComponentsInChildren<UIWidget>(true);
                this._inviteGreyOriginalColor = new Color[this._inviteGreyList.Length];
                for (int i = 0; i < this._inviteGreyList.Length; i++)
                {
                    this._inviteGreyOriginalColor[i] = this._inviteGreyList[i].color;
                }
            }
            if (this._enemyKickButton != null)
            {
                this._enemyKickButton.onClick.Add(new EventDelegate(delegate {
                    this.OnPushEnemyKickButton();
                }));
                // Kick, friend invite, friend add and the guild-and-friend chooser are all hidden
                // up front in convention and gathering rooms.
                if (room.IsConvention || room.IsGathering)
                {
                    this._enemyKickButton.gameObject.SetActive(false);
                }
            }
            if (this._emoteButton != null)
            {
                this._emoteButton.onClick.Add(new EventDelegate(delegate {
                    this.OnPushEmoteButton();
                }));
            }
            if (this._friendInviteButton != null)
            {
                this._friendInviteButton.onClick.Add(new EventDelegate(delegate {
                    this.OnPushFriendInviteButton();
                }));
                if (room.IsConvention || room.IsGathering)
                {
                    this._friendInviteButton.gameObject.SetActive(false);
                }
            }
            if (this._friendAddButton != null)
            {
                this._friendAddButton.onClick.Add(new EventDelegate(delegate {
                    this.OnPushFriendAddButton();
                }));
                if (room.IsConvention || room.IsGathering)
                {
                    this._friendAddButton.gameObject.SetActive(false);
                }
            }
            if (this._inviteGuildAndFriendButton != null)
            {
                if (room.IsConvention || room.IsGathering)
                {
                    this._inviteGuildAndFriendButton.gameObject.SetActive(false);
                }
            }
            if (this._ownerOrGuestLabel != null)
            {
                // The local side counts as the owner when it is OWNER or WATCHER, and an enemy
                // slot flips that. So an OWNER sees RoomBattle_0031 on their own slot and
                // RoomBattle_0032 on the enemy slot, and a guest sees the reverse.
                bool isOwnerSlot = (RoomBase.ConnectController.PositionModeValue == RoomConnectController.PositionMode.OWNER) || (RoomBase.ConnectController.PositionModeValue == RoomConnectController.PositionMode.WATCHER);
                if (this.IsEnemy)
                {
                    isOwnerSlot = !isOwnerSlot;
                }
                if (isOwnerSlot)
                {
                    this._ownerOrGuestLabel.text = Data.SystemText.Get("RoomBattle_0031");
                }
                else
                {
                    this._ownerOrGuestLabel.text = Data.SystemText.Get("RoomBattle_0032");
                }
            }
            if (this._stageButton != null)
            {
                this._stageButton.onClick.Add(new EventDelegate(delegate {
                    this.OnClickStageSettingButton();
                }));
            }
            if (this._stageButton2 != null)
            {
                this._stageButton2.onClick.Add(new EventDelegate(delegate {
                    this.OnClickStageSettingButton();
                }));
            }
            // The alive indicator starts hidden and is shown only while the fast-competition
            // manager exists and reports being in a competition.
            this.SetAliveCheckDisp(false);
            if ((OCFastCompetitionManager.GetInstance() != null) && OCFastCompetitionManager.GetInstance().IsInOCFastCompetition())
            {
                this.SetAliveCheckDisp(true);
            }
        }

        public void SetAliveCheckDisp(bool disp)
        {
            if (this._aliveObject == null)
            {
                return;
            }
            this._aliveObject.SetActive(disp);
        }

        /// <summary>
        /// Reads activeSelf, so it reports the indicator's own flag even when a parent object is
        /// inactive. It returns false when no indicator is assigned.
        /// </summary>
        public bool GetAliveVisible()
        {
            return ((this._aliveObject != null) && this._aliveObject.activeSelf);
        }

        /// <summary>
        /// -1 is the "no emote" value and clears the label. Any other id indexes
        /// RoomCommonEventHandler.COMMENT directly.
        /// </summary>
        private void ChangeComment(int id)
        {
            if (id == -1)
            {
                this.ResetComment();
            }
            if ((id != -1) && (this._emoteMessage != null))
            {
                this._emoteMessage.text = RoomCommonEventHandler.COMMENT[id];
            }
        }

        private void ResetComment()
        {
            if (this._emoteMessage != null)
            {
                this._emoteMessage.text = "";
            }
        }

        /// <summary>
        /// The count is passed as the single argument of the RoomBattle_0024 system text.
        /// </summary>
        private void SetWinCount(int count)
        {
            if (this._winCount != null)
            {
                this._winCount.text = Data.SystemText.Get("RoomBattle_0024", new string[] { count.ToString() });
            }
        }

        public void SetReadyLabel(string text)
        {
            if (this._readyLabel != null)
            {
                this._readyLabel.text = text;
            }
        }

        public void SetReadyLabelDisp(bool disp)
        {
            if (this._readyLabel != null)
            {
                this._readyLabel.gameObject.SetActive(disp);
            }
        }

        public void SetReadyLineDisp(bool disp)
        {
            if (this._readyLine != null)
            {
                this._readyLine.SetActive(disp);
            }
        }

        public void SetReadyLabelPosition(Vector3 pos)
        {
            if (this._readyLabel != null)
            {
                this._readyLabel.transform.position = pos;
            }
        }

        /// <summary>
        /// Affects only the first stage button. _stageButton2 keeps whatever state it already has.
        /// </summary>
        public void SetStageSettingButtonVisible(bool visible)
        {
            if (this._stageButton != null)
            {
                this._stageButton.gameObject.SetActive(visible);
            }
        }

        private void OnClickStageSettingButton()
        {
            this.parent.CommonEventHandler.OnBtnStageSelect(null);
        }

        /// <summary>
        /// The guild invite dialog prefab comes from the room root normally and from the room
        /// itself during a fast competition. It is added as a child of this slot. Success opens a
        /// confirmation, and failure opens an error dialog. All resulting dialogs are registered
        /// for auto-close with the room dialog controller.
        /// </summary>
        private void OnClickGuildInvite(Player player)
        {
            GuildInviteUserDialog guildInviteDialog = null;
            if (!OCFastCompetitionManager.GetInstance().IsInOCFastCompetition())
            {
                guildInviteDialog = NGUITools.AddChild(base.gameObject, this.parent.RoomRoot.GuildInvitePrefab).GetComponent<GuildInviteUserDialog>();
            }
            else
            {
                guildInviteDialog = NGUITools.AddChild(base.gameObject, this.parent.GuildInvitePrefab).GetComponent<GuildInviteUserDialog>();
            }
            GuildUserInfo target = new GuildUserInfo(player);
            Action<ResultCode> successCallback = delegate (ResultCode errorCode) {
                DialogBase dialog = UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Guild_List_0012"), "", null, "");
                RoomConnectController.RoomDialog.SetAutoCloseDialog(dialog);
            };
            Action<int> failedCallback = delegate (int errorId) {
                DialogBase dialog = Wizard.ErrorDialog.Dialog.Create(errorId);
                // For these two error ids, the error dialog is reduced to a single OK button that
                // just closes it.
                if ((errorId == 0x1174) || (errorId == 0x1165))
                {
                    dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                    dialog.onPushButton1 = delegate {
                        dialog.Close();
                    };
                }
                RoomConnectController.RoomDialog.SetAutoCloseDialog(dialog);
            };
            DialogBase autoCloseDialog = guildInviteDialog.Create(target, successCallback, failedCallback, true);
            RoomConnectController.RoomDialog.SetAutoCloseDialog(autoCloseDialog);
        }

        /// <summary>
        /// Opens a close-only dialog that holds the guild-and-friend chooser, taken from the same
        /// prefab sources as the guild invite. Each choice closes the dialog before running its
        /// action, and the guild branch reuses the player captured when the button was wired.
        /// </summary>
        private void OnClickGuildAndFriendInvite(Player player)
        {
            DialogBase dialog = this.parent.CreateDialog(Data.SystemText.Get("RoomBattle_0119"), string.Empty, null);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
            GameObject chooserObject = null;
            if (!OCFastCompetitionManager.GetInstance().IsInOCFastCompetition())
            {
                chooserObject = UnityEngine.Object.Instantiate<GameObject>(this.parent.RoomRoot.GuildAndFriendInvitePrefab);
            }
            else
            {
                chooserObject = UnityEngine.Object.Instantiate<GameObject>(this.parent.GuildAndFriendInvitePrefab);
            }
            dialog.SetObj(chooserObject);
            RoomInviteGuildAndFriendDialog chooser = chooserObject.GetComponent<RoomInviteGuildAndFriendDialog>();
            chooser.FriendAddButton.onClick.Add(new EventDelegate(delegate {
                dialog.Close();
                this.OnPushFriendAddButton();
            }));
            chooser.GuildInviteButton.onClick.Add(new EventDelegate(delegate {
                dialog.Close();
                this.OnClickGuildInvite(player);
            }));
        }

        /// <summary>
        /// Only valid players get a label. Priority runs from ready, to deck selection open, to the
        /// fallback text. So a player who is not ready but has deck selection open shows
        /// RoomBattle_0039.
        /// </summary>
        protected void UpdateReadyLabelBase(Player player)
        {
            if (player.IsValid)
            {
                Player target = RoomBase.ConnectController.OwnCtrl.Target;
                Player opponent = RoomBase.ConnectController.OppoCtrl.Target;
                if (!target.IsValid || !opponent.IsValid)
                {
                    this.SetReadyLabel(Data.SystemText.Get("RoomBattle_0023"));
                }
                if (player.IsReady)
                {
                    this.SetReadyLabel(Data.SystemText.Get("RoomBattle_0022"));
                }
                else if (player.IsDeckSelectOpen)
                {
                    this.SetReadyLabel(Data.SystemText.Get("RoomBattle_0039"));
                }
                else
                {
                    this.SetReadyLabel(Data.SystemText.Get("RoomBattle_0023"));
                }
            }
        }
    }
}
