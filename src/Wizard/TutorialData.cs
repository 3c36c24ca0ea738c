/*
 * Builds one tutorial popup entry from a row read in fixed order, splitting the effect path and
 * position columns on commas into lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
	public class TutorialData
	{
		public enum POPUP_TYPE
		{
			TutorialPopupTypeA,
			TutorialPopupTypeB,
			TutorialPopupTypeC,
			TutorialPopupTypeD,
			TutorialPopupTypeE,
		};

		public int popup_id;
		public int tutorial_id;
		public string popup_title;
		public POPUP_TYPE popup_type;
		public List<string> effect_path;
		public List<string> effect_position;
		public string text1;
		public string text2;
		public string text3;

		private int index = 0;

		public TutorialData(string[] columns)
		{
			effect_path = new List<string>();
			effect_position = new List<string>();
			popup_id = int.Parse(columns[index++]);
			tutorial_id = int.Parse(columns[index++]);
			popup_title = columns[index++];
			// 0 to 4 map to types A to E; other integers still cast, to an unnamed value.
			popup_type = (POPUP_TYPE)int.Parse(columns[index++]);
			// ","[0] is the char ','; an empty column yields a one-element list holding an empty
			// string.
			string[] effectPaths = columns[index++].Split(","[0]);
			effect_path = effectPaths.ToList();
			string[] effectPositions = columns[index++].Split(","[0]);
			effect_position = effectPositions.ToList();
			text1 = columns[index++];
			text2 = columns[index++];
			text3 = columns[index++];
		}
	}
}
