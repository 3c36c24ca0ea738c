/*
 * Central sound front end for the game. It holds one Se, one Bgm and one Voice channel object and
 * forwards volume, mute, play and stop calls to them, and it keeps the movie volume itself so that
 * muting can be undone. AssignSe and CreateBGMList map enum types to cue names, and SetCueInfo
 * registers the preinstalled cue sheet with Cute.Toolbox.AudioManager. Cue sheets are loaded and
 * released through the private Load and Unload pair, which build asset paths from a LoadType and
 * skip the preinstalled sheet. Focus handling runs through SetBgmOnOff. When the application is
 * unfocused and background play is off, BGM is paused and every channel is muted. The BGM play
 * methods call CheckFocus afterwards, so newly started music obeys that rule.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Cute.Toolbox;
using Wizard;

/// <summary>
/// Plain class, not a MonoBehaviour, so any per-frame or delayed work is started through
/// Cute.Toolbox.AudioManager or ResourcesManager rather than by this object.
/// </summary>
public class SoundMgr
{

    /// <summary>初期インストールされる音声データのファイル名</summary>
    public static readonly string PREINSTALL_CUESHEET = "preinstall";
    /// <summary>初期インストールされるACB音声データのファイルパス</summary>
    private string PREINSTALL_ACB = PREINSTALL_CUESHEET + ".acb";
    /// <summary>初期インストールされるAWB音声データのファイルパス</summary>
    private string PREINSTALL_AWB = PREINSTALL_CUESHEET + ".awb";

    /// <summary>
    /// SE channel; filled by AssignSe and used by every SE method and, through PlaySeByStr, by
    /// environment sounds.
    /// </summary>
    private Se m_Se;
    /// <summary>
    /// Voice channel for character, scenario and temporary voices.
    /// </summary>
    private Voice m_Voice;
    /// <summary>
    /// BGM channel; its type-to-cue table is filled by CreateBGMList.
    /// </summary>
    private Bgm m_Bgm;
    /// <summary>デフォルトのフェードアウト秒数</summary>
    private const float BGM_DEFAULT_FADEOUT_TIME = 2f;
    /// <summary>
    /// Delay in seconds before Stop_Play_BGM runs its callback when the requested BGM is already
    /// playing.
    /// </summary>
    private const float BGM_SAME_WAIT_TIME = 1f;
    /// <summary>
    /// Last volume requested by SetMovieVolume, kept even while muted so MovieMute(false) can
    /// restore it.
    /// </summary>
    private float m_movieVolume; // ムービー音量
    /// <summary>
    /// Movie mute state; while true, SetMovieVolume only stores the value and does not push it to
    /// MovieManager.
    /// </summary>
    private bool m_isMovieMute; //ムービー音量Mute用

    /// <summary>
    /// Chooses the folder prefix and file extensions in GetLoadTargetFiles. For example, Bgm turns
    /// "bgm_mpg_main" into "b/bgm_mpg_main.acb" plus "b/bgm_mpg_main.awb", while Se gives only
    /// "s/&lt;name&gt;.acb".
    /// </summary>
    private enum LoadType
    {
        Se,
        Bgm,
        Voice,
        TemporaryVoice,
        EnvSound,
    }

    /// <summary>Constructor</summary>
    public SoundMgr()
    {

        // The three channel objects are created before anything else, because the later calls in
        // this constructor (through OnFocus and AllMute) use them.
        m_Se = new Se();
        m_Bgm = new Bgm();
        m_Voice = new Voice();
        // Runs while m_isMovieMute is still false, so 1 is both stored and sent to MovieManager;
        // the next line can then drop it to 0 or keep it.
        SetMovieVolume(1f);
        // Starts the movie channel muted or unmuted according to the saved SOUND_MUTE preference.
        MovieMute(PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SOUND_MUTE));
        // If the manager is created while the application is unfocused, the background rule is
        // applied immediately instead of waiting for the next focus event.
        if (!UIManager.GetInstance().ApplicationHasFocus)
        {
            OnFocus(false);
        }
    }

    /// <summary>
    /// 初期インストールされてる音声データの情報をセットする。
    /// 基本的には一度しか呼ばないので初期化に使われるようなfinal的な関数
    /// </summary>
    public void SetCueInfo()
    {
        // Registers the preinstall ACB and AWB under the preinstall cue sheet name with an empty
        // third argument, where PlayEnvSound passes "s/". A false result aborts start-up with an
        // exception rather than continuing without the sheet.
        if (!Cute.Toolbox.AudioManager.AddCueSheet(PREINSTALL_CUESHEET, PREINSTALL_ACB, "", PREINSTALL_AWB))
        {
            throw new System.Exception("CRI initialization failed. Make sure your cuesheet and .acb files are existed in an application folder installed.");
        }
    }

    /// <summary>SE登録</summary>
    public void AssignSe()
    {
        //ブレイクカード時
        m_Se.Load(Se.TYPE.BREAKCARD, "se_breakcard");
        // カードリスト縦スクロール
        m_Se.Load(Se.TYPE.SYS_CARD_SCROLL, "se_sys_card_scroll");
        // 共通ボタン押下
        m_Se.Load(Se.TYPE.SYS_COMMON_BUTTON, "se_sys_button");//ボタン
        // Cancel uses se_sys_cancel, the same cue that SYS_BTN_CANCEL_TRANS and
        // SYS_BTN_BACK_BATTLE_FIELD use further down.
        m_Se.Load(Se.TYPE.SYS_COMMON_CANCEL, "se_sys_cancel");//キャンセル

        // SYS_COMMON_DECIDE and SYS_TITLE_START on the next line share se_sys_title_start, so
        // replacing that cue changes both.
        m_Se.Load(Se.TYPE.SYS_COMMON_DECIDE, "se_sys_title_start");

        // Same cue as SYS_COMMON_DECIDE above.
        m_Se.Load(Se.TYPE.SYS_TITLE_START, "se_sys_title_start");
        // 共通ボタン押下(決定)
        m_Se.Load(Se.TYPE.SYS_BTN_DECIDE, "se_sys_button");
        // 共通ボタン押下(決定/画面遷移ボタン)
        m_Se.Load(Se.TYPE.SYS_BTN_DECIDE_TRANS, "se_sys_button_large");
        // 共通ボタン押下(戻る)
        m_Se.Load(Se.TYPE.SYS_BTN_CANCEL, "se_sys_cancel_window_1");
        // 共通ボタン押下(戻る/画面遷移ボタン)
        m_Se.Load(Se.TYPE.SYS_BTN_CANCEL_TRANS, "se_sys_cancel");
        // メニュー開閉
        m_Se.Load(Se.TYPE.SYS_SWITCH_MENU, "se_sys_switch_menu");
        // カード開閉
        m_Se.Load(Se.TYPE.SYS_MENU_CARD, "se_sys_button_menu_card");
        // Shares the "card open/close" heading with SYS_MENU_CARD but uses its own cue.
        m_Se.Load(Se.TYPE.SYS_SWITCH_MENU_CARD, "se_sys_switch_menu_card");
        // スイッチボタン(オン)
        m_Se.Load(Se.TYPE.SYS_TOGGLE_ON, "se_sys_button_toggle_on");
        // スイッチボタン(オフ)
        m_Se.Load(Se.TYPE.SYS_TOGGLE_OFF, "se_sys_button_toggle_off");
        // 絞り込みとポップアップのチェック (オン・オフ)
        m_Se.Load(Se.TYPE.INSTRUCTION_ASSAULT, "se_sys_button_toggle_on");
        // INSTRUCTION_ASSAULT and INSTRUCTION_FRONT reuse the toggle on/off cues, so they sound
        // exactly like the switch buttons.
        m_Se.Load(Se.TYPE.INSTRUCTION_FRONT, "se_sys_button_toggle_off");
        // Popup check on/off are also mapped to the toggle cues.
        m_Se.Load(Se.TYPE.SE_POPUP_CHECK_ON, "se_sys_button_toggle_on");
        // Off state of the popup check, paired with SE_POPUP_CHECK_ON.
        m_Se.Load(Se.TYPE.SE_POPUP_CHECK_OFF, "se_sys_button_toggle_off");
        // バトルフィールドの選択と戻る
        m_Se.Load(Se.TYPE.SYS_BTN_DECIDE_BATTLE_FIELD, "se_sys_button");
        // Back from the battle field uses the same cue as the plain common cancel.
        m_Se.Load(Se.TYPE.SYS_BTN_BACK_BATTLE_FIELD, "se_sys_cancel");
        // 共通の選択、チェック、スイッチ、お気に入り、絞り込み
        m_Se.Load(Se.TYPE.SYS_COMMON_SELECT, "se_sys_button");
        // The check, switch and favorite types below all alternate between the toggle-on and
        // toggle-off cues.
        m_Se.Load(Se.TYPE.SYS_CHECK_ON, "se_sys_button_toggle_on");
        m_Se.Load(Se.TYPE.SYS_CHECK_OFF, "se_sys_button_toggle_off");
        m_Se.Load(Se.TYPE.SYS_BTN_SWITCH_ON, "se_sys_button_toggle_on");
        m_Se.Load(Se.TYPE.SYS_BTN_SWITCH_OFF, "se_sys_button_toggle_off");
        // Selecting a condition shares se_sys_button with the common select and decide buttons.
        m_Se.Load(Se.TYPE.SYS_SELECT_CONDITION, "se_sys_button");
        // Cancel here uses the window-cancel cue, like SYS_BTN_CANCEL.
        m_Se.Load(Se.TYPE.SYS_SELECT_CANCEL, "se_sys_cancel_window_1");
        // Favorite on; same cue as the other "on" types.
        m_Se.Load(Se.TYPE.SYS_FAVORITE_ON, "se_sys_button_toggle_on");
        // Favorite off; same cue as the other "off" types.
        m_Se.Load(Se.TYPE.SYS_FAVORITE_OFF, "se_sys_button_toggle_off");
        // デッキリストのパネル開閉
        m_Se.Load(Se.TYPE.SYS_DECK_LISTPANEL_OPEN, "se_sys_slide");
        // Open and close of the deck list panel play the same slide cue, as does SYS_SLIDE_BTN
        // below.
        m_Se.Load(Se.TYPE.SYS_DECK_LISTPANEL_DOWN, "se_sys_slide");
        // スライドボタン
        m_Se.Load(Se.TYPE.SYS_SLIDE_BTN, "se_sys_slide");
        // カード情報表示
        m_Se.Load(Se.TYPE.SYS_CARD_INFO, "se_sys_cardinfo");
        // カードのドラッグ
        m_Se.Load(Se.TYPE.SYS_DRAG_CARD, "se_sys_drag_card");
        // スライドバー
        m_Se.Load(Se.TYPE.SYS_BAR_SLIDE, "se_sys_bar_slide");
        // カードタッチ時
        m_Se.Load(Se.TYPE.SYS_CARD_TOUCH, "se_sys_card_touch");
        // ２PICK カード選択
        m_Se.Load(Se.TYPE.SYS_2PICK_SELECT, "se_sys_2pick_card_select");
        // ２PICK カードおまかせ選択
        m_Se.Load(Se.TYPE.SYS_2PICK_BOX_OPEN, "se_sys_2pick_box_open");
        // カード移動（一枚）
        m_Se.Load(Se.TYPE.SYS_CARD_MOVE_SINGLE_1, "se_sys_card_move_single_1");
        // Second variant of the single card move; each variant has its own cue.
        m_Se.Load(Se.TYPE.SYS_CARD_MOVE_SINGLE_2, "se_sys_card_move_single_2");
        // Third variant of the single card move.
        m_Se.Load(Se.TYPE.SYS_CARD_MOVE_SINGLE_3, "se_sys_card_move_single_3");
        // マイページカード進化
        m_Se.Load(Se.TYPE.SYS_MYPAGE_EVOLVE, "se_sys_mypage_evolve");
        // バトル開始VS
        m_Se.Load(Se.TYPE.BATTLE_START_VS, "se_sys_battle_start_vs");
        // ドロー
        m_Se.Load(Se.TYPE.DRAW, "se_sys_draw");
        // ドローカードオープン(レア以上)
        m_Se.Load(Se.TYPE.DRAW_CARD_OPEN_LG, "se_sys_draw_card_open_lg");
        // ドローカードオープン(レア以下)
        m_Se.Load(Se.TYPE.DRAW_CARD_OPEN, "se_sys_draw_card_open");
        // カード交換（カードを選択する）
        m_Se.Load(Se.TYPE.MULLIGAN_SELECT_REPLACE_CARD, "se_sys_mulligan_select_replace_card");
        // カード交換（カードの選択を解除する）
        m_Se.Load(Se.TYPE.MULLIGAN_CANCEL_REPLACE_CARD, "se_sys_mulligan_cancel_replace_card");
        // 決定し、カード交換を行う
        m_Se.Load(Se.TYPE.MULLIGAN_DECIDE, "se_sys_mulligan_decide");
        // いらないカード移動
        m_Se.Load(Se.TYPE.MULLIGAN_CARD_RETURN, "se_sys_mulligan_card_return");
        // カードを手札に加える
        m_Se.Load(Se.TYPE.SET_CARD_TO_HAND, "se_sys_set_card_to_hand");
        // ブレイクキャラ
        m_Se.Load(Se.TYPE.SYS_BREAK_CHARACTER, "se_sys_break_character");
        // ターン終了
        m_Se.Load(Se.TYPE.SYS_TURN_END, "se_sys_turn_end");
        // ターン終了(最終確認時)
        m_Se.Load(Se.TYPE.SYS_TURN_END_CONFIRM, "se_sys_turn_end_confirm");
        // カメラズームアウト
        m_Se.Load(Se.TYPE.SYS_CAMERA_ZOOM_OUT, "se_sys_camera_zoom_out");
        // マイターン開始時にターン終了ボタンが有効になる
        m_Se.Load(Se.TYPE.SYS_ACTUVATE_TURNEND_BUTTON, "se_sys_activate_turnend_button");
        //シーケンスカードオープン
        m_Se.Load(Se.TYPE.SYS_OPEN_SEQUENCE_CARD, "se_sys_open_sequence_card");

        // カードが手札に加わる
        m_Se.Load(Se.TYPE.SYS_CMN_CARD_DRAW_4, "se_cmn_card_draw_4");
        // カード選択
        m_Se.Load(Se.TYPE.SYS_CMN_CARD_SELECT_3, "se_cmn_card_select_3");
        // バトルカード非選択時
        m_Se.Load(Se.TYPE.SYS_CMN_CARD_RETURN_1, "se_cmn_card_return_1");

        //攻撃可能キャラ（アイコン）退化
        m_Se.Load(Se.TYPE.SYS_ATTACK_ICON_1, "se_stt_state_attack_1");
        //攻撃可能キャラ（アイコン）進化
        m_Se.Load(Se.TYPE.SYS_ATTACK_ICON_2, "se_stt_state_attack_2");
        //攻撃を仕掛けるキャラをタップ時
        m_Se.Load(Se.TYPE.SYS_ATTACK_ICON_3, "se_stt_state_attack_3");
        //バトルでカードをタップ時に出るしかばね
        m_Se.Load(Se.TYPE.SYS_CMN_UI_EP_6, "se_cmn_ui_ep_6");

        //デッキの配布感　デッキ編成リストのカード移動時
        m_Se.Load(Se.TYPE.SYS_DECK_CARD_MOVE_IN, "se_sys_card_move_in");
        // Partner of SYS_DECK_CARD_MOVE_IN for cards leaving the deck list.
        m_Se.Load(Se.TYPE.SYS_DECK_CARD_MOVE_OUT, "se_sys_card_move_out");

        // 交換：実行
        m_Se.Load(Se.TYPE.SYS_USE_RED_ETHER, "se_sys_use_redaether");
        // 交換：カード獲得
        m_Se.Load(Se.TYPE.SYS_GET_RED_ETHER, "se_sys_get_redaether");
        // リストをリバース
        m_Se.Load(Se.TYPE.SYS_CARDLIST_REVERSE, "se_sys_card_move_open");
        //デッキ編成が既存のデッキから新規のデッキに切り替わる時
        m_Se.Load(Se.TYPE.SYS_DECK_IN, "se_sys_deck_in");
        //デッキ編成が新規のデッキから既存のデッキに切り替わる時
        m_Se.Load(Se.TYPE.SYS_DECK_OUT, "se_sys_deck_out");
        //手紙のSE
        m_Se.Load(Se.TYPE.SYS_GIFT_ALL, "se_sys_gift_slide");
        //ゲームスタートモード変更ウィンドウのSE
        m_Se.Load(Se.TYPE.SYS_DIALOG_OPEN, "se_sys_popup_window");
        //ディレクションチェンジのカードのSE
        m_Se.Load(Se.TYPE.SYS_DL_CARD_APPEAR, "se_sys_card_appear");
        //小カード情報が出た時のSE
        m_Se.Load(Se.TYPE.SYS_CARD_INFO_SMALL, "se_sys_cardinfo_small");
        //小カード情報の消える時のSE
        m_Se.Load(Se.TYPE.SYS_CARD_INFO_CANCEL, "se_sys_cardinfo_small_cancel");
        //フィードの限...
        m_Se.Load(Se.TYPE.SYS_FEED_TEXT, "se_sys_feed_text");
        //フィード部分のスクロールSE
        m_Se.Load(Se.TYPE.SYS_SCROLL, "se_sys_scroll");
        //プロローグキャラ登場補充
        m_Se.Load(Se.TYPE.SYS_PROLOGUE_CHAR_APPEAR, "se_st_prologue_char_appear");
        //プロローグキャラ登場エフェクト
        m_Se.Load(Se.TYPE.SYS_PROLOGUE_CHAR_APPEAR_EFFECT, "se_st_prologue_char_appear_light");
        //プロローグキャラ退場
        m_Se.Load(Se.TYPE.SYS_PROLOGUE_CHAR_LEAVE, "se_st_prologue_char_leave");
        //マップクリアSE
        m_Se.Load(Se.TYPE.SYS_MAP_CLEAR, "se_st_map_clear");
        //イベント後のカメラパンSE
        m_Se.Load(Se.TYPE.SYS_MAP_CAMERA_MOVE, "se_st_map_camera_move");
        //ニューエリア開放SE
        m_Se.Load(Se.TYPE.SYS_MAP_NEW_AREA_RELEASE, "se_st_map_new_area_release");
        //マップカットインテキスト表示
        m_Se.Load(Se.TYPE.SYS_MAP_CUTIN_TEXT, "se_st_map_cutin_text");

        //マップのチャプター切り替え演出SE(木)
        m_Se.Load(Se.TYPE.SE_MAP_TREE_EFFECT, "se_st_map_chapter_change_01");
        //マップのチャプター切り替え演出SE（section９ch１）
        m_Se.Load(Se.TYPE.SE_MAP_SECTION9_CHAPTER1, "se_st_map_chapter_change_02");
        //マップのチャプター切り替え演出SE（section９ch２）
        m_Se.Load(Se.TYPE.SE_MAP_SECTION9_CHAPTER2, "se_st_map_chapter_change_03");
        //マップのチャプター切り替え演出SE（section９ch切り替え）
        m_Se.Load(Se.TYPE.SE_MAP_SECTION9_CHANGE_CHAPTER, "se_st_map_chapter_change_04");
        //ここから下は連続ログイン用のSeを置いていく
        //ログインボーナスSE１
        m_Se.Load(Se.TYPE.LOGIN_BONUS_STAMP_1, "se_sys_login_stamp_1");
        //ログインボーナスSE２
        m_Se.Load(Se.TYPE.LOGIN_BONUS_STAMP_2, "se_sys_login_stamp_2");
        //ログインボーナスの画面ががスライドして動く SE
        m_Se.Load(Se.TYPE.LOGIN_BONUS_STAMP_NEXT, "se_sys_login_stamp_next");

        //ロード開始と終わり
        m_Se.Load(Se.TYPE.SYS_WINDOW_MOVE, "se_sys_window_move");
        //ルーム室内入室SE
        m_Se.Load(Se.TYPE.SYS_ROOM_IN, "se_sys_room_match_in");
        //ルーム対戦部屋退室SE
        m_Se.Load(Se.TYPE.SYS_ROOM_OUT, "se_sys_room_match_out");
        //コロッセオ箱タッチSE
        m_Se.Load(Se.TYPE.SYS_LOTTERY_BOX_TOUCH, "se_sys_lottery_box_touch");
        //ドラゴン召喚カード落下SE
        m_Se.Load(Se.TYPE.SYS_SUMMON_CARD_DROP, "se_sys_summon_card_drop");
        //ユアーターンSE
        m_Se.Load(Se.TYPE.SYS_YOURTURN, "se_sys_yourturn");
        //召喚カード落下オブジェクト着弾時SE
        m_Se.Load(Se.TYPE.SYS_SUMMON_LANDING, "se_sys_summon_landing");
        //敵のカードオープンSE
        m_Se.Load(Se.TYPE.SYS_ENEMY_CARD_OPEN, "se_sys_enemy_card_open");
        //敵の手札にカードが来た時のSE
        m_Se.Load(Se.TYPE.SYS_ENEMY_SET_CARD_TO_HAND, "se_sys_enemy_set_card_to_hand");

        //コロッセオドラクルの矢ドラッグSE
        m_Se.Load(Se.TYPE.SYS_ARROW_DRAG, "se_sys_arrow_drag");
        //コロッセオドラクルの矢SE
        m_Se.Load(Se.TYPE.SYS_ARROW_SELECT, "se_sys_arrow_select");
        //コロッセオドラクルスライドSE
        m_Se.Load(Se.TYPE.SYS_DRAG_SLIDE, "se_sys_drag_slide");

        //進化SE
        m_Se.Load(Se.TYPE.SYS_BATTLE_EVOLVE, "se_sys_evolve");
        //進化SEスキル
        m_Se.Load(Se.TYPE.SYS_BATTLE_EVOLVE_SKILL, "se_cmn_card_evo_5");
        //進化時のドラッグ
        m_Se.Load(Se.TYPE.SYS_BATTLE_EVOLVE_DRAG, "se_sys_evolve_drag");
        //進化演出カットイン
        m_Se.Load(Se.TYPE.SYS_BATTLE_EVOLVE_CUTIN, "se_sys_evolve_cutin");
        //スペルSE
        m_Se.Load(Se.TYPE.SYS_SPELL_CAST, "se_sys_spell");
        //召喚カード落下SE
        m_Se.Load(Se.TYPE.SYS_SUMMON_FALL, "se_sys_summon_fall");
        //召喚カード落下オブジェクト着弾時SE
        m_Se.Load(Se.TYPE.SYS_HAND_MOVE_CENTER, "se_sys_hand_move_center");
        // Second hand-move cue. It sits under the same landing heading as SYS_HAND_MOVE_CENTER,
        // but the cue names describe hand movement.
        m_Se.Load(Se.TYPE.SYS_HAND_MOVE_RIGHT, "se_sys_hand_move_right");
        //ブレイクリーダー
        m_Se.Load(Se.TYPE.SYS_BREAK_LEADER, "se_sys_break_leader");
        // Break-leader variant with its own cue name.
        m_Se.Load(Se.TYPE.SYS_BREAK_LEADER_ST1, "se_sys_break_leader_st1");
        //マナ登場
        m_Se.Load(Se.TYPE.SYS_APPEAR_MANA, "se_sys_appear_mana_ui");
        //リーダー登場
        m_Se.Load(Se.TYPE.SYS_APPEAR_LEADER, "se_sys_appear_leader_icon");
        //デッキアウト時
        m_Se.Load(Se.TYPE.SYS_CMN_CLASS_DECKOUT_1, "se_cmn_class_deckout_1");

        //一ターン目でターンエンドした時のジングル (システムバトルSEに入れても良いがリザルトでも鳴書き換えが消える可能性もあるので注意)
        m_Se.Load(Se.TYPE.SYS_JINGLE_WIN, "bgm_btl_jingle_win");//SE
        // The win and lose jingles are cue names from the bgm_ family, but they are registered on
        // the SE channel, so they play through SE volume and mute.
        m_Se.Load(Se.TYPE.SYS_JINGLE_LOSE, "bgm_btl_jingle_lose");//SE

        // 経験値ゲージ
        m_Se.Load(Se.TYPE.SYS_RESULT_GAUGEUP, "se_sys_result_gaugeup");
        // レベルアップ
        m_Se.Load(Se.TYPE.SYS_RESULT_LEVELUP, "se_sys_result_levelup");
        // ランクアップ
        m_Se.Load(Se.TYPE.SYS_RESULT_RANKUP, "se_sys_result_rankup");
        // windowポップアップ
        m_Se.Load(Se.TYPE.SYS_RESULT_WINDOW_APPER, "se_sys_result_window_appear");
        // YOUWIN
        m_Se.Load(Se.TYPE.SYS_RESULT_YOUWIN, "se_sys_result_youwin");
        // YOULOSE
        m_Se.Load(Se.TYPE.SYS_RESULT_YOULOSE, "se_sys_result_youlose");
        // パズル達成リセット
        m_Se.Load(Se.TYPE.SYS_RESULT_PUZZLE_RESET, "se_sys_puzzle_reset");


        #region ランクアップマッチ
        // ランクマ盤面移動SE
        m_Se.Load(Se.TYPE.SYS_RANK_UP_MACH_BEGIN, "se_rank_up_mach_begin");
        // ランクマ勝利時の盤面移動SE(進む方向)
        m_Se.Load(Se.TYPE.SYS_RANK_UP_MACH_WINDOW_MOVE, "se_rank_up_mach_window_move");
        // ランクマ想定以上の勝利
        m_Se.Load(Se.TYPE.SYS_RANK_UP_MACH_WIN, "se_rank_up_mach_win");
        // ランクマ勝利
        m_Se.Load(Se.TYPE.SYS_RANK_UP_MACH_SUCCESS, "se_rank_up_mach_success");
        // ランクマ下振れ敗北(相手のデッキが期待以下)
        m_Se.Load(Se.TYPE.SYS_RANK_UP_MACH_LOSE, "se_rank_up_mach_lose");
        // ランクマ下振れ敗北(自身のデッキが期待以下)
        m_Se.Load(Se.TYPE.SYS_RANK_UP_MACH_FAILED, "se_rank_up_mach_failed");
        // ランクマ敗北
        m_Se.Load(Se.TYPE.SYS_RANK_UP_MACH_RANK_DOWN, "se_rank_up_mach_rank_down");
        // ランクマ想定以上の勝利（ランクが下がる）
        m_Se.Load(Se.TYPE.SYS_RANK_UP_MACH_SUCCES_2, "se_rank_up_mach_succes_2");
        #endregion ランクアップマッチ

        //ガチャ演出
        //　す：レジェンド爆発演出
        m_Se.Load(Se.TYPE.SYS_GACHA_LEGEND, "se_sys_gacha_legend");
        //　す：エピック爆発演出
        m_Se.Load(Se.TYPE.SYS_GACHA_EPIC, "se_sys_gacha_epic");
        //　す：レア爆発演出
        m_Se.Load(Se.TYPE.SYS_GACHA_RARE, "se_sys_gacha_rare");
        //　す：コモン爆発演出
        m_Se.Load(Se.TYPE.SYS_GACHA_COMMON, "se_sys_gacha_common");
        //　す：箱を開けた時の音
        m_Se.Load(Se.TYPE.SYS_GACHA_OPEN, "se_sys_gacha_open");
        //　す：カードがこっちに出現、または飛んでくる音
        m_Se.Load(Se.TYPE.SYS_GACHA_APPEAR, "se_sys_gacha_appear");
        //　す：カードが移動する音
        m_Se.Load(Se.TYPE.SYS_GACHA_MOVE, "se_sys_gacha_move");
        //　す：カード押す音
        m_Se.Load(Se.TYPE.SYS_GACHA_CHOICE, "se_sys_gacha_choice");
        //　す：戻る音
        m_Se.Load(Se.TYPE.SYS_GACHA_BACK, "se_sys_gacha_back");
        //　す：レアループ
        m_Se.Load(Se.TYPE.SYS_GACHA_RARE_LOOP, "se_sys_gacha_rare_loop");
        //　す：エピックループ
        m_Se.Load(Se.TYPE.SYS_GACHA_EPIC_LOOP, "se_sys_gacha_epic_loop");
        //　す：レジェンドループ
        m_Se.Load(Se.TYPE.SYS_GACHA_LEGEND_LOOP, "se_sys_gacha_legend_loop");
        //　す：手札から箱へ落ちる every turn turn end時
        m_Se.Load(Se.TYPE.SYS_GACHA_CARD_OUT, "se_sys_gacha_card_out");
        //　す：箱から手札へ戻る every turn turn start時
        m_Se.Load(Se.TYPE.SYS_GACHA_CARD_IN, "se_sys_gacha_card_in");

        //リザルト演出
        //　す：シャッフルボックスが開く
        m_Se.Load(Se.TYPE.SE_SYS_WIN_REWARD_BOX_BIG, "se_sys_win_reward_box_big_1");
        //　す：箱の大きさだけが異なる
        m_Se.Load(Se.TYPE.SE_SYS_WIN_REWARD_BOX_SMALL, "se_sys_win_reward_box_small_1");
    }

    /// <summary>BGM登録</summary>
    public void CreateBGMList()
    {
        // Each entry ties a Bgm.BGM_TYPE to a cue name. PlayBGM, LoadBGM and UnloadBGM look up by
        // type through m_Bgm.
        m_Bgm.AddList(Bgm.BGM_TYPE.BATTLE_STANDBY, "bgm_btl_stand_by");    // 対戦待機
        // BATTLE is registered with an empty cue name, and both type-based play methods return
        // early for BATTLE.
        m_Bgm.AddList(Bgm.BGM_TYPE.BATTLE, "");                            // 対戦
        // The win and lose loops pass "bgm_btl_jingle" as an extra argument to AddList.
        m_Bgm.AddList(Bgm.BGM_TYPE.SYS_WIN_LOOP, "bgm_btl_win", "bgm_btl_jingle");                              // 勝利時ループ
        m_Bgm.AddList(Bgm.BGM_TYPE.SYS_LOSE_LOOP, "bgm_btl_lose", "bgm_btl_jingle");                              // 敗北時ループ
        m_Bgm.AddList(Bgm.BGM_TYPE.HOME, "bgm_mpg_main");                  // マイページ
        // The three title entries pass PREINSTALL_CUESHEET as the extra argument, tying them to
        // the sheet registered by SetCueInfo.
        m_Bgm.AddList(Bgm.BGM_TYPE.TITLE, "bgm_ttl_main", PREINSTALL_CUESHEET);                  // タイトル
        m_Bgm.AddList(Bgm.BGM_TYPE.TITLE_SPECIAL_1, "bgm_ttl_main_sp1", PREINSTALL_CUESHEET);    // タイトルキャンペーンBGM
        m_Bgm.AddList(Bgm.BGM_TYPE.TITLE_SPECIAL_2, "bgm_ttl_main_sp2", PREINSTALL_CUESHEET);    // タイトルキャンペーンBGM
        // The entries from here on pass only a cue name.
        m_Bgm.AddList(Bgm.BGM_TYPE.COLOSSEUM_FINAL, "bgm_st_lastbattle");  // コロッセオ最終戦
        m_Bgm.AddList(Bgm.BGM_TYPE.GRANDPRIX_SPECIAL, "bgm_gp_special_01");    // グランプリスペシャル-1
        m_Bgm.AddList(Bgm.BGM_TYPE.GRANDPRIX_SPECIAL_FINAL, "bgm_gp_special_02");    // グランプリスペシャル-2
        m_Bgm.AddList(Bgm.BGM_TYPE.SEALED, "bgm_open6");    // シールド戦演出
        m_Bgm.AddList(Bgm.BGM_TYPE.QUEST, "bgm_field_07");    // クエスト
    }

     #region BGM/SE/voice共通

    /// <summary>音楽消音フラグ</summary>
    /// <param name="isMute"></param>
    public void AllMute(bool isMute)
    {
        // Writes the same flag to all four channels, overwriting any per-channel mute the player
        // set; SetBgmOnOff relies on this when focus changes.
        this.BgmMute( isMute );
        this.SeMute( isMute );
        this.VoiceMute( isMute );
        // Movie muting goes through MovieMute, which keeps m_movieVolume so unmuting restores the
        // earlier level.
        this.MovieMute( isMute );
    }

    #endregion

    #region se

    /// <summary>SE音量調整</summary>
    /// <param name="prm"></param>
    public void SetSeVolume(float prm)
    {
        // Volume is held by the Se object; this class keeps no copy.
        m_Se.SetVolume(prm);
    }

    /// <summary>SE音量取得</summary>
    public float GetSeVolume()
    {
        // Reads back the value held by the Se channel.
        return m_Se.GetVolume();
    }

    /// <summary>SE消音フラグ</summary>
    /// <param name="isMute"></param>
    public void SeMute(bool isMute)
    {
        // SE-only mute, independent of BGM, voice and movie.
        m_Se.Mute(isMute);
    }

    /// <summary>SE消音フラグ</summary>
    /// <returns>true:消音中 false:消音無効</returns>
    public bool IsSeMuted()
    {
        // Reports the Se channel's own mute state.
        return m_Se.IsMuted();
    }

    /// <summary>AISAC変更</summary>
    public void SetAisac(string cuename, string param, float num)
    {
        // Applies an AISAC parameter to a cue chosen by name.
        m_Se.SetAisac(cuename, param, num);
    }

    /// <summary>AISAC変更</summary>
    public void SetAisac(Se.TYPE setype, string param, float num)
    {
        // Same AISAC change, but the cue is chosen by its registered SE type.
        m_Se.SetAisac(setype, param, num);
    }

    /// <summary>SE再生</summary>
    public void PlaySe(Se.TYPE setype)
    {
        // Plays the cue registered for this type in AssignSe; AssignSe must have run for the type
        // to have a cue.
        m_Se.Play(setype);
    }

    /// <summary>SE再生</summary>
    public void PlaySeByStr(string sestring, string AcbName, float fadeInTime = 0f, long startTime = 0)
    {
        // Plays by raw cue name from the given ACB, bypassing the type table.
        m_Se.PlayByStr(sestring, AcbName, fadeInTime, startTime);
    }

    /// <summary>SE再生</summary>
    public void PlaySeByStr(string sestring, float fadeInTime = 0f, long startTime = 0)
    {
        // Uses the cue name as the ACB name too. For example, "se_x" plays cue se_x from sheet
        // se_x.
        this.PlaySeByStr(sestring, sestring, fadeInTime, startTime);
    }

    /// <summary>SE再生 ループ</summary>
    public void PlayLoopSe(Se.TYPE setype)
    {
        // Looping play of a registered type; stop it with StopSe using the same type.
        m_Se.PlayLoop(setype);
    }

    /// <summary>SE再生 ループ</summary>
    public void PlayLoopSeByStr(string sestring, float fadeInTime = 0f, long startTime = 0L)
    {
        // Unlike PlaySeByStr, this overload takes no ACB name.
        m_Se.PlayLoopByStr(sestring, fadeInTime, startTime);
    }

    /// <summary>SE再生 ループのAISCA情報変更</summary>
    public void ChangeAisac(float aisacnum)
    {
        // Changes the AISAC value of the looping SE without naming a cue.
        m_Se.AisacChange(aisacnum);
    }

    /// <summary>SE停止</summary>
    public void StopSe(string cuename, float fadeOutTime = 0.5f)
    {
        // Stops by cue name with a default fade of 0.5 seconds; StopEnvSound also uses this
        // overload.
        m_Se.Stop(cuename, fadeOutTime);
    }

    /// <summary>SE停止</summary>
    public void StopSe(Se.TYPE setype, float fadetime = 0f)
    {
        // Stops by type with a default fade of 0, so it stops immediately unless told otherwise.
        m_Se.Stop(setype, fadetime);
    }

    /// <summary>SE全停止</summary>
    public void StopSeAll(float fadeOutTime)
    {
        // Stops every SE with the given fade; no default.
        m_Se.StopAll(fadeOutTime);
    }

    /// <summary>CueSheet読み込み</summary>
    /// <param name="cueSheet">読み込むCueSheet名</param>
    /// <param name="onLoaded">読み込み完了時にコールされるデリゲート</param>
    public string LoadSe(string cueSheet, Action onLoaded = null)
    {
        // For PREINSTALL_CUESHEET, Load returns null, so null is returned after onLoaded has
        // already run.
        return FirstOrNull(this.Load(LoadType.Se, cueSheet, onLoaded));
    }

    /// <summary>CueSheet解除</summary>
    /// <param name="cueSheet">解放するCueSheet名</param>
    public void UnloadSe(string cueSheet)
    {
        // Goes through the shared Unload, so the preinstalled sheet is never released.
        Unload(LoadType.Se, cueSheet);
    }

    /// <summary>CueSheet解除</summary>
    /// <param name="cueSheets">解放するCueSheet名のリスト</param>
    public void UnloadSe(List<string> cueSheets)
    {
        // Releases each name in order. An empty list does nothing; a null list throws when Count
        // is read.
        for (int i = 0; i < cueSheets.Count; ++i)
        {
            this.UnloadSe(cueSheets[i]);
        }
    }

    /// <summary>SEスイッチ再生(オン/オフ)</summary>
    /// <param name="isOn">オン/オフ</param>
    public void PlayToggleSe(bool isOn)
    {
        // Maps the boolean to the registered toggle on/off cues.
        if (isOn)
        {
            this.PlaySe(Se.TYPE.SYS_TOGGLE_ON);
        }
        else
        {
            this.PlaySe(Se.TYPE.SYS_TOGGLE_OFF);
        }
    }

    #endregion

    #region Voice

    /// <summary>音声音量設定</summary>
    /// <param name="prm"></param>
    public void SetVoiceVolume(float prm)
    {
        // Voice volume lives in the Voice object.
        m_Voice.SetVolume(prm);
    }

    /// <summary>音声音量取得</summary>
    public float GetVoiceVolume()
    {
        // Reads back the Voice channel's volume.
        return m_Voice.GetVolume();
    }

    /// <summary>トーク音声消音フラグ</summary>
    public void VoiceMute(bool isMute)
    {
        // Mutes voice only; AllMute also drives this.
        m_Voice.Mute(isMute);
    }

    /// <summary>音声消音フラグ</summary>
    public bool IsVoiceMuted()
    {
        // Reports the Voice channel's mute state.
        return m_Voice.IsMuted();
    }

    /// <summary>キャラボイスの再生</summary>
    public void PlayVoice(ClassCharaPrm.EmotionType emotiontype, int classid, List<string> pathList = null, string voiceId = "")
    {
        // Voice selected by emotion type and class ID; pathList and voiceId are optional and
        // passed through unchanged.
        m_Voice.Play(emotiontype, classid, pathList, voiceId);
    }

    /// <summary>キャラボイスの再生</summary>
    /// <param name="quenameid">"感情タイプ_クラスID_ボイスID"</param>
    /// <param name="forcePlay">割り込みを許可する</param>
    public void PlayVoiceByKey(string quenameid, bool forcePlay = false)
    {
        // The key format is given in the summary above; forcePlay lets this voice interrupt one
        // already playing.
        m_Voice.PlayByKey(quenameid, forcePlay);
    }

    /// <summary>
    /// Plays a scenario voice cue by name; the fade argument is passed to Voice.PlayScenario.
    /// </summary>
    public void PlayVoiceScenario(string cuename, float fadeout = 0.5f)
    {
        // Passes the fade value straight through.
        m_Voice.PlayScenario(cuename, fadeout);
    }

    /// <summary>再生中のボイスの停止(全停止)</summary>
    public float StopVoice(float fadeout = 0.5f)
    {
        // Stops the current voice with the given fade.
        m_Voice.StopVoice(fadeout);
        // Returns the fade time it was given, so a caller can wait that long before continuing.
        return fadeout;
    }

    /// <summary>再生中のボイスの停止(全停止)</summary>
    public float StopVoiceAll( float fadeout = 0.5f)
    {
        // Same return as StopVoice, but calls the Voice object's StopAll.
        m_Voice.StopAll( fadeout );
        return fadeout;
    }

    /// <summary>ボイスの再生チェック</summary>
    public bool IsVoicePlaying()
    {
        // Reports whether the Voice object is playing a voice.
        return m_Voice.IsPlaying();
    }

    /// <summary>ボイスCueSheet読み込み</summary>
    /// <param name="cueSheet">読み込むCueSheet名</param>
    /// <param name="onLoaded">読み込み完了時にコールされるデリゲート</param>
    public string LoadVoice(string cueSheet, Action onLoaded = null)
    {
        // Same rule as LoadSe: passing PREINSTALL_CUESHEET makes Load return null, so null is returned.
        return FirstOrNull(this.Load(LoadType.Voice, cueSheet, onLoaded));
    }

    /// <summary>ボイスCueSheet解除</summary>
    /// <param name="cueSheet">解放するCueSheet名</param>
    public void UnloadVoice(string cueSheet)
    {
        // Voice sheets live under "v/", so this releases "v/<name>.acb".
        Unload(LoadType.Voice, cueSheet);
    }

    /// <summary>ボイスCueSheet解除</summary>
    /// <param name="cueSheets">解放するCueSheet名のリスト</param>
    public void UnloadVoice(List<string> cueSheets)
    {
        // Releases each voice sheet in turn; a null list throws.
        for (int i = 0; i < cueSheets.Count; ++i)
        {
            this.UnloadVoice(cueSheets[i]);
        }
    }

    /// <summary>一時ボイスCueSheet読み込み</summary>
    /// <param name="cueSheet">読み込むCueSheet名</param>
    /// <param name="onLoaded">読み込み完了時にコールされるデリゲート</param>
    public string LoadTemporaryVoice(string cueSheet, Action onLoaded = null)
    {
        // Same rule as LoadSe: passing PREINSTALL_CUESHEET makes Load return null, so null is returned.
        return FirstOrNull(this.Load(LoadType.TemporaryVoice, cueSheet, onLoaded));
    }

    /// <summary>一時ボイスCueSheet解除</summary>
    /// <param name="cueSheet">解放するCueSheet名</param>
    public void UnloadTemporaryVoice(string cueSheet)
    {
        // Temporary voice sheets use the separate "v/t/" folder, so they must be released with
        // this method rather than UnloadVoice.
        Unload(LoadType.TemporaryVoice, cueSheet);
    }

    /// <summary>一時ボイスCueSheet解除</summary>
    /// <param name="cueSheets">解放するCueSheet名のリスト</param>
    public void UnloadTemporaryVoice(List<string> cueSheets)
    {
        // Releases each temporary voice sheet in turn; a null list throws.
        for (int i = 0; i < cueSheets.Count; ++i)
        {
            this.UnloadTemporaryVoice(cueSheets[i]);
        }
    }

    #endregion

    #region BGM

    #region BGM ローダー部分

    /// <summary>音源の音量調整したいときに使用する</summary>
    /// <param name="prm"></param>
    public void SetBgmVolume( float prm )
    {
        // Also the method name that FadeBgmVolume's tween targets by string.
        m_Bgm.SetVolume( prm );
    }

    /// <summary>
    /// Reads back the BGM channel's volume; FadeBgmVolume uses it as the tween start.
    /// </summary>
    public float GetBgmVolume()
    {
        return m_Bgm.GetVolume();
    }

    /// <summary>BGM消音フラグ</summary>
    /// <param name="isMute" ></param>
    public void BgmMute( bool isMute )
    {
        // BGM-only mute.
        m_Bgm.Mute( isMute );
    }

    /// <summary>BGM消音フラグ設定</summary>
    /// <returns>true:消音中 false:消音無効</returns>
    public bool IsBgmMuted()
    {
        // Reports the BGM channel's mute state.
        return m_Bgm.IsMuted();
    }

    #endregion

    #region 常に対象BGMを鳴らす系

    /// <summary>BGM再生</summary>
    public void PlayBGM( Bgm.BGM_TYPE bgmtype, float fadetime = 0f )
    {
        // BATTLE has an empty cue, so the call returns without changing the current music and
        // without a focus check.
        if( bgmtype == Bgm.BGM_TYPE.BATTLE )
            return;

        // Plays from the start of the cue with the given fade-in.
        m_Bgm.Play( bgmtype, fadetime, 0L );
        // If the app is unfocused when the music starts, this pauses and mutes it again, unless
        // background play is enabled.
        this.CheckFocus();
    }

    /// <summary>BGM切り替え</summary>
    public void PlayCrossFadeBGM(Bgm.BGM_TYPE bgmtype, float fadeOutTime = 0.5f, float fadeInTime = 0f, long startTime = 0)
    {
        // Same BATTLE skip as PlayBGM.
        if (bgmtype == Bgm.BGM_TYPE.BATTLE)
            return;

        // Fades the current BGM out while the new one fades in.
        m_Bgm.PlayCrossFade(bgmtype, fadeOutTime, fadeInTime, startTime);
        // Same post-play focus check as PlayBGM.
        this.CheckFocus();
    }

    /// <summary> BGMを文字で指定
    /// </summary>
    /// <param name="cuename"> 楽曲名 </param>
    /// <param name="fadetime"> フェードの時間 </param>
    /// <param name="startTime"> ループポイント使うなら経過時間（1/1000秒）， 経過時間 </param>
    public void PlayBGM( string cuename, float fadeInTime=0f, long startTime=0 )
    {
        // Plays by cue name; startTime is in milliseconds, as the parameter docs say.
        m_Bgm.Play( cuename, fadeInTime, startTime );
        // Same post-play focus check as PlayBGM.
        this.CheckFocus();
    }

    /// <summary>BGM切り替え</summary>
    /// <param name="cuename">楽曲名</param>
    /// <param name="fadetime">フェードの時間</param>
    /// <param name="startTime">ループポイント使うなら経過時間（1/1000秒），経過時間</param>
    public void PlayCrossFadeBGM(string cuename, float fadeOutTime = 0.5f, float fadeInTime = 0f, long startTime = 0)
    {
        // Cross-fade by cue name; no BATTLE check applies here.
        m_Bgm.PlayCrossFade(cuename, fadeOutTime, fadeInTime, startTime);
        // Same post-play focus check as PlayBGM.
        this.CheckFocus();
    }
    #endregion

    #region コントロール部分

    /// <summary>BGMフェードアウトしきって音を止める</summary>
    /// <param name="fadeouttime">再生時フェードアウトタイム,再生しない場合即停止</param>
    /// <param name="fadeintime">フェードインにかかる時間</param>
    public void PlayFadeOutBGM( Bgm.BGM_TYPE bgmtype, float fadeouttime = 0f, float fadeintime = 0f )
    {
        // Hands both fade times to the Bgm object, then applies the focus check.
        m_Bgm.PlayFadeOut( bgmtype, fadeouttime, fadeintime );
        this.CheckFocus();
    }

    /// <summary>BGMを止める</summary>
    public virtual void PauseBGM()
    {
        // Pauses rather than stops; there is no focus check here.
        m_Bgm.Pause();
    }

    /// <summary>BGMを止める</summary>
    /// <param name="fadetime">停止にかかる時間</param>
    /// <param name="OnStopped">BGM停止完了時の処理</param>
    public virtual void StopBGM( Action OnStopped = null, float fadetime = BGM_DEFAULT_FADEOUT_TIME )
    {
        // The argument order is reversed for Bgm.Stop: fade first, then the callback. The default
        // fade is BGM_DEFAULT_FADEOUT_TIME (2 seconds).
        m_Bgm.Stop( fadetime, OnStopped );
    }

    /// <summary>BGM完全停止 （言うまでもない）</summary>
    /// <param name="fadetime">停止にかかる時間</param>
    public virtual void StopAllBGM(float fadetime = BGM_DEFAULT_FADEOUT_TIME)
    {
        // Stops all BGM with the same 2-second default fade.
        m_Bgm.StopAll(fadetime);
    }

    /// <summary>BGMのボリュームを変更する</summary>
    public void FadeBgmVolume(float to, float time=BGM_DEFAULT_FADEOUT_TIME)
    {
        // Tweens from the current BGM volume to the target over the given seconds. On each update,
        // iTween calls a method named SetBgmVolume, by name, on the AudioManager's GameObject.
        iTween.ValueTo(Cute.Toolbox.AudioManager.gameObject, iTween.Hash("from", this.GetBgmVolume(), "to", to, "time", time, "onupdate", "SetBgmVolume") );
    }
    #endregion

    #region その他
    /// <summary> 現在指定のBGMが鳴っているか >
    /// </summary> <param name="bgmType">判定したいBGM、なにもしたくないときは None を渡す</param>
    /// <returns>true:指定したBGMが鳴っている false:特に鳴っていない</returns>
    public bool IsPlayBGM( Bgm.BGM_TYPE bgmType = Bgm.BGM_TYPE.NONE )
    {
        // NONE is the default argument; the result is whatever Bgm.IsPlayBGM reports for it.
        return m_Bgm.IsPlayBGM( bgmType );
    }

    /// <summary>BGMのCueSheetを読み込む</summary>
    /// <param name="bgmType">再生するBGMの種類</param>
    /// <param name="onLoaded">読み込み完了時のコールバック</param>
    /// <returns>読み込んだファイル名のリスト</returns>
    public List<string> LoadBGM(Bgm.BGM_TYPE bgmType, Action onLoaded = null)
    {
        // Resolves the type to its cue sheet through the Bgm table, then uses the string overload.
        return this.LoadBGM(m_Bgm.GetCueSheet(bgmType), onLoaded);
    }

    /// <summary>BGMのCueSheetを読み込む</summary>
    /// <param name="cueSheet">再生するBGMのファイル名</param>
    /// <param name="onLoaded">読み込み完了時のコールバック</param>
    /// <returns>読み込んだファイル名のリスト</returns>
    public List<string> LoadBGM(string cueSheet, Action onLoaded = null)
    {
        Bgm.BGM_TYPE bgmType;

        //空文字か初期インストールされている場合は読み込みの必要なし
        if (String.IsNullOrEmpty(cueSheet) || this.m_Bgm.IsPreInstall(cueSheet, out bgmType))
        {
            // An empty name or a preinstalled sheet needs no loading. The callback runs
            // synchronously before the method returns.
            if (onLoaded != null)
            {
                onLoaded();
            }
            // Returns an empty list, not null, so passing the result to UnloadBGM(List) does
            // nothing.
            return new List<string>();
        }

        // Other sheets load both files. For example, "bgm_mpg_main" requests b/bgm_mpg_main.acb
        // and b/bgm_mpg_main.awb.
        return this.Load(LoadType.Bgm, cueSheet, onLoaded);
    }

    /// <summary>BGMのCueSheetを解放する</summary>
    /// <param name="bgmType">解放するBGMの種類</param>
    public void UnloadBGM(Bgm.BGM_TYPE bgmType)
    {
        // Resolves the type to its sheet the same way LoadBGM does.
        this.UnloadBGM(m_Bgm.GetCueSheet(bgmType));
    }

    /// <summary>BGMのCueSheetを解放する</summary>
    /// <param name="cueSheet">解放するBGMのCueSheet名</param>
    public void UnloadBGM(string cueSheet)
    {
        Bgm.BGM_TYPE bgmType;

        // Preinstalled BGM sheets are never released.
        if (this.m_Bgm.IsPreInstall(cueSheet, out bgmType))
        {
            return;
        }
        // Releases the same two b/ paths that LoadBGM requested.
        Unload(LoadType.Bgm, cueSheet);
    }

    /// <summary>BGMのCueSheetを解放する</summary>
    /// <param name="cueSheets">解放するBGMのCueSheet名のリスト</param>
    public void UnloadBGM(List<string> cueSheets)
    {
        // Releases each sheet; this accepts the list LoadBGM returned.
        for (int i = 0; i < cueSheets.Count; ++i)
        {
            this.UnloadBGM(cueSheets[i]);
        }
    }

    /// <summary>bgmを止める</summary>
    public void Stop_Play_BGM(Bgm.BGM_TYPE bgmType, Action onPlay = null, float fadeoutTime = BGM_DEFAULT_FADEOUT_TIME)
    {
        // If the requested BGM is already playing, it is not restarted.
        if (this.IsPlayBGM(bgmType))
        {
            // The callback still runs, but only after BGM_SAME_WAIT_TIME (1 second), scheduled on
            // AudioManager.
            if (onPlay != null)
            {
                //既に再生されていれば余計なことはしない

                Cute.Toolbox.AudioManager.StartCoroutine_DelayMethod(BGM_SAME_WAIT_TIME, onPlay);
            }
            // Returns without stopping anything.
            return;
        }
        // Otherwise the current BGM fades out (default 2 seconds), and only once it has stopped
        // does the new type start with no fade, followed by onPlay. For example, a call for HOME
        // while TITLE plays gives 2 seconds of fade, then HOME starts and onPlay runs.
        this.StopBGM(delegate ()
        {
            //通常再生
            this.PlayBGM(bgmType);
            if (onPlay != null)
            {
                //コールバック
                onPlay();
            }
        }, fadeoutTime);
    }

    #endregion

    #endregion

    #region 環境音関係
    /// <summary>
    /// Environment sounds are registered on the fly instead of through AssignSe.
    /// </summary>
    public void PlayEnvSound(string sestring, float fadeInTime = 0f, long startTime=0L)
    {
        // Registers the sheet with the sound name for both .acb and .awb and "s/" as the third
        // argument. These match the paths LoadEnvSound requests.
        Cute.Toolbox.AudioManager.AddCueSheet(sestring, sestring + ".acb", "s/", sestring + ".awb");
        // Plays the cue named like its sheet on the SE channel, so SE volume and mute apply.
        this.PlaySeByStr(sestring, sestring, fadeInTime, startTime);
    }

    /// <summary>指定した名前の環境音を停止</summary>
    /// <param name="cuename">停止する環境音の音キュー名.</param>
    /// <param name="fadeoutTime">フェードアウト時間（秒）</param>
    public void StopEnvSound(string cuename, float fadeoutTime)
    {
        // Starts the fade-out first.
        this.StopSe(cuename, fadeoutTime);
        // Removes the cue sheet only after fadeoutTime has passed, so the fade can finish before
        // the sheet disappears.
        Cute.Toolbox.AudioManager.StartCoroutine_DelayMethod(fadeoutTime, delegate {
            // Removes the sheet registered under the same name in PlayEnvSound.
            Cute.Toolbox.AudioManager.RemoveCueSheet(cuename);
        });
        
    }

    /// <summary>CueSheet読み込み</summary>
    /// <param name="cueSheet">読み込むCueSheet名</param>
    /// <param name="onLoaded">読み込み完了時にコールされるデリゲート</param>
    public List<string> LoadEnvSound(string cueSheet, Action onLoaded = null)
    {
        // Returns both "s/<name>.acb" and "s/<name>.awb", unlike LoadSe, which returns a single
        // string.
        return this.Load(LoadType.EnvSound, cueSheet, onLoaded);
    }

    #endregion

    #region ムービー関連

    /// <summary>ムービーボリュームを設定する</summary>
    public void SetMovieVolume(float volume)
    {
        // While muted, the new level is only remembered. For example, SetMovieVolume(0.6) while
        // muted leaves MovieManager at 0, and a later MovieMute(false) sends 0.6.
        if (!IsMovieMuted())
        {
            MovieManager.SetVolume(volume);
        }

        // Always stored, whether or not it was sent.
        m_movieVolume = volume;
    }

    /// <summary>ムービーボリュームを取得する</summary>
    public float GetMovieVolume()
    {
        // Returns the stored level even while muted, not what MovieManager is playing at.
        return m_movieVolume;
    }

    /// <summary>ムービー消音フラグを設定する</summary>
    public void MovieMute(bool isMute)
    {
        // Muting sends 0; unmuting sends the stored m_movieVolume.
        MovieManager.SetVolume(isMute ? 0f : m_movieVolume);
        // Stored after the volume is sent.
        m_isMovieMute = isMute;
    }

    /// <summary>ムービー消音フラグを取得する</summary>
    public bool IsMovieMuted()
    {
        // Read by SetMovieVolume to decide whether to send the new level.
        return m_isMovieMute;
    }

    #endregion

    #region 共通

    /// <summary>CueSheet読み込み</summary>
    /// <param name="loadType">読み込み対象となる音源の種類</param>
    /// <param name="cueSheet">読み込むCueSheet名</param>
    /// <param name="onLoaded">読み込み完了時にコールされるデリゲート</param>
    private List<string> Load(LoadType loadType, string cueSheet, Action onLoaded)
    {
        // The preinstalled sheet is registered by SetCueInfo and never goes through the asset
        // loader. Here onLoaded runs synchronously and the result is null, not a list, so the
        // single-sheet wrappers return null for this name.
        if (cueSheet == PREINSTALL_CUESHEET)
        {
            if (onLoaded != null)
            {
                onLoaded();
            }
            return null;
        }

        // Builds the path list for this type and name; Unload rebuilds the same list to release
        // it.
        List<string> fileNameList = this.GetLoadTargetFiles(loadType, cueSheet);

        // Loads the files as one group, and onLoaded runs when the group's load completes.
        ResourcesManager.StartCoroutine_LoadAssetGroupSync(fileNameList, delegate
        {
            if (onLoaded != null)
            {
                onLoaded();
            }
        }, true);

        // The list is returned right after the load is started, so onLoaded, not this return
        // value, tells the caller the files are ready.
        return fileNameList;

    }

    /// <summary>リストの先頭要素を取得する（nullの場合はnull）</summary>
    private string FirstOrNull(List<string> list)
    {
        // Used by the single-sheet wrappers. Every list from GetLoadTargetFiles has at least one
        // entry, the .acb path, so list[0] gives, for example, "s/foo.acb" for Se or "v/t/foo.acb"
        // for a temporary voice.
        return list != null ? list[0] : null;
    }

    /// <summary>CueSheet解除</summary>
    /// <param name="loadType">解放対象となる音源の種類</param>
    /// <param name="cueSheet">解放するCueSheet名</param>
    private void Unload(LoadType loadType, string cueSheet)
    {
        // Preinstalled sheets come from SetCueInfo and are never removed through the asset
        // manager.
        if (cueSheet == PREINSTALL_CUESHEET)
        {
            return;
        }

        // Unloading with a different LoadType than the load used would target different paths and
        // leave the loaded group in place.
        ResourcesManager.RemoveAssetGroup(this.GetLoadTargetFiles(loadType, cueSheet));
    }

    /// <summary>読み込み対象ファイルのリストを取得する</summary>
    /// <param name="loadType">対象となる音源の種類</param>
    /// <param name="cueSheet">読み込むCueSheet名</param>
    private List<string> GetLoadTargetFiles(LoadType loadType, string cueSheet)
    {
        // Every LoadType case adds at least one path, and always the .acb first.
        List<string> fileName = new List<string>();

        // The prefix is the folder and the extensions are the files: s/ for SE and environment
        // sounds, b/ for BGM, v/ for voice, v/t/ for temporary voice.
        switch (loadType)
        {
            // SE sheets are loaded as the .acb only.
            case LoadType.Se:
                fileName.Add("s/" + cueSheet + ".acb");
                break;
            // BGM needs both the .acb and the .awb.
            case LoadType.Bgm:
                fileName.Add("b/" + cueSheet + ".acb");
                fileName.Add("b/" + cueSheet + ".awb");
                break;
            // Voice sheets are loaded as the .acb only.
            case LoadType.Voice:
                fileName.Add("v/" + cueSheet + ".acb");
                break;
            // Same as Voice but in the nested v/t/ folder.
            case LoadType.TemporaryVoice:
                fileName.Add("v/t/" + cueSheet + ".acb");
                break;
            // Same folder as SE, but with the .awb included as well.
            case LoadType.EnvSound:
                fileName.Add("s/" + cueSheet + ".acb");
                fileName.Add("s/" + cueSheet + ".awb");
                break;
        }

        return fileName;
    }

    /// <summary>デバッグ用：DLボイスを使用するか</summary>
    public void SetUseDownloadVoice(bool isUse)
    {
        // Sets a flag on the shared AudioManager, so it affects all voice playback, not just this
        // instance.
        Cute.Toolbox.AudioManager.isDownloadVoiceUse = isUse;
    }

    /// <summary>
    /// Called on focus changes and by the constructor. A value of false applies the background
    /// rule; true restores sound.
    /// </summary>
    public void OnFocus(bool focus)
    {
        // All focus logic lives in SetBgmOnOff.
        this.SetBgmOnOff(focus);
    }

    /// <summary>
    /// b is true when focused.
    /// </summary>
    private void SetBgmOnOff(bool b)
    {
        // チェックボックスがオフのときだけ消音処理
        if (!PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.PLAY_SOUND_IN_BACKGROUND))
        {
            // Pauses all BGM when focus is lost and resumes it when focus returns.
            Cute.Toolbox.AudioManager.PauseAllBgm(!b);
            // When the background-play preference is on, the function returns without changing
            // anything.
            if (b)
            {
                // On regaining focus, every channel is set from the saved SOUND_MUTE preference,
                // not from whatever mute state each channel had before.
                AllMute(PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SOUND_MUTE));
            }
            else
            {
                // On losing focus, all four channels are muted, including movies.
                AllMute(true);
            }
        }
    }

    /// <summary>
    /// フォーカスチェック
    /// </summary>
    private void CheckFocus()
    {
        // Only acts when unfocused; it never unmutes, which is left to OnFocus(true).
        if (!UIManager.GetInstance().ApplicationHasFocus)
        {
            // Reapplies pause and mute after a play call may have started new music.
            this.SetBgmOnOff(false);
        }
    }

    #endregion
}
