/*
 * Tracks the tutorial step and replay step. Update copies a new step from server JSON and may set
 * a skip flag on the resource downloader. The TutorialStep getter can move the stored step to
 * TUTORIAL_END while gift or card pack maintenance is listed.
 */
using System;
using Extensions;
using Wizard;

public class UserTutorial : HeaderData
{
  public const int TUTORIAL_STEP0 = 1;
  public const int TUTORIAL_STEP1 = 11;
  public const int TUTORIAL_STEP2 = 21;
  public const int TUTORIAL_STEP_RECEIVE_GIFT = 31;
  public const int TUTORIAL_STEP_BUY_CARD_PACK = 41;
  public const int TUTORIAL_END = 100;
  public const int PRE_TUTORIAL_STEP = 0;
  public const int ENTER_USER_ID_ACTION_NUMBER = 1;
  public const int CLEARED_PROLOGUE_ACTION_NUMBER = 2;

  public int tutorial_step;
  public int tutorial_replay_step;
  public string create_time;
  public string update_time;
  public string delete_time;
	public string affected_rows;

  public bool NeedAllResource
  {
    get
    {
      // Reads the raw field, so it is true for 31, 41 and 100 and skips the maintenance check done
      // in TutorialStep.
      return this.tutorial_step >= TUTORIAL_STEP_RECEIVE_GIFT;
    }
  }

  public int TutorialStep
  {
    get
    {
      switch (this.tutorial_step)
      {
        case TUTORIAL_STEP_RECEIVE_GIFT:
        case TUTORIAL_STEP_BUY_CARD_PACK:
          // The getter writes as well as reads: with step 41 and card pack maintenance listed, it
          // stores and returns 100, and later reads still give 100 after maintenance ends.
          if (Data.MaintenanceCodeList != null)
          {
            bool giftMaintenance =
              Data.MaintenanceCodeList.Contains(
                 NetworkDefine.MAINTENANCE_TYPE.GIFT_MAINTENANCE);
            bool shopCardPackMaintenance =
              Data.MaintenanceCodeList.Contains(
                NetworkDefine.MAINTENANCE_TYPE.SHOP_CARDPACK_MAINTENANCE);
            bool break_point = giftMaintenance | shopCardPackMaintenance;
            if (break_point)
            {
              this.tutorial_step = TUTORIAL_END;
            }
          }
        break;
      }
      return this.tutorial_step;
    }
		set
		{
			this.tutorial_step = value;
		}
  }

  public void Update(LitJson.JsonData data)
  {
    if (data.Keys.Contains("tutorial_step"))
    {
      // The skip flag is set only when the finish flag is already on and the incoming step is
      // exactly 31; nothing here clears it.
      if (TutorialResultReporter.ntSetFinishTutorial &&
        data["tutorial_step"].ToInt() == TUTORIAL_STEP_RECEIVE_GIFT)
      {
        Wizard.Title.ResourceDownloader.needSkipTutorialZip = true;
      }
      this.tutorial_step = data["tutorial_step"].ToInt();
    }
  }
};
