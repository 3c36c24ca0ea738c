/*
 * Parses one tutorial step row into typed properties. Strictly parsed columns throw on empty text,
 * while optional ones go through the Safe helpers, which turn empty text into 0 or the None enum
 * member. The constructor reads 31 columns in an order that differs from the property
 * declarations, so any column change must update both. Copy gives an independent instance through
 * the private parameterless constructor, InitText swaps desc from a text key to its looked-up
 * text, and GetVec3ByString turns "(x, y, z)" strings into vectors.
 */
using System;
using Tutorial;
using UnityEngine;
using System.Collections.Generic;

namespace Wizard
{
	public class ZenvalorTutorialData : ZenvalorCommonData
	{
		public int id { get; set; }
		public int page_type_id { get; set; }
		public string desc { get; set; }
		public float delay_time { get; set; }

		public float posX { get; set; }
		public float posY { get; set; }
		public float pos43X { get; set; }
		public float pos43Y { get; set; }
		public float iPhoneXX { get; set; }
		public float iPhoneXY { get; set; }
		public float pos85X { get; set; }
		public float pos85Y { get; set; }

		public int emerce_type { get; set; }

		public string component_path { get; set; }
		public NtTutorialUIType mUIType { get; set; }
		public NtBigHandType mBigHandType { get; set; }
		public float BigHandPosX { get; set; }
		public float BigHandPosY { get; set; }
		public NtSmallHandType mSmallHandType { get; set; }
		public float SmallHandPosX { get; set; }
		public float SmallHandPosY { get; set; }
		public int HighLightWidth { get; set; }
		public int HighLightHeight { get; set; }

		public int IsFinished { get; set; }

		public int IsCoverMask { get; set; }

		public int chapter_id { get; set; }

		public int turn_id { get; set; }

		public float gap_time { get; set; }

		public float RotationX { get; set; }
		public float RotationY { get; set; }

		public int IsSpell { get; set; }

		public ZenvalorTutorialData(string[] columns)
		{
			// Columns 0 to 30 are all read, so a row with fewer than 31 columns throws. The
			// columns for id, emerce_type, posX, posY and the six positions at the end must hold
			// numbers.
			int index = 0;
			id = int.Parse(columns[index++]);
			page_type_id = SafeConvertInt(columns[index++]);
			emerce_type = int.Parse(columns[index++]);
			posX = float.Parse(columns[index++]);
			posY = float.Parse(columns[index++]);
			component_path = columns[index++];
			string strTime = columns[index++];
			// An empty delay column means no delay, so "" gives 0 while "1.5" gives 1.5.
			if (!string.IsNullOrEmpty(strTime))
			{
				delay_time = float.Parse(strTime);
			}
			else
			{
				delay_time = 0f;
			}
			desc = columns[index++];
			mUIType = SafeConverUIType(columns[index++]);
			mSmallHandType = SafeConverSmallType(columns[index++]);
			SmallHandPosX = SafeConvert(columns[index++]);
			SmallHandPosY = SafeConvert(columns[index++]);
			mBigHandType = SafeConverBigType(columns[index++]);
			BigHandPosX = SafeConvert(columns[index++]);
			BigHandPosY = SafeConvert(columns[index++]);
			HighLightWidth = SafeConvertInt(columns[index++]);
			HighLightHeight = SafeConvertInt(columns[index++]);
			IsFinished = SafeConvertInt(columns[index++]);
			IsCoverMask = SafeConvertInt(columns[index++]);
			chapter_id = SafeConvertInt(columns[index++]);
			turn_id = SafeConvertInt(columns[index++]);
			gap_time = SafeConvert(columns[index++]);
			RotationX = SafeConvert(columns[index++]);
			RotationY = SafeConvert(columns[index++]);
			IsSpell = SafeConvertInt(columns[index++]);
			pos43X = float.Parse(columns[index++]);
			pos43Y = float.Parse(columns[index++]);
			iPhoneXX = float.Parse(columns[index++]);
			iPhoneXY = float.Parse(columns[index++]);
			pos85X = float.Parse(columns[index++]);
			pos85Y = float.Parse(columns[index++]);
		}

		public bool IsThisSpell()
		{
			// Only the value 1 counts, so 2 returns false just as 0 does.
			return IsSpell == 1;
		}

		private ZenvalorTutorialData()
		{ }

