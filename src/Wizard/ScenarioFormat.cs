/*
 * Holds the fixed names, file prefixes and enum codes of the scenario system: the common setting
 * keys, the definition groups, the command ids and, for each command, the column order of its
 * parameters. Most enums end in MAX, one past their last regular value. Several pairs of enums
 * share values because one assigns its members from the other, and GetCharaSortingLayerName relies
 * on CHARA_LAYER and CHARA_SORTING_LAYER_NAME keeping the same order.
 */
namespace Wizard
{
	/// <summary>
	/// シナリオに登場する文字列の定数定義クラス。
	/// </summary>
	public class ScenarioFormat
	{
		/// <summary>
		/// Converts by numeric value, so the two enums must stay in the same order. For example, 後
		/// (2) gives Scenario_Chara_Back, レイヤー1 (3) gives Scenario_Chara_Layer1, and the aliases 手前
		/// and ショートカット give Scenario_Chara_Front and Scenario_Chara.
		/// </summary>
		public static string GetCharaSortingLayerName(CHARA_LAYER layer)
		{
			return ((CHARA_SORTING_LAYER_NAME)layer).ToString();
		}

		#region コンストラント
		/// <summary>
		/// シナリオ用パラメータ名接頭文字列
		/// </summary>
		public const string PARAM_PREFIX = "scenario_param_";

		/// <summary>
		/// パラメータ差分ファイル名の接頭文字列。
		/// </summary>
		public const string PARAM_DIFF_PREFIX = "scenario_param_diff_";

		/// <summary>
		/// パラメータ差分ファイルの拡張子。
		/// </summary>
		public const string PARAM_DIFF_EXTENSION = ".csv";

		/// <summary>
		/// 差分ファイル一覧ファイルの名前。
		/// </summary>
		public const string PARAM_DIFF_LIST_NAME = "scenario_param_diff_list";

		/// <summary>
		/// シナリオ用テキスト名接頭文字列
		/// </summary>
		public const string TEXT_PREFIX = "scenario_text_";

		/// <summary>
		/// 動画の字幕ファイル名
		/// </summary>
		public const string MOVIE_SUBTITLES_FILE_PREFIX = "movie_subtitles_";

		/// <summary>
		/// 汎用パラメータのマジックナンバー
		/// </summary>
		public const string MAGIC_NUMBER_COMMON = "SCENARIO_COMMON_DATA";
		/// <summary>
		/// 汎用パラメータのバージョン
		/// </summary>
		public const string VERSION_COMMON = "01_01";

		/// <summary>
		/// 揺れ背景パラメータのマジックナンバー
		/// </summary>
		public const string MAGIC_NUMBER_SWING_BG = "SCENARIO_SWING_BG_DATA";
		/// <summary>
		/// 揺れ背景パラメータのバージョン
		/// </summary>
		public const string VERSION_SWING_BG = "01_01";

		/// <summary>
		/// シナリオに個別で依存するパラメータのマジックナンバー
		/// </summary>
		public const string MAGIC_NUMBER_INDIVIDUAL = "SCENARIO_INDIVIDUAL_DATA";

		/// <summary>
		/// シナリオに個別で依存するパラメータのバージョン
		/// </summary>
		public const string VERSION_INDIVIDUAL = "01_04";

		#endregion

		#region 各種定数管理
		public const string NONE = "-";
		public const string BG_EFFECT_SCALE = "BG_EFFECT_SCALE"; //背景エフェクト系スケール
		public const string CHARA_STILL_SCALE = "CHARA_STILL_SCALE"; //キャラスチル系スケール

		#region シナリオ共通ステータス定義

