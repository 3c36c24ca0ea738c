/*
 * Draws the centre of one competition table: a row of progress pips, one per game of the
 * competition, filled up to the number of games played, and status texts and icons picked by the
 * table state. A null table is handled as Empty, leaving the pips as they were. The status label
 * is hidden whenever its text ends up empty.
 */
using UnityEngine;
using Wizard;

public class OCFastCompetitionMatchCenterPart : MonoBehaviour
{
	[SerializeField] UIGrid GridMatchProgress;
	[SerializeField] UISprite ItemMatchProgress;
	[SerializeField] UILabel TxtMatchStatus1;
	[SerializeField] UILabel TxtMatchStatus2;
	[SerializeField] UISprite ImgMatchStatus;
	[SerializeField] UISprite ItemMatchStatusL;
	[SerializeField] UISprite ItemMatchStatusR;

	/// <summary>
	/// Indexed by CompetitionRule, so the rule must be 0–2 or the lookup throws; all three entries
	/// are currently equal.
	/// </summary>
	static readonly int[] ProgressGridCellWidth = {22, 22, 22};
	static readonly int[] ProgressItemWidth = {20, 20, 20};

	public void UpdateUI(OCFastCompetitionTable tableInfo)
	{
		OCFastCompetitionTable.TableType tableType = OCFastCompetitionTable.TableType.Empty;

		if (null != tableInfo)
		{
			int totalGame = OCFastCompetitionManager.GetInstance().GetCompetitionTotalGame();

			// Only ever adds pips; with 5 games and 3 existing children it adds 2, and a negative
			// count adds none.
			int needAddNum = totalGame - GridMatchProgress.transform.childCount;
			for (int i = 0; i < needAddNum; ++i)
			{
				NGUITools.AddChild(GridMatchProgress.gameObject, ItemMatchProgress.gameObject);
			}

			// Hiding every pip first keeps surplus ones from a longer earlier format invisible
			// once fewer games are shown.
			for (int i = 0; i < GridMatchProgress.transform.childCount; ++i)
			{
				GridMatchProgress.transform.GetChild(i).gameObject.SetActive(false);
			}

			for (int i = 0; i < totalGame; ++i)
			{
				UISprite iconProgressItem = GridMatchProgress.transform.GetChild(i).GetComponent<UISprite>();
				iconProgressItem.width = ProgressItemWidth[OCFastCompetitionManager.GetInstance().CompetitionRule];
				// Pips before CompetitionNum get the "_01" sprite and the rest "_00": with 5 games
				// and 2 played, pips 0–1 use "_01" and 2–4 use "_00".
				iconProgressItem.spriteName = i < tableInfo.CompetitionNum ? "nt_offline_race_times_bo_01" : "nt_offline_race_times_bo_00";
				MonoUtils.SetActive(iconProgressItem, true);
			}
			GridMatchProgress.cellWidth = ProgressGridCellWidth[OCFastCompetitionManager.GetInstance().CompetitionRule];
			GridMatchProgress.Reposition();

			tableType = tableInfo.CompetitionState;
		}

		// Non-Empty cases read tableInfo safely, since tableType leaves Empty only when tableInfo
		// is not null.
		switch (tableType)
		{
			case OCFastCompetitionTable.TableType.Empty:
				{
					// The Empty case leaves the TxtMatchStatus2 color and the side icons as the
					// previous call set them.
					TxtMatchStatus1.text = "";
					TxtMatchStatus2.text = "";
					MonoUtils.SetActive(ImgMatchStatus, false);
				}
				break;
			case OCFastCompetitionTable.TableType.Battle:
				{
					TxtMatchStatus1.text = tableInfo.GetCompetitionScore();
					TxtMatchStatus2.text = SystemText.Get("Nt_Offline_207");
					TxtMatchStatus2.color = LabelDefine.NT_TEXT_COLOR_BLUE1;
					MonoUtils.SetActive(ImgMatchStatus, false);
					// Both side icons always share the same sprite.
					ItemMatchStatusL.spriteName = "nt_offline_race_icon_01";
					ItemMatchStatusR.spriteName = ItemMatchStatusL.spriteName;
				}
				break;
			case OCFastCompetitionTable.TableType.BattleFinish:
				{
					TxtMatchStatus1.text = tableInfo.GetCompetitionScore();
					TxtMatchStatus2.text = SystemText.Get("Nt_Offline_104");
					TxtMatchStatus2.color = Color.red;
					MonoUtils.SetActive(ImgMatchStatus, false);
					ItemMatchStatusL.spriteName = "nt_offline_race_icon_00";
					ItemMatchStatusR.spriteName = ItemMatchStatusL.spriteName;
				}
				break;
			case OCFastCompetitionTable.TableType.Bye:
				{
					TxtMatchStatus1.text = "-";
					TxtMatchStatus2.text = SystemText.Get("Nt_Offline_105");
					TxtMatchStatus2.color = Color.gray;
					MonoUtils.SetActive(ImgMatchStatus, false);
					ItemMatchStatusL.spriteName = "nt_offline_race_icon_00";
					ItemMatchStatusR.spriteName = ItemMatchStatusL.spriteName;
				}
				break;
			case OCFastCompetitionTable.TableType.Ready:
				{
					TxtMatchStatus1.text = "";
					TxtMatchStatus2.text = SystemText.Get("Nt_Offline_102");
					TxtMatchStatus2.color = LabelDefine.TEXT_COLOR_NORMAL;
					ImgMatchStatus.spriteName = "nt_offline_race_icon_ready_00";
					ImgMatchStatus.color = Color.white;
					MonoUtils.SetActive(ImgMatchStatus, true);
				}
				break;
			default:
				{
					// Identical to the Ready case.
					TxtMatchStatus1.text = "";
					TxtMatchStatus2.text = SystemText.Get("Nt_Offline_102");
					TxtMatchStatus2.color = LabelDefine.TEXT_COLOR_NORMAL;
					ImgMatchStatus.spriteName = "nt_offline_race_icon_ready_00";
					ImgMatchStatus.color = Color.white;
					MonoUtils.SetActive(ImgMatchStatus, true);
				}
				break;
		}

		// Hides the label for Empty, Ready and any other state whose status text was cleared.
		if (string.IsNullOrEmpty(TxtMatchStatus1.text))
		{
			TxtMatchStatus1.gameObject.SetActive(false);
		}
		else
		{
			TxtMatchStatus1.gameObject.SetActive(true);
		}
	}
}
