/*
 * Supplies the frame test for the shared task wait processor, which receives the task socket and
 * task id extractor. The session serves twice: it reports the debuggee runtime, which picks the
 * Task method name to look for, and it resolves that name against the frame's function.
 */
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Util.DataStructures;
using Mono.Debugging.Async.Graph.Fillers.Frames.Processors;
using Mono.Debugging.Autofac;
using Mono.Debugging.Debugee;
using Mono.Debugging.Backend;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Utils;

#nullable enable
namespace Mono.Debugging.Win32.TasksView.FramesProcessing;

[DebuggerSessionComponent(typeof(CorDebuggerType))]
internal class CorTaskWaitProcessor : TaskWaitProcessor<ICorValue, ICorThread, ICorFrame>
{
  private readonly CorDebuggerSession mySession;

  public CorTaskWaitProcessor(
    CorDebuggerSession session,
    TaskSocket taskSocket,
    TaskIdExtractor taskIdExtractor)
    : base(taskSocket, taskIdExtractor)
  {
    mySession = session;
  }

  /// <summary>
  /// Reads the runtime on each call, so the same frame test works for whichever runtime the session
  /// is attached to; a frame without a function is rejected first.
  /// </summary>
  protected override bool IsInternalWait(IStackFrame<ICorFrame> stackFrame)
  {
    ICorDebugFunction function = stackFrame.Frame.GetFunctionSafe();
    if (function == null)
      return false;
    DebugeeRuntime debugeeRuntime = mySession.DebugeeRuntime;
    // .NET Framework, and .NET Core up to version 2, use InternalWait; every other case, including
    // an unknown version, uses InternalWaitCore.
    if (debugeeRuntime.IsDotNetFramework() || debugeeRuntime.IsDotNetCoreUpTo(2) == TriState.True)
      return IsInternalWait(function);
    return IsInternalWaitCore(function);
  }

  /// <summary>
  /// Both helpers match a Task method by name through the session; they differ from the frame
  /// overload by taking the function itself.
  /// </summary>
  private bool IsInternalWaitCore(ICorDebugFunction function)
  {
    return function.IsTaskMethod("InternalWaitCore", mySession);
  }

  private bool IsInternalWait(ICorDebugFunction function)
  {
    return function.IsTaskMethod("InternalWait", mySession);
  }
}
