/*
 * Holds a completion callback and a list of asset names to load.
 */
using System;
using System.Collections.Generic;

namespace Wizard
{
	public class SealedClassSelectLoadRequest
	{
		public System.Action LoadEndCallback { get; set; }
		public List<string> LoadAssetList { get; private set; } = new List<string>();
	}
}
