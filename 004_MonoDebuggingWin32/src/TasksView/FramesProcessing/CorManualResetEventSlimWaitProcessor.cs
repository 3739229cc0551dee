/*
 * Supplies the frame test for the shared ManualResetEventSlim wait processor, which receives the
 * task socket and task id extractor. The session is kept for matching the frame's function by
 * declaring type and method name.
 */
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Async.Graph.Fillers.Frames.Processors;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Utils;
using SharpGen.Runtime;

namespace Mono.Debugging.Win32.TasksView.FramesProcessing;

#nullable enable
[DebuggerSessionComponent(typeof(CorDebuggerType))]
internal class CorManualResetEventSlimWaitProcessor(
  CorDebuggerSession session,
  TaskSocket taskSocket,
  TaskIdExtractor taskIdExtractor)
  : ManualResetEventSlimWaitProcessor<ICorValue, ICorThread, ICorFrame>(taskSocket, taskIdExtractor)
{
  private readonly CorDebuggerSession mySession = session;

  protected override bool IsManualResetEventSlimWait(IStackFrame<ICorFrame> stackFrame)
  {
    ICorDebugFunction function = stackFrame.Frame.GetFunctionSafe();
    // A frame whose function can't be obtained never matches; otherwise both the type name and the
    // method name must agree.
    return (ComObject) function != (ComObject) null && function.Is("System.Threading.ManualResetEventSlim", "Wait", this.mySession);
  }
}
