/*
 * Chooses, loads and starts the background music for each screen change through one lazily created
 * shared instance. GetBgmList maps a scene to one of the readonly arrays of BGM types, or to null
 * for scenes without music of their own. RegistBgmByScene loads the next scene's tracks, stops and
 * unloads the current ones, and holds the UI view-change lock until each of those finishes.
 * OnChangeSceneStart clears _nextPlayBGM, RegistBgmByScene fills it, and OnUnLockUIManager plays
 * it, using the player's custom home track when one is set.
 */
using Wizard;
using static Bgm;
using static Cute.Toolbox;

namespace Wizard
{
	/// <summary>
	/// 背景音楽管理クラス.
	/// </summary>
	public class BGMManager
	{
		/// <summary>
		/// Track that OnUnLockUIManager plays. It stays unchanged when the next list is null or
		/// RegistBgmByScene returns early.
		/// </summary>
		private Bgm.BGM_TYPE _nextPlayBGM;

		#region Singleton.
		
		/// <summary>
		/// インスタンス.
		/// </summary>
		private static BGMManager _instance;

		/// <summary>
		/// インスタンス.
		/// </summary>
		public static BGMManager Instance
		{
			get{
				if (_instance == null)
				{
					_instance = new BGMManager();
				}
				return _instance;
			}
		}

		/// <summary>
		/// 解放.
		/// </summary>
		public static void Dispose()
		{
			if (_instance != null)
			{
				_instance = null;
			}
		}
		
		#endregion
		
		/// <summary>
		/// Lists are compared by reference. Scenes sharing one array count as the same music, such
		/// as TwoPick and a non-final, non-special Colosseum round, which both use ARENA_LIST.
		/// </summary>
		private readonly Bgm.BGM_TYPE[] BATTLE_LIST						= new Bgm.BGM_TYPE[]{Bgm.BGM_TYPE.BATTLE,Bgm.BGM_TYPE.SYS_WIN_LOOP};
		private readonly Bgm.BGM_TYPE[] ARENA_LIST						= new Bgm.BGM_TYPE[]{Bgm.BGM_TYPE.BATTLE_STANDBY};
		private readonly Bgm.BGM_TYPE[] COLOSSEUM_FINAL_LIST			= new Bgm.BGM_TYPE[]{Bgm.BGM_TYPE.COLOSSEUM_FINAL};
		private readonly Bgm.BGM_TYPE[] GRAND_PRIX_SPECIAL_LIST			= new Bgm.BGM_TYPE[]{Bgm.BGM_TYPE.GRANDPRIX_SPECIAL};
		private readonly Bgm.BGM_TYPE[] GRAND_PRIX_SPECIAL_FINAL_LIST	= new Bgm.BGM_TYPE[]{Bgm.BGM_TYPE.GRANDPRIX_SPECIAL_FINAL};
		private readonly Bgm.BGM_TYPE[] SEALED_LIST						= new Bgm.BGM_TYPE[]{Bgm.BGM_TYPE.SEALED};
		private readonly Bgm.BGM_TYPE[] QUEST_LIST						= new Bgm.BGM_TYPE[]{Bgm.BGM_TYPE.QUEST};
		private readonly Bgm.BGM_TYPE[] TITLE_LIST						= new Bgm.BGM_TYPE[]{Bgm.BGM_TYPE.TITLE};
		private readonly Bgm.BGM_TYPE[] HOME_LIST						= new Bgm.BGM_TYPE[]{Bgm.BGM_TYPE.HOME};
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		private BGMManager()
		{
		}

		/// <summary>
		/// シーンごとのBGM一覧を登録.
		/// </summary>
		public void RegistBgmByScene(UIManager.ViewScene currentScene,UIManager.ViewScene nextScene,UIManager.ChangeViewSceneParam param)
		{
			// 現在と次のBGM一覧を取る
			Bgm.BGM_TYPE[] nowBgmList  = GetBgmList(currentScene);
			Bgm.BGM_TYPE[] nextBgmList = GetBgmList(nextScene);

			// 現在と次のBGM一覧が一致なら処理しない
			if ( nowBgmList == nextBgmList && currentScene != UIManager.ViewScene.Battle && nextScene != UIManager.ViewScene.Battle )
			{
				return;
			}

			SoundMgr soundMgr = GameMgr.GetIns().GetSoundMgr();

			if ( nextBgmList != null )
			{
				// Only the first entry is played. For BATTLE_LIST that is BATTLE, and SYS_WIN_LOOP
				// is only loaded.
				_nextPlayBGM = nextBgmList[0];
				for ( int i = 0; i < nextBgmList.Length; i++ )
				{
					// Each track takes its own lock and releases it in its load callback, so the
					// view change waits for every load.
					UIManager.GetInstance().Increment_LockCountChangeView();
					soundMgr.LoadBGM( nextBgmList[i], () => {
			                UIManager.GetInstance().Decrement_LockCountChangeView();
					});
				}
			}

			if ( nowBgmList != null )
			{
				UIManager.GetInstance().Increment_LockCountChangeView();

				// The current tracks are unloaded only after the stop finishes, and the lock taken
				// above is released there too.
				soundMgr.StopBGM( () => {
					for ( int i = 0; i < nowBgmList.Length; i++ )
					{
						soundMgr.UnloadBGM( nowBgmList[i] );
					}

		            UIManager.GetInstance().Decrement_LockCountChangeView();
	            }, 2.0f );
			}
		}



