/*
 * Builds the battle background for field ID 20 once its 3D object is present. It reparents the
 * object under the game manager and collects its audio list, model, particle root and two named
 * particle systems. It then passes every registered field object to the effect manager's shader
 * setup. Load completion is signalled only from that setup's callback.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プリズムが騒がしくなってる感じのなにか
/// </summary>
public class PlazRiotingField : PlazField
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public PlazRiotingField(string bgmId = "NONE") : base(bgmId)
    {
    }

    /// <summary>
    /// フィールドのID
    /// </summary>
    public override int FieldId
    {
        get { return 20; }
    }

    /// <summary>
    /// フィールドのエフェクトID
    /// </summary>
    public override int FieldEffectId
    {
        get { return 20; }
    }

    /// <summary>
    /// バトルフィールド用背景の構築
    /// </summary>
    protected override void BattleFieldBuild()
    {
        // Everything inside this lambda runs only when ObjectChecker invokes it. GameObject.Find
        // returns null when nothing is at _str3DFieldPath, and the next lines would then throw.
        BattleCoroutine.GetInstance().StartCoroutine(ObjectChecker(0.5f, _str3DFieldPath, () => {

            Field = GameObject.Find(_str3DFieldPath);
            Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;
            GimicAudioList = Field.GetComponent<AudioList>().GimicAudioList;
            _fieldModel = Field.transform.Find("md_bf_plz2_root").gameObject;
            _fieldParticles = _fieldModel.transform.Find("Particles20").gameObject;
            // Dictionary.Add throws on a duplicate key, so running this callback twice against the
            // same dictionary would fail at "gimic_1".
            _fieldParticleSystemDictionary.Add("gimic_1", _fieldParticles.transform.Find("gimic_1").GetComponent<ParticleSystem>());
            _fieldParticleSystemDictionary.Add("shake_1", _fieldParticles.transform.Find("shake_1").GetComponent<ParticleSystem>());
            
            // The keys are copied into a list so they can be read by index. objs ends up holding
            // every value of _fieldObjDictionary in key enumeration order.
            var keys = new List<string>(_fieldObjDictionary.Keys);
            var objs = new List<GameObject>();
            for (int i = 0; i < _fieldObjDictionary.Count; i++)
            {
                objs.Add(_fieldObjDictionary[keys[i]]);
            }
            GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(objs, () =>
            {
                SetShaderGlobalColorBG = Field.transform.Find("SetMaterialColorBGManager").GetComponent<SetShaderGlobalColorBG>();
                // IsLoadDone is set only here, after the shader setup has called back and the
                // background color manager has been looked up.
                IsLoadDone = true;
            }, true, true);

        }));
    }
}
