namespace Wizard.Scripts.Network.Data.TaskData.Arena
{
    using System.Collections.Generic;
    using LitJson;
    using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;
    using Wizard.Scripts.Network.Data.TaskData.Arena.TwoPick;

    /// <summary>
    /// The player's take-two run: the classes offered and chosen, the deck so far, the cards
    /// offered next, the battles played and, at the end, the rewards.
    /// </summary>
    public class TwoPickInfo
    {
        /// <summary>How far the draft is before the battles.</summary>
        public enum PREPARE_STATE
        {
            CLASS_SELECT,
            CARD_SELECT,
            SETTING_COMPLETED,
            /// <summary>No run entered: no classes offered yet.</summary>
            ENTRY,
        }

        /// <summary>The run's entry: how many battles it has and whether the player retired.</summary>
        public class EntryInfo
        {
            public int maxBattleCount;
            public bool isRetire;

            public EntryInfo()
            {
            }

            public EntryInfo(JsonData data)
            {
                this.maxBattleCount = data["max_battle_count"].ToInt();
                this.isRetire = data.Keys.Contains("is_retire") && data["is_retire"].ToBoolean();
            }
        }

        public CandidateClass classInfo = new CandidateClass();
        public Deck deckInfo = new Deck();
        public CandidateCardInfo candidateCardInfo = new CandidateCardInfo();
        public BattleResult battleResult = new BattleResult();
        public EntryInfo entryInfo = new EntryInfo();
        public List<ReceivedReward> entryRewardList = new List<ReceivedReward>();

        public TwoPickInfo()
        {
            this.deckInfo.cardIds = new int[0];
        }

        /// <summary>
        /// From the parts of a take-two answer that it has: class_info, deck_info,
        /// candidate_card_list, battle_result and entry_info.
        /// </summary>
        public TwoPickInfo(JsonData data) : this()
        {
            if (data.Keys.Contains("class_info"))
            {
                SetClassInfo(data["class_info"]);
            }
            if (data.Keys.Contains("deck_info"))
            {
                SetDeckInfo(data["deck_info"]);
            }
            if (data.Keys.Contains("candidate_card_list"))
            {
                SetCandidateCardList(data["candidate_card_list"]);
            }
            if (data.Keys.Contains("battle_result"))
            {
                this.battleResult = new BattleResult(data["battle_result"]);
            }
            if (data.Keys.Contains("entry_info"))
            {
                this.entryInfo = new EntryInfo(data["entry_info"]);
            }
        }

        public void SetClassInfo(JsonData data)
        {
            this.classInfo = new CandidateClass(data);
        }

        public void SetDeckInfo(JsonData data)
        {
            this.deckInfo = new Deck(data);
        }

        public void SetCandidateCardList(JsonData data)
        {
            this.candidateCardInfo = new CandidateCardInfo(data);
        }

        public void SetEntryRewardList(JsonData data)
        {
            this.entryRewardList = new List<ReceivedReward>();
            for (int i = 0; i < data.Count; i++)
            {
                this.entryRewardList.Add(new ReceivedReward(data[i]));
            }
        }

        /// <summary>The entry comes first, then a class is chosen, then cards until the deck is complete.</summary>
        public PREPARE_STATE GetPrepareState()
        {
            if (this.classInfo.selectedClassId == 0 && this.classInfo.classId1 == 0)
            {
                return PREPARE_STATE.ENTRY;
            }
            if (this.classInfo.selectedClassId == 0)
            {
                return PREPARE_STATE.CLASS_SELECT;
            }
            if (!this.deckInfo.isSelectCompleted)
            {
                return PREPARE_STATE.CARD_SELECT;
            }
            return PREPARE_STATE.SETTING_COMPLETED;
        }
    }
}
