/*
 * Tests the dummy debugger session that the container resolves for DummyDebuggerType. It should
 * run a command as an ordinary process, pass it arguments, environment and working directory, and
 * report TargetReady then TargetExited. Exit should end a running program, and the operations
 * controller should run an action with a token that cannot be canceled. Each test subscribes to
 * TargetEvent before Run. Events are collected under a lock because handlers can fire on other
 * threads, and a ManualResetEventSlim set on TargetExited lets the test wait with a timeout.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Autofac;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DummyDebugger;
using Mono.Debugging.Client.Events;
using Xunit;

namespace Mono.Debugging.Tests.Client
{
  public class DummyDebuggerSessionTests
  {
    [Fact]
    public void RunsTheCommandAndReportsReadyThenExited()
    {
      // A fresh random temp directory keeps out.txt of one run apart from others and gives a
      // relative output path a known place.
      var workingDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
      var events = new List<TargetEventType>();
      var exited = new ManualResetEventSlim();
      using (var container = DebuggerSessionContainer.Build(DummyDebuggerType.Instance))
      {
        var session = container.Resolve<IDebuggerSession>();
        Assert.IsType<DummyDebuggerSession>(session);
        session.TargetEvent += (sender, args) =>
        {
          lock (events)
            events.Add(args.Type);
          if (args.Type == TargetEventType.TargetExited)
            exited.Set();
        };
        // Through sh -c, the word "sh" becomes $0 and "first" becomes $1. With GREETING set to
        // "hello", the script writes "first:hello" into out.txt in the working directory.
        var startInfo = new DebuggerStartInfo
        {
          Command = "/bin/sh",
          Arguments = "-c \"sleep 1; echo \\\"$1:$GREETING\\\" > out.txt\" sh first",
          WorkingDirectory = workingDirectory
        };
        startInfo.EnvironmentVariables["GREETING"] = "hello";

        session.Run(startInfo, null);

        // The 10 second bound turns a session that never reports exit into a failure instead of a
        // hang.
        Assert.True(exited.Wait(10000));
        // Exactly two events in this order; any extra or repeated event fails the comparison.
        Assert.Equal(new[] { TargetEventType.TargetReady, TargetEventType.TargetExited }, events.ToArray());
        Assert.Equal("first:hello", File.ReadAllText(Path.Combine(workingDirectory, "out.txt")).Trim());
        Assert.True(session.HasExited);
      }
    }

    [Fact]
    public void ExitEndsARunningProgram()
    {
      using (var container = DebuggerSessionContainer.Build(DummyDebuggerType.Instance))
      {
        var session = container.Resolve<IDebuggerSession>();
        var events = new List<TargetEventType>();
        var exited = new ManualResetEventSlim();
        session.TargetEvent += (sender, args) =>
        {
          lock (events)
            events.Add(args.Type);
          if (args.Type == TargetEventType.TargetExited)
            exited.Set();
        };
        session.Run(new DebuggerStartInfo { Command = "/bin/sleep", Arguments = "60" }, null);
        // The OS process is looked up before Exit, so the test can check afterwards that the real
        // process ended and not only the session state.
        var process = Process.GetProcessById((int)((DummyDebuggerSession)session).GetProcessInfo().Id);
        Assert.True(session.IsRunning);

        session.Exit();

        Assert.True(exited.Wait(10000));
        Assert.False(session.IsRunning);
        Assert.True(process.WaitForExit(10000));
        // The kill raises the process's Exited event too, on another thread: give it time to report.
        Thread.Sleep(500);
        lock (events)
          Assert.Equal(new[] { TargetEventType.TargetReady, TargetEventType.TargetExited }, events.ToArray());
      }
    }

    [Fact]
    public void OperationsControllerRunsAnAction()
    {
      using (var container = DebuggerSessionContainer.Build(DummyDebuggerType.Instance))
      {
        var session = (DummyDebuggerSession)container.Resolve<IDebuggerSession>();
        var ran = false;

        ((DummyOperationsController)session.OperationsController).PerformWithCancellationToken(token => { ran = !token.CanBeCanceled; });

        Assert.True(ran);
      }
    }
  }
}
