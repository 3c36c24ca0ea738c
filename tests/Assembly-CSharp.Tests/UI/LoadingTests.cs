using System;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.UI
{
    /// <summary>The loading overlays screens put over themselves while they wait (UIManager's in-scene loading).</summary>
    public sealed class LoadingTests : IDisposable
    {
        private readonly UIManager _ui;

        public LoadingTests()
        {
            UIGame.Start();
            _ui = UIManager.GetInstance();
        }

        public void Dispose()
        {
            UIGame.End();
        }

        private LoadingInScene Overlay(string name)
        {
            Transform overlay = _ui.LoadingLayerObject.transform.Find(name + "(Clone)");
            return overlay != null ? overlay.GetComponent<LoadingInScene>() : null;
        }

        /// <summary>
        /// The overlay comes up over the screen in the loading layer, taking the taps, and goes
        /// once closed, after its fade.
        /// </summary>
        [Fact]
        public void TheInSceneLoadingShowsOverTheScreenAndGoesWhenClosed()
        {
            _ui.createInSceneLoading();
            LoadingInScene overlay = Overlay("LoadingInScene");
            Assert.NotNull(overlay);
            Assert.True(_ui.isOpenLoading());
            PlayerLoop.RunFor(0.5f);
            Assert.True(overlay.GetComponent<BoxCollider>().enabled);
            Assert.True(overlay.transform.Find("Bg").gameObject.activeSelf);

            _ui.closeInSceneLoading();
            Assert.True(overlay.IsFadeout);
            Assert.True(PlayerLoop.RunUntil(() => !_ui.isOpenLoading(), 2f));
            Assert.False(overlay.gameObject.activeSelf);
        }

        /// <summary>An overlay opened with force stays through a close without force; a forced close ends it.</summary>
        [Fact]
        public void AForcedLoadingIsClosedOnlyByAForcedClose()
        {
            _ui.createInSceneLoading(false, false, true);
            _ui.closeInSceneLoading(false);
            PlayerLoop.RunFor(1f);
            Assert.True(_ui.isOpenLoading());

            _ui.closeInSceneLoading(true);
            Assert.True(PlayerLoop.RunUntil(() => !_ui.isOpenLoading(), 2f));
        }

        /// <summary>Opened again while it fades out, the same overlay stays up.</summary>
        [Fact]
        public void ALoadingOpenedAgainWhileItFadesOutStaysUp()
        {
            _ui.createInSceneLoading();
            LoadingInScene overlay = Overlay("LoadingInScene");
            PlayerLoop.RunFrame();
            _ui.closeInSceneLoading();
            PlayerLoop.RunFor(0.2f);
            _ui.createInSceneLoading();
            PlayerLoop.RunFor(1f);
            Assert.True(_ui.isOpenLoading());
            Assert.Same(overlay, Overlay("LoadingInScene"));
            Assert.False(overlay.IsFadeout);
        }

        /// <summary>The centre overlay asked not to block lets taps through.</summary>
        [Fact]
        public void TheCentreLoadingThatDoesNotBlockLetsTapsThrough()
        {
            _ui.createInSceneCenterLoading(false, false, true, null, true, false);
            LoadingInScene overlay = Overlay("LoadingInSceneCenter");
            PlayerLoop.RunFor(0.5f);
            Assert.True(_ui.isOpenLoading());
            Assert.False(overlay.GetComponent<BoxCollider>().enabled);

            _ui.closeInSceneCenterLoading();
            Assert.True(PlayerLoop.RunUntil(() => !_ui.isOpenLoading(), 2f));
        }
    }
}
