/*
 * Builds and animates the battle field with ID 34 as a subclass of NateField. It replaces the
 * build, set and tap effects, the tap gimmick and the shake, and keeps NateField's camera opening.
 * BattleFieldBuild fills the object, animator and particle dictionaries under "lid", "big",
 * "gimic_1" and "shake". RunFieldGimic and RunFieldShake look up those keys, so they depend on the
 * build callback having run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using brameren.Extensions;

/// <summary>
/// バトル背景(冒険の街の街並み)
/// </summary>
public class Nat4Field : NateField
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
	public Nat4Field(string bgmId = "NONE") : base(bgmId){}
    
    /// <summary>
    /// フィールドID
    /// </summary>
    public override int FieldId
    {
        get { return 34; }
    }

    /// <summary>
    /// バトル背景を生成
    /// </summary>
    protected override void BattleFieldBuild()
    {
        // Everything below runs inside the callback given to ObjectChecker, so this method sets
        // IsLoadDone only once that callback and the nested shader callback have run.
        BattleCoroutine.GetInstance().StartCoroutine(ObjectChecker(0.5f, _str3DFieldPath,
            () =>
            {
                //3Dフィールド完成
                Field = GameObject.Find(_str3DFieldPath);
                Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;
                GimicAudioList = Field.GetComponent<AudioList>().GimicAudioList;

                //3Dオブジェクト登録
                _fieldModel = Field.transform.Find("md_bf_nat4_root").gameObject;
                _fieldParticles = _fieldModel.transform.Find("Particles34").gameObject;
                // This method puts three entries in _fieldObjDictionary: these two objects plus
                // the particle root added below. All three then receive the shader change.
                _fieldObjDictionary.Add("lid", _fieldModel.transform.Find("md_bf_nat4_01_pipemove_lid").gameObject);
                _fieldObjDictionary.Add("big", _fieldModel.transform.Find("md_bf_nat4_01_pipemove_big").gameObject);

                m_FieldAnimatorDictionary.Add("big", _fieldObjDictionary["big"].GetComponent<Animator>());
                m_FieldAnimatorDictionary.Add("lid", _fieldObjDictionary["lid"].GetComponent<Animator>());

                _fieldParticleSystemDictionary.Add("gimic_1", _fieldParticles.transform.Find("gimic_1").GetComponent<ParticleSystem>());
                _fieldParticleSystemDictionary.Add("shake", _fieldParticles.transform.Find("shake").GetComponent<ParticleSystem>());

                _fieldObjDictionary.Add(_fieldParticles.name, _fieldParticles);

                //最終的にタップしたオブジェクトのマテリアルにだけwhiteパーティクル表示をするのに必要マテリアル
                var keyList = new List<string>(_fieldObjDictionary.Keys);
                // Copies every value of _fieldObjDictionary, including any entries already present
                // before this method, into the list handed to SetUIParticleShader.
                List<GameObject> materialChangeObj = new List<GameObject>();
                for (int i = 0; i < _fieldObjDictionary.Count; i++)
                {
                    materialChangeObj.Add(_fieldObjDictionary[keyList[i]]);
                }
                GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(materialChangeObj, () =>
                {
                    SetShaderGlobalColorBG = Field.transform.Find("SetMaterialColorBGManager").GetComponent<SetShaderGlobalColorBG>();
                    // IsLoadDone is set only after SetShaderGlobalColorBG has been found, so code
                    // waiting on it also sees that component assigned.
                    IsLoadDone = true;
                }, true, true);
            }
        ));
    }

    /// <summary>
    /// 配置時のエフェクトを表示
    /// </summary>
    /// <param name="pos">配置時のエフェクト表示</param>
    public override void StartFieldSetEffect(Vector3 pos) 
    {
        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_34, pos);
    }

    /// <summary>
    /// タップ時のエフェクトを表示
    /// </summary>
    /// <param name="areaId">タップ領域ID</param>
    /// <param name="pos">タップ位置</param>
    public override void StartFieldTapEffect(int areaId, Vector3 pos) 
    {
        // base is NateField's override, so a tap on area 1 or 2 also starts CMN_FIELD_TAP_31_1 or
        // CMN_FIELD_TAP_31_2. The field 34 tap effect below plays for every area.
        base.StartFieldTapEffect(areaId, pos);
        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_34_1, pos);
    }

    /// <summary>
    /// ギミックの演出(使われる可能性がある処理)
    /// </summary>
    /// <param name="obj">タップ領域</param>
    protected override IEnumerator RunFieldGimic(GameObject obj)
    {
        switch (obj.tag)
        {
            //LIDがOPENモーション
            case "FieldGimic1":
                if (_gimicCntDictionary[obj.tag] == 0)
                {
                    // The counter works as a busy flag. It is raised to 1 before any wait, so taps
                    // during the 8 seconds skip this branch until it returns to 0.
                    _gimicCntDictionary[obj.tag]++;
                    // Range with int bounds excludes the upper value, so randomValue is 0 or 1.
                    // The lid opens on about half of the accepted taps, and on 1 the counter
                    // resets at once.
                    int randomValue = UnityEngine.Random.Range(0, 2);
                  
                    if (randomValue == 0)
                    {
                        GameMgr.GetIns().GetSoundMgr().PlaySeByStr(string.Format("se_field_{0}_gim_1", _str3DFieldNo), "se_field_" + _str3DFieldNo);
                        m_FieldAnimatorDictionary["lid"].SetTrigger("Open");
                        _fieldParticleSystemDictionary["gimic_1"].Play();
                        yield return new WaitForSeconds(8f);
                    }
                    _gimicCntDictionary[obj.tag] = 0;
                }
                break;
        }

        yield return new WaitForSeconds(0f);
    }

    /// <summary>
    /// 画面振動の演出(使われる可能性がある処理)
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator RunFieldShake()
    {
        // Shake fires Impact on both animators and plays the shake particles, regardless of the
        // gimmick counter.
        m_FieldAnimatorDictionary["big"].SetTrigger("Impact");
        m_FieldAnimatorDictionary["lid"].SetTrigger("Impact");
        _fieldParticleSystemDictionary["shake"].Play();
        yield return new WaitForSeconds(0f);
    }
}
