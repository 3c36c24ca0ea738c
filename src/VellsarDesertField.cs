/*
 * Builds and animates the desert battlefield in the same pattern as the other fields.
 * BattleFieldBuild reparents the found field object, registers the shake, start and gimic_1
 * particle systems by key, runs the UI particle shader setup and sets IsLoadDone last. The opening
 * plays the start particles and flies the camera from a far start pose to a midpoint, then on to
 * the battle pose. The gimmick fires at most once per 3-second window, and the field shake plays
 * the shake particles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SgLibNetFramework;
using Wizard.Battle.View.Vfx;
using Wizard.Battle.View.Spine;

/// <summary>
/// <para>ヴェルサルの砂漠</para>
/// </summary>
public class VellsarDesertField : BackGroundBase
{
	/// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="bgmId">BGM ID</param>
    public VellsarDesertField(string bgmId = "NONE") : base(bgmId) { }

    /// <summary>
    /// <para>フィールドID</para>
    /// </summary>
    public override int FieldId
    {
        // This id matches the CMN_FIELD_SET_43 and CMN_FIELD_TAP_43_1 effect types used below.
        get { return 43; }
    }

    /// <summary>
    /// <para>戦場フィールド構築処理</para>
    /// </summary>
    protected override void BattleFieldBuild(){
        BattleCoroutine.GetInstance().StartCoroutine(
            ObjectChecker(0.5f, _str3DFieldPath, () => {
                //フィールドオブジェクト取得
                Field = GameObject.Find(_str3DFieldPath);
                // The lookups below assume GameObject.Find located the field and that every named
                // child exists; a missing one makes the chained member access throw.
                Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;

                ////ギミックサウンド取得
                GimicAudioList = Field.GetComponent<AudioList>().GimicAudioList;

                //フィールドモデル取得
                _fieldModel = Field.transform.Find("md_bf_0043_root").gameObject;

                //フィールドパーティクル取得
                _fieldParticles = _fieldModel.transform.Find("Particles43").gameObject;
                // These three keys are the ones read by RunFieldOpening, RunFieldGimic and
                // RunFieldShake. Add throws if a key is already present, so the build must run
                // once per instance.
                _fieldParticleSystemDictionary.Add("shake", _fieldParticles.transform.Find("shake").GetComponent<ParticleSystem>());
                _fieldParticleSystemDictionary.Add("start", _fieldParticles.transform.Find("start").GetComponent<ParticleSystem>());
                _fieldParticleSystemDictionary.Add("gimic_1", _fieldParticles.transform.Find("gimic_1").GetComponent<ParticleSystem>());

                // This build adds nothing to _fieldObjDictionary, so the list passed on holds only
                // entries the dictionary already had, possibly none.
                List<string> fieldObjKeys = new List<string>(_fieldObjDictionary.Keys);
                List<GameObject> uiParticles = new List<GameObject>();
                for(int cnt = 0; cnt < _fieldObjDictionary.Count; cnt++){
                    uiParticles.Add( _fieldObjDictionary[fieldObjKeys[cnt]]);
                }
                GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(uiParticles, () => {
                    //マテリアル色制御のマネージャー取得
                    SetShaderGlobalColorBG = Field.transform.Find("SetMaterialColorBGManager").GetComponent<SetShaderGlobalColorBG>();
                    
                    // This is set last, inside the shader callback, after SetShaderGlobalColorBG
                    // has been assigned.
                    IsLoadDone = true;
                });
            })
        );
    }

    /// <summary>
    /// <para>フィールドセットエフェクト開始</para>
    /// </summary>
    /// <param name="pos">初期座標</param>
    public override void StartFieldSetEffect(Vector3 pos) {
        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_43, pos);
    }

    /// <summary>
    /// <para>フィールドのタップエフェクトを表示</para>
    /// </summary>
    /// <param name="areaId">エリアID</param>
    /// <param name="pos">初期座標</param>
    public override void StartFieldTapEffect(int areaId, Vector3 pos) {
        base.StartFieldTapEffect(areaId, pos);
        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_43_1, pos);
    }

    /// <summary>
    /// <para>フィールド音・パーティクル・アニメーション処理</para>
    /// </summary>
    protected override IEnumerator RunFieldOpening(){
        GameMgr.GetIns().GetSoundMgr().PlaySeByStr("se_field_" + _str3DFieldNo + "_appear_1", "se_field_" + _str3DFieldNo, 0.0f, 0);
        // The start particles play together with the appear sound, before the camera is placed.
        _fieldParticleSystemDictionary["start"].Play();
        
    	// The camera is placed at a distant fixed pose in local space, and the first tween starts
    	// from here.
    	_battleCamera.Camera.transform.localPosition = new Vector3(-2810.0f, 1044.0f, 51.0f);
        _battleCamera.Camera.transform.localRotation = Quaternion.Euler(new Vector3(20.5f, 73.0f, -96.0f));

        // Move and rotate share the 2-second quad ease, and the wait matches it, so the second
        // stage begins from the midpoint pose.
        iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", new Vector3(-218.0f, 123.0f, -36.3f), "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
        iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", new Vector3(18.5f, 95.0f, -88.0f), "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
        yield return new WaitForSeconds(2.0f);
        
        // This stage uses an expo ease toward the battle pose held by _battleCamera. The zero wait
        // lets the coroutine finish while the camera is still moving.
        iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", _battleCamera.BattleCameraPos, "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
        iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", _battleCamera.BattleCameraRot, "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
        yield return new WaitForSeconds(0.0f);
    }

    /// <summary>
    /// <para>フィールド音・パーティクル・アニメーション処理</para>
    /// </summary>
    protected override IEnumerator RunFieldGimic(GameObject obj){
        switch(obj.tag){
            case "FieldGimic1":
                // Only a count of 0 triggers the gimmick. Raising the count to 1 blocks repeat
                // triggers for the 3-second wait, after which it drops back to 0.
                if(_gimicCntDictionary[obj.tag] == 0){
                    GameMgr.GetIns().GetSoundMgr().PlaySeByStr("se_field_" + _str3DFieldNo + "_gim_1", "se_field_" + _str3DFieldNo, 0.0f, 0);
                    _gimicCntDictionary[obj.tag]++;
                    _fieldParticleSystemDictionary["gimic_1"].Play();
            
                    yield return new WaitForSeconds(3.0f);
                    _gimicCntDictionary[obj.tag] = 0;
                }
                break;
        }

        yield return new WaitForSeconds(0.0f);
    }

    /// <summary>
    /// <para>フィールド揺れ処理</para>
    /// </summary>
    protected override IEnumerator RunFieldShake(){
        // This plays on every call, with no counter check.
        _fieldParticleSystemDictionary["shake"].Play();
        yield return new WaitForSeconds(0.0f);
    }
}
