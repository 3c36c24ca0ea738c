/*
 * Shows and edits the arena settings held in Data.Load.data._challengeConfig: a sleeve for each of
 * the ColosseumTwoPick and Sealed kinds, and a premium card toggle for TwoPick. Initialize shows a
 * loading overlay and starts loading both current sleeves' textures. The overlay is removed once
 * both load callbacks have run. Initialize then builds one hidden sleeve selection list that both
 * kinds reuse. A sleeve change sends an ArenaConfigUpdateTask at once; its callback writes the new
 * id into the config and redraws that kind's textures once the sleeve is loaded. The toggle
 * changes the config only locally, and Final sends it when it differs from its starting value.
 * Final then unloads every texture path this dialog loaded.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cute;

namespace Wizard
{
	/// <summary>
	/// アリーナ設定ダイアログ
	/// </summary>
	public class ArenaConfigDialog : UnityEngine.MonoBehaviour
	{
		// The master tables and the load data of Data, by the names the dialog uses
		private static Master Master { get { return Data.Master; } }
		private static Load Load { get { return Data.Load; } }

		#region フィールド

		#region インスペクタ設定項目
		
		/// <summary>2PickアリーナのスリーブのUITextureリスト</summary>
		[UnityEngine.SerializeField]
		private UITexture[] _sleeveTextureListTwoPick = null;
		/// <summary>2Pickアリーナの変更ボタン</summary>
		[UnityEngine.SerializeField]
		private UIButton _sleeveChangeButtonTwoPick = null;
		/// <summary>シールドアリーナのスリーブのUITextureリスト</summary>
		[UnityEngine.SerializeField]
		private UITexture[] _sleeveTextureListSealed = null;
		/// <summary>シールドアリーナの変更ボタン</summary>
		[UnityEngine.SerializeField]
		private UIButton _sleeveChangeButtonSealed = null;
		/// <summary>2Pickアリーナのプレミアムカード使用するかトグル</summary>
		[UnityEngine.SerializeField]
		private UIToggle _usePremiumCardToggleTwoPick = null;
		/// <summary>スリーブ選択ダイアログプレハブ</summary>
		[UnityEngine.SerializeField]
		private FilteringSleeveSelection _sleeveSelectionPrefab = null;

		#endregion

		/// <summary>ロードしているスリーブId</summary>
		private List<long> _loadedSleeveIdList = new List<long>();
		/// <summary>ロードしているスリーブテクスチャのパス</summary>
		private List<string> _loadedSleeveTexturePathList = new List<string>();
		/// <summary>変更前のスリーブId</summary>
		private long _oldSleeveId = INVALID_SLEEVE_ID;
		/// <summary>プレミアムカードトグル変更ハンドラーが初回実行か</summary>
		private bool _isFirstToggleChange = true;
		/// <summary>スリーブ選択ダイアログ深度</summary>
		private const int SLEEVE_SELECTION_DIALOG_DEPTH = 400;
		/// <summary>無効なスリーブIdを表す値</summary>
		private const long INVALID_SLEEVE_ID = -1L;
		/// <summary>スリーブ選択ダイアログ</summary>
		private FilteringImageSelection _sleeveSelection = null;
		/// <summary>起動時の2PickアリーナのプレミアムカードのON/OFF</summary>
		private bool _startUsePremiumCardToggleTwoPick = false;

		#endregion
		
		/// <summary>
		/// アリーナ設定ダイアログを初期化
		/// </summary>
		public void Initialize()
		{
			// The overlay is closed by whichever of the two sleeve load callbacks finishes last.
			UIManager.GetInstance().createInSceneCenterLoading(false, false, true);

			// Both lambdas capture these flags. When a sleeve is already loaded, LoadSleeve runs
			// its callback before returning, so the TwoPick callback sees sealedSleeveLoading
			// still true and leaves the overlay up, and only the Sealed callback closes it.
			bool twoPickSleeveLoading = true;
			bool sealedSleeveLoading = true;

			// コールバック設定
			UIEventListener.Get(_sleeveChangeButtonTwoPick.gameObject).onClick = this.OnClickSleeveChangeButtonTwoPick;
			UIEventListener.Get(_sleeveChangeButtonSealed.gameObject).onClick = this.OnClickSleeveChangeButtonSealed;

			// The flag is reset on each Initialize so that the first OnChangePremiumCardToggle
			// call after it plays no sound.
			this._isFirstToggleChange = true;
			// プレミアムカード使用するかトグル処理
			this._usePremiumCardToggleTwoPick.value = Data.Load.data._challengeConfig.UseTwoPickPremiumCard;
			this._usePremiumCardToggleTwoPick.onChange.Add(new EventDelegate(new EventDelegate.Callback(this.OnChangePremiumCardToggle)));
			// The starting value is kept so that Final can tell whether the toggle ended on a
			// different value.
			this._startUsePremiumCardToggleTwoPick = Data.Load.data._challengeConfig.UseTwoPickPremiumCard;
			// The toggle is greyed when Data.ArenaData.TwoPickData.isJoin is true.
			UIManager.SetObjectToGrey(this._usePremiumCardToggleTwoPick.gameObject, Data.ArenaData.TwoPickData.isJoin, true);

			// 2Pick用のスリーブ読み込み
			this.LoadSleeve( this.GetCurrentSleeveId( DataMgr.BattleType.ColosseumTwoPick ), () => {
				// UpdateSleeveTexture waits until the sleeve id appears in _loadedSleeveIdList, so
				// starting it here, once loading has finished, lets it draw the sleeve at once.
				this.StartCoroutine( this.UpdateSleeveTexture( DataMgr.BattleType.ColosseumTwoPick ) );
				twoPickSleeveLoading = false;

				// すべて読み込み終わったらローディング画面削除
				if( !twoPickSleeveLoading && !sealedSleeveLoading )
				{
					UIManager.GetInstance().closeInSceneCenterLoading(true, false);
				}
			} );
			// シールド用のスリーブ読み込み
			this.LoadSleeve( this.GetCurrentSleeveId( DataMgr.BattleType.Sealed ), () => {
				this.StartCoroutine( this.UpdateSleeveTexture( DataMgr.BattleType.Sealed ) );
				sealedSleeveLoading = false;

				// すべて読み込み終わったらローディング画面削除
				if( !twoPickSleeveLoading && !sealedSleeveLoading )
				{
					UIManager.GetInstance().closeInSceneCenterLoading(true, false);
				}
			} );

			// スリーブ選択UI初期化
			this.InitSleeveSelection();
		}

		/// <summary>
		/// アリーナ設定ダイアログを終了
		/// </summary>
		public void Final()
		{
			// 設定に変更があればサーバーに送信
			if( this._startUsePremiumCardToggleTwoPick != Data.Load.data._challengeConfig.UseTwoPickPremiumCard )
			{
				// Only the premium flag is compared. The two sleeve ids are sent with their
				// current config values, because each sleeve change already sent its own request.
				ArenaConfigUpdateTask arenaConfigUpdateTask = new ArenaConfigUpdateTask();
				arenaConfigUpdateTask.SetParameter(
						Data.Load.data._challengeConfig.UseTwoPickPremiumCard,
						Data.Load.data._challengeConfig.TwoPickSleeveId,
						Data.Load.data._challengeConfig.SealedSleeveId
					);
				// The coroutine is started on the UIManager instance rather than on this
				// component, so it does not depend on this dialog's object staying active.
				UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(arenaConfigUpdateTask, null, null, null, true, false, true, true));
			}

			// スリーブのリソースアンロード
			this.UnloadAllSleeves();
		}

		#region ハンドラー

		/// <summary>
		/// 2Pickアリーナスリーブ変更ハンドラー
		/// </summary>
		/// <param name="g"></param>
		private void OnClickSleeveChangeButtonTwoPick( UnityEngine.GameObject g )
		{
			this.OnClickSleeveChangeButton( DataMgr.BattleType.ColosseumTwoPick );
		}
		
		/// <summary>
		/// シールドアリーナスリーブ変更ハンドラー
		/// </summary>
		/// <param name="g"></param>
		private void OnClickSleeveChangeButtonSealed(UnityEngine.GameObject g)
		{
			this.OnClickSleeveChangeButton( DataMgr.BattleType.Sealed );
		}
		
		/// <summary>
		/// スリーブ変更ボタンハンドラー
		/// </summary>
		/// <param name="type"></param>
		private void OnClickSleeveChangeButton( DataMgr.BattleType type )
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE );
			// スリーブ選択ダイアログ表示
			this.OpenSleeveSelectionDialog( type );
		}

		/// <summary>
		/// アリーナで使用するプレミアムカードを変更するのハンドラー
		/// </summary>
		private void OnChangePremiumCardToggle()
		{
			// The first call after Initialize is silent; later calls play the on or off sound that
			// matches the new value.
			if( !this._isFirstToggleChange ) // 初回は無視する
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe( (this._usePremiumCardToggleTwoPick.value)? Se.TYPE.SYS_BTN_ON : Se.TYPE.SYS_BTN_OFF );
			}

			this._isFirstToggleChange = false;
			// Every call, including the first, copies the toggle into the local config. Final
			// compares against this value.
			Load.data._challengeConfig.UseTwoPickPremiumCard = this._usePremiumCardToggleTwoPick.value;
		}

		#endregion

		#region スリーブ制御

		/// <summary>
		/// スリーブ読み込み
		/// </summary>
		/// <param name="sleeveId"></param>
		/// <param name="onFinish"></param>
		private void LoadSleeve( long sleeveId, System.Action onFinish = null )
		{
			// The paths come from the mapped sleeve id, while the completion callback below
			// records the id passed in.
			var pathList = CollectSleeveResourcePaths( sleeveId );

			// Except drops paths that are already loaded and also removes duplicates, so only new
			// assets are requested.
			var loadPathList = pathList.Except( this._loadedSleeveTexturePathList ).ToList();

			// すでにロード済みなら終了
			if( loadPathList.Count == 0 )
			{
				// When nothing needs loading, onFinish runs synchronously before LoadSleeve
				// returns, and the id list is not changed.
				onFinish.Call();
				return;
			}

			// When the group finishes loading, the id and its paths are recorded, and then
			// onFinish runs.
			base.StartCoroutine( Toolbox.ResourcesManager.LoadAssetGroupAsync( loadPathList, () => 
			{
				this._loadedSleeveIdList.Add( sleeveId );
				this._loadedSleeveTexturePathList.AddRange( loadPathList );
				onFinish.Call();
			}, true ) );
		}

		/// <summary>
		/// 読み込んでいるスリーブのリソースをすべて削除
		/// </summary>
		private void UnloadAllSleeves()
		{
			// The whole recorded path list is released in one call, and both lists are cleared so
			// that a later Initialize loads the textures again.
			Toolbox.ResourcesManager.RemoveAssetGroup( this._loadedSleeveTexturePathList );
			this._loadedSleeveIdList.Clear();
			this._loadedSleeveTexturePathList.Clear();
		}

		/// <summary>
		/// スリーブで使用するリソースのパスを集める
		/// </summary>
		/// <param name="sleeveId"></param>
		/// <returns></returns>
		private List<string> CollectSleeveResourcePaths( long sleeveId )
		{
			// 変換が必要な場合ははデフォルトスリーブIDへ変更
			sleeveId = Toolbox.ResourcesManager.GetExistingSleeveId( sleeveId );

			// The id is first mapped by GetExistingSleeveId, and this mapped id names the texture
			// paths.
			var sleeveIdStr = sleeveId.ToString();

			var pathList = new List<string>();

			// 背景テクスチャ
			pathList.Add( Toolbox.ResourcesManager.GetAssetTypePath( sleeveIdStr, ResourcesManager.AssetLoadPathType.SleeveTexture ) );

			// A premium sleeve appends its extra asset paths to the same list.
			if( Master.SleeveMgr.Get( sleeveId ).IsPremiumSleeve )
			{
				UIManager.GetInstance().getUIBase_CardManager().AddPremireSleevePath( ref pathList, Master.SleeveMgr.Get( sleeveId ) );
			}
			
			return pathList;
		}

		#endregion

		#region スリーブ選択ダイアログ

		/// <summary>
		/// スリーブ選択UIの初期化
		/// </summary>
		private void InitSleeveSelection()
		{
			// A new selection component is added as a child on each Initialize. It stays hidden
			// until a selection dialog uses it.
			this._sleeveSelection = this.gameObject.AddChild( this._sleeveSelectionPrefab.gameObject ).GetComponent<FilteringImageSelection>();
			this._sleeveSelection.gameObject.SetActive(false);
			var rm = Toolbox.ResourcesManager;

			var sleeveList = Master.SleeveMgr.GetAcquiredList();
			// Categories are ordered by Id so that the series appear in a fixed order.
			var categoryList = Master.SleeveCategoryIdDic.Values.OrderBy( ( category ) => category.Id ).ToList();

			// 初期化
			this._sleeveSelection.Initialize( sleeveList.Count, categoryList.Count );

			// シリーズ登録
			foreach( var category in categoryList )
			{
				this._sleeveSelection.AddSeries( category.Id, category.Name );
			}

			// アイテム登録
			foreach( var sleeve in sleeveList )
			{
				// The item key uses the unmapped sleeve_id, so the key selected later parses back
				// to the id stored in the config, while the images use the mapped id.
				var itemKey = sleeve.sleeve_id.ToString();

				// 変換が必要な場合ははデフォルトスリーブIDへ変更
				var lsleeveId = Toolbox.ResourcesManager.GetExistingSleeveId( sleeve.sleeve_id );

				var lSleeve = Master.SleeveMgr.Get( lsleeveId );

				var sleeveImagePathList = new List<string>();

				// テクスチャ
				sleeveImagePathList.Add( rm.GetAssetTypePath( lsleeveId.ToString() , ResourcesManager.AssetLoadPathType.SleeveTexture ) );

				if( lSleeve.IsPremiumSleeve )
				{
					UIManager.GetInstance().getUIBase_CardManager().AddPremireSleevePath( ref sleeveImagePathList, lSleeve );
				}

				// Each foreach iteration has its own sleeve variable, so the IsNew and UnsetNew
				// lambdas act on the sleeve of their own item.
				this._sleeveSelection.AddItem( 
					itemKey, 
					sleeve._categoryId,
					true, 
					sleeveImagePathList,
					null,
					false,
					sleeve.sleeve_name, 
					null, 
					() => { return sleeve.IsNew; },
					() => { Master.SleeveMgr.UnsetNew( sleeve.sleeve_id ); },
					false,
					sleeve.IsPremiumSleeve
					);
			}
		}

		/// <summary>
		/// スリーブ選択ダイアログ表示
		/// </summary>
		/// <param name="type"></param>
		private void OpenSleeveSelectionDialog( DataMgr.BattleType type )
		{
			// 現在登録されているスリーブIDから、選択中のアイテムを決定
			this._oldSleeveId = this.GetCurrentSleeveId( type );
			// The item for the current config id is preselected, so confirming without changing
			// the selection matches _oldSleeveId.
			this._sleeveSelection.SelectItemWithKey( this.GetCurrentSleeveId( type ).ToString() );

			UIManager.GetInstance().createInSceneCenterLoading(false, false, true);

			// スリーブ選択ダイアログ生成
			var dialog = DialogBase.CreateFilteringImageSelectionDialog(
				this._sleeveSelection,
				"Card_0146",
				DialogBase.Size.XL,
				false,
				true
			);
			// The selection dialog's panel depth is set to SLEEVE_SELECTION_DIALOG_DEPTH.
			dialog.SetPanelDepth( SLEEVE_SELECTION_DIALOG_DEPTH );
			dialog.onPushButton1 += () => {

				long lNewSleeveId;
				// A selected key that does not parse as a long ends the handler without loading or
				// sending anything.
				if( !long.TryParse( this._sleeveSelection.GetSelectedItemKey(), out lNewSleeveId ) )
				{
					return;
				}

				// 変更なし
				if( lNewSleeveId == this._oldSleeveId )
				{
					// Reselecting the id that was current when the dialog opened sends no request.
					return;
				}

				// Loading starts before the request so the texture can be ready by the response;
				// UpdateSleeveTexture waits for it either way.
				this.LoadSleeve( lNewSleeveId );

				// スリーブ変更
				this.SleeveConfigUpdate( type, lNewSleeveId, 
					( code ) => { this.OnSuccessChangeSleeve( code, type, lNewSleeveId ); } );

			};
		}
		
		/// <summary>
		/// スリーブ変更通信
		/// </summary>
		private void SleeveConfigUpdate( DataMgr.BattleType type, long id, System.Action<NetworkTask.ResultCode> callBack = null )
		{
			var arenaConfigUpdateTask = new ArenaConfigUpdateTask();
			// Only the changed kind's id is replaced. For example, changing Sealed to 5 while
			// TwoPick is 3 sends the current premium flag, 3 and 5.
			var twopickSleeveId = type == DataMgr.BattleType.ColosseumTwoPick ? id : Data.Load.data._challengeConfig.TwoPickSleeveId;
			var sealedSleeveId = type == DataMgr.BattleType.Sealed ? id : Data.Load.data._challengeConfig.SealedSleeveId;
			arenaConfigUpdateTask.SetParameter(
				Data.Load.data._challengeConfig.UseTwoPickPremiumCard,
				twopickSleeveId,
				sealedSleeveId);
			UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(arenaConfigUpdateTask, callBack, null, null, true, false, true, true));
		}
		
		/// <summary>
		/// スリーブ変更の通信成功ハンドラー
		/// </summary>
		private void OnSuccessChangeSleeve( NetworkTask.ResultCode code, DataMgr.BattleType type, long id )
		{
			// The config is updated only here, in the response handler, so GetCurrentSleeveId
			// returns the old id until the response arrives.
			this.SetCurrentSleeveId( type, id );

			// スリーブ表示更新
			this.StartCoroutine( this.UpdateSleeveTexture( type ) );
		}
		
		/// <summary>
		/// スリーブテクスチャを設定
		/// </summary>
		/// <param name="battleType"></param>
		private IEnumerator UpdateSleeveTexture( DataMgr.BattleType battleType )
		{
			// The id is read once at the start, and then the loop yields one frame at a time until
			// that id has been recorded as loaded.
			var sleeveId = this.GetCurrentSleeveId( battleType );

			while( !this._loadedSleeveIdList.Contains( sleeveId ) )
			{
				yield return null;
			}

			var textureList = this.GetCurrentSleeveTextureList( battleType );

			for( int i = 0; i < textureList.Length; i++ )
			{
				// The sleeve is applied to every texture in the array for that kind.
				UIManager.GetInstance().getUIBase_CardManager().SetSleeveTexture(textureList[ i ], sleeveId);
			}
		}

		#endregion

		#region シリアライズされたデータ

		/// <summary>
		/// 現在登録されているスリーブIDを取得
		/// </summary>
		/// <param name="battleType"></param>
		/// <returns></returns>
		private long GetCurrentSleeveId( DataMgr.BattleType battleType )
		{
			switch( battleType )
			{
				case DataMgr.BattleType.ColosseumTwoPick:
				{
					return Data.Load.data._challengeConfig.TwoPickSleeveId;
				}
				case DataMgr.BattleType.Sealed:
				{
					return Data.Load.data._challengeConfig.SealedSleeveId;
				}
			}
			// Any battle type other than the two arena kinds gives INVALID_SLEEVE_ID.
			return INVALID_SLEEVE_ID;
		}
		
		/// <summary>
		/// 現在登録されているスリーブIDを設定
		/// </summary>
		/// <param name="battleType"></param>
		/// <param name="sleeveId"></param>
		private void SetCurrentSleeveId( DataMgr.BattleType battleType, long sleeveId )
		{
			// Any other battle type falls through the switch and leaves the config unchanged.
			switch( battleType )
			{
				case DataMgr.BattleType.ColosseumTwoPick:
				{
					Data.Load.data._challengeConfig.TwoPickSleeveId = sleeveId;
					break;
				}
				case DataMgr.BattleType.Sealed:
				{
					Data.Load.data._challengeConfig.SealedSleeveId = sleeveId;
					break;
				}
			}
		}

		/// <summary>
		/// スリーブに使用するテクスチャリストを取得
		/// </summary>
		/// <param name="battleType"></param>
		/// <returns></returns>
		private UITexture[] GetCurrentSleeveTextureList( DataMgr.BattleType battleType )
		{
			switch( battleType )
			{
				case DataMgr.BattleType.ColosseumTwoPick:
				{
					return this._sleeveTextureListTwoPick;
				}
				case DataMgr.BattleType.Sealed:
				{
					return this._sleeveTextureListSealed;
				}
			}
			// Any other battle type gives null.
			return null;
		}

		#endregion
	}
}
