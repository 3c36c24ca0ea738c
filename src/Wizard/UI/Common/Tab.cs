/*
 * One tab button. Init stores the click handler, the sprite names derived from a base name (e.g.
 * "news" gives "news_off" and "news_on") and the two Y positions. SetSelected swaps the sprite and
 * tweens the tab to the matching Y, keeping its current X and Z.
 */
using UnityEngine;

namespace Wizard.UI.Common
{
    /// <summary>
    /// UITabComponent（タブ １つ分）
    /// </summary>
    public class Tab : MonoBehaviour
    {
        [SerializeField] private UISprite _sprite;
        [SerializeField] private TweenPosition _tweenPos;

        private string _offSpriteName;
        private string _onSpriteName;
        private float _posY_tabOff;
        private float _posY_tabOn;

        public bool IsSelected { get; private set; }


        public void Init(UIEventListener.VoidDelegate onClick, string spriteBaseName, float posY_tabOff, float posY_tabOn)
        {
            UIEventListener.Get(this.gameObject).onClick = onClick;
            _offSpriteName = spriteBaseName + "_off";
            _onSpriteName = spriteBaseName + "_on";
            _posY_tabOff = posY_tabOff;
            _posY_tabOn = posY_tabOn;
        }

        public void SetSelected(bool isSelected, bool isForceSet)
        {
            // A call that would not change the state is skipped unless it is forced.
            if (!isForceSet && this.IsSelected == isSelected)
            {
                return;
            }

            this.IsSelected = isSelected;
            _sprite.spriteName = isSelected ? _onSpriteName : _offSpriteName;

            TweenPosition tween = _tweenPos;

            Vector3 selfPos = this.transform.localPosition;
            Vector3 pos_tabOn = selfPos;
            pos_tabOn.y = _posY_tabOn;
            Vector3 pos_tabOff = selfPos;
            pos_tabOff.y = _posY_tabOff;

            // アニメーション補正
            if (isForceSet)
            {
                // A forced set makes from and to the same point, so the tab is placed at once
                // instead of sliding.
                tween.from = tween.to = isSelected? pos_tabOn : pos_tabOff;
            }
            else
            {
                // An unforced change slides the tab from the other state's Y to the new one.
                tween.from = isSelected ? pos_tabOff : pos_tabOn;
                tween.to = isSelected ? pos_tabOn : pos_tabOff;
            }
            
            tween.ResetToBeginning();
            tween.PlayForward();
        }
    }
}
