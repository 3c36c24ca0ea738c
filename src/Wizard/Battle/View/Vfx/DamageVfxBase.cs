/*
 * Shared base for card damage and heal numbers built from particle sheet digits. The constructor
 * queues loading of the subclass's effect asset and an instant step that loads it and sets its
 * shader, which raises IsLoadEnd. Each subclass then starts StartShowValue itself. That coroutine
 * clones the effect and lets SetupNumberAnimation choose and place the digit frames and raise
 * OnStartAnimation. It keeps class card numbers offset for 2.5 seconds, destroys the clone and
 * raises OnEndAnimation. Under recovery both events are raised without showing anything.
 */
namespace Wizard.Battle.View.Vfx
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Cute;
	using UnityEngine;

	/// <summary>
	/// ダメージ系の画像で数字を出す演出
	/// </summary>
	public abstract class DamageVfxBase : SequentialVfxPlayer, IEffectVfx
	{
		/// <summary>
		/// ダメージ発生演出アニメーションの長さ（秒）
		/// </summary>
		private const float DAMAGE_ANIMATION_LENGTH = 2.5f;

		/// <summary>
		/// ダメージ数表示のテクスチャにおける余白の割合
		/// </summary>
		private const float DAMAGE_TEXT_MARGIN = 0.26f;

		/// <summary>
		/// テクスチャを参照する際に利用する最大数値（9999）
		/// </summary>
		private const int DAMAGE_MAX_VALUE = 9999;

		/// <summary>
		/// テクスチャシートのコマ数
		/// </summary>
		private const int TEXTURE_SHEET_MAX = 16;

		/// <summary>
		/// プレイヤークラスダメージエフェクト表示位置
		/// </summary>
		private const float PLAYER_CLASS_DAMAGE_EFFECT_POSITION = 0.4f;

		/// <summary>
		/// エネミークラスダメージエフェクト表示位置
		/// </summary>
		private const float ENEMY_CLASS_DAMAGE_EFFECT_POSITION = 0.3f;

		/// <summary>
		/// バトルマネージャ。
		/// </summary>
		protected BattleManagerBase _battleMgr;
		/// <summary>エフェクト表示対象のカードビュー。</summary>
		protected readonly IBattleCardView _targetCardView;

		/// <summary>
		/// 表示する数字（表示用Object）
		/// </summary>
		private GameObject _numberObject;
		/// <summary>
		/// クローン元となるエフェクト
		/// </summary>
		private GameObject _damageEffect;

		/// <summary>
		/// ダメージの演出終了処理を通ったか
		/// </summary>
		public bool IsEffectEnd { get; protected set; }

		/// <summary>
		/// ダメージ表示開始時に呼び出します。
		/// </summary>
		public event System.Action<int> OnStartAnimation;

		/// <summary>
		/// ダメージ表示終了時に呼び出します。
		/// </summary>
		public event System.Action OnEndAnimation;

		/// <summary>
		/// エフェクト生成が完了したかどうか
		/// </summary>
		bool IsLoadEnd;

		/// <summary>
		/// 使用するエフェクトのファイルパス
		/// </summary>
		protected abstract string _effectName { get; }

		/// <summary>エフェクトの開始位置に使う。</summary>
		protected virtual Vector3 StartPosition
		{
			// Falls back to the world origin when the view or its wrap object is missing, so setup
			// still gets a position.
			get{
				if(
					_targetCardView == null || _targetCardView.CardWrapObject == null
				){
					return Vector3.zero;
				}
				return _targetCardView.CardWrapObject.transform.position;
			}
		}

		/// <summary>
		/// ダメージ表示のコンストラクタ
		/// </summary>
		/// <param name="targetCardView"> エフェクト表示対象となるカードView </param>
		protected DamageVfxBase(IBattleCardView targetCardView)
		{
			_battleMgr = BattleManagerBase.GetIns();

			_targetCardView = targetCardView;

			// Effectのロードは自動でキャッシュに乗るので、ロードするだけすればいい
			var effectFilePath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(_effectName, ResourcesManager.AssetLoadPathType.Effect2D, false);
			// _effectName is abstract and is read here in the base constructor, so an override
			// must not depend on fields the subclass constructor sets, because that constructor
			// has not run yet.
			this.Register(new WaitLoadResourceVfx(effectFilePath, null));

			this.Register(InstantVfx.Create(() =>{
				_damageEffect = Cute.Toolbox.ResourcesManager.LoadObject(
					Cute.Toolbox.ResourcesManager.GetAssetTypePath(
						_effectName,
						ResourcesManager.AssetLoadPathType.Effect2D,
						true),
						true,
						false
					) as GameObject;

				// Only sets IsLoadEnd; unlike ArtNumberVfx nothing starts here, so each subclass
				// registers its own step that calls StartShowValue.
				GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(_damageEffect, () =>{
					IsLoadEnd = true;
				}, false, false);
			}));
		}

		/// <summary>
		/// ダメージ、または回復の数字をだす(and 同期処理)
		/// </summary>
		/// <param name="value"> 表示する数値。 </param>
		/// <param name="isDamage"> 減少を表示するのか、増加を表示するのか。 </param>
		/// <returns> 演出用コルーチン。 </returns>
		protected IEnumerator StartShowValue(int value, bool isDamage = true)
		{
			//動作が終わったらコルーチン停止
			IsEnd = true;

			//リカバリーの場合演出を飛ばす
			if (BattleManagerBase.GetIns().IsRecovery)
			{
				// Both events fire back to back, so listeners still receive the value and the end
				// under recovery, with no clone created.
				this.OnStartAnimation.Call(value);
				this.OnEndAnimation.Call();
				yield break;
			}

			if (!IsLoadEnd)
			{
				// Waits one frame when IsLoadEnd is not yet set, then goes on to clone.
				yield return null;
			}
			
			_numberObject = UnityEngine.GameObject.Instantiate(_damageEffect);
			// The clone is not activated or scaled here; SetupNumberAnimation activates it.
			_numberObject.transform.parent = GameMgr.GetIns().GetEffectMgr().EffectContainer.transform;

			//ダメージ数の数字のセットアップ
			SetupNumberAnimation(value, isDamage);
			var startTime = Time.time;
			while (Time.time < startTime + DAMAGE_ANIMATION_LENGTH)
			{
				if (_numberObject == null)
				{
					break;
				}

				//カードを中心としたダメージ数値の表示
				//表示角度により処理を切替
				Vector3 particlePos = _numberObject.transform.position;
				// Only class cards move: player side 0.4 above StartPosition, enemy side 0.3
				// below; other targets keep the position set by setup, written back unchanged each
				// frame.
				if (_targetCardView.CardInfo.IsClass)
				{
					// カード表記ではない場合
					if (_targetCardView.CardInfo.IsPlayer)
					{
						particlePos.y = this.StartPosition.y + PLAYER_CLASS_DAMAGE_EFFECT_POSITION;
					}
					else
					{
						particlePos.y = this.StartPosition.y - ENEMY_CLASS_DAMAGE_EFFECT_POSITION;
					}
				}
				_numberObject.transform.position = particlePos;

				yield return null;
			}

			if (_numberObject != null)
			{
				UnityEngine.Object.Destroy(_numberObject);
			}
			
			// Fires after the clone is gone, whether the 2.5 s ran out or DestroyEffect removed it
			// earlier.
			this.OnEndAnimation.Call();
		}

		/// <summary>
		/// ダメージ表示の終了
		/// </summary>
		protected virtual void HideValue()
		{
			//STARTのところと合わせて、非同期終了の判定
			this.IsEffectEnd = true;
		}

		/// <summary>
		/// 画像を指定して数字を表示する
		/// </summary>
		/// <param name="value"> 表示するダメージなどの値。 </param>
		/// <param name="isDamage"> ダメージ演出か回復演出か。 </param>
		protected virtual void SetupNumberAnimation(int value, bool isDamage = true)
		{
			//ダメージカウントを増加
			_battleMgr.DamageCount++;

			//数値表示オブジェクトの初期化
			_numberObject.transform.position = this.StartPosition;
			_numberObject.SetActive(true);

			//表示しうるダメージ値の範囲を超えていたら最大値までに留める
			int absValue = Mathf.Min(Mathf.Abs(value), DAMAGE_MAX_VALUE);

			var numberObjectParticles = new List<ParticleSystem>();
			// Child i of the clone is digit slot i, starting at the least significant digit.
			for (int i = 0; i < _numberObject.transform.childCount; i++)
			{
				numberObjectParticles.Add(_numberObject.transform.GetChild(i).GetComponent<ParticleSystem>());
			}

			//各桁の処理
			for (int i = 0; i < numberObjectParticles.Count; i++)
			{
				var child = numberObjectParticles[i].transform;
				// digit counts the used slots, and the top used slot holds the sign: absValue 125
				// with digit 4 gives slot 0 = 5, slot 1 = floor(12.5) % 10 = 2, slot 2 = 1, and
				// slot 3 = sign; further slots are hidden.
				int digit = MotionUtils.GetDigit(absValue) + 1;
				if (i < digit)
				{
					float textureChildValue;

					//最後の桁には記号を表示（ダメージは11、回復は10）
					if (i == digit - 1)
					{
						textureChildValue = isDamage ? TEXTURE_SHEET_MAX - 5 : TEXTURE_SHEET_MAX - 6;
					}
					//それ以外だったら割った数の10の剰余演算
					else
					{
						textureChildValue = Mathf.Floor(absValue / Mathf.Pow(10, i)) % 10;
					}
					//画像によって値が変わるので、Max値で除算している
					var sheet = numberObjectParticles[i].textureSheetAnimation;
					// The frame is a fraction of the 16-cell sheet: digit 2 becomes 2/16 = 0.125,
					// and the heal sign becomes 10/16 = 0.625.
					var frame = new ParticleSystem.MinMaxCurve(textureChildValue / TEXTURE_SHEET_MAX);
					float posX = 0f;
					// sortingOrder takes the incremented DamageCount, so a number set up later
					// draws above earlier ones.
					var renderer = numberObjectParticles[i].GetComponent<ParticleSystemRenderer>();

					//画像を表示する
					sheet.startFrame = frame;
					//移動
					posX = i * -DAMAGE_TEXT_MARGIN + digit * DAMAGE_TEXT_MARGIN * 0.5f - DAMAGE_TEXT_MARGIN / 2;
					// Slots are centered on x = 0, 0.26 apart, with slot 0 rightmost: for digit 3,
					// slot 0 = 0 + 0.39 - 0.13 = 0.26, slot 1 = 0, slot 2 = -0.26.
					child.localPosition = new Vector3(posX, child.localPosition.y, child.localPosition.z);
					//重なり検知のために、描画順を変数を設定
					renderer.sortingOrder = _battleMgr.DamageCount;
					//表示する
					child.gameObject.SetActive(true);
				}
				else
				{
					//オブジェクトを非表示にする
					child.gameObject.SetActive(false);
				}
			}

			// Raised after all slots are configured, with the unclamped value.
			this.OnStartAnimation.Call(value);
		}

		/// <summary>
		/// 更新処理
		/// </summary>
		public void UpdateEffect(){
			//受け取った際に座標を渡すようにしたので、今回は更新処理は空
		}

		/// <summary>
		/// カスタムで消すのかどうか
		/// </summary>
		public void RemoveCheck(){
			//いつ消しても大丈夫なので、空
		}

		/// <summary>
		/// Destroying the clone ends StartShowValue's loop on a later frame through its null check.
		/// </summary>
		public void DestroyEffect(){
			UnityEngine.Object.Destroy(_numberObject);
		}
	}
}
