using System;
using System.Collections;
using System.Collections.Generic;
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
	/// The effect list at listPath as the effect manager reads it: each effect's type and number of
	/// copies ({ "TYPE", "NUM" }), its prefab a plain object named in the list under folder, found
	/// under readerFolder + folder (the folder its reader puts before the list's paths), no sound.
	/// </summary>
	public static void ProvideEffects(string listPath, string folder, string readerFolder, params string[][] effects)
	{
		List<string> rows = new List<string>();
		foreach (string[] effect in effects)
		{
			string name = effect[0].ToLowerInvariant();
			Provide(readerFolder + folder + name, () => new GameObject(name));
			rows.Add("{\"TYPE\":\"" + effect[0] + "\",\"PATH\":\"" + folder + name + "\",\"SEPATH\":\"\",\"NUM\":\"" + effect[1] + "\"}");
		}
		Resources.Provide(listPath, () => new TextAsset("[" + string.Join(",", rows) + "]"));
	}

	/// <summary>
	/// Sets the serialized field name of the component, public or [SerializeField].
	/// </summary>
	public static void Set(Component component, string name, object value)
	{
		Field(component, name).SetValue(component, value);
	}

	/// <summary>The value of the serialized field name of the component.</summary>
	public static T Get<T>(Component component, string name)
	{
		return (T)Field(component, name).GetValue(component);
	}

	private static FieldInfo Field(Component component, string name)
	{
		for (Type type = component.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (field != null)
			{
				return field;
			}
		}
		throw new ArgumentException(component.GetType().Name + " has no field " + name);
	}

	/// <summary>A prefab of one script, its serialized fields filled with placeholders (see Fill).</summary>
	public static GameObject Filled<T>(string name, int depth = 1) where T : Component
	{
		GameObject root = new GameObject(name);
		Fill(root.AddComponent<T>(), depth);
		return root;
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

	/// <summary>
	/// A scroll view under root whose wrapped rows its owner makes, and the scroll bar sized by the
	/// rows, set into the owner's fields ScrollView, WrapContent, ScrollBar and WrapScrollbar.
	/// </summary>
	public static UIWrapContentWizard WrappedScroll(Component owner, GameObject root)
	{
		GameObject view = Child(root, "ScrollView");
		view.AddComponent<UIPanel>();
		Set(owner, "ScrollView", view.AddComponent<UIScrollView>());
		UIWrapContentWizard wrap = Child<UIWrapContentWizard>(view, "WrapContent");
		Set(owner, "WrapContent", wrap);
		GameObject bar = Child(root, "ScrollBar");
		Sprite(bar, "Foreground");
		bar.AddComponent<UIScrollBar>();
		Set(owner, "ScrollBar", bar.AddComponent<UIScrollBarWrapContent>());
		WrapContentsScrollBarSize size = Child<WrapContentsScrollBarSize>(view, "Contents");
		size.wrapContent = wrap;
		Set(owner, "WrapScrollbar", size);
		return wrap;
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

	/// <summary>
	/// An animator whose controller has the named states, each a motion without art that ends
	/// as soon as it starts.
	/// </summary>
	public static Animator Animator(GameObject parent, string name, params string[] states)
	{
		Animator animator = Child<Animator>(parent, name);
		AnimationClip[] clips = new AnimationClip[states.Length];
		for (int i = 0; i < states.Length; i++)
		{
			clips[i] = new AnimationClip();
			clips[i].name = states[i];
		}
		animator.runtimeAnimatorController = new RuntimeAnimatorController(clips);
		return animator;
	}

	/// <summary>
	/// Fills each serialized field of the component that is still empty with a placeholder the
	/// code can use, under a child named after the field: an object, a button, label, sprite or
	/// texture, or a child with any other component (its own fields filled in turn, depth levels
	/// down); arrays and lists get count of them. Screens (UIBase) and components of the
	/// component's own kind are left empty: those are set by who builds the prefab.
	/// </summary>
	public static void Fill(Component component, int depth = 1, int count = 1)
	{
		for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
				{
					continue;
				}
				object value = field.GetValue(component);
				Type fieldType = field.FieldType;
				if (fieldType.IsArray)
				{
					Type element = fieldType.GetElementType();
					if ((value == null || ((Array)value).Length == 0) && CanMake(element, component))
					{
						Array array = Array.CreateInstance(element, count);
						for (int i = 0; i < count; i++)
						{
							array.SetValue(Make(component.gameObject, field.Name + i, element, depth), i);
						}
						field.SetValue(component, array);
					}
				}
				else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
				{
					Type element = fieldType.GetGenericArguments()[0];
					if ((value == null || ((IList)value).Count == 0) && CanMake(element, component))
					{
						IList list = (IList)Activator.CreateInstance(fieldType);
						for (int i = 0; i < count; i++)
						{
							list.Add(Make(component.gameObject, field.Name + i, element, depth));
						}
						field.SetValue(component, list);
					}
				}
				else if (CanMake(fieldType, component) && (value == null || value is UnityEngine.Object && !(UnityEngine.Object)value))
				{
					field.SetValue(component, Make(component.gameObject, field.Name, fieldType, depth));
				}
			}
		}
	}

	private static bool CanMake(Type type, Component owner)
	{
		if (type == typeof(GameObject) || type == typeof(Transform))
		{
			return true;
		}
		return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !IsScreen(type)
			&& !type.IsAssignableFrom(owner.GetType()) && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour);
	}

	/// <summary>A screen's script (UIBase, named so that this builder does not need the screens).</summary>
	private static bool IsScreen(Type type)
	{
		for (Type t = type; t != null; t = t.BaseType)
		{
			if (t.Name == "UIBase")
			{
				return true;
			}
		}
		return false;
	}

	private static object Make(GameObject parent, string name, Type type, int depth)
	{
		if (type == typeof(GameObject))
		{
			return Child(parent, name);
		}
		if (type == typeof(Transform))
		{
			return Child(parent, name).transform;
		}
		if (type == typeof(UIButton))
		{
			return Button(parent, name);
		}
		if (type == typeof(UILabel))
		{
			return Label(parent, name);
		}
		if (type == typeof(UISprite))
		{
			return Sprite(parent, name);
		}
		if (type == typeof(UITexture))
		{
			return Texture(parent, name);
		}
		Component made = Child(parent, name).AddComponent(type);
		if (depth > 0 && made is MonoBehaviour)
		{
			Fill(made, depth - 1, 1);
		}
		return made;
	}
}
