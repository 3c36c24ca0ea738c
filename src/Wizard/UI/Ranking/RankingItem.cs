/*
 * Holds one ranking row's widgets. The fields are public so the code filling the list can set
 * them, and BaseRanking.SprintScrollPos compares m_ViewerId with the player's id. Awake moves the
 * name, win count and unit labels to local y 0 and hides the highlight. _no_RankingSprite and
 * _HighLight may be left unassigned, since both are null-checked.
 */
using UnityEngine;

namespace Wizard.UI.Ranking
{
	public class RankingItem : MonoBehaviour
	{
		[SerializeField] public UISprite _youMarkLabel;
		[SerializeField] public UISprite _sprite_base;
		[SerializeField] public UITexture _tex_emblem;
		[SerializeField] public UITexture _tex_country;
		[SerializeField] public UITexture _tex_rankIcon;
		[SerializeField] public UITexture _tex_degree;
		[SerializeField] public UILabel _label_order;
		[SerializeField] public UILabel _label_playerName;
		[SerializeField] public UILabel _label_winNum;
		[SerializeField] public UILabel _label_winNumUnit;
		[SerializeField] public UISprite _no_RankingSprite;

		public UISprite _HighLight;


		public UIButton _BtnClickHeadIcon;
		public int m_ViewerId;

    
	private void Awake()
		{
			if (_label_playerName != null)
			{
				Vector3 pos = _label_playerName.transform.localPosition;
				// Only y changes: a localPosition of (-40, 12, 0) becomes (-40, 0, 0).
				_label_playerName.transform.localPosition = new Vector3(pos.x, 0.0f, pos.z);
			}
			if(_label_winNumUnit != null)
			{
				// アイテムタグ追加に伴って場所調整
				Vector3 pos = _label_winNumUnit.transform.localPosition;
				_label_winNumUnit.transform.localPosition = new Vector3(pos.x, 0.0f, pos.z);
			}
			if(_label_winNum != null)
			{
				// アイテムタグ追加に伴って場所調整
				Vector3 pos = _label_winNum.transform.localPosition;
				_label_winNum.transform.localPosition = new Vector3(pos.x, 0.0f, pos.z);
			}
			ShowHighLight(false);
		}

        public void TriggerNoRanking(bool flag)
        {
            if (_no_RankingSprite != null)
            {
                _no_RankingSprite.gameObject.SetActive(flag);
            }
            // The order label is shown exactly when the no-ranking sprite is not.
            _label_order.gameObject.SetActive(!flag);
        }

        public void ShowHighLight(bool flag)
		{
			if(_HighLight!= null)
			{
				_HighLight.gameObject.SetActive(flag);
			}
		}
    }
}
