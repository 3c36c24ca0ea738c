/*
 * Sets up the field with FieldId 32 on top of NateField, replacing only the build step and the set
 * and tap effects. Opening, gimmick and shake are not overridden here and come from NateField. The
 * build registers three particle systems and the particle root, then sets IsLoadDone after
 * SetUIParticleShader completes.
 */
using System.Collections.Generic;
using UnityEngine;

public class Nat2Field : NateField {
	public Nat2Field(string bgmId = "NONE") : base(bgmId) { }

	public override int FieldId { get { return 32; } }

	protected override void BattleFieldBuild() {
		BattleCoroutine.GetInstance().StartCoroutine(ObjectChecker(0.5f, _str3DFieldPath, () => {
			Field = GameObject.Find(_str3DFieldPath);
			Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;
			GimicAudioList = Field.GetComponent<AudioList>().GimicAudioList;
			// 変数を格納.
			_fieldModel = Field.transform.Find("md_bf_nat2_root").gameObject; // フィールド構成物モデルオブジェクト.
			// The child name is built from FieldId, giving Particles32 here. A subclass that
			// changes FieldId needs a child with the matching name.
			_fieldParticles = _fieldModel.transform.Find("Particles" + FieldId).gameObject;
			// These keys must be unique, since Dictionary.Add throws on a duplicate. This class
			// never reads them itself.
			_fieldParticleSystemDictionary.Add("gimic_on1", _fieldParticles.transform.Find("gimic_on1").GetComponent<ParticleSystem>());
			_fieldParticleSystemDictionary.Add("gimic_on2", _fieldParticles.transform.Find("gimic_on2").GetComponent<ParticleSystem>());
			_fieldParticleSystemDictionary.Add("shake_1", _fieldParticles.transform.Find("shake_1").GetComponent<ParticleSystem>());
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
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_32, pos);
	}

	public override void StartFieldTapEffect(int areaId, Vector3 pos) {
		base.StartFieldTapEffect(areaId, pos);
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_32_1, pos);
	}
}
