/*
 * Component to attach to a GameObject; it holds one FlRoot reference through a get/set property.
 */
using UnityEngine;

namespace MELVEFEN.Main.Debuger
{
	// ゲームオブジェクトにアタッチする用
	
	public class FlDebugRoot : MonoBehaviour
	{
		private FlRoot _uiRoot;
		
		public FlRoot UIRoot
		{
			get { return _uiRoot; }
			set { _uiRoot = value; }
		}

	}
}
