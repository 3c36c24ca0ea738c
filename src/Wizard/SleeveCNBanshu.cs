/*
 * Maps a sleeve id to a replacement set id through a lazily created singleton, which answers only
 * while Cute.Certification.IsBanshuOpen is true.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	public class SleeveCNBanshu
	{
		//替换前皮肤ID
		public string sleeve_id = "";
		//替换后皮肤ID
		public int sleeve_cn_set_id;

		public SleeveCNBanshu(string[] columns)
		{
			int index = 0;
			sleeve_id = columns[index++];
			sleeve_cn_set_id = int.Parse(columns[index++]);
		}
	}

	public class SleeveCNBanshuMaster
	{
		/// <summary>
		/// Created on the first GetInstance call that finds Data.Master set; DeleteInstance clears
		/// it so the next call builds a new one.
		/// </summary>
		private static SleeveCNBanshuMaster m_instance;

		private readonly IDictionary<int, SleeveCNBanshu> m_sleeveCNBanshuDic;

		public static SleeveCNBanshuMaster GetInstance()
		{
			if (m_instance == null && Data.Master != null)
			{
				m_instance = new SleeveCNBanshuMaster(Data.Master);
			}

			return m_instance;
		}

		public static void DeleteInstance()
		{
			m_instance = null;
		}

		private SleeveCNBanshuMaster(Wizard.Master master)
		{
		}

		public SleeveCNBanshu GetSleeveCNBanshuDataFromId(int sleeveId)
		{
			// Returns null when the check is off, when the dictionary is null, or when sleeveId
			// has no entry.
			SleeveCNBanshu sleeveData = null;
			if (!Cute.Certification.IsBanshuOpen)
			{
                return sleeveData;
            }
			if (m_sleeveCNBanshuDic != null)
			{
				m_sleeveCNBanshuDic.TryGetValue(sleeveId, out sleeveData);
			}
			return sleeveData;
		}

		/// <summary>
		/// 获取中文版的皮肤ID
		/// </summary>
		public int GetSleeveCNBanshuIdFromId(int sleeveId)
		{
			// Falls back to the given id, so 105 with no entry stays 105.
			int sleeveIdCN = sleeveId;
			SleeveCNBanshu sleeveData = GetSleeveCNBanshuDataFromId(sleeveId);
			if (sleeveData != null)
			{
				sleeveIdCN = sleeveData.sleeve_cn_set_id;
			}
			return sleeveIdCN;
		}
	}
}
