/*
 * Holds one class's card in the profile class view: its level badge, class info parts, two stacked
 * character textures and a private skin-selection list cloned from a template. ClassPage calls
 * Create once to bind the class ID and build the list, then Init to read the current character
 * data, and afterwards feeds in textures and labels once its asset load completes. The skin button
 * opens the list inside a dialog. On a successful change the visible texture fades out and the two
 * textures swap roles; the new skin's art and voice then load into the texture now on top, and the
 * old skin's assets are released after the fade.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Cute;
using Asset;

namespace Wizard.UI.Profile
{
    /// <summary>
    /// クラスページの内部に格納されるアイテム
    /// </summary>
    public class ClassPageItem : MonoBehaviour
    {
        #region Inspectors

        /// <summary>
        /// クラスアイテムを描画するパネルのDepthを再設定するため
        /// </summary>
        [SerializeField] private UIPanel _panel = null;

        /// <summary>
        /// 表示切替を行うTween
        /// </summary>
        [SerializeField]
        public TweenAlpha _tweenAlpha = null;

        /// <summary>
        /// キャラクタ画像
        /// (public変数呼び出しなので、致し方無く直書き。。)
        /// </summary>
        [SerializeField] private UITexture _tex_chara1 = null;
        [SerializeField] private UITexture _tex_chara2 = null;

        /// <summary>
        /// クラスの詳細を表示するクラスパート
        /// </summary>
        [SerializeField] private ClassInfoParts _classInfo = null;

        /// <summary>
        /// レベル
        /// </summary>
        [SerializeField] private UITexture _tex_classLevelBase = null;
        [SerializeField] private UILabel _label_classLevel = null;

        /// <summary>
        /// スキン変更画面オブジェクト
        /// </summary>
        [SerializeField] private NtSkinSelectList _partsSkinSelectList = null;

        #endregion

        #region Public Members

        /// <summary>
        /// スキン変更画面リスト本体
        /// </summary>
        public NtSkinSelectList SkinSelectList { get; set; }

        #endregion

        #region Private Members

        /// <summary>
        /// MainScript
        /// </summary>
        private ProfileUI _mainScript = null;

        /// <summary>
        /// 表示クラスID
        /// </summary>
        private int _classId;

        private ClassCharacterMasterData _charaPrm;
        private bool _isChangingSkin = false;
        /// <summary>
        /// Cue sheet path of the voice loaded by the last skin change; it stays null until the
        /// first change and is released on the next change if it differs.
        /// </summary>
        private string _loadedVoicePath = null;

        /// <summary>
        /// Main is the texture currently shown and Sub is the one held hidden. They trade UITexture
        /// references on every successful skin change, so neither field stays tied to _tex_chara1
        /// or _tex_chara2.
        /// </summary>
        private CharaTexture _charaTextureMain = null;
        private CharaTexture _charaTextureSub = null;

        /// <summary>
        /// 表示キャラクター用情報
        /// </summary>
        private class CharaTexture
        {
            public UITexture Texture { get; set; }

            /// <summary>
            /// Depth is captured from the UITexture once at construction and is not updated when
            /// Texture is swapped.
            /// </summary>
            public int Depth { get; private set; }

            public CharaTexture(UITexture texture, int depth)
            {
                Texture = texture;
                Depth = depth;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// 作成
        /// </summary>
        public void Create(ProfileUI mainScript, int classId)
        {
            _mainScript = mainScript;
            _classId = classId;

            // 表示切り替え用の2つのテクスチャの初期化
            _charaTextureMain = new CharaTexture(_tex_chara1, _tex_chara1.depth);
            _charaTextureSub = new CharaTexture(_tex_chara2, _tex_chara2.depth);

            //スキン変更画面オブジェクトの設定
            SkinSelectList = NGUITools.AddChild(gameObject, _partsSkinSelectList.gameObject).
                GetComponent<NtSkinSelectList>();
            // The skin list is a clone parented to this item and starts hidden; the dialog later
            // takes it, and OnClose hides it again.
            SkinSelectList.gameObject.SetActive(false);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            // 初期情報となるデータを取得
            _charaPrm = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(_classId, true);

            //スキン変更画面オブジェクト初期化
            if (SkinSelectList.IsShowChatSkin())
            {
                // When IsShowChatSkin is true, the list is initialised with the chat skin ID and
                // the two leading flags set to true; otherwise that flag is false and the skin ID
                // is 0.
                SkinSelectList.Init(_classId, true, true, SkinSelectList.GetChatSkinId(), 0, null);
            }
            else
            {
                SkinSelectList.Init(_classId, false, true, 0, 0, null);
            }
        }

        public void Display()
        {
            // Resets both layers without animation, setting the current main texture visible and
            // the sub texture hidden, so a fresh display never shows both at once.
            _mainScript.StartTweenAlpha(_charaTextureMain.Texture.gameObject.GetComponent<TweenAlpha>(),
                true, false);
            _mainScript.StartTweenAlpha(_charaTextureSub.Texture.gameObject.GetComponent<TweenAlpha>(),
                false, false);
        }

        /// <summary>
        /// パネルのDepthを設定します。
        /// </summary>
        /// <param name="depth">Depth</param>
        public void SetPanelDepth(int depth)
        {
            _panel.depth = depth;
        }

        /// <summary>
        /// テクスチャを設定します。
        /// </summary>
        /// <param name="texture">設定するテクスチャ</param>
        public void SetCharaTexture(Texture texture)
        {
            // Always writes into whichever texture is main at the time; during a skin change, that
            // is the layer just swapped in.
            _charaTextureMain.Texture.mainTexture = texture;
        }

        /// <summary>
        /// クラス情報を設定します
        /// </summary>
        /// <param name="charaPrm">キャラクターマスタデータ</param>
        public void SetClassInfo(ClassCharacterMasterData charaPrm)
        {
            _classInfo.InitByCharaPrm(charaPrm, -1, 0);
        }

        /// <summary>
        /// クラスレベルベーステクスチャを設定します
        /// </summary>
        /// <param name="texture">設定するテクスチャ</param>
        public void SetClassLevelBaseTexture(Texture texture)
        {
            _tex_classLevelBase.mainTexture = texture;
        }

        /// <summary>
        /// クラスレベルラベルを設定します
        /// </summary>
        /// <param name="text">設定するテキスト</param>
        public void SetClassLevelLabel(string text)
        {
            _label_classLevel.text = text;
        }

        #endregion

        /// <summary>
        /// スキン変更ボタンクリック時処理
        /// </summary>
        /// <param name="g"></param>
        public void OnClickChangeSkinBtn(GameObject g)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            _isChangingSkin = false;

            // Records the list's transform before handing it to the dialog, so OnClose can put it
            // back for the next opening.
            TransformBackup backup = new TransformBackup();
            backup.Save(SkinSelectList.transform);

            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetSize(DialogBase.Size.L);
            dialog.SetTitleLabel(string.Empty);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.NONE);
            // On close, the list is closed, its saved transform restored and its object hidden,
            // returning it to the state Create left it in.
            dialog.OnClose = () =>
            {
                SkinSelectList.Close();
                backup.Restore(SkinSelectList.transform);
                SkinSelectList.gameObject.SetActive(false);
            };
            dialog.SetObj(SkinSelectList.gameObject);

            // These callbacks are reassigned on every opening, replacing any that were set
            // earlier.
            SkinSelectList.OnSuccess_ChangeSkin = OnSuccess_ChangeSkin;
            SkinSelectList.OnError_ChangeSkin = OnError_ChangeSkin;
            SkinSelectList.OnChangingSkin = () =>
            {
                _isChangingSkin = true;
            };
            SkinSelectList.Open();
        }

        /// <summary>
        /// クローズした場合
        /// </summary>
        private void OnCloseSkinSelection()
        {
        }

        /// <summary>
        /// スキン変更完了
        /// </summary>
        private void OnSuccess_ChangeSkin(NetworkTask.ResultCode code)
        {
            _isChangingSkin = false;

            UIManager.GetInstance().createInSceneCenterLoading(false, true, true);

            const bool isAnimate = true;
            // The fade-out of the current art starts first; its returned duration, delay, times
            // the later unloading so the old assets are released only after they leave the screen.
            float delay = _mainScript.StartTweenAlpha(_charaTextureMain.Texture.gameObject.GetComponent<TweenAlpha>(),
                false, isAnimate);

            // 次に表示するキャラクターのテクスチャは読み込みが終わるまでみせるわけにいかず、
            // 読み込みは少し遅れて始まるので、一旦今表示中をフェードアウトしておく

            ResourcesManager resMgr = Toolbox.ResourcesManager;
            // The outgoing voice path and skin ID are captured now, before _loadedVoicePath and
            // _charaPrm are replaced further down.
            string unloadVoicePath = _loadedVoicePath;
            _loadedVoicePath = null;

            int skinId;
            // With a chat skin shown, the outgoing ID comes from the list; otherwise it is the
            // skin in the character data cached before this change.
            if (SkinSelectList.IsShowChatSkin())
            {
                skinId = SkinSelectList.GetChatSkinId();
            }
            else
            {
                skinId = _charaPrm.skin_id;
            }
            int unloadSkinId = skinId;

            Action callback = () =>
            {
                List<string> unloadList = new List<string>();

                // The old skin's profile art is removed only when no chat skin is shown and the ID
                // differs from _charaPrm as read when the callback runs. For example, old skin 3
                // and new skin 5 remove "class_03_profile", while reselecting 3 removes nothing.
                if (!SkinSelectList.IsShowChatSkin() && unloadSkinId != _charaPrm.skin_id)
                {
                    unloadList.Add(resMgr.GetAssetTypePath(ClassPage.GetCharaTexName(unloadSkinId), Cute.ResourcesManager.AssetLoadPathType.ClassCharaProfile, false));
                }

                // The old voice is removed unless it is the same cue sheet loaded for the new
                // skin.
                if (unloadVoicePath != null && unloadVoicePath != _loadedVoicePath)
                {
                    unloadList.Add(unloadVoicePath);
                }

                if (unloadList.Count > 0)
                {
                    resMgr.RemoveAssetGroup(unloadList);
                    // Removed paths are also dropped from ProfileUI's load list, so the two stay
                    // in step.
                    _mainScript.RemoveFromLoadList(unloadList);
                }
            };

            UIManager.GetInstance().StartCoroutine(Timer.DelayMethod(delay, callback));


            // Swapping makes the fading-out texture the sub layer and the hidden one the main
            // layer, so the new art loads into a texture that is not on screen.
            UITexture swap = _charaTextureMain.Texture;
            _charaTextureMain.Texture = _charaTextureSub.Texture;
            _charaTextureSub.Texture = swap;

            //サブのデータとテクスチャを更新
            _charaPrm = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(_classId, true);
            // Character data is re-read after the successful change, so skin_id now holds the
            // selected skin.
            skinId = _charaPrm.skin_id;
            string charaTex = ClassPage.GetCharaTexName(skinId);

            _loadedVoicePath = Voice.GetEmotionCueSheet(ClassCharaPrm.EmotionType.LEADER_SELECT, skinId);

            List<string> assetPathList = new List<string>();
            assetPathList.Add(resMgr.GetAssetTypePath(charaTex, Cute.ResourcesManager.AssetLoadPathType.ClassCharaProfile, false));
            assetPathList.Add(_loadedVoicePath);
            // On completion, the loading overlay opened above is closed, class info and the new
            // art are applied to the main layer, that layer fades in and the selection voice
            // plays.
            resMgr.StartCoroutine_LoadAssetGroupAsync(assetPathList, () =>
            {
                UIManager.GetInstance().closeInSceneCenterLoading(true, false);
                SetClassInfo(_charaPrm);
                SetCharaTexture(resMgr.LoadObject(resMgr.GetAssetTypePath(charaTex,
                    Cute.ResourcesManager.AssetLoadPathType.ClassCharaProfile, true), true, false) as Texture);

                _mainScript.StartTweenAlpha(_charaTextureMain.Texture.gameObject.GetComponent<TweenAlpha>(),
                    true, isAnimate);

                //セリフ再生
                GameMgr.GetIns().GetSoundMgr().PlayVoice(ClassCharaPrm.EmotionType.LEADER_SELECT, skinId);
            }, true);
            // Adds the paths to ProfileUI's load list once the load has been started.
            _mainScript.AddToLoadList(assetPathList);

            OnCloseSkinSelection();
        }

        /// <summary>
        /// スキン変更失敗
        /// </summary>
        private void OnError_ChangeSkin(int code)
        {
            _isChangingSkin = false;

            OnCloseSkinSelection();
        }
    }
}
