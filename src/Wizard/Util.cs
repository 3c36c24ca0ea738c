/*
 * Sends messages to Unity's log, warning and error output, each prefixed with its category in
 * brackets, so category A and message m appear as "[A] m".
 */
using UnityEngine;

namespace Wizard {
	// MasterData、MasterDataManager系でのアプリのログチェックはこの辺でやって欲しいのでここにクラスを置く。
	public class Util
	{
		public static void Log( LogCategory tag, string log )
		{
			Debug.Log( "[" + tag + "] " + log );
		}
		
		public static void LogError( LogCategory tag, string log )
		{
			Debug.LogError( "[" + tag + "] " + log );
		}
		
		public static void LogWarning( LogCategory tag, string log )
		{
			Debug.LogWarning( "[" + tag + "] " + log );
		}
	}
}
