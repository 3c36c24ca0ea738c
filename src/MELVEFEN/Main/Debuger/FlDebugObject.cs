/*
 * Component to attach to a GameObject; it gives a typed FlObject view of the object reference
 * stored in its base class.
 */
using UnityEngine;
using MELVEFEN.Main.Utility;

namespace MELVEFEN.Main.Debuger
{
	// ゲームオブジェクトにアタッチする用
	
	public class FlDebugObject : FlDebugObjectBase
	{
		public FlObject UIObject
		{
			// Returns null when the stored object is not an FlObject, for example when it was set
			// through another typed subclass.
			get { return _uiObjectBase as FlObject; }
			set { _uiObjectBase = value; }
		}
		
	}
}
