/*
 * Asks the server for select-skin ownership for one pack id and regroups the answer by clan.
 * SetParameter puts the pack id into parent_gacha_id on the request param. After a successful base
 * parse, Parse replaces SkinCardListInClassDic with one list per clan, built from the per-clan
 * objects in the response's data section.
 */
using System;
using System.Collections.Generic;
using Wizard;

namespace Wizard
{
	using LitJson;

	public class GetSelectSkinOwnedStatusTask : BaseTask
    {
        public Dictionary<CardBasePrm.ClanType, List<SelectSkinCardInfo>> SkinCardListInClassDic { get; private set; }

		public GetSelectSkinOwnedStatusTask()
		{
			this.type = ApiType.Type.GetSelectSkinOwnedStatus;
		}

		/* ------------------------------------------------------------
		 * 名前 : SetParameter()
		 * 用途 : 送信に必要なパラメータをセットする
		 * 引数 :  int packId 祈願ID
		 * 戻値 : なし
		 * ------------------------------------------------------------ */
		public void SetParameter(int packId)
        {
			var param = new SelectSkinCardListTaskParam();
			param.parent_gacha_id = packId;

			this.Params = param;
		}

		/// <summary>
		/// 正常戻り値が返ってきた時に実行される
		/// </summary>
		/// <returns>戻り値</returns>
		protected override int Parse()
		{
			int functionResult = base.Parse();
			if (functionResult != Const.FUNCTION_RESULT_TRUE)
			{
				return functionResult;
			}

			

            JsonData data = this.ResponseData["data"];
            SkinCardListInClassDic = new Dictionary<CardBasePrm.ClanType, List<SelectSkinCardInfo>>();
            // Covers every clan from MIN up to but not including MAX. Each clan gets a list, even
            // when the server sent no cards for it.
            for (CardBasePrm.ClanType type = CardBasePrm.ClanType.MIN; type < CardBasePrm.ClanType.MAX; ++type)
            {
                SkinCardListInClassDic[type] = new List<SelectSkinCardInfo>();
                // Clan entries are keyed by the enum's integer value as a string; for example, a
                // clan whose value is 3 is read from data["3"].
                JsonData dataInClass = data[((int)type).ToString()];
                if (dataInClass.Count != 0)
                {
                    // Each key is a card master id. The keys are copied into a list so the loop
                    // can index them, and the card order follows the key order of the JSON object.
                    List<string> keyList = new List<string>(dataInClass.Keys);
                    for (int index = 0; index < keyList.Count; ++index)
                    {
                        string cardMasterID = keyList[index];
                        var skinInfo = new SelectSkinCardInfo(dataInClass[cardMasterID], type);
                        SkinCardListInClassDic[type].Add(skinInfo);
                    }
                }
            }

			return functionResult;
		}


		public class SelectSkinCardListTaskParam : BaseParam
		{
            /// <summary>祈願ID</summary>
            public int parent_gacha_id;

		}

	}
}
