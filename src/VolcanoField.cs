/*
 * Builds and animates the volcano battlefield, whose gimmick is a ground piece, obj1, that rises,
 * shakes and collapses. BattleFieldBuild registers the particle root, obj1 and six particle
 * systems by key, then sets IsLoadDone after the UI particle shader setup. The opening flies the
 * camera along a Bezier path while three pillars erupt, returns it to the battle pose and lowers
 * obj1 to its resting height. RunFieldGimic and RunFieldShake share the FieldGimic1 count: the
 * first four activations shake obj1 harder each time, and the fifth sinks it with a camera shake
 * and later raises it back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SgLibNetFramework;
using Wizard.Battle.View.Vfx;
using Wizard.Battle.View.Spine;

/// <summary>
/// <para>火山フィールド</para>
/// </summary>
public class VolcanoField : BackGroundBase
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="bgmId">BGM ID</param>
    public VolcanoField(string bgmId = "NONE") : base(bgmId) { }

    /// <summary>
    /// <para>フィールドID</para>
    /// </summary>
    public override int FieldId
    {
        get { return 3; }
    }

    /// <summary>
    /// <para>戦場フィールド構築処理</para>
    /// </summary>
    protected override void BattleFieldBuild(){
        BattleCoroutine.GetInstance().StartCoroutine(
            ObjectChecker(0.5f, _str3DFieldPath, () => {
                //フィールドオブジェクト取得
                Field = GameObject.Find(_str3DFieldPath);
                Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;

                ////ギミックサウンド取得
                GimicAudioList = Field.GetComponent<AudioList>().GimicAudioList;

                //フィールドモデル取得
                _fieldModel = Field.transform.Find("md_bf_vlca_root").gameObject;

                //フィールドパーティクル取得
                _fieldParticles = _fieldModel.transform.Find("Particles03").gameObject;
                // Both the particle root and obj1 go into _fieldObjDictionary, so both are passed
                // to SetUIParticleShader below. Add throws on a duplicate key, so the build must
                // run once per instance.
                _fieldObjDictionary.Add(_fieldParticles.name, _fieldParticles);

                // obj1 is the ground piece moved by the opening, the gimmick and the shake. The
                // pillar, fog, stay and shake systems are looked up by child name under the
                // particle root.
                _fieldObjDictionary.Add("obj1", _fieldModel.transform.Find("md_bf_vlca_01_obj1").gameObject);
                _fieldParticleSystemDictionary.Add("pillar1", _fieldParticles.transform.Find("pillar1").GetComponent<ParticleSystem>());
                _fieldParticleSystemDictionary.Add("pillar2", _fieldParticles.transform.Find("pillar2").GetComponent<ParticleSystem>());
                _fieldParticleSystemDictionary.Add("pillar3", _fieldParticles.transform.Find("pillar3").GetComponent<ParticleSystem>());
                _fieldParticleSystemDictionary.Add("obj1_fog", _fieldParticles.transform.Find("obj1_fog").GetComponent<ParticleSystem>());
                _fieldParticleSystemDictionary.Add("obj1_stay", _fieldParticles.transform.Find("obj1_stay").GetComponent<ParticleSystem>());
                _fieldParticleSystemDictionary.Add("obj1_shake", _fieldParticles.transform.Find("obj1_shake").GetComponent<ParticleSystem>());
                
                List<string> fieldObjKeys = new List<string>(_fieldObjDictionary.Keys);
                List<GameObject> uiParticles = new List<GameObject>();
                for(int cnt = 0; cnt < _fieldObjDictionary.Count; cnt++){
                    uiParticles.Add( _fieldObjDictionary[fieldObjKeys[cnt]]);
                }
                GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(uiParticles, () => {
                    //マテリアル色制御のマネージャー取得
                    SetShaderGlobalColorBG = Field.transform.Find("SetMaterialColorBGManager").GetComponent<SetShaderGlobalColorBG>();
                    
                    // This is set only after the color manager is fetched in this callback.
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
        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_3, pos);
    }

    /// <summary>
    /// <para>フィールドのタップエフェクトを表示</para>
    /// </summary>
    /// <param name="areaId">エリアID</param>
    /// <param name="pos">初期座標</param>
    public override void StartFieldTapEffect(int areaId, Vector3 pos) {
        base.StartFieldTapEffect(areaId, pos);
        // Only areas 1 and 2 add a field-specific effect; any other areaId gets just the base tap
        // effect.
        switch(areaId){
            case 1:
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_3_1, pos);
                break;
            case 2:
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_3_2, pos);
                break;
        }
    }

    /// <summary>
    /// <para>フィールド音・パーティクル・アニメーション処理</para>
    /// </summary>
    protected override IEnumerator RunFieldOpening(){
        // The next step puts obj1 at y 1.5, above its resting height of 0.5299267; the end of this
        // coroutine lowers it.
        GameMgr.GetIns().GetSoundMgr().PlaySeByStr("se_field_" + _str3DFieldNo + "_appear_1", "se_field_" + _str3DFieldNo, 0.0f, 0);
    	//位置・角度仮想変更
        _fieldObjDictionary["obj1"].transform.localPosition = new Vector3(1.308078f, 1.5f, -0.4518712f);

        // The camera's start position equals the first Bezier point below, so the path begins
        // where the camera already is, even with movetopath false.
        _battleCamera.Camera.transform.localPosition = new Vector3(840.0f, -30.0f, -100.0f);
        _battleCamera.Camera.transform.localRotation = Quaternion.Euler(new Vector3(-50.0f, -30.0f, 37.0f));

        // GetBezierQuad receives the start, the control point (720, 450, -100), the end (20, 240,
        // -80) and 10. Its result is the path the camera follows over 2 seconds.
        Vector3[] path = MotionUtils.GetBezierQuad(
            new Vector3(840.0f, -30.0f, -100.0f),
            new Vector3(720.0f, 450.0f, -100.0f),
            new Vector3(20.0f, 240.0f, -80.0f),
            10);
        iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("path", path, "movetopath", false, "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
        iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", new Vector3(-20.0f, -75.0f, 85.0f), "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));

        // Index 1 of GimicAudioList plays with the pillar sequence, while the gimmick uses index
        // 0, so the field's AudioList needs at least two entries.
        GameMgr.GetIns().GetSoundMgr().PlaySeByStr(GimicAudioList[1], "se_field_" + _str3DFieldNo, 0.0f, 0);
        // The pillars erupt in the order 2, 3, 1 at half-second steps. The waits total 2 seconds,
        // matching the camera path, so the zoom-out starts as the path ends.
        _fieldParticleSystemDictionary["pillar2"].Play();
        yield return new WaitForSeconds(0.5f);
        _fieldParticleSystemDictionary["pillar3"].Play();
        yield return new WaitForSeconds(0.5f);
        _fieldParticleSystemDictionary["pillar1"].Play();
        yield return new WaitForSeconds(1.0f);

        // The return tween takes 2 seconds, and the 4-second wait adds 2 more before obj1 starts
        // settling.
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CAMERA_ZOOM_OUT);
        iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", _battleCamera.BattleCameraPos, "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
        iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", _battleCamera.BattleCameraRot, "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
        yield return new WaitForSeconds(4.0f);

        _fieldParticleSystemDictionary["obj1_stay"].Play();
        _fieldParticleSystemDictionary["obj1_fog"].Play();
        // obj1 descends linearly from y 1.5 to 0.5299267 over 2 seconds; the gimmick and the shake
        // also snap it back to this resting position.
        iTween.MoveTo(_fieldObjDictionary["obj1"], iTween.Hash("position", new Vector3(1.308078f, 0.5299267f, -0.4518712f), "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.linear));

        yield return new WaitForSeconds(0.0f);
    }

    /// <summary>
    /// <para>フィールド音・パーティクル・アニメーション処理</para>
    /// </summary>
    protected override IEnumerator RunFieldGimic(GameObject obj){
        // This sound plays on every call, including activations that match no branch, such as
        // while the count is 5 during the collapse.
        GameMgr.GetIns().GetSoundMgr().PlaySeByStr("se_field_" + _str3DFieldNo + "_gim_1", "se_field_" + _str3DFieldNo, 0.0f, 0);
        switch(obj.tag){
            case "FieldGimic1":
                // Counts 0 to 3 give a shake whose amount grows with the new count: the third
                // activation raises the count to 3, giving 0.015 on x and z.
                if(_gimicCntDictionary[obj.tag] < 4){
                    _gimicCntDictionary[obj.tag]++;
                    _fieldParticleSystemDictionary["obj1_shake"].Play();
                    // Stopping obj1's running tweens first keeps a new shake from overlapping the
                    // previous shake or its snap-back move.
                    iTween.Stop(_fieldObjDictionary["obj1"]);
                    iTween.ShakePosition(_fieldObjDictionary["obj1"], iTween.Hash("amount", new Vector3(0.005f, 0, 0.005f) * _gimicCntDictionary[obj.tag], "time", 0.5f));
                    // After the 0.5-second shake, a 0.1-second move returns obj1 to its resting
                    // position, undoing any offset the shake left.
                    iTween.MoveTo(_fieldObjDictionary["obj1"], iTween.Hash("position", new Vector3(1.308078f, 0.5299267f, -0.4518712f), "time", 0.1f, "delay", 0.5f, "islocal", true));
                    GameMgr.GetIns().GetSoundMgr().PlaySeByStr(GimicAudioList[0], "se_field_" + _str3DFieldNo, 0.0f, 0);
                }
                else if(_gimicCntDictionary[obj.tag] == 4){
                    // The fifth activation raises the count to 5, shakes obj1 by 0.025 and then
                    // drops it to y -1 with an accelerating ease. A count of 5 matches neither
                    // branch until the reset below.
                    _gimicCntDictionary[obj.tag]++;
                    _fieldParticleSystemDictionary["obj1_shake"].Play();
                    _fieldParticleSystemDictionary["obj1_stay"].Stop();
                    iTween.ShakePosition(_fieldObjDictionary["obj1"], iTween.Hash("amount", new Vector3(0.005f, 0, 0.005f) * _gimicCntDictionary[obj.tag], "time", 0.5f));
                    iTween.MoveTo(_fieldObjDictionary["obj1"], iTween.Hash("position", new Vector3(1.308078f, -1.0f, -0.4518712f), "time", 0.5f, "delay", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));

                    GameMgr.GetIns().GetSoundMgr().PlaySeByStr(GimicAudioList[0], "se_field_" + _str3DFieldNo, 0.0f, 0);
                    yield return new WaitForSeconds(1.0f);

                    // pillar1 erupts once obj1 has sunk, together with a camera shake of 0.1 on
                    // each axis for 0.5 seconds. A sequential player closes the shake with
                    // ShakeComplete after a matching 0.5-second wait.
                    _fieldParticleSystemDictionary["pillar1"].Play();
                    //カメラ揺れ独自実装
                    m_BtlMgrIns.VfxMgr.RegisterImmediateVfx<VfxBase>(_battleCamera.ShakeCamera(Vector3.one * 0.1f, 0.5f, 0.0f));
                    m_BtlMgrIns.VfxMgr.RegisterImmediateVfx<SequentialVfxPlayer>(SequentialVfxPlayer.Create(new VfxBase[]{
                        WaitVfx.Create(0.50f),
                        _battleCamera.ShakeComplete(),
                    }));
                    // obj1 stays sunk for 5 seconds. Then the fog plays, and obj1 is lifted to y
                    // 1.5 to descend again as in the opening.
                    yield return new WaitForSeconds(5.0f);
                    _fieldParticleSystemDictionary["obj1_fog"].Play();

                    ////地面を元に戻す
                    _fieldObjDictionary["obj1"].transform.localPosition = new Vector3(1.308078f, 1.5f, -0.4518712f);
                    iTween.MoveTo(_fieldObjDictionary["obj1"], iTween.Hash("position", new Vector3(1.308078f, 0.5299267f, -0.4518712f), "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.linear));
                    yield return new WaitForSeconds(2.0f);

                    // The reset comes only after the 2-second descent, so the cycle started by the
                    // fifth activation lasts about 8 seconds before activations count again.
                    _gimicCntDictionary[obj.tag] = 0;
                    _fieldParticleSystemDictionary["obj1_stay"].Play();
                }
                break;
        }

        yield return new WaitForSeconds(0.0f);
    }

    /// <summary>
    /// <para>フィールド揺れ処理</para>
    /// </summary>
    protected override IEnumerator RunFieldShake(){
        // The field shake moves obj1 only while the count is below 4. At 4, or during the collapse
        // at 5, it does nothing, leaving the sink and rise tweens undisturbed.
        if(_gimicCntDictionary["FieldGimic1"] < 4){
            _fieldParticleSystemDictionary["obj1_shake"].Play();
            // The shake uses a fixed 0.01 amount for 0.8 seconds, followed by a 0.1-second move
            // back to the resting position once it ends.
            iTween.ShakePosition(_fieldObjDictionary["obj1"], iTween.Hash("amount", new Vector3(0.01f, 0, 0.01f), "time", 0.8f));
            iTween.MoveTo(_fieldObjDictionary["obj1"], iTween.Hash("position", new Vector3(1.308078f, 0.5299267f, -0.4518712f), "time", 0.1f, "delay", 0.8f, "islocal", true));
        }
        yield return new WaitForSeconds(0.0f);
    }
}
