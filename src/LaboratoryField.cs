/*
 * Builds and animates the laboratory battle field with FieldId 7. The build registers the golem
 * and two book-fall models with their Animators, plus two book particle systems, and passes all
 * registered objects through SetUIParticleShader before setting IsLoadDone. The opening, gimmick
 * and shake coroutines then fire Animator triggers and particles through the keys added here. The
 * gimmick picks one of two golem threat animations at random and holds a busy flag for that
 * animation's length.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LaboratoryField : BackGroundBase {
	public LaboratoryField(string bgmId = "NONE") : base(bgmId) { }

	public override int FieldId { get { return 7; } }

	protected override void BattleFieldBuild() {
		BattleCoroutine.GetInstance().StartCoroutine(ObjectChecker(0.5f, _str3DFieldPath, () => {
			Field = GameObject.Find(_str3DFieldPath);
			Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;
			GimicAudioList = Field.GetComponent<AudioList>().GimicAudioList;
			// 変数を格納.
			_fieldModel = Field.transform.Find("md_bf_labo_root").gameObject; // フィールド構成物モデルオブジェクト.
			_fieldParticles = _fieldModel.transform.Find("Particles07").gameObject;
			_fieldObjDictionary.Add(_fieldParticles.name, _fieldParticles);
			_fieldObjDictionary.Add("golem", _fieldModel.transform.Find("md_bf_labo_01_golem").gameObject);
			_fieldObjDictionary.Add("bookfall_1", _fieldModel.transform.Find("md_bf_labo_01_bookfall_1").gameObject);
			_fieldObjDictionary.Add("bookfall_2", _fieldModel.transform.Find("md_bf_labo_01_bookfall_2").gameObject);
			// Animators are read from the objects added just above, so those Add calls must come
			// first. The keys match the ones the coroutines look up, and Dictionary.Add throws on
			// a duplicate.
			m_FieldAnimatorDictionary.Add("golem", _fieldObjDictionary["golem"].GetComponent<Animator>());
			m_FieldAnimatorDictionary.Add("bookfall_1", _fieldObjDictionary["bookfall_1"].GetComponent<Animator>());
			m_FieldAnimatorDictionary.Add("bookfall_2", _fieldObjDictionary["bookfall_2"].GetComponent<Animator>());
			_fieldParticleSystemDictionary.Add("book_1", _fieldParticles.transform.Find("book_1").GetComponent<ParticleSystem>());
			_fieldParticleSystemDictionary.Add("book_2", _fieldParticles.transform.Find("book_2").GetComponent<ParticleSystem>());
			// goList follows key enumeration order and holds the particle root, the golem and both
			// book-fall models.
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
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_7, pos);
	}

	public override void StartFieldTapEffect(int areaId, Vector3 pos) {
		base.StartFieldTapEffect(areaId, pos);
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_7_1, pos);
	}

	protected override IEnumerator RunFieldOpening() {
		GameMgr.GetIns().GetSoundMgr().PlaySeByStr(string.Format("se_field_{0}_appear_1", _str3DFieldNo), "se_field_" + _str3DFieldNo);
		// The golem's Threat01 trigger fires in the same frame as the camera fly-in starts.
		m_FieldAnimatorDictionary["golem"].SetTrigger("Threat01");
		_battleCamera.Camera.transform.localPosition = new Vector3(-525f, 125f, -230f);
		_battleCamera.Camera.transform.localRotation = Quaternion.Euler(new Vector3(-25f, -105f, 98f));
		iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", new Vector3(-240f, -60f, 20f), "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
		iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", new Vector3(-30f, -105f, 98f), "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
		yield return new WaitForSeconds(2f);
		// The zoom-out sound starts together with the 2 s return tweens. The zero wait below ends
		// the coroutine before those tweens finish.
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CAMERA_ZOOM_OUT);
		iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", _battleCamera.BattleCameraPos, "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
		iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", _battleCamera.BattleCameraRot, "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
		yield return new WaitForSeconds(0f);
	}
	protected override IEnumerator RunFieldGimic(GameObject obj) {
		int selectThreat = 0;
		switch (obj.tag) {
		case "FieldGimic1":
			int gimicCnt = _gimicCntDictionary[obj.tag];
			if (gimicCnt == 0) {
				_gimicCntDictionary[obj.tag] = gimicCnt + 1;
				// Random.Range with int arguments excludes the maximum, so selectThreat is 1 or 2.
				// The same number picks the sound name, for example se_field_<no>_gim_2 together
				// with Threat02.
				selectThreat = UnityEngine.Random.Range(1, 3);
				GameMgr.GetIns().GetSoundMgr().PlaySeByStr(string.Format("se_field_{0}_gim_{1}", _str3DFieldNo, selectThreat), "se_field_" + _str3DFieldNo);
				switch (selectThreat) {
				case 1:
					m_FieldAnimatorDictionary["golem"].SetTrigger("Threat01");
					// Each branch keeps the busy flag at 1 for its own animation time, 7.5 s for
					// Threat01 and 2 s for Threat02. Other calls with this tag meanwhile skip
					// straight to the final wait.
					yield return new WaitForSeconds(7.5f);
					break;
				case 2:
					m_FieldAnimatorDictionary["golem"].SetTrigger("Threat02");
					yield return new WaitForSeconds(2f);
					break;
				}
				gimicCnt = _gimicCntDictionary[obj.tag] = 0;
			}
			break;
		}
		yield return new WaitForSeconds(0f);
	}

	protected override IEnumerator RunFieldShake() {
		m_FieldAnimatorDictionary["golem"].SetTrigger("Shake");
		// FieldId is virtual, so a subclass returning another id gets only the golem shake, with
		// no book fall and no book particles. LaboratoryNightField, which returns 17, is one such
		// subclass.
		if (FieldId == 7) {
			m_FieldAnimatorDictionary["bookfall_1"].SetTrigger("Fall");
			m_FieldAnimatorDictionary["bookfall_2"].SetTrigger("Fall");
			yield return new WaitForSeconds(0.5f);
			_fieldParticleSystemDictionary["book_1"].Play();
			_fieldParticleSystemDictionary["book_2"].Play();
		}
		yield return new WaitForSeconds(0f);
	}
}
