/*
 * Drives the prologue screen: loads the selected story class's character art and sound sheet,
 * types out an intro text, then animates the class character and info panel before switching to
 * the next view scene. onFirstStart records the layout positions, hides and offsets the parts, and
 * starts an asset load whose callback attaches the typewriter and tap handlers and reveals the
 * text after two seconds. StateNum drives the taps: in 0 a tap finishes the typing, in 1 (set when
 * typing ends) it starts the stored RunPrologue coroutine, and in 2 it stops that run and leaves
 * at once. With the class character turned off, the animation is skipped and the tap also reports
 * a tutorial action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.Tutorial;

namespace Wizard
{
    public class Prologue : UIBase
    {
        [SerializeField]
        private SpriteRenderer Bg;  // スプライト用の背景画像

        [SerializeField]
        private UIButton BgArea;    // 背景全体クリックエリア   

        [SerializeField]
        private ParticleSystem BgEffect;    // 背景のエフェクト

        [SerializeField]
        private UILabel m_PrologueLabel;    // キャラ名を表示する場所

        [SerializeField]
        private TypewriterEffect m_PrologueTypeWriter;      // クラスキャラの名前表示       

        [SerializeField]
        private ClassInfoParts _classInfo;  // クラスキャラの情報

        [SerializeField]
        private UIPanel ClassInfo;  // 各クラスの情報

        [SerializeField]
        private UITexture ClassChar; // 基本クラスのキャラ画像

        [SerializeField]
        private UISprite TapIcon;   // タップを促すアイコン表示

        /// <summary>
        /// 0 while text is typing, 1 once typing is done and a tap is awaited, 2 while RunPrologue
        /// is running; both exit paths set it back to 0.
        /// </summary>
        private int StateNum;       // UIの状態を管理する変数

        /// <summary>
        /// Keyed by "ClassChar" and "ClassInfo"; every tween target in RunPrologue is an offset
        /// from these layout positions.
        /// </summary>
        private IDictionary<string, Vector3> defPosList = new Dictionary<string, Vector3>();

        // チュートリアルの場合はクラスキャラを使用しない
        private bool _isUseClassChar = true;

        // 次に遷移する画面を再生
        private UIManager.ViewScene _nextScene = UIManager.ViewScene.Scenario;       

        //　セシートの名前
        private static readonly string CUESHEETNAME_PROLOGUE = "se_st_prologue";

        /// <summary>
        /// Filled in onFirstStart and reused for the group load, for PlayVoice, and for
        /// RemoveAssetGroup on close.
        /// </summary>
        List<string> AssetPathList = new List<string>();

        /// <summary>
        /// Holding one enumerator lets state 2 stop the exact run that state 1 started.
        /// </summary>
        private IEnumerator _prologueCoroutine;

        //　初回データ読み込み
        public override void onFirstStart()
        {
            // Only created here; it does not run until a tap in state 1 starts it.
            _prologueCoroutine = RunPrologue();

            /// 位置情報の初期位置を保持
            defPosList["ClassChar"] = ClassChar.transform.localPosition;
            defPosList["ClassInfo"] = ClassInfo.transform.localPosition;

            // The character starts 1500 units right of its layout position and the info panel 250
            // left, keeping both off to the sides until RunPrologue slides them in.
            ClassChar.transform.localPosition = defPosList["ClassChar"] + Vector3.right * 1500;
            ClassInfo.transform.localPosition = defPosList["ClassInfo"] + Vector3.left * 250;

            ClassInfo.alpha = 0;
            // The background starts at half brightness and RunPrologue tweens it to white.
            Bg.color = new Color(0.5f, 0.5f, 0.5f);

            m_PrologueTypeWriter.gameObject.SetActive(false);

            TapIcon.alpha = 0;
            TapIcon.gameObject.SetActive(false);
            
            // SetUseClassChar must be called before this runs to change what is loaded; with it
            // false no character asset or prologue sound sheet is requested.
            if(_isUseClassChar){
                // The class id is formatted with two digits, so class 3 gives "03"; the callback
                // asks for the path of the same asset with true instead of false.
                AssetPathList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(AreaSelectUI.SelectStoryClassId.ToString("00"),Cute.ResourcesManager. AssetLoadPathType.ClassCharaBase,false));
                GameMgr.GetIns().GetSoundMgr().LoadSe(CUESHEETNAME_PROLOGUE, null);
            }

            
            // The tap handler is only attached in this completion callback, so taps before loading
            // finishes reach no handler set here.
            StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(AssetPathList,
            delegate () 
            {
                if(_isUseClassChar){
                    ClassChar.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(AreaSelectUI.SelectStoryClassId.ToString("00"),Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase,true)) as Texture;                   
                    _classInfo.InitByCharaId(AreaSelectUI.SelectStoryClassId);
                }
                m_PrologueLabel.text = Data.SystemText.Get("Story_0021");
                
                // EventDelegate.Set replaces the list's contents, so each handler is attached
                // once.
                EventDelegate.Set(m_PrologueTypeWriter.onFinished , OnFinishPrologue);
                EventDelegate.Set(BgArea.onClick , OnClickBgArea);
                //　UIを使える状態にして
                UIManager.GetInstance().OnReadyViewScene(true);

                StartCoroutine(StartPrologue());
            }));
            //起動中ずっとやってていい気がするよ
            StartCoroutine(WaitEffectSetup());

            base.onFirstStart();

            // On iPhone X layouts the background sprite is scaled uniformly to 150.
            if (UIManager.IsIphoneX)
            {
                Bg.transform.localScale = Vector3.one * 150f;
            }
        }

        // 終わるときはセシートを開放して
        protected override void onClose()
        {
            // Releases what onFirstStart requested; the sound sheet is unloaded here even when the
            // class character was off and it was never loaded.
            GameMgr.GetIns().GetSoundMgr().UnloadSe(CUESHEETNAME_PROLOGUE);
            Cute.Toolbox.ResourcesManager.RemoveAssetGroup(AssetPathList);
        }

        // プロローグの文字開始
        private IEnumerator StartPrologue()
        {
            // Activating the typewriter object two seconds after loading starts the text reveal.
            yield return new WaitForSeconds(2);
            this.m_PrologueTypeWriter.gameObject.SetActive(true);
        }

        // プロローグが終わったとき(タイプライターの文字が全部出来たとき)
        private void OnFinishPrologue()
        {
            // From here the next tap starts the character animation instead of finishing the text.
            this.StateNum = 1;
            TapIcon.gameObject.SetActive(true);
        }


        //　プロローグ演出
        private IEnumerator RunPrologue()
        {
            //　フェードアウトして
            TweenAlpha.Begin(this.m_PrologueLabel.gameObject, 1f, 0);

            // The wait matches the one second label fade, so the character appears only after the
            // text is gone.
            yield return new WaitForSeconds(1f);

            if(_isUseClassChar){
                // Traced for the character: it slides from 1500 right to 50 right in 0.3 s, drifts
                // back to its layout position over 3 s, then exits to 1000 left in 0.5 s; the info
                // panel goes from 250 left to 50 left, back to its layout position, then to 600
                // right.
                TweenColor.Begin(Bg.gameObject, 0.5f, Color.white);

                //　クラス情報のパネルをフェードインで表示
                TweenAlpha.Begin(ClassInfo.gameObject, 0.5f, 1);

                //　動かしてきて
                iTween.MoveTo(ClassChar.gameObject, iTween.Hash(
                    "position", defPosList["ClassChar"] + Vector3.right * 50,
                    "time", 0.3f,
                    "islocal", true,
                    "easetype", iTween.EaseType.easeOutQuad));

                //　動かしてきて
                iTween.MoveTo(ClassInfo.gameObject, iTween.Hash(
                    "position", defPosList["ClassInfo"] + Vector3.left * 50,
                    "time", 0.3f,
                    "islocal", true,
                    "easetype", iTween.EaseType.easeOutQuad));

                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_PROLOGUE_CHAR_APPEAR);

                //　動かしてすこし静止して
                yield return new WaitForSeconds(0.3f);

                //プロローグボイス
                GameMgr.GetIns().GetSoundMgr().PlayVoice(ClassCharaPrm.EmotionType.SELECT, AreaSelectUI.SelectStoryClassId,AssetPathList);

                //　エフェクトだして
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_PROLOGUE_NAME_1, ClassInfo.transform.position);
                
                //　またうごかして
                iTween.MoveTo(ClassChar.gameObject, iTween.Hash(
                    "position", defPosList["ClassChar"],
                    "time", 3f,
                    "islocal", true,
                    "easetype", iTween.EaseType.linear));

                iTween.MoveTo(ClassInfo.gameObject, iTween.Hash(
                    "position", defPosList["ClassInfo"],
                    "time", 3f,
                    "islocal", true,
                    "easetype", iTween.EaseType.linear));

                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_PROLOGUE_CHAR_APPEAR_EFFECT);

                // Waits out the 3 second drift so the exit starts only once both parts are at
                // their layout positions.
                yield return new WaitForSeconds(3f);

                //　またまた動かしてだめ押し
                iTween.MoveTo(ClassChar.gameObject, iTween.Hash(
                    "position", defPosList["ClassChar"] + Vector3.left * 1000,
                    "time", 0.5f,
                    "islocal", true,
                    "easetype", iTween.EaseType.easeInExpo));

                iTween.MoveTo(ClassInfo.gameObject, iTween.Hash(
                    "position", defPosList["ClassInfo"] + Vector3.right * 600,
                    "time", 0.5f,
                    "islocal", true,
                    "easetype", iTween.EaseType.easeInExpo));
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_PROLOGUE_CHAR_LEAVE);
            }                
            
            // Called right after the 0.5 s exit tweens begin, without waiting for them; with the
            // class character on, this point is reached about 4.3 s after the tap that started the
            // run.
            this.GoToNextScene();
            this.StateNum = 0;
        }
        
        // クリック
        private void OnClickBgArea()
        {
            switch (this.StateNum)
            {
                //　初回クリック
                case 0:
                    // A tap during typing shows the whole text; OnFinishPrologue then moves to
                    // state 1 once the typewriter reports it has finished.
                    this.m_PrologueTypeWriter.Finish();
                    break;
                case 1:
                    //　SE
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_FEED_TEXT);
                    TapIcon.alpha = 0;
                    TapIcon.gameObject.SetActive(false);
                    // Only when the class character is off is a tutorial action reported to the
                    // server, before the prologue coroutine starts.
                    if(!_isUseClassChar)
                    {
						TutorialBattleMgrBase.ReportSuccessfulActionToServer(0, 2);
					}

                    //　変数に入れたコルーチンを再生して画面遷移に進む
                    this.StartCoroutine(_prologueCoroutine);
                    // RunPrologue always waits one second first, so even with the class character
                    // off a tap in state 2 can still skip ahead.
                    this.StateNum = 2;
                    break;
                case 2:
                    // 演出待ち中なので、早送りなどは所々で制御する場合を考えて作成
                    this.StopCoroutine(_prologueCoroutine);
                    this.GoToNextScene();
                    this.StateNum = 0;
                    break;
                default:
                    break;
            }
        }
        
		private void GoToNextScene()
		{

			UIManager.ChangeViewSceneParam changeViewSceneParam = new UIManager.ChangeViewSceneParam();
			// The current view is destroyed on the switch; a next scene other than Scenario or
			// AreaSelect leads to no scene change at all.
			changeViewSceneParam.IsDestroy_CurrentView = true;

			if (_nextScene == UIManager.ViewScene.Scenario)
			{
				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Scenario, changeViewSceneParam);
			}
			else if (_nextScene == UIManager.ViewScene.AreaSelect)
            {
            	// Tutorial mode and section id 0 are set before ChangeViewScene is called for
            	// AreaSelect.
            	AreaSelectUI.AREASELECT_MODE = AreaSelectUI.AreaSelectMode.Tutorial;
            	AreaSelectUI._selectSectionId = 0;
				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.AreaSelect, changeViewSceneParam);
			}
  		}

        // BGエフェクトのセットアップが完了するまで待機
        private IEnumerator WaitEffectSetup()
        {
            var effectSetup = BgEffect.GetComponent<EffectSetUp>();

            // Polls once per frame; if setup never finishes, the background effect stays inactive.
            while (!effectSetup.isFinished)
            {
                yield return null;
            }
            BgEffect.gameObject.SetActive(true);
        }

        // Prologueを挟み込んだときにクラスキャラを表示するかしないか(現在はチュートリアル用として使用)
        public void SetUseClassChar(bool isUse)
        {
            // onFirstStart reads this for loading, while taps and RunPrologue read it when they
            // run, so a late change affects only those.
            _isUseClassChar = isUse;
        }

        public bool GetUseClassChar()
        {
            return _isUseClassChar;
        }

        // Prologueを挟み込んだときの、遷移先UIを指定
        public void SetNextScene(UIManager.ViewScene nextScene)
        {
            // GoToNextScene acts only on Scenario and AreaSelect.
            _nextScene = nextScene;
        }

        public UIManager.ViewScene GetNextScene()
        {
            return _nextScene;
        }

    }
}
