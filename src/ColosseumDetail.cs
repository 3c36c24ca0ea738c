/*
 * Fills the colosseum detail dialog. Init configures the supplied DialogBase: its size, title and
 * two buttons that leave the dialog open. It then writes the format, schedule and player-status
 * labels, followed by a table of per-stage titles and per-group rules, all from
 * Data.ArenaData.ColosseumData. The stage-title loop and the group loop both read
 * ColosseumData.DetailData by round value minus one, and each highlights the rows whose stage
 * equals FocusStageNo. OwnStatusLabelUpdate picks the player's status line from the clear, round
 * and next-round state, and AddColorCode wraps highlighted text in a color tag.
 */
using System.Collections.Generic;
using UnityEngine;
using Cute;
using Wizard;

public class ColosseumDetail : MonoBehaviour
{
	/// <summary>
	/// Names the slots of each round title label array: 0 stage name, 1 start time, 2 end time.
	/// Init uses these raw indexes directly.
	/// </summary>
	private enum eTitleLabel
	{
		StageName,
		TimeStart,
		TimeEnd,
		Max
	}

	/// <summary>
	/// Names the slots of each group label array as Init reads them: 0 group name, 1 battle count,
	/// 2 break-through text, 3 retry text. Every group array therefore needs at least four labels.
	/// </summary>
	private enum eGroupLabel
	{
		Group,
		BattleNum,
		BreakThrough,
		Retry
	}

	[SerializeField]
	private UILabel _formatLabel;

	[SerializeField]
	private UILabel _timeLabel;

	[SerializeField]
	private UILabel _ownStatusLabel;

	/// <summary>
	/// One title label array per stage, each laid out as eTitleLabel.
	/// </summary>
	[SerializeField]
	private UILabel[] _round1TitleLabels;

	[SerializeField]
	private UILabel[] _round2TitleLabels;

	[SerializeField]
	private UILabel[] _round3TitleLabels;

	/// <summary>
	/// Group label arrays laid out as eGroupLabel. Init pairs them with DetailData entries in the
	/// order round 1, round 2 B, round 2 A, round 3 B, round 3 A.
	/// </summary>
	[SerializeField]
	private UILabel[] _round1GroupLabels;

	[SerializeField]
	private UILabel[] _round2GroupALabels;

	[SerializeField]
	private UILabel[] _round2GroupBLabels;

	[SerializeField]
	private UILabel[] _round3GroupALabels;

	[SerializeField]
	private UILabel[] _round3GroupBLabels;

