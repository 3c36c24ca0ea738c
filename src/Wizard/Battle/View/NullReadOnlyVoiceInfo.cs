/*
 * Voice info for cards without voice data. Every voice getter returns VoiceAndWaitTime._nullVoice,
 * VoiceId is empty, HasSummonTokenVoice is false and SetDestroyCardId stores nothing.
 * NullBattleCardView shares one instance of it across all its views.
 */
namespace Wizard.Battle.View
{
    public class NullReadOnlyVoiceInfo : IReadOnlyVoiceInfo
    {
        public VoiceAndWaitTime GetPlayVoice(IReadOnlyBattleCardInfo cardInfo, BattlePlayerReadOnlyInfoPair playerPair, int executedFixedUseCostIndex, int skillVoiceIndex) {
            return VoiceAndWaitTime._nullVoice;
        }

        public VoiceAndWaitTime GetSummonTokenVoice() {
            return VoiceAndWaitTime._nullVoice;
        }

        public VoiceAndWaitTime GetEvolutionVoice() {
            return VoiceAndWaitTime._nullVoice;
        }

        public VoiceAndWaitTime GetAttackVoice(bool isEvolution) {
            return VoiceAndWaitTime._nullVoice;
        }

        public VoiceAndWaitTime GetDestroyVoice(bool isEvolution, bool isExecutedWhiteRitual) {
            return VoiceAndWaitTime._nullVoice;
        }

        public VoiceAndWaitTime GetSkillVoice(bool isEvolution, int skillIndex) {
            return VoiceAndWaitTime._nullVoice;
        }

        public int GetSkillVoiceCount(bool isEvolution) {
            // Gives the same result as ReadOnlyVoiceInfo when its skill voice list is null, so
            // callers see -1 as "no list".
            return -1;
        }

        public bool HasSummonTokenVoice { get { return false; } }
        public string VoiceId { get { return ""; } }

        public void SetDestroyCardId(int id) {
        }

        public int AddAttachSkillVoice(string id) {
            // The index is always 0, while GetAttachSkillVoice returns an empty string for every
            // index, so a registration never yields a playable name.
            return 0;
        }
        public string GetAttachSkillVoice(int index) {
            return string.Empty;
        }
    }
}
