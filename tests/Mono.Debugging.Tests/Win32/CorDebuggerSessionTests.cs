/*
 * Drives a Cor debugger session over an in-memory process with two threads through run, stop,
 * continue and exit, watching both the process state and the target events the session raises. The
 * process and its threads are built before the container so the session sees them when it starts;
 * thread 7 is created first and becomes the active thread after the stop.
 */
using System.Collections.Generic;
using System.Linq;
using Autofac;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.InMemory;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Client;
using Mono.Debugging.Win32;
using Mono.Debugging.Win32.Frames;
using Xunit;

namespace Mono.Debugging.Tests.Win32
{
  public class CorDebuggerSessionTests
  {
    [Fact]
    public void ReadsThreadsAndStopsAndContinuesTheProcess()
    {
      var process = new CorDebugProcess { Id = 42 };
      var module = new CorDebugModule("App.dll");
      var main = new CorDebugThread(process, 7);
      // Frames are added top first, so the call stack reads 0x06000002 and then 0x06000001.
      main.Frames.Add(new CorDebugILFrame(new CorDebugFunction(module, 0x06000002), 5));
      main.Frames.Add(new CorDebugILFrame(new CorDebugFunction(module, 0x06000001), 12));
      new CorDebugThread(process, 9).Frames.Add(new CorDebugILFrame(new CorDebugFunction(module, 0x06000003), 0));
      var events = new List<TargetEventType>();

      using (var container = DebuggerSessionContainer.Build(CorDebuggerType.Instance, process))
      {
        var session = container.Resolve<IDebuggerSession>();
        Assert.IsType<CorDebuggerSession>(session);
        // Subscribed before Run so that TargetReady is captured as the first event.
        session.TargetEvent += (sender, args) => events.Add(args.Type);

        session.Run(new DebuggerStartInfo(), null);
        Assert.True(process.IsRunning);

        session.Stop();
        Assert.False(process.IsRunning);
        Assert.False(session.IsRunning);
        // Threads are listed in creation order.
        Assert.Equal(new long[] { 7, 9 }, session.GetThreads().Select(t => t.Id));
        Assert.Equal(7, session.ActiveThread.Id);
        var tokens = session.ActiveThread.CallStack.Frames
          .Select(f => ((IStackFrame<ICorFrame>)f).Frame.GetFunction().GetToken());
        Assert.Equal(new uint[] { 0x06000002, 0x06000001 }, tokens);

        session.Continue();
        Assert.True(process.IsRunning);
        // A count of 2 covers the resume during Run and this Continue.
        Assert.Equal(2, process.ContinueCount);

        session.Exit();
        Assert.True(process.HasTerminated);
        // Exactly one event per phase, in order: ready after Run, interrupted after Stop, exited
        // after Exit.
        Assert.Equal(new[] { TargetEventType.TargetReady, TargetEventType.TargetInterrupted, TargetEventType.TargetExited }, events.ToArray());
      }
    }
  }
}
