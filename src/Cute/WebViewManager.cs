using UnityEngine;
using Wizard;

namespace Cute
{
	/// <summary>
	/// The in-game web view: the screen area it shows in and the page it shows. Nothing is
	/// drawn; the page opened is kept.
	/// </summary>
	public class WebViewManager : MonoBehaviour
	{
		private static WebViewManager _instance;

		public WebViewScreen m_WebViewScreen;

		public string CurrentUrl { get; private set; }

		public static WebViewManager getInstance()
		{
			if (_instance == null)
			{
				GameObject obj = new GameObject("WebViewManager");
				DontDestroyOnLoad(obj);
				_instance = obj.AddComponent<WebViewManager>();
				GameObject screen = new GameObject("WebViewScreen");
				screen.transform.parent = obj.transform;
				BoxCollider collider = screen.AddComponent<BoxCollider>();
				_instance.m_WebViewScreen = screen.AddComponent<WebViewScreen>();
				_instance.m_WebViewScreen.EditorSetBoxCollieder(collider);
			}
			return _instance;
		}

		public void OpenWeb(string url)
		{
			CurrentUrl = url;
		}

		/// <summary>
		/// Forgets the pages opened.
		/// </summary>
		public void CacheClear()
		{
			CurrentUrl = null;
		}

		private void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}
	}
}
