using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// A class character's plate: the class name and its icon, the character's (skin's) name, or
	/// in the story the name of the section.
	/// </summary>
	public class ClassInfoParts : MonoBehaviour
	{
		private const string CLASS_ICON_SPRITE_FORMAT = "class_icon_{0}";
		private const string CLASS_NAME_TEXT_FORMAT = "Class_{0:D4}";

		[SerializeField]
		private UILabel _labelClassName = null;
		[SerializeField]
		private UILabel _labelCharaName = null;
		[SerializeField]
		private UISprite _spriteClassIcon = null;

		public ClassCharacterMasterData CharaData { get; private set; }
		public int ChaosId { get; private set; } = -1;
		public int ClassId { get; private set; }

		/// <summary>The character; its class (classId when given) and, in chaos battles, its chaos id.</summary>
		public void InitByCharaPrm(ClassCharacterMasterData chara, int chaosId, int classId = 0)
		{
			CharaData = chara;
			ChaosId = chaosId;
			ClassId = classId > 0 ? classId : chara != null ? chara.class_id : 0;
			Show(chara != null && !chara.hide_class_name ? ClassName(ClassId) : string.Empty, chara != null ? chara.chara_name : string.Empty, ClassId);
		}

		/// <summary>The class's own character.</summary>
		public void InitByCharaId(int classId)
		{
			InitByCharaPrm(GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(classId, true), -1, classId);
		}

		/// <summary>The character of a leader skin, shown as of classId when given.</summary>
		public void InitBySkinId(int skinId, int classId)
		{
			InitByCharaPrm(GameMgr.GetIns().GetDataMgr().GetCharaPrmBySkinId(skinId), -1, classId);
		}

		/// <summary>A story section instead of a class.</summary>
		public void InitBySectionName(string sectionName)
		{
			CharaData = null;
			ClassId = 0;
			Show(sectionName, string.Empty, 0);
		}

		private static string ClassName(int classId)
		{
			return classId > 0 ? SystemText.Get(string.Format(CLASS_NAME_TEXT_FORMAT, classId)) : string.Empty;
		}

		private void Show(string className, string charaName, int classId)
		{
			if (_labelClassName != null)
			{
				_labelClassName.text = className;
			}
			if (_labelCharaName != null)
			{
				_labelCharaName.text = charaName;
			}
			if (_spriteClassIcon != null)
			{
				_spriteClassIcon.gameObject.SetActive(classId > 0);
				_spriteClassIcon.spriteName = string.Format(CLASS_ICON_SPRITE_FORMAT, classId);
			}
		}
	}
}
