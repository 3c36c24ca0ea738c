/*
 * Static helpers for Unity and NGUI: getting or adding components, finding children, toggling
 * widgets and resetting transforms. Strings round-trip through DES and Base64 with a fixed key
 * string, and characters can be turned into an octal digit string. The label measuring methods
 * both go through UpdateCharacterPosition. That method overwrites the label's text and shifts the
 * printed character vertices to be relative to the label's pivot.
 */
using UnityEngine;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Linq;

public static class MonoUtils{
	/// <summary>
	/// Returns the existing component of type T and adds one only when none exists, so repeated
	/// calls never stack duplicates.
	/// </summary>
	public static T CheckComponent<T>(GameObject go)where T:Component{
		var ret = go.GetComponent<T>();
		if(ret == null)
		{
			ret = go.AddComponent<T>();
		}
		return ret;
	}
	
	/// <summary>
	/// Returns null for a null object; otherwise searches by slash-separated path below its
	/// transform.
	/// </summary>
	public static Transform Find(GameObject go,string path)
	{
		if(go == null)
		{
			return null;
		}
		return go.transform.Find(path);
	}
    /// <summary>
    /// Extension that does nothing when the widget is null.
    /// </summary>
    public static void SetActive(this UIWidget widget,bool active)
    {
        if(widget == null)
        {
            return;
        }
        widget.gameObject.SetActive(active);
    }
    public static void SetActive(this UIWidgetContainer widgetContainer, bool active)
    {
        widgetContainer.gameObject.SetActive(active);
    }
    /// <summary>
    /// Sets local rotation, scale and position back to identity and leaves the parent unchanged.
    /// </summary>
    public static void Reset(this Transform trans)
    {
        trans.transform.localRotation = Quaternion.identity;
        trans.transform.localScale = Vector3.one;
        trans.transform.localPosition = Vector3.zero;
    }
	
	static string encryptKey = "XXXX";
	
	public static string Encrypt(string str)
	{
	    var des = new DESCryptoServiceProvider();
	    // The UTF-16 bytes of encryptKey serve as both DES key and IV, so Decrypt only restores
	    // text encrypted with the same key string.
	    byte[] key = Encoding.Unicode.GetBytes(encryptKey);
	    // Input is encoded as UTF-16 and Decrypt decodes with the same encoding; mixing encodings
	    // would garble text.
	    byte[] data = Encoding.Unicode.GetBytes(str);
	    MemoryStream ms = new MemoryStream();
	    CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(key, key), CryptoStreamMode.Write);
	    cs.Write(data, 0, data.Length);
	    // FlushFinalBlock writes the padded last block; without it the MemoryStream would lack the
	    // tail of the ciphertext.
	    cs.FlushFinalBlock();
	    return System.Convert.ToBase64String(ms.ToArray());
	}
	
	public static string Decrypt(string str)
	{
	    var des = new DESCryptoServiceProvider();
	    byte[] key = Encoding.Unicode.GetBytes(encryptKey);
	    // Expects Base64 text as produced by Encrypt; FromBase64String throws on anything else.
	    byte[] data = System.Convert.FromBase64String(str);
	    MemoryStream ms = new MemoryStream();
	    CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(key, key), CryptoStreamMode.Write);
	    cs.Write(data, 0, data.Length);
	    cs.FlushFinalBlock();
	    return Encoding.Unicode.GetString(ms.ToArray());
	}
	public static string ConvertStringToNumbers(string value)
	{
	    StringBuilder sb = new StringBuilder();
	    
	    foreach (char c in value)
	    {
	    // Each character becomes its code in octal followed by 9. Octal never uses the digit 9, so
	    // the 9 separates codes; e.g. 'A' (65) gives 1019.
	    sb.Append(System.Convert.ToString((int)c,8)+"9");
	    }
	    return sb.ToString();
	}