	public void Init(DialogBase inDialog)
	{
		SystemText systemText = Data.SystemText;
		ArenaColosseum colosseumData = Data.ArenaData.ColosseumData;
		inDialog.SetSize(DialogBase.Size.M);
		inDialog.SetTitleLabel(systemText.Get("Common_0022"));
		inDialog.SetButtonLayout(DialogBase.ButtonLayout.GrayBtn_GrayBtn);
		inDialog.SetButtonText(systemText.Get("Colosseum_0023"), systemText.Get("Colosseum_0025"), null, null);
		// Both buttons get an isNotCloseWindow flag below, so opening the web page or the tips
		// leaves this dialog on screen.
		inDialog.onPushButton1 = delegate
		{
			UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(Data.ArenaData.ColosseumData.AnnounceNoUrl_NT);
		};
		inDialog.onPushButton2 = delegate
		{
			UIManager.GetInstance().CheckFirstTips(FirstTips.TipsType.ColosseumInfo, null);
		};
		inDialog.isNotCloseWindowButton1 = true;
		inDialog.isNotCloseWindowButton2 = true;
		string formatName;
		ArenaColosseum.eRule rule = colosseumData.Rule;
		// The rule picks the format name: TwoPick, TwoPickChaos, HOF and WindFall each have their
		// own text. Any other rule falls back to the deck format, where Reset gets the Common_0154
		// prefix and every other format gets Common_0155.
		if (rule != ArenaColosseum.eRule.TwoPick)
		{
			if (rule != ArenaColosseum.eRule.TwoPickChaos)
			{
				if (rule != ArenaColosseum.eRule.HOF)
				{
					if (rule != ArenaColosseum.eRule.WindFall)
					{
						if (colosseumData.DeckFormat == Format.Reset)
						{
							formatName = systemText.Get("Common_0154") + systemText.Get("Colosseum_0093");
						}
						else
						{
							formatName = systemText.Get("Common_0155") + systemText.Get("Colosseum_0093");
						}
					}
					else
					{
						formatName = systemText.Get("Colosseum_0115");
					}
				}
				else
				{
					formatName = systemText.Get("Colosseum_0108");
				}
			}
			else
			{
				formatName = systemText.Get("Chaos_FormatName");
			}
		}
		else
		{
			formatName = systemText.Get("Colosseum_0105") + " " + systemText.Get("Colosseum_0093");
		}
		_formatLabel.text = systemText.Get("Colosseum_0054", new string[]
		{
			formatName
		});
		_timeLabel.text = systemText.Get("Colosseum_0084", new string[]
		{
			colosseumData.ColosseumTimeText
		});
		OwnStatusLabelUpdate();
		List<UILabel[]> titleLabelsList = new List<UILabel[]>();
		titleLabelsList.Add(_round1TitleLabels);
		titleLabelsList.Add(_round2TitleLabels);
		titleLabelsList.Add(_round3TitleLabels);
		// i runs from 1 to 3 and is cast to eStageNo, so the loop counter is the stage number.
		// Each stage maps to one round (Stage2 to Round2A, the last stage to FinalA), and that
		// round's DetailData entry supplies the start and end times for the whole stage.
		for (int i = 1; i < 4; i++)
		{
			UILabel[] titleLabels = titleLabelsList[i - 1];
			ArenaColosseum.eRound inRoundID;
			switch ((ArenaColosseum.eStageNo)i)
			{
			case ArenaColosseum.eStageNo.Stage1:
				inRoundID = ArenaColosseum.eRound.Round1;
				break;
			case ArenaColosseum.eStageNo.Stage2:
				inRoundID = ArenaColosseum.eRound.Round2A;
				break;
			default:
				inRoundID = ArenaColosseum.eRound.FinalA;
				break;
			}
			UILabel stageNameLabel = titleLabels[0];
			// The third stage shows the final-stage text. Earlier stages format their number into
			// Colosseum_0007, so i = 2 puts "2" into that text.
			if (i == 3)
			{
				stageNameLabel.text = systemText.Get("Colosseum_0008");
			}
			else
			{
				stageNameLabel.text = systemText.Get("Colosseum_0007", new string[]
				{
					i.ToString()
				});
			}
			UILabel startTimeLabel = titleLabels[1];
			// DetailData is indexed by the round enum value minus one, the same scheme the group
			// loop uses with j - 1.
			startTimeLabel.text = colosseumData.DetailData[(int)inRoundID - 1].RoundTimeStartText;
			UILabel endTimeLabel = titleLabels[2];
			endTimeLabel.text = colosseumData.DetailData[(int)inRoundID - 1].RoundTimeEndText;
			// Highlighting runs after all three texts are set, because AddColorCode wraps the
			// current text and any later assignment would drop the color.
			if (i == (int)colosseumData.FocusStageNo)
			{
				stageNameLabel.text = AddColorCode(stageNameLabel.text);
				startTimeLabel.text = AddColorCode(startTimeLabel.text);
				endTimeLabel.text = AddColorCode(endTimeLabel.text);
			}
		}
		// The B arrays are added before the A arrays. As a result DetailData[1] and DetailData[3]
		// fill the B groups, and DetailData[2] and DetailData[4] fill the A groups.
		List<UILabel[]> groupLabelsList = new List<UILabel[]>();
		groupLabelsList.Add(_round1GroupLabels);
		groupLabelsList.Add(_round2GroupBLabels);
		groupLabelsList.Add(_round2GroupALabels);
		groupLabelsList.Add(_round3GroupBLabels);
		groupLabelsList.Add(_round3GroupALabels);
		for (int j = 1; j < 6; j++)
		{
			UILabel[] groupLabels = groupLabelsList[j - 1];
			groupLabels[0].text = colosseumData.DetailData[j - 1].GroupName;
			groupLabels[1].text = systemText.Get("Colosseum_0075", new string[]
			{
				colosseumData.DetailData[j - 1].MaxBattleNum.ToString()
			});
			// Entries 4 and 5, the last two groups, use Colosseum_0088 for the retry line and the
			// others use Colosseum_0078. Both texts are filled with MaxEntryNum.
			if (j >= 4)
			{
				groupLabels[3].text = systemText.Get("Colosseum_0088", new string[]
				{
					colosseumData.DetailData[j - 1].MaxEntryNum.ToString()
				});
			}
			else
			{
				groupLabels[3].text = systemText.Get("Colosseum_0078", new string[]
				{
					colosseumData.DetailData[j - 1].MaxEntryNum.ToString()
				});
			}
			UILabel breakThroughLabel = groupLabels[2];
			// The first entry builds two lines from one count. With BreakThroughNum 5, the first
			// line shows 5 with the Colosseum_0020 text and the second shows 4 with the
			// Colosseum_0021 text.
			if (j == 1)
			{
				string firstLine = systemText.Get("Colosseum_0076", new string[]
				{
					colosseumData.DetailData[j - 1].BreakThroughNum.ToString(),
					systemText.Get("Colosseum_0020")
				});
				string secondLine = systemText.Get("Colosseum_0080", new string[]
				{
					(colosseumData.DetailData[j - 1].BreakThroughNum - 1).ToString(),
					systemText.Get("Colosseum_0021")
				});
				breakThroughLabel.text = firstLine + "\n" + secondLine;
			}
			else if (j >= 4)
			{
				breakThroughLabel.text = systemText.Get("Colosseum_0104", new string[]
				{
					colosseumData.FinalRoundEliminateCount.ToString()
				});
			}
			else if (j == 3)
			{
				string firstLine = systemText.Get("Colosseum_0076_Group", new string[]
				{
					colosseumData.DetailData[j - 1].BreakThroughNum.ToString(),
					systemText.Get("Colosseum_0020")
				});
				// The second line here reads DetailData[1], the entry shown on the round 2 B
				// labels, rather than this entry's own data.
				string secondLine = systemText.Get("Nt_Colosseum_0076_Group", new string[]
				{
					colosseumData.DetailData[1].BreakThroughNum.ToString(),
					systemText.Get("Colosseum_0021")
				});
				breakThroughLabel.text = firstLine + "\n" + secondLine;
			}
			else if (j == 2)
			{
				breakThroughLabel.text = systemText.Get("Colosseum_0076_Group", new string[]
				{
					colosseumData.DetailData[j - 1].BreakThroughNum.ToString(),
					systemText.Get("Colosseum_0021")
				});
			}
			// j is cast to eRound and mapped to a stage. If that is the focused stage, all labels
			// of the group are wrapped in the highlight color after their texts are final.
			if (colosseumData.GetStageNoFromRoundId((ArenaColosseum.eRound)j) == colosseumData.FocusStageNo)
			{
				for (int k = 0; k < groupLabels.Length; k++)
				{
					groupLabels[k].text = AddColorCode(groupLabels[k].text);
				}
			}
		}
	}

