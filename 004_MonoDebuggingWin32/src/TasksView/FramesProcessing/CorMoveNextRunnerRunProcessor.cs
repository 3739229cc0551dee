/*
 * Supplies the frame test for the shared MoveNextRunner processor, which receives the task socket
 * and task id extractor. The session is kept for matching the frame's function by type and method
 * name.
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
internal class CorMoveNextRunnerRunProcessor(
  CorDebuggerSession session,
  TaskSocket taskSocket,
  TaskIdExtractor taskIdExtractor)
  : MoveNextRunnerRunProcessor<ICorValue, ICorThread, ICorFrame>(taskSocket, taskIdExtractor)
{
  private readonly CorDebuggerSession mySession = session;

  protected override bool IsMoveNextRunnerRun(IStackFrame<ICorFrame> stackFrame)
  {
    ICorDebugFunction function = stackFrame.Frame.GetFunctionSafe();
    // The "+" joins a nested type to its declaring type, so this matches Run on MoveNextRunner
    // nested in AsyncMethodBuilderCore; a frame without a function never matches.
    return (ComObject) function != (ComObject) null && function.Is("System.Runtime.CompilerServices.AsyncMethodBuilderCore+MoveNextRunner", "Run", this.mySession);
  }
}
