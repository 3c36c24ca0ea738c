/*
 * Parses a when-play tag argument from text into an expression list. Counting back from the end,
 * the tail holds an optional select count and then the select type. InitializeSelectCount must run
 * before the select type is read, because it sets the offset that SELECT_TYPE_OFFSET depends on.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
    public class AIWhenPlayTagArgument : AIFiltersAndSelectTypeArgument
    {
        AIPolishConvertedExpression _selectCount;

        /// <summary>
        /// Distance from the end of the list to the select-count expression, set to 0 when there is
        /// no select count.
        /// </summary>
        int _expectedSelectCountArgOffset;

        protected virtual bool _isSelectCountImplemented
        {
            get { return false; }
        }

        /// <summary>
        /// Example: with a select count the type is second from last (1+1=2); without one it is the
        /// last entry (0+1=1).
        /// </summary>
        protected override int SELECT_TYPE_OFFSET
        {
            get { return _expectedSelectCountArgOffset + 1; }
        }

        protected virtual int DEFAULT_SELECT_COUNT_OFFSET
        {
            get { return 1; }
        }

        public AIWhenPlayTagArgument( string text ): base( text ) { }

        protected override void InitExpressions( string text )
        {
            InitExprList( text );
            InitializeSelectCount();

            AIPolishConvertedExpression selectTypeExpr = _exprList[_exprList.Count - SELECT_TYPE_OFFSET];
            SelectType = AIPlayTagInitializingUtility.CreateSingleArgType( selectTypeExpr, LegalSelecyTypes );
            InitializeFilter();
        }

        //or 段がある場合、評価用に数値の大小があまり意味を持たなくなるので注意
        public List<AIVirtualCard> GetTargetSelectCandidates( AIVirtualCard owner, AIVirtualField field ) //flag=0,1(select系以外はnullになる)
        {
            // Only TARGET_SELECT and SECOND_TARGET_SELECT have candidates. Other types return
            // null, which callers must tell apart from an empty list.
            if ( SelectType != AIScriptTokenArgType.TARGET_SELECT && SelectType != AIScriptTokenArgType.SECOND_TARGET_SELECT )
            {
                return null;
            }

            List<int> playPtn = field.BestPlayPtn;
            List<AIVirtualCard> candidates = GetTargetsFromField( owner, field, playPtn, null, true );

            if ( candidates != null && candidates.Count > 0 )
            {
                // Legality filtering runs only on a non-empty list; null or empty results are
                // returned as they are.
                candidates = AITargetSelectFilteringUtility.GetLegalCandidates( candidates, playPtn, null );
            }

            return candidates;
        }

        //selectの候補数
        public int GetSelectCount( AIVirtualCard owner, AIVirtualField field, List<int> playPtn, AISituationInfo situation )
        {
            if ( _selectCount == null )
            {   //指定されてなかったら1
                return 1;
            }

            // The value of the expression is truncated to int.
            return ( int )_selectCount.EvalArg( owner, playPtn, field, situation );
        }

        void InitializeSelectCount()
        {
            _selectCount = null;
            if ( _isSelectCountImplemented == true )
            {
                _expectedSelectCountArgOffset = DEFAULT_SELECT_COUNT_OFFSET;

                AIPolishConvertedExpression expr = _exprList[_exprList.Count - _expectedSelectCountArgOffset];
                // Only a mathematical expression counts as a select count. Otherwise the offset
                // falls back so the last entry is read as the select type.
                if ( expr.IsMathematicExpress() )
                {   //あるにはあるが多い可能性あり
                    _selectCount = expr;
                }
            }

            if ( _selectCount == null )
            {
                _expectedSelectCountArgOffset = DEFAULT_SELECT_COUNT_OFFSET - 1;
            }
        }
    }
}
