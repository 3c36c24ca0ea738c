using UnityEngine;
using ZXing;
using ZXing.QrCode;

public class QRCode
{
	// Makes a texture of the QR code for the text, black on white, in the given size.
	public static Texture2D GenerateQRCode(string content, int width, int height)
	{
		BarcodeWriterPixelData writer = new BarcodeWriterPixelData
		{
			Format = BarcodeFormat.QR_CODE,
			Options = new QrCodeEncodingOptions
			{
				Width = width,
				Height = height,
				Margin = 1,
				CharacterSet = "UTF-8"
			}
		};
		ZXing.Rendering.PixelData data = writer.Write(content);
		Texture2D texture = new Texture2D(data.Width, data.Height, TextureFormat.RGBA32, false);
		Color32[] pixels = new Color32[data.Width * data.Height];
		for (int y = 0; y < data.Height; y++)
		{
			// PixelData runs top row first in BGRA; textures run bottom row first.
			int row = (data.Height - 1 - y) * data.Width;
			for (int x = 0; x < data.Width; x++)
			{
				int i = (y * data.Width + x) * 4;
				pixels[row + x] = new Color32(data.Pixels[i + 2], data.Pixels[i + 1], data.Pixels[i], data.Pixels[i + 3]);
			}
		}
		texture.SetPixels32(pixels);
		texture.Apply();
		return texture;
	}

	// The QR code with the logo from Resources drawn over its centre at a fifth of its size.
	public static Texture2D GenerateQRCodeWithLogo(string content, int width, int height, string logoRes)
	{
		Texture2D texture = GenerateQRCode(content, width, height);
		Texture2D logo = Resources.Load<Texture2D>(logoRes);
		if (logo == null)
		{
			return texture;
		}
		int logoWidth = texture.width / 5;
		int logoHeight = texture.height / 5;
		int left = (texture.width - logoWidth) / 2;
		int bottom = (texture.height - logoHeight) / 2;
		for (int y = 0; y < logoHeight; y++)
		{
			for (int x = 0; x < logoWidth; x++)
			{
				Color color = logo.GetPixelBilinear((float)x / logoWidth, (float)y / logoHeight);
				Color under = texture.GetPixel(left + x, bottom + y);
				texture.SetPixel(left + x, bottom + y, Color.Lerp(under, color, color.a));
			}
		}
		texture.Apply();
		return texture;
	}
}
