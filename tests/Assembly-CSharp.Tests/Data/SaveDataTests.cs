/*
 * Points Application.dataPath at a new temp folder so that each test's preferences file starts
 * empty. Settings are written through PlayerPrefsWrapper and per-player data through
 * SavedataManager, then Restart makes later reads come from the file. SaveViewId_CN picks whose
 * data SavedataManager reads and writes. Dispose sets it back to 0, puts back the data path and
 * removes both folders Restart used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cute;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.Data
{
    /// <summary>
    /// The player's saved data through PlayerPrefsWrapper and SavedataManager, kept in the engine's
    /// preferences file of the game's data folder and read back from it after a restart.
    /// </summary>
    public sealed class SaveDataTests : IDisposable
    {
        private readonly string _dataPath;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "savedata-" + Guid.NewGuid().ToString("N"));

        public SaveDataTests()
        {
            TestGame.Start();
            _dataPath = Application.dataPath;
            Application.dataPath = _folder;
        }

        public void Dispose()
        {
            Application.dataPath = _dataPath;
            PlayerSaveDataBindViewID_NT.SaveViewId_CN = 0;
            Directory.Delete(_folder, true);
            // Restart creates this second folder, and every test calls Restart.
            Directory.Delete(_folder + "-elsewhere", true);
        }

        /// <summary>The game starts again: the preferences are read from their file.</summary>
        private void Restart()
        {
            // Calling PlayerPrefs while dataPath points elsewhere moves the preferences off
            // _folder. After the path is set back, the next access reads _folder's file again.
            Application.dataPath = _folder + "-elsewhere";
            PlayerPrefs.HasKey("");
            Application.dataPath = _folder;
        }

        [Fact]
        public void SettingsReadTheirDefaultsUntilSavedAndAreReadBackAfterARestart()
        {
            // The defaults show until a value is saved: volume 1.0, battle effects on, and -1 for
            // the guild id.
            Assert.Equal(1.0f, PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.BGM_VOLUME));
            Assert.True(PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SHOW_BATTLE_EFFECT));
            Assert.Equal(-1, PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.JOINING_GUILD_ID));

            PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.BGM_VOLUME, 0.25f);
            PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.SHOW_BATTLE_EFFECT, false);
            PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_SELECT_DECK_ID_ROTATION, 7);
            // The display id is stored as null and reads back after the restart as an empty
            // string.
            PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.ROOM_MATCH_DISPLAY_ID, null);
            Restart();

            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
            Assert.Equal(0.25f, PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.BGM_VOLUME));
            Assert.False(PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SHOW_BATTLE_EFFECT));
            // The bool is kept as the int 0 under the setting's own key, so PlayerPrefs can read
            // it directly.
            Assert.Equal(0, PlayerPrefs.GetInt(PlayerPrefsWrapper.SHOW_BATTLE_EFFECT.Key));
            Assert.Equal(7, PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_SELECT_DECK_ID_ROTATION));
            Assert.Equal("", PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.ROOM_MATCH_DISPLAY_ID));
        }

        [Fact]
        public void EachPlayersDataIsKeptApartAndTheDevicesSettingsAreShared()
        {
            SavedataManager savedata = new GameObject("Savedata").AddComponent<SavedataManager>();
            // This view id makes LAST_DECK belong to player 1001.
            PlayerSaveDataBindViewID_NT.SaveViewId_CN = 1001;
            savedata.SetInt("LAST_DECK", 5);
            // The resource version and the language are set through the same manager, but below
            // they show as shared by every player.
            savedata.SetResourceVersion("10000300");
            savedata.SetString(SavedataManager.LANGUAGE_KEY, "Chs");
            savedata.Save();
            Restart();

            PlayerSaveDataBindViewID_NT.SaveViewId_CN = 1002;
            // Player 1002 does not see player 1001's LAST_DECK, and GetInt falls back to 0.
            Assert.False(savedata.HasKey("LAST_DECK"));
            Assert.Equal(0, savedata.GetInt("LAST_DECK"));
            Assert.Equal("10000300", savedata.GetResourceVersion());
            Assert.Equal("Chs", savedata.GetString(SavedataManager.LANGUAGE_KEY));

            PlayerSaveDataBindViewID_NT.SaveViewId_CN = 1001;
            Assert.Equal(5, savedata.GetInt("LAST_DECK"));
            savedata.DeleteKey("LAST_DECK");
            // No Save follows DeleteKey, yet the key is still gone after the restart.
            Restart();
            Assert.False(savedata.HasKey("LAST_DECK"));
        }

        [Fact]
        public void TheStagesSwitchedOffAreSavedOnceEachAndOneStageAlwaysStaysOn()
        {
            Wizard.Data.Load.data.OpenBattleFieldIdList = new List<string> { "3", "5", "8" };
            // The flags match the open stage list by position, and each true flag puts that
            // stage's id in the string, here 3 and 8.
            Assert.Equal("3,8", PlayerPrefsWrapper.ConvertStageIdListToSaveData(new[] { true, false, true }));

            // the stage choice is sent only while the player uses it
            PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.OFF_STAGE_ID, "8, 3,8,");
            // USE_OFF_STAGE is not set yet, so the list to send is empty.
            Assert.Empty(PlayerPrefsWrapper.CreateServerSendStageOffList());
            PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.USE_OFF_STAGE, 1);
            // The conversion drops the space, the duplicate 8 and the empty entry, so "8, 3,8,"
            // comes out as "3,8", and that value survives the restart.
            PlayerPrefsWrapper.ConvertOldStageIdListToNewStageIdList();
            Restart();
            Assert.Equal("3,8", PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.OFF_STAGE_ID));
            Assert.Equal(new[] { 3, 8 }, PlayerPrefsWrapper.CreateServerSendStageOffList());

            PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.OFF_STAGE_ID, "3,5,8");
            // With every open stage switched off, the first stage, 3, is switched back on, leaving
            // 5 and 8 off.
            PlayerPrefsWrapper.TurnOnFirsStageIfStageIdListAllOff();
            Assert.Equal(new[] { 5, 8 }, PlayerPrefsWrapper.CreateServerSendStageOffList());
        }
    }
}
