/*
 * Shows the player's own guild profile: emblem, name, member count, activity, join condition, ID
 * and description. OpenCategory refreshes guild info through the guild manager, loads the emblem
 * asset, fills the labels and sets the buttons, and for a leader also fetches the emblem list and
 * builds a hidden picker before reporting that opening has finished. Emblem, settings and
 * description changes each go through a server task whose result is written back into the
 * manager's GuildInfo before labels are redrawn. _loadedEmblemResourceList and _isChangingEmblem
 * are shared by the load, update and dialog-close paths.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Wizard.Scripts.Network.Data.TaskData.Guild;
using Cute;
using System;

namespace Wizard
{
    public class GuildInfomation : GuildCategoryBase
    {
        [SerializeField]
        private UITexture _textureEmblem;

        [SerializeField]
        private UILabel _labelGuildName;

        [SerializeField]
        private UILabel _labelMemberNum;

        [SerializeField]
        private UILabel _labelActivity;

        [SerializeField]
        private UILabel _labelJoinCondition;

        [SerializeField]
        private UILabel _labelGuildId;

        [SerializeField]
        private UIButton _btnGuildIdCopy;

        [SerializeField]
        private UIButton _btnSelectEmblem;

        [SerializeField]
        private UIButton _btnSettingGuild;

        [SerializeField]
        private UILabel _labelDescription;

        [SerializeField]
        private UIButton _btnEditDiscription;

        [SerializeField]
        private GameObject _editDiscriptionDialogPrefab;

        /// <summary>
        /// Only leaders get a live instance in _emblemSelection, once InitSelectEmblemDialog has
        /// completed.
        /// </summary>
        [SerializeField]
        private FilteringImageSelection _emblemSelectionPrefab;
        private FilteringImageSelection _emblemSelection;

        /// <summary>
        /// Asset paths LoadEmblemImage has loaded and still holds; at most the current emblem stays
        /// in the list.
        /// </summary>
        private List<string> _loadedEmblemResourceList = new List<string>();

        // 更新中かどうかのフラグ
        private bool _isChangingEmblem = false;

        /// <summary>
        /// When the guild status is not JOINING, UpdateGuildInfomation stops after an error dialog
        /// and onOpenFinCallBack is never called. For a leader the callback also waits for the
        /// emblem list request.
        /// </summary>
        public override void OpenCategory(System.Action onOpenFinCallBack)
        {
            InitButton();
            UpdateGuildInfomation(()=>
            {
                if(_guildManager.GuildInfo.OwnRole == GuildMemberInfo.RoleType.LEADER)
                {
                    InitSelectEmblemDialog(onOpenFinCallBack);
                }
                else
                {
                    onOpenFinCallBack.Call();
                }
            });
        }

        public override void ReadyCloseCategory()
        {
        }

        /// <summary>
        /// The selection reset runs on UIManager because coroutines started on this MonoBehaviour
        /// stop once its GameObject is destroyed on the next line.
        /// </summary>
        public override void CloseCategory()
        {
            UnloadEmblemImage();

            if (_emblemSelection != null)
            {
                UIManager.GetInstance().StartCoroutine(ResetImageSelection());
            }
            Destroy(gameObject);
        }

        /// <summary>
        /// Starts the picker's own Reset coroutine and polls IsDuringReset once per frame until it
        /// clears.
        /// </summary>
        private IEnumerator ResetImageSelection()
        {
            UIManager.GetInstance().StartCoroutine(_emblemSelection.Reset());
            while (_emblemSelection.IsDuringReset)
            {
                yield return null;
            }
        }

        private void InitButton()
        {
            _btnGuildIdCopy.onClick.Clear();
            _btnGuildIdCopy.onClick.Add(new EventDelegate(() =>
            {
                OnClickCopyGuildIddBtn();
            }));

            _btnSelectEmblem.onClick.Clear();
            _btnSelectEmblem.onClick.Add(new EventDelegate(() =>
            {
                OnClickSelectEmblemBtn();
            }));

            _btnSettingGuild.onClick.Clear();
            _btnSettingGuild.onClick.Add(new EventDelegate(() =>
            {
                OnClickSettingGuildBtn();
            }));

            _btnEditDiscription.onClick.Clear();
            _btnEditDiscription.onClick.Add(new EventDelegate(() =>
            {
                OnClickEditDiscriptionBtn();
            }));
        }

        /// <summary>
        /// Fetches the guild's emblem IDs, then creates and fills the picker before calling
        /// onFinish.
        /// </summary>
        private void InitSelectEmblemDialog(Action onFinish = null)
        {
            GuildEmblemListTask task = new GuildEmblemListTask();
            StartCoroutine(Toolbox.NetworkManager.Connect(task, (code) =>
            {
                CreateEmblemSelection();
                InitEmblemSelection(task.GuildEmblemIdList);
                onFinish.Call();
            }));
        }

        private void CreateEmblemSelection()
        {
            // Created inactive and later handed to the dialog built in ShowSelectEmblemDialog.
            _emblemSelection = NGUITools.AddChild(gameObject, _emblemSelectionPrefab.gameObject).GetComponent<FilteringImageSelection>();
            _emblemSelection.gameObject.SetActive(false);
        }

        /// <summary>
        /// Only master emblems whose ID is in the server list become items, all marked owned.
        /// Categories become series in ascending Id order, and Initialize gets both counts before
        /// any series or item is added. Each key is the emblem ID as a decimal string, the form
        /// used later to compare and reselect.
        /// </summary>
        private void InitEmblemSelection(List<long> guildEmblemIdList)
        {
            ResourcesManager rm = Toolbox.ResourcesManager;

            List<Emblem> emblemList = Wizard.Data.Master.EmblemMgr.GetList()
                .Where(emblem => guildEmblemIdList.Contains(emblem._id))
                .ToList();

            List<EmblemCategory> emblemCategoryList = Wizard.Data.Master.EmblemCategoryIdDic.Values
                .OrderBy(category => category.Id)
                .ToList();

            _emblemSelection.Initialize
                (
                    emblemList.Count,
                    emblemCategoryList.Count
                );

            for (int i = 0, max = emblemCategoryList.Count; i < max; ++i)
            {
                var category = emblemCategoryList[i];
                _emblemSelection.AddSeries
                    (
                        category.Id,
                        category.Name
                    );
            }

            for (int i = 0, max = emblemList.Count; i < max; ++i)
            {
                var emblem = emblemList[i];

                string key = emblem._id.ToString();
                // isNewFunc reads the flag on each call instead of capturing it, and onShow clears
                // the flag in the emblem master.
                _emblemSelection.AddItem
                    (
                        key: key,
                        seriesId: emblem._categoryId,
                        isOwned: true,
                        tmpPath: rm.GetAssetTypePath(key, ResourcesManager.AssetLoadPathType.Emblem_M),
                        path: rm.GetAssetTypePath(key, ResourcesManager.AssetLoadPathType.Emblem_M, isComplete: true),
                        isUseMaterial: false,
                        getNameStr: emblem._name,
                        getDescriptionStrList: null,
                        isNewFunc: () => emblem.IsNew,
                        onShow: () => { Wizard.Data.Master.EmblemMgr.UnsetNew(emblem._id); },
                        isTimeLimit: false,
                        isPremium: Wizard.Data.Master.EmblemMgr.IsPremium(emblem._id)
                    );
            }
        // Preselects the guild's current emblem.
        _emblemSelection.SelectItemWithKey(_guildManager.GuildInfo.DetailInfo.GuildEmblemId.ToString());
        }

        /// <summary>
        /// Labels are set only after the emblem asset has loaded, since SetGuildInfomation applies
        /// the emblem texture. A loading overlay covers the wait. A non-JOINING status stops here,
        /// leaving the labels unchanged and onFinish uncalled.
        /// </summary>
        private void UpdateGuildInfomation(Action onFinish = null)
        {
            _guildManager.UpdateGuildInfo(() =>
            {
                if(_guildManager.GuildInfo.GuildStatus != GuildInfo.eGUILD_STATUS.JOINING)
                {
                    ErrorDialog.Dialog.Create(4467);
                    return;
                }

                UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);
                StartCoroutine(LoadEmblemImage(() =>
                {
                    SetGuildInfomation();
                    SetGuildDescription();
                    SetButtonActive();
                    UIManager.GetInstance().closeInSceneCenterLoading(true, false);
                    onFinish.Call();
                }));
            });
        }

        /// <summary>
        /// Loads only the current emblem's path, and only if it is not held yet. After a new load
        /// the old assets are released and the list holds just the new path; an unchanged emblem
        /// loads and releases nothing. callBack runs either way.
        /// </summary>
        private IEnumerator LoadEmblemImage(Action callBack = null)
        {
            List<string> resourceList = new List<string>();

            string emblemResourcePath = Toolbox.ResourcesManager.GetAssetTypePath(_guildManager.GuildInfo.DetailInfo.GuildEmblemId.ToString(), ResourcesManager.AssetLoadPathType.Emblem_M);
            if (!_loadedEmblemResourceList.Contains(emblemResourcePath))
            {
                resourceList.Add(emblemResourcePath);
            }

            if (resourceList.Count > 0)
            {
                yield return StartCoroutine(Toolbox.ResourcesManager.LoadAssetGroupAsync(resourceList));
                
                UnloadEmblemImage();
                _loadedEmblemResourceList.AddRange(resourceList);
            }

            callBack.Call();
        }

        /// <summary>
        /// Releases every held emblem asset as one group; used before recording a new load and on
        /// close.
        /// </summary>
        private void UnloadEmblemImage()
        {
            if (_loadedEmblemResourceList.Count > 0)
            {
                Toolbox.ResourcesManager.RemoveAssetGroup(_loadedEmblemResourceList);
                _loadedEmblemResourceList.Clear();
            }
        }

        private void SetGuildInfomation()
        {
            GuildDetailInfo detailInfo = _guildManager.GuildInfo.DetailInfo;
            string resourcePath = Toolbox.ResourcesManager.GetAssetTypePath(detailInfo.GuildEmblemId.ToString(), ResourcesManager.AssetLoadPathType.Emblem_M, isComplete: true);

            Wizard.Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(_textureEmblem, detailInfo.GuildEmblemId, PlayerStaticData.EmblemTexSize.M);

            _labelGuildName.text = detailInfo.GuildName;
            _labelMemberNum.text = Wizard.Data.SystemText.Get("Guild_0005", detailInfo.MemberNum.ToString(), _guildManager.GuildInfo.Common.MaxMemberNum.ToString());
            _labelActivity.text = detailInfo.GetActivityText();
            _labelJoinCondition.text = detailInfo.GetJoinConditionText();
            // The #,0 format groups digits in threes; with a comma separator 123456789 becomes
            // "123,456,789", then "123 456 789" before masking.
            _labelGuildId.text = VideoHostingUtil.GetUserIDHidden(string.Format("{0:#,0}", _guildManager.GuildInfo.DetailInfo.GuildId).Replace(",", " "));
        }

        private void SetGuildDescription()
        {
            GuildDetailInfo detailInfo = _guildManager.GuildInfo.DetailInfo;
            _labelDescription.text = detailInfo.Description;
        }

        /// <summary>
        /// The copy button is always shown; the other three are leader-only.
        /// </summary>
        private void SetButtonActive()
        {
            if(_guildManager.GuildInfo.OwnRole == GuildMemberInfo.RoleType.LEADER)
            {
                _btnGuildIdCopy.gameObject.SetActive(true);
                _btnSelectEmblem.gameObject.SetActive(true);
                _btnSettingGuild.gameObject.SetActive(true);
                _btnEditDiscription.gameObject.SetActive(true);
            }
            else
            {
                _btnGuildIdCopy.gameObject.SetActive(true);
                _btnSelectEmblem.gameObject.SetActive(false);
                _btnSettingGuild.gameObject.SetActive(false);
                _btnEditDiscription.gameObject.SetActive(false);
            }
        }

        private void OnClickCopyGuildIddBtn()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            // The clipboard gets the plain number, without the grouping on the label.
            NativePluginWrapper.SetStringToClipboard(_guildManager.GuildInfo.DetailInfo.GuildId.ToString());
            UIManager.GetInstance().CreateConfirmationDialog(Wizard.Data.SystemText.Get("Guild_Profile_0002"), "", null, "");
        }

        private void OnClickSelectEmblemBtn()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            ShowSelectEmblemDialog();
        }

        /// <summary>
        /// The flag is cleared on each open. On close the picker is reset to the current emblem
        /// only when no update is in flight, because the update path does that itself after the new
        /// detail info is stored.
        /// </summary>
        private void ShowSelectEmblemDialog()
        {
            _isChangingEmblem = false;
            DialogBase d = DialogBase.CreateFilteringImageSelectionDialog(_emblemSelection, "Profile_0004", DialogBase.Size.XL);
            _emblemSelection.changeBtn.SetActive(false);//この画面では不要なので操作ができないように非表示にしておく
            d.onPushButton1 += () =>
            {
                OnClickChangeEmblemBtn();
            };
            d.OnClose += () =>
            {
                if (!_isChangingEmblem)
                {
                    OnCloseSelectEmblemDialog();
                }
            };
        }
        
        /// <summary>
        /// Nothing is sent when no item is selected or it matches the current emblem; the flag then
        /// stays false, so closing reselects the current one.
        /// </summary>
        private void OnClickChangeEmblemBtn()
        {
            string key = _emblemSelection.GetSelectedItemKey();
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            if(_guildManager.GuildInfo.DetailInfo.GuildEmblemId.ToString() == key)
            {
                return;
            }

            //更新処理
            _isChangingEmblem = true;
            GuildEmblemUpdateTask task = new GuildEmblemUpdateTask();
            task.SetParameter(long.Parse(key));
            StartCoroutine(Toolbox.NetworkManager.Connect(task,
                (code) =>
                {
                    OnSccessEmblemUpdateTask(task.DetailInfo);
                },
                null,
                (code) => OnErrorEmblemUpdateTask(code))
            );
        }

        /// <summary>
        /// The detail is stored before reloading, so LoadEmblemImage resolves the new emblem's
        /// path.
        /// </summary>
        private void OnSccessEmblemUpdateTask(GuildDetailInfo detailInfo)
        {
            //エンブレムを更新
            _guildManager.GuildInfo.SetGuildDetailInfo(detailInfo);
            UpdateGuildEmblem();
        }

        /// <summary>
        /// Clears the flag and points the picker back at the emblem still stored.
        /// </summary>
        private void OnErrorEmblemUpdateTask(int code)
        {
            _isChangingEmblem = false;
            OnCloseSelectEmblemDialog();
        }

        /// <summary>
        /// The flag clears only after the new image and labels are in place, then the picker is
        /// reselected from the updated ID.
        /// </summary>
        private void UpdateGuildEmblem()
        {
            UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);
            StartCoroutine(LoadEmblemImage(() =>
            {
                SetGuildInfomation();
                _isChangingEmblem = false;
                OnCloseSelectEmblemDialog();
                UIManager.GetInstance().closeInSceneCenterLoading(true, false);
            }));
        }

        private void OnCloseSelectEmblemDialog()
        {
            _emblemSelection.SelectItemWithKey(_guildManager.GuildInfo.DetailInfo.GuildEmblemId.ToString());
        }

        private void OnClickSettingGuildBtn()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            GuildSettingDialog.Create_GuildSetting
                (
                    OnSuccessUpdateTask,
                    OnSuccessBreakupTask,
                    _guildManager.GuildInfo.DetailInfo
                );
        }

        /// <summary>
        /// Updates the stored detail and labels from the task result; the description label is not
        /// redrawn here.
        /// </summary>
        private void OnSuccessUpdateTask(GuildDetailInfo detailInfo)
        {
            UIManager.GetInstance().CreateConfirmationDialog(Wizard.Data.SystemText.Get("Guild_Profile_0005"), "", null, "");
            _guildManager.GuildInfo.SetGuildDetailInfo(detailInfo);
            SetGuildInfomation();
            _guildManager.UpdateCategoryMenu(GuildManager.eCATEGORY.GUILD_INFO);// カテゴリに命名規約をかけているのでこっち側から名前を変更しないと反映されない
        }

        /// <summary>
        /// The guild manager refreshes only after the player closes the confirmation.
        /// </summary>
        private void OnSuccessBreakupTask(NetworkTask.ResultCode code)
        {
            UIManager.GetInstance().CreateConfirmationDialog(Wizard.Data.SystemText.Get("Guild_Member_0021"), "", null, "").OnClose += () => _guildManager.RefreshGuildInfo();
        }

        private void OnClickEditDiscriptionBtn()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            ShowEditDiscriptionDialog();
        }

        /// <summary>
        /// The instantiated body's input is prefilled with the current description, and the
        /// decision button submits whatever the input holds at that moment.
        /// </summary>
        private void ShowEditDiscriptionDialog()
        {
            DialogBase d = UIManager.GetInstance().CreateDialogClose(false);
            d.SetSize(DialogBase.Size.S);
            d.SetTitleLabel(Wizard.Data.SystemText.Get("Guild_Profile_0007"));
            d.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);

            GameObject discriptionBody = Instantiate(_editDiscriptionDialogPrefab) as GameObject;
            d.SetObj(discriptionBody);
            var inputDescription = discriptionBody.GetComponent<GuildInputDescriptionDialog>();
            inputDescription.InputValue = _guildManager.GuildInfo.DetailInfo.Description;
            d.onPushButton1 = () =>
            {
                UpdateDescription(inputDescription.InputValue);
            };
        }

        /// <summary>
        /// Text rejected by the EnvSDK word review gets an error dialog and no request. After
        /// success, UpdateGuildInfomation redraws everything, reloading no asset when the emblem is
        /// unchanged.
        /// </summary>
        private void UpdateDescription(string descriptionText)
        {
            bool isAcceptableDescription = EnvSDK.instance.ReviewWords("0", "0", 4, descriptionText, null, false);
            if(!isAcceptableDescription)
            {
                ErrorDialog.Dialog.Create(207);
                return;
            }

            GuildUpdateDescriptionTask task = new GuildUpdateDescriptionTask();
            task.SetParameter(descriptionText);
            StartCoroutine(Toolbox.NetworkManager.Connect(task, (code) => OnSccessUpdateDescriptionTask(code)));
        }

        private void OnSccessUpdateDescriptionTask(NetworkTask.ResultCode code)
        {
            UIManager.GetInstance().CreateConfirmationDialog(Wizard.Data.SystemText.Get("Guild_Profile_0010"), "", null, "");
            UpdateGuildInfomation();
        }
    }
}
