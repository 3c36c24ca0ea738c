/*
 * Plays the startup logo splash and then moves to the title scene. Only the first splash in the
 * process plays the logo fades, and a tap on the background can cut it short. Later entries go
 * straight to waiting for setup. In every case the view waits until the game setup reports itself
 * initialized, then destroys itself and changes scene.
 */
using Cute;
using System.Collections;
using UnityEngine;
using Wizard;

public class SplashUI : UIBase
{
    [SerializeField]
    private UITexture DortedorLogo;

    [SerializeField]
    private UITexture ZenvalorLogo;
    [SerializeField]
    private  UISprite BG;
    [SerializeField] private GameObject HappyLabel;
    [SerializeField] private GameObject HappyLabel2;
    private Coroutine _fadeInOutCoroutine;
    private static bool isFirstSplash = true;

    private float waitTime = 30;
    private float curTime;

    public override void onFirstStart()
    {
        base.onFirstStart();
        if (Wizard.SystemDefine.isOverSea())
        {
            HappyLabel.SetActive(false);
            HappyLabel2.SetActive(false);
        }
        else
        {
            HappyLabel.SetActive(true);
            HappyLabel2.SetActive(true);
        }
        // HappyLabel2 ends hidden in every region; only HappyLabel depends on the overseas check.
        HappyLabel2.SetActive(false);
        if (isFirstSplash)
        {
            // Zero-length tweens set both logos transparent and the background black at once, as
            // the starting frame.
            TweenAlpha.Begin(DortedorLogo.gameObject, 0f, 0f);
            TweenAlpha.Begin(ZenvalorLogo.gameObject, 0f, 0f);
            TweenColor.Begin(BG.gameObject, 0f, Color.black);
            _fadeInOutCoroutine = StartCoroutine(RunSplash());
            UIEventListener.Get(BG.gameObject).onClick += SkipEvent;
            isFirstSplash = false;
        }
        else
        {
            DortedorLogo.alpha = 0f;
            ZenvalorLogo.alpha = 0f;
            StartCoroutine(TurnToTitle());
        }
    }

    private void SkipEvent(GameObject g)
    {
        UIEventListener.Get(BG.gameObject).onClick -= SkipEvent;
        StopCoroutine(_fadeInOutCoroutine);
        StartCoroutine(EndSplash());
    }
    private void StateGotoTitle()
    {
        ToolboxGame.UIManager.DestroyView(UIManager.ViewScene.Splash);
        ToolboxGame.UIManager.OffView(UIManager.ViewScene.Splash);
        Toolbox.SceneManager.ChangeScene(SceneType.Title, "");
    }

    private IEnumerator RunSplash()
    {
        // For that channel, waits for the SDK to leave its None status, giving up once 30 seconds
        // have passed since this loop first stamped curTime.
        if ( UnisdkMgr.GetInstance().App_channel.Contains("bilibili_sdk"))
        {
            while (UnisdkMgr.GetInstance().gameStatus == UnisdkMgr.GameStatus.None)
            {
                var time = Time.time;
                if (time - curTime > waitTime)
                {
                    break;
                }
                if (curTime == 0)
                {
                    curTime = time;
                }
                yield return null;
            }
        }
        TweenAlpha.Begin(ZenvalorLogo.gameObject, 0.5f, 1f);
        yield return new WaitForSeconds(2.5f);
        TweenAlpha.Begin(ZenvalorLogo.gameObject, 0.5f, 0f);
        yield return new WaitForSeconds(0.5f);
        TweenAlpha.Begin(DortedorLogo.gameObject, 0.5f, 1f);
        yield return new WaitForSeconds(2.5f);
        // Unsubscribed before ending, so a late tap cannot stop this coroutine and start EndSplash
        // a second time.
        UIEventListener.Get(BG.gameObject).onClick -= SkipEvent;
        StartCoroutine(EndSplash());
    }

    private IEnumerator EndSplash()
    {
        TweenAlpha.Begin(DortedorLogo.gameObject, 0.5f, 0f);
        yield return new WaitForSeconds(0.5f);

        StartCoroutine(TurnToTitle());
    }

    private IEnumerator TurnToTitle()
    {
        // Waits until the setup object exists and reports itself initialized, then waits one more
        // frame before leaving.
        while (ToolboxGame.SetUp == null || ToolboxGame.SetUp != null && !ToolboxGame.SetUp.Initialized)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return null;
        StateGotoTitle();
    }
}
