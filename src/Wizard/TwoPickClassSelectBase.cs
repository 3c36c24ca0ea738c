/*
 * Drives a two-pick leader selection screen with up to three panels, filled either with ordinary
 * classes by setClass or with chaos characters by SetChaosChara. Init binds the view and its
 * buttons and must run first. The setter then loads thumbnails, voice banks and the decide-button
 * effect asynchronously, fills the panels and fades them in. Tapping a panel tweens it to the
 * centre and shows the choice base; tapping the screen or the back button reverses that, and the
 * decide button plays an exit sequence and calls Connect. Connect either sends the pick through
 * the subclass's ConnectTask or adopts a pick already recorded, and both paths end in
 * DecideAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cute;
using UnityEngine;

namespace Wizard
{
    using static Cute.Toolbox;
    /// <summary>
    ///  CTC2ピックの前衛プレイヤー職業選択画面
    /// </summary>
    public abstract class TwoPickClassSelectBase : MonoBehaviour
    {
        /// <summary>
        /// Local position that a tapped panel tweens to; ReverseToClassSelect sends it back to its
        /// entry in _defPositionArray.
        /// </summary>
        private static readonly Vector3 CLASS_CENTER_POS = new Vector3(-213.0f, -65.0f, 0.0f);


        protected UICardList _uiCardList;

        protected TwoPickClassSelectView _viewData;

        /// <summary>
        /// Index-aligned with _viewData.ClassObjs: entry i describes panel i, so the setters expect
        /// no more ids than there are panels.
        /// </summary>
        protected int[] classIds;

        /// <summary>
        /// Receives the final class id and chaos id; the chaos id stays 0 in the ordinary class
        /// flow because only the chaos paths assign it.
        /// </summary>
        public delegate void ClassDecideAction(int selectedClassId, int selectedChaosId);

        /// <summary>
        /// Invoked without a null check in return_ArenaClassChara, so it must be assigned before a
        /// decision can complete.
        /// </summary>
        public ClassDecideAction DecideAction { protected get; set; }

        /// <summary>
        /// Set by the click handlers; the index picks the panel to centre, return, animate out and
        /// attach the buff effect to.
        /// </summary>
        protected int _selectClassId;
        protected int _selectClassIndex = 0;

        public GameObject ParentObject { get; set; }
        public List<string> LoadAssetList { get; set; }

        /// <summary>
        /// Voice id loaded when a leader is picked and unloaded in EndReverse once the panel has
        /// returned.
        /// </summary>
        private string _emotionVoiceStr;

        /// <summary>
        /// While false, panel taps, screen taps and the decide button are ignored.
        /// </summary>
        public bool IsButtonEnable { get; set; }

        /// <summary>
        /// True from a pick until a reverse starts; OnClickScreen acts only while it is true and no
        /// tween is running.
        /// </summary>
        private bool _isClassChoice;

        /// <summary>
        /// Resting panel positions captured in Init before any tween, used as targets when a pick
        /// is reversed.
        /// </summary>
        private Vector3[] _defPositionArray = new Vector3[(int)CLASS_MAX];

        #region CLASS_POSITION

        /// <summary>
        /// Panel indices into ClassObjs and _defPositionArray.
        /// </summary>
        public const int LEFT = 0;
        public const int CENTER = 1;
        public const int RIGHT = 2;

        #endregion

        protected TopBar _topBar;

        /// <summary>
        /// Null until the asset-load callback creates it; ClassDecideStart and
        /// SetDecideButtonEffectColor check for that.
        /// </summary>
        private GameObject _decideButtonEffect;
        /// <summary>
        /// True while a centre or return tween runs; it blocks new picks and reverses until
        /// OnCompleteClassCenterMove or EndReverse clears it.
        /// </summary>
        private bool _bClassMove = false;
        /// <summary>
        /// Set in OnDestroy; the asset-load callbacks check it and return early so they don't fill
        /// panels on a destroyed screen.
        /// </summary>
        private bool _bOnDestory = false;

        /// <summary>
        /// Colour used when the decide effect is created; SetDecideButtonEffectColor can change it
        /// before or after creation.
        /// </summary>
        private eColorCodeId _decideButtonEffectColorCodeId = eColorCodeId.DECISION_BTN_2_COLOR;

        /// <summary>
        /// Stays 0 unless a chaos panel is tapped or Connect adopts a recorded chaos choice.
        /// </summary>
        private int _selectedChaosId;
        /// <summary>
        /// Set by SetChaosChara and chooses the chaos branch in Connect.
        /// </summary>
        protected bool _isChaos;

        /// <summary>
        /// 戻るボタンを設定する
        /// </summary>
        protected abstract void SetBackButton();

        protected abstract GameObject GetUIBaseGameObject();
        /// <summary>
        /// Loaded asset paths are appended to this list, and the same list is handed to the decide
        /// effect as its UnloadAssetList.
        /// </summary>
        protected abstract List<string> GetLoadAssetList();
        /// <summary>
        /// Connect adopts the class already recorded here when its selectedClassId is non-zero.
        /// </summary>
        protected abstract Scripts.Network.Data.TableData.Arena.TwoPick.CandidateClass GetClassInfo();
        /// <summary>
        /// Supplies the choice-base text for a chaos pick, in place of the per-class system text.
        /// </summary>
        protected abstract string GetChaosDeckDesc(int chaosId);

        /// <summary>The chaos choice kept for this draft; null when none is kept (the colosseum keeps it).</summary>
        protected virtual Scripts.Network.Data.TableData.Arena.TwoPick.CandidateChaos GetChaosInfo()
        {
            // Reads the chaos record from the colosseum data; subclasses override this for other
            // modes.
            return Data.ArenaData.ColosseumData.TwoPickData.CandidateChaos;
        }


        /// <summary>
        /// Label indices within each panel's NguiObjs and the title object.
        /// </summary>
        private const int CLASS_NAME_LABEL = 0;
        private const int LEARDER_NAME_LABEL = 1;

        #region CLASS_STATE

        /// <summary>
        /// Index of the thumbnail texture and of the class icon sprite within a panel.
        /// </summary>
        private const int CLASS_ICON = 0;
        /// <summary>
        /// Panel count; it sizes _defPositionArray and bounds the fade loops.
        /// </summary>
        public const int CLASS_MAX = 3;

        #endregion

        /// <summary>
        /// 職業アイコンの横幅
        /// </summary>
        private const int CLASS_ICON_WIDTH = 21;

        /// <summary>
        /// The chosen panel is raised to depth 20 so it draws above the others, which are reset to
        /// 10 as they fade.
        /// </summary>
        private const int SELECTED_CLASS_DEPTH = 20;
        protected const int CLASS_DEFAULT_DEPTH = 10;

        private const string TWEEN_NAME = "class_move";

        /// <summary>
        /// Connect passes this object, the string return_ArenaClassChara and the chosen class id,
        /// or the chosen chaos id in the chaos flow.
        /// </summary>
        protected abstract void ConnectTask(GameObject sendObj, String msg, int classId);

        /// <summary>
        /// ラベルの横幅最大値
        /// </summary>
        private const int CLASS_NAME_WIDTH_LIMIT = 290;

        /// <summary>
        /// Must run before setClass or SetChaosChara, since they read _viewData and RunClassIn
        /// fades the panels from the alpha 0 set here.
        /// </summary>
        public void Init(TopBar topBar)
        {
            _topBar = topBar;

            IsButtonEnable = true;
            _viewData = this.transform.GetComponent<TwoPickClassSelectView>();

            // Default title text; SetChaosChara replaces it for the chaos flow.
            _viewData.TitleObj.labels[CLASS_NAME_LABEL].text =
                Wizard.Data.SystemText.Get("Arena_0007");

            // Positions are captured here, before any tween can move the panels.
            _defPositionArray[LEFT] = _viewData.ClassObjs[LEFT].transform.localPosition;
            _defPositionArray[CENTER] = _viewData.ClassObjs[CENTER].transform.localPosition;
            _defPositionArray[RIGHT] = _viewData.ClassObjs[RIGHT].transform.localPosition;

            // The choice base stays hidden until a panel is tapped.
            _viewData.ChoiceBaseObject.SetActive(false);
            _viewData.ClassObjs[LEFT].gameObject.SetActive(true);
            _viewData.ClassObjs[CENTER].gameObject.SetActive(true);
            _viewData.ClassObjs[RIGHT].gameObject.SetActive(true);

            UIPanel[] panel = new UIPanel[CLASS_MAX];
            // アルファ値を０にしておく
            for( int i = 0; i < CLASS_MAX; ++i )
            {
                panel[i] = _viewData.ClassObjs[i].GetComponent<UIPanel>();
                panel[i].alpha = 0;
            }

            // The decide button and the full-screen image button are wired once; a second Init
            // call would add duplicate handlers.
            _viewData.DecideButton.onClick.Add( new EventDelegate( () =>
            {
                OnClickDecide();
            } ) );
            _viewData.ImageButton.onClick.Add( new EventDelegate( () =>
            {
                OnClickScreen();
            } ) );
        }

        // Update is called once per frame
        void Update()
        {
        }

        /// <summary>
        /// Restores the back button when the screen goes away, and flags any pending load callback
        /// to stop.
        /// </summary>
        protected virtual void OnDestroy()
        {
            SetBackButton();
            _bOnDestory = true;
        }

        /// <summary>
        /// 職業を設定
        /// </summary>
        /// <param name="ids">職業IDの配列</param>
        public void setClass(int[] ids)
        {
            // Entry point for the ordinary class flow. Paths are collected first, the group is
            // loaded with a loading indicator shown, and only inside the callback are the panels
            // filled.
            classIds = ids;

            Wizard.ClassCharacterMasterData[] classMasters = new Wizard.ClassCharacterMasterData[ids.Length];
            List<string> loadAssetList = new List<string>();
            for (int i = 0; i < ids.Length; i++)
            {
                classMasters[i] = GetCharacterParameter(ids[i]);
                // Each class needs a skin thumbnail and a voice bank; ToString("00") pads the id,
                // so chara_id 7 gives "v/vo_btl_07.acb".
                loadAssetList.Add(ResourcesManager.GetAssetTypePath(classMasters[i].skin_id.ToString(),
                    ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail, false));
                loadAssetList.Add(
                    string.Format("v/vo_btl_{0}.acb", classMasters[i].chara_id.ToString("00"))
                );
            }

            // The decide-button effect asset is loaded in the same group so it can be created in
            // the callback.
            loadAssetList.Add(ResourcesManager.GetAssetTypePath("cmn_ui_btn_1",
                ResourcesManager.AssetLoadPathType.Effect2D, false));
            UIManager.GetInstance()
                .createInSceneCenterLoading(false, false, true);
            UIManager.GetInstance().StartCoroutine(ResourcesManager.LoadAssetGroupAsync(loadAssetList, () =>
            {
                UIManager.GetInstance().closeInSceneCenterLoading(true, false);
                // Paths are added to the owner's list before the destroyed check, so they are
                // recorded even when the screen is already gone.
                GetLoadAssetList().AddRange(loadAssetList);
                if (_bOnDestory)
                {
                    return;
                }

                // Created inactive; OnCompleteClassCenterMove shows it once a panel reaches the
                // centre.
                _decideButtonEffect = EffectUtility.CreateEffect2D(new Effect2dCreateParam()
                {
                    Parent = _viewData.DecideButton.gameObject,
                    EffectName = "cmn_ui_btn_1",
                    ColorCode = _decideButtonEffectColorCodeId,
                    InitActive = false,
                    UnloadAssetList = GetLoadAssetList()
                });

                for (int i = 0; i < ids.Length; i++)
                {
                    // Loaded synchronously here because the group load has already finished.
                    Texture texture = ResourcesManager.LoadObject(
                                          ResourcesManager.GetAssetTypePath(classMasters[i].skin_id.ToString(),
                                              ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail, true), true,
                                          false) as Texture;

                    UITexture uiTexture = _viewData.ClassObjs[i].textures[CLASS_ICON];
                    uiTexture.mainTexture = texture;
                    // Cleared so the panel draws the new texture rather than a material from the
                    // prefab.
                    uiTexture.material = null;

                    _viewData.ClassObjs[i].labels[CLASS_NAME_LABEL].text =
                       GameMgr.GetIns().GetDataMgr().GetClanNameByKey(classIds[i]);

                    _viewData.ClassObjs[i].labels[LEARDER_NAME_LABEL].text =
                        classMasters[i].chara_name;

                    ClassCharaPrm.SetClassLabelSetting(_viewData.ClassObjs[i].labels[CLASS_NAME_LABEL], (CardBasePrm.ClanType)classMasters[i].class_id);
                    ClassCharaPrm.SetClassLabelSetting(_viewData.ClassObjs[i].labels[LEARDER_NAME_LABEL], (CardBasePrm.ClanType)classMasters[i].class_id);

                    // 上のラベルの大きさを超過してる場合は、横幅を制限して行数を一行に収める
                    if (_viewData.ClassObjs[i].labels[CLASS_NAME_LABEL].width >
                        CLASS_NAME_WIDTH_LIMIT)
                    {
                        // Shrinking the content keeps the name on one line inside the capped
                        // width.
                        _viewData.ClassObjs[i].labels[CLASS_NAME_LABEL].overflowMethod =
                            UILabel.Overflow.ShrinkContent;
                        _viewData.ClassObjs[i].labels[CLASS_NAME_LABEL].width =
                            CLASS_NAME_WIDTH_LIMIT;
                    }

                    // 職業名ラベルの横幅から、中央寄せプラスアイコンの横幅を足して分、アイコンが枠外になるようにずらす
                    Vector3 classIconLabelPos = new Vector3(
                        (-(_viewData.ClassObjs[i].labels[CLASS_NAME_LABEL].width / 2))
                        + CLASS_ICON_WIDTH,
                        _viewData.ClassObjs[i].labels[CLASS_NAME_LABEL].gameObject.transform
                            .localPosition.y,
                        0
                    );
                    // Worked example: a name at the 290 cap gives x = -145 + 21 = -124; a 201-wide
                    // label gives -100 + 21 = -79, since integer division drops the half.
                    _viewData.ClassObjs[i].labels[CLASS_NAME_LABEL].gameObject.transform
                        .localPosition = classIconLabelPos;

                    _viewData.ClassObjs[i].sprites[CLASS_ICON].spriteName =
                        ClassCharaPrm.GetIconSpriteName((CardBasePrm.ClanType)classIds[i]);

                    // The delegate finds onClickClassImage by its name, so renaming that method
                    // breaks the binding; the two parameters are filled with the class id and
                    // panel index.
                    EventDelegate ev = new EventDelegate(this, "onClickClassImage");
                    ev.parameters[0].value = classMasters[i].class_id;
                    ev.parameters[1].value = i;

                    _viewData.ClassObjs[i].GetComponent<UIButton>().onClick.Add(ev);
                    // Started once per panel; each run restarts the same fades on the title and
                    // all three panels.
                    StartCoroutine(RunClassIn());
                }
            }, true));
        }

        /// <summary>
        /// Entry point for the chaos flow; it mirrors setClass but builds panels from chaos
        /// character data and binds OnClickChaosChara.
        /// </summary>
        public void SetChaosChara(Scripts.Network.Data.TableData.Arena.TwoPick.CandidateChaos.ChaosCharaData[] charaData)
        {
            _isChaos = true;
            // Several characters can share a class id, which is why OnClickChaosChara works by
            // panel index, not by class id.
            classIds = charaData.Select(data => data.ClassId).ToArray();
            Wizard.ClassCharacterMasterData[] charaMasters = new Wizard.ClassCharacterMasterData[charaData.Length];
            List<string> loadAssetList = new List<string>();
            for (int i = 0; i < charaData.Length; i++)
            {
                charaMasters[i] = GameMgr.GetIns().GetDataMgr().GetCharaPrmByCharaId(charaData[i].CharaId);
                loadAssetList.Add(ResourcesManager.GetAssetTypePath(charaMasters[i].skin_id.ToString(),
                    ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail, false));
                loadAssetList.Add(
                    string.Format("v/vo_btl_{0:00}.acb", charaMasters[i].chara_id));
            }

            loadAssetList.Add(ResourcesManager.GetAssetTypePath("cmn_ui_btn_1",
                ResourcesManager.AssetLoadPathType.Effect2D, false));
            UIManager.GetInstance()
                .createInSceneCenterLoading(false, false, true);
            UIManager.GetInstance().StartCoroutine(ResourcesManager.LoadAssetGroupAsync(loadAssetList, () =>
            {
                UIManager.GetInstance().closeInSceneCenterLoading(true, false);
                GetLoadAssetList().AddRange(loadAssetList);
                if (_bOnDestory)
                {
                    return;
                }
                
                _decideButtonEffect = EffectUtility.CreateEffect2D(new Effect2dCreateParam()
                {
                    Parent = _viewData.DecideButton.gameObject,
                    EffectName = "cmn_ui_btn_1",
                    ColorCode = _decideButtonEffectColorCodeId,
                    InitActive = false,
                    UnloadAssetList = GetLoadAssetList()
                });
                
                
                
                for (int i = 0; i < charaData.Length; i++)
                {
                    TwoPickClassSelectCharaPanel panel = _viewData.ClassObjs[i].GetComponent<TwoPickClassSelectCharaPanel>();
                    
                    Texture texture = ResourcesManager.LoadObject(
                                          ResourcesManager.GetAssetTypePath(charaMasters[i].skin_id.ToString(),
                                              ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail, true), true,
                                          false) as Texture;

                    panel.SetChaosCharaPanel(texture, charaData[i].ChaosId, charaData[i].ClassId,
                        charaMasters[i].chara_name, charaData[i].SourceClassIds);

                    // Copies of the loop variable and element, so each click closure captures its
                    // own panel rather than the last value of i.
                    int index = i;
                    Scripts.Network.Data.TableData.Arena.TwoPick.CandidateChaos.ChaosCharaData data = charaData[i];
                    _viewData.ClassObjs[i].GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
                    {
                        OnClickChaosChara(index, data);
                    }));

                    StartCoroutine(RunClassIn());
                }
            }, true));

            // Set straight away, before the asset load completes.
            _viewData.TitleObj.labels[CLASS_NAME_LABEL].text =
                Wizard.Data.SystemText.Get("Chaos_DeckSelect");
        }


        /// <summary>
        /// 職業をフェードインする
        /// </summary>
        IEnumerator RunClassIn()
        {
            // With both counters at zero the wait loop exits on its first check, so the fades
            // begin in the frame the coroutine starts.
            int loadEffectMax = 0;
            int loadedEffectNum = 0;

            while (true)
            {
                if (loadedEffectNum == loadEffectMax)
                    break;

                yield return null;
            }

            TweenAlpha.Begin(_viewData.TitleObj.transform.parent.gameObject, 0.5f, 1f);
            for (int i = 0; i < CLASS_MAX; ++i)
            {
                TweenAlpha.Begin(_viewData.ClassObjs[i].gameObject, 0.5f, 1f);
            }
        }

        /// <summary>
        /// 職業クリックコールバック
        /// </summary>
        /// <param name="inClassId">クリックされた職業ID</param>
        /// <param name="inClassIndex">クリックされた職業のUIリストIndex</param>
        public void onClickClassImage(int inClassId, int inClassIndex)
        {
            // The sound plays before the IsButtonEnable check, so a blocked tap still makes a
            // sound.
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            // 履歴が無いときか、履歴があるけどpreload職業一覧に含まれていない職業が選択された場合
            // 履歴を書き換える
            if (inClassId != classIds[inClassIndex])
            {
                inClassId = classIds[inClassIndex];

                Wizard.PlayerPrefsWrapper.SetValue(Wizard.PlayerPrefsWrapper.LAST_BATTLE_DECK_CLASSID, inClassId);
            } 
            // This gate comes after the preference write, so that write happens even while buttons
            // are disabled.
            if (!IsButtonEnable)
                return;
            if (!_bClassMove)
            {
                _selectClassId = inClassId;
                _selectClassIndex = inClassIndex;
                _isClassChoice = true;

                // UIButton.current is the button whose click is being handled, that is, the tapped
                // panel.
                GameObject choiceClassObj = UIButton.current.gameObject;
                // When the tween ends, OnCompleteClassCenterMove is called on this object, which
                // clears _bClassMove.
                iTween.MoveTo(choiceClassObj.gameObject,
                    iTween.Hash("name", TWEEN_NAME,
                        "position", CLASS_CENTER_POS,
                        "time", 0.5f,
                        "islocal", true,
                        "easetype", iTween.EaseType.easeOutExpo,
                        "oncomplete", "OnCompleteClassCenterMove",
                        "oncompletetarget", this.gameObject));
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_WINDOW_MOVE);
                _bClassMove = true;

                choiceClassObj.GetComponent<UIPanel>().depth = SELECTED_CLASS_DEPTH;
                // Disabled so the centred panel can't be tapped again; EndReverse re-enables all
                // panels.
                choiceClassObj.GetComponent<UIButton>().isEnabled = false;

                var classMaster = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(inClassId);
                var skinId = classMaster.skin_id;
                // リーダー選択時のボイスを再生する
                _emotionVoiceStr = GameMgr.GetIns().GetDataMgr().GetEmotionDataBySkinId(skinId.ToString())[ClassCharaPrm.EmotionType.LEADER_SELECT].voice_id;
                GameMgr.GetIns().GetSoundMgr().LoadVoice(_emotionVoiceStr, () =>
                {
                    var defaultId = ResourcesManager.CardListAssetPathList;
                    GameMgr.GetIns().GetSoundMgr().PlayVoice(ClassCharaPrm.EmotionType.LEADER_SELECT, skinId, defaultId);
                });

                for (int i = 0; i < classIds.Length; i++)
                {
                    // Panels are matched by class id, so any panel sharing the picked id stays
                    // visible.
                    if (classIds[i] != inClassId)
                    {
                        TweenAlpha.Begin(_viewData.ClassObjs[i].gameObject, 0.5f, 0.0f);
                        _viewData.ClassObjs[i].gameObject.GetComponent<UIPanel>().depth = CLASS_DEFAULT_DEPTH;
                    }
                }

                _viewData.ChoiceBaseObject.SetActive(true);
                _viewData.ChoiceBaseObject.GetComponent<UIPanel>().alpha = 0;

                TweenAlpha.Begin(_viewData.ChoiceBaseObject, 0.5f, 1.0f);

                // The class id is padded to four digits, so id 3 reads key
                // "Nt_Class_Selection_0003".
                _viewData.ChoiceClassInfoLabel.text = Wizard.Data.SystemText.Get("Nt_Class_Selection_" + inClassId.ToString("0000"));

                // The device back key is off while a pick is shown; the top bar back button
                // reverses the pick instead.
                GameMgr.GetIns().GetInputMgr().isBackKeyEnable = false;

                _topBar.SetBackButtonEvent(this.gameObject, UIManager.ViewScene.MyPage, new EventDelegate(() =>
                {
                    ReverseToClassSelect();
                }));
            }
        }

        private void OnClickChaosChara(int index, Scripts.Network.Data.TableData.Arena.TwoPick.CandidateChaos.ChaosCharaData charaData)
        {
            // Unlike onClickClassImage, both gates are checked before any sound or state change.
            if (!IsButtonEnable || _bClassMove)
            {
                return;
            }

            _selectClassId = charaData.ClassId;
            _selectClassIndex = index;
            // Connect sends this chaos id unless a choice is already recorded.
            _selectedChaosId = charaData.ChaosId;
            _isClassChoice = true;
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            GameObject choiceClassObj = UIButton.current.gameObject;
            iTween.MoveTo(choiceClassObj.gameObject,
                iTween.Hash("name", TWEEN_NAME,
                    "position", CLASS_CENTER_POS,
                    "time", 0.5f,
                    "islocal", true,
                    "easetype", iTween.EaseType.easeOutExpo,
                    "oncomplete", "OnCompleteClassCenterMove",
                    "oncompletetarget", this.gameObject));
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_WINDOW_MOVE);
            _bClassMove = true;

            choiceClassObj.GetComponent<UIPanel>().depth = SELECTED_CLASS_DEPTH;
            choiceClassObj.GetComponent<UIButton>().isEnabled = false;

            var skinId = GameMgr.GetIns().GetDataMgr().GetCharaPrmByCharaId(charaData.CharaId).skin_id;
            _emotionVoiceStr = GameMgr.GetIns().GetDataMgr().GetEmotionDataBySkinId(skinId.ToString())[ClassCharaPrm.EmotionType.LEADER_SELECT].voice_id;
            GameMgr.GetIns().GetSoundMgr().LoadVoice(_emotionVoiceStr, () =>
            {
                GameMgr.GetIns().GetSoundMgr().PlayVoice(ClassCharaPrm.EmotionType.LEADER_SELECT, skinId, ResourcesManager.CardListAssetPathList);
            });

            for (int i = 0; i < classIds.Length; i++)
            {
                // Panels are matched by index, since chaos characters can share class ids.
                if (i != index)
                {
                    TweenAlpha.Begin(_viewData.ClassObjs[i].gameObject, 0.5f, 0.0f);
                    _viewData.ClassObjs[i].gameObject.GetComponent<UIPanel>().depth = CLASS_DEFAULT_DEPTH;
                }
            }

            _viewData.ChoiceBaseObject.SetActive(true);
            _viewData.ChoiceBaseObject.GetComponent<UIPanel>().alpha = 0;

            TweenAlpha.Begin(_viewData.ChoiceBaseObject, 0.5f, 1.0f);

            _viewData.ChoiceClassInfoLabel.text = GetChaosDeckDesc(charaData.ChaosId);

            GameMgr.GetIns().GetInputMgr().isBackKeyEnable = false;

            _topBar.SetBackButtonEvent(this.gameObject, UIManager.ViewScene.MyPage,
                new EventDelegate(ReverseToClassSelect));
        }

        /// <summary>
        /// 職業選択UI中央移動完了
        /// </summary>
        protected void OnCompleteClassCenterMove()
        {
            // Clearing the flag here lets the screen, back button and decide paths act again.
            _bClassMove = false;
            GameMgr.GetIns().GetEffectMgr()
                .StartBuff(EffectMgr.EffectType.CMN_ARENA_CLASS_1,
                    _viewData.ClassObjs[_selectClassIndex].gameObject);

            // Shown only after the panel settles; ReverseToClassSelect and ClassDecideStart hide
            // it again.
            _decideButtonEffect.SetActive(true);
        }

        public void OnClickScreen()
        {
            if (!IsButtonEnable)
                return;
            // A screen tap reverses only a completed pick, not one still moving.
            if ((_bClassMove == false) && (_isClassChoice == true))
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);
                ReverseToClassSelect();
            }
        }

        /// <summary>
        /// 職業選択画面に戻る
        /// </summary>
        void ReverseToClassSelect()
        {
            // Ignored while a tween runs, so a reverse can't start during the centre move.
            if (_bClassMove == false)
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_WINDOW_MOVE);
                _isClassChoice = false;
                _bClassMove = true;
                for (int i = 0; i < classIds.Length; i++)
                {
                    if (i == _selectClassIndex)
                    {
                        // Only the chosen panel moves back, and its arrival calls EndReverse; the
                        // other panels just fade back in.
                        iTween.MoveTo(_viewData.ClassObjs[i].gameObject,
                            iTween.Hash("position", _defPositionArray[i],
                                "time", 0.5f,
                                "islocal", true,
                                "easetype", iTween.EaseType.easeOutExpo,
                                "oncomplete", "EndReverse",
                                "oncompletetarget", this.gameObject));
                    }
                    else
                    {
                        TweenAlpha.Begin(_viewData.ClassObjs[i].gameObject, 0.5f, 1f);
                    }

                    // Inside the loop, so the same stop on the chosen panel is repeated once per
                    // panel.
                    GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.CMN_ARENA_CLASS_1,
                        _viewData.ClassObjs[_selectClassIndex].gameObject);
                }

                _decideButtonEffect.SetActive(false);

                _viewData.ChoiceBaseObject.SetActive(true);
                // The choice base is set to alpha 0 at once, and the tween targets 0 as well.
                _viewData.ChoiceBaseObject.GetComponent<UIPanel>().alpha = 0.0f;
                TweenAlpha.Begin(_viewData.ChoiceBaseObject, 0.5f, 0.0f);
            }
        }

        /// <summary>
        /// 戻る演出終了
        /// </summary>
        protected void EndReverse()
        {
            // Completes the reverse: input and the default back button are restored and every
            // panel can be tapped again.
            _bClassMove = false;

            SetBackButton();
            GameMgr.GetIns().GetInputMgr().isBackKeyEnable = true;

            for (int i = 0; i < _viewData.ClassObjs.Length; i++)
            {
                _viewData.ClassObjs[i].gameObject.GetComponent<UIButton>().isEnabled = true;
            }
            
            // Frees the voice loaded for the pick that was just reversed.
            GameMgr.GetIns().GetSoundMgr().UnloadVoice(_emotionVoiceStr);
        }

        /// <summary>
        /// 決定時の処理
        /// </summary>
        public void OnClickDecide()
        {
            if (!IsButtonEnable)
                return;
            // No check that a panel is centred is made here; that depends on the choice base,
            // where the decide button sits, being shown only after a pick.
            ClassDecideStart();
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE_TRANS);
        }

        /// <summary>
        /// 決定演出開始
        /// </summary>
        protected void ClassDecideStart()
        {
            // This loading screen stays up until return_ArenaClassChara closes it.
            UIManager.GetInstance().createInSceneLoading(true, false, true);

            if (_decideButtonEffect != null)
            {
                _decideButtonEffect.SetActive(false);
            }

            // Back handling goes back to the default here, before the exit sequence runs.
            SetBackButton();
            GameMgr.GetIns().GetInputMgr().isBackKeyEnable = true;

            StartCoroutine(RunClassOut());
        }

        /// <summary>
        /// 決定演出
        /// </summary>
        private IEnumerator RunClassOut()
        {
            // The title and choice base fade out while the chosen panel slides to x 0 over one
            // second.
            TweenAlpha.Begin(_viewData.TitleObj.gameObject, 0.5f, 0f);
            TweenAlpha.Begin(_viewData.ChoiceBaseObject, 0.5f, 0f);
            iTween.MoveTo(_viewData.ClassObjs[_selectClassIndex].gameObject, iTween.Hash("x", 0.0f,
                "time", 1.0f,
                "islocal", true,
                "easetype", iTween.EaseType.easeOutExpo));

            // About 1.5 s in total passes between the decide tap and Connect: 1.0 s for the slide,
            // then 0.5 s for the shrink and burst effect.
            yield return new WaitForSeconds(1.0f);
            TweenAlpha.Begin(_viewData.ClassObjs[_selectClassIndex].gameObject, 0.5f, 0f);
            iTween.ScaleTo(_viewData.ClassObjs[_selectClassIndex].gameObject, iTween.Hash("x", 0.0f,
                "y", 0.0f,
                "time", 0.5f,
                "islocal", true,
                "easetype", iTween.EaseType.easeInExpo));

            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_WINDOW_MOVE);

            GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.CMN_ARENA_CLASS_1,
                _viewData.ClassObjs[_selectClassIndex].gameObject);
            GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_ARENA_CLASS_2,
                _viewData.ClassObjs[_selectClassIndex].transform.position, null);

            yield return new WaitForSeconds(0.5f);

            // Reached only after both waits; the chosen panel has been scaled to zero by then.
            Connect();
        }

        public void Connect()
        {
            if (_isChaos)
            {
                var candidateChaos = GetChaosInfo();
                // A missing record, or a SelectedChaosId of zero, means no choice is recorded yet, so the
                // choice is sent. Otherwise the stored ids are adopted and the decision completes at once.
                if (candidateChaos == null || candidateChaos.SelectedChaosId == 0)
                {
                    ConnectTask(this.gameObject, "return_ArenaClassChara", _selectedChaosId);
                    return;
                }
                else
                {
                    _selectedChaosId = candidateChaos.SelectedChaosId;
                    _selectClassId = candidateChaos.SelectedClassId;
                    return_ArenaClassChara();
                    return;
                }
            }
            else
            {
                // Ordinary flow: a missing record or a selectedClassId of 0 sends the pick;
                // otherwise the recorded class replaces the one tapped.
                var candidateClass = GetClassInfo();
                if (candidateClass == null || candidateClass.selectedClassId == 0)
                {
                    this.ConnectTask(this.gameObject, "return_ArenaClassChara", _selectClassId);
                    return;
                }
                else
                {
                    _selectClassId = candidateClass.selectedClassId;
                }
            }

            // Reached only by the ordinary branch when a class is already recorded; every other
            // path returns earlier.
            return_ArenaClassChara();
        }

        /// <summary>
        /// 通信後のシーンの表示更新処理
        /// </summary>
        private void return_ArenaClassChara()
        {
            // Its name matches the string passed to ConnectTask, so the two must change together.
            // It closes the loading screen opened in ClassDecideStart and hands both ids on.
            UIManager.GetInstance().closeInSceneLoading();

            this.DecideAction.Invoke(_selectClassId, _selectedChaosId);
        }

        public void SetDecideButtonEffectColor(eColorCodeId colorCodeId)
        {
            // The colour is stored first so that an effect created later picks it up; an existing
            // effect is recoloured at once.
            _decideButtonEffectColorCodeId = colorCodeId;

            if (_decideButtonEffect != null)
            {
                MotionUtils.ChangeParticleSystemColor(_decideButtonEffect, ColorCode.Get(colorCodeId));
            }
        }

        protected virtual ClassCharacterMasterData GetCharacterParameter(int inClassId)
        {
            // Default lookup by class id; subclasses can override it, and setClass uses the result
            // for thumbnails, voices, names and the click binding.
            return GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(inClassId);
        }
    }
}
