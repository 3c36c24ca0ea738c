/*
 * Component to attach to a GameObject; it gives an FlPlane-typed view of the object reference
 * stored in its base class.
 */
using UnityEngine;
using MELVEFEN.Main.Utility;

namespace MELVEFEN.Main.Debuger
{
	// ゲームオブジェクトにアタッチする用
	
	public class FlDebugPlane : FlDebugObjectBase
	{
		public FlPlane UIPlane
		{
			get { return _uiObjectBase as FlPlane; }
			set { _uiObjectBase = value; }
		}
	}
}
