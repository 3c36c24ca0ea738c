/*
 * Builds the visual sequence for one card attacking another. The constructor registers three steps
 * that run in order: an instant flash and spin on the attacker, a wait while the attack effect
 * loads, and the effect's flight toward the target. The third step reads the effect that the
 * second step's load callback stored in a shared local. In recovery mode nothing is registered at
 * all.
 */
using System.Linq;
using Wizard;
using UnityEngine;
using Wizard;
using Wizard.Battle.Resource;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;
using static Wizard.CardParameter;

/// <summary>
/// Time constants are in seconds; the path and sound names are used only when the battle-effect
/// preference is on.
/// </summary>
public class AttackVfx : SequentialVfxPlayer {
    private const string INSTANT_ATTACK_EFFECT_PATH = "btl_common_attack_1";
    private const string INSTANT_ATTACK_EFFECT_SE = "se_btl_common_attack_1";
    private const EffectMgr.EngineType INSTANT_ATTACK_EFFECT_ENGINETYPE = EffectMgr.EngineType.SHURIKEN;
    private const EffectMgr.MoveType INSTANT_ATTACK_MOVE_TYPE = EffectMgr.MoveType.DIRECT;
    private const float INSTANT_ATTACK_TIME = 0.1f;
    private const float ROTATION_TIME = 0.5f;
    private const float ROTATION_DELAY = 0.1f;

    /// <summary>
    /// isPlayer and resourceMgr are passed straight through to the load and flight steps.
    /// </summary>
    public AttackVfx(IBattleCardView attackCardView, IBattleCardView attackTargetCardView, bool isPlayer, IBattleResourceMgr resourceMgr) {
        if (BattleManagerBase.GetIns().IsRecovery) {
            return;
        }
        // Filled by the load callback and only read inside the deferred factory, so the flight
        // step sees the loaded effect rather than null.
        EffectBattle effectBattle = null;

        Register(InstantVfx.Create(() => {
            PlayAttackColorFlash(attackCardView);
            // Any spin still running from an earlier attack is destroyed and the local y angle
            // reset to 0, so the new spin starts from a clean orientation instead of stacking on a
            // partial one.
            foreach (var iTween in attackCardView.CardWrapObject.GetComponents<iTween>().Where(x => x.type == "rotate")) {
                GameObject.DestroyImmediate(iTween);
                var eularAngles = attackCardView.CardWrapObject.transform.localEulerAngles;
                eularAngles.y = 0;
                attackCardView.CardWrapObject.transform.localEulerAngles = eularAngles;
            }

            // iTween's RotateBy counts whole turns, so y = 1 is one full 360° spin over 0.5 s,
            // starting after 0.1 s with an ease-out curve.
            iTween.RotateBy(attackCardView.CardWrapObject, iTween.Hash("y", 1f, "time", ROTATION_TIME, "delay", ROTATION_DELAY, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
        }));

        AttackEffectParameter param = attackCardView.CardInfo.BaseParameter.AtkEffectParameter;
        string path;
        string se;
        float attackTime;
        EffectMgr.EngineType engineType;
        EffectMgr.MoveType moveType;

        // With the preference off, the card's own attack effect is chosen, using its evolved
        // variant when the card is evolved. With it on, the short common effect lasting 0.1 s is
        // used.
        if (!PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SHOW_BATTLE_EFFECT)) {
            bool isEvolution = attackCardView.CardInfo.IsEvolution;
            path = param.GetEffectPath(isEvolution);
            se = param.GetSe(isEvolution);
            attackTime = param.GetTime(isEvolution);
            engineType = param.GetEffectEnginType(isEvolution);
            moveType = param.GetMoveType(isEvolution);
        }
        else {
            path = INSTANT_ATTACK_EFFECT_PATH;
            se = INSTANT_ATTACK_EFFECT_SE;
            attackTime = INSTANT_ATTACK_TIME;
            engineType = EffectMgr.EngineType.SHURIKEN;
            moveType = EffectMgr.MoveType.DIRECT;
        }

        Register(new SkillBase.WaitEffectLoadVfx(path, engineType, se, resourceMgr, eb => effectBattle = eb));

        // The attacker's start position is read when the factory runs. The target position is
        // passed as a delegate, so it is read whenever the flight step asks for it.
        Register(new DelaySetupVfx(() =>
                                   new AttackEffectBattleVfx(
                                       effectBattle,
                                       attackCardView,
                                       attackCardView.CardWrapObject.transform.position,
                                       resourceMgr,
                                       () => attackTargetCardView.CardWrapObject.transform.position,
                                       moveType,
                                       0,
                                       attackTime,
                                       isPlayer)
                                  ));
    }

    /// <summary>
    /// Starts the common attack effect at the card and snaps the mesh to a yellow tint (time 0). It
    /// then fades back to white over 0.2 s after a 0.1 s hold.
    /// </summary>
    private void PlayAttackColorFlash(IBattleCardView attackCardView) {
        var OBJECT_MESH = attackCardView.GetCardMeshGameObject();

        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_CARD_ATTACK_1, attackCardView.CardWrapObject.transform.position, null);
        iTween.ColorTo(OBJECT_MESH, iTween.Hash("color", new Color(1, 1, 0.25f, 1), "time", 0f));
        iTween.ColorTo(OBJECT_MESH, iTween.Hash("color", Color.white, "time", 0.2f, "delay", 0.1f));
    }
}
