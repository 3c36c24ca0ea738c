/*
 * Runs the field with FieldId 1002, whose default bgmId is 9 instead of NONE. The build registers
 * a horn model with its Animator and three particle systems, sends the horn through
 * SetUIParticleShader, and then sets IsLoadDone. The opening flies the camera along a curved path
 * before returning it to the battle pose. The gimmick rotates the horn with particles and sound
 * while a busy flag is held, and the shake only plays particles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class llField : BackGroundBase {
	public llField(string bgmId = "9") : base(bgmId) { }

	public override int FieldId { get { return 1002; } }

	protected override void BattleFieldBuild() {
		BattleCoroutine.GetInstance().StartCoroutine(ObjectChecker(0.5f, _str3DFieldPath, () => {
			Field = GameObject.Find(_str3DFieldPath);
			Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;
			GimicAudioList = Field.GetComponent<AudioList>().GimicAudioList;
			// 変数を格納.
			_fieldModel = Field.transform.Find("md_bf_1002_root").gameObject; // フィールド構成物モデルオブジェクト.
			_fieldObjDictionary.Add("horn", _fieldModel.transform.Find("md_bf_1002_01_horn").gameObject);
			m_FieldAnimatorDictionary.Add("horn", _fieldObjDictionary["horn"].GetComponent<Animator>());

			// The child name comes from FieldId, giving Particles1002.
			_fieldParticles = _fieldModel.transform.Find("Particles" + FieldId).gameObject;
			_fieldParticleSystemDictionary.Add("opening", _fieldParticles.transform.Find("opening").GetComponent<ParticleSystem>());
			_fieldParticleSystemDictionary.Add("shake", _fieldParticles.transform.Find("shake").GetComponent<ParticleSystem>());
			_fieldParticleSystemDictionary.Add("gimic_1", _fieldParticles.transform.Find("gimic_1").GetComponent<ParticleSystem>());
			// Only the horn is registered in _fieldObjDictionary, so goList holds that single
			// object. The particle root is not passed to SetUIParticleShader.
			List<string> strList = new List<string>(_fieldObjDictionary.Keys);
			List<GameObject> goList = new List<GameObject>();
			for (int index = 0; index < _fieldObjDictionary.Count; index++) {
				goList.Add(_fieldObjDictionary[strList[index]]);
			}
			GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(goList, () => {
				SetShaderGlobalColorBG = Field.transform.Find("SetMaterialColorBGManager").GetComponent<SetShaderGlobalColorBG>();
				IsLoadDone = true;
			}, true, true);
		}));
	}

	public override void StartFieldSetEffect(Vector3 pos) {
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_1002, pos);
	}

	public override void StartFieldTapEffect(int areaId, Vector3 pos) {
		base.StartFieldTapEffect(areaId, pos);
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_1002_1, pos);
	}

	protected override IEnumerator RunFieldOpening() {
		GameMgr.GetIns().GetSoundMgr().PlaySeByStr(string.Format("se_field_{0}_appear_1", _str3DFieldNo), "se_field_" + _str3DFieldNo);
		_fieldParticleSystemDictionary["opening"].Play();
		// The start position equals the first control point passed to GetBezierQuad, and
		// movetopath is false. The camera therefore starts on the path with no extra lead-in curve
		// from its current position.
		_battleCamera.Camera.transform.localPosition = new Vector3(2100f, -1500f, -1800f);
		_battleCamera.Camera.transform.localRotation = Quaternion.Euler(new Vector3(-20f, -30f, 54f));
		Vector3[] splinePath = MotionUtils.GetBezierQuad(new Vector3(2100f, -1500f, -1800f), new Vector3(1300f, -1000f, 90f), new Vector3(90f, 120f, -160f), 10);
		iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("path", splinePath, "movetopath", false, "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
		iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", new Vector3(-46f, -109f, 105f), "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
		yield return new WaitForSeconds(2f);
		// The return tweens take 2 s, but the coroutine ends right after a zero wait and leaves
		// them to finish on their own.
		iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", _battleCamera.BattleCameraPos, "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
		iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", _battleCamera.BattleCameraRot, "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
		yield return new WaitForSeconds(0f);
	}
	protected override IEnumerator RunFieldGimic(GameObject obj) {
		switch (obj.tag) {
		case "FieldGimic1":
			// Busy flag: set to 1 for the 3 s horn rotation, then reset, and a call with this tag
			// in that window does nothing. Unlike the other gimmick coroutines here, there is no
			// trailing zero wait, so such a call finishes without yielding.
			int gimicCnt = _gimicCntDictionary[obj.tag];
			if (gimicCnt == 0) {
				_gimicCntDictionary[obj.tag] = gimicCnt + 1;
				m_FieldAnimatorDictionary["horn"].SetTrigger("Rotate");
				_fieldParticleSystemDictionary["gimic_1"].Play();
				GameMgr.GetIns().GetSoundMgr().PlaySeByStr(string.Format("se_field_{0}_gim_1", _str3DFieldNo), "se_field_" + _str3DFieldNo);
				yield return new WaitForSeconds(3f);
				gimicCnt = _gimicCntDictionary[obj.tag] = 0;
			}
			break;
		}
	}

	protected override IEnumerator RunFieldShake() {
		// The shake plays only the shake particles; the horn Animator is not triggered.
		_fieldParticleSystemDictionary["shake"].Play();
		yield return new WaitForSeconds(0f);
	}
}
