/*
 * Loops a logo animation in which two sword objects sweep outward and back while a glow, a picture
 * and a shine line flash between the sweeps. Start calls startTween, which runs TweenCo2 as a
 * coroutine on this component. Each pass of that coroutine queues iTween moves, rotations and
 * scales and NGUI TweenAlpha fades, and spaces them with WaitForSeconds waits. TweenCo2 uses all
 * five GameObject fields, so they must be assigned before Start runs.
 */
using UnityEngine;
using System.Collections;
using Wizard;

public class OCFastLogoEffectAnim : MonoBehaviour
{
    public GameObject shineline;
    public GameObject shinelight;
    public GameObject shinepic;
    public GameObject sword1;
    public GameObject sword2;

    void Awake()
    {
        
    }
    

    // Use this for initialization
    public void Start()
    {
        startTween();
    }
    
    /// <summary>
    /// Each call starts another TweenCo2 loop alongside any already running. Unity ends such a loop
    /// only when this GameObject is deactivated or the component is destroyed.
    /// </summary>
    public void startTween()
    {
        StartCoroutine(TweenCo2());
    }
    
    private IEnumerator TweenCo()
    {
        while (true)
        {
            yield return new WaitForSeconds(1.5f);
            
            TweenAlpha.Begin(shineline, 0.3f, 0.9f);
            yield return new WaitForSeconds(0.1f);
            
            iTween.ScaleTo(shineline, iTween.Hash
            (
                "scale", new Vector3(4.5f, 1f, 1f),
                "time", 0.15f,
                "easetype", iTween.EaseType.easeInQuad
            ));
            yield return new WaitForSeconds(0.25f);
            
            iTween.ScaleTo(shineline, iTween.Hash
            (
                "scale", new Vector3(6.5f, 1.5f, 1f),
                "time", 0.05f,
                "easetype", iTween.EaseType.easeInOutExpo
            ));
            yield return new WaitForSeconds(0.05f);
            
            TweenAlpha.Begin(shineline, 0.1f, 0f);
            yield return new WaitForSeconds(0.05f);

            iTween.ScaleTo(shineline, iTween.Hash
            (
                "scale", new Vector3(1f, 1f, 1f),
                "time", 0.1f,
                "easetype", iTween.EaseType.easeInOutExpo
            ));
            yield return new WaitForSeconds(2.05f);
        }
    }

    private IEnumerator TweenCo2()
    {
        
        // One pass lasts 4.0 s. The waits 1.0 + 0.5 + 0.1 + 0.25 + 0.05 + 0.05 + 0.05 add up to
        // 2.0 s before the return sweep, then a final 2.0 s wait follows, so the next pass begins
        // as the return tweens end.
        while (true)
        {
            // Outward sweep: in local space the swords move to mirrored points (x = 2 and -2, y =
            // 2) and tilt by opposite z angles, all linear over 2 s.
            iTween.MoveTo(sword1, iTween.Hash
            (
                "position", new Vector3(2f, 2f, 0),
                "time", 2.0f,
                "islocal", true,
                "easetype", iTween.EaseType.linear
            ));
            iTween.MoveTo(sword2, iTween.Hash
            (
                "position", new Vector3(-2f, 2f, 0),
                "time", 2.0f,
                "islocal", true,
                "easetype", iTween.EaseType.linear
            ));
            iTween.RotateTo(sword1, iTween.Hash
            (
                "rotation", new Vector3(0, 0, -3),
                "time", 2.0f,
                "islocal", true,
                "easetype", iTween.EaseType.linear
            ));
            iTween.RotateTo(sword2, iTween.Hash
            (
                "rotation", new Vector3(0, 0, 3),
                "time", 2.0f,
                "islocal", true,
                "easetype", iTween.EaseType.linear
            ));
            // Halfway through the 2 s sweep, the glow fades up to 0.75 and the picture to full
            // alpha.
            yield return new WaitForSeconds(1.0f);
            
            TweenAlpha.Begin(shinelight, 0.5f, 0.75f);
            TweenAlpha.Begin(shinepic, 0.4f,  1.0f);
            yield return new WaitForSeconds(0.5f);
            
            // Flash of the line: it fades up to 0.9, stretches to 4.5 wide with an ease-in, then
            // jumps to 6.5 by 1.5 in 0.05 s.
            TweenAlpha.Begin(shineline, 0.3f, 0.9f);
            yield return new WaitForSeconds(0.1f);
            
            iTween.ScaleTo(shineline, iTween.Hash
            (
                "scale", new Vector3( 4.5f, 1.0f, 1.0f),
                "time",  0.15f,
                "easetype",iTween.EaseType.easeInQuad
            ));
            yield return new WaitForSeconds(0.25f);

            iTween.ScaleTo(shineline, iTween.Hash
            (
                "scale", new Vector3( 6.5f, 1.5f, 1.0f),
                "time",  0.05f,
                "easetype",iTween.EaseType.easeInOutExpo
            ));
            yield return new WaitForSeconds(0.05f);

            // The line fades out over 0.1 s and its scale is returned to 1, so the next pass
            // stretches it from the same starting size.
            TweenAlpha.Begin(shineline, 0.1f, 0f);
            yield return new WaitForSeconds(0.05f);
            
            iTween.ScaleTo(shineline, iTween.Hash
            (
                "scale", new Vector3(1f, 1f, 1f),
                "time",  0.1f,
                "easetype",iTween.EaseType.easeInOutExpo
            ));
            yield return new WaitForSeconds(0.05f);
            
            // This starts exactly 2.0 s into the pass, just as the outward tweens end. The swords
            // go to (-3, -3) and (3, -3) and tilt the other way, to z 5 and -5.
            iTween.MoveTo(sword1, iTween.Hash
            (
                "position", new Vector3(-3f, -3f, 0),
                "time", 2f,
                "islocal", true,
                "easetype", iTween.EaseType.linear
            ));
            iTween.MoveTo(sword2, iTween.Hash
            (
                "position", new Vector3(3f, -3f, 0),
                "time", 2f,
                "islocal", true,
                "easetype", iTween.EaseType.linear
            ));
            iTween.RotateTo(sword1, iTween.Hash
            (
                "rotation", new Vector3(0, 0, 5),
                "time", 2.0f,
                "islocal", true,
                "easetype", iTween.EaseType.linear
            ));
            iTween.RotateTo(sword2, iTween.Hash
            (
                "rotation", new Vector3(0, 0,-5),
                "time", 2.0f,
                "islocal", true,
                "easetype", iTween.EaseType.linear
            ));

            // Glow and picture fade out as the return sweep starts. The 2 s wait lets that sweep
            // finish before the loop repeats.
            TweenAlpha.Begin(shinelight,  0.4f, 0f);
            TweenAlpha.Begin(shinepic,    0.4f, 0f);

            yield return new WaitForSeconds(2.0f);
        }
    }
}
