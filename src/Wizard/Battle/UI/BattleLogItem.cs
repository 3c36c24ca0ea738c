/*
 * Drives one row of the battle log window. Setup binds the card, players, managers and owner flag,
 * picks a frame sprite from the card's type and side, fetches the card texture through a shared
 * static cache, and leaves the row inactive. A public Set* method then fills the label, icons and
 * right-hand number through one of the private _SetInner* helpers, each of which also records the
 * LogType that GetPosX and OnClickLog later read. Merge methods such as AddDamageAmount and
 * AddSummonCount parse the text already on the row and rewrite it. Clicks run through OnClickLog,
 * which uses selection fields on BattleLogManager to unselect the previous row before opening a
 * detail panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard.Battle.UI
{
    /// <summary>
    /// バトルログ1行分の表示を行う
    /// </summary>
    public class BattleLogItem : MonoBehaviour
    {
        #region フレーム定義
        /// <summary>
        /// Called once inside _SetInner after _logType has been set. Callers pass anonymous
        /// delegates that capture _card or their own arguments, so the text is built from whatever
        /// _card holds at that moment.
        /// </summary>
        private delegate string FuncDescText();

        /// カード種類
        private enum FrameType
        {
            /// ユニット
            Unit = 0,

            /// フィールド
            Field = 1,

            /// スペル
            Spell = 2,

            /// クラス
            Class = 3,
        }

        /// <summary>
        /// 説明文のスタイル種別
        /// </summary>
        private enum DescStyle
        {
            /// <summary>
            /// The numeric values of Normal, TurnSelf and TurnOpponent index both DESC_COL and
            /// DESC_PIVOT, so the order of those arrays must match this enum.
            /// </summary>
            Normal = 0,

            TurnSelf = 1,

            TurnOpponent = 2,

            /// <summary>
            /// Sentinel for the range checks in _SetupDescStyle and _SetupDescColor. Max itself,
            /// and any value cast from outside 0..2, is ignored by both.
            /// </summary>
            Max = 3
        }

        /// <summary>
        /// テクスチャのオプション
        /// </summary>
        public enum CardTextureOption
        {
            /// <summary>
            /// Default option. It is passed with the card to the texture cache lookup and forwarded
            /// to the buff detail panel, and GetTextureOption returns it unchanged.
            /// </summary>
            Null = 0,

            ForceNormal = 1,

            ForceEvolution = 2,

            DestroyedFollower = 3,
        }

        // フレーム表示タイプ
        private static readonly string[] FRAMESPRITE_SELF = new string[]
        {
            "battle_log_chara_player",
            "battle_log_feeld_player",
            "battle_log_spell_player",
            "battle_log_user_player",
        };
        /// <summary>
        /// Like FRAMESPRITE_SELF, this array is indexed by (int)FrameType, so its entries must stay
        /// in the order Unit, Field, Spell, Class. _SetupFrame chooses it when IsPlayer is false.
        /// </summary>
        private static readonly string[] FRAMESPRITE_OPPONENT = new string[]
        {
            "battle_log_chara_enemy",
            "battle_log_feeld_enemy",
            "battle_log_spell_enemy",
            "battle_log_user_enemy",
        };
        /// <summary>
        /// Used only by _SetupFrameSelect for the selection cursor. There is a single set, so the
        /// cursor sprite depends on the card type but not on which side owns the card.
        /// </summary>
        private static readonly string[] FRAMESPRITE_SELECT = new string[]
        {
            "battle_log_chara_player_on",
            "battle_log_feeld_player_on",
            "battle_log_spell_player_on",
            "battle_log_user_player_on",
        };

        /// 説明文表示色
        private static readonly Color[] DESC_COL = new Color[]
        {
            new Color(255.0f / 255.0f, 253.0f / 255.0f, 235.0f / 255.0f),   // Normal
            new Color(169.0f / 255.0f, 225.0f / 255.0f, 244.0f / 255.0f),   // TurnSelf
            new Color(230.0f / 255.0f, 125.0f / 255.0f, 132.0f / 255.0f),   // TurnOpponent
        };

        /// 説明文表示座標
        private static readonly UIWidget.Pivot[] DESC_PIVOT = new UIWidget.Pivot[]
        {
            UIWidget.Pivot.Left,    // 左寄せ
            UIWidget.Pivot.Center,  // 中央寄せ
            UIWidget.Pivot.Center,  // 中央寄せ
        };

        /// <summary>
        /// Set as the right-hand label's effectColor when _SetInnerOnDamage shows a damage number
        /// such as "-3".
        /// </summary>
        public static readonly Color DAMAGE_LABEL_COLOR = new Color(131f / 255f, 30f / 255f, 0f / 255f, 1f);
        /// <summary>
        /// Set as the right-hand label's effectColor in _SetInnerOnHeal, which always shows the
        /// amount with a leading "+".
        /// </summary>
        public static readonly Color HEAL_LABEL_COLOR = new Color(93f / 255f, 142f / 255f, 110f / 255f, 1f);
        /// <summary>
        /// Tint applied by SetCardTextureColorToGrey. Nothing in this class puts the texture colour
        /// back afterwards.
        /// </summary>
        private static readonly Color32 CARD_COLOR_GREY = new Color32(160, 160, 160, 255);

        #endregion

        public static readonly float LOG_ITEM_HEIGHT = 47f;

        // アイコンのsprite名定義
        public const string BATTLE_LOG_ICON_PLAY = "battle_log_icon_play"; // プレイアイコン
        /// <summary>
        /// These sprite names go to _leftIcon or _rightIcon. IsSameLog compares the sprite names of
        /// both icons, so two rows that show the same icons count as equal on that part of the
        /// check.
        /// </summary>
        public const string BATTLE_LOG_ICON_ENHANCE = "battle_log_icon_enhance"; //強化アイコン
        public const string BATTLE_LOG_ICON_ACCELERATE = "battle_log_icon_accelerate"; //加速アイコン
        public const string BATTLE_LOG_ICON_FIGHT = "battle_log_icon_fight"; //戦闘アイコン
        public const string BATTLE_LOG_ICON_DESTROY = "battle_log_icon_destroy"; //破壊アイコン
        public const string BATTLE_LOG_ICON_NECROMANCE = "battle_log_icon_necromance"; //ネクロマンスアイコン
        public const string BATTLE_LOG_ICON_DRAW = "battle_log_icon_draw"; //ドローアイコン
        public const string BATTLE_LOG_ICON_OVERDRAW = "battle_log_icon_overdraw"; //ドロー溢れアイコン
        public const string BATTLE_LOG_ICON_SUMMON = "battle_log_icon_summon"; //召喚アイコン
        public const string BATTLE_LOG_ICON_BUFF = "battle_log_icon_buff"; //バフアイコン
        public const string BATTLE_LOG_ICON_DEBUFF = "battle_log_icon_debuff"; //デバフアイコン
        public const string BATTLE_LOG_ICON_BANISH = "battle_log_icon_banish"; //除外アイコン

        #region  変数定義

        /// <summary>
        /// GetPosX returns one of these three X offsets. A negative value places the row on the
        /// left, a positive value on the right, and zero centres it.
        /// </summary>
        private const float FRAME_POS_X_LEFT = -30f;    //フレーム座標(左)
        private const float FRAME_POS_X_RIGHT = 30f;    //フレーム座標(右)
        private const float FRAME_POS_X_CENTER = 0f;    //フレーム座標(真ん中)
        /// <summary>
        /// SetTurn adds this value to the label's local Y instead of setting it. Calling SetTurn
        /// twice on the same item therefore shifts the label by -16.
        /// </summary>
        private const float NO_FRAME_TEXT_OFFSET = -8f;      //フレーム非表示時の説明文のYオフセット
        /// <summary>
        /// SetTurn writes this X after it has changed the pivot to Center. Because it is assigned
        /// rather than added, repeated calls leave X at 42.
        /// </summary>
        private const float DESC_LABEL_CENTER_POSITION_X = 42f;  // ターンログのloglabelがcenterにあるとき
        /// <summary>
        /// フレーム
        /// </summary>
        [SerializeField]
        private UISprite _frame = null;

        /// <summary>
        /// フレームのボタンコンポーネント
        /// _frameをイベントリスナーに登録すると、TweenColorのアニメーション時に点滅してしまうため
        /// ボタンコンポーネントは別にもっておく。
        /// </summary>
        [SerializeField]
        private UIButton _frameButton = null;

        /// <summary>
        /// 選択カーソル
        /// </summary>
        [SerializeField]
        private UISprite _selectCursor = null;

        /// <summary>
        /// 選択カーソルのTween
        /// </summary>
        [SerializeField]
        private TweenAlpha _selectTween = null;

        /// <summary>
        /// 分離線
        /// </summary>
        [SerializeField]
        private UISprite _separator = null;

        /// <summary>
        /// カードテクスチャ
        /// </summary>
        [SerializeField]
        private UITexture _cardTexture = null;

        /// <summary>
        /// 説明文
        /// </summary>
        [SerializeField]
        private UILabel _desc = null;

        /// <summary>
        /// 所持枚数
        /// </summary>
        [SerializeField]
        private UILabel _num = null;

        /// <summary>
        /// ロガーの座標情報
        /// </summary>
        [SerializeField]
        private Transform _locator = null;

        /// <summary>
        /// 数値情報
        /// </summary>
        [SerializeField]
        private UILabel _rightText = null;

        /// <summary>
        /// 左アイコン情報
        /// </summary>
        [SerializeField]
        private UISprite _leftIcon = null;

        /// <summary>
        /// 右アイコン情報
        /// </summary>
        [SerializeField]
        private UISprite _rightIcon = null;

        /// <summary>
        /// 交戦時のログに表示される「⚔」
        /// </summary>
        [SerializeField]
        private Transform _fightIcon = null;

        /// <summary>
        /// フレームがOPENになっているとき、1行開けをする。
        /// LogWindowでフレームの表示をしていると境界線並び順警告がでるので、「_frame」と同一のオブジェクトにすることはできない。
        /// そのため、サブオブジェクトに配置してそれを制御する。
        /// </summary>
        [SerializeField]
        private GameObject _dammyFrame = null;

        /// <summary>
        /// 効果で入手するバフかどうか
        /// </summary>
        [SerializeField]
        private bool isBuff;

        // プレイヤー情報
        private BattlePlayer _battlePlayer = null;

        // バトル画面管理クラス
        private BattleManagerBase _battleMgr = null;

        // ログマネージャ
        private BattleLogManager _battleLogMgr = null;
        /// <summary>
        /// バトルカード情報
        /// </summary>
        private BattleCardBase _card = null;

        /// <summary>
        /// 詳細時に表示するカード
        /// 表示内容に何かしら必要なので、CardBaseではなくBattleCardBaseとして保持してます。
        /// </summary>
        private BattleCardBase _detailCard = null;

        // ログ種別
        private LogType _logType = LogType.Null;

        /// <summary>
        /// カードを出したのが自分かどうか
        /// </summary>
        private bool _isOwner;

        /// <summary>
        /// スキル情報
        /// </summary>
        private SkillBase _logSkill = null;

        /// テクスチャが使用するオプション。
        private CardTextureOption _textureOption = CardTextureOption.Null;

        // ロボ専用
        // ロボの裏スキルで付与したバフかどうか
        // バフを付与するのはターン開始時なので
        // 効果による付与と区別のつかない形になる。
        // そこでこのフラグを立て、ログを表示させる
        private bool _isRobBuff = false;

        /// <summary>
        /// Set through SetDivergenceId. It is read only on the buff-detail branch of OnClickLog,
        /// where it is passed to ShowDetailPanel.
        /// </summary>
        public string DivergenceId { get; private set; }

        #endregion

        #region ヘッダーテクスチャキャッシュ
        /// <summary>
        /// ヘッダーテクスチャキャッシュをクリアする。
        /// </summary>
        public static void ClearHeaderTextureCache()
        {
            // The cache is static and shared by every row, so clearing it affects all items. Rows
            // that are already set up keep the textures they have been given.
            BattleLogTextureCache.Clear();
        }

        /// <summary>
        /// ヘッダーテクスチャキャッシュ数を取得する。
        /// </summary>
        public static int GetHeaderTextureCacheNum()
        {
            // Reports the size of the same static cache that _SetupCardTexture reads from and
            // writes to.
            return BattleLogTextureCache.GetCachedTextureNum();
        }

        /// <summary>
        /// 利用するテクスチャのオプション情報を返す
        /// </summary>
        /// <returns></returns>
        public CardTextureOption GetTextureOption()
        {
            // Returns the option that Setup stored. OnClickLog forwards the same value to the buff
            // detail panel.
            return _textureOption;
        }
        #endregion

        void Start()
        {
        }

        /// <summary>
        /// カード実行時に自分のカードかどうかを返す
        /// </summary>
        /// <returns></returns>
        public bool IsOwner()
        {
            return _isOwner;
        }

        /// <summary>
        /// カード情報を取得
        /// </summary>
        public BattleCardBase GetCard()
        {
            return _card;
        }

        /// <summary>
        /// 詳細表示時に表示するカードを取得。
        /// ない場合は、GetCardの結果を返す
        /// </summary>
        public BattleCardBase GetDetailCard()
        {
            // A detail card given to Setup takes priority. Without one, the fallback is _card,
            // which ReplaceDeckSummonLogCard, _SetInnerOnDamage and _SetInnerOnHeal may have
            // replaced after Setup.
            if (_detailCard != null)
            {
                return _detailCard;
            }
            // Falls back to GetCard, so the result is null only when both cards are null.
            return GetCard();
        }

        /// <summary>
        /// スキルを取得
        /// </summary>
        public SkillBase GetLogSkill()
        {
            return _logSkill;
        }

        /// <summary>
        /// ログアイテムが発生させたスキル情報を設定
        /// </summary>
        /// <param name="skill"></param>
        public void SetLogSkill(SkillBase skill)
        {
            // The stored skill feeds IsSameLog through IsSameSkillOwner. Many Set* methods
            // overwrite it with their own skill argument.
            _logSkill = skill;
        }

        /// <summary>
        /// ログアイテムの分岐先を設定する
        /// </summary>
        /// <param name="divergenceId"></param>
        public void SetDivergenceId(string divergenceId)
        {
            DivergenceId = divergenceId;
        }

        /// <summary>
        /// ロケーターを取得
        /// 取得用のメソッドでGetLocator()
        /// </summary>
        public Transform GetLocator()
        {
            return _locator;
        }

        /// <summary>
        /// ログの種類を取得
        /// </summary>
        public LogType GetLogType()
        {
            return _logType;
        }

        /// <summary>
        /// Written by _SetupFrame, either from the explicit isPlayer argument or from
        /// card.IsPlayer. When Setup receives a null card, the value from any earlier Setup is
        /// kept.
        /// </summary>
        public bool IsPlayer
        {
            get;
            set;
        }

        /// <summary>
        /// xの座標を返す
        /// //座標　 -30 ;左 30;右
        /// </summary>
        public float GetPosX()
        {
            // Depends only on _logType. Right after Setup the type is LogType.Null, which falls to
            // the default case, so a row whose Set* method has not yet run reports 30 (the right
            // side).
            switch (_logType)
            {
                // 左出現
                case LogType.Turn:
                case LogType.Cost:
                case LogType.MulliganChanged:
                case LogType.Heal:
                case LogType.PlayChoice:    // 自分視点で運命操作を集計する
                case LogType.Attack:
                case LogType.Play:
                case LogType.WhenPlay:
                case LogType.WhenDestroy:
                case LogType.WhenLeave:
                case LogType.OtherEffect:
                case LogType.Enhance:
                case LogType.Accelerate:
                case LogType.Crystallize:
                case LogType.OverDrawOnTurnStartDraw:
                case LogType.Evolution:
                case LogType.AwakeByTurnStart:
                case LogType.BerserkByWar:
                case LogType.Fusion:
                case LogType.Geton:
                    // Every type listed above shares this left position, including WhenPlay,
                    // OtherEffect and OverDrawOnTurnStartDraw, all of which are also reached
                    // through the skill-timing and _SetInner paths.
                    return FRAME_POS_X_LEFT;
                // 中央出現
                case LogType.BattleLogCardList:
                    // Only BattleLogCardList is centred. DeckSummonCardList and FusionInfoList are
                    // not listed, so they take the default right position.
                    return FRAME_POS_X_CENTER;
                // 右出現
                default:
                    // Covers every other type, including OverDraw, DrawCard, the damage and
                    // heal-skill types, and all types set through _SetInnerOnSkillTarget.
                    return FRAME_POS_X_RIGHT;
            }
        }

        /// <summary>
        /// ログの分離線RoundをObjectとして保持
        /// 取得用のメソッドでGetSeparator()
        /// </summary>
        public GameObject GetSeparator()
        {
            // Returns the separator's GameObject so the caller can toggle it directly. SetTurn and
            // SetCost turn it on, and the other setup helpers turn it off.
            return _separator.gameObject;
        }

        /// <summary>
        /// ログの表示を設定する
        /// </summary>
        /// <param name="card">アイテムの種類</param>
        public void Setup(BattleCardBase card, BattlePlayer battlePlayer, BattleManagerBase battleMgr, BattleLogManager battleLogMng, bool isOwner, CardTextureOption textureOption = CardTextureOption.Null, BattleCardBase detailCard = null, bool? isPlayer = null, bool isRobBuff = false)
        {
            // Setup overwrites every piece of per-row state. This lets an item that has been set
            // up before be set up again, but labels and icons that earlier Set* calls switched on
            // are not switched off here.
            _card = card;
            _detailCard = detailCard;
            _battlePlayer = battlePlayer;
            _battleMgr = battleMgr;
            _battleLogMgr = battleLogMng;
            _isOwner = isOwner;
            // Cleared here so that the Set* call that follows assigns the real type. Until then,
            // GetPosX and OnClickLog treat the row as LogType.Null.
            _logType = LogType.Null;
            _textureOption = textureOption;
            _isRobBuff = isRobBuff;

            // The row is left hidden. Nothing in this class activates it again, so the caller must
            // show it once the Set* call has finished.
            gameObject.SetActive(false);

            // Clearing before adding means that running Setup again on the same object keeps a
            // single OnClickLog handler instead of adding another one each time.
            _frameButton.onClick.Clear();
            _frameButton.onClick.Add(new EventDelegate(OnClickLog));

            // The frame is chosen before the texture. With a null card both helpers return early,
            // so the previous frame sprite and texture stay in place.
            _SetupFrame(card, isPlayer);
            _SetupCardTexture(card, textureOption);

            // isBuff is a serialized flag. Buff-style rows show the card name straight away, while
            // other rows start empty and get their text from a later Set* call.
            _desc.text = isBuff ? BattleLogUtility.GetCardName(card) : "";
            _num.text = "";

            //Atlasの再設定
            UIManager.GetInstance().AttachAtlas(gameObject);

            // イベント発火
            UIEventListener.Get(_frame.gameObject).onDragStart = this._battleLogMgr._logWindow.LogOnDragStart;
            // Drag events on the frame are forwarded to the log window, so a drag that starts on a
            // row still reaches the window. These are plain assignments, so running Setup again
            // replaces the handlers instead of adding more.
            UIEventListener.Get(_frame.gameObject).onDrag = this._battleLogMgr._logWindow.LogOnDrag;
            UIEventListener.Get(_frame.gameObject).onDragEnd = this._battleLogMgr._logWindow.LogOnDragEnd;
        }

        /// <summary>
        /// デッキ召喚カードログのカードを置き換える
        /// </summary>
        public void ReplaceDeckSummonLogCard(BattleCardBase deckSummonCard)
        {
            // A null card keeps the current _card. Only _card changes; the frame sprite and
            // texture chosen in Setup are left as they are.
            if (deckSummonCard == null)
            {
                return;
            }

            _card = deckSummonCard;
        }

        /// <summary>
        /// デッキ召喚カードログのカードを置き換える
        /// </summary>
        public void ReplaceDeckSummonLogCard(List<BattleCardBase> deckSummonCards)
        {
            // A null or empty list leaves _card unchanged.
            if (deckSummonCards == null || !deckSummonCards.Any())
            {
                return;
            }

            // 同名カードを複数回設置している場合を考慮し
            // すでにデッキにいないカードは除く
            var deckSummonCard = deckSummonCards.FirstOrDefault(c => c.IsInDeck);
            // The list is searched in order for the first card still in the deck. For example,
            // with [A (already drawn), B (in deck)], B becomes _card. When no card is in the deck,
            // _card is unchanged.
            if (deckSummonCard == null)
            {
                return; // すでにデッキから離脱したカードは対象外
            }

            _card = deckSummonCard;
        }

        /// <summary>
        /// カードテクスチャをキャッシュから取得して更新する。
        /// キャッシュになければ、通常テクスチャで更新する。
        /// </summary>
        private void _SetupCardTexture(BattleCardBase card, CardTextureOption textureOption)
        {
            // Without a card there is nothing to look up, so the texture set on an earlier Setup
            // stays.
            if (card == null)
            {
                return;
            }

            // The lookup uses both the card and the option, so the same card can give different
            // results for ForceNormal and ForceEvolution.
            _cardTexture.mainTexture = BattleLogTextureCache.GetCachedTexture(card, textureOption);

            // キャッシュになければ、テクスチャを設定する
            if (null == _cardTexture.mainTexture)
            {
                // On a miss, the UITexture itself is passed to CacheTexture along with the card
                // and option.
                BattleLogTextureCache.CacheTexture(card, textureOption, _cardTexture);
            }
        }

        /// <summary>
        /// ログのフレーム表示を行う
        /// </summary>
        private void _SetupFrame(BattleCardBase card, bool? isPlayer = null, bool isOpponentAllHandSpellCostChange = false)
        {
            // ログカードを見えるよう相手の全ての手札カードのコスト変化がきた場合
            if (isOpponentAllHandSpellCostChange == true)
            {
                // This branch runs before the null check and uses the Unit entry of the self
                // frames through the early return in _GetFrameSpriteName, so card is never
                // dereferenced and may be null here.
                _frame.spriteName = _GetFrameSpriteName(card, FRAMESPRITE_SELF, true);
                return;
            }

            // カードがない場合は処理を抜ける
            if (card == null)
            {
                return;
            }

            // An explicit isPlayer wins over the card. For example, Setup(..., isPlayer: false) on
            // the player's own card gives IsPlayer false and the enemy frame.
            this.IsPlayer = isPlayer != null ? (bool)isPlayer : card.IsPlayer;

            _frame.spriteName = _GetFrameSpriteName(card, this.IsPlayer ? FRAMESPRITE_SELF : FRAMESPRITE_OPPONENT);
        }

        /// <summary>
        /// ログのフレーム選択カーソル表示を行う
        /// </summary>
        private void _SetupFrameSelect(BattleCardBase card)
        {
            if (card == null)
            {
                return;
            }

            // Only the sprite name changes here. OnClickLog turns on the cursor object and starts
            // its tween before calling this method.
            _selectCursor.spriteName = _GetFrameSpriteName(card, FRAMESPRITE_SELECT);
        }

        /// <summary>
        /// フレームのスプライト名を取得
        /// </summary>
        /// <param name="card">対象のカード</param>
        /// <param name="spriteNameList">スプライト名リスト</param>
        /// <param name="isOpponentAllHandSpellCostChange"> 相手の全ての手札カードのコスト変化かどうか</param>
        /// <returns>スプライト名</returns>
        private string _GetFrameSpriteName(BattleCardBase card, string[] spriteNameList, bool isOpponentAllHandSpellCostChange = false)
        {
            // When the flag is set, the method returns the Unit entry without reading card.
            if(isOpponentAllHandSpellCostChange == true)
            {
                return spriteNameList[(int)FrameType.Unit];
            }

            FrameType returnNum = FrameType.Unit;

            // The mapping is: NORMAL and EVOLUTION give Unit, FIELD and CHANT_FIELD give Field,
            // SPELL gives Spell, CLASS gives Class, and any other CharType gives Unit. Outside the
            // early-return case, card must be non-null.
            switch (card.BaseParameter.CharType)
            {
                case CardBasePrm.CharaType.NORMAL:
                case CardBasePrm.CharaType.EVOLUTION:
                    returnNum = FrameType.Unit;
                    break;
                case CardBasePrm.CharaType.FIELD:
                case CardBasePrm.CharaType.CHANT_FIELD:
                    returnNum = FrameType.Field;
                    break;
                case CardBasePrm.CharaType.SPELL:
                    returnNum = FrameType.Spell;
                    break;
                case CardBasePrm.CharaType.CLASS:
                    returnNum = FrameType.Class;
                    break;
                default:
                    returnNum = FrameType.Unit;
                    break;
            }

            // 配列のそれぞれのスプライト名を返す
            return spriteNameList[(int)returnNum];
        }

        /// <summary>
        /// 説明文のスタイルを設定
        /// </summary>
        private void _SetupDescStyle(DescStyle style)
        {
            // DESC_COL and DESC_PIVOT each hold three entries. The guard keeps the index within
            // 0..2 and otherwise leaves both colour and pivot unchanged.
            if (style < DescStyle.Normal || DescStyle.Max <= style)
            {
                return;
            }

            // Colour and pivot come from the same index. Normal gives left alignment, and both
            // turn styles give centre alignment.
            _desc.color = DESC_COL[(int)style];
            _desc.pivot = DESC_PIVOT[(int)style];
        }

        /// <summary>
        /// 説明文のスタイルを設定
        /// </summary>
        private void _SetupDescColor(DescStyle style)
        {

            // Same guard as _SetupDescStyle, but only the colour is applied, so the label's
            // current pivot stays as it is.
            if (style < DescStyle.Normal || DescStyle.Max <= style)
            {
                return;
            }
            _desc.color = DESC_COL[(int)style];
        }

        /// <summary>
        /// ターン情報の設定を行う
        /// </summary>
        /// <param name="isSelfTurn">自分のターンならtrue、相手のターンでfalse</param>
        public void SetTurn(bool isSelfTurn)
        {
            // Turn rows have no frame sprite and no card image. Only the separator and a coloured,
            // centred label are shown.
            _logType = LogType.Turn;

            // フレーム非表示
            _frame.spriteName = "";

            // 分裂線を表示する
            _separator.gameObject.SetActive(true);

            // ターン表示ではカード画像使用しない
            _cardTexture.gameObject.SetActive(false);

            // 文言をセットアップ
            _desc.text = BattleLogUtility.BuildTextTurn(isSelfTurn);

            // Descのオフセット調整
            _desc.transform.localPosition += new Vector3(0f, NO_FRAME_TEXT_OFFSET, 0f);

            // This must run before the X override below, because the pivot changes to Center here
            // and the fixed X of 42 is set for that pivot.
            _SetupDescStyle(isSelfTurn ? DescStyle.TurnSelf : DescStyle.TurnOpponent);

            //ターンログの"●のあとのの改行を治す処理"
            Vector3 tempPosition = _desc.transform.localPosition;
            // Only X is replaced. The Y that already includes NO_FRAME_TEXT_OFFSET is kept from
            // the step above.
            tempPosition.x = DESC_LABEL_CENTER_POSITION_X;
            _desc.transform.localPosition = tempPosition;
        }

        /// <summary>
        /// Does not go through _SetInner, so no icon or right text is touched. Only the colour
        /// changes and the pivot stays as it is, with TurnSelf colour when isPlayer is true.
        /// </summary>
        public void SetCost(int cost, bool isPlayer)
        {
            _logType = LogType.Cost;

            // コスト回復時、分裂線を表示する
            _separator.gameObject.SetActive(true);

            // The cost text comes from BattleLogUtility and the label shows it unwrapped.
            _desc.text = BattleLogUtility.BuildTextCost(cost);
            _SetupDescColor(isPlayer ? DescStyle.TurnSelf : DescStyle.TurnOpponent);
        }

        /// <summary>
        /// ログの表示を設定する
        /// </summary>
        /// <param name="logType">ログの種類</param>
        /// <param name="funcText">説明文を取得する関数</param>
        /// <param name="rightValueText">右テキスト情報</param>
        private void _SetInner(LogType logType, FuncDescText funcText, string rightValueText = "")
        {
            // The type is set before funcText runs, so the delegate sees the new _logType. The
            // text and _logType are reassigned on every call.
            _logType = logType;
            // The raw text is passed together with the label to Global.GetConvertWrapText, and the
            // result is what is displayed.
            _desc.text = Global.GetConvertWrapText(_desc, funcText());
            _SetupDescStyle(DescStyle.Normal);
            // Ordinary rows hide the separator. Only the turn and cost rows show it.
            _separator.gameObject.SetActive(false);

            // 種類に応じたアイコン表示
            switch (logType)
            {
                // Only Play, DrawCard, OverDraw, OverDrawOnTurnStartDraw and Crystallize switch
                // the left icon on. Every other type, including WhenPlay passed through SetPlay,
                // leaves the icon as it was.
                case LogType.Play:
                    _leftIcon.gameObject.SetActive(true);
                    _leftIcon.spriteName = BATTLE_LOG_ICON_PLAY;
                    break;
                case LogType.DrawCard:
                    _leftIcon.gameObject.SetActive(true);
                    _leftIcon.spriteName = BATTLE_LOG_ICON_DRAW;
                    break;
                case LogType.OverDraw:
                case LogType.OverDrawOnTurnStartDraw:
                    _leftIcon.gameObject.SetActive(true);
                    _leftIcon.spriteName = BATTLE_LOG_ICON_OVERDRAW;
                    break;
                // Crystallize uses the accelerate sprite, just as UpdateLogType does.
                case LogType.Crystallize:
                    _leftIcon.gameObject.SetActive(true);
                    _leftIcon.spriteName = BATTLE_LOG_ICON_ACCELERATE;
                    break;
                // Enhance and Accelerate set no icon on this path. Their icons are applied by
                // UpdateLogType.
                case LogType.Enhance:
                    break;
                case LogType.Accelerate:
                    break;
                default:
                    break;
            }

            // ステータスの作成
            if (rightValueText != string.Empty)
            {
                _rightText.gameObject.SetActive(true);
                _rightText.text = rightValueText;
            }
        }

        /// <summary>
        /// スキル実行等のタイミングによるログの表示を設定する(対象が自分)
        /// 　スキル実行ログや死滅ログ等
        /// </summary>
        /// <param name="logType">ログタイプ</param>
        ///  <param name="skill">使用スキル</param>
        private void _SetInnerOnSkillTiming(LogType logType, SkillBase skill)
        {
            // The label text always comes from _card through BuildTextTimingCallSkill, whatever
            // the type is.
            _logType = logType;

            FuncDescText funcText = delegate()
            {
                return BattleLogUtility.BuildTextTimingCallSkill(_card);
            };

            _desc.text = Global.GetConvertWrapText(_desc, funcText());
            _SetupDescStyle(DescStyle.Normal);
            _separator.gameObject.SetActive(false);

            // 種類に応じたアイコン表示
            UpdateLogType(logType);

            //追記(ネクロマンスログのため)
            if (skill != null)
            {
                // The necromance icon appears when any preprocess of the skill is a
                // SkillPreprocessNecromance. A null skill, as passed by SetOpenCard, skips the
                // check.
                if (skill.PreprocessList.Any(s => s is SkillPreprocessNecromance))
                {
                    this._rightIcon.gameObject.SetActive(true);
                    this._rightIcon.spriteName = BATTLE_LOG_ICON_NECROMANCE;
                }
            }
        }

        /// <summary>
        /// Public so that a caller can retag a row that is already built. It sets _logType and
        /// switches on the left icon for five types. It never hides an icon, so other types keep
        /// whatever icon was already showing.
        /// </summary>
        public void UpdateLogType(LogType logType)
        {
            _logType = logType;

            switch (logType)
            {
                case LogType.Enhance:
                    this._leftIcon.gameObject.SetActive(true);
                    this._leftIcon.spriteName = BATTLE_LOG_ICON_ENHANCE;
                    break;
                case LogType.Accelerate:
                    this._leftIcon.gameObject.SetActive(true);
                    this._leftIcon.spriteName = BATTLE_LOG_ICON_ACCELERATE;
                    break;
                case LogType.Crystallize:
                    this._leftIcon.gameObject.SetActive(true);
                    this._leftIcon.spriteName = BATTLE_LOG_ICON_ACCELERATE;
                    break;
                case LogType.WhenPlay:
                    this._leftIcon.gameObject.SetActive(true);
                    this._leftIcon.spriteName = BATTLE_LOG_ICON_PLAY;
                    break;
                // ReserveToken reuses the buff sprite.
                case LogType.ReserveToken:
                    _leftIcon.gameObject.SetActive(true);
                    _leftIcon.spriteName = BATTLE_LOG_ICON_BUFF;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// ネクロマンスアイコンを追加する
        /// </summary>
        public void AddNecromanceLog()
        {
            // Unlike the check in _SetInnerOnSkillTiming, this adds the icon unconditionally and
            // replaces any sprite the right icon already had.
            _rightIcon.gameObject.SetActive(true);
            _rightIcon.spriteName = BATTLE_LOG_ICON_NECROMANCE;
        }

        /// <summary>
        /// スキル実行等のダメージによるログの表示を設定する(対象がダメージを受けたカード)
        /// </summary>
        /// <param name="logType">ログタイプ</param>
        /// <param name="afterCard">ダメージを受けた後のカード情報</param>
        /// <param name="damageNum">ダメージ量</param>
        private void _SetInnerOnDamage(LogType logType, BattleCardBase afterCard, int damageNum)
        {
            // The text is built from _card before the class swap below, so the label shows the
            // name of the card object that was passed to Setup.
            _logType = logType;

            FuncDescText funcText = delegate()
            {
                return BattleLogUtility.GetCardName(_card);
            };

            _desc.text = Global.GetConvertWrapText(_desc, funcText());
            _SetupDescStyle(DescStyle.Normal);
            _separator.gameObject.SetActive(false);

            // For a class card, _card is replaced with the owner's current Class object. Later
            // clicks and GetCard then use that object rather than the one given to Setup.
            if (_card.IsClass)
            {
                _card = _card.SelfBattlePlayer.Class;
            }

            // 種類に応じたアイコン表示
            switch (logType)
            {
                // AttackCounter shows the crossed-swords object and DamageSkill shows the debuff
                // icon. Attack and the other types add no left-side marker here.
                case LogType.AttackCounter:
                    this._fightIcon.gameObject.SetActive(true);
                    break;
                case LogType.DamageSkill:
                    this._leftIcon.gameObject.SetActive(true);
                    this._leftIcon.spriteName = BATTLE_LOG_ICON_DEBUFF;
                    break;
                default:
                    break;
            }

            // ダメージを受けたカードのログ情報作成(ダメージを受けた時の数値を表示)
            if (afterCard.IsDead)
            {
                // 死滅したカードを検出
                BattleCardBase findCard = null;
                // The cemetery and banish lists are combined and searched by Index. If no match is
                // found, the row shows neither a death icon nor a number.
                var checkCards = afterCard.SelfBattlePlayer.CemeteryList.ToList();
                checkCards.AddRange(afterCard.SelfBattlePlayer.BanishList);
                findCard = checkCards.FirstOrDefault(c => c.Index == afterCard.Index);

                // 死滅アイコン表示
                if (findCard != null)
                {
                    _rightIcon.gameObject.SetActive(true);

                    // BanishDestroy on the matched card selects the banish sprite over the destroy
                    // sprite.
                    if (findCard.DeathTypeInfo.BanishDestroy)
                    {
                        _rightIcon.spriteName = BATTLE_LOG_ICON_BANISH;
                    }
                    else
                    {
                        _rightIcon.spriteName = BATTLE_LOG_ICON_DESTROY;
                    }
                }
            }
            else
            {
                // -1 means no number is shown. SetAttack passes it when isDamageDraw is false. For
                // example, Life 5 before and 2 after gives damageNum 3 and the text "-3"; a damage
                // of 0 shows "-0".
                if (damageNum != -1)
                {
                    _rightText.effectColor = DAMAGE_LABEL_COLOR;
                    _rightText.gameObject.SetActive(true);
                    _rightText.text = "-" + damageNum.ToString();
                }
            }
        }

        /// <summary>
        /// スキル実行等の回復によるログの表示を設定する(対象が回復を受けたカード)
        /// </summary>
        /// <param name="logType">ログタイプ</param>
        /// <param name="healNum">回復量</param>
        private void _SetInnerOnHeal(LogType logType, int healNum = -1)
        {
            // The text is built from _card before the class swap below, as in _SetInnerOnDamage.
            _logType = logType;

            FuncDescText funcText = delegate()
            {
                return BattleLogUtility.GetCardName(_card);
            };

            _desc.text = Global.GetConvertWrapText(_desc, funcText());
            _SetupDescStyle(DescStyle.Normal);
            _separator.gameObject.SetActive(false);

            if (_card.IsClass)
            {
                _card = _card.SelfBattlePlayer.Class;
            }

            // スキルによる回復のみアイコン表示
            if (logType == LogType.HealSkill)
            {
                // Only HealSkill gets the buff icon. A plain Heal row shows only the number.
                _leftIcon.gameObject.SetActive(true);
                _leftIcon.spriteName = BATTLE_LOG_ICON_BUFF;
            }

            // The right text is always shown with a plus sign, so healNum 3 becomes "+3".
            _rightText.effectColor = HEAL_LABEL_COLOR;
            _rightText.gameObject.SetActive(true);
            _rightText.text = "+" + healNum.ToString();
        }

        /// <summary>
        /// スキル実行等のタイミングによるログの表示を設定する(対象がいるとき)
        ///  　カード移動系,やバフ系など
        /// </summary>
        /// <param name="logType">ログタイプ</param>
        /// <param name="isMinus">マイナスかどうか(デフォルトはプラス)</param>
        /// <param name="logText">ログのテキスト。未入力時は、カード名。</param>
        /// <param name="rightValueText">右側のテキスト。未入力時は表示しない。</param>
        private void _SetInnerOnSkillTarget(LogType logType, bool isMinus = false, string logText = null, string rightValueText = null)
        {
            // This helper covers most skill-driven rows. It always turns on the left icon, and it
            // adds a right icon depending on death or banish.
            _logType = logType;

            // A null logText falls back to the card name. Callers such as SetSummon pass a
            // prebuilt text that includes the count.
            if (logText == null)
            {
                logText = BattleLogUtility.GetCardName(_card);
            }

            _desc.text = Global.GetConvertWrapText(_desc, logText);
            _SetupDescStyle(DescStyle.Normal);
            _separator.gameObject.SetActive(false);

            // ステータスの作成
            _leftIcon.gameObject.SetActive(true);

            // 種類に応じた左アイコンの表示を行う
            switch (logType)
            {
                //召喚
                case LogType.Summon:
                    // Summon, OverDraw, DrawToken and OpenDrawCard have fixed sprites. Every other
                    // type takes buff or debuff from isMinus.
                    _leftIcon.spriteName = BATTLE_LOG_ICON_SUMMON;
                    break;
                case LogType.OverDraw:
                    _leftIcon.spriteName = BATTLE_LOG_ICON_OVERDRAW;
                    break;
                case LogType.DrawToken:
                case LogType.OpenDrawCard:
                    _leftIcon.spriteName = BATTLE_LOG_ICON_DRAW;   //ドロー
                    break;
                default:
                    // For example, SetDestroy and SetDiscardCard pass isMinus true and get the
                    // debuff icon, while SetEP passes nothing and gets the buff icon.
                    _leftIcon.spriteName = isMinus ? BATTLE_LOG_ICON_DEBUFF : BATTLE_LOG_ICON_BUFF;    //デバフ(バフ)
                    break;
            }

            // 死滅の記録があるなら、死滅アイコンも表示する
            if (_card.IsDead)
            {
                // ログ種別がチャントカウント、義体回収の場合は死滅アイコン非表示
                if (logType == LogType.ChantCount || logType == LogType.GetonIngredient)
                {
                    // The empty statement is intentional. ChantCount and GetonIngredient rows get
                    // no death icon even when the card is dead, and any right icon set earlier is
                    // left as it is.
                    ;
                }
                else if (_card.DeathTypeInfo.BanishDestroy)
                {
                    this._rightIcon.gameObject.SetActive(true);
                    this._rightIcon.spriteName = BATTLE_LOG_ICON_BANISH;
                }
                else
                {
                    this._rightIcon.gameObject.SetActive(true);
                    this._rightIcon.spriteName = BATTLE_LOG_ICON_DESTROY;
                }
            }
            // ログ種別が除外のみの場合は
            // 除外アイコンを表示してデバフ(バフ)アイコンを変更する
            else
            {
                // Reached only for cards that are not dead. BanishHand and Banish add the banish
                // icon and set the left icon again from isMinus. The other types get no right
                // icon.
                if (logType == LogType.BanishHand || logType == LogType.Banish)
                {
                    this._rightIcon.gameObject.SetActive(true);
                    this._rightIcon.spriteName = BATTLE_LOG_ICON_BANISH;
                    _leftIcon.spriteName = isMinus ? BATTLE_LOG_ICON_DEBUFF : BATTLE_LOG_ICON_BUFF;
                }
            }

            // 右側の表示
            if (rightValueText != null && rightValueText != string.Empty)
            {
                // Both null and empty hide the right text, so a dead-card SetBuffAdd, which passes
                // string.Empty, shows only icons.
                this._rightText.gameObject.SetActive(true);
                _rightText.text = rightValueText;
            }
        }

        /// <summary>
        /// 右側の数値に引数の数値を加算する
        /// </summary>
        /// <param name="addValue">加算する数値</param>
        public void AddUpRightValue(int addValue)
        {
            // 入力値を整数型にコンバートして加算
            int rightValue = int.Parse(this._rightText.text);
            // The current right text must be a signed integer or int.Parse throws. For example,
            // "+2" with addValue -5 gives -3 and the text "-3", and a result of zero is shown as
            // "0".
            rightValue = rightValue + addValue;

            // Only positive totals get an explicit plus sign. Negative totals keep the minus sign
            // from the integer's ToString.
            string rightValueText = rightValue > 0 ? "+" + rightValue : "" + rightValue;

            this._rightText.text = rightValueText;
        }

        /// <summary>
        /// ダメージログを破壊に変更する
        /// ・紅蓮で0ダメージ(パワー0)を当てた場合使用
        /// </summary>
        public void ChangeDamageLogToDestroy()
        {
            // Shows the destroy icon and hides the number. The label and left icon stay as they
            // are.
            this._rightIcon.gameObject.SetActive(true);
            this._rightIcon.spriteName = BATTLE_LOG_ICON_DESTROY;
            this._rightText.gameObject.SetActive(false);
        }

        /// <summary>
        /// 右側のダメージまたは回復量に引数のダメージまたは回復量を加算する
        /// </summary>
        /// <param name="damage">加算するダメージ量または回復量</param>
        /// <param name="isDamage">trueなら加算するのはダメージ量・falseなら加算するのは回復量</param>
        public void AddDamageAmount(int damage, bool isDamage)
        {
            // The shown text is parsed with its sign. For damage, "-3" plus damage 2 gives -3 - 2
            // = -5 and the text "-5". For healing, "+3" plus 2 gives 5 and the text "+5".
            int damageAmount = isDamage ? int.Parse(this._rightText.text) - damage : int.Parse(this._rightText.text) + damage;

            string damageAmountText = string.Empty;

            // A non-negative result gets its sign from isDamage. A negative result keeps the minus
            // from ToString, so damage totals normally take the else branch.
            if (damageAmount >= 0)
            {
                damageAmountText = isDamage ? "-" + damageAmount : "+" + damageAmount;
            }
            else
            {
                damageAmountText = "" + damageAmount;
            }

            this._rightText.text = damageAmountText;
        }

        /// <summary>
        /// 説明文の枚数に加算する
        /// </summary>
        /// <param name="summonCount">足す数</param>
        public void AddSummonCount(int summonCount)
        {
            // Everything after the last '×' is parsed as the current count, which defaults to 1
            // when the label has no '×'. For example, a label ending "×2" with summonCount 1
            // becomes 3 and is rebuilt by GetCardWithCountText without wrapping.
            string[] labelList = this._desc.text.Split('×');
            int oldCount = 1;
            if (1 < labelList.Length)
            {
                // The last segment must parse as an integer, or int.Parse throws.
                oldCount = int.Parse(labelList[labelList.Length - 1]);
            }
            oldCount += summonCount;
            this._desc.text = BattleLogUtility.GetCardWithCountText(_card, oldCount);
        }

        /// <summary>
        /// カード情報のログの表示を設定する
        /// </summary>
        /// <param name="logType">ログタイプ</param>
        private void _SetInnerCard(LogType logType)
        {
            // The raw BaseParameter.CardName is used instead of BattleLogUtility.GetCardName, and
            // the count label is hidden.
            _logType = logType;
            _desc.text = Global.GetConvertWrapText(_desc, _card.BaseParameter.CardName);
            _SetupDescStyle(DescStyle.Normal);

            // カード情報にする場合、所持枚数と分離線を隠す
            _num.gameObject.SetActive(false);
            _separator.gameObject.SetActive(false);
        }

        /// <summary>
        /// カード情報のログの表示を設定する
        /// </summary>
        /// <param name="logType">ログタイプ</param>
        /// <param name="num">所持枚数</param>
        private void _SetInnerCard(LogType logType, int num)
        {
            _logType = logType;
            _desc.text = Global.GetConvertWrapText(_desc, _card.BaseParameter.CardName);
            // The count overload writes "×N" into _num but does not change its active state,
            // unlike the overload above, which hides it.
            this.UpdateBattleLogCardCount(num);
            _SetupDescStyle(DescStyle.Normal);

            // The separator is hidden here just as in the overload without a count.
            _separator.gameObject.SetActive(false);
        }

        /// <summary>
        /// バトルログで確認できるカードのログ情報
        /// </summary>
        /// <param name="num">枚数</param>
        public void SetBattleLogCardList(int num = 1)
        {
            // BattleLogCardList is the only type GetPosX centres, and OnClickLog opens it with the
            // DESTROYLOG request.
            _SetInnerCard(LogType.BattleLogCardList, num);
        }

        /// <summary>
        /// デッキ召喚で生成したカードの情報
        /// </summary>
        public void SetDeckSummonCardList(int num = 1)
        {
            // OnClickLog maps DeckSummonCardList to the DECK_SUMMON_CARD_LIST request. GetPosX
            // places it on the right.
            _SetInnerCard(LogType.DeckSummonCardList, num);
        }

        /// <summary>
        /// 融合情報で確認できるカードのログ情報
        /// </summary>
        public void SetFusionInfoList()
        {
            // The count label is hidden for these rows, and a click falls through to the default
            // BATTLELOG request.
            _SetInnerCard(LogType.FusionInfoList);
        }

        /// <summary>
        /// BattleLogCardList と DeckSummonCardList の所持枚数数を更新する
        /// </summary>
        /// <param name="num">枚数</param>
        public void UpdateBattleLogCardCount(int num)
        {
            // Only the text changes. For example, num 3 gives "×3". Visibility is left to the
            // caller or to _SetInnerCard.
            _num.text = "×" + num.ToString();
        }

        /// <summary>
        /// マリガン変更枚数ログの表示を行う
        /// </summary>
        public void SetMulliganChanged(int changedNum)
        {
            // MulliganChanged is placed on the left by GetPosX and gets no icon from _SetInner.
            _SetInner(LogType.MulliganChanged, delegate()
            {
                return BattleLogUtility.BuildTextMulliganChanged(changedNum);
            });
        }

        /// <summary>
        /// プレイログの表示を行う
        /// </summary>
        public void SetPlay(LogType logType = LogType.Play)
        {
            // Called with the default, this gives the play icon. Called with WhenPlay, _SetInner
            // has no case for that type, so no icon is added.
            _SetInner(logType, delegate()
            {
                return BattleLogUtility.BuildTextPlay(_card);
            });
        }

        /// <summary>
        /// 召喚ログの表示を行う
        /// </summary>
        public void SetSummon(int count, SkillBase skill)
        {
            // The skill is stored before the helper runs. The count is folded into the label text
            // by GetCardWithCountText.
            _logSkill = skill;
            _SetInnerOnSkillTarget(LogType.Summon, false, BattleLogUtility.GetCardWithCountText(_card, count));
        }

        /// <summary>
        /// 戦闘ダメージログの表示を行う
        /// </summary>
        public void SetAttack(BattleCardBase attackerAfter, bool isDamageDraw)
        {
            // _card holds the state before the attack and attackerAfter the state after it. For
            // example, Life 6 then 2 gives 4 and the text "-4", while isDamageDraw false gives -1
            // and no number.
            int damageNum = isDamageDraw ? _card.Life - attackerAfter.Life : -1;
            _SetInnerOnDamage(LogType.Attack, attackerAfter, damageNum);
        }

        /// <summary>
        /// 戦闘カウンターダメージログの表示を行う
        /// </summary>
        public void SetAttackCounter(BattleCardBase attackerAfter)
        {
            // Always computed, so counter rows show a number unless the card died, in which case a
            // death icon may appear instead.
            int damageNum = _card.Life - attackerAfter.Life;

            //相手の盤面で0ずたコヨーテ破壊したかどうかを取る
            //自分のカードがコヨーテでコヨーテの負けだったら
            if (BattleLogUtility.GetCardName(_card) == Data.SystemText.Get("BattleLog_0004") && BattleLogUtility.isMyturn && BattleLogUtility.logInfo != null)
            {
                // damage_time is static and shared by all rows, so each matching call adds a new
                // key: card_damage1, card_damage2, and so on. The ContainsKey check skips a key
                // that already exists.
                BattleLogUtility.damage_time += 1;
                if (!BattleLogUtility.logInfo.ContainsKey("card_damage" + BattleLogUtility.damage_time))
                {
                    BattleLogUtility.logInfo.Add("card_damage" + BattleLogUtility.damage_time, damageNum);
                }
                // AddLogData is called only when the attacker's life after the counter is 0 or
                // below.
                if (attackerAfter.Life <= 0)
                {
                    BattleLogUtility.AddLogData();
                }
            }

            // Runs whether or not the bookkeeping above happened.
            _SetInnerOnDamage(LogType.AttackCounter, attackerAfter, damageNum);
        }

        /// <summary>
        /// ドローログの表示を行う
        /// </summary>
        public void SetDrawCard(List<BattleCardBase> drawCards, bool isOverDraw = false)
        {
            // The number shown is the count of the list, so two drawn cards give "+2". drawCards
            // must not be null.
            _SetInner(isOverDraw ? LogType.OverDraw : LogType.DrawCard, delegate()
            {
                return BattleLogUtility.GetCardName(_card);
            }, "+" + drawCards.Count);
        }

        /// <summary>
        /// ドローが溢れた際のログ
        /// </summary>
        /// <param name="isTurnStartDraw">ターン開始時ドローによるドローログの表示を行う</param>
        public void SetOverDraw(bool isTurnStartDraw)
        {
            // The turn-start variant is placed on the left by GetPosX, while plain OverDraw is
            // placed on the right. Both get the overdraw icon.
            _SetInner(isTurnStartDraw ? LogType.OverDrawOnTurnStartDraw : LogType.OverDraw, delegate()
            {
                return BattleLogUtility.GetCardName(_card);
            });
        }

        /// <summary>
        /// 表ドローログの表示を行う
        /// </summary>
        public void SetOpenDrawCard(SkillBase skill)
        {
            // The skill is stored after the helper, which does not read _logSkill, so the order
            // does not change the display.
            _SetInnerOnSkillTarget(LogType.OpenDrawCard);
            _logSkill = skill;
        }

        /// <summary>
        /// 表ログの表示を行う
        /// </summary>
        public void SetOpenCard()
        {
            // A null skill is passed, so the necromance check is skipped.
            _SetInnerOnSkillTiming(LogType.OtherEffect, null);
            // The owner flag from Setup is overwritten, and IsOwner returns true for these rows.
            _isOwner = true;
        }

        /// <summary>
        /// ドローログの表示を行う
        /// </summary>
        public void SetDrawToken(int count, bool isOverDraw = false)
        {
            // Overdraw rows go through the same helper, where the OverDraw case sets the overdraw
            // sprite.
            _SetInnerOnSkillTarget(isOverDraw ? LogType.OverDraw : LogType.DrawToken, false, BattleLogUtility.GetCardWithCountText(_card, count));
        }

        /// <summary>
        /// 手札に戻すログを表示する
        /// </summary>
        public void SetReturnCard(SkillBase skill)
        {
            _logSkill = skill;
            _SetInnerOnSkillTarget(LogType.ReturnCard);
        }

        /// <summary>
        /// カード捨て札ログの表示を行う(ログからバトルカード情報を取る履歴)
        /// </summary>
        ///  <param name="skill">使用スキル</param>
        public void SetDiscardCardNum(List<BattleCardBase> discardCards, SkillBase skill)
        {
            _logSkill = skill;
            // isMinus true gives the debuff icon. The discardCards list is not read here.
            _SetInnerOnSkillTarget(LogType.Discard, true);
        }

        /// <summary>
        /// カード捨て札ログの表示を行う(バトルカード情報から作成する履歴)
        /// </summary>
        ///  <param name="skill">使用スキル</param>
        public void SetDiscardCard(SkillBase skill)
        {
            _logSkill = skill;
            _SetInnerOnSkillTarget(LogType.Discard, true);
        }

        /// <summary>
        /// カード除外(ログからバトルカード情報を取る履歴)
        /// </summary>
        ///  <param name="skill">使用スキル</param>
        public void SetBanishHandCardNum(List<BattleCardBase> discardCards, SkillBase skill)
        {
            _logSkill = skill;
            // BanishHand rows whose card is not dead also get the banish icon on the right.
            _SetInnerOnSkillTarget(LogType.BanishHand, true);
        }

        /// <summary>
        /// カード除外(ログからバトルカード情報を取る履歴)
        /// </summary>
        ///  <param name="skill">使用スキル</param>
        public void SetBanishDeckCardNum(List<BattleCardBase> discardCards, SkillBase skill)
        {
            _logSkill = skill;
            // BanishDeck is not part of the banish check in the helper, so only the debuff icon
            // shows unless the card is dead.
            _SetInnerOnSkillTarget(LogType.BanishDeck, true);
        }

        /// <summary>
        /// デッキの一番上のカードの除外ログの表示を行う(バトルカード情報から作成する履歴)
        /// </summary>
        ///  <param name="skill">使用スキル</param>
        public void SetBanishDeckCard(SkillBase skill)
        {
            _logSkill = skill;
            _SetInnerOnSkillTarget(LogType.BanishDeck, true);
        }

        /// <summary>
        /// カード除外
        /// </summary>
        public void SetBanishHandCard(SkillBase skill)
        {
            _logSkill = skill;
            _SetInnerOnSkillTarget(LogType.BanishHand, true);
        }

        /// <summary>
        /// カードログの表示を行う
        /// </summary>
        ///  <param name="skill">使用スキル</param>
        public void SetChangeCemetery(int num, SkillBase skill)
        {
            _logSkill = skill;
            // For example, 2 gives "+2", 0 gives "0" and -1 gives "-1".
            string text = num > 0 ? "+" + num : num.ToString();
            _SetInnerOnSkillTarget(LogType.ChangeCemetery, false, null, text);
        }

        /// <summary>
        /// 前のターンに破壊されたカードリストログの表示を行う
        /// </summary>
        ///  <param name="skill">使用スキル</param>
        public void SetClearDestroyedCardList(SkillBase skill)
        {
            _logSkill = skill;
            _SetInnerOnSkillTarget(LogType.ClearDestroyedCardList);
        }

        /// <summary>
        /// クラスチャントログの表示を行う
        /// </summary>
        ///  <param name="skill">使用スキル</param>
        public void SetChangeChantCount(int num, SkillBase skill)
        {
            _logSkill = skill;
            string text = num > 0 ? "+" + num : num.ToString();
            // ChantCount rows never show a death icon, even when the card is dead.
            _SetInnerOnSkillTarget(LogType.ChantCount, false, null, text);
        }

        /// <summary>
        /// 最大PPログの表示を行う
        /// </summary>
        ///  <param name="skill">使用スキル</param>
        public void SetChangePP(int num, bool isTotal, SkillBase skill)
        {
            _logSkill = skill;
            string text = num > 0 ? "+" + num : num.ToString();
            // isTotal picks PPMax over PP. The signed text follows the same rule as
            // SetChangeCemetery.
            _SetInnerOnSkillTarget(isTotal ? LogType.PPMax : LogType.PP, false, null, text);
        }

        /// <summary>
        /// EPログの表示を行う
        /// </summary>
        ///  <param name="skill">使用スキル</param>
        public void SetEP(int ep, SkillBase skill)
        {
            _logSkill = skill;
            // The ep value is not shown. The row displays only the card name and the buff icon.
            _SetInnerOnSkillTarget(LogType.EP);
        }

        /// <summary>
        /// バトルカードの進化ログの表示を行う
        /// </summary>
        public void SetEvolution()
        {
            _SetInner(LogType.Evolution, delegate()
            {
                // Evolution is placed on the left by GetPosX and gets no icon from _SetInner.
                return BattleLogUtility.BuildTextEvolve();
            });
        }

        /// <summary>
        /// バトルカードの進化ログの表示(スキを使って進化させた場合)を行う
        /// </summary>
        ///  <param name="skill">使用スキル</param>
        public void SetEvolutionBySkill(SkillBase skill)
        {
            _logSkill = skill;
            _SetInnerOnSkillTarget(LogType.EvolutionSkill);
        }

        /// <summary>
        ///融合ログの表示を行う
        /// </summary>
        public void SetFusion(int materialCount)
        {
            // For example, three materials give "+3" on the right side of a left-placed Fusion
            // row.
            string rightValueText = "+" + materialCount;
            _SetInner(LogType.Fusion, delegate()
            {
                return BattleLogUtility.BuildTextFusion();
            }, rightValueText);
        }

        /// <summary>
        /// 融合素材になったログの表示を行う
        /// </summary>
        public void SetFusionIngredient()
        {
            _SetInnerOnSkillTarget(LogType.FusionIngredient);
        }

        /// <summary>
        ///義体ログの表示を行う
        /// </summary>
        public void SetGeton()
        {
            // Geton is placed on the left by GetPosX and gets no icon from _SetInner.
            _SetInner(LogType.Geton, delegate()
            {
                return BattleLogUtility.BuildTextGeton();
            });
        }

        /// <summary>
        /// 義体素材になったログの表示を行う
        /// </summary>
        public void SetGetonIngredient()
        {
            _SetInnerOnSkillTarget(LogType.GetonIngredient);
        }

        /// <summary>
        ///義体解体ログの表示を行う
        /// </summary>
        public void SetGetoffIngredient()
        {
            // This uses _SetInner rather than _SetInnerOnSkillTarget, so it has no left icon and
            // no death icon, and it is placed on the right.
            _SetInner(LogType.GetonIngredient, delegate()
            {
                return BattleLogUtility.BuildTextGetoff();
            });
        }

        /// <summary>
        /// 戦闘制限ログの表示を行う
        /// </summary>
        /// <param name="type">戦闘制限の種類</param>
        /// <param name="skill">使用スキル</param>
        public void SetCantAttack(CantAttackType type, SkillBase skill)
        {
            _logSkill = skill;
            // isMinus true gives the debuff icon. The restriction type is not shown.
            _SetInnerOnSkillTarget(LogType.CantAttack, true);
        }

        /// <summary>
        /// 攻撃回数回復ログの表示を行う
        /// </summary>
        ///  <param name="skill">使用スキル</param>
        public void SetAttackCountRecovery(SkillBase skill)
        {
            _logSkill = skill;
            _SetInnerOnSkillTarget(LogType.AttackCountRecovery);
        }

        /// <summary>
        /// デッキ変更ログの表示を行う
        /// </summary>
        ///  <param name="skill">使用スキル</param>
        public void SetChangeDeck(SkillBase skill)
        {
            _logSkill = skill;
            _SetInnerOnSkillTarget(LogType.ChangeDeck);
        }

        /// <summary>
        /// デッキ追加ログの表示を行う
        /// </summary>
        ///  <param name="skill">使用スキル</param>
        ///  <param name="count">表示カードカウント</param>
        public void SetAddDeck(int count, SkillBase skill)
        {
            _logSkill = skill;
            // Uses the ChangeDeck type, with the count folded into the label text.
            _SetInnerOnSkillTarget(LogType.ChangeDeck, false, BattleLogUtility.GetCardWithCountText(_card, count));
        }

        /// <summary>
        /// 自分の状態変化ログの表示を行う
        ///  (スキルによるなど)
        /// </summary>
        public void SetBuffAdd(int addAttack, int addLife, bool isMinusZeroAttack, bool isMinusZeroLife, SkillBase skill, bool isDead)
        {
            _logSkill = skill;
            string leftValueText = string.Empty;
            // Dead targets get an empty string, so the helper hides the right text and shows the
            // death icon. isMinus is always true here, so the left icon is the debuff sprite.
            if (!isDead)
            {
                leftValueText = BattleLogUtility.BuildTextBuffAdd(addAttack, addLife, isMinusZeroAttack, isMinusZeroLife);
            }

            _SetInnerOnSkillTarget(LogType.BuffAdd, true, null, leftValueText);
        }

        public void SetBuffAdd(int addAttack, int addLife, int gainAttack, int gainLife, SkillBase skill, bool isInHand)
        {
            _logSkill = skill;
            // 引数受け取り時の加算、減算値と
            // Pow、Lifeの増減値は逆向きのため、ここで値を再計算する
            var newAttack = addAttack != -1 && gainAttack == -1 ? addAttack : -gainAttack;
            int newLife = addLife != -1 && gainLife == -1 ? addLife : -gainLife;
            string leftValueText = BattleLogUtility.BuildTextBuffAdd(newAttack, newLife, false, false);

            // isInHand decides between the in-hand and on-board buff types. Both show the buff
            // icon because isMinus is false.
            LogType logType = isInHand ? LogType.BuffInHandAdd : LogType.BuffAdd;
            _SetInnerOnSkillTarget(logType, false, null, leftValueText);
        }

        /// <summary>
        /// 自分のバフログの表示を行う
        ///  (スキルによるなど)
        /// </summary>
        public void SetBuffMultiply(int multiplyAttack, int multiplyLife, SkillBase skill)
        {
            _logSkill = skill;
            // BuildTextBuffMultiply formats both factors into the right text shown by the helper.
            string leftValueText = BattleLogUtility.BuildTextBuffMultiply(multiplyAttack, multiplyLife);
            _SetInnerOnSkillTarget(LogType.BuffMultiply, false, null, leftValueText);
        }

        /// <summary>
        /// 自分のバフログの表示を行う
        ///  (スキルによるなど)
        /// </summary>
        public void SetBuffSetAttack(int setAttack, SkillBase skill)
        {
            _logSkill = skill;
            // The set value is not shown. The row carries only the name and the buff icon.
            _SetInnerOnSkillTarget(LogType.BuffSetAttack);
        }

        /// <summary>
        /// 自分のバフログの表示を行う
        ///  (スキルによるなど)
        /// </summary>
        public void SetBuffSetLife(int setLife, bool isClass, SkillBase skill)
        {
            _logSkill = skill;
            _SetInnerOnSkillTarget(LogType.BuffSetLife);
        }

        /// <summary>
        /// 自分の状態変化ログの表示を行う
        ///  (スキルによるなど)
        /// </summary>
        public void SetBuffAddMaxLife(int addMaxLife, SkillBase skill, bool isDead)
        {
            _logSkill = skill;
            // For example, 3 gives "+3" and -2 gives "-2". A dead card gives an empty string,
            // which hides the number.
            string leftValueText = isDead ? string.Empty : addMaxLife > 0 ? "+" + addMaxLife : addMaxLife.ToString();
            // addMaxLife at or below zero gives the debuff icon, so 0 shows "0" with debuff.
            _SetInnerOnSkillTarget(LogType.BuffAddMaxLife, addMaxLife <= 0, null, leftValueText);
        }

        /// <summary>
        /// 自分のバフログの表示を行う
        ///  (スキルによるなど)
        /// </summary>
        public void SetBuffInHandAdd(int addAttack, int addLife, SkillBase skill = null, bool isTargetInOpponentHand = false)
        {
            _logSkill = skill;
            _SetInnerOnSkillTarget(LogType.BuffInHandAdd);
        }

        /// <summary>
        /// 自分のバフログの表示を行う
        ///  (スキルによるなど)
        /// </summary>
        public void SetBuffInDeckAdd(SkillBase skill, bool isPlayer, int addAttack, int addLife)
        {
            _logSkill = skill;
            // Deck buffs reuse the BuffInHandAdd type, so IsSameLog and GetPosX treat them like
            // hand buffs.
            _SetInnerOnSkillTarget(LogType.BuffInHandAdd);
        }

        /// <summary>
        /// 回復ログの表示を行う
        /// </summary>
        public void SetHeal(int healAmount)
        {
            // This path adds no left icon.
            _SetInnerOnHeal(LogType.Heal, healAmount);
        }

        /// <summary>
        /// スキル回復ログの表示を行う
        /// </summary>
        public void SetHealSkill(SkillBase skill, int healAmount)
        {
            _logSkill = skill;
            // The skill is stored before the heal helper adds the buff icon and the "+" amount.
            _SetInnerOnHeal(LogType.HealSkill, healAmount);
        }

        /// <summary>
        /// スキルによるダメージログの表示を行う
        /// </summary>
        ///  <param name="damageAfter">ダメージを受けた後のカード</param>
        ///  <param name="skill">使用スキル</param>
        public void SetDamage(BattleCardBase damageAfter, SkillBase skill)
        {
            // _card is the state before the damage and damageAfter the state after it, as in
            // SetAttack. For example, Life 4 then 1 gives "-3".
            int damageNum = _card.Life - damageAfter.Life;

            //相手の盤面で0ずたコヨーテ破壊したかどうかを取る
            //自分のカードがコヨーテでコヨーテの負けだったら
            if (BattleLogUtility.GetCardName(_card) == Data.SystemText.Get("BattleLog_0004") && BattleLogUtility.isMyturn && BattleLogUtility.logInfo != null)
            {
                BattleLogUtility.damage_time += 1;
                if (!BattleLogUtility.logInfo.ContainsKey("card_damage" + BattleLogUtility.damage_time))
                {
                    BattleLogUtility.logInfo.Add("card_damage" + BattleLogUtility.damage_time, damageNum);
                }
                if (damageAfter.Life <= 0)
                {
                    BattleLogUtility.AddLogData();
                }
            }
            // The skill is stored after the bookkeeping above and before the row is built.
            _logSkill = skill;
            _SetInnerOnDamage(LogType.DamageSkill, damageAfter, damageNum);
        }

        /// <summary>
        /// A damage entry by its amount: of an attack (the target's or the attacker's blow back)
        /// or of a skill. The card's state as it is now tells whether it died of it.
        /// </summary>
        public void SetDamageAmount(LogType logType, int damage, SkillBase skill)
        {
            _logSkill = skill;
            // _card is passed as the after-card, so its current IsDead decides between a death
            // icon and the number. Passing -1 as damage shows neither.
            _SetInnerOnDamage(logType, _card, damage);
        }

        /// <summary>
        /// 破壊ログの表示を行う
        /// </summary>
        public void SetDestroy()
        {
            // isMinus true gives the debuff icon. A dead card also gets the destroy or banish icon
            // from its DeathTypeInfo.
            _SetInnerOnSkillTarget(LogType.Destroy, true);
        }

        /// <summary>
        /// 除外ログの表示を行う
        /// </summary>
        public void SetBanish()
        {
            // A Banish row whose card is still alive gets the banish icon on the right.
            _SetInnerOnSkillTarget(LogType.Banish, true);
        }

        /// <summary>
        /// 変化ログの表示を行う
        /// </summary>
        ///  <param name="oldCard">元カード</param>
        public void SetMetamorphose(BattleCardBase oldCard, SkillBase skill = null, bool isTargetInOpponentHand = false, int metamorphoseCardID = 0)
        {
            _logSkill = skill;
            // Only the skill is kept. The old card and the other arguments do not change the
            // display.
            _SetInnerOnSkillTarget(LogType.Metamorphose);
        }

        /// <summary>
        /// 融合素材ログの表示を行う
        /// </summary>
        public void SetUniteMaterial()
        {
            _SetInnerOnSkillTarget(LogType.UniteMaterial);
        }

        /// <summary>
        /// スキルによる狂化ログの表示を行う
        /// </summary>
        public void SetBerserkBySkill()
        {
            _SetInnerOnSkillTarget(LogType.BerserkBySkill);
        }

        /// <summary>
        /// 喪失ログの表示を行う
        /// </summary>
        ///  <param name="skill">使用スキル</param>
        public void SetLose(SkillBase skill)
        {
            _logSkill = skill;
            _SetInnerOnSkillTarget(LogType.Lose);
        }

        /// <summary>
        /// 遺言消滅ログの表示を行う
        /// </summary>
        ///  <param name="skill">使用スキル</param>
        public void SetLoseLastWords(SkillBase skill)
        {
            _logSkill = skill;
            _SetInnerOnSkillTarget(LogType.LoseLastWords, true);
        }

        /// <summary>
        /// 派閥変化ログの表示を行う
        /// </summary>
        ///  <param name="skill">使用スキル</param>
        public void SetChangeClan(CardBasePrm.ClanType newClan, SkillBase skill, bool isTargetInOpponentHand = false)
        {
            _logSkill = skill;
            _SetInnerOnSkillTarget(LogType.ChangeClan);
        }

        /// <summary>
        /// 非クラス新規種族付与ログの表示を行う
        /// </summary>
        ///  <param name="skill">使用スキル</param>
        public void SetChangeTribe(List<CardBasePrm.TribeType> newTribe, SkillBase skill, bool isTargetInOpponentHand = false)
        {
            _logSkill = skill;
            _SetInnerOnSkillTarget(LogType.ChangeTribe);
        }

        /// <summary>
        /// プレイ回数ログの表示を行う
        /// </summary>
        ///  <param name="skill">使用スキル</param>
        public void SetChangePlayCount(int num, SkillBase skill)
        {
            _logSkill = skill;
            string text = num > 0 ? "+" + num : num.ToString();
            _SetInnerOnSkillTarget(LogType.ChangePlayCount, false, null, text);
        }

        /// <summary>
        /// 能力獲得
        /// </summary>
        /// <param name="type">獲得する能力種別</param>
        /// <param name="val1">汎用値1</param>
        /// <param name="skill">使用スキル</param>
        public void SetGain(SkillGainType type, BattleCardBase gainFrom, int val1 = 0, SkillBase skill = null)
        {
            // Only the two listed gain types count as negative and get the debuff icon. Every
            // other type gets the buff icon.
            bool isMinus = type == SkillGainType.CantActivateFanfare || type == SkillGainType.CantPlayUnit;
            _logSkill = skill;
            _SetInnerOnSkillTarget(LogType.Gain, isMinus);
        }

        /// <summary>
        /// スキル付与ログの表示を行う
        /// </summary>
        ///  <param name="skill">使用スキル</param>
        public void SetAttachSkill(SkillBase attachedSkill, SkillBase skill, bool isTargetInOpponentHand = false)
        {
            _logSkill = skill;
            _SetInnerOnSkillTarget(LogType.AttachSkill);
        }

        /// <summary>
        /// ライフ以外での敗北ログの表示を行う
        /// </summary>
        /// <param name="skill">使用スキル</param>
        public void SetShortageDeckWin(SkillBase skill)
        {
            _logSkill = skill;
            _SetInnerOnSkillTarget(LogType.ShortageDeckWin);
        }

        /// <summary>
        /// フィールドに設置された際のログの表示を行う
        /// </summary>
        /// <param name="skill">使用スキル</param>
        public void SetTimingWhenPlay(LogType logType, SkillBase skill)
        {
            // The given type decides the icon through UpdateLogType. For example, WhenPlay gets
            // the play icon.
            _SetInnerOnSkillTiming(logType, skill);
        }

        /// <summary>
        /// 破壊された際のログの表示を行う
        /// </summary>
        /// <param name="skill">使用スキル</param>
        public void SetTimingWhenDestroy(SkillBase skill)
        {
            // WhenDestroy has no case in UpdateLogType, so only the necromance check can add an
            // icon.
            _SetInnerOnSkillTiming(LogType.WhenDestroy, skill);
        }

        /// <summary>
        /// ユーザーが場から離れた際のログの表示を行う
        /// </summary>
        /// <param name="skill">使用スキル</param>
        public void SetTimingOther(SkillBase skill)
        {
            // OtherEffect is placed on the left by GetPosX.
            _SetInnerOnSkillTiming(LogType.OtherEffect, skill);
        }

        /// <summary>
        /// コスト増減算ログの表示を行う
        /// </summary>
        public void SetCostChangeCalculate(int num, SkillBase skill = null, bool isTargetInOpponentHand = false)
        {
            // For example, 3 gives "+3", -2 gives "-2", and 0 takes the middle branch and becomes
            // "-0".
            string rightValueText;
            if (0 < num)
            {
                rightValueText = "+" + num;
            }
            else if (num == 0)
            {
                rightValueText = "-" + num;
            }
            else
            {
                rightValueText = "" + num;
            }
            _SetInnerOnSkillTarget(LogType.AddCost, false, null, rightValueText);
        }

        /// <summary>
        ///コストセットのログの表示を行う
        /// </summary>
        ///  <param name="skill">使用スキル</param>
        public void SetCostChange(SkillBase skill)
        {
            _logSkill = skill;
            // The new cost is not shown. The row has the name and the buff icon.
            _SetInnerOnSkillTarget(LogType.SetCost);
        }

        /// <summary>
        ///ランダム配列のログの表示を行う
        /// </summary>
        public void SetRandomArray(int[] randomArray)
        {
            // The array is formatted into the label text, replacing the card name.
            _SetInnerOnSkillTarget(LogType.RandomArray, false, BattleLogUtility.BuildTextRandomArray(randomArray));
        }

        /// <summary>
        /// 対象のテクスチャをグレーに変更する
        /// </summary>
        public void SetCardTextureColorToGrey()
        {
            // Only the tint changes. The texture itself and the cache are left alone.
            this._cardTexture.color = CARD_COLOR_GREY;
        }

        /// <summary>
        /// ドロー修飾子の表示を行う
        /// </summary>
        ///  <param name="modifier">ドロー修飾子</param>
        public void SetTokenDrawModifier(TokenDrawModifier modifier)
        {
            // Uses the Gain type with the buff icon. The modifier is not shown.
            _SetInnerOnSkillTarget(LogType.Gain);
        }

        /// <summary>
        /// PP回復の表示を行う
        /// </summary>
        ///  <param name="skill">使用スキル</param>
        public void SetUsePp(SkillBase skill, int usePp)
        {
            _logSkill = skill;
            // The value is shown without a sign, so 2 becomes "2".
            _SetInnerOnSkillTarget(LogType.UsePp, false, null, usePp.ToString());
        }

        // ロボ専用
        // バフ付与除外ログの表示を行う
        public void SetExclusionTargetList(SkillBase skill)
        {
            _logSkill = skill;
            // Tagged LogType.Null, so GetPosX places the row on the right and the helper gives it
            // the buff icon.
            _SetInnerOnSkillTarget(LogType.Null);
        }

        /// <summary>
        /// ログスキルのオーナーが同一か
        /// </summary>
        /// <param name="skillA"></param>
        /// <param name="skillB"></param>
        /// <returns></returns>
        public static bool IsSameSkillOwner(SkillBase skillA, SkillBase skillB)
        {
            // With both skills present, the owner cards are compared. Otherwise the result is true
            // only when both are null. For example, null against a skill gives false.
            if (skillA != null && skillB != null)
            {
                return skillA.SkillPrm.ownerCard == skillB.SkillPrm.ownerCard;
            }
            else
            {
                return skillA == skillB;
            }
        }

        /// <summary>
        /// ログアイテムが同じかどうか
        /// 内容が重複しているカードの特殊召喚が並ぶと同じ内容のログが表示されてしまう
        /// </summary>
        public bool IsSameLog(BattleLogItem logItem)
        {
            // オリジナルカードとカードNo不一致の特殊召喚カードは重複にみえる
            return _card == logItem._card
                && this._desc.text == logItem._desc.text
                && this._leftIcon.spriteName == logItem._leftIcon.spriteName
                && this._rightIcon.spriteName == logItem._rightIcon.spriteName
                && IsSameSkillOwner(logItem._logSkill, _logSkill);
        }

        /// <summary>
        /// 右テキストの表示中かどうか？
        /// </summary>
        /// <returns></returns>
        public bool IsUseRightText()
        {
            // Checks activeSelf, so a row that is itself inactive still reports true if its right
            // text was switched on.
            return _rightText.gameObject.activeSelf;
        }

        public void SetActiveDammyFrame(bool active)
        {
            // Skips SetActive when the dummy frame is already in the requested state.
            if (_dammyFrame.activeSelf == active)
            {
                return;
            }
            _dammyFrame.SetActive(active);
        }
        #region アクションコールバック

        /// <summary>
        /// ログをクリック時に詳細パネルを表示する
        /// </summary>
        private void OnClickLog()
        {
            // Buff rows use the sub-selection slot and other rows the main slot, so one of each
            // can be selected at the same time. Clicking the selected row again first unclicks it
            // and then selects it again.
            if (isBuff)
            {
                if (_battleLogMgr._clickSubLogItem != null)
                {
                    _battleLogMgr._clickSubLogItem.OnUnClickLog();
                }
                _battleLogMgr._clickSubLogItem = this;
            }
            else
            {
                if (_battleLogMgr._clickLogItem != null)
                {
                    _battleLogMgr._clickLogItem.OnUnClickLog();
                }
                _battleLogMgr._clickLogItem = this;
            }

            // The selection slot is updated even when _card is null. Such a row returns before the
            // cursor is shown.
            if (this._card == null)
            {
                return;
            }

            // The buff detail panel opens only for isBuff rows while the log window is closed.
            // Every other combination falls through to the ordinary detail panel.
            if (!BattleLogManager.GetInstance().IsOpen && isBuff)
            {
                // Class cards get no buff panel. The row is still recorded as the sub-selection,
                // but no cursor is shown.
                if (_card.IsClass)
                {
                    // クラスに表示は無し
                    return;
                }

                _battlePlayer.PlayerBattleView.HideSubDetailPanel();
                // The card and both players are flagged before the panel opens.
                _card.IsShowBuffDetail = true;
                _battleMgr.BattlePlayer.IsShowBuffDetail = true;
                _battleMgr.BattleEnemy.IsShowBuffDetail = true;
                // This is the only path that uses GetDetailCard, the texture option, the
                // robot-buff flag and DivergenceId.
                _battlePlayer.PlayerBattleView.ShowDetailPanel(_battleMgr, _battleMgr.OperateMgr, GetDetailCard(), DetailPanelControl.ShowRequest.BUFF_DETAIL, _textureOption, _isRobBuff, DivergenceId);
            }
            else
            {
                // The ordinary panel is hidden and resized to 100 before it is shown again with
                // the request chosen below.
                _battlePlayer.PlayerBattleView.HideDetailPanel();

                _battleMgr.DetailMgr.DetailPanelControl.SetSize(100f);
                DetailPanelControl.ShowRequest showRequest;
                switch (this._logType)
                {
                    case LogType.BattleLogCardList:
                        showRequest = DetailPanelControl.ShowRequest.DESTROYLOG;
                        break;
                    case LogType.DeckSummonCardList:
                        showRequest = DetailPanelControl.ShowRequest.DECK_SUMMON_CARD_LIST;
                        break;
                    default:
                        showRequest = DetailPanelControl.ShowRequest.BATTLELOG;
                        break;
                }

                // This path always shows _card, not the detail card.
                _battlePlayer.PlayerBattleView.ShowDetailPanel(_battleMgr, _battleMgr.OperateMgr, this._card, showRequest);
            }
            // The cursor object is enabled and its alpha tween is played, and only then is its
            // sprite chosen from the card type.
            _selectCursor.gameObject.SetActive(true);
            _selectTween.PlayForward();
            _SetupFrameSelect(this._card);
        }

        public void OnUnClickLog()
        {
            // Hides the panel that matches this row's kind and the cursor. It does not clear the
            // manager's selection slot.
            if (isBuff)
            {
                _battlePlayer.PlayerBattleView.HideSubDetailPanel();
            }
            else
            {
                _battlePlayer.PlayerBattleView.HideDetailPanel();
            }

            _selectCursor.gameObject.SetActive(false);
        }

        public void SetSelectSpriteActive(bool setActive)
        {
            // Toggles only the cursor object, without touching the panels, the tween or the
            // selection slots.
            _selectCursor.gameObject.SetActive(setActive);
        }
        #endregion
    }
}
