/*
 * Places the characters of a text along an AnimationCurve. Init spreads the characters evenly over
 * curve time 0 to 1. GetTargetCharacterHeight gives each character's vertical offset, and
 * SetTargetCharacterRotation tilts a character's quad to follow the curve's slope. Init must run
 * after the text changes and before either query, because both read the interval it stores.
 */
using UnityEngine;

/// <summary>
/// 文言をを曲線で表示するクラス
/// </summary>
public class UICurveLabel : MonoBehaviour {

    /// <summary>
    /// 縦の揺れの大きさ
    /// </summary>
    [SerializeField]
    private int _magnificationHeight;

    /// <summary>
    /// 曲線の大きさ
    /// </summary>
    [SerializeField]
    private AnimationCurve _animationCurve;

    private const float HALF_CHARACTER = 0.5f;

    /// <summary>
    /// 文字列文の時間
    /// </summary>
    private float _timeIntervalCharacter;

    /// <summary>
    /// 曲線で表示するための初期化
    /// </summary>
    /// <param name="text">文言</param>
    public void Init(string text) {
        // With zero or one character there is no spacing to divide, so every index reads the curve
        // at time 0.
        if (text.Length <= 1) {
            _timeIntervalCharacter = 0;
            return;
        }
        // Maps index 0 to time 0 and the last index to time 1. For 5 characters the interval is
        // 0.25, so index 4 reads the curve at 1.0.
        _timeIntervalCharacter = 1.0f / (text.Length - 1);
    }

    /// <summary>
    /// 文字の高さを取得する
    /// </summary>
    /// <param name="inIndex">ターゲット文字のインデックス</param>
    /// <returns></returns>
    public float GetTargetCharacterHeight(int inIndex) {
        float y = _animationCurve.Evaluate(inIndex * _timeIntervalCharacter);
        // The curve value is scaled by the serialized height and negated. A curve value of 0.5
        // with a magnification of 10 gives -5.
        return y * -_magnificationHeight;
    }

    /// <summary>
    /// X、Y時間を渡して文字の曲線の値を取得する
    /// </summary>
    /// <param name="inTime">時間</param>
    /// <returns></returns>
    private float GetTargetCharacterAnimationCurveValue(float inTime) {
        // Takes a character position, which may be fractional, rather than a curve time, and
        // converts it with the same interval.
        return _animationCurve.Evaluate(inTime * _timeIntervalCharacter);
    }

    /// <summary>
    /// ターゲット文字の角度を取得する
    /// </summary>
    /// <param name="inIndex">ターゲット文字のインデックス</param>
    /// <param name="v0x">入力文字の四角の左頂点の編集x</param>
    /// <param name="v0y">入力文字の四角の左頂点の編集ｙ</param>
    /// <param name="v1x">入力文字の四角の右頂点の編集x</param>
    /// <param name="v1y">入力文字の四角の右頂点の編集ｙ</param>
    /// <returns></returns>
    public Vector2[] SetTargetCharacterRotation(int inIndex, ref float v0x, ref float v0y, ref float v1x, ref float v1y) {
        var p1 = new Vector2();
        var p2 = new Vector2();
        //先頭文字の処理
        if (inIndex == 0) {
            // The first character has no half step before it, so its slope runs from time 0 to
            // half a step after it.
            p1.x = 0;
            p1.y = GetTargetCharacterAnimationCurveValue(0);
            p2.x = (inIndex + HALF_CHARACTER) * _timeIntervalCharacter;
            p2.y = GetTargetCharacterAnimationCurveValue(inIndex + HALF_CHARACTER);
        }//それ以降の文字の処理
        else {
            // Every other character uses the half step before it. With 5 characters, index 2
            // compares curve times 0.375 and 0.5.
            p1.x = (inIndex - HALF_CHARACTER) * _timeIntervalCharacter;
            p1.y = GetTargetCharacterAnimationCurveValue(inIndex - HALF_CHARACTER);
            p2.x = inIndex * _timeIntervalCharacter;
            p2.y = GetTargetCharacterAnimationCurveValue(inIndex);
        }

        // x is in curve-time units and y is a raw curve value, so the angle follows the curve's
        // shape without the height magnification. Mathf.Atan2 gives an angle in -π..π.
        var diff = p2 - p1;
        var rotation = Mathf.Atan2(diff.y, diff.x);
        var sin = Mathf.Sin(rotation);
        var cos = Mathf.Cos(rotation);
        //下記、クォータニオンで回転させるための処理
        var cpos = new Vector2((v1x + v0x) / 2, (v1y + v0y) / 2);
        //値をコピーしてリストで扱うように
        Vector2[] vs1 = new Vector2[4];
        // Corners are stored as (v0x,v0y), (v0x,v1y), (v1x,v1y), (v1x,v0y). The ref parameters are
        // only read, and the rotated corners come back in the returned array.
        vs1[0].x = v0x;
        vs1[0].y = v0y;
        vs1[1].x = v0x;
        vs1[1].y = v1y;
        vs1[2].x = v1x;
        vs1[2].y = v1y;
        vs1[3].x = v1x;
        vs1[3].y = v0y;
        for (int jj = 0; jj < 4; ++jj) {
            var ox = vs1[jj].x - cpos.x;
            var oy = vs1[jj].y - cpos.y;

            // Standard 2D rotation of the corner's offset from the quad centre, after which the
            // centre is added back.
            vs1[jj].x = (cos * ox) - (sin * oy);
            vs1[jj].y = (sin * ox) + (cos * oy);

            vs1[jj].x += cpos.x;
            vs1[jj].y += cpos.y;
        }

        //戻り値をコピーする処理
        Vector2[] vs2 = new Vector2[4];
        //第一,第二象限の処理
        if (rotation < Mathf.PI / 2) {
            // Every angle below π/2, including all negative ones, keeps the corner order
            // unchanged.
            return vs1;
        }//第三象限の処理
        else if (rotation < Mathf.PI) {
            // From π/2 up to π the order shifts by one, so slot 0 takes the former corner 3.
            vs2[0] = vs1[3];
            vs2[1] = vs1[0];
            vs2[2] = vs1[1];
            vs2[3] = vs1[2];
        }//第四象限の処理
        else if (rotation < Mathf.PI * 1.5f) {
            vs2[0] = vs1[2];
            vs2[1] = vs1[3];
            vs2[2] = vs1[0];
            vs2[3] = vs1[1];
        }
        //軸回転
        else {
            vs2[0] = vs1[1];
            vs2[1] = vs1[2];
            vs2[2] = vs1[3];
            vs2[3] = vs1[0];
        }

        //戻り値用のデータを準備
        for (int jj = 0; jj < 4; ++jj) {
            // Copying back means every branch returns the same array instance.
            vs1[jj] = vs2[jj];
        }
        return vs1;
    }
}
