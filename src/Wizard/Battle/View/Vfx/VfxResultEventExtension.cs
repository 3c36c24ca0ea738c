/*
 * Collects the effects returned by a multicast delegate. Each overload invokes every delegate in
 * the invocation list in order, passes them all the same arguments, and registers each result in
 * one ParallelVfxPlayer. A null delegate yields the shared NullVfx.
 */
using System;

namespace Wizard.Battle.View.Vfx
{
	public static class VfxResultEventExtension
	{
		public static VfxBase GetAllFuncVfxResults(this Func<VfxBase> func)
		{
			return CallAllFunc(func, f => ((Func<VfxBase>)f)());
		}

		public static VfxBase GetAllFuncVfxResults<T1>(this Func<T1, VfxBase> func, T1 arg1)
		{
			return CallAllFunc(func, f => ((Func<T1, VfxBase>)f)(arg1));
		}

		public static VfxBase GetAllFuncVfxResults<T1, T2>(this Func<T1, T2, VfxBase> func, T1 arg1, T2 arg2)
		{
			return CallAllFunc(func, f => ((Func<T1, T2, VfxBase>)f)(arg1, arg2));
		}

		public static VfxBase GetAllFuncVfxResults<T1, T2, T3>(this Func<T1, T2, T3, VfxBase> func, T1 arg1, T2 arg2, T3 arg3)
		{
			return CallAllFunc(func, f => ((Func<T1, T2, T3, VfxBase>)f)(arg1, arg2, arg3));
		}

		private static VfxBase CallAllFunc(Delegate func, Func<Delegate, VfxBase> call)
		{
			if (func == null) return NullVfx.GetInstance();

			var result = ParallelVfxPlayer.Create();

			// Invoking a multicast Func directly keeps only the last result; walking the list
			// keeps all of them, so three handlers give three parallel effects.
			foreach (var singleFunc in func.GetInvocationList())
			{
				var resultVfx = call(singleFunc);
				result.Register(resultVfx);
			}

			return result;
		}
	}
}
