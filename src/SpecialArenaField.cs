/*
 * Builds and animates the arena battle field (field id 1001) on top of BackGroundBase.
 * BattleFieldBuild waits through ObjectChecker for the field object and stores its model and
 * particle roots in the shared base dictionaries. It also hides the candle road effect, swaps in
 * the tapestry texture, and sets IsLoadDone only once the UI particle shader pass has finished.
 * RunFieldOpening reads the candle road effect back from _fieldParticleSystemDictionary, so it
 * depends on the build having run first. The tap gimmick and shake coroutines do nothing but
 * complete after a zero-second wait.
 */
using System.Collections;
using System.Collections.Generic;
using static Cute.Toolbox;
using UnityEngine;

public class SpecialArenaField : BackGroundBase {

	/// <summary>
	/// Slash-separated path given to Transform.Find under the model root, so it reaches a nested
	/// child rather than a direct one.
	/// </summary>
	const string TAPESTRY_OBJECT_PATH = "md_bf_arn2_01_tapestry/tapestry_big";
	const string TAPESTRY_TEXTURE_NAME = "tx_bf_arn2_01_tapestry_d";
	/// <summary>
	/// Used both as the child name searched for under the particles root and as the key in
	/// _fieldParticleSystemDictionary that RunFieldOpening reads back.
	/// </summary>
	const string CANDLE_ROAD_EFFECT_NAME = "candle_road";

	public SpecialArenaField(string bgmId = "NONE") : base(bgmId) { }

	//FieldIdの設定
	public override int FieldId { get { return 1001; } }

	/// <summary>
	/// 読み込みたいアセットのうち、Backgorund・Fieldフォルダにないものを返します。
	/// このメソッドを通して読み込んだアセットは明示的に解放する必要があります。
	/// </summary>
	protected override List<string> CollectAdditionalAssets()
	{
		// Uses the same texture name and path type that BattleFieldBuild loads later, so that
		// texture is among the extra assets handed to the base.
		var tapestryAssetPath = ResourcesManager.GetAssetTypePath(TAPESTRY_TEXTURE_NAME, Cute.ResourcesManager.AssetLoadPathType.Uilang3DField);
		return new List<string>() { tapestryAssetPath };
	}

	//バトルフィールドを作成
	protected override void BattleFieldBuild()
	{
		// The setup below is the callback passed to ObjectChecker with 0.5f and the field path,
		// run inside the coroutine started on the BattleCoroutine instance.
		BattleCoroutine.GetInstance().StartCoroutine(ObjectChecker(0.5f, _str3DFieldPath, () =>
		{
			//プレハブ生成
			Field = GameObject.Find(_str3DFieldPath);
			Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;

			//AudioListにOpeningで使うLoop音源のデータ群をセット
			GimicAudioList = Field.GetComponent<AudioList>().GimicAudioList;

			//モデル全体の取得
			_fieldModel = Field.transform.Find("md_bf_arn2_root").gameObject;

			//パーティクル全体の取得
			_fieldParticles = _fieldModel.transform.Find("Particles09").gameObject;

			//パーティクルシステム全体をディクショナリに格納
			_fieldObjDictionary.Add(_fieldParticles.name, _fieldParticles);

			// 蝋燭ロード演出エフェクトをディクショナリに格納
			// エフェクトは開始時に使うので先にここで表示状態を切っておかないといけなくて、
			// かといってパーティクルシステムではないのでObj側のDictionaryには入れられない
			var candleRoadEffect = _fieldParticles.transform.Find(CANDLE_ROAD_EFFECT_NAME).GetComponent<ParticleSystem>();
			candleRoadEffect.gameObject.SetActive(false);
			_fieldParticleSystemDictionary.Add(CANDLE_ROAD_EFFECT_NAME, candleRoadEffect);

			// 以下タペストリーの装飾変更
			// 変更が必要かはArenaの3Dモデル状態ではわからないのでコードで切り替える
			var tapestryMeshRenderer = _fieldModel.transform.Find(TAPESTRY_OBJECT_PATH)?.GetComponent<SkinnedMeshRenderer>();
			// If the tapestry object is missing or the texture fails to load, the model keeps its
			// own texture and the build carries on.
			if (tapestryMeshRenderer != null) {
				string tapestryAssetPath = ResourcesManager.GetAssetTypePath(TAPESTRY_TEXTURE_NAME, Cute.ResourcesManager.AssetLoadPathType.Uilang3DField, true);
				Texture tapestryTexture = ResourcesManager.LoadObject(tapestryAssetPath, true) as Texture;
				// rendererが複数マテリアルを持つ(SharedMaterialsがnullでなくて、Lengthが1より大きい)ならこれじゃダメだけど
				// 現状は行儀悪くマテリアル単体置き換えしてるので問題ない
				if (tapestryTexture != null) {
					// Renderer.material gives this renderer its own material instance, so
					// replacing _MainTex leaves the shared material asset unchanged.
					tapestryMeshRenderer.material.SetTexture("_MainTex", tapestryTexture);
				}
			}

			// UI用のシェーダー(CanvasRenderer描画用)を使用しているパーティクルシェーダーのマテリアルを
			// 通常のエフェクトに使えるマテリアルに置き換える
			List<string> keyList = new List<string>(_fieldObjDictionary.Keys);
			List<GameObject> targetList = new List<GameObject>();
			// Copies the dictionary values into a list in key order for SetUIParticleShader; this
			// includes the particles root added above, which contains the candle road effect.
			for (int i = 0; i < _fieldObjDictionary.Count; i++)
			{
				targetList.Add(_fieldObjDictionary[keyList[i]]);
			}
			var effectMgr = GameMgr.GetIns().GetEffectMgr();
			// Within this class IsLoadDone is set only in this callback, after the shader swap and
			// after SetShaderGlobalColorBG is looked up.
			effectMgr.SetUIParticleShader(targetList, () =>
			{
				//仕込み：コンポーネントそのものを取得
				SetShaderGlobalColorBG = Field.transform.Find("SetMaterialColorBGManager").GetComponent<SetShaderGlobalColorBG>();

				//フィールド構築のフラグコントロール
				IsLoadDone = true;
			});
		}));
	}

