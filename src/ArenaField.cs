/*
 * Sets up battle background 9 along the same load path as field 22. It differs by registering its
 * Particles09 object so that object goes through the particle shader setup, and by caching that
 * object's "opening" particle system. The opening coroutine plays those particles, flies the
 * camera along a cubic Bezier path, then returns it to the battle pose with a zoom-out sound. The
 * gimmick and shake coroutines only yield.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArenaField : BackGroundBase
{
    public ArenaField(string bgmId = "NONE") : base(bgmId) { }
    public override int FieldId => 9;

    protected override void BattleFieldBuild()
    {
        BattleCoroutine.GetInstance().StartCoroutine(ObjectChecker(0.5f, _str3DFieldPath, () =>
        {
            Field = GameObject.Find(_str3DFieldPath);
            Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;
            GimicAudioList = Field.GetComponent<AudioList>().GimicAudioList;

            _fieldModel = Field.transform.Find("md_bf_arna_root").gameObject;
            _fieldParticles = _fieldModel.transform.Find("Particles09").gameObject;
            // Adding the particle root here, before the values are gathered, is what puts it in
            // the list passed to SetUIParticleShader.
            _fieldObjDictionary.Add(_fieldParticles.name, _fieldParticles);
            // Cached under the key "opening" so RunFieldOpening can play it without searching the
            // hierarchy again.
            _fieldParticleSystemDictionary.Add("opening", _fieldParticles.transform.Find("opening").gameObject
                .GetComponent<ParticleSystem>());
            
            List<string> keys = new List<string>(_fieldObjDictionary.Keys);
            List<GameObject> objs = new List<GameObject>();
            for (int i = 0; i < _fieldObjDictionary.Count; i++)
            {
                objs.Add(_fieldObjDictionary[keys[i]]);
            }

            GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(objs, () =>
            {
                SetShaderGlobalColorBG = Field.transform.Find("SetMaterialColorBGManager")
                    .GetComponent<SetShaderGlobalColorBG>();
                // Raised last, after SetShaderGlobalColorBG is assigned, to mark the field as
                // fully loaded.
                BackGroundBase.IsLoadDone = true;
            }, true);
        }));
    }

    public override void StartFieldSetEffect(Vector3 pos)
    {
        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_9, pos,
            null); // エリアの上に配置されるエフェクト
    }

    public override void StartFieldTapEffect(int areaId, Vector3 pos)
    {
        base.StartFieldTapEffect(areaId,
            pos); // エリアをタップすると発生するエフェクト

        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_9_1, pos, null);
    }

    protected override IEnumerator RunFieldOpening()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySeByStr($"se_field_{_str3DFieldNo}_appear_1", $"se_field_{_str3DFieldNo}");
        _fieldParticleSystemDictionary["opening"].Play();
        // The start pose equals the first Bezier point, which is why the path tween below sets
        // movetopath to false and starts from here instead of first moving onto the path.
        _battleCamera.Camera.transform.localPosition = new Vector3(2700, -880, 300);
        _battleCamera.Camera.transform.localRotation = Quaternion.Euler(new Vector3(-19, -90, 90));

        // The curve runs from the camera's start point to (-240,-190,-70), bent by the two middle
        // control points; the sampled points become the iTween path.
        Vector3[] nodesSort = MotionUtils.GetBezierCubic(new Vector3(2700, -880, 300),
            new Vector3(1700, -550, -220),
            new Vector3(700, -200, 20),
            new Vector3(-240, -190, -70), 10);

        iTween.MoveTo(_battleCamera.Camera.gameObject,
            iTween.Hash("path", nodesSort, "movetopath", false, "time", 2f, "islocal", true,
                "easetype", iTween.EaseType.easeInOutQuad));
        // With a 1-second delay and a 1-second duration, the turn runs during the second half of
        // the 2-second move and ends with it.
        iTween.RotateTo(_battleCamera.Camera.gameObject,
            iTween.Hash("rotation", new Vector3(-37, -117, 107), "time", 1f, "delay", 1f, "islocal", true,
                "easetype", iTween.EaseType.easeInOutQuad));
        yield return new WaitForSeconds(2f);

        // The zoom-out sound marks the second leg, a 2-second tween back to BattleCameraPos and
        // BattleCameraRot.
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CAMERA_ZOOM_OUT);
        iTween.MoveTo(_battleCamera.Camera.gameObject,
            iTween.Hash("position", _battleCamera.BattleCameraPos, "time", 2f, "islocal", true,
                "easetype", iTween.EaseType.easeInOutExpo));
        iTween.RotateTo(_battleCamera.Camera.gameObject,
            iTween.Hash("rotation", _battleCamera.BattleCameraRot, "time", 2f, "islocal", true,
                "easetype",
                iTween.EaseType.easeInOutExpo));

        // Finishes after about a frame, without waiting for the return tweens.
        yield return new WaitForSeconds(0f);
    }

    protected override IEnumerator RunFieldGimic(GameObject obj)
    {
        string Tags = obj.tag;
        switch (Tags)
        {
            case "FieldGimic1":
                int fieldGimicCnt = _gimicCntDictionary[obj.tag];
                break;
        }

        yield return new WaitForSeconds(0f);
    }

    protected override IEnumerator RunFieldShake()
    {
        yield return new WaitForSeconds(0f);
    }
}
