/*
 * Declares read access to a card's voice lines, each returned as a VoiceAndWaitTime, with an
 * isEvolution flag choosing between the plain and evolved lines where one is taken.
 */
namespace Wizard.Battle.View
{
    /// <summary>Which voice a card speaks when played, attacking, evolving, destroyed or using a skill.</summary>
    public interface IReadOnlyVoiceInfo
    {
        bool HasSummonTokenVoice { get; }
        string VoiceId { get; }
        /// <summary>
        /// skillVoiceIndex defaults to -1 for callers that pass no index.
        /// </summary>
        VoiceAndWaitTime GetPlayVoice(IReadOnlyBattleCardInfo cardInfo, BattlePlayerReadOnlyInfoPair playerPair, int executedFixedUseCostIndex, int skillVoiceIndex = -1);
        VoiceAndWaitTime GetSummonTokenVoice();
        VoiceAndWaitTime GetEvolutionVoice();
        VoiceAndWaitTime GetAttackVoice(bool isEvolution);
        VoiceAndWaitTime GetDestroyVoice(bool isEvolution, bool isExecutedWhiteRitual);
        VoiceAndWaitTime GetSkillVoice(bool isEvolution, int skillIndex);
        int GetSkillVoiceCount(bool isEvolution);
        void SetDestroyCardId(int id);
        int AddAttachSkillVoice(string id);
        string GetAttachSkillVoice(int index);
    }
}
