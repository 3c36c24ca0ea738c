/*
 * Builds the UIManager's NGUI hierarchy in code: a root with an orthographic UI camera and panels
 * stacked by depth for the view, front, system, fade and loading layers. It also adds a black fade
 * sprite wired into FadeManager, a full-screen touch blocker and two inactive placeholders, then
 * hands everything to SetLayers. It returns at once when HasLayers is already true, so a second
 * call builds nothing.
 */
using UnityEngine;

/// <summary>
/// The objects of the "_Game" scene's UIManager, as its prefab holds them: the UI root and
/// camera, the view, front (dialogs), system and loading layers, the fade, and the touch
/// blocker. Made when a UIManager wakes without them.
/// </summary>
public static class UIManagerBuilder
{
	/// <summary>
	/// Panel depths, where higher draws on top: loading covers fade, which covers the system, front
	/// and view layers.
	/// </summary>
	public const int VIEW_DEPTH = 0;
	public const int FRONT_DEPTH = 1000;
	public const int SYSTEM_DEPTH = 5000;
	public const int FADE_DEPTH = 8000;
	public const int LOADING_DEPTH = 9000;

	public static void BuildLayers(UIManager uiManager)
	{
		if (uiManager.HasLayers)
		{
			return;
		}
		GameObject rootObj = PrefabBuilder.Child(uiManager.gameObject, "UIRoot");
		UIRoot root = rootObj.AddComponent<UIRoot>();
		rootObj.AddComponent<UIPanel>();
		Camera camera = PrefabBuilder.Child<Camera>(rootObj, "Camera");
		camera.orthographic = true;
		camera.gameObject.AddComponent<UICamera>();

		GameObject viewLayer = Layer(rootObj, "ViewLayer", VIEW_DEPTH);
		GameObject frontLayer = Layer(rootObj, "FrontLayer", FRONT_DEPTH);
		GameObject systemLayer = Layer(rootObj, "SystemLayer", SYSTEM_DEPTH);

		GameObject fadeLayer = Layer(rootObj, "FadeLayer", FADE_DEPTH);
		FadeManager fade = fadeLayer.AddComponent<FadeManager>();
		// Sized to the root's manual resolution so the fade covers the design screen; it starts
		// fully transparent.
		UISprite fadeSprite = PrefabBuilder.Sprite(fadeLayer, "FadeSprite", root.manualWidth, root.manualHeight);
		fadeSprite.color = Color.black;
		fadeSprite.alpha = 0f;
		// The collider starts disabled so the invisible fade sprite does not take taps.
		fadeSprite.gameObject.AddComponent<BoxCollider>().enabled = false;
		// Assigns the sprite to FadeManager's field by name, so this string must match the field's
		// name exactly as spelled.
		PrefabBuilder.Set(fade, "feadSprite", fadeSprite);

		GameObject loadingLayer = Layer(rootObj, "LoadingLayer", LOADING_DEPTH);

		GameObject notTouch = PrefabBuilder.Child(loadingLayer, "NotTouch");
		UIWidget notTouchWidget = notTouch.AddComponent<UIWidget>();
		notTouchWidget.width = root.manualWidth;
		notTouchWidget.height = root.manualHeight;
		notTouch.AddComponent<BoxCollider>();
		// Starts inactive; when switched on, its full-screen collider on the top panel catches
		// every tap.
		notTouch.SetActive(false);

		GameObject greyMask = PrefabBuilder.Child(systemLayer, "NtGreyMask");
		greyMask.SetActive(false);
		GameObject myPageCamera = PrefabBuilder.Child(rootObj, "MyPageUICamera");
		myPageCamera.AddComponent<Camera>();
		myPageCamera.SetActive(false);

		uiManager.SetLayers(root, camera, viewLayer, frontLayer, systemLayer, loadingLayer, fade, notTouch, greyMask, myPageCamera);
	}

	private static GameObject Layer(GameObject root, string name, int depth)
	{
		GameObject layer = PrefabBuilder.Child(root, name);
		layer.AddComponent<UIPanel>().depth = depth;
		return layer;
	}
}
