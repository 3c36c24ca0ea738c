using System;
using System.Collections.Generic;
using Cute;
using UnityEngine;
using Wizard.Battle.Tutorial;
using Wizard.Tests.Start;
using Xunit;

namespace Wizard.Tests.Story
{
    /// <summary>
    /// A new player's tutorial from the title, in the booted game against the server stand-in, whose
    /// new account has its tutorial not done: the title's steps lead to the tutorial's prologue,
    /// its map, its first chapter's summary and scenario, and its first battle.
    /// </summary>
    public sealed class TutorialStartTests : IDisposable
    {
        /// <summary>A player's pace: a tap a second of game time after the one before at the earliest.</summary>
        private const float PACE = 1f;

        private readonly BootedGame _game = new BootedGame();

        public void Dispose()
        {
            // the battle, the tutorial's map and chapter, and the load the title's steps finished, as before
            GameMgr.GetIns().DestroyBattleManagements();
            GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.None;
            typeof(BattleManagerBase).GetProperty("IsTutorial").SetValue(null, false);
            AreaSelectUI.AREASELECT_MODE = AreaSelectUI.AreaSelectMode.Story;
            AreaSelectUI.ResetStoryParameters();
            AreaSelectUI._selectSectionId = 1;
            AreaSelectUI._isExistStoryBattle = true;
            Global.IS_LOAD_ALLDONE = false;
            _game.Dispose();
        }

        /// <summary>What a player taps on the screen shown now on the tutorial's way to its first battle, or null.</summary>
        private static Transform Target(UIManager ui)
        {
            DialogBase dialog = ui.NowOpenDialog;
            switch (ui.GetCurrentScene())
            {
                case UIManager.ViewScene.Prologue:
                    return PrefabBuilder.Get<Component>(ui.GetUIBase(UIManager.ViewScene.Prologue), "BgArea").transform;
                case UIManager.ViewScene.AreaSelect:
                    // the first chapter, then its summary's start
                    if (dialog != null)
                    {
                        return dialog.GetNowScene() == DialogBase.DialogScene.WAIT ? dialog.transform.Find("ButtonBase/Button1") : null;
                    }
                    AreaSelectUI areas = AreaSelectUI.GetInstance();
                    List<ChapterSelectButton> chapters = PrefabBuilder.Get<List<ChapterSelectButton>>(areas, "_chapterSelectButtonList");
                    return chapters != null && chapters.Count > 0 && !PrefabBuilder.Get<bool>(areas, "IsPlayingUnlockChapter")
                        ? PrefabBuilder.Get<Component>(chapters[0], "_button").transform : null;
                case UIManager.ViewScene.Scenario:
                    return dialog == null ? PrefabBuilder.Get<GameObject>(((ScenarioUI)ui.GetUIBase(UIManager.ViewScene.Scenario)).Background, "_collider").transform : null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The title's last step leads the new account to the prologue; tapped through, its report
        /// reaches the server, and the map's first chapter, its summary and its scenario lead to the
        /// tutorial's first battle, its manager the tutorial's own, the account's step still the first.
        /// </summary>
        [Fact]
        public void ANewPlayerGoesFromTheTitleThroughThePrologueToTheFirstTutorialBattle()
        {
            _game.Server.NewUserTutorialStep = UserTutorial.TUTORIAL_STEP0;
            _game.RunToTitle();
            List<string> played = new List<string>();
            global::Start.Player player = new global::Start.Player(s => played.Add(Time.time + " " + s));
            UIManager ui = UIManager.GetInstance();
            Assert.True(BootedGame.RunUntil(() =>
            {
                player.Play(ui);
                return _game.View == UIManager.ViewScene.Prologue;
            }, 30f), "the title stopped at view " + _game.View + "; " + string.Join("; ", played));

            BattleManagerBase before = BattleManagerBase.GetIns();
            float tappedAt = -1f;
            Assert.True(BootedGame.RunUntil(() =>
            {
                player.Play(ui);
                // (a view being changed to takes no taps until the change has ended)
                Transform target = Time.time - tappedAt > PACE && !ui.IsLocked() && !ui.isFading() && !PrefabBuilder.Get<bool>(ui, "_isChangingView") ? Target(ui) : null;
                if (target != null)
                {
                    tappedAt = Time.time;
                    UICamera.Notify(target.gameObject, "OnClick", null);
                }
                return BattleManagerBase.GetIns() != before && BattleManagerBase.GetIns() is TutorialBattleMgrBase;
            }, 60f), "the tutorial stopped at view " + _game.View + "; " + string.Join("; ", played));

            Assert.IsType<Tutorial1BattleMgr>(BattleManagerBase.GetIns());
            GameServer.User user = _game.Server.Users.Find(Certification.ViewerId);
            Assert.Equal(UserTutorial.CLEARED_PROLOGUE_ACTION_NUMBER, user.TutorialActionNumber);
            Assert.Equal(UserTutorial.TUTORIAL_STEP0, user.TutorialStep);
        }
    }
}
