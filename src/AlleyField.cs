/*
 * Sets up battle background 22. BattleFieldBuild loads the scene field through a coroutine on the
 * shared BattleCoroutine host, reparents it under the game manager, and caches its model, particle
 * root and gimmick audio. It then runs the particle shader setup and sets
 * BackGroundBase.IsLoadDone once that finishes. The overrides add field-22 set and tap effects and
 * a camera fly-in opening, while the gimmick and shake coroutines only yield.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AlleyField : BackGroundBase
{
    public AlleyField(string bgmId = "NONE") : base(bgmId) { }
    public override int FieldId => 22;
    public override int FieldEffectId => 22;

    protected override void BattleFieldBuild()
    {
        // ObjectChecker receives 0.5 and the field path, and the lambda is its callback, so Field
        // and the other members are assigned there and not by the time BattleFieldBuild returns.
        BattleCoroutine.GetInstance().StartCoroutine(ObjectChecker(0.5f, _str3DFieldPath, () =>
        {
            Field = GameObject.Find(_str3DFieldPath);
            Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;
            GimicAudioList = Field.GetComponent<AudioList>().GimicAudioList;

            _fieldModel = Field.transform.Find("md_bf_aley_root").gameObject;
            _fieldParticles = _fieldModel.transform.Find("Particles22").gameObject;

            // Copying the keys first and indexing by them gathers every dictionary value, in key
            // enumeration order, into the list handed to the shader call.
            List<string> keys = new List<string>(_fieldObjDictionary.Keys);
            List<GameObject> objs = new List<GameObject>();
            for (int i = 0; i < _fieldObjDictionary.Count; i++)
            {
                objs.Add(_fieldObjDictionary[keys[i]]);
            }

            GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(objs, () =>
            {
                // Assigned before IsLoadDone is raised, so code that waits on the flag can already
                // use SetShaderGlobalColorBG.
                SetShaderGlobalColorBG = Field.transform.Find("SetMaterialColorBGManager")
                    .GetComponent<SetShaderGlobalColorBG>();
                BackGroundBase.IsLoadDone = true;
            }, true);
        }));
    }

    public override void StartFieldSetEffect(Vector3 pos)
    {
        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_22, pos,
            null); // エリアの上に配置されるエフェクト
    }

    public override void StartFieldTapEffect(int areaId, Vector3 pos)
    {
        // Base tap handling runs first, then the field-specific tap effect is started at the same
        // position.
        base.StartFieldTapEffect(areaId,
            pos); // エリアをタップすると発生するエフェクト

        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_22_1, pos, null);
    }

    protected override IEnumerator RunFieldOpening()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySeByStr($"se_field_{_str3DFieldNo}_appear_1", $"se_field_{_str3DFieldNo}");

        _battleCamera.Camera.transform.localPosition = new Vector3(2750, -510, -10);
        _battleCamera.Camera.transform.localRotation = Quaternion.Euler(new Vector3(-10, -53, 84));
        iTween.MoveTo(_battleCamera.Camera.gameObject,
            iTween.Hash("position", new Vector3(300, -30, -150), "time", 2f, "islocal", true,
                "easetype", iTween.EaseType.easeInOutQuad));
        iTween.RotateTo(_battleCamera.Camera.gameObject,
            iTween.Hash("rotation", new Vector3(-11, -100, 92), "time", 2f, "islocal", true, "easetype",
                iTween.EaseType.easeInOutQuad));
        // Matches the length of the first 2-second tweens, so the return to the battle pose starts
        // only after the first leg ends.
        yield return new WaitForSeconds(2f);

        iTween.MoveTo(_battleCamera.Camera.gameObject,
            iTween.Hash("position", _battleCamera.BattleCameraPos, "time", 2f, "islocal", true,
                "easetype", iTween.EaseType.easeInOutExpo));
        iTween.RotateTo(_battleCamera.Camera.gameObject,
            iTween.Hash("rotation", _battleCamera.BattleCameraRot, "time", 2f, "islocal", true,
                "easetype",
                iTween.EaseType.easeInOutExpo));

        // A zero wait ends the coroutine about a frame later, while the final 2-second tweens to
        // BattleCameraPos and BattleCameraRot are still running.
        yield return new WaitForSeconds(0f);
    }

    protected override IEnumerator RunFieldGimic(GameObject obj)
    {
        string Tags = obj.tag;
        switch (Tags)
        {
            case "FieldGimic1":
                // Only the tag FieldGimic1 reads its gimmick count; any other tag goes straight to
                // the single yield.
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
