/*
 * Sends a request that marks or unmarks one card as a favorite and, once the server reports
 * success, mirrors that change in the client's favorite-card list held by the data manager.
 * SetParameter must run before the task executes, because Parse reads the same stored parameter
 * object to decide whether to add or remove.
 */
using System.Collections.Generic;

namespace Wizard
{
    /// <summary>
    /// カードお気に入りタスク.
    /// </summary>
    public class CardProtectTask : BaseTask
    {
        public CardProtectTask()
        {
            // 設定.
            type = ApiType.Type.CardProtect;
        }

        /// <summary>
        /// Params.
        /// </summary>
        private CardProtectTaskParam _param;

        /// <summary>
        /// Parameter設定.
        /// </summary>
        public void SetParameter(int card_id, bool is_protected)
        {
            // The parameter object is kept in _param as well as in Params, so Parse can still read
            // the card id and flag after the response arrives.
            _param = new CardProtectTaskParam();
            _param.card_id = card_id;
            _param.is_protected = is_protected;

            Params = _param;
        }
            
        /// <summary>
        /// 解析.
        /// </summary>
        protected override int Parse()
        {
            int result = base.Parse();

            if (result != Error.SUCCESS)
            {
                return result;
            }

            // List.Add appends without checking membership, so favoriting an id already in the
            // list gives it a second entry; List.Remove drops only the first match and does
            // nothing if the id is absent.
            List<int> currentFavoriteCardIdList = GameMgr.GetIns().GetDataMgr().FavoriteCardList;
            if (_param.is_protected)
            {
                currentFavoriteCardIdList.Add(_param.card_id);
            }
            else
            {
                currentFavoriteCardIdList.Remove(_param.card_id);
            }

            return result;
        }

        /// <summary>
        /// 各種パラメータクラス.
        /// </summary>
        public class CardProtectTaskParam : BaseParam
        {
            public int card_id;                         // カードID.
            public bool is_protected;                   // お気に入り登録ならtrue、解除ならfalse.
        }
    }
}
