/*
 * Shows a damage or heal number, built from particle sheet digits, near a given GameObject. The
 * constructor queues a resource load, then an instant step that loads the effect template. Once
 * the template's UI particle shader is set, that step starts StartShowValue on the BattleCoroutine
 * instance with the constructor's arguments. StartShowValue clones the template and lets
 * SetupNumberAnimation choose and place a sheet frame per child particle system. It then holds the
 * number at the object's height plus or minus the offset for 2.5 seconds and destroys it.
 * DestroyEffect removes the clone early, which ends that loop.
 */
namespace Wizard.Battle.View.Vfx
{
	using System.Collections;
	using System.Collections.Generic;
	using Cute;
	using UnityEngine;

	/// <summary>
	/// ダメージ系の画像で数字を出す演出
	/// </summary>
	public class ArtNumberVfx : SequentialVfxPlayer , IEffectVfx
	{
		private const float DAMAGE_ANIMATION_LENGTH = 2.5f;

		private const float DAMAGE_TEXT_MARGIN = 0.3f;

		private const int DAMAGE_MAX_VALUE = 9999;

		private const int TEXTURE_SHEET_MAX = 16;

		private const float PLAYER_CLASS_DAMAGE_EFFECT_POSITION = 0.4f;

		private const float ENEMY_CLASS_DAMAGE_EFFECT_POSITION = 0.3f;

		/// <summary>
		/// Template loaded by the constructor's instant step; StartShowValue works on an
		/// instantiated copy kept in _numberObject.
		/// </summary>
		private GameObject _damageEffect;

		/// <summary>
		/// Set only inside the SetUIParticleShader callback, just before that callback starts
		/// StartShowValue.
		/// </summary>
		bool IsLoadEnd;

		bool _isDamage;

		/// <summary>
		/// The visible clone; null until StartShowValue instantiates it, then destroyed at the end
		/// of the 2.5 s loop or by DestroyEffect.
		/// </summary>
		private GameObject _numberObject;

		public bool IsEffectEnd { get; protected set; }

		protected BattleManagerBase _battleMgr;

		private GameObject _attachGameObject;

		private int _num;

		#region IEffect実装
		public void RemoveCheck () 
		{
		}

		/// <summary>エフェクトの位置更新を行います。</summary>
		public void UpdateEffect() 
		{
		}

		/// <summary>
		/// Destroying the clone makes the null check in StartShowValue's loop stop the display on a
		/// later frame.
		/// </summary>
		public void DestroyEffect()
		{
			UnityEngine.Object.Destroy(_numberObject);
		}
		#endregion

		/// <summary>
		/// The constructor reads this to build both asset paths, so _isDamage must already be
		/// assigned by then; true picks the damage asset, false the heal asset.
		/// </summary>
		protected string _effectName { 
			get { 
				if (!_isDamage) 
				{	
					return "cmn_battle_heal_1"; 
				}

				return "cmn_battle_damage_1";
			} 
		}

		protected virtual Vector3 StartPosition 
		{
			get
			{
				// Pulls x toward the center when the object is more than 1 unit from x = 0 and
				// pushes it outward otherwise: x = 2 gives 1.9, x = 0.5 gives 0.6, x = -2 gives
				// -1.9; y and z pass through unchanged.
				float scaler = Mathf.Abs(_attachGameObject.transform.position.x) > 1 ? 0.95f : 1.2f ;
				return new Vector3( _attachGameObject.transform.position.x * scaler , 
									_attachGameObject.transform.position.y , 
									_attachGameObject.transform.position.z );
			}
		}

		/// <summary>
		/// Chooses whether StartShowValue keeps the number above (y + offset) or below (y - offset)
		/// the attached object.
		/// </summary>
		private bool _isMoveUpward = true;

		/// <summary>
		/// 数字表示のコンストラクタ
		/// </summary>
		/// <param name="go"> 表示位置の基準となるオブジェクト </param>
		/// <param name="num"> 表示する数値 </param>
		/// <param name="isDamage"> ダメージ表示かどうか </param>
		/// <param name="scale"> 表示の大きさ </param>
		/// <param name="offset"> 基準位置からのずれ </param>
		/// <param name="moveUpward"> 上にずらすかどうか </param>
		public ArtNumberVfx ( GameObject go , int num ,  bool isDamage , float scale , float offset = 0.3f , bool moveUpward = true )
		{
			_battleMgr = BattleManagerBase.GetIns();

			_attachGameObject = go;

			_isMoveUpward = moveUpward;

			_num = num;
			// Assigned before the path lookup below because _effectName reads it there.
			_isDamage = isDamage;

			// Effectのロードは自動でキャッシュに乗るので、ロードするだけすればいい
			var effectFilePath = 
				Cute.Toolbox.ResourcesManager.GetAssetTypePath(
					_effectName, 
					ResourcesManager.AssetLoadPathType.Effect2D, false);
			
			// Queued first so the asset is loaded before the next step loads it as an object.
			this.Register(new WaitLoadResourceVfx(effectFilePath, null));
			
			this.Register(InstantVfx.Create(() =>
			{
				_damageEffect = Cute.Toolbox.ResourcesManager.LoadObject(
					Cute.Toolbox.ResourcesManager.GetAssetTypePath(
						_effectName,
						ResourcesManager.AssetLoadPathType.Effect2D,
						true),
						true,
						false
					) as GameObject;

				// The coroutine starts only from this callback, and it takes the constructor's
				// num, isDamage, offset and scale directly rather than the stored fields.
				GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(_damageEffect, () =>{
					IsLoadEnd = true;
					BattleCoroutine.GetInstance().StartCoroutine(StartShowValue(num,isDamage,offset,scale));
				}, false, false);
			}));
		}

