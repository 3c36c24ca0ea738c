/*
 * Plays a class-change burst on a card, tinted with the colour of the new clan. A load step stores
 * the effect object in a shared local; the play step then recolours and shows it, and a 0.3 s wait
 * follows. Nothing is registered for clan NONE, or for an opponent's card in hand unless an admin
 * is watching.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

public class ChangeAffiliationVfx:SequentialVfxPlayer {
    private readonly IBattleCardView _view;

    public ChangeAffiliationVfx(BattleCardBase card, CardBasePrm.ClanType clan, List<CardBasePrm.TribeType> tribe) {
        GameObject effectGameObject = null;

        _view = card.BattleCardView;

        // An opponent's hand card is hidden from the player, so it gets no effect unless the match
        // is in admin watch mode.
        if ((!(card.IsPlayer || GameMgr.GetIns().IsAdminWatch) && card.IsInHand) || clan == CardBasePrm.ClanType.NONE) {
            return;
        }

        Register(new WaitLoadEffectAndSetSeVfx(Global.EffectName.CMN_CARD_CLASSCHANGE_1, Global.SE.CMN_CARD_CLASSCHANGE_1, e => effectGameObject = e));

        // The colour is applied inside the delegate, after loading has set effectGameObject and
        // just before the effect is shown at the card's transform.
        Register(new PlayEffectAndSeVfx(()=> {
                                            effectGameObject.GetComponent<Effect>().ChangeParticleColor(GetClanColor(clan));
                                            return effectGameObject; 
                                        }, _view.Transform));

        Register(WaitVfx.Create(0.3f));
    }

    private VfxBase ChangeEffectColor(Effect effect, Color color) {
        return InstantVfx.Create(() => {
                                     effect.ChangeParticleColor(color);
                                 });
    }

    /// <summary>
    /// Maps each clan to an RGB tint with alpha 1. ALL and any clan not listed fall back to white.
    /// </summary>
    private Color GetClanColor(CardBasePrm.ClanType clan) {
        switch (clan) {
            case CardBasePrm.ClanType.ALL:
                return Color.white;
            //無所属
            case CardBasePrm.ClanType.MIN:
                return new Color(0.2f,1f,0.8f);
            //王国
            case CardBasePrm.ClanType.ROYAL:
                return new Color(1f,0.9f,0.5f);
            //魔女
            case CardBasePrm.ClanType.WITCH:
                return new Color(0.7f,0.5f,1f);
            //竜
            case CardBasePrm.ClanType.DRAGON:
                return new Color(1f,0.5f,0);
            //ネクロ
            case CardBasePrm.ClanType.NECRO:
                return new Color(0.5f,0.4f,1);
            //ヴァンパイア
            case CardBasePrm.ClanType.VAMPIRE:
                return new Color(1,0.2f,0.2f);
            //ビショップ
            case CardBasePrm.ClanType.BISHOP:
                return new Color(0.5f,0.7f,1);
        }

        return Color.white;
    }
}
