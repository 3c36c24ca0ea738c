using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.UI
{
    /// <summary>
    /// UIManager's view changes (ChangeViewScene): the fade to black and back, the touch blocker,
    /// the old view leaving and the next opening, and what holds a change.
    /// </summary>
    public sealed class ViewSceneTests : IDisposable
    {
        /// <summary>Scenes that have no screen of their own in this build: the tests' screens stand there.</summary>
        private const UIManager.ViewScene SCENE_A = UIManager.ViewScene.Mail;
        private const UIManager.ViewScene SCENE_B = UIManager.ViewScene.Lobby;
        /// <summary>A scene of the footer's "other" page.</summary>
        private const UIManager.ViewScene SCENE_C = UIManager.ViewScene.Friend;

        /// <summary>
        /// A screen as the game's are: it says it is ready (OnReadyViewScene) when it opens,
        /// unless HoldReady keeps it loading; it may hold the player in it (IsGetOutOfScene).
        /// </summary>
        private sealed class SampleView : UIBase
        {
            public static bool HoldReady;
            public static Action LetGo;
            public static bool Holds;
            /// <summary>The scenes whose screen shows the footer.</summary>
            public static readonly List<UIManager.ViewScene> WithFooter = new List<UIManager.ViewScene>();
            public static readonly List<string> Log = new List<string>();

            public override void onFirstStart()
            {
                IsShowFooterMenu = WithFooter.Contains(ViewScene);
            }

            protected override void onOpen()
            {
                Log.Add("open " + ViewScene);
                if (!HoldReady)
                {
                    UIManager.GetInstance().OnReadyViewScene();
                }
            }

            protected override void onClose()
            {
                Log.Add("close " + ViewScene);
            }

            public override bool IsGetOutOfScene(Action backupExec)
            {
                LetGo = backupExec;
                return !Holds;
            }
        }

        private readonly UIManager _ui;

        public ViewSceneTests()
        {
            UIGame.Start();
            SampleView.HoldReady = false;
            SampleView.Holds = false;
            SampleView.LetGo = null;
            SampleView.Log.Clear();
            SampleView.WithFooter.Clear();
            foreach (UIManager.ViewScene scene in new[] { SCENE_A, SCENE_B, SCENE_C })
            {
                string name = scene.ToString();
                PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + name, () =>
                {
                    GameObject root = new GameObject(name);
                    root.AddComponent<UIPanel>();
                    root.AddComponent<SampleView>();
                    return root;
                });
            }
            _ui = UIManager.GetInstance();
        }

        public void Dispose()
        {
            UIGame.End();
        }

        private GameObject NotTouch
        {
            get { return _ui.LoadingLayerObject.transform.Find("NotTouch").gameObject; }
        }

        /// <summary>Changes to the scene and runs frames until the change has ended.</summary>
        private void Change(UIManager.ViewScene scene, UIManager.ChangeViewSceneParam param = null)
        {
            bool finished = false;
            param = param ?? new UIManager.ChangeViewSceneParam();
            param.OnFinishChangeView += () => finished = true;
            _ui.ChangeViewScene(scene, param);
            Assert.True(PlayerLoop.RunUntil(() => finished, 5f));
        }

        /// <summary>
        /// From one screen to the class selection page, as the deck creation asks it: the screen
        /// fades to black behind the touch blocker, the old screen closes, the page opens and
        /// becomes current, and the fade clears.
        /// </summary>
        [Fact]
        public void AViewChangeClosesTheOldViewAndOpensTheNextBehindAFade()
        {
            Change(SCENE_A, new UIManager.ChangeViewSceneParam { IsSimpleChange = true });
            UIBase old = _ui.GetUIBase(SCENE_A);

            bool finished = false;
            _ui.ChangeViewScene(UIManager.ViewScene.ClassSelectionPage, new UIManager.ChangeViewSceneParam { OnFinishChangeView = () => finished = true });
            PlayerLoop.RunFrame();
            Assert.True(_ui.isFading());
            Assert.True(NotTouch.activeSelf);
            Assert.Equal(SCENE_A, _ui.GetCurrentScene());
            Assert.Equal(UIManager.ViewScene.ClassSelectionPage, _ui.GetCurrentNowSceneNt());

            Assert.True(PlayerLoop.RunUntil(() => finished, 5f));
            Assert.Equal(UIManager.ViewScene.ClassSelectionPage, _ui.GetCurrentScene());
            Assert.True(_ui.GetUiBaseOfCurrentScene() is ClassSelectionPage page && page.IsOpened && page.gameObject.activeInHierarchy);
            Assert.False(old.IsOpened);
            Assert.False(old.gameObject.activeSelf);
            Assert.Equal(new[] { "open " + SCENE_A, "close " + SCENE_A }, SampleView.Log);
            Assert.False(_ui.isFading());
            Assert.False(_ui.NtIsHasBlackFade());
            Assert.False(NotTouch.activeSelf);
            Assert.Equal(SCENE_A, _ui.GetBackScene());
        }

        /// <summary>A change asked for while one runs waits for it to end, then runs in its turn.</summary>
        [Fact]
        public void AChangeAskedWhileOneRunsWaitsItsTurn()
        {
            List<string> finished = new List<string>();
            _ui.ChangeViewScene(SCENE_A, new UIManager.ChangeViewSceneParam { OnFinishChangeView = () => finished.Add("A") });
            PlayerLoop.RunFrame();
            _ui.ChangeViewScene(SCENE_B, new UIManager.ChangeViewSceneParam { OnFinishChangeView = () => finished.Add("B") });
            Assert.True(PlayerLoop.RunUntil(() => finished.Count == 2, 5f));

            Assert.Equal(new[] { "A", "B" }, finished);
            Assert.Equal(new[] { "open " + SCENE_A, "close " + SCENE_A, "open " + SCENE_B }, SampleView.Log);
            Assert.Equal(SCENE_B, _ui.GetCurrentScene());
        }

        /// <summary>
        /// The next screen is shown only once it says it is ready: until then the screen stays
        /// dark behind the touch blocker, and the change has not ended.
        /// </summary>
        [Fact]
        public void TheChangeWaitsInTheDarkForTheNextViewToBeReady()
        {
            SampleView.HoldReady = true;
            bool finished = false;
            _ui.ChangeViewScene(SCENE_A, new UIManager.ChangeViewSceneParam { OnFinishChangeView = () => finished = true });
            PlayerLoop.RunFor(1.5f);
            Assert.Equal(SCENE_A, _ui.GetCurrentScene());
            Assert.True(_ui.NtIsHasBlackFade());
            Assert.True(NotTouch.activeSelf);
            Assert.False(finished);

            _ui.OnReadyViewScene();
            Assert.True(PlayerLoop.RunUntil(() => finished, 5f));
            Assert.False(_ui.NtIsHasBlackFade());
            Assert.False(NotTouch.activeSelf);
        }

        /// <summary>What the new screen still loads holds the change's end while the lock counts.</summary>
        [Fact]
        public void TheLockHoldsTheChangesEndUntilItIsReleased()
        {
            bool finished = false;
            _ui.Increment_LockCountChangeView();
            _ui.ChangeViewScene(SCENE_A, new UIManager.ChangeViewSceneParam { OnFinishChangeView = () => finished = true });
            PlayerLoop.RunFor(1.5f);
            Assert.Equal(SCENE_A, _ui.GetCurrentScene());
            Assert.False(_ui.isFading());
            Assert.False(finished);

            _ui.Decrement_LockCountChangeView();
            Assert.True(PlayerLoop.RunUntil(() => finished, 1f));
            Assert.False(_ui.IsLocked());
        }

        /// <summary>
        /// The header's back button goes to the scene it was given; a screen that holds the
        /// player (IsGetOutOfScene false) keeps them until it lets go.
        /// </summary>
        [Fact]
        public void TheHeadersBackButtonGoesBackUnlessTheViewHoldsThePlayer()
        {
            Change(SCENE_A, new UIManager.ChangeViewSceneParam { IsSimpleChange = true });
            Change(SCENE_B, new UIManager.ChangeViewSceneParam { IsSimpleChange = true });
            TopBar topBar = _ui.CreateTopBar(_ui.GetUIBase(SCENE_B).gameObject, "B", SCENE_A);

            SampleView.Holds = true;
            UICamera.Notify(topBar.BackButton.gameObject, "OnClick", null);
            PlayerLoop.RunFor(1.5f);
            Assert.Equal(SCENE_B, _ui.GetCurrentScene());
            Assert.NotNull(SampleView.LetGo);

            SampleView.LetGo();
            Assert.True(PlayerLoop.RunUntil(() => _ui.GetCurrentScene() == SCENE_A && !_ui.isFading(), 5f));
            Assert.True(_ui.GetUIBase(SCENE_A).IsOpened);
            Assert.False(_ui.GetUIBase(SCENE_B).IsOpened);
        }

        /// <summary>
        /// A change may take the screen left and the open dialogs with it, once the screen is
        /// dark; coming back makes the screen anew.
        /// </summary>
        [Fact]
        public void AChangeDestroysTheViewLeftAndTheDialogsWhenAsked()
        {
            Change(SCENE_A, new UIManager.ChangeViewSceneParam { IsSimpleChange = true });
            UIBase old = _ui.GetUIBase(SCENE_A);
            DialogBase dialog = _ui.CreateConfirmationDialog("text");
            bool darkBeforeChange = false;
            Change(SCENE_B, new UIManager.ChangeViewSceneParam
            {
                IsDestroy_CurrentView = true,
                IsDestroy_AllDialog = true,
                OnBeforeChange = () => darkBeforeChange = _ui.NtIsHasBlackFade() && dialog != null,
            });
            Assert.True(darkBeforeChange);
            Assert.True(old == null);
            Assert.True(dialog == null);
            Assert.Null(_ui.GetUIBase(SCENE_A));

            Change(SCENE_A, new UIManager.ChangeViewSceneParam { IsSimpleChange = true });
            Assert.True(_ui.GetUIBase(SCENE_A).IsOpened);
            Assert.NotSame(old, _ui.GetUIBase(SCENE_A));
        }

        /// <summary>
        /// The footer comes up with a screen that shows it, marking the page the scene belongs
        /// to when the change asks it, and goes with the next screen that has none.
        /// </summary>
        [Fact]
        public void TheFooterShowsWithTheScreensThatHaveIt()
        {
            SampleView.WithFooter.Add(SCENE_C);
            Change(SCENE_A, new UIManager.ChangeViewSceneParam { IsSimpleChange = true });
            Assert.False(_ui._Footer._footerMenuObj.activeSelf);

            Change(SCENE_C, new UIManager.ChangeViewSceneParam { IsSimpleChange = true, IsUpdateFooterMenuTexture = true });
            Assert.True(_ui._Footer._footerMenuObj.activeSelf);
            Assert.Equal(MyPageMenu.OTHER_INDEX, _ui._Footer.CurrentIndex);

            Change(SCENE_B, new UIManager.ChangeViewSceneParam { IsSimpleChange = true });
            Assert.False(_ui._Footer._footerMenuObj.activeSelf);
        }

        /// <summary>A scene without a screen is changed to all the same, with nothing to wait for.</summary>
        [Fact]
        public void AChangeToASceneWithoutAViewEndsWithoutWaiting()
        {
            Change(SCENE_A, new UIManager.ChangeViewSceneParam { IsSimpleChange = true });
            Change(UIManager.ViewScene.Ending);
            Assert.Equal(UIManager.ViewScene.Ending, _ui.GetCurrentScene());
            Assert.Null(_ui.GetUiBaseOfCurrentScene());
            Assert.False(_ui.GetUIBase(SCENE_A).IsOpened);
            Assert.False(_ui.isFading());
        }
    }
}
