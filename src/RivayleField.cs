/*
 * Sets up and animates battle field 41, which has a gate and a tub that can be animated. Once the
 * scene object is found, the build step registers the gate and tub objects with their Animators,
 * plus the "gimic_2" and "shake" particles. It then runs the shader pass before flagging loading
 * done. The opening opens the gate and flies the camera along a curved path before returning it to
 * the battle pose. A tap on a FieldGimic1 object plays one of two random tub reactions, with a
 * counter that blocks repeats until the reaction finishes. A shake taps the tub and plays the
 * shake particle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RivayleField : BackGroundBase
{
	public RivayleField(string bgmId = "NONE")
		: base(bgmId)
	{
	}

	public override int FieldId
	{
		get
		{
			return 41;
		}
	}

	protected override void BattleFieldBuild()
	{
		// Everything below runs only inside the ObjectChecker callback, polled with 0.5, after the
		// object under _str3DFieldPath is found. IsLoadDone stays false until the shader callback
		// fires.
		BattleCoroutine.GetInstance().StartCoroutine(ObjectChecker(0.5f, _str3DFieldPath, delegate
		{
			Field = GameObject.Find(_str3DFieldPath);
			Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;
			GimicAudioList = Field.GetComponent<AudioList>().GimicAudioList;
			_fieldModel = Field.transform.Find("md_bf_0041_root").gameObject;
			_fieldParticles = _fieldModel.transform.Find("Particles41").gameObject;
			// The "gate" and "tub" keys must stay in step across both dictionaries, because the
			// opening, gimmick and shake coroutines look up m_FieldAnimatorDictionary by these
			// names.
			_fieldObjDictionary.Add("gate", _fieldModel.transform.Find("md_bf_0041_01_gate").gameObject);
			m_FieldAnimatorDictionary.Add("gate", _fieldObjDictionary["gate"].GetComponent<Animator>());
			_fieldObjDictionary.Add("tub", _fieldModel.transform.Find("md_bf_0041_01_tub").gameObject);
			m_FieldAnimatorDictionary.Add("tub", _fieldObjDictionary["tub"].GetComponent<Animator>());
			_fieldParticleSystemDictionary.Add("gimic_2", _fieldParticles.transform.Find("gimic_2").GetComponent<ParticleSystem>());
			_fieldParticleSystemDictionary.Add("shake", _fieldParticles.transform.Find("shake").GetComponent<ParticleSystem>());
			// Keys are copied to a list so the loop can reach entries by position. The gate and
			// tub objects added above get the UI particle shader.
			List<string> fieldObjKeys = new List<string>(_fieldObjDictionary.Keys);
			List<GameObject> fieldObjList = new List<GameObject>();
			for (int i = 0; i < _fieldObjDictionary.Count; i++)
			{
				fieldObjList.Add(_fieldObjDictionary[fieldObjKeys[i]]);
			}
			GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(fieldObjList, delegate
			{
				SetShaderGlobalColorBG = Field.transform.Find("SetMaterialColorBGManager").GetComponent<SetShaderGlobalColorBG>();
				IsLoadDone = true;
			}, true, true);
		}));
	}

	public override void StartFieldSetEffect(Vector3 pos)
	{
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_41, pos);
	}

	public override void StartFieldTapEffect(int areaId, Vector3 pos)
	{
		base.StartFieldTapEffect(areaId, pos);
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_41_1, pos);
	}

	protected override IEnumerator RunFieldOpening()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySeByStr(string.Format("se_field_{0}_appear_1", _str3DFieldNo), "se_field_" + _str3DFieldNo);
		// The gate's Open trigger fires at the same time as the camera starts moving, so both
		// animations play together.
		m_FieldAnimatorDictionary["gate"].SetTrigger("Open");
		_battleCamera.Camera.transform.localPosition = new Vector3(1742f, -485f, 51f);
		_battleCamera.Camera.transform.localRotation = Quaternion.Euler(new Vector3(-12f, -90f, 90f));
		// The camera is placed at the curve's first point just above, so following the path causes
		// no jump. The middle point bends the route, and 10 is passed as the last argument.
		Vector3[] wpArray = MotionUtils.GetBezierQuad(new Vector3(1742f, -485f, 51f), new Vector3(900f, -285f, 18f), new Vector3(184f, 81f, -14f), 10);
		// With movetopath false, iTween follows the waypoints directly instead of first moving to
		// the path start.
		iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("path", wpArray, "movetopath", false, "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
		iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", new Vector3(-8f, -97f, 90.5f), "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeInOutSine));
		yield return new WaitForSeconds(2f);
		iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", _battleCamera.BattleCameraPos, "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
		iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", _battleCamera.BattleCameraRot, "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
		// The zero wait ends the coroutine while the 2 second return to BattleCameraPos is still
		// running.
		yield return new WaitForSeconds(0f);
	}

	protected override IEnumerator RunFieldGimic(GameObject obj)
	{
		int seId = 0;
		// Tags other than FieldGimic1 fall through to the one-frame yield at the end and do
		// nothing.
		switch (obj.tag)
		{
		case "FieldGimic1":
			// The count works as a busy flag. It is set to 1 here and reset only after the
			// reaction's wait, so a second tap during the 3 or 6 seconds sees 1 and is ignored.
			// The dictionary must already hold the tag.
			if (_gimicCntDictionary[obj.tag] == 0)
			{
				IDictionary<string, int> gimicCntDictionary = _gimicCntDictionary;
				string tag = obj.tag;
				int count = gimicCntDictionary[tag];
				gimicCntDictionary[tag] = count + 1;
				// The integer Random.Range excludes its upper bound, so seId is 1 or 2. It picks
				// both the sound name, for example se_field_{No}_gim_2, and the branch below.
				seId = Random.Range(1, 3);
				GameMgr.GetIns().GetSoundMgr().PlaySeByStr(string.Format("se_field_{0}_gim_{1}", _str3DFieldNo, seId), "se_field_" + _str3DFieldNo);
				switch (seId)
				{
				case 1:
					m_FieldAnimatorDictionary["tub"].SetTrigger("tap");
					yield return new WaitForSeconds(3f);
					break;
				case 2:
					m_FieldAnimatorDictionary["tub"].SetTrigger("fall");
					_fieldParticleSystemDictionary["gimic_2"].Play();
					yield return new WaitForSeconds(6f);
					break;
				}
				// This reset is reached only after the chosen wait, which re-arms the gimmick.
				_gimicCntDictionary[obj.tag] = 0;
			}
			break;
		}
		yield return new WaitForSeconds(0f);
	}

	protected override IEnumerator RunFieldShake()
	{
		// A shake reuses the tub's tap trigger from gimmick branch 1, but does not touch the
		// counter.
		m_FieldAnimatorDictionary["tub"].SetTrigger("tap");
		_fieldParticleSystemDictionary["shake"].Play();
		yield return new WaitForSeconds(0f);
	}
}
