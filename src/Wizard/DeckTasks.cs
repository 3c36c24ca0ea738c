/*
 * Builds and reads the server calls for decks: reordering decks, choosing a deck, updating or
 * deleting one, asking for an empty deck slot, making a deck image and reading a deck from a deck
 * code. Each task sets its API type in its constructor and takes its arguments through
 * SetParameter, which packs them into a parameter object stored in Params. Parse runs the base
 * parse first and returns early on any code other than Success. Results go either to the task's
 * own properties or to the shared Data store. The image task reads the raw web response through a
 * callback instead of Parse.
 */
using UnityEngine;
using UnityEngine.Networking;

using LitJson;
using Cute;
using DeckBuilder;
using NetworkTask = Cute.NetworkTask;
using WhizUtility;
using static Wizard.UIFriend.Friend;

namespace Wizard {
	public class DeckOrderTask : BaseTask {
		public class DeckOrderTaskParam : BaseParam {
			public int[] deck_order;
			public int deck_format;
		}
		public DeckOrderTask () {
			type = ApiType.Type.DeckOrder;
		}
		
		/// <summary>
		/// Callers pass the Format enum, and Data.FormatConvertApi turns it into the integer the
		/// request carries.
		/// </summary>
		public void SetParameter(int[] deck_order, Format format){
			var p = new DeckOrderTaskParam ();
			p.deck_order = deck_order;
			p.deck_format = Data.FormatConvertApi(format);

			this.Params = p;
		}
	}

	public class DeckSetTask : BaseTask {
		public class DeckSetTaskParam : BaseParam {
			public int deck_no;
			public int class_id;
		}
		public DeckSetTask () {
			type = ApiType.Type.DeckSet;
		}
		
		public void SetParameter(int deck_no, int class_id){
			var p = new DeckSetTaskParam ();
			p.deck_no = deck_no;
			p.class_id = class_id;

			this.Params = p;
		}
		
		/// <summary>
		/// Adds nothing to the base parse, so the base result code is returned unchanged.
		/// </summary>
		protected override int Parse(){
			int result = base.Parse();
			return result;
		}
	}

	public class DeckUpdateTask : BaseTask {
		public class DeckUpdateTaskParam : BaseParam {
			public int deck_no;
			public int class_id;
			public int leader_skin_id;
			public bool is_random_leader_skin;
			public int[] leader_skin_id_list;
			public long sleeve_id;
			public string deck_name;
			public int is_delete;
			public int[] card_id_array;
			public int deck_format;
			public int deck_type;
		}

		/// <summary>
		/// The request carries deletion as 0 or 1 rather than a bool, and SetParameter maps
		/// is_delete onto these two values.
		/// </summary>
		private const int IS_DECK_DELETE_OFF = 0;
		private const int IS_DECK_DELETE_ON = 1;

		public DeckUpdateTask () {
			type = ApiType.Type.DeckUpdate;
		}

		/// <summary>
		/// Set only by a successful Parse, so it stays null before the reply arrives or after a
		/// failed one.
		/// </summary>
		public AchievedInfo AchievedInfo { get; private set; }

		public void SetParameter(int deck_no, int class_id, int leader_skin_id, bool isRandomLeaderSkin, int[] leaderSkinIdList, long sleeve_id, string deck_name, bool is_delete, int[] card_id_array, Format format, int deck_type ) {
			var p = new DeckUpdateTaskParam ();
			p.deck_no = deck_no;
			p.class_id = class_id;
			p.leader_skin_id = leader_skin_id;
			p.is_random_leader_skin = isRandomLeaderSkin;
			p.leader_skin_id_list = leaderSkinIdList;
			p.sleeve_id = sleeve_id;
			p.deck_name = deck_name;
			p.is_delete = is_delete ? IS_DECK_DELETE_ON : IS_DECK_DELETE_OFF;
			p.card_id_array = card_id_array;
			p.deck_format = Data.FormatConvertApi(format);
			p.deck_type = deck_type;

			this.Params = p;
		}
		protected override int Parse() {
			int result = base.Parse ();
			// Returning here, before any data is touched, leaves AchievedInfo unset and the held
			// goods counts unchanged.
			if(result != (int)NetworkTask.ResultCode.Success) {
				return result;
			}
			
			AchievedInfo = new AchievedInfo(ResponseData["data"]["achieved_info"]);

			// The reward_list of the reply updates the player's held goods counts kept in
			// PlayerStaticData.
			PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(ResponseData["data"]["reward_list"]);

			return result;
		}
	}

	public class EmptyDeckInfoTask : BaseTask {
		public class EmptyDeckInfoTaskParam : BaseParam {
			public int deck_format;
		}
		public EmptyDeckInfoTask () {
			type = ApiType.Type.EmptyDeckInfo;
		}
		
		public void SetParameter(Format f){
			var p = new EmptyDeckInfoTaskParam ();
			p.deck_format = Data.FormatConvertApi(f);

			this.Params = p;
		}
		
		protected override int Parse(){
			int result = base.Parse();
			if(result != (int)NetworkTask.ResultCode.Success) {
				return result;
			}			
			// The value goes into shared state in Data.EmptyDeckInfo rather than onto the task, so
			// readers of EmptyDeckID see the newest reply.
			Data.EmptyDeckInfo.EmptyDeckID = ResponseData["data"]["empty_deck_num"].ToInt();
			return result;
		}
	}

