// Stands in for Unity's LayerMask: a bit per layer, and the project's layer names.
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		// The layer names set up for this project, by layer number; unnamed layers are empty.
		private static readonly string[] LayerNames = BuildLayerNames();

		private int m_Mask;

		private static string[] BuildLayerNames()
		{
			string[] names = new string[32];
			for (int i = 0; i < names.Length; i++) names[i] = string.Empty;
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			names[8] = "BackGroundUI";
			names[9] = "FrontUI";
			names[10] = "Battle";
			names[11] = "MyPage";
			names[12] = "SystemUI";
			names[13] = "Loading";
			names[14] = "Detail";
			names[18] = "MyPageCardList";
			names[24] = "Tutorial";
			return names;
		}

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		// The layer number of a name, or -1 when no layer has that name.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			return Array.IndexOf(LayerNames, layerName);
		}

		// The name of a layer number; empty for an unnamed or invalid layer.
		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= LayerNames.Length) return string.Empty;
			return LayerNames[layer];
		}
	}
}
