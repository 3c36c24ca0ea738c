/*
 * Opens the exchange dialog for one card pack: an XL DialogBase titled with the pack's long name,
 * placed on the MyPage layer with a high depth and sorting order, holding a fresh copy of the
 * GachaPointExchange prefab. The copy gets CloseExchangeDialog and the caller's pack-info callback
 * before CreateCardList starts loading, so a finished exchange can shut this dialog.
 */
using Cute;
using System;
using UnityEngine;

namespace Wizard
{
    public class GachaPointExchangeDialog : MonoBehaviour
    {
        private const int EXCHANGE_DIALOG_DEPTH = 900;
        private const int EXCHANGE_DIALOG_SORTING_ORDER = 37; //_CardShuffleMoviePlayerDialog_PrefebDepth36の深度より上

        [SerializeField]
        private GachaPointExchange _gachaPointExchangeOriginal = null;

        private DialogBase _dialog = null;

        /// <summary> カードダイヤ交換ダイアログを表示 </summary>
        public void CreateGachaPointExchangeDialog(int cardPackId, int exchangeableGachaPoint, bool isExchangeable, Action packInfoCallBack)
        {
            _dialog = UIManager.GetInstance().CreateDialogClose(false);
            _dialog.SetSize(DialogBase.Size.XL);
            _dialog.SetTitleLabel(Data.SystemText.Get("Shop_0160", Data.Master.CardSetNameMgr.Get(cardPackId.ToString()).LongName));
            // カード詳細との兼ね合い
            _dialog.SetLayer("MyPage");
            _dialog.SetPanelSortingOrder(EXCHANGE_DIALOG_SORTING_ORDER);
            _dialog.SetPanelDepth(EXCHANGE_DIALOG_DEPTH);

            GachaPointExchange gachaPointExchange = UnityEngine.Object.Instantiate<GachaPointExchange>(_gachaPointExchangeOriginal);
            _dialog.SetObj(gachaPointExchange.gameObject);

            gachaPointExchange.SetCallBack(CloseExchangeDialog, packInfoCallBack);
            gachaPointExchange.CreateCardList(cardPackId, exchangeableGachaPoint, isExchangeable);
        }

        /// <summary> 現在表示中のカードダイヤ交換ダイアログを非表示にする </summary>
        public void CloseExchangeDialog()
        {
            // _dialog is set only by CreateGachaPointExchangeDialog, so this must come after it; a
            // second create replaces the dialog that gets closed here.
            _dialog.CloseWithoutSelect();
        }
    }
}
