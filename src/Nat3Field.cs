/*
 * Builds and animates the field with FieldId 33 on top of NateField. The build registers the pipe
 * lid and big pipe models with their Animators, plus two particle systems, then sets IsLoadDone
 * after SetUIParticleShader. Tap effects depend on the tapped area. The gimmick randomly either
 * opens the lid or does nothing. The shake fires Impact on both pipes along with a particle burst.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Nat3Field : NateField {
	public Nat3Field(string bgmId = "NONE") : base(bgmId) { }

	public override int FieldId { get { return 33; } }

	protected override void BattleFieldBuild() {
		BattleCoroutine.GetInstance().StartCoroutine(ObjectChecker(0.5f, _str3DFieldPath, () => {
			Field = GameObject.Find(_str3DFieldPath);
			Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;
			GimicAudioList = Field.GetComponent<AudioList>().GimicAudioList;
			// 変数を格納.
			_fieldModel = Field.transform.Find("md_bf_nat3_root").gameObject; // フィールド構成物モデルオブジェクト.
			_fieldParticles = _fieldModel.transform.Find("Particles33").gameObject;
			_fieldObjDictionary.Add("lid", _fieldModel.transform.Find("md_bf_nat3_01_pipemove_lid").gameObject);
			_fieldObjDictionary.Add("big", _fieldModel.transform.Find("md_bf_nat3_01_pipemove_big").gameObject);
			m_FieldAnimatorDictionary.Add("big", _fieldObjDictionary["big"].GetComponent<Animator>());
			m_FieldAnimatorDictionary.Add("lid", _fieldObjDictionary["lid"].GetComponent<Animator>());
			_fieldParticleSystemDictionary.Add("gimic_1", _fieldParticles.transform.Find("gimic_1").GetComponent<ParticleSystem>());
			_fieldParticleSystemDictionary.Add("shake", _fieldParticles.transform.Find("shake").GetComponent<ParticleSystem>());
			// The particle root is added after the Animators are read, so goList holds the lid,
			// the big pipe and the particle root.
			_fieldObjDictionary.Add(_fieldParticles.name, _fieldParticles);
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
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_33, pos);
	}

	public override void StartFieldTapEffect(int areaId, Vector3 pos) {
		base.StartFieldTapEffect(areaId, pos);
		// Only areaId 1 and 2 get a field-specific effect; any other value gets just the base
		// effect.
		switch (areaId) {
		case 1:
			GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_33_1, pos);
			break;
		case 2:
			GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_33_2, pos);
			break;
		}
	}

	protected override IEnumerator RunFieldGimic(GameObject obj) {
		switch (obj.tag) {
		case "FieldGimic1":
			// The tag must already be in _gimicCntDictionary; otherwise the indexer throws
			// KeyNotFoundException.
			int gimicCnt = _gimicCntDictionary[obj.tag];
			if (gimicCnt == 0) {
				_gimicCntDictionary[obj.tag] = gimicCnt + 1;
				// Random.Range(0, 2) yields 0 or 1, so roughly half of the triggers play nothing.
				// The counter is reset either way. The flag stays set only during the 8 s lid
				// animation.
				int select = UnityEngine.Random.Range(0, 2);
				if (select == 0) {
					GameMgr.GetIns().GetSoundMgr().PlaySeByStr(string.Format("se_field_{0}_gim_1", _str3DFieldNo), "se_field_" + _str3DFieldNo);
					m_FieldAnimatorDictionary["lid"].SetTrigger("Open");
					_fieldParticleSystemDictionary["gimic_1"].Play();
					yield return new WaitForSeconds(8f);
				}
				gimicCnt = _gimicCntDictionary[obj.tag] = 0;
			}
			break;
		}
		yield return new WaitForSeconds(0f);
	}

	/// <summary>
	/// Both Impact triggers and the particle burst start in the same frame, and the coroutine ends
	/// right after a zero wait.
	/// </summary>
	protected override IEnumerator RunFieldShake() {
		m_FieldAnimatorDictionary["big"].SetTrigger("Impact");
		m_FieldAnimatorDictionary["lid"].SetTrigger("Impact");
		_fieldParticleSystemDictionary["shake"].Play();
		yield return new WaitForSeconds(0f);
	}
}