		#region ヘッダ
		/// <summary>
		/// UNKNOWN shares the value 0 with ヘッダ, so the two can't be told apart by value; the keys
		/// run from 1 to 19 and MAX is 20.
		/// </summary>
		public enum COMMON_KEY
		{
			ヘッダ = 0,
			メッセージ_スピード,
			BGM_音量,
			環境音_音量,
			動画_音量,
			BGM_最初から再生_フェードイン時間,
			BGM_途中から再生_フェードイン時間,
			BGM_停止_フェードアウト時間,
			BGM_クロスフェード_フェードアウト時間,
			BGM_クロスフェード_フェードイン時間,
			環境音_再生_フェードイン時間,
			環境音_停止_フェードアウト時間,
			ボイス_停止_フェードアウト時間,
			SE_停止_フェードアウト時間,
			_3Dカメラ_視野,
			_3Dカメラ_ニアクリップ,
			_3Dカメラ_ファークリップ,
			キャラスチルのスケール値,    //キャラスチル系スケール
			キャラスチルの位置オフセットY, //キャラスチル系位置調整
			背景のスケール値,            //背景エフェクト系スケール
			MAX,
			UNKNOWN = ヘッダ,
		}
		#endregion

		#region 定義
		/// <summary>
		/// Definition groups are numbered 0 to 15 in this order; DEF_KEY and PARAM_TYPE take their
		/// values from this enum.
		/// </summary>
		public enum DEF_GROUP
		{
			ヘッダ,
			BGM定義,
			環境音定義,
			ボイスのキューシート定義,
			SEのキューシート定義,
			背景定義,
			キャラ定義,
			Prefab定義,
			背景エフェクト定義,
			キャラエフェクト定義,
			メッセージ定義,
			シナリオ定義,
			シナリオ定義区切り,
			エンディング定義,
			動画定義,
			_3Dオブジェクト定義,
			MAX,
		}

		/// <summary>The definition groups by the names the setup table uses.</summary>
		public enum DEF_KEY
		{
			HEADER = DEF_GROUP.ヘッダ,
			BGM_LOAD = DEF_GROUP.BGM定義,
			ENV_SOUND_LOAD = DEF_GROUP.環境音定義,
			VOICE_CUESHEET_LOAD = DEF_GROUP.ボイスのキューシート定義,
			SE_LOAD = DEF_GROUP.SEのキューシート定義,
			BG_LOAD = DEF_GROUP.背景定義,
			CHARA_LOAD = DEF_GROUP.キャラ定義,
			PREFAB_LOAD = DEF_GROUP.Prefab定義,
			/// <summary>
			/// The two unused names still hold 8 and 9, so MESSAGE_DEF stays equal to メッセージ定義 (10)
			/// and each later key keeps its group's value.
			/// </summary>
			UNUSED_0 = DEF_GROUP.背景エフェクト定義,
			UNUSED_1 = DEF_GROUP.キャラエフェクト定義,
			MESSAGE_DEF = DEF_GROUP.メッセージ定義,
			SCENARIO_DEF = DEF_GROUP.シナリオ定義,
			SCENARIO_DEF_END = DEF_GROUP.シナリオ定義区切り,
			ENDING_DEF = DEF_GROUP.エンディング定義,
			MOVIE_DEF = DEF_GROUP.動画定義,
			_3D_OBJECT_DEF = DEF_GROUP._3Dオブジェクト定義,
			MAX = DEF_GROUP.MAX,
		}

		/// <summary>The rows of a scenario's parameter file, coded as the definition groups.</summary>
		public enum PARAM_TYPE
		{
			/// <summary>
			/// Equal in value to DEF_KEY.VOICE_CUESHEET_LOAD (3).
			/// </summary>
			VOICE = DEF_GROUP.ボイスのキューシート定義,
		}
		#endregion

		#endregion