		/// <summary>
		/// Reads only from data and ignores the instance it is called on. Every property declared
		/// in this class is copied into a new object built with the private constructor.
		/// </summary>
		public ZenvalorTutorialData Copy(ZenvalorTutorialData data)
		{
			ZenvalorTutorialData dataCopy = new ZenvalorTutorialData()
			{
				id = data.id,
				page_type_id = data.page_type_id,
				emerce_type = data.emerce_type,
				posX = data.posX,
				posY = data.posY,
				component_path = data.component_path,
				delay_time = data.delay_time,
				desc = data.desc,
				mUIType = data.mUIType,
				mSmallHandType = data.mSmallHandType,
				SmallHandPosX = data.SmallHandPosX,
				SmallHandPosY = data.SmallHandPosY,
				mBigHandType = data.mBigHandType,
				BigHandPosX = data.BigHandPosX,
				BigHandPosY = data.BigHandPosY,
				HighLightWidth = data.HighLightWidth,
				HighLightHeight = data.HighLightHeight,
				IsFinished = data.IsFinished,
				IsCoverMask = data.IsCoverMask,
				chapter_id = data.chapter_id,
				turn_id = data.turn_id,
				gap_time = data.gap_time,
				RotationX = data.RotationX,
				RotationY = data.RotationY,
				IsSpell = data.IsSpell,
				pos43X = data.pos43X,
				pos43Y = data.pos43Y,
				iPhoneXX = data.iPhoneXX,
				iPhoneXY = data.iPhoneXY,
				pos85X = data.pos85X,
				pos85Y = data.pos85Y,
			};
			return dataCopy;
		}

		/// <summary>
		/// The cast does not check that the number is a defined member, so "7" yields
		/// (NtTutorialUIType)7 even if no member has that value. Empty text yields None.
		/// </summary>
		private NtTutorialUIType SafeConverUIType(string s)
		{
			NtTutorialUIType uI_type = NtTutorialUIType.None;
			if (!string.IsNullOrEmpty(s))
			{
				uI_type = (NtTutorialUIType)int.Parse(s);
			}
			return uI_type;
		}

		private NtBigHandType SafeConverBigType(string s)
		{
			NtBigHandType type = NtBigHandType.None;
			if (!string.IsNullOrEmpty(s))
			{
				type = (NtBigHandType)int.Parse(s);
			}
			return type;
		}

		private NtSmallHandType SafeConverSmallType(string s)
		{
			NtSmallHandType type = NtSmallHandType.None;
			if (!string.IsNullOrEmpty(s))
			{
				type = (NtSmallHandType)int.Parse(s);
			}
			return type;
		}

		private float SafeConvert(string s)
		{
			// Empty or null text gives 0 instead of throwing, but text that is not a number still
			// throws.
			float value = 0f;
			if (!string.IsNullOrEmpty(s))
			{
				value = float.Parse(s);
			}
			return value;
		}

		private int SafeConvertInt(string s)
		{
			int value = 0;
			if (!string.IsNullOrEmpty(s))
			{
				value = int.Parse(s);
			}
			return value;
		}

		public Vector3 GetVec3ByString(string p_sVec3)
		{
			if (p_sVec3.Length <= 0)
			{
				return Vector3.zero;
			}

			// Parentheses and outer spaces are removed before splitting on commas. For example,
			// "(1, 2, 3)" becomes the parts "1", " 2" and " 3", and float.Parse accepts the
			// leading spaces.
			p_sVec3 = p_sVec3.Replace("(", "");
			p_sVec3 = p_sVec3.Replace(")", "");
			string[] s = p_sVec3.Trim(new char[] { ' ' }).Split(',');
			if (s != null && s.Length == 3)
			{
				float x = float.Parse(s[0]);
				float y = float.Parse(s[1]);
				float z = float.Parse(s[2]);
				return new Vector3(x, y, z);
			}
			else if (s != null && s.Length == 2)
			{
				// Two parts give a vector on the z = 0 plane, so "(4,5)" becomes (4, 5, 0). Any
				// other part count returns the zero vector.
				float x = float.Parse(s[0]);
				float y = float.Parse(s[1]);
				float z = 0;
				return new Vector3(x, y, z);
			}
			return Vector3.zero;
		}

		public override void InitText(IDictionary<string, string> txtDic)
		{
			// A null dictionary or an empty desc leaves desc unchanged.
			if (txtDic == null)
			{
				return;
			}
			if (string.IsNullOrEmpty(desc))
			{
				return;
			}
			// A missing key keeps desc as the key. After a replacement desc holds the text, so a
			// later call looks up that text instead.
			if (txtDic.ContainsKey(desc))
			{
				desc = txtDic[desc];
			}
		}
	}
}
