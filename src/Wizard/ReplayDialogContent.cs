/*
 * Drives one entry of the replay dialog. Setup fills a ReplayContentView once its textures are
 * ready. The replay button fetches the replay details and starts playback, and the share button
 * makes two server requests in turn before opening the share dialog. _battle_id and _replayInfo,
 * set by Setup, are read by both button handlers, so Setup has to run before either button is
 * used. Started from inside a battle, playback waits until the battle is ended and released and
 * the screen has faded to black for one second; from any other scene it starts at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cute;
using Cute.UI;
using Wizard;
using Wizard.Replay;
using Zenvalor;
using static ShareConst;

namespace Wizard
{
    using static Cute.Toolbox;
    /// <summary>
    /// リプレイダイアログのコンテンツ
    /// </summary>
    public class ReplayDialogContent : MonoBehaviour
    {
        [SerializeField]
        private GameObject _rootReplayContentView;

        [SerializeField]
        private ReplayContentView _prefabReplayContentView;

        /// <summary>
        /// Optional callback invoked first whenever the replay button is pressed.
        /// </summary>
        public System.Action OnClickReplayButton;

        private ReplayContentView _replayContentView;
        public void ReplayButtonClicked()
        {
            EventExtension.Call(OnClickReplayButton);
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE_TRANS);
            // Requests replay details for the current viewer and _battle_id; once the request
            // returns, the callback reads Data.ReplayBattleInfo to store both class ids for the
            // next battle screen.
            var task = new ReplayDetailTask();
            task.SetParameter(PlayerStaticData.UserViewerID, _battle_id);
            StartCoroutine(NetworkManager.Connect(task, r =>
                {
                    PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_CLASSID, Data.ReplayBattleInfo.class_id);
                    PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_ENEMY_CLASSID, Data.ReplayBattleInfo.opponent_class_id);
                    // Scene-change settings handed to StartPlayReplay: they select the battle tab
                    // of MyPage and reopen the replay dialog when the view change finishes.
                    UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                    param.MyPageMenuIndex = MyPageMenu.BATTLE_INDEX;
                    param.IsCutCardMotion = true;
                    param.OnFinishChangeView = () =>
                    {
                        ReplayDialog.Create();
                    };
                    param.IsUpdateFooterMenuTexture = true;

                    // Inside a battle, the AI network flag is cleared, the turn panel hidden and
                    // the battle ended and released before the replay starts behind a one-second
                    // black fade.
                    if (ToolboxGame.UIManager.IsCurrentScene(UIManager.ViewScene.Battle))
                    {
                        if (GameMgr.GetIns().IsAINetwork)
                        {
                            GameMgr.GetIns().IsAINetwork = false;
                        }
						//演出を戻る
                        BattleManagerBase.GetIns().TurnPanelControl.HideTurnPanel();
                        GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.Battle, () =>
                        {
                            //演出の回想を終了して閉じる
							BattleControl bctrl = GameMgr.GetIns().GetBattleCtrl();
							bctrl.BattleRelease();
							UIManager.GetInstance().StartCoroutine(Co_DelayOpenReplayFromBattle(() =>
                            {
                                //リプレイデータ作成
                                ReplayController.StartPlayReplay(_replayInfo, UIManager.ViewScene.MyPage, param);
                            }));
                        });
                    }
                    else
                    {
                        ReplayController.StartPlayReplay(_replayInfo, UIManager.ViewScene.MyPage, param);
                    }
                }));
        }

        /// <summary>
        /// Id of the replay currently bound; Setup changes it, which also tells older Setup loops
        /// to stop.
        /// </summary>
        private long _battle_id;

        public IEnumerator Setup(ReplayInfoItem item, List<string> loadedTextures)
        {
            // The content view is instantiated once and reused for later items.
            if (_replayContentView == null)
            {
                _replayContentView = NGUITools.AddChild(_rootReplayContentView, _prefabReplayContentView.gameObject).GetComponent<ReplayContentView>();
            }

            _replayInfo = item;
            _battle_id = item.battle_id;
            _replayContentView.SetOpponentPlayerInfo(item);
            _replayContentView.SetBattleInfo(item);
            _replayContentView.ClearTexture();

            // Polls once per frame until the emblem texture, and the country texture if there is
            // one, appear in loadedTextures; an empty country path counts as loaded.
            while (true)
            {
                // A newer Setup call has replaced _battle_id, so this stale loop quits without
                // applying its textures.
                if (item.battle_id != this._battle_id)
                {
                    yield break;
                }
                var emblemPath = ResourcesManager.GetAssetTypePath(item.opponent_emblem_id, Cute.ResourcesManager.AssetLoadPathType.Emblem_S, false);
                var countoryPath = ResourcesManager.GetAssetTypePath(item.opponent_country_code, Cute.ResourcesManager.AssetLoadPathType.Country_S, false);
                bool isLoadedEmblem = loadedTextures.Contains(emblemPath);
                bool isLoadedCountory = string.IsNullOrEmpty(countoryPath) || loadedTextures.Contains(countoryPath);
                if (!isLoadedEmblem)
                {
                    yield return null;
                }
                else
                {
                    if (!isLoadedCountory)
                    {
                        yield return null;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            _replayContentView.SetTexture(item);

            // The share button is hidden here in every case, and the grid is repositioned so the
            // remaining buttons close the gap.
            m_BtnShare.gameObject.SetActive(false);
            m_BtnGrid.Reposition();
        }

        #region share
        [SerializeField] private NtShareReplayUI m_ShareReplayUIPrefab;
        [SerializeField] private UIGrid m_BtnGrid;
        [SerializeField] private UIButton m_BtnShare;

        private ReplayInfoItem _replayInfo;
        /// <summary>
        /// Sharing takes two requests in sequence: first register the share for _battle_id, then
        /// fetch the share data; only after that is the dialog shown.
        /// </summary>
        public void ShareButtonClicked()
        {
            // ボタン押下SE
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			// リプレイ共有の申請
			var task = new ReplayShareTask();
            task.SetParameter(_battle_id);
			UIManager.GetInstance().StartCoroutine(NetworkManager.Connect(task, OnShareBattleSuccess));
        }

        private void OnShareBattleSuccess(Cute.NetworkTask.ResultCode code)
        {
			var task2 = new ReplayGetShareTask();
			task2.SetParameter(PlayerStaticData.UserViewerID, _battle_id);
			UIManager.GetInstance().StartCoroutine(NetworkManager.Connect(task2, OnGetShareBattleSuccess));
        }

		private void OnGetShareBattleSuccess(Cute.NetworkTask.ResultCode code)
		{
            var shareParams = new NgShareParams();
            shareParams.mQrType = Zenvalor.QRCodeMgr.QRType.Replay;
            // The QR code link carries the viewer id and the battle id from Data.ReplayBattleInfo.
            shareParams.qrCodeUrlParams = new object[]{ PlayerStaticData.UserViewerID, Data.ReplayBattleInfo.battle_id };
            shareParams.mWaterPrint = ShareConst.ShareWaterPrint.None;
            shareParams.ShareConfigId = NgShareConfigTextId.BattleReplay;
            // When a channel needs a custom image, an inactive share UI is built from the replay's
            // deck and class data, and the share goes ahead only after its resources finish
            // loading.
            shareParams.mOnManualShareing = (channel) =>
            {
                // デッキリプレイ背景オブジェクトを作成、描画
                var m_ShareDeckUI = Instantiate<NtShareReplayUI>(m_ShareReplayUIPrefab);
                m_ShareDeckUI.gameObject.SetActive(false);

                // カードのテクスチャがロード完了した時に共有
                List <int> _oUserCardidList = new List<int>();

                ClassCharacterMasterData charaMaster = GameMgr.GetIns().GetDataMgr().GetCharaPrmByCharaId(Data.ReplayBattleInfo.chara_id);
                foreach (Dictionary<string, object> user_deck_card in Data.ReplayBattleInfo.deck)
                {
                    // Each deck entry is a dictionary whose cardId value is converted to int.
                    _oUserCardidList.Add(System.Convert.ToInt32(user_deck_card["cardId"]));
                }
                m_ShareDeckUI.Init(Data.ReplayBattleInfo.name, Data.ReplayBattleInfo.battle_id, Data.ReplayBattleInfo.class_id, charaMaster.skin_id, _oUserCardidList.ToArray(), Data.ReplayBattleInfo.is_win, FormatBehaviorManager.GetDefaultBehaviour(Data.ParseApiFormat(Data.ReplayBattleInfo.deck_format)).CardMasterId);
                m_ShareDeckUI.LoadResources(() =>
                {
                    NgShareMgr.getInstance().ShareReplaceBgObj(channel, m_ShareDeckUI.gameObject, shareParams);
                });

            };
            NgShareDialogMgr.getInstance().ShowShareDialog(shareParams);
		}

		#region QrCode
		private IEnumerator LoadReplayCodeTexture(string path)
		{
		    Texture2D qr_code = null;
            if (!string.IsNullOrEmpty(path))
            {
                string url = "file:///" + path;
                using (var www = new WWW(url))
                {
                    yield return www;
                    if (www != null && string.IsNullOrEmpty(www.error))
                    {
                        qr_code = www.texture;
                    }
				}
			}

			UIManager.GetInstance().closeInSceneCenterLoading(true, false);
			UIManager.GetInstance().CreateReplayQRCodeDialog("", qr_code);
		}
		#endregion
        #endregion

		/// <summary>
		/// Starts a fade to black, waits one second, then runs the action if one was given.
		/// </summary>
		private IEnumerator Co_DelayOpenReplayFromBattle(System.Action action)
		{
			var manager = UIManager.GetInstance();
			manager.CreatFadeBlack();
			
			yield return new WaitForSeconds(1.0f);
			
			if (action != null)
			{
				action();
			}
		}
    }
}
