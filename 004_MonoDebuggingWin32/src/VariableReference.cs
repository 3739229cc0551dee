/*
 * Wraps a debuggee value that has already been obtained, such as the this value, under a fixed
 * name and fixed flags. Reads return the wrapped value, and writes go through its SetValue with
 * this reference's adapter and context.
 */
using Mono.Debugging.Client;
using Mono.Debugging.Evaluation;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Interop.WinApi;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Win32
{
  public class VariableReference : ValueReference<CorEvaluationContext, ICorDebugType, ICorValue>
  {
    private readonly ICorValue var;
    
    [CanBeNull]
    private readonly IMetadataType metadataType;
    
    private readonly ObjectValueFlags flags;
    private readonly string name;

    public VariableReference(CorObjectAdaptor adapter, CorEvaluationContext ctx, ICorValue var,
      [CanBeNull] IMetadataType metadataType, string name, ObjectValueFlags flags) : base(adapter, ctx)
    {
      this.flags = flags;
      this.var = var;
      this.metadataType = metadataType;
      this.name = name;
    }

    public override ICorValue Value
    {
      get { return var; }
      set { var.SetValue((CorObjectAdaptor) Adapter, Context, value); }
    }

    public override string Name
    {
      get { return name; }
    }

    /// <summary>
    /// Prefers the value's exact runtime type. If there is no value or the lookup fails, the
    /// metadata type is used instead. With neither, the type falls back to System.Object, as
    /// happens for a null value that has no metadata type.
    /// </summary>
    public override ICorDebugType Type
    {
      get
      {
        var val = var.Value;
        if (val != null)
        {
          ICorDebugType exactType;
          var hr = val.GetExactTypeSafe(out exactType);
          if (hr.SUCCEEDED())
            return exactType;
        }

        if (metadataType != null) return metadataType.ConstructCorType(Context);
        return Adapter.GetType(Context, "System.Object");
      }
    }

    public override ObjectValueFlags Flags
    {
      get { return flags; }
    }
  }
}
