/*
 * Supplies the frame test for the shared wait-all processor, which receives the task socket and
 * task id extractor. The session is kept for matching the frame's function as a Task method.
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
internal class CorTaskWaitAllProcessor(CorDebuggerSession session, TaskSocket taskSocket, TaskIdExtractor taskIdExtractor)
  : TaskWaitAllProcessor<ICorValue, ICorThread, ICorFrame>(taskSocket, taskIdExtractor)
{
  private readonly CorDebuggerSession mySession = session;

  protected override bool IsWaitAll(IStackFrame<ICorFrame> stackFrame)
  {
    ICorDebugFunction function = stackFrame.Frame.GetFunctionSafe();
    // The match is on WaitAllBlockingCore, found through IsTaskMethod; a frame without a function
    // never matches.
    return (ComObject) function != (ComObject) null && function.IsTaskMethod("WaitAllBlockingCore", this.mySession);
  }
}
