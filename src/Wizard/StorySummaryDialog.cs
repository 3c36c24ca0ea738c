/*
 * Lays out a story summary dialog: it picks one of two summary labels, shows up to two setting
 * toggles that read and write player prefs, and fills one or two table rows with class icons.
 * SetSummary runs it all, setting up first the toggles, then the class list, then the label and
 * its position. The layout depends on whether any toggle is shown and whether a class list was
 * passed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	public class StorySummaryDialog : MonoBehaviour
	{
		[SerializeField] UILabel _summaryLabel;
		[SerializeField] UILabel _summaryLabelBattleSkip;
		[SerializeField] GameObject _toggleParent;
		[SerializeField] UIToggle _toggleSingle;
		[SerializeField] UILabel _labelToggleSingle;
		[SerializeField] UIToggle _toggleBattleSkip;
		[SerializeField] UIToggle _toggleMovieSubtitles;

		[SerializeField] GameObject _classIconNameParent;
		[SerializeField] UITable _classIconNameTable_1;
		[SerializeField] UITable _classIconNameTable_2;
		[SerializeField] ClassIconName _classIconNameOriginal;

		/// <summary>
		/// Label and class-list offsets for four layouts: toggles shown or not, crossed with a
		/// class list passed or not.
		/// </summary>
		readonly Vector3 SUMMARY_LABEL_POS                  = Vector3.zero;
		readonly Vector3 SUMMARY_LABEL_POS_BATTLESKIP       = new Vector3( 0.0f, 52.0f, 0.0f );
		readonly Vector3 SUMMARY_LABEL_POS_CLASSLIST        = new Vector3( 0.0f, 62.0f, 0.0f );
		readonly Vector3 SUMMARY_LABEL_POS_BATTLESKIP_CLASSLIST    = new Vector3( 0.0f, 96.0f, 0.0f );
		readonly Vector3 CLASS_PARENT_POS                   = new Vector3( 0.0f, -70.0f, 0.0f );
		readonly Vector3 CLASS_PARENT_POS_BATTLESKIP        = Vector3.zero;


		void Start()
		{
			// Hides the template icon that SetAbleDeckClassList clones for each class.
			_classIconNameOriginal.gameObject.SetActive( false );
		}


		public void SetSummary(
			string summary,
			bool isBattleSkipToggle,
			bool isMovieSubtitles,
			List<int> availableDeckClassList = null )
		{
			SetToggleButtons( isBattleSkipToggle, isMovieSubtitles );

			// クラスリストの表示非表示、親オブジェクト位置変更
			if( availableDeckClassList != null ){
				_classIconNameParent.gameObject.SetActive( true );
				SetAbleDeckClassList( availableDeckClassList );
			}
			else {
				// With no class list the icon parent is hidden and its position is left unchanged.
				_classIconNameParent.gameObject.SetActive( false );
			}

			// When a toggle row is shown, the alternate label sits higher (y 52, or 96 with a
			// class list, which also moves the icons to y 0); otherwise the plain label sits at
			// the origin, or at y 62 with the icons at -70.
			if( isBattleSkipToggle || isMovieSubtitles ){
				_summaryLabelBattleSkip.gameObject.SetActive( true );
				_summaryLabel.gameObject.SetActive( false );
				_summaryLabelBattleSkip.SetWrapText( summary );

				// バトルスキップチェックと合わせての表示位置
				if( availableDeckClassList != null ){
					_summaryLabelBattleSkip.transform.localPosition = SUMMARY_LABEL_POS_BATTLESKIP_CLASSLIST;
					_classIconNameParent.transform.localPosition = CLASS_PARENT_POS_BATTLESKIP;
				}
				else {
					_summaryLabelBattleSkip.transform.localPosition = SUMMARY_LABEL_POS_BATTLESKIP;
				}
			}
			else{
				_summaryLabelBattleSkip.gameObject.SetActive( false );
				_summaryLabel.gameObject.SetActive( true );
				_summaryLabel.SetWrapText( summary );
		
				// クラスリストありの表示位置
				if( availableDeckClassList != null ){
					_summaryLabel.transform.localPosition = SUMMARY_LABEL_POS_CLASSLIST;
					_classIconNameParent.transform.localPosition = CLASS_PARENT_POS;
				}
				else {
					_summaryLabel.transform.localPosition = SUMMARY_LABEL_POS;
				}
			}
		}


		void SetToggleButtons( bool isBattleSkip, bool isMovieSubtitles )
		{
			// 例外
			if( !isBattleSkip && !isMovieSubtitles ){
				_toggleParent.SetActive( false );
				return;
			}

			_toggleParent.SetActive( true );
			// All three toggles are hidden first, so only the ones set up below end up active.
			_toggleSingle.gameObject.SetActive( false );
			_toggleBattleSkip.gameObject.SetActive( false );
			_toggleMovieSubtitles.gameObject.SetActive( false );

			// Both settings together use their dedicated toggles; a single setting reuses the
			// shared toggle and relabels it.
			if( isBattleSkip && isMovieSubtitles ){
				SetBattleSkipToggle( _toggleBattleSkip );
				SetMovieSubtitlesToggle( _toggleMovieSubtitles );
			}
			else if( isBattleSkip ){
				SetBattleSkipToggle( _toggleSingle );
				_labelToggleSingle.text = Data.SystemText.Get( "Story_0035" );
			}
			else if( isMovieSubtitles ){
				SetMovieSubtitlesToggle( _toggleSingle );
				_labelToggleSingle.text = Data.SystemText.Get( "OtherConfig_0064" );
			}
		}
		

		void SetBattleSkipToggle( UIToggle toggle )
		{
			toggle.gameObject.SetActive( true );
			toggle.value = PlayerPrefsWrapper.GetBool( PlayerPrefsWrapper.IS_SKIP_CLEARED_STORY_BATTLE );

			// The flag is captured separately by each call, so the first onChange after setup
			// saves the value silently and later changes also play the toggle sound for the new
			// value.
			bool isFirst = true;	// バトルスキップトグルの初期値設定時に、SE再生を回避用
			// EventDelegate.Add appends, so each call adds one more handler to the toggle it is
			// given.
			EventDelegate.Add( toggle.onChange, () =>
			{
				if( !isFirst ){
					GameMgr.GetIns().GetSoundMgr().PlayToggleSe( toggle.value );
				}
				isFirst = false;
				PlayerPrefsWrapper.SetBool( PlayerPrefsWrapper.IS_SKIP_CLEARED_STORY_BATTLE, toggle.value );
			});
		}


		void SetMovieSubtitlesToggle( UIToggle toggle )
		{
			toggle.gameObject.SetActive( true );
			toggle.value = PlayerPrefsWrapper.GetBool( PlayerPrefsWrapper.MOVIE_SUBTITLES );

			bool isFirst = true;	// 字幕トグルの初期値設定時に、SE再生を回避用
			EventDelegate.Add( toggle.onChange, () =>
				{
					if( !isFirst ){
						GameMgr.GetIns().GetSoundMgr().PlayToggleSe( toggle.value );
					}
					isFirst = false;
					PlayerPrefsWrapper.SetBool( PlayerPrefsWrapper.MOVIE_SUBTITLES, toggle.value );
				});
		}


		void SetAbleDeckClassList( List<int> classIds )
		{
			_classIconNameTable_1.gameObject.SetActive( true );
			// クラス数が1列目の列数を超える場合、2列目を表示
			if( classIds.Count > _classIconNameTable_1.columns ){
				_classIconNameTable_2.gameObject.SetActive( true );
			}
			else {
				_classIconNameTable_2.gameObject.SetActive( false );
			}

			for( int i = 0; i < classIds.Count; i++ ) {
				ClassIconName classIconName = null;
				if( i < _classIconNameTable_1.columns ){
					classIconName = NGUITools.AddChild( _classIconNameTable_1.gameObject, _classIconNameOriginal.gameObject ).
						GetComponent<ClassIconName>();
				}
				else {
					classIconName = NGUITools.AddChild( _classIconNameTable_2.gameObject, _classIconNameOriginal.gameObject ).
						GetComponent<ClassIconName>();
				}
				// Each clone gets its class id in list order.
				classIconName.SetClass( classIds[ i ] );
			}
		}
	}
}
