using System;
using System.Collections.Generic;
using System.IO;
using Cute;
using UnityEngine;
using Wizard.Tests.Start;
using Wizard.Title;
using Xunit;

namespace Wizard.Tests.Network
{
    /// <summary>
    /// The title's steps in the booted game against the game server stand-in: the player taps the
    /// title (and answers as the start's player does), and the steps run up to the one tested.
    /// </summary>
    public sealed class TitleStepTests : IDisposable
    {
        private BootedGame _game = new BootedGame();

        public TitleStepTests()
        {
            _game.RunToTitle();
        }

        public void Dispose()
        {
            _game.Dispose();
        }

        /// <summary>
        /// Runs the title's steps until the step of type T has finished or cancelled; returns it.
        /// The test's own answers, if any, come before the player's.
        /// </summary>
        private static T RunTitleThrough<T>(Action<UIManager> answer = null) where T : class, ITitleProc
        {
            List<string> played = new List<string>();
            global::Start.Player player = new global::Start.Player(s => played.Add(Time.time + " " + s));
            T step = null;
            Assert.True(BootedGame.RunUntil(() =>
            {
                if (answer != null)
                {
                    answer(UIManager.GetInstance());
                }
                player.Play(UIManager.GetInstance());
                GameSetup setup = Toolbox.TitleUI != null ? Toolbox.TitleUI.m_gameSetup : null;
                if (step == null && setup != null)
                {
                    step = setup.CurrentProc as T;
                }
                return step != null && (step.IsFinished || step.IsCanceled);
            }, 20f), "the title's steps stopped at " + Where() + "; " + string.Join("; ", played) + " at " + Time.time);
            return step;
        }

        /// <summary>The title's step, view and dialog where the run stopped.</summary>
        private static string Where()
        {
            UIManager ui = UIManager.GetInstance();
            GameSetup setup = Toolbox.TitleUI != null ? Toolbox.TitleUI.m_gameSetup : null;
            return (setup != null && setup.CurrentProc != null ? setup.CurrentProc.GetType().Name : "no step") + ", view " + ui.GetCurrentScene()
                + (ui.NowOpenDialog != null ? ", dialog " + ui.NowOpenDialog.GetTitleLabelStr() : "")
                + (Toolbox.NetworkManager.isConnect ? ", connecting" : "")
                + (ui.isFading() ? ", fading" : "");
        }

        [Fact]
        public void SignUpMakesTheDevicesAccountAndTakesItsSession()
        {
            NtSignupProc signUp = RunTitleThrough<NtSignupProc>();

            Assert.True(signUp.IsFinished);
            GameServer.User user = _game.Server.Users.Find(Certification.ViewerId);
            Assert.NotNull(user);
            Assert.Equal(Certification.Udid, user.Udid);
            Assert.Equal(user.SessionId, Certification.SessionId);
            Assert.True(UnisdkMgr.isLogin);
        }

        [Fact]
        public void UserInfoLoadsThePlayersDataAndTheCardMaster()
        {
            UserInfoRequest userInfo = RunTitleThrough<UserInfoRequest>();

            Assert.True(userInfo.IsFinished);
            GameServer.User user = _game.Server.Users.Find(Certification.ViewerId);
            LoadDetail load = Wizard.Data.Load.data;
            Assert.Equal(user.ViewerId, load._userInfo.viewer_id);
            Assert.Equal(user.Rupy, load._userCrystalCount.rupy);
            Assert.Equal(user.TutorialStep, load._userTutorial.tutorial_step);
            Assert.Equal(LitJson.JsonMapper.ToObject(File.ReadAllText(Path.Combine(_game.Server.DataDir, "card_master.json")))["card_list"].Count,
                CardMaster.GetInstance().GetCardParameters().Count);
        }

        [Fact]
        public void ResourceDownloadFetchesTheResourcesTheManifestNames()
        {
            ResourceDownloader download = RunTitleThrough<ResourceDownloader>();

            Assert.True(download.IsFinished);
            Assert.True(download.IsDownloaded);
            AssetHandle systemText = Toolbox.AssetManager.GetAssetHandelDict()["master/text/systemtext"];
            Assert.True(systemText.IsLatest);
            Assert.True(File.Exists(systemText.LocalPath));
        }

        [Fact]
        public void AGameStartedAgainFindsItsResourcesCurrentAndDownloadsNothing()
        {
            RunTitleThrough<ResourceDownloader>();
            _game.Dispose();
            _game = new BootedGame(false);
            _game.RunToTitle();

            ResourceDownloader download = RunTitleThrough<ResourceDownloader>();
            Assert.True(download.IsFinished);
            Assert.False(download.IsNeedDownload);
            Assert.False(download.IsDownloaded);
        }

        [Fact]
        public void AZipPatchTheZipManifestListsIsQueuedForDownload()
        {
            string zipFolder = Path.Combine(_game.Server.DataDir, "patch", "zip");
            string manifest = Path.Combine(zipFolder, "Chs", "manifest.csv");
            string[] patchManifests = { Path.Combine(zipFolder, "Chs", "patch_manifest.csv"), Path.Combine(zipFolder, "sound", "Chs", "patch_manifest.csv") };
            string served = File.ReadAllText(manifest);
            try
            {
                File.WriteAllText(manifest, "Manifest,assetmanifest_patch.0f3a9c.zip,2048\n");
                foreach (string patchManifest in patchManifests)
                {
                    File.WriteAllText(patchManifest, "");
                }

                ResourceDownloader download = RunTitleThrough<ResourceDownloader>();

                Assert.True(download.IsFinished);
                Assert.True(download.isNeedDownloadPatch);
                Assert.Contains(ResourceDownloader.mZipPactchList, zip => zip.filename == "assetmanifest_patch.0f3a9c.zip");
            }
            finally
            {
                File.WriteAllText(manifest, served);
                foreach (string patchManifest in patchManifests)
                {
                    File.Delete(patchManifest);
                }
            }
        }

        [Fact]
        public void ADeclinedResourceDownloadStopsTheTitlesSteps()
        {
            ResourceDownloader download = RunTitleThrough<ResourceDownloader>(ui =>
            {
                DialogBase dialog = ui.NowOpenDialog;
                if (dialog != null && dialog.GetNowScene() == DialogBase.DialogScene.WAIT && dialog.GetTitleLabelStr() == "TelreVan_001")
                {
                    UICamera.Notify(dialog.transform.Find("ButtonBase/Button2").gameObject, "OnClick", null);
                }
            });

            Assert.True(download.IsCanceled);
            Assert.False(download.IsDownloaded);
            Assert.True(BootedGame.RunUntil(() => !Toolbox.TitleUI.m_gameSetup.IsRunning));
            Assert.False(Toolbox.AssetManager.GetAssetHandelDict()["master/text/systemtext"].IsLatest);
        }
    }
}
