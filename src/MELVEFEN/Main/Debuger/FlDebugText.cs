/*
 * Component to attach to a GameObject; it gives an FlText-typed view of the object reference
 * stored in its base class.
 */
using UnityEngine;
using MELVEFEN.Main.Utility;

namespace MELVEFEN.Main.Debuger
{
	// ゲームオブジェクトにアタッチする用
	
	public class FlDebugText : FlDebugObjectBase
	{
		public FlText UIText
		{
			get { return _uiObjectBase as FlText; }
			set { _uiObjectBase = value; }
		}
		
	}
}
