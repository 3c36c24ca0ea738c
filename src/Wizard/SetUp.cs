/*
 * Boots the client in two phases on a component that persists across scenes. Start registers the
 * component, defaults text and sound language when none is saved, loads system text and master
 * data, and configures framework URLs, folders, data mode, asset categories and networking. It
 * then waits for the UI manager and creates the game managers. InitGameSetting starts the second
 * phase: load the home BGM, then resident cards, then copy owned cards and server-sent recommended
 * decks into the data manager, and finally choose the player's deck and set the global load-done
 * flag. Update forwards every frame to the game manager once it exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using Cute;
using Wizard;
using ErrorDialog = Wizard.ErrorDialog;


namespace Wizard
{
    public class SetUp : MonoBehaviour
    {
        private LitJson.JsonReader defaultReader;

        // CyCrypt.dll用のextern保証
        [DllImport("CyCrypt")]
        public static extern string EncodePost(string input, string opt);
        [DllImport("CyCrypt")]
        public static extern string DecodePost(string input, string opt);
        [DllImport("CyCrypt")]
        public static extern void DestoryEncodeText();
        [DllImport("CyCrypt")]
        public static extern void DestoryDecodeText();

        // DataMgr情報初期化時のレコメンドデッキカードID情報格納である
        IDictionary<int, IList<int>> m_RecommendCacheDeckList;

        // DataMgr情報初期化時のレコメンドデッキIDリスト用
        IList<int> m_RecommendClassList;

        /// <summary>
        /// Set to true in Start only after the game managers exist and asset cache settings are
        /// applied, but before the device performance coroutine finishes.
        /// </summary>
        public bool Initialized { get; private set; }

        IEnumerator Start()
        {
            // The component survives scene loads, so coroutines started on it and its Update keep
            // running.
            DontDestroyOnLoad(this);
            ToolboxGame.SetUp = this;

            // Both text and sound language are forced to the default preference only when no text
            // language has been saved yet.
            if(string.IsNullOrEmpty(Toolbox.SavedataManager.GetString("LANG_SETTING", "")))
            {
                CustomPreference.SetTextLanguage(SystemDefine._languagePref);
                CustomPreference.SetSoundLanguage(SystemDefine._languagePref);
            }

            // System text is initialized early so it is available during framework setup, and it
            // is initialized again after the persisted copy is tried.
            Data.SystemText = new SystemText();
            Data.SystemText.Initialize();

            InitFrameWorkSettings();
            Data.Initialize();

            yield return StartCoroutine(SystemText.TryLoadPersistant());
            Data.SystemText.Initialize();
            yield return StartCoroutine(Data.Master.TryLoadPersistant(Data.Master.PreInitialize));

            // The error dialog is initialized only after system text and master data loading have
            // been attempted.
            ErrorDialog.Dialog.Initialize();

            // UIManagerがnullのとき遅延する。Manager読み込み完了後にUpdateが走る
            while (ToolboxGame.UIManager == null)
            {
                // Yields one frame per pass with no timeout, so startup waits for as long as the
                // UI manager is missing.
                yield return null;
            }

            // The game managers are created only after the UI manager exists; until then Update
            // returns without doing anything.
            InitGameManger();
            Toolbox.AssetManager.ClearAssetCacheAssetBundle();
            Toolbox.SceneManager.SceneChangeParameter.KeepAssets = true;
            // Flips before the device performance check, so observers already see true while that
            // check is still running.
            Initialized = true;
            yield return StartCoroutine(Zenvalor.NtSimpleEffectMgr.GetInstance().CorointeFirstCheckDevicePerformance()); 
        }

        /// <summary>
        /// Runs in a fixed sequence: schemes, signature, server URLs and folder names; then locale,
        /// frame rate, version name and assets kept from unloading; then the data mode and category
        /// list, followed by creation of the save and package paths. The preference-complete flag
        /// is set just before the final text and sound languages are applied and network
        /// certification begins.
        /// </summary>
        public void InitFrameWorkSettings()
        {
            // schemeを上書きしctrファイル参照先を変更
            CustomPreference.SetScemeMode(SystemDefine._scheme);
            CustomPreference.SetScemeModeCDN(SystemDefine._schemeCDN);
            CustomPreference.SetOptionalNodeSceme();
            CustomPreference.SetSignature("Shadowverse");

            // アプリケーションサーバー接続URL
            CustomPreference.SetApplicationServerURL(SystemDefine._applicationServerUrl);

            // serverlist.txt 読み込み先のURL設定
            CustomPreference.SetServerListURL("https://update.example/serverlist_pc");

            // リソースサーバーのURL設定
            CustomPreference.SetResourceServerURL(SystemDefine._resourceServerUrl);

            // Node通信用
            CustomPreference.SetNodeServerURL("");


            // Asset保存フォルダ名
            CustomPreference.SetAssetBundleFolderName("AssetBundles/");

            // Sound保存フォルダ名
            CustomPreference.SetSoundFolderName("Sound/");

            // Movie保存フォルダ名
            CustomPreference.SetMovieFolderName("Movie/");

            // 初期値のロケールを設定する
            CustomPreference.SetLocale(SystemDefine._localePref);

            // フレームレート設定
            var fps = (PlayerPrefs.GetInt("FRAMERATE", 0) == 0) ? 60 : 30;
            // A saved FRAMERATE of 0, or no saved value, gives 60 fps; any other stored value
            // gives 30.
            Toolbox.QualityManager.SetFrameRate(fps);
            
            // アプリケーションのアップデート状態の設定
            Toolbox.DeviceManager.SetVersionName();

            // シェーダー用マテリアルを解放しない
            Toolbox.AssetManager.AddNoUnloadAssetGroupName("card_shader_common");
            Toolbox.AssetManager.AddNoUnloadAssetGroupName("card_foil");
            Toolbox.AssetManager.AddNoUnloadAssetGroupName("effect_md_eff");

            // 言語設定
            var textLang = SystemDefine._languagePref;
            // The voice language comes from the saved sound setting and falls back to the default
            // voice for the text language.
            var voice = Toolbox.SavedataManager.GetString("LANG_SOUND_SETTING", SwitchLanguage.GetDefaultVoiceLanguage(textLang));
            // Collects the names of categories flagged for the chosen mode, joined by commas;
            // flagged categories a and b give "a,b".
            var categoryStr = "";
            // "Eng" selects pre-installed mode with prein_download categories, "Jpn" selects
            // all-download mode with pure_download categories, and any other key selects hybrid
            // mode with hybrid_download categories.
            if (textLang == "Eng")
            {
                AssetManager.s_DriveDataMode = AssetManager._tag_datamode.DATAMODE_PREIN;
                for (int i = 0; i < AssetBundleEditorTag.categoryNameList.Length; i++)
                {
                    if(AssetBundleEditorTag.categoryNameList[i].prein_download)
                    {
                        if(categoryStr != "")
                        {
                            categoryStr += ",";
                        }
                        categoryStr += AssetBundleEditorTag.categoryNameList[i].name;
                    }
                }
                // Only in the "Eng" branch does a voice language that differs from the text
                // language set the persist-sound flag; the other branches leave it untouched.
                if(textLang != voice)
                {
                    Toolbox.AssetManager._isUsePersistSound_PreIncircumstance = true;
                }
            }
            else if (textLang == "Jpn")
            {
                AssetManager.s_DriveDataMode = AssetManager._tag_datamode.DATAMODE_ALLDL;
                for (int i = 0; i < AssetBundleEditorTag.categoryNameList.Length; i++)
                {
                    if (AssetBundleEditorTag.categoryNameList[i].pure_download)
                    {
                        if (categoryStr != "")
                        {
                            categoryStr += ",";
                        }
                        categoryStr += AssetBundleEditorTag.categoryNameList[i].name;
                    }
                }
            }
            else
            {
                AssetManager.s_DriveDataMode = AssetManager._tag_datamode.DATAMODE_HYBRID;
                for (int i = 0; i < AssetBundleEditorTag.categoryNameList.Length; i++)
                {
                    if(AssetBundleEditorTag.categoryNameList[i].hybrid_download)
                    {
                        if(categoryStr != "")
                        {
                            categoryStr += ",";
                        }
                        categoryStr += AssetBundleEditorTag.categoryNameList[i].name;
                    }
                }
            }
            // If no category is flagged, splitting the empty string yields one empty entry rather
            // than an empty array.
            string[] categorys = categoryStr.Split(',');
            Toolbox.AssetManager.SetCategoryList(categorys);
            Toolbox.AssetManager.createSavePath();
            Toolbox.AssetManager.createPackagePath();

            Toolbox.NetworkManager.NetworkUI = NetworkUI.GetInstance();
            SoftwareReset.setAction();

            // Marked complete before the final language calls and certification, so those run with
            // the preference already flagged as complete.
            CustomPreference.isPreferenceComplete = true;
            CustomPreference.SetTextLanguage(textLang);
            CustomPreference.SetSoundLanguage(voice);
            Toolbox.NetworkManager.Certification();

            StartTitleCheckTask();

            // The font change runs as a coroutine on this object and is not awaited, so this
            // method returns before it finishes.
            StartCoroutine(FontChanger.FontChange());
        }

        private void StartTitleCheckTask()
        {
        }

        /// <summary>
        /// Entry point of the second phase: it caches the network manager and then starts the
        /// BGM-then-assets download chain.
        /// </summary>
        public void InitGameSetting()
        {
            SetNetworkManager();
            WaitSetUp();
        }

        private void InitGameManger()
        {
            // CreateIns has to come before every GetIns call; sound cue info is set before sound
            // effects are assigned and the BGM list is created.
            GameMgr.CreateIns();
            GameMgr.GetIns().CreateMgrIns(this.gameObject);
            GameMgr.GetIns().GetSoundMgr().SetCueInfo();
            GameMgr.GetIns().GetSoundMgr().AssignSe();
            GameMgr.GetIns().GetSoundMgr().CreateBGMList();
            
            // 二维码模块初始化
            Zenvalor.QRCodeMgr.Init(this);
        }

        private void WaitSetUp()
        {
            StartDownLoad();
        }

        /// <summary>
        /// Asset loading starts only from the BGM load callback, so BuildFirstScene and
        /// LoadComplete run only if that callback fires.
        /// </summary>
        private void StartDownLoad()
        {
            // ホーム画面のBGMを読み込む
            GameMgr.GetIns().GetSoundMgr().LoadBGM(Bgm.BGM_TYPE.HOME, () =>
            {
                StartCoroutine(LoadAssetBundles());
            });
        }

        /// <summary>
        /// Closes any open dialog without a selection, then shows a single-button dialog built from
        /// system text whose return message goes to the UI manager's CommonResetGame handler.
        /// </summary>
        void errorCallBack()
        {
            UIManager.GetInstance().isErrorProc = false;
            string titleText = Data.SystemText.Get("System_0020");
            if (UIManager.GetInstance().NowOpenDialog != null)
            {
                UIManager.GetInstance().NowOpenDialog.CloseWithoutSelect();
            }
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(true);
            dialog.SetFadeButtonEnabled(false);
            dialog.SetTitleLabel(titleText);
            string mainText = Data.SystemText.Get("System_0021");
            dialog.SetText(mainText, false);
            dialog.SetReturnMsg(UIManager.GetInstance().gameObject, "CommonResetGame");
            dialog.SetButtonLayout(DialogBase.ButtonLayout.GrayBtn);
            dialog.SetButtonText(Data.SystemText.Get("System_0006"), null, null, null);
            UIManager.GetInstance().isRetryProc = false;
            while(!UIManager.GetInstance().isErrorProc)
            {
                return;
            }
            if (UIManager.GetInstance().isRetryProc)
            {
                return;
            }
            SoftwareReset.exec();
        }

        private NetworkManager networkManager;

        /// <summary>
        /// Fills the reference only once; later calls keep the first network manager.
        /// </summary>
        void SetNetworkManager()
        {
            if (networkManager == null)
            {
                networkManager = Toolbox.NetworkManager;
            }
        }


        /// <summary>
        /// Rebuilds both recommend caches from scratch on every call. It then loads local emblem,
        /// degree, country and honour textures, and loads owned cards and recommended decks into
        /// the data manager before calling LoadComplete.
        /// </summary>
        public void BuildFirstScene()
        {
            this.m_RecommendCacheDeckList = new Dictionary<int, IList<int>>();
            this.m_RecommendClassList = new List<int>();

            // ローカルにあるエンブレムをTextureName後取得して作成
            PlayerStaticData.LoadUserEmblemTexture();
            // ローカルにある学位アイコンをTextureName後取得して作成
            PlayerStaticData.LoadUserDegreeTexture();
            // ローカルにあるUserCountryアイコンをTextureName後取得して作成
            PlayerStaticData.LoadUserCountryTexture();
            //ローカルにある玩家头像框资源加载
            Data.Master.NtHonourMgr.LoadPlayerHonourTexRes();
            // Keyed by card ID, and only the first entry's number is kept for a repeated ID;
            // entries (100, 3) and (100, 1) give {100: 3}.
            var cardIdNumberDic = new Dictionary<int, int>();
            // ユーザーの所持情報のカードID情報をデータマネージャに格納
            foreach (var userCard in Data.Load.data.UserCardList)
            {
                if (!cardIdNumberDic.ContainsKey(userCard.card_id))
                {
                    cardIdNumberDic.Add(userCard.card_id, userCard.number);
                }
            }
            GameMgr.GetIns().GetDataMgr().SetUserOwnCardData(cardIdNumberDic);

            var deckCardIdList = new List<int>();
            // Dictionary登録の開始前にClear処理を行う。
            GameMgr.GetIns().GetDataMgr().m_RecommendDeckDataDict.Clear();
            // サーバーから送られて来るレコメンドデッキ情報をデータマネージャに格納
            // クラス配布情報用に送られて来たレコメンドデッキIDをコール回数数える配列変数に保存
            foreach (zenvalor.NtRecommendDeck recommendDeck in Data.Load.data.recommend_deck_list)
            {
                // Dictionary.Add throws on an existing key, which is why the dictionary is cleared
                // first; deck_no values must also be unique within one server list.
                var deckId = recommendDeck.deck_no;
                // Receives every deck_no in server order, duplicates included.
                this.m_RecommendClassList.Add(deckId);

                // Every recommended deck is built with Format.Max and the RecommendDeck attribute,
                // and is marked as not under maintenance.
                var deckData = new DeckData(Format.Max, DeckAttributeType.RecommendDeck);
                deckData.SetDeckID(deckId);
                deckData.SetDeckSleeveID(recommendDeck.sleeve_id);
                deckData.SetDeckName(recommendDeck.deck_name);
                deckData.SetDeckIsComplete(recommendDeck.is_complete_deck);
                deckData.IsMaintenanceDeck = false;
                deckData.SetDeckClassID(recommendDeck.class_chara_id);
                deckData.SetDeckRecommend(recommendDeck.is_available_deck);
                deckData.SetSkinId(recommendDeck.leader_skin_id);
                
                GameMgr.GetIns().GetDataMgr().m_RecommendDeckDataDict.Add(deckId, deckData);

                deckCardIdList = new List<int>();
                // A deck with no card IDs is cached as null instead of an empty list.
                if( recommendDeck.card_id_array.Length == 0 )
                {
                    deckCardIdList = null;
                }
                else
                {
                    for (int i = 0; i < recommendDeck.card_id_array.Length; i++)
                    {
                        deckCardIdList.Add(recommendDeck.card_id_array[i]);
                    }
                }

                // Only the first deck with a given ID enters the cache; later duplicates are
                // skipped here.
                if (!m_RecommendCacheDeckList.ContainsKey(deckId))
                {
                    this.m_RecommendCacheDeckList.Add(deckId, deckCardIdList);
                }

                // The deck data always receives the card array as a list, even when it is empty,
                // independent of the cache entry.
                deckData.SetCardIdList(recommendDeck.card_id_array.ToList(), false);
            }
            LoadComplete();
        }

        /// <summary>
        /// Hands the recommend cache to the data manager, then chooses the starting character and
        /// deck. If the tutorial step is not END, a fixed character ID is set and loading is marked
        /// done without any server call. Otherwise a deck info request for all formats runs on the
        /// UI manager's coroutine, and the done flag is set only inside its callback.
        /// </summary>
        private void LoadComplete()
        {
            DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
            // クラス選択後のデッキ構成画面用に送られて来たレコメンドデッキIDをコール回数数える配列変数に保存
            GameMgr.GetIns().GetDataMgr().SetRecommendCachedDeckList(this.m_RecommendCacheDeckList);

            if (Data.Load.data._userTutorial.tutorial_step != (int)TutorialStartState.END)
            {
                dataMgr.SetPlayerCharaId(500008);
                Global.IS_LOAD_ALLDONE = true;
                return;
            }

            var task = new DeckInfoTask();
            task.SetParameter(Format.All);
            UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(task, (result) =>
            {
                var isDeckSet = false;
                var deckData = task.DisplayDeckListParamData;
                // The first custom deck that has cards sets the character from its skin and
                // becomes the current deck; the remaining decks are ignored.
                var customDeckList = deckData.GetDeckListByAttribute(DeckAttributeType.CustomDeck,Format.All);
                foreach (var deck in customDeckList)
                {
                    if (deck.IsNoCard() == false)
                    {
                        dataMgr.SetPlayerCharaIdBySkinId(deck.GetSkinId(false));
                        dataMgr.SetCurrentDeckData(deck.GetCardIdList());
                        isDeckSet = true;
                        break;
                    }
                }
                if (isDeckSet == false)
                {
                    // Used only when no custom deck has cards; First() throws if the default deck
                    // list is empty.
                    var defaultDeckList = deckData.GetDeckListByAttribute(DeckAttributeType.DefaultDeck,Format.All);
                    var defaultDeck = defaultDeckList.First();
                    dataMgr.SetPlayerCharaIdByClassId(defaultDeck.GetDeckClassID(), true);
                    dataMgr.SetCurrentDeckData(defaultDeck.GetCardIdList());
                }

                // アセットバンドル読み込み終了後に実行したいソース
                GameMgr.GetIns().GetDataMgr().PrintAIDataLibraryOnlyDebug();
                GameMgr.GetIns().BuildDeckData();
                // Set after BuildDeckData, so code waiting on the flag finds deck data already
                // built.
                Global.IS_LOAD_ALLDONE = true;
            }));
        }

        /// <summary>
        /// GameMgr.Init runs before the resident cards load, and BuildFirstScene runs only after
        /// that load coroutine completes.
        /// </summary>
        private IEnumerator LoadAssetBundles()
        {
            GameMgr.GetIns().Init();

            yield return StartCoroutine(UIManager.GetInstance().CardLoadResident());

            BuildFirstScene();
        }


        private void OnUpdateDeckRequestFinished(NetworkTask.ResultCode error)
        {
            LoadComplete();
        }

        /// <summary>
        /// Does nothing until Start has created GameMgr; after that, GameMgr is updated once per
        /// frame.
        /// </summary>
        private void Update()
        {
            if (GameMgr.GetIns() == null)
            {
                return;
            }

            GameMgr.GetIns().Update();
        }

        /// <summary>
        /// Saves a language only when none is stored. A supported system language writes the text,
        /// font and sound keys, reapplies both preferences, rebuilds system text and recreates
        /// resource paths.
        /// </summary>
        private void SetLanguageData()
        {
            string langKey = Toolbox.SavedataManager.GetString("LANG_SETTING", "");

            //既に言語設定済み
            if (!string.IsNullOrEmpty(langKey))
            {
                return;
            }
            
            var lang = Global.GetSystemLanguage();
            if (Global.IsSupportedSystemLanguage(lang))
            {
                langKey = Global.GetLanguageType(lang);
                Toolbox.SavedataManager.SetString("LANG_SETTING", langKey);
                Toolbox.SavedataManager.SetString("LANG_FONT", Global.GetFontLangType(langKey));
                Toolbox.SavedataManager.SetString("LANG_SOUND_SETTING", SwitchLanguage.GetDefaultVoiceLanguage(langKey));
                CustomPreference.SetTextLanguage(Toolbox.SavedataManager.GetString("LANG_SETTING", ""));
                CustomPreference.SetSoundLanguage(Toolbox.SavedataManager.GetString("LANG_SOUND_SETTING", ""));
                Data.SystemText = new SystemText();
                Data.SystemText.Initialize();
                CustomPreference.createResourcePath();
            }
            // Reached with an empty key when the system language is unsupported or maps to an
            // empty key; the text language then uses the default preference, while the font key
            // always comes from the Chs type.
            if (string.IsNullOrEmpty(langKey))
            {
                Toolbox.SavedataManager.SetString("LANG_SETTING", SystemDefine._languagePref);
                Toolbox.SavedataManager.SetString("LANG_FONT", Global.GetFontLangType(Global.LANG_TYPE.Chs.ToString()));
                Toolbox.SavedataManager.SetString("LANG_SOUND_SETTING", SwitchLanguage.GetDefaultVoiceLanguage(SystemDefine._languagePref));
                CustomPreference.SetTextLanguage(Toolbox.SavedataManager.GetString("LANG_SETTING", ""));
                CustomPreference.SetSoundLanguage(Toolbox.SavedataManager.GetString("LANG_SOUND_SETTING", ""));
            }
        }
    }
}
