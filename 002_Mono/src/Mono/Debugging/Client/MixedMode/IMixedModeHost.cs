using System;
using Mono.Debugging.Client.Events;

namespace Mono.Debugging.Client.MixedMode
{
  /// <summary>
  /// The part of a session that debugs the native code of the program through LLDB, beside the
  /// managed debugger.
  /// </summary>
  public interface IMixedModeHost
  {
    void SetLLDBProcessId(long processId);

    /// <summary>
    /// Blocks until LLDB has attached to the debugged process; throws on timeout.
    /// </summary>
    void WaitForLLDBAttachedToProcess();

    /// <summary>
    /// Takes over a stop event of the session: true when the host keeps it, to be sent later by
    /// SendLastStopEvent; false when the session sends it itself.
    /// </summary>
    bool HandleTargetEvent(Action<TargetEventArgs> sendEvent, TargetEventArgs args, bool? sendToLLDB = null);

    void SendLastStopEvent(long threadId);

    void SuspendUserNativeThreadsForManagedEvaluation();
  }
}
