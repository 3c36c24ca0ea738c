/*
 * Shows one friend in the guild invite friend list: name, invite button, and emblem, country, rank
 * and degree images. SetFriendData stores the friend and hides the invite button for friends
 * already in a guild. It then starts a coroutine that waits until every one of the friend's asset
 * paths appears in the caller's loaded list before assigning the textures.
 */
using Cute;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
    public class GuildInviteFriendPlate : MonoBehaviour
    {
        [SerializeField] private UITexture _textureEmblem;
        [SerializeField] private UITexture _textureCountry;
        [SerializeField] private UITexture _textureRank;
        [SerializeField] private UITexture _textureDegree;

        [SerializeField] private UILabel _labelFriendName;

        [SerializeField] private UIButton _btnInviteFriend;

        [SerializeField] private GameObject _underLineObject;

        /// <summary>
        /// The friend currently bound to this plate; the texture coroutine compares against it to
        /// notice rebinding.
        /// </summary>
        Wizard.Scripts.Network.Data.TaskData.Guild.GuildFriendListTask.InviteFriendData _friendData;

        public void SetFriendData(Wizard.Scripts.Network.Data.TaskData.Guild.GuildFriendListTask.InviteFriendData friendData, List<string> loadedList, Action onClickInviteButton)
        {
            _friendData = friendData;

            _labelFriendName.text = friendData.UserInfo.Name;
            SetInviteFriendButton(onClickInviteButton);

            StartCoroutine(SetFriendTexture(friendData.UserInfo, loadedList));
        }

        private void SetInviteFriendButton(Action onClick)
        {
            // Cleared first because the plate can be bound again, and a friend who has already
            // joined must keep no handler.
            _btnInviteFriend.onClick.Clear();
            if (!_friendData.IsJoinedGuild)
            {
                _btnInviteFriend.gameObject.SetActive(true);
                _btnInviteFriend.onClick.Add(new EventDelegate(() => { onClick.Call(); }));
            }
            else
                _btnInviteFriend.gameObject.SetActive(false);
        }

        public void SetUnderLine(bool isVisible)
        {
            _underLineObject.SetActive(isVisible);
        }

        private IEnumerator SetFriendTexture(GuildUserInfo friendData, List<string> loadedList)
        {
            // Cleared so a reused plate does not show the previous friend's images while it waits.
            _textureEmblem.mainTexture = null;
            _textureRank.mainTexture = null;
            _textureDegree.mainTexture = null;
            _textureCountry.mainTexture = null;

            List<string> pathList = friendData.GetUserAssetPathList();

            for (int i = 0; i < pathList.Count; i++)
            {
                // loadedList is the caller's list, which grows as loads finish, so this polls once
                // per frame until the path appears.
                while (!loadedList.Contains(pathList[i]))
                {
                    yield return null;
                    // If the plate has been rebound to a different viewer ID in the meantime, this
                    // stops, so it cannot overwrite the newer friend's textures.
                    if (friendData.ViewerId != _friendData.UserInfo.ViewerId) yield break;
                }
            }

            Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(_textureEmblem, friendData.EmblemId, PlayerStaticData.EmblemTexSize.S);
            _textureRank.mainTexture = friendData.GetUserRankTexture();
            Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(_textureDegree, friendData.DegreeId, PlayerStaticData.DegreeTexSize.S);
            _textureCountry.mainTexture = friendData.GetUserCountryTexture();
        }
    }
}
