using JetBrains.Annotations;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Evaluation.RuntimeHandlesManager
{
  /// <summary>
  /// Used to work with lifetime of remote values inside debuggee.
  /// [En/De]capsulates unmanaged GCHandles. Implementation is socket dependent.
  /// </summary>
  public interface IRuntimeHandlesManager<in TValue>
  {
    /// <summary>
    /// False when no handle could be allocated for the value.
    /// </summary>
    bool TryAlloc(IStackFrame stackFrame, TValue value);

    /// <summary>
    /// Handles made with an id are released by that id through TryReleaseById.
    /// </summary>
    bool TryAllocById(IStackFrame stackFrame, TValue value, string id);

    /// <summary>
    /// Releases GCHandle, allocated with special id
    /// </summary>
    bool TryReleaseById(IStackFrame stackFrame, string id);

    /// <summary>
    /// Releases all GCHandles, allocated with this manager
    /// </summary>
    void ReleaseAllHandles(IStackFrame stackFrame);

    /// <summary>
    /// Lets callers skip ReleaseAllHandles when nothing was allocated.
    /// </summary>
    bool HasHandles();
  }
}
