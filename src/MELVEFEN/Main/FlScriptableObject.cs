/*
 * A ScriptableObject base adding a serialized string identifier, read or replaced through ID.
 */
using UnityEngine;

namespace MELVEFEN.Main{
	/// <summary>
	/// スクリプタブルオブジェクトベース継承クラス
	/// </summary>
	public class FlScriptableObject : ScriptableObject {
		public string _id;
		public string ID
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		}
	}
}
