/*
 * Declares a static Log entry point taking any object as content, a ColorTypes value, an optional
 * title and GameObject, plus eleven colour choices.
 */
using UnityEngine;

namespace MELVEFEN.Main{
	public class FlLog {

		
		//---------------------------------------
		// ログ表示
		//---------------------------------------
		public static void Log(object content , ColorTypes colorType, string title="",GameObject target=null){
		}

		public enum ColorTypes{
			None,
			Red,
			Yellow ,
			Blue,
			Cyan,
			Green,
			Lime,
			Olive,
			Orange,
			Purple,
			Magenta
		}

	}
}
