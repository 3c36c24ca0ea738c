/*
 * Garden battle field with ID 1003. BattleFieldBuild waits for the 3D field object and wires up
 * its model, audio, "shake" particle system and shaders. It then sets IsLoadDone from the shader
 * setup callback. The other overrides play the 1003 set and tap effects, run a two-stage opening
 * camera tween and play the shake particles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 庭園
/// </summary>
public class PriConnField : BackGroundBase
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public PriConnField(string bgmId = "NONE") : base(bgmId)
    {
    }

    /// <summary>
    /// フィールドのID
    /// </summary>
    public override int FieldId
    {
        get { return 1003; }
    }

    /// <summary>
    /// フィールドのエフェクトID
    /// </summary>
    public override int FieldEffectId
    {
        get { return 1003; }
    }

    /// <summary>
    /// バトルフィールド用背景の構築
    /// </summary>
    protected override void BattleFieldBuild()
    {
        // The build steps below run only once ObjectChecker invokes the callback. Until then,
        // nothing is registered in _fieldParticleSystemDictionary.
        BattleCoroutine.GetInstance().StartCoroutine(ObjectChecker(0.5f, _str3DFieldPath, () => {

            Field = GameObject.Find(_str3DFieldPath);
            Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;
            GimicAudioList = Field.GetComponent<AudioList>().GimicAudioList;
            _fieldModel = Field.transform.Find("md_bf_1003_root").gameObject;
            _fieldParticles = _fieldModel.transform.Find("Particles1003").gameObject;
            // "shake" is the only particle system this field registers, and RunFieldShake depends
            // on this key being present.
            _fieldParticleSystemDictionary.Add("shake", _fieldParticles.transform.Find("shake").GetComponent<ParticleSystem>());

            // The keys are copied into a list so the loop can index them. objs then holds every
            // value in _fieldObjDictionary.
            var keys = new List<string>(_fieldObjDictionary.Keys);
            var objs = new List<GameObject>();
            for (int i = 0; i < _fieldObjDictionary.Count; i++)
            {
                objs.Add(_fieldObjDictionary[keys[i]]);
            }
            GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(objs, () =>
            {
                SetShaderGlobalColorBG = Field.transform.Find("SetMaterialColorBGManager").GetComponent<SetShaderGlobalColorBG>();
                IsLoadDone = true;
            }, true, true);
        }));
    }

    /// <summary>
    /// フィールドセットのエフェクト再生
    /// </summary>
    public override void StartFieldSetEffect(Vector3 pos)
    {
        // Unlike the tap effect below, this does not call the base implementation and plays only
        // the 1003 set effect at pos.
        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_1003, pos, null);
    }

    /// <summary>
    /// フィールドタップのエフェクト再生
    /// </summary>
    public override void StartFieldTapEffect(int areaId, Vector3 pos)
    {
        // The base tap behaviour runs first with the area ID. The 1003 tap effect is then started
        // at the same position and does not use areaId.
        base.StartFieldTapEffect(areaId, pos);
        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_1003_1, pos, null);
    }

    /// <summary>
    /// フィールドカメラ開始
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator RunFieldOpening()
    {
        // カメラ初期設定
        _battleCamera.Camera.transform.localPosition = new Vector3(910f, -307f, -270f);
        // The first point passed to GetBezierQuad below equals this starting localPosition, so the
        // curved path begins where the camera was just placed.
        _battleCamera.Camera.transform.localRotation = Quaternion.Euler(new Vector3(-18.5f, -80f, 87f));

        // カメラ移動
        Vector3[] positions = MotionUtils.GetBezierQuad(new Vector3(910f, -307f, -270f), new Vector3(48f, -18f, -18.5f), new Vector3(-211f, 57f, -95f), 10);
        // With "movetopath" false, iTween does not first move the camera to the path's start. It
        // follows the 10-segment Bezier positions in local space over 2 seconds.
        iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash
            (
                "path", positions,
                "movetopath", false,
                "time", 2f,
                "islocal", true,
                "easetype", iTween.EaseType.easeInOutQuad
            )
        );

        // カメラ回転
        iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash
            (
                "rotation", new Vector3(-17.5f, -108.5f, 95.5f),
                "time", 2f,
                "islocal", true,
                "easetype", iTween.EaseType.easeInOutQuad
            )
        );
        // This waits for the full 2-second duration of the first move and rotate, so the tweens
        // back to the battle camera pose start only after them.
        yield return new WaitForSeconds(2f);

        // カメラ移動
        iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash
            (
                "position", _battleCamera.BattleCameraPos,
                "time", 2f,
                "islocal", true,
                "easetype", iTween.EaseType.easeInOutExpo
            )
        );

        // カメラ回転
        iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash
            (
                "rotation", _battleCamera.BattleCameraRot,
                "time", 2f,
                "islocal", true,
                "easetype", iTween.EaseType.easeInOutExpo
            )
        );
        // WaitForSeconds(0f) ends the coroutine without waiting for the 2-second return tweens, so
        // the camera may still be moving when it finishes.
        yield return new WaitForSeconds(0f);
    }

    /// <summary>
    /// フィールドの揺れ演出
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator RunFieldShake()
    {
        // The indexer throws KeyNotFoundException if BattleFieldBuild's callback has not yet
        // registered "shake".
        _fieldParticleSystemDictionary["shake"].Play();
        yield return new WaitForSeconds(0f);
    }
}