		#region 命令
		/// <summary>
		/// Command ids run from 0 in this order, so inserting or removing a member renumbers every
		/// later command.
		/// </summary>
		public enum SETTING_TYPE
		{
			BGM_音量,
			BGM_再生,
			BGM_停止,
			BGM_クロスフェード,
			環境音_音量,
			環境音_再生,
			環境音_停止,
			ボイス,
			SE_再生,
			SE_停止,
			背景,
			キャラ,
			Prefab,
			背景エフェクト,
			キャラエフェクト,
			メッセージ,
			遷移条件,
			フェードイン_黒,
			フェードアウト_黒,
			フェードイン_白,
			フェードアウト_白,
			/// <summary>
			/// The reserve members hold ids 21, 23 and 26 so that the commands after them keep
			/// their numbers; for example, 揺れ_背景 stays 27.
			/// </summary>
			reserve1, // 「レターボックスを閉じる」を入れると上手く動かない為空に(命令ID=21)
			エンディング_再生,
			reserve2,
			動画_音量,
			動画_再生,
			reserve3,
			揺れ_背景,
			_3Dカメラ,
			_3Dオブジェクト,
			テキストボックス_表示,
			UI切り替え,
			強制終了,
			タグ_登録,
			タグ_ジャンプ,
			選択肢,
			ナレーション,
			MAX,
		}

		/// <summary>The command ids by the names the command table uses.</summary>
		public enum COMMAND_TYPE
		{
			/// <summary>
			/// Each name takes its id from SETTING_TYPE; the reserve ids 21, 23 and 26 have no name
			/// here, and MAX is the same 37.
			/// </summary>
			BGM_VOLUME = SETTING_TYPE.BGM_音量,
			BGM_PLAY = SETTING_TYPE.BGM_再生,
			BGM_STOP = SETTING_TYPE.BGM_停止,
			BGM_CROSSFADE = SETTING_TYPE.BGM_クロスフェード,
			ENV_SOUND_VOLUME = SETTING_TYPE.環境音_音量,
			ENV_SOUND_PLAY = SETTING_TYPE.環境音_再生,
			ENV_SOUND_STOP = SETTING_TYPE.環境音_停止,
			VOICE = SETTING_TYPE.ボイス,
			SE_PLAY = SETTING_TYPE.SE_再生,
			SE_STOP = SETTING_TYPE.SE_停止,
			BG = SETTING_TYPE.背景,
			CHARA = SETTING_TYPE.キャラ,
			PREFAB = SETTING_TYPE.Prefab,
			UNKNOWN_1 = SETTING_TYPE.背景エフェクト,
			UNKNOWN_2 = SETTING_TYPE.キャラエフェクト,
			MESSAGE = SETTING_TYPE.メッセージ,
			TRANS_CONDITION = SETTING_TYPE.遷移条件,
			FADEIN_BLACK = SETTING_TYPE.フェードイン_黒,
			FADEOUT_BLACK = SETTING_TYPE.フェードアウト_黒,
			FADEIN_WHITE = SETTING_TYPE.フェードイン_白,
			FADEOUT_WHITE = SETTING_TYPE.フェードアウト_白,
			ENDING_PLAY = SETTING_TYPE.エンディング_再生,
			MOVIE_VOLUME = SETTING_TYPE.動画_音量,
			MOVIE_PLAY = SETTING_TYPE.動画_再生,
			BG_SWING = SETTING_TYPE.揺れ_背景,
			_3DCAMERA = SETTING_TYPE._3Dカメラ,
			_3DOBJECT = SETTING_TYPE._3Dオブジェクト,
			TEXTBOX_SHOW = SETTING_TYPE.テキストボックス_表示,
			UI_CHANGE = SETTING_TYPE.UI切り替え,
			FORCED_TERMINATION = SETTING_TYPE.強制終了,
			TAGREGISTER = SETTING_TYPE.タグ_登録,
			TAGJUMP = SETTING_TYPE.タグ_ジャンプ,
			CHOICES = SETTING_TYPE.選択肢,
			NARRATION = SETTING_TYPE.ナレーション,
			MAX = SETTING_TYPE.MAX,
		}
		#endregion

		#region Setting命令 各種Key

