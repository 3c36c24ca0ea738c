using System;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.UI
{
    /// <summary>
    /// The game's dialogs (DialogBase, made by UIManager) and their buttons, tapped as NGUI's
    /// camera sends a tap: an OnClick message to the button's object.
    /// </summary>
    public sealed class DialogTests : IDisposable
    {
        public DialogTests()
        {
            UIGame.Start();
        }

        public void Dispose()
        {
            UIManager.GetInstance().dialogAllClear();
            Wizard.Data.Master = null;
            UIGame.End();
        }

        private static void Tap(GameObject button)
        {
            UICamera.Notify(button, "OnClick", null);
        }

        /// <summary>Runs frames until the dialog has gone (its object destroyed).</summary>
        private static void RunUntilGone(DialogBase dialog)
        {
            Assert.True(PlayerLoop.RunUntil(() => dialog == null, 2f));
        }

        /// <summary>
        /// The recommended deck's copy dialog, as the story's area select opens it: its blue
        /// button copies (and not cancels), and the dialog closes.
        /// </summary>
        [Fact]
        public void ADialogsDecideButtonRunsItsCallbackAndClosesTheDialog()
        {
            string pressed = null;
            DeckData deck = new DeckData(Format.Unlimited);
            deck.SetDeckName("Recommended");
            UIManager.GetInstance().CreateRecommendCopyDialog(deck, () => pressed = "copy", () => pressed = "cancel");
            DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
            Assert.True(UIManager.GetInstance().isOpenDialog());
            PlayerLoop.RunFrame();

            Tap(dialog.Btn1GameObject);
            Assert.Equal("copy", pressed);
            Assert.False(UIManager.GetInstance().isOpenDialog());
            GameObject backView = dialog.backView;
            RunUntilGone(dialog);
            PlayerLoop.RunFrame();
            Assert.Null(UIManager.GetInstance().NowOpenDialog);
            Assert.True(backView == null);
        }

        [Fact]
        public void ADialogsCancelButtonRunsTheCancelCallback()
        {
            string pressed = null;
            UIManager.GetInstance().CreateRecommendCopyDialog(new DeckData(Format.Unlimited), () => pressed = "copy", () => pressed = "cancel");
            DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
            PlayerLoop.RunFrame();

            Tap(dialog.Btn2GameObject);
            Assert.Equal("cancel", pressed);
            RunUntilGone(dialog);
        }

        /// <summary>
        /// A tap on the dark backdrop closes the dialog as its close button does: no button's
        /// callback, the close-without-choice callback, and onClose once it has gone.
        /// </summary>
        [Fact]
        public void TheBackdropClosesTheDialogWithoutAChoice()
        {
            int closed = 0;
            bool chosen = false;
            bool withoutChoice = false;
            DialogBase dialog = UIManager.GetInstance().CreateConfirmationDialog("text", "", () => closed++);
            dialog.onPushButton1 = () => chosen = true;
            dialog.onCloseWithoutSelect = () => withoutChoice = true;
            PlayerLoop.RunFrame();

            Tap(dialog.backView.GetComponentInChildren<UIButton>().gameObject);
            Assert.True(withoutChoice);
            Assert.False(chosen);
            Assert.Equal(0, closed);
            RunUntilGone(dialog);
            Assert.Equal(1, closed);
        }

        /// <summary>A dialog made not to close by itself stays open when its button is pressed; its caller closes it.</summary>
        [Fact]
        public void ADialogThatDoesNotCloseByItselfStaysOpenAfterItsButton()
        {
            int pressed = 0;
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false, true, false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
            dialog.onPushButton1 = () => pressed++;
            PlayerLoop.RunFrame();

            Tap(dialog.Btn1GameObject);
            PlayerLoop.RunFor(0.2f);
            Assert.Equal(1, pressed);
            Assert.True(dialog != null && dialog.IsOpen());
            dialog.Close();
            RunUntilGone(dialog);
        }

        /// <summary>
        /// A button greyed until the dialog's input is valid (as the account and id inputs do it)
        /// takes no tap until it is enabled again.
        /// </summary>
        [Fact]
        public void AGreyedButtonTakesNoTapUntilItIsEnabledAgain()
        {
            int pressed = 0;
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.onPushButton1 = () => pressed++;
            dialog.SetButtonDisable(true);
            PlayerLoop.RunFrame();

            Tap(dialog.Btn1GameObject);
            Assert.Equal(0, pressed);
            Assert.True(dialog.IsOpen());
            dialog.SetButtonDisable(false);
            Tap(dialog.Btn1GameObject);
            Assert.Equal(1, pressed);
            RunUntilGone(dialog);
        }

        /// <summary>Taps before the dialog has opened (its first frame) or after it was closed do nothing.</summary>
        [Fact]
        public void TapsBeforeTheDialogHasOpenedOrAfterItClosedAreIgnored()
        {
            int pressed = 0;
            DialogBase dialog = UIManager.GetInstance().CreateConfirmationDialog("text");
            dialog.onPushButton1 = () => pressed++;
            Tap(dialog.Btn1GameObject);
            Assert.Equal(0, pressed);

            PlayerLoop.RunFrame();
            Tap(dialog.Btn1GameObject);
            Tap(dialog.Btn1GameObject);
            Assert.Equal(1, pressed);
            RunUntilGone(dialog);
        }

        /// <summary>The rewards just received, in the dialog DialogCreator makes: one item each, and its button closes it.</summary>
        [Fact]
        public void TheRewardDialogListsTheRewardsAndClosesFromItsButton()
        {
            // a master with an empty item table: the rewards' images are the goods' own
            Wizard.Data.Master = new Master();
            Wizard.Data.Master.ZenvalorItemDic = new System.Collections.Generic.Dictionary<int, ZenvalorItemData>();
            DialogBase dialog = DialogCreator.CreateRewardReceiveDialog(new System.Collections.Generic.List<ReceivedReward>
            {
                new ReceivedReward((int)UserGoods.Type.Rupy, 0, 100),
                new ReceivedReward((int)UserGoods.Type.Crystal, 0, 5),
            });
            PlayerLoop.RunFrame();
            RewardBase reward = dialog.GetComponentInChildren<RewardBase>();
            NguiObjs[] items = reward.GetComponentsInChildren<NguiObjs>();
            Assert.Equal(new[] { "Common_0202", "Common_0201" }, Array.ConvertAll(items, i => i.labels[0].text));
            Assert.Equal(new[] { "x100", "x5" }, Array.ConvertAll(items, i => i.labels[1].text));

            Tap(dialog.Btn1GameObject);
            RunUntilGone(dialog);
            Assert.False(UIManager.GetInstance().isOpenDialog());
        }

        /// <summary>
        /// The drumroll dialog (the practice's difficulties): a row is picked by a tap on it (its
        /// listener), and the dialog's button decides the row picked.
        /// </summary>
        [Fact]
        public void TheDrumrollDialogDecidesTheRowTapped()
        {
            var picked = new System.Collections.Generic.List<int>();
            var decided = new System.Collections.Generic.List<int>();
            DialogBase dialog = DrumrollDialog.Create(new System.Collections.Generic.List<string> { "Easy", "Normal", "Hard" }, 0, picked.Add, null, decided.Add);
            PlayerLoop.RunFrame();
            UIEventListener[] rows = dialog.GetComponentsInChildren<UIEventListener>();
            Assert.Equal(new[] { "Easy", "Normal", "Hard" }, Array.ConvertAll(rows, r => r.GetComponent<UILabel>().text));

            Tap(rows[2].gameObject);
            Assert.Equal(new[] { 2 }, picked);
            Tap(dialog.Btn1GameObject);
            Assert.Equal(new[] { 2 }, decided);
            RunUntilGone(dialog);
        }

        /// <summary>A system dialog (an error's) goes into the system layer, above the screens' dialogs.</summary>
        [Fact]
        public void AnErrorDialogOpensInTheSystemLayerWithItsOkButton()
        {
            DialogBase screens = UIManager.GetInstance().CreateConfirmationDialog("text");
            DialogBase error = Wizard.ErrorDialog.Dialog.Create(201);
            Assert.Same(UIManager.GetInstance().FrontLayerObject.transform, screens.transform.parent);
            Assert.Same(UIManager.GetInstance().SystemLayerObject.transform, error.transform.parent);
            Assert.Same(error, UIManager.GetInstance().NowOpenDialog);
            Assert.Equal("ErrorHeader_0201", error.GetTitleLabelStr());
            PlayerLoop.RunFrame();

            Tap(error.Btn1GameObject);
            RunUntilGone(error);
            Assert.Same(screens, UIManager.GetInstance().NowOpenDialog);
        }
    }
}
