/*
 * Reveals an opponent's card. When admin watch is on, it runs the full base flow from the
 * opponent's holder. Otherwise it only places the card, applies the dummy deck change and marks
 * the sequence as ended. The override of PrepareMoveCard gives a lighter placement for the second
 * path.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
	/// <summary>
	/// 相手場面のカードをセンター演出
	/// </summary>
	public class OpponentOpenCardVfx : OpenCardVfx
	{
		//コンストラクタ、実装
		public OpponentOpenCardVfx(IBattleCardView cardView, Vector3 pos, bool isLegend)
		{
			Init(cardView, pos, isLegend);
			RegisterOpenCardVfx();
		}

		/// <summary>
		/// 出現演出による山札数の変化用にダミー情報を登録する。
		/// 時間が止まらないように場所を分けて登録している。
		/// </summary>
		private void RegisterOpenCardVfx()
		{
			var isPlayer = _cardView.CardInfo.IsPlayer;
			// 管理者の場合は演出が存在する
			if (GameMgr.GetIns().IsAdminWatch)
			{
				Register(new StopCardMaskVfx(_cardView));
				// The base. call selects the OpenCardVfx version, not this class's override, so
				// admin watch gets the full template reset.
				Register(base.PrepareMoveCard(_battleManager.ECardHolder));
				Register(_cardView.LoadResource());
				Register(new DummyDeckChangeCardVfx(_cardView.CardInfo.IsPlayer, _battleManager.GetBattlePlayer(isPlayer).DeckCardList.Count));
				Register(base.MoveCard());
			} else {
				
				Register(PrepareMoveCard(_battleManager.ECardHolder));
				Register(new DummyDeckChangeCardVfx(_cardView.CardInfo.IsPlayer, _battleManager.GetBattlePlayer(isPlayer).DeckCardList.Count));
				// Marks this sequence as ended, and this step runs only after placement and the
				// deck change.
				Register(InstantVfx.Create(delegate {
					IsEnd = true;
				}));
			}
		}

		/// <summary>
		/// Leaves out the wrap reset, the hand-info hiding and the unit label toggles. It uses z
		/// -100 instead of -80.
		/// </summary>
		protected override VfxBase PrepareMoveCard(GameObject cardHolder)
		{
			return InstantVfx.Create(() =>
			{
				iTween.Stop(_cardView.GameObject);
				_cardView.GameObject.SetActive(false);
				_cardView.GameObject.transform.parent = _battleManager.Battle3DContainer.transform;
				_cardView.GameObject.transform.position = cardHolder.transform.position;
				_cardView.GameObject.transform.localEulerAngles = new Vector3(0f, 180f, -100f);
				_cardView.GameObject.SetActive(true);
				_cardView.CardTemplate.CardNormalTemp.gameObject.SetActive(true);
			});
		}

		/// <summary>
		/// Activates the given card, plays the draw sound, and spins the stored card view to local
		/// z 180 over 0.2 s.
		/// </summary>
		public void MoveSpin(IBattleCardView cardView)
		{
			cardView.GameObject.SetActive(true);
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.DRAW);
			iTween.RotateTo(_cardView.GameObject, iTween.Hash(
				"z", 180.000000f,
				"time", 0.2f,
				"islocal", true,
				"easetype", iTween.EaseType.easeOutQuad
			));
		}
	}
}
