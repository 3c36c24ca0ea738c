/*
 * Keeps a pool of pre-instantiated, inactive effect objects grouped by EffectType and hands them
 * out on request. InitTouchEffect and InitCommonEffect read JSON rows (TYPE, PATH and NUM, plus
 * SEPATH and SCALE_FOLLOW for common effects), create NUM copies per row under the effect
 * container, and wrap each copy in an Effect component stored in _effectList. Common effects load
 * their assets asynchronously, then get their materials and shaders reattached through
 * SetUIParticleShader, and only after that are the remaining copies cloned. The Start, Stop, Fade
 * and buff methods scan _effectList in order and take the first entry of the requested type whose
 * on/off state fits, while Update switches off finished entries so they become free again.
 * InitCommonEffect parents its objects under the container that InitTouchEffect creates, so
 * InitTouchEffect has to run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenvalor;


public class EffectMgr
{
    /// <summary>
    /// JSON TYPE strings are mapped to these members by exact, case-sensitive name through
    /// ToStrType, so renaming a member stops data that uses the old name from resolving; such rows
    /// silently become NONE.
    /// </summary>
    public enum EffectType
    {
        NONE = 0,

        CMN_INPUT_TOUCH_1 = 1,
        CMN_INPUT_TOUCH_2 = 2,
        CMN_INPUT_DRAG_1 = 3,
        CMN_CARD_MOVE_1 = 4,
        CMN_CARD_MOVE_2 = 5,
        CMN_CARD_DRAW_2 = 6,
        CMN_CARD_DRAW_4 = 7,
        CMN_CARD_RETURN_1 = 8,
        CMN_CARD_SET_1 = 9,
        CMN_CARD_SET_2 = 10,
        CMN_CARD_SET_3 = 11,
        CMN_CARD_SET_4 = 12,
        CMN_CARD_ACCELERATE_1 = 13,
        CMN_CARD_CRYSTALLIZE_1 = 14,
        CMN_CARD_RARE_1 = 15,
        CMN_CARD_ATTACK_1 = 16,
        CMN_CARD_LANDING_1 = 17,
        CMN_CARD_TARGET_1 = 18,
        CMN_CARD_TARGET_2 = 19,
        CMN_CARD_TARGET_3 = 20,
        CMN_CARD_SELECT_3 = 21,
        CMN_CARD_DAMAGE_1 = 22,
        CMN_CARD_DAMAGE_3 = 23,
        CMN_CARD_EVO_4 = 24,
        CMN_CLASS_APPEAR_1 = 25,
        CMN_CLASS_DESTROY_1 = 26,
        CMN_CLASS_DECKOUT_1 = 27,
        CMN_UI_COST_1 = 28,
        CMN_UI_COST_2 = 29,
        CMN_UI_COST_3 = 30,
        CMN_UI_COST_4 = 31,
        CMN_UI_EP_2 = 32,
        CMN_UI_EP_3 = 33,
        CMN_UI_EP_4 = 34,
        CMN_UI_EP_5 = 35,
        CMN_UI_EP_6 = 36,
        CMN_UI_TURN_1 = 37,
        CMN_UI_TURN_4 = 38,
        CMN_UI_TURN_5 = 39,
        CMN_UI_TURN_6 = 40,
        CMN_UI_YOURTURN_3 = 41,
        CMN_UI_TARGET_3 = 42,
        CMN_START_VS_1 = 43,
        CMN_START_CARD_1 = 44,
        CMN_FRAME_BTN_1 = 45,
        CMN_FRAME_BTN_2 = 46,
        CMN_RESULT_TITLE_1 = 47,
        CMN_RESULT_TITLE_2 = 48,
        CMN_RESULT_TITLE_3 = 49,
        CMN_RESULT_LVUP_1 = 50,
        CMN_RESULT_RANKUP_1 = 51,
        CMN_RESULT_RANKDOWN_1 = 52,
        CMN_RESULT_TIERUP_1 = 53,
        CMN_RESULT_MATCH_1 = 54,
        CMN_RESULT_FAILED_1 = 55,
        CMN_RESULT_ORB_1 = 56,
        CMN_RESULT_ORB_2 = 57,
        CMN_RESULT_GAUGE_1 = 58,
        CMN_RESULT_GAUGE_2 = 59,
        CMN_RESULT_BACK_1 = 60,
        CMN_RESULT_BACK_2 = 61,
        CMN_RESULT_BACK_3 = 62,
        CMN_FIELD_SET_1 = 63,
        CMN_FIELD_SET_2 = 64,
        CMN_FIELD_SET_3 = 65,
        CMN_FIELD_SET_4 = 66,
        CMN_FIELD_SET_5 = 67,
        CMN_FIELD_SET_6 = 68,
        CMN_FIELD_SET_7 = 69,
        CMN_FIELD_SET_8 = 70,
        CMN_FIELD_SET_9 = 71,
        CMN_FIELD_SET_10 = 72,
        CMN_FIELD_SET_20 = 73,
        CMN_FIELD_SET_21 = 74,
        CMN_FIELD_SET_22 = 75,
        CMN_FIELD_SET_23 = 76,
        CMN_FIELD_SET_30 = 77,
        CMN_FIELD_SET_31 = 78,
        CMN_FIELD_SET_32 = 79,
        CMN_FIELD_SET_33 = 80,
        CMN_FIELD_SET_34 = 81,
        CMN_FIELD_SET_41 = 82,
        CMN_FIELD_SET_42 = 83,
        CMN_FIELD_SET_43 = 84,
        CMN_FIELD_SET_1001 = 85,
        CMN_FIELD_SET_1002 = 86,
        CMN_FIELD_SET_1003 = 87,
        CMN_FIELD_SET_1004 = 88,
        CMN_FIELD_SET_1005 = 89,
        CMN_FIELD_TAP_1_1 = 90,
        CMN_FIELD_TAP_1_2 = 91,
        CMN_FIELD_TAP_2_1 = 92,
        CMN_FIELD_TAP_3_1 = 93,
        CMN_FIELD_TAP_3_2 = 94,
        CMN_FIELD_TAP_4_1 = 95,
        CMN_FIELD_TAP_4_2 = 96,
        CMN_FIELD_TAP_5_1 = 97,
        CMN_FIELD_TAP_6_1 = 98,
        CMN_FIELD_TAP_6_2 = 99,
        CMN_FIELD_TAP_7_1 = 100,
        CMN_FIELD_TAP_8_1 = 101,
        CMN_FIELD_TAP_9_1 = 102,
        CMN_FIELD_TAP_10_1 = 103,
        CMN_FIELD_TAP_10_2 = 104,
        CMN_FIELD_TAP_20_1 = 105,
        CMN_FIELD_TAP_20_2 = 106,
        CMN_FIELD_TAP_21_1 = 107,
        CMN_FIELD_TAP_21_2 = 108,
        CMN_FIELD_TAP_22_1 = 109,
        CMN_FIELD_TAP_23_1 = 110,
        CMN_FIELD_TAP_23_2 = 111,
        CMN_FIELD_TAP_30_1 = 112,
        CMN_FIELD_TAP_31_1 = 113,
        CMN_FIELD_TAP_31_2 = 114,
        CMN_FIELD_TAP_32_1 = 115,
        CMN_FIELD_TAP_33_1 = 116,
        CMN_FIELD_TAP_33_2 = 117,
        CMN_FIELD_TAP_34_1 = 118,
        CMN_FIELD_TAP_41_1 = 119,
        CMN_FIELD_TAP_42_1 = 120,
        CMN_FIELD_TAP_43_1 = 121,
        CMN_FIELD_TAP_1001_1 = 122,
        CMN_FIELD_TAP_1002_1 = 123,
        CMN_FIELD_TAP_1003_1 = 124,
        CMN_FIELD_TAP_1004_1 = 125,
        CMN_FIELD_TAP_1005_1 = 126,
        CMN_MYPAGE_EVO_1 = 127,
        CMN_GACHA_CURSOR_1 = 128,
        CMN_GACHA_OPEN_2 = 129,
        CMN_GACHA_OPEN_3 = 130,
        CMN_GACHA_OPEN_4 = 131,
        CMN_TUTORIAL_DRAG_1 = 132,
        CMN_TUTORIAL_DRAG_2 = 133,
        CMN_TUTORIAL_TAP_1 = 134,
        CMN_TUTORIAL_TAP_2 = 135,
        CMN_TUTORIAL_NICE_1 = 136,
        CMN_CRAFT_CARD_1 = 137,
        CMN_CRAFT_CARD_2 = 138,
        CMN_CRAFT_ICON_1 = 139,
        CMN_CRAFT_TRACK_1 = 140,
        CMN_CRAFT_SPLASH_1 = 141,
        CMN_CRAFT_SPLASH_2 = 142,
        CMN_CRAFT_SPLASH_3 = 143,
        CMN_CRAFT_SPLASH_4 = 144,
        CMN_ENDING_IN_1 = 145,
        CMN_ENDING_LOGO_1 = 146,
        CMN_ENDING_LOGO_2 = 147,
        CMN_ENDING_TEXT_1 = 148,
        CMN_PROLOGUE_NAME_1 = 149,
        CMN_ARENA_ARCANE_1 = 150,
        CMN_ARENA_ARCANE_2 = 151,
        CMN_ARENA_FRAME_1 = 152,
        CMN_ARENA_FRAME_2 = 153,
        CMN_ARENA_FRAME_3 = 154,
        CMN_ARENA_CLASS_1 = 155,
        CMN_ARENA_CLASS_2 = 156,
        CMN_ARENA_DECIDE_1 = 157,
        CMN_ARENA_DECIDE_2 = 158,
        CMN_ARENA_DECIDE_3 = 159,
        CMN_ARENA_DECK_1 = 160,
        CMN_MAP_CHAPTER_1 = 161,
        CMN_MAP_MAPICON_CLEARED = 162,
        CMN_MAP_MAPICON_NOTCLEARED = 163,
        CMN_MAP_PLAYERICON = 164,
        CMN_EMBLEM_GET_1 = 165,
        CMN_FRAME_CHOICE_1 = 166,
        CMN_FRAME_CHOICE_2 = 167,
        CMN_FRAME_CHOICE_3 = 168,
        CMN_FRAME_FUSION = 169,

        STT_ACT_PLAY_1 = 170,
        STT_ACT_GUARD_1 = 171,
        STT_ACT_FLAG_1 = 172,
        STT_ACT_REFLECTION_1 = 173,
        STT_LOOP_GUARD_1 = 174,
        STT_LOOP_UP_1 = 175,
        STT_LOOP_DOWN_1 = 176,
        STT_LOOP_SNEAK_1 = 177,
        STT_LOOP_REDUCTION_1 = 178,
        STT_LOOP_PROTECTION_1 = 179,
        STT_LOOP_PROTECTION_2 = 180,
        STT_LOOP_SKILL_INVINCIBLE_1 = 181,
        STT_LOOP_HOLD_4 = 182,
        STT_LOOP_BUFFER_1 = 183,
        STT_LOOP_SPELLCHARGE_1 = 184,
        STT_LOOP_UNATTACKED_1 = 185,
        STT_LOOP_UNSELECTED_1 = 186,
        STT_LOOP_HEAVENLYAEGIS_1 = 187,

        SKL_CHARGE_CARD = 188,
        SKL_CHARGE_CARD_LD = 189,

        /// <summary>
        /// MAX is an ordinary member as well, so it is also placed in _effectTypeCache, and a TYPE
        /// string "MAX" resolves to it like any other name.
        /// </summary>
        MAX = 190
    }

    /// <summary>
    /// Parsed by ToStrEngineType from the upper-case member names; any other string gives NONE.
    /// </summary>
    public enum EngineType
    {
        NONE = 0,
        SHURIKEN,
        MELVEFEN,
        SOLID
    }

    /// <summary>
    /// Parsed by ToStrTargetType from lower-case strings such as "area_self", so the data strings
    /// differ in case from these member names.
    /// </summary>
    public enum TargetType
    {
        NONE = 0,
        NONE_WAIT,
        SINGLE,
        AREA_SELF,
        AREA_OPPONENT,
        AREA_ALL,
        SINGLE_ONLY_OPPONENT
    }

    /// <summary>
    /// Resolved from strings only by ToStrMoveType through _moveTypeCache, which is keyed by the
    /// exact upper-case member name.
    /// </summary>
    public enum MoveType
    {
        NONE = 0,
        NONE_REF,
        LINEAR,
        LINEAR_REF,
        LINEAR_LOOK,
        LINEAR_WAIT_75,
        LINEAR_FROM_DECK,
        REVERSE,
        REVERSE_CLASS,
        SKIP,
        SKIP_CENTER_50,
        SKIP_LOOK,
        SKIP_LOOK_ZERO,
        SKIP_WAIT_75,
        SKIP_WAIT_75_FROM_DECK,
        SKIP_TO_DECK,
        DIRECT,
        DIRECT_REF,
        DIRECT_LOOK,
        DIRECT_LOOK_SELF_LEADER,
        DIRECT_HAND,
        DIRECT_SELF_HAND,
        DIRECT_DECK,
        DIRECT_LEADER,
        LOOK,
        PARABOLA,
        HOMING,
        HOMING_WAIT,
        ARC,
        ARC_LOOK,
        ARC_UPWARDS,
        CENTER,
        CENTER_SELF,
        CENTER_SELF_REF,
        CENTER_TARGET,
        CENTER_TARGET_REF,
        CENTER_SELF_ALL,
        CENTER_SELF_ALL_REF,
        CENTER_TARGET_ALL,
        CENTER_TARGET_ALL_REF,
        CENTER_SKIP,
        CENTER_SKIP_50,
        DIRECT_EPPANEL_SELF,
        DIRECT_CENTER_DIRECT,
        NONE_CENTER_TARGET_ALL,
    }

    /// <summary>
    /// Holds one parsed JSON row of InitCommonEffect between the asset request and its completion
    /// callback, so the callback can build objects without reparsing. Number is the total copy
    /// count for the type, and it includes the first instance made before the materials are set up.
    /// </summary>
    class EffectDetail
    {
        public EffectType Type { get; private set; }
        public string Path { get; private set; }
        public string SePath { get; private set; }
        public int Number { get; private set; }
        public bool IsFollowScale { get; private set; }

        public EffectDetail(EffectType type, string path, string sePath, int number, bool isFollowScale)
        {
            Type = type;
            Path = path;
            SePath = sePath;
            Number = number;
            IsFollowScale = isFollowScale;
        }
    }

    /// <summary>
    /// Set false and then true again within InitBattleEffect, after the player dictionary is reset;
    /// IsEnemyBattleEffectReady follows the same pattern in InitEnemyBattleEffect.
    /// </summary>
    public bool IsPlayerBattleEffectReady { get; private set; }
    public bool IsEnemyBattleEffectReady { get; private set; }

    /// <summary>
    /// Parent of every pooled effect object. It is created in InitTouchEffect and searched again by
    /// RestUnneededEffect.
    /// </summary>
    GameObject _effectContainer;
    /// <summary>
    /// Created lazily by SetupEffectContainer and released by the two destroy methods; the pooled
    /// effects in this class are parented under _effectContainer instead.
    /// </summary>
    GameObject _battleEffectContainer;

    public GameObject EffectContainer { get { return _effectContainer; } }

    /// <summary>
    /// Set true by Initialize and by both SetUIParticleShader overloads once their 2D materials are
    /// attached; nothing in this class sets it back to false.
    /// </summary>
    public bool IsPreInEffectReady { get; private set; }
    //戦闘画面のフィールドエフェクトの読み込みが終わったら/エフェクトを読み込み直したら、trueにしてください
    public bool IsFieldEffectReady { get; set; }
    /// <summary>
    /// Reset by InitCommonEffect when isBattleEffect is true and set true again at the end of that
    /// call's final callback, after every copy exists.
    /// </summary>
    public bool IsBattleUIEffectReady { get; set; }

    /// <summary>
    /// The pool itself. Order matters, because each lookup takes the first matching entry. Entries
    /// leave through DisposeLatestMadeEffects, ClearBattleFeildEffect and RemoveEffectList. Update,
    /// FadeStop(GameObject) and Stop skip null entries, while the other scans call methods on
    /// entries without a null check.
    /// </summary>
    public IList<Effect> _effectList;
    /// <summary>
    /// Cleared by InitBattleEffect and read through the indexer in GetEffectBattle, so looking up a
    /// key that is absent throws KeyNotFoundException.
    /// </summary>
    IDictionary<string, EffectBattle> _playerBattleEffect;
    IDictionary<string, EffectBattle> _enemyBattleEffect;

    //EffectTypeStrToType,MoveTypeStrToTypeの処理速度向上用
    private static Dictionary<string, EffectType> _effectTypeCache = new Dictionary<string, EffectType>(Enum.GetValues(typeof(EffectType)).Length);
    /// <summary>
    /// Both caches are sized to the member count, so filling them in the static constructor needs
    /// no resizing.
    /// </summary>
    private static Dictionary<string, MoveType> _moveTypeCache = new Dictionary<string, MoveType>(Enum.GetValues(typeof(MoveType)).Length);
    //直近クエストで作成したエフェクトリスト
    private List<Effect> _latestEffectObjList { get; set; }

    /// <summary>
    /// Runs once before the class is first used and stores every member of the two enums under its
    /// ToString name. After this, ToStrType and ToStrMoveType are plain case-sensitive dictionary
    /// lookups.
    /// </summary>
    static EffectMgr()
    {
        foreach (EffectType effect in Enum.GetValues(typeof(EffectType)))
        {
            _effectTypeCache.Add(effect.ToString(), effect);
        }

        foreach (MoveType effect in Enum.GetValues(typeof(MoveType)))
        {
            _moveTypeCache.Add(effect.ToString(), effect);
        }
    }

    /// <summary>
    /// Leaves both containers null and _latestEffectObjList unset. InitTouchEffect creates the
    /// effect container, and InitCommonEffect creates the latest list on its first call with
    /// isBattle false.
    /// </summary>
    public EffectMgr()
    {
        _effectContainer = null;
        _battleEffectContainer = null;

        _effectList = new List<Effect>();
        _playerBattleEffect = new Dictionary<string, EffectBattle>();
        _enemyBattleEffect = new Dictionary<string, EffectBattle>();

        IsPreInEffectReady = false;
        IsPlayerBattleEffectReady = false;
        IsEnemyBattleEffectReady = false;
        IsFieldEffectReady = false;
        IsBattleUIEffectReady = false;
    }

    ~EffectMgr() { }

    /// <summary>
    /// Builds the effect container and fills the pool synchronously from Json/TouchEffectData. For
    /// a row with NUM 3, the prefab is instantiated three times. Each copy gets its shaders
    /// refreshed, is deactivated, is parented under the container and receives an Effect
    /// initialised with an empty sound name. A row whose prefab does not load adds nothing. The
    /// method ends with Initialize, which marks IsPreInEffectReady.
    /// </summary>
    public void InitTouchEffect()
    {
        IList jsonList = JsonMgr.GetJSON("Json/TouchEffectData");

        EffectType type = EffectType.NONE;
        int number = 0;

        PrefabMgr prefabMgr = GameMgr.GetIns().GetPrefabMgr();
        prefabMgr.Load("Prefab/Container/_EffectContainer");
        _effectContainer = UnityEngine.Object.Instantiate(prefabMgr.Get("Prefab/Container/_EffectContainer")) as GameObject;
        // The container sits under Wizard.ToolboxGame.GameTransform; the container prefab is
        // unloaded on the next line, while the instance created from it stays.
        _effectContainer.transform.parent = Wizard.ToolboxGame.GameTransform;
        prefabMgr.UnLoad("Prefab/Container/_EffectContainer");


        foreach (IDictionary i in jsonList)
        {
            // Unknown TYPE strings become EffectType.NONE instead of failing, so a misspelt row
            // still creates objects, under NONE.
            type = ToStrType(i["TYPE"].ToString());
            string pass = i["PATH"].ToString();

            // int.Parse throws FormatException on a non-numeric NUM; zero or a negative value
            // makes the copy loop below run zero times.
            number = int.Parse(i["NUM"].ToString());
            // Each row's prefab is loaded and then kept; unlike the container prefab, it is not
            // unloaded here.
            prefabMgr.Load(pass);

            GameObject prefab = prefabMgr.Get(pass);

            for (int j = 0; j < number; j++)
            {
                if (prefab != null)
                {
                    GameObject effectObj = (GameObject)UnityEngine.Object.Instantiate(prefab);

                    // SetParticleShader re-resolves every renderer's shader by name and also
                    // deactivates the object, so the SetActive call that follows repeats that
                    // state.
                    SetParticleShader(effectObj);

                    effectObj.SetActive(false);

                    effectObj.transform.parent = _effectContainer.transform;

                    // The Effect is added and then initialised through the last list index, which
                    // is the component added just before.
                    _effectList.Add(effectObj.AddComponent<Effect>());
                    _effectList[_effectList.Count - 1].Init(type, effectObj, "", false);
                }
            }
        }

        Initialize();
    }

    //直近で作成したエフェクトを破棄する & effectListから削除する
    public void DisposeLatestMadeEffects()
    {
        // For each effect: stop it first, then remove it from the pool so no Start call can hand
        // it out, then destroy its GameObject. Destroy completes at the end of the frame, but the
        // entry is gone from _effectList at once.
        for (int i = 0; i < _latestEffectObjList.Count; i++)
        {
            _latestEffectObjList[i].Stop();
            _effectList.Remove(_latestEffectObjList[i]);
            UnityEngine.Object.Destroy(_latestEffectObjList[i].gameObject);
        }

        // Emptying the list keeps the object, ready for the next non-battle call of
        // InitCommonEffect to refill it.
        _latestEffectObjList.Clear();
    }

    /// <summary>
    /// エフェクトのレイヤーを上書きして表示するには、isBattleとisFieldをtrueにしてください
    /// isBattleがfalseで、isFieldがtrueの時は、フィールドエフェクトをロードするだけに
    /// isBattleがtrueで、isFieldがfalseの時は、UIエフェクトをロードするだけにしてください
    /// </summary>
    ///<param name="filePath">読み込むJSONファイルのパス</param>
    ///<param name="isBattle">戦闘画面のエフェクトかどうか</param>
    ///<param name="isField">フィールドエフェクトを戦闘画面のレイヤー(Layer Background)で表示するか</param>
    ///<param name="isBattleEffect">戦闘時に出るBaseEffectDataのvalue</param>
    ///<param name="callback">ロードの途中でやりたいことがあったらここに格納</param>
    public List<string>InitCommonEffect(string filePath, bool isBattle = false, bool isField = false, bool isBattleEffect = false, Action callback = null)
    {
        // In battle, IsFieldEffectReady drops to false and stays false until the final callback
        // sets it back, so code polling it waits for the whole load.
        if (isBattle == true)
        {
            this.IsFieldEffectReady = false;
        }
        else
        {
            // Battle中以外ではクエスト毎に直近のエフェクト管理リストを削除する
            if (_latestEffectObjList == null)
            {
                // Created on the first non-battle call; battle calls never touch this list, since
                // their objects go to _battleFieldEffectList instead.
                _latestEffectObjList = new List<Effect>();
            }
            else
            {
                _latestEffectObjList.Clear();
            }
        }

        if (isBattleEffect == true)
        {
            this.IsBattleUIEffectReady = false;
        }

        IList jsonList = null;

        // A missing or unreadable JSON file leaves jsonList null, and the rest of the method then
        // works with empty lists.
        try
        {
            jsonList = JsonMgr.GetJSON(filePath);
        }
        catch
        {
            //_EffectListはまだ初期化されていないので、無視
        }

        string path;
        string sePath;
        int number = 0;
        // Declared outside the loop and assigned only when a row has SCALE_FOLLOW, so a row
        // without that key keeps the value set by the row before it.
        bool isFollowScale = false;
        IList<EffectDetail> effectDetailList = new List<EffectDetail>();
        List<GameObject> effectObjList = new List<GameObject>();

        List<string> effectAssetPathList = new List<string>();

        if (jsonList != null)
        {
            foreach (IDictionary i in jsonList)
            {
                EffectType type = ToStrType(i["TYPE"].ToString());
                sePath = i["SEPATH"].ToString();

                path = i["PATH"].ToString();

                number = int.Parse(i["NUM"].ToString());
                if (i.Contains("SCALE_FOLLOW"))
                {
                    // Only the exact string "1" counts as true.
                    isFollowScale = (i["SCALE_FOLLOW"].ToString() == "1");
                }

                EffectDetail detail = new EffectDetail(type, path, sePath, number, isFollowScale);

                // The load request uses the path form built with false as the last argument, while
                // the callback's LoadObject builds its path with true; both come from the same
                // PATH string.
                effectAssetPathList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(path, Cute.ResourcesManager.AssetLoadPathType.Effect2D, false));

                effectDetailList.Add(detail);
            }
        }

        // Everything below runs in the completion callback, so the method returns its path list
        // before any effect object exists. For each detail, one copy is instantiated under the
        // container and given an Effect component.
        Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupSync(effectAssetPathList, () =>
        {
            if (isBattle)
            {
                // Battle loads also record their paths in BattleListAssetPathList.
                Cute.Toolbox.ResourcesManager.BattleListAssetPathList.AddRange(effectAssetPathList);
            }

            for (int i = 0; i < effectDetailList.Count; i++)
            {
                GameObject effectObj = null;

                GameObject loadObj = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(effectDetailList[i].Path, Cute.ResourcesManager.AssetLoadPathType.Effect2D, true), true, false) as GameObject;

                // A row whose asset does not load produces no object, and nothing is added for it.
                if (loadObj != null)
                {
                    effectObj = (GameObject)UnityEngine.Object.Instantiate(loadObj);

                    effectObj.transform.parent = _effectContainer.transform;

                    Effect effect = effectObj.AddComponent<Effect>();

                    _effectList.Add(effect);
                    if (!String.IsNullOrEmpty(effectDetailList[i].SePath))
                    {
                        // A CriAtomSource is attached only for rows with a non-empty SEPATH, and
                        // that value becomes its cue name.
                        effectObj.AddComponent<CriAtomSource>().cueName = effectDetailList[i].SePath;
                    }
                    effect.Init(effectDetailList[i].Type, true, effectDetailList[i].SePath, effectDetailList[i].IsFollowScale);

                    effectObjList.Add(effectObj);
                    // Battle objects are tracked for ClearBattleFeildEffect, and all others for
                    // DisposeLatestMadeEffects.
                    if (isBattle)
                    {
                        _battleFieldEffectList.Add(effectObj);
                    }
                    else
                    {
                        _latestEffectObjList.Add(effect);
                    }
                }
            }

            // SetUIParticleShader returns the material paths it is going to load, and they are
            // appended to effectAssetPathList. Because this runs inside the callback, the list the
            // caller already received grows after InitCommonEffect has returned.
            effectAssetPathList.AddRange(SetUIParticleShader(effectObjList, () =>
            {
                for (int i = 0; i < effectDetailList.Count; i++)
                {
                    // Stops early if there are fewer instances than details, or if an instance was
                    // destroyed while loading.
                    if (effectObjList.Count <= i) break;

                    //オブジェクトが破棄されてしまった場合、効果ままここで抜ける
                    if (effectObjList[i] == null) break;

                    //1つはすでに作ったので、あと(Number-1)個作る
                    for (int j = 0; j < effectDetailList[i].Number - 1; j++)
                    {
                        // Copies are cloned from the first instance, which already has its
                        // materials attached, so each copy carries them too. GetComponent is used
                        // because the clone already has its Effect. With Number 4 this makes three
                        // clones, four objects in total.
                        if (effectObjList[i] != null)
                        {
                            GameObject effectObj = (GameObject)UnityEngine.Object.Instantiate(effectObjList[i]);

                            effectObj.transform.parent = _effectContainer.transform;

                            Effect effect = effectObj.GetComponent<Effect>();

                            _effectList.Add(effect);
                            _effectList[_effectList.Count - 1].Init(effectDetailList[i].Type, true, effectDetailList[i].SePath, effectDetailList[i].IsFollowScale);

                            if (isBattle)
                            {
                                _battleFieldEffectList.Add(effectObj);
                            }
                            else
                            {
                                _latestEffectObjList.Add(effect);
                            }
                        }
                    }
                }

                // The flags and the callback come only after all copies exist, so whatever waits
                // on them sees the full set.
                if (isBattle)
                {
                    this.IsFieldEffectReady = true;
                }

                if (isBattleEffect)
                {
                    this.IsBattleUIEffectReady = true;
                }

                if (callback != null)
                {
                    callback();
                }

            }, isBattle, isField));
        }, true);

        // This is the same list object that the callbacks extend later.
        return effectAssetPathList;

    }

    /// <summary>
    /// Collects material paths from renderers whose names hold ef_, sp_, img_ or nt_ef_, and 3D
    /// asset paths from Animation objects named with md_. It then loads the materials, attaches
    /// them, loads the 3D assets, and finally runs callback. Objects stay inactive unless both
    /// isBattle and isField are true, so only battle field effects remain shown.
    /// The callers' other options (isChangeOrder, parentRenderTextureFlag, isUnscaledTime, isBack)
    /// are taken; the materials and assets load the same way with them.
    /// </summary>
    public List<string> SetUIParticleShader(List<GameObject> effectObjList, Action callback = null, bool isBattle = false, bool isField = false, bool isChangeOrder = false, bool parentRenderTextureFlag = true, bool isUnscaledTime = false, bool isBack = false)
    {

        List<string> effectPathList = new List<string>();
        List<string> effect3DPathList = new List<string>();

        for (int i = 0; i < effectObjList.Count; i++)
        {
            if (effectObjList[i] == null)
                continue;

            // Animation objects whose names contain md_ contribute Effect3D paths. "(Clone)" is
            // stripped so that an object named by Instantiate maps back to its asset name.
            Animation[] animations = effectObjList[i].transform.GetComponentsInChildren<Animation>(true);

            for (int j = 0; j < animations.Length; j++)
            {
                // IndexOf finds the marker anywhere in the name, not only as a prefix, so "xmd_a"
                // matches as well.
                if (animations[j].gameObject.name.IndexOf("md_", StringComparison.Ordinal) > -1)
                {
                    string assetName = animations[j].gameObject.name.Replace("(Clone)", "");

                    effect3DPathList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(assetName, Cute.ResourcesManager.AssetLoadPathType.Effect3D, false));
                }
            }

            Renderer[] renderers = effectObjList[i].transform.GetComponentsInChildren<Renderer>(true);

            for (int j = 0; j < renderers.Length; j++)
            {
                if (renderers[j] == null)
                    continue;

                // The nt_ef_ test uses culture-sensitive IndexOf while the other tests are
                // ordinal. Any name containing nt_ef_ also contains ef_, so it has already matched
                // by then.
                if (renderers[j].gameObject.name.IndexOf("ef_", StringComparison.Ordinal) > -1 ||
                    renderers[j].gameObject.name.IndexOf("sp_", StringComparison.Ordinal) > -1 ||
                    renderers[j].gameObject.name.IndexOf("img_", StringComparison.Ordinal) > -1 ||
                    renderers[j].gameObject.name.IndexOf("nt_ef_") > -1)
                {
                    string assetName = renderers[j].gameObject.name.Replace("(Clone)", "");

                    // AddEffectPath splits names on & and skips paths already listed, so shared
                    // materials are requested once.
                    this.AddEffectPath(assetName, effectPathList);
                }
            }

            // Objects stay hidden while their materials load, unless this is a battle field
            // effect, for which both flags are true.
            if (isBattle == false || isField == false)
            {
                effectObjList[i].SetActive(false);
            }
        }

        Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupSync(effectPathList, () =>
        {
            if (isBattle == true)
            {
                Cute.Toolbox.ResourcesManager.BattleListAssetPathList.AddRange(effectPathList);
            }

            for (int i = 0; i < effectObjList.Count; i++)
            {
                if (effectObjList[i] == null)
                    continue;

                // The object is switched on while its materials are reattached, then switched off
                // again at the end of the loop under the same condition as before.
                effectObjList[i].SetActive(true);

                Renderer[] renderers = effectObjList[i].transform.GetComponentsInChildren<Renderer>(true);

                for (int j = 0; j < renderers.Length; j++)
                {
                    if (renderers[j] == null)
                        continue;

                    if (renderers[j].gameObject.name.IndexOf("ef_", StringComparison.Ordinal) > -1 ||
                        renderers[j].gameObject.name.IndexOf("sp_", StringComparison.Ordinal) > -1 ||
                        renderers[j].gameObject.name.IndexOf("img_", StringComparison.Ordinal) > -1 ||
                        renderers[j].gameObject.name.IndexOf("nt_ef_") > -1)
                    {
                        string assetName = renderers[j].gameObject.name.Replace("(Clone)", "");

                        // Names with & go to SetTrailRenderer. Any other name gets its material
                        // only if its path is in the requested list, which AddEffectPath ensured
                        // for every name it saw.
                        if (assetName.Contains("&"))
                        {
                            SetTrailRenderer(assetName, effectPathList, renderers[j]);
                        }
                        else if (effectPathList.Contains(Cute.Toolbox.ResourcesManager.GetAssetTypePath(assetName, Cute.ResourcesManager.AssetLoadPathType.Effect2DMaterials, false)))
                        {
                            AttachMaterialAndShader(effectObjList[i], renderers[j]);
                        }
                    }
                }

                if (isBattle == false || isField == false)
                {
                    effectObjList[i].SetActive(false);
                }
            }

            // Set once the 2D materials are attached but before the 3D group finishes, so it does
            // not mean the callback has run yet.
            IsPreInEffectReady = true;

            // The 3D assets are loaded last, and callback runs only in their completion handler.
            Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupSync(effect3DPathList, () =>
            {
                if (callback != null)
                {
                    callback();
                }
            }, true);
        }, true);

        // Returned immediately, while the loads are still pending.
        return effectPathList;
    }
    /// <summary>
    /// Turns a renderer name into one or more Effect2DMaterials paths and appends only those not
    /// present yet. "ef_a&amp;ef_b" adds both parts; "ef_a&amp;" adds only ef_a, because the empty
    /// part is skipped. A name without &amp; is added whole.
    /// </summary>
    void AddEffectPath(string assetName, List<string> effectPathList)
    {
        if (assetName.Contains("&"))
        {
            string[] assetNames = assetName.Split(new char[] { '&' });
            foreach (string name in assetNames)
            {
                assetName = name;
                if (!string.IsNullOrEmpty(assetName) && !effectPathList.Contains(Cute.Toolbox.ResourcesManager.GetAssetTypePath(assetName, Cute.ResourcesManager.AssetLoadPathType.Effect2DMaterials, false)))
                {
                    effectPathList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(assetName, Cute.ResourcesManager.AssetLoadPathType.Effect2DMaterials, false));
                }
            }
        }
        else if (!effectPathList.Contains(Cute.Toolbox.ResourcesManager.GetAssetTypePath(assetName, Cute.ResourcesManager.AssetLoadPathType.Effect2DMaterials, false)))
        {
            effectPathList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(assetName, Cute.ResourcesManager.AssetLoadPathType.Effect2DMaterials, false));
        }
    }

    /// <summary>
    /// Splits a "main&amp;trail" name. The first part becomes the renderer's material and the
    /// second the particle trail material, each only when it is non-empty and its path was
    /// requested. For "ef_a&amp;ef_b", ef_a is the material and ef_b the trail material.
    /// </summary>
    void SetTrailRenderer(string assetName, List<string> effectPathList, Renderer renderer)
    {
        string[] assetNames = assetName.Split(new char[] { '&' });
        // main material
        string mainMatPath = assetNames[0];
        if (!string.IsNullOrEmpty(mainMatPath) && effectPathList.Contains(Cute.Toolbox.ResourcesManager.GetAssetTypePath(mainMatPath, Cute.ResourcesManager.AssetLoadPathType.Effect2DMaterials, false)))
        {
            AttachMaterialAndShader(renderer, mainMatPath, false);
        }

        // trail material
        string trailMatPath = assetNames[1];
        if (!string.IsNullOrEmpty(trailMatPath) && effectPathList.Contains(Cute.Toolbox.ResourcesManager.GetAssetTypePath(trailMatPath, Cute.ResourcesManager.AssetLoadPathType.Effect2DMaterials, false)))
        {
            AttachMaterialAndShader(renderer, trailMatPath, true);
        }
    }

    /// <summary>
    /// Single-object variant of the list overload. Unlike that overload, any matching name without
    /// "&amp;" attaches its material without checking the load list. The group load is called with
    /// false as its last argument, where the other calls pass true.
    /// The callers' other options (isChangeOrder, parentRenderTextureFlag, isUnscaledTime, isBack)
    /// are taken; the materials and assets load the same way with them.
    /// </summary>
    public List<string> SetUIParticleShader(GameObject effectObj, Action callback = null, bool isBattle = false, bool isField = false, bool isChangeOrder = false, bool parentRenderTextureFlag = true, bool isUnscaledTime = false, bool isBack = false)
    {
        List<string> effectPathList = new List<string>();

        // A null object returns an empty list without starting any load, so callback is not run in
        // that case.
        if (effectObj == null)
            return effectPathList;

        List<string> effect3DPathList = new List<string>();
        Animation[] animations = effectObj.transform.GetComponentsInChildren<Animation>(true);

        for (int j = 0; j < animations.Length; j++)
        {
            if (animations[j].gameObject.name.IndexOf("md_", StringComparison.Ordinal) > -1)
            {
                string assetName = animations[j].gameObject.name.Replace("(Clone)", "");

                effect3DPathList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(assetName, Cute.ResourcesManager.AssetLoadPathType.Effect3D, false));
            }
        }

        Renderer[] renderers = effectObj.transform.GetComponentsInChildren<Renderer>(true);

        for (int j = 0; j < renderers.Length; j++)
        {
            if (renderers[j] == null)
                continue;

            if (renderers[j].gameObject.name.IndexOf("ef_", StringComparison.Ordinal) > -1 ||
                renderers[j].gameObject.name.IndexOf("sp_", StringComparison.Ordinal) > -1 ||
                renderers[j].gameObject.name.IndexOf("img_", StringComparison.Ordinal) > -1 ||
                renderers[j].gameObject.name.IndexOf("nt_ef_") > -1)
            {
                string assetName = renderers[j].gameObject.name.Replace("(Clone)", "");

                this.AddEffectPath(assetName, effectPathList);
            }

            // This check sits inside the renderer loop, so the object is switched off only when it
            // has at least one renderer.
            if (isBattle == false || isField == false)
            {
                effectObj.SetActive(false);
            }
        }

        Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupSync(effectPathList, () =>
        {
            if (isBattle == true)
            {
                Cute.Toolbox.ResourcesManager.BattleListAssetPathList.AddRange(effectPathList);
            }

            // Reuses the renderers array gathered before the load started.
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i] == null)
                    continue;

                if (renderers[i].gameObject.name.IndexOf("ef_", StringComparison.Ordinal) > -1 ||
                    renderers[i].gameObject.name.IndexOf("sp_", StringComparison.Ordinal) > -1 ||
                    renderers[i].gameObject.name.IndexOf("img_", StringComparison.Ordinal) > -1 ||
                    renderers[i].gameObject.name.IndexOf("nt_ef_") > -1)
                {
                    string assetName = renderers[i].gameObject.name.Replace("(Clone)", "");

                    if (assetName.Contains("&"))
                    {
                        SetTrailRenderer(assetName, effectPathList, renderers[i]);
                    }
                    else
                    {
                        AttachMaterialAndShader(effectObj, renderers[i]);
                    }
                }
            }

            // As in the list overload, this is set before the 3D assets finish loading.
            IsPreInEffectReady = true;

            Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupSync(effect3DPathList, () =>
            {
                if (callback != null)
                {
                    callback();
                }
            }, true);
        }, false);

        return effectPathList;
    }

    /// <summary>
    /// Loads the material named after the renderer's object. When the effect root's name holds
    /// "(Clone)", the material is assigned through material, which gives this renderer its own
    /// instance. Otherwise it goes to sharedMaterial and changes the material for every renderer
    /// that shares it, and the name is used without stripping. Either way, the shader is then
    /// replaced with the one Shader.Find returns for its own name.
    /// </summary>
    void AttachMaterialAndShader(GameObject effectObj, Renderer renderers)
    {
        if (effectObj.name.Contains("(Clone)") == true)
        {
            string matName = renderers.gameObject.name.Replace("(Clone)", "");

            renderers.material = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(matName, Cute.ResourcesManager.AssetLoadPathType.Effect2DMaterials, true), true, false) as Material;
            renderers.material.shader = Shader.Find(renderers.material.shader.name);
        }
        else
        {
            string matName = renderers.gameObject.name;

            renderers.sharedMaterial = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(matName, Cute.ResourcesManager.AssetLoadPathType.Effect2DMaterials, true), true, false) as Material;
            renderers.sharedMaterial.shader = Shader.Find(renderers.sharedMaterial.shader.name);
        }
    }

    /// <summary>
    /// isTrail true casts the renderer to ParticleSystemRenderer and sets its trail material;
    /// isTrail false sets material, which creates a per-renderer instance. The shader is then
    /// re-resolved by name in the same way as the other overload.
    /// </summary>
    void AttachMaterialAndShader(Renderer renderers, string assetName, bool isTrail)
    {
        if (isTrail == true)
        {
            ParticleSystemRenderer particleRenderer = renderers as ParticleSystemRenderer;
            particleRenderer.trailMaterial = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(assetName, Cute.ResourcesManager.AssetLoadPathType.Effect2DMaterials, true), true, false) as Material;
            particleRenderer.trailMaterial.shader = Shader.Find(particleRenderer.trailMaterial.shader.name);
        }
        else
        {
            renderers.material = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(assetName, Cute.ResourcesManager.AssetLoadPathType.Effect2DMaterials, true), true, false) as Material;
            renderers.material.shader = Shader.Find(renderers.material.shader.name);
        }
    }

    //エフェクトをマスク対応
    public void ChangeMaskShader(GameObject effectObj, int stencil = 1)
    {
        // Only renderers named with ef_ or nt_ef_ are changed. Reading material creates a
        // per-renderer instance, its shader X is swapped for the shader named "X(Mask)", and
        // stencil is written to _StencilMask; with the default, a shader "A" becomes "A(Mask)"
        // with _StencilMask 1.
        Renderer[] renderers = effectObj.transform.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i] == null)
                continue;

            if (renderers[i].gameObject.name.IndexOf("ef_", StringComparison.Ordinal) > -1 || renderers[i].gameObject.name.IndexOf("nt_ef_") > -1)
            {
                Material mat = renderers[i].material;
                mat.shader = Shader.Find(mat.shader.name + "(Mask)");
                mat.SetInt("_StencilMask", stencil);
            }
        }
    }


    /// <summary>
    /// Refreshes the shaders on every renderer, without the name filter used elsewhere. A name
    /// containing &amp; marks a particle renderer that also has a trail material. The method ends
    /// by deactivating the object so that it waits in the pool.
    /// </summary>
    public void SetParticleShader(GameObject effectObj)
    {
        Renderer[] renderers = effectObj.transform.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i].gameObject.name.Contains("&"))
            {
                ParticleSystemRenderer particleRenderer = renderers[i] as ParticleSystemRenderer;
                particleRenderer.trailMaterial.shader = Shader.Find(particleRenderer.trailMaterial.shader.name);
                renderers[i].material.shader = Shader.Find(renderers[i].material.shader.name);
            }
            else
            {
                renderers[i].material.shader = Shader.Find(renderers[i].material.shader.name);
            }
        }
        effectObj.SetActive(false);
    }


    /// <summary>
    /// Exact, case-sensitive name match against the cache; any unknown string gives NONE, and a
    /// null string makes TryGetValue throw ArgumentNullException.
    /// </summary>
    public static EffectType ToStrType(string str)
    {
        EffectType type;
        if (!_effectTypeCache.TryGetValue(str, out type))
        {
            type = EffectType.NONE;
        }

        return type;
    }

    /// <summary>
    /// Same lookup as ToStrType, against the MoveType cache, with NONE as the fallback.
    /// </summary>
    public static MoveType ToStrMoveType(string str)
    {
        MoveType type;
        if (!_moveTypeCache.TryGetValue(str, out type))
        {
            type = MoveType.NONE;
        }

        return type;
    }

    /// <summary>
    /// Only the upper-case names match, so "shuriken" returns NONE.
    /// </summary>
    public static EngineType ToStrEngineType(string str)
    {
        switch (str)
        {
            case "NONE":
                return EngineType.NONE;
            case "SHURIKEN":
                return EngineType.SHURIKEN;
            case "MELVEFEN":
                return EngineType.MELVEFEN;
            case "SOLID":
                return EngineType.SOLID;
        }

        return EngineType.NONE;
    }

    /// <summary>
    /// Only the lower-case data strings match, so "SINGLE" returns NONE.
    /// </summary>
    public static TargetType ToStrTargetType(string str)
    {
        switch (str)
        {
            case "none":
                return TargetType.NONE;
            case "none_wait":
                return TargetType.NONE_WAIT;
            case "single":
                return TargetType.SINGLE;
            case "area_self":
                return TargetType.AREA_SELF;
            case "area_opponent":
                return TargetType.AREA_OPPONENT;
            case "area_all":
                return TargetType.AREA_ALL;
            case "single_only_opponent":
                return TargetType.SINGLE_ONLY_OPPONENT;
        }

        return TargetType.NONE;
    }

    public void InitBattleEffect()
    {
        // The flag is false only while the dictionary is being reset, so it reads true again as
        // soon as this call returns.
        this.IsPlayerBattleEffectReady = false;
        if (_playerBattleEffect == null)
        {
            _playerBattleEffect = new Dictionary<string, EffectBattle>();
        }
        else
        {
            _playerBattleEffect.Clear();
        }
        this.IsPlayerBattleEffectReady = true;
    }

    public void InitEnemyBattleEffect()
    {
        // Same reset pattern as InitBattleEffect, applied to the enemy dictionary and its flag.
        this.IsEnemyBattleEffectReady = false;
        if (_enemyBattleEffect == null)
        {
            _enemyBattleEffect = new Dictionary<string, EffectBattle>();
        }
        else
        {
            _enemyBattleEffect.Clear();
        }
        this.IsEnemyBattleEffectReady = true;
    }

    public void Initialize()
    {
        // Marks preloading as done without loading anything; InitTouchEffect calls this at its
        // end.
        IsPreInEffectReady = true;
    }

    //前処理
    public void Update()
    {
        // Returns finished effects to the pool. An entry that is on but no longer playing is
        // switched off and its object deactivated, which makes it free for Start again.
        // CMN_INPUT_DRAG_1 is left as it is here.
        for (int i = 0; i < _effectList.Count; i++)
        {
            if (_effectList[i] != null)
            {
                // エフェクト再生中でないならオフにする
                if (_effectList[i].IsOn() && !_effectList[i].IsPlay() && _effectList[i].GetEffectType() != EffectMgr.EffectType.CMN_INPUT_DRAG_1)
                {
                    _effectList[i].Off();
                    _effectList[i].GetGameObjIns().SetActive(false);
                }
            }
        }
    }
    //指定したエフェクトの型が使われていないなら、再生する
    public Effect Start(EffectType type, Vector3 pos, Quaternion rot, int layer = -1)
    {
        // First-fit search: the first entry of the type that is off gets played. When every copy
        // is on, null is returned and nothing plays. A layer of -1 keeps the object's layers; any
        // other value is first applied to the whole hierarchy.
        for(int i = 0; i < _effectList.Count; i++)
        {
            if (_effectList[i].GetEffectType() == type && !_effectList[i].IsOn())
            {
                if (layer != -1)
                {
                    MotionUtils.SetLayerAll(_effectList[i].gameObject, layer);
                }
                _effectList[i].Play(pos, rot);
                return _effectList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Same first-fit rule, passing obj on to Play; returns null when every copy of the type is on.
    /// </summary>
    public Effect Start(EffectType type, Vector3 pos, GameObject obj = null)
    {
        for (int i = 0; i < _effectList.Count; i++)
        {
            if (_effectList[i].GetEffectType() == type && !_effectList[i].IsOn())
            {
                _effectList[i].Play(pos, obj);
                return _effectList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// The entry that Start(type, posX, posY) restarts when every copy of that type is busy.
    /// </summary>
    private Effect _lastCacheEffect = null;

    /// <summary>
    /// Stops the remembered entry, if there is one, and forgets it.
    /// </summary>
    public void ClearLastCacheEffect()
    {
        if (_lastCacheEffect != null)
        {
            _lastCacheEffect.Stop();
        }

        _lastCacheEffect = null;
    }

    /// <summary>
    /// Unlike the other Start overloads, this one returns an effect whenever the pool holds any
    /// copy of the type. With two copies, both on, the first is remembered, stopped, replayed at
    /// the new position and returned. If the second were off, it would play and the cache would be
    /// reset. A cache from an earlier call with the same type is kept, so that same entry is
    /// restarted again.
    /// </summary>
    public Effect Start(EffectType type, float posX, float posY)
    {
        if (_lastCacheEffect != null && _lastCacheEffect.GetEffectType() != type) _lastCacheEffect = null;
        for (int i = 0; i < _effectList.Count; i++)
        {
            if (_effectList[i].GetEffectType() == type && !_effectList[i].IsOn())
            {
                _effectList[i].Play(posX, posY, 0.0f);
                _lastCacheEffect = null;
                return _effectList[i];
            }
            else if (_effectList[i].GetEffectType() == type && _lastCacheEffect == null)
            {
                _lastCacheEffect = _effectList[i];
            }
        }

        if (_lastCacheEffect != null)
        {
            _lastCacheEffect.Stop();
            _lastCacheEffect.Play(posX, posY, 0.0f);
        }

        return _lastCacheEffect;
    }

    /// <summary>
    /// Plays with no position arguments, using the same first-fit rule.
    /// </summary>
    public Effect Start(EffectType type)
    {
        for (int i = 0; i < _effectList.Count; i++)
        {
            if (_effectList[i].GetEffectType() == type && !_effectList[i].IsOn())
            {
                _effectList[i].Play();
                return _effectList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Like Start, but FadeIn is called before Play.
    /// </summary>
    public Effect StartTouchEffect(EffectType type, float posX, float posY)
    {
        for (int i = 0; i < _effectList.Count; i++)
        {
            if (_effectList[i].GetEffectType() == type && !_effectList[i].IsOn())
            {
                _effectList[i].FadeIn();
                _effectList[i].Play(posX, posY, 0.0f);
                return _effectList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Matches by GameObject instead of type and ignores whether the entry is already on, so a
    /// playing entry gets faded in and replayed.
    /// </summary>
    public Effect FadePlay(GameObject obj, float posX, float posY)
    {
        for (int i = 0; i < _effectList.Count; i++)
        {
            if (_effectList[i].gameObject == obj)
            {
                _effectList[i].FadeIn();
                _effectList[i].Play(posX, posY, 0.0f);
                return _effectList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Matches by GameObject and skips null entries; returns null when the object is not in the
    /// pool.
    /// </summary>
    public Effect FadeStop(GameObject obj)
    {
        for (int i = 0; i < _effectList.Count; i++)
        {
            if (_effectList[i] != null && _effectList[i].gameObject == obj)
            {
                _effectList[i].FadeOut();
                return _effectList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Fades only the first entry of the type that is on; other copies of that type keep playing.
    /// </summary>
    public Effect FadeStop(EffectType type)
    {
        for (int i = 0; i < _effectList.Count; i++)
        {
            if (_effectList[i].GetEffectType() == type && _effectList[i].IsOn())
            {
                _effectList[i].FadeOut();
                return _effectList[i];
            }
        }

        return null;
    }

    //指定した型が使われていたなら、停止させる
    public Effect Stop(EffectType type)
    {
        // Stops only the first entry of the type that is on, so stopping several copies takes
        // repeated calls.
        for (int i = 0; i < _effectList.Count; i++)
        {
            if (_effectList[i] != null && _effectList[i].GetEffectType() == type && _effectList[i].IsOn())
            {
                _effectList[i].Stop();
                return _effectList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Routes a buff to the lightweight NtSimpleEffect path instead of a pooled effect. Non-buff
    /// types and a null obj do nothing. STT_LOOP_PROTECTION_2 goes to a sibling named "Shield"
    /// under obj's parent, which is set up with InitProtectionBuff on first use. Every other buff
    /// goes on obj itself, set up with InitBuff. The component is added once and reused by later
    /// calls.
    /// </summary>
    public void CheckSimpleEffect(EffectMgr.EffectType type, GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        if (Zenvalor.NtSimpleEffect.isBuff(type) == false)
        {
            return;
        }
        if (type == EffectMgr.EffectType.STT_LOOP_PROTECTION_2)
        {
            // obj needs a parent here. When no Shield sibling exists, the protection buff is
            // dropped without any effect.
            Transform shield = obj.transform.parent.Find("Shield");
            if (shield != null)
            {
                var simpleEffect = shield.gameObject.GetComponent<Zenvalor.NtSimpleEffect>();
                if (simpleEffect == null)
                {
                    simpleEffect = shield.gameObject.AddComponent<Zenvalor.NtSimpleEffect>();
                    simpleEffect.InitProtectionBuff(shield.gameObject);
                }

                simpleEffect.AddBuff(type, shield.gameObject);
                return;
            }
        }
        else
        {
            var simpleEffect= obj.GetComponent<Zenvalor.NtSimpleEffect>();
            if (simpleEffect == null)
            {
                simpleEffect = obj.AddComponent<Zenvalor.NtSimpleEffect>();
                simpleEffect.InitBuff(obj);
            }
            simpleEffect.AddBuff(type, obj);

        }
    }

    /// <summary>
    /// Mirror of CheckSimpleEffect that calls StopBuff. It may add and initialise the component
    /// just to stop a buff on it.
    /// </summary>
    public void RemoveSimpleBuff(EffectMgr.EffectType type, GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        if (Zenvalor.NtSimpleEffect.isBuff(type) == false)
        {
            return;
        }

        if (type == EffectMgr.EffectType.STT_LOOP_PROTECTION_2)
        {
            Transform shield = obj.transform.parent.Find("Shield");
            if (shield != null)
            {
                var simpleEffect = shield.gameObject.GetComponent<Zenvalor.NtSimpleEffect>();
                if (simpleEffect == null)
                {
                    simpleEffect = shield.gameObject.AddComponent<Zenvalor.NtSimpleEffect>();
                    simpleEffect.InitProtectionBuff(shield.gameObject);
                }
                simpleEffect.StopBuff(type, shield.gameObject);
                return;
            }
        }
        else
        {
            var simpleEffect = obj.GetComponent<Zenvalor.NtSimpleEffect>();
            if (simpleEffect == null)
            {
                simpleEffect = obj.AddComponent<Zenvalor.NtSimpleEffect>();
                simpleEffect.InitBuff(obj);
            }
            simpleEffect.StopBuff(type, obj);
        }
    }

    public Effect StartBuff(EffectType type, GameObject obj)
    {
        //simpleEffectが有効だったら、簡易的なものに切り替える
        if (Zenvalor.NtSimpleEffectMgr.GetInstance().isShowSimpleEffect() && Zenvalor.NtSimpleEffect.isBuff(type))
        {
            CheckSimpleEffect(type, obj);
            return null;
        }
        // When simple effects are on and the type is a buff, the method has already returned null
        // above even though the buff is shown. Otherwise the first free pooled copy is set to
        // follow obj.
        for (int i = 0; i < _effectList.Count; i++)
        {
            if (_effectList[i].GetEffectType() == type && !_effectList[i].IsOn())
            {
                _effectList[i].PlayBuff(obj);
                return _effectList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Has no simple-effect branch, so it takes a pooled copy in every mode.
    /// </summary>
    public Effect StartBuffLookAt(EffectType type, GameObject fromObject, GameObject toObject)
    {
        for (int i = 0; i < _effectList.Count; i++)
        {
            if (_effectList[i].GetEffectType() == type && !_effectList[i].IsOn())
            {
                _effectList[i].StartLookAtEffect(fromObject, toObject);
                return _effectList[i];
            }
        }

        return null;
    }

    public Effect StartBuffLookAtCamera(EffectType type, GameObject fromObject, Camera toCamera)
    {
        //simpleEffectが有効だったら、簡易的なものに切り替える
        if (Zenvalor.NtSimpleEffectMgr.GetInstance().isShowSimpleEffect() && Zenvalor.NtSimpleEffect.isBuff(type))
        {
            CheckSimpleEffect(type, fromObject);
            return null;
        }
        // As in StartBuff, the simple path above puts the buff on fromObject, and toCamera is not
        // used there.
        for (int i = 0; i < _effectList.Count; i++)
        {
            if (_effectList[i].GetEffectType() == type && !_effectList[i].IsOn())
            {
                _effectList[i].StartLookAtCameraEffect(fromObject, toCamera);
                return _effectList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// For buff types, the simple buff is removed first, whatever the current simple-effect
    /// setting, so a buff started in either mode is cleared. Then pooled entries of the type that
    /// follow obj and are on get stopped. Normally only the first match is stopped and returned;
    /// for the two tutorial tap types the loop continues and returns the last match.
    /// </summary>
    public Effect StopBuff(EffectType type, GameObject obj)
    {
        if (Zenvalor.NtSimpleEffect.isBuff(type))
        {
            RemoveSimpleBuff(type, obj);
        }
        Effect returnEffect = null;
        for (int i = 0; i < _effectList.Count; i++)
        {
            if (_effectList[i].GetEffectType() == type && _effectList[i].GetChaseObjIns() == obj && _effectList[i].IsOn())
            {
                _effectList[i].StopBuff();
                returnEffect = _effectList[i];
                
                if ((type == EffectType.CMN_TUTORIAL_TAP_1) || (type == EffectType.CMN_TUTORIAL_TAP_2))
                {
                    //スキップ：タップ エフェクトは複数オンになることがあるようで、
                    //ここでreturnしていると、残ってるのに止まっていないように見えるバグが発生して、
                    //次の確認ダイアログが決定不可能になり、チュートリアルが進行不能になるので
                    //スキップ：タップ エフェクトは複数ある前提で同時に止めるよう対応
                }
                else
                {
                    return _effectList[i];
                }
            }
        }

        if (returnEffect != null )
        {
            return returnEffect;
        }

        return null;
    }

    /// <summary>
    /// Returns the playing pooled entry of the type that follows obj, or null; buffs shown through
    /// the simple path are not found here.
    /// </summary>
    public Effect CheckPlayBuff(EffectType type, GameObject obj)
    {
        for (int i = 0; i < _effectList.Count; i++)
        {
            if (_effectList[i].GetEffectType() == type && _effectList[i].GetChaseObjIns() == obj && _effectList[i].IsOn())
            {
                return _effectList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// A second call returns early while the container exists. The container is parented under
    /// GameMgr's manager object, not under the game transform used for the main container.
    /// </summary>
    public void SetupEffectContainer()
    {
        if (_battleEffectContainer != null)
            return;

        GameMgr.GetIns().GetPrefabMgr().Load("Prefab/Container/_BattleEffectContainer");
        _battleEffectContainer = UnityEngine.Object.Instantiate(GameMgr.GetIns().GetPrefabMgr().Get("Prefab/Container/_BattleEffectContainer")) as GameObject;
        _battleEffectContainer.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;
        GameMgr.GetIns().GetPrefabMgr().UnLoad("Prefab/Container/_BattleEffectContainer");
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, but the field is cleared at once, so
    /// SetupEffectContainer can build a new container straight away.
    /// </summary>
    public void DestroyBattleEffectContainer()
    {
        if (_battleEffectContainer != null)
        {
            UnityEngine.Object.Destroy(_battleEffectContainer);
        }

        _battleEffectContainer = null;
    }

    /// <summary>
    /// DestroyImmediate removes the container within this call, and the field is cleared only when
    /// there was one to destroy.
    /// </summary>
    public void ImmediateDestroyBattleEffectContainer()
    {
        if (_battleEffectContainer != null)
        {
            UnityEngine.Object.DestroyImmediate(_battleEffectContainer);
            _battleEffectContainer = null;
        }
    }

    /// <summary>
    /// Removes every battle field effect created by InitCommonEffect with isBattle from the pool
    /// and destroys its object. Entries already destroyed elsewhere are skipped, and the tracking
    /// list is emptied at the end.
    /// </summary>
    public void ClearBattleFeildEffect()
    {
        for (int i = 0; i < _battleFieldEffectList.Count; i++)
        {
            GameObject effectObj = _battleFieldEffectList[i];
            if (effectObj != null)
            {
                _effectList.Remove(effectObj.GetComponent<Effect>());
                UnityEngine.Object.Destroy(effectObj);
            }
        }

        _battleFieldEffectList.Clear();
    }

    public void RestUnneededEffect()
    {
        // Destroys every Effect under the container, inactive ones included, that is no longer in
        // the pool, such as those taken out through RemoveEffectList. Count() is the LINQ
        // extension on the array.
        Effect[] effectArray = this.EffectContainer.GetComponentsInChildren<Effect>(true);
        for (int i = 0; i < effectArray.Count(); i++)
        {
            if (_effectList.Contains(effectArray[i]) == false)
            {
                UnityEngine.Object.Destroy(effectArray[i].gameObject);
            }
        }
    }

    public void RemoveEffectList(Effect effect)
    {
        // Takes the effect out of the pool without stopping or destroying it; RestUnneededEffect
        // destroys it later if it is still under the container.
        _effectList.Remove(effect);
    }
    /// <summary>
    /// Initialised where it is declared, so ClearBattleFeildEffect and the battle branch of
    /// InitCommonEffect can use it before any other setup.
    /// </summary>
    IList<GameObject> _battleFieldEffectList = new List<GameObject>();

    public EffectBattle GetEffectBattle(string key)
    {
        // The indexer throws KeyNotFoundException for a missing key, and this class only ever
        // clears the dictionary.
        return _playerBattleEffect[key];
    }

    public EffectBattle GetEnemyEffectBattle(string key)
    {
        // Same indexer lookup on the enemy dictionary, which throws for a missing key.
        return _enemyBattleEffect[key];
    }
}
