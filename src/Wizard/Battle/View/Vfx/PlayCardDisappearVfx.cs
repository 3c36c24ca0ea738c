/*
 * Builds the steps that take a card off the board. The first instant step hides the card object,
 * plays its unit or field mask vfx and stops its tweens. Outside recovery, a parallel group
 * follows in which a sequential chain plays the summon effect and sound, waits for the voice
 * resource and plays the card voice. Alongside that chain, the group plays any Union Burst, Super
 * Skybound Art or Skybound Art skill voice.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// 보드에서 카드를 제거하는 vfx 적용
    /// </summary>
    public class PlayCardDisappearVfx : SequentialVfxPlayer
    {        
        public PlayCardDisappearVfx(IBattleCardView view)
        {
            var CardObj = view.GameObject;
            // The mask vfx is built at construction, but it is played inside the instant step.
            // Cards that are neither units nor fields get no mask and are only hidden.
            VfxBase maskCardVfx = null;
            if(view.CardInfo.IsUnit)
            {
                maskCardVfx = new NormalUnitMaskCardInPlayVfx(view);
            }
            else if(view.CardInfo.IsField)
            {
                maskCardVfx = new FieldMaskCardInPlayVfx(view);
            }

            // 카드 오브젝트 비활성화 한다.
            Register(InstantVfx.Create(() =>
            {
                CardObj.SetActive(false);
                if(maskCardVfx != null)
                    maskCardVfx.Play();

                // 카드 이동 끝.
                iTween.Stop(view.GameObject);
            }));

            // 리커버리중 연출 에러 방지 하기 
            if (!BattleManagerBase.GetIns().IsRecovery)
            {
                // p runs the skill voice beside p2. p2 keeps the effect, the voice load wait and
                // the play voice in order.
                var p = ParallelVfxPlayer.Create();

                // 보드에 소환시 나오는 카드 이펙트추가
                SequentialVfxPlayer p2 = SequentialVfxPlayer.Create();
                p2.Register(InstantVfx.Create(() =>
                {
                    var t = view.Transform;
                    var formEffect = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_CARD_SET_2, t.position, t.rotation);
                    GameObject cardSummonPsObj =  formEffect.GetGameObjIns();
                    //카드 종류에 따라 연출을 다른 레이어에 배치함 
                    int layer = ((!view.CardInfo.IsPlayer && view.CardInfo.IsSpell == true) ? 31 : 10);
                    MotionUtils.SetLayerAll(cardSummonPsObj, layer);
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SUMMON_CARD_DROP);
                }));

                string nameFile = view.VoiceInfo.VoiceId;
                if (!string.IsNullOrEmpty(nameFile))
                {
                    p2.Register(new WaitLoadVoiceResourceVfx(view, nameFile));
                }

                UnionBurstVoice voiceUnionBurst = new UnionBurstVoice(view);
                SkyboundArtVoice voiceSkyboundArt = new SkyboundArtVoice(view);
                SuperSkyboundArtVoice voiceSuperSkyboundArt = new SuperSkyboundArtVoice(view);

                // All three activation checks are evaluated. The first active one wins, in this
                // order: Union Burst, Super Skybound Art, Skybound Art. Without any, only the
                // plain cue is played, and nothing is voiced when the play cue is empty.
                var UBActive = voiceUnionBurst.CheckSkillActivation();
                var SBActive = voiceSkyboundArt.CheckSkillActivation();
                var SSBActive = voiceSuperSkyboundArt.CheckSkillActivation();
                var playCueName = view.VoiceInfo.GetPlayVoice(view.CardInfo, view.PlayerInfoPair, view.CardInfo.ExecutedFixedUseCostIndex).Voice;

                if (!string.IsNullOrEmpty(playCueName))
                {
                    if (UBActive)
                    {
                        voiceUnionBurst.UpdateSkillVoiceIndex();
                        p2.Register(voiceUnionBurst.CreatePlayVoice());
                        p.Register(voiceUnionBurst.CreateSkillVoice());
                    }
                    else if (SSBActive)
                    {
                        voiceSuperSkyboundArt.UpdateSkillVoiceIndex();
                        p2.Register(voiceSuperSkyboundArt.CreatePlayVoice());
                        p.Register(voiceSuperSkyboundArt.CreateSkillVoice());
                    }
                    else if (SBActive)
                    {
                        voiceSkyboundArt.UpdateSkillVoiceIndex();
                        p2.Register(voiceSkyboundArt.CreatePlayVoice());
                        p.Register(voiceSkyboundArt.CreateSkillVoice());
                    }
                    else
                    {
                        p2.Register(new PlayCRISoundVfx(view, playCueName));
                    }
                }

                p.Register(p2);
                Register(p);
            }
        }
    }
}