		#region SETTING_BGM_音量
		/// <summary>
		/// Each key enum gives the column order of one command's parameters, with MAX as the
		/// parameter count; here 音量 is column 0.
		/// </summary>
		public enum BGM_VOLUME_KEY
		{
			音量,
			実行遅延時間,
			実行遅延遷移時キャンセル,
			MAX,
		}
		#endregion

		#region SETTING_BGM_再生
		public enum BGM_PLAY_KEY
		{
			ID,
			開始位置,
			フェードイン時間,
			実行遅延時間,
			実行遅延遷移時キャンセル,
			MAX,
		}
		#endregion

		#region SETTING_BGM_停止
		/// <summary>
		/// This enum has no ID column, so フェードアウト時間 is 0 here but 1 in ENVSOUND_STOP_KEY and
		/// SE_STOP_KEY.
		/// </summary>
		public enum BGM_STOP_KEY
		{
			フェードアウト時間,
			実行遅延時間,
			実行遅延遷移時キャンセル,
			MAX,
		}
		#endregion

		#region SETTING_BGM_クロスフェード
		/// <summary>
		/// Cross-fade carries both fade times, so 実行遅延時間 is 4 and MAX is 6.
		/// </summary>
		public enum BGM_CROSSFADE_KEY
		{
			ID,
			開始位置,
			フェードアウト時間,
			フェードイン時間,
			実行遅延時間,
			実行遅延遷移時キャンセル,
			MAX,
		}
		#endregion

		#region SETTING_環境音_音量
		public enum ENVSOUND_VOLUME_KEY
		{
			音量,
			実行遅延時間,
			実行遅延遷移時キャンセル,
			MAX,
		}
		#endregion

		#region SETTING_環境音_再生
		public enum ENVSOUND_PLAY_KEY
		{
			ID,
			開始位置,
			フェードイン時間,
			実行遅延時間,
			実行遅延遷移時キャンセル,
			MAX,
		}
		#endregion

		#region SETTING_環境音_停止
		public enum ENVSOUND_STOP_KEY
		{
			ID,
			フェードアウト時間,
			実行遅延時間,
			実行遅延遷移時キャンセル,
			MAX,
		}
		#endregion

		#region SETTING_ボイス
		public enum VOICE_KEY
		{
			ID,
			実行遅延時間,
			実行遅延遷移時キャンセル,
			MAX,
		}
		#endregion

		#region SETTING_SE_再生
		public enum SE_PLAY_KEY
		{
			ID,
			開始位置,
			フェードイン時間,
			実行遅延時間,
			実行遅延遷移時キャンセル,
			MAX,
		}
		#endregion

		#region SETTING_SE_停止
		public enum SE_STOP_KEY
		{
			ID,
			フェードアウト時間,
			実行遅延時間,
			実行遅延遷移時キャンセル,
			MAX,
		}
		#endregion

		#region SETTING_背景
		/// <summary>
		/// R, G and B sit between ID and the delay columns, at 1 to 3.
		/// </summary>
		public enum BG_KEY
		{
			ID,
			R,
			G,
			B,
			実行遅延時間,
			実行遅延遷移時キャンセル,
			MAX,
		}
		#endregion

		#region SETTING_キャラ
		/// <summary>
		/// 位置Z and the three offsets come after 実行遅延時間 rather than next to 位置X and 位置Y, so 位置Z is
		/// 14 and 位置オフセットY is 17.
		/// </summary>
		public enum CHARA_KEY
		{
			ID,
			表示,
			有効期間,
			有効期間_時間,
			位置X,
			位置Y,
			前後関係,
			向き,
			スケール,
			表情,
			動き,
			ボイス終了後の表情,
			ボイス終了後の動き,
			実行遅延時間,
			位置Z,
			実行遅延遷移時キャンセル,
			位置オフセットX,
			位置オフセットY,
			位置オフセットZ,
			MAX,
		}
		#endregion

