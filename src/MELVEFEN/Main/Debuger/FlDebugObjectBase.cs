/*
 * Component to attach to a GameObject; it keeps one FlObjectBase in a protected field that the
 * typed FlObject, FlPlane and FlText debug subclasses read and write.
 */
using UnityEngine;
using MELVEFEN.Main.Utility;

namespace MELVEFEN.Main.Debuger
{
	// ゲームオブジェクトにアタッチする用
	
	public class FlDebugObjectBase : MonoBehaviour
	{
		protected FlObjectBase _uiObjectBase;
		
		public virtual FlObjectBase UIObjectBase
		{
			get { return _uiObjectBase; }
			set { _uiObjectBase = value; }
		}
		
	}
}
