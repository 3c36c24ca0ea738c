/*
 * Shows a paged tutorial overlay for one tips type and records in player prefs that it was seen.
 * CreateTips makes the panel transparent, blocks the back key and loads the tips CSV
 * asynchronously. _CsvLoadEnd then keeps only the rows whose first column matches the type, one
 * row per page, and loads the images and prefabs those rows name. _ResourceLoadEnd enables the
 * fade and shows page 0. Clicks advance the pages until the last one; then the overlay fades out,
 * saves its seen bit, calls the finish callback and destroys itself, and OnDestroy releases the
 * loaded assets and restores the back key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Wizard
{
    /////////////////////////////////////////////////////////////
    // FirstTips
    public class FirstTips : MonoBehaviour
    {
		//================================================
		// enum
		//================================================
		/// <summary> CSVパラメータ順 </summary>
		protected enum Csv
		{
			/// <summary>
			/// Column indexes into each CSV row; the order must match the file's columns, because
			/// rows are read as plain string arrays.
			/// </summary>
			TipsType,
			TextId,
			Mask,
			PrefabName,
			ImageName,
		}

		//================================================
		// const
		//================================================
		public const float TWEEN_ALPHA_TIME = 0.5f;
		const string	TIPS_CSV_NAME = "firsttips";


		//================================================
		// enum
		//================================================
		/// <summary>
		/// FirstTipsの種類
		/// </summary>
		public enum TipsType
		{
			/// <summary>
			/// Values below Max double as bit positions in the seen-flags integer saved in player
			/// prefs, so Deck uses bit 0 and Quest, at 25, uses bit 25; inserting a value shifts
			/// every later bit and changes which tips existing saves mark as seen.
			/// </summary>
			Deck = 0,			//「デッキ」
			CardCreate,			//「カード作成」
			TwoPick,			//「魔法使い結成」
			SoroPlay,			//「ソロプレイ」
			Battle,				//「戦闘」
			Card,				//「カード」
			VideoSharing,		//「バトルリプレイ」
			VideoRecordingIosJpn,//「バトルリプレイ」(iOS日本語)
			VideoRecordingIosEng,//「バトルリプレイ」(iOS英語)
			VideoRecordingAndroidEng,//「バトルリプレイ」(Android英語)
			ShopCardPack,		//「カードパック」
			CardDestruct,		//「カード分解」
			Convention,			//「大会」
			BattleBeforeFormatUser,//「戦闘」フォーマット非対応かつ初心者以外
			DeckBeforeFormatUser,	//「デッキ」フォーマット非対応かつ初心者以外
			DeckAfterFormatUser,	//「デッキ」フォーマット対応かつ初心者以外

			Colosseum,			//「勢力戦」
			ColosseumInfo,		//「勢力戦案内」

			ArenaNewMode,		//「アリーナ新モード」

			Sealed,				//「封印戦」

			GuildNotJoining,	//「ギルド（非加入）」
			GuildJoining,		//「ギルド（加入済）」

			SoroPlayOnlydAssist,//「ソロプレイ」仰天付与のみ

			SpotCardExchange,	//「スポットカード交換所」
			GachaPointExchange,	//「ガチャポイント交換所」
			Quest,				//「クエスト」加入済

			Max,
			/// <summary>
			/// Values above Max are never stored as bits: IsAllwaysDispaly treats them as tips
			/// shown on every open.
			/// </summary>
			MyPage = 1001,
			BattlePathSeason = 1002, //バトルパススポットキャンペーン
			/// <summary>The battle pass's tips, shown as a new season of it opens.</summary>
			BATTLE_PASS = BattlePathSeason,
		}


		//================================================
		// attribute
		//================================================
		List<string>	m_AssetFileList		= new List<string>();
		/// <summary>
		/// Image and prefab names from the CSV are resolved under this load path type, both when
		/// they are queued for loading and when _PageSet fetches them.
		/// </summary>
		Cute.ResourcesManager.AssetLoadPathType	m_AssetType = Cute.ResourcesManager.AssetLoadPathType.FirstTips;

		/// <summary>
		/// When false, OnDestroy leaves the back key disabled instead of re-enabling it.
		/// </summary>
		public bool IsEnableBackKeyChange {
			get { return _isEnableBackKeyChange; }
			set { _isEnableBackKeyChange = value; }
		}
		[SerializeField] UITexture		m_ImageTex;
		[SerializeField] UILabel		m_WindowLabel;
		[SerializeField] GameObject		m_NextTextMarkObject;
		[SerializeField] GameObject		m_MaskObject;
		[SerializeField] TweenAlpha		m_TweenAlpha;

		[SerializeField] UIPanel		_panel;

		ArrayList		m_Csv;
		/// <summary>
		/// Rows of the CSV for the current tips type only, in file order, one row per page.
		/// </summary>
		List<string[]>	m_TipsData;
		TipsType		m_TipsType;
		int				m_PageNo;
		int				m_PageMaxNo;
		GameObject		m_TipsPrefab;
		/// <summary>
		/// Set once the closing fade starts, so further clicks do nothing while the overlay is torn
		/// down.
		/// </summary>
		bool			m_DestoryFlg;
		bool			_isResourceLoadFinish = false;
		private bool _isEnableBackKeyChange = true;
		System.Action _onFinish;


		//================================================
		// method
		//================================================
		/////////////////////////////////////////////////////
		public void CreateTips(TipsType in_TipsType, Action onFinish )
		{
			_onFinish = onFinish;

			// The panel starts fully transparent and the fade tween stays disabled until
			// _ResourceLoadEnd, after every page asset has loaded.
			_panel.alpha = 0f;

			// キー操作をisBackKeyEnableのフラグに依存する
			GameMgr.GetIns().GetInputMgr().isBackKeyEnable = false;

			m_TweenAlpha.enabled = false;

			// リストを初期化
			m_AssetFileList.Clear();
			
			m_TipsType		= in_TipsType;

			// アセットリスト組み立て
			List<string> pathList = new List<string>();
			string path = Cute.Toolbox.ResourcesManager.GetAssetTypePath( TIPS_CSV_NAME , Cute.ResourcesManager.AssetLoadPathType.Master );
			pathList.Add( path );
			// The CSV path is tracked in m_AssetFileList as well, so OnDestroy releases it
			// together with the images and prefabs.
			m_AssetFileList.Add( path );

			// 読込み
			UIManager.GetInstance().StartCoroutine( Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync( pathList , _CsvLoadEnd ));
		}


		/////////////////////////////////////////////////////
		//// Tips書き換え
		protected void _CsvLoadEnd()
		{
			// CSVアクセス
			string path = Cute.Toolbox.ResourcesManager.GetAssetTypePath( "etc/firsttips" , Cute.ResourcesManager.AssetLoadPathType.Master , true );
			TextAsset textAsset = Cute.Toolbox.ResourcesManager.LoadObject<TextAsset>( path , true );
			m_Csv = Cute.Utility.ConvertCSV(textAsset.text, true);

			m_TipsData = new List<string[]>();
			// Each row's first cell is parsed as an int and compared with the enum value; a first
			// cell that is not a number makes int.Parse throw.
			foreach( ArrayList tmpTexts in m_Csv )
			{
				string[] tmpTexts2 = (string[])tmpTexts.ToArray(typeof(string));
				if( int.Parse( tmpTexts2[(int)Csv.TipsType] ) == (int)m_TipsType )
				{
					m_TipsData.Add( tmpTexts2 );
				}
			}

			// The page count equals the number of matching rows; for example, three rows for
			// Battle give pages 0 to 2.
			m_PageMaxNo = m_TipsData.Count;

			// アセットリスト組み立て
			List<string> pathList = new List<string>();
			foreach( string[] tmpTexts2 in m_TipsData )
			{
				if( tmpTexts2[(int)Csv.ImageName] != "" )
				{
					path = Cute.Toolbox.ResourcesManager.GetAssetTypePath( tmpTexts2[(int)Csv.ImageName] , m_AssetType );
					// Several pages may share an image or prefab; the Contains check queues each
					// path only once.
					if( pathList.Contains( path ) == false  )
					{
						pathList.Add( path );
						m_AssetFileList.Add( path );
					}
				}

				if( tmpTexts2[(int)Csv.PrefabName] != "" )
				{
					path = Cute.Toolbox.ResourcesManager.GetAssetTypePath( tmpTexts2[(int)Csv.PrefabName] , m_AssetType );
					if( pathList.Contains( path ) == false  )
					{
						pathList.Add( path );
						m_AssetFileList.Add( path );
					}
				}
			}

			// Second loading stage: only when these assets are in does _ResourceLoadEnd make the
			// pages clickable.
			UIManager.GetInstance().StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync( pathList , this._ResourceLoadEnd ));
		}


		/////////////////////////////////////////////////////
		protected void _ResourceLoadEnd()
		{
			// Until this is set, TipsClickCallBack ignores input, because m_TipsData and the
			// assets are not ready.
			_isResourceLoadFinish = true;

			m_TweenAlpha.enabled = true;

			_PageSet( 0 );
		}


		/////////////////////////////////////////////////////
		// クリック始めたら
		public void TipsClickCallBack()
		{
			if(_isResourceLoadFinish == false)
			{
				return;
			}

			if( m_DestoryFlg == false )
			{
				// With three pages, the first two clicks move to pages 1 and 2 with a text sound;
				// the third click makes m_PageNo equal 3, plays the cancel sound, reverses the
				// fade and starts the teardown.
				m_PageNo++;
				if( m_PageMaxNo > m_PageNo )
				{
					GameMgr.GetIns().GetSoundMgr().PlaySe(global::Se.TYPE.SYS_FEED_TEXT);
					_PageSet( m_PageNo );
				}
				else if( m_PageNo == m_PageMaxNo )
				{
					GameMgr.GetIns().GetSoundMgr().PlaySe(global::Se.TYPE.SYS_BTN_CANCEL);
					m_TweenAlpha.PlayReverse();
					m_DestoryFlg = true;
					StartCoroutine( Destroy() );
				}
			}
		}


		/////////////////////////////////////////////////////
		protected void _PageSet( int in_PageNo )
		{
			m_PageNo = in_PageNo;

			// ウィンドウテキスト
			var sysText = Data.SystemText;
			// The TextId cell holds a system text key, which is looked up here rather than shown
			// directly.
			m_WindowLabel.SetWrapText( sysText.Get( m_TipsData[m_PageNo][(int)Csv.TextId] ) );

			// マーク
			if( m_PageMaxNo != 1 )
			{
				// When the tips have more than one page, the next mark shows on every page, the
				// last one included.
				m_NextTextMarkObject.SetActive( true );
			}
			else
			{
				m_NextTextMarkObject.SetActive( false );
			}

			// マスク
			if( "1" == m_TipsData[m_PageNo][(int)Csv.Mask] )
			{
				// A Mask value of "1" turns the mask on; any other value, empty included, turns it
				// off.
				m_MaskObject.SetActive( true );
			}
			else
			{
				m_MaskObject.SetActive( false );
			}

			// 画像
			string path;
			// A page with an empty image name keeps whatever texture an earlier page set.
			if( m_TipsData[m_PageNo][(int)Csv.ImageName] != "" )
			{
				path = Cute.Toolbox.ResourcesManager.GetAssetTypePath( m_TipsData[m_PageNo][(int)Csv.ImageName] , m_AssetType , true );
				Texture		texObj		= Cute.Toolbox.ResourcesManager.LoadObject<Texture>( path , true );

				m_ImageTex.mainTexture = texObj;
			}

			// プレハブ
			string prefabName = m_TipsData[m_PageNo][(int)Csv.PrefabName];
			if( m_TipsData[m_PageNo][(int)Csv.PrefabName] != "" )
			{
				path = Cute.Toolbox.ResourcesManager.GetAssetTypePath( prefabName , m_AssetType , true );
				m_TipsPrefab = Cute.Toolbox.ResourcesManager.LoadObject<GameObject>( path , true );
				// The field now holds the instance instead of the loaded asset, parented under the
				// image texture at zero offset and unit scale.
				m_TipsPrefab = UnityEngine.Object.Instantiate( m_TipsPrefab );
				m_TipsPrefab.transform.parent		= m_ImageTex.gameObject.transform;
				m_TipsPrefab.transform.localPosition	= Vector3.zero;
				m_TipsPrefab.transform.localScale	= Vector3.one;
			}
			else
			{
				// A page without a prefab removes the instance that an earlier page created.
				if( m_TipsPrefab != null )
				{
					Destroy( m_TipsPrefab );
					m_TipsPrefab = null;
				}
			}
		}
		
		////////////////////////////////////////////////
		//// 常に表示するべきHelpか
		private static bool IsAllwaysDispaly( TipsType in_TipsType )
		{
			// Only MyPage and BattlePathSeason exceed Max, so they always count as unseen and
			// never write a bit; Max itself is not above Max.
			if( in_TipsType > TipsType.Max )
			{
				return true;
			}
			return false;
		}
		
		//////////////////////////////////////////////////////
		// FirstTips
		public static bool IsFirstTipsOpen( TipsType in_TipsType )
		{
			if( IsAllwaysDispaly( in_TipsType ) )
			{
				return true;
			}
			// ColosseumInfo opens every time, even though closing it still saves its bit.
			if( in_TipsType == TipsType.ColosseumInfo )
			{
				return true;
			}

			// The stored string is parsed as the bit set; for Battle (4) the mask is 1 << 4 = 16,
			// so a saved value of 16 means already seen and the tips stay closed.
			if( (int.Parse( PlayerPrefsWrapper.GetValue( PlayerPrefsWrapper.FIRST_TIPS ) ) & ( 1 << (int)in_TipsType ) ) == 0 )
			{
				return true;
			}

			return false;
		}

		////////////////////////////////////////////////
		// 非表示にしていく
		private IEnumerator Destroy()
		{
			// アニメーションが終わってから削除
			float 	time = 0.0f;
			// Waits by summed frame time for the same 0.5 seconds the fade uses, then saves and
			// calls back.
			while ( time < TWEEN_ALPHA_TIME )
			{
				time += Time.deltaTime;
				yield return null;
			}

			// The seen bit is written only after the wait, so if the object is destroyed before
			// the coroutine gets here, the tips still count as unseen.
			SaveFinishFirstTips( m_TipsType );
			Cute.EventExtension.Call( _onFinish );

			Destroy( gameObject );
		}

		/////////////////////////////////////////////////
		// 解説フラグクリア
		public static void ClearTipsFlag()
		{
			// Writing 0 clears every seen bit, so each tips type opens again.
			PlayerPrefsWrapper.SetValue( PlayerPrefsWrapper.FIRST_TIPS , 0.ToString() );
		}

		/////////////////////////////////////////////////
		// いまみたTipsを保存
		public static void SaveFinishFirstTips( TipsType tips )
		{
			// 常に見る必要があるときはのぞく
			if( IsAllwaysDispaly( tips ) )
			{
				return;
			}

			int value = int.Parse( PlayerPrefsWrapper.GetValue( PlayerPrefsWrapper.FIRST_TIPS ) );
			// OR keeps the bits already set; saving Battle onto 0 stores 16, and saving Deck after
			// that stores 17.
			value |= ( 1 << (int)tips );
			PlayerPrefsWrapper.SetValue( PlayerPrefsWrapper.FIRST_TIPS , value.ToString() );
		}

		/////////////////////////////////////////////////////
		//// 続いてはいるイベント前処理
		protected void OnDestroy()
		{
			// Every path queued in either loading stage is released here in one group.
			if( m_AssetFileList.Count != 0 )
			{
				Cute.Toolbox.ResourcesManager.RemoveAssetGroup( m_AssetFileList );
			}

			// キー操作をisBackKeyEnableのフラグに依存する
			if (IsEnableBackKeyChange)
			{
				GameMgr.GetIns().GetInputMgr().isBackKeyEnable = true;
			}
		}
	}
}
