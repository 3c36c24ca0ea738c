namespace Wizard
{
	/// <summary>
	/// One leader from the class character master: a class's character or one of its skins.
	/// Columns: chara_id, class_id, skin_id, chara_name (text key), clan, is_usable, all,
	/// hide_class_name, class colour, battle skill reverse.
	/// </summary>
	public class ClassCharacterMasterData
	{
		public int chara_id;
		public int class_id;
		public int skin_id;
		public string chara_name;
		public CardBasePrm.ClanType clan;
		public bool is_usable;
		// どのクラスでも使えるスキン
		public bool all;
		public bool hide_class_name;
		public CardBasePrm.ClanType ClassColorId;
		public int battle_skill_reverse;

		private bool _isAcquired;
		private bool _isNew;

		/// <summary>The mesh the leader stands on in battle, beside its frame and shield ("md_Encampment_*").</summary>
		public string path { get { return "md_Encampment_Base"; } }

		public int CharaId { get { return chara_id; } }
		public bool IsAcquired { get { return _isAcquired || IsBaseCharacter; } }
		public bool IsNew { get { return _isNew; } }
		/// <summary>The name of the character's class.</summary>
		public string _className { get { return GameMgr.GetIns().GetDataMgr().GetClanNameByKey(class_id); } }

		// クラスの初期キャラクター (スキンではない)
		public bool IsBaseCharacter { get { return chara_id == skin_id; } }

		public ClassCharacterMasterData(string[] columns)
		{
			var csv = new CsvColumns(columns, "class_chara_master");
			chara_id = int.Parse(csv.NextValue);
			class_id = int.Parse(csv.NextValue);
			skin_id = int.Parse(csv.NextValue);
			chara_name = Data.Master.GetClassCharaText(csv.NextValue);
			clan = (CardBasePrm.ClanType)int.Parse(csv.NextValue);
			is_usable = csv.NextValue == "1";
			all = csv.NextValue == "1";
			hide_class_name = csv.NextValue == "1";
			ClassColorId = (CardBasePrm.ClanType)int.Parse(csv.NextValue);
			battle_skill_reverse = int.Parse(csv.NextValue);
		}

		public void Acquired()
		{
			_isAcquired = true;
		}

		public void UnsetNew()
		{
			_isNew = false;
		}

		public void SetNew()
		{
			_isNew = true;
		}

		public int GetClassCharaLv()
		{
			var prm = GameMgr.GetIns().GetDataMgr().GetClassPrm(class_id);
			return prm != null ? prm.class_chara_level : 1;
		}

		public int GetClassCharaExp()
		{
			var prm = GameMgr.GetIns().GetDataMgr().GetClassPrm(class_id);
			return prm != null ? prm.class_chara_experience : 0;
		}
	}
}
