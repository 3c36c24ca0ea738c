using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A 3D battle field: it loads its scene object, plays its opening, answers taps on its props
/// (gimmicks), shakes with heavy blows and plays its music. Each field says what it loads and
/// how it moves.
/// </summary>
public abstract class BackGroundBase
{
    /// <summary>Seconds between two looks for the field's object while it loads.</summary>
    public const float OBJECT_CHECK_INTERVAL = 0.5f;

    /// <summary>True once the field's object is built; a field sets it when its build ends.</summary>
    public static bool IsLoadDone { get; set; }

    protected readonly string _bgmId;
    protected readonly string _str3DFieldNo;
    protected readonly string _str3DFieldPath;
    protected readonly BattleCamera _battleCamera;
    protected readonly BattleManagerBase m_BtlMgrIns;

    protected GameObject Field;
    protected GameObject _fieldModel;
    protected GameObject _fieldParticles;
    protected string[] GimicAudioList;
    protected readonly Dictionary<string, GameObject> _fieldObjDictionary = new Dictionary<string, GameObject>();
    protected readonly Dictionary<string, ParticleSystem> _fieldParticleSystemDictionary = new Dictionary<string, ParticleSystem>();
    protected readonly Dictionary<string, Animator> m_FieldAnimatorDictionary = new Dictionary<string, Animator>();
    /// <summary>How far each gimmick (by its tag) has been tapped through.</summary>
    protected readonly Dictionary<string, int> _gimicCntDictionary = new Dictionary<string, int>();
    /// <summary>Seconds until a field with random moves makes its next one.</summary>
    protected float m_RandomActionTime = 20.0f;

    /// <summary>The object that fades the field's colour while a card is chosen.</summary>
    public SetShaderGlobalColorBG SetShaderGlobalColorBG { get; protected set; }

    /// <summary>Whether the field makes random moves of its own.</summary>
    public bool IsFieldRandom { get; set; }

    protected BackGroundBase(string bgmId = "NONE")
    {
        _bgmId = bgmId;
        _str3DFieldNo = FieldId.ToString("D2");
        _str3DFieldPath = "BattleField_" + _str3DFieldNo + "(Clone)";
        m_BtlMgrIns = BattleManagerBase.GetIns();
        _battleCamera = m_BtlMgrIns != null ? m_BtlMgrIns.BattleCamera : null;
        IsLoadDone = false;
    }

    public abstract int FieldId { get; }

    /// <summary>The field whose effects this one uses; its own by default.</summary>
    public virtual int FieldEffectId { get { return FieldId; } }

    protected abstract void BattleFieldBuild();
    protected abstract IEnumerator RunFieldOpening();
    /// <summary>A tap on one of the field's props; a field without such props does nothing.</summary>
    protected virtual IEnumerator RunFieldGimic(GameObject obj)
    {
        yield break;
    }
    protected abstract IEnumerator RunFieldShake();

    /// <summary>Assets the field loads from outside its own folders; they are released with it.</summary>
    protected virtual List<string> CollectAdditionalAssets()
    {
        return new List<string>();
    }

    /// <summary>The assets of the field: its own object and whatever it adds.</summary>
    public List<string> CollectAssets()
    {
        var assets = new List<string> { Cute.Toolbox.ResourcesManager.GetAssetTypePath("BattleField_" + _str3DFieldNo, Cute.ResourcesManager.AssetLoadPathType.Uilang3DField) };
        assets.AddRange(CollectAdditionalAssets());
        return assets;
    }

    /// <summary>Loads the field's assets, then builds it.</summary>
    public void Build()
    {
        Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(CollectAssets(), BattleFieldBuild);
    }

    /// <summary>
    /// Looks for the object at path every interval seconds; once it exists, runs onFound.
    /// </summary>
    public static IEnumerator ObjectChecker(float interval, string path, Action onFound)
    {
        while (GameObject.Find(path) == null)
        {
            yield return new WaitForSeconds(interval);
        }
        onFound?.Invoke();
    }

    public void StartFieldOpening()
    {
        BattleCoroutine.GetInstance().StartCoroutine(RunFieldOpening());
    }

    public void StartFieldShake()
    {
        BattleCoroutine.GetInstance().StartCoroutine(RunFieldShake());
    }

    /// <summary>A tap on one of the field's props: the prop's gimmick plays.</summary>
    public void StartFieldGimic(GameObject obj)
    {
        if (!_gimicCntDictionary.ContainsKey(obj.tag))
        {
            _gimicCntDictionary[obj.tag] = 0;
        }
        BattleCoroutine.GetInstance().StartCoroutine(RunFieldGimic(obj));
    }

    /// <summary>A tap on the field's ground, in one of its areas.</summary>
    public virtual void StartFieldTapEffect(int areaId, Vector3 pos)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySeByStr("se_field_tap", "se_field_common");
    }

    /// <summary>The effect where a card is set down on the field.</summary>
    public virtual void StartFieldSetEffect(Vector3 pos)
    {
    }

    /// <summary>Counts down to the field's next random move; fields with such moves make them.</summary>
    public virtual void UpdateFieldRandom()
    {
    }

    /// <summary>Plays the battle music: the field's own, or the one the battle named.</summary>
    public void PlayBgm()
    {
        string bgm = _bgmId != "NONE" ? _bgmId : "bgm_battle_field_" + _str3DFieldNo;
        GameMgr.GetIns().GetSoundMgr().PlayBGM(bgm);
    }

    /// <summary>Removes the field's object.</summary>
    public void Dispose()
    {
        if (Field != null)
        {
            UnityEngine.Object.Destroy(Field);
            Field = null;
        }
        _fieldObjDictionary.Clear();
        _fieldParticleSystemDictionary.Clear();
        m_FieldAnimatorDictionary.Clear();
        _gimicCntDictionary.Clear();
    }
}
