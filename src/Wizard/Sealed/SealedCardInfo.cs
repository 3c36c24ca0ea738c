using LitJson;

namespace Wizard.Sealed.ObjectModel
{
	/// <summary>
	/// A card of a sealed run: the card it is, whether it is a phantom card (lent for the run) and
	/// how many the player has, with its sealed card id (the id the sealed deck holds).
	/// </summary>
	public class SealedCardInfo
	{
		public int SealedCardId { get; private set; }

		public int OriginalCardId { get; private set; }

		public bool IsPhantom { get; private set; }

		public int Num { get; private set; }

		public SealedCardInfo(int originalCardId, bool isPhantom, int num)
		{
			OriginalCardId = originalCardId;
			IsPhantom = isPhantom;
			Num = num;
			SealedCardId = SealedData.ConvertToSealedCardId(originalCardId, isPhantom);
		}

		/// <summary>From card_id, is_phantom and num (one copy when num is left out).</summary>
		public SealedCardInfo(JsonData data)
			: this(data["card_id"].ToInt(),
				data.Keys.Contains("is_phantom") && data["is_phantom"].ToBoolean(),
				data.Keys.Contains("num") ? data["num"].ToInt() : 1)
		{
		}
	}
}
