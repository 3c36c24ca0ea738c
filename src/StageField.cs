/*
 * Builds and animates the stage battle field (field and effect id 1004) on top of BackGroundBase.
 * BattleFieldBuild fills the shared dictionaries with the clock, four screens, the symbol, two
 * animators and six particle systems. It then tints the base particles by player skin or class and
 * sets IsLoadDone only after the UI particle shader pass. The opening, shake and tap-gimmick
 * coroutines read those entries by key, so they need the build to have run. Screen_01 is the
 * resting screen: the opening resets to it, and the gimmick swaps it briefly for one of the other
 * three and then restores it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageField : BackGroundBase {

	/// <summary>
	/// Effect colors keyed by player skin id; a skin listed here overrides the class-based color
	/// chosen in BattleFieldBuild. The table is static, so one copy serves every instance.
	/// </summary>
	static Dictionary<int, Color32> specialSkinIdAndColor = new Dictionary<int, Color32> {
		{ 2001, new Color32( 125, 229, 72, 255 ) },
		{ 2002, new Color32( 248, 116, 171, 255 ) },
		{ 2003, new Color32(  96, 110, 178, 255 ) },
		{ 2004, new Color32( 238, 185,  39, 255 ) },
		{ 2005, new Color32( 171, 202, 233, 255 ) },
		{ 2006, new Color32( 218,  25, 132, 255 ) },
		{ 2007, new Color32( 239,  75, 129, 255 ) },
		{ 2008, new Color32( 255, 209,   0, 255 ) },
		{ 2018, new Color32(  64, 234, 255, 255 ) },

		{ 3101, new Color32( 156, 219, 217, 255 ) },
		{ 3102, new Color32( 246, 117, 153, 255 ) },
		{ 3103, new Color32( 225,   6,   0, 255 ) },
		{ 3104, new Color32( 255, 184,  28, 255 ) },
		{ 3105, new Color32( 200,   0, 161, 255 ) },
		{ 3106, new Color32( 166,  10,  61, 255 ) },
		{ 3107, new Color32( 229, 155, 220, 255 ) },
		{ 3108, new Color32( 126, 147, 167, 255 ) },
		{ 3111, new Color32(   0, 156, 222, 255 ) },
	};

	//コンストラクタ
	public StageField(string bgmId = "NONE") : base("9") {}

	//FieldIdの設定
	public override int FieldId { get { return 1004; } }

	//FieldEffectIdの設定
	public override int FieldEffectId { get { return 1004; } }

	//バトルフィールドを作成
	protected override void BattleFieldBuild()
	{
		BattleCoroutine.GetInstance().StartCoroutine(ObjectChecker(0.5f, _str3DFieldPath, () =>
		{
			//プレハブ生成
			Field = GameObject.Find(_str3DFieldPath);
			// Reparents the found field under the game manager object; the lookups below all go
			// through Field and the model root found from it.
			Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;

			//AudioListにOpeningで使うLoop音源のデータ群をセット
			GimicAudioList = Field.GetComponent<AudioList>().GimicAudioList;

			//モデル全体の取得
			_fieldModel = Field.transform.Find("md_bf_1004_root").gameObject;

			//パーツモデルの取得
			_fieldObjDictionary.Add("clock", _fieldModel.transform.Find("md_bf_1004_01_clock").gameObject);
			_fieldObjDictionary.Add("screen_01", _fieldModel.transform.Find("md_bf_1004_01_screen_01").gameObject);
			_fieldObjDictionary.Add("screen_02", _fieldModel.transform.Find("md_bf_1004_01_screen_02").gameObject);
			_fieldObjDictionary.Add("screen_03", _fieldModel.transform.Find("md_bf_1004_01_screen_03").gameObject);
			_fieldObjDictionary.Add("screen_04", _fieldModel.transform.Find("md_bf_1004_01_screen_04").gameObject);
			_fieldObjDictionary.Add("symbol", _fieldModel.transform.Find("md_bf_1004_01_symbol").gameObject);

			//使用するパーツのアニメータを取得
			m_FieldAnimatorDictionary.Add("clock", _fieldObjDictionary["clock"].GetComponent<Animator>());
			// Animators are fetched only for clock and symbol; the screens are driven purely by
			// SetActive in this class.
			m_FieldAnimatorDictionary.Add("symbol", _fieldObjDictionary["symbol"].GetComponent<Animator>());

			//パーティクルシステム全体
			_fieldParticles = _fieldModel.transform.Find("Particles1004").gameObject;

			//パーツ別パーティクルシステムの取得
			_fieldParticleSystemDictionary.Add("opening", _fieldParticles.transform.Find("opening").GetComponent<ParticleSystem>());
			// Keys used later: opening by RunFieldOpening, base for the idle loop, gimic_1 to
			// gimic_3 by the three tap gimmick cases, and shake by RunFieldShake.
			_fieldParticleSystemDictionary.Add("base", _fieldParticles.transform.Find("base").GetComponent<ParticleSystem>());
			_fieldParticleSystemDictionary.Add("gimic_1", _fieldParticles.transform.Find("gimic_1").GetComponent<ParticleSystem>());
			_fieldParticleSystemDictionary.Add("gimic_2", _fieldParticles.transform.Find("gimic_2").GetComponent<ParticleSystem>());
			_fieldParticleSystemDictionary.Add("gimic_3", _fieldParticles.transform.Find("gimic_3").GetComponent<ParticleSystem>());
			_fieldParticleSystemDictionary.Add("shake", _fieldParticles.transform.Find("shake").GetComponent<ParticleSystem>());

			// The skin table is checked first. Otherwise class ids 1 to 8 pick a Global color, and
			// any other class id keeps the ELF default set here. For example, skin 2003 gets its
			// table color whatever the class, while an unlisted skin with class 4 gets
			// EFFECT_COLOR_DRAGON.
			Color effectColor = Global.EFFECT_COLOR_ELF;
			if (specialSkinIdAndColor.ContainsKey(GameMgr.GetIns().GetDataMgr().GetPlayerSkinId()))
			{
				effectColor = specialSkinIdAndColor[GameMgr.GetIns().GetDataMgr().GetPlayerSkinId()];
			}
			else
			{
				switch (GameMgr.GetIns().GetDataMgr().GetPlayerClassId())
				{
					case 1:	effectColor = Global.EFFECT_COLOR_ELF;	break;
					case 2:	effectColor = Global.EFFECT_COLOR_ROYAL; break;
					case 3:	effectColor = Global.EFFECT_COLOR_WITCH_2; break;
					case 4:	effectColor = Global.EFFECT_COLOR_DRAGON; break;
					case 5:	effectColor = Global.EFFECT_COLOR_NECROMANCER; break;
					case 6: effectColor = Global.EFFECT_COLOR_VANPIRE; break;
					case 7: effectColor = Global.EFFECT_COLOR_BISHOP; break;
					case 8: effectColor = Global.EFFECT_COLOR_NEMESIS; break;
				}
			}

			// Tints only the direct children of the base particle object, each through its own
			// material instance, before the base effect starts playing.
			for (int i = 0; i < _fieldParticleSystemDictionary["base"].gameObject.transform.childCount; i++)
			{
				_fieldParticleSystemDictionary["base"].gameObject.transform.GetChild(i).GetComponent<Renderer>().material.color = effectColor;
			}

			//baseの生成
			_fieldParticleSystemDictionary["base"].Play();

			//全体フィールドオブジェクトをリストに格納
			List<string> keyList = new List<string>(_fieldObjDictionary.Keys);
			List<GameObject> targetList = new List<GameObject>();
			for (int i = 0; i < _fieldObjDictionary.Count; i++)
			{
				targetList.Add(_fieldObjDictionary[keyList[i]]);
			}
			var effectMgr = GameMgr.GetIns().GetEffectMgr();
			// Within this callback the screens are reset and SetShaderGlobalColorBG is looked up
			// before IsLoadDone is raised, so the flag comes last.
			effectMgr.SetUIParticleShader(targetList, () =>
			{
				//仕込み：コンポーネントそのものを取得
				SetShaderGlobalColorBG = Field.transform.Find("SetMaterialColorBGManager").GetComponent<SetShaderGlobalColorBG>();

				//画面をオフに
				_fieldObjDictionary["screen_01"].gameObject.SetActive(true);
				// Leaves screen_01 as the only visible screen, the resting state that the gimmick
				// cases swap away from and back to.
				_fieldObjDictionary["screen_02"].gameObject.SetActive(false);
				_fieldObjDictionary["screen_03"].gameObject.SetActive(false);
				_fieldObjDictionary["screen_04"].gameObject.SetActive(false);

				//フィールド構築のフラグコントロール
				IsLoadDone = true;
			});
		}));
	}

	//位置のずれに対応するためのフィールドセット時エフェクト追加
	public override void StartFieldSetEffect(Vector3 pos)
	{
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_1004, pos);
	}

	//フィールドごとに違うタップエフェクトを引っ張ってくる方式に変更（_1からの番号）
	public override void StartFieldTapEffect(int areaId, Vector3 pos)
	{
		// The shared base tap effect plays first, then this field's own 1004 tap effect at the
		// same position.
		base.StartFieldTapEffect(areaId, pos);

		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_1004_1, pos);
	}

	/// <summary>
	/// フィールドオープニング
	/// </summary>
	protected override IEnumerator RunFieldOpening()
	{
		// Resets the screens to the resting state before the intro starts, whatever a previous
		// gimmick left behind.
		_fieldObjDictionary["screen_01"].gameObject.SetActive(true);
		_fieldObjDictionary["screen_02"].gameObject.SetActive(false);
		_fieldObjDictionary["screen_03"].gameObject.SetActive(false);
		_fieldObjDictionary["screen_04"].gameObject.SetActive(false);

		GameMgr.GetIns().GetSoundMgr().PlaySeByStr("se_field_" + _str3DFieldNo + "_appear_1", "se_field_" + _str3DFieldNo );

		_fieldParticleSystemDictionary["opening"].Play();

		m_FieldAnimatorDictionary["clock"].SetTrigger("opening");
			
		// The camera is placed exactly on the curve's first control point, which is why movetopath
		// is false below: iTween need not add a leg from the current position to the start of the
		// path.
		_battleCamera.Camera.transform.localPosition = new Vector3(-403f, -21f, -570f);
		_battleCamera.Camera.transform.localRotation = Quaternion.Euler(new Vector3(-18, -90, 95));

		//カメラ錯乱設定としてベジエ曲線移動コルーチンを作成
		Vector3 [] moveVecs = MotionUtils.GetBezierQuad(
		new Vector3(-403f, -21f, -570f),
		new Vector3(245, -195, -175),
		new Vector3(758, -334, -101),
		10);

		// A delay of 0.2 plus a time of 1.8 comes to 2.0 seconds, equal to the wait below, so the
		// return tweens begin just as the path finishes.
		iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash(
		"path", moveVecs, "movetopath", false, "time", 1.8f, "delay", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuart));

		iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash(
		"rotation", new Vector3(-18, -90, 95.5f), "time", 1.8f, "delay", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuart));

		yield return new WaitForSeconds(2.0f);

		//カメラ移動時間
		iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", _battleCamera.BattleCameraPos, "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
		iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", _battleCamera.BattleCameraRot, "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));

		//パーティクル系停止
		_fieldParticleSystemDictionary["opening"].Clear();
		// Clear above removes particles already emitted, so the opening effect vanishes at once
		// instead of fading out after Stop.
		_fieldParticleSystemDictionary["opening"].Stop();

		//画面をオフ
		_fieldObjDictionary["screen_01"].gameObject.SetActive(true);
		// Applies the same resting screen state again while the return tweens are still running.
		_fieldObjDictionary["screen_02"].gameObject.SetActive(false);
		_fieldObjDictionary["screen_03"].gameObject.SetActive(false);
		_fieldObjDictionary["screen_04"].gameObject.SetActive(false);

		// The zero-second wait lets the coroutine end without waiting for the 2-second return
		// tweens.
		yield return new WaitForSeconds(0f);
	}

	/// <summary>
	/// シェイクギミックのコルーチン
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator RunFieldShake()
	{
		// Fires the symbol tap animation, clears and stops the base loop, plays the shake
		// particles for 3 seconds, and then restarts the base loop.
		m_FieldAnimatorDictionary["symbol"].SetTrigger("tap");

		_fieldParticleSystemDictionary["base"].Clear();
		_fieldParticleSystemDictionary["base"].Stop();
		_fieldParticleSystemDictionary["shake"].Play();

		yield return new WaitForSeconds(3f);

		_fieldParticleSystemDictionary["base"].Play();
		yield return new WaitForSeconds(0f);
	}

	//タップでギミックを起動する
	protected override IEnumerator RunFieldGimic(GameObject obj)
	{
		// Only the FieldGimic1 tag triggers anything; any other tag falls through to the final
		// yield.
		var tagName = obj.tag;

		switch (tagName)
		{
			case "FieldGimic1":

				// The per-tag counter acts as a busy flag. It is 0 only when no run is in
				// progress, rises to 1 for the 3-second sequence and drops back to 0 at the end,
				// so taps made during a run are ignored.
				if (_gimicCntDictionary[obj.tag] == 0)
				{
					//カウンター管理
					_gimicCntDictionary[obj.tag]++;

					//0～2までのランダム変数を設定
					var _randomNum = Random.Range(0, 3);

					// Random.Range(0, 3) above uses int bounds, so the upper bound is excluded and
					// _randomNum is 0, 1 or 2. The same sound plays for all three outcomes.
					GameMgr.GetIns().GetSoundMgr().PlaySeByStr("se_field_1004_gim_1", "se_field_" + _str3DFieldNo);

					switch (_randomNum)
					{
						// Case 0 pairs screen_04 with gimic_1, case 1 pairs screen_03 with
						// gimic_2, and case 2 pairs screen_02 with gimic_3. Each case hides
						// screen_01, clears and stops the base loop, waits 3 seconds, then
						// reverses the swap and restarts base.
						case 0:

							m_FieldAnimatorDictionary["symbol"].SetTrigger("tap");

							//画面をオフ
							_fieldObjDictionary["screen_01"].gameObject.SetActive(false);
							_fieldObjDictionary["screen_04"].gameObject.SetActive(true);

							_fieldParticleSystemDictionary["base"].Clear();
							_fieldParticleSystemDictionary["base"].Stop();

							_fieldParticleSystemDictionary["gimic_1"].Play();

							yield return new WaitForSeconds(3f);

							//画面をオフ
							_fieldObjDictionary["screen_04"].gameObject.SetActive(false);
							_fieldObjDictionary["screen_01"].gameObject.SetActive(true);

							// The base loop restarts only after the alternate screen is hidden and
							// screen_01 is shown again, so the idle particles and the resting
							// screen return together.
							_fieldParticleSystemDictionary["base"].Play();

							yield return new WaitForSeconds(0f);

							//カウンター管理
							_gimicCntDictionary[obj.tag]--;

							break;

						case 1:

							m_FieldAnimatorDictionary["symbol"].SetTrigger("tap");

							//画面をオフ
							_fieldObjDictionary["screen_01"].gameObject.SetActive(false);
							_fieldObjDictionary["screen_03"].gameObject.SetActive(true);

							_fieldParticleSystemDictionary["base"].Clear();
							_fieldParticleSystemDictionary["base"].Stop();

							_fieldParticleSystemDictionary["gimic_2"].Play();

							yield return new WaitForSeconds(3f);

							//画面をオフ
							_fieldObjDictionary["screen_03"].gameObject.SetActive(false);
							_fieldObjDictionary["screen_01"].gameObject.SetActive(true);

							_fieldParticleSystemDictionary["base"].Play();

							yield return new WaitForSeconds(0f);

							//カウンター管理
							_gimicCntDictionary[obj.tag]--;

							break;

						case 2:

							m_FieldAnimatorDictionary["symbol"].SetTrigger("tap");

							//画面をオフ
							_fieldObjDictionary["screen_01"].gameObject.SetActive(false);
							_fieldObjDictionary["screen_02"].gameObject.SetActive(true);

							_fieldParticleSystemDictionary["base"].Clear();
							_fieldParticleSystemDictionary["base"].Stop();

							_fieldParticleSystemDictionary["gimic_3"].Play();

							yield return new WaitForSeconds(3f);

							//画面をオフ
							_fieldObjDictionary["screen_02"].gameObject.SetActive(false);
							_fieldObjDictionary["screen_01"].gameObject.SetActive(true);

							_fieldParticleSystemDictionary["base"].Play();

							yield return new WaitForSeconds(0f);

							//カウンター管理
							_gimicCntDictionary[obj.tag]--;

							break;
					}
				}

				break;
		}

		// Every path ends here, so an ignored tap still completes after one frame.
		yield return null;
	}
}
