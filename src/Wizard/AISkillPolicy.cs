/*
 * Defines the AI's tag and policy vocabulary. AIPolicyType enumerates policy settings.
 * AIPlayTagType enumerates per-card tags, grouped by play, evolve, attack, summon, counter and
 * other triggers. AIRemovalType lists the removal kinds: damage, destroy, banish, bounce and
 * metamorphose. The first thirteen AIPlayTagType values are computed from AIPolicyType members, so
 * the two enums are coupled through AIPolicyType's declaration order.
 */
namespace Wizard
{
	/// <summary>
	/// AIのスキル一覧、ポリシー（方針）を決定
	/// </summary>
	public enum AIPlayTagType
    {
        // Policy
        PlayBonus                           = (int)AIPolicyType.EpValue             - 1	,
        /// <summary>
        /// Each policy tag equals the AIPolicyType member on its line minus one. ModUnitRate is 2,
        /// so PlayBonusRate is 1, and PlayBonus (EpValue 1 - 1) is 0.
        /// </summary>
        PlayBonusRate                       = (int)AIPolicyType.ModUnitRate         - 1	,
        FanfareBonus                        = (int)AIPolicyType.UnitBonus           - 1	,
        IgnoreFanfareBonus                  = (int)AIPolicyType.PlayptnBonus        - 1	,
        IgnoreBreak                         = (int)AIPolicyType.PlayBreak           - 1	,
        /// <summary>
        /// Members with the same name in the two enums do not share values:
        /// AIPlayTagType.PlayptnBonus is 5 (BarrierBonus 6 - 1), while AIPolicyType.PlayptnBonus is
        /// 4.
        /// </summary>
        PlayptnBonus                        = (int)AIPolicyType.BarrierBonus        - 1	,
        Priority                            = (int)AIPolicyType.AllyPlayBonus       - 1	,
        PlayoutDamageBonus                  = (int)AIPolicyType.AllyPlayBonusRate   - 1	,
        AllyPlayoutDamageBonus              = (int)AIPolicyType.DisableLethalCheck  - 1	,
        PlayoutNextTurn                     = (int)AIPolicyType.DelayTurnEndTime    - 1	,
        FillSpace                           = (int)AIPolicyType.EmoOnTurnEnd        - 1	,
        CostBonus                           = (int)AIPolicyType.EmoOnTurnStart      - 1	,
        /// <summary>
        /// EmoOnLeaderDamaged is 13, so Grave is 12, the last of the policy slots 0 to 12.
        /// </summary>
        Grave                               = (int)AIPolicyType.EmoOnLeaderDamaged  - 1	,

        // Tag
        // Play Action
        PlayLimit							= (int)AIPolicyType.EmoOnLeaderDamaged,
        PlayPlus,
        Target,
        IgnoreTarget,
        PlayoutTarget,
        AllyPlayBonus,
        EnemyPlayBonus,
        FanfareToken,
        PlayToken,
        AddCardToPlayoutPlayPtn,
        PlayDraw,
        HandBonus,
        PlayReanimate,
        NoInstantAttack,
        PlaySkip,
        PlaySkipWithEvo,
        TurnStartAttack,
        SortBySimulation,
        BreakBeforePlay,

        // Evo Action
        EvoBonus,
        MemberEvoBonus,
        EnemyEvoBonus,
        EvoHandPlus,
        NoNormalEvo,
        EvoEvo,
        DamageEvo,
        EvoDamage,

        // Attack Action
        ClashBonus,
        AttackBonus,
        ClashDestroy,
        ClashBarrier,
        ClashHeal,
        AfterClashHeal,
        AttackBuff,
        AttackDestroy,
        AttackBanish,
        AttackBarrier,
        AttackHeal,
        AttackDiscard,
        AttackAttackableCount,
        AfterAttackEvo,

        // Summon
        SummonBuff,
        BreakBuff,
        SummonEvo,
        SummonRush,
        SummonDamage,
        SummonSkill,
        SummonGiveTribe,
        SummonBanish,
        SummonRecoverPp,
        SummonHeal,

        // Counter Action
        PlayoutAttackBonus,
        TurnEndDestroy,
        TurnEndBanish,
        TurnEndDamage,
        TurnEndHeal,
        TurnEndSetMaxLife,
        TurnEndDiscard,
        TurnEndBuff,
        TurnEndSubtractCountdown,
        TurnEndToken,
        TurnEndBounce,
        TurnEndBarrier,
        ReincarnationSimulation,
        PlayDestroy,
        PlayDamage,
        PlayHeal,
        PlayBounce,


