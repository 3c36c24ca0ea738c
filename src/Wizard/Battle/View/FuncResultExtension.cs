using System;
using System.Collections.Generic;
using System.Linq;

namespace Wizard.Battle.View
{
    public static class FuncResultExtension
    {
        /// <summary>
        /// Calls each handler of a multicast delegate and gives every result, in invocation order.
        /// A null delegate gives none.
        /// </summary>
        public static List<TResult> GetAllFuncCallResults<TResult>(this Func<TResult> func)
        {
            if (func == null)
            {
                return new List<TResult>();
            }
            return func.GetInvocationList().Select(f => ((Func<TResult>)f)()).ToList();
        }
    }
}
