using UnityEngine;
using Wizard.Battle.View.Vfx;

/// <summary>
/// The owner's side wins the battle at once.
/// </summary>
public class Skill_special_win : SkillBase
{
	public Skill_special_win(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var battleMgr = SkillPrm.selfBattlePlayer.BattleMgr;
		return VfxWithLoading.Create(battleMgr.DeadClass(!SkillPrm.ownerCard.IsPlayer, BattleManagerBase.FINISH_TYPE.SPECIAL_WIN));
	}

	/// <summary>
	/// Shakes the main camera, more for a greater strength.
	/// </summary>
	public static void ShakeScreen(int strength)
	{
		var camera = Camera.main;
		if (camera == null)
		{
			return;
		}
		float amount = Mathf.Clamp(strength, 1, 20) * 0.01f;
		iTween.ShakePosition(camera.gameObject, iTween.Hash("amount", new Vector3(amount, amount, 0f), "time", 0.3f));
	}
}
