/*
 * Shows a confirmation dialog for one deck. Create builds a generic room dialog with blue and
 * cancel buttons, embeds a new instance of the given prefab showing that deck, and wires the OK
 * button to pass the same deck to onDecideDeck. The prefab must carry this component so that
 * Create can initialize its deck display.
 */
using System;
using UnityEngine;

namespace Wizard.RoomMatch
{
    public class RoomMultiDeckBanConfirmDialog : MonoBehaviour
    {
        [SerializeField] private RoomDeckDisplay _deckDisplay;

        public static void Create(GameObject prefab, Action<DeckData> onDecideDeck, DeckData deck, RoomBase ui)
        {
            var text = Data.SystemText;
            var dialog = ui.CreateDialog(text.Get("RoomBattle_0165"), string.Empty, null); //ダイアログ作成
            var instance = Instantiate(prefab); //第一引数で用意したPrefabを表示物としてInstantiate
            var component = instance.GetComponent<RoomMultiDeckBanConfirmDialog>();

            dialog.SetObj(instance); //ダイアログを表示物にセット
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.SetButtonText(Data.SystemText.Get("Common_0004")); // OK
            dialog.SetButtonDelegate(() => { onDecideDeck(deck); }); // OKボタンで、引数のActionを実行

            component.Initialize(deck, ui);
        }

        private void Initialize(DeckData deck, RoomBase ui)
        {
            // Uses display index 0 because the dialog shows only one deck.
            _deckDisplay.Initialize(ui, 0);
            _deckDisplay.Setup(deck, false);
        }
    }
}
