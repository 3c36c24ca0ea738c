/*
 * Builds and animates the gate battle background with the same wait, register and shader pattern
 * as the other fields. It registers three particle systems but adds no objects to
 * _fieldObjDictionary, so the shader step only gets what that dictionary already held. The opening
 * holds a fixed camera pose for 2s and then tweens to the battle pose. The gimmick plays a plasma
 * particle under a 1.5s busy flag, and the shake plays one particle.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///背景フィールド管理("エリアNo."フィールド)
/// </summary>
public class GateField : BackGroundBase
{
    ///////////////////
    #region 変数
    #endregion 変数


    ///////////////////
    #region パブリック変数

    public GateField(string bgmId = "NONE") : base(bgmId)
    {
    }

    /// <summary>
    /// フィールドID
    /// </summary>
    public override int FieldId { get { return (int)BattleDefine.FIELD_ID.WHOLE_EARTH; } }

    #endregion パブリック変数


    ///////////////////
    #region パブリック関数
    #endregion ///////////


    ///////////////////
    #region プライベート関数

    /// <summary>
    /// 3Dフィールド構築
    /// </summary>
    protected override void BattleFieldBuild()
    {
        // 3D背景設定
        BattleCoroutine.GetInstance().StartCoroutine(ObjectChecker(0.5f, _str3DFieldPath, () =>
        {

            //ギミックSEの取得
            Field = GameObject.Find(_str3DFieldPath);
            Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;
            GimicAudioList = Field.GetComponent<AudioList>().GimicAudioList;

            // Model を探す.
            _fieldModel = Field.transform.Find("md_bf_gate_01").gameObject;
            // Particles08 is used only to find the three particle children. Unlike in other
            // fields, it is not stored in the object dictionary.
            _fieldParticles = _fieldModel.transform.Find("Particles08").gameObject;

            // パーティクルシステム
            _fieldParticleSystemDictionary.Add("plasma_gimic_1", _fieldParticles.transform.Find("plasma_gimic_1").GetComponent<ParticleSystem>());
            _fieldParticleSystemDictionary.Add("opening", _fieldParticles.transform.Find("opening").GetComponent<ParticleSystem>());
            _fieldParticleSystemDictionary.Add("shake", _fieldParticles.transform.Find("shake").GetComponent<ParticleSystem>());
            // No entries are added to _fieldObjDictionary in this class, so this list can be empty
            // when the dictionary starts empty.
            var keysList = new List<string>(_fieldObjDictionary.Keys);
            List<GameObject> fieldObjList = new List<GameObject>();
            for (int i = 0; i < _fieldObjDictionary.Count; i++)
            {
                fieldObjList.Add(_fieldObjDictionary[keysList[i]]);
            }
            GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(fieldObjList, () =>
            {
                // フィールド変更用マネージャー
                SetShaderGlobalColorBG = Field.transform.Find("SetMaterialColorBGManager").GetComponent<SetShaderGlobalColorBG>();
                // The load flag is set only after the shader callback runs and
                // SetShaderGlobalColorBG is found.
                IsLoadDone = true;
            }, true, true);

        }));
    }

    /// <summary>
    /// フィールドをタップした際の演出を再生する
    /// 各背景クラスで処理を実装
    /// </summary>
    /// <param name="areaId">AreaId</param>
    /// <param name="pos">タップ座標</param>
    public override void StartFieldTapEffect(int areaId, Vector3 pos)
    {
        base.StartFieldTapEffect(areaId, pos);
        // Plays the same effect for every areaId, after the base effect.
        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_8_1, pos, null);
    }

    /// <summary>
    /// 3Dフィールドを設定する際の演出を再生する
    /// </summary>
    /// <param name="pos">座標</param>
    public override void StartFieldSetEffect(Vector3 pos)
    {
        // 演出再生
        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_8, pos, null);
    }



    protected override System.Collections.IEnumerator RunFieldOpening()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySeByStr(string.Format("se_field_{0}_appear_1", _str3DFieldNo), "se_field_" + _str3DFieldNo);
        _fieldParticleSystemDictionary["opening"].Play();

        // カメラ位置
        _battleCamera.Camera.transform.localPosition = new Vector3(-20, 80, 700);
        // The pose is set directly, with no tween, so the opening first shows the gate from this
        // fixed view.
        _battleCamera.Camera.transform.localRotation = Quaternion.Euler(new Vector3(-10, 0, 0));

        // The camera stays still for 2s while the opening particles play.
        yield return new WaitForSeconds(2.0f);

        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CAMERA_ZOOM_OUT);

        // A single 2s easeInOutExpo leg in local space moves the camera to the battle pose. The
        // coroutine returns right after starting it, without waiting.
        iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", _battleCamera.BattleCameraPos, "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
        iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", _battleCamera.BattleCameraRot, "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));

        yield return new WaitForSeconds(0.0f);
    }

    protected override System.Collections.IEnumerator RunFieldGimic(GameObject obj)
    {
        switch (obj.tag)
        {
            case "FieldGimic1":
                // A counter of 0 means idle. The indexer throws KeyNotFoundException if
                // "FieldGimic1" has no entry.
                if (_gimicCntDictionary[obj.tag] == 0)
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySeByStr(string.Format("se_field_{0}_gim_1", _str3DFieldNo), "se_field_" + _str3DFieldNo);
                    ++_gimicCntDictionary[obj.tag];
                    _fieldParticleSystemDictionary["plasma_gimic_1"].Play();
                    yield return new WaitForSeconds(1.5f);


                    // The reset comes 1.5s after the plasma starts, so taps during that window are
                    // ignored.
                    _gimicCntDictionary[obj.tag] = 0;
                }
                break;
        }

        yield return new WaitForSeconds(0.0f);
    }

    /// <summary>
    /// Shake only plays the "shake" particle system. No animators are used.
    /// </summary>
    protected override System.Collections.IEnumerator RunFieldShake()
    {
        // ゆれるパーティクル再生
        _fieldParticleSystemDictionary["shake"].Play();

        yield return new WaitForSeconds(0.0f);
    }

    #endregion ///////////////////
}
