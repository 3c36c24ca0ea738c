/*
 * Starts and stops two looping protection effects: a card-level loop on the card's wrap object and
 * a class-level loop on a card mesh. Each start reuses a loop that is already running and tints it
 * by ProtectionColorType. The class-level start also fires a one-off reflection burst for
 * DamageReflection when the loop is new. Each stop removes its loop. Every class finishes inside a
 * single Play by setting IsEnd.
 */
using Wizard.Battle.View.Vfx;
using UnityEngine;
namespace Wizard.Battle.View.Vfx
{
    public class ProtectionStartVfx : VfxBase
    {
        /// <summary>
        /// Indexed by (int)ProtectionColorType, so the enum values must run 0 to 3 in this order,
        /// as DamageCut, Indestructible, MultiInvalid, DamageReflection.
        /// </summary>
        private static readonly Color[] PROTECTION_EFFECT_COLOR = {
            Global.PROTECTION_COLOR_DAMAGE_CUT,
            Global.PROTECTION_COLOR_INDESTRUCTIBLE,
            Global.PROTECTION_COLOR_MULTI_INVALID,
            Global.PROTECTION_COLOR_DAMAGE_REFLECTION
        };
        
        private IBattleCardView _cardView;
        private ProtectionColorType _colorType;

        public ProtectionStartVfx(IBattleCardView cardView, ProtectionColorType colorType)
        {
            _cardView = cardView;
            _colorType = colorType;
        }



        /// <summary>
        /// 保護中エフェクトの再生
        /// </summary>
        public override void Play()
        {
            // すでに再生中なら再生しない
            var instantEffect = GameMgr.GetIns().GetEffectMgr().CheckPlayBuff(EffectMgr.EffectType.STT_LOOP_PROTECTION_1, _cardView.CardWrapObject);
            // An existing loop is reused, so a repeated start only recolours it instead of adding
            // a second one.
            if (instantEffect == null)
            {
                instantEffect =
                    GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.STT_LOOP_PROTECTION_1, _cardView.CardWrapObject);
            }

            //もしエフェクトが生成されていたら
            if (instantEffect != null)
            {
                // For example, a DamageReflection type takes the last entry, the reflection
                // colour.
                var targetColor = PROTECTION_EFFECT_COLOR[(int)_colorType];
                MotionUtils.ChangeParticleSystemColor(instantEffect.GetGameObjIns(), targetColor);
            }

            IsEnd = true;
        }
    }

    public class ProtectionStopVfx : VfxBase
    {
        private IBattleCardView _cardView;

        public ProtectionStopVfx(IBattleCardView cardView)
        {
            _cardView = cardView;
        }

        /// <summary>
        /// 保護中エフェクトの停止
        /// </summary>
        public override void Play()
        { 
            // Stops only the card-level loop; the class-level loop on a mesh is untouched.
            GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.STT_LOOP_PROTECTION_1, _cardView.CardWrapObject);
            IsEnd = true;
        }
    }

    /// <summary>
    /// ルーラーカードの使用回数表示UIの保護発動の画像と反射効果エフェクトの再生を行う。
    /// </summary>
    public class ProtectionClassStartVfx : VfxBase
    {
        private GameObject _cardMesh;
        private ProtectionColorType _colorType;

        /// <summary>
        /// Added to the mesh's world position, shifting the burst by -0.01 along world Z.
        /// </summary>
        private readonly Vector3 EFFECT_OFFSET_FROM_MESH = new Vector3(0, 0, -0.01f);

        /// <summary>
        /// Same colour table and indexing rule as ProtectionStartVfx.
        /// </summary>
        private static readonly Color[] PROTECTION_EFFECT_COLOR = {
            Global.PROTECTION_COLOR_DAMAGE_CUT,
            Global.PROTECTION_COLOR_INDESTRUCTIBLE,
            Global.PROTECTION_COLOR_MULTI_INVALID,
            Global.PROTECTION_COLOR_DAMAGE_REFLECTION
        };
        
        public ProtectionClassStartVfx(GameObject cardMesh, ProtectionColorType colorType)
        {
            _cardMesh = cardMesh;
            _colorType = colorType;
        }

        public override void Play()
        {
            var em = GameMgr.GetIns().GetEffectMgr();
            var targetColor = PROTECTION_EFFECT_COLOR[(int) _colorType];

            //本体にエフェクトがついていないかチェック
            var node = em.CheckPlayBuff(EffectMgr.EffectType.STT_LOOP_PROTECTION_2, _cardMesh);
            // The burst fires only when no loop is running yet, so repeated starts on the same
            // mesh do not replay it.
            if (node == null)
            {
                //反射効果の場合は開始エフェクトも追加
                if (_colorType == ProtectionColorType.DamageReflection)
                {
                    var offsetPos = _cardMesh.transform.position + EFFECT_OFFSET_FROM_MESH;
                    var instantRef =
                        em.Start(EffectMgr.EffectType.STT_ACT_REFLECTION_1, offsetPos, null);
                    
                    MotionUtils.ChangeParticleSystemColor(instantRef.GetGameObjIns(), targetColor);
                }

                node = em.StartBuff(EffectMgr.EffectType.STT_LOOP_PROTECTION_2, _cardMesh);
            }

            if (node != null)
            {
                // Both a new loop and an existing one are recoloured to the current type.
                MotionUtils.ChangeParticleSystemColor(node.GetGameObjIns(), targetColor);
            }

            IsEnd = true;
        }
    }
    
    /// <summary>
    /// ルーラーカードの使用回数表示UIの保護発動の画像と反射効果エフェクトを停止させる。
    /// </summary>
    public class ProtectionClassStopVfx : VfxBase
    {
        private GameObject _cardMesh;

        public ProtectionClassStopVfx(GameObject cardView)
        {
            _cardMesh = cardView;
        }

        public override void Play()
        {
            //本体についているエフェクトを停止
            GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.STT_LOOP_PROTECTION_2, _cardMesh);
            IsEnd = true;
        }
    }
}
