/*
 * Supplies the frame test for the shared state machine box MoveNext processor, which also receives
 * a frames deleter along with the task socket and task id extractor. The session is kept for
 * matching the frame's function by name.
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
internal class CorStateMachineBoxMoveNextFramesProcessor(
  CorDebuggerSession session,
  TaskSocket taskSocket,
  TaskIdExtractor taskIdExtractor,
  FramesDeleter framesDeleter)
  : StateMachineBoxMoveNextProcessor<ICorValue, ICorThread, ICorFrame>(taskSocket, taskIdExtractor, framesDeleter)
{
  private readonly CorDebuggerSession mySession = session;

  protected override bool IsStateMachineBoxMoveNext(IStackFrame<ICorFrame> stackFrame)
  {
    ICorDebugFunction function = stackFrame.Frame.GetFunctionSafe();
    // In this metadata name, `1 marks one generic parameter and "+" a nested type, so the box
    // nested in the generic AsyncTaskMethodBuilder matches; a frame without a function never does.
    return (ComObject) function != (ComObject) null && function.Is("System.Runtime.CompilerServices.AsyncTaskMethodBuilder`1+AsyncStateMachineBox`1", "MoveNext", this.mySession);
  }
}
