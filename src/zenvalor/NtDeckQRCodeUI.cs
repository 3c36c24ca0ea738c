/*
 * Fills the deck code dialog with the given code inside the Nt_DeckEdit_30 text, two fixed tip
 * texts and the supplied QR texture.
 */
using UnityEngine;
using Wizard;

namespace Zenvalor
{
	public class NtDeckQRCodeUI : MonoBehaviour
	{
		[SerializeField]
		UITexture TextureQRCode;
		[SerializeField]
		UILabel LabelDeckCode;
		[SerializeField]
		UILabel LabelDeckCodeTip;
		[SerializeField]
		UILabel LabelDeckLongCodeTip;

		string DeckCode;

		/// <summary>
		/// No null checks: every serialized label and the texture must be assigned.
		/// </summary>
		public void Init(string deck_code, Texture qr_code)
		{
			DeckCode = deck_code;

			LabelDeckCode.text = SystemText.Get("Nt_DeckEdit_30", new string[] { DeckCode });
			LabelDeckCodeTip.text = SystemText.Get("Nt_DeckEdit_31");
			LabelDeckLongCodeTip.text = SystemText.Get("Nt_DeckEdit_035");
			TextureQRCode.mainTexture = qr_code;
		}
	}
}
