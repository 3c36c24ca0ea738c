/*
 * Shows a scenario background made of back, front and filter sprite layers under one root, scaled
 * once per Init so that the first available background sprite covers the camera view. Init stores
 * the background table and must run before Change, which looks each id up in that table and passes
 * the id on to the ScenarioBackgroundMotion component. Destroy restores the scales saved by Init,
 * removes effects spawned through InstantiateEffect and tears down the motions. The effect root is
 * scaled along with the sprite root, and StartSwing and StopSwing drive a position tween on the
 * background.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// シナリオ背景素材。
	/// </summary>
	public class ScenarioBackground : MonoBehaviour
	{
		#region Field
		/// <summary>
		/// Its UIEventListener is what GetColliderEventListener hands out for input on the
		/// background.
		/// </summary>
		[SerializeField]
		private GameObject _collider;

		[SerializeField]
		private UISprite _colliderSprite;

		/// <summary>
		/// Parent of the three sprite renderers; AdjustScale sets its local scale and
		/// ResetAdjustedScale restores it.
		/// </summary>
		[SerializeField]
		private Transform _bgSpriteRoot;

		[SerializeField]
		private SpriteRenderer _backSprite;

		[SerializeField]
		private SpriteRenderer _frontSprite;

		[SerializeField]
		private SpriteRenderer _filterSprite;

		/// <summary>
		/// Parent of spawned effects; it is scaled in step with the sprite root and emptied by
		/// DestroyEffects.
		/// </summary>
		[SerializeField]
		private GameObject _effectRoot;

		[SerializeField]
		private TweenPosition _tweenPos;

		[SerializeField]
		private ScenarioBackgroundMotion _motion;

		/// <summary>素材の縦横比。</summary>
		private const float IMAGE_ASPECT = 1.6313213f;

		/// <summary>キャプチャー撮影時に使用されるエフェクトのルートの解像度の幅。</summary>
		private const float EFFECT_WIDTH = 114688f;

		/// <summary>キャプチャー撮影時に使用されるエフェクトのルートの解像度の高さ。</summary>
		private const float EFFECT_HEIGHT = 69632f;

		/// <summary>エフェクトルートのY表示位置の補正値(詳細はマスター参照)。</summary>
		public const float EFFECT_POS_OFFSET_Y = -0.0625f;

		/// <summary>
		/// Maps a bg id to its sprites; set by Init and read by Change, AdjustScale and
		/// GetFirstBgSprite.
		/// </summary>
		private Dictionary<string, ScenarioData.BgData> _bgDataList;

		/// <summary>生成時の _bgSpriteRoot のスケールバックアップ。</summary>
		private Vector3? _spriteRootScaleBackup;

		/// <summary>生成時の _effectRoot のスケールバックアップ。</summary>
		private Vector3? _effectRootScaleBackup;

		/// <summary>背景スプライトルートのスケール倍率。</summary>
		private float _scale = 1.0f;
		#endregion


		#region Method
		private void Start()
		{
			this._colliderSprite.spriteName = null; // 起動直後の初期化前の画像を隠すため
		}

		/// <summary>
		/// インターフェース化
		/// </summary>
		public void Init(Camera camera, Dictionary<string, ScenarioData.BgData> bgDataList)
		{
			// Stored first because AdjustScale reads it. Clear runs before _motion.Init, and the
			// motion's Clear does nothing while no motion is current.
			_bgDataList = bgDataList;
			this.Clear();
			// Sends any running swing back toward the rest position each time a background is set
			// up.
			this.StopSwing();

			this.AdjustScale(camera);

			this._motion.Init(bgDataList);
		}

		/// <summary>
		/// インターフェース化
		/// </summary>
		public void Destroy()
		{
			this.ResetAdjustedScale(); // 行わずに破棄すると、シーン遷移時にUIManagerRootのローカルスケールがズレて怖いので行っておく
			this.DestroyEffects();

			this._motion.Destroy();
		}

		/// <summary>
		/// 名称回避のためのラッパーメソッド
		/// </summary>
		public UIEventListener GetColliderEventListener()
		{
			return UIEventListener.Get(this._collider);
		}

		/// <summary>
		/// Takes effect only at the next Init, since AdjustScale is the only reader of _scale.
		/// </summary>
		public void SetScale(float scale)
		{
			this._scale = scale;
		}

		/// <summary>
		/// インターフェース化
		/// </summary>
		public void Change(string bgId)
		{
			// Throws KeyNotFoundException for an id that is not in the table given to Init; a null
			// sprite in the data empties that layer.
			ScenarioData.BgData data = this._bgDataList[bgId];

			this.SetBackSprite(data.BackSprite);
			this.SetFrontSprite(data.FrontSprite);
			this.SetFilterSprite(data.FilterSprite);
			this._motion.Change(bgId);
		}

		public void Clear()
		{
			this.SetBackSprite(null);
			this.SetFrontSprite(null);
			this.SetFilterSprite(null);
			this._motion.Clear();
		}

		private void SetBackSprite(Sprite sprite)
		{
			this._backSprite.sprite = sprite;
		}

		private void SetFrontSprite(Sprite sprite)
		{
			this._frontSprite.sprite = sprite;
		}

		private void SetFilterSprite(Sprite sprite)
		{
			this._filterSprite.sprite = sprite;
		}

		/// <summary>
		/// スケールをアスペクトフィットに調整します。
		/// </summary>
		private void AdjustScale(Camera camera)
		{
			// Saved before the early return below, so Destroy restores the scale even when no
			// sprite was found.
			this._spriteRootScaleBackup = this._bgSpriteRoot.localScale; // インスタンスはPoolManager上なのでバックアップを取る
			this._effectRootScaleBackup = this._effectRoot.transform.localScale;

			Sprite sprite = GetFirstBgSprite(this._bgDataList);

			if (sprite == null)
			{
				return;
			}

			// The sprite goes on the back renderer only so its bounds and texture rect can be
			// read, and it is removed again at the end.
			SpriteRenderer sprRenderer = this._backSprite;
			sprRenderer.sprite = sprite;

			float xSize = 1.0f;
			float ySize = 1.0f;
			float screenAspect = (float)Screen.width / Screen.height; // 端末の縦横比

			// Whichever way the aspects compare, the result covers the whole view and overflows on
			// one axis. For example, with orthographicSize 5 on a 4:3 screen (1.333 < 1.631),
			// ySize = 10 and xSize = 16.31 against a view 13.33 wide; on 16:9 (1.778), xSize =
			// 17.78 and ySize = 10.90 against a view 10 high.
			if (screenAspect < IMAGE_ASPECT)
			{
				ySize = camera.orthographicSize * 2f;
				xSize = ySize * IMAGE_ASPECT;
			}
			else
			{
				xSize = camera.orthographicSize * 2f * screenAspect;
				ySize = xSize / IMAGE_ASPECT;
			}

			Vector3 imgSize = sprRenderer.sprite.bounds.size;

			Vector3 uiRootScale = UIManager.GetInstance().UIManagerRoot.transform.localScale;
			// Dividing the target size by the sprite's own bounds gives the needed multiplier, and
			// dividing by the UI root's local scale cancels that root's scaling; _scale enlarges
			// both axes alike.
			Vector3 scale = new Vector3(this._scale * xSize / imgSize.x / uiRootScale.x, this._scale * ySize / imgSize.y / uiRootScale.y, 1f);
			this._bgSpriteRoot.localScale = scale;

			Rect texSize = sprRenderer.sprite.rect;
			// The effect root gets the sprite-root scale times the ratio of the texture's pixel
			// size to the fixed effect resolution.
			this._effectRoot.transform.localScale = new Vector3(scale.x * texSize.width / EFFECT_WIDTH, scale.y * texSize.height / EFFECT_HEIGHT, 1f);

			sprRenderer.sprite = null; // nullを入れるのはマテリアルアサインを外すため。
		}

		/// <summary>
		/// Returns the first sprite found, checking back, then front, then filter for each entry in
		/// dictionary enumeration order; returns null when the table is empty or holds no sprite.
		/// </summary>
		private static Sprite GetFirstBgSprite(Dictionary<string, ScenarioData.BgData> bgDataList)
		{
			foreach (var data in bgDataList.Values)
			{
				if (data.BackSprite != null)
				{
					return data.BackSprite;
				}

				if (data.FrontSprite != null)
				{
					return data.FrontSprite;
				}

				if (data.FilterSprite != null)
				{
					return data.FilterSprite;
				}
			}

			return null;
		}

		/// <summary>
		/// スケール調整を元の値に戻します。
		/// </summary>
		private void ResetAdjustedScale()
		{
			// Only AdjustScale sets each backup, so if Init was never called nothing is changed.
			if (this._spriteRootScaleBackup.HasValue)
			{
				this._bgSpriteRoot.localScale = this._spriteRootScaleBackup.Value;
			}

			if (this._effectRootScaleBackup.HasValue)
			{
				this._effectRoot.transform.localScale = this._effectRootScaleBackup.Value;
			}
		}

		public Vector3 GetEffectScale()
		{
			return this._effectRoot.transform.localScale;
		}

		/// <summary>
		/// PrefabをObjPoolを使わずに生成し、ペアレントにあてる。
		/// </summary>
		public GameObject InstantiateEffect(GameObject prefab)
		{
			// Effects parented here share the effect root's scale and are removed by
			// DestroyEffects during Destroy.
			return NGUITools.AddChild(this._effectRoot, prefab);
		}

		/// <summary>
		/// 生成したすべてのエフェクトを破棄します。
		/// </summary>
		private void DestroyEffects()
		{
			NGUITools.DestroyChildren(this._effectRoot.transform);
		}

		/// <summary>
		/// インターフェース化
		/// </summary>
		public void StartSwing(int times, float cycleTime, float vectorX, float vectorY)
		{
			// The tween runs from the root's rest position toward the given offset over one cycle,
			// and it restarts from the beginning on each call.
			this._tweenPos.from = Vector3.zero;
			this._tweenPos.to = new Vector3(vectorX, vectorY, 0);
			this._tweenPos.duration = cycleTime;
			this._tweenPos.ResetToBeginning();
			this._tweenPos.PlayForward();

			// For example, times 3 and cycleTime 0.5 schedule StopSwing about 1.5 seconds later,
			// minus one frame.
			StartCoroutine(Timer.DelayMethod(cycleTime * times - Time.deltaTime, () => { StopSwing(); })); // speed=in-out時はTime.deltaTime分だけ短くしないとtimesの回数に届かない
		}

		/// <summary>
		/// インターフェース化
		/// </summary>
		public void StopSwing()
		{
			// ※中途半端に長い間隔のままUpdateで平衡にならないので、スムーズ化したうえで即時終了させる
			this._tweenPos.to = Vector3.zero;
			this._tweenPos.duration *= 10f;
		}
		#endregion
	}
}
