using System;
using JetBrains.Annotations;
using MetadataLite.API;
using MetadataLite.JetMetadataLite;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.CallStacks;
using TypeSystem;

namespace Mono.Debugging.Win32.Frames
{
  /// <summary>
  /// A frame of a thread of the CLR, its own physical adapter: its method's metadata is read from the
  /// module's file; its app domain and containing type serve values only, which are kept out.
  /// </summary>
  public class CorStackFrame : StackFrame<ICorFrame>, IFramePhysicalAdapter
  {
    private readonly CorDebuggerSession mySession;
    private FramePropertiesCalculationOptions myOptions;
    private IStackFrameProperties myProperties;

    public CorStackFrame([NotNull] ICallStack callStack, [NotNull] ICorFrame frame, [NotNull] CorDebuggerSession session)
      : base(callStack, frame)
    {
      mySession = session;
    }

    public override IStackFrameProperties Properties => myProperties ??= new CorStackFrameProperties(Frame, mySession, myOptions);

    public override IDebuggerSession DebuggerSession => mySession;

    public override IModuleInfo ModuleInfo
    {
      get
      {
        var module = Frame.GetFunctionSafe()?.GetModule();
        return module == null ? null : mySession.AppDomainsManager.GetOrCreateModuleInfo(module);
      }
    }

    /// <summary>
    /// The properties are worked out anew from the symbols the options name.
    /// </summary>
    public override void SetOptions(FramePropertiesCalculationOptions options)
    {
      myOptions = options;
      myProperties = null;
    }

    public override IFramePhysicalAdapter PhysicalAdapter => this;

    public ulong AppDomainId => throw new NotSupportedException();

    public IReifiedType ContainingType => throw new NotSupportedException();

    public IMetadataMethodLite Method
    {
      get
      {
        var function = Frame.GetFunctionSafe();
        var method = function == null ? null : function.GetMethodInfo(mySession);
        return method?.Method.ToLite(method.OwnerType);
      }
    }
  }
}
