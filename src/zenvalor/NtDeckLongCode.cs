/*
 * Converts a deck's class, code type and card ids to a URL-safe text code and back. A one-byte
 * header is followed by one two-byte pair per distinct card, holding a count and a short id. The
 * bytes are AES-encrypted with a static key and IV shared by both directions and then
 * Base64Url-encoded. ConvToCardList reverses each step and expands the counts back into a flat id
 * list. Short ids come from Wizard.Data.Master.CardShortIdDic, and a card without one makes either
 * direction throw.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Zenvalor
{
	public class NtDeckLongCode
	{
		private static byte[] AES_Key = Convert.FromBase64String("PLACEHOLDERxAESxKEYxPLACEHOLDERxAESxKEYxPLA=");
		private static byte[] AES_IV = Convert.FromBase64String("PLACEHOLDERxAESxIVxPLA==");

		public static string ConvToLongCode(int deck_class, int deck_code_type, int[] card_list)
		{
			System.Collections.Generic.Dictionary<int, int> card_table = new System.Collections.Generic.Dictionary<int, int>();
			foreach (int card in card_list)
			{
				if (card_table.ContainsKey(card))
				{
					card_table[card]++;
				}
				else
				{
					card_table[card] = 1;
				}
			}
			// One header byte plus two bytes per distinct card. For example, three distinct cards
			// give 7 bytes, which AES pads to 16 and Base64Url turns into 22 characters.
			byte[] src_code = new byte[1 + card_table.Count * 2];
			// The code type sits in the top two bits and the class in the low six; a class above
			// 63 spills into the type bits.
			src_code[0] = (byte)(deck_code_type << 6 | deck_class);
			int idx = 0;
			foreach (int card_id in card_table.Keys)
			{
				int card_num = card_table[card_id];
				// Ids are mapped to their base card first, so two variants of one base card
				// produce two pairs with the same short id.
				int short_id = GetShortIdFromCardId(card_id);
				// The count goes in the top two bits, so only 0 to 3 fit; a count of 4 becomes
				// 256, and the byte cast leaves 0. The upper six bits of the 14-bit short id fill
				// the rest. For example, two copies of short id 0x0123 give 0x81, then 0x23.
				src_code[1 + idx * 2] = (byte)(card_num << 6 | ((short_id & 0x3FFF) >> 8));
				src_code[2 + idx * 2] = (byte)(short_id & 0x00FF);
				idx++;
			}
			return EncodeBase64Url(EncryptAES(src_code, AES_Key, AES_IV));
		}

		public static DeckBuilder.GetDeckDataFromCode ConvToCardList(string src)
		{
			DeckBuilder.GetDeckDataFromCode getData = new DeckBuilder.GetDeckDataFromCode();
			byte[] dec_code = DecryptAES(DecodeBase64Url(src), AES_Key, AES_IV);

			// Integer division, so an odd trailing byte after the pairs is ignored.
			int header_size = (dec_code.Length - 1) / 2;
			int code_type = dec_code[0];

			// The class is the low six bits of the header.
			getData.clan_id = (dec_code[0] & 0x3F);

			System.Collections.Generic.List<int> card_ids = new System.Collections.Generic.List<int>();
			for (int idx = 0; idx < header_size; idx++)
			{
				int card_num = (dec_code[1 + idx * 2] & 0xC0) >> 6;
				// Rebuilds the 14-bit short id from the low six bits of the first byte and all of
				// the second. The id returned is whichever key CardShortIdDic enumerates first for
				// that short id.
				int card_id = GetCardIdFromShortId(((dec_code[1 + idx * 2] & 0x3F) << 8) | dec_code[2 + idx * 2]);
				for (int i = 0; i < card_num; i++)
				{
					card_ids.Add(card_id);
				}
			}

			getData.card_ids = card_ids.ToArray();
			return getData;
		}

		private static string EncodeBase64Url(byte[] inArray)
		{
			return Convert.ToBase64String(inArray).TrimEnd(
					new char[] { '=' }).Replace('+', '-').Replace('/', '_');
		}

		/// <summary>
		/// Restores the padding removed by EncodeBase64Url. A length mod 4 of 2 adds '==', 3 adds
		/// '=', and 0 adds nothing. A remainder of 1 makes FromBase64String throw FormatException.
		/// </summary>
		private static byte[] DecodeBase64Url(string base64)
		{
			string s = base64.Replace('_', '/').Replace('-', '+');
			switch (base64.Length % 4)
			{
				case 2:
					s += "==";
					break;
				case 3:
					s += "=";
					break;
			}
			return Convert.FromBase64String(s);
		}

		/// <summary>
		/// Scans the whole dictionary once per pair; an unknown short id throws
		/// ArgumentNullException with the id in its message.
		/// </summary>
		private static int GetCardIdFromShortId(int card_short_id)
		{
			foreach (int card_id in Wizard.Data.Master.CardShortIdDic.Keys)
			{
				if (Wizard.Data.Master.CardShortIdDic[card_id] == card_short_id)
					return card_id;
			}

			throw new ArgumentNullException("short_id : " + card_short_id);
		}

		/// <summary>
		/// A short id of 0 counts as missing, because TryGetValue also leaves 0 when the key is
		/// absent.
		/// </summary>
		private static int GetShortIdFromCardId(int card_id)
		{
			// get base card id.
			Wizard.CardParameter cp = Wizard.CardMaster.GetInstance(Wizard.CardMaster.CardMasterId.Default).GetCardParameterFromId(card_id);
			if (cp == null)
				throw new ArgumentNullException("card_id : null");
			card_id = cp.BaseCardId;

			int card_short_id = 0;
			Wizard.Data.Master.CardShortIdDic.TryGetValue((int)card_id, out card_short_id);
			if (card_short_id == 0)
				throw new ArgumentNullException("card_id : " + card_id);
			return card_short_id;
		}

		/// <summary>
		/// CBC with PKCS7 padding always adds 1 to 16 bytes, so the output is the next multiple of
		/// 16 above the input length: 7 bytes give 16, 16 bytes give 32.
		/// </summary>
		private static byte[] EncryptAES(byte[] SrcBytes, byte[] Key, byte[] IV)
		{
			if (SrcBytes == null || SrcBytes.Length <= 0)
				throw new ArgumentNullException("SrcBytes");

			if (Key == null || Key.Length <= 0)
				throw new ArgumentNullException("Key");

			if (IV == null || IV.Length <= 0)
				throw new ArgumentNullException("IV");

			byte[] DstBytes = null;

			using (RijndaelManaged aesObj = new RijndaelManaged())
			{
				aesObj.Key = Key;
				aesObj.IV = IV;
				aesObj.BlockSize = 128;
				aesObj.Mode = CipherMode.CBC;
				aesObj.Padding = PaddingMode.PKCS7;

				ICryptoTransform encrypt = aesObj.CreateEncryptor(aesObj.Key, aesObj.IV);

				using (MemoryStream mo = new MemoryStream())
				{
					using (CryptoStream encStream = new CryptoStream(mo, encrypt, CryptoStreamMode.Write))
					{
						encStream.Write(SrcBytes, 0, SrcBytes.Length);
						encStream.FlushFinalBlock();
						DstBytes = mo.ToArray();
					}
				}

			}

			return DstBytes;
		}

		/// <summary>
		/// Same settings as EncryptAES. A wrong key or IV, or corrupted text, usually surfaces as a
		/// CryptographicException from FlushFinalBlock when the padding check fails.
		/// </summary>
		private static byte[] DecryptAES(byte[] SrcBytes, byte[] Key, byte[] IV)
		{
			if (SrcBytes == null || SrcBytes.Length <= 0)
				throw new ArgumentNullException("SrcBytes");

			if (Key == null || Key.Length <= 0)
			{
				if (Key == null || Key.Length <= 0)
				{
					throw new ArgumentNullException("Key");
				}
			}

			if (IV == null || IV.Length <= 0)
				throw new ArgumentNullException("IV");

			byte[] DstBytes = null;

			using (RijndaelManaged aesObj = new RijndaelManaged())
			{
				aesObj.Key = Key;
				aesObj.IV = IV;
				aesObj.BlockSize = 128;
				aesObj.Mode = CipherMode.CBC;
				aesObj.Padding = PaddingMode.PKCS7;

				ICryptoTransform decrypt = aesObj.CreateDecryptor(aesObj.Key, aesObj.IV);

				using (MemoryStream mo = new MemoryStream())
				{
					using (CryptoStream encStream = new CryptoStream(mo, decrypt, CryptoStreamMode.Write))
					{
						encStream.Write(SrcBytes, 0, SrcBytes.Length);
						encStream.FlushFinalBlock();
						DstBytes = mo.ToArray();
					}
				}

			}

			return DstBytes;
		}
	}
}
