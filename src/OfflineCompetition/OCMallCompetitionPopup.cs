/*
 * Shows a detail popup for one offline-competition participant: ID, name, Rotation rank progress
 * or master points, emblem, rank and degree textures, and friend status. Show activates the panel,
 * mirrors it to the left or right side and passes the competitor to SetPopupData. SetPopupData
 * fills the labels and starts the loadResource coroutine for the three textures. Textures that are
 * not yet available are loaded as a group, and their paths are kept in assetList, which Hide and
 * OnDestroy release. The button handlers use the competitor last stored by SetPopupData, so a
 * competitor must be shown before any button is clicked.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Wizard;
using Object = UnityEngine.Object;

namespace OfflineCompetition
{
	public class OCMallCompetitionPopup : MonoBehaviour
	{

        [SerializeField]
        public UILabel TxtUserID;
        [SerializeField]
        public UILabel TxtName;
        [SerializeField]
        public UITexture Rotation_TexRank;
        [SerializeField]
        public UILabel Rotation_TxtBattlePoint;
        [SerializeField]
        public UIProgressBar Rotation_ProgressBP;
        public UILabel Rotation_TxtMasterPoint;
        [SerializeField]
        public UITexture Unlimited_TexRank;
        [SerializeField]
        public UILabel Unlimited_TxtBattlePoint;
        [SerializeField]
        public UIProgressBar Unlimited_ProgressBP;
        public UILabel Unlimited_TxtMasterPoint;
        [SerializeField]
        public UITexture TexHead;
        [SerializeField]
        public UITexture TexDegree;
        [SerializeField]
        public UIButton btnAddFriend;
        [SerializeField]
        public UIButton btnWatchBattle;
        public GameObject BtnCloseMask;

        [SerializeField]
        public UISprite isFriendIcon;
        /// <summary>
        /// Asset paths that loadResource had to load asynchronously. Hide releases them and empties
        /// the list, and OnDestroy releases them again.
        /// </summary>
        List<string> assetList = new List<string>();
		public Action mClickCloseCallBack;

        /// <summary>
        /// The competitor shown now. Only SetPopupData sets it; the button handlers read it, and
        /// loadResource reads it after its wait.
        /// </summary>
        OCFastCompetitor curCompetitor;

        /// <summary>
        /// EventDelegate.Set replaces any handlers already on the buttons, so each click runs only
        /// the method wired here.
        /// </summary>
        void Awake()
        {
            EventDelegate.Set(this.btnAddFriend.onClick, this.OnAddFriend);
            EventDelegate.Set(this.btnWatchBattle.onClick, this.OnAddWatchBattle);
            UIEventListener.Get(BtnCloseMask).onClick = onClickClose;
        }

        private void OnAddFriend()
        {
            OCFastCompetitionManager.GetInstance().ApplyFriend(curCompetitor.ViewerId);
        }

        private void OnAddWatchBattle()
        {
            OCFastCompetitionManager instance = OCFastCompetitionManager.GetInstance();
         // The room to watch is found through the competitor's seat, then entered with the
         // competitor's viewer ID.
         OCFastCompetitionTable fastCompetitorData=   instance.GetCompetitionBySeatID(curCompetitor.SeatID);
            instance.WatchRoom(fastCompetitorData.BattleRoomId, curCompetitor.ViewerId);
        }


		void onClickClose(GameObject btn)
		{
			if(mClickCloseCallBack != null)
			{
				// The callback runs before Hide, so it still sees the popup active and its loaded
				// assets not yet released.
				mClickCloseCallBack();
			}

            this.Hide();
        }

        public bool isShow()
        {
			return gameObject.activeSelf;
        }

        public void Show(OCFastCompetitor data,bool isLeft)
        {
            // Textures from the previous competitor are cleared first so they do not show while
            // the new ones load.
            TexDegree.mainTexture = null;
            TexHead.mainTexture = null;
            Rotation_TexRank.mainTexture = null;
            // Activation comes before SetPopupData because Unity cannot start the loading
            // coroutine on an inactive GameObject.
            gameObject.SetActive(true);
            SetPopupData(data);
            // Only the sign of x changes: with x = 300 or -300, a left popup goes to -300 and a
            // right one to 300.
            var pos = gameObject.transform.localPosition;
            if (isLeft)
            {
                pos.x = -Math.Abs(pos.x);
            }
            else
            {
                pos.x = Math.Abs(pos.x);
            }
            gameObject.transform.localPosition = pos;
            // The watch-battle button is hidden on every Show.
            MonoUtils.SetActive(btnWatchBattle, false);
		}

        public void Hide()
        {
            // Deactivation stops a running load coroutine. The asynchronously loaded assets are
            // then released and the list emptied, so the next Show starts fresh.
            this.gameObject.SetActive(false);

            Cute.Toolbox.ResourcesManager.RemoveAssetGroup(assetList);
            assetList.Clear();
        }

        void OnDestroy()
        {
            // Releases this popup's loaded assets and also has the degree, emblem and honour
            // managers unload their resources.
            Cute.Toolbox.ResourcesManager.RemoveAssetGroup(this.assetList);
			Data.Master.DegreeMgr.UnloadDegreeResources();
            Data.Master.EmblemMgr.UnloadEmblemResources();
            Data.Master.NtHonourMgr.UnloadResources();
        }

		public void SetPopupData(OCFastCompetitor data)
		{
            this.curCompetitor = data;
			updateCompetitor();
		}

		void updateCompetitor()
		{
            this.TxtUserID.text = curCompetitor.ViewerId.ToString();
            this.TxtName.text = curCompetitor.UserName;
            // A Rotation master shows master points; any other player shows battle points and
            // progress toward the next rank.
            if (this.curCompetitor.isMaster(Format.Rotation))
            {
                this.Rotation_TxtMasterPoint.text = this.curCompetitor.MasterPoint.ToString();
            }
            else
            {
                this.Rotation_TxtBattlePoint.text = this.curCompetitor.BattlePoint.ToString();
                int battlePoint = this.curCompetitor.UserBattlePointEachRank;
                int nextRankExp = this.curCompetitor.UserNextRankExp;
                // Progress is the share already earned: 300 points in the rank with 200 still
                // needed gives 300 / 500 = 0.6.
                Rotation_ProgressBP.value = (float)battlePoint / (float)(battlePoint + nextRankExp);
            }

            // These three toggles keep either the master label or the battle-point label with its
            // bar visible, never both.
            this.Rotation_TxtMasterPoint.gameObject.SetActive(this.curCompetitor.isMaster(Format.Rotation));
            this.Rotation_ProgressBP.gameObject.SetActive(!this.curCompetitor.isMaster(Format.Rotation));
            this.Rotation_TxtBattlePoint.gameObject.SetActive(!this.curCompetitor.isMaster(Format.Rotation));


                {
                    Cute.ResourcesManager resourceManager = Cute.Toolbox.ResourcesManager;
                    // The two path lists and the UITexture list are index-aligned: emblem goes to
                    // TexHead, rank to Rotation_TexRank and degree to TexDegree. loadResource
                    // relies on that order.
                    List<string> textureList = new List<string>();
                
                        textureList.Add(resourceManager.GetAssetTypePath(this.curCompetitor.UserEmblemID.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_M, true));
                    
                        // The rank is padded to two digits, so rank 5 becomes "05".
                        textureList.Add(resourceManager.GetAssetTypePath(this.curCompetitor.Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S, true));

                        textureList.Add(resourceManager.GetAssetTypePath(this.curCompetitor.Degree.ToString(), Cute.ResourcesManager.AssetLoadPathType.Degree_M, true));

                    List<string> textureLoadList = new List<string>();
                    // The same three assets again, built with the last argument false.
                    // loadResource uses these paths for the group load and the first list for
                    // lookups and assignment.
                    textureLoadList.Add(resourceManager.GetAssetTypePath(this.curCompetitor.UserEmblemID.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_M,false));

                    textureLoadList.Add(resourceManager.GetAssetTypePath(this.curCompetitor.Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S, false));

                    textureLoadList.Add(resourceManager.GetAssetTypePath(this.curCompetitor.Degree.ToString(), Cute.ResourcesManager.AssetLoadPathType.Degree_M, false));
                    List<UITexture> textureUIList = new List<UITexture>();
                    textureUIList.Add(this.TexHead);
                    textureUIList.Add(this.Rotation_TexRank);
                    textureUIList.Add(this.TexDegree);
                    this.StartCoroutine(loadResource(textureList, textureLoadList,textureUIList));
                }

                // The friend icon follows the local friend list. The add-friend button shows only
                // for a non-friend who is not the local player.
                bool inFriendList = Data.FriendInfo.data.friendList.Exists(friend => friend.viewerId == this.curCompetitor.ViewerId);
                this.setIsFriend(inFriendList);

                bool isAddFriendBtn = (!inFriendList) && (this.curCompetitor.ViewerId != PlayerStaticData.UserViewerID);
                MonoUtils.SetActive(this.btnAddFriend, isAddFriendBtn);

        }

        /// <summary>
        /// Loads in two passes. The first pass asks the asset manager for each texture and assigns
        /// any it returns; for each miss it records the index, queues the load path and adds the
        /// asset path to assetList. After the group load finishes, the second pass fetches each
        /// missed texture from ResourcesManager and assigns it to the same UITexture. Nothing loads
        /// when no asset manager exists.
        /// </summary>
        IEnumerator loadResource(List<string> textureList,List<string> textureLoadList, List<UITexture> textureUIList)
        {
            Cute.AssetManager am = Cute.Toolbox.AssetManager;
            Texture t = null;
            List<int> needReloadIndexList = new List<int>();

            List<string> list = new List<string>();
            if (am != null)
            {
                for (int i = 0; i < textureList.Count; ++i)
                {
                    var item = textureList[i];
                    var itemLoad = textureLoadList[i];
                    t = am.LoadObject(item, typeof(Texture), true) as Texture;
                    if (t != null)
                    {
                        textureUIList[i].mainTexture = t;
                        // Degree and emblem textures get extra setup from their managers, matched
                        // by GameObject name; the rank texture gets none.
                        if (textureUIList[i].name == "texDegree")
                        {
                            
                            Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(textureUIList[i], curCompetitor.Degree, PlayerStaticData.DegreeTexSize.M, null);
                        }
                        else if (textureUIList[i].name == "texHead")
                        {
                            Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(textureUIList[i], curCompetitor.UserEmblemID, PlayerStaticData.EmblemTexSize.M, null);
                        }
                    }
                    else
                    {
                        needReloadIndexList.Add(i);
                        list.Add(itemLoad);
                        this.assetList.Add(item);
                    }
                }

                // The wait runs even when nothing was missed, with an empty list.
                yield return this.StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(list));

                for (int i = 0; i < needReloadIndexList.Count; ++i)
                {
                    int itemIndex = needReloadIndexList[i];
                    textureUIList[itemIndex].mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(textureList[itemIndex], true) as Texture;

                    if (textureUIList[itemIndex].name == "texDegree")
                    {
                        Wizard.Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(textureUIList[itemIndex], curCompetitor.Degree, Wizard.PlayerStaticData.DegreeTexSize.M, null);
                    }
                    else if (textureUIList[itemIndex].name == "texHead")
                    {
                        Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(textureUIList[itemIndex], curCompetitor.UserEmblemID, PlayerStaticData.EmblemTexSize.M, null);
                    }
                }
            }
            yield return null;
        }

        public void setIsFriend(bool value)
        {
            MonoUtils.SetActive(this.isFriendIcon, value);
        }
    }
}