		public void OnChangeSceneStart()
		{
			_nextPlayBGM = BGM_TYPE.NONE;
		}

		public void OnUnLockUIManager()
   		{
			// The custom track is used only when MyPage data exists, has a custom main with an id
			// above zero, and the next track is HOME. In every other case _nextPlayBGM plays.
			if (Data.MyPage.data != null && Data.MyPage.data.IsExistCustomMain && Data.MyPage.data.customMainBgmId > 0 && ( _nextPlayBGM == BGM_TYPE.HOME ))
			{
				ZenvalorBgmData bgmData = Data.Master.bgmDatas.Find((ZenvalorBgmData d) => d.id == Data.MyPage.data.customMainBgmId);
				if (bgmData != null)
				{
					// When the custom track differs from AudioManager.bgmName, the named track is
					// unloaded and the custom one plays only once its load completes.
					if(bgmData.bgm_id != AudioManager.bgmName)
					{
						GameMgr.GetIns().GetSoundMgr().UnloadBGM( AudioManager.bgmName );
						GameMgr.GetIns().GetSoundMgr().LoadBGM( bgmData.bgm_id, ()=>{
							GameMgr.GetIns().GetSoundMgr().PlayBGM(bgmData.bgm_id, 0, 0);
						} );
					}
					else
					{
						GameMgr.GetIns().GetSoundMgr().PlayBGM( bgmData.bgm_id, 0f, 0);
					}
				}
				else
				{
					GameMgr.GetIns().GetSoundMgr().PlayBGM( _nextPlayBGM, 0f );
				}
			}
			else
			{
				GameMgr.GetIns().GetSoundMgr().PlayBGM( _nextPlayBGM, 0f );
			}
   		}

		/// <summary>
		/// シーンに応じてBGM一覧を取得.
		/// </summary>
		private Bgm.BGM_TYPE[] GetBgmList( UIManager.ViewScene scene )
		{
			if ( scene == UIManager.ViewScene.Battle ) 
			{
				return BATTLE_LIST;
			}
			else if ( scene == UIManager.ViewScene.TwoPick )
			{
				return ARENA_LIST;
			}
			else if ( scene == UIManager.ViewScene.Sealed || scene == UIManager.ViewScene.SealedDeckEdit )
			{
				return SEALED_LIST;
			}
			else if(scene == UIManager.ViewScene.QuestSelectionPage)
			{
				return QUEST_LIST;
			}
			else if ( scene == UIManager.ViewScene.SealedCardPackOpen )
			{
				return null;
			}
			else if ( scene == UIManager.ViewScene.Colosseum )
			{
				ArenaColosseum ColosseumData = Data.ArenaData.ColosseumData;
				// The round's stage chooses between final and regular music, and IsSpecialMode
				// chooses the grand prix variant. For example, a special-mode final gives
				// GRAND_PRIX_SPECIAL_FINAL_LIST.
				ArenaColosseum.eStageNo stageNo = ColosseumData.GetStageNoFromRoundId(ColosseumData.Round);
				
				if(stageNo == ArenaColosseum.eStageNo.FinalStage){
					if(ColosseumData.IsSpecialMode){
						return GRAND_PRIX_SPECIAL_FINAL_LIST;
					}
					else{
						return COLOSSEUM_FINAL_LIST;
					}
				}else{
					if(ColosseumData.IsSpecialMode){
						return GRAND_PRIX_SPECIAL_LIST;
					}
					else{
						return ARENA_LIST;
					}
				}
			}
			else if(scene == UIManager.ViewScene.Title 
			        || scene == UIManager.ViewScene.Prologue 
			        || scene == UIManager.ViewScene.Ending
			        || scene == UIManager.ViewScene.LoginBonus )
			{
				return TITLE_LIST;
			}
			else if(scene == UIManager.ViewScene.Scenario )
			{
				return null;
			}
			else if(scene == UIManager.ViewScene.NtShareEventPage )
			{
				return null;
			}
			else
			{
				return HOME_LIST;
			}
		}
	}
}
