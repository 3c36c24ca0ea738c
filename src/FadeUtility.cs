/*
 * Fades NGUI objects in and out by driving a UITweenAlpha component that is added to the target on
 * demand. Every public entry point first ends any running UITweenAlpha on the object through
 * FadeFinish, so a new fade restarts instead of stacking on an old one. FadeInObject and
 * FadeOutObject share one setup: they install a clamped linear curve if none is set, load the from
 * and to alpha, the 0.3 second duration and zero delay, hook the finish callback, and then force a
 * forward play. FadeOut also zeroes a UIButtonColor's transition duration and disables a
 * TweenColor during the fade, and it restores the button duration when the fade completes.
 */
using UnityEngine;
using Cute;
using Wizard;

public class FadeUtility
{
    private const float FADE_FROM_ALPHA = 1.0f;
    private const float FADE_TO_ALPHA = 0.0f;
    private const float FADE_DURATION = 0.3f;
    private const float FADE_DELAY = 0.0f;
    /// <summary>
    /// This is a single shared AnimationCurve instance, so assigning it to a tween shares it, and
    /// the wrap modes set later apply to every tween that uses it.
    /// </summary>
    private static readonly AnimationCurve FADE_ALPHA_ANIM_CURVE = AnimationCurve.Linear(0, 0, 1, 1);

    /// <summary>
    /// 指定したオブジェクトに対して出現演出を行う
    /// </summary>
    public static void FadeInGameObject(GameObject obj, System.Action onFinish = null)
    {
        //フェード中のものをFinshさせる
        FadeFinish(obj);
        // AddMissingComponent reuses an existing UITweenAlpha, so repeated fades on one object
        // drive the same tween.
        FadeInObject(NGUITools.AddMissingComponent<UITweenAlpha>(obj), () =>
        {
            // Passes the optional onFinish through EventExtension.Call when the tween's finish
            // callback fires.
            EventExtension.Call(onFinish);
        }
        );
    }

    /// <summary>
    /// 指定したオブジェクトに対して消滅演出を行う
    /// </summary>
    public static void FadeOutGameObject(GameObject obj, System.Action onFinish = null)
    {
        //フェード中のものをFinshさせる
        FadeFinish(obj);
        FadeOut(obj, () =>
        {
            EventExtension.Call(onFinish);
        }
        );
    }

    /// <summary>
    /// FadeOutさせて非アクティブにする
    /// </summary>
    /// <param name="obj"></param>
    public static void FadeOutObjectAndNonActive(GameObject obj)
    {
        //フェード中のものをFinshさせる
        FadeFinish(obj);

        FadeOut(obj, () =>
        {
            // The object is deactivated only after the fade-out finishes, not at the start.
            obj.SetActive(false);
        }
        );
    }

    private static void FadeOut(GameObject obj, System.Action onFinish)
    {
        UIButtonColor button = obj.GetComponent<UIButtonColor>();
        //ボタンがあるならボタンの効果を解除してから
        float originalDuration = 0.0f;
        if (button != null)
        {
            // The duration is saved so the finish callback can put it back.
            originalDuration = button.duration;
            // With a zero duration, the button's own colour changes apply at once while the alpha
            // fades.
            button.duration = 0.0f;
        }
        TweenColor buttonColor = obj.GetComponent<TweenColor>();
        if (buttonColor != null)
        {
            buttonColor.enabled = false;
        }

        FadeOutObject(NGUITools.AddMissingComponent<UITweenAlpha>(obj), () =>
        {
            if (button != null)
            {
                button.duration = originalDuration;
            }
            // This calls onFinish directly, so FadeOut needs a non-null action; all three callers
            // in this class pass a lambda.
            onFinish();
        }
        );
    }

    /// <summary>
    /// 即時非アクティブをキャンセルしてアクティブにする
    /// </summary>
    /// <param name="obj"></param>
    public static void ShowSoon(GameObject obj)
    {
        //フェード中のものをFinshさせる
        FadeFinish(obj);

        UISprite sprite = obj.GetComponent<UISprite>();
        if (sprite != null)
        {
            // Only a UISprite on obj itself gets its alpha reset to 1; other widgets keep whatever
            // alpha the ended tween left.
            sprite.alpha = FADE_FROM_ALPHA;
        }
        obj.gameObject.SetActive(true);   //見える
    }

    /// <summary>
    /// UITweenAlphaを削除
    /// </summary>
    public static void RemoveFadeObject(GameObject obj)
    {
        var tweenAlpha = obj.GetComponent<UITweenAlpha>();
        if (tweenAlpha != null)
        {
            // Unity's Object.Destroy removes the component at the end of the current frame, not
            // immediately.
            Object.Destroy(tweenAlpha);
        }
    }

