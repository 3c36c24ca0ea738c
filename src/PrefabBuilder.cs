using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds the UI prefabs in code, in the plainest form: the objects a screen's code looks up or
/// binds, with a blank placeholder where art would be. Set fills a serialized field the way the
/// prefab file would.
/// </summary>
public static class PrefabBuilder
{
	/// <summary>
	/// Makes a prefab at path from build, unless one is already there.
	/// </summary>
	public static void Provide(string path, Func<GameObject> build)
	{
		Resources.Provide(path, () => build());
	}

	/// <summary>
	/// Sets the serialized field name of the component, public or [SerializeField].
	/// </summary>
	public static void Set(Component component, string name, object value)
	{
		for (Type type = component.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (field != null)
			{
				field.SetValue(component, value);
				return;
			}
		}
		throw new ArgumentException(component.GetType().Name + " has no field " + name);
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject obj = new GameObject(name);
		obj.transform.parent = parent.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		obj.layer = parent.layer;
		return obj;
	}

	public static T Child<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	public static UILabel Label(GameObject parent, string name, string text = "")
	{
		UILabel label = Child<UILabel>(parent, name);
		label.text = text;
		return label;
	}

	public static UISprite Sprite(GameObject parent, string name, int width = 100, int height = 100)
	{
		UISprite sprite = Child<UISprite>(parent, name);
		sprite.width = width;
		sprite.height = height;
		return sprite;
	}

	public static UITexture Texture(GameObject parent, string name, int width = 100, int height = 100)
	{
		UITexture texture = Child<UITexture>(parent, name);
		texture.width = width;
		texture.height = height;
		return texture;
	}

	/// <summary>
	/// A button: a sprite that takes taps, with a label.
	/// </summary>
	public static UIButton Button(GameObject parent, string name, string text = "")
	{
		UISprite sprite = Sprite(parent, name, 200, 60);
		sprite.gameObject.AddComponent<BoxCollider>();
		UIButton button = sprite.gameObject.AddComponent<UIButton>();
		Label(sprite.gameObject, "Label", text);
		return button;
	}
}