		#region SETTING_Prefab
		/// <summary>
		/// タイプ comes before ID, so ID is column 1 here but 0 in CHARA_KEY.
		/// </summary>
		public enum PREFAB_KEY
		{
			タイプ,
			ID,
			表示,
			有効期間,
			有効期間_時間,
			位置X,
			位置Y,
			向き,
			スケール,
			キャラ追従,
			/// <summary>
			/// reserve1 and reserve2 hold columns 10 and 11, which keeps 前後関係 at 12.
			/// </summary>
			reserve1,
			reserve2,
			前後関係,
			実行遅延時間,
			可視,
			位置Z,
			実行遅延遷移時キャンセル,
			位置オフセットX,
			位置オフセットY,
			位置オフセットZ,
			MAX,
		}

		/// <summary>
		/// 地形エフェクト is another name for 背景エフェクト; both are 0.
		/// </summary>
		public enum PREFAB_TYPE
		{
			背景エフェクト,
			キャラエフェクト,
			MAX,
			地形エフェクト = 背景エフェクト,
		}

		/// <summary>
		/// Values are pinned explicitly to 0, 1 and 2.
		/// </summary>
		public enum PREFAB_VALID_PERIOD
		{
			メッセージが終わるまで = 0,
			次に遷移するまで = 1,
			MAX = 2,
		}
		#endregion

		#region SETTING_背景エフェクト
		#endregion

		#region SETTING_キャラエフェクト
		#endregion

		#region SETTING_メッセージ
		/// <summary>
		/// The message command has no delay columns: ID, 内容 and スピード are 0 to 2.
		/// </summary>
		public enum MESSAGE_KEY
		{
			ID,
			内容,
			スピード,
			MAX,
		}
		#endregion

		#region SETTING_遷移条件
		public enum TRANS_CONDITION_KEY
		{
			条件,
			条件_時間,
			MAX,
		}
		#endregion

		#region SETTING_フェードイン_黒
		public enum FADEIN_KEY
		{
			時間,
			実行遅延時間,
			実行遅延遷移時キャンセル,
			MAX,
		}
		#endregion

		#region SETTING_フェードアウト_黒
		public enum FADEOUT_KEY
		{
			時間,
			実行遅延時間,
			実行遅延遷移時キャンセル,
			MAX,
		}
		#endregion

		#region SETTING_フェードイン_白
		#endregion

		#region SETTING_フェードアウト_白
		#endregion

		#region SETTING_エンディング_再生
		/// <summary>
		/// Only the delay pair, at columns 0 and 1, as in FORCED_TERMINATION_KEY.
		/// </summary>
		public enum ENDING_PLAY_KEY
		{
			実行遅延時間,
			実行遅延遷移時キャンセル,
			MAX,
		}
		#endregion

		#region SETTING_動画_音量
		public enum MOVIE_VOLUME_KEY
		{
			音量,
			実行遅延時間,
			実行遅延遷移時キャンセル,
			MAX,
		}
		#endregion

		#region SETTING_動画_再生
		public enum MOVIE_PLAY_KEY
		{
			ID,
			実行遅延時間,
			実行遅延遷移時キャンセル,
			MAX,
		}
		#endregion

		#region SETTING_揺れ_背景
		public enum SWING_BG_KEY
		{
			ID,
			実行遅延時間,
			実行遅延遷移時キャンセル,
			MAX,
		}
		#endregion

		#region SETTING_3Dカメラ
		/// <summary>
		/// スイッチ is column 0, the delay pair takes columns 10 and 11, and MAX is 12.
		/// </summary>
		public enum _3DCAMERA_KEY
		{
			スイッチ,
			位置X,
			位置Y,
			位置Z,
			X軸回転,
			Y軸回転,
			Z軸回転,
			視野,
			ニアクリップ,
			ファークリップ,
			実行遅延時間,
			実行遅延遷移時キャンセル,
			MAX,
		}
		#endregion