        AddBaseStats,
        GiveTag,
        AllyClashDamage,
        ActivateTokenEvolution,
        RemoveTokenSkill,
        SetTokenLifeToOne,
        CantBeAttacked		,
		AttackableClass	,
        ClashBuff			,

        PlayptnBaseStatsRate,
        LastwordToken,
        AttackByLife,
        AttackToken,
        GiveQuick,
        PuppetAttack,
        SurvivedDamage,
        SurvivedBuff,
        SurvivedToken,
        SurvivedSetMaxLife,
        SurvivedHeal,
        SurvivedCantUnderAttack,
        SurvivedBonus,
        NoSkipAttack,
        EvoToken,
        HealDamage,
        HealBuff,
        HealToken,
        HealHeal,
        TurnEndMetamorphose,
        LastwordBuff,
        FirstEvo,

        LeaveHeal,
        LeaveDamage,
        LeaveBuff,
        LeaveBanish,

        GiveSkill,
        GiveBarrier,           

		BreakHeal,//ヒール効果が発生するか
		BuffDamage,//バフ効果が発生するか
		BuffDestroy,//バフ効果が発生するか
		BounceDamage,//バウンス効果が発生するか
		FanfareDamage,//ファンファーレアビリティがダメージ効果を持っているか			
		PlayBuff,//バフ効果が発生するか
		FanfareBuff,//ファンファーレアビリティでバフ効果が発生するか
		FanfareDestroy,//破壊効果が発生するか
		FanfareBounce,//バウンス効果が発生するか
		ResonanceDamage,
		LastwordDestroy,//ラストワードでが破壊効果を持っているか
		BreakDamage,//ブレイクでダメージ効果が発生するか
		LastwordDamage,//ラストワードでダメージ効果を持っているか
		LastwordHeal,//ラストワードで回復効果を持っているか
		LastwordMetamorphose,//ラストワードで変身効果を持っているか
		LastwordBanish,//ラストワードで除外効果を持っているか
		LastwordDraw,//ラストワードでドロー効果を持っているか
		LastwordAddDeck,//ラストワードで山に戻す効果を持っているか
		AttackDamage,//アタックでダメージ効果が発生するか
		AttackEvo,//アタックでエボ効果が発生するか
		AttackBreakDamage,//アタックブレイクでダメージ効果が発生するか
		AttackBreakEvo,
		AttackBreakRecoverPp,
		AttackBreakAttackTwice,
		AfterAttackHeal,//アフターアタックで回復効果が発生するか
		ClashDamage,//対闘ダメージ
		AfterClashDamage,//アフターダメージが発生するか
		BreakFirst,//ブレイクでアフターブレイク効果を持っているか
		BreakLast,//ブレイクでプレアタック効果を持っているか
		ForceTargeting,//対象になることを避けられるか
		ClashSkill,//対闘相手のスキルに効果を及ぼすか
		RemoveBarrier,//バリアを持っている場合は一枚減らしてプラス評価出来るように

		EvolvedAttackable,//選択を許されて進化しプレイする前と後で攻撃判定に変化が生じるか
		EvolvedAttackableCount,//選択を許されて進化しプレイする前と後で攻撃回数の判定に変化が生じるか
		EvolvedSkill,

		EvoDestroy,//エボで破壊場ばか効果を持っているか
		EvoBuff,//エボでバフ効果を発生させるか
		EvoHeal,//エボで回復効果が発生するか
		EvoBanish,//エボで除外効果が発生するか
		EvoSubtractCountdown,//エボでカウントが下がるか
		EvoRecoverPp,
		EvoSetMaxLife,
		EvoDiscard,//エボで手札を落とすか
		EvoMetamorphose,//エボで変身効果が発生するか
		EvoBounce,
		EvoRush,//エボで速攻状態にするか
		EvoQuick,//エボでクイック状酔うするか
		EvoBarrier,//エボでバリアが発生するか

		//自分以外の対闘相手のスキルに効果を及ぼす
		ClashRemoveSkill,
		CantAttack,
		ForceAttackUnit,//場にいるものに攻撃しかしないようにする

