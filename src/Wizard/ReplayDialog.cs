/*
 * Shows the player's replay entries as a scrolling list inside a close-type dialog and keeps the
 * dialog hidden until the opponent emblem and country textures for the first visible rows have
 * loaded. Create builds the hidden dialog and hands the items to SetupContents. SetupContents
 * creates the rows, loads the textures for the visible rows as one group and queues the rest. Its
 * callback then shows the dialog and calls InitDialogUI. Every loaded path is collected in one
 * list, which the rows read and OnDestroy unloads. The scan and input buttons leave the list, and
 * scanning from a battle ends the battle first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using static Cute.Toolbox;
using Zenvalor;
using System.Linq;
using BrivoRix.Unity3d;

namespace Wizard
{
    public class ReplayDialog : MonoBehaviour
    {
        [SerializeField] private GameObject _replayDialogContent;
        [SerializeField] private GameObject _noReplayLabel;

        [SerializeField] private UIWrapContent _wrapContent;
        [SerializeField] private UIScrollView _scrollView;

        public System.Action OnClickReplayButton;

        private List<ReplayInfoItem> _items;
        /// <summary>
        /// Paths loaded as one group before the dialog is shown; SetupContents adds each path here
        /// once.
        /// </summary>
        private List<string> _initTextures = new List<string>();
        /// <summary>
        /// Paths that have finished loading, shared by reference with every row's Setup and removed
        /// as a group in UnloadTextures.
        /// </summary>
        private List<string> _loadedTextures = new List<string>();
        private LoadQueue _loadQueue = new LoadQueue();
        [SerializeField] private UIButton m_ReplayCodeScanBtn;
        [SerializeField] private UIButton m_ReplayCodeInputBtn;

        private DialogBase m_Dialog;

        public static void Create()
        {
            var index = UIManager.GetInstance().ReplayDialogPrefab;
            GameObject gameObject = UnityEngine.Object.Instantiate(index);
            var script = gameObject.GetComponent<ReplayDialog>();
            
            var dialog = UIManager.GetInstance().CreateDialogClose();
            dialog.SetSize(DialogBase.Size.XL);
            dialog.SetTitleLabel(Data.SystemText.Get("OtherTop_0033"));
            
            dialog.SetObj(gameObject);
            // Stays hidden until SetupContents' callback runs, so rows are never shown before
            // their textures are ready.
            dialog.SetDisp(false);
            
            script.SetupContents(Data.ReplayInfo.Items, () =>
            {
                dialog.SetDisp(true);
                script.InitDialogUI(dialog);

                script.OnClickReplayButton = () =>
                {
                    dialog.Close();
                };
            });
        }

        public void SetupContents(List<ReplayInfoItem> items, Action onLoaded)
        {
            _items = items;
            _wrapContent.onInitializeItem = this.OnInitializeItem;
            _noReplayLabel.SetActive(items.Count == 0);

            // Wrap indices run from -(Count-1) up to 0, so 5 items give -4..0, and
            // OnInitializeItem negates them back to list positions.
            _wrapContent.minIndex = -(items.Count - 1);
            _wrapContent.maxIndex = 0;

            // Rows that fit in the panel plus one partly visible row: a 600-high panel with
            // 120-high items gives 5 + 1 = 6. Scrolling is decided before clamping, so exactly 6
            // items still counts as scrollable.
            int contentCount = (int)(_scrollView.panel.height / _wrapContent.itemSize) + 1;
            bool isScrollable = contentCount <= items.Count;
            contentCount = Math.Min(contentCount, items.Count);

            //contentCount分の画像を先読みするように仕込み
            //contentCount分ループ
            for (int i = 0; i < contentCount; i++)
            {
                // Visible rows go into the up-front group; a row with no country code gives an
                // empty country path, which is skipped.
                var key1 = this.GetEmblemTexturePath(_items[i], false);
                var key2 = this.GetCountryTexturePath(_items[i], false);
                if (!_initTextures.Contains(key1))
                {
                    _initTextures.Add(key1);
                }
                if (!string.IsNullOrEmpty(key2) && !_initTextures.Contains(key2))
                {
                    _initTextures.Add(key2);
                }
            }

            var loadList = new List<string>();
            //遅延読み込み分
            for (int i = contentCount; i < items.Count; ++i)
            {
                var key1 = this.GetEmblemTexturePath(_items[i], false);
                var key2 = this.GetCountryTexturePath(_items[i], false);
                if (!_initTextures.Contains(key1) && !loadList.Contains(key1))
                {
                    loadList.Add(key1);
                }
                if (!string.IsNullOrEmpty(key2)
                    && !_initTextures.Contains(key2)
                    && !loadList.Contains(key2))
                {
                    loadList.Add(key2);
                }
            }
            for(int i = 0; i < loadList.Count; ++i)
            {
                var path = loadList[i];
                // The callback ignores its id and adds the captured path, so a row set up later
                // finds that texture in the shared list.
                _loadQueue.AddToLast(path, new List<string>() { path }, null, (string id) => _loadedTextures.Add(path));
            }

            if (contentCount == 1)
            {
                //リストが1個だけの場合、WrapContentが動かないため、ここで特別に設定
                var content = AddContent(_scrollView.gameObject);
                // The single row is parented to the scroll view itself, not the wrap content, and
                // is set up right away with the first item. With no items, contentCount is 0, the
                // else branch runs and no rows are made.
                StartCoroutine(content.GetComponent<ReplayDialogContent>().Setup(_items[0], _loadedTextures));
            }
            else
            {
                //最初のcontentCount分プレハブを作っておく
                for (var i = 0; i < contentCount; i++)
                {
                    AddContent(_wrapContent.gameObject);
                }
            }
            _scrollView.ResetPosition();
            // When every row fits, dragging and the vertical scroll bar are both turned off.
            _scrollView.enabled = isScrollable;
            _scrollView.verticalScrollBar.gameObject.SetActive(isScrollable);

            // The queue starts only after the up-front group finishes, and only then does onLoaded
            // show the dialog.
            StartCoroutine(ResourcesManager.LoadAssetGroupAsync(_initTextures, () => {
                _loadedTextures.AddRange(_initTextures);
                _loadQueue.StartLoad();
                Cute.EventExtension.Call(onLoaded);
            }, true));
        }

        private void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
        {
            // realIndex is 0 or negative here, so realIndex -3 reads _items[3].
            var item = _items[-realIndex];
            StartCoroutine(go.GetComponent<ReplayDialogContent>().Setup(item, _loadedTextures));
        }

        private string GetEmblemTexturePath(ReplayInfoItem item, bool isfetch)
        {
            return ResourcesManager.GetAssetTypePath(item.opponent_emblem_id, Cute.ResourcesManager.AssetLoadPathType.Emblem_S, isfetch);
        }

        private string GetCountryTexturePath(ReplayInfoItem item, bool isfetch)
        {
            // An empty string means the row has no country icon, and the preload loops rely on it
            // to skip the entry.
            if (string.IsNullOrEmpty(item.opponent_country_code))
            {
                return "";
            }
            return ResourcesManager.GetAssetTypePath(item.opponent_country_code, Cute.ResourcesManager.AssetLoadPathType.Country_S, isfetch);
        }

        void OnDestroy()
        {
            // The coroutine runs on UIManager because this object is being destroyed and cannot
            // keep a coroutine running itself.
            UIManager.GetInstance().StartCoroutine(UnloadTextures());
        }

        IEnumerator UnloadTextures()
        {
            _loadQueue.Clear();
            // Waits until the queue stops clearing before the group is removed.
            while (_loadQueue.IsClearing) { yield return null; }
            //リソースアンロード
            ResourcesManager.RemoveAssetGroup(_loadedTextures);
        }

        private GameObject AddContent(GameObject gameObject)
        {
            var go = NGUITools.AddChild(gameObject, _replayDialogContent);
            var content = go.GetComponent<ReplayDialogContent>();
            content.GetComponent<UIDragScrollView>().scrollView = _scrollView;
            // OnClickReplayButton is read when the click happens, so the handler Create assigns
            // after the rows exist is still used.
            content.OnClickReplayButton = () =>
            {
                Cute.EventExtension.Call(OnClickReplayButton);
            };
            
            return go;
        }


        public void InitDialogUI(DialogBase dialog)
        {
            m_Dialog = dialog;
            // The scan button appears only when the QR scan flag is enabled and sharing is open,
            // and the dialog's button layout changes to match.
            if (Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.QRCODE_SCAN_FLAG) && NgShareMgr.IsOpenShare())
            {
                MonoUtils.SetActive(m_ReplayCodeScanBtn, true);
                dialog.SetButtonLayout(DialogBase.ButtonLayout.LINE_ONLY);
            }
            else
            {
                MonoUtils.SetActive(m_ReplayCodeScanBtn, false);
                dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
            }
        }

        public void OnClickBtnCodeScan()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            // The list closes first. Inside a battle, the turn panel is hidden and the battle ends
            // toward MyPage before the scanner opens after a fade.
            m_Dialog.Close();
            //if currentScene is battle
            if (ToolboxGame.UIManager.IsCurrentScene(UIManager.ViewScene.Battle))
            {
                BattleManagerBase.GetIns().TurnPanelControl.HideTurnPanel();

                //戦闘中止
                GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.MyPage, () => {
                    // Runs on UIManager, since this dialog has already been closed.
                    UIManager.GetInstance().StartCoroutine(Co_DelayOpenReplayFromBattle(()=> {
                        SdkU3d.ntScannerQRCode("");
                    }));
                });
            }
            else
            {
                SdkU3d.ntScannerQRCode("");
            }
        }

        private IEnumerator Co_DelayOpenReplayFromBattle(Action action)
        {
            UIManager.GetInstance().CreatFadeBlack();
            // Gives the black fade one second before the scanner is opened.
            yield return new WaitForSeconds(1f);
            if (action != null)
            {
                action();
            }
        }

        public void OnClickBtnCodeInput()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            StartRoomIDInput();
        }

        private void StartRoomIDInput()
        {
            // Opens a six-character ID input whose panel depth 106 sits above its dialog's 100.
            // The decision button only plays a sound and shows a warning; it does not submit the
            // ID.
            var idInputDialog = UIManager.GetInstance().CreateDialogClose();
            idInputDialog.SetSize(DialogBase.Size.XL);
            idInputDialog.SetTitleLabel(Data.SystemText.Get("Nt_Replay_003"));
            idInputDialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
            var idInput = IDInput.Create(idInputDialog.gameObject);
            idInput.CurrentDialogBase = idInputDialog;
            idInput.InitInputID(6);
            idInput.GetComponent<UIPanel>().depth = 106;
            idInputDialog.SetPanelDepth(100);
            idInputDialog.onPushButton1 = () =>
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE_TRANS);
                UIManager.GetInstance().CreateFunctionOpenWarning("Nt_Common_002");
            };

            // Brings the replay list back when the input dialog starts closing.
            idInputDialog.OnCloseStart = () =>
            {
                m_Dialog.gameObject.SetActive(true);
            };

            // Hidden only after the reopen handler is attached, so closing the input dialog always
            // restores it.
            m_Dialog.gameObject.SetActive(false);
        }
    }
}
