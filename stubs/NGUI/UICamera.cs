// Stand-in for NGUI's UICamera: the event side of a UI camera. Nothing reads a real screen here;
// events reach objects through Notify, which sends the message to every behaviour of the object
// (UIButton, UIToggle, UIEventListener... each handle OnClick, OnPress, OnDrag and the rest).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public delegate void OnScreenResize();

	/// <summary>A pointer: where it is, how it moved and what it is on.</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
	}

	public static List<UICamera> list = new List<UICamera>();
	public static OnScreenResize onScreenResize;

	/// <summary>The camera of the event being handled.</summary>
	public static Camera currentCamera = null;

	/// <summary>The UICamera of the event being handled.</summary>
	public static UICamera current = null;

	/// <summary>The pointer of the event being handled; Notify keeps it in step with the presses and drags it sends.</summary>
	public static MouseOrTouch currentTouch = new MouseOrTouch();

	/// <summary>Where the last event happened, in screen pixels.</summary>
	public static Vector2 lastEventPosition = Vector2.zero;

	/// <summary>What the last event's ray hit.</summary>
	public static RaycastHit lastHit;

	static GameObject mSelected;
	static int mLastWidth;
	static int mLastHeight;

	Camera mCam;

	public Camera cachedCamera
	{
		get
		{
			if (mCam == null)
			{
				mCam = GetComponent<Camera>();
			}
			return mCam;
		}
	}

	public static UICamera eventHandler
	{
		get
		{
			foreach (UICamera cam in list)
			{
				if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy)
				{
					return cam;
				}
			}
			return null;
		}
	}

	/// <summary>The object that has the focus (an input being typed into); changing it sends OnSelect.</summary>
	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value)
			{
				return;
			}
			GameObject old = mSelected;
			mSelected = value;
			if (old != null)
			{
				Notify(old, "OnSelect", false);
			}
			if (mSelected != null)
			{
				Notify(mSelected, "OnSelect", true);
			}
		}
	}

	/// <summary>The UI camera whose culling mask holds the layer.</summary>
	public static UICamera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		foreach (UICamera cam in list)
		{
			Camera uc = cam.cachedCamera;
			if (uc != null && (uc.cullingMask & layerMask) != 0)
			{
				return cam;
			}
		}
		return null;
	}

	public static bool IsPressed(GameObject go)
	{
		return currentTouch != null && currentTouch.pressed == go && go != null;
	}

	/// <summary>Sends the event message to every behaviour of the object, if it is active.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy)
		{
			return;
		}
		UICamera before = current;
		TrackPointer(go, funcName, obj);
		if (current == null)
		{
			current = FindCameraForLayer(go.layer);
			currentCamera = current != null ? current.cachedCamera : NGUITools.FindCameraForLayer(go.layer);
		}
		try
		{
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
		finally
		{
			current = before;
			if (funcName == "OnPress" && obj is bool && !(bool)obj && currentTouch != null)
			{
				currentTouch.pressed = null;
				currentTouch.dragged = null;
			}
		}
	}

	/// <summary>Moves the pointer as the event says: a press starts on the object, a drag moves by its delta.</summary>
	static void TrackPointer(GameObject go, string funcName, object obj)
	{
		if (currentTouch == null)
		{
			currentTouch = new MouseOrTouch();
		}
		currentTouch.current = go;
		if (funcName == "OnPress" && obj is bool && (bool)obj)
		{
			currentTouch.pressed = go;
			currentTouch.delta = Vector2.zero;
		}
		else if (funcName == "OnDrag" && obj is Vector2)
		{
			Vector2 delta = (Vector2)obj;
			currentTouch.pos += delta;
			currentTouch.delta = delta;
			currentTouch.dragged = currentTouch.pressed != null ? currentTouch.pressed : go;
			lastEventPosition = currentTouch.pos;
		}
	}

	protected virtual void Awake()
	{
		mLastWidth = Screen.width;
		mLastHeight = Screen.height;
	}

	protected virtual void OnEnable()
	{
		list.Add(this);
	}

	protected virtual void OnDisable()
	{
		list.Remove(this);
	}

	/// <summary>Tells the listeners when the screen's size has changed.</summary>
	protected virtual void Update()
	{
		if (eventHandler != this)
		{
			return;
		}
		if (mLastWidth != Screen.width || mLastHeight != Screen.height)
		{
			mLastWidth = Screen.width;
			mLastHeight = Screen.height;
			if (onScreenResize != null)
			{
				onScreenResize();
			}
		}
	}
}
