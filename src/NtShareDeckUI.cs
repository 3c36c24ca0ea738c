/*
 * Builds a shareable deck image from the class background and character art, a QR code for the
 * deck, an optional win rate, the deck name, and counts of followers, spells and amulets that also
 * feed a cost curve. Init stores the deck description and binds the cost curve to a card master.
 * LoadResources then generates the QR code, loads the asset group and reads the QR file, and
 * finally runs UpdateUI and the caller's callback. OnDestroy releases the asset group only when a
 * class is set.
 */
using UnityEngine;
using Cute;

using System.Collections;
using System.Collections.Generic;
using Zenvalor;

	public class NtShareDeckUI : MonoBehaviour
	{
		[SerializeField]
		private UITexture	TexProfileBg;
		[SerializeField]
		private UITexture	TexProfile;
		[SerializeField]
		private UITexture	TexQRCode;
		[SerializeField]
		private UILabel		LabelWinRate;
		[SerializeField]
		private UILabel		LabelWinRateHeader;
		[SerializeField]
		private UITexture   Tx_QR_Line_TOP;
		[SerializeField]
		private UITexture   Tx_QR_Line_Bottom;
		[SerializeField]
		private UITexture   Tx_Bg_Mask_TOP;
		[SerializeField]
		private UITexture   Tx_Bg_Mask_Bottom;

		[SerializeField]
		private UILabel DeckNameLabel;

		[SerializeField]
		private CostCurveUI CostCurve;

		[SerializeField]
		private UILabel _deckClassLabel;

		[SerializeField]
		private UILabel _deckNumLabel;
		[SerializeField]
		private UILabel _deckDenoNumLabel;

		[SerializeField]
		private UILabel _deckFollowerNumLabel;

		[SerializeField]
		private UILabel _deckSpellNumLabel;

		[SerializeField]
		private UILabel _deckAmuletNumLabel;

		[SerializeField]
		private GameObject _deckNameLine;

		[SerializeField]
		private Wizard.ClassInfoParts m_ClassInfo;
		[SerializeField]
		private UISprite _deckClassIcon;

		private int CardCount;
		private int _followerNum;
		private int _spellNum;
		private int _amuletNum;
		private int _maxCardNum;

		private int win_rate;
		private string deck_name;
		private int clan;
		private int[] cardIds;
		private int skin;
		//对战码类型
		private int deck_code_type;
		private Wizard.CardMaster.CardMasterId cardMasterId;

		/// <summary>
		/// clan is used as a 1-based index into the class background names, so it must be at least
		/// 1 before LoadResources. deck_max is shown only as the denominator, for example "/40".
		/// </summary>
		public void Init(string deck_name,int clan,int skin,int[] cardIds,int win_rate, int deck_code_type, int deck_max, Wizard.CardMaster.CardMasterId cardMasterId)
		{
			this.deck_name = deck_name;
			this.clan = clan;
			this.skin = skin;
			this.cardIds = cardIds;
			this.win_rate = win_rate;
			this.deck_code_type = deck_code_type;
			this._maxCardNum = deck_max;
			this.cardMasterId = cardMasterId;
			// The cost curve is bound to the given master here, and UpdateUI looks up card types
			// in the same master.
			CostCurve.Initialize(cardMasterId);
		}

		public void LoadResources(System.Action callback)
		{
			// The QR code is built from the class, deck code type and card ids, and is logged as a
			// share. A failed generation yields an empty path and a blank QR widget rather than
			// stopping the chain.
			Zenvalor.QRCodeMgr.GenerateFromDeckEdit(clan, deck_code_type, cardIds, (result,filePath)=>{
				string qr_path = result?filePath:"";
				UIManager.GetInstance().StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(GetResourcePaths(),()=>{
					UIManager.GetInstance().StartCoroutine(LoadQRCodeTexture(qr_path,()=>{
						UpdateUI();
						EventExtension.Call(callback);
					}));			
				},true));
			},Zenvalor.QRCodeMgr.QRLogType.Share);

		}

		private void UnloadResources()
		{
			Cute.Toolbox.ResourcesManager.RemoveAssetGroup(GetResourcePaths());
		}
		private void OnDestroy()
		{
			// A share never shown (no class set) loaded nothing.
			if (clan > 0)
			{
				UnloadResources();
			}
		}

		private List<string> GetResourcePaths()
		{
			// Index clan - 1 maps clan 1 to the first background name. skin is formatted to two
			// digits, so skin 5 loads 05 from the character base set. The same list is rebuilt on
			// destroy to remove these assets.
			return new List<string>()
			{
				Cute.Toolbox.ResourcesManager.GetAssetTypePath(Global.ClassBgImageNames[clan - 1], ResourcesManager.AssetLoadPathType.StoryBackground, false),
				Cute.Toolbox.ResourcesManager.GetAssetTypePath(skin.ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaBase, false),
				Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_deck_title_bg", ResourcesManager.AssetLoadPathType.NgShare, false),
				Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_deck_black_bg", ResourcesManager.AssetLoadPathType.NgShare, false),
			};
		}

		private void UpdateUI()
		{
			LabelWinRate.text = win_rate + "%";
			// The win rate label and its header show only for deck code type 1. The text is set
			// either way; for example, 55 becomes 55%.
			MonoUtils.SetActive(LabelWinRate, deck_code_type == 1);
			MonoUtils.SetActive(LabelWinRateHeader, deck_code_type == 1);
			TexProfileBg.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(Global.ClassBgImageNames[clan - 1], ResourcesManager.AssetLoadPathType.StoryBackground, true));
			TexProfile.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(skin.ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaBase, true));

			Tx_QR_Line_TOP.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_deck_title_bg", ResourcesManager.AssetLoadPathType.NgShare, true));
			Tx_QR_Line_Bottom.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_deck_title_bg", ResourcesManager.AssetLoadPathType.NgShare, true));
			Tx_Bg_Mask_TOP.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_deck_black_bg", ResourcesManager.AssetLoadPathType.NgShare, true));
			Tx_Bg_Mask_Bottom.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_deck_black_bg", ResourcesManager.AssetLoadPathType.NgShare, true));


			// The name label and its divider line are hidden when the name is null or empty.
			if (DeckNameLabel != null)
			{
				DeckNameLabel.text = deck_name;
				DeckNameLabel.gameObject.SetActive(!string.IsNullOrEmpty(deck_name));
			}

			if (_deckNameLine != null)
			{
				_deckNameLine.SetActive(!string.IsNullOrEmpty(deck_name));
			}

			// NORMAL counts as a follower, FIELD and CHANT_FIELD count as amulets, and every other
			// type counts as a spell. Each id, duplicates included, is also added to the cost
			// curve. These counters are fields that start at zero once per instance and are never
			// reset, so each call to UpdateUI adds to them.
			foreach (int id in cardIds)
			{
				var param = Wizard.CardMaster.GetInstance(cardMasterId).GetCardParameterFromId(id);
				if (param.CharType == CardBasePrm.CharaType.NORMAL)
				{
					_followerNum++;
				}
				else if (param.CharType == CardBasePrm.CharaType.FIELD || param.CharType == CardBasePrm.CharaType.CHANT_FIELD)
				{
					_amuletNum++;
				}
				else
				{
					_spellNum++;
				}
				CostCurve.Add(id);
			}

			// The total is the array length, so duplicates count each time. For 40 ids and
			// deck_max 40, the labels read 40 and /40.
			CardCount = cardIds.Length;

			if (_deckClassLabel != null)
			{
				_deckClassLabel.gameObject.SetActive(true);
			}

			if (_deckClassIcon != null)
			{
				_deckClassIcon.gameObject.SetActive(true);
			}

			if (m_ClassInfo != null)
			{
				m_ClassInfo.InitByCharaId(clan);
			}

			if (_deckDenoNumLabel != null)
			{
				_deckDenoNumLabel.text = "/" + _maxCardNum.ToString();
			}

			// The follower, spell and amulet labels are written only inside this check, so they
			// update only when the total label is assigned.
			if (_deckNumLabel != null)
			{
				_deckNumLabel.text = CardCount.ToString();
			
				_deckFollowerNumLabel.text = _followerNum.ToString();
			
				_deckSpellNumLabel.text = _spellNum.ToString();

				_deckAmuletNumLabel.text = _amuletNum.ToString();
			}
		}

		/// <summary>
		/// An empty path or a read error gives a null QR texture, and the callback runs either way.
		/// </summary>
		private IEnumerator LoadQRCodeTexture(string path,System.Action callback)
		{
			Texture2D qr_code = null;
			if(!string.IsNullOrEmpty(path))
			{
				string url = "file:///" + path;
				using (var www = new WWW(url))
				{
					yield return www;

					if(www != null && string.IsNullOrEmpty(www.error))
					{
						qr_code = www.texture;
					}
				}
			}
			
			TexQRCode.mainTexture = qr_code;
			EventExtension.Call(callback);
		}
	}