	/// <summary>
	/// IsClear is tested first, so a cleared player sees the clear text with the colosseum name
	/// even in the final round. Otherwise the final round, or being outside a round period at
	/// Stage1, leaves the line empty.
	/// </summary>
	private void OwnStatusLabelUpdate()
	{
		SystemText systemText = Data.SystemText;
		ArenaColosseum colosseumData = Data.ArenaData.ColosseumData;
		_ownStatusLabel.text = string.Empty;
		if (colosseumData.IsClear)
		{
			_ownStatusLabel.text = systemText.Get("Colosseum_0038", new string[]
			{
				colosseumData.Name
			});
		}
		else if (colosseumData.IsFinalRound())
		{
			_ownStatusLabel.text = string.Empty;
		}
		else if (!colosseumData.IsRoundPeriod && colosseumData.StageNo == ArenaColosseum.eStageNo.Stage1)
		{
			_ownStatusLabel.text = string.Empty;
		}
		else if (!colosseumData.IsRoundPeriod)
		{
			if (colosseumData.StageNo == ArenaColosseum.eStageNo.Stage2)
			{
				if (colosseumData.NextRound == ArenaColosseum.eRound.Round2A || colosseumData.NextRound == ArenaColosseum.eRound.Round2B)
				{
					_ownStatusLabel.text = systemText.Get("Colosseum_0048", new string[]
					{
						colosseumData.GetGroupText(colosseumData.NextRound)
					});
				}
			}
			else if (colosseumData.StageNo == ArenaColosseum.eStageNo.FinalStage)
			{
				if (colosseumData.NextRound == ArenaColosseum.eRound.Undecided || colosseumData.NextRound == ArenaColosseum.eRound.Lose)
				{
					_ownStatusLabel.text = systemText.Get("Colosseum_0052");
				}
				else if (colosseumData.NextRound == ArenaColosseum.eRound.FinalA || colosseumData.NextRound == ArenaColosseum.eRound.FinalB)
				{
					_ownStatusLabel.text = systemText.Get("Colosseum_0037_Group", new string[]
					{
						colosseumData.GetGroupText(colosseumData.NextRound)
					});
				}
			}
		}
		else if (colosseumData.Round == ArenaColosseum.eRound.Round1)
		{
			if (colosseumData.NextRound == ArenaColosseum.eRound.Round2A || colosseumData.NextRound == ArenaColosseum.eRound.Round2B)
			{
				_ownStatusLabel.text = systemText.Get("Colosseum_0048", new string[]
				{
					colosseumData.GetGroupText(colosseumData.NextRound)
				});
			}
		}
		else if ((colosseumData.Round == ArenaColosseum.eRound.Round2A || colosseumData.Round == ArenaColosseum.eRound.Round2B) && colosseumData.NextRound != ArenaColosseum.eRound.Lose)
		{
			if (colosseumData.NextRound == ArenaColosseum.eRound.Undecided)
			{
				_ownStatusLabel.text = systemText.Get("Colosseum_0052");
			}
			else if (colosseumData.NextRound == ArenaColosseum.eRound.FinalA || colosseumData.NextRound == ArenaColosseum.eRound.FinalB)
			{
				_ownStatusLabel.text = systemText.Get("Colosseum_0037_Group", new string[]
				{
					colosseumData.GetGroupText(colosseumData.NextRound)
				});
			}
		}
		// Only a non-empty line is colored, so an empty label never holds bare color tags.
		if (_ownStatusLabel.text != string.Empty)
		{
			_ownStatusLabel.text = AddColorCode(_ownStatusLabel.text);
		}
	}

	/// <summary>
	/// Wraps text in the same orange tag that ColosseumEntry keeps in ORANGE_COLOR_CODE, closed by
	/// [-]. Callers apply it only once a label's text is final.
	/// </summary>
	private string AddColorCode(string inOriginalText)
	{
		return "[fcd24a]" + inOriginalText + "[-]";
	}
}
