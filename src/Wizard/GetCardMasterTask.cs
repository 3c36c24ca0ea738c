/*
 * Downloads the card master data for a given hash and turns it into JSON. Parse takes the
 * card_master string from the response, decodes it from Base64, decompresses it with GZipStream,
 * reads the bytes as UTF-8 and parses the text with JsonMapper into CardMasterJsonData.
 */
namespace Wizard
{
    using BestHTTP.Decompression.Zlib;
    using LitJson;
    using System;
    using System.Text;

    public class GetCardMasterTask : BaseTask
    {
        public JsonData CardMasterJsonData { get;private set; }

        public GetCardMasterTask(string cardMasterHash)
        {
            type = ApiType.Type.GetCardMaster;
            Params = new CardMasterTaskParam(cardMasterHash);
        }

        protected override int Parse()
        {
            var result = base.Parse();
            if (result != 1) { return result; }

            var src = Convert.FromBase64String(ResponseData["data"]["card_master"].ToString());                 // base64デコード

            // The steps must run in this order: Base64 decoding yields the compressed bytes, and
            // only after decompression do they form UTF-8 JSON text.
            var dst = Encoding.UTF8.GetString(GZipStream.UncompressBuffer(src));      // zlibデコード

            CardMasterJsonData = JsonMapper.ToObject(dst);

            return result;
        }

        public class CardMasterTaskParam : BaseParam
        {
            public string card_master_hash { get; private set; }

            public CardMasterTaskParam(string cardMasterHash)
            {
                this.card_master_hash = cardMasterHash;
            }
        }
    }
}
