/*
 * Lets evaluator code read a debuggee string: Length unwraps the held value into a Cor string
 * value on every call and asks it for the count, while Substring slices the Value property.
 */
using System;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;
using Mono.Debugging.Evaluation;

namespace Mono.Debugging.Win32
{
	public partial class StringAdaptor : IStringAdaptor
	{
		readonly CorEvaluationContext ctx;
		readonly ICorValue obj;

		public StringAdaptor (EvaluationContext ctx, ICorValue obj)
		{
			this.ctx = (CorEvaluationContext)ctx;
			this.obj = obj;
		}

		ICorDebugStringValue UnwrapString() {
			var s = CorValueUtil.GetRealObject<ICorDebugStringValue>(obj.Value, ctx, true);
			// A null result means the real object is not a string.
			if (s == null) {
				throw new InvalidOperationException ("object reference is not a string");
			}
			return s;
		}

		public int Length {
			get {
				HResultsEx.AssertSucceeded(UnwrapString().GetLength(out uint length),
					"Cannot take the string value length.");
				return (int) length;
			}
		}

		public string Substring (int index, int length)
		{
			return Value.Substring (index, length);
		}
	}
}
