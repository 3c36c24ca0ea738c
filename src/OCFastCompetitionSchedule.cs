/*
 * Holds the shared competition schedule. allList has every round entry, and typeList splits those
 * entries into one list per tag, following the order of competitionType. Results and competitors
 * are kept alongside.
 */
using System.Collections.Generic;

/// <summary>
/// OCFast赛程信息
/// </summary>
public class OCFastCompetitionSchedule
{
    public List<OCFastCompetitonScheduleDetail> allList = new List<OCFastCompetitonScheduleDetail>();
    public List<List<OCFastCompetitonScheduleDetail>> typeList = new List<List<OCFastCompetitonScheduleDetail>>();
    public List<int> competitionType = new List<int>();

    /// <summary>
    /// 0=普通赛，1=胜场赛
    /// </summary>
    public int competition_result_type;
    public bool is_join;
    public List<OCFastCompetitionResultDetail> resultList = new List<OCFastCompetitionResultDetail>();
    public List<OCFastCompetitor> competitorList = new List<OCFastCompetitor>();
}
