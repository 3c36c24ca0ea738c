/*
 * Fills one reusable scroll-view plate with a card's name, possessed count, acquired labels, a
 * selection toggle and a card object borrowed from the dialog. The toggle shows the inverse of
 * selection: checked means the card is not selected. SetData forwards toggle changes to the dialog
 * callback, which updates the shared map and calls SetSelectStatus back. SetSelectStatus writes
 * the map's value to the toggle and greys the card. Its _isSetValue guard stops that round trip
 * from re-entering itself while the toggle value is being changed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// カード選択プレート
	/// </summary>
	public class SelectSkinCardPlate : MonoBehaviour
	{
		private static readonly Quaternion CARDOBJECT_ROTATION_QUATERNION = new Quaternion(0f, 0f, 0f, 0f);
		
		/// <summary>
		/// 特殊配布カードの所持数フォーマット
		/// </summary>
		private const string SPOT_CARD_NUM_FORMAT = "[fcd24a]+{0}[-]";
		
		/// <summary>
		/// カード3D表示用
		/// </summary>
		[SerializeField] private GameObject _objCardRoot;
		
		/// <summary>
		/// [獲得中] アニメ付きの獲得済みバナー
		/// </summary>
		[SerializeField] private UILabel _labelAcquiredOnCard;
		
		/// <summary>
		/// カード名
		/// </summary>
		[SerializeField] private UILabel _labelCardName;
		
		/// <summary>
		/// 所持数
		/// </summary>
		[SerializeField] private UILabel _labelCardPossessionNum;
		
		/// <summary>
		/// （エディタで上に作成）選択トグル
		/// </summary>
		[SerializeField] private UIToggle _toggleSelect;
		
		/// <summary>
		/// （エディタで上に作成）選択トグルラベル
		/// </summary>
		[SerializeField] private UILabel _labelToggle;
		
		/// <summary>
		/// 説明文
		/// </summary>
		[SerializeField] private UILabel _labelDescription;
		
		/// <summary>
		/// [獲得済み]
		/// </summary>
		[SerializeField] private UILabel _labelAcquired;

		private GameObject _cardObject;

		private SelectSkinCardInfo _skinCardInfo;

		/// <summary>
		/// 選択状態の設定中かどうか
		/// </summary>
		private bool _isSetValue;

		/// <summary>
		/// 初期化時のonChangeを無視するための変数
		/// </summary>
		private bool _isFirstToggleChange = true;

		/// <summary>
		/// カードプレートの初期化
		/// </summary>
		/// <param name="skinCardInfo"></param>
		/// <param name="onClickSelectToggle"></param>
		/// <param name="selectCardStateDict"></param>
		/// <param name="cardObject"></param>
		/// <param name="evacuationParent"></param>
		public void SetData(SelectSkinCardInfo skinCardInfo, System.Action<int, bool, SelectSkinCardPlate> onClickSelectToggle, Dictionary<int, bool> selectCardStateDict, GameObject cardObject, GameObject evacuationParent)
		{
			_skinCardInfo = skinCardInfo;
			
			// 名前表示
			_labelCardName.text = UserGoods.getUserGoodsName(UserGoods.Type.Card, _skinCardInfo.CardId);
			
			DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
			
			// 持ってるカード枚数
			int userCardNum = dataMgr.GetPossessionCardNum(_skinCardInfo.CardId);
			
			// 特殊配布カードの枚数
			int spotCardNum = dataMgr.SpotCardData.GetSpotCardNum(_skinCardInfo.CardId);
			
			_labelCardPossessionNum.text = string.Format(
				Data.SystemText.Get("Shop_0159"),
				userCardNum.ToString(),
				spotCardNum > 0 ? string.Format(SPOT_CARD_NUM_FORMAT, spotCardNum) : string.Empty);
			
			SetLabel(skinCardInfo.HasSkin);
			
			// スキンを持っていない場合作成できないのでグレー化する
			UIManager.SetObjectToGrey(_toggleSelect.gameObject, !_skinCardInfo.HasSkin);
			UIManager.SetObjectToGrey(_labelToggle.gameObject, !_skinCardInfo.HasSkin);
			
			// An unchecked toggle has its check sprite hidden at once rather than faded.
			if (!_toggleSelect.value)
			{
				_toggleSelect.activeSprite.alpha = 0f;
			}
			
			// Existing handlers are cleared first so a reused plate does not keep callbacks from
			// an earlier SetData.
			_toggleSelect.onChange.Clear();
			_toggleSelect.onChange.Add(new EventDelegate(() =>
			{
				// 初期時は処理をスキップする
				if (!_isFirstToggleChange)
				{
					// The inverted value is sent because a checked toggle means the card is
					// excluded.
					onClickSelectToggle(_skinCardInfo.CardId, !_toggleSelect.value, this);
				}
				_isFirstToggleChange = false;
			}));
			
			// The card object is attached before SetSelectStatus so the grey state is applied to
			// the new card.
			SetCardObject(cardObject, evacuationParent);
			
			SetSelectStatus(selectCardStateDict, false);
		}

		/// <summary>
		/// プレートのテキスト表示を切り替える
		/// </summary>
		/// <param name="hasSkin">スキンを保有しているかどうか</param>
		private void SetLabel(bool hasSkin)
		{
			SystemText systemText = Data.SystemText;
			
			_labelDescription.text = systemText.Get("Shop_0198");
			_labelAcquired.gameObject.SetActive(hasSkin);
			_labelAcquired.text = systemText.Get("Shop_0166");
		}

		/// <summary>
		/// 選択状態をセット
		/// </summary>
		/// <param name="selectCardStateDict"></param>
		/// <param name="isOnClickToggle"></param>
		public void SetSelectStatus(Dictionary<int, bool> selectCardStateDict, bool isOnClickToggle)
		{
			if (_isSetValue) return;
			_isSetValue = true;
			
			// The toggle is set to the inverse of the map value, so a selected card shows as
			// unchecked.
			_toggleSelect.value = !selectCardStateDict[_skinCardInfo.CardId];

			if (isOnClickToggle)
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(_toggleSelect.value ? Se.TYPE.SYS_CHECK_ON : Se.TYPE.SYS_CHECK_OFF);
			}
			
			if (_cardObject != null)
			{
				// An unselected card is greyed and the acquired banner is shown over it.
				SetObjectToGreyEnableCollider(_cardObject, !selectCardStateDict[_skinCardInfo.CardId]);
				_labelAcquiredOnCard.gameObject.SetActive(!selectCardStateDict[_skinCardInfo.CardId]);
			}
			
			_isSetValue = false;
		}

		/// <summary>
		/// カードオブジェクトを設定
		/// </summary>
		/// <param name="cardObject"></param>
		/// <param name="evacuationParent"></param>
		private void SetCardObject(GameObject cardObject, GameObject evacuationParent)
		{
			if (_cardObject != null)
			{
				// The previous card is hidden and returned to the evacuation parent so another
				// plate can take it.
				_cardObject.SetActive(false);
				_cardObject.transform.parent = evacuationParent.transform;
			}
			
			cardObject.transform.parent = _objCardRoot.transform;
			cardObject.transform.localPosition = Vector3.zero;
			cardObject.transform.rotation = CARDOBJECT_ROTATION_QUATERNION;
			cardObject.SetActive(true);
			_cardObject = cardObject;
		}
		
		private void SetObjectToGreyEnableCollider(GameObject o, bool b)
		{
			// Greyed state uses the disabled colour for both labels and assets. Otherwise labels
			// get the enabled button colour and assets white.
			Color labelColor = b ? LabelDefine.TEXT_COLOR_BUTTON_DISABLE : LabelDefine.TEXT_COLOR_BUTTON_ENABLE;
			Color assetColor = b ? LabelDefine.TEXT_COLOR_BUTTON_DISABLE : (Color32)Color.white;

			string grayWord = "_grey";
			// The suffix is added at most once and removed when ungreyed, for example Card to
			// Card_grey and back to Card.
			if(b)
			{
				if(!o.name.Contains(grayWord))
				{
					o.name += grayWord;
				}
			}
			else
			{
				o.name = o.name.Replace(grayWord , "");
			}

			foreach(UISprite component in o.GetComponents<UISprite>())
			{
				component.color = assetColor;
			}

			foreach(UITexture component in o.GetComponentsInChildren<UITexture>(true))
			{
				component.color = assetColor;
			}

			foreach(UISprite component in o.GetComponentsInChildren<UISprite>(true))
			{
				component.color = assetColor;
			}

			foreach(UIWidget component in o.GetComponentsInChildren<UIWidget>(true))
			{
				component.color = assetColor;
			}

			foreach(UIButton component in o.GetComponentsInChildren<UIButton>(true))
			{
				component.defaultColor = assetColor;
				component.disabledColor = assetColor;
			}

			foreach(UILabel component in o.GetComponentsInChildren<UILabel>(true))
			{
				component.color = labelColor;
			}

			foreach(TweenColor component in o.GetComponentsInChildren<TweenColor>(true))
			{ 
				// Setting both ends of the tween keeps a running TweenColor from overwriting the
				// chosen colour.
				component.from = assetColor;
				component.to = assetColor;
			}
		}
	}
}
