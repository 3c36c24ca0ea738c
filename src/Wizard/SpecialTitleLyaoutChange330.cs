/*
 * Enlarges a title sprite and spreads out the children of chosen objects when the screen is
 * narrower than 16:9, up to a cap. Start records the sprite's size and each child's local position
 * keyed by instance ID. It then subscribes to UICamera.onScreenResize and applies the layout once;
 * OnDestroy unsubscribes. ScreenSizeChanged always works from those recorded values, so repeated
 * resizes don't compound.
 */
using System.Collections.Generic;
using Cute;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// シルバーウィーク SP限定メインタイトル画像の画面サイズ330リサイズ対応クラス
	/// </summary>
	public class SpecialTitleLyaoutChange330 : MonoBehaviour
	{
		[SerializeField]
		private UISprite _title;
		[SerializeField]
		private GameObject[] _scaleObject;
		[SerializeField]
		private float _maxRate = 1.3f;//倍率最大値
		private float _baseWidth;
		private float _baseHeight;

		/// <summary>
		/// Keyed by instance ID; children added after Start have no entry and are left untouched on
		/// resize.
		/// </summary>
		private Dictionary<int,Vector3> _scaleObjectOriginalPosition;  // _scaleObjectの子要素の座標

		void Start ()
		{
			_baseWidth = _title.width;
			_baseHeight = _title.height;

			//親オブジェクトの配下のオブジェクトの初期位置を取得(hashにして遅延を減らす)

			_scaleObjectOriginalPosition = new Dictionary<int, Vector3>();
			foreach (var item in _scaleObject)
			{
				for (int i = 0; i < item.transform.childCount; i++)
				{
					var childObj = item.transform.GetChild(i);
					_scaleObjectOriginalPosition.Add(childObj.GetInstanceID(), childObj.transform.localPosition);
				}
			}

			UICamera.onScreenResize += this.ScreenSizeChanged;
			ScreenSizeChanged();
		}

		void OnDestroy()
		{
			UICamera.onScreenResize -= this.ScreenSizeChanged;
		}

		private void ScreenSizeChanged()
		{
			float width = (1f * Screen.width);
			float height = (1f * Screen.height);
			float baseRate = (16f / 9f);
			float currentRate = width / height;           // 今のアスペクト比

			//16：9より横長の時は今の大きさ
			if (currentRate >= baseRate)
			{
				_title.width  = (int)_baseWidth;
				_title.height = (int)_baseHeight;

				foreach (var item in _scaleObject)
				{
					for (int i = 0; i < item.transform.childCount; i++)
					{
						Vector3 pos;
						var childObj = item.transform.GetChild(i);
						if (_scaleObjectOriginalPosition.TryGetValue(childObj.GetInstanceID(), out pos)) {
							childObj.transform.localPosition = pos;
						}
					}
				}
				return;
			}
			else
			{
				//どれだけタイトルを大きくしなければいけないか
				var percent = (baseRate / currentRate);
				//拡大率は最大値までに抑える
				percent = percent > _maxRate ? _maxRate : percent;
				// Example: a 1280x960 screen gives 1.778 / 1.333 = 1.333, clamped to the default
				// cap of 1.3, so a 400-wide sprite becomes 520. Child positions are scaled by the
				// same factor about their parent's origin.
				_title.width  = (int)(_baseWidth * percent);
				_title.height = (int)(_baseHeight * percent);

				foreach (var item in _scaleObject)
				{
					for (int i = 0; i < item.transform.childCount; i++)
					{
						Vector3 pos;
						var childObj = item.transform.GetChild(i);
						if (_scaleObjectOriginalPosition.TryGetValue(childObj.GetInstanceID(), out pos)) {
							childObj.transform.localPosition = pos * percent;
						}
					}
				}
			}
		}
	}
}
