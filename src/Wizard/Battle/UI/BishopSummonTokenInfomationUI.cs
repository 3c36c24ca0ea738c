/*
 * Shows a single token preview. SetUnit or SetAmulet fills its labels and sorting order, then
 * takes the card texture from BattleLogTextureCache, either at once on a cache hit or through the
 * cache's callback. IsLoading is false after either setter and becomes true when SetTexture's
 * callback fires, just before onLoaded runs. The preview hides itself whenever its chant card
 * starts a draw, and SetInfoUIObjectActive keeps it hidden during that draw.
 */
using System;

using UnityEngine;

namespace Wizard.Battle.UI
{
    public class BishopSummonTokenInfomationUI : MonoBehaviour
    {
        [SerializeField]
        private UILabel _costLabel;
        [SerializeField]
        private UILabel _attackLabel;
        [SerializeField]
        private UILabel _lifeLabel;
        [SerializeField]
        private UIPanel _panel;
        [SerializeField]
        private UITexture _texture;
        [SerializeField]
        private GameObject _attackLabelRoot;
        [SerializeField]
        private GameObject _lifeLabelRoot;

        public bool IsLoading { get; set; }
        private BattleCardBase _chantCardToSummonToken;

        public void SetUnit(int cost, int attack, int life, int order, int id, BattleCardBase chantCardToSummonToken, Action onLoaded = null)
        {
            SetCost(cost);
            SetAttack(attack);
            SetLife(life);
            SetSortingOrder(order);
            IsLoading = false;
            // The callback marks the preview ready before notifying, so the owner's readiness
            // check counts it as done.
            SetTexture(id, true, () => { IsLoading = true; onLoaded?.Invoke(); });
            _chantCardToSummonToken = chantCardToSummonToken;
            SetOnDrawEvent();
        }

        public void SetAmulet(int cost, int order, int id, BattleCardBase chantCardToSummonToken, Action onLoaded = null)
        {
            SetCost(cost);
            // Amulets have no attack or life, so those rows are hidden.
            _attackLabelRoot.SetActive(false);
            _lifeLabelRoot.SetActive(false);
            SetSortingOrder(order);
            IsLoading = false;
            SetTexture(id, false, () => { IsLoading = true; onLoaded?.Invoke(); });
            _chantCardToSummonToken = chantCardToSummonToken;
            SetOnDrawEvent();
        }

        private void SetCost(int cost)
        {
            _costLabel.text = cost.ToString();
        }

        private void SetAttack(int attack)
        {
            _attackLabel.text = attack.ToString();
        }

        private void SetLife(int life)
        {
            _lifeLabel.text = life.ToString();
        }

        private void SetSortingOrder(int order)
        {
            _panel.sortingOrder = order;
        }

        private void SetTexture(int id, bool isUnit, Action onLoaded)
        {
            _texture.mainTexture = BattleLogTextureCache.GetBishopInformationUICachedTextureCard(id);
            // On a cache miss, the texture component and onLoaded are handed to the cache. On a
            // hit, onLoaded runs immediately, still inside SetUnit or SetAmulet.
            if (_texture.mainTexture == null)
            {
                BattleLogTextureCache.CacheBishopInformationUITexture(id, isUnit, _texture, onLoaded);
            }
            else
            {
                onLoaded?.Invoke();
            }
        }

        private void SetOnDrawEvent()
        {
            // Every SetUnit or SetAmulet call adds another handler, and each handler deactivates
            // this object.
            _chantCardToSummonToken.OnStartDraw += () => gameObject.SetActive(false);
        }

        public void SetInfoUIObjectActive(bool isActive)
        {
            // Visible only when requested and the chant card is not in the middle of a draw.
            this.gameObject.SetActive(isActive && !_chantCardToSummonToken.IsOnDraw);
        }
    }
}
