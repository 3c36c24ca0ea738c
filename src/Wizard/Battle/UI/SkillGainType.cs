namespace Wizard.Battle.UI
{
    /// <summary>
    /// Explicit numbers run from 0 to 36; keep existing numbers stable and append new skills before
    /// Max.
    /// </summary>
    public enum SkillGainType
    {
        Null = 0,

        Drain = 1,       // ドレイン
        Guard = 2,       // ガード
        IgnoreGuard = 3,       // ガードすり抜け
        Killer = 4,       // キラー
        NotBeAttacked = 5,       // 攻撃されない
        Quick = 6,       // クイック
        Rush = 7,       // ラッシュ
        Sneak = 8,       // 不可視
        AddDamage = 9,       // ダメージ追加
        HealModifier = 10,      // 回復修正
        ShieldAll = 11,      // 全ダメージ完全無効ターン中
        ShieldSkill = 12,      // スキルダメージ完全無効
        ShieldSpell = 13,      // スペルダメージ完全無効ターン中
        ShieldAttack = 14,      // 攻撃ダメージ完全無効
        Untouchable = 15,      // 狙われない
        AttackCount = 16,      // 攻撃行動回数増加
        RemoveByDestroy = 17,      // 破壊を強制除外に変更
        Indestructible = 18,      // 破壊耐性
        CantActivateFanfare = 19,      // ファンファーレ効果使用不可
        ForceAttack = 20,      // 強制攻撃
        ForceSkillTarget = 21,      // 強制スキルターゲット
        Independent = 22,      // 選択無視
        DamageMaxClipping = 23,      // ダメージ値を上限で丸める
        LifeLowerLimit = 24,      // ライフをX以下に減らなくなる

        TurnStartFixedPP = 25,     // 次のPP固定化
        DecreaseTurnPP = 26,     // 次のPP減少
        CantPlayUnit = 27,     // ユニットカードプレイ不可

        RepeatFanfare = 28,     // 「ファンファーレ」を繰り返す
        RepeatLastWord = 29,     // 「ラストワード」を繰り返す

        DamageCut = 30,     // ダメージ減算
        AttackByLife = 31,     // ライフ値分のダメージを攻撃する
        Reflection = 32,     // ダメージ反射

        // PPもしくはEP消費に影響を与えるスキル
        DontConsumeEp = 33,     // 【EP消費没収】
        /// <summary>
        /// RobLastWords and ShortageDeckWin also exist in LogType with other numbers (69 and 67
        /// there, 34 and 35 here); map by name, never cast.
        /// </summary>
        RobLastWords = 34,      // ラストワード汁ゲイン
        ShortageDeckWin = 35,   // デッキ切れ勝ち

        NotDecreasePP = 36,     //PPを減らなくする

        /// <summary>
        /// Implicitly 37, one past NotDecreasePP, and a valid count only while it stays last.
        /// </summary>
        Max
    }
}
