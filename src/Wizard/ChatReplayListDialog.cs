/*
 * Shows the player's replays as a scrollable list inside a dialog, with a send callback on each
 * row. Init stores the list and callback, then calls CreateReplayList. An empty list only shows
 * the "no replay" label. Otherwise, the opponent emblem and country textures are loaded first, and
 * the scroll view is built after that. Each loaded path is recorded in _loadedResourceList so it
 * is not loaded twice, and all of them are released together when the component is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cute;
using UnityEngine;

namespace Wizard
{
    using static Cute.Toolbox;
    /// <summary>
    /// リプレイリスト表示ダイアログクラス
    /// </summary>
    public class ChatReplayListDialog : MonoBehaviour
    {
        /// <summary>
        /// Asset paths this dialog has already loaded. LoadResources uses it to skip reloading, and
        /// UnloadResources releases exactly these paths.
        /// </summary>
        private List<string>    _loadedResourceList = new List<string>();

        [SerializeField]
        private SimpleScrollViewUI      _replayListScrollView;
        [SerializeField]
        private UILabel                 _labelNoReplay;

        private List<ReplayInfoItem>    _listReplayInfoItem;

        private Action<ReplayInfoItem>  _onClickReplaySendBtn;

        public void Init(List<ReplayInfoItem> listReplayInfoItem, Action<ReplayInfoItem> onClickReplaySendBtn)
        {
            _listReplayInfoItem = listReplayInfoItem;
            _onClickReplaySendBtn = onClickReplaySendBtn;
            CreateReplayList();
        }

        /// <summary>
        /// 対戦情報リストを作成
        /// </summary>
        private void CreateReplayList()
        {
            // An empty list hides the scroll view and shows the label, and no resources are
            // loaded.
            bool noReplay = _listReplayInfoItem.Count <= 0;
            _replayListScrollView.SetVisiable(!noReplay);
            _labelNoReplay.gameObject.SetActive(noReplay);
            if (noReplay)
            {
                return;
            }

            // The scroll view is created only from the load-completion callback, so rows are built
            // after their emblem and country textures are available.
            LoadResources(() => _replayListScrollView.CreateScrollView(_listReplayInfoItem.Count, OnInitializeContent));
        }

        private void OnInitializeContent(int index, GameObject plate)
        {
            // index runs from 0 to Count-1, because CreateScrollView was given
            // _listReplayInfoItem.Count.
            ReplayInfoItem replayInfo = _listReplayInfoItem[index];
            ChatReplayListDialogContent contentUI = plate.GetComponent<ChatReplayListDialogContent>();
            contentUI.SetData(replayInfo, () =>
            {
                // The lambda captures this row's replayInfo, so each row's button reports its own
                // item.
                _onClickReplaySendBtn.Call(replayInfo);
            });
        }

        private void LoadResources(Action callBack = null)
        {
            // The loading indicator is opened here and closed in both branches below before
            // callBack runs.
            UIManager.GetInstance().createInSceneCenterLoading();

            List<string> loadPathList = new List<string>();
            foreach (ReplayInfoItem replayInfo in _listReplayInfoItem)
            {
                loadPathList.Add(ResourcesManager.GetAssetTypePath(
                    replayInfo.opponent_emblem_id, 
                    ResourcesManager.AssetLoadPathType.Emblem_S,
                    false));

                // Country textures are requested only when a country code is present, while every
                // item adds an emblem path.
                if (!string.IsNullOrEmpty(replayInfo.opponent_country_code))
                {
                    loadPathList.Add(ResourcesManager.GetAssetTypePath(
                        replayInfo.opponent_country_code, 
                        ResourcesManager.AssetLoadPathType.Country_S,
                        false));
                }
            }
            // Distinct removes repeats, and Except drops paths loaded by an earlier call. For
            // example, emblem paths A, A and country B, with A already loaded, give [B].
            List<string> resourceList = loadPathList.Distinct().Except(_loadedResourceList).ToList();
            if (resourceList.Count > 0)
            {
                StartCoroutine(ResourcesManager.LoadAssetGroupAsync(resourceList, () =>
                {
                    // Paths are recorded only after the async load completes, so a destroy during
                    // loading releases none of them.
                    _loadedResourceList.AddRange(resourceList);
                    UIManager.GetInstance().closeInSceneCenterLoading();
                    callBack.Call();
                }));
            }
            else
            {
                UIManager.GetInstance().closeInSceneCenterLoading();
                callBack.Call();
            }
        }

        private void UnloadResources()
        {
            if (_loadedResourceList.Count > 0)
            {
                // The whole group is released at once, and the list is cleared so a second call
                // does nothing.
                ResourcesManager.RemoveAssetGroup(_loadedResourceList);
                _loadedResourceList.Clear();
            }
        }

        private void OnDestroy()
        {
            UnloadResources();
        }
    }
}
