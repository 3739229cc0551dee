/*
 * A VariableReference named "this" with no metadata type, so its Type comes from the value or
 * falls back to System.Object.
 */
using Mono.Debugging.Client;
using JetBrains.Debugger.CorApi.ComInterop;

namespace Mono.Debugging.Win32
{
  public class ThisReference : VariableReference
  {    
    public ThisReference(CorObjectAdaptor adapter, CorEvaluationContext ctx, ICorValue var, ObjectValueFlags flags)
      : base(adapter, ctx, var, null, "this", flags)
    {
    }
  }
}
