using System.Linq;
using UnityEngine;

/// <summary>
/// The background behind my page and the menus opened from it: the home background's effect, or
/// the player's own one, with the magic circle over it. UIManager keeps it as the CommonBackGround
/// view, made the first time it is asked for; the battle destroys it.
/// </summary>
public class CommonBackGround : UIBase
{
	public enum BG_TYPE
	{
		HOME,
		CUSTOM,
	}

	[SerializeField]
	private ParticleSystem[] _bgEffects;

	[SerializeField]
	private GameObject _magicCircle;

	private static CommonBackGround s_instance;

	public static CommonBackGround Instance
	{
		get
		{
			if (s_instance == null)
			{
				UIManager manager = UIManager.GetInstance();
				s_instance = (manager.GetUIBase(UIManager.ViewScene.CommonBackGround) ?? manager.CreateView(UIManager.ViewScene.CommonBackGround)) as CommonBackGround;
			}
			return s_instance;
		}
	}

	public BG_TYPE BGType { get; private set; }

	/// <summary>Whether the background has been set up.</summary>
	public bool IsFinishLod { get; private set; }

	private void Awake()
	{
		s_instance = this;
	}

	private void Start()
	{
		ChangeMyPageBG();
		IsFinishLod = true;
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	/// <summary>Shows the player's own background when my page's data has one, else the home one.</summary>
	public void ChangeMyPageBG()
	{
		var myPage = Wizard.Data.MyPage.data;
		BGType = myPage != null && myPage.IsExistCustomMain && myPage.customMainBgId > 0 ? BG_TYPE.CUSTOM : BG_TYPE.HOME;
		for (int i = 0; i < _bgEffects.Length; i++)
		{
			_bgEffects[i].gameObject.SetActive(i == (int)BGType);
		}
	}

	public ParticleSystem GetBgEffectNow(BG_TYPE type)
	{
		return _bgEffects[(int)type];
	}

	/// <summary>Whether every background's effect shown has been set up (one hidden sets itself up once shown).</summary>
	public bool IsFinishEffectLoading()
	{
		return _bgEffects.All(effect => !effect.gameObject.activeSelf || effect.GetComponent<EffectSetUp>().isFinished);
	}

	public void SetMagicCircle(bool isShow)
	{
		_magicCircle.SetActive(isShow);
	}

	/// <summary>The view: one effect for each background, and the magic circle.</summary>
	public static GameObject BuildPrefab()
	{
		GameObject root = new GameObject("CommonBackGround");
		CommonBackGround background = root.AddComponent<CommonBackGround>();
		ParticleSystem[] effects = new ParticleSystem[2];
		for (int i = 0; i < effects.Length; i++)
		{
			effects[i] = PrefabBuilder.Child<ParticleSystem>(root, ((BG_TYPE)i).ToString());
			effects[i].gameObject.AddComponent<EffectSetUp>();
		}
		PrefabBuilder.Set(background, "_bgEffects", effects);
		PrefabBuilder.Set(background, "_magicCircle", PrefabBuilder.Child(root, "MagicCircle"));
		return root;
	}
}
