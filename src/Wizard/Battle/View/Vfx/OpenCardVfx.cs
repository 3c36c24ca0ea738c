/*
 * Base for card reveal sequences. A subclass calls Init with the card, a target position and the
 * legend flag, then registers steps built here. PrepareMoveCard resets the card and places it face
 * away at a holder. MoveCard or MoveCardCenter tweens it to the target while turning it face up
 * and scaling it to 1. PlayCardOpenEffect adds the open effect. Init also queues an immediate hide
 * step on the manager, so the card is hidden before this sequence's own steps run. Tweens start
 * inside InstantVfx steps, and WaitVfx steps give them time before the next step.
 */
using System.Collections;
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
	public class OpenCardVfx : SequentialVfxPlayer
	{
		/// <summary>
		/// Used both as the move tween length and as the wait that follows it, so the next step
		/// starts when the move ends.
		/// </summary>
		public const float CARD_MOVE_TIME = 0.4f;
		/// <summary>
		/// Slightly shorter than CARD_MOVE_TIME, so in MoveCard the turn and scale finish before
		/// the 0.4 s wait ends.
		/// </summary>
		protected const float CARD_TURN_TIME = 0.39f;
		protected static readonly Vector3 CARD_TRANSFORM_POSITION = new Vector3(0f, -50f, -300f);

		protected BattleManagerBase _battleManager;
		protected IBattleCardView _cardView;
		protected Vector3 _position;
		protected bool _isLegend;

		/// <summary>
		/// Must run before any builder below, because they all read these fields.
		/// </summary>
		protected void Init(IBattleCardView cardView, Vector3 pos, bool isLegend)
		{
			_battleManager = BattleManagerBase.GetIns();
			this._cardView = cardView;
			_position = pos;
			this._isLegend = isLegend;

			// カード情報非表示 初期化
			_battleManager.VfxMgr.RegisterImmediateVfx(InstantVfx.Create(() => {
				// 消しておかないと、センターを通り過ぎざまに、見えてしまう。
				_cardView.GameObject.SetActive(false);
			}));
		}

		/// <summary>
		/// Returns a deferred step, so nothing moves until it plays. It stops running tweens,
		/// zeroes the wrap's local offset and angles, and hides hand info. It then reparents the
		/// card under the 3D container at the holder's position, facing away at (0, 180, -80).
		/// </summary>
		protected virtual VfxBase PrepareMoveCard(GameObject cardHolder)
		{
			return InstantVfx.Create(() =>
			{
				iTween.Stop(_cardView.GameObject);
				_cardView.CardWrapObject.transform.localPosition = Vector3.zero;
				_cardView.CardWrapObject.transform.localEulerAngles = Vector3.zero;
				
				_cardView.GameObject.SetActive(false);
				_cardView.HideHandCardInfo();
				_cardView.GameObject.transform.parent = _battleManager.Battle3DContainer.transform;
				_cardView.GameObject.transform.position = cardHolder.transform.position;
				_cardView.GameObject.transform.localEulerAngles = new Vector3(0f, 180f, -80f);
				_cardView.GameObject.SetActive(true);

				// 通常カードのみ表示
				_cardView.CardTemplate.CardNormalTemp.gameObject.SetActive(true);
				_cardView.CardTemplate.FieldNormalMeshTemp.gameObject.SetActive(false);
				_cardView.CardTemplate.SkillIconTemp.gameObject.SetActive(false);

				//ユニットならコストテンプレート等消す
				if (_cardView.CardInfo.IsUnit)
				{
					_cardView.CardTemplate.NormalAtkLabelTemp.gameObject.SetActive(true);
					_cardView.CardTemplate.NormalLifeLabelTemp.gameObject.SetActive(true);
					_cardView.CardTemplate.FieldEvolMeshTemp.gameObject.SetActive(false);
					_cardView.CardTemplate.AtkLabelTemp.transform.parent.gameObject.SetActive(false);
					_cardView.CardTemplate.LifeLabelTemp.transform.parent.gameObject.SetActive(false);
				}
			});
		}

		protected VfxBase MoveCard()
		{
			// Returns a no-op instead of a sequence when recovering or when the hand is hidden, so
			// callers can register the result either way.
			if (BattleManagerBase.GetIns().IsRecovery || !BattleManagerBase.GetIns().BattlePlayer.PlayerBattleView.HandControl.IsVisibleHand())
			{
				return NullVfx.GetInstance();
			}
			var seq = SequentialVfxPlayer.Create();
			seq.Register(InstantVfx.Create(() => {
				cardDrawSound();
				// 表表示
				iTween.MoveTo(_cardView.GameObject, iTween.Hash(
					"position", _position,
					"time", CARD_MOVE_TIME,
					"islocal", false,
					"easetype", iTween.EaseType.easeOutCirc
				));
				// Sets the end rotation to (0, -2, 0) first, because RotateFrom animates from (0,
				// 176, -80) back to the current rotation.
				_cardView.GameObject.transform.localEulerAngles = new Vector3(0f, -2f, 0f );
				iTween.RotateFrom(_cardView.GameObject, iTween.Hash(
					"x", 0.000000f, 
					"y", 176.000000f,
					"z", -80.000000f,
					"time", CARD_TURN_TIME,
					"islocal", true,
					"easetype", iTween.EaseType.easeOutQuad
				));
				cardOpenSound();	
				iTween.ScaleTo(_cardView.GameObject, iTween.Hash(
					"x", 1.000000f,
					"y", 1.000000f,
					"z", 1.000000f,
					"time", CARD_TURN_TIME,
					"islocal", true,
					"easetype", iTween.EaseType.easeOutExpo
				));
			}));
			// The open effect waits for the move, so it appears where the card stops.
			seq.Register(WaitVfx.Create(CARD_MOVE_TIME));
			seq.Register(InstantVfx.Create(() =>
			{
				PlayCardOpenEffect();
			}));
			return seq;
		}

		/// <summary>
		/// Unlike MoveCard, this has no recovery or hand check, moves in local space and turns to
		/// exactly zero rotation. The draw sound plays before the parallel group, and the group's
		/// WaitVfx keeps it running for CARD_MOVE_TIME.
		/// </summary>
		protected VfxBase MoveCardCenter()
		{
			var seq = SequentialVfxPlayer.Create();
			var parallel = ParallelVfxPlayer.Create();
			seq.Register(InstantVfx.Create(() => {
				cardDrawSound();
			}));
			// カード裏表示場所に移動
			parallel.Register(InstantVfx.Create(() => {
				iTween.MoveTo(_cardView.GameObject, iTween.Hash(
					"position", _position,
					"time", CARD_MOVE_TIME,
					"islocal", true,
					"easetype", iTween.EaseType.easeOutCirc
				));
			}));

			//y軸回転
			parallel.Register(InstantVfx.Create(delegate {
				_cardView.GameObject.transform.localEulerAngles = Vector3.zero;
				iTween.RotateFrom(_cardView.GameObject, iTween.Hash(
					"x", 0.000000f, 
					"y", 176.000000f,
					"z", -80.000000f,
					"time", CARD_MOVE_TIME,
					"islocal", true,
					"easetype", iTween.EaseType.easeOutQuad
				));

				cardOpenSound();
			}));
			
			//拡大
			parallel.Register(InstantVfx.Create(delegate {
				// カードを拡大する
				iTween.ScaleTo(_cardView.GameObject, iTween.Hash(
					"x", 1.000000f,
					"y", 1.000000f,
					"z", 1.000000f,
					"time", CARD_MOVE_TIME,
					"islocal", true,
					"easetype", iTween.EaseType.easeOutExpo
				));
			}));
			parallel.Register(WaitVfx.Create(CARD_MOVE_TIME));
			
			seq.Register(parallel);
			return seq;

		}

		/// <summary>
		/// カードの情報の表示設定
		/// </summary>
		/// <param name="show">true:表示 false:非表示</param>
		private void SetCardStatus(bool show)
		{
			// Does nothing if the view, the template or the cost label is null. Attack and life
			// labels are toggled only for units.
			if (_cardView != null && _cardView.CardTemplate != null && _cardView.CardTemplate.NormalCostLabelTemp != null)
			{
				_cardView.CardTemplate.NormalCostLabelTemp.enabled = show;
				
				// ユニットならATK,HPも
				if (_cardView.CardInfo.IsUnit)
				{
					_cardView.CardTemplate.NormalAtkLabelTemp.enabled = show;
					_cardView.CardTemplate.NormalLifeLabelTemp.enabled = show;
				}

				_cardView.CardTemplate.HideOrShowCardDetail(show);
			}
		}
		
		/// <summary>
		/// The base version plays the rare effect, turned to match the card, only for legendary
		/// cards; other cards get no effect.
		/// </summary>
		protected virtual void PlayCardOpenEffect()
		{
			// 出現エフェクト レジェンドなら黄色いの
			if (_isLegend)
			{
				Effect effect = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_CARD_RARE_1, _cardView.Transform.position);
				if (effect != null)
				{
					effect.GetGameObjIns().transform.rotation = _cardView.Transform.rotation;
				}
			}
		}

		protected void cardOpenSoundLg()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.DRAW_CARD_OPEN_LG);
		}
		
		protected void cardOpenSound()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.DRAW_CARD_OPEN);
		}
		
		protected void cardDrawSound()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.DRAW);
		}

		/// <summary>
		/// カードを回転させつつカード名を表示する。
		/// </summary>
		/// <param name="cardView"></param>
		/// <param name="iTweenHash">"rotation"や"time"を含んだiTweenのハッシュ(表示アニメ(回転)を設定するため)</param>
		public static void RotateToAndShowCardName(IBattleCardView cardView, Hashtable iTweenHash)
		{
			cardView.CardTemplate.ShowNameLabel();
			iTween.RotateTo(cardView.GameObject, iTweenHash);
		}

	}
}
