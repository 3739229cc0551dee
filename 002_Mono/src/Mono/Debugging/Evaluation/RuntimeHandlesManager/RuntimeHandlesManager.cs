using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using JetBrains.Diagnostics;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Evaluation.RuntimeHandlesManager
{
  /// <summary>
  /// This class is used to alloc and free handles which are kept in the dll
  /// for as long as there is a c# variable referencing them.
  /// <example>
  /// For example, when printing a custom value type:
  /// 1. The value - S (struct) is created in the dll.
  /// 2. A handle is allocated ant it's value is previously created S instance.
  /// 3. The handle is disposed when the c# variable gets out of reach.
  /// </example>
  /// </summary>
  /// <typeparam name="TValue">
  /// Currently, all derivatives of this class support {@link Mono.Debugging.Soft.SoftDebuggerValue} (including {@link Mono.Debugging.Soft.SoftDebuggerObjectValue})
  /// or {@link System.Object} types.
  /// </typeparam>
  public abstract class RuntimeHandlesManager<TValue> : IRuntimeHandlesManager<TValue> where TValue : class
  {
    protected readonly List<long> HandleAddresses;
    protected readonly BidirectionalMapOnDictionary<string, long> IdToAddress;
    protected readonly ILogger Logger;

    /// <summary>
    /// Only addresses recorded in HandleAddresses can be released later, and only those in
    /// IdToAddress can be released by id.
    /// </summary>
    protected abstract bool TryAllocWithIdInternal(IStackFrame? stackFrame, TValue value, string? id = null);

    protected RuntimeHandlesManager(ILogger logger)
    {
      Logger = logger;
      IdToAddress = new BidirectionalMapOnDictionary<string, long>();
      HandleAddresses = new List<long>();
    }

    public bool TryAlloc(IStackFrame? stackFrame, TValue value)
    {
      return TryAllocWithIdInternal(stackFrame, value);
    }


    public bool TryAllocById(IStackFrame? stackFrame, TValue value, string id)
    {
      return TryAllocWithIdInternal(stackFrame, value, id);
    }


    public bool TryReleaseById(IStackFrame? stackFrame, string id)
    {
      // An id with no mapped address returns false.
      return IdToAddress.TryGetRightByLeft(id, out var handle) && TryRelease(stackFrame, handle);
    }

    public void ReleaseAllHandles(IStackFrame? stackFrame)
    {
      // Iterate a copy. TryRelease removes entries from HandleAddresses, and changing the list
      // while enumerating it directly would throw.
      foreach (var handleAddress in HandleAddresses.ToArray())
      {
        TryRelease(stackFrame, handleAddress);
      }
    }

    public bool HasHandles()
    {
      return HandleAddresses.Any();
    }

    protected abstract void FreeGcHandle(IStackFrame? stackFrame, long handleAddress);


    private bool TryRelease(IStackFrame? stackFrame, long handleAddress)
    {
      // An unknown or already released address returns false without calling FreeGcHandle, so the
      // same address is not freed twice here.
      if (!HandleAddresses.Contains(handleAddress)) return false;
      try
      {
        FreeGcHandle(stackFrame, handleAddress);
      }
      catch (Exception)
      {
        Logger.Trace()?.Log("Exception while releasing GcHandle");
        return false;
      }
      finally
      {
        // This runs even when FreeGcHandle throws, so a failed release still forgets the address
        // and its id. The call returns false, and the handle cannot be released again.
        HandleAddresses.Remove(handleAddress);
        IdToAddress.RemoveRight(handleAddress);
      }

      return true;
    }
  }
}