	//位置のずれに対応するためのフィールドセット時エフェクト追加
	public override void StartFieldSetEffect(Vector3 pos)
	{
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_1001, pos);
	}

	//フィールドごとに違うタップエフェクトを引っ張ってくる方式に変更（_1からの番号）
	public override void StartFieldTapEffect(int areaId, Vector3 pos)
	{
		// The shared base tap effect plays first, then this field's own 1001 tap effect at the
		// same position.
		base.StartFieldTapEffect(areaId, pos);

		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_1001_1, pos);
	}

	/// <summary>
	/// フィールドオープニング
	/// </summary>
	protected override IEnumerator RunFieldOpening()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySeByStr("se_field_" + _str3DFieldNo + "_appear_1", "se_field_" + _str3DFieldNo);

		// Relies on BattleFieldBuild having stored and hidden this effect; it is shown only for
		// the 2-second fly-in below.
		GameObject candleRoadEffectObj = _fieldParticleSystemDictionary[CANDLE_ROAD_EFFECT_NAME].gameObject;
		candleRoadEffectObj.SetActive(true);
		// The camera starts from a fixed local pose, and both tweens run for 2 seconds to match
		// the wait below, so the fly-in ends just as the candle effect is hidden.
		_battleCamera.Camera.transform.localPosition = new Vector3(3300, -1070f, 50f);
		_battleCamera.Camera.transform.localRotation = Quaternion.Euler(new Vector3(-15f, -56f, 80));
		iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", new Vector3(20f, -10f, -70f), "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
		iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", new Vector3(-18f, -105f, 95f), "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
		yield return new WaitForSeconds(2.0f);
		candleRoadEffectObj.SetActive(false);
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CAMERA_ZOOM_OUT);
		// The return tweens run for 2 seconds with easeInOutExpo; the zero-second wait after them
		// lets the coroutine finish while the camera is still moving.
		iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", _battleCamera.BattleCameraPos, "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
		iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", _battleCamera.BattleCameraRot, "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
		yield return new WaitForSeconds(0f);
	}

	//タップでギミックを起動する
	protected override IEnumerator RunFieldGimic(GameObject obj)
	{
		// No tap gimmick exists on this field; the coroutine only completes after a zero-second
		// wait.
		yield return new WaitForSeconds(0f);
	}

	/// <summary>
	/// シェイクギミックのコルーチン
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator RunFieldShake()
	{
		yield return new WaitForSeconds(0f);
	}
}
