/*
 * Builds and runs a battle field whose id is 10. Once its 3D object is found, the build wires the
 * model, two particle systems and a background color manager, and sets IsLoadDone only inside the
 * UI particle shader callback. Tap and set effects are picked from the field id and tap area, the
 * opening sweeps the camera through two 2-second tweens, and a gimmick tag plays its sound and
 * particle at most once per 6 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlazField : BackGroundBase
{
	/// <summary>
	/// The bgm id, "NONE" by default, goes straight to the base.
	/// </summary>
	public PlazField(string bgmId = "NONE") : base(bgmId)
	{
	}
	
    public override int FieldId { get { return 10; } }
	
    protected override void BattleFieldBuild()
    {
        // Everything below runs in the checker's callback, after the coroutine for the field path
        // finishes; the field is then reparented under the game manager object.
        BattleCoroutine.GetInstance().StartCoroutine(BackGroundBase.ObjectChecker(0.5f, _str3DFieldPath, () =>
        {
            Field = GameObject.Find(_str3DFieldPath);
            Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;

            // ジミックエフェクトメディアを発生させる音を取得
            GimicAudioList = Field.GetComponent<AudioList>().GimicAudioList;

            this._fieldModel = Field.transform.Find("md_bf_plaz_root").gameObject;

            _fieldParticles = _fieldModel.transform.Find("Particles10").gameObject;

            // The effect methods below look these up by these exact keys.
            _fieldParticleSystemDictionary.Add("gimic_1", _fieldParticles.transform.Find("gimic_1").GetComponent<ParticleSystem>());
            _fieldParticleSystemDictionary.Add("shake_1", _fieldParticles.transform.Find("shake_1").GetComponent<ParticleSystem>());

            // Copies the dictionary's values, in key order, into a list for the shader call.
            var keys = new List<string>(_fieldObjDictionary.Keys);
            var templist3 = new List<GameObject>();
            for (int count = 0; count < _fieldObjDictionary.Count; count++)
            {
                templist3.Add(_fieldObjDictionary[keys[count]]);
            }

            GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(templist3, () =>
            {
                SetShaderGlobalColorBG = Field.transform.Find("SetMaterialColorBGManager").GetComponent<SetShaderGlobalColorBG>();

                IsLoadDone = true;
            }, true, true);
        }));
    }
	
	/// <summary>
	/// The effect type follows FieldId; any other id starts nothing.
	/// </summary>
	public override void StartFieldSetEffect(Vector3 pos)
	{
        switch (FieldId)
        {
            case 10:
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_10, pos, null);
                break;
            case 20:
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_20, pos, null);
                break;
        }
    }

    /// <summary>
    /// After the base effect, areas 1 and 2 add the field's tap effect; other areas start only the
    /// base one.
    /// </summary>
    public override void StartFieldTapEffect(int areaId, Vector3 pos)
    {
        base.StartFieldTapEffect(areaId, pos);

        switch (FieldId)
        {
            case 10:
                switch (areaId)
                {
                    case 1:
                        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_10_1, pos, null);
                        break;
                    case 2:
                        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_10_2, pos, null);
                        break;
                }
                break;
            case 20:
                switch (areaId)
                {
                    case 1:
                        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_20_1, pos, null);
                        break;
                    case 2:
                        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_20_2, pos, null);
                        break;
                }
                break;
        }
    }

    protected override IEnumerator RunFieldOpening()
	{
        GameMgr.GetIns().GetSoundMgr().PlaySeByStr(string.Format("se_field_{0}_appear_1", _str3DFieldNo), "se_field_" + _str3DFieldNo);

        // Fixed start pose; the tweens that follow carry the camera to an intermediate pose in 2
        // seconds.
        _battleCamera.Camera.transform.localPosition = new Vector3(-510f, 140f, -55f);
        _battleCamera.Camera.transform.localRotation = Quaternion.Euler(new Vector3(-11f, -113f, 95f));

        iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash(
            "position", new Vector3(15f, -95f, -150f),
            "time", 2f,
            "islocal", true,
            "easetype", iTween.EaseType.easeInOutQuad
        ));

        iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash(
            "rotation", new Vector3(-21, -87, 90),
            "time", 2f,
            "islocal", true,
            "easetype", iTween.EaseType.easeInOutQuad
        ));
		
        yield return new WaitForSeconds(2f);

        // After the 2-second wait the camera tweens to the battle camera's position and rotation;
        // the zero wait below lets the coroutine end while these tweens still run.
        iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash(
            "position", _battleCamera.BattleCameraPos,
            "time", 2f,
            "islocal", true,
            "easetype", iTween.EaseType.easeInOutExpo
            ));

        iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash(
            "rotation", _battleCamera.BattleCameraRot,
            "time", 2f,
            "islocal", true,
            "easetype", iTween.EaseType.easeInOutExpo
        ));

        yield return new WaitForSeconds(0f);
    }

    protected override IEnumerator RunFieldGimic(GameObject obj)
	{
		switch (obj.tag)
		{
            case "FieldGimic1":

                // The counter acts as a lock: while it is nonzero the tag is skipped, until the
                // 6-second wait sets it back to 0. The tag must already be a key in the
                // dictionary.
                if (_gimicCntDictionary[obj.tag] == 0)
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySeByStr(string.Format("se_field_{0}_gim_1", _str3DFieldNo), "se_field_" + _str3DFieldNo);

                    _gimicCntDictionary[obj.tag]++;
                    _fieldParticleSystemDictionary["gimic_1"].Play();

                    yield return new WaitForSeconds(6f);
                    _gimicCntDictionary[obj.tag] = 0;
                }

                break;
        }

        yield return new WaitForSeconds(0f);
    }

    protected override IEnumerator RunFieldShake()
    {
        // Plays the shake particle and yields once.
        _fieldParticleSystemDictionary["shake_1"].Play();

        yield return new WaitForSeconds(0f);
    }
}