/// @description 文字列中の任意の文字が画面上どの座標に描画されているか
/// \~english Determine in which position on screen an arbitrary character is printed
///  @detail このメソッドはUpdate()で毎フレーム呼ぶべきでない。
///  \~english This method isn't intended to be called every frame in Update()
///  @param label 描画するのに使用した UILabel のインスタンス
///  \~english 描画するのに使用した UILabel のインスタンス ( description was not translated in japanese.)
///  @param text 描画した文章と同じ文字列
///  \~english 描画した文章と同じ文字列 ( description was not translated in japanese.)
///  @param index 座標が欲しい文字の(0 origin)
///  \~english 座標が欲しい文字の(0 origin) ( description was not translated in japanese.)
///  @return 指定された文字の中心座標(ワールド座標)
///  \~english 指定された文字の中心座標(ワールド座標) ( description was not translated in japanese.)
    public static Vector2 CalculateSinglePosition(UILabel label,string text,int index)
    {
        var verts = new BetterList<Vector3>();
        var indices = new BetterList<int>();
        UpdateCharacterPosition(label, text, out verts, out indices);

        // indices lists source character indices in print order; IndexOf finds the printed slot,
        // or -1 if that character wasn't printed.
        index = indices.IndexOf(index);
        var vec = new Vector3();
        // Each printed character has two vertices, so the average of the pair is its center. An
        // index that isn't found falls back to the last printed character's center.
        if(index != -1 && verts.size > index*2+1) {
            vec = (verts[index*2] + verts[index*2 + 1]) * 0.5f;
        } else {
            vec = (verts[verts.size-1] + verts[verts.size-2]) * 0.5f;
        }

        // The Vector3 converts implicitly to Vector2, dropping z.
        return vec;
    }

    /// @description 描画された文章の大きさ
    /// \~english The size of a printed message
    ///  @param text 描画した文章と同じ文字列
    ///  \~english 描画した文章と同じ文字列 ( description was not translated in japanese.)
    ///  @return 描画された文章の大きさを表す x,y
    ///  \~english 描画された文章の大きさを表す x,y ( description was not translated in japanese.)
    public static Vector2 CalculatePrintedSize(UILabel label, string text)
    {
        // Bounds start at zero, so the label origin always lies inside the measured box; e.g.
        // vertices with x from 10 to 50 still give a width of 50.
        var minx = 0f;
        var maxx = 0f;
        var miny = 0f;
        var maxy = 0f;

        var verts = new BetterList<Vector3>();
        var indices = new BetterList<int>();
        UpdateCharacterPosition(label, text, out verts, out indices);
        foreach(var v in verts) {
            if( v.x < minx){ minx = v.x; };
            if( v.x > maxx){ maxx = v.x; };
            if( v.y < miny){ miny = v.y; };
            if( v.y > maxy){ maxy = v.y; };
        }

        return new Vector2((maxx - minx), (maxy - miny));
    }

    public static void UpdateCharacterPosition(UILabel label, string str, out BetterList<Vector3> verts, out BetterList<int> indices)
    {
        // As a side effect this assigns str to the label's text. It then refreshes NGUIText
        // settings from the label so the printed positions use its font and size.
        label.text = str;
        label.UpdateNGUIText();
        var verts0 = new BetterList<Vector3>();
        var indices0 = new BetterList<int>();
        NGUIText.PrintExactCharacterPositions(str, verts0, indices0);
        verts = verts0;
        indices = indices0;

        // Shifts each vertex by the pivot offset, so positions become relative to the pivot rather
        // than the top-left corner; e.g. Center on a 200×100 label adds (-100, 50).
        for(int i = 0; i < verts.size; i++) {
            switch(label.pivot) {
            case UIWidget.Pivot.TopLeft:     { verts[i] += new Vector3(0, 0, 0); break; }
            case UIWidget.Pivot.Top:         { verts[i] += new Vector3(-label.width * 0.5f, 0, 0); break; }
            case UIWidget.Pivot.TopRight:    { verts[i] += new Vector3(-label.width, 0, 0); break; }
            case UIWidget.Pivot.Left:        { verts[i] += new Vector3(0, label.height * 0.5f, 0); break; }
            case UIWidget.Pivot.Center:      { verts[i] += new Vector3(-label.width * 0.5f, label.height * 0.5f, 0); break; }
            case UIWidget.Pivot.Right:       { verts[i] += new Vector3(-label.width, label.height * 0.5f, 0); break; }
            case UIWidget.Pivot.BottomLeft:  { verts[i] += new Vector3(0, label.height, 0); break; }
            case UIWidget.Pivot.Bottom:      { verts[i] += new Vector3(-label.width * 0.5f, label.height, 0); break; }
            case UIWidget.Pivot.BottomRight: { verts[i] += new Vector3(-label.width, label.height, 0); break; }
            default: break;
            }
        }
    }
}
