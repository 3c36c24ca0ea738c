/*
 * Builds and animates the temple battlefield. Once the field object exists, BattleFieldBuild
 * reparents it, collects its model, particle root and monument particle systems into the shared
 * dictionaries, and passes the registered objects to the effect manager's UI particle shader
 * setup; only after that does it set IsLoadDone. RunFieldOpening moves the battle camera in two
 * tween stages to its battle pose. RunFieldGimic counts activations of the FieldGimic1 object in
 * _gimicCntDictionary, lighting one monument child each time and playing a summon sequence on the
 * tenth before resetting. The tap and set effects use the field-5 effect types, and RunFieldShake
 * does nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SgLibNetFramework;
using Wizard.Battle.View.Vfx;
using Wizard.Battle.View.Spine;

/// <summary>
/// <para>神殿フィールド</para>
/// </summary>
public class TempleField : BackGroundBase
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="bgmId">BGM ID</param>
    public TempleField(string bgmId = "NONE") : base(bgmId) { }

    /// <summary>
    /// <para>フィールドID</para>
    /// </summary>
    public override int FieldId
    {
        // The returned value also gates the monument setup in BattleFieldBuild and the gimmick in
        // RunFieldGimic, so a subclass that overrides it skips both, as TempleNightField does by
        // returning 15.
        get { return 5; }
    }

    /// <summary>
    /// <para>戦場フィールド構築処理</para>
    /// </summary>
    protected override void BattleFieldBuild(){
        // Everything inside the lambda assumes GameObject.Find locates _str3DFieldPath and that
        // each named child exists; a missing object makes the chained member access throw.
        BattleCoroutine.GetInstance().StartCoroutine(
            ObjectChecker(0.5f, _str3DFieldPath, () => {
                //フィールドオブジェクト取得
                Field = GameObject.Find(_str3DFieldPath);
                Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;

                ////ギミックサウンド取得
                GimicAudioList = Field.GetComponent<AudioList>().GimicAudioList;

                //フィールドモデル取得
                _fieldModel = Field.transform.Find("md_bf_ctdl_root").gameObject;

                //フィールドパーティクル取得
                _fieldParticles = _fieldModel.transform.Find("Particles05").gameObject;
                // The object is keyed by its own name. Add throws on a duplicate key, so the build
                // must run once per instance, starting with an empty dictionary.
                _fieldObjDictionary.Add(_fieldParticles.name, _fieldParticles);

                //フィールド専用処理
                if(FieldId == 5){
                    // The monument systems are looked up by fixed child names, and RunFieldGimic
                    // later reads monu, monu_2 and monu_summon by these same keys.
                    _fieldParticleSystemDictionary.Add("monu", _fieldParticles.transform.Find("monu").GetComponent<ParticleSystem>());
                    _fieldParticleSystemDictionary.Add("monu_2", _fieldParticles.transform.Find("monu_2").GetComponent<ParticleSystem>());
                    _fieldParticleSystemDictionary.Add("monu_summon", _fieldParticles.transform.Find("monu_summon").GetComponent<ParticleSystem>());
                    _fieldParticleSystemDictionary.Add("monu_gimic_1", _fieldParticles.transform.Find("monu_gimic_1").GetComponent<ParticleSystem>());
                }

                // Keys are copied into a list so the loop can index them. The resulting list holds
                // every registered object in the dictionary's enumeration order, which here is
                // just the particle root.
                List<string> fieldObjKeys = new List<string>(_fieldObjDictionary.Keys);
                List<GameObject> uiParticles = new List<GameObject>();
                for(int cnt = 0; cnt < _fieldObjDictionary.Count; cnt++){
                    uiParticles.Add( _fieldObjDictionary[fieldObjKeys[cnt]]);
                }
                // IsLoadDone is set only inside this callback, after the color manager is fetched,
                // so code waiting on it can rely on SetShaderGlobalColorBG already being assigned.
                GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(uiParticles, () => {
                    //マテリアル色制御のマネージャー取得
                    SetShaderGlobalColorBG = Field.transform.Find("SetMaterialColorBGManager").GetComponent<SetShaderGlobalColorBG>();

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
        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_5, pos);
    }

    /// <summary>
    /// <para>フィールドのタップエフェクトを表示</para>
    /// </summary>
    /// <param name="areaId">エリアID</param>
    /// <param name="pos">初期座標</param>
    public override void StartFieldTapEffect(int areaId, Vector3 pos) {
        base.StartFieldTapEffect(areaId, pos);
        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_5_1, pos);
    }

    /// <summary>
    /// <para>フィールド音・パーティクル・アニメーション処理</para>
    /// </summary>
    protected override IEnumerator RunFieldOpening(){
        GameMgr.GetIns().GetSoundMgr().PlaySeByStr("se_field_" + _str3DFieldNo + "_appear_1", "se_field_" + _str3DFieldNo, 0.0f, 0);
    	// The camera jumps to a fixed start pose before tweening. Move and rotate use local space
    	// and the same 2-second ease, so both finish together with the wait below.
    	_battleCamera.Camera.transform.localPosition = new Vector3(-750.0f, 250.0f, -220.0f);
        _battleCamera.Camera.transform.localRotation = Quaternion.Euler(new Vector3(-20.0f, -90.0f, 90.0f));

        iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", new Vector3(-220.0f, -20.0f, -60.0f), "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
        iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", new Vector3(-25.0f, -97.0f, 93.0f), "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
        yield return new WaitForSeconds(2.0f);

        // The second stage returns the camera to the battle pose held by _battleCamera. The final
        // zero wait lets the coroutine end while this 2-second tween is still running.
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CAMERA_ZOOM_OUT);
        iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", _battleCamera.BattleCameraPos, "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
        iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", _battleCamera.BattleCameraRot, "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
        yield return new WaitForSeconds(0.0f);
    }

    /// <summary>
    /// <para>フィールド音・パーティクル・アニメーション処理</para>
    /// </summary>
    protected override IEnumerator RunFieldGimic(GameObject obj){
        // Only field 5 runs the gimmick; any other FieldId falls through to the final wait.
        if(FieldId == 5){
            switch(obj.tag){
                case "FieldGimic1":
                    // Counts 0 through 8 each advance the counter by one and light the matching
                    // monument child, so the first nine activations light children 0 to 8 in turn.
                    if(_gimicCntDictionary[obj.tag] == 0 || _gimicCntDictionary[obj.tag] == 1 || _gimicCntDictionary[obj.tag] == 2 || _gimicCntDictionary[obj.tag] == 3 || _gimicCntDictionary[obj.tag] == 4 || _gimicCntDictionary[obj.tag] == 5 || _gimicCntDictionary[obj.tag] == 6 || _gimicCntDictionary[obj.tag] == 7 || _gimicCntDictionary[obj.tag] == 8 ){
                        _gimicCntDictionary[obj.tag]++;
                        GameMgr.GetIns().GetSoundMgr().PlaySeByStr("se_field_" + _str3DFieldNo + "_gim_1", "se_field_" + _str3DFieldNo, 0.0f, 0);
                        // The index is the counter minus one after the increment: at count 3 the
                        // activation raises it to 4 and plays child 3 of both monu and monu_2.
                        _fieldParticleSystemDictionary["monu"].transform.GetChild(_gimicCntDictionary[obj.tag] - 1).GetComponent<ParticleSystem>().Play();
                        _fieldParticleSystemDictionary["monu_2"].transform.GetChild(_gimicCntDictionary[obj.tag] - 1).GetComponent<ParticleSystem>().Play();
                    }
                    else if(_gimicCntDictionary[obj.tag] == 9){
                        // The tenth activation raises the count to 10 and lights child 9. The
                        // count stays at 10 while the sequence below runs, which matches neither
                        // branch, so further activations only reach the trailing wait.
                        _gimicCntDictionary[obj.tag]++;
                        GameMgr.GetIns().GetSoundMgr().PlaySeByStr("se_field_" + _str3DFieldNo + "_gim_1", "se_field_" + _str3DFieldNo, 0.0f, 0);

                        ////9番目のギミック時
                        _fieldParticleSystemDictionary["monu"].transform.GetChild(_gimicCntDictionary[obj.tag] - 1).GetComponent<ParticleSystem>().Play();
                        _fieldParticleSystemDictionary["monu_2"].transform.GetChild(_gimicCntDictionary[obj.tag] - 1).GetComponent<ParticleSystem>().Play();
                        yield return new WaitForSeconds(1.0f);

                        GameMgr.GetIns().GetSoundMgr().PlaySeByStr("se_field_" + _str3DFieldNo + "_gim_2", "se_field_" + _str3DFieldNo, 0.0f, 0);
                        // Each monu child gets a red start color and is stopped and played again,
                        // so it emits anew with that color.
                        for(int i = 0; i < _fieldParticleSystemDictionary["monu"].transform.childCount; i++){
                            ParticleSystem.MainModule ps = _fieldParticleSystemDictionary["monu"].transform.GetChild(i).GetComponent<ParticleSystem>().main;
                            ps.startColor = new Color(1.00f, 0.25f, 0.25f);
                            _fieldParticleSystemDictionary["monu"].transform.GetChild(i).GetComponent<ParticleSystem>().Stop();
                            _fieldParticleSystemDictionary["monu"].transform.GetChild(i).GetComponent<ParticleSystem>().Play();
                        }
                        _fieldParticleSystemDictionary["monu_summon"].Play();
                        yield return new WaitForSeconds(1.0f);

                        // After one second the children get a blue start color and are stopped.
                        for(int i = 0; i < _fieldParticleSystemDictionary["monu"].transform.childCount; i++){
                            ParticleSystem.MainModule ps = _fieldParticleSystemDictionary["monu"].transform.GetChild(i).GetComponent<ParticleSystem>().main;
                            ps.startColor = new Color(0.25f, 0.5f, 1.00f);
                            _fieldParticleSystemDictionary["monu"].transform.GetChild(i).GetComponent<ParticleSystem>().Stop();
                        }
                        yield return new WaitForSeconds(4.0f);
                        // The reset comes only after the 4-second wait, so a new cycle can begin
                        // about 6 seconds after the tenth activation.
                        _gimicCntDictionary[obj.tag] = 0;
                    }
                    break;
            }
        }

        yield return new WaitForSeconds(0.0f);
    }

    /// <summary>
    /// <para>フィールド揺れ処理</para>
    /// </summary>
    protected override IEnumerator RunFieldShake(){
        // This field has no shake effect; the coroutine just yields a zero wait and ends.
        yield return new WaitForSeconds(0.0f);
    }
}
