/*
 * Registers a runtime-handles manager for Cor debugger sessions; its handle allocation always
 * fails and its handle freeing does nothing.
 */
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Win32.Evaluation.NewGen {
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorRuntimeHandlesManager : Mono.Debugging.Evaluation.RuntimeHandlesManager.RuntimeHandlesManager<ICorDebugValue> {
    public CorRuntimeHandlesManager(ILogger logger) : base(logger) {
    }

    protected override bool TryAllocWithIdInternal(IStackFrame stackFrame, ICorDebugValue value, string id = null) {
      // Reports that no handle was allocated, whatever the value or id.
      return false;
    }

    protected override void FreeGcHandle(IStackFrame stackFrame, long handleAddress) {
    }
  }
}
