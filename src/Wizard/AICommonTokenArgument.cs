/*
 * Summons tokens onto the virtual field on the tag owner's side. InitExpressions takes the token
 * id from the second-to-last expression and the count from the last one. GetTokenIds resolves the
 * id either directly from an ID token or from an argument that names a card, then repeats it count
 * times. Execute passes that list to the summon utility.
 */
namespace Wizard
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// 汎用的なトークン召喚タグ。
	/// </summary>
	public class AICommonTokenArgument : AIScriptArgumentExpressions
	{
		/// <summary>
		/// This is never set here, so it only changes if a subclass sets it.
		/// </summary>
		public AIScriptTokenArgType SideType {
			get;
			protected set;
		}

		protected AIPolishConvertedExpression tokenId;
		protected AIPolishConvertedExpression tokenCount;

		private const int INVALID_TOKEN_ID = -1;
		/// <summary>
		/// Both offsets are counted from the end of the expression list.
		/// </summary>
		protected const int TOKEN_ID_INDEX_OFFSET = 2;
		protected const int TOKEN_COUNT_INDEX_OFFSET = 1;

		protected virtual int ArgumentCountLimitMin {
			get { return 2; }
		}

		public AICommonTokenArgument( string text ) : base( text ) { }

		protected override void InitExpressions(string text)
		{
			base.InitExpressions(text);

			// With fewer expressions than the minimum, tokenId and tokenCount stay unset.
			// Subclasses can raise the minimum by overriding ArgumentCountLimitMin.
			if ( _exprList.Count < ArgumentCountLimitMin )
			{
				return;
			}

			tokenId = _exprList[_exprList.Count - TOKEN_ID_INDEX_OFFSET];
			tokenCount = _exprList[_exprList.Count - TOKEN_COUNT_INDEX_OFFSET];
		}

		public override void Execute
		(
			AIVirtualCard tagOwner,
			AIVirtualField field,
			List<int> playPtn,
			AISituationInfo situation = null
		)
		{
			// An empty id list means nothing is summoned.
			List<int> tokenIds = GetTokenIds( tagOwner, playPtn, situation );
			if ( tokenIds == null || tokenIds.Count <= 0 ) { return; }

			AISummonTokenUtility.SummonTokenOnVirtualField( tokenIds , tagOwner, field, situation,
				tagOwner.IsAlly, AISummonTokenUtility.TokenType.Default );
		}

		public List<int> GetTokenIds
		(
			AIVirtualCard tagOwner,
			List<int> playPtn,
			AISituationInfo situation = null
		)
		{
			var result = new List<int>();
			var id = INVALID_TOKEN_ID;

			// The expressions are evaluated against the owner's own field, not the field passed to
			// Execute, and with no situation.
			var virField = tagOwner.SelfField;

			if ( tokenId.TokenList[0] is AIScriptIDToken )
			{
				id = this.tokenId.EvalID();
			}
			else
			{
				// A token that is not an ID is evaluated to a number and cast to an argument type.
				// That type picks the card whose BaseId becomes the token id.
				AIScriptTokenArgType argType = (AIScriptTokenArgType)(int)(tokenId.EvalArg
				(
					tagOwner,
					playPtn,
					virField,
					null
				));

				id = GetTokenIdFromArgument(argType, tagOwner, situation);
			}

			// An unresolved id yields an empty list.
			if(id == INVALID_TOKEN_ID){return result;}

			// The count sets the number of copies. A count of 3 yields the id three times, and
			// zero or a negative count yields an empty list.
			var count = (int)tokenCount.EvalArg( tagOwner, playPtn, virField, null );
			for(int i = 0; i < count ; i ++)
			{
				result.Add( id );
			}

			return result;
		}

		/// <summary>
		/// 引数の種類からトークンIDを取得する。
		/// </summary>
		/// <param name="argType"></param>
		/// <param name="tagOwner"></param>
		/// <param name="situation"></param>
		/// <returns></returns>
		private int GetTokenIdFromArgument(AIScriptTokenArgType argType, AIVirtualCard tagOwner, AISituationInfo situation)
		{
			AIVirtualCard card = null;
			switch ( argType )
			{
			case AIScriptTokenArgType.SELF:
				card = tagOwner;
				break;
			// SELECTED_TARGET needs a situation. Without one, or for any other type, no card is
			// chosen and the id is invalid.
			case AIScriptTokenArgType.SELECTED_TARGET:
				if ( situation != null )
				{
					card = situation.ActionTarget;
				}
				break;
			default:
				break;
			}
			if(card == null){
				return INVALID_TOKEN_ID;
			}else{
				return card.BaseId;
			}

		}

		public override List<int> GetReferringOtherInplayIds()
		{
			// Returning null reports that no other in-play card is referred to.
			return null; // tagOwnerのみなら必要ない
		}
	}
}
