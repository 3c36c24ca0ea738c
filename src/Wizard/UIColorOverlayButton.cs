/*
 * Tints a button's sprite while it is pressed by switching between an overlay shader and a default
 * shader, depending on whether its BoxCollider is enabled. Setup starts in OnInit and is retried
 * from Update until it reports completion, then hooks SetMaterialParameter as the sprite's render
 * callback. That callback follows collider toggles and writes the ratio chosen by SetState into
 * the material, plus clip parameters when the panel clips.
 */
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// 押したときに色が乗るボタン
	/// </summary>
	[RequireComponent(typeof(UIShaderSprite))]
	public class UIColorOverlayButton : UIButton
	{

		/// <summary>The overlay ratio on.</summary>
		[SerializeField, Range(0.0f, 1.0f)]
		float _overlayRatioOn = 0.3f;

		/// <summary>The overlay ratio off.</summary>
		[SerializeField, Range(0.0f, 1.0f)]
		float _overlayRatioOff = 0.0f;

		private const string SHADER_NAME_COLOR_OVERLAY = "Dortedor/Sprite/SpriteColorOverlay";

		private const string SHADER_NAME_COLOR_OVERLAY_CLIP = "Dortedor/Sprite/SpriteColorOverlayClip";

		private const string SHADER_NAME_DEFAULT = "Unlit/JongTransparent Colored";

		private UIShaderSprite _sprite;

		private BoxCollider _boxCollider;

		private Shader _overlayShader;

		private Shader _overlayClipShader;

		private Shader _defaultShader;

		/// <summary>
		/// Ratio written to the material on each render; SetState switches it between the On and
		/// Off values.
		/// </summary>
		private float _overlayRatio;

		/// <summary>
		/// Collider state the current shader was chosen for; a mismatch at render time triggers
		/// SetShader.
		/// </summary>
		private bool _isEnabledPrev = true;

		private bool _initializeEnd = false;

		/// <summary>
		/// 初期化
		/// </summary>
		protected override void OnInit()
		{
			base.OnInit();
			this.InitSprite();
		}

		/// <summary>
		/// UIShaderSpriteの初期化
		/// </summary>
		bool InitSprite()
		{
			// Returns false only when the sprite has no panel yet, so Update tries again next
			// frame; each missing component or shader logs an error and returns true, which ends
			// retries without hooking the render callback.
			this._sprite = this.gameObject.GetComponent<UIShaderSprite>();
			if (this._sprite == null)
			{
				Debug.LogError("UIShaderSprite not found");
				return true;
			}
			this._boxCollider = this.gameObject.GetComponent<BoxCollider>();
			if (this._boxCollider == null)
			{
				Debug.LogError("BoxCollider not found");
				return true;
			}
			this._overlayShader = Shader.Find(SHADER_NAME_COLOR_OVERLAY);
			if (this._overlayShader == null)
			{
				Debug.LogError("shader not found : " + SHADER_NAME_COLOR_OVERLAY);
				return true;
			}

			this._overlayClipShader = Shader.Find(SHADER_NAME_COLOR_OVERLAY_CLIP);
			if (this._overlayClipShader == null)
			{
				Debug.LogError("shader not found : " + SHADER_NAME_COLOR_OVERLAY_CLIP);
				return true;
			}

			this._defaultShader = Shader.Find(SHADER_NAME_DEFAULT);
			if (this._defaultShader == null)
			{
				Debug.LogError("shader not found : " + SHADER_NAME_DEFAULT);
				return true;
			}

			if (this._sprite.panel == null)
			{
				return false;
			}

			this.SetShader(this._boxCollider.enabled);
			this._sprite.onRender = this.SetMaterialParameter;
			this._sprite.panel.Refresh();
			return true;
		}

		/// <summary>
		/// shaderのセット
		/// </summary>
		/// <param name="isColliderEnabled">active state of Collider.</param>
		private void SetShader(bool isColliderEnabled)
		{
			bool hasBgClip = false;
			if (this._sprite.panel != null)
			{
				hasBgClip = this._sprite.panel.hasClipping;
			}

			// An enabled collider gets the overlay shader, or its clip variant when the panel
			// clips; a disabled collider falls back to the default shader.
			if (isColliderEnabled)
			{
				if (hasBgClip)
				{
					this._sprite.SetShader(this._overlayClipShader, false);
				}
				else
				{
					this._sprite.SetShader(this._overlayShader, false);
				}
			}
			else
			{
				this._sprite.SetShader(this._defaultShader, true);
			}
			this._isEnabledPrev = isColliderEnabled;
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		void Update()
		{
			if (!this._initializeEnd && this.InitSprite())
			{
				this._initializeEnd = true;
			}
		}

		/// <summary>
		/// SetMaterialParameter.
		/// </summary>
		/// <param name="material"></param>
		void SetMaterialParameter(Material material)
		{
			// Unity's overloaded equality makes this true once the component is destroyed, while
			// the sprite may still hold the callback.
			if (this == null)
			{
				return;
			}

			if (this._boxCollider == null)
			{
				return;
			}

			bool isColliderEnabled = this._boxCollider.enabled;
			if (isColliderEnabled != this._isEnabledPrev)
			{
				this.SetShader(isColliderEnabled);
			}

			// The ratio is written only while the overlay shader is active; the default shader
			// gets no overlay parameters.
			if (isColliderEnabled && material != null)
			{
				material.SetFloat("_OverlayRatio", this._overlayRatio);
				this.SetMaterialParameterForClip(material);
			}
		}

		/// <summary>
		/// マテリアルのシェーダーパラメーターの設定を行います(クリップ用)
		/// </summary>
		/// <param name="material"></param>
		void SetMaterialParameterForClip(Material material)
		{
			if (this._sprite == null
				|| this._sprite.panel == null
				|| !this._sprite.panel.hasClipping)
			{
				return;
			}

			this._sprite.drawCall.SetDisableLegacyShader();

			UIPanel panel = this._sprite.panel;
			float angle = this.CulcAngle(panel);
			// The panel's z angle in degrees is negated and turned into radians; its sine and
			// cosine go into _ClipArgs0.
			angle *= -Mathf.Deg2Rad;
			Vector4 clipRange = panel.drawCallClipRange;

			// Axes with zero softness keep 1000; otherwise the value is clip size over softness,
			// e.g. width 200 and softness 10 give 20.
			var softPanelSize = new Vector2(1000.0f, 1000.0f);
			if (panel.clipSoftness.x > 0)
			{
				softPanelSize.x = clipRange.z / panel.clipSoftness.x;
			}

			if (panel.clipSoftness.y > 0)
			{
				softPanelSize.y = clipRange.w / panel.clipSoftness.y;
			}

			// Packs the clip rect as offset and inverse size: centre (50, 0) and size (200, 100)
			// give (-0.25, 0, 0.005, 0.01).
			material.SetVector("_ClipRange0", new Vector4(-clipRange.x / clipRange.z, -clipRange.y / clipRange.w, 1.0f / clipRange.z, 1.0f / clipRange.w));
			material.SetVector("_ClipArgs0", new Vector4(softPanelSize.x, softPanelSize.y, Mathf.Sin(angle), Mathf.Cos(angle)));

			material.shader = this._overlayClipShader;
			material.renderQueue = this._sprite.drawCall.renderQueue;
		}

		/// <summary>
		/// panelの角度を取得
		/// </summary>
		/// <returns>The angle.</returns>
		/// <param name="panel">Panel.</param>
		float CulcAngle(UIPanel panel)
		{
			var clipRange = panel.drawCallClipRange;

			Vector3 pos = panel.cachedTransform.InverseTransformPoint(panel.cachedTransform.position);
			clipRange.x -= pos.x;
			clipRange.y -= pos.y;

			var eulerAngles = panel.cachedTransform.rotation.eulerAngles;

			var rot = panel.cachedTransform.rotation.eulerAngles - eulerAngles;

			rot.x = NGUIMath.WrapAngle(rot.x);
			rot.y = NGUIMath.WrapAngle(rot.y);
			rot.z = NGUIMath.WrapAngle(rot.z);

			return rot.z;
		}

		/// <summary>
		/// Sets the each state.
		/// </summary>
		/// <param name="state">State.</param>
		/// <param name="immediate">true:apply immediately.</param>
		public override void SetState(UIButtonColor.State state, bool immediate)
		{
			base.SetState(state, immediate);

			// Any state other than Pressed uses the Off ratio; the new value reaches the material
			// on the next render callback.
			this._overlayRatio = state == State.Pressed ? this._overlayRatioOn : this._overlayRatioOff;
		}
	}
}