		BattleBonus,
		BattleBonusRate,
		HandPlus,//手札に戻った際、特定アビリティを保持していた場合、pRuleになるべく影響を与えないように手札プラスにする
		Break,
		OtherBreakBonus,
		OtherBanishBonus,
		OtherLeaveBonus,
		MemberBattleBonus,
		MemberBattleBonusRate,
		EnemyBattleBonus,
		EnemyBattleBonusRate,
		BounceBonus,
		BanishBonus,
		CountdownShield,
		RemoveSkill,
		OneMoreLastword,
		BreakDestroy,
		ModifyDamage,
		ModifyHeal,
		LeaveBonus,
		BanishToken,
		RemoveTag,
		Untouchable,
		ForceBerserk,
		MulliganKeep,
		MulliganChange,
		Necromance,
		Enhance,
		Accelerate,
		Crystalize,
		ChoiceTransform,
		LastwordReanimate,//ラストワードタグ
		ReanimateBonus,
		ReanimateEvo,
		AddDeck,
		PlayRecoverPP						,
		BuffRecoverPP						,
		CondChoice							,
		EvoChoice							,
		BurialSelect						,
		EvoBurialSelect						,
		/// <summary>
		/// Marker: the tags from AttachTag through FusionAttachTag sit numerically between
		/// AttachTag_Start and AttachTag_End, so a new attach tag must be declared between these
		/// two lines to fall inside that span.
		/// </summary>
		AttachTag_Start						,
		AttachTag                           ,
		PlayAttachTag                       ,
		AttackAttachTag                     ,
		LastwordAttachTag                   ,
		EvoAttachTag                        ,
		SummonAttachTag                     ,
		AttachStyle                         ,
		BreakAttachTag                      ,
		NecromanceAttachTag                 ,
		ResonanceAttachTag                  ,
		TurnEndAttachTag                    ,
		HealAttachTag						,
		FusionAttachTag						,
		/// <summary>
		/// Closing marker; NoOldAttachTag and every tag after it take values above it.
		/// </summary>
		AttachTag_End						,
		NoOldAttachTag						,//付加効果を持っているならば10枚の枠を超えても古いカードは消去されないように
		MetamorphoseToken					,
		LeaveToken							,
		PlayDiscard							,//プレイ時の手札、及びディスプレイのエフェクト制御
		DiscardedBonus						,//デッキに送られた場合プラス評価
		DiscardedToken						,//トークン
		DiscardDamage						,//ダメージ効果を所持している
		DiscardHeal							,//回復効果を所持している
		AllyDiscardBonus					,		
		EmoteOnPlay							,//プレイ時指定エモートを送る
		EmoteOnEvo							,//進化時指定エモートを送る
		EmoteOnAtk							,//アタック時指定エモートを送る
		EmoteOnDestroy						,//破壊時指定エモートを送る
		EmoteOnTurnEnd						,//ターン終了時指定エモートを送る
		PlagueCity							,//プレイした時のターンで
		Fusion								,
		FusionBonus							,
		BuffRush							,
		BuffBarrier							,
		BuffHeal							,
		BuffBuff							,
		GetOn								,
		GetOnBanish							,
		RallyCountPlus						,
		PlayActivateCount                   ,//プレイアビリティの発動可能な残り回数を返す
		AttackActivateCount                 ,
		ClashActivateCount                  ,
		BreakActivateCount                  ,
		BanishActivateCount                 ,
		SurvivedActivateCount               ,
		BuffActivateCounnt                  ,
		TurnEndActivateCount                ,
		HealActivateCount					,
		RemoveAllGuard						,
		SetAITribe                          ,//敵陣営キャラか味方陣営キャラの違いを判定するタグ 
        /// <summary>
        /// Declared last, so its value is one past SetAITribe and moves up whenever a tag is
        /// inserted before it.
        /// </summary>
        None                                ,
	}

	/// <summary>
	/// AIPlayTagType derives values from these members, so inserting a member before
	/// EmoOnLeaderDamaged shifts them. For example, a new member after None makes EpValue 2,
	/// PlayBonus 1, Grave 13, PlayLimit 14 and every later tag one higher; appending after
	/// EmoOnLeaderDamaged changes nothing.
	/// </summary>
	public enum AIPolicyType
	{
		/// <summary>
		/// None has no AIPlayTagType partner; the first partner is EpValue (1), which gives
		/// PlayBonus 0.
		/// </summary>
		None            = 0,
		EpValue         ,
		ModUnitRate     ,
        UnitBonus       ,
        PlayptnBonus    ,
        PlayBreak		,
        BarrierBonus    ,
        AllyPlayBonus   ,
        AllyPlayBonusRate,
        DisableLethalCheck,
        DelayTurnEndTime,
        EmoOnTurnEnd    ,
        EmoOnTurnStart  ,
        EmoOnLeaderDamaged,
    }

    public enum AIRemovalType
    {
        /// <summary>
        /// None is 0, and the removal kinds follow as 1 to 5, with Metamorphose last.
        /// </summary>
        None            ,
        Damage          ,
        Destroy         ,
        Banish          ,
        Bounce          ,
        Metamorphose    ,
    }
}
