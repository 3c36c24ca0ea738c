/*
 * Builds a shareable card image from the card art, rarity frame pieces, class label and icon, and
 * a QR code generated from a viewer id. Init must run first, because the card id, rarity and
 * texture type it stores decide every asset path. LoadResources then chains three asynchronous
 * steps: QR generation, an asset group load, and reading the QR file. After those, UpdateUI fills
 * the widgets and the caller's callback runs. OnDestroy removes the same asset group, rebuilt from
 * the same fields.
 */
using UnityEngine;
using Cute;

using System.Collections;
using System.Collections.Generic;

	public class NtShareCardUI : MonoBehaviour
	{
		[SerializeField]
		private UITexture	TexCard;
		[SerializeField]
		private UITexture	TexQRCode;
		[SerializeField]
		private UILabel		CardNameLabel;
		[SerializeField]
		private UILabel		ClanNameLabel;
		[SerializeField]
		private UISprite	ClanSprite;
		[SerializeField]
		private UITexture	BgTopTexture;
		[SerializeField]
		private UITexture	BgBottomTexture;
		[SerializeField]
		private UITexture	BgLogoTexture;
		[SerializeField]
		private UITexture	RarityLineTexture;
		[SerializeField]
		private UITexture	RarityTagTexture;

		private int card_id;
		private string card_name;
		private int clan;
		private int rarity;
		private int viewer_id;

		private ResourcesManager.AssetLoadPathType res_type;

		public void Init(int card_id,int viewer_id)
		{
			// The lookup always uses the default master. A foil card is swapped for its normal id,
			// so the art path uses the normal card's textures while name, clan and rarity come
			// from the looked-up entry.
			var param = Wizard.CardMaster.GetInstance(Wizard.CardMaster.CardMasterId.Default).GetCardParameterFromId(card_id);
			this.card_id = card_id;
			if(param.IsFoil)
			{
				this.card_id = param.NormalCardId;
			}
			card_name = param.CardName;
			clan = (int)param.Clan;
			rarity = param.Rarity;

			// Spell, chant field and field cards read their art from the spell texture set; every
			// other type reads from the unit set.
			if(
				param.CharType == CardBasePrm.CharaType.SPELL || 
				param.CharType == CardBasePrm.CharaType.CHANT_FIELD ||
				param.CharType == CardBasePrm.CharaType.FIELD
			)
			{
				res_type = ResourcesManager.AssetLoadPathType.SpellCardTextures;
			}
			else
			{
				res_type = ResourcesManager.AssetLoadPathType.UnitCardTextures;
			}
			this.viewer_id = viewer_id;
		}

		public void LoadResources(System.Action callback)
		{
			// A failed QR generation leaves the path empty, so the chain still completes with no
			// QR texture instead of stopping. The coroutines run on the UIManager instance, so
			// disabling this object does not stop them.
			Zenvalor.QRCodeMgr.GenerateFromFriend(viewer_id,(result,filePath)=>{
				string qr_path = result?filePath:"";
				
				UIManager.GetInstance().StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(GetResourcePaths(),()=>{
					UIManager.GetInstance().StartCoroutine(LoadQRCodeTexture(qr_path,()=>{
						UpdateUI();
						EventExtension.Call(callback);
					}));			
				},true));
			});

		}

		private void UnloadResources()
		{
			Cute.Toolbox.ResourcesManager.RemoveAssetGroup(GetResourcePaths());
		}
		private void OnDestroy()
		{
			UnloadResources();
		}

		/// <summary>
		/// Rarity picks two frame assets: for rarity 3 the names are nt_card_share_frame_quality_03
		/// and nt_card_share_frame_quality_33. This list must match what UpdateUI loads and what
		/// UnloadResources removes, so the fields must not change between loading and destruction.
		/// </summary>
		private List<string> GetResourcePaths()
		{
			return new List<string>()
			{
				Cute.Toolbox.ResourcesManager.GetAssetTypePath(card_id.ToString(), res_type, false),
				Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_card_share_frame_top", ResourcesManager.AssetLoadPathType.NgShare, false),
				Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_card_share_frame_buttom", ResourcesManager.AssetLoadPathType.NgShare, false),
				Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_card_share_frame_logo", ResourcesManager.AssetLoadPathType.NgShare, false),
				Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_card_share_frame_quality_0" + rarity.ToString(), ResourcesManager.AssetLoadPathType.NgShare, false),
				Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_card_share_frame_quality_" + rarity.ToString() + rarity.ToString(), ResourcesManager.AssetLoadPathType.NgShare, false),
			};
		}

		private void UpdateUI()
		{
			CardNameLabel.text = card_name;

			// The text key is Common_01 followed by clan plus 4 in two digits, so clan 2 gives
			// Common_0106.
			int clanKey = 4 + clan;
			string keyClanName = "Common_01" + clanKey.ToString("00"); //職業名
			ClanNameLabel.text = Wizard.Data.SystemText.Get(keyClanName);
			// Clans 1 to 8 get their class label styling and a numbered icon, such as
			// nt_icon_class_color2_03 for clan 3. Any other value, including 0, is drawn as
			// neutral: the label moves to x 0, loses its effect, turns white and uses icon 99.
			if(clan >= 1 && clan < 9)
			{
				ClassCharaPrm.SetClassLabelSetting(ClanNameLabel, (CardBasePrm.ClanType)clan);
				ClanSprite.spriteName = "nt_icon_class_color2_"  + clan.ToString("00");
			}
			//中立
			else
			{
				var trans = ClanNameLabel.transform;
				trans.localPosition = new Vector3(0, trans.localPosition.y, trans.localPosition.z);
				ClanNameLabel.effectStyle = UILabel.Effect.None;
				ClanNameLabel.color = Color.white;
				ClanSprite.spriteName = "nt_icon_class_color2_99";   // 灰色
			}
			// The art texture name is the card id with a 0 appended, so id 123 loads 1230, from
			// the texture set chosen in Init.
			TexCard.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(card_id.ToString() + "0", res_type, true));

			BgTopTexture.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_card_share_frame_top", ResourcesManager.AssetLoadPathType.NgShare, true));
			BgBottomTexture.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_card_share_frame_buttom", ResourcesManager.AssetLoadPathType.NgShare, true));
			BgLogoTexture.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_card_share_frame_logo", ResourcesManager.AssetLoadPathType.NgShare, true));

			RarityLineTexture.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_card_share_frame_quality_0" + rarity.ToString(), ResourcesManager.AssetLoadPathType.NgShare, true));
			RarityTagTexture.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_card_share_frame_quality_" + rarity.ToString() + rarity.ToString(), ResourcesManager.AssetLoadPathType.NgShare, true));
		}



		/// <summary>
		/// An empty path or a read error leaves the QR widget with a null texture. The callback
		/// runs in both cases, so the chain in LoadResources still reaches UpdateUI.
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
