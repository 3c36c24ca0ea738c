using UnityEngine;

using Wizard.Battle.Log;
using Wizard.Battle.Player;
using Wizard.Battle.Card;

namespace Wizard.Battle.UI
{
    /// <summary>
    /// Shares its name with UnityEngine.LogType; code importing both namespaces must qualify it.
    /// Numbers are explicit, so add new types after ReserveToken (77) without renumbering.
    /// </summary>
    public enum LogType
    {
        /// <summary>
        /// Null is zero, the value of any unassigned log type.
        /// </summary>
        Null = 0,
        Turn = 1, 
        Cost = 2,
        MulliganChanged = 3,   // マリガン交換
        BuffAdd = 4,   // バフ付与・増加
        BuffMultiply = 5,   // バフ乗算で増加
        BuffSetAttack = 6,   // バフアタック固定（不使用）
        BuffSetLife = 7,   // バフライフ固定（不使用）
        BuffAddMaxLife = 8,   // バフ最大値付与・増加
        BuffInHandAdd = 9,   // 手札中バフ
        Gain = 10,  // スキル獲得（スキルのローカライズは含めず。労力の割に得られる表現効果が少ないため不使用の方針）
        AttachSkill = 11,  // スキル獲得（スキルのローカライズを含めた文章に切り替え）
        Heal = 12,
        HealSkill = 13,
        Damage = 14,
        DamageSkill = 15,
        CantAttack = 16, //攻撃不可による攻撃回数増加

        ChantCount = 17,  //チャント回数
        AttackCountRecovery = 18,  //攻撃行動回数回復（シャドウバンパイアのスキルスペル指示により発生していた）

        ChangeDeck = 19,  // プッシュチャンス
        PlayChoice = 20,  // スペル選択
        Attack = 21,
        AttackCounter = 22,  // 反撃
        Metamorphose = 23,  // 変身
        UniteMaterial = 24,  // 合体
        Play = 25,  // プレイ
        Summon = 26,  // 召喚
        WhenPlay = 27, // プレイ時効果（行動後で召喚時効果として外部に発行されるものを除いた効果の発生）
        WhenDestroy = 28,  // 破壊時効果
        WhenLeave = 29, // 場から離れる時発動効果
        OtherEffect = 30, // その他の効果
        EP = 31,
        PP = 32,

        PPMax = 33,
        AddCost = 34,
        SetCost = 35,

        DrawToken = 36, // トークン作成
        DrawCard = 37, // カードドロー
        Enhance = 38, // エンハンス
        Accelerate = 39, // アクセレ
        Crystallize = 40, // クリスタル
        OverDraw = 41, // ドローのオーバーカード
        OverDrawOnTurnStartDraw = 42, // ターンスタートでのドローでのオーバーカード
        UsePp = 43, // UsePP
        OpenDrawCard = 44, // ドローカード公開
        ReturnCard = 45, // カードを手札に戻す
        Discard = 46,  // カードを捨てる
        BanishHand = 47,  // 手札からの除外
        BanishDeck = 48,  // デッキからの除外

        Destroy = 49,  // 破壊
        Banish = 50,  // 除外
        Evolution = 51,  // エボリューション
        EvolutionSkill = 52,  // エンハンス不使用のエボリューション
        ChangeCemetery = 53,
        AwakeBySkill = 54,  // 覚醒（スキル）
        AwakeByTurnStart = 55,  // 覚醒（ターンスタート）
        BerserkBySkill = 56,  // 狂化（スキル）
        BerserkByWar = 57,  // 狂化（戦場）
        Necromance = 58, // ネクロマンサーのウィークポイント

        Lose = 59,  // 敗北

        ChangeClan = 60,
        ChangeTribe = 61,

        ChangePlayCount = 62,

        BattleLogCardList = 63,
        DeckSummonCardList = 64,

        FusionInfoList = 65,

        BurialRite = 66,    // 秘儀
        /// <summary>
        /// Implicitly 67, one after BurialRite; keep it directly after BurialRite or give it 67
        /// explicitly, or its value changes.
        /// </summary>
        ShortageDeckWin,    //デッキ切れ勝ち

        LoseLastWords = 68, //ロストラストワード

        RobLastWords = 69,  //ロブラストワード汁

        RandomArray = 70,  //ランダムな効果で特定のエフェクトを出したい時に

        Fusion = 71,//ユナイト/アクセル/チャージ発動

        FusionIngredient = 72, //ユナイト/アクセル/チャージ召喚で使用したキャラ

        ClearDestroyedCardList = 73,//破壊対象リストのクリア

        Geton = 74, // 搭乗

        GetonIngredient = 75,

        GetoffIngredient = 76, // 下車

        ReserveToken = 77, // トークン生成予約
    }
}
