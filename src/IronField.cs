/*
 * Builds and runs the battle field whose FieldId is 30. After ObjectChecker hands over the scene
 * object at _str3DFieldPath, the build reparents it under the game manager and registers three
 * particle systems by key. It then passes the particle root through SetUIParticleShader and sets
 * IsLoadDone. The opening, gimmick and shake coroutines later read particles by those keys, so the
 * build must finish first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IronField : BackGroundBase {
	public IronField(string bgmId = "NONE") : base(bgmId) { }

	public override int FieldId { get { return 30; } }

	protected override void BattleFieldBuild() {
		// All lookups run inside the ObjectChecker callback. Transform.Find returns null for a
		// missing child, so a renamed node throws NullReferenceException here and IsLoadDone is
		// never set.
		BattleCoroutine.GetInstance().StartCoroutine(ObjectChecker(0.5f, _str3DFieldPath, () => {
			Field = GameObject.Find(_str3DFieldPath);
			Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;
			GimicAudioList = Field.GetComponent<AudioList>().GimicAudioList;
			// 変数を格納
			_fieldModel = Field.transform.Find("md_bf_iron_root").gameObject; // フィールド構成物モデルオブジェクト.
			_fieldParticles = _fieldModel.transform.Find("Particles30").gameObject;
			_fieldParticleSystemDictionary.Add("opening", _fieldParticles.transform.Find("opening").GetComponent<ParticleSystem>());
			_fieldParticleSystemDictionary.Add("gimic_1", _fieldParticles.transform.Find("gimic_1").GetComponent<ParticleSystem>());
			_fieldParticleSystemDictionary.Add("shake_1", _fieldParticles.transform.Find("shake_1").GetComponent<ParticleSystem>());
			_fieldObjDictionary.Add(_fieldParticles.name, _fieldParticles);
			// Keys are copied to a list so values can be read by index. goList ends up holding
			// every registered object, which here is only the particle root.
			List<string> strList = new List<string>(_fieldObjDictionary.Keys);
			List<GameObject> goList = new List<GameObject>();
			for (int index = 0; index < _fieldObjDictionary.Count; index++) {
				goList.Add(_fieldObjDictionary[strList[index]]);
			}
			// IsLoadDone is raised only in this completion callback, after the shader swap, so
			// code polling it also finds SetShaderGlobalColorBG assigned.
			GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(goList, () => {
				SetShaderGlobalColorBG = Field.transform.Find("SetMaterialColorBGManager").GetComponent<SetShaderGlobalColorBG>();
				IsLoadDone = true;
			}, true, true);
		}));
	}

	public override void StartFieldSetEffect(Vector3 pos) {
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_30, pos);
	}

	public override void StartFieldTapEffect(int areaId, Vector3 pos) {
		base.StartFieldTapEffect(areaId, pos);
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_30_1, pos);
	}

	protected override IEnumerator RunFieldOpening() {
		GameMgr.GetIns().GetSoundMgr().PlaySeByStr(string.Format("se_field_{0}_appear_1", _str3DFieldNo), "se_field_" + _str3DFieldNo);
		_fieldParticleSystemDictionary["opening"].Play();
		_battleCamera.Camera.transform.localPosition = new Vector3(2128f, -71f, 238f);
		_battleCamera.Camera.transform.localRotation = Quaternion.Euler(new Vector3(-4f, -85.5f, 92f));
		iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", new Vector3(-210f, -63.4f, 270f), "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
		iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", new Vector3(-3.6f, -117.4f, 95f), "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
		yield return new WaitForSeconds(2f);
		// The return tweens last 2 s, but the zero wait below ends the coroutine at once. The
		// camera is still moving when the coroutine returns.
		iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", _battleCamera.BattleCameraPos, "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
		iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", _battleCamera.BattleCameraRot, "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
		yield return new WaitForSeconds(0f);
	}
	protected override IEnumerator RunFieldGimic(GameObject obj) {
		switch (obj.tag) {
		case "FieldGimic1":
			// The counter works as a busy flag: 0 means idle and 1 means the 4 s effect is
			// running. Calls with this tag during that time only reach the final wait. The indexer
			// throws KeyNotFoundException if the tag was never added.
			int gimicCnt = _gimicCntDictionary[obj.tag];
			if (gimicCnt == 0) {
				_gimicCntDictionary[obj.tag] = gimicCnt + 1;
				_fieldParticleSystemDictionary["gimic_1"].Play();
				GameMgr.GetIns().GetSoundMgr().PlaySeByStr(string.Format("se_field_{0}_gim_1", _str3DFieldNo), "se_field_" + _str3DFieldNo);
				yield return new WaitForSeconds(4f);
				gimicCnt = _gimicCntDictionary[obj.tag] = 0;
			}
			break;
		}
		yield return new WaitForSeconds(0f);
	}

	protected override IEnumerator RunFieldShake() {
		_fieldParticleSystemDictionary["shake_1"].Play();
		yield return new WaitForSeconds(0f);
	}
}
