using System;
using JetBrains.Annotations;
using JetBrains.Metadata.Access;
using MetadataLite.API;
using MetadataLite.JetMetadataLite;
using Mono.Debugger.Soft;
using Mono.Debugging.Backend.CallStacks;
using TypeSystem;

namespace Mono.Debugging.Soft.Threads
{
  /// <summary>
  /// A frame on the Mono runtime as the debugger's models see it; its method's metadata is read from
  /// the module's file.
  /// </summary>
  public class SoftFramePhysicalAdapter : IFramePhysicalAdapter
  {
    private readonly StackFrame myFrame;
    private readonly SoftDebuggerSession mySession;

    public SoftFramePhysicalAdapter([NotNull] StackFrame frame, [NotNull] SoftDebuggerSession session)
    {
      myFrame = frame;
      mySession = session;
    }

    /// <summary>
    /// The runtime's client keeps an app domain's id to itself.
    /// </summary>
    public ulong AppDomainId => throw new NotSupportedException();

    /// <summary>
    /// The type system is kept out of the build.
    /// </summary>
    public IReifiedType ContainingType => throw new NotSupportedException();

    public IMetadataMethodLite Method
    {
      get
      {
        var method = mySession.AppDomainsManager.GetOrCreateModuleInfo(myFrame.Method.DeclaringType.Module).Metadata
          .GetMethodFromToken(new MetadataToken((uint)myFrame.Method.MetadataToken));
        return method.Method.ToLite(method.OwnerType);
      }
    }
  }
}
