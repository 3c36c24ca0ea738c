/*
 * Component to attach to a GameObject; it holds one FlMotion reference through a get/set property.
 */
using UnityEngine;

namespace MELVEFEN.Main.Debuger
{
	// ゲームオブジェクトにアタッチする用
	
	public class FlDebugMotion : MonoBehaviour
	{
		private FlMotion _uiMotion;
		
		public FlMotion UIMotion
		{
			get { return _uiMotion; }
			set { _uiMotion = value; }
		}
		
	}
}
