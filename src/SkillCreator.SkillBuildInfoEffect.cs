/// <summary>
/// How a skill's effect moves, read from its options ("effect_move_type=LINEAR").
/// </summary>
public partial class SkillCreator
{
	public partial class SkillBuildInfo
	{
		public EffectMgr.MoveType _effectMoveType
		{
			get { return SkillFilterCreator.ParseEnum(new SkillOptionValue(_option).GetOption(SkillFilterCreator.ContentKeyword.effect_move_type, string.Empty), EffectMgr.MoveType.NONE); }
		}

		public EffectMgr.TargetType _effectTargetType
		{
			get { return SkillFilterCreator.ParseEnum(new SkillOptionValue(_option).GetOption(SkillFilterCreator.ContentKeyword.effect_target_type, string.Empty), EffectMgr.TargetType.NONE); }
		}
	}
}