    /// <summary>
    /// UITweenAlphaがAnimationに登録されたと思われるので、一旦終了する
    /// 現在のalphaを維持したまま終了する
    /// </summary>
    public static void FadeFinish(GameObject obj)
    {
        //UITweenAlphaの取得
        UITweenAlpha tweenAlphaObj = obj.GetComponent<UITweenAlpha>();
        if (tweenAlphaObj == null)
        {
            return;
        }
        tweenAlphaObj.End();
    }

    /// <summary>
    /// 指定したObjectをだんだん暗くする
    /// </summary>
    public static void FadeOutObject(UITweenAlpha tweenAlpha, System.Action onFinish = null)
    {
        // With a null tween, onFinish is never called, so a caller that waits on it gets no
        // callback.
        if (tweenAlpha == null)
        {
            return;
        }

        // The curve is installed only once, and a curve already present on the tween is kept.
        if (tweenAlpha._curve == null)
        {
            tweenAlpha._curve = FADE_ALPHA_ANIM_CURVE;
            //Animationの終端である場合の動作は、最終フレームで動作(Animation以上の時間でAnimationさせるTweenかけたかった)
            tweenAlpha._curve.postWrapMode = WrapMode.Clamp;
            //Animationの始端である場合の動作は、最終フレームで動作(Animation以下の時間でAnimationさせるTweenかけたかった)
            tweenAlpha._curve.preWrapMode = WrapMode.Clamp;
        }

        //値を更新する(毎回Animationの値が設定から開始するフレームまでの間にTweenを行う。(UITweenAlpha仕様))
        tweenAlpha._from = FADE_FROM_ALPHA;
        // The fade-out runs from 1 to 0 over 0.3 s with no delay; FadeInObject uses the same
        // constants in reverse.
        tweenAlpha._to = FADE_TO_ALPHA;
        tweenAlpha._endTime = FADE_DURATION;
        tweenAlpha._delayTime = FADE_DELAY;

        // This replaces any earlier callback, so a fade interrupted by a new one drops the earlier
        // onFinish.
        tweenAlpha._finishCallBack = (ta) =>
        {
            EventExtension.Call(onFinish);
        };

        //フェードイン-フェードアウト-の途中-途中-でのフェード演出中でやり直した場合には、
        //途中途中でのフェードイン-フェードアウト-から始まっているので、Animationが逸脱しているようで挙動がおかしくなり、始めからではなく、逸脱している値がAnimation効果一周ループをしているような動作を行う、
        //Animationのlinear-Animationじゃなんでバグなると、想定から数倍の速度でAnimationループを開始する挙動になり、めっちゃAnimationループする謎の挙動になる。
        //なので、強制的にForwardさせる
        tweenAlpha.PlayForward(true);
    }

    /// <summary>
    /// 指定したObjectを明るくする
    /// </summary>
    public static void FadeInObject(UITweenAlpha tweenAlpha, System.Action onFinish = null)
    {
        // The null rule matches FadeOutObject: without a tween, no callback fires.
        if (tweenAlpha == null)
        {
            return;
        }

        if (tweenAlpha._curve == null)
        {
            tweenAlpha._curve = FADE_ALPHA_ANIM_CURVE;
            //Animationの終端である場合の動作は、最終フレームで動作(Animation以上の時間でAnimationさせるTweenかけたかった)
            tweenAlpha._curve.postWrapMode = WrapMode.Clamp;
            //Animationの始端である場合の動作は、最終フレームで動作(Animation以下の時間でAnimationさせるTweenかけたかった)
            tweenAlpha._curve.preWrapMode = WrapMode.Clamp;
        }

        //値を更新する(毎回Animationの値が設定から開始するフレームまでの間にTweenを行う。(UITweenAlpha仕様))
        tweenAlpha._from = FADE_TO_ALPHA;
        // The fade-in reverses the endpoints and runs from 0 to 1.
        tweenAlpha._to = FADE_FROM_ALPHA;
        tweenAlpha._endTime = FADE_DURATION;
        tweenAlpha._delayTime = FADE_DELAY;

        // As in FadeOutObject, this overwrites any callback left by an interrupted fade.
        tweenAlpha._finishCallBack = (ta) =>
        {
            EventExtension.Call(onFinish);
        };

        //フェードイン-フェードアウト-の途中-途中-でのフェード演出中でやり直した場合には、
        //途中途中でのフェードイン-フェードアウト-から始まっているので、Animationが逸脱しているようで挙動がおかしくなり、始めからではなく、逸脱している値がAnimation効果一周ループをしているような動作を行う、
        //Animationのlinear-Animationじゃなんでバグなると、想定から数倍の速度でAnimationループを開始する挙動になり、めっちゃAnimationループする謎の挙動になる。
        //なので、強制的にForwardさせる
        tweenAlpha.PlayForward(true);
    }
}