		#region SETTING_3Dオブジェクト
		/// <summary>
		/// 表示 and 可視 are separate columns, 1 and 2.
		/// </summary>
		public enum _3DOBJECT_KEY
		{
			ID,
			表示,
			可視,
			位置X,
			位置Y,
			位置Z,
			X軸回転,
			Y軸回転,
			Z軸回転,
			スケール,
			実行遅延時間,
			実行遅延遷移時キャンセル,
			MAX,
		}
		#endregion

		#region SETTING_テキストボックス_表示
		public enum TEXTBOX_SHOW_KEY
		{
			表示,
			実行遅延時間,
			実行遅延遷移時キャンセル,
			MAX,
		}
		#endregion

		#region SETTING_UI切り替え
		public enum CHANGEUI_KEY
		{
			タイプ,
			実行遅延時間,
			実行遅延遷移時キャンセル,
			MAX,
		}
		#endregion

		#region SETTING_強制終了
		public enum FORCED_TERMINATION_KEY
		{
			実行遅延時間,
			実行遅延遷移時キャンセル,
			MAX,
		}
		#endregion

		#region SETTING_タグ_登録
		/// <summary>
		/// The tag enums list one ID column each, so MAX is 1.
		/// </summary>
		public enum TagRegisterKey
		{
			ID,

			MAX
		}
		#endregion

		#region SETTING_タグ_ジャンプ
		public enum TagJumpKey
		{
			ID,

			MAX
		}
		#endregion

		#region SETTING_選択肢
		public enum ChoicesKey
		{
			/// <summary>
			/// テキスト is column 0 and タグ is column 1.
			/// </summary>
			テキスト,
			タグ,

			MAX
		}
		#endregion

		#region SETTING_ナレーション
		public enum NarrationKey
		{
			内容,
			ボイス,
			スピード,

			MAX
		}
		#endregion

		#endregion Setting命令 各種Key


		#region キャラ
		/// <summary>
		/// 前, 中間 and 後 are 0 to 2, and レイヤー1 to レイヤー50 are 3 to 52, matching the sorting layer
		/// names one to one; MAX is 53.
		/// </summary>
		public enum CHARA_LAYER
		{
			前,
			中間,
			後,
			レイヤー1,
			レイヤー2,
			レイヤー3,
			レイヤー4,
			レイヤー5,
			レイヤー6,
			レイヤー7,
			レイヤー8,
			レイヤー9,
			レイヤー10,
			レイヤー11,
			レイヤー12,
			レイヤー13,
			レイヤー14,
			レイヤー15,
			レイヤー16,
			レイヤー17,
			レイヤー18,
			レイヤー19,
			レイヤー20,
			レイヤー21,
			レイヤー22,
			レイヤー23,
			レイヤー24,
			レイヤー25,
			レイヤー26,
			レイヤー27,
			レイヤー28,
			レイヤー29,
			レイヤー30,
			レイヤー31,
			レイヤー32,
			レイヤー33,
			レイヤー34,
			レイヤー35,
			レイヤー36,
			レイヤー37,
			レイヤー38,
			レイヤー39,
			レイヤー40,
			レイヤー41,
			レイヤー42,
			レイヤー43,
			レイヤー44,
			レイヤー45,
			レイヤー46,
			レイヤー47,
			レイヤー48,
			レイヤー49,
			レイヤー50,
			MAX,
			// The speaking character in front, the others behind it.
			手前 = 前,
			/// <summary>
			/// Another name for 中間 (1), so it maps to Scenario_Chara.
			/// </summary>
			ショートカット = 中間,
		}
		// キャラ有効期間
		public enum CHARA_VALID_PERIOD
		{
			/// <summary>
			/// Same values as PREFAB_VALID_PERIOD, pinned explicitly.
			/// </summary>
			メッセージが終わるまで = 0,
			次に遷移するまで = 1,
			MAX = 2,
		}

