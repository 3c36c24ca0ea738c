/*
 * Tracks a reward box's grade and message, stores both in PlayerPrefs, and plays the panel
 * animation that reveals the box and then swaps it for a treasure effect chosen by grade.
 * SetInfomation or the two setters store the values first. ResultWinnerReward then builds the
 * result panel, HideRewardObject fades it out, and RemoveObject hides it and releases the loaded
 * effect assets. GetBoxSpriteName, GetBattleMenuBoxPosition and PlayOpeningSE read the grade back
 * from PlayerPrefs rather than from _rewardGrade, so they follow whatever grade was stored last.
 */
using System.Collections;
using System.Collections.Generic;
using Cute;
using Wizard.Battle;
using UnityEngine;

namespace Wizard
{
	using static Cute.Toolbox;
	public class RankWinnerReward : MonoBehaviour
	{
		[SerializeField]
		private NguiObjs _rewardObjs;

		/// <summary>
		/// Result panel created by ResultWinnerReward; HideRewardObject and RemoveObject act on it
		/// afterwards.
		/// </summary>
		private GameObject _rewardObject;

		private int _rewardGrade;

		private string _rewardMessage = "";

		/// <summary>
		/// Asset paths loaded for the treasure effect and its particle shaders, released together
		/// as one group by RemoveObject.
		/// </summary>
		private List<string> _assetPathList = new List<string>();

		/// <summary>
		/// TreasuretBoxのfile名
		/// </summary>
		private const string ITEM_BOX_FILE_NAME = "box_2pick_{0}_close";

		public int RewardGrade { get {return _rewardGrade;} }

		public string RewardString
		{
			get
			{
				// An empty cache falls back to the stored PlayerPrefs value; if that is empty too,
				// the lookup repeats on every read.
				if (_rewardMessage == "")
				{
					_rewardMessage = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.BATTLE_WINNER_REWARD_STRING);
				}
				return _rewardMessage;
			}
		}

		public NguiObjs RewardObjs { get { return _rewardObjs;} }

		public void SetInfomation(int grade, string message)
		{
			// Fills the serialized panel: label 0 shows the message and sprite 2 is the box.
			UILabel label = _rewardObjs.labels[0];
			UISprite box = _rewardObjs.sprites[2];

			SetRewardString(message);
			label.text = _rewardMessage;
			
			// The grade must be stored before GetBoxSpriteName runs, because that method reads the
			// grade from PlayerPrefs, not from _rewardGrade.
			SetRewardGrade(grade);
			box.spriteName = GetBoxSpriteName();

		}

