/*
 * Supplies the frame test for the shared synchronous task run processor, which receives the task
 * socket and task id extractor. The session is kept for matching the frame's function as a Task
 * method.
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
internal class CorTaskRunSynchronouslyProcessor(CorDebuggerSession session, TaskSocket taskSocket, TaskIdExtractor taskIdExtractor)
  : TaskRunSynchronouslyProcessor<ICorValue, ICorThread, ICorFrame>(taskSocket, taskIdExtractor)
{
  private readonly CorDebuggerSession mySession = session;

  protected override bool IsInternalRunSynchronously(IStackFrame<ICorFrame> stackFrame)
  {
    ICorDebugFunction function = stackFrame.Frame.GetFunctionSafe();
    // Matches the Task method named InternalRunSynchronously through IsTaskMethod; a frame whose
    // function can't be obtained never matches.
    return (ComObject) function != (ComObject) null && function.IsTaskMethod("InternalRunSynchronously", this.mySession);
  }
}
