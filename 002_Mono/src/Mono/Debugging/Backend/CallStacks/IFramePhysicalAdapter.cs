using JetBrains.Annotations;
using MetadataLite.API;
using TypeSystem;

namespace Mono.Debugging.Backend.CallStacks
{
  /// <summary>
  /// The physical frame as the debugger's models see it: its app domain, its method's metadata and
  /// the reified type that contains the method.
  /// </summary>
  public interface IFramePhysicalAdapter
  {
    ulong AppDomainId { get; }

    [CanBeNull]
    IReifiedType ContainingType { get; }

    [CanBeNull]
    IMetadataMethodLite Method { get; }
  }
}
