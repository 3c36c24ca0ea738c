/*
 * Screen and camera capture helpers built on Unity's Texture2D. Pixels are copied from the active
 * render target with ReadPixels, can be rescaled or composited, and are written to disk as PNG.
 * CaptureScreenshot feeds CanpatureSceen, ScaleTexture feeds SaveThumbPng, and Merge2Textures ends
 * by calling MergeQRCode, so a composited image gets its QR overlay in the same call. Textures
 * these methods return belong to the caller; the temporary textures each method makes, it destroys
 * itself.
 */
namespace JalvoNex
{
	using UnityEngine;
	using System.IO;
	public class CapturesUtils
	{
		/// <summary>
		/// 全屏截屏
		/// </summary>
		public static void FullScreenShot(string path)
		{
			LogHelper.Log("FullScreenShot path:"+path);
			// Unity's capture call writes the file itself, so no Texture2D is created or returned
			// here and Save2Png is not involved.
			ScreenCapture.CaptureScreenshot(path);
		}

		/// <summary>
		/// 根据区域截屏
		/// </summary>
		/// <param name="rect"></param>
		public static Texture2D ScreenShotByRect(Rect rect, bool checkerror=false)
		{
			Texture2D tex2d = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
			tex2d.ReadPixels(rect, 0, 0);
			tex2d.Apply();

			bool bSuc=false;
			// Blank-capture check: the center pixel is compared with diagonal samples at 10, 30,
			// 50 and so on while the index stays below both dimensions. For a 100x60 rect the
			// center is (50,30) and the samples are (10,10), (30,30) and (50,50); if all three
			// equal the center, the capture counts as uniform.
			Color center = tex2d.GetPixel((int)rect.width / 2, (int)rect.height / 2);
			for (int i = 10; i < rect.width && i < rect.height; i+=20) {
				if (center != tex2d.GetPixel(i, i)) {
					bSuc =true;
					break;
				}
			}

			// A uniform capture is destroyed and null is returned. A rect narrower or shorter than
			// 11 pixels never enters the loop, so it always returns null.
			if (!bSuc) {
				GameObject.Destroy(tex2d);
				tex2d = null;
			}
			return tex2d;
		}

		public static void CanpatureSceen(string path)
		{
			// Captures the whole screen as ARGB32 and destroys the texture once the PNG is
			// written, so nothing is returned.
			Texture2D tex2d = CaptureScreenshot(new Rect(0, 0, Screen.width, Screen.height));
			Save2Png(tex2d, path);
			GameObject.Destroy(tex2d);
		}

		public static void SaveThumbPng(Texture2D tex, string path, int width = 32, int height = 32)
		{
			// Scaling has to happen before Resize, because Resize reallocates tex and its old
			// pixels can no longer be sampled.
			Texture2D scaled = ScaleTexture(tex, width, height);
			// The caller's texture is changed in place to width x height RGB24, so after a
			// successful call it holds the thumbnail, not the original image. If the resize fails,
			// nothing is saved.
			if (!tex.Resize(width, height, TextureFormat.RGB24, false))
			{
				LogHelper.Error("SaveThumbPng resize failed");
			}
			else
			{
				tex.SetPixels(scaled.GetPixels());
				tex.Apply();
				Save2Png(tex, path);
			}
			// The scaled copy is destroyed on both paths; tex stays with the caller.
			GameObject.Destroy(scaled);
		}

		/// <summary>
		/// 按区域截屏
		/// </summary>
		public static Texture2D CaptureScreenshot(Rect rect)
		{
			// ARGB32 keeps alpha, unlike the RGB24 used in ScreenShotByRect, and there is no blank
			// check on this path.
			Texture2D texture = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.ARGB32, false);

			texture.ReadPixels(rect, 0, 0);
			texture.Apply();


			return texture;
		}

		public static Texture2D ScreenShotByCamera(Camera camera, Rect rect,Vector2 renderTargetSize)
		{
			//用于摄像机渲染的GPU内存中的远程帧缓冲区。 
			RenderTexture rt = RenderTexture.GetTemporary((int)renderTargetSize.x, (int)renderTargetSize.y, 0);

			//摄像机的目标设为此中间缓冲
			camera.targetTexture = rt;
			//开始渲染
			camera.Render();

			//渲染RenderTexture
			RenderTexture.active = rt;

			// rect is read from the camera's render texture, so its coordinates are in
			// renderTargetSize pixels, not screen pixels.
			Texture2D texture = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
			texture.ReadPixels(rect, 0, 0);
			texture.Apply();

			//渲染完图片后，清理缓冲
			camera.targetTexture = null;
			RenderTexture.active = null;
			rt.DiscardContents();
			GameObject.Destroy(rt);

			return texture;
		}

