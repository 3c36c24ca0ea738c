/*
 * Describes each ranking category a ranking screen can show. The abstract base fixes what every
 * category must supply: its format, its display style, the text keys for its menu, header and unit
 * labels, a task that fetches one period of ranking data, and accessors for that category's
 * ranking and period list in the shared Data store. Four variants cover master, per-class rank
 * match, sealed and two-pick rankings. RankingData and PeriodList only read from Data, so they
 * return whatever is stored there.
 */
using System.Collections.Generic;

using Wizard.Scripts.Network.Data.TableData.Ranking;
using Wizard.Scripts.Network.Data.TaskData.Ranking;
using Wizard.Scripts.Network.DataAccess.Ranking;

using BaseTask = Wizard.BaseTask;

namespace Wizard
{
    /// <summary>
    /// Common contract for one ranking category; callers can treat all four variants alike through
    /// these members.
    /// </summary>
    public abstract class RankingInfo
    {
        public enum eDisplayFormat
        {
            Normal,                 // 通常の表示形式
            Class,                  // クラス対戦の形で表示する
        }

        public abstract Format Format { get; }
        public abstract eDisplayFormat DisplayFormat { get; }
        public abstract string MenuTextId { get; }
        /// <summary>
        /// rankingDetailType is an int, so a variant can choose its text per sub-ranking; only the
        /// two-pick variant uses it.
        /// </summary>
        public abstract string GetHeaderTextId(int rankingDetailType);
        public abstract string GetUnitTextId(int rankingDetailType);

        /// <summary>
        /// Builds a new task object on each call but does not run it. Of the variants, only rank
        /// match uses classId; the others ignore it.
        /// </summary>
        public abstract BaseTask GetRankingDataTask(int periodId, int classId);

        public abstract Ranking RankingData { get; }
        public abstract List<RankingPeriod> PeriodList { get; }
    }

    public class RankingMasterInfo : RankingInfo
    {
        /// <summary>
        /// Set once in the constructor. It picks the menu text, the format sent to the task and the
        /// slot read from Data.RankingMasterInfo.
        /// </summary>
        private Format _currentFormat;

        public RankingMasterInfo(Format inFormat)
        {
            _currentFormat = inFormat;
        }

        public override Format Format
        {
            get { return _currentFormat; }
        }

        public override eDisplayFormat DisplayFormat
        {
            get { return eDisplayFormat.Normal; }
        }

        public override string MenuTextId
        {
            // Format.Standard gets its own menu key; every other format shares the second key.
            get { return _currentFormat == Format.Standard ? "Ranking_0002_Menu" : "Ranking_0305"; }
        }

        public override string GetHeaderTextId(int rankingDetailType)
        {
            // The header and unit keys ignore rankingDetailType and are the same for all formats.
            return  "Ranking_0002_Header";
        }

        public override string GetUnitTextId(int rankingDetailType)
        {
            return "Ranking_0102";
        }

        public override BaseTask GetRankingDataTask(int periodId, int classId)
        {
            return new RankingMasterInfoTask(_currentFormat, periodId);
        }

        public override Ranking RankingData
        {
            // The format's enum value is used directly as the array index, so each format reads
            // its own slot.
            get { return Data.RankingMasterInfo[(int) _currentFormat]; }
        }

        public override List<RankingPeriod> PeriodList
        {
            get { return Data.RankingPeriodList.Master; }
        }
    }

    public class RankingRankMatchClassInfo : RankingInfo
    {
        private Format _currentFormat;

        public RankingRankMatchClassInfo(Format inFormat)
        {
            _currentFormat = inFormat;
        }

        public override Format Format
        {
            get { return _currentFormat; }
        }

        public override eDisplayFormat DisplayFormat
        {
            // The only variant that asks for the class-battle display form.
            get { return eDisplayFormat.Class; }
        }

        public override string MenuTextId
        {
            get { return _currentFormat == Format.Standard ? "Ranking_0003_Menu" : "Ranking_0306"; }
        }

        public override string GetHeaderTextId(int rankingDetailType)
        {
            return "Ranking_0003_Header";
        }

        public override string GetUnitTextId(int rankingDetailType)
        {
            return "Ranking_0101";
        }

        public override BaseTask GetRankingDataTask(int periodId, int classId)
        {
            // The only task that carries classId, so the fetched ranking is for one class and one
            // period.
            return new RankingRankMatchClassInfoTask(_currentFormat, periodId, classId);
        }

        public override Ranking RankingData
        {
            get { return Data.RankingRankMatchClassInfo[(int) _currentFormat]; }
        }

        public override List<RankingPeriod> PeriodList
        {
            get { return Data.RankingPeriodList.RankMatchClass; }
        }
    }

    /// <summary>
    /// No constructor or fields. The format and all text keys are fixed.
    /// </summary>
    public class RankingSealedInfo : RankingInfo
    {
        public override Format Format
        {
            get { return Format.Sealed; }
        }

        public override eDisplayFormat DisplayFormat
        {
            get { return eDisplayFormat.Normal; }
        }

        public override string MenuTextId
        {
            get { return "Ranking_Sealed_Menu"; }
        }

        public override string GetHeaderTextId(int rankingDetailType)
        {
            return "Ranking_Sealed_Header";
        }

        public override string GetUnitTextId(int rankingDetailType)
        {
            return "Ranking_0103";
        }

        public override BaseTask GetRankingDataTask(int periodId, int classId)
        {
            // Sealed data is fetched by period alone; the format is not passed to the task.
            return new RankingSealedInfoTask(periodId);
        }
        
        public override Ranking RankingData
        {
            get { return Data.RankingSealedInfo; }
        }

        public override List<RankingPeriod> PeriodList
        {
            get { return Data.RankingPeriodList.Sealed; }
        }
    }

    public class RankingTwoPickInfo : RankingInfo
    {
        /// <summary>
        /// The values must match the rankingDetailType ints passed in, because both text methods
        /// compare against them after a cast.
        /// </summary>
        private enum DetailType
        {
            Old = 1,
            New = 2,
        }

        public override Format Format
        {
            // Fixed to Format.Max. This class keeps no format of its own, and its task and data
            // accessors never use one.
            get { return Format.Max; }
        }

        public override eDisplayFormat DisplayFormat
        {
            get { return eDisplayFormat.Normal; }
        }

        public override string MenuTextId
        {
            get { return "Ranking_0004_Menu"; }
        }

        public override string GetHeaderTextId(int rankingDetailType)
        {
            // Only 2 selects the New header. For example, 1, 0 or any other value falls through to
            // the Old header.
            return rankingDetailType == (int) DetailType.New ? "Ranking_0004_Header_New" : "Ranking_0004_Header_Old";
        }

        public override string GetUnitTextId(int rankingDetailType)
        {
            // New shares the sealed unit key; any other value shares the rank-match unit key.
            return rankingDetailType == (int) DetailType.New ? "Ranking_0103" : "Ranking_0101";
        }

        public override BaseTask GetRankingDataTask(int periodId, int classId)
        {
            return new RankingTwoPickInfoTask(periodId);
        }

        public override Ranking RankingData
        {
            get { return Data.RankingTwoPickInfo; }
        }

        public override List<RankingPeriod> PeriodList
        {
            get { return Data.RankingPeriodList.TwoPick; }
        }
    }
}
