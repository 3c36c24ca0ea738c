/*
 * Shows the offline race state on a card and refreshes it once a second while enabled:
 * InvokeRepeating starts in OnEnable and is cancelled in OnDisable.
 */
using UnityEngine;
using Cute;
using Wizard;

class OfflineRaceCardPanel : MyPageCardPanel
{
	public UILabel texState;
	public UILabel texTime;
	public GameObject CType1;
	public GameObject CType2;

	private void OnEnable()
	{
		InvokeRepeating("Refresh", 0f, 1f);
	}

	/// <summary>
	/// オフラインバトル状態の表示更新
	/// </summary>
	private void Refresh()
	{
		var raceData = Data.ArenaData.OfflineRaceData;
		// Seconds since RemainTime was stamped. Subtracting the whole part from ToStartTime or
		// ToEndTime gives the countdown, e.g. 3600 - 125 = 3475 seconds left.
		float elapsed = Time.realtimeSinceStartup - raceData.RemainTime;

		// Both are hidden first so that at most one shows; a state other than these three leaves
		// both hidden.
		CType1.SetActive(false);
		CType2.SetActive(false);

		switch (raceData.RaceState)
		{
			case ArenaOfflineRaceData.eOfflineRaceState.ReadyToStart:
				CType1.SetActive(true);
				texState.text = "[ffcd45]" + Data.SystemText.Get("Nt_Arena_OfflineRace_033") + "[-]";
				texTime.text = TimeUtil.GetTimeSpanFormBySeconds(raceData.ToStartTime - (int)elapsed);
				break;
			case ArenaOfflineRaceData.eOfflineRaceState.Doing:
				CType1.SetActive(true);
				texState.text = "[ffffff]" + Data.SystemText.Get("Nt_Arena_OfflineRace_034") + "[-]";
				texTime.text = TimeUtil.GetTimeSpanFormBySeconds(raceData.ToEndTime - (int)elapsed);
				break;
			case ArenaOfflineRaceData.eOfflineRaceState.Finish:
				CType2.SetActive(true);
				break;
		}
	}

	private void OnDisable()
	{
		CancelInvoke("Refresh");
	}
}