		/// <summary>
		/// 保存文件
		/// </summary>
		public static void Save2Png(Texture2D tx2D, string filePath)
		{
			byte[] bytes = ImageConversion.EncodeToPNG(tx2D);
			// An existing file at filePath is overwritten.
			System.IO.File.WriteAllBytes(filePath, bytes);
		}
		public static void DelImg(string filePath)
		{
			// A missing file is not an error. An IOException is printed and swallowed, while other
			// exceptions such as UnauthorizedAccessException propagate to the caller.
			if (System.IO.File.Exists(filePath))
			{
				try
				{
					System.IO.File.Delete(filePath);
				}
				catch (System.IO.IOException e)
				{
					System.Console.WriteLine(e.Message);
					return;
				}
			}
		}
		public static Texture2D MergeQRCode(Texture2D bg, Texture2D qrcode, bool needQrCodeBg = false)
		{
			//把二维码放在原图片的右下角
			if (qrcode != null)
			{
				// The texture origin is bottom-left, so an x offset of bg.width - qrcode.width and
				// a y of 0 give the corner. A 720-wide bg with a 200x200 QR fills columns 520 to
				// 719 and rows 0 to 199.
				Vector2 reference = new Vector2(bg.width - qrcode.width, 0);
				for (int i = 0; i < qrcode.height; i++)
				{
					for (int j = 0; j < qrcode.width; j++)
					{
						Color color = qrcode.GetPixel(j, i);
						if (needQrCodeBg)
						{
							//设置二维码背景为白色
							Color colorNew = Color.Lerp(Color.white, color, color.a);
							colorNew.a = 1f;
							// Blends with white: a half-transparent pixel (0,0,0,0.5) is written
							// as (0.5,0.5,0.5,1). No blending with bg happens here, so
							// transparent pixels come out opaque white.
							bg.SetPixel((int)(j + reference.x), (int)(i + reference.y), colorNew);
						}
						else
						{
							// Pure white pixels are skipped, so bg shows through. Other pixels are
							// multiplied by their alpha, alpha channel included, so (1,0,0,0.5) is
							// written as (0.5,0,0,0.25).
							if (!color.Equals(Color.white))
							{
								Color colorNew = color * color.a;
								bg.SetPixel((int)(j + reference.x), (int)(i + reference.y), colorNew);
							}
						}
					}
				}
				bg.Apply();
			}
			// bg is modified in place and the same instance is returned; a null qrcode leaves it
			// untouched.
			return bg;
		}
		private static Texture2D ScaleTexture(Texture2D srcTex, int targetW, int targetH)
		{
			Texture2D scaleTexture = new Texture2D(targetW, targetH, srcTex.format, false);
			for (int y = 0; y < scaleTexture.height; y++)
			{
				for (int x = 0; x < scaleTexture.width; x++)
				{
					// Normalized sample coordinates run from 0 to (w-1)/w; for a 32-wide target, u
					// goes 0, 1/32, ..., 31/32. srcTex must be readable for the pixel reads.
					Color newColor = srcTex.GetPixelBilinear((float)x / (float)scaleTexture.width, (float)y / (float)scaleTexture.height);
					scaleTexture.SetPixel(x, y, newColor);
				}
			}
			scaleTexture.Apply();
			return scaleTexture;
		}

		//合成新的图片
		public static Texture2D Merge2Textures(Texture2D nt, Texture2D bg, Texture2D insert, Texture2D qrcode = null)
		{
			//背景图片
			nt.SetPixels(bg.GetPixels());
			// The insert is centered using integer division: a 720-wide nt and a 401-wide insert
			// give an x offset of 159.
			Vector2 reference = new Vector2((nt.width - insert.width) / 2,
				(nt.height - insert.height) / 2);
			for (int i = 0; i < insert.height; i++)
			{
				for (int j = 0; j < insert.width; j++)
				{
					Color color = insert.GetPixel(j, i);
					// Premultiplied "over" blend: result = dst*(1-a) + src*a.
					// For a=0.5, dst keeps 50% and src adds 50%.
					Color m = color * color.a;
					m.a = color.a;
					Color b = nt.GetPixel((int)(j + reference.x), (int)(i + reference.y)) * (1 - color.a);
					nt.SetPixel((int)(j + reference.x), (int)(i + reference.y), b + m);
				}
			}
			nt.Apply();

			// The QR pass runs with needQrCodeBg left false, so white QR pixels are skipped. A
			// null qrcode returns nt unchanged.
			nt = MergeQRCode(nt, qrcode);
			return nt;
		}

		public static Texture2D LoadTexture(string path)
		{
			// Resources.Load takes a path relative to a Resources folder, without the extension. A
			// missing asset and a non-texture asset both give null, which is logged and then
			// returned.
			Texture2D tex = Resources.Load(path) as Texture2D;
			if (tex == null)
			{
				LogHelper.Error("tex is null !!! can not load:" + path);
			}
			return tex;
		}
	}
}