		public void SetRewardGrade(int grade)
		{
			_rewardGrade = grade;
			PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.BATTLE_WINNER_REWARD_GRADE, grade);
		}

		public void SetRewardString(string text)
		{
			_rewardMessage = text;
			PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.BATTLE_WINNER_REWARD_STRING, text);
		}

		public IEnumerator ResultWinnerReward()
		{
            // Loads the result panel and places it under the UI root; its NguiObjs layout is read
            // as sprites 0 (background), 1 (window) and 2 (box), plus label 0.
            GameObject obj = Instantiate(Resources.Load("UI/layoutParts/RankWinnerRewardResultPanel")) as GameObject;
            obj.transform.parent = UIManager.GetInstance().UIManagerRoot.transform;
            obj.transform.localScale = Vector3.one;

            _rewardObject = obj;
            NguiObjs rewardObjects = _rewardObject.GetComponent<NguiObjs>();
            UISprite bg = rewardObjects.sprites[0];
            UISprite window = rewardObjects.sprites[1];
            UISprite box = rewardObjects.sprites[2];
            UIManager.GetInstance().AttachAtlas(box.gameObject);
            UILabel label = rewardObjects.labels[0];
			// The text is read from GameMgr's _rankWinnerReward instance, not from this object's
			// field.
			label.text = GameMgr.GetIns()._rankWinnerReward.RewardString;

            UIPanel panel = _rewardObject.GetComponent<UIPanel>();// シーンごとに違うPanelなので注意

            // The panel stays invisible while the effect loads, so no half-built layout is shown.
            panel.alpha = 0f;
            box.spriteName = GetBoxSpriteName();
            // The effect name is built from the in-memory grade, e.g. grade 3 gives
            // cmn_arena_treasure_3.
            string loadEffectName = "cmn_arena_treasure_" + _rewardGrade.ToString();
            List<string> loadList = new List<string>();
            loadList.Add(ResourcesManager.GetAssetTypePath(loadEffectName, Cute.ResourcesManager.AssetLoadPathType.Effect2D, false));
            // The async load runs as a coroutine on a MonoBehaviour of this object's parent, so
            // the parent needs one.
            MonoBehaviour monoBehavior = this.transform.parent.gameObject.GetComponent<MonoBehaviour>();
            yield return monoBehavior.StartCoroutine(ResourcesManager.LoadAssetGroupAsync(loadList));
            // Paths are recorded so RemoveObject can unload them later; the shader call below adds
            // its own paths as well.
            _assetPathList.AddRange(loadList);
            GameObject treasureEffectObject = GameObject.Instantiate(ResourcesManager.LoadObject(ResourcesManager.GetAssetTypePath(loadEffectName, Cute.ResourcesManager.AssetLoadPathType.Effect2D)) as GameObject);
            treasureEffectObject.transform.parent = obj.transform;
            _assetPathList.AddRange(GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(treasureEffectObject, null, false, false));

            // Entrance: the background fades to 0.65 and the label and box to full over 0.5 s,
            // while the label slides from x=100 to 20, the window opens from y-scale 0.01 to 1 and
            // the box rises from y=0 to 20.
            bg.alpha = 0.0f;
            box.alpha = 0.0f;
            label.alpha = 0.0f;
            panel.alpha = 1f;
            TweenAlpha.Begin(bg.gameObject, 0.5f, 0.65f);
            TweenAlpha.Begin(label.gameObject, 0.5f, 1f);
            TweenAlpha.Begin(box.gameObject, 0.5f, 1f);
            label.transform.localPosition = new Vector3(100f, 0f, 0f);
            window.transform.localScale = new Vector3(1f, 0.01f, 1f);
            box.transform.localPosition = new Vector3(180f, 0f, 0f);
            iTween.MoveTo(label.gameObject, iTween.Hash("x", 20f, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
            iTween.ScaleTo(window.gameObject, iTween.Hash("y", 1f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutExpo));
            iTween.MoveTo(box.gameObject, iTween.Hash("y", 20f, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
            // The 0.8 s wait covers the 0.5 s tweens plus a short pause before the box opens.
            yield return new WaitForSeconds(0.8f);

            // Opening: the label fades out and the box slides to the centre over 0.7 s with the
            // open sound; after 1 s the effect takes the box's spot and the box is hidden.
            TweenAlpha.Begin(label.gameObject, 0.5f, 0f);
            iTween.MoveTo(box.gameObject, iTween.Hash("x", 0f, "time", 0.7f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_2PICK_BOX_OPEN);
            yield return new WaitForSeconds(1f);
            treasureEffectObject.transform.localPosition = box.transform.localPosition;
            // The scale is 320 × 1.75 = 560 on each axis.
            treasureEffectObject.transform.localScale = Vector3.one * 320.0f * 1.75f;
            treasureEffectObject.SetActive(true);
            box.gameObject.SetActive(false);
		}

		public string GetBoxSpriteName()
		{
			// Stored grades start at 1 and sprite names at 00, e.g. stored grade 3 becomes 2 and
			// the name box_2pick_02_close.
			int grade = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.BATTLE_WINNER_REWARD_GRADE) - 1;// 0オリジン
			return string.Format(ITEM_BOX_FILE_NAME, grade.ToString("00"));
		}

		public IEnumerator HideRewardObject()
		{
            // Needs ResultWinnerReward to have set _rewardObject first; both layers fade over 0.3
            // s before the panel is deactivated.
            NguiObjs rewardObjects = _rewardObject.GetComponent<NguiObjs>();
            UISprite bg = rewardObjects.sprites[0];
            UISprite window = rewardObjects.sprites[1];

            TweenAlpha.Begin(bg.gameObject, 0.3f, 0f);
            TweenAlpha.Begin(window.gameObject, 0.3f, 0f);
            
            yield return new WaitForSeconds(0.3f);
            _rewardObject.SetActive(false);
		}

		public void RemoveObject()
		{
			// The panel is only deactivated, not destroyed; the asset group is released once and
			// the list is cleared, so a second call releases nothing.
			if (_rewardObject != null)
			{
				_rewardObject.SetActive(false);
			}

			if (_assetPathList.Count > 0)
			{
                ResourcesManager.RemoveAssetGroup(_assetPathList);
                _assetPathList.Clear();
			}
		}

		public Color GetGradeColor()
		{
			// Uses the in-memory grade; unknown values and Wish both give white.
			switch (_rewardGrade)
			{
			case (int)TwoPickRewardUtil.GradeRarity.Normal:
				return new Color(0.5f, 1.0f, 0.75f);
			case (int)TwoPickRewardUtil.GradeRarity.Rare:
				return new Color(1.0f, 0.85f, 0.25f);
			case (int)TwoPickRewardUtil.GradeRarity.SuperRare:
				return new Color(1.0f, 0.5f, 0.2f);
			case (int)TwoPickRewardUtil.GradeRarity.Ssr:
				return new Color(1.0f, 0.25f, 0.25f);
			case (int)TwoPickRewardUtil.GradeRarity.Myth:
				return new Color(0.75f, 0.35f, 1.0f);
			case (int)TwoPickRewardUtil.GradeRarity.Wish:
				return Color.white;
			default:
				return Color.white;
			}
		}


		public Vector3 GetBattleMenuBoxPosition()
		{
			// Reads the stored grade; SuperRare and Ssr share one height, and unknown values fall
			// back to the Wish height.
			switch (PlayerPrefsWrapper.GetValue (PlayerPrefsWrapper.BATTLE_WINNER_REWARD_GRADE))
			{
			case (int)TwoPickRewardUtil.GradeRarity.Normal:
				return Vector3.up * 4.3f;
			case (int)TwoPickRewardUtil.GradeRarity.Rare:
				return Vector3.up * 6.8f;
			case (int)TwoPickRewardUtil.GradeRarity.SuperRare:
				return Vector3.up * 10.9f;
			case (int)TwoPickRewardUtil.GradeRarity.Ssr:
				return Vector3.up * 10.9f;
			case (int)TwoPickRewardUtil.GradeRarity.Myth:
				return Vector3.up * 11.9f;
			case (int)TwoPickRewardUtil.GradeRarity.Wish:
				return Vector3.up * 27.14f;
			default:
				return Vector3.up * 27.14f;
			}
		}

		public void PlayOpeningSE()
		{
			// Only the Wish grade gets the big opening sound; every other stored grade, including
			// unknown ones, gets the small one.
			if (PlayerPrefsWrapper.GetValue (PlayerPrefsWrapper.BATTLE_WINNER_REWARD_GRADE) == (int)TwoPickRewardUtil.GradeRarity.Wish)
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SE_SYS_WIN_REWARD_BOX_BIG);
			}
			else
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SE_SYS_WIN_REWARD_BOX_SMALL);
			}

		}
	}
}
