/*
 * Builds and animates the battle field with ID 31, and is the base class for Nat4Field, which
 * reuses its camera opening. BattleFieldBuild waits for the field object, then registers three
 * particle systems under "gimic_on1", "gimic_on2" and "shake_1". It sets IsLoadDone only inside
 * the shader setup callback. The tap gimmick is a cycle kept in _gimicCntDictionary: three taps
 * light successive child particles, and a fourth stops them and pauses two seconds before the
 * count resets. The opening coroutine flies the camera from a fixed pose into the battle pose.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using brameren.Extensions;

/// <summary>
/// バトル背景(天の採掘場)
/// </summary>
public class NateField : BackGroundBase
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
	public NateField(string bgmId = "NONE") : base(bgmId){}
    
    /// <summary>
    /// フィールドID
    /// </summary>
    public override int FieldId
    {
        get { return 31; }
    }

    /// <summary>
    /// バトル背景を生成
    /// </summary>
    protected override void BattleFieldBuild()
    {
        BattleCoroutine.GetInstance().StartCoroutine(ObjectChecker(0.5f, _str3DFieldPath,
            () =>
            {
                //3Dフィールド完成
                Field = GameObject.Find(_str3DFieldPath);
                Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;
                GimicAudioList = Field.GetComponent<AudioList>().GimicAudioList;

                //3Dオブジェクト登録
                _fieldModel = Field.transform.Find("md_bf_nate_root").gameObject;
                // FieldId is virtual, so this finds "Particles31" here, but it would follow a
                // subclass's ID if a subclass ran this method.
                _fieldParticles = _fieldModel.transform.Find("Particles" + FieldId).gameObject;
                _fieldParticleSystemDictionary.Add("gimic_on1", _fieldParticles.transform.Find("gimic_on1").GetComponent<ParticleSystem>());
                _fieldParticleSystemDictionary.Add("gimic_on2", _fieldParticles.transform.Find("gimic_on2").GetComponent<ParticleSystem>());
                _fieldParticleSystemDictionary.Add("shake_1", _fieldParticles.transform.Find("shake_1").GetComponent<ParticleSystem>());

                // The particle root is the only object this method adds to _fieldObjDictionary, so
                // it is the one object this method contributes to the shader list.
                _fieldObjDictionary.Add(_fieldParticles.name, _fieldParticles);

                //最終的にタップしたオブジェクトのマテリアルにだけwhiteパーティクル表示をするのに必要マテリアル
                var keyList = new List<string>(_fieldObjDictionary.Keys);
                List<GameObject> materialChangeObj = new List<GameObject>();
                for (int i = 0; i < _fieldObjDictionary.Count; i++)
                {
                    materialChangeObj.Add(_fieldObjDictionary[keyList[i]]);
                }
                // IsLoadDone is set last, inside this callback, so it becomes true only after both
                // the object check callback and the shader callback have run.
                GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(materialChangeObj, () =>
                {
                    SetShaderGlobalColorBG = Field.transform.Find("SetMaterialColorBGManager").GetComponent<SetShaderGlobalColorBG>();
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
        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_31, pos);
    }

    /// <summary>
    /// タップ時のエフェクトを表示
    /// </summary>
    /// <param name="areaId">タップ領域ID</param>
    /// <param name="pos">タップ位置</param>
    public override void StartFieldTapEffect(int areaId, Vector3 pos) 
    {
        base.StartFieldTapEffect(areaId, pos);

        // Areas 1 and 2 each get their own effect. Any other areaId gets only the base class
        // handling.
        switch (areaId) 
        {
            case 1:
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_31_1, pos);
                break;
            case 2:
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_31_2, pos);
                break;
        }
    }

    /// <summary>
    /// バトル開始時の演出(使われる可能性がある処理)
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator RunFieldOpening()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySeByStr(string.Format("se_field_{0}_appear_1", _str3DFieldNo), "se_field_" + _str3DFieldNo);

        // The camera first snaps to a fixed local pose, so the opening always starts from the same
        // view whatever the camera showed before.
        _battleCamera.Camera.transform.localPosition = new Vector3(1680f, -475f, -226f);
        _battleCamera.Camera.transform.localRotation = Quaternion.Euler(new Vector3(-16f, -63f, 82f));

        // Both tweens work in local space and last 2 seconds, matching the 2-second wait below, so
        // the second leg starts as the first ends.
        iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", new Vector3(57f, -54f, 30f), "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
        iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", new Vector3(-20f, -110f, 98f), "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));

        yield return new WaitForSeconds(2f);
        // The second leg returns to the stored battle camera pose over 2 seconds. The coroutine
        // waits zero seconds afterwards, so it finishes while this tween is still running.
        iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", _battleCamera.BattleCameraPos, "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
        iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", _battleCamera.BattleCameraRot, "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
        yield return new WaitForSeconds(0f);
    }
    
    /// <summary>
    /// ギミックの演出(使われる可能性がある処理)
    /// </summary>
    /// <param name="obj">タップ領域</param>
    protected override IEnumerator RunFieldGimic(GameObject obj)
    {
        switch (obj.tag)
        {
            //黄色の輝きを発するギミック
            case "FieldGimic1":
                // Counts 0 to 2 are the lighting steps. The count is raised first and count - 1
                // picks the child, so taps one to three play children 0, 1 and 2 of both gimic_on1
                // and gimic_on2. Each of those needs at least three children.
                if (_gimicCntDictionary[obj.tag] >= 0 && _gimicCntDictionary[obj.tag] < 3)
                {
                    _gimicCntDictionary[obj.tag]++;
                    _fieldParticleSystemDictionary["gimic_on1"].transform.GetChild(_gimicCntDictionary[obj.tag] - 1).GetComponent<ParticleSystem>().Play();
                    _fieldParticleSystemDictionary["gimic_on2"].transform.GetChild(_gimicCntDictionary[obj.tag] - 1).GetComponent<ParticleSystem>().Play();

                    GameMgr.GetIns().GetSoundMgr().PlaySeByStr(string.Format("se_field_{0}_gim_1", _str3DFieldNo), "se_field_" + _str3DFieldNo);
                }
                else if (_gimicCntDictionary[obj.tag] == 3)
                {
                    // Raising the count to 4 before the wait blocks both branches, so taps during
                    // the 2 seconds do nothing. Only gimic_on1's children are stopped in the loop
                    // below.
                    _gimicCntDictionary[obj.tag]++;
                    
                    for (int i = 0; i < _fieldParticleSystemDictionary["gimic_on1"].transform.childCount; i++)
                    {
                        _fieldParticleSystemDictionary["gimic_on1"].transform.GetChild(i).GetComponent<ParticleSystem>().Stop(); 
                    }

                    GameMgr.GetIns().GetSoundMgr().PlaySeByStr(string.Format("se_field_{0}_gim_2", _str3DFieldNo), "se_field_" + _str3DFieldNo);

                    yield return new WaitForSeconds(2f);
                    // Resetting to 0 restarts the cycle, so the next tap lights child 0 again.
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
        // This shake only plays shake_1; Nat4Field's override also fires its animators.
        _fieldParticleSystemDictionary["shake_1"].Play();
        yield return new WaitForSeconds(0f);
    }
}
