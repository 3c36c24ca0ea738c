/*
 * Builds the battle opening as a chain of vfx players. The base constructor hides both hand
 * holders and registers a preparation sequence: fade to black, load leader and buff resources, and
 * refresh the life and PP display. It then calls the abstract RegisterOpeningVfx so a subclass can
 * append the rest. The nested classes are the building blocks for that rest: field pan and BGM,
 * the versus screen with an optional rank winner reward, leader appearance with camera shake,
 * battle-start voices, and immediate variants for recovery or puzzle battles. Most steps read
 * shared state from the BattleManagerBase and GameMgr singletons, and both construction and
 * playback write the static OpenningLogStep. DefaultOpeningVfx is the standard ordering of those
 * blocks.
 */
using System;
using UnityEngine;
using Cute;
using velvoVan.Tutorial;
using System.Linq;
using Cute.Effect;
using Random = UnityEngine.Random;

namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// バトル開始演出とその関連演出を扱う抽象クラスです
    /// </summary>
    public abstract class OpeningVfx : SequentialVfxPlayer
    {
        /// <summary>
        /// 背景クラス
        /// </summary>
        protected readonly BackGroundBase _backGround;
        
        /// <summary>
        /// ボイスの自動再生までの待機時間
        /// </summary>
        protected const float VOICE_WAIT_TIME = 4.7f;
        
        /// <summary>
        /// バトル開始演出 Log用ステップ管理
        /// </summary>
        public static string OpenningLogStep = "";

        /// <summary>
        /// バトル開始演出を登録する抽象メソッド
        /// </summary>
        /// <param name="playerClass"></param>
        /// <param name="enemyClass"></param>
        public abstract void RegisterOpeningVfx(ClassBattleCardBase playerClass, ClassBattleCardBase enemyClass);
        
        /// <summary>
        /// OpeningVfxのコンストラクタ
        /// </summary>
        /// <param name="backGround"></param>
        protected OpeningVfx(BackGroundBase backGround)
        {
            // Kept for subclasses. RegisterOpeningVfx is called at the end of this constructor,
            // before any derived constructor body, so this must be assigned before that call.
            _backGround = backGround;

            // The battle manager must already hold both players, their classes and both card
            // holders, because all of them are dereferenced during construction.
            var battleMgrBase = BattleManagerBase.GetIns();

            var playerBase = battleMgrBase.BattlePlayer;
            var enemyBase = battleMgrBase.BattleEnemy;
            
            //手札カードホルダとクラスパネルを一旦非表示に
            battleMgrBase.CardHolder.SetActive(false);
            // Both hand holders stay hidden until the character appearance vfx, or their immediate
            // recovery and puzzle branch, set them active again.
            battleMgrBase.ECardHolder.SetActive(false);

            var playerBaseClass = playerBase.Class;
            var enemyBaseClass = enemyBase.Class;
            
            // Constructors write this at build time and lambdas write it at play time. After
            // construction it holds the name of the last block built; during playback it holds the
            // last step that actually ran.
            OpenningLogStep = "start";
            
            // 演出前初期化オーダー
            Register(SequentialVfxPlayer.Create(
                // 画面を暗くする
                InstantVfx.Create(() => {
                    OpenningLogStep = "fadeBlack";
                
                    // The fade to black is the first entry, ahead of the resource loads and UI
                    // initialization. OpeningFieldPanVfx later calls CreatFadeOpen.
                    UIManager.GetInstance().CreatFadeBlack();
                }),
                
                //挑戦者クラスのロード
                playerBaseClass.LoadResource(),
                //対戦相手のクラスのロード
                enemyBaseClass.LoadResource(),
                //リーダーのUI初期化 自分
                InitializeClassVfx(playerBaseClass, "InitializePlayerClass"),
                //リーダーのUI初期化 敵
                InitializeClassVfx(enemyBaseClass, "InitializeEnemyClass"),
                
                //バフデバフのロード
                playerBase.LoadResources(battleMgrBase.BattleResourceMgr),
                enemyBase.LoadResources(battleMgrBase.BattleResourceMgr)
            ));

            // This virtual call runs from the base constructor. The override registers its vfx
            // after the preparation sequence, but before the derived class's own constructor body
            // runs, so overrides may rely only on base fields such as _backGround and on the
            // parameters.
            RegisterOpeningVfx(playerBaseClass, enemyBaseClass);
        }
        
        /// <summary>
        /// クラスの初期化のVfx
        /// </summary>
        /// <param name="classBattleCard"></param>
        /// <param name="logMsg"></param>
        /// <returns></returns>
        VfxBase InitializeClassVfx(ClassBattleCardBase classBattleCard, string logMsg)
        {
            // Set while the sequence is being built, not when it plays. The lambda below appends
            // "Update" once it actually runs, so "InitializePlayerClass" becomes
            // "InitializePlayerClassUpdate".
            OpenningLogStep = logMsg;
            
            BattlePlayerBase battlePlayer = classBattleCard.SelfBattlePlayer;
            
            // battlePlayer.PpTotal is read now, during construction, and passed to SetPpTotal with
            // true. The life refresh lambda reads Life and MaxLife only when it plays.
            return SequentialVfxPlayer.Create(
                //体力表示砲の位置設定、体力表示の更新
                InstantVfx.Create(() => {
                    classBattleCard.BattleCardView .UpdateLife(classBattleCard.Life);

                    // Colors are recomputed only for a damaged leader. When Life equals MaxLife,
                    // the label keeps its current colors.
                    if (classBattleCard.Life < classBattleCard.MaxLife)
                    {
                        UILabel label = classBattleCard.BattleCardView.CardTemplate.LifeLabelTemp;
                        // Reuses the static color helpers of RefreshAttackVfx for the text and
                        // RefreshHealthVfx for the outline, both fed BaseMaxLife, Life and
                        // MaxLife.
                        label.color = RefreshAttackVfx.GetParameterTextColor(classBattleCard.BaseMaxLife,
                            classBattleCard.Life, classBattleCard.MaxLife);
                        label.effectColor = RefreshHealthVfx.GetParameterHealthFrameColor(
                            classBattleCard.BaseMaxLife, classBattleCard.Life, classBattleCard.MaxLife);
                    }

                    OpenningLogStep = logMsg + "Update";
                }),
                //PPからEPへの変更
                battlePlayer.SetPpTotal(battlePlayer.PpTotal, true)
            );
        }

        /// <summary>
        /// 味方と敵のバトルUIを完全に表示するVfxを生成するStatic関数。
        /// 演出なしUIリカバリ用
        /// </summary>
        /// <param name="battlePlayerBase"></param>
        /// <param name="fixDirection"></param>
        /// <returns></returns>
        public static VfxBase ShowBattleUIImmediatelyVfx(BattlePlayerBase battlePlayerBase, bool fixDirection = false)
        {
            // Used for UI recovery with no opening animation. All work is deferred into one
            // instant step, so EpTotal, deck size and the other values are read when it plays, not
            // when it is created.
            return InstantVfx.Create(() =>{
                GameObject statusParentPanel = battlePlayerBase.BattleView.StatusParentPanel;
                // Requires StatusParentPanel to carry an IStatusPanelControl component, fetched
                // here with GetComponent rather than through the player's StatusPanelControl
                // property used elsewhere in this file.
                IStatusPanelControl statusPanelControl = statusParentPanel.GetComponent<IStatusPanelControl>();

                battlePlayerBase.HandControl.SetHandPosition();
                
                statusParentPanel.SetActive(true);
                // After the panel is shown, ShowPpEp gets true when EpTotal cast to int is 2 or
                // less (2 gives true, 3 gives false). SetEp then gets the evolve wait count and
                // CurrentEpCount cast to int.
                statusPanelControl.ShowStatus();

                //EP 2以下なら色を変える
                statusPanelControl.ShowPpEp((int) battlePlayerBase.EpTotal <= 2, fixDirection);

                //EP進化カウント
                statusPanelControl.SetEp(battlePlayerBase.EvolveWaitTurnCount, (int) battlePlayerBase.CurrentEpCount);

                // Deck and graveyard counters show the list sizes at play time; for example, 30
                // entries in DeckCardList shows 30.
                statusPanelControl.SetDeck(battlePlayerBase.DeckCardList.Count);
                statusPanelControl.SetGrave(battlePlayerBase.CemeteryList.Count);
            });
        }

        /// <summary>
        /// 背景演出
        /// </summary>
        protected class OpeningFieldPanVfx : ParallelVfxPlayer
        {
            /// <summary>
            /// The fade-open step and the background steps are registered side by side in this
            /// parallel player, so the fade is not queued behind the field opening.
            /// </summary>
            public OpeningFieldPanVfx(ClassBattleCardBase playerClass, ClassBattleCardBase enemyClass, BackGroundBase backGround)
            {
                OpeningVfx.OpenningLogStep = "OpeningFieldPanVfx1";
               
                //フェード
                Register(InstantVfx.Create(() =>
                {
                    OpeningVfx.OpenningLogStep = "OpeningFieldPanVfx2";
                    LocalLog.AccumulateLastTraceLog("OpenVfx CreatFadeOpen");
                    // Counterpart of the CreatFadeBlack call in the base constructor's preparation
                    // sequence.
                    UIManager.GetInstance().CreatFadeOpen();
                }));
               // Recovery skips the field opening and its wait and only starts the BGM. A normal
               // battle starts the field opening and registers a 3-second wait next to it.
               if (BattleManagerBase.GetIns().IsRecovery)
               {
                   Register(InstantVfx.Create(backGround.PlayBgm));
               }
               else
               {
                   Register(InstantVfx.Create(backGround.StartFieldOpening));
                   Register(WaitVfx.Create(3f));
               }

                // Skin IDs are formatted with at least two digits ("03" for 3, "12" for 12) to
                // build the ClassCharaBase asset paths that the two load waits below watch.
                var playerSkinId = GameMgr.GetIns().GetDataMgr().GetPlayerSkinId().ToString( "00" );
                var enemySkinId = GameMgr.GetIns().GetDataMgr().GetEnemySkinId().ToString( "00" );

                // One load wait per side, registered in the same parallel player as the fade and
                // the field opening.
                Register(new WaitLoadResourceVfx(Cute.Toolbox.ResourcesManager.GetAssetTypePath(playerSkinId, Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase, false)));
                Register(new WaitLoadResourceVfx(Cute.Toolbox.ResourcesManager.GetAssetTypePath(enemySkinId, Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase, false)));
            }
        }

        /// <summary>
        /// バトル開始勝利報酬演出
        /// </summary>
        protected class OpeningVersusVfx : ParallelVfxPlayer
        {
            public OpeningVersusVfx()
            {
                var battle = BattleManagerBase.GetIns();
                var dataMgr = GameMgr.GetIns().GetDataMgr();

                OpeningVfx.OpenningLogStep = "OpeningVersusVfx1";
                
                //バトル開始
                if ( Data.DoMatchingDetail.data != null &&
                     dataMgr.m_BattleType == DataMgr.BattleType.RankBattle && 
                     Data.DoMatchingDetail.data.isEnableWinnerReward )
                {
                    // The reward is prepared only when matching data exists, the battle is a rank
                    // battle and isEnableWinnerReward is set. The null check comes first, so the
                    // other conditions never read null data.
                    Data.DoMatchingDetail.data.ClearWinnerRewardInfo();
		            GameMgr gameMgr = GameMgr.GetIns();
		
		            // The RankWinnerReward object is created once and cached on GameMgr. Later
		            // calls reuse it and only refresh its grade and message.
		            if ( gameMgr._rankWinnerReward == null )
		            {
		                gameMgr._rankWinnerReward = UIManager.GetInstance().createRankWinnerReward();
		            }
		
		            gameMgr._rankWinnerReward.SetInfomation(
                        Data.DoMatchingDetail.data.winnerRewardGrade,
                        Data.DoMatchingDetail.data.winnerRewardMessage );

                
		            // Kept hidden here. The reward sequence below activates it after its first
		            // 1-second wait and hides it again at the end.
		            gameMgr._rankWinnerReward.gameObject.SetActive( false );
                }

                // Read from GameMgr whether or not the block above ran, so any reward object
                // already cached on GameMgr enables both the longer start vfx and the reward
                // animation.
                RankWinnerReward reward = GameMgr.GetIns()._rankWinnerReward;
                
                // The start vfx lasts 2 seconds normally and 1.6 + 1.6 = 3.2 seconds when a reward
                // is shown.
                float startVfxTime = 2f;
                if (reward != null)
                {
                    startVfxTime = 1.6f + 1.6f;
                }
                // Registered in the same parallel player as the reward sequence added below.
                Register(battle.BattleStartControl.CreateStartVfx(startVfxTime));
                
                //ランク戦勝利報酬演出(RankWinnerReward)
                if (reward != null)
                {
                    // RewardObjs must hold at least three sprites and one label, since they are
                    // read by fixed index.
                    var obj = reward.RewardObjs;
                    var bg = obj.sprites[0];
                    var window = obj.sprites[1];
                    var box = obj.sprites[2];
                    var label = obj.labels[0];

                    //水色キラキラのエフェクトを格納
                    GameObject effectGameObject = null;
                    
                    // effectGameObject is shared between closures: the WaitLoadEffectVfx callback
                    // assigns it and the PlayEffectVfx factory reads it. The load wait must
                    // therefore stay registered before the play step.
                    SequentialVfxPlayer vfx = SequentialVfxPlayer.Create();
                    // Step order: 1 s wait, slide-in, 0.3 s wait, sound, box pop, effects, 1.8 s
                    // hold, slide-out, 0.2 s wait, hide. The waits alone total 3.3 s, plus effect
                    // load time.
                    vfx.Register(WaitVfx.Create(1f));
                    vfx.Register(InstantVfx.Create(() => {
                        OpeningVfx.OpenningLogStep = "OpeningVersusVfx2";
                        
                        // Background, box and label are made transparent before the object is
                        // activated. Over 0.3 s the background tweens to 0.65 alpha and the label
                        // to 1; the box stays invisible until its own step.
                        bg.alpha = 0f;
                        box.alpha = 0f;
                        label.alpha = 0f;
                        
                        reward.gameObject.SetActive(true);
                        
                        TweenAlpha.Begin(bg.gameObject, 0.3f, 0.65f);
                        TweenAlpha.Begin(label.gameObject, 0.3f, 1f);
                        
                        // Over 0.3 s, matching the following wait, the label slides in from local
                        // x 100 to 20 and the window opens vertically from a 0.01 y-scale to 1.
                        label.transform.localPosition = new Vector3(100f, 0f, 0f);
                        window.transform.localScale = new Vector3(1f, 0.01f, 1f);
                        iTween.MoveTo(label.gameObject, iTween.Hash("x", 20f, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
                        iTween.ScaleTo(window.gameObject, iTween.Hash("y", 1f, "time", 0.3f, "easetype", iTween.EaseType.easeInOutExpo));
                    }));
                    vfx.Register(WaitVfx.Create(0.3f));
                    vfx.Register(InstantVfx.Create(() => {
                        OpeningVfx.OpenningLogStep = "OpeningVersusVfx3";
                        
                        reward.PlayOpeningSE();
                    }));
                    // Over 0.3 s the box fades in while shrinking from double size to normal. It
                    // is registered directly after the sound step, with no wait between them.
                    vfx.Register(InstantVfx.Create(() => {
                        OpeningVfx.OpenningLogStep = "OpeningVersusVfx4";
                        
                        TweenAlpha.Begin(box.gameObject, 0.3f, 1f);
                        box.transform.localScale = Vector3.one * 2f;
                        iTween.ScaleTo(box.gameObject, iTween.Hash("scale", Vector3.one * 1f, "time", 0.3f, "easetype", iTween.EaseType.easeOutExpo));
                    }));
                    vfx.Register(new LoadAndPlayEffectVfx("cmn_start_treasure_1", "", box.transform, 0f));
                    vfx.Register(new WaitLoadEffectVfx("cmn_start_treasure_2", (GameObject e) => { effectGameObject = e; }));
                    vfx.Register(new PlayEffectVfx(() => {
                        OpeningVfx.OpenningLogStep = "OpeningVersusVfx5";
                        
                        // Particle color follows the reward grade color and size grows 5% per
                        // grade; grade 4 scales by 1 + 4 × 0.05 = 1.2. The effect is placed 5/320
                        // units below the box position.
                        effectGameObject.GetComponent<Effect>().ChangeParticleColor(reward.GetGradeColor());
                        effectGameObject.transform.localScale = Vector3.one * (1f + reward.RewardGrade * 0.05f);
                        return effectGameObject;
                    }, box.transform.position + Vector3.down * 5f / 320f, false, false));
                    vfx.Register(WaitVfx.Create(1.8f));
                    // The closing mirrors the opening. Background and label fade over 0.2 s and
                    // the box over 0.1 s, while the window collapses back to a 0.01 y-scale and
                    // the label moves out to local x -100.
                    vfx.Register(InstantVfx.Create(() => {
                        OpeningVfx.OpenningLogStep = "OpeningVersusVfx6";
                        
                        TweenAlpha.Begin(bg.gameObject, 0.2f, 0f);
                        TweenAlpha.Begin(box.gameObject, 0.1f, 0f);
                        TweenAlpha.Begin(label.gameObject, 0.2f, 0f);
                        
                        iTween.ScaleTo(window.gameObject, iTween.Hash("y", 0.01f, "time", 0.2f, "easetype", iTween.EaseType.easeInOutExpo));
                        iTween.MoveTo(label.gameObject, iTween.Hash("x", -100f, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));
                    }));
                    vfx.Register(WaitVfx.Create(0.2f));
                    // Deactivated only after the 0.2 s wait, which matches the length of the exit
                    // tweens.
                    vfx.Register(InstantVfx.Create(() => {
                        OpeningVfx.OpenningLogStep = "OpeningVersusVfx7";
                        
                        reward.gameObject.SetActive(false);
                    }));
                    
                    
                    Register(vfx);
                }
            }
        }

        /// <summary>
        /// キャラカットイン演出
        /// </summary>
        protected class OpeningShowCharacterPanelVfx : SequentialVfxPlayer
        {
            public OpeningShowCharacterPanelVfx()
            {
                // Building the two appearance vfx below also overwrites OpenningLogStep with their
                // own names during construction.
                OpeningVfx.OpenningLogStep = "OpeningShowCharacterPanelVfx";
                var player = BattleManagerBase.GetIns().BattlePlayer;
                
                //リーダー演出と戦闘参加ボタンの表示
                ParallelVfxPlayer showLeaderWithBattleBtnVfx = ParallelVfxPlayer.Create(
                    new OpeningPlayerCharacterAppearanceVfx(),
                    new OpeningEnemyCharacterAppearanceVfx()
                );
                
                // The appearance sound and camera shake are added only in a normal battle.
                // Recovery and puzzle battles get only the appearance vfx, which take their
                // immediate branch in those cases.
                if (!BattleManagerBase.GetIns().IsRecovery && !BattleManagerBase.GetIns().IsPuzzleMgr)
                {
                    // The shake starts 0.5 s after the sound, and ShakeComplete follows 0.4 s
                    // after the shake. The whole leader group is then paired with
                    // OpeningShowBattleUIVfx in one parallel player.
                    showLeaderWithBattleBtnVfx.Register(SequentialVfxPlayer.Create(
                        InstantVfx.Create(() =>
                        {
                            GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_APPEAR_LEADER );
                        }),
                        WaitVfx.Create(0.5f),
                        player.Class.BattleCardView.m_BattleCamera.ShakeCamera(Vector3.one * 0.3f, 0.3f, 0f),
                        WaitVfx.Create(0.4f),
                        player.Class.BattleCardView.m_BattleCamera.ShakeComplete()
                    ));
                }

                //リーダー演出と戦闘参加ボタンの表示を起動
                Register(ParallelVfxPlayer.Create(
                    showLeaderWithBattleBtnVfx,
                    new OpeningShowBattleUIVfx()
                ));
            }
        }

        /// <summary>
        /// キャラカットイン演出（リカバリー用）
        /// </summary>
        protected class RecoveryOpeningShowCharacterPanelVfx : SequentialVfxPlayer
        {
            /// <summary>
            /// Same structure as OpeningShowCharacterPanelVfx, but the camera shake is added
            /// unconditionally, no appearance sound is played, and OpenningLogStep is not set here.
            /// </summary>
            public RecoveryOpeningShowCharacterPanelVfx()
            {
                var player = BattleManagerBase.GetIns().BattlePlayer;

                ParallelVfxPlayer showLeaderWithBattleBtnVfx = ParallelVfxPlayer.Create(
                    new OpeningPlayerCharacterAppearanceVfx(),
                    new OpeningEnemyCharacterAppearanceVfx()
                    );

                // リーダー演出と戦闘参加ボタンの表示
                showLeaderWithBattleBtnVfx.Register(SequentialVfxPlayer.Create(
                    WaitVfx.Create(0.5f),
                    player.Class.BattleCardView.m_BattleCamera.ShakeCamera(Vector3.one * 0.3f, 0.3f, 0f),
                    WaitVfx.Create(0.4f),
                    player.Class.BattleCardView.m_BattleCamera.ShakeComplete()
                ));
                // リーダー演出と戦闘参加ボタンの表示を起動
                Register(ParallelVfxPlayer.Create(
                    showLeaderWithBattleBtnVfx,
                    new OpeningVfx.OpeningShowBattleUIVfx()
                ));
            }
        }
        
        /// <summary>
        /// バトルの誓い
        /// </summary>
        protected class OpeningVoiceVfx : SequentialVfxPlayer
        {
            public OpeningVoiceVfx(ClassBattleCardBase player, ClassBattleCardBase enemy)
            {
                OpeningVfx.OpenningLogStep = "OpeningVoiceVfx";
                // During recovery the constructor returns before registering anything, leaving an
                // empty sequence.
                if (BattleManagerBase.GetIns().IsRecovery)
                {
                    return;
                }
                
                // The player always uses BATTLESTART_DIFF. The enemy switches to BATTLESTART_SAME
                // only when both sides have the same skin ID.
                ClassCharaPrm.EmotionType playerEmotionType = ClassCharaPrm.EmotionType.BATTLESTART_DIFF;
                ClassCharaPrm.EmotionType enemyEmotionType = ClassCharaPrm.EmotionType.BATTLESTART_DIFF;
                if (GameMgr.GetIns().GetDataMgr().GetEnemySkinId() == GameMgr.GetIns().GetDataMgr().GetPlayerSkinId())
                {
                    enemyEmotionType = ClassCharaPrm.EmotionType.BATTLESTART_SAME;
                }
                
                // Voice IDs are looked up by emotion type at construction time, so both emotion
                // entries must exist by then.
                var playerVoiceId = GameMgr.GetIns().GetDataMgr().GetPlayerEmotionData()[playerEmotionType].voice_id;
                var enemyVoiceId = GameMgr.GetIns().GetDataMgr().GetEnemyEmotionData()[enemyEmotionType].voice_id;
                
                var playerVoice = player.ClassBattleCardView.ClassCharacter;
                var enemyVoice = enemy.ClassBattleCardView.ClassCharacter;
                
                // The player voice loads and plays, then WaitVoiceEndVfx holds until it finishes
                // or 5 s pass, then the enemy voice loads and plays. The enemy voice comes last,
                // so nothing here waits for it.
                Register(SequentialVfxPlayer.Create(
                    //バトル開始ボイス(自分)
                    playerVoice.CreateLoadVoiceResource(playerVoiceId),
                    playerVoice.PlayVoice(playerVoiceId),
                    new WaitVoiceEndVfx(),
                    //バトル開始ボイス(相手)
                    enemyVoice.CreateLoadVoiceResource(enemyVoiceId),
                    enemyVoice.PlayVoice(enemyVoiceId)
                ));
            }
        }
        
        /// <summary>
        /// ボイスが再生完了するまで待つVfx
        /// </summary>
        public class WaitVoiceEndVfx : VfxBase
        {
            /// <summary>
            /// Upper bound in seconds for the wait, used when the voice never reports that it has
            /// finished.
            /// </summary>
            const float TIMEOUT = 5f;
            /// <summary>
            /// Set from Time.time in Play. IsEnd compares against it, so the value means something
            /// only after Play.
            /// </summary>
            float _startTime;

            public override void Play()
            {
                _startTime = Time.time;
                
                base.Play();
            }

            public override bool IsEnd 
            { 
                get 
                {
                    // The wait ends once more than TIMEOUT seconds have passed; started at 10.0,
                    // it ends once Time.time exceeds 15.0. Otherwise it ends as soon as the sound
                    // manager reports no voice playing.
                    if (_startTime + TIMEOUT < Time.time)
                    {
                        return true;
                    }
                    
                    return !GameMgr.GetIns().GetSoundMgr().IsVoicePlaying();
                } 
                // The setter is empty. The end state is always computed from time and voice state,
                // so assignments to IsEnd have no effect.
                protected set
                {}
            }
        }
        
         /// <summary>
        /// 味方と敵のバトルUIを時間をかけて表示するVfx
        /// </summary>
        class OpeningShowBattleUIVfx : SequentialVfxPlayer
        {
            public OpeningShowBattleUIVfx()
            {
                // Both players are captured at construction; their EP values are read only when
                // the step plays.
                var playerBase = BattleManagerBase.GetIns().BattlePlayer;
                var enemyBase = BattleManagerBase.GetIns().BattleEnemy;

                Register(
                    InstantVfx.Create(() =>
                    {
                        //切り替わって色がうまく変わらないときがあるので、ここで再度色設定
                        playerBase.StatusPanelControl.SetEp(playerBase.EvolveWaitTurnCount, (int) playerBase.CurrentEpCount);
                        enemyBase.StatusPanelControl.SetEp(enemyBase.EvolveWaitTurnCount, (int) enemyBase.CurrentEpCount);
                    })
                );
            }
        }

        /// <summary>
        /// プレイヤーのキャラクターの出現演出
        /// </summary>
        class OpeningPlayerCharacterAppearanceVfx : ParallelVfxPlayer
        {
            public OpeningPlayerCharacterAppearanceVfx()
            {
                var player = BattleManagerBase.GetIns().BattlePlayer;

                OpeningVfx.OpenningLogStep = "OpeningPlayerCharacterAppearanceVfx";
                
                //リカバリー演出なしクラス完全表示
                if (BattleManagerBase.GetIns().IsRecovery || BattleManagerBase.GetIns().IsPuzzleMgr)
                {
                    // Recovery and puzzle battles show the hand holder and leader card at once.
                    // The normal branch below animates its way to the same visible state.
                    Register(InstantVfx.Create(() =>
                    {
                        //手札と味方のカードを表示
                        BattleManagerBase.GetIns().CardHolder.SetActive(true);
                        player.Class.BattleCardView.GameObject.SetActive(true);
                    
                        // Uses a checked cast: if the view is not a PlayerClassBattleCardView, the
                        // animation setting is skipped.
                        var playerView = player.Class.BattleCardView as PlayerClassBattleCardView;
                        if (playerView != null)
                        {
                            // Leader animation follows the SHOW_LEADER_ANIMATION preference.
                            playerView.ClassCharacter.SetAnimationEnable(PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SHOW_LEADER_ANIMATION));
                        }
                    }));
                // 通常時はクラスの演出
                } else {
                    // Steps: the appearance effect flies to the leader, the hand cards scatter
                    // into place, 0.5 s wait, the leader card lifts and tilts, 0.2 s wait, the
                    // card drops back into place.
                    Register(SequentialVfxPlayer.Create(
                        //味方
                        InstantVfx.Create(() =>
                        {
                            OpeningVfx.OpenningLogStep = "OpeningPlayerCharacterAppearanceVfx2";
                            // The appearance effect starts at (-1, -0.5, 0), which mirrors the
                            // enemy's start point, and travels to the player's leader card.
                            var eff = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_CLASS_APPEAR_1, new Vector3(-1f, -0.5f, 0f));
                            var effGo = eff.GetGameObjIns();
                    
                            // The Bezier control point lies one unit from the start at a random
                            // angle in degrees converted to radians. An angle of 90 gives cos 0
                            // and sin 1, so the path bends upward first. The curve has 10 points
                            // travelled in 0.4 s.
                            float angle = Random.value * 360f;
                            Vector3 c = effGo.transform.position + new Vector3(Mathf.Cos(angle / 180f * Mathf.PI), Mathf.Sin(angle / 180f * Mathf.PI), 0f);
                    
                            Vector3[] paths = MotionUtils.GetBezierQuad(effGo.transform.position, c, player.Class.BattleCardView.GameObject.transform.position, 10);
                            iTween.MoveTo(effGo, iTween.Hash("path", paths, "time", 0.4f, "easetype", iTween.EaseType.easeInQuad));
                        }),
                        InstantVfx.Create(() =>
                        {
                            OpeningVfx.OpenningLogStep = "OpeningPlayerCharacterAppearanceVfx3";
                            //手札を表示&エフェクト
                            var cardHolder = BattleManagerBase.GetIns().CardHolder;
                            cardHolder.SetActive(true);
                            // Each hand card moves to its place from a random local offset of
                            // -50..50 in x and y and -200 in z. The delay is (childCount - i) ×
                            // 0.01, so with 5 cards child 0 starts after 0.05 s and child 4 after
                            // 0.01 s.
                            for (int i = 0; i < cardHolder.transform.childCount; i++)
                            {
                                iTween.MoveFrom(cardHolder.transform.GetChild(i).gameObject, iTween.Hash("x", Random.value * 100f - 50f, "y", Random.value * 100f - 50f, "z", -200f, "time", 0.3f, "delay", (cardHolder.transform.childCount - i) * 0.01f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
                            }
                        }),
                        WaitVfx.Create(0.5f),
                        InstantVfx.Create(() =>
                        {
                            // Unlike the immediate branch, this casts directly, so the player view
                            // must be a PlayerClassBattleCardView here.
                            OpeningVfx.OpenningLogStep = "OpeningPlayerCharacterAppearanceVfx4";
                            //味方カードを表示＆回転
                            player.Class.BattleCardView.GameObject.SetActive(true);

                            // The tilt is random in -20..20 degrees on x and y. The card moves to
                            // z -0.2 and rotates to that tilt in 0.2 s, matching the following
                            // wait.
                            Vector3 r = new Vector3(Random.value * 40f - 20f, Random.value * 40f - 20f, 0f);
                        
                            (player.Class.BattleCardView as PlayerClassBattleCardView).ClassCharacter.SetAnimationEnable( PlayerPrefsWrapper.GetBool( PlayerPrefsWrapper.SHOW_LEADER_ANIMATION ) );
                            iTween.MoveTo(player.Class.BattleCardView.GameObject, iTween.Hash("z", -0.2f, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad));
                            iTween.RotateTo(player.Class.BattleCardView.GameObject, iTween.Hash("rotation", r, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad));
                        }),
                        WaitVfx.Create(0.2f),
                        InstantVfx.Create(() =>
                        {
                            OpeningVfx.OpenningLogStep = "OpeningPlayerCharacterAppearanceVfx5";
                            //味方カードを回転（手札位置に移動）
                            Vector3 r = new Vector3(Random.value * 40f - 20f, Random.value * 40f - 20f, 0f);

                            // The card returns to its local origin with a bounce over 0.5 s.
                            // Meanwhile it rotates to a new random tilt in 0.2 s, then after a 0.2
                            // s delay back to zero rotation with an elastic ease.
                            iTween.MoveTo(player.Class.BattleCardView.GameObject, iTween.Hash("position", Vector3.zero, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutBounce));
                            iTween.RotateTo(player.Class.BattleCardView.GameObject, iTween.Hash("rotation", r, "time", 0.2f, "easetype", iTween.EaseType.easeInQuad));
                            iTween.RotateTo(player.Class.BattleCardView.GameObject, iTween.Hash("rotation", Vector3.zero, "time", 0.5f, "delay", 0.2f, "easetype", iTween.EaseType.easeOutElastic));
                        })
                    ));
                }
            }
        }

        /// <summary>
        /// 敵のキャラクターの出現演出
        /// </summary>
        class OpeningEnemyCharacterAppearanceVfx : ParallelVfxPlayer
        {
            /// <summary>
            /// Same steps as the player appearance, applied to ECardHolder and the enemy leader
            /// card. Both branches cast directly, so the enemy view must be an
            /// EnemyClassBattleCardView.
            /// </summary>
            public OpeningEnemyCharacterAppearanceVfx()
            {
                var enemy = BattleManagerBase.GetIns().BattleEnemy;
                OpeningVfx.OpenningLogStep = "OpeningEnemyCharacterAppearanceVfx1";
                
                //相手クラスの演出
                //リカバリー演出なしクラス完全表示
                if (BattleManagerBase.GetIns().IsRecovery || BattleManagerBase.GetIns().IsPuzzleMgr)
                {
                    Register(InstantVfx.Create(() =>
                    {
                        OpeningVfx.OpenningLogStep = "OpeningEnemyCharacterAppearanceVfx2";
                        //手札と相手のカードを表示
                        BattleManagerBase.GetIns().ECardHolder.SetActive(true);
                        enemy.Class.BattleCardView.GameObject.SetActive(true);
                        
                        (enemy.Class.BattleCardView as EnemyClassBattleCardView).ClassCharacter.SetAnimationEnable(PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SHOW_LEADER_ANIMATION));   
                    }));
                // 通常時はクラスの演出
                } else {
                    Register(SequentialVfxPlayer.Create(
                        //相手
                        InstantVfx.Create(() =>
                        {
                            OpeningVfx.OpenningLogStep = "OpeningEnemyCharacterAppearanceVfx3";
                            // The enemy effect starts at (1, 0.5, 0), the mirror of the player's
                            // start point.
                            var eff = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_CLASS_APPEAR_1, new Vector3(1f, 0.5f, 0f));
                            var effGo = eff.GetGameObjIns();
                    
                            float angle = Random.value * 360f;
                            Vector3 c = effGo.transform.position + new Vector3(Mathf.Cos(angle / 180f * Mathf.PI), Mathf.Sin(angle / 180f * Mathf.PI), 0f);
                    
                            Vector3[] paths = MotionUtils.GetBezierQuad(effGo.transform.position, c, enemy.Class.BattleCardView.GameObject.transform.position, 10);
                            iTween.MoveTo(effGo, iTween.Hash("path", paths, "time", 0.4f, "easetype", iTween.EaseType.easeInQuad));
                        }),
                        InstantVfx.Create(() =>
                        {
                            OpeningVfx.OpenningLogStep = "OpeningEnemyCharacterAppearanceVfx4";
                            //手札を表示&エフェクト
                            var cardHolder = BattleManagerBase.GetIns().ECardHolder;
                            cardHolder.SetActive(true);
                            for (int i = 0; i < cardHolder.transform.childCount; i++)
                            {
                                // Same hand scatter as the player side: random local offset, with
                                // the last child starting first.
                                iTween.MoveFrom(cardHolder.transform.GetChild(i).gameObject, iTween.Hash("x", Random.value * 100f - 50f, "y", Random.value * 100f - 50f, "z", -200f, "time", 0.3f, "delay", (cardHolder.transform.childCount - i) * 0.01f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
                            }
                        }),
                        WaitVfx.Create(0.5f),
                        InstantVfx.Create(() =>
                        {
                            OpeningVfx.OpenningLogStep = "OpeningEnemyCharacterAppearanceVfx5";
                            //相手カードを表示＆回転
                            enemy.Class.BattleCardView.GameObject.SetActive(true);

                            Vector3 r = new Vector3(Random.value * 40f - 20f, Random.value * 40f - 20f, 0f);

                            (enemy.Class.BattleCardView as EnemyClassBattleCardView).ClassCharacter.SetAnimationEnable( PlayerPrefsWrapper.GetBool( PlayerPrefsWrapper.SHOW_LEADER_ANIMATION ) );
                            // Same lift to z -0.2 and random ±20 degree tilt as the player card.
                            iTween.MoveTo(enemy.Class.BattleCardView.GameObject, iTween.Hash("z", -0.2f, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad));
                            iTween.RotateTo(enemy.Class.BattleCardView.GameObject, iTween.Hash("rotation", r, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad));
                        }),
                        WaitVfx.Create(0.2f),
                        InstantVfx.Create(() =>
                        {
                            OpeningVfx.OpenningLogStep = "OpeningEnemyCharacterAppearanceVfx6";
                            //相手カードを回転（手札位置に移動）
                            Vector3 r = new Vector3(Random.value * 40f - 20f, Random.value * 40f - 20f, 0f);

                            // Same bounce back to the local origin and elastic return to zero
                            // rotation as the player card.
                            iTween.MoveTo(enemy.Class.BattleCardView.GameObject, iTween.Hash("position", Vector3.zero, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutBounce));
                            iTween.RotateTo(enemy.Class.BattleCardView.GameObject, iTween.Hash("rotation", r, "time", 0.2f, "easetype", iTween.EaseType.easeInQuad));
                            iTween.RotateTo(enemy.Class.BattleCardView.GameObject, iTween.Hash("rotation", Vector3.zero, "time", 0.5f, "delay", 0.2f, "easetype", iTween.EaseType.easeOutElastic));
                        })
                    ));
                }
            }
        }
        
        /// <summary>
        /// Mulliganフェイズに移行するVfx
        /// </summary>
        protected class OpeningMulliganVfx : SequentialVfxPlayer 
        {
            public OpeningMulliganVfx()
            {

                var battle = BattleManagerBase.GetIns();
            
                // ChangePhase is called while this vfx is constructed, not when it plays. Only the
                // vfx it returns is deferred.
                var vfx = battle.ChangePhase(battle.PhaseCreator.CreateMulliganPhase());
            
                Register(vfx);
            }
        }
        
        /// <summary>
        /// 即時でタイマーを切り替えるバトルを開始するVfx
        /// </summary>
        protected class OpeningStartBattleImmediatelyVfx : SequentialVfxPlayer 
        {
            public OpeningStartBattleImmediatelyVfx()
            {
                Register(
                    InstantVfx.Create(() =>
                    {
                        var battle = BattleManagerBase.GetIns();
                        // StartBattle runs when this step plays. Its vfx goes to the battle
                        // VfxMgr's sequential queue, not into this player.
                        var vfx = battle.StartBattle();
                        battle.VfxMgr.RegisterSequentialVfx(vfx);
                    })
                );
            }
        }
        
        /// <summary>
        /// バトルエンド演出で表示するEPパネルを即時で表示するVfx
        /// </summary>
        protected class OpeningShowEPPanels : SequentialVfxPlayer
        {
            public OpeningShowEPPanels()
            {
                Register(
                    // EPパネルを即時で表示
                    InstantVfx.Create(() =>
                    {
                        var battle = BattleManagerBase.GetIns();
                        var player = battle.BattlePlayer;
                        var enemy = battle.BattleEnemy;

                        // Both panels get the same "EP at most 2" flag as in
                        // ShowBattleUIImmediatelyVfx, but fixDirection is always false and there
                        // are no deck, graveyard or status updates.
                        player.StatusPanelControl.ShowPpEp((int) player.EpTotal <= 2, false);
                        enemy.StatusPanelControl.ShowPpEp((int) enemy.EpTotal <= 2, false);
                    })
                );
            }
        }

        /// <summary>
        /// 即時でクラスパネルを表示する演出
        /// </summary>
        protected class OpeningShowClassPanelsImmediately : SequentialVfxPlayer
        {
            public OpeningShowClassPanelsImmediately()
            {
                Register(InstantVfx.Create(() =>
                {
                    var battle = BattleManagerBase.GetIns();
                    var player = battle.BattlePlayer;
                    var enemy = battle.BattleEnemy;

                    // Only activates both leader card views; position, rotation and the leader
                    // animation setting are left unchanged.
                    player.Class.BattleCardView.GameObject.SetActive(true);
                    enemy.Class.BattleCardView.GameObject.SetActive(true);
                }));
            }
        }
    }

    /// <summary>
    /// 通常時のバトル開始演出を行うクラス
    /// </summary>
    public class DefaultOpeningVfx : OpeningVfx
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="backGround"></param>
        public DefaultOpeningVfx(BackGroundBase backGround) : base(backGround)
        {
        }

        /// <summary>
        /// バトル開始演出を登録する関数。
        /// </summary>
        /// <param name="playerClass"></param>
        /// <param name="enemyClass"></param>
        public override void RegisterOpeningVfx(ClassBattleCardBase playerClass, ClassBattleCardBase enemyClass)
        {
            // Standard order: field pan and BGM first. Then, in one parallel group, the versus and
            // reward vfx followed by the character panel, alongside a VOICE_WAIT_TIME (4.7 s) wait
            // followed by the battle-start voices. Hand positions are reset last. All the nested
            // constructors run here, inside the base constructor.
            OpeningVfx.OpenningLogStep = "DefaultOpeningVfx";
            // 背景画面演出,BGM変化
            Register(new OpeningFieldPanVfx(playerClass, enemyClass, _backGround));

            // VS画面演出,キャラ演出,戦いの誓い
            Register(ParallelVfxPlayer.Create(
                // 勝利時の報酬演出、キャラ演出
                SequentialVfxPlayer.Create(
                    new OpeningVersusVfx(),
                    new OpeningShowCharacterPanelVfx()
                ),
                // 演出開始から指定時間後に「戦いの誓い」
                SequentialVfxPlayer.Create(
                    WaitVfx.Create(VOICE_WAIT_TIME),
                    new OpeningVoiceVfx(playerClass, enemyClass)
                ) 
            ));
            
            // デッキの表示
            Register(
                InstantVfx.Create(() =>
                    {
                        // Hand positions for both sides are set in a step registered after the
                        // parallel group, once the appearance steps have activated and animated
                        // the holders.
                        playerClass.SelfBattlePlayer.HandControl.SetHandPosition();
                        enemyClass.SelfBattlePlayer.HandControl.SetHandPosition();
                        OpeningVfx.OpenningLogStep = "DefaultOpeningVfx2";

                    })
            );
        }
    }
}
