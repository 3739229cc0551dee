/*
 * Supplies the frame test for the shared state machine MoveNext processor, which also receives a
 * frames deleter along with the task socket and task id extractor. The session is kept for the
 * function check.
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
internal class CorStateMachineMoveNextFramesProcessor(
  CorDebuggerSession session,
  TaskSocket taskSocket,
  TaskIdExtractor taskIdExtractor,
  FramesDeleter framesDeleter)
  : StateMachineMoveNextProcessor<ICorValue, ICorThread, ICorFrame>(taskSocket, taskIdExtractor, framesDeleter)
{
  private readonly CorDebuggerSession mySession = session;

  protected override bool IsStateMachineMoveNext(IStackFrame<ICorFrame> stackFrame)
  {
    ICorDebugFunction function = stackFrame.Frame.GetFunctionSafe();
    // Unlike its neighbours, this check names no fixed type; the shared
    // IsStateMachineMoveNextMethod helper decides, and a frame without a function never matches.
    return (ComObject) function != (ComObject) null && function.IsStateMachineMoveNextMethod(this.mySession);
  }
}