		/// <summary>
		/// Each member's name is the text that GetCharaSortingLayerName returns; a value outside
		/// the enum would come back as its number.
		/// </summary>
		public enum CHARA_SORTING_LAYER_NAME
		{
			Scenario_Chara_Front,
			Scenario_Chara,
			Scenario_Chara_Back,
			Scenario_Chara_Layer1,
			Scenario_Chara_Layer2,
			Scenario_Chara_Layer3,
			Scenario_Chara_Layer4,
			Scenario_Chara_Layer5,
			Scenario_Chara_Layer6,
			Scenario_Chara_Layer7,
			Scenario_Chara_Layer8,
			Scenario_Chara_Layer9,
			Scenario_Chara_Layer10,
			Scenario_Chara_Layer11,
			Scenario_Chara_Layer12,
			Scenario_Chara_Layer13,
			Scenario_Chara_Layer14,
			Scenario_Chara_Layer15,
			Scenario_Chara_Layer16,
			Scenario_Chara_Layer17,
			Scenario_Chara_Layer18,
			Scenario_Chara_Layer19,
			Scenario_Chara_Layer20,
			Scenario_Chara_Layer21,
			Scenario_Chara_Layer22,
			Scenario_Chara_Layer23,
			Scenario_Chara_Layer24,
			Scenario_Chara_Layer25,
			Scenario_Chara_Layer26,
			Scenario_Chara_Layer27,
			Scenario_Chara_Layer28,
			Scenario_Chara_Layer29,
			Scenario_Chara_Layer30,
			Scenario_Chara_Layer31,
			Scenario_Chara_Layer32,
			Scenario_Chara_Layer33,
			Scenario_Chara_Layer34,
			Scenario_Chara_Layer35,
			Scenario_Chara_Layer36,
			Scenario_Chara_Layer37,
			Scenario_Chara_Layer38,
			Scenario_Chara_Layer39,
			Scenario_Chara_Layer40,
			Scenario_Chara_Layer41,
			Scenario_Chara_Layer42,
			Scenario_Chara_Layer43,
			Scenario_Chara_Layer44,
			Scenario_Chara_Layer45,
			Scenario_Chara_Layer46,
			Scenario_Chara_Layer47,
			Scenario_Chara_Layer48,
			Scenario_Chara_Layer49,
			Scenario_Chara_Layer50,
			MAX,
		}
		#endregion


		#region スイッチ
		/// <summary>
		/// ON is 0 here and in SHOW and VISIBILITY, so the default value of each of these enums is
		/// ON.
		/// </summary>
		public enum SWITCH
		{
			ON,
			OFF,
			MAX,
		}
		#endregion

		#region 表示
		public enum SHOW
		{
			ON,
			OFF,
			MAX,
		}
		#endregion

		#region 可視
		public enum VISIBILITY
		{
			ON,
			OFF,
			MAX,
		}
		#endregion

		#region 向き
		public enum DIR
		{
			/// <summary>
			/// 通常 is 0 and therefore the default.
			/// </summary>
			通常,
			左右反転,
			MAX,
		}
		#endregion

		#region 遷移条件
		public enum TRANS_CONDITION
		{
			/// <summary>
			/// メッセージ終了後にタップされたら is 0 and therefore the default.
			/// </summary>
			メッセージ終了後にタップされたら,
			動画再生が終了したら,
			MAX,
		};
		#endregion

		#region 名前表示位置
		public enum NAME_DISP_POS
		{
			左,
			中央,
			右,
			MAX,
		}
		#endregion

		#region UI表示タイプ
		public enum DISP_UI_TYPE
		{
			/// <summary>
			/// 通常 is 0 and therefore the default.
			/// </summary>
			通常,
			非表示,
			エンディング,
			動画,
			MAX,
		}
		#endregion

		#region 実行遅延遷移時キャンセル
		public enum DELAY_EXEC_CANCEL
		{
			/// <summary>
			/// YES is 0, so the default value of this enum is YES.
			/// </summary>
			YES,
			NO,
			MAX,
		}
		#endregion
	}
	#endregion
}