		/// <summary>
		/// ダメージ、または回復の数字をだす(and 同期処理)
		/// </summary>
		/// <param name="value"> 表示する数値。 </param>
		/// <param name="isDamage"> 減少を表示するのか、増加を表示するのか。 </param>
		/// <returns> 演出用コルーチン。 </returns>
		protected IEnumerator StartShowValue(int value, bool isDamage = true , float offset = 0.3f , float scale = 1 )
		{
			//動作が終わったらコルーチン停止
			IsEnd = true;

			//リカバリーの場合演出を飛ばす
			if (BattleManagerBase.GetIns().IsRecovery)
			{
				// Under recovery nothing is instantiated, and IsEnd was already set above, so the
				// vfx counts as finished either way.
				yield break;
			}

			if (!IsLoadEnd)
			{
				// Waits a single frame when the flag is not set; on the path through the
				// constructor it is already true when this coroutine starts.
				yield return null;
			}
			
			// The clone is parented under the effect manager's container; its placement then comes
			// from SetupNumberAnimation and the loop below.
			_numberObject = UnityEngine.GameObject.Instantiate(_damageEffect);
			_numberObject.transform.parent = GameMgr.GetIns().GetEffectMgr().EffectContainer.transform;
			
			_numberObject.SetActive(true);
			//ダメージ数の数字のセットアップ
			SetupNumberAnimation(value, isDamage);
			
			// Scale is applied after setup, which sets position and child offsets but not the root
			// scale.
			_numberObject.transform.localScale = Vector3.one * scale;

			var startTime = Time.time;
			// Based on Time.time, so the display lasts 2.5 s of scaled game time whatever the
			// frame rate.
			while (Time.time < startTime + DAMAGE_ANIMATION_LENGTH)
			{
				// Unity's overloaded == reports a destroyed object as null, so an external destroy
				// ends the loop early.
				if (_numberObject == null)
				{
					break;
				}
				
				//カードを中心としたダメージ数値の表示
				Vector3 particlePos = _numberObject.transform.position;
				
				if (_isMoveUpward)
				{
					// Only y is rewritten each frame, following the attached object's current
					// height; x and z keep what SetupNumberAnimation set.
					particlePos.y = this.StartPosition.y + offset;
				}
				else
				{
					particlePos.y = this.StartPosition.y - offset;
				}
				
				_numberObject.transform.position = particlePos;

				yield return null;
			}

			if (_numberObject != null)
			{
				UnityEngine.Object.Destroy(_numberObject);
			}
			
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

			// Takes the ParticleSystem of every direct child; child i is digit slot i, counted
			// from the least significant digit.
			var numberObjectParticles = new List<ParticleSystem>();
			for (int i = 0; i < _numberObject.transform.childCount; i++)
			{
				numberObjectParticles.Add(_numberObject.transform.GetChild(i).GetComponent<ParticleSystem>());
			}

			//各桁の処理
			for (int i = 0; i < numberObjectParticles.Count; i++)
			{
				var child = numberObjectParticles[i].transform;
				// digit counts the used slots, and the top used slot holds the sign: absValue 25
				// with digit 3 gives slot 0 = 25 % 10 = 5, slot 1 = floor(2.5) % 10 = 2, and slot
				// 2 = sign; further slots are hidden.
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
					// startFrame is a fraction of the 16-cell sheet, so digit 5 becomes 5/16 =
					// 0.3125 and the damage sign becomes 11/16.
					var frame = new ParticleSystem.MinMaxCurve(textureChildValue / TEXTURE_SHEET_MAX);
					float posX = 0f;
					// sortingOrder takes the DamageCount just incremented, so a number set up
					// later draws above earlier ones.
					var renderer = numberObjectParticles [i].GetComponent<ParticleSystemRenderer>();

					// Particle size is fixed at 0.25 for every shown slot in this class.
					numberObjectParticles[i].startSize = 0.25f;
					//画像を表示する
					sheet.startFrame = frame;
					//移動
					posX = (i * -DAMAGE_TEXT_MARGIN + digit * DAMAGE_TEXT_MARGIN * 0.5f - DAMAGE_TEXT_MARGIN / 2)*0.5f;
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
		}
	}
}
