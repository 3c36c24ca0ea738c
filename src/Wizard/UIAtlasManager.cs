/*
 * Keeps the UIAtlas objects that UI sprites need for each view scene. GetLoadTargetSet maps a
 * scene to a set of bundle names, and GetAtlasPath turns each name into either a bundle file name
 * or an in-bundle prefab path. LoadCurrentScene loads the current scene's bundles as one
 * asynchronous group, collects their atlases into _atlasList and records the names in
 * _loadedAtlasHash. RemoveSceneAtlas and OnDestroyView later release bundles using that record.
 * AttachAtlas gives atlas-less sprites an atlas from GetAtlasList, the resident list united with
 * the scene list, so it only sees scene atlases once the LoadCurrentScene callback has run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using static Cute.Toolbox;
using WWUtil;

namespace Wizard
{
    public class UIAtlasManager
    {
        /// <summary>
        /// Atlases of the scene last loaded. LoadCurrentScene clears and refills this list;
        /// RemoveSceneAtlas does not touch it.
        /// </summary>
        private List<UIAtlas> _atlasList = new List<UIAtlas>();

        /// <summary>
        /// 常駐のアトラス
        /// </summary>
        private List<UIAtlas> _residentAtlasList = new List<UIAtlas>();

        /// <summary>
        /// Bundle names recorded by every completed LoadCurrentScene since the last removal.
        /// RemoveSceneAtlas subtracts a scene's set from a copy of it to decide what to release.
        /// </summary>
        private HashSet<AssetBundleNames> _loadedAtlasHash = new HashSet<AssetBundleNames>();

        /// <summary>
        /// Bundle file names for the group load, for example "ui_battle.unity3d". The list is
        /// reused and cleared on each load.
        /// </summary>
        private List<string> _loadPath;
        /// <summary>
        /// Set when the group load callback runs. In this class only setAssetBundleEnd sets it back
        /// to false.
        /// </summary>
        private bool _isLoadFinish;


        /// <summary>
        /// チュートリアル中かどうか判定
        /// </summary>
        private bool IsTutorialFinish()
        {
            // True only when load data exists and its tutorial step is not 100. With no load data
            // the result is false.
            if (Data.Load?.data != null
                && Data.Load.data._userTutorial.tutorial_step != 100)
            {
                return true;
            }
            else
            {
                return false;
            }

        }


        /// <summary>
        /// 現在遷移しているシーンのデータを読み込む
        /// </summary>
        /// <param name="callback">終了時起動するコールバック</param>
        public void LoadCurrentScene(Action callback = null)
        {
            // Once a load has finished, a call that passes a callback runs it at once and loads
            // nothing. A call with a null callback goes on and reloads.
            if (_isLoadFinish && callback != null)
            {
                callback.Invoke();
                return;
            }

            // The first call creates both lists. Later calls empty them, so atlases of the
            // previous scene leave _atlasList while resident atlases stay.
            if (_loadPath == null)
            {
                _loadPath = new List<string>();
                _atlasList = new List<UIAtlas>();
            }
            else
            {
                _loadPath.Clear();
                _atlasList.Clear();
            }

            var assetBundleNameSet = GetLoadTargetSet(UIManager.GetInstance().GetCurrentScene());
            // When the check above is true, AreaSelect and Battle are loaded in every scene on top
            // of the scene's own set.
            if (IsTutorialFinish())
            {
                assetBundleNameSet.Add(AssetBundleNames.AreaSelect);
                assetBundleNameSet.Add(AssetBundleNames.Battle);
            }

            // The paths for the group load must be the bundle file names, which is why
            // GetAtlasPath is called here without isload.
            UpdateAssetPathFromAssetBundleNames(assetBundleNameSet);

            // The coroutine runs on the UIManager instance, and the lambda below runs only after
            // the whole group has loaded.
            UIManager.GetInstance().StartCoroutine(ResourcesManager.LoadAssetGroupAsync(_loadPath, () =>
            {
                foreach (var name in assetBundleNameSet)
                {
                    // Prefabs are read by their in-bundle path. Null as the name takes the
                    // enum-name branch, so Battle gives
                    // "Ui/TextureAtlas/BattleTextureAtlas/Battle".
                    var asset = ResourcesManager.LoadObject<GameObject>(GetAtlasPath(name, null, true), true, false);
                    AddAssetObjList(asset);
                }

                // The flag is set before the names are recorded and before the callback runs, so
                // the callback already sees the load as finished.
                _isLoadFinish = true;

                foreach (var name in assetBundleNameSet)
                {
                    // The set ignores names that are already present, so loading a scene whose
                    // bundles overlap the previous one keeps one entry per name.
                    _loadedAtlasHash.Add(name);
                }

                callback?.Invoke();
            }, true));
        }

        /// <summary>
        /// 画面遷移時に、遷移先に必要なアトラスを除去
        /// </summary>
        /// <param name="inLeaveScene">遷移元画面</param>
        public void RemoveSceneAtlas(UIManager.ViewScene inLeaveScene)
        {
            // What stays is the set of the scene passed in; everything else that was loaded is
            // removed. Example: loaded {MypageComon, NtCardEdit, NtCommon, AreaSelect, Battle} and
            // the scene MyPage, whose set is {MypageComon, NtCardEdit, NtCommon}, removes
            // AreaSelect and Battle.
            var assetBundleNameSetForInLeaveScene = GetLoadTargetSet(inLeaveScene);

            // The subtraction works on a copy, so _loadedAtlasHash changes only in the loop at the
            // end.
            var removeBundleNames = new HashSet<AssetBundleNames>(_loadedAtlasHash);
            removeBundleNames.ExceptWith(assetBundleNameSetForInLeaveScene);

            List<string> removePathList = new List<string>(removeBundleNames.ToList().Count);

            foreach (var name in removeBundleNames)
            {
                // Removal uses bundle file names, the same form that LoadCurrentScene loaded with,
                // for example "ui_areaselect.unity3d".
                removePathList.Add(GetAtlasPath(name));
            }

            // When nothing is left to remove, the removal call is skipped.
            if (removePathList.Count != 0)
            {
                ResourcesManager.RemoveAssetGroup(removePathList);
            }

            foreach (var loop_name in removeBundleNames)
            {
                // Forgetting the name lets a later LoadCurrentScene record it again. UIAtlas
                // references already held in _atlasList are not dropped here.
                _loadedAtlasHash.RemoveWhere((x) =>
                {
                    if (x == loop_name)
                    {
                        return true;
                    }

                    return false;
                });
            }
        }

        /// <summary>
        /// With isload false, the result is a bundle file name such as "ui_arena.unity3d". With
        /// isload true, it is the prefab path inside the bundle,
        /// "Ui/TextureAtlas/&lt;folder&gt;/&lt;name&gt;". An empty or null singlebundlename means
        /// the enum text is used as the name.
        /// </summary>
        public string GetAtlasPath(AssetBundleNames assetname, string singlebundlename = "", bool isload = false)
        {
            string pass = string.Empty;

            if (isload)
            {
                //Ui/TextureAtlas　これが出現するのはUIAtalasのloadのみ（確認済み）
                if (string.IsNullOrEmpty(singlebundlename))
                {
                    // An enum value with no case here, such as Max, leaves the result as an empty
                    // string.
                    switch (assetname)
                    {
                        case AssetBundleNames.MypageComon:
                            pass = "Ui/TextureAtlas/MyPageSubTextureAtlas/" + assetname.ToString();
                            break;
                        case AssetBundleNames.Battle:
                            pass = "Ui/TextureAtlas/BattleTextureAtlas/" + assetname.ToString();
                            break;
                        case AssetBundleNames.BattleLang:
                            pass = "Uilang/TextureAtlas/BattleLangTextureAtlas/" + assetname.ToString();
                            break;
                        case AssetBundleNames.RoomMatch:
                            pass = "Ui/TextureAtlas/RoomMatchAtlas/" + assetname.ToString();
                            break;
                        case AssetBundleNames.AreaSelect:
                            pass = "Ui/TextureAtlas/AreaSelectTextureAtlas/" + assetname.ToString();
                            break;
                        case AssetBundleNames.DeckEdit:
                            pass = "Ui/TextureAtlas/DeckEditTextureAtlas/" + assetname.ToString();
                            break;
                        case AssetBundleNames.Arena:
                            pass = "Ui/TextureAtlas/ArenaTextureAtlas/" + assetname.ToString();
                            break;
                        case AssetBundleNames.Gacha:
                            pass = "Ui/TextureAtlas/GachaTextureAtlas/" + assetname.ToString();
                            break;
                        case AssetBundleNames.Profile:
                            pass = "Ui/TextureAtlas/Profile/" + assetname.ToString();
                            break;
                        case AssetBundleNames.Ranking:
                            pass = "Ui/TextureAtlas/Ranking/" + assetname.ToString();
                            break;
                        case AssetBundleNames.Friend:
                            pass = "Ui/TextureAtlas/Friend/" + assetname.ToString();
                            break;
                        case AssetBundleNames.CardFrame:
                            pass = "Ui/TextureAtlas/CardFrame/" + assetname.ToString();
                            break;
                        case AssetBundleNames.CardFramePhantom:
                            pass = "Ui/TextureAtlas/CardFramePhantom/" + assetname.ToString();
                            break;
                        case AssetBundleNames.Tournament:
                            pass = "Ui/TextureAtlas/Tournament/" + assetname.ToString();
                            break;
                        case AssetBundleNames.NtCardEdit:
                            pass = "Ui/TextureAtlas/NtCardEdit/" + assetname.ToString();
                            break;
                        case AssetBundleNames.NtShare:
                            pass = "Ui/TextureAtlas/NtShare/" + assetname.ToString();
                            break;
                        case AssetBundleNames.OfflineCompetition:
                            pass = "Ui/TextureAtlas/OfflineCompetition/" + assetname.ToString();
                            break;
                        case AssetBundleNames.NtProfile:
                            pass = "Ui/TextureAtlas/NtProfile/" + assetname.ToString();
                            break;
                        case AssetBundleNames.NtActivityPanel:
                            pass = "Ui/TextureAtlas/NtActivity/" + assetname.ToString();
                            break;
                        case AssetBundleNames.NtCommon:
                            pass = "Ui/TextureAtlas/NtCommon/" + assetname.ToString();
                            break;
                        case AssetBundleNames.NtBackFlow:
                            pass = "Ui/TextureAtlas/NtBackFlow/" + assetname.ToString();
                            break;
                    }
                }
                else
                {
                    // With a custom name, the last segment is that name, except for NtCardEdit and
                    // NtShare, which still end in the enum text. DeckEdit, CardFrame and
                    // CardFramePhantom have no case in this branch and give an empty string.
                    switch (assetname)
                    {
                        case AssetBundleNames.MypageComon:
                            pass = "Ui/TextureAtlas/MyPageSubTextureAtlas/" + singlebundlename.ToString();
                            break;
                        case AssetBundleNames.Battle:
                            pass = "Ui/TextureAtlas/BattleTextureAtlas/" + singlebundlename.ToString();
                            break;
                        case AssetBundleNames.BattleLang:
                            pass = "Uilang/TextureAtlas/BattleLangTextureAtlas/" + singlebundlename.ToString();
                            break;
                        case AssetBundleNames.RoomMatch:
                            pass = "Ui/TextureAtlas/RoomMatchAtlas/" + singlebundlename.ToString();
                            break;
                        case AssetBundleNames.AreaSelect:
                            pass = "Ui/TextureAtlas/AreaSelectTextureAtlas/" + singlebundlename.ToString();
                            break;
                        case AssetBundleNames.Arena:
                            pass = "Ui/TextureAtlas/ArenaTextureAtlas/" + singlebundlename.ToString();
                            break;
                        case AssetBundleNames.Gacha:
                            pass = "Ui/TextureAtlas/GachaTextureAtlas/" + singlebundlename.ToString();
                            break;
                        case AssetBundleNames.Profile:
                            pass = "Ui/TextureAtlas/Profile/" + singlebundlename.ToString();
                            break;
                        case AssetBundleNames.Ranking:
                            pass = "Ui/TextureAtlas/Ranking/" + singlebundlename.ToString();
                            break;
                        case AssetBundleNames.Friend:
                            pass = "Ui/TextureAtlas/Friend/" + singlebundlename.ToString();
                            break;
                        case AssetBundleNames.Tournament:
                            pass = "Ui/TextureAtlas/Tournament/" + singlebundlename.ToString();
                            break;
                        case AssetBundleNames.NtCardEdit:
                            pass = "Ui/TextureAtlas/NtCardEdit/" + assetname.ToString();
                            break;
                        case AssetBundleNames.NtShare:
                            pass = "Ui/TextureAtlas/NtShare/" + assetname.ToString();
                            break;
                        case AssetBundleNames.OfflineCompetition:
                            pass = "Ui/TextureAtlas/OfflineCompetition/" + singlebundlename.ToString();
                            break;
                        case AssetBundleNames.NtProfile:
                            pass = "Ui/TextureAtlas/NtProfile/" + singlebundlename.ToString();
                            break;
                        case AssetBundleNames.NtActivityPanel:
                            pass = "Ui/TextureAtlas/NtActivity/" + singlebundlename.ToString();
                            break;
                        case AssetBundleNames.NtCommon:
                            pass = "Ui/TextureAtlas/NtCommon/" + singlebundlename.ToString();
                            break;
                        case AssetBundleNames.NtBackFlow:
                            pass = "Ui/TextureAtlas/NtBackFlow/" + singlebundlename.ToString();
                            break;
                    }
                }

                return pass;
            }

            // File names are the prefix plus the lowercased name plus ".unity3d". Battle gives
            // "ui_battle.unity3d" and BattleLang gives "uilang_battlelang.unity3d".
            string tiel = "ui_";
            string p = "";

            if (string.IsNullOrEmpty(singlebundlename))
            {
                if (assetname == AssetBundleNames.BattleLang)
                    tiel = "uilang_";

                p = assetname.ToString().ToLower();
            }
            else
            {
                // For a custom name, the "uilang_" prefix is chosen when the lowercased name
                // contains "battlelang". A name "XBattleLang" therefore gives
                // "uilang_xbattlelang.unity3d".
                if (singlebundlename.ToString().ToLower().Contains("battlelang"))
                    tiel = "uilang_";

                p = singlebundlename.ToString().ToLower();
            }

            pass = (tiel + p + ".unity3d");
            return pass;
        }


        /// <summary>
        /// 常駐アトラスに指定アトラスを追加
        /// </summary>
        public void AddResidentAtlas(AssetBundleNames atlasName)
        {
            // The prefab is read by its in-bundle path and its UIAtlas is kept. The name is not
            // recorded in _loadedAtlasHash, and nothing here checks for a duplicate.
            string path = GetAtlasPath(atlasName, isload: true);
            var asset = ResourcesManager.LoadObject<GameObject>(path, true, false);
            var uiAtlas = asset.GetComponent<UIAtlas>();
            _residentAtlasList.Add(uiAtlas);
        }

        /// <summary>
        /// 常駐アトラスから指定アトラスを削除
        /// </summary>
        public void RemoveResidentAtlas(AssetBundleNames atlasName)
        {
            var name = atlasName.ToString();
            // A match is an atlas whose object name equals the enum text, such as "Battle". Only
            // the first match is removed.
            int findIndex = _residentAtlasList.FindIndex(atlas => atlas.name == name);
            if (findIndex < 0)
            {
                Debug.LogError("not found in resident atlas list : " + name);
                return;
            }

            _residentAtlasList.RemoveAt(findIndex);
        }


        /// <summary>
        /// 指定したシーンにどのバンドルを読み込めばいいか取得
        /// </summary>
        private HashSet<AssetBundleNames> GetLoadTargetSet(UIManager.ViewScene scene)
        {
            // Scenes with no case get only NtCommon. Title and Splash get an empty set. Example:
            // Battle gives {Battle, BattleLang, Arena, NtCardEdit, NtCommon}.
            HashSet<AssetBundleNames> assetBundleNameSet = new HashSet<AssetBundleNames>();
            switch (scene)
            {
                case UIManager.ViewScene.MyPage:
                    assetBundleNameSet.Add(AssetBundleNames.MypageComon);
                    assetBundleNameSet.Add(AssetBundleNames.NtCardEdit);
                    break;
                case UIManager.ViewScene.Battle:
                case UIManager.ViewScene.RankMatch:
                    assetBundleNameSet.Add(AssetBundleNames.Battle);
                    assetBundleNameSet.Add(AssetBundleNames.BattleLang);
                    assetBundleNameSet.Add(AssetBundleNames.Arena);
                    assetBundleNameSet.Add(AssetBundleNames.NtCardEdit);
                    break;
                case UIManager.ViewScene.Room:
                    assetBundleNameSet.Add(AssetBundleNames.RoomMatch);
                    assetBundleNameSet.Add(AssetBundleNames.NtCardEdit);
                    break;
                case UIManager.ViewScene.StorySelectPage:
                case UIManager.ViewScene.AreaSelect:
                    assetBundleNameSet.Add(AssetBundleNames.AreaSelect);
                    assetBundleNameSet.Add(AssetBundleNames.NtCardEdit);
                    break;
                case UIManager.ViewScene.DeckCardEdit:
                case UIManager.ViewScene.CardAllList:
                case UIManager.ViewScene.CardDestruct:
                case UIManager.ViewScene.SealedDeckEdit:
                    assetBundleNameSet.Add(AssetBundleNames.DeckEdit);
                    assetBundleNameSet.Add(AssetBundleNames.NtCardEdit);
                    break;
                case UIManager.ViewScene.TwoPick:
                case UIManager.ViewScene.Sealed:
                case UIManager.ViewScene.Colosseum:
                    assetBundleNameSet.Add(AssetBundleNames.Arena);
                    assetBundleNameSet.Add(AssetBundleNames.NtCardEdit);
                    break;
                case UIManager.ViewScene.Gacha:
                    assetBundleNameSet.Add(AssetBundleNames.DeckEdit);
                    assetBundleNameSet.Add(AssetBundleNames.Gacha);
                    break;
                case UIManager.ViewScene.SealedCardPackOpen:
                case UIManager.ViewScene.BuildDeckPurchasePage:
                case UIManager.ViewScene.CardSleevePurchasePage:
                case UIManager.ViewScene.ClassSkinPurchasePage:
                    assetBundleNameSet.Add(AssetBundleNames.Gacha);
                    assetBundleNameSet.Add(AssetBundleNames.NtCardEdit);
                    break;
                case UIManager.ViewScene.Profile:
                    assetBundleNameSet.Add(AssetBundleNames.NtProfile);
                    assetBundleNameSet.Add(AssetBundleNames.Profile);
                    break;
                case UIManager.ViewScene.Ranking:
                    assetBundleNameSet.Add(AssetBundleNames.Ranking);
                    assetBundleNameSet.Add(AssetBundleNames.NtShare);
                    break;
                case UIManager.ViewScene.Gathering:
                    assetBundleNameSet.Add(AssetBundleNames.Friend);
                    assetBundleNameSet.Add(AssetBundleNames.Ranking);
                    assetBundleNameSet.Add(AssetBundleNames.Tournament);
                    break;
                case UIManager.ViewScene.Guild:
                case UIManager.ViewScene.Friend:
                    assetBundleNameSet.Add(AssetBundleNames.Friend);
                    assetBundleNameSet.Add(AssetBundleNames.Ranking);
                    assetBundleNameSet.Add(AssetBundleNames.NtCardEdit);
                    break;
                case UIManager.ViewScene.LotteryPage:
                    assetBundleNameSet.Add(AssetBundleNames.Arena);
                    break;
                case UIManager.ViewScene.QuestSelectionPage:
                    assetBundleNameSet.Add(AssetBundleNames.NtCardEdit);
                    break;
                case UIManager.ViewScene.TradePage:
                    assetBundleNameSet.Add(AssetBundleNames.Gacha);
                    break;
                case UIManager.ViewScene.OCFastCompetitionRoom:
                case UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus:
                    assetBundleNameSet.Add(AssetBundleNames.OfflineCompetition);
                    assetBundleNameSet.Add(AssetBundleNames.Profile);
                    assetBundleNameSet.Add(AssetBundleNames.RoomMatch);
                    assetBundleNameSet.Add(AssetBundleNames.NtCardEdit);
                    break;
                case UIManager.ViewScene.OCFastCompetitionRoomHall:
                    assetBundleNameSet.Add(AssetBundleNames.OfflineCompetition);
                    break;
                case UIManager.ViewScene.OCFastCompetitionMatchDraw16:
                    assetBundleNameSet.Add(AssetBundleNames.OfflineCompetition);
                    break;
                case UIManager.ViewScene.OCFastCompetitionWatch:
                    assetBundleNameSet.Add(AssetBundleNames.OfflineCompetition);
                    assetBundleNameSet.Add(AssetBundleNames.NtCardEdit);
                    break;
                case UIManager.ViewScene.OCFastCompetitionCreate:
                    assetBundleNameSet.Add(AssetBundleNames.OfflineCompetition);
                    break;
                case UIManager.ViewScene.NtDeckCreatePage:
                    assetBundleNameSet.Add(AssetBundleNames.NtCardEdit);
                    break;
                case UIManager.ViewScene.NtDeckPage:
                    assetBundleNameSet.Add(AssetBundleNames.NtCardEdit);
                    break;
                case UIManager.ViewScene.NtShareEventPage:
                    assetBundleNameSet.Add(AssetBundleNames.NtShare);
                    break;
                case UIManager.ViewScene.NtActivityPanel:
                    assetBundleNameSet.Add(AssetBundleNames.NtActivityPanel);
                    break;
                case UIManager.ViewScene.NtActivityMatch:
                    assetBundleNameSet.Add(AssetBundleNames.NtShare);
                    break;
                case UIManager.ViewScene.NtBackFlowActivity:
                    assetBundleNameSet.Add(AssetBundleNames.NtBackFlow);
                    break;
                case UIManager.ViewScene.ContestQuizzes:
                    assetBundleNameSet.Add(AssetBundleNames.OfflineCompetition);
                    assetBundleNameSet.Add(AssetBundleNames.NtShare);
                    break;
                case UIManager.ViewScene.BGModify:
                    assetBundleNameSet.Add(AssetBundleNames.DeckEdit);
                    break;
            }

            // NtCommon is added for every scene except Title and Splash, whether or not the scene
            // has a case above.
            if (scene != UIManager.ViewScene.Title && scene != UIManager.ViewScene.Splash)
            {
                assetBundleNameSet.Add(AssetBundleNames.NtCommon);
            }

            return assetBundleNameSet;
        }


        private void UpdateAssetPathFromAssetBundleNames(HashSet<AssetBundleNames> assetBundleNameSet)
        {
            // This rebuilds _loadPath from scratch in the set's enumeration order, one bundle file
            // name per name.
            _loadPath.Clear();
            var list = assetBundleNameSet.GetEnumerator();
            while (list.MoveNext())
            {
                var current = list.Current;
                var message = GetAtlasPath(current);
                _loadPath.Add(message);

            }
        }

        /// <summary>
        /// アセットリストに追加
        /// </summary>
        private void AddAssetObjList(UnityEngine.Object listData)
        {
            // 型キャストに例外が発生することがあるので
            // 総称型制約を指定している関数を呼ぶと例外が発生するケースがある
            var data = listData;
            // The cast goes through object. A non-GameObject asset throws InvalidCastException and
            // a null asset throws on GetComponent; both are swallowed, so the loop in
            // LoadCurrentScene goes on with the next name. GameObjects without a UIAtlas are
            // skipped.
            try
            {
                GameObject go = (GameObject)(object)data;
                UIAtlas atlas = go.GetComponent<UIAtlas>();
                if (atlas != null)
                {
                    _atlasList.Add(atlas);
                }
            }
            catch
            {
                // ignored
            }
        }
        public List<UIAtlas> GetAtlasList()
        {
            // Resident atlases come first and scene atlases after them, and Union drops repeats.
            // AttachAtlas searches in this order, so a resident atlas wins when two atlases hold
            // the same sprite name. A new list is built on each call.
            return _residentAtlasList.Union(_atlasList).ToList();
        }


        #region デバッグ機能
        /// <summary>
        /// Debug accessors for the load flag. Setting it to false makes the next LoadCurrentScene
        /// call load again even when a callback is passed.
        /// </summary>
        public bool getAssetBundleEnd()
        {
            return _isLoadFinish;
        }
        public void setAssetBundleEnd(bool flag)
        {
            _isLoadFinish = flag;
        }
        #endregion

        /// <summary>
        /// 画面破棄時のアンロード
        /// </summary>
        public void OnDestroyView(UIManager.ViewScene scene)
        {
            // This unloads, through AssetManager, the bundles of the scene's set except NtCommon
            // and NtCardEdit. NtCommon is in every scene's set except Title and Splash, and
            // NtCardEdit is in many. _loadedAtlasHash and _atlasList are left as they are.
            var list = GetLoadTargetSet(scene);
            var en = list.GetEnumerator();
            while (en.MoveNext())
            {
                var cur = en.Current;
                if (cur == AssetBundleNames.NtCommon || cur == AssetBundleNames.NtCardEdit)
                {
                    continue;
                }
                var path = GetAtlasPath(cur);
                AssetManager.UnloadAsset(path);
            }
        }

        public void AttachAtlas(List<GameObject> obj_list, bool isTargetChildren = true)
        {
            // With no atlases loaded or resident, sprites are left untouched.
            List<UIAtlas> atlasList = GetAtlasList();
            if (atlasList == null || atlasList.Count <= 0)
            {
                return;
            }

            //UISprite を一瞬でも UIRoot以下の GameObject on にするとバグ起こる　atlasが残ってしまう
            List<UISprite> sprites = new List<UISprite>();
            for (int i = 0; i < obj_list.Count; ++i)
            {
                // With isTargetChildren true, sprites come from each object's children, inactive
                // ones included. With false, every active sprite in the scene is collected once
                // per list entry, so a sprite can appear several times. After the first match it
                // has an atlas and is skipped. An empty obj_list yields no sprites in either mode.
                UISprite[] tmp = (isTargetChildren) ? obj_list[i].GetComponentsInChildren<UISprite>(true) : GameObject.FindObjectsOfType<UISprite>();
                sprites.AddRange(tmp);
            }

            foreach (var sprite in sprites)
            {
                string spriteName = sprite.spriteName;
                // Sprites that already have an atlas, have no sprite name, or are named "collider"
                // are never changed.
                if (sprite.atlas != null || string.IsNullOrEmpty(spriteName) || spriteName == "collider")
                {
                    continue;
                }

                // The first atlas in GetAtlasList order whose sprite list holds the name is
                // assigned, and the search stops there. A name found in no atlas leaves the sprite
                // without an atlas.
                foreach (var atlas in atlasList)
                {
                    bool found = false;
                    foreach (var spriteData in atlas.spriteList)
                    {
                        if (spriteName != spriteData.name)
                        {
                            continue;
                        }

                        sprite.atlas = atlas;
                        found = true;
                        break;
                    }

                    if (found)
                    {
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// The enum text is used as path text: as-is for prefab paths and lowercased for bundle
        /// file names. Renaming a member therefore changes the paths it resolves to. Max has no
        /// case in the isload switches, so it gives an empty prefab path but still "ui_max.unity3d"
        /// as a file name.
        /// </summary>
        public enum AssetBundleNames
        {
            /// <summary>
            /// マイページ共通
            /// </summary>
            MypageComon,

            /// <summary>
            /// 対戦用
            /// </summary>
            Battle,

            /// <summary>
            /// 対戦言語切り替え用
            /// </summary>
            BattleLang,

            /// <summary>
            /// マッチングルーム用
            /// </summary>
            RoomMatch,

            /// <summary>
            /// エリア選択用
            /// </summary>
            AreaSelect,

            /// <summary>
            /// デッキ編集用
            /// </summary>
            DeckEdit,

            /// <summary>
            /// アリーナ用
            /// </summary>
            Arena,

            /// <summary>
            /// ガチャ用
            /// </summary>
            Gacha,

            /// <summary>
            /// プロフィール用
            /// </summary>
            Profile,

            /// <summary>
            /// ランキング用
            /// </summary>
            Ranking,

            /// <summary>
            /// 友達用
            /// </summary>
            Friend,

            /// <summary>
            /// カードフレーム用
            /// </summary>
            CardFrame,

            /// <summary>
            /// カードファントムフレーム用
            /// </summary>
            CardFramePhantom,

            /// <summary>
            /// グループバトル用
            /// </summary>
            Tournament,

            /// <summary>
            /// 新デッキ・カード関連用
            /// </summary>
            NtCardEdit,

            /// <summary>
            /// 新共有イベント関連用
            /// </summary>
            NtShare,

            /// <summary>
            /// オフラインコンペティション
            /// </summary>
            OfflineCompetition,

            /// <summary>
            /// 新プロフィールページ
            /// </summary>
            NtProfile,

            /// <summary>
            /// 新開催中イベント関連
            /// </summary>
            NtActivityPanel,

            /// <summary>
            /// 各モード共通
            /// </summary>
            NtCommon,

            /// <summary>
            /// 新バックフローイベント関連
            /// </summary>
            NtBackFlow,


            /// <summary>
            /// 終端コード
            /// </summary>
            Max
        }
    }
}
