/*
 * Sets up and animates battle field 42. Once the scene object at _str3DFieldPath is found, the
 * field is parented under the game manager, its model, particle and audio parts are collected, and
 * a shake particle is registered. Loading is flagged done after the shader setup. The opening
 * coroutine flies the camera in from a fixed pose and then hands it back to the battle pose; a
 * shake plays the particle, and the gimmick hook only yields one frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RivayleBackalleyField : BackGroundBase
{
	public RivayleBackalleyField(string bgmId = "NONE")
		: base(bgmId)
	{
	}

	public override int FieldId
	{
		get
		{
			return 42;
		}
	}

	protected override void BattleFieldBuild()
	{
		// All lookups run inside the ObjectChecker callback, polled with 0.5, so Field is read
		// only after the object under _str3DFieldPath exists. IsLoadDone stays false until the
		// nested shader callback runs.
		BattleCoroutine.GetInstance().StartCoroutine(ObjectChecker(0.5f, _str3DFieldPath, delegate
		{
			Field = GameObject.Find(_str3DFieldPath);
			Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;
			GimicAudioList = Field.GetComponent<AudioList>().GimicAudioList;
			_fieldModel = Field.transform.Find("md_bf_0042_root").gameObject;
			_fieldParticles = _fieldModel.transform.Find("Particles42").gameObject;
			_fieldParticleSystemDictionary.Add("shake", _fieldParticles.transform.Find("shake").GetComponent<ParticleSystem>());
			// Keys are copied to a list so the loop can reach entries by position. This field adds
			// nothing to _fieldObjDictionary itself, so the list holds only entries added
			// elsewhere.
			List<string> fieldObjKeys = new List<string>(_fieldObjDictionary.Keys);
			List<GameObject> fieldObjList = new List<GameObject>();
			for (int i = 0; i < _fieldObjDictionary.Count; i++)
			{
				fieldObjList.Add(_fieldObjDictionary[fieldObjKeys[i]]);
			}
			GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(fieldObjList, delegate
			{
				// This is assigned before IsLoadDone is set, so code waiting on the flag finds
				// SetShaderGlobalColorBG in place.
				SetShaderGlobalColorBG = Field.transform.Find("SetMaterialColorBGManager").GetComponent<SetShaderGlobalColorBG>();
				IsLoadDone = true;
			}, true, true);
		}));
	}

	public override void StartFieldSetEffect(Vector3 pos)
	{
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_42, pos);
	}

	public override void StartFieldTapEffect(int areaId, Vector3 pos)
	{
		// The shared base tap handling runs first, then field 42's own tap effect plays at the
		// same position.
		base.StartFieldTapEffect(areaId, pos);
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_42_1, pos);
	}

	protected override IEnumerator RunFieldOpening()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySeByStr(string.Format("se_field_{0}_appear_1", _str3DFieldNo), "se_field_" + _str3DFieldNo);
		// The camera is snapped to a fixed start pose below and to the side, so the tweens below
		// always begin from the same place.
		_battleCamera.Camera.transform.localPosition = new Vector3(-1252f, -1507f, -155f);
		_battleCamera.Camera.transform.localRotation = Quaternion.Euler(new Vector3(-78f, 60f, -60f));
		iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", new Vector3(-394f, 340f, -273f), "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeInSine));
		iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", new Vector3(-90f, 0f, 0f), "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeInSine));
		// This wait matches the 2 second tweens, so the return move starts only when the fly-in
		// has ended.
		yield return new WaitForSeconds(2f);
		iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", _battleCamera.BattleCameraPos, "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
		iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", _battleCamera.BattleCameraRot, "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
		// The zero wait ends the coroutine while the 2 second return tween is still running.
		yield return new WaitForSeconds(0f);
	}

	protected override IEnumerator RunFieldGimic(GameObject obj)
	{
		yield return new WaitForSeconds(0f);
	}

	protected override IEnumerator RunFieldShake()
	{
		// This depends on the "shake" entry registered in BattleFieldBuild.
		_fieldParticleSystemDictionary["shake"].Play();
		yield return new WaitForSeconds(0f);
	}
}
