/*
 * Parses the competition schedule response into the shared schedule data. It builds one entry per
 * round of each competition and puts today's and later entries first, with earlier days after
 * them. It then groups the entries by tag.
 */
using LitJson;
using System.Collections.Generic;
using System.Linq;
using System;
using Cute;
using Wizard;
using static Cute.Toolbox;

/// <summary>
/// League赛程任务
/// </summary>
public class OCFastCompetitionScheduleTask : NetworkTask
{
    private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.CompetitionSchedule;

    private List<OCFastCompetitonScheduleDetail> afterList;
    private List<OCFastCompetitonScheduleDetail> beforeList;
    public override string Url
    {
        get { return CustomPreference.GetApplicationServerURL() + CuteNetworkDefine.ApiUrlList[this.apiType]; }
    }



    #region 分析

    protected override int Parse()
    {
        var ret = base.Parse();
        if (ret != (int)ResultCode.SUCCESS) return ret;

        // The shared lists are cleared before reading, so a missing or empty competition_list
        // leaves them empty while still returning success.
        Wizard.Data.OCFastCompetitionSchedule.competitionType.Clear();
        Wizard.Data.OCFastCompetitionSchedule.typeList.Clear();
        Wizard.Data.OCFastCompetitionSchedule.allList.Clear();
        afterList = new List<OCFastCompetitonScheduleDetail>();
        beforeList = new List<OCFastCompetitonScheduleDetail>();

        JsonData _competition_list = this.ResponseData["data"]["competition_list"];
        var beforeDate = PlayerStaticData.UserTime.GetNowTime().ToString("yyyy-MM-dd");
        //当后端有号数时
        if (_competition_list == null || _competition_list.Count == 0) return ret;
        // Key i is taken as the id of competition i, so the keys must come in the same order as
        // the indexed entries.
        var comptitionIDList = _competition_list.Keys.ToList();
        for (int i = 0; i < _competition_list.Count; i++)
        {
            var _competition_schedule = _competition_list[i]["competition_schedule"];
           
            for (int j = 0; j < _competition_schedule.Count; j++)
            {
                var detail = new OCFastCompetitonScheduleDetail(_competition_schedule[j]);
                detail.competiton_id = Convert.ToInt32(comptitionIDList[i]);
                // Rounds are numbered from 1 by their position in competition_schedule, and the
                // competition-wide fields are copied into every round.
                detail.round = j + 1;
                detail.grade = _competition_list[i]["grade"].ToString();
                detail.tag = _competition_list[i]["tag"].ToInt();
                detail.introduction_url = _competition_list[i]["introduction_url"].ToString();
                detail.signup_begin_time = _competition_list[i]["signup_begin_time"].ToString();
                detail.signup_end_time = _competition_list[i]["signup_end_time"].ToString();
                detail.signup_left_num = _competition_list[i]["signup_left_num"].ToInt();
                // Dates are compared as yyyy-MM-dd text, which sorts in the same order as the
                // dates. Only entries from days before today go to beforeList.
                if (DateTime.Parse(detail.begin_time).ToString("yyyy-MM-dd").CompareTo(beforeDate) < 0)
                {
                    beforeList.Add(detail);
                }
                else
                {
                    afterList.Add(detail);
                }
                Wizard.Data.OCFastCompetitionSchedule.competitionType.Add(detail.tag);

            }
        }
        // OrderByDescending is a stable sort, so earlier days come newest day first and each day's
        // entries stay ordered by start time. For example, yesterday 09:00, yesterday 15:00 and
        // two days ago 10:00 end up in that order.
        beforeList = beforeList.OrderBy(before => before.begin_time).ToList();
        beforeList = beforeList.OrderByDescending(before => DateTime.Parse(before.begin_time).ToString("yyyy-MM-dd")).ToList();
        afterList = afterList.OrderBy(after => after.begin_time).ToList();
        Wizard.Data.OCFastCompetitionSchedule.allList = afterList.Concat(beforeList).ToList();
        // Each round added its tag, so duplicates are removed before the tags are sorted in
        // ascending order.
        Wizard.Data.OCFastCompetitionSchedule.competitionType = Wizard.Data.OCFastCompetitionSchedule.competitionType.Distinct().ToList();
        Wizard.Data.OCFastCompetitionSchedule.competitionType.Sort();

        for (int i = 0; i < Wizard.Data.OCFastCompetitionSchedule.competitionType.Count; i++)
        {
            // typeList[i] holds the entries whose tag is competitionType[i], kept in allList
            // order.
            Wizard.Data.OCFastCompetitionSchedule.typeList.Add(Wizard.Data.OCFastCompetitionSchedule.allList.Where(detail => detail.tag == Wizard.Data.OCFastCompetitionSchedule.competitionType[i]).ToList());
        }


        return ret;
    }
    #endregion
}