	public class GenerateDeckImageTask : BaseTask {
		public class GenerateDeckCodeTaskParam : BaseParam {
			public int clan;
			public int deck_format;
			public int[] cardID;
			public int[] phantomCardID;
		}

		private const string HEADER_TWITTER_KEY = "X-TWITTER-MESSAGE";

		/// <summary>
		/// The System_0045 text fills the {0} slot of this type's API path template, and the
		/// resulting path is appended to the deck builder server URL.
		/// </summary>
		public override string Url {
			get {
				string baseURL = Data.SystemText.Get("System_0045");
				string taskURL = string.Format(ApiType.ApiList[this.type], baseURL);
				return string.Format("{0}{1}", CustomPreference.GetDeckBuilderServerURL(), taskURL); }
		}

		public byte[] ImageBytes { get; private set; }

		public string TwitterMessage { get; private set; }

		public GenerateDeckImageTask () {
			type = ApiType.Type.GenerateDeckImage;
			// Because this callback is assigned, the web response is handled by
			// HandleResponseData, which reads the header and body directly.
			this.CallbackOnUnityWebRequestDone = HandleResponseData;
		}

		/// <summary>
		/// deck_format takes the integer value of SubmitDeckType rather than a
		/// Data.FormatConvertApi result; phantomCardIdList defaults to null and is stored as
		/// passed.
		/// </summary>
		public void SetParameter(int clan_id, GenerateDeckCodeTask.SubmitDeckType type, int[] card_id_array, int[] phantomCardIdList = null) {
			var p = new GenerateDeckCodeTaskParam ();
			p.clan = clan_id;
			p.deck_format = (int)type;
			p.cardID = card_id_array;
			p.phantomCardID = phantomCardIdList;

			this.Params = p;
		}

		private void HandleResponseData(UnityWebRequest www) {
			string message;
			// The header carries Base64 of UTF-8 text. Without the header, TwitterMessage stays
			// null; a value that is not valid Base64 makes Convert.FromBase64String throw.
			if (www.GetResponseHeaders().TryGetValue(HEADER_TWITTER_KEY, out message)) {
				byte[] messageBytes = System.Convert.FromBase64String(message);
				this.TwitterMessage = System.Text.Encoding.UTF8.GetString(messageBytes);
			}

			SaveImageToBytes(www);

			// Success is reported only if a success callback was set.
			if (this.CallbackOnSuccess != null) {
				this.CallbackOnSuccess(NetworkTask.ResultCode.Success);
			}
		}

		/// <summary>
		/// Unity's LoadImage decodes the body and resizes the 1x1 texture to the image, and
		/// EncodeToPNG makes ImageBytes PNG whatever format arrived. The texture is destroyed
		/// afterwards to release its native memory.
		/// </summary>
		private void SaveImageToBytes(UnityWebRequest www) {
			Texture2D tempTexture = new Texture2D(1, 1);

			tempTexture.LoadImage(www.downloadHandler.data);
			ImageBytes = tempTexture.EncodeToPNG();

			Object.Destroy(tempTexture);
		}
	}

	public class GenerateDeckImageMaintenanceTask : BaseTask {
		public GenerateDeckImageMaintenanceTask () {
			type = ApiType.Type.GenerateDeckImageMaintenance;
		}
	}

	public class GetDeckDataFromCodeTask : BaseTask {
		public class GetDeckDataFromCodeTaskParam : BaseParam {
			public string deck_code;
		}

        /// <summary>
        /// Unlike the image task, the API path is appended to the deck builder server URL without
        /// any formatting.
        /// </summary>
        public override string Url {
			get { return string.Format("{0}{1}", CustomPreference.GetDeckBuilderServerURL(), ApiType.ApiList[this.type]); }
		}

		public GetDeckDataFromCodeTask () {
			type = ApiType.Type.GetDeckInfoFromDeckCode;
		}

		public void SetParameter(string deck_code){
			var p = new GetDeckDataFromCodeTaskParam ();
			p.deck_code = deck_code;

			this.Params = p;
			
		}
		protected override int Parse() {			
			int result = base.Parse();	
			if(result != (int)NetworkTask.ResultCode.Success) {
				return result;
			}
			// A new object replaces the earlier one in Data before it is filled, so nothing is
			// kept from a previous code lookup.
			Data.DeckDataFromDeckCode = new GetDeckDataFromCode();
			JsonData deckData = ResponseData["data"]["deck"];

			// Going through ToString lets int.Parse accept clan whether the JSON holds a number or
			// a numeric string.
			int class_id = int.Parse(deckData ["clan"].ToString());
			Data.DeckDataFromDeckCode.clan_id = class_id;			
			
			JsonData cardIDDataList = deckData ["cardID"];
			// card_ids keeps the length and order of cardID, duplicates included; for example,
			// [100, 100, 200] gives {100, 100, 200}.
			int dataCount = cardIDDataList.Count;
			Data.DeckDataFromDeckCode.card_ids = new int[dataCount];
			for (int i = 0; i < dataCount; i++) {
				Data.DeckDataFromDeckCode.card_ids[i] = cardIDDataList[i].ToInt();
			}
			return result;
		}
	}
}
