/*
 * Draws one product card in the purchase dialog, with its poster, crystal price and buy button,
 * each forwarding the product to the callbacks the dialog supplies.
 */
using static Cute.Toolbox;
using UnityEngine;

namespace Wizard
{
    public class BattlePassPurchaseProductView : MonoBehaviour
    {
        [SerializeField]
        private UITexture _posterTexture;

        [SerializeField]
        private UIButton _buyBtn;

        [SerializeField]
        private UILabel _priceLabel;

        public void SetView(BattlePassProduct product, System.Action<BattlePassProduct> onClickPoster, System.Action<BattlePassProduct> onClickBuyBtn)
        {
            // The dialog must load the poster before SetView runs.
            _posterTexture.mainTexture = ResourcesManager.LoadObject(product.GetPosterTexturePath()) as Texture;
            _priceLabel.text = product.PriceInCrystal.ToString();

            // Assigning onClick replaces any earlier handler, just as clearing does for the buy
            // button, so calling SetView again does not duplicate callbacks.
            UIEventListener.Get(_posterTexture.gameObject).onClick = (g) =>
            {
                Cute.EventExtension.Call(onClickPoster, product);
            };

            _buyBtn.onClick.Clear();
            _buyBtn.onClick.Add(new EventDelegate(() =>
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                Cute.EventExtension.Call(onClickBuyBtn, product);
            }));
        }
    }
}
